using System.Globalization;

/// <summary>
/// Options for RezTween beside its "key:value" strings; each one reads as such a string.
/// </summary>
public class RezTweenOptions
{
    private readonly string option;

    private RezTweenOptions(string key, float value)
    {
        option = key + ":" + value.ToString(CultureInfo.InvariantCulture);
    }

    public static RezTweenOptions Delay(float seconds)
    {
        return new RezTweenOptions("delay", seconds);
    }

    /// <summary>
    /// How many more times the tween runs after the first; -1 repeats it forever.
    /// </summary>
    public static RezTweenOptions Repeat(int count)
    {
        return new RezTweenOptions("repeat", count);
    }

    /// <summary>
    /// Each repeat runs the other way.
    /// </summary>
    public static RezTweenOptions Yoyo(bool yoyo)
    {
        return new RezTweenOptions("yoyo", yoyo ? 1 : 0);
    }

    public override string ToString()
    {
        return option;
    }
}
