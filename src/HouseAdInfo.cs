/*
 * Value type for one ad entry: textures, links, status flags and an updated number; assigning it
 * copies every field.
 */
using UnityEngine;

public struct HouseAdInfo {
    public Texture2D texture;
    public FeaturedAdInfo featuredAdInfo;
    public Url url;
    public bool featured;
    public bool isBroken;
    public bool loadedFromRemote;
    public bool loadedFromDisc;
    public int updated;
    public string getUrlBasedOnPlatform {
        get {
            return url.android;
        }
    }
}
