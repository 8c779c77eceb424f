/// <summary>
/// The two difficulties, with Normal as zero and Hard as one.
/// </summary>
public enum GameDifficulty
{
    Normal,
    Hard
}
