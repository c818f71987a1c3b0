// The host: builds a scene, plays the engine's frames (1/30 s each) and feeds it the mouse from
// typed commands, one a line. After each command it prints every visible text, bar and picture
// that changed (and one that was hidden).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static class Program
{
    /// <summary>
    /// Holds the last string printed for each tracked object, so Show reports only changes. An
    /// object is dropped once hidden, so showing it again prints it anew.
    /// </summary>
    static Dictionary<GameObject, string> shown = new Dictionary<GameObject, string>();
    /// <summary>
    /// Cursor texture and screen size last printed. Width and height start at 0, so the first Show
    /// prints the screen size.
    /// </summary>
    static Texture2D cursor;
    static int width;
    static int height;

    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "";
        if (scene == "combat") Scenes.Combat();
        else if (scene == "explore") Scenes.Explore();
        else
        {
            Console.WriteLine("usage: dotnet run --project examples/Play -- combat|explore");
            return 1;
        }
        // One second of frames before the first command lets scripts run Start and their first
        // Updates, and the Show that follows prints the opening screen.
        Run("wait 1");
        string line;
        // Reading stops at end of input, at a quit command, or once a script calls
        // Application.Quit, which sets Engine.Quitting.
        while (!Engine.Quitting && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Input from a file or pipe is not echoed, so each command is printed here to keep it
            // beside its output.
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            Run(line);
        }
        if (Engine.Quitting) Console.WriteLine("(the game quit)");
        return 0;
    }

    const string Commands = "commands: hover NAME, mouse X Y, click, rclick, wait SECONDS, where NAME, size W H, quit";

    public static void Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        // Padding to three words makes missing words null rather than out of range. For example,
        // "mouse 5" leaves w[2] null, and Number turns that into 0 after printing the command
        // list.
        Array.Resize(ref w, 3);
        GameObject g = w[1] == null ? null : GameObject.Find(w[1]);
        if ((w[0] == "hover" || w[0] == "where") && g == null)
        {
            Console.WriteLine("nothing named " + w[1] + " is shown");
            return;
        }
        if (w[0] == "hover") Mouse(Point(g));
        else if (w[0] == "mouse") Mouse(new Vector3(Number(w[1]), Number(w[2]), 0));
        else if (w[0] == "click" || w[0] == "rclick")
        {
            int button = w[0] == "click" ? 0 : 1;
            // Press, one frame, then release. GetMouseButtonDown holds for that frame only,
            // because each frame's end clears it, and GetMouseButtonUp shows in the first frame
            // that follows.
            Input.Press(button);
            Engine.Frame();
            Input.Release(button);
            Engine.Play(0.1f);
        }
        else if (w[0] == "wait") Engine.Play(Number(w[1]));
        else if (w[0] == "where")
        {
            SpriteRenderer sprite = g.GetComponent<SpriteRenderer>();
            Console.WriteLine(g.name + ": " + (Vector2)g.transform.position + (sprite == null ? "" : sprite.flipX ? " facing left" : " facing right"));
        }
        else if (w[0] == "size")
        {
            Screen.width = (int)Number(w[1]);
            Screen.height = (int)Number(w[2]);
            Engine.Play(0.1f);
        }
        else Console.WriteLine(Commands);
        Show();
    }

    static float Number(string s)
    {
        float number;
        // On a failed parse TryParse leaves 0, so the command goes ahead with 0. InvariantCulture
        // makes "0.5" parse whatever the machine's locale.
        if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) Console.WriteLine(Commands);
        return number;
    }

    static void Mouse(Vector3 at)
    {
        Input.mousePosition = at;
        Engine.Play(0.1f);
    }

    // Onto a UI object's first character; onto the middle of anything else.
    static Vector3 Point(GameObject g)
    {
        // Corner 1 is the top left, in Unity's corner order. Adding half a character cell (5, 12)
        // lands on the cell that FindIntersectingCharacter counts as index 0.
        if (g.transform is RectTransform r)
        {
            Vector3[] c = new Vector3[4];
            r.GetWorldCorners(c);
            return new Vector3(c[1].x + TMP_Text.CharWidth / 2, c[1].y - TMP_Text.LineHeight / 2, 0);
        }
        // At 1000x800, viewport (0.5, 0.5) becomes pixel (500, 400).
        Vector3 v = Camera.main.WorldToViewportPoint(g.transform.position);
        return new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
    }

    static void Show()
    {
        foreach (GameObject g in new List<GameObject>(Engine.Objects))
        {
            TMP_Text text = g.GetComponent<TMP_Text>();
            ProgressBarPro bar = g.GetComponent<ProgressBarPro>();
            Image image = g.GetComponent<Image>();
            if (text == null && bar == null && (image == null || image.sprite == null)) continue;
            // Null means hidden. Otherwise a text gives its visible part, a bar its value as a
            // percent (0.456 gives 46%), and an image its sprite name in brackets.
            string now = !g.activeInHierarchy ? null : text != null ? Visible(text) : bar != null ? Mathf.RoundToInt(bar.Value * 100) + "%" : "[" + image.sprite.name + "]";
            shown.TryGetValue(g, out string before);
            // A missing entry compares as empty, so a text that starts empty prints nothing.
            if (now != null && now != (before ?? "")) Console.WriteLine(Label(g) + ": " + now);
            if (now == null && !string.IsNullOrEmpty(before)) Console.WriteLine(Label(g) + ": (hidden)");
            if (now == null) shown.Remove(g);
            else shown[g] = now;
        }
        if (Cursor.texture != cursor)
        {
            cursor = Cursor.texture;
            Console.WriteLine("cursor: " + (cursor == null ? "default" : "hand " + cursor.width + "x" + cursor.height));
        }
        if (Screen.width != width || Screen.height != height)
        {
            width = Screen.width;
            height = Screen.height;
            Console.WriteLine("screen: " + width + "x" + height);
        }
    }

    static string Visible(TMP_Text t)
    {
        string plain = TMP_Text.Plain(t.text);
        // Tags are removed before the cut, so maxVisibleCharacters counts shown characters. Lines
        // "Hi" and "you" cut to 4 print as "Hi | y".
        if (t.maxVisibleCharacters < plain.Length) plain = plain.Substring(0, t.maxVisibleCharacters);
        return plain.Replace("\n", " | ");
    }

    // A text of a unit box is named after the unit it is for.
    static string Label(GameObject g)
    {
        // Climbs from the parent upward. The first ancestor named with (Clone) that has a child
        // lbl_name prefixes that child's text, so lbl_health in rex's box prints as
        // rex.lbl_health.
        for (Transform t = g.transform.parent; t != null; t = t.parent)
        {
            Transform unit = t.Find("lbl_name");
            if (t.gameObject.name.EndsWith("(Clone)") && unit != null) return unit.GetComponent<TMP_Text>().text + "." + g.name;
        }
        return g.name;
    }
}
