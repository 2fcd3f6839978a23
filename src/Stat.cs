using UnityEngine;

/// <summary>
/// The number of finished games, kept in PlayerPrefs.
/// </summary>
public class Stat
{
    const string TOTAL_GAME_PLAYED = "totalGamePlayed";

    public static string GetTotalGamePlayed()
    {
        return PlayerPrefs.GetInt(TOTAL_GAME_PLAYED).ToString();
    }

    public static void IncreaseTotalGamePlayed()
    {
        PlayerPrefs.SetInt(TOTAL_GAME_PLAYED, PlayerPrefs.GetInt(TOTAL_GAME_PLAYED) + 1);
    }
}
