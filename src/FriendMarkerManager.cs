using GameSparks.Api.Requests;
using UnityEngine;

/// <summary>
/// Places a marker along the run for each friend's highscore on it, and one for the player's own best,
/// at the distance that score is worth (ScoreManager.distanceModifier points per unit).
/// </summary>
public class FriendMarkerManager : MonoBehaviour
{
    public GameObject markerPrefab;         //!< MiniHighscore
    public float markerHeight;
    public int maxMarkers = 10;

    public void InitForRun(RunData run)
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        float startX = PartyController.instance.ActiveCharacter.transform.position.x;

        // The player's own entries are told by their server id: a player not logged in to Facebook has no Facebook id to match
        GamesparksManager.instance.GetPlayerDetails((details) => new LeaderboardDataRequest()
            .SetLeaderboardShortCode("RUN_HIGHSCORE.LEVEL_ID." + run.shortCode)
            .SetEntryCount(maxMarkers)
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.LogWarning("Error when trying to get highscores for " + run.shortCode + ": " + response.Errors.JSON);
                    return;
                }

                long bestScore = -1;
                foreach (var entry in response.Data)
                {
                    long score = entry.GetNumberValue("SCORE") ?? 0;

                    // The player's own entries make one marker for their best
                    if (entry.UserId == details.UserId)
                    {
                        bestScore = System.Math.Max(bestScore, score);
                    }
                    else
                    {
                        SpawnMarker(startX, score).Setup(entry);
                    }
                }

                if (bestScore >= 0)
                {
                    SpawnMarker(startX, bestScore).Setup(bestScore);
                }
            }));
    }

    MiniHighscore SpawnMarker(float startX, long score)
    {
        float distance = (float)score / Mathf.Max(1, ScoreManager.instance.distanceModifier);

        GameObject marker = Instantiate(markerPrefab, transform);
        marker.transform.position = new Vector3(startX + distance, markerHeight, 0);
        return marker.GetComponent<MiniHighscore>();
    }
}
