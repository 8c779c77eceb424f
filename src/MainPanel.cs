/*
 * Plays the title screen intro, in which the play button bounces in from y 1000 and the title
 * springs up from zero scale, while a sound plays.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainPanel : MonoBehaviour
{
    public GameObject title;
    public GameObject buttonPlay;
    void Start()
    {
        //animate play button from down
        RezTween.MoveFrom(buttonPlay, 2f, "y:1000", "ease:bounceOut", RezTweenOptions.Delay(0.25f));

        //scale up - down title text
        RezTween.ScaleFrom(title, 1f, 0f, "ease:spring", RezTweenOptions.Delay(0.5f))
            .OnComplete = () => {
                // After the spring finishes, the title pulses between its current scale and 0.1
                // above it, back and forth without end.
                RezTween.ScaleTo(title, 2f, title.transform.localScale.y + 0.1f, RezTweenOptions.Repeat(-1), RezTweenOptions.Yoyo(true));
            };

        //play sfx
        Resound.PlaySFX("fall", false);
    }

    void Update()
    {
    }
}
