/// <summary>
/// Groups compile-time string constants used across the game: external link targets and a share
/// image, a storage key and a leaderboard ID for each of the six game modes, a menu tag, and two
/// ad-related keys. Being const, each value is copied into calling code at compile time.
/// </summary>
public class CONSTANT
{
    public const string FB_APP_LINK = "https://fb.me/YOUR_FB_APP_LINK_ID";
    public const string FB_IMAGE = "https://images.example/app-icon.png";
    public const string FB_PAGE_LINK = "https://www.facebook.com/ExampleStudio";
    public const string KEY_HS_CLASSIC = "key_hs";
    public const string KEY_HS_REVERSE = "key_hs_reverse";
    public const string KEY_HS_FLAT = "key_hs_flat";
    public const string KEY_HS_VANISH = "key_hs_vanish";
    public const string KEY_HS_SLASH = "key_hs_slash";
    public const string KEY_HS_ONE_CHANCE = "key_hs_one-chance";
    public const string LEADERBOARD_ID_CLASSIC = "YOUR_LEADERBOARD_ID_CLASSIC";
    public const string LEADERBOARD_ID_REVERSE = "YOUR_LEADERBOARD_ID_REVERSE";
    public const string LEADERBOARD_ID_FLAT = "YOUR_LEADERBOARD_ID_FLAT";
    public const string LEADERBOARD_ID_VANISH = "YOUR_LEADERBOARD_ID_VANISH";
    public const string LEADERBOARD_ID_SLASH = "YOUR_LEADERBOARD_ID_SLASH";
    public const string LEADERBOARD_ID_ONE_CHANCE = "YOUR_LEADERBOARD_ID_ONE_CHANCE";
    public const string RATE_URL = "https://play.google.com/store/apps/details?id=com.examplestudio.dropple";
    public const string TAG_MENU_UI = "UIMenu";
    public const string KEY_FIRST_AD_SERVED = "FirstAdServed";
    public const string REMOVE_FEATURE_ADS = "removeFeatureAds";
}
