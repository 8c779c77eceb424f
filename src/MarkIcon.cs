/*
 * Shows a correct or wrong mark at target and hides it after 1.5 seconds. A correct answer also
 * lifts a sign, plays stars and starts the bonus text. runningTween holds the one pending sign
 * tween, and both sign methods destroy it first so that an older tween cannot clear or move a
 * newer sign.
 */
using UnityEngine;

public class MarkIcon : MonoBehaviour
{
    public ImageSwitcher textSign;
    public BonusText bonusText;
    public Transform target;
    public ParticleSystem starsParticle;

    private RezTween runningTween;
    private Vector3 defaultTextSignPosition;

    private ImageSwitcher iconSwitcher;

    void Start ()
    {
        iconSwitcher = GetComponent<ImageSwitcher>();
        defaultTextSignPosition = textSign.transform.localPosition;
	}
	
	void Update ()
    {
	}

    public void Show(bool correct)
    {
        transform.position = target.position;

        // Index 1 is used for correct answers and 2 for wrong ones, and Hide returns to index 0.
        iconSwitcher.Show(correct ? 1 : 2);
        RezTween.Blink(textSign.gameObject, 0.5f, 5f);

        if (correct)
        {
            ShowCoolSign();
        }

        RezTween.DelayedCall(1.5f, Hide);
    }

    public void Hide()
    {
        iconSwitcher.Show(0);
    }

    public void ShowGoodSign()
    {
        // Cancels a pending blank or cool-sign rise from an earlier call so it cannot clear or
        // lift this sign; a rise cut short leaves the sign where it was, so it goes back.
        DestroyRunningTween();
        textSign.transform.localPosition = defaultTextSignPosition;

        transform.position = target.position;

        textSign.Show(1);
        // Starting from zero scale makes the sign pop up to full size over half a second.
        textSign.transform.localScale = Vector3.zero;
        RezTween.ScaleTo(textSign.gameObject, 0.5f, 1, "ease:backOut");
        // This fires 0.1 seconds after the half-second scale-up ends.
        runningTween = RezTween.DelayedCall(0.6f, () => {
            textSign.Show(0);
        });

        starsParticle.Play();

    }

    private void ShowCoolSign()
    {
        DestroyRunningTween();

        textSign.Show(2);

        starsParticle.Play();
        bonusText.StartAnimate();

        runningTween = RezTween.MoveBy(textSign.gameObject, 0.5f, "y:180", "delay:0.5", "ease:spring");
        runningTween.OnComplete = () => {
            textSign.Show(0);
            // Resetting the position here makes the next 180-unit rise start from the saved spot
            // again.
            textSign.transform.localPosition = defaultTextSignPosition;
        };
    }

    private void DestroyRunningTween()
    {
        if (runningTween != null)
        {
            runningTween.Destroy();
            runningTween = null;
        }
    }
}
