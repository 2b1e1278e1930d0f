// Working replacement of the Lean Localization plug-in's LeanTranslation for running the game outside Unity.
using UnityEngine;

namespace Lean.Localization
{
    // One phrase in the current language: its text, and for a dialog phrase its DialogObject.
    public class LeanTranslation
    {
        public string Text;
        public Object Object;
    }
}
