using UnityEngine;

/// <summary>
/// The in-game options menu; the game is paused while it shows.
/// </summary>
public class OptionMenu : MonoBehaviour
{
    public static event System.Action<bool> OnStateChanged;

    public static OptionMenu Instance { get; private set; }

    public static bool Visible { get; private set; }

    public static bool IsShowing
    {
        get { return Visible; }
    }

    public GameObject panel;

    private void Awake()
    {
        Instance = this;
    }

    public void ShowOptions()
    {
        SetVisible(true);
    }

    public void HideOptions()
    {
        SetVisible(false);
    }

    /// <summary>
    /// Called by the menu's Restart button.
    /// </summary>
    public void Restart()
    {
        Scene.SendEvent("Restart");
    }

    private void SetVisible(bool visible)
    {
        Visible = visible;
        panel.SetActive(visible);

        if (OnStateChanged != null) OnStateChanged(visible);
    }
}
