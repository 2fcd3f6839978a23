using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts and ends a run: play, tutorial, game over, the menu after a game (score, best, the
/// revival offer), a revived run, and the pause when the app leaves the foreground.
/// </summary>
public class Manage : MonoBehaviour
{
    public static Manage Instance;
    public GameObject rubyEffectParticle;
    public GameObject rubyEffectsParent;
    public List<GameObject> rubyParticleList = new List<GameObject>();

    /// <summary>
    /// Set when a run ends, so the menu that the reload brings shows its score.
    /// </summary>
    static bool isGameFinished;
    /// <summary>
    /// A revived run is not offered another revival.
    /// </summary>
    static bool isRevivedRun;
    bool isGameOver;

    void Awake()
    {
        if (Instance == null) Instance = this;
        GlobalData.isInGamePlay = false;
        GlobalData.isInGameOver = false;
        GlobalData.isInTutorial = false;
        GlobalData.isInPause = false;
        Time.timeScale = 1f;
    }

    void Start()
    {
        if (GlobalData.isInRevive)
        {
            GlobalData.isInRevive = false;
            isGameFinished = false;
            Difficulty.GetLastDifficulty();
            DoPlay(ScoreManager.GetLastScore());
        }
        else if (isGameFinished)
        {
            isGameFinished = false;
            ScoreManager.Instance.SetScoreToGameOverUI();
            ScoreManager.Instance.SaveHighScore();
            if (ScoreManager.score > 0 && !isRevivedRun)
            {
                Notification.Notify.OpenPopUp(Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.second_chance)), Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.watch_a_video_to_continue)), Notification.TYPE.REVIVAL);
            }
            else
            {
                RateApp.CheckForReviewApp();
            }
        }
    }

    /// <summary>
    /// Starts a run from score: 0 for a new run, the last score for a revived one.
    /// </summary>
    public void DoPlay(int score)
    {
        GameModeManager.AUTO_START = false;
        isRevivedRun = score > 0;
        ScoreManager.score = score;
        ScoreManager.Instance.UIGamePlayScore.text = score.ToString();
        GlobalData.isInGamePlay = true;
        GamePlay.Instance.isPlayed = true;
        ContextMenu.Instance.HideMenu((isHidden) => { });
        StairManager.Instance.ActiveStairsBody();
        Ball.Instance.DoJump(GamePlay.Instance.currentNode);
    }

    public void DoTutorial()
    {
        GlobalData.isInTutorial = true;
        ContextMenu.Instance.tutorial.SetActive(true);
        GamePlay.Instance.tutorialNode = GamePlay.Instance.currentNode;
        DoPlay(0);
    }

    /// <summary>
    /// Called every frame while the ball is below the screen; acts once.
    /// </summary>
    public void DoGameOver()
    {
        if (isGameOver) return;
        isGameOver = true;
        isGameFinished = true;
        Stat.IncreaseTotalGamePlayed();
        ScoreManager.SaveLastScore();
        Difficulty.LAST_MIN_STAIR_MOVE_DURATION = Difficulty.MIN_STAIR_MOVE_DURATION;
        Difficulty.LAST_MAX_STAIR_MOVE_DURATION = Difficulty.MAX_STAIR_MOVE_DURATION;
        Difficulty.LAST_BALL_JUMP_DURATION = Difficulty.BALL_JUMP_DURATION;
        Navigation.Instance.LoadLevel(Navigation.LEVEL.GAMEPLAY);
    }

    public void DoResume()
    {
        Time.timeScale = 1f;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && GlobalData.isInGamePlay && !GlobalData.isInGameOver && !GlobalData.isInPause)
        {
            Time.timeScale = 0f;
            GlobalData.isInPause = true;
            Notification.Notify.OpenPopUp(Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.paused)), Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.tap_resume_to_continue)), Notification.TYPE.PAUSE);
        }
    }
}
