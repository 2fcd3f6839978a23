using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One instance is cached in a static field, and the static Show and isOpen members act on it, so
/// the component must have run Awake before either is used.
/// </summary>
public class FeaturedAdUi : MonoBehaviour {

    #region Public Core Variable.
    public event System.Action<HouseAdInfo> OnShowFeaturedUi;
    public event System.Action<HouseAdInfo> OnCloseFeaturedUi;
    #endregion

    #region  Private Serialize Variable.
    [SerializeField]
    private GameObject parent;
    [SerializeField]
    private float fadeDelay = 0.5f;
    [SerializeField]
    private float loadDelay = 0.5f;
    [SerializeField]
    private Image featuredAdBg;
    [SerializeField]
    private RawImage featuredAd;
    [SerializeField]
    private Image closeImage;
    [SerializeField]
    private bool closeTransition = true;
    [SerializeField]
    private bool firstTimeAutoLoad;
    [SerializeField]
    private int frequency;
    #endregion

    #region Static Variable.
    /// <summary>
    /// Caching.
    /// </summary>
    private static FeaturedAdUi self;
    private static HouseAdInfo _featuredAdInfo;
    /// <summary>
    /// Fade Transition Enable Flag.
    /// </summary>
    private static bool enable;
    private static bool show;
    private static bool close;
    private static float counter;
    private static bool enableImageClick;
    /// <summary>
    /// When this flag set, HouseAd OnHouseAdLoadComplete and OnJsonlRequestComplete are seted. 
    /// </summary>
    private static bool setHouseAdEvent;
    private static System.DateTime setOnHouseAdLoadCompleteEventTime;
    #endregion

    #region Public Properties.
    /// <summary>
    /// Reads the cached instance, so using it before any FeaturedAdUi has run Awake throws.
    /// </summary>
    public static bool isOpen { get { return self.isOpenFeaturedAd;  } }
    #endregion

    #region Private Variable.
    /// <summary>
    /// This flag set when featured-ad opening, closing unset after close.
    /// </summary>
    private bool isOpenFeaturedAd;
    /// <summary>
    /// String Builder for concatenate string.
    /// </summary>
    private System.Text.StringBuilder tempPath = new System.Text.StringBuilder();
    /// <summary>
    /// Delay for after successfully load json and house-ad.
    /// </summary>
    private float houseAdLoadDelay = 2.0f;
    #endregion

    #region Private Static Variable.
    private static int gameplayForFeaturedAd = -1;
    #endregion

    /// <summary>
    /// Caching this gameobject, Also set hosue ad events.
    /// </summary>
    private void Awake() {
        // Only the first instance is cached and subscribes to HouseAd events. Later instances
        // never receive them.
        if (self == null) {
            self = this;
            SetHouseAdEvent();
        }
    }

    private void Start() {
        parent.SetActive(false);
        // Reset also disables this component, so Update stays idle until a show or close starts a
        // fade.
        Reset();
    }

    public void OnClickCloseButton() {
        // The close flag stops repeated clicks from restarting a fade that is already running.
        if (!close && closeTransition) {
            // The fade-out counts down from fadeDelay to zero, so alpha starts at full.
            counter = fadeDelay;
            enabled = true;
            show = false;
            close = true;
            enable = true;
            // Blocks a second URL open while the image fades out.
            enableImageClick = false;
        }
        else if (!closeTransition) {
            enable = false;
            enableImageClick = false;
            CloseInternal();
        }
    }

    private void CloseInternal() {
        parent.SetActive(false);
        isOpenFeaturedAd = false;
        if (OnCloseFeaturedUi != null) {
            // Passes the last ad shown, which may differ from the one passed to the last Show call
            // if that show is still waiting on its delay.
            OnCloseFeaturedUi(_featuredAdInfo);
        }
    }

    private void Update() {
        if (enable) {
            if (show) {
                counter += Time.deltaTime;
                if (counter <= fadeDelay) {
                    // The background peaks at 155/255 while the ad and close button reach 1. With
                    // fadeDelay 0.5 and counter 0.25, the background alpha is about 0.30 and the
                    // ad's is 0.5.
                    SetAlpha(featuredAdBg, (155f * counter / fadeDelay) / 255f);
                    SetAlpha(counter / fadeDelay);
                }
                else {
                    enableImageClick = true;
                    // Reset disables the component here, so the fade-in stops after one frame past
                    // fadeDelay.
                    Reset();
                    SetAlpha(1f);
                }
            }

            if (close) {
                counter -= Time.deltaTime;
                if (counter >= 0f) {
                    SetAlpha(featuredAdBg, (155f * counter / fadeDelay) / 255f);
                    SetAlpha(counter / fadeDelay);
                }
                else {
                    // Reset runs before CloseInternal, so a close handler that shows the ad again
                    // with a zero load delay isn't undone by the reset.
                    Reset();
                    CloseInternal();
                }
            }
        }
    }

    private static void SetAlpha(MaskableGraphic graphic, float alpha) {
        // Keeps the graphic's RGB and replaces only alpha.
        graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, alpha);
    }

    private static void SetAlpha(float alpha) {
        // The ad image and the close button always share one alpha. The background is set
        // separately.
        SetAlpha(self.featuredAd, alpha);
        SetAlpha(self.closeImage, alpha);
    }

    /// <summary>
    /// After switching the gameobject forcefully, you must need to reset some variables to prepare featured-ad again.
    /// </summary>
    private void Reset() {
        // Unity also calls a method with this name in the editor when the component is added or
        // reset.
        show = false;
        close = false;
        counter = 0f;
        enable = false;
        enabled = false;
    }

    /// <summary>
    /// Randomly show Featured Ad (Ignoring Local JSON and Show Preloaded Featured Ad if isn't loaded yet).
    /// </summary>
    /// <param name="currentGamePlayed"></param>
    /// <param name="skipSameGameplay"></param>
    ///<param name="delay"></param>
    public static void Show(int currentGamePlayed = 0, bool skipSameGameplay = true, float delay = 0) {

        //Do not show if featured-ad is open.
        if (self.isOpenFeaturedAd) return;

        //Do not show if not in right game-number (depend on frequency).
        if (!IsAvailableFeaturedAd(currentGamePlayed, skipSameGameplay)) return;

        HouseAdInfo randomFeaturedAd = new HouseAdInfo();
        bool success = false;

        // Reading the preloaded arrays loads the bundled JSON and textures on first access.
        if (HouseAd.isReady && HouseAd.allPerfectFeaturedAd.Length > 0) {
            // The pick is stored in PlayerPrefs, so the next call avoids repeating it.
            success = HouseAd.GetRandomFeaturedAd(HouseAd.allPerfectFeaturedAd, out randomFeaturedAd);
        }
        else if (HouseAd.allPerfectPreloadedFeaturedAd.Length > 0) {
            success = HouseAd.GetRandomFeaturedAd(HouseAd.allPerfectPreloadedFeaturedAd, out randomFeaturedAd);
        }

        if (success) {
            Show(randomFeaturedAd, currentGamePlayed, skipSameGameplay, delay);
        }
    }

    /// <summary>
    /// Show Featured Ad.
    /// </summary>
    /// <param name="houseAd"></param>
    /// <param name="currentGamePlayed"></param>
    /// <param name="skipSameGameplay"></param>
    private static void Show(HouseAdInfo houseAd, int currentGamePlayed, bool skipSameGameplay = true, float delay = 0) {

        //Do not show if featured-ad is open.
        if (self.isOpenFeaturedAd) return;

        //Do not show if not in right game-number (depend on frequency).
        if (!IsAvailableFeaturedAd(currentGamePlayed, skipSameGameplay)) return;

        // A zero or negative delay is replaced by loadDelay, so the ad appears at once only when
        // loadDelay is also 0.
        if (delay <= 0f) {
            delay = self.loadDelay;
        }

        enableImageClick = false;
        _featuredAdInfo = houseAd;
        // The texture is assigned and alpha zeroed before the parent is activated, so the ad never
        // flashes at full opacity.
        self.featuredAd.texture = _featuredAdInfo.featuredAdInfo.texture;
        SetAlpha(self.featuredAdBg, 0);
        SetAlpha(0);

        if (delay > 0) {
            // Invoked by name, so renaming ShowInternal breaks this without a compile error. The
            // open flag is set only when ShowInternal runs.
            self.Invoke("ShowInternal", delay);
        }
        else {
            self.ShowInternal();
        }

        // Recorded at scheduling time, so skipSameGameplay blocks another call for this game even
        // during the delay.
        gameplayForFeaturedAd = currentGamePlayed;
    }

    /// <summary>
    /// When HouseAd Transition Complete, Load Featured Ad From Cache or Preloaded. 
    /// </summary>
    /// <param name="success"></param>
    /// <param name="jsonString"></param>
    private void OnHouseAdJsonRequestComplete(bool success, string jsonString) {
        if (firstTimeAutoLoad) {
            // HouseAd raises this event before it starts loading images, so on success isReady is
            // still false at this point.
            if (!success && HouseAd.totalPerfectPreloadedFeaturedAd > 0) {

                //If Error, Then Show Preloaded Featured Ad.
                Show(HouseAd.allPerfectPreloadedFeaturedAd[Random.Range(0, HouseAd.totalPerfectPreloadedFeaturedAd)],0);
            }

            if (success && !HouseAd.isReady && HouseAd.totalPerfectPreloadedFeaturedAd > 0) {
                // After a successful JSON request, a preloaded ad is shown houseAdLoadDelay
                // seconds later, whether or not images are ready by then.
                Invoke("ShowFeaturedAdIfHouseAdNotReady", houseAdLoadDelay);
            }
        }
    }

    /// <summary>
    /// Called by name through Invoke. Keep the name in step with the strings that refer to it.
    /// </summary>
    private void ShowInternal() {
        parent.SetActive(true);
        isOpenFeaturedAd = true;
        if (OnShowFeaturedUi != null) {
            OnShowFeaturedUi(_featuredAdInfo);
        }
        show = true;
        enable = true;
        enabled = true;
    }

    private void ShowFeatureAdAfterLoadedHouseAd() {
        if (firstTimeAutoLoad) {
            // The window is measured from the subscription time set in Awake, not from the
            // request. HouseAd's start delay therefore counts against these 2 seconds.
            if ((System.DateTime.Now.Subtract(setOnHouseAdLoadCompleteEventTime).TotalSeconds) < houseAdLoadDelay) {
                Show();
            }
        }
    }

    private void ShowFeaturedAdIfHouseAdNotReady() {
        Show(HouseAd.allPerfectPreloadedFeaturedAd[Random.Range(0,HouseAd.totalPerfectPreloadedFeaturedAd)], 0);
    }

    public void OnClickAdImage() {
        if (enableImageClick) {
            // Clicks open nothing until the fade-in has finished.
            Application.OpenURL(_featuredAdInfo.getUrlBasedOnPlatform);
            OnClickCloseButton();
        }
    }

    /// <summary>
    /// In frequency rule, check this game number is available for show featured-ad.
    /// </summary>
    /// <param name="currentGamePlayed"></param>
    /// <returns></returns>
    private static bool IsAvailableFeaturedAd(int currentGamePlayed, bool skipSameGameplay) {
        // gameplayForFeaturedAd starts at -1, so the first call with any game number of 0 or more
        // passes this check.
        if (skipSameGameplay && currentGamePlayed == gameplayForFeaturedAd) {
            return false;
        }

        if (currentGamePlayed == 0 && self.frequency > 0) {
            return true;
        }

        // A frequency of 0 or less never shows. With frequency 3, games 0, 3 and 6 pass, and 1, 2
        // and 4 do not.
        if (self.frequency > 0 && currentGamePlayed % self.frequency == 0) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Set OnJsonlRequestComplete and onHouseAdLoadComplete events.
    /// </summary>
    private void SetHouseAdEvent() {
        // The static flag limits subscription to once per run, with handlers bound to the first
        // instance.
        if (!setHouseAdEvent) {
            setHouseAdEvent = true;
            HouseAd.OnHouseAdLoadComplete += ShowFeatureAdAfterLoadedHouseAd;
            HouseAd.OnJsonRequestComplete += OnHouseAdJsonRequestComplete;
            // The start time for the window checked in ShowFeatureAdAfterLoadedHouseAd.
            setOnHouseAdLoadCompleteEventTime = System.DateTime.Now;
        }
    }
}
