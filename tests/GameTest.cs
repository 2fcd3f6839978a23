using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh at scene 0, with empty PlayerPrefs in a folder of its own,
/// the game's statics as at a process start, and what the game prints captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "stairs-test-" + Guid.NewGuid());

    static Dictionary<FieldInfo, object> initialStatics;

    protected GameTest()
    {
        if (initialStatics == null) {
            initialStatics = typeof(Ball).Assembly.GetTypes().Concat(typeof(Social).Assembly.GetTypes()).Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        }
        foreach (var initial in initialStatics) initial.Key.SetValue(null, initial.Value);
        Social.scores.Clear();
        Social.progress.Clear();
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        Billing.AppStore.Clear();
        Console.SetOut(output);
        Program.Start(dataPath);
    }

    public virtual void Dispose()
    {
        Console.SetOut(console);
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

    protected string Output { get { return output.ToString(); } }

    protected void Do(params string[] commands)
    {
        foreach (string command in commands) Program.Run(command);
    }

    /// <summary>A new start of the app on the same saved data.</summary>
    protected void Restart()
    {
        Host.Start(dataPath);
        Host.LoadScene(0);
        Host.Frame();
    }

    /// <summary>The object of that name, active or under an active object.</summary>
    protected static GameObject Find(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().SelectMany(Tree).Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    static IEnumerable<Transform> Tree(Transform t)
    {
        return new[] { t }.Concat(t.Cast<Transform>().SelectMany(Tree));
    }

    protected static string TextOf(string name)
    {
        return Find(name).GetComponent<UnityEngine.UI.Text>().text;
    }

    protected static void FramesUntil(Func<bool> condition, int most = 1200)
    {
        for (int i = 0; i < most && !condition(); i++) Host.Frame();
        Assert.True(condition());
    }

    /// <summary>Taps when the sliding stair stands over its node: within perfect distance, or
    /// beside it but still where the ball lands.</summary>
    protected void TapStair(bool perfect = false)
    {
        FramesUntil(() => {
            Stair s = StairManager.Instance.MovingStair();
            float offset = s == null ? 9f : Mathf.Abs(s.Offset);
            return perfect ? offset <= 0.15f : offset > 0.16f && offset < 0.45f;
        });
        Do("tap");
    }

    /// <summary>Play, taps freezing that many stairs, then the ball reaches a sliding stair and
    /// the run ends; returns once the menu is back.</summary>
    protected void PlayRun(int taps)
    {
        Do("click Play");
        for (int i = 0; i < taps; i++) TapStair();
        FramesUntil(() => GlobalData.isInGameOver, 2400);
        FramesUntil(() => !GlobalData.isInGamePlay);
        Host.Frame();
    }
}
