/// <summary>
/// Five seats, PlayerA to PlayerE, valued 0 to 4 by default.
/// </summary>
public enum PlayerSit
{
    PlayerA,
    PlayerB,
    PlayerC,
    PlayerD,
    PlayerE
}
