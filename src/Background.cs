/*
 * Crossfades between two UI images whenever ColorBank's index lands on one of five keyed values.
 * Update compares ColorBank.Instance.index with a cached copy every frame and calls Change only
 * when it differs. Start and OnLevelWasLoaded resync that copy and force a Change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Background : MonoBehaviour
{
    public static Background Instance;
    public Canvas canvas;
    public Sprite[] backgrounds;
    Dictionary<int, Sprite> scoreBasedBGs = new Dictionary<int, Sprite>();
    public Image UIBackground1, UIBackground2;
    public float changingDuration;
    public float minTimeToChange;
    /// <summary>
    /// Holds the image that the last Change faded out, so the next call fades that one back in
    /// carrying the new sprite while the other fades away.
    /// </summary>
    Image lastBGSelected;

    void Awake()
    {
        if (Instance == null) Instance = this;
    }

    void Start()
    {
        // Keys are exact ColorBank indexes, so backgrounds needs at least five sprites. An index
        // of 20 shows backgrounds[1], while 21 matches no key and leaves the current background in
        // place.
        scoreBasedBGs.Add(0, backgrounds[0]);
        scoreBasedBGs.Add(20, backgrounds[1]);
        scoreBasedBGs.Add(40, backgrounds[2]);
        scoreBasedBGs.Add(60, backgrounds[3]);
        scoreBasedBGs.Add(80, backgrounds[4]);
        index = ColorBank.Instance.index;
        Change();
    }

    int index;

    void Update()
    {
        if (index != ColorBank.Instance.index) {
            index = ColorBank.Instance.index;
            Change();
        }
    }
    void OnLevelWasLoaded()
    {
        // The canvas is rebound to the new scene's main camera before the background is refreshed.
        canvas.worldCamera = Camera.main;
        index = ColorBank.Instance.index;
        Change();
    }

    public void Change()
    {
        if (scoreBasedBGs.ContainsKey(ColorBank.Instance.index)) {
            Sprite sprite = scoreBasedBGs[ColorBank.Instance.index];

            if (lastBGSelected == null) {
                lastBGSelected = UIBackground1;
                ChangeBackground(UIBackground1, UIBackground2, sprite);
            } else {
                if (lastBGSelected == UIBackground1) {
                    lastBGSelected = UIBackground2;
                    ChangeBackground(UIBackground2, UIBackground1, sprite);
                } else if (lastBGSelected == UIBackground2) {
                    lastBGSelected = UIBackground1;
                    ChangeBackground(UIBackground1, UIBackground2, sprite);
                }
            }
        }
    }

    void ChangeBackground(Image i1, Image i2, Sprite bg)
    {
        i2.sprite = bg;
        i1.CrossFadeAlpha(0f, changingDuration, false);
        i2.CrossFadeAlpha(1f, changingDuration, false);
    }
}
