/// <summary>
/// Three music choices: main menu, waiting in a room, and in game.
/// </summary>
public enum Music
{
    mainmenu,
    in_room_waiting,
    in_game
}
