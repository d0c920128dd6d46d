using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: plays the host's (the engine's) part. It registers the scenes and asset bundles, loads
/// "Root", then reads commands, one a line, and turns them into frames, clicks and key presses:
///   wait SECONDS    run as many 1/30 s frames as fit
///   click NAME      OnPress(true), OnPress(false), OnClick on the object (NAME or a path like RoleMenu/btnBack)
///   press NAME      OnPress(true)
///   release NAME    OnPress(false)
///   key KEY         press a key (Escape) for the next frame
///   labels          every active label (and every picture shown): "name: text"
///   quit            close the game
/// Each command is echoed ("> click btnDL"). Everything the game logs is printed.
/// </summary>
public static class Program
{
    /// <summary>Frames run after a click, press or key, so that its effect shows.</summary>
    const int FramesAfterInput = 2;

    public static int Main(string[] args)
    {
        Start();
        string line;
        while (!EngineHost.quit && (line = Console.ReadLine()) != null)
        {
            if (!Execute(line))
            {
                break;
            }
        }
        Finish();
        return 0;
    }

    /// <summary>Registers the scenes and bundles and loads "Root", as the engine does at launch.</summary>
    public static void Start()
    {
        Register();
        Application.LoadLevel("Root");
    }

    /// <summary>Echoes and runs one command line; false when the game should end (quit).</summary>
    public static bool Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return true;
        }
        Console.WriteLine("> " + line);
        return Run(line);
    }

    /// <summary>
    /// The end of a session: when the game quit by itself, says so; else the player closes it, and
    /// the game gets OnApplicationQuit as on a device.
    /// </summary>
    public static void Finish()
    {
        if (EngineHost.quit)
        {
            Console.WriteLine("[host] the game quit");
        }
        else
        {
            Application.Quit();
        }
    }

    /// <summary>The scenes and asset bundles the game loads by name.</summary>
    public static void Register()
    {
        EngineHost.RegisterScene("Root", RootScene.Build);
        EngineHost.RegisterScene("Loading", MenuScenes.BuildLoading);
        EngineHost.RegisterScene("Cartoon", MenuScenes.BuildCartoon);
        EngineHost.RegisterScene("MainMenu", MenuScenes.BuildMainMenu);
        EngineHost.RegisterScene("End", MenuScenes.BuildEnd);
        EngineHost.RegisterScene("StoryMode", StoryScene.Build);
        EngineHost.RegisterScene("ClassicMode", ClassicScene.Build);

        Content.RegisterBundles();
        ClassicScene.RegisterBundles();
        // The test bundle AssetsBundleLoader reads, and the expansion file Logo opens.
        EngineHost.RegisterBundle("Cube.unity3d", () => new[] { EngineHost.NewPrefab("Cube") });
        EngineHost.RegisterBundle("main.obb", () => new GameObject[0]);
    }

    /// <summary>Runs one command; false to stop.</summary>
    static bool Run(string line)
    {
        string[] parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string cmd = parts[0].ToLowerInvariant();
        string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        try
        {
            switch (cmd)
            {
                case "wait":
                    double seconds;
                    if (!double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                    {
                        Console.WriteLine("[host] wait takes seconds, e.g. wait 2.5");
                        return true;
                    }
                    RunFrames((int)Math.Floor(seconds / EngineHost.FrameTime + 1e-4));
                    return true;

                case "click":
                case "press":
                case "release":
                    GameObject target = FindClickable(arg);
                    if (target == null)
                    {
                        return true;
                    }
                    if (cmd != "release")
                    {
                        target.SendMessage("OnPress", true);
                    }
                    if (cmd != "press")
                    {
                        target.SendMessage("OnPress", false);
                    }
                    if (cmd == "click")
                    {
                        target.SendMessage("OnClick");
                    }
                    RunFrames(FramesAfterInput);
                    return true;

                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(arg, true, out key))
                    {
                        Console.WriteLine("[host] unknown key " + arg);
                        return true;
                    }
                    EngineHost.PressKey(key);
                    RunFrames(FramesAfterInput);
                    return true;

                case "labels":
                    PrintLabels();
                    return true;

                case "quit":
                    return false;

                default:
                    Console.WriteLine("[host] commands: wait SECONDS, click NAME, press NAME, release NAME, key Escape, labels, quit");
                    return true;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("[Exception] " + e.GetType().Name + ": " + e.Message);
            return true;
        }
    }

    static void RunFrames(int count)
    {
        for (int i = 0; i < count && !EngineHost.quit; i++)
        {
            EngineHost.Frame();
        }
    }

    /// <summary>
    /// The object NAME names that a click reaches: active, with an enabled collider, not on the paused
    /// layer. NAME is an object name, or names separated by '/' of which the last is the object's and
    /// the others name its ancestors, in order (objects between may be skipped). Of several, the one
    /// with the fewest skipped ancestors, then the first in scene order. Prints why when none is found.
    /// </summary>
    static GameObject FindClickable(string name)
    {
        string[] path = name.Trim('/').Split('/');
        string why = null;
        GameObject best = null;
        int bestSkips = int.MaxValue;
        foreach (GameObject go in EngineHost.SceneObjects())
        {
            int skips = Skips(go, path);
            if (skips < 0)
            {
                continue;
            }
            if (!go.activeInHierarchy)
            {
                why = why ?? "hidden";
                continue;
            }
            Collider col = go.GetComponent<Collider>();
            if (col == null || !col.enabled)
            {
                why = "not taking clicks";
                continue;
            }
            if (go.layer == UIBehaviour.PausedLayer)
            {
                why = "paused";
                continue;
            }
            if (skips < bestSkips)
            {
                best = go;
                bestSkips = skips;
            }
        }
        if (best == null)
        {
            Console.WriteLine("[host] nothing clickable named " + name + (why != null ? " (" + why + ")" : string.Empty));
        }
        return best;
    }

    /// <summary>How many ancestors the path skips to name go; -1 when it does not name it.</summary>
    static int Skips(GameObject go, string[] path)
    {
        if (go.name != path[path.Length - 1])
        {
            return -1;
        }
        int skips = 0;
        Transform t = go.transform.parent;
        for (int i = path.Length - 2; i >= 0; i--)
        {
            while (t != null && t.name != path[i])
            {
                t = t.parent;
                skips++;
            }
            if (t == null)
            {
                return -1;
            }
            t = t.parent;
        }
        return skips;
    }

    /// <summary>
    /// Every active label, "name: text" (lines of a text joined by " | "), and every picture shown
    /// (a UITexture with a texture), "name: [picture NAME]", in reading order: scene objects in order,
    /// children top to bottom, then left to right.
    /// </summary>
    static void PrintLabels()
    {
        foreach (GameObject go in EngineHost.SceneObjects())
        {
            if (go.transform.parent == null)
            {
                PrintLabels(go.transform);
            }
        }
    }

    static void PrintLabels(Transform t)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        UILabel lab = t.GetComponent<UILabel>();
        if (lab != null)
        {
            string text = (lab.text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", " | ");
            Console.WriteLine(t.name + ": " + text);
        }
        UITexture tex = t.GetComponent<UITexture>();
        if (tex != null && tex.mainTexture != null)
        {
            Console.WriteLine(t.name + ": [picture " + tex.mainTexture.name + "]");
        }

        List<Transform> children = new List<Transform>();
        for (int i = 0; i < t.childCount; i++)
        {
            children.Add(t.GetChild(i));
        }
        // Stable: children at the same place keep their order.
        List<Transform> sorted = new List<Transform>(children);
        sorted.Sort((a, b) =>
        {
            Vector3 pa = a.localPosition;
            Vector3 pb = b.localPosition;
            int c = pb.y.CompareTo(pa.y);
            if (c == 0)
            {
                c = pa.x.CompareTo(pb.x);
            }
            return c != 0 ? c : children.IndexOf(a).CompareTo(children.IndexOf(b));
        });
        foreach (Transform c in sorted)
        {
            PrintLabels(c);
        }
    }
}
