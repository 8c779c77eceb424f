/*
 * Tracks an item's contact with plates and screen edges through 2D trigger callbacks. Entering a
 * collider tagged "Plate" records that plate and registers the item with it. Entering any other
 * trigger marks the item out of plate, and leaving any non-plate collider marks it out of screen.
 * The components are fetched lazily and cached, and Reset clears the state so the item can be
 * reused.
 */
using UnityEngine;

/// <summary>
/// Item is the element that a player controls. It contains the sprite and
/// will be assigned to a plate.
/// </summary>
public class Item : MonoBehaviour {
	private Plate plate;
	private SpriteLoader _spriteLoader;
	private BoxCollider2D _boxCollider;

	private SpriteLoader SpriteLoader {
		get {
			if (_spriteLoader == null) {
				_spriteLoader = GetComponent<SpriteLoader>();
			}

			return _spriteLoader;
		}
	}

	private BoxCollider2D BoxCollider {
		get {
			if (_boxCollider == null) {
				_boxCollider = GetComponent<BoxCollider2D>();
			}

			return _boxCollider;
		}
	}

	public string ItemName {
		get { return SpriteLoader.itemName; }
	}

	public bool IsOutOfPlate { get; private set; }
	public bool IsOutOfScreen { get; private set; }
	public bool IsCollideWithPlate {
		get { return plate != null; }
		// Setting true keeps the current plate and cannot attach a new one; setting false detaches
		// the plate.
		set { plate = value ? plate : null; }
	}

	private void Start () {}
	private void Update () {}

	public void OnTriggerEnter2D(Collider2D collision) {
		if (collision.tag == "Plate") {
			plate = collision.GetComponent<Plate>();
			plate.AddItem(this);
		} else {
			IsOutOfPlate = true;
		}
	}

	public void OnTriggerExit2D(Collider2D collision) {
		if (collision.tag != "Plate") {
			IsOutOfScreen = true;
		}
	}

	public void ShowSprite(string name) {
		SpriteLoader.Show(name);
	}

	public void SetColliderHeight(float value) {
		var s = BoxCollider.size;

		// A height at or below 1 becomes 2, and the width is raised to at least 2. For example,
		// 0.5 gives a height of 2, and 3 keeps 3.
		s.y = value > 1.0f ? value : 2.0f;
		if (s.x < 2.0f) {
			s.x = 2.0f;
		}

		BoxCollider.size = s;
	}

	public void Reset() {
		// Only the item's own link is cleared; the plate's list of items is not touched here.
		plate = null;
		IsOutOfPlate = IsOutOfScreen = false;
	}
}
