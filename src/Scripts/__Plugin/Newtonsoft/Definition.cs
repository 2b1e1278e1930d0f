using System.Collections.Generic;
using UnityEngine;

public static class Definition
{
    public const string VERSION_CODE = "1.0";

    public enum AppOnlineState
    {
        Update,
        Online,
        Review,
    }

    public enum ROOMTYPE
    {
        L = 0,
        M = 1,
        H = 2,
        C = 3
    }

    /// <summary>
    /// Unlike the constants around it, this can be reassigned at run time; it starts as Online.
    /// </summary>
    public static AppOnlineState APP_ONLINE_STATE = AppOnlineState.Online;

    /// <summary>
    /// {0} and {1} are composite-format slots, so the string has to be formatted with an id and
    /// then a token before it is usable.
    /// </summary>
    public const string ForumURL = "https://forum.example/user/app-user/login?id={0}&token={1}";

    /// <summary>
    /// Read once, when the class is first initialized; the built-in base is used only when API_URL
    /// is unset. A supplied value must end with a slash, because endpoint paths are appended with
    /// no separator: a base ending in "api" would turn coin/transfer into "apicoin/transfer".
    /// </summary>
    private static readonly string APIOfficial = System.Environment.GetEnvironmentVariable("API_URL") ?? "https://api.example/api/";
    private const string APIDemo = "http://api-demo.example/api/";

    /// <summary>
    /// Static initializers run in textual order, so this must stay below APIOfficial and above
    /// every endpoint string. Moved below them, the endpoints would be built from a null base and
    /// become bare paths such as "coin/transfer".
    /// </summary>
    private static readonly string APIUrl = APIOfficial;

    private static readonly string CoinTransfer = APIUrl + "coin/transfer";
    private static readonly string CoinDailyBonus = APIUrl + "coin/dailyBonus";

    private static readonly string MallList = APIUrl + "mall/list";
    private static readonly string MallInfo = APIUrl + "mall/info";
    private static readonly string MallBuy = APIUrl + "mall/buy";

    private static readonly string RoomCategory = APIUrl + "room/category";
    private static readonly string RoomTrainingFinished = APIUrl + "room/trainingFinished";
    private static readonly string RoomGetTrainingCount = APIUrl + "room/getTrainingCount";

    private static readonly string SystemAppOnline = APIUrl + "system/appOnline";

    private static readonly string UserLogin = APIUrl + "user/login";
    private static readonly string UserSign = APIUrl + "user/sign";
    private static readonly string UserChangePw = APIUrl + "user/changePw";
    private static readonly string UserInfo = APIUrl + "user/info";
    private static readonly string UserLogout = APIUrl + "user/logout";

    /// <summary>
    /// The three order URLs are identical, as are the two account and the two transfers URLs. The
    /// descriptors tell them apart only by HTTP method, e.g. order is POST in
    /// WOPAY_ORDER_SETUP_API, GET in WOPAY_ORDERGET_API and PUT in WOPAY_ORDERCANCEL_API.
    /// </summary>
    private static readonly string WopayOrderSetUp = APIUrl + "wopay/order";
    private static readonly string WopayOrderGet = APIUrl + "wopay/order";
    private static readonly string WopayOrderCancel = APIUrl + "wopay/order";
    private static readonly string WopayAccountGet = APIUrl + "wopay/account";
    private static readonly string WopayAccountSetUp = APIUrl + "wopay/account";
    private static readonly string WopayTransfersApply = APIUrl + "wopay/transfers";
    private static readonly string WopayTransfers = APIUrl + "wopay/transfers";

    /// <summary>
    /// ParamsKey gives the order that the value array passed to CallAPI must follow. The ID is the
    /// key the callback is stored under, and every ID in this class differs from the others.
    /// </summary>
    public static API SYSTEM_APP_ONLINE_API = new API
    {
        ID = "SYSTEM_APP_ONLINE_API",
        URL = SystemAppOnline,
        Method = Method.GET,
        ParamsKey = new List<string>
        {
            "device",
        }
    };

    public static API LOGIN_API = new API
    {
        ID = "LOGIN_API",
        URL = UserLogin,
        Method = Method.GET,
        ParamsKey = new List<string>
        {
            "name",
            "password",
        }
    };

    public static API REGISTER_API = new API
    {
        ID = "REGISTER_API",
        URL = UserSign,
        Method = Method.POST,
        ParamsKey = new List<string>
        {
            "name",
            "email",
            "password",
            "referer_name",
        }
    };

    public static API ROOM_CATEGORY_API = new API
    {
        ID = "ROOM_CATEGORY_API",
        URL = RoomCategory,
        Method = Method.GET,
        ParamsKey = new List<string>
        {
             "token",
        }
    };

    public static API CHANGE_PWD_API = new API
    {
        ID = "CHANGE_PWD_API",
        URL = UserChangePw,
        Method = Method.POST,
        ParamsKey = new List<string>
        {
             "token",
             "old_password",
             "new_password",
        }
    };

    public static API LOGOUT_API = new API
    {
        ID = "LOGOUT_API",
        URL = UserLogout,
        Method = Method.GET,
        ParamsKey = new List<string>
        {
             "token",
        }
    };

    public static API USER_INFO_API = new API
    {
        ID = "USER_INFO_API",
        URL = UserInfo,
        Method = Method.GET,
        ParamsKey = new List<string>
        {
            "token",
        }
    };

    public static API COIN_DETAIL_BONUS_API = new API
    {
        ID = "COIN_DETAIL_BONUS_API",
        URL = CoinDailyBonus,
        Method = Method.GET,
        ParamsKey = new List<string>
        {
             "token",
        }
    };

    public static API MALL_INFO_API = new API
    {
        ID = "MALL_INFO_API",
        URL = MallInfo,
        Method = Method.GET,
        ParamsKey = new List<string>
        {
            "token",
            "equipment_id",
        }
    };

    public static API SHOP_API = new API
    {
        ID = "SHOP_API",
        URL = MallList,
        Method = Method.GET,
        ParamsKey = new List<string>
        {
            "token",
        }
    };

    public static API PURCHASE_API = new API
    {
        ID = "PURCHASE_API",
        URL = MallBuy,
        Method = Method.POST,
        ParamsKey = new List<string>
        {
            "token",
            "equipment_id",
        }
    };

    public static API TRANSFER_API = new API
    {
        ID = "TRANSFER_API",
        URL = CoinTransfer,
        Method = Method.POST,
        ParamsKey = new List<string>
        {
             "token",
             "coin",
             "user_name",
        }
    };

    public static API WOPAY_ORDER_SETUP_API = new API
    {
        ID = "WOPAY_ORDER_SETUP_API",
        URL = WopayOrderSetUp,
        Method = Method.POST,
        ParamsKey = new List<string>
        {
             "token",
             "amount",
        }
    };

    /// <summary>
    /// Several of these descriptors use ID strings without the _API suffix that their field names
    /// carry, so lookups by ID must use the string value.
    /// </summary>
    public static API WOPAY_ORDERGET_API = new API
    {
        ID = "WOPAY_ORDERGET",
        URL = WopayOrderGet,
        Method = Method.GET,
        ParamsKey = new List<string>
        {
             "token",
             "merchant_order_no",
        }
    };

    public static API WOPAY_ORDERCANCEL_API = new API
    {
        ID = "WOPAY_ORDERCANCEL",
        URL = WopayOrderCancel,
        Method = Method.PUT,
        ParamsKey = new List<string>
        {
             "token",
             "merchant_order_no",
        }
    };

    public static API WOPAY_ACCOUNTGET_API = new API
    {
        ID = "WOPAY_ACCOUNTGET",
        URL = WopayAccountGet,
        Method = Method.GET,
        ParamsKey = new List<string>
        {
             "token",
        }
    };

    public static API WOPAY_ACCOUNTSETUP_API = new API
    {
        ID = "WOPAY_ACCOUNTSETUP",
        URL = WopayAccountSetUp,
        Method = Method.POST,
        ParamsKey = new List<string>
        {
             "token",
             "email",
             "password",
        }
    };

    public static API WOPAY_TRANSFERSAPPLY_API = new API
    {
        ID = "WOPAY_TRANSFERSAPPLY",
        URL = WopayTransfersApply,
        Method = Method.GET,
        ParamsKey = new List<string>
        {
             "token",
             "amount",
        }
    };

    public static API WOPAY_TRANSFERS_API = new API
    {
        ID = "WOPAY_TRANSFERS",
        URL = WopayTransfers,
        Method = Method.POST,
        ParamsKey = new List<string>
        {
             "token",
             "coin",
        }
    };

    public static API ROOM_TRAINING_FINISHED_API = new API
    {
        ID = "ROOM_TRAINING_FINISHED_API",
        URL = RoomTrainingFinished,
        Method = Method.POST,
        ParamsKey = new List<string>
        {
             "token",
             "a",
        }
    };

    public static API ROOM_GET_TRAINING_COUNT_API = new API
    {
        ID = "ROOM_GET_TRAINING_COUNT_API",
        URL = RoomGetTrainingCount,
        Method = Method.GET,
        ParamsKey = new List<string>
        {
             "token",
        }
    };

    /// <summary>
    /// Follows the same pattern as the API base: SOCKET_URL wins when it is set and is read once at
    /// type initialization. SocketURL copies it, so it too depends on declaration order.
    /// </summary>
    private static readonly string SocketOfficial = System.Environment.GetEnvironmentVariable("SOCKET_URL") ?? "ws://game-server.example:8080/";
    private const string SocketDemo = "ws://game-server-demo.example:8888/";

    public static readonly string SocketURL = SocketOfficial;

    /// <summary>
    /// This is the only overload that shows the loading dialog and sends parameters. paramValue
    /// pairs with ParamsKey by position: for LOGIN_API the array is {name, password}, and a
    /// reordered array would pair each value with the wrong key. The callback is stored under
    /// api.ID before the request is sent.
    /// </summary>
    public static void CallAPI(API api, string[] paramValue,System.Action<APICallBack> action)
    {
        DialogManager.instance.ShowLoading();
        ServerAPI.instanse.ToDos.Add(api.ID, action);
        ServerAPI.instanse.Remote(api.URL, api.ParamsKey.ToArray(), paramValue, api.ID, api.Method);
    }

    /// <summary>
    /// Passes null keys and values whatever ParamsKey declares, and shows no loading dialog.
    /// </summary>
    public static void CallAPI(API api, System.Action<APICallBack> action)
    {
        ServerAPI.instanse.ToDos.Add(api.ID, action);
        ServerAPI.instanse.Remote(api.URL, null, null, api.ID, api.Method);
    }

    /// <summary>
    /// Like the two-argument overload, but stores null as the callback under the ID.
    /// </summary>
    public static void CallAPI(API api)
    {
        ServerAPI.instanse.ToDos.Add(api.ID, null);
        ServerAPI.instanse.Remote(api.URL, null, null, api.ID, api.Method);
    }

    /// <summary>
    /// Cancellation goes by ID alone, so it targets whatever ServerAPI holds under that
    /// descriptor's ID.
    /// </summary>
    public static void StopAPI(API api)
    {
        ServerAPI.instanse.StopAPI(api.ID);
    }
}

/// <summary>
/// Plain holder describing one endpoint. Definition creates one static instance per server call,
/// and the CallAPI overloads read its fields.
/// </summary>
public class API
{
    public string ID;
    public string URL;
    public Method Method;
    /// <summary>
    /// Parameter names in send order; only the three-argument CallAPI uses them.
    /// </summary>
    public List<string> ParamsKey;
}
