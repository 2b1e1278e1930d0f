/*
 * Asset mapping each language to its main and dialog-title fonts through a serializable
 * JDictionary subclass.
 */
using UnityEngine;
using Lean.Localization;

public class FontLanguage : ScriptableObject
{
    public FLDictionary fLDictionary = new FLDictionary();
    [System.Serializable]
    public class FLDictionary : JDictionary<LanguageLean.Language, FL>
    {

    }
    [System.Serializable]
    public class FL{
        public Font mainFont;
        public Font dialogTitleFont;
    }
}
