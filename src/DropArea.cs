/*
 * Turns a UI rectangle into a trigger zone that tracks the object which last entered it and tells
 * listeners through OnEnter and OnLeave.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(BoxCollider2D))]
public class DropArea : MonoBehaviour
{
    [SerializeField]
    [Tooltip("A draggable UI which currently in drop area")]
    private GameObject currentGameObject;

    public System.Action<GameObject> OnEnter;
    public System.Action<GameObject> OnLeave;

    void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset, so a kinematic
        // trigger sized to the rect is set up without manual work; for example, a 200x80 rect
        // gives a 200x80 collider.
        GetComponent<Rigidbody2D>().isKinematic = true;
        var col = GetComponent<BoxCollider2D>();
        Rect rect = (transform as RectTransform).rect;
        col.isTrigger = true;
        col.size = new Vector2(rect.width, rect.height);
    }

    public GameObject CurrentGameObject { get { return currentGameObject; } }

    void Start()
    {
        currentGameObject = null;
    }

    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (OnEnter != null)
        {
            OnEnter.Invoke(collision.gameObject);
        }

        currentGameObject = collision.gameObject;
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        // Clears only when the tracked object leaves, so another object exiting leaves the current
        // one in place.
        if (collision.gameObject == currentGameObject)
        {
            currentGameObject = null;
        }

        if (OnLeave != null)
        {
            OnLeave.Invoke(collision.gameObject);
        }
    }
}
