// The host's scenes: each builds in code the objects that the game's scripts look up, with the
// names they use, as the Unity scene holds them, with the controllers, prefab and blank art.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using TMPro;
using PlayfulSystems.ProgressBar;

public static class Scenes
{
    public static string Data(string file)
    {
        // Data files are read from an Assets/Data folder beside the built program.
        return Path.Combine(AppContext.BaseDirectory, "Assets", "Data", file);
    }

    // A fresh scene in a 1000x800 window.
    static Transform Load()
    {
        // Objects from any earlier scene are cleared first. The screen is set to the size that the
        // canvas and Program's pixel maths below assume.
        Engine.ClearScene();
        Screen.SetResolution(1000, 800, false);
        GameObject camera = new GameObject("Main Camera");
        // At z -10 the camera sits in front of the sprites, which are all placed at z 0.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        // Any texture a script sets as cursor prints through Program as "hand" with its size, here
        // 64x64.
        Resources.Put("Sprites/Icons/hand", new Texture2D(64, 64));
        // Centred at (500, 400) with size 1000x800, the canvas covers the whole window in screen
        // pixels.
        return Ui("Canvas", null, 500, 400, 1000, 800).transform;
    }

    static GameObject Ui(string name, Transform parent, float x, float y, float w, float h)
    {
        // Passing RectTransform makes the transform a RectTransform. Program.Point and the
        // engine's pointer events test only objects whose transform is one.
        GameObject g = new GameObject(name, typeof(RectTransform));
        g.transform.parent = parent;
        g.transform.position = new Vector3(x, y, 0);
        ((RectTransform)g.transform).sizeDelta = new Vector2(w, h);
        return g;
    }

    static GameObject Text(string name, Transform parent, float x, float y, float w, float h, string text = "")
    {
        GameObject g = Ui(name, parent, x, y, w, h);
        g.AddComponent<TextMeshProUGUI>().text = text;
        return g;
    }

    static MouseHover Option(string name, Transform parent, float x, float y, double number, string text = "")
    {
        // An option is one text line, 24 units high and 240 wide, and its MouseHover carries the
        // option's number.
        MouseHover m = Text(name, parent, x, y, 240, TMP_Text.LineHeight, text).AddComponent<MouseHover>();
        m.ThisOptionNumber = number;
        return m;
    }

    static GameObject Sprite(string name, Transform parent, float x, float y, float w, float h)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.position = new Vector3(x, y, 0);
        g.AddComponent<SpriteRenderer>().size = new Vector2(w, h);
        return g;
    }

    /// <summary>
    /// States are filled by position and null entries leave a slot as it was. The combat units'
    /// list fills slots 0, 1, 2 and 5 and skips 3 and 4.
    /// </summary>
    static Animator Controller(GameObject g, params string[] states)
    {
        Animator a = g.AddComponent<Animator>();
        for (int i = 0; i < states.Length; i++)
        {
            if (states[i] != null) a.States[i] = states[i];
        }
        return a;
    }

    public static void Combat()
    {
        Transform canvas = Load();
        // 12.5 by 10 world units matches the 1000:800 window, a 1.25 aspect.
        Sprite("bg", null, 0, 0, 12.5f, 10);
        string[] units = { "rex", "mia", "thug", "goon" };
        // x and y are parallel to units: rex at (-1, 0.5), mia at (-3, -1.5), thug at (1, 0.5),
        // goon at (3, -1.5).
        float[] x = { -1, -3, 1, 3 };
        float[] y = { 0.5f, -1.5f, 0.5f, -1.5f };
        for (int i = 0; i < units.Length; i++)
        {
            GameObject unit = Sprite(units[i], null, x[i], y[i], 1, 1.6f);
            Controller(unit, "combat_idle", "combat_die", "combat_walk", null, null, "combat_stun");
            unit.AddComponent<cakeslice.Outline>();
            unit.AddComponent<ClickableUnit>();
            // SpecialClass.Glow finds the object named by a unit's UID and then its child named
            // glow, so both names matter.
            Controller(Sprite("glow", unit.transform, x[i], y[i], 1, 1.6f), "effect_none");
        }

        GameObject box = Ui("combat_UnitBox", null, 0, 0, 150, 120);
        Text("lbl_name", box.transform, 0, 45, 150, 24);
        Ui("lbl_health", box.transform, 0, 28, 150, 10).AddComponent<ProgressBarPro>();
        Text("lbl_results", box.transform, 0, 90, 150, 48);
        Text("lbl_status", Ui("box_status", box.transform, 0, -20, 150, 60).transform, 0, -20, 150, 60);
        // Put takes the box out of the scene as a prefab. Its copies are named with "(Clone)",
        // which Program.Label looks for together with the child lbl_name.
        Resources.Put("combat_UnitBox", box);

        Ui("DialogueBox", canvas, 500, 100, 1000, 200);
        Ui("bg_options", canvas, 500, 100, 1000, 200);
        string[] names = { "optionPosition", "optionAttack", "optionSpecial", "optionItem", "optionDefend" };
        string[] texts = { "Change position...", "Attack...", "Special...", "Items...", "" };
        string[] panels = { "rightOption_ChangePosition", "rightOption_Attack", "rightOption_Special", "rightOption_Items" };
        string[][] rows = {
            new string[] { "rightOption_Withdraw", "rightOption_Melee", "rightOption_Ranged" },
            new string[] { "rightOption_Attack1", "rightOption_Attack2", "rightOption_Attack3" },
            new string[] { "rightOption_Special1", "rightOption_Special2", "rightOption_Special3" },
            new string[] { "rightOption_Item1", "rightOption_Item2", "rightOption_Item3", "rightOption_Item4", "rightOption_Item5" } };
        for (int i = 0; i < names.Length; i++)
        {
            // Options go down 30 units each from y 175 (175, 145, 115, 85, 55) and are numbered 1
            // to 5. optionDefend has no text.
            Option(names[i], canvas, 130, 175 - 30 * i, i + 1, texts[i]);
        }
        for (int i = 0; i < panels.Length; i++)
        {
            Transform panel = Ui(panels[i], canvas, 400, 100, 260, 200).transform;
            for (int j = 0; j < rows[i].Length; j++)
            {
                // Row j of panel i is numbered i+1 point j+1, so the third item row is 4.3.
                // InvariantCulture keeps the point as a decimal separator. Only the position
                // panel's options get text: the name after "rightOption_", such as Withdraw.
                Option(rows[i][j], panel, 400, 175 - 30 * j, double.Parse((i + 1) + "." + (j + 1), CultureInfo.InvariantCulture), i == 0 ? rows[i][j].Substring("rightOption_".Length) : "");
            }
        }

        Text("lbl_Title", canvas, 500, 780, 800, 24);
        Text("whosOnFirst", canvas, 70, 640, 140, 240);
        ProgressBarPro hb = Ui("hb", canvas, 800, 178, 300, 12).AddComponent<ProgressBarPro>();
        Ui("Bar", hb.transform, 800, 178, 300, 12).AddComponent<BarViewColor>();
        Text("lbl_BodyPoints", canvas, 800, 150, 300, 24);
        Text("lbl_Soak", canvas, 800, 120, 300, 24);
        Text("lbl_Status", canvas, 800, 70, 300, 72);
        GameObject desc = Ui("desc_box", canvas, 650, 100, 300, 120);
        Text("desc_title", desc.transform, 650, 140, 300, 24);
        Text("desc_text", desc.transform, 650, 90, 300, 72);

        Events_Combat events = new GameObject("Events").AddComponent<Events_Combat>();
        // The CSV is read while the scene is built, so a missing file throws here.
        events.CombatantsCSV = new TextAsset(File.ReadAllText(Data("combat.csv")));
    }

    public static void Explore()
    {
        Transform canvas = Load();
        GameObject.Find("Main Camera").AddComponent<MaintainAspectRatio>();
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        new GameObject("bg").AddComponent<PolyNav.PolyNav2D>();
        new GameObject("Events").AddComponent<SceneEvents>();
        // Attach runs Awake as each component is added, so objects made before a line already
        // exist when that component's Awake runs.
        new GameObject("Dialogues").AddComponent<ReadInDialogues>().DialogueXML = new TextAsset(File.ReadAllText(Data("dialogues.xml")));
        // The guard face is a named sprite, so an Image showing it prints as [guard].
        Resources.Put("Sprites/Faces/guard", new UnityEngine.Sprite { name = "guard" });

        GameObject player = Sprite("player", null, -4, -1, 1, 2);
        player.AddComponent<Animator>();
        click_to_move walk = player.AddComponent<click_to_move>();
        walk.WalkSpeed = 3;
        walk.CloseEnough = 0.1f;
        walk.FootOffset = new Vector2(0, -1);
        Interactable guard = Sprite("guard", null, 3, 1, 1, 2).AddComponent<Interactable>();
        guard.DialogueIndex = 1;
        guard.StandLocation = new Vector2(-1.5f, -2);

        Ui("dia_bg", canvas, 500, 100, 1000, 200).AddComponent<UnityEngine.UI.Image>();
        Transform dialogue = Ui("dialogue", canvas, 0, 200, 1000, 200).transform;
        Left(Ui("dia_face", dialogue, 20, 110, 140, 140)).AddComponent<UnityEngine.UI.Image>();
        Left(Text("dText", dialogue, 180, 175, 800, 48)).AddComponent<Typewriter>().TimeInterval = 0.04f;
        for (int i = 1; i <= 3; i++)
        {
            // Dialogue options are numbered 0 and stacked at y 100, 75 and 50, each at x 180.
            Left(Option("rText_opt" + i, dialogue, 180, 125 - 25 * i, 0).gameObject);
        }
        // handleDialogue is added last, after the face, text and options it goes with already
        // exist.
        new GameObject("DialogueBox").AddComponent<handleDialogue>();
    }

    // Lined up by its left edge, as handleDialogue lines up the face, the text and the options.
    static GameObject Left(GameObject g)
    {
        // Keeps the position, moves the pivot to the left middle and sets the position back, so
        // the given x is taken as the left edge and y as the vertical centre.
        Vector3 at = g.transform.position;
        ((RectTransform)g.transform).pivot = new Vector2(0, 0.5f);
        g.transform.position = at;
        return g;
    }
}
