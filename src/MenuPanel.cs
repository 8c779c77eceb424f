/*
 * Slides every child up into place one after another, then checks the hard-mode unlock state. A
 * value of 2 shows the hard button as unlocked from the start. A value of 1 plays the unlock
 * animation once and stores 2 so that it does not play again.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPanel : MonoBehaviour
{
    public Image normalButton;
    public Image hardButton;

    void Start()
    {
        InitButtonState();

        RezTween rezTween = null;

        for (int i = 0; i < transform.childCount; i++)
        {
            rezTween =
                RezTween.MoveFrom(transform.GetChild(i).gameObject, 1f, "y:-300", RezTweenOptions.Delay(i * .1F), "ease:backOut");
        }
        // Only the last child's tween gets the callback, because all the tweens have equal
        // durations and its 0.1-second step delay makes it end last.
        rezTween.OnComplete = () =>
        {
            UpdateButtonState();
        };
    }

    void InitButtonState()
    {
        if (Game.unlockedHard == 2)
        {
            InitButton(hardButton);
        }
    }

    void InitButton(Image button)
    {
        button.color = Color.white;
        Destroy(button.gameObject.GetChild("LockIcon"));
    }

    void UpdateButtonState()
    {
        if (Game.unlockedHard == 1)
        {
            UnlockButton(hardButton);
            Game.unlockedHard = 2;
        }
    }

    void UnlockButton(Image button)
    {
        RezTween.ColorTo(button, Color.white, 0.8f);

        var child = button.gameObject.GetChild("LockIcon");
        RezTween.ScaleTo(child, 0.8f, 1.5f);
        RezTween.AlphaTo(child.GetComponent<Image>(), 0.8f, 0);
    }

    void Update()
    {

    }
}
