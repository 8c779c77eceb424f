/*
 * Shows and hides a popup whose own Image is both backdrop and visibility flag. Show enables it
 * and spring-scales the child box in, revealing the close button once that finishes; Hide shrinks
 * the close button first, then the box, and only afterwards deactivates the box, disables the
 * backdrop and calls onClose.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupDialog : MonoBehaviour {
   
	public GameObject box;
	public GameObject closeButton;

	public Action onClose;

	private Image _image;

	/// <summary>
	/// IsShown stays true until the hide tween ends, so ToggleShow during a hide calls Hide again.
	/// </summary>
	public bool IsShown {
		get { return Image.enabled; }
	}

	protected Image Image {
		get  {
			if (_image == null) {
				_image = GetComponent<Image> ();
			}

			return _image;
		}
	}

	protected virtual void Reset() {
		box = transform.GetChild (0).gameObject;
	}

	protected virtual void Start() {

		Image.enabled = false;
		box.SetActive (false);

	}

	void Update () {
	
	}

	public virtual void Show() {
		
		if (closeButton != null) {
			closeButton.SetActive (false);
		}
		Image.enabled = true;
		box.SetActive (true);

		RezTween.ScaleFromTo (box, 0.5f,0, 1, "ease:spring")
		.OnComplete = delegate {
			if(closeButton != null){
				closeButton.SetActive(true);
				RezTween.ScaleFromTo(closeButton, 0.5f, 0, 1, "ease:spring");
			}
		};
	}
		
	public virtual void Hide() {
		if (closeButton != null) {
			RezTween.ScaleTo (closeButton, 0.3f, 0, "ease:backIn")
				.OnComplete = TweenOut;
		} else {
			TweenOut();
		}
	}
	
	void TweenOut() {
		RezTween.ScaleTo (box, 0.5f, 0, "ease:backIn")
			.OnComplete = delegate {
			box.SetActive (false);
			Image.enabled = false;
			if (onClose != null) {
				onClose();
			}
		};
	}
	
	public virtual void ToggleShow() {
		if (IsShown) {
			Hide ();
		} else {
			Show ();
		}
	}
}
