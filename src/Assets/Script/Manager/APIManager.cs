/*
 * Wraps the game's server endpoints as static calls and adds chained handling for the app-online
 * check and for login. Each Call_* method packs its arguments, usually led by the stored session
 * token, into a string array and passes it to Definition.CallAPI with an endpoint constant and a
 * callback. AppOnline and LoginAPI queue optional follow-up actions and send their request through
 * a callback cached on first use. Each runs its queue when a Success response arrives. A
 * successful login stores name, token and expiry in DB.GetData(), then requests profile, room
 * category and wallet data, and their callbacks copy JSON fields into that same shared data
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DG.Tweening;

/// <summary>
/// Holds only static state, so the queues and cached callbacks are shared by every caller for the
/// life of the app.
/// </summary>
public static class APIManager
{
    /// <summary>
    /// Callback delegates are created on first use and then reused for every request of the same
    /// kind; each points at the matching private handler below.
    /// </summary>
    private static System.Action<APICallBack> _actback_system_appOnline;
    private static System.Action<APICallBack> _actback_doLogin;
    private static System.Action<APICallBack> _actback_profile;
    private static System.Action<APICallBack> _actback_wallet;
    private static System.Action<APICallBack> _actback_roomCategory;
    /// <summary>
    /// Follow-up actions waiting for a successful login response; several LoginAPI calls made
    /// before a response all land here, and the first Success handled runs them together.
    /// </summary>
    private static List<System.Action> actions = new List<Action>();
    /// <summary>
    /// Follow-up actions waiting for a successful app-online response; they are filled and drained
    /// the same way as the login queue.
    /// </summary>
    private static List<System.Action> appOnlineActions = new List<Action>();

    #region 실제 API 시스템 처리
    /// <summary>
    /// App online 여부 판단 처리를 합니다.
    /// </summary>
    /// <param name="action"></param>
    /// <param name="device"></param>
    public static void Call_SYSTEM_APPONLION_API(System.Action<APICallBack> action, Device device)
    {
        // The device goes to the server as the enum member's name through ToString.
        string[] data = { device.ToString()};
        Definition.CallAPI(Definition.SYSTEM_APP_ONLINE_API, data, action);
    }

    /// <summary>
    /// 로그인 시도 처리
    /// </summary>
    /// <param name="action"></param>
    /// <param name="name"></param>
    /// <param name="password"></param>
    public static void Call_LOGIN_API(System.Action<APICallBack> action, string name, string password)
    {
        // The array order is the order CallAPI receives the values in, so name comes before
        // password here.
        string[] data = { name, password };
        Definition.CallAPI(Definition.LOGIN_API, data, action);
    }

    /// <summary>
    /// 회원가입 처리
    /// </summary>
    /// <param name="action"></param>
    /// <param name="name"></param>
    /// <param name="email"></param>
    /// <param name="password"></param>
    /// <param name="referer_name"></param>
    public static void Call_REGISTER_API(System.Action<APICallBack> action, string name, string email, string password, string referer_name)
    {
        string[] data = { name, email, password, referer_name };
        Definition.CallAPI(Definition.REGISTER_API, data, action);
    }

    /// <summary>
    /// 방목록 리스트 요청 처리
    /// </summary>
    /// <param name="action"></param>
    public static void Call_ROOM_CATEGORY_API(System.Action<APICallBack> action)
    {
        // The token is read at call time from the shared data; APIToDo is where this class stores
        // it after a login, so calling earlier sends whatever value is stored then.
        string[] data = { DB.GetData().Token };
        Definition.CallAPI(Definition.ROOM_CATEGORY_API, data, action);
    }

    /// <summary>
    /// 비밀번호 변경 처리
    /// </summary>
    /// <param name="action"></param>
    /// <param name="old_password"></param>
    /// <param name="new_password"></param>
    public static void Call_CHANGE_PWD_API(System.Action<APICallBack> action, string old_password, string new_password)
    {
        string[] data = { DB.GetData().Token, old_password, new_password };
        Definition.CallAPI(Definition.CHANGE_PWD_API, data, action);
    }

    /// <summary>
    /// 로그아웃 처리
    /// </summary>
    /// <param name="action"></param>
    public static void Call_LOGOUT_API(System.Action<APICallBack> action)
    {
        string[] data = { DB.GetData().Token };
        Definition.CallAPI(Definition.LOGOUT_API, data, action);
    }

    /// <summary>
    /// 사용자 정보 요청 처리
    /// </summary>
    /// <param name="action"></param>
    public static void Call_PROFILE_API(System.Action<APICallBack> action)
    {
        string[] data = { DB.GetData().Token };
        Definition.CallAPI(Definition.USER_INFO_API, data, action);
    }

    /// <summary>
    /// 사용중인 총 보너스 코인 리스트 요청 처리
    /// </summary>
    /// <param name="action"></param>
    public static void Call_COIN_DETAIL_BONUS_API(System.Action<APICallBack> action)
    {
        string[] data = { DB.GetData().Token };
        Definition.CallAPI(Definition.COIN_DETAIL_BONUS_API, data, action);
    }

    /// <summary>
    /// 상점검색 처리
    /// </summary>
    /// <param name="action"></param>
    /// <param name="equipment_id"></param>
    public static void Call_MALL_INFO_API(System.Action<APICallBack> action,string equipment_id)
    {
        string[] data = { DB.GetData().Token, equipment_id };
        Definition.CallAPI(Definition.MALL_INFO_API, data, action);
    }

    /// <summary>
    /// 상점목록을 불러옴
    /// </summary>
    /// <param name="action"></param>
    public static void Call_SHOP_API(System.Action<APICallBack> action)
    {
        string[] data = { DB.GetData().Token };
        Definition.CallAPI(Definition.SHOP_API, data, action);
    }

    /// <summary>
    /// 아이템 구매처리
    /// </summary>
    /// <param name="action"></param>
    /// <param name="equipment_id"></param>
    public static void Call_PURCHASE_API(System.Action<APICallBack> action, string equipment_id)
    {
        string[] data = { DB.GetData().Token, equipment_id };
        Definition.CallAPI(Definition.PURCHASE_API, data, action);
    }

    /// <summary>
    /// 코인 전송 처리
    /// </summary>
    /// <param name="action"></param>
    /// <param name="coin"></param>
    /// <param name="user_name"></param>
    public static void Call_TRANSFER_API(System.Action<APICallBack> action, string coin, string user_name)
    {
        // Coin is passed through as a string; nothing here parses or checks the amount.
        string[] data = { DB.GetData().Token, coin, user_name };
        Definition.CallAPI(Definition.TRANSFER_API, data, action);
    }

    /// <summary>
    /// 우페이 시스템에 입금신청하기 처리
    /// </summary>
    /// <param name="action"></param>
    /// <param name="amount"></param>
    public static void Call_WOPAY_ORDER_SETUP_API(System.Action<APICallBack> action, string amount)
    {
        string[] data = { DB.GetData().Token, amount };
        Definition.CallAPI(Definition.WOPAY_ORDER_SETUP_API, data, action);
    }

    /// <summary>
    /// 우페이 계좌번호 조회
    /// </summary>
    /// <param name="action"></param>
    /// <param name="merchant_order_no"></param>
    public static void Call_WOPAY_ORDERGET_API(System.Action<APICallBack> action, string merchant_order_no)
    {
        string[] data = { DB.GetData().Token, merchant_order_no };
        Definition.CallAPI(Definition.WOPAY_ORDERGET_API, data, action);
    }

    /// <summary>
    /// 우페이 주문 취소
    /// </summary>
    /// <param name="action"></param>
    /// <param name="merchant_order_no"></param>
    public static void Call_WOPAY_ORDERCANCEL_API(System.Action<APICallBack> action, string merchant_order_no)
    {
        string[] data = { DB.GetData().Token, merchant_order_no };
        Definition.CallAPI(Definition.WOPAY_ORDERCANCEL_API, data, action);
    }

    /// <summary>
    /// 우페이 지갑생성조회
    /// </summary>
    /// <param name="action"></param>
    public static void Call_WOPAY_ACCOUNTGET_API(System.Action<APICallBack> action)
    {
        string[] data = { DB.GetData().Token };
        Definition.CallAPI(Definition.WOPAY_ACCOUNTGET_API, data, action);
    }

    /// <summary>
    /// 우페이 지갑생성 설정
    /// </summary>
    /// <param name="action"></param>
    /// <param name="email"></param>
    /// <param name="password"></param>
    public static void Call_WOPAY_ACCOUNTSETUP_API(System.Action<APICallBack> action, string email, string password)
    {
        string[] data = { DB.GetData().Token, email, password };
        Definition.CallAPI(Definition.WOPAY_ACCOUNTSETUP_API, data, action);
    }

    /// <summary>
    /// 우페이 출금신청 처리
    /// </summary>
    /// <param name="action"></param>
    /// <param name="amount"></param>
    public static void Call_WOPAY_TRANSFERSAPPLY_API(System.Action<APICallBack> action, string amount)
    {
        string[] data = { DB.GetData().Token, amount };
        Definition.CallAPI(Definition.WOPAY_TRANSFERSAPPLY_API, data, action);
    }

    /// <summary>
    /// 우페이 출금 리스트 조회 처리
    /// </summary>
    /// <param name="action"></param>
    /// <param name="coin"></param>
    public static void Call_WOPAY_TRANSFERS_API(System.Action<APICallBack> action, string coin)
    {
        string[] data = { DB.GetData().Token, coin };
        Definition.CallAPI(Definition.WOPAY_TRANSFERS_API, data, action);
    }

    /// <summary>
    /// 대전수 감소 처리
    /// </summary>
    /// <param name="action"></param>
    public static void Call_ROOM_TRAINING_FINISHED_API(System.Action<APICallBack> action)
    {
        // Sends the token plus a fixed second value; no caller argument feeds this request.
        string[] data = { DB.GetData().Token, "a"};
        Definition.CallAPI(Definition.ROOM_TRAINING_FINISHED_API, data, action);
    }

    /// <summary>
    /// 대전수 조회 처리
    /// </summary>
    /// <param name="action"></param>
    public static void Call_ROOM_GET_TRAINING_COUNT_API(System.Action<APICallBack> action)
    {
        string[] data = { DB.GetData().Token};
        Definition.CallAPI(Definition.ROOM_GET_TRAINING_COUNT_API, data, action);
    }
    #endregion

    #region APIManager 커스텀 처리
    /// <summary>
    /// App이 Online인지 체크하는 함수
    /// </summary>
    public static void AppOnline(System.Action action = null)
    {

		// Android players report Device.Android, while iPhone and every other platform, including
		// the editor, report Device.Ios; the initial value is always replaced by one of the
		// branches.
		var data = Device.Android;
		if (Application.platform == RuntimePlatform.Android)
		{
			data = Device.Android;
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			data = Device.Ios;
		}
		else
		{
			data = Device.Ios;
		}
		// A null action is not queued, so AppOnline() with no argument still sends the request but
		// adds nothing to run afterwards.
		if (action != null)
            appOnlineActions.Add(action);
        if (_actback_system_appOnline == null)
            _actback_system_appOnline = AppOnlineAPIToDo;
        // Every call sends a new request even if one is already pending; because the queue is
        // shared, the first Success response runs the actions from all of them.
        Call_SYSTEM_APPONLION_API(_actback_system_appOnline, data);
    }

    /// <summary>
    /// AppOnline API를 실행 후 서버에서 어떻게 할 것인가를 결정하는 부분
    /// </summary>
    private static void AppOnlineAPIToDo(APICallBack www)
    {
        APIStatus result_type = www.Status;

        switch (result_type)
        {
            case APIStatus.Success:
                // The comparison is numeric. With VERSION_CODE "1.2" and a server appOnline of
                // 1.3, 1.2 < 1.3 gives Update, and an equal or lower server value gives Online.
                // Parsed as floats, "1.10" becomes 1.1 and counts as lower than 1.9.
                float server_version = NewTonJsonUtil.TryValue<float>(www.Data, "appOnline");
                // InvariantCulture makes the dot the decimal separator whatever the device locale
                // is.
                float device_version = float.Parse(Definition.VERSION_CODE, System.Globalization.CultureInfo.InvariantCulture);

                if (device_version < server_version) // 서버의 버젼이 더 높을 때
                {
                    Definition.APP_ONLINE_STATE = Definition.AppOnlineState.Update;
                }
                else // 같거나 낮을 때
                {
                    Definition.APP_ONLINE_STATE = Definition.AppOnlineState.Online;
                }
                if (appOnlineActions.Count > 0)
                {
                    // The queue is copied and cleared before anything runs, so an action that
                    // calls AppOnline again adds to the fresh list for the next response instead
                    // of running in this pass.
                    var queued = appOnlineActions.ToArray();
                    appOnlineActions.Clear();
                    foreach (System.Action action in queued)
                    {
                        if (action != null)
                            action();
                    }
                }

                break;
            // Only Fail shows a dialog. The other non-success statuses leave APP_ONLINE_STATE
            // unchanged and keep queued actions waiting for a later Success.
            case APIStatus.Fail :
				DialogManager.instance.ShowDialog(LanguageLean.Dialog.Common.com_tech_fail, LanguageLean.Button.Common.com_confirm);
                break;
            case APIStatus.TechError:
                break;
            case APIStatus.Abnormal:
                break;
            case APIStatus.TokenUpdate:
                break;
            case APIStatus.LoginFail:
                break;
        }

    }

    /// <summary>
    /// The optional action is queued to run after the next successful login response, not after
    /// this particular request.
    /// </summary>
    public static void LoginAPI(System.Action action = null)
    {
        if (action != null)
            actions.Add(action);
        if (_actback_doLogin == null)
            _actback_doLogin = APIToDo;
        // Logs in with the ID and password already held in DB.GetData(), so they must be set
        // before this call.
        Call_LOGIN_API(_actback_doLogin, DB.GetData().ID, DB.GetData().Password);
    }

    private static void ProfileAPI()
    {
        if (_actback_profile == null)
            _actback_profile = ProfileAPIToDo;
        Call_PROFILE_API(_actback_profile);
    }

    private static void RoomCategoryAPI()
    {
        if (_actback_roomCategory == null)
            _actback_roomCategory = RoomCategoryAPIToDo;
        Call_ROOM_CATEGORY_API(_actback_roomCategory);
    }

    private static void WalletAPI()
    {
        if (_actback_wallet == null)
            _actback_wallet = WalletAPIToDo;
        Call_WOPAY_ACCOUNTGET_API(_actback_wallet);
    }

    private static void APIToDo(APICallBack www)
    {
        APIStatus result_type = www.Status;

        switch (result_type)
        {
            case APIStatus.Success:
                // Expected shape: Data.user holds name, token and token_expire, and the date field
                // of the token_expire object is stored as a string.
                JObject data = NewTonJsonUtil.TryValue<JObject>(www.Data, "user");
                DB.GetData().ID = NewTonJsonUtil.TryValue<string>(data, "name");
                DB.GetData().Token = NewTonJsonUtil.TryValue<string>(data, "token");
                JObject expire = NewTonJsonUtil.TryValue<JObject>(data, "token_expire");
                DB.GetData().TokenExpire = NewTonJsonUtil.TryValue<string>(expire, "date");
                // These three requests are sent only after the token is stored, because each one
                // reads DB.GetData().Token while building its data.
                ProfileAPI();
                RoomCategoryAPI();
                WalletAPI();
                // Queued actions run right after the three requests are issued. This handler does
                // not wait for the profile, room category or wallet callbacks, so actions cannot
                // count on that data being filled.
                if (actions.Count > 0)
                {
                    var queued = actions.ToArray();
                    actions.Clear();
                    foreach (System.Action action in queued)
                    {
                        if (action != null)
                            action();
                    }
                }

                break;
			case APIStatus.Fail:
				// 표현방식이 없습니다.
				break;
			// Wrong credentials show a dialog and Fail shows nothing; in both cases the queued
			// actions stay queued for the next successful login. Statuses not listed pass through
			// the switch with no effect.
			case APIStatus.LoginFail:
				DialogManager.instance.ShowDialog(LanguageLean.Dialog.Login.id_pwd_wrong, LanguageLean.Button.Common.com_confirm);
                break;

        }
    }

    private static void ProfileAPIToDo(APICallBack www)
    {
        APIStatus result_type = www.Status;

        switch (result_type)
        {
            case APIStatus.Success :
                // Fields sit under Data.user.user_info; referer, email, coin, bonus, training
                // count, level and group figures are copied into the shared data.
                JObject allData = NewTonJsonUtil.TryValue<JObject>(www.Data, "user");
                JObject data = NewTonJsonUtil.TryValue<JObject>(allData, "user_info");
                DB.GetData().RefererID = NewTonJsonUtil.TryValue<string>(data, "referer_user_id");
                // WalletEmail is also written by WalletAPIToDo. Both requests are sent together
                // after login, so whichever response is handled last decides the stored value.
                DB.GetData().Wallet.WalletEmail = NewTonJsonUtil.TryValue<string>(data, "email");
                DB.GetData().Wallet.Coin = NewTonJsonUtil.TryValue<float>(data, "coin");
                DB.GetData().Wallet.Bonus = NewTonJsonUtil.TryValue<float>(data, "bonus");
                DB.GetData().Tranining.Count = NewTonJsonUtil.TryValue<int>(data, "training_count");
                // level_code is cast to Level without a range check, so a code with no matching
                // member becomes an unnamed Level value.
                DB.GetData().Organization.Level = (Level)NewTonJsonUtil.TryValue<int>(data, "level_code");
                DB.GetData().Organization.People = NewTonJsonUtil.TryValue<int>(data, "group_user_count");
                DB.GetData().Organization.Bet = NewTonJsonUtil.TryValue<int>(data, "group_bet_total");
                break;
            case APIStatus.Abnormal:
				// 표현방식이 없습니다.
				break;
        }
    }

    private static void RoomCategoryAPIToDo(APICallBack www)
    {
        APIStatus result_type = www.Status;

        switch (result_type)
        {
            case APIStatus.Success:
                // The room list is read straight from the top-level data, unlike the profile,
                // which sits under user.
                JObject data = www.Data;
                JArray allData = NewTonJsonUtil.TryValue<JArray>(data, "roomCategorys");

                foreach (JObject roomData in allData)
                {
                    // The category must match a ROOMTYPE member name exactly, case included, or
                    // Enum.Parse throws and the rooms after it are not processed. Only fields of
                    // the entry already held for that type are updated.
                    Definition.ROOMTYPE type = (Definition.ROOMTYPE)System.Enum.Parse(typeof(Definition.ROOMTYPE), NewTonJsonUtil.TryValue<string>(roomData, "category"));
                    int coin = NewTonJsonUtil.TryValue<int>(roomData, "coin");
                    int min_coin = NewTonJsonUtil.TryValue<int>(roomData, "min_coin");
                    int max_coin = NewTonJsonUtil.TryValue<int>(roomData, "max_coin");

                    DB.GetData().RoomTypes[type].coin = coin;
                    DB.GetData().RoomTypes[type].min_coin = min_coin;
                    DB.GetData().RoomTypes[type].max_coin = max_coin;
                }

                break;
            case APIStatus.Abnormal:
                // 표현방식이 없습니다.
                break;
            case APIStatus.TechError:
                break;
        }
    }

    /// <summary>
    /// Stores the linked wallet's details when they exist; every non-success status leaves the
    /// stored wallet fields as they were.
    /// </summary>
    private static void WalletAPIToDo(APICallBack www)
    {
        APIStatus result_type = www.Status;

        switch (result_type)
        {
            case APIStatus.Success:
				// Data.accountData supplies the linked wallet's email and account number.
				JObject data = NewTonJsonUtil.TryValue<JObject>(www.Data, "accountData");

                DB.GetData().Wallet.WalletEmail = NewTonJsonUtil.TryValue<string>(data, "email");
                DB.GetData().Wallet.WalletAccount = NewTonJsonUtil.TryValue<string>(data, "account");
                break;

            case APIStatus.Fail: // 이 두가지 방식은 우페이 지갑연동을 하지 않아 값이 없을 수 있으므로 아무것도 처리하지 않는다.
				// 표현방식이 없습니다.
				break;
            case APIStatus.Abnormal:
				// 표현방식이 없습니다.
				break;
            case APIStatus.TechError:
				// 표현방식이 없습니다.
				break;
        }
    }

	// 게임 내 화면 dialog
	public static bool NetWorkAvailable(object www)
	{
		// Compares the argument's string form with ServerAPI.NETWORK_UNSTABABLE; a match shows the
		// connection dialog and returns false, and anything else returns true. The argument must
		// be non-null because ToString is called on it.
		if (www.ToString().Equals(ServerAPI.NETWORK_UNSTABABLE))
		{
			DialogManager.instance.ShowDialog(LanguageLean.Dialog.Common.com_internet_fail, LanguageLean.Button.Common.com_confirm);
			return false;
		}
		return true;
	}

	#endregion

}
