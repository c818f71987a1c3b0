// Plays a scene as the host does: fresh scene, typed commands, the printed output.
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests share the game's static state and Console.Out, so the assembly runs them one at a time.
/// </summary>
static class Host
{
    static List<InventoryItemClass> startingInventory;

    // A fresh scene, with the game's static state as a new run has it.
    public static void Load(Action scene, int seed)
    {
        List<InventoryItemClass> inventory = PersistentData.Instance.InventoryItems;
        // The inventory is captured only on the first Load in the process. Every later Load
        // rebuilds the list from that capture, so a test starts from the first-seen quantities,
        // not from what an earlier test left.
        startingInventory = startingInventory ?? inventory.ConvertAll(i => new InventoryItemClass(i, i.Quantity));
        inventory.Clear();
        inventory.AddRange(startingInventory.ConvertAll(i => new InventoryItemClass(i, i.Quantity)));
        // These statics outlive a scene, so each is put back as a new run has it before the scene
        // is built.
        foreach (SpecialClass s in SpecialClass.SpecialList.Values) s.cooldownRemaining = 0;
        MouseHover.SelectedOption = 0;
        MouseHover.acceptingUserInput = true;
        ClickableUnit.CurrentlyHighlightedIndex = -1;
        Input.mousePosition = new Vector3(0, 0, 0);
        // The seed fixes every roll, and tests assert exact damage and outcomes for a given seed,
        // so changing the seed changes those numbers.
        UnityEngine.Random.InitState(seed);
        scene();
        // One second of play lets start-up finish (turn order, the first unit's flash) before the
        // test acts.
        Do("wait 1");
    }

    // Runs the commands; returns what the host printed. A script's exception fails the test.
    public static string Do(params string[] commands)
    {
        string output = Logged(() =>
        {
            foreach (string c in commands) Program.Run(c);
        });
        // Any printed "Exception" fails the test, with the whole output as the message.
        Assert.False(output.Contains("Exception"), output);
        return output;
    }

    // What an action wrote to the console.
    public static string Logged(Action action)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            // Restored in finally so a throwing action does not leave later output going into this
            // writer.
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<TMP_Text>().text;
    }

    public static CharacterClass Unit(string uid)
    {
        return GameObject.Find(uid).GetComponent<ClickableUnit>().character;
    }

    // Moves the mouse off everything, then plays until it is that party member's turn and the
    // game takes input.
    public static string TurnOf(string name)
    {
        // The mouse is parked where it hovers nothing, so no unit box or option is triggered while
        // waiting.
        string output = Do("mouse 500 600");
        // At most 100 waits of 0.5 s, that is 50 seconds of play, before the assert below fails
        // with the collected output.
        for (int i = 0; i < 100 && !(Text("lbl_Title") == name && MouseHover.acceptingUserInput); i++)
        {
            output += Do("wait 0.5");
        }
        Assert.True(Text("lbl_Title") == name, output);
        return output;
    }
}
