/*
 * Describes rooms offered for joining, plus a list that keeps only joinable ones.
 * GameRoomCellProperty holds a room's type, price, id, password, occupancy and state.
 * GameRoomCellList filters assigned rooms to those not started, not closed and not full, then
 * finds them by id or picks ones whose price matches a room type's coin cost.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class GameRoomCellProperty
{
    [SerializeField]
    Definition.ROOMTYPE _type;
    [SerializeField]
    int _price;
    [SerializeField]
    string _roomID;
    [SerializeField]
    string _pwd = string.Empty;
    [SerializeField]
    RoomProperty _property;
    [SerializeField]
    bool _close;
    [SerializeField]
    bool _start;
    /// <summary>
    /// Defaults to five; the Cells setter treats a room as full once People reaches this value.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    int _peopleMax = 5;
    [SerializeField]
    int _people;
    /// <summary>
    /// Private and not marked SerializeField, so Unity serialization leaves it out; set only
    /// through Timestemp.
    /// </summary>
    double _timestemp;
    public Definition.ROOMTYPE Type
    {
        get
        {
            return _type;
        }

        set
        {
            _type = value;
        }
    }

    public string RoomID
    {
        get
        {
            return _roomID;
        }

        set
        {
            _roomID = value;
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

    public int PeopleMax
    {
        get
        {
            return _peopleMax;
        }

        set
        {
            _peopleMax = value;
        }
    }

    public RoomProperty Property
    {
        get
        {
            return _property;
        }

        set
        {
            _property = value;
        }
    }

    public string Pwd
    {
        get
        {
            return _pwd;
        }

        set
        {
            _pwd = value;
        }
    }

    public int Price
    {
        get
        {
            return _price;
        }

        set
        {
            _price = value;
        }
    }

    public double Timestemp
    {
        get
        {
            return _timestemp;
        }

        set
        {
            _timestemp = value;
        }
    }

    public bool Start
    {
        get
        {
            return _start;
        }

        set
        {
            _start = value;
        }
    }

    public bool Close
    {
        get
        {
            return _close;
        }

        set
        {
            _close = value;
        }
    }
}
[System.Serializable]
public class GameRoomCellList {
    [SerializeField]
    List<GameRoomCellProperty> cells = new List<GameRoomCellProperty>();
		
	public List<GameRoomCellProperty> Cells
	{
		get
		{
			return cells;
        }

        set
        {
            // Filtering happens only on assignment: rooms with Start or Close set, or with People
            // >= PeopleMax (e.g. 5 of 5), are dropped. Later changes to a cell are not
            // re-filtered.
            cells = value.Where(item => !item.Start && !item.Close && item.People < item.PeopleMax).ToList();
        }
	}

    public GameRoomCellProperty GetProperty(string id) {
        var properties = Cells.Where(item => item.RoomID.Equals(id));
        // Throws ArgumentOutOfRangeException when no cell's RoomID equals id.
        return properties.ToList()[0];
    }

    public  List<GameRoomCellProperty> GetRandomRoomInType(Definition.ROOMTYPE type) {
    // Prefers rooms with exactly one player at the type's coin price, oldest Timestemp first, and
    // otherwise falls back to rooms with more than one. Empty rooms are never returned.
    var cell1 = Cells.Where(item => item.People == 1 && DB.GetData().RoomTypes[type].coin == item.Price).OrderBy(item => item.Timestemp);
        if (cell1.ToList().Count != 0)
        {
            return cell1.ToList();
        }
        var cell2 = Cells.Where(item => item.People > 1 && DB.GetData().RoomTypes[type].coin == item.Price).OrderBy(item => item.Timestemp);
        if (cell2.ToList().Count != 0)
        {
            return cell2.ToList();
        }
        // Reached only when cell2 is empty, so this returns an empty list.
        return cell2.ToList();
    }

    private int SortByRoomID(GameRoomCellProperty g1, GameRoomCellProperty g2)
    {
        // The arguments are swapped, so sorting with this orders RoomIDs in descending ordinal
        // order.
        return string.Compare(g2.RoomID,g1.RoomID, System.StringComparison.Ordinal);
    }
}
