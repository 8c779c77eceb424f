/*
 * Puts the given difficulty text into the label, then calls the parameterless Show.
 */
using UnityEngine.UI;

public class UnlockDialog : PopupDialog
{
    public Text difficultyText;

    public void Show(string difficulty)
    {
        difficultyText.text = difficulty;
        Show();
    }
}
