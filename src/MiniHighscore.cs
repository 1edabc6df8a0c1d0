/*
 * Leaderboard row that fills in the name, integer score and Facebook profile picture. The data
 * comes either from a leaderboard entry or, for the local player, from a raw score labelled You.
 * The border is coloured with yourColor when the id matches the signed-in Facebook id, and
 * theirColor otherwise.
 */
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.UI;

public class MiniHighscore : MonoBehaviour
{
    public Image profilePic;
    public Text scoreLabel;
    public Text nameLabel;

    public Image surround;

    public Color yourColor;
    public Color theirColor;

    public void Setup(LeaderboardDataResponse._LeaderboardData data)
    {
        nameLabel.text = data.UserName;

        // The score value is cast to int, dropping any fraction.
        int score = (int)data.GetNumberValue("SCORE").Value;
        scoreLabel.text = score.ToString();

        string id = data.ExternalIds.GetString("FB");

		FacebookManager.instance.GetProfilePicture(id, SetPicture);

        // A null id always gets theirColor.
        surround.color = id != null && FacebookManager.instance.facebookID == id ? yourColor : theirColor;
	}

	public void Setup(long score)
	{
		nameLabel.text = "You";

		scoreLabel.text = score.ToString();

        string id = FacebookManager.instance.facebookID;

        FacebookManager.instance.GetProfilePicture(id, SetPicture);

        surround.color = FacebookManager.instance.facebookID == id ? yourColor : theirColor;
	}

	void SetPicture(Sprite pic)
	{
		profilePic.sprite = pic;
	}
}
