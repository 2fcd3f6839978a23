/*
 * Hands out stair colours in order from stairFixedColor, starting at a random multiple of ten and
 * wrapping to 0 at the end. Background watches index to switch sprites.
 */
using UnityEngine;

public class ColorBank : MonoBehaviour
{
    public static ColorBank Instance;
    public Color glowColor;
    public Color[] stairFixedColor;
    public Color stairMovementColor;
    int[] indexes = new[] { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90 };
    public int index = 0;

    private void Awake()
    {
        Instance = Instance == null ? this : null;
    }

    void Start()
    {
        index = indexes[Random.Range(0, indexes.Length)];
        Background.Instance.Change();
    }

    public Color GetColor()
    {
        Color color = stairFixedColor[index];
        index++;

        if (index >= stairFixedColor.Length) index = 0;

        return color;
    }
}
