/*
 * Writes the given rank, user name and score strings into the three text fields of one leaderboard
 * row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStatisticsLeaderboardEntry : GARRETRAMonoBehaviour
{
    [SerializeField]
    private Text rankText;

    [SerializeField]
    private Text userText;

    [SerializeField]
    private Text scoreText;

    public void setup(string rank, string userName, string score)
    {
        rankText.text = rank;
        userText.text = userName;
        scoreText.text = score;
    }
}
