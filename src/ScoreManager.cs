/*
 * Tracks the running score of a game and, at game over, compares it with a best kept in
 * PlayerPrefs under a separate key for each game mode. IncreaseScore updates the on-screen counter
 * and asks SocialService to check score-based achievements. SaveHighScore stores a beaten best,
 * submits it to that mode's leaderboard and writes the best label. SetScoreToGameOverUI writes the
 * final score. SocialService reads the static score field and the high-score properties directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static ScoreManager Instance = null;

    public static int highScoreClassicMode { get { return PlayerPrefs.GetInt("key_hs"); } }
    public static int highScoreReverseMode { get { return PlayerPrefs.GetInt("key_hs_reverse"); } }
    public static int highScoreFlatMode { get { return PlayerPrefs.GetInt("key_hs_flat"); } }
    public static int highScoreVanishMode { get { return PlayerPrefs.GetInt("key_hs_vanish"); } }
    public static int highScoreSlashMode { get { return PlayerPrefs.GetInt("key_hs_slash"); } }
    public static int highScoreOneChanceMode { get { return PlayerPrefs.GetInt("key_hs_one-chance"); } }

    /// <summary>
    /// Shared static counter that SocialService reads when matching achievement thresholds; this
    /// class never resets it.
    /// </summary>
    public static int score = 0;
    public static int lastScore = 0;

    public Text UIGamePlayScore;
    public Text UIGameOverScore;
    public Text UIGameOverHighScore;

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
    }

    /// <summary>
    /// Adds exactly one before the achievement check, which lets that check match thresholds by
    /// equality: reaching 25 hits the key 25 once.
    /// </summary>
    public void IncreaseScore() {
        score++;
        UIGamePlayScore.gameObject.transform.localScale = PV.V_1_1_1;
        UIGamePlayScore.text = score.ToString();
        SocialService.Instance.UnlockAchievementCheck();
    }

    /// <summary>
    /// Each branch does the same steps with its own mode's key. For example, with a stored best of
    /// 12, a score of 15 stores 15, shows the new-best effects, reports 15 and labels the best as
    /// 15. A score of 10 stores nothing and the label shows 12. An unrecognised GAME_MODE leaves
    /// highScore at 0 for the label.
    /// </summary>
    public void SaveHighScore() {
        int highScore = 0;
        if (GameModeManager.GAME_MODE == "classic") {
            highScore = PlayerPrefs.GetInt("key_hs");
            if (score > highScore) {
                PlayerPrefs.SetInt("key_hs", score);
                // A previous best of 0 means there was no earlier record, so the first score ever
                // saves without the new-best effects.
                if (highScore > 0) {
                    ContextMenu.Instance.hsHolder.SetActive(true);
                    ContextMenu.Instance.hsParticle.gameObject.SetActive(true);
                }
                SocialService.SetScore(score, "classic");
                highScore = score;
            }
        } else if (GameModeManager.GAME_MODE == "reverse") {
            highScore = PlayerPrefs.GetInt("key_hs_reverse");
            if (score > highScore) {
                PlayerPrefs.SetInt("key_hs_reverse", score);
                if (highScore > 0) {
                    ContextMenu.Instance.hsHolder.SetActive(true);
                    ContextMenu.Instance.hsParticle.gameObject.SetActive(true);
                }
                SocialService.SetScore(score, "reverse");
                highScore = score;
            }
        } else if (GameModeManager.GAME_MODE == "flat") {
            highScore = PlayerPrefs.GetInt("key_hs_flat");
            if (score > highScore) {
                PlayerPrefs.SetInt("key_hs_flat", score);
                if (highScore > 0) {
                    ContextMenu.Instance.hsHolder.SetActive(true);
                    ContextMenu.Instance.hsParticle.gameObject.SetActive(true);
                }
                SocialService.SetScore(score, "flat");
                highScore = score;
            }
        } else if (GameModeManager.GAME_MODE == "vanish") {
            highScore = PlayerPrefs.GetInt("key_hs_vanish");
            if (score > highScore) {
                PlayerPrefs.SetInt("key_hs_vanish", score);
                if (highScore > 0) {
                    ContextMenu.Instance.hsHolder.SetActive(true);
                    ContextMenu.Instance.hsParticle.gameObject.SetActive(true);
                }
                SocialService.SetScore(score, "vanish");
                highScore = score;
            }
        } else if (GameModeManager.GAME_MODE == "slash") {
            highScore = PlayerPrefs.GetInt("key_hs_slash");
            if (score > highScore) {
                PlayerPrefs.SetInt("key_hs_slash", score);
                if (highScore > 0) {
                    ContextMenu.Instance.hsHolder.SetActive(true);
                    ContextMenu.Instance.hsParticle.gameObject.SetActive(true);
                }
                SocialService.SetScore(score, "slash");
                highScore = score;
            }
        } else if (GameModeManager.GAME_MODE == "one_chance") {
            highScore = PlayerPrefs.GetInt("key_hs_one-chance");
            if (score > highScore) {
                PlayerPrefs.SetInt("key_hs_one-chance", score);
                if (highScore > 0) {
                    ContextMenu.Instance.hsHolder.SetActive(true);
                    ContextMenu.Instance.hsParticle.gameObject.SetActive(true);
                }
                SocialService.SetScore(score, "one_chance");
                highScore = score;
            }
        }
        // Runs in every case, so the label shows either the unchanged stored best or the newly
        // saved one.
        UIGameOverHighScore.text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.best)) + " " + highScore.ToString();
    }

    public void SetScoreToGameOverUI() {
        UIGameOverScore.text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.score)) + " " + score.ToString();
    }

    /// <summary>
    /// Saves the current score under its own key, apart from the per-mode bests; GetLastScore
    /// returns 0 if it was never saved.
    /// </summary>
    public static void SaveLastScore() {
        PlayerPrefs.SetInt("lastScore", score);
    }

    public static int GetLastScore() {
        return PlayerPrefs.GetInt("lastScore");
    }

    /// <summary>
    /// Adds one unit of the "vc" item through IStore, then rereads the balance into the label, so
    /// the label shows the store's balance rather than a local count.
    /// </summary>
    public static void GiveCurrency() {
        IStore.Give("vc", 1);
        ContextMenu.Instance.UIRubyBalance.text = IStore.GetBalance("vc").ToString();
    }
}
