/*
 * Asset wrapping a GameRoomCellList so a room list can be edited and stored in the inspector.
 */
using UnityEngine;

public class GameRoomCellListDev : ScriptableObject
{
    [SerializeField]
    GameRoomCellList _gameRoomCellList = new GameRoomCellList();

    public GameRoomCellList GameRoomCellList
    {
        get
        {
            return _gameRoomCellList;
        }

        set
        {
            _gameRoomCellList = value;
        }
    }
}
