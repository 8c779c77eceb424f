/*
 * Reveals two topping images, the second half a second after the first. Each is shuffled and
 * hidden, and after its delay it is shown, faded in and slid down into place.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingIcon : MonoBehaviour {

    public ImageSwitcher topping1;
    public ImageSwitcher topping2;

	void Start ()
    {
        FadeIn(topping1);
        FadeIn(topping2, 0.5f);
	}

    private void FadeIn(ImageSwitcher topping, float delay = 0.0f)
    {
        //set random order
        topping.Randomize();

        //initial set invisible
        topping.gameObject.SetActive(false);

        RezTween.DelayedCall(delay, () =>
        {
            topping.gameObject.SetActive(true);
            RezTween.AlphaFromTo(topping.GetComponent<Image>(), 0.5f, 0f, 1f);
            // The start point is 50 above the current local y, so a y of 20 slides in from 70.
            var posY = topping.transform.localPosition.y + 50;
            RezTween.MoveFrom(topping.gameObject, 0.5f, "y:" + posY);
        });
    }

    void Update ()
    {
		
	}
}
