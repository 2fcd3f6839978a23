using UnityEngine;

public enum VideoType
{
    INCENTIVE_BONUS,
    REVIVAL_OFFER
}

/// <summary>
/// Rewarded videos: a watched bonus video gives gems, a watched revival video continues the run.
/// </summary>
public class AdScheme : MonoBehaviour
{
    public static AdScheme Instance;
    public int incentiveBonus = 20;

    void Awake()
    {
        if (Instance == null) Instance = this;
    }

    public void ShowVideoAd(VideoType type)
    {
        Ads.RewardedVideo.Show((watched) => {
            if (!watched)
            {
                Notification.Notify.OpenPopUp(Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.oops)), Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.there_was_a_problem_connection_to_the_network)), type == VideoType.REVIVAL_OFFER ? Notification.TYPE.ERROR_REVIVAL : Notification.TYPE.ERROR);
            }
            else if (type == VideoType.INCENTIVE_BONUS)
            {
                IStore.Give("vc", incentiveBonus);
                ContextMenu.Instance.UIRubyBalance.text = IStore.GetBalance("vc").ToString();
                SoundManager.Instance.PlaySound(SoundManager.Instance.celebrate);
            }
            else
            {
                GlobalData.isInRevive = true;
                Navigation.Instance.LoadLevel(Navigation.LEVEL.GAMEPLAY);
            }
        });
    }
}
