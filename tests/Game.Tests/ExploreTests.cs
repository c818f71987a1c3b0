// The exploration scene, played through the host as a player plays it.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test loads the exploration scene with seed 1 and plays it through Host commands, checking
/// positions, cursors and dialogue text.
/// </summary>
public class ExploreTests
{
    static string OpenTheGuardsDialogue()
    {
        string output = Host.Do("hover guard", "click");
        // Walking to the guard takes time, so this waits in 0.1 s steps for up to 5 s for the
        // dialogue to show.
        for (int i = 0; i < 50 && !handleDialogue.Instance.Visible; i++) output += Host.Do("wait 0.1");
        Assert.True(handleDialogue.Instance.Visible);
        return output;
    }

    static Vector2 Anchored(string name)
    {
        return ((RectTransform)GameObject.Find("dialogue").transform.Find(name)).anchoredPosition;
    }

    static void AssertPlayerStandsAt(float x, float y)
    {
        // Position is judged at the feet, the transform plus FootOffset, within the same
        // CloseEnough distance the walker uses.
        Vector2 feet = (Vector2)GameObject.Find("player").transform.position + click_to_move.Instance.FootOffset;
        Assert.True(Vector2.Distance(feet, new Vector2(x, y)) <= click_to_move.Instance.CloseEnough, "player's feet at " + feet);
    }

    [Fact]
    public void ClickingTheFloorWalksThePlayerThereFacingTheWayItWalks()
    {
        Host.Load(Scenes.Explore, 1);

        Host.Do("mouse 700 400", "click", "wait 0.3");
        // After 0.3 s the player is still on the way, somewhere between its start and the clicked
        // spot.
        Assert.InRange(GameObject.Find("player").transform.position.x, -3.5f, 0);
        Assert.Contains("facing right", Host.Do("wait 4", "where player"));
        AssertPlayerStandsAt(2.5f, 0);
        Host.Do("mouse 100 400", "click", "wait 0.3");
        Assert.Contains("facing left", Host.Do("where player"));
    }

    [Fact]
    public void AnInteractableShowsAHandRunsItsEventsAndOpensItsDialogueOnArrival()
    {
        Host.Load(Scenes.Explore, 1);
        Interactable guard = GameObject.Find("guard").GetComponent<Interactable>();
        guard.EventOnClick = 4;
        guard.EventOnReachLocation = 5;

        // While the mouse is on the guard, the cursor turns to a hand and floor walking is off.
        // The hand grows to 76x76 after a resize.
        Assert.Contains("cursor: hand 63x63", Host.Do("hover guard"));
        Assert.False(click_to_move.Instance.GetEnableWalk());
        string output = Host.Do("click");
        // The click event runs at once, but the arrival event only once the dialogue opens, with
        // the feet at (1.5, -1).
        Assert.Contains("Unsupported event #4", output);
        Assert.DoesNotContain("#5", output);
        output = OpenTheGuardsDialogue();
        Assert.Contains("Unsupported event #5", output);
        AssertPlayerStandsAt(3 - 1.5f, 1 - 2);

        Assert.Contains("cursor: default", Host.Do("mouse 500 700"));
        Assert.True(click_to_move.Instance.GetEnableWalk());
        Assert.Contains("cursor: hand 76x76", Host.Do("size 1200 900", "hover guard"));
    }

    [Fact]
    public void TheDialogueTypesItsTextThenGoesWhereAnOptionLeadsAndClosesAfterTheLastSpeech()
    {
        Host.Load(Scenes.Explore, 1);
        ReadInDialogues.Instance.atIndex(1).DialogueOption1.runEvent = 7;
        ReadInDialogues.Instance.atIndex(3).endEvent = 8;
        OpenTheGuardsDialogue();

        Assert.Equal("guard", GameObject.Find("dia_face").GetComponent<UnityEngine.UI.Image>().sprite.name);
        TMPro.TMP_Text text = GameObject.Find("dText").GetComponent<TMPro.TMP_Text>();
        Host.Do("wait 0.2");
        // The stub starts maxVisibleCharacters at 99999, so a value from 1 to 20 means typing is
        // under way. The options stay empty until it ends.
        Assert.InRange(text.maxVisibleCharacters, 1, 20);
        Assert.Equal("", Host.Text("rText_opt1"));
        // A click during typing shows the whole speech and both options at once.
        string output = Host.Do("click");
        Assert.Contains("dText: Halt! Nobody passes this gate after dark.", output);
        Assert.Contains("rText_opt1: > Who gives the orders here?", output);
        Assert.Contains("rText_opt2: > Then I will come back tomorrow.", output);

        output = Host.Do("hover rText_opt1", "click", "wait 3");
        Assert.Contains("Unsupported event #7", output);
        Assert.Contains("dText: The baron does. Nobody argues with the baron.", output);
        Host.Do("hover rText_opt1", "click", "wait 3");
        // The last speech has no face, so its portrait object is gone. Clicking away then closes
        // the dialogue, runs the end event and hides the text.
        Assert.Null(GameObject.Find("dia_face"));
        Assert.Equal("The guard turns back to the gate.", Host.Text("dText"));

        output = Host.Do("mouse 500 100", "click");
        Assert.False(handleDialogue.Instance.Visible);
        Assert.Contains("Unsupported event #8", output);
        Assert.Contains("dText: (hidden)", output);
    }

    [Fact]
    public void ATypewriterTypesOutItsOwnText()
    {
        Host.Load(Scenes.Explore, 1);
        TMPro.TMP_Text caption = new GameObject("caption", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
        Typewriter typewriter = caption.gameObject.AddComponent<Typewriter>();
        typewriter.TimeInterval = 0.04f;
        Host.Do("wait 0.1");

        typewriter.setText("Night falls.");
        Host.Do("wait 0.2");
        // "Night falls." has 12 characters, so at most 11 visible shows typing still under way
        // after 0.2 s.
        Assert.InRange(caption.maxVisibleCharacters, 1, 11);
    }

    [Fact]
    public void NoClickWalksWhileTheDialogueIsOpen()
    {
        Host.Load(Scenes.Explore, 1);
        OpenTheGuardsDialogue();

        Vector3 before = GameObject.Find("player").transform.position;
        // The second click, on the dialogue area, must not walk either. The position must match
        // exactly.
        Host.Do("mouse 900 600", "click", "wait 1", "mouse 500 100", "click", "wait 1");
        Assert.Equal(before, GameObject.Find("player").transform.position);
    }

    [Fact]
    public void TheOptionCountPlacesTheOptionsAndNoFaceMovesTheTextLeft()
    {
        Host.Load(Scenes.Explore, 1);
        float top = Anchored("rText_opt1").y;
        float bottom = Anchored("rText_opt3").y;
        OpenTheGuardsDialogue();

        // The spacing follows the option count. For example, with top 0 and bottom -90, two
        // options sit at -30 and -60, and one option sits alone at -45.
        Assert.Equal(top + (bottom - top) * 1 / 3, Anchored("rText_opt1").y);
        Assert.Equal(top + (bottom - top) * 2 / 3, Anchored("rText_opt2").y);
        Assert.Equal(Anchored("rText_opt1").x, Anchored("dText").x);
        Host.Do("click", "hover rText_opt1", "click");
        Assert.Equal((top + bottom) / 2, Anchored("rText_opt1").y);
        Host.Do("click", "hover rText_opt1", "click");
        // Without a face, the speech text starts where the face would be.
        Assert.Equal(Anchored("dia_face").x, Anchored("dText").x);
    }

    [Fact]
    public void TheWindowKeepsFiveByFourWhenResized()
    {
        Host.Load(Scenes.Explore, 1);

        // Both sizes come out at 5:4. At 1200 wide, the height becomes 1200 × 4/5 = 960. At 600
        // high, the width becomes 600 × 5/4 = 750.
        Assert.Contains("screen: 1200x960", Host.Do("size 1200 900"));
        Assert.Contains("screen: 750x600", Host.Do("size 1200 600"));
    }
}
