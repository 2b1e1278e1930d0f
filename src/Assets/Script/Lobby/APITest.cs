/*
 * Draws an IMGUI test panel, in the editor as well as at runtime, of text fields and buttons. Each
 * button calls an APIManager request with one of three callbacks. Every callback writes the
 * formatted response into log, which a text area shows. The shared callback also keeps the session
 * token and remembers accounts that log in. Those accounts are stored as JSON in PlayerPrefs under
 * "ACCOUNTS", loaded on enable and saved on disable. They are shown as quick-login buttons at the
 * top right. Layout uses two Rect cursors, one for the label/button column and one for the text
 * fields, moved along by NextRaw and SetTextFieldBefore/After.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using Newtonsoft.Json.Linq;
using System;
using System.Linq;


[ExecuteInEditMode]
public class APITest : MonoBehaviour
{
    public GUISkin GUIskin;
    public string id;
    public string email;
    public string pwd;
    public string referer; //邀请码
    public string token;
    public string equip_id;
    [Header("房間設定值")]
    public Definition.ROOMTYPE type;
    public RoomProperty property;
    [Header("api回傳值")]
    public string log;

    #region Field

    bool show;
    int indexNumber;
    [SerializeField]
    [Header("快速登入清單")]
    AccountList accounts = new AccountList();
    [Header("變更密碼")]
    public string new_pwd = "new password...";
    [Header("轉入帳戶")]
	public string other_id = "id...";


    [System.Serializable]
    public class Account
    {
        public string id;
        public string pwd;
    }

    [System.Serializable]
    public class AccountList
    {
        public List<Account> accounts = new List<Account>();

        /// <summary>
        /// Every entry whose id matches is updated, so duplicate ids all get the new password.
        /// </summary>
        public void SetPwd(string id, string new_pwd)
        {
            var data = accounts.Where(item => item.id.Equals(id));
            foreach (var account in data.ToList())
                account.pwd = new_pwd;
        }
    }

    [Header("Wopay建立")]
    public string WopayEmail = "email...";
    public string WopayPwd = "password...";

    [Header("Wopay訂單價錢")]
    public string WopayAmount = "amount...";
    [Header("Wopay訂單單號")]
    public string WopayNumber = "number...";

    [Header("商城物品")]
    public List<string> equipList = new List<string>();

    Vector2 scrollViewVector = Vector2.zero;
    #endregion

    #region GUI 設定

    [SerializeField]
	[Header("GUI 設定值")]
	float _fastLoginBtnW = 60f;

	[SerializeField]
    float _textFieldH = 20f;

    [SerializeField]
    float _textFieldW = 100f;

    [SerializeField]
    float _textFieldInterval = 20f;

	[SerializeField]
	float _LabelFieldW = 80f;

    [SerializeField]
    float _buttonH = 25f;

    [SerializeField]
    float _buttonW = 120f;

    [SerializeField]
    float _buttonInterval = 30f;

    /// <summary>
    /// When _logUseScreenRect is true, this holds offsets added to a half-screen rectangle.
    /// Otherwise it is used as the absolute log area.
    /// </summary>
    [SerializeField]
    Rect _logRect = new Rect();

    [SerializeField]
    bool _logUseScreenRect = true;
    #endregion

    #region Unity API
    // Start is called before the first frame update
    void Start()
    {
		// Placeholder entry that APIToDo clears once an equipments response arrives.
		equipList.Add("null");
    }

    void OnEnable()
    {
		var js = PlayerPrefs.GetString("ACCOUNTS", string.Empty);
        // An empty or "{}" string leaves the field's current list in place.
        if (!string.IsNullOrEmpty(js) && !js.Equals("{}"))
        {
            accounts = JsonUtility.FromJson<AccountList>(js);
        }
    }

    void OnDisable()
    {
        var json = JsonUtility.ToJson(accounts);
        PlayerPrefs.SetString("ACCOUNTS",json);
    }

    void OnGUI()
    {
        GUI.skin = GUIskin;

        // Quick-login buttons go right to left from the top-right corner, three per row. With the
        // default width of 60, buttons 1–3 sit at x = W-60, W-120 and W-180. The fourth resets to
        // W-60 one _buttonInterval lower.
        Rect btnRect = new Rect(Screen.width - _fastLoginBtnW, 10f, _fastLoginBtnW, _buttonH);

        int quickLegnth = 0;
        foreach (var item in accounts.accounts)
        {
            if (quickLegnth >= 3)
            {
                btnRect.x = Screen.width - _fastLoginBtnW;
                btnRect.y += _buttonInterval;
                quickLegnth = 0;
            }
            else
            {
                btnRect.x = Screen.width - (_fastLoginBtnW * (quickLegnth + 1));
            }

            if (GUI.Button(btnRect, new GUIContent(item.id)))
            {
                this.id = item.id;
                this.pwd = item.pwd;
                // Clicking fills the id and password fields and logs in at once.
                APIManager.Call_LOGIN_API(APIToDo, id, pwd);
            }

            quickLegnth += 1;
        }


        // Labels start at x=10. Text fields start at the same point and are shifted right by the
        // label width.
        Rect textFieldRect = new Rect(10f, 10f, _textFieldW, _textFieldH);
        Rect labelRect = new Rect(10f, 10f, _LabelFieldW, _textFieldH);
        #region id pwd
        {
            GUI.Label(labelRect, new GUIContent("ID:"));
			textFieldRect.x += _LabelFieldW;
            id = GUI.TextField(textFieldRect, id);

            // NextRaw with true steps by _textFieldInterval (20 by default) for the form rows.
            // With false it steps by _buttonInterval (30) for the button rows.
            NextRaw(ref labelRect, true);
            GUI.Label(labelRect, new GUIContent("Email:"));
            NextRaw(ref textFieldRect, true);
			email = GUI.TextField(textFieldRect, email);

            NextRaw(ref labelRect, true);
            GUI.Label(labelRect, new GUIContent("Password:"));
            NextRaw(ref textFieldRect, true);

            pwd = GUI.TextField(textFieldRect, pwd);

            NextRaw(ref labelRect, true);
            GUI.Label(labelRect, new GUIContent("Referer:"));
            NextRaw(ref textFieldRect, true);

            referer = GUI.TextField(textFieldRect, referer);

            NextRaw(ref labelRect, true);
            GUI.Label(labelRect, new GUIContent("Token:"));
            NextRaw(ref textFieldRect, true);
            // The token gets its own full-width row under its label, starting at x=10 after the
            // label-width shift is undone.
            NextRaw(ref labelRect, true);
            NextRaw(ref textFieldRect, true);
            textFieldRect.width = Screen.width;
            textFieldRect.x -= _LabelFieldW;
            
            GUI.Label(textFieldRect, token);
            // Re-syncs the text cursor to the label cursor so the button section below starts
            // level in both columns.
            textFieldRect.x = labelRect.x;
            textFieldRect.y = labelRect.y;
            textFieldRect.width = _textFieldW;
            textFieldRect.height = _textFieldH;

            // From here the label cursor is the button column.
            labelRect.height = _buttonH;
            labelRect.width = _buttonW;
            NextRaw(ref labelRect, false);
            NextRaw(ref textFieldRect, false);

            if (GUI.Button(labelRect, new GUIContent("登入")))
            {
                APIManager.Call_LOGIN_API(APIToDo, id, pwd);
            }

            NextRaw(ref labelRect, false);
            NextRaw(ref textFieldRect, false);
            if (GUI.Button(labelRect, new GUIContent("註冊")))
            {
                APIManager.Call_REGISTER_API(RegisterAPIToDo, id, email, pwd, referer);
            }
            NextRaw(ref labelRect, false);
            NextRaw(ref textFieldRect, false);
            if (GUI.Button(labelRect, new GUIContent("要房型資料")))
            {
                APIManager.Call_ROOM_CATEGORY_API(APIToDo);
            }

            // SetTextFieldBefore already moves the field down one button row, so only the label
            // cursor is advanced before the matching button.
            SetTextFieldBefore(ref textFieldRect);

            new_pwd = GUI.TextField(textFieldRect, new_pwd);

            SetTextFieldAfter(ref textFieldRect);
            
            NextRaw(ref labelRect, false);
            if (GUI.Button(labelRect, new GUIContent("更改密碼")))
            {
                APIManager.Call_CHANGE_PWD_API(ChangePasswordToDo, pwd, new_pwd);
            }
            NextRaw(ref labelRect, false);
            NextRaw(ref textFieldRect, false);
            if (GUI.Button(labelRect, new GUIContent("登出")))
            {
                APIManager.Call_LOGOUT_API(APIToDo);
            }

            NextRaw(ref labelRect, false);
            NextRaw(ref textFieldRect, false);
            if (GUI.Button(labelRect, new GUIContent("取得個人資料")))
            {
                APIManager.Call_PROFILE_API(APIToDo);
            }
            SetTextFieldBefore(ref textFieldRect);

            other_id = GUI.TextField(textFieldRect, other_id);

            // The transfer action takes two fields stacked on two rows. The button lines up with
            // the first one.
            NextRaw(ref textFieldRect, false);

            WopayAmount = GUI.TextField(textFieldRect, WopayAmount);

            SetTextFieldAfter(ref textFieldRect);

            NextRaw(ref labelRect, false);
            if (GUI.Button(labelRect, new GUIContent("轉帳")))
            {
                APIManager.Call_TRANSFER_API(APIToDo, WopayAmount, other_id);
            }

            SetTextFieldBefore(ref textFieldRect);

            WopayAmount = GUI.TextField(textFieldRect, WopayAmount);

            SetTextFieldAfter(ref textFieldRect);

            // Second advance skips the row used by the transfer amount field, so this button lines
            // up with its field drawn at 428.
            NextRaw(ref labelRect, false);

            NextRaw(ref labelRect, false);
            if (GUI.Button(labelRect, new GUIContent("建立 Wopay 訂單")))
            {
                APIManager.Call_WOPAY_ORDER_SETUP_API(APIToDo, WopayAmount);
            }

            SetTextFieldBefore(ref textFieldRect);

            // This field and the one at 454 edit the same WopayNumber, so get and cancel always
            // use the same order number.
            WopayNumber = GUI.TextField(textFieldRect, WopayNumber);

            SetTextFieldAfter(ref textFieldRect);

            NextRaw(ref labelRect, false);
            if (GUI.Button(labelRect, new GUIContent("get Wopay 訂單")))
            {
                APIManager.Call_WOPAY_ORDERGET_API(APIToDo, WopayNumber);
            }

            SetTextFieldBefore(ref textFieldRect);

            WopayNumber = GUI.TextField(textFieldRect, WopayNumber);

            SetTextFieldAfter(ref textFieldRect);

            NextRaw(ref labelRect, false);
            if (GUI.Button(labelRect, new GUIContent("cancel Wopay 訂單")))
            {
                APIManager.Call_WOPAY_ORDERCANCEL_API(APIToDo, WopayNumber);
            }

            NextRaw(ref labelRect, false);
            NextRaw(ref textFieldRect, false);
            if (GUI.Button(labelRect, new GUIContent("取得 Wopay 錢包帳號")))
            {
                APIManager.Call_WOPAY_ACCOUNTGET_API(APIToDo);
            }


            SetTextFieldBefore(ref textFieldRect);

            WopayEmail = GUI.TextField(textFieldRect, WopayEmail);

            // Email and password fields take two rows. That is why the label cursor is advanced
            // twice at 495–496.
            NextRaw(ref textFieldRect, false);

            WopayPwd = GUI.TextField(textFieldRect, WopayPwd);

            SetTextFieldAfter(ref textFieldRect);


            NextRaw(ref labelRect, false);
            if (GUI.Button(labelRect, new GUIContent("建立 Wopay 錢包帳號")))
            {
                APIManager.Call_WOPAY_ACCOUNTSETUP_API(APIToDo, WopayEmail, WopayPwd);
            }

            SetTextFieldBefore(ref textFieldRect);

            WopayAmount = GUI.TextField(textFieldRect, WopayAmount);

            SetTextFieldAfter(ref textFieldRect);

            NextRaw(ref labelRect, false);
            NextRaw(ref labelRect, false);
            if (GUI.Button(labelRect, new GUIContent("錢包提領申請")))
            {
                APIManager.Call_WOPAY_TRANSFERSAPPLY_API(APIToDo, WopayAmount);
            }

            SetTextFieldBefore(ref textFieldRect);

            WopayAmount = GUI.TextField(textFieldRect, WopayAmount);

            SetTextFieldAfter(ref textFieldRect);

            NextRaw(ref labelRect, false);
            if (GUI.Button(labelRect, new GUIContent("錢包提領 - 放行")))
            {
                APIManager.Call_WOPAY_TRANSFERS_API(APIToDo, WopayAmount);
            }

        #endregion

            //===下排===
            #region log textarea
            Rect logRectTmp;
			if (_logUseScreenRect)
			{
				// The rectangle is built from the screen centre. On 1920×1080 with a zero _logRect
				// it is x=960, y=540, w=960, h=540, the bottom-right quarter.
				logRectTmp = new Rect(Screen.width / 2 + _logRect.x, Screen.height / 2 + _logRect.y, Screen.width / 2 + _logRect.width, Screen.height / 2 + _logRect.height);
            	// The TextArea's return value is not stored, so typing into the log has no lasting
            	// effect.
            	GUI.TextArea(logRectTmp, log);
			}
            else
			{
				GUI.TextArea(_logRect, log);
			}
            #endregion
        }
    }
    #endregion

    /// <summary>
    /// Shared callback for most buttons. It reacts to whatever keys appear in the response, then
    /// logs it.
    /// </summary>
    void APIToDo(APICallBack www)
	{

        if(www.Data.ContainsKey("orderData") || www.Data.ContainsKey("cancelOrderData")){
            
            // If both keys are present, only orderData is trimmed.
            var targetKey = www.Data.ContainsKey("orderData") ? "orderData" : www.Data.ContainsKey("cancelOrderData") ? "cancelOrderData" : string.Empty;

            www.Data.Value<JObject>(targetKey).Remove("expired_at");
            www.Data.Value<JObject>(targetKey).Remove("created_at");
        }

        // This is a substring test on the whole serialized JSON, so any response containing the
        // text "token" anywhere enters this branch.
        if (www.Data.ToString().Contains("token"))
        {
            // The token is kept both for display and in DB.GetData().Token.
            token = NewTonJsonUtil.TryValue<string>( NewTonJsonUtil.TryValue<JObject>(www.Data,"user"),"token" );
			DB.GetData().Token = token;

            var id = NewTonJsonUtil.TryValue<string>( NewTonJsonUtil.TryValue<JObject>(www.Data,"user"),"name" );
            // The stored password is the one currently in the field, not one from the response.
            var pwd = this.pwd;

            var account = new Account{
                id = id,
                pwd = pwd,
            };

			bool containsId = false;
			foreach (var item in accounts.accounts)
			{
				if (item.id.Equals(id))
				{
					containsId = true;
					break;
				}
			}

			// Existing ids are left untouched, so a known account's saved password is not
			// refreshed here.
			if (!containsId)
			{
				accounts.accounts.Add(account);
			}
        }

        // Responses that also mention "user_equipments" are ignored. Otherwise the list is
        // replaced by the id of each element of the equipments array.
        if (www.Data.ToString().Contains("equipments")
            && !www.Data.ToString().Contains("user_equipments")
            )
        {
            equipList.Clear();
            JArray arr = NewTonJsonUtil.TryValue<JArray>(www.Data, "equipments");

            foreach (JObject item in arr)
            {
                equipList.Add( NewTonJsonUtil.TryValue<string>(item,"id") );
            }
        }


		string echoMsg =
			$"status:{www.Status}\n\nmessage:{www.Message}\n\ndata:\n{www.Data}";
		Debug.Log( echoMsg );

        log = echoMsg;
    }

    /// <summary>
    /// Logs every registration response. On Success it adds the new account without the duplicate
    /// check APIToDo uses.
    /// </summary>
    void RegisterAPIToDo(APICallBack www)
    {
        string echoMsg =
            $"status:{www.Status}\n\nmessage:{www.Message}\n\ndata:\n{www.Data}";
        Debug.Log( echoMsg );

        log = echoMsg;
        switch (www.Status)
        {
            case APIStatus.Success:
                {
                    var user = NewTonJsonUtil.TryValue<JObject>(www.Data, "user");
                    var id = NewTonJsonUtil.TryValue<string>(user, "name");
                    var pwd = this.pwd;
                    var token = NewTonJsonUtil.TryValue<string>(user, "token");
                    var account = new Account{
                        id = id,
                        pwd = pwd,
                    };
                    accounts.accounts.Add(account);
                }
                break;

            case APIStatus.Abnormal:
                break;
            case APIStatus.TechError:
                break;
        }

    }

    /// <summary>
    /// On Success every stored entry for the current id field gets new_pwd, and the password field
    /// follows it. The response is logged whatever the status.
    /// </summary>
    void ChangePasswordToDo(APICallBack www)
    {
        switch (www.Status)
        {
            case APIStatus.Success:
                accounts.SetPwd(id, new_pwd);
                pwd = new_pwd;
                break;
            case APIStatus.Fail:
                break;
            case APIStatus.Abnormal:
                break;
            case APIStatus.TechError:
                break;
        }

        string echoMsg =
            $"status:{www.Status}\n\nmessage:{www.Message}\n\ndata:\n{www.Data}";
        Debug.Log( echoMsg );

        log = echoMsg;
    }

    /// <summary>
    /// Mirror of NextRaw that moves a cursor up by the same step sizes.
    /// </summary>
    void PreRaw(ref Rect rectV, bool fortext = false)
    {
        if (fortext)
        {
            rectV.y -= _textFieldInterval;
            return;
        }
        rectV.y -= _buttonH;
    }

    void NextRaw(ref Rect rectV, bool fortext = false)
    {
        if (fortext)
        {
            rectV.y += _textFieldInterval;
            return;
        }
        rectV.y += _buttonInterval;
    }

    /// <summary>
    /// Moves a text cursor one button row down and one button width right, so the field sits beside
    /// the next button in the label column. SetTextFieldAfter shifts x back but keeps the new y.
    /// </summary>
    void SetTextFieldBefore(ref Rect rectV)
    {
        rectV.y += _buttonInterval;
        rectV.x += _buttonW;
        rectV.height = _textFieldH;
    }
    void SetTextFieldAfter(ref Rect rectV)
    {
        rectV.height = _buttonH;
        rectV.x -= _buttonW;
    }
}
