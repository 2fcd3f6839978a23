/*
 * Sets up the gameplay scene for the stored mode. Of six stair manager objects it keeps the one
 * whose index matches the mode and removes the rest, then shows the localized mode name and, if
 * requested, starts play at once. Awake deactivates the unused managers and Start destroys them.
 * Both read the mode string straight from PlayerPrefs under "modePrefab", the key GameModeManager
 * writes, while the displayed name follows GameModeManager.GAME_MODE instead.
 */
using UnityEngine;

public class ModeGamePlayWork : MonoBehaviour
{
    public static ModeGamePlayWork Instance;
    /// <summary>
    /// Must hold six objects in gameModeList order: classic, reverse, flat, one chance, vanish,
    /// slash.
    /// </summary>
    public GameObject[] stairManagerPerMode;
    public GameObject GameModeSelectButton;
    public TextMesh modeSelectText;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // Each branch reads PlayerPrefs again. The literals "classic", "reverse" and "flat" equal
        // the GameModeManager constants used in the later branches.
        if (PlayerPrefs.GetString("modePrefab") == "classic")
        { 
            // Inactive objects get no Update calls, so the five unused managers stay idle until
            // Start destroys them.
            stairManagerPerMode[0].SetActive(true);
            stairManagerPerMode[1].SetActive(false);
            stairManagerPerMode[2].SetActive(false);
            stairManagerPerMode[3].SetActive(false);
            stairManagerPerMode[4].SetActive(false);
            stairManagerPerMode[5].SetActive(false);
        }
        else if (PlayerPrefs.GetString("modePrefab") == "reverse")
        {
            stairManagerPerMode[0].SetActive(false);
            stairManagerPerMode[1].SetActive(true);
            stairManagerPerMode[2].SetActive(false);
            stairManagerPerMode[3].SetActive(false);
            stairManagerPerMode[4].SetActive(false);
            stairManagerPerMode[5].SetActive(false);
        }
        else if (PlayerPrefs.GetString("modePrefab") == "flat")
        {
            stairManagerPerMode[0].SetActive(false);
            stairManagerPerMode[1].SetActive(false);
            stairManagerPerMode[2].SetActive(true);
            stairManagerPerMode[3].SetActive(false);
            stairManagerPerMode[4].SetActive(false);
            stairManagerPerMode[5].SetActive(false);
        }
        else if (PlayerPrefs.GetString("modePrefab") == GameModeManager.ONE_CHANCE)
        {
            stairManagerPerMode[0].SetActive(false);
            stairManagerPerMode[1].SetActive(false);
            stairManagerPerMode[2].SetActive(false);
            stairManagerPerMode[3].SetActive(true);
            stairManagerPerMode[4].SetActive(false);
            stairManagerPerMode[5].SetActive(false);
        }
        else if (PlayerPrefs.GetString("modePrefab") == GameModeManager.VANISH)
        {
            stairManagerPerMode[0].SetActive(false);
            stairManagerPerMode[1].SetActive(false);
            stairManagerPerMode[2].SetActive(false);
            stairManagerPerMode[3].SetActive(false);
            stairManagerPerMode[4].SetActive(true);
            stairManagerPerMode[5].SetActive(false);
        }
        else if (PlayerPrefs.GetString("modePrefab") == GameModeManager.SLASH)
        {
            stairManagerPerMode[0].SetActive(false);
            stairManagerPerMode[1].SetActive(false);
            stairManagerPerMode[2].SetActive(false);
            stairManagerPerMode[3].SetActive(false);
            stairManagerPerMode[4].SetActive(false);
            stairManagerPerMode[5].SetActive(true);
        }
        else //classic mode if there is no selection, just for first play
        {
            // An empty or unrecognized stored string, as on a first run before any mode is chosen,
            // activates the classic manager.
            stairManagerPerMode[0].SetActive(true);
            stairManagerPerMode[1].SetActive(false);
            stairManagerPerMode[2].SetActive(false);
            stairManagerPerMode[3].SetActive(false);
            stairManagerPerMode[4].SetActive(false);
            stairManagerPerMode[5].SetActive(false);
        }
    }

    private void Start()
    {
        // Destroy completes at the end of the current frame, and the deactivation in Awake covers
        // the time until then.
        if (PlayerPrefs.GetString("modePrefab") == "classic")
        {
            Destroy(stairManagerPerMode[1]);
            Destroy(stairManagerPerMode[2]);
            Destroy(stairManagerPerMode[3]);
            Destroy(stairManagerPerMode[4]);
            Destroy(stairManagerPerMode[5]);
        }
        else if (PlayerPrefs.GetString("modePrefab") == "reverse")
        {
            Destroy(stairManagerPerMode[0]);
            Destroy(stairManagerPerMode[2]);
            Destroy(stairManagerPerMode[3]);
            Destroy(stairManagerPerMode[4]);
            Destroy(stairManagerPerMode[5]);
        }
        else if (PlayerPrefs.GetString("modePrefab") == "flat")
        {
            Destroy(stairManagerPerMode[0]);
            Destroy(stairManagerPerMode[1]);
            Destroy(stairManagerPerMode[3]);
            Destroy(stairManagerPerMode[4]);
            Destroy(stairManagerPerMode[5]);
        }
        else if (PlayerPrefs.GetString("modePrefab") == GameModeManager.ONE_CHANCE)
        {
            Destroy(stairManagerPerMode[0]);
            Destroy(stairManagerPerMode[1]);
            Destroy(stairManagerPerMode[2]);
            Destroy(stairManagerPerMode[4]);
            Destroy(stairManagerPerMode[5]);
        }
        else if (PlayerPrefs.GetString("modePrefab") == GameModeManager.VANISH)
        {
            Destroy(stairManagerPerMode[0]);
            Destroy(stairManagerPerMode[1]);
            Destroy(stairManagerPerMode[2]);
            Destroy(stairManagerPerMode[3]);
            Destroy(stairManagerPerMode[5]);
        }
        else if (PlayerPrefs.GetString("modePrefab") == GameModeManager.SLASH)
        {
            Destroy(stairManagerPerMode[0]);
            Destroy(stairManagerPerMode[1]);
            Destroy(stairManagerPerMode[2]);
            Destroy(stairManagerPerMode[3]);
            Destroy(stairManagerPerMode[4]);
        }
        else //classic mode if there is no selection, just for first play
        {
            // Mirrors Awake's fallback so that the classic manager is the one kept.
            Destroy(stairManagerPerMode[1]);
            Destroy(stairManagerPerMode[2]);
            Destroy(stairManagerPerMode[3]);
            Destroy(stairManagerPerMode[4]);
            Destroy(stairManagerPerMode[5]);
        }

        // The name is shown before auto start, which clears it again when play begins immediately.
        ModeNameShow();
        AutoStartPlay();
    }

    private void Update()
    {
    }
    
    public void AutoStartPlay()
    {
        // ModeSelect.Back sets AUTO_START, so returning from mode selection skips the wait and
        // calls DoPlay(0) directly.
        if (GameModeManager.AUTO_START)
        {
            DeleteGameNameText();
            Manage.Instance.DoPlay(0);
        }
    }
    
    public void ModeNameShow()
    {
        // Uses GAME_MODE rather than the PlayerPrefs value, and uses the mode's own string as the
        // localization key.
        if (GameModeManager.GAME_MODE == GameModeManager.CLASSIC)
        {
            modeSelectText.text = Localize.Instance.GetTextValue("classic");
        }
        else if (GameModeManager.GAME_MODE == GameModeManager.REVERSE)
        {
            modeSelectText.text = Localize.Instance.GetTextValue("reverse");
        }
        else if (GameModeManager.GAME_MODE == GameModeManager.FLAT)
        {
            modeSelectText.text = Localize.Instance.GetTextValue("flat");
        }
        else if (GameModeManager.GAME_MODE == GameModeManager.ONE_CHANCE)
        {
            modeSelectText.text = Localize.Instance.GetTextValue("one_chance");
        }
        else if (GameModeManager.GAME_MODE == GameModeManager.VANISH)
        {
            modeSelectText.text = Localize.Instance.GetTextValue("vanish");
        }
        else if (GameModeManager.GAME_MODE == GameModeManager.SLASH)
        {
            modeSelectText.text = Localize.Instance.GetTextValue("slash");
        }
        else
        {
            // An unknown mode shows no name.
            DeleteGameNameText();
        }
    }

    public void DeleteGameNameText()
    {
        modeSelectText.text = string.Empty;
    }
}
