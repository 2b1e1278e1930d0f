/*
 * Drives a room-creation panel with two modes. Public mode (RoomProperty.O) picks an L, M or H bet
 * from toggles. Private mode (RoomProperty.P) uses type C with a typed bet and a password. Toggle
 * listeners keep _currentProperty and _currentType in step, InputChange clamps the typed bet, and
 * DetectCreateBtn decides whether the button is enabled. CreateRoom either appends a cell to a
 * local dev list and opens GameRoomPannel, or sends the request through SocketManager.CreateRoom.
 * The panel also registers itself with GameManager once that instance exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SocketIO;
using Lean.Localization;
using static Definition;
using System.Text.RegularExpressions;
using System.Linq;

public class RoomCreatePannel : NavPanel
{
    /// <summary>
    /// When true, CreateRoom builds the room in the _dev list instead of going through the socket.
    /// </summary>
    [SerializeField]
    private bool _devOrNot;
    /// <summary>
    /// Cast to GameRoomCellListDev inside CreateRoom.
    /// </summary>
    [SerializeField]
    private ScriptableObject _dev;

    /// <summary>
    /// Holds the last room requested on the socket path.
    /// </summary>
    public GameRoomCellProperty CurrentProperty { get; private set; }
    [SerializeField]
    private Toggle _betLowToggle;
    [SerializeField]
    private Toggle _betMediumToggle;
    [SerializeField]
    private Toggle _betHighToggle;

    /// <summary>
    /// Taken from the low toggle in Awake; the medium and high toggles are treated as sharing it.
    /// </summary>
    private ToggleGroup _toggleGroup;

    [SerializeField]
    private Toggle _publicToggle;
    [SerializeField]
    private Toggle _privacyToggle;

    [SerializeField]
    private CanvasGroup _privacyGroup;
    [SerializeField]
    private InputField _betInput;
    [SerializeField]
    private InputField _pwdInput;
    [SerializeField]
    private Button _createBtn;

    

    /// <summary>
    /// Public or private mode; together with the toggles, it decides _currentType.
    /// </summary>
    private RoomProperty _currentProperty;

    private ROOMTYPE _currentType;

    private UserData _db;

    private int _currentPrice;

    private void Awake()
    {
        _toggleGroup = _betLowToggle.group;

        // Each bet toggle reports its own room type along with its new state.
        _betLowToggle.onValueChanged.AddListener(delegate (Boolean isOn) {
            BetChange(Definition.ROOMTYPE.L, isOn);
        });
        _betMediumToggle.onValueChanged.AddListener(delegate (Boolean isOn) {
            BetChange(Definition.ROOMTYPE.M, isOn);
        });
        _betHighToggle.onValueChanged.AddListener(delegate (Boolean isOn) {
            BetChange(Definition.ROOMTYPE.H, isOn);
        });

        // Only the toggle turning on reacts, so switching between public and private calls
        // PropertyChange once.
        _publicToggle.onValueChanged.AddListener(delegate (Boolean isOn) {
            if (isOn)
            {
                PropertyChange(RoomProperty.O);
            }
        });
        _privacyToggle.onValueChanged.AddListener(delegate (Boolean isOn) {
            if (isOn)
            {
                PropertyChange(RoomProperty.P);
            }
        });

        // onEndEdit corrects the typed value, while onValueChanged only re-evaluates the button.
        _betInput.onEndEdit.AddListener(InputChange);

        _betInput.onValueChanged.AddListener(delegate (string value) {
            DetectCreateBtn();
        });

        _pwdInput.onValueChanged.AddListener(delegate (string value) {
            DetectCreateBtn();
        });

        _createBtn.onClick.AddListener(CreateRoom);

        CurrentProperty = new GameRoomCellProperty();

        _db = DB.GetData();
        // The placeholder shows the custom range, such as "100 ~ 10000" when min_coin is 100 and
        // max_coin is 10000.
        _betInput.transform.Find("Placeholder").GetComponent<Text>().text = _db.RoomTypes[ROOMTYPE.C].min_coin + " ~ " + _db.RoomTypes[ROOMTYPE.C].max_coin;

        // Listeners are already attached, so turning the toggles on here also runs BetChange and
        // PropertyChange.
        Reset();
        ResetPrivacyGroup();
    }

    IEnumerator Start()
    {
        // Waits one frame at a time until GameManager exists.
        while (GameManager.instance == null)
            yield return null;
        GameManager.instance.RoomCreatePannel = this;
    }

    public override void OnPanelEnter(object inputData = null)
    {
        _db = DB.GetData();
        // The labels are re-read on every entry, so coin values stored after registration appear.
        _betLowToggle.GetComponentInChildren<Text>().text = _db.RoomTypes[ROOMTYPE.L].coin.ToString();
        _betMediumToggle.GetComponentInChildren<Text>().text = _db.RoomTypes[ROOMTYPE.M].coin.ToString();
        _betHighToggle.GetComponentInChildren<Text>().text = _db.RoomTypes[ROOMTYPE.H].coin.ToString();
        // Each entry starts in public mode.
        PropertyChange(RoomProperty.O);
    }

    public override void OnPanelDidExit()
    {
        // Exiting and pausing both restore the public, low-bet defaults and clear the inputs.
        Reset();
        ResetPrivacyGroup();
    }

    public override void OnPanelDidPause()
    {
        Reset();
        ResetPrivacyGroup();
    }

    void CreateRoom()
    {
        if (_currentType == Definition.ROOMTYPE.C)
        {
            // Relies on the bet field holding an integer string; the button is only enabled in
            // private mode after DetectCreateBtn parses it.
            _currentPrice = int.Parse(_betInput.text);
        }
        else
        {
            _currentPrice = _db.RoomTypes[_currentType].coin;
        }


        String roomID;
        int number;
        if (_devOrNot)
        {
            // The next id comes from the last cell; for example, "#0041" becomes 41, then 42, then
            // "#0042".
            roomID = (_dev as GameRoomCellListDev).GameRoomCellList.Cells.Last().RoomID;
            roomID = roomID.Replace("#", string.Empty);
            number = int.Parse(roomID) + 1;
            roomID = "#" + number.ToString("0000");
            GameRoomCellProperty prop = new GameRoomCellProperty
            {
                RoomID = roomID,
                People = 0,
                Pwd = _pwdInput.text,
                Type = _currentType,
                Property = _currentProperty,
                Price = _currentPrice,
                Timestemp = DT.NowTimeStemp()
            };

            (_dev as GameRoomCellListDev).GameRoomCellList.Cells.Add(prop);
            navController.OpenPanel("GameRoomPannel", prop);
            navController.IGnorePannelInStack(GetComponent<NavPanel>());
        }
        else
        {
            // On this path nothing opens here; CurrentProperty keeps the requested settings while
            // the socket sends the request.
            GameRoomCellProperty prop = new GameRoomCellProperty
            {
                People = 1,
                PeopleMax = 5,
                Price = _currentPrice,
                Property = _currentProperty,
                Pwd = _pwdInput.text,
                Type = _currentType
            };


            CurrentProperty = prop;
            SocketManager.CreateRoom(_currentType.ToString(), _currentProperty.ToString(), _currentPrice.ToString(), _pwdInput.text);
        }


    }

    /// <summary>
    /// In public mode the toggled type is used; in private mode the type is always C.
    /// </summary>
    void BetChange(Definition.ROOMTYPE type, bool isOn)
    {
        if (isOn)
        {

            AudioManager.instanse.Play(UI.com_checkbox, 1f);

            if (_currentProperty == RoomProperty.O)
            {
                _currentType = type;
            }
            else if (_currentProperty == RoomProperty.P)
            {
                _currentType = ROOMTYPE.C;
            }
        }
        else
        {
            // Turning the last bet toggle off in private mode still leaves the type at C.
            if (_currentProperty == RoomProperty.P && !_toggleGroup.AnyTogglesOn())
            {
                _currentType = ROOMTYPE.C;
            }
        }
    }

    void PropertyChange(RoomProperty property)
    {
        _currentProperty = property;
        if (property == RoomProperty.O)
        {
            // If no bet toggle is on, turning the low one on fires BetChange, which sets the type
            // to L.
            if(!_toggleGroup.AnyTogglesOn())
            {
                _betLowToggle.isOn = true;
            }
            else
            {
                // Checked in order, so the last toggle found on decides the type.
                if (_betLowToggle.isOn)
                {
                    _currentType = ROOMTYPE.L;
                }
                if (_betMediumToggle.isOn)
                {
                    _currentType = ROOMTYPE.M;
                }
                if (_betHighToggle.isOn)
                {
                    _currentType = ROOMTYPE.H;
                }
            }


            // Also clears the bet and password and enables the button, since public rooms need
            // neither.
            ResetPrivacyGroup();
        }
        else
        {
            _currentType = ROOMTYPE.C;
            OpenPrivacyGroup();
        }
    }

    /// <summary>
    /// Example with min_coin 100 and max_coin 10000: "50" becomes 100; "12.7" is truncated to 12
    /// and then raised to 100. "abc", which is no longer than "10000", is replaced by "10000".
    /// </summary>
    void InputChange(String value)
    {
        try
        {
            // An empty field is left empty, and DetectCreateBtn then disables the button.
            if (value.Equals(string.Empty))
            {
                _betInput.text = value;
                return;
            }
            Boolean ismatch = Regex.IsMatch(value, @"^[0-9]+(\.[0-9]{1,5})?$");

            if (!ismatch)
            {
                int length = value.Length;

                if (length > _db.RoomTypes[ROOMTYPE.C].max_coin.ToString().Length)
                {
                    // Keeps only the last characters, as many as max_coin has digits; for example,
                    // "1234567x" becomes "4567x".
                    value = value.Remove(0, length - _db.RoomTypes[ROOMTYPE.C].max_coin.ToString().Length);
                }
                else
                {
                    value = "10000";
                }
            }


            try
            {
                int number = (int)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);

                if (number < _db.RoomTypes[ROOMTYPE.C].min_coin)
                {
                    number = _db.RoomTypes[ROOMTYPE.C].min_coin;
                }
                else if (number > _db.RoomTypes[ROOMTYPE.C].max_coin)
                {
                    number = _db.RoomTypes[ROOMTYPE.C].max_coin;
                }

                value = number.ToString();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.StackTrace);
                // When parsing fails, this fallback is stored without passing the clamp above.
                value = "10000";
            }

            _betInput.text = value;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.StackTrace);
        }

        DetectCreateBtn();
    }

    /// <summary>
    /// Public mode always enables the button. Private mode needs a non-empty, non-zero integer bet
    /// and a password of at least 4 characters.
    /// </summary>
    void DetectCreateBtn()
    {

        if (_currentProperty == RoomProperty.O)
        {
            _createBtn.interactable = true;
        }
        else
        {
            int value = 0;
            try
            {
                value = int.Parse(_betInput.text);
            }
            catch (Exception ex)
            {
                // A bet that does not parse leaves value at 0, which keeps the button disabled.
                Debug.LogError(ex.StackTrace);
            }

            Boolean isZero = value == 0;

            _createBtn.interactable = !_betInput.text.Equals(string.Empty) &&
                _pwdInput.text.Length >= 4 && !isZero;
        }
    }

    void Reset()
    {
        // Sets both toggles on in one statement; their listeners run if either was off.
        _betLowToggle.isOn = _publicToggle.isOn = true;
    }

    void ResetPrivacyGroup()
    {
        _toggleGroup.gameObject.SetActive(true);
        _betInput.gameObject.SetActive(false);
        // Hides the private-room controls and turns off their input and raycast blocking.
        _privacyGroup.alpha = 0;
        _privacyGroup.interactable = _privacyGroup.blocksRaycasts = false;
        _betInput.text = _pwdInput.text = string.Empty;

        _createBtn.interactable = true;
    }

    void OpenPrivacyGroup()
    {
        _toggleGroup.gameObject.SetActive(false);
        _betInput.gameObject.SetActive(true);
        _privacyGroup.alpha = 1;
        _privacyGroup.interactable = _privacyGroup.blocksRaycasts=true;

        // Stays disabled until DetectCreateBtn accepts the bet and the password.
        _createBtn.interactable = false;
    }
}
