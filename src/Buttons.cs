/*
 * Collects the click handlers wired to UI buttons. Most handlers forward to a singleton service:
 * navigation loads, social and store calls, ads, sound and the incentive offers. Some handlers
 * first hide the social option panel or close the popup.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Buttons : MonoBehaviour
{
    public static Buttons Instance;

    void Awake()
    {
        if (Instance == null) Instance = this;
    }

    public static void EnableAllInputs()
    {
        // Turning off the current EventSystem stops all UI input until EnableAllInputs runs.
        EventSystem.current.enabled = true;
    }

    public static void DisableAllInputs()
    {
        EventSystem.current.enabled = false;
    }

	public void Achievement ()
	{
        SocialService.ShowAchievement();
	}

	public void Back ()
	{
        Navigation.Instance.Back();
	}

	public void ButtonSound ()
	{
        SoundManager.Instance.PlaySound(SoundManager.Instance.button);
	}

	public void CancelTutorial ()
	{
        GlobalData.isInGamePlay = false;
        Navigation.Instance.LoadLevel(Navigation.LEVEL.GAMEPLAY);
	}

	public void CancelUpdateInfo ()
	{
        NewUpdateInfo.Instance.CloseUpdateInfo();
	}

	public void DeleteAllPlayerPrefs ()
	{
        // Erases every stored PlayerPrefs key, including any saved scores and flags.
        PlayerPrefs.DeleteAll();
	}

	public void FreeGift ()
	{
        IncentiveService.Instance.DoCelebration();
	}

	public void Facebook ()
	{
        SoundManager.Instance.PlaySound(SoundManager.Instance.button);
        IncentiveService.Instance.fbOption.SetActive(!IncentiveService.Instance.fbOption.activeSelf);
	}

	public void GameMode ()
	{
		Navigation.Instance.LoadLevel(Navigation.LEVEL.GAME_MODE);
	}

	public void GiveTestCurrency ()
	{
		// Adds 1000 of the "vc" currency, then reads the balance back into the label.
		IStore.Give("vc", 1000);
		ContextMenu.Instance.UIRubyBalance.text = IStore.GetBalance("vc").ToString();
	}

	public void Help ()
	{
		Manage.Instance.DoTutorial();
	}

	public void Invite ()
	{
		IncentiveService.Instance.fbOption.SetActive(false);
		// The offer is set and the celebration runs only when the callback reports success. The
		// popup is closed right after the request is made, whatever its result.
		SocialService.InviteOnFacebook((success) => {
			if (success) {
				IncentiveService.Instance.CURRENT_OFFER = IncentiveService.OFFERS.FACEBOOK_INVITE;
				IncentiveService.Instance.DoCelebration();
			}
		});
        Notification.Notify.ClosePopUp();
	}

	public void IncentiveWheel ()
	{
		Navigation.Instance.LoadLevel(Navigation.LEVEL.INCENTIVE_WHEEL);
	}

	public void Language ()
	{
		Navigation.Instance.LoadLevel(Navigation.LEVEL.LANGUAGE);
	}

	public void Leaderboard ()
	{
        SocialService.ShowLeaderBoard();
	}

	public void Like ()
	{
		IncentiveService.Instance.fbOption.SetActive(false);
		// Unlike Invite and ShareOnFacebook, the celebration runs before the page opens, with no
		// success check.
		IncentiveService.Instance.CURRENT_OFFER = IncentiveService.OFFERS.FACEBOOK_LIKE;
		IncentiveService.Instance.DoCelebration();
		Application.OpenURL(CONSTANT.FB_PAGE_LINK);
        Notification.Notify.ClosePopUp();
	}

	public void MoreGames ()
	{
		Navigation.Instance.LoadLevel(Navigation.LEVEL.MORE);
	}

	public void PurchasePage ()
	{
        Navigation.Instance.LoadLevel(Navigation.LEVEL.PURCHASE);
	}

	public void Play ()
	{
        ModeGamePlayWork.Instance.DeleteGameNameText();
        Manage.Instance.DoPlay(0);

        // The featured ad appears only when the remove-ad item isn't purchased and AdService
        // doesn't hide it.
        if (!IStore.IsPurchased(".removead") && !AdService.hideFeatureAd) {
            FeaturedAdUi.Show(0, true, 0f);
        }
	}

	public void PlaySound ()
	{
        // The null check lets this click sound play when no IncentiveService instance is set.
        if (IncentiveService.Instance != null) IncentiveService.Instance.fbOption.SetActive(false);
        SoundManager.Instance.PlaySound(SoundManager.Instance.button);
	}

	public void Rate ()
	{
        RateApp.Rate();
	}

	public void RemoveAd ()
	{
		IStore.Buy(".removead");
	}

	public void RestorePurchase ()
	{
		IStore.Restore();
	}
	public void Share ()
	{
        // Title and message are localized by passing the member names of Messages fields to
        // Localize.
        SocialService.Instance.Share(Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.shared_title)), Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.download_this_amazing_game)));
	}

	public void ShareOnFacebook ()
	{
		IncentiveService.Instance.fbOption.SetActive(false);
		SocialService.ShareOnFacebook((success) => {
			if (success) {
				IncentiveService.Instance.CURRENT_OFFER = IncentiveService.OFFERS.FACEBOOK_SHARE;
				IncentiveService.Instance.DoCelebration();
			}
		});
        Notification.Notify.ClosePopUp();
	}

	public void StatLoad ()
	{
		Navigation.Instance.LoadLevel(Navigation.LEVEL.STAT);
	}

	public void ToggleSound ()
	{
        // The callback receives the new sound state. The click sound plays only after switching
        // on, and the icon is swapped to match.
        SoundManager.Instance.ToggleSound((isSound) => {
            if (isSound) {
                SoundManager.Instance.PlaySound(SoundManager.Instance.button);
                ContextMenu.Instance.UISound.sprite = SoundManager.Instance.soundOnSprite;
            } else {
                ContextMenu.Instance.UISound.sprite = SoundManager.Instance.soundOffSprite;
            }
        });
	}

	public void UnloackCharacter ()
	{
		IncentiveService.Instance.UnlockCharacter();
	}

	public void WatchAd ()
	{
		AdScheme.Instance.ShowVideoAd(VideoType.INCENTIVE_BONUS);
	}
}
