/*
 * Plays the game as a user would, one test per feature, by sending text commands and clicks on
 * named objects and advancing frames, then checking scene objects, saved prefs, the game's statics
 * and the tagged lines it prints, such as [sound] or [url]. Each test gets a fresh start on empty
 * saved data from the base class. Restart starts again on the same saved data, which the tests use
 * to check that a choice persists.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of the game, played through the example's scenes.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void Start_ShowsSavedItemBalanceSoundModeAndPath()
    {
        Do("look");
        Assert.Equal("0", TextOf("RubyBalance"));
        Assert.Equal("CLASSIC", Find("GameModeName").GetComponent<TextMesh>().text);
        Assert.Equal("sound_on", Find("Sound").GetComponent<Image>().sprite.name);
        Assert.Equal("char1", Ball.Instance.meshRenderer.material.name);
        Assert.Equal("StairManager_classic", StairManager.Instance.name);
        Assert.Equal("CameraTarget_classic", CameraFollow.Instance.target.name);
        // The starting color index is checked only as a multiple of ten, not as a fixed value.
        Assert.Equal(0, ColorBank.Instance.index % 10);
        Assert.Contains("[sound] welcomeSound", Output);
        Assert.Contains("[sign-in] signed in", Output);
        Assert.True(Facebook.Unity.FB.IsInitialized);
    }

    [Fact]
    public void PlayARun_ScoresFrozenStairsAndGemsThenEndsOnASlidingStair()
    {
        Do("click Play");
        // Turning on the gem on every stair except the first makes each frozen stair one that
        // carries a gem.
        foreach (Stair stair in Object.FindObjectsOfType<Stair>().Where(s => s.name != "FirstStair")) stair.ruby.SetActive(true);
        int colorIndex = ColorBank.Instance.index;
        TapStair();
        TapStair();
        // Each frozen stair advances the color index by one.
        Assert.Equal(colorIndex + 2, ColorBank.Instance.index);
        // With no third tap the ball reaches a stair that is still sliding and falls; the wait
        // allows up to 2400 frames.
        FramesUntil(() => GlobalData.isInGameOver, 2400);
        Assert.False(Find("Menu").activeInHierarchy);
        Assert.True(Ball.Instance.rb.useGravity);
        FramesUntil(() => !GlobalData.isInGamePlay);
        Host.Frame();

        Assert.Equal("SCORE 3", TextOf("GameOverScore"));
        // On empty saved data the best score equals this run's score.
        Assert.Equal("BEST 3", TextOf("GameOverHighScore"));
        Assert.Equal(3, PlayerPrefs.GetInt(CONSTANT.KEY_HS_CLASSIC));
        Assert.Equal("1", Stat.GetTotalGamePlayed());
        Assert.Equal(3, Social.scores[CONSTANT.LEADERBOARD_ID_CLASSIC]);
        // At least the two tapped stairs' gems are collected; the check allows for more.
        Assert.True(IStore.GetBalance("vc") >= 2);
        Assert.Equal(IStore.GetBalance("vc").ToString(), TextOf("RubyBalance"));
        Assert.Contains("[sound] gameOver_char1", Output);
    }

    [Fact]
    public void ChooseAMode_SavesItAndStartsARunInIt()
    {
        Do("click GameMode", "wait 0.1");
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.True(Find("SelectedClassicMode").activeSelf);
        Assert.False(Find("SelectedFlatMode").activeSelf);
        Do("click FlatMode", "wait 0.1");
        Assert.Equal(GameModeManager.FLAT, PlayerPrefs.GetString(GameModeManager.MODE_PREFAB));
        Assert.Equal("StairManager_flat", StairManager.Instance.name);
        Assert.True(GlobalData.isInGamePlay);
        // The flat stair manager replaces the classic one instead of joining it.
        Assert.Single(Object.FindObjectsOfType<StairManager>());
    }

    [Fact]
    public void Tutorial_GuidesTapsWithoutScoreOrGameOver()
    {
        Do("click Help");
        Node start = GamePlay.Instance.currentNode;
        FramesUntil(() => Find("TutorialHand").activeSelf);
        Do("tap");
        FramesUntil(() => GamePlay.Instance.currentNode != start);
        // Three seconds after the guided tap, the tutorial has still neither scored nor ended the
        // run.
        Do("wait 3");
        Assert.Equal(0, ScoreManager.score);
        Assert.False(GlobalData.isInGameOver);
        Do("click CancelTutorial", "wait 0.1");
        Assert.False(GlobalData.isInTutorial);
        Assert.True(Find("Menu").activeInHierarchy);
    }

    [Fact]
    public void Revival_ResumeWatchesAVideoAndGoesOnFromTheScore()
    {
        // One frozen stair ends the run at score 2, and the revival popup follows.
        PlayRun(1);
        Assert.Equal(Notification.TYPE.REVIVAL, Notification.Notify.CURRENT_ACTION);
        Assert.True(Find("RevivalImage").activeInHierarchy);
        Do("click Submit", "wait 0.5");
        Assert.Contains("[ad] rewarded video watched to the end", Output);
        Assert.True(GlobalData.isInGamePlay);
        // Resuming after the video keeps the score at 2 instead of resetting it.
        Assert.Equal(2, ScoreManager.score);
        Assert.Equal("2", ScoreManager.Instance.UIGamePlayScore.text);
    }

    [Fact]
    public void Pause_StopsTheRunUntilResume()
    {
        Do("click Play", "wait 0.5", "pause");
        // Pausing stops time, so the ball keeps its place through the next second.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(Notification.TYPE.PAUSE, Notification.Notify.CURRENT_ACTION);
        Vector3 at = Ball.Instance.transform.position;
        // resume only brings up the pause popup; time starts again on its Submit.
        Do("wait 1", "resume");
        Assert.Equal(at, Ball.Instance.transform.position);
        Do("click Submit", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GlobalData.isInPause);
        Assert.NotEqual(at, Ball.Instance.transform.position);
    }

    [Fact]
    public void Rate_AfterTwentyGamesAsksOnceAndOpensTheStorePage()
    {
        // Seeds the saved game count at 18; the rate popup is checked after the second game over
        // below.
        PlayerPrefs.SetInt("totalGamePlayed", 18);
        PlayRun(1);
        Do("click Submit", "wait 0.5");
        TapStair();
        FramesUntil(() => GlobalData.isInGameOver, 2400);
        FramesUntil(() => !GlobalData.isInGamePlay);
        Host.Frame();
        Assert.Equal(Notification.TYPE.RATE, Notification.Notify.CURRENT_ACTION);
        Do("click Submit", "wait 0.5");
        Assert.Contains("[url] " + CONSTANT.RATE_URL, Output);
        // The saved review flag is set once the store page opens, yet the Rate button still opens
        // the page a second time.
        Assert.Equal(1, PlayerPrefs.GetInt(RateApp.REVIEW_KEY));
        Do("click Rate");
        Assert.Equal(2, Output.Split("[url] " + CONSTANT.RATE_URL).Length - 1);
    }

    [Fact]
    public void Sound_ToggleIsRememberedAndButtonsSound()
    {
        Do("click ToggleSound");
        Assert.Equal("sound_off", Find("Sound").GetComponent<Image>().sprite.name);
        Restart();
        // The off setting survives the restart, and the welcome sound stays silent.
        Assert.Equal("sound_off", Find("Sound").GetComponent<Image>().sprite.name);
        Assert.False(SoundManager.Instance.welcomeSound.isPlaying);
        Do("click ToggleSound", "click Facebook", "click PlaySound");
        Assert.False(IncentiveService.Instance.fbOption.activeSelf);
        // With sound back on, each of the three clicks prints one button sound, the toggle's own
        // click included.
        Assert.Equal(3, Output.Split("[sound] button").Length - 1);
    }

    [Fact]
    public void Shop_BrowsesBuysAndChoosesAnItem()
    {
        Do("click GiveTestCurrency", "click PurchasePage", "wait 0.1");
        Assert.True(CharacterRotation.Instance.characterTransform != null);
        // A drag of -150 from that point turns the shop to a locked ball.
        Do("pointer 540 710", "drag -150", "wait 0.1");
        Assert.True(Find("BallLockInfo").activeSelf);
        Do("click char2");
        Assert.True(IStore.IsPurchased("char2"));
        // 1000 test gems minus 900 left means char2 cost 100.
        Assert.Equal("900", TextOf("Balance"));
        Assert.Contains("[sound] celebrate", Output);
        Do("click Back", "wait 0.1");
        // Leaving the shop puts the bought item on the ball, and a restart keeps it.
        Assert.Equal("char2", Ball.Instance.meshRenderer.material.name);
        Restart();
        Assert.Equal("char2", Ball.Instance.meshRenderer.material.name);
    }

    [Fact]
    public void Gems_TestCurrencyShowsInMenuAndShop()
    {
        Do("click GiveTestCurrency");
        Assert.Equal("1000", TextOf("RubyBalance"));
        Do("click PurchasePage", "wait 0.1");
        Assert.Equal("1000", TextOf("Balance"));
    }

    [Fact]
    public void Rewards_FacebookOffersFreeGiftUnlockAndVideoGiveGems()
    {
        Do("click Facebook");
        Assert.True(IncentiveService.Instance.fbOption.activeSelf);
        Do("click Like");
        Assert.Contains("[url] " + CONSTANT.FB_PAGE_LINK, Output);
        Do("click Facebook", "click ShareOnFacebook", "click Facebook", "click Invite");
        // Sharing and inviting together bring the balance from 0 to 100.
        Assert.Equal(100, IStore.GetBalance("vc"));
        Facebook.Unity.FB.cancelPosts = true;
        Do("click Facebook", "click Invite");
        // With posts cancelled, inviting adds nothing.
        Assert.Equal(100, IStore.GetBalance("vc"));
        Do("click FreeGift", "click UnloackCharacter");
        // Unlocking char5 from the free gift brings the balance from 100 to 50.
        Assert.Equal(50, IStore.GetBalance("vc"));
        Assert.True(IStore.IsPurchased("char5"));
        Do("click WatchAd");
        // The video adds 20, giving 70.
        Assert.Equal("70", TextOf("RubyBalance"));
    }

    [Fact]
    public void RemoveAds_UnpaidBuysNothingAndPaidStopsTheFeaturedAd()
    {
        Do("click RemoveAd", "click Play", "wait 1");
        Assert.False(IStore.IsPurchased(".removead"));
        Assert.True(Find("FeaturedAd").activeSelf);
        Restart();
        Do("click PurchasePage", "click RestorePurchase");
        Assert.Contains("[billing] restore: nothing", Output);
        Assert.True(Find("RemoveAd").activeSelf);
        // Once the store reports the item paid, clicking buys it and hides the button, and after a
        // restart no featured ad shows.
        Billing.AppStore.SetPaid(".removead");
        Do("click RemoveAd", "click Back", "click PurchasePage", "wait 0.1");
        Assert.False(Find("RemoveAd").activeSelf);
        Restart();
        Do("click Play", "wait 1");
        Assert.False(Find("FeaturedAd").activeSelf);
    }

    [Fact]
    public void Leaderboards_ShowAfterSignInAndARefusalShowsTheErrorPopup()
    {
        Do("click Leaderboard", "click Achievement");
        // The classic leaderboard shows the best score of 0 from empty saved data.
        Assert.Contains("[leaderboard] " + CONSTANT.LEADERBOARD_ID_CLASSIC + ": 0", Output);
        Assert.Contains("[achievements]", Output);
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        // Signing out and refusing the next sign-in makes the leaderboard click show the error
        // popup instead.
        Social.refuseSignIn = true;
        Do("click Leaderboard");
        Assert.Equal(Notification.TYPE.ERROR, Notification.Notify.CURRENT_ACTION);
        Assert.Equal("OOPS!", TextOf("PopUpTitle"));
    }

    [Fact]
    public void Share_HandsTheScreenToTheShareSheet()
    {
        Do("click Share", "wait 0.1");
        Assert.Contains("[share] Stairs | Download this amazing game! | picture 1080x1920", Output);
    }

    [Fact]
    public void Navigation_OpensEachScreenAndBackReturns()
    {
        // Each button opens its own scene by build index, and Back always returns to scene 0.
        foreach (var screen in new[] { ("GameMode", 1), ("IncentiveWheel", 2), ("Language", 3), ("PurchasePage", 4), ("MoreGames", 5), ("StatLoad", 6) }) {
            Do("click " + screen.Item1, "wait 0.1");
            Assert.Equal(screen.Item2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Do("click Back", "wait 0.1");
            Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }
    }

    [Fact]
    public void Popups_OpenAndCloseAsSubmitAndClosePopUpSay()
    {
        Notification n = Notification.Notify;
        n.OpenPopUp("t", "d", Notification.TYPE.SUCCESS);
        Assert.True(n.canvas.activeSelf);
        Do("click Submit", "wait 0.5");
        Assert.False(n.canvas.activeSelf);
        n.OpenPopUp("t", "d", Notification.TYPE.REVIVAL);
        Do("click ClosePopUp", "wait 0.5");
        Assert.False(n.canvas.activeSelf);
        // Closing the revival popup plays no video.
        Assert.DoesNotContain("[ad]", Output);
        n.OpenPopUp("t", "d", Notification.TYPE.ERROR_REVIVAL);
        Do("click Submit", "wait 0.5");
        // Submit on a revival error loads scene 0, the second such line after the one from
        // startup.
        Assert.Equal(2, Output.Split("[scene] 0").Length - 1);
        bool shown = false;
        // The callback gets true once the bar is shown.
        Notification.Notify.ShowProgressBar((done) => shown = done);
        Do("wait 0.5");
        Assert.True(shown && Notification.Notify.UIParentProgressBar.activeSelf);
        Notification.Notify.HideProgressBar();
        Do("wait 0.5");
        Assert.False(Notification.Notify.UIParentProgressBar.activeSelf);
    }

    [Fact]
    public void UpdateInfo_CancelClosesThePanel()
    {
        Do("click CancelUpdateInfo");
        Assert.False(Find("UpdateInfo").activeSelf);
    }

    [Fact]
    public void DeleteSavedData_NextStartIsAFirstStart()
    {
        Do("click GiveTestCurrency", "click ToggleSound", "click GameMode", "click SlashMode", "wait 0.1");
        Do("click DeleteAllPlayerPrefs");
        Restart();
        Assert.Equal("0", TextOf("RubyBalance"));
        Assert.Equal("sound_on", Find("Sound").GetComponent<Image>().sprite.name);
        // After deleting saved data the mode is back to classic and char1 is owned, as at a first
        // start.
        Assert.Equal(GameModeManager.CLASSIC, PlayerPrefs.GetString(GameModeManager.MODE_PREFAB));
        Assert.True(IStore.IsPurchased("char1"));
    }
}
