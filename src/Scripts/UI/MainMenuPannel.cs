/*
 * Sets up the main menu: each serialized ButtonOpen opens its named panel through navController,
 * while the practice and forum buttons run their own handlers. On each panel entry,
 * Definition.APP_ONLINE_STATE decides what is shown. Review hides the forum and all ButtonOpen
 * buttons. Update shows an update dialog and hides the practice, game list and wallet entries. In
 * other states, a GameManager state of Wait or Lobby opens GameListPannel at once. Practice first
 * checks the remaining training count through the API, except in Review, which loads the Game
 * scene directly.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using System;

public class MainMenuPannel : NavPanel
{
    /// <summary>
    /// Inspector-filled pair of a button and the panel name it opens; Assign adds a listener that
    /// plays the click sound and then passes that name to the given action.
    /// </summary>
    [Serializable]
    public class ButtonOpen
    {
        [SerializeField]
        Button button;
        [SerializeField]
        string destination;

        public Button Button{ get{ return button; } }
        public string Destination{ get{ return destination; } }

        public void Assign(Action<string> action)
        {
            button.onClick.AddListener(() =>
            {
                AudioManager.instanse.Play(UI.com_checkbox, 1.0f);
                action(destination);
            });
        }

    }

    public Button practiceBtn, forumBtn;
    public System.Collections.Generic.List<ButtonOpen> buttonOpens = new System.Collections.Generic.List<ButtonOpen>();

    string _audioType = "Music";
    string _audioTypeUI = "UI";

    void Start()
    {
        foreach (ButtonOpen button in buttonOpens)
        {

            // navController.OpenPanel is passed as the Action<string>, so each button opens the
            // panel named in its Destination.
            button.Assign(navController.OpenPanel);
        }

        practiceBtn.onClick.AddListener(CheckTraininfInfo);
        forumBtn.onClick.AddListener(OpenForum);
        AudioManager.instanse.Play(Music.mainmenu);
    }

    public override void OnPanelEnter(object inputData = null)
    {
        base.OnPanelEnter(inputData);

        // Review and Update both return early, so the automatic GameListPannel opening below
        // happens only in other states; nothing in this method reactivates objects they hid.
        if (Definition.APP_ONLINE_STATE == Definition.AppOnlineState.Review)
        {
            forumBtn.gameObject.SetActive(false);
            foreach (var item in buttonOpens)
            {
                item.Button.gameObject.SetActive(false);
            }
            return;
        }

        if (Definition.APP_ONLINE_STATE == Definition.AppOnlineState.Update)
        {

            DialogManager.instance.ShowDialog(LanguageLean.Dialog.Common.com_update_request, LanguageLean.Button.Common.com_confirm);
            foreach (var item in buttonOpens)
            {
                practiceBtn.gameObject.SetActive(false);
                if (item.Destination.Equals("GameListPannel") || item.Destination.Equals("WalletPannel"))
                {
                    item.Button.gameObject.SetActive(false);
                }
            }
            return;
        }

        if (GameManager.instance.CurrentState == GameManager.State.Wait || GameManager.instance.CurrentState == GameManager.State.Lobby)
        {
            navController.OpenPanel("GameListPannel");
        }


    }

    void OpenForum()
    {
        AudioManager.instanse.Play(UI.com_checkbox, 1.0f);
        // ID and token are escaped with Uri.EscapeDataString so characters such as & or = cannot
        // break the query string; Application.OpenURL opens the result outside the app.
        string url = string.Format("https://forum.game-portal.example/user/app-user/login?id={0}&token={1}",
        Uri.EscapeDataString(DB.GetData().ID), Uri.EscapeDataString(DB.GetData().Token)
        );
        Application.OpenURL(url);
    }



    private void CheckTraininfInfo()
    {
        AudioManager.instanse.Play(UI.com_checkbox, 1.0f);
        if (Definition.APP_ONLINE_STATE == Definition.AppOnlineState.Review)
        {
            GameManager.instance.PracticeOrNot = true;
            SceneLoader.instance.LoadSceneAsync(SceneLoader.Scenes.Game, true);
            return;
        }
        APIManager.Call_ROOM_GET_TRAINING_COUNT_API(TraininfInfoAPIToDo);
    }

    /// <summary>
    /// Success stores training_count and starts practice when it is above 0, otherwise it shows the
    /// failure dialog. LoginFail, Abnormal and TechError do nothing in this handler, and any other
    /// status shows the failure dialog.
    /// </summary>
    private void TraininfInfoAPIToDo(APICallBack www)
    {
        switch (www.Status)
        {
            case APIStatus.LoginFail:
                {

                    break;
                }
            case APIStatus.Success:
                {
                    int count = www.Data.Value<int>("training_count");
                    DB.GetData().Tranining.Count = count;
                    if (count <= 0)
                    {
                        DialogManager.instance.ShowDialog(LanguageLean.Dialog.Menu.menu_training_failed, LanguageLean.Button.Common.com_confirm);
                    }
                    else
                    {
                        GameManager.instance.PracticeOrNot = true;
                        SceneLoader.instance.LoadSceneAsync(SceneLoader.Scenes.Game, true);
                    }
                    break;
                }
            case APIStatus.Abnormal:
                {

                    break;
                }
            case APIStatus.TechError:
                {

                    break;
                }
            default:
                {
                    DialogManager.instance.ShowDialog(LanguageLean.Dialog.Menu.menu_training_failed, LanguageLean.Button.Common.com_confirm);
                    break;
                }
        }
    }
}
