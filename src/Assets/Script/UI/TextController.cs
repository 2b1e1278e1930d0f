/*
 * Shows localized text on a UI Text component, falling back to the serialized default when no
 * translation is found. Start and ChangeText look the phrase up themselves, while
 * UpdateTranslation applies a translation it is given and also picks the font by the dialog-title
 * flag.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class TextController : LeanLocalizedBehaviour
{
    [SerializeField]
    private string _defaultText;

	[SerializeField]
	private bool _dialogTitle;

	private Text _self;

	public Text Self
    {
        get
        {
            // Looks up the Text component on first access and caches it for later calls.
            if (_self == null)
            {
                _self = GetComponent<Text>();
            }
            return _self;
        }
    }


	


    void Awake()
    {
		
		languageLean.button.page = languageLean.currentPage;
	}

   

    void Start()
    {
        string txt = LeanLocalization.GetTranslationText(this.PhraseName);
        // An empty translation counts as missing, so the default text is shown.
        if (!string.IsNullOrEmpty(txt))
        {
          
            Self.text = txt;
        }
        else
        {
           
            Self.text = _defaultText;
        }
    }

    public void ChangeText(string phrase)
    {
        // The phrase is stored first because the lookup below reads PhraseName.
        this.PhraseName = phrase;
        string txt = LeanLocalization.GetTranslationText(this.PhraseName);

        if (!string.IsNullOrEmpty(txt)) {
            
            Self.text = txt;
        } else {

            Self.text = _defaultText;
        }
    }

	



	// Always update with the correct text
	public override void UpdateTranslation(Lean.Localization.LeanTranslation translation)
	{
		if (translation != null)
		{
			Self.text = translation.Text;
		}
		else
        {
			Self.text = _defaultText;
		}

		
		// The font is set only here, not in Start or ChangeText.
		if (_dialogTitle)
		{
			Self.font = DB.GetFL().dialogTitleFont;
		}
		else
		{
			Self.font = DB.GetFL().mainFont;
		}

	}


}
