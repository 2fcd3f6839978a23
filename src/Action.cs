using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tween coroutines for callers to start: scale, fade and move over a duration of game time.
/// </summary>
public class Action
{
    public static IEnumerator Tween(float duration, System.Action<float> step)
    {
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            step(t / duration);
            yield return null;
        }
        step(1f);
    }

    public static IEnumerator ZoomTo(GameObject target, Vector3 scale, float duration)
    {
        Vector3 from = target.transform.localScale;
        return Tween(duration, (t) => target.transform.localScale = Vector3.Lerp(from, scale, t));
    }

    public static IEnumerator Move(GameObject target, Vector3 offset, float duration)
    {
        Vector3 from = target.transform.localPosition;
        return Tween(duration, (t) => target.transform.localPosition = Vector3.Lerp(from, from + offset, t));
    }

    /// <summary>
    /// Alpha is kept within 0 and 1, so a target below 0 fades out fully.
    /// </summary>
    public static IEnumerator FadeTo(Graphic target, float alpha, float duration)
    {
        Color from = target.color;
        return Tween(duration, (t) => target.color = WithAlpha(from, from.a, alpha, t));
    }

    public static IEnumerator FadeTo(TextMesh target, float alpha, float duration)
    {
        Color from = target.color;
        return Tween(duration, (t) => target.color = WithAlpha(from, from.a, alpha, t));
    }

    public static IEnumerator FadeTo(GameObject target, float alpha, float duration)
    {
        SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();
        Color from = sprite.color;
        return Tween(duration, (t) => sprite.color = WithAlpha(from, from.a, alpha, t));
    }

    static Color WithAlpha(Color color, float from, float to, float t)
    {
        return new Color(color.r, color.g, color.b, Mathf.Lerp(from, Mathf.Clamp01(to), t));
    }
}
