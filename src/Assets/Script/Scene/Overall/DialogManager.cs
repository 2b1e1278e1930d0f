/*
 * Shows one shared modal dialog and a loading overlay, with all text taken from localized phrase
 * enums. Each public ShowDialog or ShowInputDialog overload looks up a title and message, then
 * passes through ShowDialogIntergrate into Show, which fills the texts, wires the button actions
 * and plays the popup tween forward. Close runs the stored close action, clears the texts and
 * plays the tween backwards. The loading overlay is reference-counted, and a coroutine replaces it
 * with a network-failure dialog once it has stayed up for the timeout. The store helpers chain a
 * coin-shortage prompt, an amount input, a payment order, the payment link and a delayed coin
 * refresh.
 */
using System.Collections;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later instance skips all listener and tween
    /// setup.
    /// </summary>
    public static DialogManager instance;
    [SerializeField] private Text dialogTitle;
    [SerializeField] private Text dialogText;
    [SerializeField] private InputField input;
    [SerializeField] private Button other;
    [SerializeField] private Button close;
    [SerializeField, Header("Loading")] private GameObject _loading;
    
    /// <summary>
    /// Its forward play shows the dialog and its backward play hides it, so Show and Close must
    /// stay paired.
    /// </summary>
    private DOTweenAnimation _dialog;
    private InputField.ContentType contentType;
    /// <summary>
    /// Holds the close-button action for the current dialog. Close runs it once and then sets it
    /// back to null.
    /// </summary>
    private System.Action _action;
    private bool _open = false;
    private bool _inputType = false;
    /// <summary>
    /// While true, Show ignores every request, so only the re-login dialog can be on screen.
    /// </summary>
    private bool _reLogin = false;
    /// <summary>
    /// Copy of the input text taken in Close before the field is cleared, so string callbacks still
    /// see what the user typed.
    /// </summary>
    private string _inputValueTmp;
    /// <summary>
    /// Nesting depth of ShowLoading calls. The overlay hides only when CloseLoading brings this
    /// back to zero.
    /// </summary>
    private int _callcount = 0;
    /// <summary>
    /// In seconds, counted by AutoCloseLoading in whole one-second steps.
    /// </summary>
    private int _timeOut = 8;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Keeps the other button disabled while the input field is empty.
            input.onValueChange.AddListener(InputCheck);
            close.onClick.AddListener(Close);
            other.onClick.AddListener(
                () =>
                {
                    AudioManager.instanse.Play(UI.com_confirm);
                });

            close.GetComponent<ButtonStyleController>().SpecialButton = other.GetComponent<ButtonStyleController>().SpecialButton = true;
            // Depends on the prefab layout: the animated panel must be the first child of the
            // first child.
            _dialog = transform.GetChild(0).GetChild(0).GetComponent<DOTweenAnimation>();
        }
    }

    private void Start()
    {
        StartCoroutine(AutoCloseLoading());
    }

    public void ShowLoading()
    {
        // Counts even when the overlay is already visible. For example, two calls followed by one
        // CloseLoading leave the count at 1, and the overlay stays.
        _callcount++;
        Debug.Log("[Process]Call Show Dialog already " + _callcount + " times.");
        if (_loading.activeSelf)
        {
            Debug.LogError("[Process Error]You have not call CloseDialog!");
            return;
        }
        _loading.SetActive(true);
    }

    public void CloseLoading()
    {
        // Each call decrements, and only the call that brings the count to zero or below hides the
        // overlay.
        _callcount--;
        if (_callcount > 0)
        {
            Debug.Log("[Process]Call Close Dialog need " + _callcount + " times!");
            return;
        }
        if (!_loading.activeSelf)
        {
            Debug.LogError("[Process Error]You have not call ShowDialog!");
            return;
        }
        _loading.SetActive(false);
    }

    private IEnumerator AutoCloseLoading()
    {
        // Time only builds up while the overlay is visible. If the overlay hides, the counter is
        // reset on the next frame.
        float time = 0;
        while (true)
        {
            if (_loading.activeSelf)
            {
                time += 1;
                yield return new WaitForSeconds(1);
                // After eight one-second waits, this shows the failure dialog and releases one
                // loading level. If two ShowLoading calls are pending, the overlay stays up and
                // the failure dialog fires again after another eight seconds.
                if (time >= _timeOut)
                {
                    time = 0;
                    //Show Internet fail message.
                    ShowDialog(LanguageLean.Dialog.Common.com_internet_fail, LanguageLean.Button.Common.com_confirm);
                    CloseLoading();
                }
            }
            else
            {
                time = 0;
            }
            yield return null;
        }
    }

    public void ShowInputDialog(System.Enum dialogPhrase, System.Enum closePhrase,
        System.Action<string> action4Close, System.Enum otherPhrase, System.Action<string> action4Other, InputField.ContentType contentType, bool otherToClose = true)
    {
        // Must be set before ShowDialogIntergrate, because SetText reads it to choose between the
        // input field and the message text.
        _inputType = true;
        this.contentType = contentType;

        // A phrase with no translation object falls back to an empty DialogObject instead of
        // throwing on null.
        DialogObject dialogObject = (DialogObject)Lean.Localization.LeanLocalization.GetTranslationObject(dialogPhrase.ToString());
        if (dialogObject == null)
        {
            dialogObject = new DialogObject();
        }
        // Because action4Close is an Action<string>, the call resolves to the string-callback
        // ShowDialogIntergrate overload.
        ShowDialogIntergrate(dialogObject.DialogTitle, dialogObject.DialogMessage, closePhrase, otherPhrase, action4Close, action4Other, otherToClose);
    }

    public void ShowInputDialog(System.Enum dialogPhrase, System.Enum closePhrase,
        System.Enum otherPhrase, System.Action<string> action4Other, InputField.ContentType contentType, bool otherToClose = true)
    {
        _inputType = true;
        this.contentType = contentType;

        DialogObject dialogObject = (DialogObject)Lean.Localization.LeanLocalization.GetTranslationObject(dialogPhrase.ToString());
        if (dialogObject == null)
        {
            dialogObject = new DialogObject();
        }
        // The Action<string> argument picks the string overload, and the null close action leaves
        // _action as it was.
        ShowDialogIntergrate(dialogObject.DialogTitle, dialogObject.DialogMessage, closePhrase, otherPhrase, null, action4Other, otherToClose);
    }

    public void ShowDialog(System.Enum dialogPhrase, System.Enum closePhrase)
    {
        _inputType = false;
        DialogObject dialogObject = (DialogObject)Lean.Localization.LeanLocalization.GetTranslationObject(dialogPhrase.ToString());
        if (dialogObject == null)
        {
            dialogObject = new DialogObject();
        }
        // No other phrase and no actions, so only the close button shows.
        ShowDialogIntergrate(dialogObject.DialogTitle, dialogObject.DialogMessage, closePhrase);
    }

    public void ShowDialog(System.Enum dialogPhrase, System.Enum closePhrase, System.Action action4Close)
    {
        _inputType = false;
        DialogObject dialogObject = (DialogObject)Lean.Localization.LeanLocalization.GetTranslationObject(dialogPhrase.ToString());
        if (dialogObject == null)
        {
            dialogObject = new DialogObject();
        }
        // Passing a null otherPhrase and no other action hides the other button.
        ShowDialogIntergrate(dialogObject.DialogTitle, dialogObject.DialogMessage, closePhrase, null, action4Close);
    }

    public void ShowDialog(System.Enum dialogPhrase, System.Enum closePhrase, System.Enum otherPhrase, System.Action action4Other)
    {
        _inputType = false;
        DialogObject dialogObject = (DialogObject)Lean.Localization.LeanLocalization.GetTranslationObject(dialogPhrase.ToString());
        if (dialogObject == null)
        {
            dialogObject = new DialogObject();
        }
        ShowDialogIntergrate(dialogObject.DialogTitle, dialogObject.DialogMessage, closePhrase, otherPhrase, null, action4Other);
    }

    public void ShowDialog(System.Enum dialogPhrase, System.Enum closePhrase,
        System.Action action4Close, System.Enum otherPhrase, System.Action action4Other)
    {
        _inputType = false;
        DialogObject dialogObject = (DialogObject)Lean.Localization.LeanLocalization.GetTranslationObject(dialogPhrase.ToString());
        if (dialogObject == null)
        {
            dialogObject = new DialogObject();
        }
        ShowDialogIntergrate(dialogObject.DialogTitle, dialogObject.DialogMessage, closePhrase, otherPhrase, action4Close, action4Other);
    }

    public void ShowDialog(System.Enum dialogPhrase, System.Enum closePhrase, System.Enum otherPhrase, System.Action action4Other, bool otherToClose)
    {
        _inputType = false;
        DialogObject dialogObject = (DialogObject)Lean.Localization.LeanLocalization.GetTranslationObject(dialogPhrase.ToString());
        if (dialogObject == null)
        {
            dialogObject = new DialogObject();
        }
        ShowDialogIntergrate(dialogObject.DialogTitle, dialogObject.DialogMessage, closePhrase, otherPhrase, null, action4Other, otherToClose);
    }

    public void ShowDialog(System.Enum dialogPhrase, System.Enum closePhrase,
        System.Action action4Close, System.Enum otherPhrase, System.Action action4Other, bool otherToClose)
    {
        _inputType = false;
        DialogObject dialogObject = (DialogObject)Lean.Localization.LeanLocalization.GetTranslationObject(dialogPhrase.ToString());
        if (dialogObject == null)
        {
            dialogObject = new DialogObject();
        }
        ShowDialogIntergrate(dialogObject.DialogTitle, dialogObject.DialogMessage, closePhrase, otherPhrase, action4Close, action4Other, otherToClose);
    }

    private void ShowDialogIntergrate(string title, string message, System.Enum closePhrase)
    {
        Show(title, message, closePhrase, null, null, null, null, null, true);
    }

    private void ShowDialogIntergrate(string title, string message, System.Enum closePhrase, System.Enum otherPhrase = null,
        System.Action action4Close = null, System.Action action4Other = null, bool otherToClose = true)
    {
        Show(title, message, closePhrase, otherPhrase, action4Close, action4Other, null, null, otherToClose);
    }

    private void ShowDialogIntergrate(string title, string message, System.Enum closePhrase, System.Enum otherPhrase = null,
        System.Action<string> action4CloseString = null, System.Action<string> action4OtherString = null, bool otherToClose = true)
    {
        Show(title, message, closePhrase, otherPhrase, null, null, action4CloseString, action4OtherString, otherToClose);
    }

    private void Show(string title, string message, System.Enum closePhrase, System.Enum otherPhrase = null,
        System.Action action4Close = null, System.Action action4Other = null,
        System.Action<string> action4CloseString = null, System.Action<string> action4OtherString = null, bool otherToClose = true)
    {
        // Drops the request entirely, including the timeout failure dialog from AutoCloseLoading,
        // while a re-login is pending.
        if (_reLogin)
        {
            return;
        }
        _open = true;

        dialogTitle.text = title;
        dialogText.text = message;
        // SetText runs before SetAction so the input check can disable the other button before its
        // handlers are replaced.
        SetText(closePhrase, otherPhrase);
        SetAction(action4Close, action4Other, action4CloseString, action4OtherString, otherToClose);
        AudioManager.instanse.Play(UI.dialog_popout);
        _dialog.DOPlayForward();
    }

    private void SetAction(System.Action action4Close = null, System.Action action4Other = null,
        System.Action<string> action4CloseString = null, System.Action<string> action4OtherString = null, bool otherToClose = true)
    {
        // The other button is visible only when some other-action is supplied.
        other.gameObject.SetActive(action4Other != null || action4OtherString != null);
        if (action4Other != null)
        {
            // Removes the previous dialog's handlers, and with them the confirm sound added in
            // Awake.
            other.onClick.RemoveAllListeners();
            if (otherToClose)
            {
                // Close is added before the action, so Close runs first. For example, a dialog
                // with both a close action and an other action runs the close action and then the
                // other action when the other button is pressed.
                other.onClick.AddListener(Close);
            }
            other.onClick.AddListener(
                () =>
                {
                    action4Other();
                });
        }
        // Without a close action, _action is left unchanged, which is normally null because Close
        // clears it.
        if (action4Close != null)
        {
            _action = null;
            _action += action4Close;
        }
        if (action4OtherString != null)
        {
            other.onClick.RemoveAllListeners();
            if (otherToClose)
            {
                other.onClick.AddListener(Close);
            }
            other.onClick.AddListener(
                () =>
                {
                    // _inputValueTmp is read when the button is clicked, after the Close listener
                    // above has copied the typed text, as long as otherToClose is true.
                    Debug.Log(_inputValueTmp);
                    action4OtherString(_inputValueTmp);
                });
        }
        if (action4CloseString != null)
        {
            _action = null;
            _action += () =>
            {
                // Reads _inputValueTmp when the action runs. Close sets it just before invoking
                // _action.
                action4CloseString(_inputValueTmp);
            };
        }
    }

    private void SetText(System.Enum closePhrase, System.Enum otherPhrase = null)
    {
        if (_inputType)
        {
            // Copies the text left in the field when the dialog opens. Close overwrites this copy
            // with the typed value.
            _inputValueTmp = input.text;
            input.gameObject.SetActive(true);
            input.contentType = contentType;
            dialogText.gameObject.SetActive(false);
            // The argument is ignored; InputCheck reads input.text directly.
            InputCheck(string.Empty);
        }
        else
        {
            input.gameObject.SetActive(false);
            dialogText.gameObject.SetActive(true);
            other.interactable = true;
        }
        if (otherPhrase != null)
        {
            other.GetComponent<ButtonStyleController>().ChangeText(otherPhrase.ToString());
            // The store-now, store-pay and sign-out buttons get the red style; every other
            // labelled button gets the green style.
            if ((LanguageLean.Button.Wallet)otherPhrase == LanguageLean.Button.Wallet.wallet_store_now ||
                 (LanguageLean.Button.Wallet)otherPhrase == LanguageLean.Button.Wallet.wallet_store_pay||
                 (LanguageLean.Button.Setting)otherPhrase == LanguageLean.Button.Setting.setting_signout)
            {
                other.GetComponent<ButtonStyleController>().SetGoal(ButtonStyleManager.Goal.Red);
            }
            else
            {
                other.GetComponent<ButtonStyleController>().SetGoal(ButtonStyleManager.Goal.Green);
            }
        }
        close.GetComponent<ButtonStyleController>().ChangeText(closePhrase.ToString());
    }

    public void Close()
    {
        // Copied before _action runs and before the field is cleared below, so callbacks receive
        // the entered value.
        _inputValueTmp = input.text;
        if (_action != null)
        {
            _action();
            _action = null;
        }
        AudioManager.instanse.Play(UI.com_back);
        _open = false;
        other.GetComponent<ButtonStyleController>().ChangeText(string.Empty);
        close.GetComponent<ButtonStyleController>().ChangeText(string.Empty);
        dialogText.text = dialogTitle.text = string.Empty;
        input.text = string.Empty;
        _dialog.DOPlayBackwards();
    }

    private void InputCheck(string str)
    {
        // Enabled only for non-empty text. Whitespace still counts as input.
        other.interactable = !input.text.Equals(string.Empty);
    }

    public void ReLoginRequire()
    {
        // _reLogin is set after this call, so this dialog itself appears while all later ones are
        // suppressed. Its close action clears the flag, flags a re-login in DB, closes the socket
        // and loads the Login scene.
        instance.ShowDialog(LanguageLean.Dialog.Common.com_token_fail, LanguageLean.Button.Common.com_confirm,
            () =>
            {
                _reLogin = false;
                DB.GetData().ReLogin = true;
                SocketManager.Close();
                SceneLoader.instance.LoadScene(SceneLoader.Scenes.Login);
            });
        _reLogin = true;
    }

    public void UnEnoughCoin()
    {
        // With otherToClose true, the store-now button first closes this dialog and then opens the
        // amount prompt.
        instance.ShowDialog(LanguageLean.Dialog.Common.com_not_enough_coin, LanguageLean.Button.Common.com_cancel, LanguageLean.Button.Wallet.wallet_store_now, instance.StoreClick, true);
    }

    public void StoreClick()
    {
        // IntegerNumber limits what can be typed, and StoreAPI validates the amount again.
        instance.ShowInputDialog(LanguageLean.Dialog.Wallet.wallet_store_ask, LanguageLean.Button.Common.com_cancel, LanguageLean.Button.Wallet.wallet_store_pay,
            StoreAPI, InputField.ContentType.IntegerNumber);
    }

    void StoreAPI(string amount)
    {
        int amount_int;
        // "12" passes. "0", "-3" or an empty string shows the wrong-amount dialog. The original
        // string is what gets sent.
        if (int.TryParse(amount, out amount_int) && amount_int >= 1)
        {
            APIManager.Call_WOPAY_ORDER_SETUP_API(StoreAPIToDo, amount);
        }
        else
        {
            instance.ShowDialog(LanguageLean.Dialog.Wallet.wallet_store_amount_wrong, LanguageLean.Button.Common.com_confirm);
        }
    }

    void StoreAPIToDo(APICallBack www)
    {
        switch (www.Status)
        {
            case APIStatus.Success:
                string link = NewTonJsonUtil.TryValue<string>(www.Data, "payment_link");
                // The payment page opens outside the app, so the coin balance is fetched again
                // after three seconds rather than on any reply from the page.
                Application.OpenURL(link);
                instance.ShowDialog(LanguageLean.Dialog.Common.com_after_pay, LanguageLean.Button.Common.com_confirm);
                // Invoke looks up the method by its name, so renaming GetAmountAPI breaks the
                // refresh silently.
                Invoke("GetAmountAPI", 3);
                break;
            case APIStatus.Fail:
                instance.ShowDialog(LanguageLean.Dialog.Common.com_tech_fail, LanguageLean.Button.Common.com_confirm);
                break;
        }
    }

    void GetAmountAPI()
    {
        APIManager.Call_PROFILE_API(GetAmountAPIToDo);
    }

    void GetAmountAPIToDo(APICallBack www)
    {
        switch (www.Status)
        {
            case APIStatus.Success:
                // The coin value sits at data.user.user_info.coin. Replies that are not a success
                // leave the wallet unchanged.
                JObject user = NewTonJsonUtil.TryValue<JObject>(www.Data, "user");
                JObject userInfo = NewTonJsonUtil.TryValue<JObject>(user, "user_info");
                DB.GetData().Wallet.Coin = NewTonJsonUtil.TryValue<float>(userInfo, "coin");
                break;
        }
    }
}
