/// <summary>
/// Ten sound names, covering kicks, ball power, hits, coins, cheering and game end.
/// </summary>
public enum Sound
{
    game_end,
    ball_power,
    ball_kick,
    ball_kick_power,
    soccer_kick,
    GetCoin2,
    Cheering,
    hit_Net,
    Hit_ground,
    Hit_water
}
