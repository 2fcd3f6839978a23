using UnityEngine;

/// <summary>
/// Rewards in gems for the Facebook offers, and the random item unlock paid with gems.
/// </summary>
public class IncentiveService : MonoBehaviour
{
    public enum OFFERS
    {
        FACEBOOK_INVITE,
        FACEBOOK_LIKE,
        FACEBOOK_SHARE
    }

    public static IncentiveService Instance;
    public GameObject fbOption;
    public OFFERS CURRENT_OFFER;
    /// <summary>
    /// The gems each offer gives, in the order of OFFERS.
    /// </summary>
    public int[] offerRewards = new[] { 50, 20, 30 };

    void Awake()
    {
        if (Instance == null) Instance = this;
    }

    public void DoCelebration()
    {
        IStore.Give("vc", offerRewards[(int)CURRENT_OFFER]);
        ContextMenu.Instance.UIRubyBalance.text = IStore.GetBalance("vc").ToString();
        SoundManager.Instance.PlaySound(SoundManager.Instance.celebrate);
    }

    public void UnlockCharacter()
    {
        if (IStore.GetBalance("vc") >= IStore.ITEM_PRICE && PurchaseManager.Instance.IsCharactersAvailable())
        {
            try
            {
                PurchaseManager.Instance.UnlockRandomCharacter();
            }
            catch (System.InvalidOperationException)
            {
                // Only items that are never given out (index 0 of their row) are still locked.
                SoundManager.Instance.PlaySound(SoundManager.Instance.notEnoughRuby);
                return;
            }
            SoundManager.Instance.PlaySound(SoundManager.Instance.celebrate);
        }
        else
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.notEnoughRuby);
        }
    }
}
