/*
 * Fills a list with one item per house ad when the component wakes. It uses the fetched ads once
 * HouseAd reports ready and the preloaded set otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreGamesUi : MonoBehaviour
{
    [SerializeField]
    Transform parent;
    [SerializeField]
    GameObject itemPrefab;

    System.Text.StringBuilder tempPath = new System.Text.StringBuilder();

    void Awake()
    {
        InitItems();
    }

    void InitItems()
    {
        if (HouseAd.isReady) {
            for (int i=0; i< HouseAd.totalPerfectHouseAd; ++i) {
                CreateItem(HouseAd.allPerfectHouseAd[i].texture, HouseAd.allPerfectHouseAd[i].getUrlBasedOnPlatform);
            }
        } else {
            for (int i=0; i< HouseAd.totalPerfectPreloadedHouseAd; ++i) {
                CreateItem(HouseAd.allPerfectPreloadedHouseAd[i].texture, HouseAd.allPerfectPreloadedHouseAd[i].getUrlBasedOnPlatform);
            }
        }
    }

    void CreateItem(Texture2D texture, string url)
    {
        GameObject obj = Instantiate(itemPrefab);
        obj.transform.SetParent(parent);
        // SetParent keeps world scale by default, so local scale is reset to one to fit the
        // layout.
        obj.transform.localScale = Vector3.one;
        MoreGameUiItem i = obj.GetComponent<MoreGameUiItem>();
        i.SetInfo(texture, url);
    }
}
