using UnityEngine;

public struct FeaturedAdInfo {
    public Texture2D texture;
    public bool isBroken;
}
