using UnityEngine;

/// <summary>
/// The base of each scene's controller: it takes the scene's clicks, and the events that other
/// parts send through SendEvent.
/// </summary>
public abstract class Scene : MonoBehaviour
{
    private static Scene current;

    protected virtual void Awake()
    {
        current = this;
    }

    public abstract void HandleClick(string id, string value);

    public abstract void OnEvent(string name);

    /// <summary>
    /// Hands the event to the loaded scene.
    /// </summary>
    public static void SendEvent(string name)
    {
        if (current != null)
        {
            current.OnEvent(name);
        }
    }

    protected void Show(params GameObject[] targets)
    {
        foreach (GameObject target in targets)
        {
            target.SetActive(true);
        }
    }

    protected void Hide(params GameObject[] targets)
    {
        foreach (GameObject target in targets)
        {
            target.SetActive(false);
        }
    }

    protected virtual void OnDestroy()
    {
        if (current == this)
        {
            current = null;
        }
    }
}
