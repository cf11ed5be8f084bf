using UnityEngine.UI;

/// <summary>
/// Simple ui represention of a leaderboard entry. Only ui is handled here.
/// </summary>
public class UILeaderboardEntry : GARRETRAMonoBehaviour
{
    /// <summary>
    /// Displays the name of the user.
    /// </summary>
    [UnityEngine.SerializeField]
    Text userNameField;

    /// <summary>
    /// Displays the rank of the user.
    /// </summary>
    [UnityEngine.SerializeField]
    Text userRankField;

    /// <summary>
    /// Displays the score of the user.
    /// </summary>
    [UnityEngine.SerializeField]
    Text userScoreField;

    /// <summary>
    /// Sets the values for each text field.
    /// </summary>
    /// <param name="userRank">Displayed at [userRankField].text.</param>
    /// <param name="userName">Displayed at [userNameField].text.</param>
    /// <param name="userScore">Displayed at [userScoreField].text.</param>
    public void fill(string userRank, string userName, string userScore)
    {
        // All three values arrive as ready-made strings; nothing is ranked or formatted here.
        userRankField.text = userRank;
        userNameField.text = userName;
        userScoreField.text = userScore;
    }
}
