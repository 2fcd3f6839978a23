/*
 * Keeps the selected game mode name in the static GAME_MODE and persists it in PlayerPrefs under
 * MODE_PREFAB, so the choice survives restarts. A single instance survives scene loads, and any
 * duplicate destroys its own GameObject.
 */
using UnityEngine;

public class GameModeManager : MonoBehaviour
{
    public const string CLASSIC = "classic";
    public const string REVERSE = "reverse";
    public const string FLAT = "flat";
    public const string ONE_CHANCE = "one_chance";
    public const string VANISH = "vanish";
    public const string SLASH = "slash";
    
    public static GameModeManager Instance;

    public static string GAME_MODE = CLASSIC;
    public static bool AUTO_START = false;

    public const string MODE_PREFAB = "modePrefab";

    public static string[] gameModeList = new string[]
    {
        CLASSIC,
        REVERSE,
        FLAT,
        ONE_CHANCE,
        VANISH,
        SLASH
    };
    
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(transform.gameObject);
        }
        else
        {
            Destroy(transform.gameObject);
        }
        // This line also runs on duplicates, so each scene load re-reads the stored mode into
        // GAME_MODE.
        GAME_MODE = GetGameMode();
    }

    public void SetGameMode(string value)
    {
        PlayerPrefs.SetString(MODE_PREFAB, value);
    }

    public string GetGameMode()
    {
        var gameMode = PlayerPrefs.GetString(MODE_PREFAB);
        // A missing key yields an empty string, so the first run stores classic and returns it.
        if (gameMode == string.Empty || gameMode == null)
        {
            SetGameMode(CLASSIC);
            return CLASSIC;
        }
        else
        {
            return gameMode;
        }
    }
}
