using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Switches scenes behind the transition screen: fades it in, loads the scene, fades it out.
/// </summary>
public static class SceneSwitchR
{
    private static bool isRunning;
    private static System.Action afterTransition;

    public static void To(string sceneName)
    {
        isRunning = true;

        GameObject screen = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Transition"));
        Object.DontDestroyOnLoad(screen);

        RezTween.AlphaFromTo(screen.GetComponent<Image>(), 0.5f, 0f, 1f).OnComplete = () =>
        {
            SceneManager.LoadScene(sceneName);

            RezTween.AlphaTo(screen, 0.5f, 0f, "delay:0.5").OnComplete = () =>
            {
                Object.Destroy(screen);
                isRunning = false;

                System.Action actions = afterTransition;
                afterTransition = null;
                if (actions != null) actions();
            };
        };
    }

    /// <summary>
    /// Runs the action once the running transition has ended, at once when none runs.
    /// </summary>
    public static void ExecuteAfterTransition(System.Action action)
    {
        if (isRunning)
        {
            afterTransition += action;
        }
        else
        {
            action();
        }
    }
}
