/// <summary>
/// In the order of the character's expression images.
/// </summary>
public enum CharacterExpression
{
    NORMAL,
    HAPPY,
    BIG_SMILE,
    SAD,
    SURPRISED
}
