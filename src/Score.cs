/*
 * Each frame until the player collides, shows the distance travelled as the score; when the score
 * beats the stored high score, it saves it and submits it to the leaderboard.
 */
using UnityEngine;
using TMPro;

public class Score : MonoBehaviour
{
    public Transform player;
    public TextMeshProUGUI score, gameoverText;
    public PlayerControls playMov;

    // Update is called once per frame
    void Update()
    {
        if (!playMov.collisionFlag)
        {
            // A z of 30 shows 10; the format "0" rounds to a whole number.
            score.text = (player.position.z / 3).ToString("0");
            gameoverText.text = score.text;
            if (int.Parse(score.text) > GameData.instance.highscore)
            {
                GameData.instance.highscore = int.Parse(score.text);
                GoogleServices.instance.saveData();
                GoogleServices.instance.addScore2LeaderBoard(int.Parse(score.text));
            }
        }
    }
}
