/*
 * Keeps one save object in static fields, restores it at startup from an encrypted file in the
 * persistent data folder, and writes it back when the app loses focus or quits. Only the first
 * instance to wake loads it. Flush serialises with JsonUtility, DES-encrypts and Base64-encodes,
 * and Sync undoes those steps in reverse order.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using static FontLanguage;

public class DB : MonoBehaviour
{
    public ScriptableObject db;
    public ScriptableObject fl;
    private static ScriptableObject _db;
    private static ScriptableObject _fl;
    private byte[] _bytes;

    /// <summary>
    /// Returns null until some instance has run Awake, or when the stored object is not a T.
    /// </summary>
    public static T GetData<T>() where T : ScriptableObject
    {
        return _db as T;
    }

    public static UserData GetData()
    {
        return _db as UserData;
    }

    public static FL GetFL()
    {
        // Enum.Parse throws when the current language name has no matching member, and the indexer
        // throws when that language has no dictionary entry.
        LanguageLean.Language language = (LanguageLean.Language)Enum.Parse(typeof(LanguageLean.Language), Lean.Localization.LeanLocalization.CurrentLanguage);
        return (_fl as FontLanguage).fLDictionary[language];
    }

    public static void SignOut()
    {
        string path = Path.Combine(Application.persistentDataPath, "save_" + _db.name);
        if(File.Exists(path))
        {
            File.Delete(path);
        }
    }
    void Awake()
    {
        if (_db == null)
        {
            InitDB();
            Sync();
        }
    }

    void InitDB()
    {
        // Yields 8 bytes, the size DES needs, used as both key and IV by Encrypt and Decrypt.
        _bytes = Encoding.ASCII.GetBytes(("lanvidex" + SystemInfo.deviceUniqueIdentifier.Substring(0, 4)).Substring(0, 8));
        _fl = fl;
        #region Testing Part
        _db = db;
        #endregion
    }
    void Sync()
    {
        string path = Path.Combine(Application.persistentDataPath, "save_" + _db.name);
        if (File.Exists(path))
        {
            StreamReader reader = File.OpenText(path);
            string fromJsonOverwrite = Decrypt(reader.ReadToEnd());
            reader.Close();
            // Only fields present in the JSON are replaced; the rest keep their asset values.
            JsonUtility.FromJsonOverwrite(fromJsonOverwrite, _db);
            Debug.Log("Sync Data:\n" + path);
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            Flush();
        }
    }

    void OnApplicationQuit()
    {
        Flush();
    }

    string Decrypt(string decrypt)
    {
        if (string.IsNullOrEmpty(decrypt))
        {
            return String.Empty;
        }
        DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
        MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(decrypt));
        CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoProvider.CreateDecryptor(_bytes, _bytes),
                                                     CryptoStreamMode.Read);
        StreamReader reader = new StreamReader(cryptoStream);
        return reader.ReadToEnd();
    }
    string Encrypt(string encrypt)
    {
        if (string.IsNullOrEmpty(encrypt))
        {
            return String.Empty;
        }
        DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
        MemoryStream memoryStream = new MemoryStream();
        CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoProvider.CreateEncryptor(_bytes, _bytes),
                                                     CryptoStreamMode.Write);
        StreamWriter writer = new StreamWriter(cryptoStream);
        writer.Write(encrypt);
        writer.Flush();
        // Writes the padded last block; GetBuffer may also hold spare capacity, hence the Length
        // bound on the return.
        cryptoStream.FlushFinalBlock();
        writer.Flush();
        return Convert.ToBase64String(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
    }
    [ContextMenu("Flush")]
    public void Flush()
    {
        // Rebuilds the key and re-points the static field at this instance's asset before saving.
        InitDB();
        // Sync and SignOut use save_ plus the asset name, so they find this file when that name is
        // Data.
        var path = Path.Combine(Application.persistentDataPath, "save_Data");
        string toJson = JsonUtility.ToJson(_db);
        StreamWriter writer = File.CreateText(path);
        string encrypt = Encrypt(toJson);
        writer.Write(encrypt);
        writer.Close();
    }
}
