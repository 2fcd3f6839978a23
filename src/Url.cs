/// <summary>
/// Holds one string for Android and one for iOS.
/// </summary>
public struct Url {
    public string android;
    public string ios;
}
