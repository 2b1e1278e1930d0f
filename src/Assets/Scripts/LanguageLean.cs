/*
 * Picks one localization key and returns it as a string, using two levels of selection.
 * LanguageLean holds a category selector, currentType, and one object per category. GetPhrase uses
 * currentType to pick the System, Button or Dialog object. That object's GetPhrase then uses its
 * own page field to pick one of its per-page enum fields, and returns the name of the member
 * stored there. All selectors and enum fields are plain public fields, so callers set them before
 * calling GetPhrase. Left at zero, they give System, Login and the first member of each enum.
 */
using System;
using UnityEngine;

/// <summary>
/// Lets Unity serialize an instance held in a field of a Unity object, together with the public
/// fields below, so the selectors can be set in the Inspector.
/// </summary>
[Serializable]
public class LanguageLean
{
    #region 語言類別

    /// <summary>
    /// Chooses which nested object GetPhrase reads. Inside this class the name Type means this
    /// enum, not System.Type. Values are numbered explicitly because Unity stores enum fields as
    /// their integer, so renumbering would remap selections already saved.
    /// </summary>
    public enum Type
    {
        System = 0,
        Button = 1,
        Dialog = 2
    }
    #endregion
    #region 語言類型
    /// <summary>
    /// Numbered explicitly so stored values keep their meaning. ChineseSimpilified is 4, after
    /// Korean, rather than next to ChineseTraditional.
    /// </summary>
    public enum Language
    {
        ChineseTraditional = 0,
        English = 1,
        Japanese = 2,
        Korean = 3,
        ChineseSimpilified = 4
    }
    #endregion

    #region 頁面類型
    /// <summary>
    /// Shared page selector for all three nested classes. Each nested class declares one enum and
    /// one field per member here, and has a matching case in its GetPhrase. A new Page member needs
    /// that enum, field and case in System, Button and Dialog, or that page falls through to the
    /// empty string.
    /// </summary>
    public enum Page
    {
        Login = 0,
        Menu = 1,
        GameList = 2,
        GameRoom = 3,
        InGame = 4,
        GameCreate = 5,
        GamePractice = 6,
        Wallet = 7,
        Profile = 8,
        Shop = 9,
        Setting = 10,
        Common = 11
    }
    #endregion

    #region 目前語言設定
    /// <summary>
    /// Read by GetPhrase to choose the category object.
    /// </summary>
    public Type currentType;
    /// <summary>
    /// GetPhrase does not read currentPage. The page that decides the phrase is the page field of
    /// the chosen nested object.
    /// </summary>
    public Page currentPage;


    /// <summary>
    /// Within LanguageLean the name System binds to the nested class below, not the System
    /// namespace. The initializers make all three category objects exist before GetPhrase
    /// dereferences them.
    /// </summary>
    public System system = new System();
    public Button button = new Button();
    public Dialog dialog = new Dialog();

    #endregion

    #region 字眼擷取
    /// <summary>
    /// Returns the key name. For example, currentType = Button, button.page = Menu and button.menu
    /// = menu_03btn give "menu_03btn". A stored integer not defined in Type, such as 5, reaches the
    /// default case and yields an empty string.
    /// </summary>
    public string GetPhrase()
    {
        switch (currentType)
        {
            case Type.System: return system.GetPhrase();
            case Type.Button: return button.GetPhrase();
            case Type.Dialog: return dialog.GetPhrase();
            default: return string.Empty;
        }
    }
    #endregion


    [Serializable]
    public class System
    {
        /// <summary>
        /// Chooses which per-page field this object's GetPhrase reads. It is set independently of
        /// the outer currentPage.
        /// </summary>
        public Page page;

        #region 系統頁面枚舉
        #region 登入介面
        /// <summary>
        /// Member names double as the returned key text, so renaming a member changes the string
        /// GetPhrase produces.
        /// </summary>
        public enum Login
        {
            logo = 0,
            id_input = 1,
            pwd_input = 2,
            refererid_input = 3,
            confirm_pwd_input = 4,
            email_input = 5,
            register_title = 6,
            register_id = 7,
            register_pwd = 8,
            testfield_id = 9,
            testfield_refererid = 10,
            remember_idpwd = 11
        }

        public Login login;
        #endregion
        #region 主頁面
        public enum Menu
        {
            /// <summary>
            /// Single placeholder member: for its only defined value, the Menu page returns
            /// "Empty".
            /// </summary>
            Empty = 0
        }
        public Menu menu;
        #endregion

        #region 遊戲房間
        public enum GameList
        {
            gamelist_title = 0,
            gamelist_search = 1,
            gamelist_roomtype = 2,
            gamelist_privacy = 3,
            gamelist_pwd = 4,
            gamelist_pwdwrong = 5,
        }
        public GameList gameList;
        #endregion

        #region 遊戲等待
        public enum GameRoom
        {
            gameroom_ready = 0
        }
        public GameRoom gameRoom;
        #endregion

        #region 遊戲場景
        public enum InGame
        {
            game_result = 0,
        }
        public InGame inGame;
        #endregion

        #region 建立房間
        public enum GameCreate
        {
            gamecreate_title = 0,
            gamecreate_bet = 1,
            gamecreate_category = 2,
            gamecreate_custombet = 3,
            gamecreate_password = 4
        };
        public GameCreate gameCreate;
        #endregion

        #region 練習賽
        public enum GamePractice
        {
            practice_resulttitle = 0,
            practice_round1 = 1,
            practice_round2 = 2,
            practice_round3 = 3,
            practice_totalscore = 4,
            practice_round = 5
        }
        public GamePractice gamePractice;
        #endregion

        #region 錢包
        public enum Wallet
        {
            wallet_title = 0,
            wallet_available = 1,
            wallet_referer = 2,
            wallet_withdrawl_title = 3,
            wallet_transfer_title = 4,
            /// <summary>
            /// Explicit numbers keep saved values stable. Inserting a member in the middle would
            /// shift every later one, for example turning a stored 7 into a different key.
            /// </summary>
            wallet_withdrawal_amount = 5, //暫定
            wallet_transfer_amount = 6, //暫定
            wallet_transfer_address = 7,
            wallet_transfer_address_textfield = 8,
            wallet_register_title = 9,
            wallet_register_email = 10,
            wallet_register_pwd = 11,
            wallet_withdrawal_pwd = 12,
            wallet_transfer_pwd = 13,
            wallet_register_warning = 14,
            wallet_register_textfield_email = 15,
            wallet_register_textfield_pwd = 16
        }
        public Wallet wallet;
        #endregion

        #region 個人資訊
        public enum Profile
        {
            profile_title = 0,
            profile_refereree = 1,
            profile_refereramount = 2,
            profile_referer = 3,
            profile_detail_title = 4,
            profile_detail_people = 5,
            profile_detail_amount = 6
        }
        public Profile profile;
        #endregion

        #region 商店
        public enum Shop
        {
            shop_title = 0,
            shop_available = 1,
            shop_own = 2
        }
        public Shop shop;
        #endregion

        #region 設定
        public enum Setting
        {
            setting_title = 0,
            setting_music = 1,
            setting_sound = 2,
            setting_lan = 3,
            setting_resetpwd_title = 4,
            setting_resetpwd_old = 5,
            setting_resetpwd_new = 6,
            setting_resetpwd_renew = 7,
            setting_resetpwd_confirm = 8,                       
        }
        public Setting setting;
        #endregion
        #region 共同區塊
        /// <summary>
        /// Placeholder like Menu: selecting Common with its defined value returns "Empty".
        /// </summary>
        public enum Common
        {
            Empty = 0
        }
        public Common common;
        #endregion
        #endregion
        /// <summary>
        /// Every Page member has its own case, so the default is only reached for an integer
        /// outside Page. Enum ToString gives the member name: page = Wallet with wallet = 12
        /// returns "wallet_withdrawal_pwd". A value with no named member, such as 20, returns its
        /// digits, "20".
        /// </summary>
        public string GetPhrase()
        {
            switch (page)
            {
                case Page.GameCreate: return gameCreate.ToString();
                case Page.GameList: return gameList.ToString();
                case Page.GamePractice: return gamePractice.ToString();
                case Page.GameRoom: return gameRoom.ToString();
                case Page.InGame: return inGame.ToString();
                case Page.Login: return login.ToString();
                case Page.Menu: return menu.ToString();
                case Page.Profile: return profile.ToString();
                case Page.Setting: return setting.ToString();
                case Page.Shop: return shop.ToString();
                case Page.Wallet: return wallet.ToString();
                case Page.Common: return common.ToString();
                default: return string.Empty;
            }
        }
    }
    /// <summary>
    /// Same layout and routing as System, but holding button key enums.
    /// </summary>
    [Serializable]
    public class Button
    {
        public Page page;

        #region 按鈕枚舉
        #region 登入介面
        /// <summary>
        /// Its default of 0 is login_btn, so an unset Button object with page Login returns
        /// "login_btn".
        /// </summary>
        public enum Login
        {
            login_btn = 0,
            register_btn = 1,
            register_back_btn = 2
        }
        public Login login;
        #endregion
        #region 主頁面
        public enum Menu
        {
            menu_01btn = 0,
            menu_02btn = 1,
            menu_03btn = 2,
            menu_04btn = 3,
            menu_05btn = 4,
            menu_06btn = 5,
        }
        public Menu menu;
        #endregion

        #region 遊戲房間
        public enum GameList
        {
            gamelist_newroombtn = 0,
            gamelist_randombtn = 1,
            gamelist_backbtn = 2,
            gamelist_joinbtn = 3,
            cancel_btn = 4
        }
        public GameList gameList;
        #endregion

        #region 遊戲等待
        public enum GameRoom
        {
            gameroom_gamestartbtn = 0,
            gameroom_readybtn = 1
        }
        public GameRoom gameRoom;
        #endregion

        #region 遊戲進行
        public enum InGame
        {
            game_leavebtn_official = 0,
            game_staybtn_official = 1,
            game_leavebtn_training = 2,
            game_staybtn_training = 3
        }
        public InGame inGame;
        #endregion

        #region 建立房間
        public enum GameCreate
        {
            gamecreate_confirmbtn = 0,
            gamecreate_publicbtn = 1,
            gamecreate_privacybtn = 2
        };
        public GameCreate gameCreate;
        #endregion

        #region 練習賽
        public enum GamePractice
        {
            practice_leavebtn = 0,
            practice_againbtn = 1
        }
        public GamePractice gamePractice;
        #endregion

        #region 錢包
        public enum Wallet
        {
            wallet_withdrawalbtn = 0,
            wallet_transfer = 1,
            wallet_withdrawal_confirm = 2,
            wallet_transfer_confirm = 3,
            wallet_registerbtn = 4,
            wallet_register_submit = 5,
            wallet_register_gobtn = 6,
            wallet_storebtn = 7,
            wallet_store_now = 8,
            wallet_store_pay = 9
        }
        public Wallet wallet;
        #endregion

        #region 個人資訊
        public enum Profile
        {
            profile_shopbtn = 0,
            profile_details = 1
        }
        public Profile profile;
        #endregion

        #region 商店
        public enum Shop
        {
            shop_purchase = 0,
            shop_cancel = 1,
            shop_back = 2
        }
        public Shop shop;
        #endregion

        #region 設定
        /// <summary>
        /// These language buttons are ordered en, ch, tw, jp, kr, which does not match the Language
        /// numbering. For example, setting_lan_enbtn is 0 while English is 1, so casting one enum
        /// to the other gives the wrong language.
        /// </summary>
        public enum Setting
        {
            setting_lan_enbtn = 0,
            setting_lan_chbtn = 1,
            setting_lan_twbtn = 2,
            setting_lan_jpbtn = 3,
            setting_lan_krbtn = 4,
            setting_resetpwdbtn = 5,
            setting_signout = 6,
            /// <summary>
            /// Same name as System.Setting.setting_resetpwd_confirm, so both objects return the
            /// identical string for it.
            /// </summary>
            setting_resetpwd_confirm = 7,
            setting_resetpwd_cancel = 8,
            setting_rules = 9,
            setting_contact = 10
        }
        public Setting setting;
        #endregion
        #region 共同區塊
        /// <summary>
        /// Keys not tied to one page. Selecting them still requires page = Common on this object.
        /// </summary>
        public enum Common
        {
            com_leave = 0,
            com_back = 1,
            com_confirm = 2,
            com_cancel = 3,
            com_yes = 4,
            com_no = 5,
            com_token_failbtn = 6
        }
        public Common common;
        #endregion
        #endregion

        /// <summary>
        /// Mirrors System.GetPhrase case for case. For example, page = Common with common =
        /// com_token_failbtn returns "com_token_failbtn".
        /// </summary>
        public string GetPhrase()
        {
            switch (page)
            {
                case Page.GameCreate: return gameCreate.ToString();
                case Page.GameList: return gameList.ToString();
                case Page.GamePractice: return gamePractice.ToString();
                case Page.GameRoom: return gameRoom.ToString();
                case Page.InGame: return inGame.ToString();
                case Page.Login: return login.ToString();
                case Page.Menu: return menu.ToString();
                case Page.Profile: return profile.ToString();
                case Page.Setting: return setting.ToString();
                case Page.Shop: return shop.ToString();
                case Page.Wallet: return wallet.ToString();
                case Page.Common: return common.ToString();
                default: return string.Empty;
            }
        }
    }
    /// <summary>
    /// Holds popup message keys per page and routes them the same way as System and Button.
    /// </summary>
    [Serializable]
    public class Dialog
    {
        public Page page;

        #region 彈窗文字枚舉
        #region 登入介面
        public enum Login
        {
            id_pwd_wrong = 0,
            id_register_wrong = 1,
            id_pwd_not_match = 2,
            email_invalid = 3
        }
        public Login login;
        #endregion
        #region 主頁面
        public enum Menu
        {
            menu_training_failed = 0
        }
        public Menu menu;
        #endregion

        #region 遊戲房間
        public enum GameList
        {
            /// <summary>
            /// Placeholder: the GameList page returns "Empty" for its only defined value.
            /// </summary>
            Empty = 0,
        }
        public GameList gameList;
        #endregion

        #region 遊戲等待
        public enum GameRoom
        {
            gameroom_unenough = 0
        }
        public GameRoom gameRoom;
        #endregion

        #region 遊戲進行
        public enum InGame
        {
            Empty = 0,
        }
        public InGame inGame;
        #endregion

        #region 建立房間
        public enum GameCreate
        {
            gamecreate_create_fail = 0
        };
        public GameCreate gameCreate;
        #endregion

        #region 練習賽
        public enum GamePractice
        {
            Empty = 0
        }
        public GamePractice gamePractice;
        #endregion

        #region 錢包
        public enum Wallet
        {
            wallet_register_go = 0,
            wallet_store_ask = 1,
            wallet_store_amount_wrong = 2,
            wallet_withdrawal_success = 3,
            wallet_withdrawal_fail = 4,
            wallet_transfer_success = 5,
            wallet_transfer_fail = 6
        }
        public Wallet wallet;
        #endregion

        #region 個人資訊
        public enum Profile
        {
            Empty = 0
        }
        public Profile profile;
        #endregion

        #region 商店
        public enum Shop
        {
            /// <summary>
            /// shop_purchase is also a Button.Shop member, so the returned string alone cannot tell
            /// a dialog key from a button key.
            /// </summary>
            shop_purchase = 0,
            shop_purchase_success = 1,
            shop_purchase_nomoney = 2
        }
        public Shop shop;
        #endregion

        #region 設定
        public enum Setting
        {
            setting_resetpwd_success = 0,
            setting_resetpwd_fail = 1,
            setting_resetpwd_repeat = 2,
            setting_singout_ask = 3,
            /// <summary>
            /// setting_rules and setting_contact repeat Button.Setting names, with different
            /// numbers (4 and 5 here, 9 and 10 there).
            /// </summary>
            setting_rules = 4,
            setting_contact = 5
        }
        public Setting setting;
        #endregion
        #region 共同區塊
        /// <summary>
        /// Shared popup keys. Their numbers are independent of Button.Common, so com_token_fail is
        /// 3 here while com_token_failbtn is 6 there.
        /// </summary>
        public enum Common
        {
            com_internet_fail = 0,
            com_tech_fail = 1,
            com_not_enough_coin = 2,
            com_token_fail = 3,
            com_maintenance = 4,
            com_after_pay = 5,
            com_update_request = 6
        }
        public Common common;
        #endregion
        #endregion

        /// <summary>
        /// Same routing as the other two objects. For example, page = Setting with setting = 3
        /// returns "setting_singout_ask". A page value outside Page returns an empty string.
        /// </summary>
        public string GetPhrase()
        {
            switch (page)
            {
                case Page.GameCreate: return gameCreate.ToString();
                case Page.GameList: return gameList.ToString();
                case Page.GamePractice: return gamePractice.ToString();
                case Page.GameRoom: return gameRoom.ToString();
                case Page.InGame: return inGame.ToString();
                case Page.Login: return login.ToString();
                case Page.Menu: return menu.ToString();
                case Page.Profile: return profile.ToString();
                case Page.Setting: return setting.ToString();
                case Page.Shop: return shop.ToString();
                case Page.Wallet: return wallet.ToString();
                case Page.Common: return common.ToString();
                default: return string.Empty;
            }
        }
    }
}
