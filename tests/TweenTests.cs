/*
 * Checks RezTween on bare objects: each ease, the start delay, the callbacks, repeat and yoyo, and
 * the ways a tween is stopped. Tweens begin on creation and advance only with the frames that wait
 * commands step.
 */
using UnityEngine;
using Xunit;

public class TweenTests : GameTest
{
    [Theory]
    [InlineData("linear")]
    [InlineData("spring")]
    [InlineData("bounceOut")]
    [InlineData("backOut")]
    [InlineData("backIn")]
    public void EachEaseEndsOnItsTargetAndCallsBackOnce(string ease)
    {
        GameObject o = new GameObject("Tweened");
        int started = 0, completed = 0;
        // With a 0.2 s delay, nothing starts or moves by 0.18 s. At 0.48 s the tween has started
        // but not finished, and by 0.98 s every ease lands on y 100 with each callback called
        // once.
        RezTween tween = RezTween.MoveBy(o, 0.5f, "y:100", "ease:" + ease, "delay:0.2");
        tween.OnStart = () => started++;
        tween.OnComplete = () => completed++;

        Run("wait 0.18");
        Assert.Equal((0, 0f), (started, o.transform.localPosition.y));
        Run("wait 0.3");
        Assert.Equal((1, 0), (started, completed));
        Assert.NotEqual(100, o.transform.localPosition.y);
        Run("wait 0.5");
        Assert.Equal(100, o.transform.localPosition.y, 3);
        Assert.Equal((1, 1), (started, completed));
    }

    [Fact]
    public void RepeatRunsAgainAndYoyoRunsBack()
    {
        GameObject o = new GameObject("Pulse");
        int completed = 0;
        // Repeat(1) with yoyo scales up to 2 in the first second and back to 1 in the next.
        // OnComplete fires only after both runs.
        RezTween.ScaleTo(o, 1f, 2f, RezTweenOptions.Repeat(1), RezTweenOptions.Yoyo(true)).OnComplete = () => completed++;
        // MoveFrom jumps to x 40 at once and moves back toward 0. Repeat(-1) restarts it without
        // end, so at 2.35 s it is partway through again.
        RezTween.MoveFrom(o, 0.5f, "x:40", RezTweenOptions.Repeat(-1));
        Assert.Equal(40, o.transform.localPosition.x);

        Run("wait 1.05");
        Assert.InRange(o.transform.localScale.y, 1.9f, 2f);
        Assert.Equal(0, completed);
        Run("wait 1.05");
        Assert.Equal(1, o.transform.localScale.y, 3);
        Assert.Equal(1, completed);
        Run("wait 0.25");
        Assert.InRange(o.transform.localPosition.x, 1, 39);
    }

    [Fact]
    public void ClearStopDelayedCallAndADestroyedTargetStopTweens()
    {
        int calls = 0;
        RezTween cleared = RezTween.DelayedCall(0.5f, () => calls++);
        // Clear and StopDelayedCall(false) drop their calls, and StopDelayedCall(true) runs its
        // call at once, adding 10. All three references come back null.
        RezTween.Clear(ref cleared);
        RezTween stopped = RezTween.DelayedCall(0.5f, () => calls++);
        RezTween.StopDelayedCall(ref stopped, false);
        RezTween completed = RezTween.DelayedCall(0.5f, () => calls += 10);
        RezTween.StopDelayedCall(ref completed, true);
        Assert.Equal(10, calls);
        Assert.Null(cleared ?? stopped ?? completed);

        GameObject o = new GameObject("Gone");
        RezTween.MoveBy(o, 0.5f, "y:10").OnComplete = () => calls++;
        // Destroying the target stops its tween, so that OnComplete never adds to calls. Blink
        // hides its object partway through and shows it again once done.
        Object.Destroy(o);
        GameObject blinking = new GameObject("Blinking");
        RezTween.Blink(blinking, 1f, 3);
        Run("wait 0.5");
        Assert.False(blinking.activeSelf);
        Run("wait 1");
        Assert.True(blinking.activeSelf);
        Assert.Equal(10, calls);
    }
}
