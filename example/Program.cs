// The start: does the host's part for the game's scripts on the engine stand-in. It builds the
// scenes (Scenes.cs), starts at scene 0 and plays the player's commands from standard input, one
// a line: wait S, tap, click NAME, pointer X Y, drag DX, pause, resume, look.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Start(Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "stairs-game"));
        string line;
        while ((line = Console.ReadLine()) != null) Run(line);
    }

    /// <summary>Starts the engine on dataPath (where PlayerPrefs and downloads are kept) at scene 0.</summary>
    public static void Start(string dataPath)
    {
        Host.Start(dataPath);
        Scenes.Register();
        Host.LoadScene(0);
        Host.Frame();
    }

    static Vector2 pointer = new Vector2(Screen.width / 2f, Screen.height / 2f);

    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0]) {
            case "wait": Host.Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
            case "tap": Tap(); break;
            case "click": Click(string.Join(" ", words.Skip(1))); break;
            case "pointer": pointer = new Vector2(float.Parse(words[1]), float.Parse(words[2])); Host.SetPointer(pointer, false); break;
            case "drag": Drag(float.Parse(words[1])); break;
            case "pause": Host.ApplicationPause(true); Host.Frame(); break;
            case "resume": Host.ApplicationPause(false); Host.Frame(); break;
            case "look": Look(); break;
            default: Console.WriteLine("? " + line); break;
        }
    }

    static void Tap()
    {
        Host.SetPointer(pointer, true);
        Host.Frame();
        Host.SetPointer(pointer, false);
        Host.Frame();
    }

    static void Drag(float dx)
    {
        Host.SetPointer(pointer, true);
        Host.Frame();
        for (int i = 1; i <= 10; i++) {
            Host.SetPointer(new Vector2(pointer.x + dx * i / 10f, pointer.y), true);
            Host.Frame();
        }
        Host.SetPointer(new Vector2(pointer.x + dx, pointer.y), false);
        Host.Frame();
    }

    /// <summary>After a frame drawn, clicks the active object of that name: its enabled Button, else its
    /// IPointerClickHandler; an exception is printed, as the event system logs it.</summary>
    public static void Click(string name)
    {
        Host.Frame();
        if (EventSystem.current != null && !EventSystem.current.enabled) return;
        foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name)) {
            Button button = g.GetComponent<Button>();
            IPointerClickHandler handler = g.GetComponent<IPointerClickHandler>();
            if (button == null || !button.enabled) button = null;
            if (button == null && handler == null) continue;
            try {
                if (button != null) button.onClick.Invoke();
                else handler.OnPointerClick(new PointerEventData(EventSystem.current));
            } catch (Exception e) {
                Console.Error.WriteLine("[exception] " + e);
            }
            Host.Frame();
            return;
        }
        Console.WriteLine("nothing to click named " + name);
    }

    /// <summary>Draws a frame and prints the screen: the scene and every active text and picture with what it shows.</summary>
    public static void Look()
    {
        Host.Frame();
        Console.WriteLine("[scene] " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>()) {
            string shows = null;
            if (c is Text text) shows = "\"" + text.text + "\"" + Alpha(text.color.a);
            else if (c is TextMesh mesh) shows = "\"" + mesh.text + "\"" + Alpha(mesh.color.a);
            else if (c is Image image) shows = (image.sprite == null ? "image" : image.sprite.name) + Alpha(image.color.a * image.crossFadeAlpha) + (image.fillAmount < 1f ? " fill " + image.fillAmount.ToString("0.00") : "");
            else if (c is RawImage raw) shows = (raw.texture == null ? "no picture" : "picture " + raw.texture.name + " " + raw.texture.width + "x" + raw.texture.height) + Alpha(raw.color.a);
            else if (c is SpriteRenderer sprite) shows = (sprite.sprite == null ? "sprite" : sprite.sprite.name) + Alpha(sprite.color.a);
            if (shows != null) Console.WriteLine("  " + c.gameObject.name + ": " + shows);
        }
    }

    static string Alpha(float a)
    {
        return a < 0.999f ? " (alpha " + a.ToString("0.00") + ")" : "";
    }
}
