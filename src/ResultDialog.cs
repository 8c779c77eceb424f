/*
 * Raises the stored high score if this round beat it, submits the high score with the chosen
 * difficulty, adds the earned experience, then fills the three labels and shows the dialog.
 */
using UnityEngine.UI;

public class ResultDialog : PopupDialog
{
    public Text scoreText;
    public Text highscoreText;
    public Text expText;

    public void Show(int score, int exp)
    {
        if (score > Game.CurrentHighscore)
        {
            Game.CurrentHighscore = score;
        }

        Game.SubmitScore(Game.CurrentHighscore, Game.selectedDifficulty);
        Game.exp += exp;

        scoreText.text = score.ToString();
        highscoreText.text = Game.CurrentHighscore.ToString();
        expText.text = exp.ToString();
        Show();
    }
}
