using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the game's screens. Each LEVEL value is the scene's build index; the scene left last is
/// remembered so Back returns to it.
/// </summary>
public class Navigation : MonoBehaviour
{
    public enum LEVEL
    {
        GAMEPLAY = 0,
        GAME_MODE = 1,
        INCENTIVE_WHEEL = 2,
        LANGUAGE = 3,
        PURCHASE = 4,
        MORE = 5,
        STAT = 6
    }

    public static Navigation Instance;
    LEVEL lastLevel = LEVEL.GAMEPLAY;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void LoadLevel(LEVEL level)
    {
        lastLevel = (LEVEL)SceneManager.GetActiveScene().buildIndex;
        SceneManager.LoadScene((int)level);
    }

    public void Back()
    {
        LoadLevel(lastLevel);
    }
}
