using UnityEngine;

/// <summary>
/// The game's store, kept in PlayerPrefs: a balance per id ("vc" is the gems); an item is owned
/// when its balance is above 0. Items cost ITEM_PRICE gems; market products (ids that start with
/// '.') are owned only when the app store's billing answers paid.
/// </summary>
public class IStore
{
    public const int ITEM_PRICE = 100;
    const string BALANCE_KEY = "store_balance_";

    public static void Give(string id, int amount)
    {
        PlayerPrefs.SetInt(BALANCE_KEY + id, GetBalance(id) + amount);
    }

    public static int GetBalance(string id)
    {
        return PlayerPrefs.GetInt(BALANCE_KEY + id);
    }

    public static bool IsPurchased(string id)
    {
        return GetBalance(id) > 0;
    }

    public static void Buy(string id)
    {
        if (id.StartsWith("."))
        {
            Billing.AppStore.Purchase(id, (paid) => {
                if (paid && !IsPurchased(id)) Give(id, 1);
            });
            return;
        }
        Give("vc", -ITEM_PRICE);
        Give(id, 1);
        PurchaseManager.Instance.UpdateBalance();
    }

    public static void Restore()
    {
        Billing.AppStore.Restore((paidIds) => {
            foreach (string id in paidIds)
            {
                if (!IsPurchased(id)) Give(id, 1);
            }
        });
    }
}
