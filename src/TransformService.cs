/*
 * Starts tweens as coroutines on one hidden runner object. Runner creates that object on first
 * use, and again once a scene load has destroyed it. Move, Fade and Rotate return at once. Fade
 * and Rotate call done with true when the tween finishes, and a null done is skipped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fire-and-forget tweens on the game's clock, run by one hidden object of the current scene.
/// </summary>
public class TransformService : MonoBehaviour
{
    static TransformService runner;

    static TransformService Runner
    {
        get
        {
            if (runner == null) runner = new GameObject("TransformService").AddComponent<TransformService>();
            return runner;
        }
    }

    public static void Move(Transform target, Vector3 offset, float duration)
    {
        Runner.StartCoroutine(Action.Move(target.gameObject, offset, duration));
    }

    public static void Fade(Image image, float alpha, float duration, System.Action<bool> done)
    {
        Runner.StartCoroutine(Then(Action.FadeTo(image, alpha, duration), done));
    }

    public static void Rotate(Transform target, Quaternion rotation, float duration, System.Action<bool> done)
    {
        Quaternion from = target.localRotation;
        // The start rotation is taken when the call is made, so the slerp always runs from that
        // pose.
        Runner.StartCoroutine(Then(Action.Tween(duration, (t) => target.localRotation = Quaternion.Slerp(from, rotation, t)), done));
    }

    static IEnumerator Then(IEnumerator tween, System.Action<bool> done)
    {
        yield return tween;
        if (done != null) done(true);
    }
}
