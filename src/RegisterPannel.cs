/*
 * Runs a registration form and the steps after a successful sign-up. The register button is
 * enabled only while the id and both password fields hold at least 8 characters and the email is
 * non-empty. A click checks that the passwords match and that the email fits a pattern, then sends
 * the register request. On success, the user fields are stored in DB.GetData() and room categories
 * are requested. Once those are copied into RoomTypes, the socket connects and the Menu scene
 * loads.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RegisterPannel : NavPanel
{
    public InputField id;
    public InputField email;
    public InputField pwd;
    public InputField referrer;
    public InputField pwdCon;
    public Button register;

    void Start()
    {

        // Each of these four fields re-runs Input on every edit; referrer has no listener, so it
        // never affects whether the button is enabled.
        id.onValueChanged.AddListener(Input);
        email.onValueChanged.AddListener(Input);
        pwd.onValueChanged.AddListener(Input);
        pwdCon.onValueChanged.AddListener(Input);

        register.onClick.AddListener(ReisterClick);
        // Stays disabled until Input sees all required lengths met.
        register.interactable = false;
    }

    public override void OnPanelDidExit()
    {
    }

    void ReisterClick()
    {
        // The pattern accepts a local part, an @, either a bracketed numeric prefix or dotted
        // labels, and then a final run of two or more letters.
        string strRegex = "^([\\w-\\.]+)@((\\[[0-9]{1,3}" +
"\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,}" +
")$";
        Regex re = new Regex(strRegex);

        // The password check comes first, so the email is only tested once both passwords match.
        if (!pwd.text.Equals(pwdCon.text))
        {
            DialogManager.instance.ShowDialog(LanguageLean.Dialog.Login.id_pwd_not_match, LanguageLean.Button.Common.com_confirm);
        }
        else if (re.IsMatch(email.text))
        {
            RegisterAPI();
        }
        else
        {
            DialogManager.instance.ShowDialog(LanguageLean.Dialog.Login.email_invalid, LanguageLean.Button.Common.com_confirm);

        }
    }


    private void RegisterAPI()
    {
        // APIToDo receives the result; referrer.text is sent as is, even when empty.
        APIManager.Call_REGISTER_API(APIToDo, id.text, email.text, pwd.text, referrer.text);
    }

    private void RoomCategoryAPI()
    {
        APIManager.Call_ROOM_CATEGORY_API(RoomCategoryAPIToDo);
    }

    /// <summary>
    /// Only Fail and Success are handled here; any other status leaves the panel unchanged.
    /// </summary>
    private void APIToDo(APICallBack www)
    {
        switch (www.Status)
        {
            case APIStatus.Fail:
                DialogManager.instance.ShowDialog(LanguageLean.Dialog.Login.id_register_wrong, LanguageLean.Button.Common.com_confirm);
                break;
            case APIStatus.Success:
                {
                    JObject user = NewTonJsonUtil.TryValue<JObject>(www.Data, "user");
                    DB.GetData().ID = NewTonJsonUtil.TryValue<string>(user, "name");
                    // The password comes from the input field, not from the response.
                    DB.GetData().Password = pwd.text;
                    DB.GetData().Token = NewTonJsonUtil.TryValue<string>(user, "token");
                    DB.GetData().TokenExpire = NewTonJsonUtil.TryValue<string>(user, "token_expire");

                    // user_info sits inside the user object, not at the top level of the response.
                    JObject user_info = NewTonJsonUtil.TryValue<JObject>(user, "user_info");
                    DB.GetData().RefererID = NewTonJsonUtil.TryValue<string>(user_info, "referer_user_id");
                    DB.GetData().Wallet.WalletEmail = NewTonJsonUtil.TryValue<string>(user_info, "email");

                    // Room categories are requested only after registration succeeds, so this call
                    // depends on the data stored above.
                    RoomCategoryAPI();
                }
                break;
        }
    }

    private void RoomCategoryAPIToDo(APICallBack www)
    {
        switch (www.Status)
        {
            case APIStatus.Success:
                {
                    JObject jDatas = www.Data;
                    JArray roomCategorys = NewTonJsonUtil.TryValue<JArray>(jDatas, "roomCategorys");
                    // Each category string must name a ROOMTYPE member for Enum.Parse; values are
                    // written onto the existing RoomTypes entry for that type.
                    foreach (JObject category in roomCategorys)
                    {
                        Definition.ROOMTYPE _category = (Definition.ROOMTYPE)Enum.Parse(typeof(Definition.ROOMTYPE), NewTonJsonUtil.TryValue<string>(category, "category"));
                        int _coin = NewTonJsonUtil.TryValue<int>(category, "coin");

                        int _minCoin = NewTonJsonUtil.TryValue<int>(category, "min_coin");
                        int _maxCoin = NewTonJsonUtil.TryValue<int>(category, "max_coin");

                        DB.GetData().RoomTypes[_category].coin = _coin;
                        DB.GetData().RoomTypes[_category].min_coin = _minCoin;
                        DB.GetData().RoomTypes[_category].max_coin = _maxCoin;
                    }
                    // The socket connects and the scene loads only after every category has been
                    // copied.
                    SocketManager.Connect();
                    SceneLoader.instance.LoadSceneAsync(SceneLoader.Scenes.Menu, false);
                }
                break;
            // These statuses are ignored, so the user stays on this panel.
            case APIStatus.Fail:
            case APIStatus.TechError:
            case APIStatus.Abnormal:
                break;
        }
    }

    /// <summary>
    /// The argument is unused; every field is re-checked on each change. For example, a 7-character
    /// id keeps the button disabled whatever the other fields hold.
    /// </summary>
    private void Input(string str)
    {
        if (id.text.Length < 8 ||
                    email.text.Length == 0 ||
                    pwd.text.Length < 8 ||
                    pwdCon.text.Length < 8)
        {
            register.interactable = false;
        }
        else
        {
            register.interactable = true;
        }
    }
}
