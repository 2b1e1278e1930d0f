// Working replacement of the Lean Localization plug-in's LeanLocalization for running the game outside Unity.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Localization
{
    // Sits on the persistent object. The phrases come from the LeanPhrases data file under Resources;
    // the first language there is the current one.
    public class LeanLocalization : MonoBehaviour
    {
        private const string PhrasesName = "LeanPhrases";

        private static Dictionary<string, Dictionary<string, LeanTranslation>> _languages;
        private static string _currentLanguage;

        /// <summary>
        /// The current language is always the first language in the LeanPhrases data file, and this
        /// stub has no setter for it, unlike Lean Localization, where setting CurrentLanguage
        /// switches the language.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                Load();
                return _currentLanguage;
            }
        }

        private void Awake()
        {
            Load();
        }

        public static LeanTranslation GetTranslation(string phraseName)
        {
            Load();
            Dictionary<string, LeanTranslation> translations;
            LeanTranslation translation;
            if (phraseName == null || _currentLanguage == null
                || !_languages.TryGetValue(_currentLanguage, out translations)
                || !translations.TryGetValue(phraseName, out translation))
            {
                return null;
            }
            return translation;
        }

        public static string GetTranslationText(string phraseName)
        {
            LeanTranslation translation = GetTranslation(phraseName);
            return translation != null ? translation.Text : null;
        }

        public static Object GetTranslationObject(string phraseName)
        {
            LeanTranslation translation = GetTranslation(phraseName);
            return translation != null ? translation.Object : null;
        }

        private static void Load()
        {
            if (_languages != null)
            {
                return;
            }
            _languages = new Dictionary<string, Dictionary<string, LeanTranslation>>();
            LeanPhrases phrases = Resources.Load<LeanPhrases>(PhrasesName);
            if (phrases == null)
            {
                Debug.LogError("[Lean] No phrases: " + PhrasesName);
                return;
            }
            foreach (LeanPhrases.Language language in phrases.languages)
            {
                Dictionary<string, LeanTranslation> translations = new Dictionary<string, LeanTranslation>();
                foreach (LeanPhrases.Phrase phrase in language.phrases)
                {
                    LeanTranslation translation = new LeanTranslation { Text = phrase.text };
                    if (!string.IsNullOrEmpty(phrase.title) || !string.IsNullOrEmpty(phrase.message))
                    {
                        DialogObject dialog = ScriptableObject.CreateInstance<DialogObject>();
                        dialog.name = phrase.name;
                        dialog.DialogTitle = phrase.title ?? string.Empty;
                        dialog.DialogMessage = phrase.message ?? string.Empty;
                        translation.Object = dialog;
                    }
                    translations[phrase.name] = translation;
                }
                _languages[language.name] = translations;
                if (_currentLanguage == null)
                {
                    _currentLanguage = language.name;
                }
            }
        }
    }
}
