/// <summary>
/// The game's achievements as named values, numbered from zero in order.
/// </summary>
public enum GameAchievements
{
    Hardcore,
    LevelUp,
    Commoner,
    HardBoiled,
    HighFive,
    PancakeMaster,
    BedtimeNormal,
    BedtimeHard
}
