/*
 * A navigation panel that shows the current user's ID, referrer, organization level, member count
 * and bet total, and slides an avatar between four horizontal positions as the panel enters,
 * exits, pauses or resumes. Each lifecycle hook only sets a target state, and at most one
 * coroutine at a time moves the avatar toward that state's position each frame until it is within
 * 0.01 units, so a state change mid-slide just redirects it. On enter, cached detail data from
 * PlayerPrefs is shown first, then the detail and profile APIs are called, and their callbacks
 * refill the UI and refresh the cache.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ProfilePannel : NavPanel
{
    private enum State
    {
        Enter,
        Exit,
        Resume,
        Pause
    }
    [SerializeField]
    private Transform _avator;
    [SerializeField]
    private Text _id;
    [SerializeField]
    private Text _level;
    [SerializeField]
    private Text _organizationPeople;
    [SerializeField]
    private Text _organizationBet;
    [SerializeField]
    private Text _referer;
    [SerializeField]
    private Button _detail;
    [SerializeField]
    private Button _shop;
    [SerializeField]
    private DetailLevelController _detailLevelController;

    private string _jarrayKey = "DetailJArray";
    private string _totalKey = "DetailTotalBet";

    private Coroutine _avatorRoll;
    private UserData db;

    private Vector3 _avatorOriginRotate;
    private Vector3 _avatorEnter;
    private Vector3 _avatorExit;
    private Vector3 _avatorResume;
    private Vector3 _avatorPause;

    private State _state;


    void Awake()
    {
        _detail.onClick.AddListener(DetailClick);
        _shop.onClick.AddListener(OpenShop);

        _detailLevelController.Confirm.onClick.AddListener(SwitchAvatorActive);

        // The avatar's position as placed in the scene is taken as the exit position, and the
        // other targets come from it: enter and resume centre it at x = 0, and pause mirrors x, so
        // an exit x of 400 gives a pause x of -400.
        _avatorExit = _avator.localPosition;

        _avatorEnter = new Vector3(0, _avatorExit.y, _avatorExit.z);
        _avatorResume = _avatorEnter;
        _avatorPause = new Vector3(_avatorExit.x * -1f, _avatorExit.y, _avatorExit.z);
        // Kept so each entry can reset the child's rotation to how it started.
        _avatorOriginRotate = _avator.GetChild(0).localEulerAngles;
    }

    public override void OnPanelEnter(object inputData = null)
    {
        _avator.GetChild(0).localEulerAngles = _avatorOriginRotate;
        db = DB.GetData();
        AvetorRoll(State.Enter);
        _id.text = db.ID;
        _referer.text = db.RefererID;
        // Cached values are shown before the API calls so the detail dialog has content while the
        // requests are pending.
        AssignOldDetailData();
        GetDetailAPI();
        GetProfileAPI();
    }
    public override void OnPanelExit()
    {
        base.OnPanelExit();
        AvetorRoll(State.Exit);
        if (Definition.APP_ONLINE_STATE == Definition.AppOnlineState.Review)
        {
            _shop.gameObject.SetActive(false);
        }

        Definition.StopAPI(Definition.USER_INFO_API);
    }
    public override void OnPanelDidExit()
    {
        base.OnPanelDidExit();

        // A slide still running when the exit finishes is cancelled, leaving the avatar wherever
        // it stopped.
        AvatorRollStop();
    }

    public override void OnPanelPause()
    {
        base.OnPanelPause();
        AvetorRoll(State.Pause);
    }
    public override void OnPanelDidPause()
    {
        base.OnPanelDidPause();
        AvatorRollStop();
    }

    public override void OnPanelResume()
    {
        base.OnPanelResume();
        AvetorRoll(State.Resume);
    }

    private void AvetorRoll(State state)
    {
        _state = state;
        // If a slide is already running, it reads the new _state on its next poll and heads to the
        // new target.
        if (_avatorRoll == null)
        {
            _avatorRoll = StartCoroutine(AvatorRollIE());
        }
    }

    private void AvatorRollStop()
    {
        if (_avatorRoll != null)
        {
            StopCoroutine(_avatorRoll);
            // Cleared so the next state change starts a fresh coroutine.
            _avatorRoll = null;
        }
    }

    IEnumerator AvatorRollIE()
    {
        // WaitUntil polls the predicate once per frame, and the predicate moves the avatar as a
        // side effect.
        yield return new WaitUntil(AvaterRollDetect);
        _avatorRoll = null;
    }

    private bool AvaterRollDetect()
    {
        switch(_state)
        {
            case State.Enter:
                return AvatorRollCalculate(_avatorEnter);
            case State.Exit:
                return AvatorRollCalculate(_avatorExit);
            case State.Pause:
                return AvatorRollCalculate(_avatorPause);
            case State.Resume:
                return AvatorRollCalculate(_avatorResume);
        }

        return false;
    }

    private bool AvatorRollCalculate(Vector3 pos)
    {
        // Lerp by deltaTime × 9 covers a fixed share of the remaining distance each frame (about
        // 15% at 60 fps), easing out. Lerp clamps the factor to 1 on frames longer than about 0.11
        // s.
        _avator.localPosition = Vector3.Lerp(_avator.localPosition, pos, Time.deltaTime * 9f);
        if (Vector3.Distance(_avator.localPosition, pos) <= 0.01f)
        {
            _avator.localPosition = pos;
            return true;
        }

        return false;
    }

    void SwitchAvatorActive()
    {
        // A toggle, so DetailClick hiding the avatar and the dialog's Confirm button showing it
        // again must stay paired.
        _avator.gameObject.SetActive(!_avator.gameObject.activeSelf);
    }

    void AssignOldDetailData()
    {
        string totalBet = PlayerPrefs.GetString(_totalKey, string.Empty);
        string levels = PlayerPrefs.GetString(_jarrayKey, string.Empty);
        // Cached data is used only when both keys are present; DetailAPIToDo always writes them
        // together.
        if (!string.IsNullOrEmpty(totalBet) && !string.IsNullOrEmpty(levels))
        {
            JArray jarray = JArray.Parse(levels);
            _detailLevelController.Assign(totalBet, jarray);
        }
    }


    private void DetailClick()
    {
        SwitchAvatorActive();
        _detailLevelController.Dialog.SetActive(true);
    }

    private void OpenShop()
    {
        DialogManager.instance.ShowDialog(LanguageLean.Dialog.Common.com_maintenance, LanguageLean.Button.Common.com_confirm);
    }


    private void GetDetailAPI()
    {
        APIManager.Call_COIN_DETAIL_BONUS_API(DetailAPIToDo);
    }

    private void GetProfileAPI()
    {
        APIManager.Call_PROFILE_API(Profile_APIToDo);
    }
    private void DetailAPIToDo(APICallBack www)
    {
        switch (www.Status)
        {
            // Only Fail shows an error dialog; any other non-success status is ignored.
            case APIStatus.Fail:
                {
                    DialogManager.instance.ShowDialog(LanguageLean.Dialog.Common.com_tech_fail, LanguageLean.Button.Common.com_confirm);
                }
                break;
            case APIStatus.Success:
                {

                    JObject dailyCoinTotal = NewTonJsonUtil.TryValue<JObject>(www.Data, "dailyCoinTotal");
                    int total_coin = NewTonJsonUtil.TryValue<int>(dailyCoinTotal, "total_coin");

                    JArray dailyCoinLevels = NewTonJsonUtil.TryValue<JArray>(www.Data, "dailyCoinLevels");

                    _detailLevelController.Assign(total_coin.ToString(), dailyCoinLevels);

                    // Saved under the keys that AssignOldDetailData reads on the next entry.
                    PlayerPrefs.SetString(_totalKey, total_coin.ToString());
                    PlayerPrefs.SetString(_jarrayKey, dailyCoinLevels.ToString());
                    PlayerPrefs.Save();

                    break;
                }
        }
    }

    private void Profile_APIToDo(APICallBack www)
    {
        switch (www.Status)
        {
            case APIStatus.Fail:
            // On failure the labels keep whatever they showed before.
            case APIStatus.TechError:
                break;
            case APIStatus.Success:
                {
                    JObject user = NewTonJsonUtil.TryValue<JObject>(www.Data, "user");

                    JObject user_info = NewTonJsonUtil.TryValue<JObject>(user, "user_info");

                    // The numeric level code is cast to Level, whose lowercase name later builds
                    // the localization key "profile_" plus that name.
                    db.Organization.Level = (Level)NewTonJsonUtil.TryValue<int>(user_info, "level_code");
                    db.Organization.People = NewTonJsonUtil.TryValue<int>(user_info, "group_user_count");
                    db.Organization.Bet = NewTonJsonUtil.TryValue<int>(user_info, "group_bet_total");

                    _organizationPeople.text = DB.GetData().Organization.People.ToString();
                    _organizationBet.text = "$" + DB.GetData().Organization.Bet.ToString();
                    _level.text = Lean.Localization.LeanLocalization.GetTranslationText("profile_" + DB.GetData().Organization.Level.ToString().ToLower());
                }
                break;
        }
    }
}
