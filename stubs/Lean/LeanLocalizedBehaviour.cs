// Working replacement of the Lean Localization plug-in's LeanLocalizedBehaviour (as this project changed it) for running the game outside Unity.
using UnityEngine;

namespace Lean.Localization
{
    // The phrase is the one chosen in languageLean, until PhraseName is set.
    public abstract class LeanLocalizedBehaviour : MonoBehaviour
    {
        public LanguageLean languageLean = new LanguageLean();

        private string _phraseName;

        public string PhraseName
        {
            get
            {
                return _phraseName ?? languageLean.GetPhrase();
            }
            set
            {
                _phraseName = value;
            }
        }

        public abstract void UpdateTranslation(LeanTranslation translation);

        protected virtual void OnEnable()
        {
            UpdateTranslation(LeanLocalization.GetTranslation(PhraseName));
        }
    }
}
