/*
 * Downloads a remote JSON list of ads after a start delay, loads each ad's image from a disc cache
 * or the network, and exposes the results through static properties. StartHouseAd requests the
 * JSON; on success LoadHouseAdInfo walks the games array in order and compares each entry's
 * updated number with the one kept in PlayerPrefs to choose a fresh download or the cached PNG.
 * Each successful load bumps a counter, and those counters size the filtered arrays built just
 * before isReady turns true and OnHouseAdLoadComplete fires. A bundled set of ads is parsed lazily
 * from Resources the first time any preloaded property is read.
 */
using SimpleJSON;
using System.Collections;
using System.IO;
using UnityEngine;

public sealed class HouseAd : MonoBehaviour {

    [SerializeField]
    [Tooltip("Start download house ad after this delay (time in seconds).")]
    private float delay = 120f;
    [SerializeField]
    private string buildId;
    [SerializeField]
    private bool debug;

    /// <summary>
    /// Entries in the same order as the JSON games array; LoadAdFromRemote and LoadAdFromDisc write
    /// into these elements by adIndex, so the array must exist before either runs.
    /// </summary>
    private HouseAdInfo[] allHouseAdInfo;
    /// <summary>
    /// Because HouseAdInfo is a struct, this array and the featured one hold copies of entries,
    /// taken once the loading loop has finished.
    /// </summary>
    private HouseAdInfo[] allPerfectHouseAdInfo;
    private HouseAdInfo[] allPerfectFeaturedAdInfo;
    private string persistentPath;
    private bool isReadyHouseAd;
    /// <summary>
    /// Counts successful loads as they happen, and the totals become the lengths of the filtered
    /// arrays.
    /// </summary>
    private int totalHouseAdInfo;
    private int totalPerfectHouseAdInfo;
    private int totalPerfectFeaturedAdInfo;
    private int _houseAdLoadedCounter;
    private bool isRemoteJsonLoaded;
    private bool isSavedJsonLoaded;
    private static string remoteJson;
    private static string savedJson;

    /// <summary>
    /// Stays null until LoadPreloadedHouseAd finds at least one game; that null check is both the
    /// lazy-load guard and the value behind IsPreloadedJsonLoaded.
    /// </summary>
    private HouseAdInfo[] allPreloadedHouseAdInfo;
    private HouseAdInfo[] allPerfectPreloadedHouseAdInfo;
    private HouseAdInfo[] allPerfectPreloadedFeaturedAdInfo;
    private int totalPerfectPreloadedHouseAdInfo;
    private int totalPerfectPreloadedFeaturedAdInfo;

    /// <summary>
    /// Scratch list for GetRandomFeaturedAd, cleared at the start of each use.
    /// </summary>
    private System.Collections.Generic.List<HouseAdInfo> featuredAdInfosForRandom = new System.Collections.Generic.List<HouseAdInfo>();
    /// <summary>
    /// Shared by every path built here; each use resets Length to 0, and GetOrCreateImageDirectory
    /// resets it too, so a path has to be turned into a string before that method runs again.
    /// </summary>
    private System.Text.StringBuilder tempPath = new System.Text.StringBuilder();
    
    /// <summary>
    /// Stops other classes from writing new HouseAd(); Unity still creates the component itself.
    /// </summary>
    private HouseAd() { }

    #region Callbacks
    /// <summary>
    /// When ever Success or Error occured when getting json file from remote.
    /// </summary>
    public static event System.Action<bool, string> OnJsonRequestComplete;
    /// <summary>
    /// When ever complete load house ad and featured ad from remote.
    /// </summary>
    public static event System.Action OnHouseAdLoadComplete;
    /// <summary>
    /// When downloading ad this action occure.
    /// </summary>
    public static event System.Action<string> OnDownloadingAd;
    #endregion

    /// <summary>
    /// Caching.
    /// </summary>
    private static HouseAd _self = null;
    
    #region Properties
    public static string BuildId {
        get { return self.buildId; }
    }
    /// <summary>
    /// Total house-ad.
    /// </summary>
    public static int totalHouseAd { get { return self.totalHouseAdInfo; } }
    /// <summary>
    /// Total not broken house-ad;
    /// </summary>
    public static int totalPerfectHouseAd { get { return self.totalPerfectHouseAdInfo; } }
    /// <summary>
    /// Total No Broken And Featured House Ad Available;
    /// </summary>
    public static int totalPerfectFeaturedAd { get { return self.totalPerfectFeaturedAdInfo; } }
    /// <summary>
    /// Loaded And Parsed all HouseAd's JSON-Info;
    /// </summary>
    public static HouseAdInfo[] allHouseAd { get { return self.allHouseAdInfo; } }
    /// <summary>
    /// Filterd HouseAd with No Broken HouseAd.
    /// </summary>
    public static HouseAdInfo[] allPerfectHouseAd { get { return self.allPerfectHouseAdInfo; } }
    /// <summary>
    /// Filterd HouseAd with No Broken Featured Ad.
    /// </summary>
    public static HouseAdInfo[] allPerfectFeaturedAd { get { return self.allPerfectFeaturedAdInfo; } }
    /// <summary>
    /// Each preloaded getter calls LoadPreloadedHouseAd first, which parses the bundled JSON only
    /// while the preloaded array is still null.
    /// </summary>
    public static HouseAdInfo[] allPerfectPreloadedHouseAd {
        get {
            self.LoadPreloadedHouseAd();
            return self.allPerfectPreloadedHouseAdInfo; }
    }
    public static HouseAdInfo[] allPerfectPreloadedFeaturedAd {
        get {
            self.LoadPreloadedHouseAd();
            return self.allPerfectPreloadedFeaturedAdInfo;
        }
    }
    public static int totalPerfectPreloadedFeaturedAd {
        get {
            self.LoadPreloadedHouseAd();
            return self.totalPerfectPreloadedFeaturedAdInfo;
        }
    }
    public static int totalPerfectPreloadedHouseAd {
        get {
            self.LoadPreloadedHouseAd();
            return self.totalPerfectPreloadedHouseAdInfo;
        }
    }
    /// <summary>
    /// All Houe-AD Ready To Show or Not.
    /// </summary>
    public static bool isReady { get { return self.isReadyHouseAd; } }
    /// <summary>
    /// Is HouseAd Config Json Loaded From Remote or not.
    /// </summary>
    public static bool IsRemoteJsonLoaded { get { return self.isRemoteJsonLoaded; } }
    public static bool IsPreloadedJsonLoaded { get { return self.allPreloadedHouseAdInfo != null; } }
    /// <summary>
    /// Remote House Ad Config Json String.
    /// </summary>
    public static string RemoteJson { get { return remoteJson; } }
    /// <summary>
    /// Counter for how many time from installed successfully load houose-ad.
    /// </summary>
    public static int houseAdLoadedCounter {  get
        {
            return self._houseAdLoadedCounter;
        }
    }
    /// <summary>
    /// Finds the scene's HouseAd on first use and caches it. A HouseAd has to be in a loaded scene
    /// before the instance-backed static members are read, because they dereference this.
    /// </summary>
    private static HouseAd self {
        get {
            if (_self == null) {
                _self = FindObjectOfType<HouseAd>();
            }
            return _self;
        }
    }
    #endregion

    #region Constant Variable
    /// <summary>
    /// GetOrCreateImageDirectory appends this after persistentDataPath plus "/HouseAd/", so images
    /// end up under .../HouseAd/HouseAd/DownloadedImages/.
    /// </summary>
    public const string HOUSE_AD_DIRECTORY = "HouseAd/DownloadedImages/"; 
    public const string HOUSE_AD_SAYS = "HOUSE AD SAYS : ";
    public const string JSON_REQUEST_URL = "http://mygames.example/api?buildId=";
    // JSON ITEM INDEX
    private const int SUCCESS = 0;
    /// <summary>
    /// Top-level positions in the response array: index 1 holds the games array. The constants that
    /// follow index the fields inside each game's own array.
    /// </summary>
    private const int GAMES = 1;
    /// <summary>
    /// For example, node[GAMES][i][BUILD_ID] is node[1][i][0], the build id of game i, which also
    /// names its cached PNG and its PlayerPrefs key.
    /// </summary>
    private const int BUILD_ID = 0;
    private const int IOS_URL = 1;
    private const int ANDROID_URL = 2;
    private const int IMAGE_URL = 3;
    private const int FEATURED_IMAGE_URL = 4;
    private const int FEATURED = 5;
    private const int UPDATED = 6;
    /// <summary>
    /// The value stored under this key is the updated number of the last featured ad that was
    /// picked.
    /// </summary>
    public const string LAST_SHOWED_FEATURED_AD_STRING = "last_showed_ad_index";
    public const string FEATURED_STRING = "_featured";
    public const string HOUSE_AD_LOADED_COUNTER = "house_ad_loaded_counter";
    /// <summary>
    /// Resources.Load takes a path relative to a Resources folder without the extension, so
    /// LoadPreloadedJson asks for "PreloadedJson/housead".
    /// </summary>
    public const string PRELOADED_JSON_DIRECTORY_NAME = "PreloadedJson";
    public const string PRELOADED_JSON_FILE_NAME = "housead";
    public const string PRELOADED_JSON_FILE_EXTENTION = ".json";
    /// <summary>
    /// Preloaded images are looked up in these Resources folders by each game's build id.
    /// </summary>
    public const string PRELOADED_HOUSEAD_DIRECTORY_NAME = "PreloadedHouseAd";
    public const string PRELOADED_FEATUREDAD_DIRECTORY_NAME = "PreloadedFeaturedAd";
    private enum HouseAdType { HouseAd, FeaturedAd };
    #endregion

    private void Start() {
        Invoke("StartHouseAd", delay);
    }

    public static void CheckDelayValue() {
        if (self != null) {
            if (self.delay < 0f) {
                self.delay = 0f;
            }
        }
    }

    /// <summary>
    /// Builds the image directory before any download so that later paths and the
    /// IsInImageDirectory checks have a base to work from.
    /// </summary>
    private void StartHouseAd() {      
        if (!string.IsNullOrEmpty(buildId)) {
            if (debug)
                Debug.Log("HOUSE AD : HOUSE AD READY FOR WORKING.");

            persistentPath = GetOrCreateImageDirectory();
            // A failed request ends the load here, so isReady stays false; FeaturedAdUi then
            // relies on the preloaded ads.
            StartCoroutine(LoadJsonFromRemote(JSON_REQUEST_URL + buildId, (stats, json) => {
                if (stats) {
                    //If success, load house ad from local file or server.
                    StartCoroutine(LoadHouseAdInfo(json));
                }
                if (debug)
                    Debug.Log("HOUSE AD : JSON LOAD COMPLETE. SUCCESS - " + stats.ToString().ToUpper());

            }));
        }
        else {
            if (debug) {
                Debug.Log("House Ad : buildId can not be empty.");
            }
        }
    }

    /// <summary>
    /// Yielding the WWW object suspends the coroutine until the request finishes, and an empty
    /// error string counts as success.
    /// </summary>
    private IEnumerator LoadJsonFromRemote(string url, System.Action<bool, string> success) {
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error)) {
            remoteJson = www.text;
            isRemoteJsonLoaded = true;
            // Fires before the success callback, so FeaturedAdUi's OnHouseAdJsonRequestComplete
            // runs before LoadHouseAdInfo has started, while isReady still holds its earlier
            // value.
            if (OnJsonRequestComplete != null)
                OnJsonRequestComplete(true,www.text);
            success(true, www.text);
        }
        else {
            // Clearing these on failure means RemoteJson and IsRemoteJsonLoaded reflect only the
            // latest request.
            remoteJson = null;
            isRemoteJsonLoaded = false;
            if (OnJsonRequestComplete != null)
                OnJsonRequestComplete(false,null);
            success(false, null);
        }
    }

    /// <summary>
    /// Images are fetched one at a time: yielding the IEnumerator from LoadAdFromRemote runs that
    /// download to the end before the loop goes on.
    /// </summary>
    private IEnumerator LoadHouseAdInfo(string json) {
        JSONNode node = JSON.Parse(json);
        // The entry count comes from the games array at index 1; each entry gets a fresh
        // HouseAdInfo before anything writes into it.
        totalHouseAdInfo = node[GAMES].Count;
        allHouseAdInfo = new HouseAdInfo[totalHouseAdInfo];

        for (int i = 0; i < totalHouseAdInfo; i++) {
            allHouseAdInfo[i] = new HouseAdInfo();
            string buildId = (string)node[GAMES][i][BUILD_ID];

            // PlayerPrefs.GetInt returns 0 for a missing key, so a never-seen build id with
            // updated 5 downloads. A stored 3 with JSON 5 also downloads, while a stored 5 with
            // JSON 5 takes the disc branch.
            if (IsAdInfoUpdated(PlayerPrefs.GetInt(buildId), node[GAMES][i][UPDATED].AsInt)) {
                tempPath.Length = 0;
                tempPath.Append(persistentPath).Append(buildId).Append(".png");
                // The path string is built before the yield, so the shared builder can be reused
                // safely once the download resumes.
                yield return LoadAdFromRemote(HouseAdType.HouseAd, (string)node[GAMES][i][IMAGE_URL], tempPath.ToString(), buildId, i, node[GAMES][i][UPDATED].AsInt);
                if (node[GAMES][i][FEATURED].AsBool) {
                    tempPath.Length = 0;
                    tempPath.Append(persistentPath).Append(buildId).Append(FEATURED_STRING).Append(".png");
                    // No updated number is passed here; LoadAdFromRemote writes PlayerPrefs only
                    // for the house-ad type.
                    yield return LoadAdFromRemote(HouseAdType.FeaturedAd, (string)node[GAMES][i][FEATURED_IMAGE_URL], tempPath.ToString(), buildId, i);
                }
            }
            else {
                tempPath.Length = 0;
                tempPath.Append(persistentPath).Append(buildId).Append(".png");
                // Falls back to a download when the cached file is missing, sits outside the image
                // directory or fails to decode.
                if (!LoadAdFromDisc(HouseAdType.HouseAd, tempPath.ToString(), i)) {
                    yield return LoadAdFromRemote(HouseAdType.HouseAd, (string)node[GAMES][i][IMAGE_URL], tempPath.ToString(), buildId, i, node[GAMES][i][UPDATED].AsInt);
                }
                if (node[GAMES][i][FEATURED].AsBool) {
                    tempPath.Length = 0;
                    tempPath.Append(persistentPath).Append(buildId).Append(FEATURED_STRING).Append(".png");
                    if (!LoadAdFromDisc(HouseAdType.FeaturedAd, tempPath.ToString(), i)) {
                        yield return LoadAdFromRemote(HouseAdType.FeaturedAd, (string)node[GAMES][i][FEATURED_IMAGE_URL], tempPath.ToString(), buildId, i);
                    }
                }
            }

            // Links and the updated number are copied whatever happened to the images, so a broken
            // entry still carries its URLs.
            allHouseAdInfo[i].url.android = (string)node[GAMES][i][ANDROID_URL];
            allHouseAdInfo[i].url.ios = (string)node[GAMES][i][IOS_URL];
            allHouseAdInfo[i].updated = node[GAMES][i][UPDATED].AsInt;

            if (i == totalHouseAdInfo - 1) {
                break;
            }
        }

        // Nothing between here and the end of the coroutine yields, so no other code can read
        // isReady before the filtered arrays exist.
        isReadyHouseAd = true;

        // Counts only runs that reach this point, that is, runs where the JSON request succeeded.
        IncreaseHouseAdLoadCounter();

        //Filterd -----------
        allPerfectHouseAdInfo = new HouseAdInfo[totalPerfectHouseAdInfo];
        // For example, with three games where one house-ad image failed and one featured image
        // loaded, these arrays get lengths 2 and 1.
        allPerfectFeaturedAdInfo = new HouseAdInfo[totalPerfectFeaturedAdInfo];

        int _allPerfectHouseAdInfo = 0;
        int _allPerfectFeaturedAdInfo = 0;

        // Fills the filtered arrays in JSON order, with separate write positions for each array.
        for (int i = 0; i < totalHouseAdInfo; i++) {
            if (!allHouseAdInfo[i].isBroken) {
                allPerfectHouseAdInfo[_allPerfectHouseAdInfo] = allHouseAdInfo[i];
                _allPerfectHouseAdInfo++;
            }

            // The featured flag is set only after a featured image loads, and a failed load clears
            // it, so this test also leaves out broken featured images.
            if (allHouseAdInfo[i].featured) {
                allPerfectFeaturedAdInfo[_allPerfectFeaturedAdInfo] = allHouseAdInfo[i];
                _allPerfectFeaturedAdInfo++;
            }
        }

        // FeaturedAdUi's ShowFeatureAdAfterLoadedHouseAd listens here and shows an ad only if this
        // fires within houseAdLoadDelay seconds of its subscription.
        if (OnHouseAdLoadComplete != null) {
            OnHouseAdLoadComplete();
        }

        if (debug)
            Debug.Log("HOUSE AD : HOUSE AD LOAD COMPLETE");
    }

    /// <summary>
    /// Load house-ad or featured-ad from remote.
    /// </summary>
    /// <param name="remotePath"></param>
    /// <param name="storePath"></param>
    /// <param name="_buildId"></param>
    /// <param name="_updated"></param>
    /// <returns></returns>
    private IEnumerator LoadAdFromRemote(HouseAdType type, string remotePath, string storePath, string _buildId, int adIndex, int _updated = 0) {
        if (debug)
            Debug.Log("HOUSE AD : DOWNLOADING (" + _buildId.ToUpper() + ")");
        WWW www = new WWW(remotePath);

        // Raised before the yield, so listeners learn about each download as it begins.
        if (OnDownloadingAd != null) {
            OnDownloadingAd(_buildId);
        }

        yield return www;

        // A failed house-ad download marks the entry broken and leaves the stored updated number
        // alone, so the next run tries the download again.
        if (!string.IsNullOrEmpty(www.error)) {
            if (type == HouseAdType.HouseAd) {
                allHouseAdInfo[adIndex].texture = null;
                allHouseAdInfo[adIndex].isBroken = true;
            }
            else if (type == HouseAdType.FeaturedAd) {
                allHouseAdInfo[adIndex].featuredAdInfo.texture = null;
                allHouseAdInfo[adIndex].featuredAdInfo.isBroken = true;
                // Clearing featured keeps this entry out of allPerfectFeaturedAd.
                allHouseAdInfo[adIndex].featured = false;
            }
            if (debug)
                Debug.Log("HOUSE AD : ERROR WHEN DOWNLOADING (" + _buildId.ToUpper() + ") | ERROR : " + www.error);
        }
        else {
            Texture2D texture = www.texture;
            if (type == HouseAdType.HouseAd) {
                // Only success increments the counter, which keeps the filtered-array lengths
                // equal to the number of images that loaded.
                totalPerfectHouseAdInfo++;
                allHouseAdInfo[adIndex].texture = texture;
                allHouseAdInfo[adIndex].isBroken = false;
                allHouseAdInfo[adIndex].loadedFromRemote = true;
                allHouseAdInfo[adIndex].loadedFromDisc = false;
                // Recording the updated number under the build id is what lets the next run choose
                // the disc branch in LoadHouseAdInfo.
                PlayerPrefs.SetInt(_buildId, _updated);
            }
            else if (type == HouseAdType.FeaturedAd) {
                totalPerfectFeaturedAdInfo++;
                allHouseAdInfo[adIndex].featuredAdInfo.texture = texture;
                // Clamp stops the image edges from wrapping when the texture is stretched in the
                // UI.
                allHouseAdInfo[adIndex].featuredAdInfo.texture.wrapMode = TextureWrapMode.Clamp;
                allHouseAdInfo[adIndex].featuredAdInfo.isBroken = false;
                allHouseAdInfo[adIndex].featured = true;
            }
            // Replaces any earlier cached image at this path with the new PNG; both steps check
            // that the path lies inside the image directory.
            DeleteFromDisc(storePath);
            SaveToDisc(storePath, texture);
            if (debug)
                Debug.Log("HOUSE AD : DOWNLOADING COMPLETE (" + _buildId.ToUpper() + ")");
        }
    }

    /// <summary>
    /// Returns true only when the file lies inside the image directory, exists and decodes; every
    /// false result leads the caller to try the remote copy.
    /// </summary>
    private bool LoadAdFromDisc(HouseAdType type, string path, int adIndex) {
        if (IsInImageDirectory(path) && File.Exists(path)) {
            byte[] fileData = File.ReadAllBytes(path);
            // The 1x1 size is a placeholder, since LoadImage resizes the texture to the decoded
            // image.
            Texture2D texture = new Texture2D(1, 1);
            bool loaded = texture.LoadImage(fileData);
            texture.wrapMode = TextureWrapMode.Clamp;

            // On a decode failure a house-ad entry is only marked broken, and the caller then
            // downloads it again.
            if (!loaded) {
                if (type == HouseAdType.HouseAd) {
                    allHouseAdInfo[adIndex].isBroken = true;
                }
                else if (type == HouseAdType.FeaturedAd) {
                    allHouseAdInfo[adIndex].featuredAdInfo.texture = null;
                    allHouseAdInfo[adIndex].featuredAdInfo.isBroken = true;
                    allHouseAdInfo[adIndex].featured = false;
                }
                return false;
            }

            if (type == HouseAdType.HouseAd) {
                totalPerfectHouseAdInfo++;
                allHouseAdInfo[adIndex].texture = texture;
                allHouseAdInfo[adIndex].isBroken = false;
                allHouseAdInfo[adIndex].loadedFromRemote = false;
                allHouseAdInfo[adIndex].loadedFromDisc = true;
            }
            else if (type == HouseAdType.FeaturedAd) {
                totalPerfectFeaturedAdInfo++;
                allHouseAdInfo[adIndex].featuredAdInfo.texture = texture;
                allHouseAdInfo[adIndex].featuredAdInfo.isBroken = false;
                allHouseAdInfo[adIndex].featured = true;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 when the key is absent, so the first completed load stores 1,
    /// and the count carries over between runs.
    /// </summary>
    private void IncreaseHouseAdLoadCounter() {
        _houseAdLoadedCounter = PlayerPrefs.GetInt(HOUSE_AD_LOADED_COUNTER);
        _houseAdLoadedCounter += 1;
        PlayerPrefs.SetInt(HOUSE_AD_LOADED_COUNTER, _houseAdLoadedCounter);
    }

    /// <summary>
    /// FeaturedAdUi passes either allPerfectFeaturedAd or the preloaded featured array. The result
    /// is always a fresh struct copy, and false means the array was empty.
    /// </summary>
    public static bool GetRandomFeaturedAd(HouseAdInfo[] featuredAds, out HouseAdInfo featuredAdInfo, bool getLastOne = false) {
        featuredAdInfo = new HouseAdInfo();

        // With getLastOne true, this is a plain random pick that skips the check against the
        // last-shown ad.
        if (getLastOne && featuredAds.Length > 0) {
            featuredAdInfo = GetRandomFeaturedAdInternal(featuredAds);
            return true;
        }

        if (featuredAds.Length > 0) {
            if (PlayerPrefs.HasKey(LAST_SHOWED_FEATURED_AD_STRING) && !getLastOne) {

                // A single candidate is returned directly, and the recorded last-shown value is
                // left as it was.
                if (featuredAds.Length == 1) {
                    featuredAdInfo = featuredAds[0];
                    return true;
                }

                self.featuredAdInfosForRandom.Clear();
                // Candidates are every ad whose updated number differs from the last pick. For
                // example, with updated values 5, 7 and 9 and 7 stored, the pick is made from 5
                // and 9.
                int lastindex = PlayerPrefs.GetInt(LAST_SHOWED_FEATURED_AD_STRING);
                for (int i = 0; i < featuredAds.Length; i++) {
                    if (featuredAds[i].updated != lastindex) {
                        self.featuredAdInfosForRandom.Add(featuredAds[i]);
                    }
                }
                // If every ad shares the stored updated number, the list is empty and the pick
                // falls back to the whole array.
                featuredAdInfo = self.featuredAdInfosForRandom.Count > 0 ? GetRandomFeaturedAdInternal(self.featuredAdInfosForRandom) : GetRandomFeaturedAdInternal(featuredAds);
            }
            else {
                featuredAdInfo = GetRandomFeaturedAdInternal(featuredAds);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The cast expects the Resources file to be a TextAsset.
    /// </summary>
    public string LoadPreloadedJson() {
        return ((TextAsset)Resources.Load(PRELOADED_JSON_DIRECTORY_NAME + "/" + PRELOADED_JSON_FILE_NAME)).text;
    }

    /// <summary>
    /// This method load preloaded house ad from local.
    /// </summary>
    private void LoadPreloadedHouseAd() {
        // Once parsed, the preloaded data is kept for the rest of the session.
        if (allPreloadedHouseAdInfo != null) {
            return;
        }
        JSONNode itemInfo = JSON.Parse(LoadPreloadedJson());
        int total = itemInfo[GAMES].Count;

        // With no games, nothing is assigned, so the arrays stay null and the next property access
        // parses the JSON again.
        if (total > 0) {
            allPreloadedHouseAdInfo = new HouseAdInfo[total];

            for (int i = 0; i < total; i++) {
                allPreloadedHouseAdInfo[i] = new HouseAdInfo();
                // A missing Resources texture loads as null and marks the entry broken rather than
                // failing.
                Texture2D texture = (Texture2D)Resources.Load(PRELOADED_HOUSEAD_DIRECTORY_NAME + "/" + (string)itemInfo[GAMES][i][BUILD_ID]);

                if (texture != null) {
                    totalPerfectPreloadedHouseAdInfo++;
                    allPreloadedHouseAdInfo[i].isBroken = false;
                }
                else {
                    allPreloadedHouseAdInfo[i].isBroken = true;
                }

                // Every preloaded entry counts as loaded from disc, since it comes from bundled
                // resources.
                allPreloadedHouseAdInfo[i].loadedFromDisc = true;
                allPreloadedHouseAdInfo[i].loadedFromRemote = false;
                allPreloadedHouseAdInfo[i].texture = texture;
                allPreloadedHouseAdInfo[i].updated = itemInfo[GAMES][i][UPDATED].AsInt;
                allPreloadedHouseAdInfo[i].url.android = (string)itemInfo[GAMES][i][ANDROID_URL];
                allPreloadedHouseAdInfo[i].url.ios = (string)itemInfo[GAMES][i][IOS_URL];

                // Non-featured entries keep a null featured texture, and the filter below relies
                // on that to exclude them.
                if (itemInfo[GAMES][i][FEATURED].AsBool) {
                    Texture2D featuredTexture = (Texture2D)Resources.Load(PRELOADED_FEATUREDAD_DIRECTORY_NAME + "/" + (string)itemInfo[GAMES][i][BUILD_ID]);
                    if (featuredTexture != null) {
                        totalPerfectPreloadedFeaturedAdInfo++;
                        allPreloadedHouseAdInfo[i].featuredAdInfo.isBroken = false;
                        allPreloadedHouseAdInfo[i].featured = true;
                    }
                    else {
                        allPreloadedHouseAdInfo[i].featuredAdInfo.isBroken = true;
                        allPreloadedHouseAdInfo[i].featured = false;
                    }
                    allPreloadedHouseAdInfo[i].featuredAdInfo.texture = featuredTexture;
                }
            }

            // Sized from the counters filled in the loop above, in the same way as the remote
            // filtered arrays.
            allPerfectPreloadedHouseAdInfo = new HouseAdInfo[totalPerfectPreloadedHouseAdInfo];
            allPerfectPreloadedFeaturedAdInfo = new HouseAdInfo[totalPerfectPreloadedFeaturedAdInfo];

            int _totalPerfectPreloadedHouseAdInfo = 0;
            int _totalPerfectPreloadedFeaturedAdInfo = 0;

            for (int i = 0; i < total; i++) {
                if (!allPreloadedHouseAdInfo[i].isBroken) {
                    allPerfectPreloadedHouseAdInfo[_totalPerfectPreloadedHouseAdInfo] = allPreloadedHouseAdInfo[i];
                    _totalPerfectPreloadedHouseAdInfo++;
                }
                // Both tests are needed: a null texture excludes non-featured entries, and
                // isBroken excludes featured ones whose image is missing.
                if (allPreloadedHouseAdInfo[i].featuredAdInfo.texture != null && !allPreloadedHouseAdInfo[i].featuredAdInfo.isBroken) {
                    allPerfectPreloadedFeaturedAdInfo[_totalPerfectPreloadedFeaturedAdInfo] = allPreloadedHouseAdInfo[i];
                    _totalPerfectPreloadedFeaturedAdInfo++;
                }
            }
        }
    }

    /// <summary>
    /// Strictly greater, so an equal number keeps the cached image. For example, previous 4 and
    /// current 4 give false, while previous 4 and current 5 give true.
    /// </summary>
    private bool IsAdInfoUpdated(int previousUpdateTime, int currentUpdateTime) {
        return (currentUpdateTime > previousUpdateTime);
    }

    /// <summary>
    /// Records the chosen ad's updated number under LAST_SHOWED_FEATURED_AD_STRING, so the next
    /// GetRandomFeaturedAd call can avoid it. Random.Range with int arguments excludes the upper
    /// bound, so the index stays in range.
    /// </summary>
    private static HouseAdInfo GetRandomFeaturedAdInternal(HouseAdInfo[] houseAdInfo) {
        int randomIndex = Random.Range(0, houseAdInfo.Length);
        PlayerPrefs.SetInt(LAST_SHOWED_FEATURED_AD_STRING, houseAdInfo[randomIndex].updated);
        return houseAdInfo[randomIndex];
    }

    private static HouseAdInfo GetRandomFeaturedAdInternal(System.Collections.Generic.List<HouseAdInfo> houseAdInfo) {
        int randomIndex = Random.Range(0, houseAdInfo.Count);
        PlayerPrefs.SetInt(LAST_SHOWED_FEATURED_AD_STRING, houseAdInfo[randomIndex].updated);
        return houseAdInfo[randomIndex];
    }

    /// <summary>
    /// Writes only inside the image directory; any other path returns without saving.
    /// </summary>
    private void SaveToDisc(string path, Texture2D texture) {
        if (persistentPath == null) {
            GetOrCreateImageDirectory();
        }
        if (!IsInImageDirectory(path)) {
            return;
        }
        // EncodeToPNG re-encodes the texture, so the cached file is a PNG whatever format the
        // server sent.
        byte[] textureData = texture.EncodeToPNG();
        File.WriteAllBytes(path, textureData);
    }

    private void DeleteFromDisc(string path) {
        if (IsInImageDirectory(path) && File.Exists(path))
            File.Delete(path);
    }

    /// <summary>
    /// Both paths go through GetFullPath and the base always ends in a separator. That way a path
    /// such as .../HouseAdX/a.png does not match a base of .../HouseAd/, and paths using ".." are
    /// resolved before the comparison.
    /// </summary>
    private bool IsInImageDirectory(string path) {
        string directory = persistentPath ?? GetOrCreateImageDirectory();
        string basePath = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(basePath, System.StringComparison.Ordinal);
    }

    /// <summary>
    /// Creates the directory on first use, so the later File calls always have a folder to write
    /// into.
    /// </summary>
    private string GetOrCreateImageDirectory() {
        tempPath.Length = 0;
        tempPath.Append(GetPersistentPath()).Append("/HouseAd/").Append(HOUSE_AD_DIRECTORY);
        if (!Directory.Exists(tempPath.ToString())) {
            Directory.CreateDirectory(tempPath.ToString());
        }
        return tempPath.ToString();
    }

    /// <summary>
    /// Get persistant path for saving house-ad.
    /// </summary>
    /// <returns></returns>
    public static string GetPersistentPath() {
        // Unity's persistentDataPath is the writable per-app folder, so cached images and the
        // counters survive restarts.
        return Application.persistentDataPath;
    }
}
