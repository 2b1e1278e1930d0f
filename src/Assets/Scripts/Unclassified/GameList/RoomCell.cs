/*
 * Shows one room's ID, price and occupancy on a list cell, and on a button press passes the stored
 * room ID to the callback given in Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static Definition;

public class RoomCell : MonoBehaviour
{
    [SerializeField] private Text _roomIDText;
    [SerializeField] private Text _money;
    [SerializeField] private Text _people;
    [SerializeField] private Button _button;

    private string _roomID;

    public Action<string> action;

    private void Awake()
    {
        // The listener is added once; Show only swaps the callback.
        _button.onClick.AddListener(Click);
    }

    public void Show(GameRoomCellProperty property, Action<string> action)
    {
        _roomIDText.text = string.Empty;
        if (property.Property == RoomProperty.P)
            _roomIDText.text = "Lock ";
        _roomID = property.RoomID;
        _roomIDText.text += property.RoomID.ToUpper();

        // Type C shows its own price with two decimals; other types show the coin value from the
        // room-type table.
        if (property.Type == Definition.ROOMTYPE.C)
            _money.text = $"{property.Price.ToString("0.00")}";
        else
            _money.text = $"{DB.GetData().RoomTypes[property.Type].coin}";

        _people.text = $"{property.People}/{property.PeopleMax}";

        // Clearing before adding means a reused cell calls only the newest callback.
        this.action = null;
        this.action += action;
    }

    private void Click()
    {
        action?.Invoke(_roomID);
    }
}
