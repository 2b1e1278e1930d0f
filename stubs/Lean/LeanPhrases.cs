// Working replacement of the Lean Localization plug-in's phrase data for running the game outside Unity.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Localization
{
    // The phrases of every language, filled by Resources.Load from the LeanPhrases data file.
    public class LeanPhrases : ScriptableObject
    {
        public List<Language> languages = new List<Language>();

        [Serializable]
        public class Language
        {
            public string name;
            public List<Phrase> phrases = new List<Phrase>();
        }

        // A text phrase has a text; a dialog phrase has a title and a message.
        [Serializable]
        public class Phrase
        {
            public string name;
            public string text;
            public string title;
            public string message;
        }
    }
}
