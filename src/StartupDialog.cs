/*
 * Puts the difficulty's name and the time into the two labels, then calls the parameterless Show.
 */
using UnityEngine.UI;

public class StartupDialog : PopupDialog
{
    public Text difficultyText;
    public Text timeText;

    public void Show(GameDifficulty difficulty, int time)
    {
        difficultyText.text = difficulty.ToString();
        timeText.text = time.ToString();
        Show();
    }
}
