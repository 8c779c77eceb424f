/*
 * Each StartAnimate call shows a hidden text, springs it up, then fades it out while it drifts
 * higher.
 */
using UnityEngine;

public class BonusText : MonoBehaviour
{
    Vector3 defaultPosition;

    void Start()
    {
        defaultPosition = transform.localPosition;
        RezTween.AlphaTo(gameObject, 0, 0);
    }

    public void StartAnimate()
    {
        // Restoring the position saved in Start keeps repeated calls from stacking their upward
        // moves.
        transform.localPosition = defaultPosition;

        RezTween.AlphaTo(gameObject, 0.3f, 1);
        RezTween.MoveBy(gameObject, 0.5f, "y:50", "ease:spring")
            .OnComplete = () => {
                RezTween.AlphaTo(gameObject, 0.5f, 0)
                    .OnStart = () => {
                        RezTween.MoveBy(gameObject, 0.5f, "y:180");
                    };
            };
    }

    void Update()
    {

    }
}
