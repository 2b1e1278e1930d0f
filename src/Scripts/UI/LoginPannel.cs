/*
 * Drives the login screen: it binds the remember toggle to the stored flag and enables the login
 * button only while both fields hold text. On Start, a stored token with ReLogin unset skips the
 * form. If DT.Compare holds for the current UTC time and the stored expiry, it calls LoginAPI;
 * otherwise it connects the socket and loads Menu at once. Otherwise ReLogin is cleared and, when
 * remembering is on, the saved ID and password are filled in.
 */
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LoginPannel : NavPanel
{
    public InputField id, pwd;
    public Toggle rememberID_PWD;
    public Button login, register;

    private static UnityAction<bool> hg;

    // Use this for initialization
    void Start()
    {
        APIManager.AppOnline(null);

        rememberID_PWD.isOn = DB.GetData().RecordID_PWD;
        rememberID_PWD.onValueChanged.AddListener((isOn) =>
        {
            DB.GetData().RecordID_PWD = isOn;
        });

        id.onValueChanged.AddListener(Input);
        pwd.onValueChanged.AddListener(Input);
        login.onClick.AddListener(LoginClick);
        register.onClick.AddListener(ReisterClick);
        login.interactable = false;

        // The return at the end of this branch also skips the AudioManager stop at the end of
        // Start.
        if (!DB.GetData().Token.Equals(string.Empty) && !DB.GetData().ReLogin)
        {

            //使用Token民參並判斷Toekn過去沒
            DateTime expired = DateTime.Parse(DB.GetData().TokenExpire);
            if (DT.Compare(DateTime.UtcNow, expired))
            {
                Debug.Log("[Token Expired] Now:" + DateTime.UtcNow + " Expired:" + expired);
                APIManager.LoginAPI(EnterMenu);
            }
            else
            {
                //連線完畢後後轉場
                SocketManager.Connect();
                SceneLoader.instance.LoadSceneAsync(SceneLoader.Scenes.Menu, false);
            }
            return;
        }

        if (DB.GetData().ReLogin)
        {
            DB.GetData().ReLogin = false;

            if (DB.GetData().RecordID_PWD)
            {
                // The Input listeners are already attached, so filling the fields here runs Input
                // and enables the login button.
                id.text = DB.GetData().ID;
                pwd.text = DB.GetData().Password;
            }
        }

        AudioManager.instanse.Stop();
    }

    void LoginClick()
    {
        DB.GetData().ID = id.text;
        DB.GetData().Password = pwd.text;

        APIManager.LoginAPI(EnterMenu);
    }

    void EnterMenu()
    {
        //連線完畢後後轉場
        SocketManager.Connect();
        SceneLoader.instance.LoadSceneAsync(SceneLoader.Scenes.Menu, false);
    }

    void ReisterClick()
    {
        this.navController.OpenPanel("RegisterPannel");
    }

    /// <summary>
    /// The argument is ignored; both fields are read each time, so a change to either one updates
    /// the button.
    /// </summary>
    void Input(string str)
    {
        if (id.text.Equals(string.Empty) || pwd.text.Equals(string.Empty))
        {
            login.interactable = false;
        }
        else
        {
            login.interactable = true;
        }
    }
}
