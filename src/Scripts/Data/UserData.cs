using UnityEngine;
using UnityEngine.U2D;
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using Lean.Localization;

/// <summary>
/// Account state for the signed-in user. Password and token are kept only in encrypted form: their
/// properties encrypt on set and decrypt on get.
/// </summary>
public class UserData : ScriptableObject
{
    [SerializeField]
    string _ID;
    [SerializeField]
    string _Password;
    [SerializeField]
    bool _recordID_PWD;
    [SerializeField]
    string _Token;
    [SerializeField]
    string _TokenExpire;
    [SerializeField]
    bool _ReLogin;
    [SerializeField]
    string _RefererID;
    [SerializeField]
    string _WopayAuthURL;
    [SerializeField]
    ShopItemList _Shopitems = new ShopItemList();
    [SerializeField]
    SpriteAtlas _ShopitemsAtlas;
    [SerializeField]
    OwnedItems _OwnedItems;
    [SerializeField]
    RoomType _roomType = new RoomType()
    {
        {Definition.ROOMTYPE.L,new RoomTypeDetail() },
        {Definition.ROOMTYPE.M,new RoomTypeDetail()},
        {Definition.ROOMTYPE.H,new RoomTypeDetail()}
    };
    [SerializeField]
    Organization _organization;
    [SerializeField]
    Tranining _tranining;
    [SerializeField]
    Wallet _Wallet;

    public string ID
    {
        get
        {
            return _ID;
        }

        set
        {
            _ID = value;
        }
    }

    /// <summary>
    /// Decrypts on every read. Setting null or empty stores an empty string.
    /// </summary>
    public string Password
    {
        get
        {
            return Decrypt(_Password);
        }

        set
        {

            _Password = Encrypt(value);
        }
    }

    public string Token
    {
        get
        {
            return Decrypt(_Token);
        }

        set
        {
            _Token = Encrypt(value);
        }
    }

    public string TokenExpire
    {
        get
        {
            return _TokenExpire;
        }

        set
        {
            _TokenExpire = value;
        }
    }

    public string RefererID
    {
        get
        {
            return _RefererID;
        }

        set
        {
            _RefererID = value;
        }
    }

    public ShopItemList Shopitems
    {
        get
        {
            return _Shopitems;
        }

        set
        {
            _Shopitems = value;
        }
    }

    public SpriteAtlas ShopitemsAtlas
    {
        get
        {
            return _ShopitemsAtlas;
        }

        set
        {
            _ShopitemsAtlas = value;
        }
    }

    public OwnedItems OwnedItems
    {
        get
        {
            return _OwnedItems;
        }

        set
        {
            _OwnedItems = value;
        }
    }

    public RoomType RoomTypes
    {
        get
        {
            // The field initializer holds three entries, so the first read rebuilds the map with
            // four (L, M, H, C). Any map without exactly four entries is replaced and its details
            // are lost. This includes the empty map left by SignOut.
            if (_roomType.Count != 4)
            {
                _roomType = new RoomType()
                {
                    {Definition.ROOMTYPE.L,new RoomTypeDetail() },
                    {Definition.ROOMTYPE.M,new RoomTypeDetail()},
                    {Definition.ROOMTYPE.H,new RoomTypeDetail() },
                    {Definition.ROOMTYPE.C,new RoomTypeDetail() }
                };
            }
            return _roomType;
        }

        set
        {
            _roomType = value;
        }
    }

    public Organization Organization
    {
        get
        {
            return _organization;
        }

        set
        {
            _organization = value;
        }
    }

    public Tranining Tranining
    {
        get
        {
            return _tranining;
        }

        set
        {
            _tranining = value;
        }
    }

    public Wallet Wallet
    {
        get
        {
            return _Wallet;
        }

        set
        {
            _Wallet = value;
        }
    }

    public string WopayAuthURL
    {
        get
        {
            return _WopayAuthURL;
        }

        set
        {
            _WopayAuthURL = value;
        }
    }

    public bool RecordID_PWD
    {
        get
        {
            return _recordID_PWD;
        }

        set
        {
            _recordID_PWD = value;
        }
    }

    public bool ReLogin
    {
        get
        {
            return _ReLogin;
        }

        set
        {
            _ReLogin = value;
        }
    }

    /// <summary>
    /// Clears the account fields and replaces the containers with new instances. RecordID_PWD,
    /// ReLogin, WopayAuthURL and the atlas are kept. Fields are cleared directly, without going
    /// through Encrypt.
    /// </summary>
    public void SignOut() {
        _ID = string.Empty;
        _Password = string.Empty;
        _Token = string.Empty;
        _TokenExpire = string.Empty;
        _RefererID = string.Empty;
        _Wallet = new Wallet();
        _organization = new Organization();
        _OwnedItems = new OwnedItems();
        _Shopitems = new ShopItemList();
        _roomType = new RoomType();
        _tranining = new Tranining();
        DB.SignOut();
    }
    /// <summary>
    /// Key buffer, rebuilt on every Encrypt or Decrypt call.
    /// </summary>
    byte[] _bytes;
    private string Decrypt(string decrypt)
    {
        // Empty input comes back as empty, which is how cleared fields read back.
        if (string.IsNullOrEmpty(decrypt))
        {
            return string.Empty;
        }
        // The key is the four prefix characters plus the first four of the device identifier. That
        // makes 8 ASCII bytes, the DES key size, and the same bytes serve as key and IV. Text
        // encrypted on one device will not decrypt on a device whose identifier starts
        // differently. An identifier shorter than four characters makes Substring throw.
        _bytes = System.Text.Encoding.ASCII.GetBytes("KEY0" + SystemInfo.deviceUniqueIdentifier.Substring(0, 4));
        // Input must be Base64 as produced by Encrypt, otherwise FromBase64String throws.
        using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
        using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(decrypt)))
        using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(_bytes, _bytes), CryptoStreamMode.Read))
        using (StreamReader reader = new StreamReader(cs))
            return reader.ReadToEnd();
    }

    private string Encrypt(string encrypt)
    {
        if (string.IsNullOrEmpty(encrypt))
        {
            return string.Empty;
        }
        _bytes = System.Text.Encoding.ASCII.GetBytes("KEY0" + SystemInfo.deviceUniqueIdentifier.Substring(0, 4));
        using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
        using (MemoryStream ms = new MemoryStream())
        using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(_bytes, _bytes), CryptoStreamMode.Write))
        using (StreamWriter sw = new StreamWriter(cs))
        {
            // Flush pushes the writer's buffered characters into the crypto stream before
            // FlushFinalBlock pads the last block. In the reverse order the text would be lost.
            sw.Write(encrypt);
            sw.Flush();
            cs.FlushFinalBlock();
            sw.Flush();
            // GetBuffer returns the whole backing array, which can be longer than the data, so the
            // output is cut to ms.Length.
            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }
    }
}
[Serializable]
public class Wallet
{
    [SerializeField]
    float _coin;
    [SerializeField]
    float _bonus;
    [SerializeField]
    string _walletEmail = string.Empty;
    [SerializeField]
    string _walletAccount = string.Empty;

    public float Coin
    {
        get
        {
            return _coin;
        }

        set
        {
            _coin = value;
        }
    }

    public float Bonus
    {
        get
        {
            return _bonus;
        }

        set
        {
            _bonus = value;
        }
    }

    public string WalletEmail
    {
        get
        {
            return _walletEmail;
        }

        set
        {
            _walletEmail = value;
        }
    }

    public string WalletAccount
    {
        get
        {
            return _walletAccount;
        }

        set
        {
            _walletAccount = value;
        }
    }
    public override string ToString()
    {
        return string.Format("\nEmail:{0} Account:{1} Coin:{2} Bonus:{3}", WalletEmail, WalletAccount, Coin, Bonus);
    }
}
[Serializable]
public class Tranining {
    [SerializeField]
    bool _tutorialFlag;
    /// <summary>
    /// Starts at 3 for every new instance, including the one SignOut creates.
    /// </summary>
    [SerializeField]
    int _count = 3;
    public int Count
    {
        get
        {
            return _count;
        }

        set
        {
            _count = value;
        }
    }
    public bool TutorialFlag
    {
        get
        {
            return _tutorialFlag;
        }

        set
        {
            _tutorialFlag = value;
        }
    }
}
[Serializable]
public class Organization
{
    [SerializeField]
    Level _level;
    [SerializeField]
    int _people;
    [SerializeField]
    int _bet;

    public Level Level
    {
        get
        {
            return _level;
        }

        set
        {
            _level = value;
        }
    }

    public int People
    {
        get
        {
            return _people;
        }

        set
        {
            _people = value;
        }
    }

    public int Bet
    {
        get
        {
            return _bet;
        }

        set
        {
            _bet = value;
        }
    }
}
[Serializable]
public class RoomType : JDictionary<Definition.ROOMTYPE, RoomTypeDetail>
{
	
}
[Serializable]
public class RoomTypeDetail {
    public int coin;
    public int min_coin;
    public int max_coin;
}
