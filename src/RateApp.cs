/*
 * Prompts for an app rating once at least 20 games are recorded, and saves a flag when the prompt
 * or the store page opens, so that CheckForReviewApp stops prompting.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateApp : MonoBehaviour {
    public const string REVIEW_KEY = "reviewKey";
    public static bool isNeedToShow;

	public static void CheckForReviewApp(){
		// A missing key reads as 0, so a new install is eligible.
		if (PlayerPrefs.GetInt (REVIEW_KEY) == 0) {
			int totalGamePlayed = int.Parse(Stat.GetTotalGamePlayed ());
			if(totalGamePlayed >= 20){
				isNeedToShow = true;
				ShowReview ();
			}
		}
	}

	public static void ShowReview () {
        PlayerPrefs.SetInt(REVIEW_KEY , 1);
		Notification.Notify.OpenPopUp(Localize.Instance.GetTextValue (Localize.GetMemberName<string> (() => Messages.rate)), Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.if_you_like_this_game)),Notification.TYPE.RATE);
	}

	public static void Rate(){
        PlayerPrefs.SetInt(REVIEW_KEY, 1);
        Application.OpenURL(CONSTANT.RATE_URL);
	}
}
