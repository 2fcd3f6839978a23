public class AdService
{
    public static bool hideFeatureAd = false;
}
