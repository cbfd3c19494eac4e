// Console host standing in for the engine's scenes and player: the options, and the typed commands that play the scenes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Entry point: reads the options, starts the host, then passes each line of standard input to
/// Host.Run until input ends.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string prefs = "PlayerPrefs.txt";
        // The bound i + 1 < args.Length means a flag is read only when a value follows it, so a
        // trailing flag on its own is ignored. The ++i skips past the value. For example, "--seed
        // 42" seeds Random before any scene is built, so runs repeat.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
            else if (args[i] == "--prefs") prefs = args[++i];
        }
        // Start must come before any Run call, because it sets the prefs file and builds the first
        // scene.
        Host.Start(prefs);
        string line;
        while ((line = Console.ReadLine()) != null) Host.Run(line, Console.Out);
    }
}

/// <summary>
/// Turns typed commands into queued input, frame steps and printed queries on the current scene.
/// </summary>
public static class Host
{
    /// <summary>
    /// These are the names that key and swipe accept; only swipe uses the vectors.
    /// </summary>
    static readonly Dictionary<string, Vector2> Directions = new Dictionary<string, Vector2>
    {
        { "left", new Vector2(-1f, 0f) }, { "right", new Vector2(1f, 0f) }, { "up", new Vector2(0f, 1f) }, { "down", new Vector2(0f, -1f) }
    };

    // Sets the prefs file, registers the scenes, loads "Attract" and steps the frame that builds it.
    public static void Start(string prefsFile)
    {
        // Set before any scene exists, so anything reading prefs in the first frame reads this
        // file.
        PlayerPrefs.FilePath = prefsFile;
        Scenes.Register();
        SceneManager.LoadScene("Attract");
        EngineLoop.Step();
    }

    public static void Run(string line, TextWriter output)
    {
        // The line splits into at most two parts, the command and the rest. For example, "click
        // Play" gives "click" and "Play" once trimmed. Blank lines and lines starting with # do
        // nothing.
        var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || parts[0].StartsWith("#")) return;
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "wait":
                // Frames are counted at 60 a second and rounded: "wait 1.5" steps 90 frames, "wait
                // 0.01" steps 1 (0.6 rounds up), and "wait 0" steps none. The invariant culture
                // makes "0.5" parse on any locale.
                if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    EngineLoop.Step((int)Math.Round(seconds * 60f));
                else
                    output.WriteLine("usage: wait SECONDS");
                break;
            case "key":
                // Only queues the key; nothing reacts until a later wait steps frames.
                if (Directions.ContainsKey(arg)) Input.QueueKey(arg);
                else output.WriteLine("usage: key left|right|up|down");
                break;
            case "swipe":
                if (Directions.TryGetValue(arg, out var dir))
                {
                    // Begins on the next frame at the centre, ends 6 frames later 0.3 of the width away.
                    var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
                    Input.QueueTouch(centre, TouchPhase.Began, 1);
                    // On a screen 1080 wide, the touch ends 324 pixels from the centre.
                    Input.QueueTouch(centre + dir * (0.3f * Screen.width), TouchPhase.Ended, 7);
                }
                else output.WriteLine("usage: swipe left|right|up|down");
                break;
            case "click":
                Click(arg, output);
                break;
            case "toggle":
                FlipToggle(arg, output);
                break;
            case "screen":
                PrintScreen(output);
                break;
            case "where":
                Where(arg, output);
                break;
            case "background":
                // Pause then resume are sent to every object one after the other, with no frame
                // stepped in between.
                EngineLoop.SendToAll("OnApplicationPause", true);
                EngineLoop.SendToAll("OnApplicationPause", false);
                break;
            default:
                output.WriteLine("unknown command: " + parts[0]);
                break;
        }
    }

    // Active, enabled and under canvases that are all enabled.
    static bool Shown(Behaviour b)
    {
        if (!b.enabled || !b.gameObject.activeInHierarchy) return false;
        bool underCanvas = false;
        // Walks from the object up to the root. Any disabled Canvas on the way hides it, and an
        // object with no Canvas above it counts as not shown.
        for (var t = b.transform; t != null; t = t.parent)
        {
            var canvas = t.GetComponent<Canvas>();
            if (canvas != null)
            {
                if (!canvas.enabled) return false;
                underCanvas = true;
            }
        }
        return underCanvas;
    }

    static void Click(string name, TextWriter output)
    {
        // The first shown button with the name wins, so two buttons both named Quit are told apart
        // by which canvas is enabled. If that first match is not interactable, the click is
        // reported and nothing else is tried.
        foreach (var b in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            if (b.name != name || !Shown(b)) continue;
            if (!b.interactable)
            {
                output.WriteLine(name + ": not interactable");
                return;
            }
            b.onClick.Invoke();
            return;
        }
        output.WriteLine(name + ": not found");
    }

    static void FlipToggle(string name, TextWriter output)
    {
        // Matches by name only, whether shown or not, and flips the first match.
        foreach (var t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Toggle>())
        {
            if (t.name != name) continue;
            t.isOn = !t.isOn;
            return;
        }
        output.WriteLine(name + ": not found");
    }

    static void PrintScreen(TextWriter output)
    {
        // Prints in the order of EngineLoop.Objects, and one object can print several lines: text
        // as "name: text", buttons in brackets with "(disabled)" when not interactable, images in
        // angle brackets only when their alpha is above 0, and toggles with on or off.
        foreach (var go in EngineLoop.Objects)
        {
            var text = go.GetComponent<TextMeshProUGUI>();
            if (text != null && Shown(text)) output.WriteLine(go.name + ": " + text.text);
            var button = go.GetComponent<Button>();
            if (button != null && Shown(button)) output.WriteLine("[" + go.name + "]" + (button.interactable ? "" : " (disabled)"));
            var image = go.GetComponent<Image>();
            if (image != null && Shown(image) && image.color.a > 0f) output.WriteLine("<" + go.name + ">");
            var toggle = go.GetComponent<UnityEngine.UI.Toggle>();
            if (toggle != null && Shown(toggle)) output.WriteLine("[" + go.name + "] " + (toggle.isOn ? "on" : "off"));
        }
    }

    static void Where(string name, TextWriter output)
    {
        GameObject found = null;
        // Among objects with the name, an active one replaces an inactive one found earlier.
        // Otherwise the first found is kept. Null entries are skipped.
        foreach (var go in EngineLoop.Objects)
        {
            if (go == null || go.name != name) continue;
            if (found == null || (!found.activeInHierarchy && go.activeInHierarchy)) found = go;
        }
        if (found == null) output.WriteLine(name + ": not found");
        else output.WriteLine(name + " at " + found.transform.position + (found.activeInHierarchy ? " active" : " inactive"));
    }
}
