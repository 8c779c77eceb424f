using UnityEngine;

/// <summary>
/// Shown on the first round; a tap closes it and lets the round go on.
/// </summary>
public class TutorialPanel : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            gameObject.SetActive(false);
            Scene.SendEvent("CompleteTutorial");
        }
    }
}
