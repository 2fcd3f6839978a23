/*
 * Checks the game's rules through the shared GameTest harness. Each fact sets static state such as
 * ScoreManager.score, GameModeManager.GAME_MODE, PlayerPrefs or store balances. It then moves the
 * game on with Host.Frame, Do script steps or direct calls. Finally it asserts on the statics,
 * scene objects and logged Output text. An effect such as "[sound] name" is counted with
 * Split(...).Length - 1, which gives the number of times that tag appears.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Scores 10 and 15 leave the jump duration at 0.8. Score 20 moves the three classic values to
    /// 0.4, 0.5 and 0.7, so values change at a score key and not on every point. In one-chance mode
    /// at 30, the one-chance values change while the classic duration stays at 0.7.
    /// </summary>
    [Fact]
    public void Difficulty_StepsOnlyAtScoreKeysAndRestoresTheLastPerMode()
    {
        ScoreManager.score = 10;
        Host.Frame();
        Assert.Equal(0.8f, Difficulty.BALL_JUMP_DURATION);
        ScoreManager.score = 15;
        Host.Frame();
        Assert.Equal(0.8f, Difficulty.BALL_JUMP_DURATION);
        ScoreManager.score = 20;
        Host.Frame();
        Assert.Equal(new[] { 0.4f, 0.5f, 0.7f }, new[] { Difficulty.MIN_STAIR_MOVE_DURATION, Difficulty.MAX_STAIR_MOVE_DURATION, Difficulty.BALL_JUMP_DURATION });
        GameModeManager.GAME_MODE = GameModeManager.ONE_CHANCE;
        ScoreManager.score = 30;
        Host.Frame();
        Assert.Equal(new[] { 0.4f, 0.5f, 0.7f }, new[] { Difficulty.ONE_CHANCE_BALL_JUMP_DURATION, Difficulty.ONE_CHANCE_STAIR_RANDOM_SPEED, Difficulty.BALL_JUMP_DURATION });
        // GetLastDifficulty restores the mode's saved values. For one-chance the test expects 0.7
        // and 0.3, not the 0.4 and 0.5 reached at score 30.
        Difficulty.GetLastDifficulty();
        Assert.Equal(new[] { 0.7f, 0.3f }, new[] { Difficulty.ONE_CHANCE_BALL_JUMP_DURATION, Difficulty.ONE_CHANCE_STAIR_RANDOM_SPEED });
        GameModeManager.GAME_MODE = GameModeManager.CLASSIC;
        // In classic mode the restore takes LAST_BALL_JUMP_DURATION, so setting it to 0.55 first
        // makes the result traceable.
        Difficulty.LAST_BALL_JUMP_DURATION = 0.55f;
        Difficulty.GetLastDifficulty();
        Assert.Equal(0.55f, Difficulty.BALL_JUMP_DURATION);
    }

    [Fact]
    public void ScoreManager_KeepsEachModesBestUnderItsKeyAndReportsIt()
    {
        // The test logs in before saving so it can check the reports in Social.scores; the
        // callback's result is ignored.
        SocialService.Login((done) => { });
        // Both arrays follow the order of gameModeList, so index i pairs a mode with its
        // PlayerPrefs key and leaderboard id. The scores 7 to 12 differ, so a mix-up between modes
        // would show.
        string[] keys = { CONSTANT.KEY_HS_CLASSIC, CONSTANT.KEY_HS_REVERSE, CONSTANT.KEY_HS_FLAT, CONSTANT.KEY_HS_ONE_CHANCE, CONSTANT.KEY_HS_VANISH, CONSTANT.KEY_HS_SLASH };
        string[] boards = { CONSTANT.LEADERBOARD_ID_CLASSIC, CONSTANT.LEADERBOARD_ID_REVERSE, CONSTANT.LEADERBOARD_ID_FLAT, CONSTANT.LEADERBOARD_ID_ONE_CHANCE, CONSTANT.LEADERBOARD_ID_VANISH, CONSTANT.LEADERBOARD_ID_SLASH };
        for (int i = 0; i < 6; i++) {
            GameModeManager.GAME_MODE = GameModeManager.gameModeList[i];
            ScoreManager.score = 7 + i;
            ScoreManager.Instance.SaveHighScore();
            Assert.Equal(7 + i, PlayerPrefs.GetInt(keys[i]));
            Assert.Equal(7 + i, Social.scores[boards[i]]);
        }
        // After the six first saves, the high-score holder is expected to be hidden.
        Assert.False(ContextMenu.Instance.hsHolder.activeSelf);
        GameModeManager.GAME_MODE = GameModeManager.CLASSIC;
        // A score of 3 is below the stored classic best of 7, so the label keeps "BEST 7". Then 9
        // beats it, which shows hsHolder and sets highScoreClassicMode to 9.
        ScoreManager.score = 3;
        ScoreManager.Instance.SaveHighScore();
        Assert.Equal("BEST 7", ScoreManager.Instance.UIGameOverHighScore.text);
        ScoreManager.score = 9;
        ScoreManager.Instance.SaveHighScore();
        Assert.True(ContextMenu.Instance.hsHolder.activeSelf);
        Assert.Equal(9, ScoreManager.highScoreClassicMode);
    }

    [Fact]
    public void GameModeManager_DefaultsToClassicAndModeGamePlayWorkKeepsTheSavedModesManager()
    {
        // Before any SetGameMode call, the saved mode string is expected to be classic.
        Assert.Equal(GameModeManager.CLASSIC, PlayerPrefs.GetString(GameModeManager.MODE_PREFAB));
        for (int i = 0; i < 6; i++) {
            string mode = GameModeManager.gameModeList[i];
            GameModeManager.Instance.SetGameMode(mode);
            // After Restart, each pass expects the saved mode to hold. There must be exactly one
            // StairManager named for that mode, play must start on the first stair's node, and the
            // camera target must be named for the mode.
            Restart();
            Assert.Equal(mode, GameModeManager.GAME_MODE);
            Assert.Equal(new[] { "StairManager_" + mode }, Object.FindObjectsOfType<StairManager>().Select(m => m.name));
            Assert.Equal(StairManager.Instance.firstStair.node, GamePlay.Instance.currentNode);
            Assert.Equal("CameraTarget_" + mode, CameraFollow.Instance.target.name);
        }
        // The loop ends on the sixth entry of gameModeList, and the mode text is expected to read
        // SLASH.
        Assert.Equal("SLASH", ModeGamePlayWork.Instance.modeSelectText.text);
    }

    [Fact]
    public void Ball_JumpTimingPerMode()
    {
        Node node = GamePlay.Instance.currentNode;
        Ball ball = Ball.Instance;
        // Sets the mode, starts a jump from the current node and returns the duration Ball chose.
        System.Func<string, float> jump = (mode) => {
            GameModeManager.GAME_MODE = mode;
            ball.DoJump(node);
            ball.Jump();
            return ball.jumpDuration;
        };
        // Slides the first stair, shifts it by the given offset and freezes the stair body, in the
        // given mode.
        System.Action<string, float> freeze = (mode, offset) => {
            GameModeManager.GAME_MODE = mode;
            StairManager.Instance.firstStair.Slide();
            StairManager.Instance.firstStair.SetOffset(offset);
            StairManager.Instance.FreezeStairBody();
        };
        Difficulty.BALL_JUMP_DURATION = 0.8f;
        Assert.Equal(0.8f, jump(GameModeManager.CLASSIC));
        // A slash freeze at offset 0.3 leaves the next slash jump at the base 0.8.
        freeze(GameModeManager.SLASH, 0.3f);
        Assert.Equal(0.8f, jump(GameModeManager.SLASH));
        Stair[] stairs = Object.FindObjectsOfType<Stair>();
        // Sets lastFixedStair to a stair whose body lies within 2 units of the ball. One-chance
        // then uses ONE_CHANCE_BALL_JUMP_DURATION unchanged. With the last stair found instead,
        // the duration is that value minus 0.25.
        StairManager.Instance.lastFixedStair = stairs.First(s => Vector3.Distance(s.Body.transform.position, ball.transform.position) < 2f);
        Assert.Equal(Difficulty.ONE_CHANCE_BALL_JUMP_DURATION, jump(GameModeManager.ONE_CHANCE));
        StairManager.Instance.lastFixedStair = stairs.Last();
        Assert.Equal(Difficulty.ONE_CHANCE_BALL_JUMP_DURATION - 0.25f, jump(GameModeManager.ONE_CHANCE));
        // After a one-chance freeze at offset -2, the one-chance jump drops to 0.3. Slash still
        // gets 0.8 until its own freeze at offset 2 also gives 0.3.
        freeze(GameModeManager.ONE_CHANCE, -2f);
        Assert.Equal(0.3f, jump(GameModeManager.ONE_CHANCE));
        Assert.Equal(0.8f, jump(GameModeManager.SLASH));
        freeze(GameModeManager.SLASH, 2f);
        Assert.Equal(0.3f, jump(GameModeManager.SLASH));
    }

    [Fact]
    public void CheckFalling_HopsInPlaceJumpsOnAFrozenStairAndEndsOnAMissOrAMovingStair()
    {
        GamePlay play = GamePlay.Instance;
        Node first = play.currentNode;
        // Before isStarted is set, CheckFalling gives the ball its current node as the next node,
        // so it hops in place.
        play.CheckFalling();
        Assert.Equal(first, Ball.Instance.nextNode);
        play.isStarted = true;
        // Once started, with the first stair's collider as the last one touched, the ball moves on
        // to the next node and the score becomes 1.
        play.lastStairCollider = StairManager.Instance.firstStair.Body.GetComponent<StairCollider>();
        play.CheckFalling();
        Assert.Equal(first.nextNode, Ball.Instance.nextNode);
        Assert.Equal(1, ScoreManager.score);
        // Marking that stair as moving makes the same check end the game with gravity on, and the
        // score stays at 1.
        play.lastStairCollider.stair.isToMove = true;
        play.CheckFalling();
        Assert.True(GlobalData.isInGameOver && Ball.Instance.rb.useGravity);
        Assert.Equal(1, ScoreManager.score);

        GlobalData.isInGameOver = false;
        // A null collider also ends the game, and the game-over sound is counted once per ending,
        // twice in all.
        play.lastStairCollider = null;
        play.CheckFalling();
        Assert.True(GlobalData.isInGameOver);
        Assert.Equal(2, Output.Split("[sound] gameOver_char1").Length - 1);
    }

    [Fact]
    public void Scoring_APerfectFreezeShowsTheBadgeAndScoresOneMore()
    {
        // A perfect tap scores 1, shows the bonus badge and plays the bonus sound. A later plain
        // tap leaves the score at 1.
        Do("click Play");
        TapStair(perfect: true);
        Assert.Equal(1, ScoreManager.score);
        Assert.True(Find("BonusBadge(Clone)").activeSelf);
        Assert.Contains("[sound] bonus", Output);
        TapStair();
        Assert.Equal(1, ScoreManager.score);
    }

    [Fact]
    public void Background_ChangesOnlyAtItsFiveIndexes()
    {
        Background background = Background.Instance;
        // Index 20 puts background1 on one of the two images, and 21 leaves both sprites as they
        // were. Index 80 brings background4. The ?. guards against an image with no sprite.
        ColorBank.Instance.index = 20;
        Host.Frame();
        string[] shown = { background.UIBackground1.sprite?.name, background.UIBackground2.sprite?.name };
        Assert.Contains("background1", shown);
        ColorBank.Instance.index = 21;
        Host.Frame();
        Assert.Equal(shown, new[] { background.UIBackground1.sprite?.name, background.UIBackground2.sprite?.name });
        ColorBank.Instance.index = 80;
        Host.Frame();
        Assert.Contains("background4", new[] { background.UIBackground1.sprite?.name, background.UIBackground2.sprite?.name });
    }

    [Fact]
    public void FeaturedAd_FollowsTheFrequencyAndPicksAnotherThanTheLastShown()
    {
        // With a first argument of 0, Show opens the ad. After it is closed, calls with 0 and then
        // 1 leave it closed, while 3 opens it again.
        FeaturedAdUi.Show(0, true, 0f);
        Do("wait 1");
        Assert.True(FeaturedAdUi.isOpen);
        Do("click CloseFeaturedAd", "wait 1");
        Assert.False(FeaturedAdUi.isOpen);
        FeaturedAdUi.Show(0, true, 0f);
        FeaturedAdUi.Show(1, true, 0f);
        Do("wait 1");
        Assert.False(FeaturedAdUi.isOpen);
        FeaturedAdUi.Show(3, true, 0f);
        Do("wait 1");
        Assert.True(FeaturedAdUi.isOpen);

        // With the last-shown key set to 1, every one of five picks must return the ad whose
        // updated is 2. The key is set back to 1 before each try. When both ads have updated 1, a
        // pick still succeeds.
        HouseAdInfo[] ads = { new HouseAdInfo { updated = 1 }, new HouseAdInfo { updated = 2 } };
        PlayerPrefs.SetInt(HouseAd.LAST_SHOWED_FEATURED_AD_STRING, 1);
        for (int i = 0; i < 5; i++) {
            Assert.True(HouseAd.GetRandomFeaturedAd(ads, out HouseAdInfo picked));
            Assert.Equal(2, picked.updated);
            PlayerPrefs.SetInt(HouseAd.LAST_SHOWED_FEATURED_AD_STRING, 1);
        }
        ads[1].updated = 1;
        Assert.True(HouseAd.GetRandomFeaturedAd(ads, out _));
    }

    [Fact]
    public void Purchase_FreeItemRefusalAndRandomUnlock()
    {
        // char1 counts as purchased from the start. Clicking char4 with no balance leaves it
        // locked, plays notEnoughRuby, triggers the Holder animation and shows CharacterLockInfo.
        Assert.True(IStore.IsPurchased("char1"));
        Do("click PurchasePage", "wait 0.1", "pointer 540 1010", "drag 0", "click char4");
        Assert.False(IStore.IsPurchased("char4"));
        Assert.Contains("[sound] notEnoughRuby", Output);
        Assert.Contains("[animation] Holder isTrigger", Output);
        Assert.True(Find("CharacterLockInfo").activeSelf);

        // A balance of 100 is spent in full on a random unlock that yields char5. A further 200
        // unlocks an item whose PlayerInfo has isBall set.
        IStore.Give("vc", 100);
        GameObject item = PurchaseManager.Instance.UnlockRandomCharacter();
        Assert.Equal("char5", item.name);
        Assert.True(IStore.IsPurchased("char5"));
        Assert.Equal(0, IStore.GetBalance("vc"));
        IStore.Give("vc", 200);
        Assert.True(PurchaseManager.Instance.UnlockRandomCharacter().GetComponent<PlayerInfo>().isBall);
        // With char2 and char3 also given, clicking UnloackCharacter leaves the balance at 100 and
        // plays notEnoughRuby a second time.
        IStore.Give("char2", 1);
        IStore.Give("char3", 1);
        Do("click Back", "click UnloackCharacter");
        Assert.Equal(100, IStore.GetBalance("vc"));
        Assert.Equal(2, Output.Split("[sound] notEnoughRuby").Length - 1);
    }

    [Fact]
    public void Store_MarketProductsStayUnboughtUnlessBillingAnswersPaid()
    {
        // Buy alone doesn't mark .removead as purchased, and Restore doesn't either until
        // Billing.AppStore reports it paid. After that it is purchased with a balance of 1.
        IStore.Buy(".removead");
        Assert.False(IStore.IsPurchased(".removead"));
        IStore.Restore();
        Assert.False(IStore.IsPurchased(".removead"));
        Billing.AppStore.SetPaid(".removead");
        IStore.Restore();
        Assert.True(IStore.IsPurchased(".removead"));
        Assert.Equal(1, IStore.GetBalance(".removead"));
    }

    [Fact]
    public void Achievements_UnlockAtEachModesThresholdsAndEarlierOnesOnSignIn()
    {
        // While signed out, a check at score 5 records no progress. After login, checks at 5 in
        // classic and at 25 in reverse each record one achievement, in that order. The check at 5
        // in reverse adds nothing.
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        ScoreManager.score = 5;
        SocialService.Instance.UnlockAchievementCheck();
        Assert.Empty(Social.progress);
        SocialService.Login((done) => { });
        SocialService.Instance.UnlockAchievementCheck();
        GameModeManager.GAME_MODE = GameModeManager.REVERSE;
        SocialService.Instance.UnlockAchievementCheck();
        ScoreManager.score = 25;
        SocialService.Instance.UnlockAchievementCheck();
        Assert.Equal(new[] { "ACHIEVEMENT_ID_CLASSIC_5", "ACHIEVEMENT_ID_REVERSE_25" }, Social.progress.Keys);

        Social.progress.Clear();
        // Signing in with a stored flat best of 120 unlocks the flat achievements at 100, 50 and
        // 25, highest first. It also reports 120 to the flat leaderboard.
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        GameModeManager.GAME_MODE = GameModeManager.FLAT;
        PlayerPrefs.SetInt(CONSTANT.KEY_HS_FLAT, 120);
        SocialService.Login((done) => { });
        Assert.Equal(new[] { "ACHIEVEMENT_ID_FLAT_100", "ACHIEVEMENT_ID_FLAT_50", "ACHIEVEMENT_ID_FLAT_25" }, Social.progress.Keys);
        Assert.Equal(120, Social.scores[CONSTANT.LEADERBOARD_ID_FLAT]);
    }

    [Fact]
    public void RateApp_AsksFromTwentyGamesAndOnlyOnce()
    {
        // At 19 games played no popup opens, and at 20 the rate popup does. After it is closed,
        // another check opens nothing and no [url] line is logged.
        PlayerPrefs.SetInt("totalGamePlayed", 19);
        RateApp.CheckForReviewApp();
        Assert.False(Notification.Notify.canvas.activeSelf);
        PlayerPrefs.SetInt("totalGamePlayed", 20);
        RateApp.CheckForReviewApp();
        Assert.Equal(Notification.TYPE.RATE, Notification.Notify.CURRENT_ACTION);
        Do("click ClosePopUp", "wait 0.5");
        RateApp.CheckForReviewApp();
        Assert.False(Notification.Notify.canvas.activeSelf);
        Assert.DoesNotContain("[url]", Output);
    }

    [Fact]
    public void Revival_CountdownClosesTheOfferAndAFailedVideoReturnsToTheMenu()
    {
        // After one run, the revival popup is open at 4.5 seconds and closed one second later.
        PlayRun(1);
        Do("wait 4.5");
        Assert.True(Notification.Notify.canvas.activeSelf);
        Do("wait 1");
        Assert.False(Notification.Notify.canvas.activeSelf);

        Notification.Notify.OpenPopUp("t", "d", Notification.TYPE.REVIVAL);
        // When the rewarded video is set to fail, submitting the revival turns the popup into
        // ERROR_REVIVAL. Submitting that ends gameplay, and this fact logs the scene 0 load for
        // the third time.
        Ads.RewardedVideo.fail = true;
        Do("click Submit", "wait 0.5");
        Assert.Equal(Notification.TYPE.ERROR_REVIVAL, Notification.Notify.CURRENT_ACTION);
        Do("click Submit", "wait 0.5");
        Assert.False(GlobalData.isInGamePlay);
        Assert.Equal(3, Output.Split("[scene] 0").Length - 1);
    }
}
