/*
 * Every static call adds a RezTween component to one shared runner object and returns it, and the
 * global alias lets code use it as FennetoTween. Create reads the options, and Run stores begin
 * and apply closures that capture the start and end values and set the interpolated value. Update
 * drives the delay, the one-time begin, the eased progress, the repeats and the completion calls.
 * Destroy marks a tween stopped at once, since the component itself goes only at the end of the
 * frame.
 */
global using FennetoTween = RezTween;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's tween library. Each tween is a component on one hidden object that is kept across
/// scene loads, so the frame step advances it. Options are "x:1", "y:50", "ease:spring",
/// "delay:0.5" or RezTweenOptions, in any order.
/// </summary>
public class RezTween : MonoBehaviour
{
    /// <summary>
    /// Null until the first tween is created.
    /// </summary>
    private static GameObject runner;

    public System.Action OnStart;
    public System.Action OnComplete;

    private GameObject target;
    /// <summary>
    /// Destroyed Unity objects compare equal to null, so this flag tells a tween whose target is
    /// gone from a DelayedCall that never had one.
    /// </summary>
    private bool hasTarget;
    private float duration;
    private float delay;
    private float elapsed;
    /// <summary>
    /// Counts the runs after the first; a negative value repeats forever, since it is never counted
    /// down to zero.
    /// </summary>
    private int repeat;
    private bool yoyo;
    /// <summary>
    /// With yoyo, this flips on each repeat, so progress runs from 1 back to 0.
    /// </summary>
    private bool backward;
    private bool started;
    private bool stopped;
    private string ease = "linear";
    /// <summary>
    /// Values for x, y and z taken from the options, null where no option names that axis.
    /// </summary>
    private float?[] axes = new float?[3];

    /// <summary>
    /// begin captures the values, apply sets the value for a progress k, and call runs once on
    /// completion.
    /// </summary>
    private System.Action begin;
    private System.Action<float> apply;
    private System.Action call;

    private static RezTween Create(GameObject target, float duration, object[] options)
    {
        if (runner == null)
        {
            runner = new GameObject("RezTween");
            DontDestroyOnLoad(runner);
        }

        RezTween tween = runner.AddComponent<RezTween>();
        tween.target = target;
        tween.hasTarget = target != null;
        tween.duration = duration;

        // Each option is read through its ToString and split on ":". ease keeps its text, and
        // every other value is parsed with the invariant culture.
        foreach (object option in options)
        {
            string[] pair = option.ToString().Split(':');
            if (pair[0] == "ease")
            {
                tween.ease = pair[1];
                continue;
            }

            float value = float.Parse(pair[1], CultureInfo.InvariantCulture);
            switch (pair[0])
            {
                case "delay": tween.delay = value; break;
                // Truncated, so "repeat:2.7" gives 2.
                case "repeat": tween.repeat = (int)value; break;
                case "yoyo": tween.yoyo = value != 0; break;
                // Any other name indexes axes by its first letter minus 'x'; for example, "y:50"
                // sets axes[1] to 50 and "z:0" sets axes[2].
                default: tween.axes[pair[0][0] - 'x'] = value; break;
            }
        }

        return tween;
    }

    /// <summary>
    /// The vector with the axes that the options name set to their values.
    /// </summary>
    private Vector3 Axes(Vector3 vector)
    {
        // For example, with "y:50", Axes((1, 2, 3)) gives (1, 50, 3).
        return new Vector3(axes[0] ?? vector.x, axes[1] ?? vector.y, axes[2] ?? vector.z);
    }

    /// <summary>
    /// Runs from one value to the other, both taken from the current value when the tween starts;
    /// with jump they are taken now and the value is set at once to the first.
    /// </summary>
    private RezTween Run<T>(System.Func<T> get, System.Action<T> set, System.Func<T, T, float, T> lerp,
        bool jump, System.Func<T, T> from, System.Func<T, T> to)
    {
        // a and b are shared by both closures: begin fills them, and apply interpolates between
        // them by k.
        T a = default(T), b = default(T);
        // Without jump, begin runs at the first frame after the delay, so the values come from the
        // property then, not when the tween was made.
        begin = () =>
        {
            a = from(get());
            b = to(get());
        };
        apply = k => set(lerp(a, b, k));

        // With jump, begin is cleared so Update doesn't read the values again. For example,
        // ScaleFrom(o, 1, 0) sets scale 0 at once and grows back to the scale o had at the call.
        if (jump)
        {
            begin();
            begin = null;
            apply(0);
        }

        return this;
    }

    private RezTween Move(bool jump, System.Func<Vector3, Vector3> from, System.Func<Vector3, Vector3> to)
    {
        Transform t = target.transform;
        // Unclamped interpolation lets overshooting eases such as spring and backOut carry the
        // value past the end.
        return Run(() => t.localPosition, v => t.localPosition = v, Vector3.LerpUnclamped, jump, from, to);
    }

    private RezTween Scale(bool jump, System.Func<Vector3, Vector3> from, System.Func<Vector3, Vector3> to)
    {
        Transform t = target.transform;
        return Run(() => t.localScale, v => t.localScale = v, Vector3.LerpUnclamped, jump, from, to);
    }

    private RezTween Paint(Graphic graphic, bool jump, System.Func<Color, Color> from, System.Func<Color, Color> to)
    {
        return Run(() => graphic.color, c => graphic.color = c, Color.LerpUnclamped, jump, from, to);
    }

    private static Color WithAlpha(Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }

    public static RezTween MoveBy(GameObject target, float duration, params object[] options)
    {
        RezTween tween = Create(target, duration, options);
        // The offset is the named axes over zero; for example, "x:100" ends 100 further along x
        // than wherever the object is when the tween starts.
        return tween.Move(false, v => v, v => v + tween.Axes(Vector3.zero));
    }

    /// <summary>
    /// From the absolute local coordinates that the options give back to the current position.
    /// </summary>
    public static RezTween MoveFrom(GameObject target, float duration, params object[] options)
    {
        RezTween tween = Create(target, duration, options);
        // Unnamed axes are filled from the current position, so only the named ones jump.
        return tween.Move(true, tween.Axes, v => v);
    }

    public static RezTween ScaleTo(GameObject target, float duration, float scale, params object[] options)
    {
        return Create(target, duration, options).Scale(false, v => v, v => Vector3.one * scale);
    }

    public static RezTween ScaleTo(GameObject target, float duration, params object[] options)
    {
        RezTween tween = Create(target, duration, options);
        // Unnamed axes keep the scale they have when the tween starts.
        return tween.Scale(false, v => v, tween.Axes);
    }

    public static RezTween ScaleFrom(GameObject target, float duration, float scale, params object[] options)
    {
        return Create(target, duration, options).Scale(true, v => Vector3.one * scale, v => v);
    }

    public static RezTween ScaleFromTo(GameObject target, float duration, float from, float to, params object[] options)
    {
        return Create(target, duration, options).Scale(true, v => Vector3.one * from, v => Vector3.one * to);
    }

    public static RezTween AlphaTo(GameObject target, float duration, float alpha, params object[] options)
    {
        return AlphaTo(target.GetComponent<Graphic>(), duration, alpha, options);
    }

    public static RezTween AlphaTo(Graphic graphic, float duration, float alpha, params object[] options)
    {
        // Only alpha changes; the colour's RGB at start is kept at both ends.
        return Create(graphic.gameObject, duration, options).Paint(graphic, false, c => c, c => WithAlpha(c, alpha));
    }

    public static RezTween AlphaFromTo(Graphic graphic, float duration, float from, float to, params object[] options)
    {
        return Create(graphic.gameObject, duration, options).Paint(graphic, true, c => WithAlpha(c, from), c => WithAlpha(c, to));
    }

    public static RezTween ColorTo(Graphic graphic, Color color, float duration, params object[] options)
    {
        return Create(graphic.gameObject, duration, options).Paint(graphic, false, c => c, c => color);
    }

    /// <summary>
    /// Shows the object and toggles it count times over the duration, ending shown.
    /// </summary>
    public static RezTween Blink(GameObject target, float duration, float count, params object[] options)
    {
        RezTween tween = Create(target, duration, options);
        // No begin is set, so nothing is captured. For example, with count 4 over duration 1, the
        // object shows for k below 0.25, hides to 0.5, shows to 0.75, hides, and shows again at k
        // 1.
        tween.apply = k => target.SetActive(k >= 1 || (int)(k * count) % 2 == 0);
        return tween;
    }

    public static RezTween DelayedCall(float delay, System.Action call)
    {
        // The wait is passed as the duration, with no target and no apply, so call runs when
        // progress reaches 1; a zero delay calls on the first Update.
        RezTween tween = Create(null, delay, new object[0]);
        tween.call = call;
        return tween;
    }

    /// <summary>
    /// Stops the tween and nulls the reference.
    /// </summary>
    public static void Clear(ref RezTween tween)
    {
        if (tween != null)
        {
            // Destroy marks it stopped, so neither call nor OnComplete will run.
            tween.Destroy();
        }

        tween = null;
    }

    /// <summary>
    /// Stops the delayed call and nulls the reference; with complete its call runs now.
    /// </summary>
    public static void StopDelayedCall(ref RezTween tween, bool complete)
    {
        // A finished tween was destroyed in Update before its call ran, so stopped is already true
        // and complete cannot run the call a second time.
        if (tween != null && !tween.stopped)
        {
            tween.Destroy();
            if (complete && tween.call != null) tween.call();
        }

        tween = null;
    }

    /// <summary>
    /// Stops the tween where it is, without completing it.
    /// </summary>
    public void Destroy()
    {
        // The flag makes Update return at once until the deferred Destroy(this) removes the
        // component.
        stopped = true;
        Destroy(this);
    }

    private void Update()
    {
        if (stopped) return;

        // A tween whose object was destroyed stops.
        if (hasTarget && target == null)
        {
            Destroy();
            return;
        }

        elapsed += Time.deltaTime;
        // Nothing is applied during the delay, so a tween without jump leaves the property
        // untouched until then.
        if (elapsed < delay) return;

        if (!started)
        {
            started = true;
            if (begin != null) begin();
            if (OnStart != null) OnStart();
        }

        // For example, with duration 0.5, delay 0.2 and elapsed 0.45, k is 0.5. A zero or negative
        // duration gives 1 on the first active frame.
        float k = duration > 0 ? Mathf.Clamp01((elapsed - delay) / duration) : 1f;
        if (apply != null) apply(Ease(backward ? 1 - k : k));
        if (k < 1) return;

        if (repeat != 0)
        {
            if (repeat > 0) repeat--;
            if (yoyo) backward = !backward;
            // Resetting elapsed to the delay restarts progress without waiting again or rerunning
            // begin and OnStart, so every repeat runs between the same captured values.
            elapsed = delay;
            return;
        }

        // The last apply at k 1 has already set the end value before call and OnComplete run.
        Destroy();
        if (call != null) call();
        if (OnComplete != null) OnComplete();
    }

    private float Ease(float k)
    {
        switch (ease)
        {
            // At k 0.4 the cosine is -1, giving 1 + 0.36 = 1.36, past the end. At k 0 and 1 the
            // result is exactly 0 and 1.
            case "spring":
                // Overshoots and settles, damped towards the end.
                return 1f - (float)(System.Math.Cos(k * System.Math.PI * 2.5) * (1 - k) * (1 - k));
            // After the shift, k 1 gives 1 and k 0 gives 0; k 0.7 gives about 1.08, an overshoot
            // before settling.
            case "backOut":
                k -= 1;
                return k * k * (2.70158f * k + 1.70158f) + 1;
            case "backIn":
                // Dips below zero first; for example, k 0.3 gives about -0.08.
                return k * k * (2.70158f * k - 1.70158f);
            case "bounceOut":
                // Four parabola pieces that touch 0.75, 0.9375 and 0.984375 and end at exactly 1
                // when k is 1.
                if (k < 1 / 2.75f) return 7.5625f * k * k;
                if (k < 2 / 2.75f) { k -= 1.5f / 2.75f; return 7.5625f * k * k + 0.75f; }
                if (k < 2.5f / 2.75f) { k -= 2.25f / 2.75f; return 7.5625f * k * k + 0.9375f; }
                k -= 2.625f / 2.75f;
                return 7.5625f * k * k + 0.984375f;
        }

        // Any other name, including the default "linear", leaves k unchanged.
        return k;
    }
}
