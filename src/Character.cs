/*
 * Drives a character's visuals: each hand advances through its own image switcher, and any
 * expression other than NORMAL stays on screen for 1.6 units of the tween timer before a delayed
 * call switches it back to NORMAL.
 */
using UnityEngine;

public class Character : MonoBehaviour {
	public ImageSwitcher rightHandSwitcher;
	public ImageSwitcher leftHandSwitcher;
	public ImageSwitcher expressionSwitcher;

	public Plate leftPlate;
	public Plate rightPlate;

	FennetoTween waitTimer;

	private void Start () {}
	private void Update () {}

	// Change the image of a character's hand
	public void SwitchHand(string handName) {
		// Any name other than "RightHand" advances the left hand.
		if (handName == "RightHand") {
			rightHandSwitcher.ActiveImage++;
		} else {
			leftHandSwitcher.ActiveImage++;
		}
	}

	public void SetExpression(CharacterExpression expression) {
		// Cancels a pending revert so that an older timer cannot reset a newer expression early.
		if (waitTimer != null) {
			waitTimer.Destroy();
			waitTimer = null;
		}

		expressionSwitcher.Show((int)expression);
		if (expression != CharacterExpression.NORMAL) {
			waitTimer = FennetoTween.DelayedCall(1.6f, () => {
				expressionSwitcher.Show((int)CharacterExpression.NORMAL);
			});
		}
	}
}
