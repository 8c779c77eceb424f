/*
 * Relays the messages OnStartAnimation and OnCompleteAnimation, received by name, to
 * inspector-assigned UnityEvents.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEvent : MonoBehaviour {
	/// Collect callbacks from animations.

	public UnityEvent onStart;
	public UnityEvent onComplete;
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	void OnStartAnimation() {
		onStart.Invoke ();
	}
	
	void OnCompleteAnimation() {
		onComplete.Invoke ();
	}
}
