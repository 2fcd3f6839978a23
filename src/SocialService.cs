/*
 * Connects the game to Google Play Games for sign-in, leaderboards and achievements, and to the
 * Facebook SDK for sharing and invites. Start activates Play Games, signs in silently when a saved
 * flag says the user was signed in, and initialises Facebook. Achievement IDs are held in one
 * dictionary per game mode, keyed by score threshold. ScoreManager calls UnlockAchievementCheck
 * after every point, and a fresh Login replays the saved bests to every leaderboard and unlocks
 * thresholds already earned. Leaderboard and achievement reports are skipped while the local user
 * is not authenticated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialService : MonoBehaviour {

    /// <summary>
    /// PlayerPrefs key for the saved sign-in flag, where 0 means signed in and 1 means signed out;
    /// see IsAlreadyLoggedIn.
    /// </summary>
    private const String IS_LOGGED_IN = "CS_IS_LOGGED_IN";

    /// <summary>
    /// Set in Awake by the first instance; static methods such as Login reach the achievement
    /// tables through it.
    /// </summary>
    public static SocialService Instance;

    //CLASSIIC MODE
    Dictionary<int, string> ACHIEVEMENT_IDS_CLASSIC_MODE = new Dictionary<int, string>() {
        {5, "ACHIEVEMENT_ID_CLASSIC_5"},
        {10, "ACHIEVEMENT_ID_CLASSIC_10"},
        {25 ,"ACHIEVEMENT_ID_CLASSIC_25"},
        {50 ,"ACHIEVEMENT_ID_CLASSIC_50"},
        {100 ,"ACHIEVEMENT_ID_CLASSIC_100"},
        {200 ,"ACHIEVEMENT_ID_CLASSIC_200"},
        {500 ,"ACHIEVEMENT_ID_CLASSIC_500"},
    };
    //REVERSE MODE
    Dictionary<int, string> ACHIEVEMENT_IDS_REVERSE_MODE = new Dictionary<int, string>() {
        {25 ,"ACHIEVEMENT_ID_REVERSE_25"},
        {50 ,"ACHIEVEMENT_ID_REVERSE_50"},
        {100 ,"ACHIEVEMENT_ID_REVERSE_100"},
        {500 ,"ACHIEVEMENT_ID_REVERSE_500"},
    };
    //FLAT MODE
    Dictionary<int, string> ACHIEVEMENT_IDS_FLAT_MODE = new Dictionary<int, string>() {
        {25 ,"ACHIEVEMENT_ID_FLAT_25"},
        {50 ,"ACHIEVEMENT_ID_FLAT_50"},
        {100 ,"ACHIEVEMENT_ID_FLAT_100"},
        {500 ,"ACHIEVEMENT_ID_FLAT_500"},
    };
    //VANISH MODE
    Dictionary<int, string> ACHIEVEMENT_IDS_VANISH_MODE = new Dictionary<int, string>() {
        {25 ,"ACHIEVEMENT_ID_VANISH_25"},
        {50 ,"ACHIEVEMENT_ID_VANISH_50"},
        {100 ,"ACHIEVEMENT_ID_VANISH_100"},
        {500 ,"ACHIEVEMENT_ID_VANISH_500"},
    };
    //SLASH MODE
    Dictionary<int, string> ACHIEVEMENT_IDS_SLASH_MODE = new Dictionary<int, string>() {
        {25 ,"ACHIEVEMENT_ID_SLASH_25"},
        {50 ,"ACHIEVEMENT_ID_SLASH_50"},
        {100 ,"ACHIEVEMENT_ID_SLASH_100"},
        {500 ,"ACHIEVEMENT_ID_SLASH_500"},
    };
    //ONE_CHANCE_MODE
    Dictionary<int, string> ACHIEVEMENT_IDS_ONE_CHANCE_MODE = new Dictionary<int, string>() {
        {25 ,"ACHIEVEMENT_ID_ONE_CHANCE_25"},
        {50 ,"ACHIEVEMENT_ID_ONE_CHANCE_50"},
        {100 ,"ACHIEVEMENT_ID_ONE_CHANCE_100"},
        {500 ,"ACHIEVEMENT_ID_ONE_CHANCE_500"},
    };

    /// <summary>
    /// Assigning Instance in Awake makes it available before any Start runs, including this
    /// object's own.
    /// </summary>
    void Awake() {
        Init();
    }

    /// <summary>
    /// Activate must run before any Social call so they go through Play Games;
    /// UnlockPreviousAchievements does nothing until the user is signed in.
    /// </summary>
    void Start() {
        GooglePlayGames.PlayGamesPlatform.Activate();
        CheckLogin();
        InitFacebook();
        // Called through Instance, so if a second SocialService exists, the call acts on the first
        // one's tables.
        Instance.UnlockPreviousAchievements();
    }

    void Init() {
        if (Instance == null) {
            Instance = this;
        }
    }

    void Update() {

    }

    /// <summary>
    /// Unlocks every threshold at or below the stored best for the current GAME_MODE, so
    /// achievements earned before sign-in are caught up. It has branches for reverse, flat and
    /// vanish. For example, a stored flat best of 120 unlocks the 100, 50 and 25 entries but not
    /// 500.
    /// </summary>
    private void UnlockPreviousAchievements() {
        int highScore = 0;
        if (GameModeManager.GAME_MODE == "reverse") {
            highScore = PlayerPrefs.GetInt("key_hs_reverse");
            if (highScore >= 500) {
                UnlockAchievement(ACHIEVEMENT_IDS_REVERSE_MODE[500]);
                UnlockAchievement(ACHIEVEMENT_IDS_REVERSE_MODE[100]);
                UnlockAchievement(ACHIEVEMENT_IDS_REVERSE_MODE[50]);
                UnlockAchievement(ACHIEVEMENT_IDS_REVERSE_MODE[25]);
            } else if (highScore >= 100) {
                UnlockAchievement(ACHIEVEMENT_IDS_REVERSE_MODE[100]);
                UnlockAchievement(ACHIEVEMENT_IDS_REVERSE_MODE[50]);
                UnlockAchievement(ACHIEVEMENT_IDS_REVERSE_MODE[25]);
            } else if (highScore >= 50) {
                UnlockAchievement(ACHIEVEMENT_IDS_REVERSE_MODE[50]);
                UnlockAchievement(ACHIEVEMENT_IDS_REVERSE_MODE[25]);
            } else if (highScore >= 25) {
                UnlockAchievement(ACHIEVEMENT_IDS_REVERSE_MODE[25]);
            }
        } else if (GameModeManager.GAME_MODE == "flat") {
            highScore = PlayerPrefs.GetInt("key_hs_flat");
            if (highScore >= 500) {
                UnlockAchievement(ACHIEVEMENT_IDS_FLAT_MODE[500]);
                UnlockAchievement(ACHIEVEMENT_IDS_FLAT_MODE[100]);
                UnlockAchievement(ACHIEVEMENT_IDS_FLAT_MODE[50]);
                UnlockAchievement(ACHIEVEMENT_IDS_FLAT_MODE[25]);
            } else if (highScore >= 100) {
                UnlockAchievement(ACHIEVEMENT_IDS_FLAT_MODE[100]);
                UnlockAchievement(ACHIEVEMENT_IDS_FLAT_MODE[50]);
                UnlockAchievement(ACHIEVEMENT_IDS_FLAT_MODE[25]);
            } else if (highScore >= 50) {
                UnlockAchievement(ACHIEVEMENT_IDS_FLAT_MODE[50]);
                UnlockAchievement(ACHIEVEMENT_IDS_FLAT_MODE[25]);
            } else if (highScore >= 25) {
                UnlockAchievement(ACHIEVEMENT_IDS_FLAT_MODE[25]);
            }
        } else if (GameModeManager.GAME_MODE == "vanish") {
            highScore = PlayerPrefs.GetInt("key_hs_vanish");
            if (highScore >= 500) {
                UnlockAchievement(ACHIEVEMENT_IDS_VANISH_MODE[500]);
                UnlockAchievement(ACHIEVEMENT_IDS_VANISH_MODE[100]);
                UnlockAchievement(ACHIEVEMENT_IDS_VANISH_MODE[50]);
                UnlockAchievement(ACHIEVEMENT_IDS_VANISH_MODE[25]);
            } else if (highScore >= 100) {
                UnlockAchievement(ACHIEVEMENT_IDS_VANISH_MODE[100]);
                UnlockAchievement(ACHIEVEMENT_IDS_VANISH_MODE[50]);
                UnlockAchievement(ACHIEVEMENT_IDS_VANISH_MODE[25]);
            } else if (highScore >= 50) {
                UnlockAchievement(ACHIEVEMENT_IDS_VANISH_MODE[50]);
                UnlockAchievement(ACHIEVEMENT_IDS_VANISH_MODE[25]);
            } else if (highScore >= 25) {
                UnlockAchievement(ACHIEVEMENT_IDS_VANISH_MODE[25]);
            }
        }
    }

    /// <summary>
    /// Matches the current score against the mode's dictionary keys by equality, so it must run
    /// after every single increment. In classic mode a score of 10 unlocks the entry keyed 10,
    /// while 11 finds no key and does nothing. Any mode other than the six listed is ignored.
    /// </summary>
    public void UnlockAchievementCheck() {
        if (GameModeManager.GAME_MODE == "classic") {
            if (ACHIEVEMENT_IDS_CLASSIC_MODE.ContainsKey(ScoreManager.score)) {
                UnlockAchievement(ACHIEVEMENT_IDS_CLASSIC_MODE[ScoreManager.score]);
            }
        } else if (GameModeManager.GAME_MODE == "reverse") {
            if (ACHIEVEMENT_IDS_REVERSE_MODE.ContainsKey(ScoreManager.score)) {
                UnlockAchievement(ACHIEVEMENT_IDS_REVERSE_MODE[ScoreManager.score]);
            }
        } else if (GameModeManager.GAME_MODE == "flat") {
            if (ACHIEVEMENT_IDS_FLAT_MODE.ContainsKey(ScoreManager.score)) {
                UnlockAchievement(ACHIEVEMENT_IDS_FLAT_MODE[ScoreManager.score]);
            }
        } else if (GameModeManager.GAME_MODE == "vanish") {
            if (ACHIEVEMENT_IDS_VANISH_MODE.ContainsKey(ScoreManager.score)) {
                UnlockAchievement(ACHIEVEMENT_IDS_VANISH_MODE[ScoreManager.score]);
            }
        } else if (GameModeManager.GAME_MODE == "slash") {
            if (ACHIEVEMENT_IDS_SLASH_MODE.ContainsKey(ScoreManager.score)) {
                UnlockAchievement(ACHIEVEMENT_IDS_SLASH_MODE[ScoreManager.score]);
            }
        } else if (GameModeManager.GAME_MODE == "one_chance") {
            if (ACHIEVEMENT_IDS_ONE_CHANCE_MODE.ContainsKey(ScoreManager.score)) {
                UnlockAchievement(ACHIEVEMENT_IDS_ONE_CHANCE_MODE[ScoreManager.score]);
            }
        }
    }

    #region FACEBOOK 
    /// <summary>
    /// FB.Init completes asynchronously, so ActivateApp is called from InitCallback on the first
    /// init and directly when the SDK is already initialised.
    /// </summary>
    public void InitFacebook() {
        if (!FB.IsInitialized) {
            FB.Init(InitCallback, OnHideUnity);
        } else
            FB.ActivateApp();
    }

    /// <summary>
    /// IsInitialized is checked again so that ActivateApp runs only after a successful init;
    /// otherwise only a log line is written.
    /// </summary>
    void InitCallback() {
        if (FB.IsInitialized) {
            FB.ActivateApp();
        } else {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    void OnHideUnity(bool isGameShown) {

    }

    /// <summary>
    /// Reports success only when the share was not cancelled and returned no error, with an empty
    /// error string treated like null. Any other result reports false, and the callback runs once
    /// per result.
    /// </summary>
    public static void ShareOnFacebook(Action<bool> success) {
        FB.ShareLink(
            new System.Uri("https://share.example/app"),
            Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.shared_title)),
            Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.download_this_amazing_game)),
            new Uri("https://cdn.example/icon.png"), 
            result => {
                if ((result.Cancelled == false) && (result.Error == null || result.Error == string.Empty)) {
                    success(true);
                } else 
                    success(false);
        });
    }

    public static void InviteOnFacebook(Action<bool> success) {
        FB.Mobile.AppInvite(
            new Uri("https://share.example/app"),
            new Uri("https://cdn.example/icon.png"),
            result => {
                // Logs the raw cancel flag and error before the same success test that
                // ShareOnFacebook uses.
                Debug.Log(result.Cancelled + " " + result.Error);
                if (result.Cancelled == false && (result.Error == null || result.Error == string.Empty)) {
                    success(true);
                } else 
                    success(false);
            }
        );
    }
    #endregion

    #region PLAYGAMES 
    /// <summary>
    /// Attempts sign-in at startup only when the saved flag says signed in, and ignores the
    /// outcome. Because an unset key reads as 0, a first launch counts as signed in and tries to
    /// authenticate.
    /// </summary>
    void CheckLogin() {
        if (IsAlreadyLoggedIn())
            Login((bool success) => { });
    }

    /// <summary>
    /// Returns true at once if the user is already authenticated, without resending scores. After a
    /// fresh sign-in it saves the flag, runs the callback, then submits all six stored bests and
    /// catches up past achievements, so the callback fires before those reports. A failed sign-in
    /// stores the signed-out flag, which stops CheckLogin from retrying on later launches.
    /// </summary>
    public static void Login(Action<bool> success) {
        if (!Social.localUser.authenticated) {
            Social.localUser.Authenticate((bool done) => {
                if (done) {
                    SetLoginStatus(true);
                    success(true);
                    SetScore(ScoreManager.highScoreClassicMode, "classic");
                    SetScore(ScoreManager.highScoreReverseMode, "reverse");
                    SetScore(ScoreManager.highScoreFlatMode, "flat");
                    SetScore(ScoreManager.highScoreVanishMode, "vanish");
                    SetScore(ScoreManager.highScoreSlashMode, "slash");
                    SetScore(ScoreManager.highScoreOneChanceMode, "one_chance");
                    // Instance is needed here because this lambda belongs to a static method with
                    // no object of its own.
                    Instance.UnlockPreviousAchievements();
                } else {
                    SetLoginStatus(false);
                    success(false);
                }
            });
        } else
            success(true);
    }

    /// <summary>
    /// Progress 100 in ReportProgress marks the achievement as fully unlocked. While the user is
    /// signed out the call is skipped, and the result is ignored either way.
    /// </summary>
    public static void UnlockAchievement(String id) {
        if (Social.localUser.authenticated) {
            Social.ReportProgress(id, 100, (bool success) => {});
        }
    }

    /// <summary>
    /// Maps the mode name to its leaderboard ID; an unknown name or a signed-out user reports
    /// nothing. ScoreManager calls it with the current mode, and Login calls it once for every
    /// mode.
    /// </summary>
    public static void SetScore(int score, string game_mode_name) {
        if (Social.localUser.authenticated) {
            if (game_mode_name == "classic") {
                Social.ReportScore(score, CONSTANT.LEADERBOARD_ID_CLASSIC, (bool success) => {});
            }
            if (game_mode_name == "reverse") {
                Social.ReportScore(score, CONSTANT.LEADERBOARD_ID_REVERSE, (bool success) => {});
            }
            if (game_mode_name == "flat") {
                Social.ReportScore(score, CONSTANT.LEADERBOARD_ID_FLAT, (bool success) => {});
            }
            if (game_mode_name == "vanish") {
                Social.ReportScore(score, CONSTANT.LEADERBOARD_ID_VANISH, (bool success) => {});
            }
            if (game_mode_name == "slash") {
                Social.ReportScore(score, CONSTANT.LEADERBOARD_ID_SLASH, (bool success) => {});
            }
            if (game_mode_name == "one_chance") {
                Social.ReportScore(score, CONSTANT.LEADERBOARD_ID_ONE_CHANCE, (bool success) => {});
            }
        }
    }

    /// <summary>
    /// When the user is signed out it tries to sign in first and opens the leaderboard only on
    /// success; a failed sign-in shows an error popup instead. ShowAchievement follows the same
    /// steps.
    /// </summary>
    public static void ShowLeaderBoard() {
        if (Social.localUser.authenticated) {
            Social.ShowLeaderboardUI();
        } else {
            Login((bool success) => {
                if (success) {
                    Social.ShowLeaderboardUI();
                } else {
                    Notification.Notify.OpenPopUp(Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.oops)), Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.there_was_a_problem_connection_to_the_network)), Notification.TYPE.ERROR);
                }
            });
        }
    }

    public static void ShowAchievement() {
        if (Social.localUser.authenticated) {
            Social.ShowAchievementsUI();
        } else {
            Login((bool success) => {
                if (success) {
                    Social.ShowAchievementsUI();
                } else {
                    Notification.Notify.OpenPopUp(Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.oops)), Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.there_was_a_problem_connection_to_the_network)), Notification.TYPE.ERROR);
                }
            });
        }
    }

    /// <summary>
    /// Clearing the saved flag before signing out keeps CheckLogin from signing in again on the
    /// next launch.
    /// </summary>
    public static void LogOut() {
        SetLoginStatus(false);
        PlayGamesPlatform.Instance.SignOut();
    }

    /// <summary>
    /// The encoding is inverted: 0 means signed in, so an absent key, which GetInt returns as 0,
    /// also counts as signed in.
    /// </summary>
    private static bool IsAlreadyLoggedIn() {
        return PlayerPrefs.GetInt(IS_LOGGED_IN) == 0;
    }

    private static void SetLoginStatus(bool loggedIn) {
        PlayerPrefs.SetInt(IS_LOGGED_IN, loggedIn ? 0 : 1);
    }

    static bool IsAchievementAlreadyUnlocked(string id) {
        return PlayerPrefs.GetInt(id) == 1;
    }
    #endregion
    /// <summary>
    /// Runs as a coroutine because the screen must be captured after the frame finishes rendering.
    /// </summary>
    public void Share(string title , string message){
        StartCoroutine(Sharing(title,message));
    }

    IEnumerator Sharing(string title , string message){
        // ReadPixels copies from the rendered frame, so the capture waits until rendering of this
        // frame is complete.
        yield return new WaitForEndOfFrame();
        var width = Screen.width;
        var height = Screen.height;
        // An RGB24 texture the size of the screen with no mipmaps; the capture drops any alpha.
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0 , 0);
        // ReadPixels fills the texture's CPU copy; Apply commits those pixels before the texture
        // is handed to ShareImage.
        tex.Apply();
        Services.API.ShareAPI.ShareImage(title , message , tex);
    }
}
