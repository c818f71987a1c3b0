// The rules that need no scene: the CSV of combatants, dice, dialogue files, the persistent data.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test stands alone; the ones that touch the scene clear it first or rely only on the
/// singleton surviving.
/// </summary>
public class RulesTests
{
    [Fact]
    public void LoadFromCSVReadsEveryCombatantWithSpecialsAndWeapons()
    {
        // The CSV is wrapped in a TextAsset, as the game passes it, rather than read from a path.
        List<CharacterClass> party = CharacterClass.LoadFromCSV(new TextAsset(File.ReadAllText(Scenes.Data("combat.csv"))));

        // UIDs come back in file order, so index 1 is Mia and index 3 is an enemy.
        Assert.Equal(new[] { "rex", "mia", "thug", "goon" }, party.ConvertAll(c => c.UID));
        CharacterClass mia = party[1];
        Assert.Equal("Mia", mia.Name);
        Assert.True(mia.Active);
        Assert.False(mia.IsEnemy);
        Assert.True(party[3].IsEnemy);
        Assert.Equal(Range.Ranged, mia.CurrentRange);
        Assert.Equal(12, mia.BodyPoints);
        Assert.Same(SpecialClass.SpecialList["Burning"], mia.Special1);
        // An unused special slot holds a special with an empty name rather than null.
        Assert.Equal("", mia.Special2.Name);
        Assert.Equal(2, mia.Might.Value.NumDice);
        Assert.Equal(1, mia.SmallGuns.Value.Pips);
        Assert.Equal("Pistol", mia.EquippedWeaponRange.Name);
        Assert.Equal("Stunned", mia.EquippedWeaponThrow.ApplySpecial);
        // Rex has no ranged weapon, yet gets the empty-named weapon instead of null.
        Assert.Equal("", party[0].EquippedWeaponRange.Name);
        // Trimming the final line ending must not change the count, so a trailing newline adds no
        // row.
        Assert.Equal(4, CharacterClass.LoadFromCSV(new TextAsset(File.ReadAllText(Scenes.Data("combat.csv")).TrimEnd())).Count);
    }

    [Fact]
    public void CharmAndSpeechRollWithCharm()
    {
        CharacterClass c = new CharacterClass();
        // "2D0" gives Charm a max of 2*6 = 12.
        c.Charm.Value = "2D0";
        c.Speech.Value = "1D1";
        Assert.Equal(12, c.MaxSkill("charm"));
        // Speech adds Charm: 1D1 plus 2D0 is 3D1, so min 3+1 = 4 and max 18+1 = 19; skill names
        // match in any case.
        Assert.Equal(4, c.MinSkill("Speech"));
        Assert.Equal(19, c.MaxSkill("SPEECH"));
        Assert.True(c.RollSkill("Speech") >= 4);
    }

    [Fact]
    public void LoadFromCSVRejectsTooFewRowsAndAMismatchedRow()
    {
        // Host.Logged runs the action and returns what it logged; a header alone fails and yields
        // an empty list.
        string log = Host.Logged(() => Assert.Empty(CharacterClass.LoadFromCSV(new TextAsset("UID,NAME"))));
        Assert.Contains("not enough rows", log);

        // One short row rejects the whole file, not just that row; the third line is reported as
        // row 2.
        log = Host.Logged(() => Assert.Empty(CharacterClass.LoadFromCSV(new TextAsset("UID,NAME,ACTIVE\na,A,1\nb,B\n"))));
        Assert.Contains("3 columns in header, but 2 columns in row 2", log);
    }

    [Fact]
    public void DiceWithABadFormatAreEmptyAndLogged()
    {
        foreach (string bad in new[] { "3", "xD2" })
        {
            // Assigned inside the lambda so the die can be checked after logging.
            Dice d = null;
            Assert.Contains("Invalid dice format", Host.Logged(() => d = new Dice(bad)));
            // A rejected format leaves no dice, so the max is zero.
            Assert.Equal(0, d.Max());
        }
    }

    [Fact]
    public void AddingDiceCarriesPipsIntoDice()
    {
        // 2D2 plus 1D2 is 3D4; three pips make a die, giving 4D1.
        Dice sum = new Dice("2D2").Add(new Dice("1D2"));
        Assert.Equal(4, sum.NumDice);
        Assert.Equal(1, sum.Pips);

        // 1D-4 borrows the die: -4 + 3 = -1 pip with zero dice.
        Dice less = new Dice("1D-2").Add(new Dice("0D-2"));
        Assert.Equal(0, less.NumDice);
        Assert.Equal(-1, less.Pips);
    }

    [Fact]
    public void ARollAddsPipsAndASixExplodesIntoACrit()
    {
        // A fixed seed makes the 200 rolls repeatable.
        UnityEngine.Random.InitState(7);
        Dice d = new Dice("2D3");
        bool crit = false;
        bool plain = false;
        for (int i = 0; i < 200; i++)
        {
            RollResult r = d.Roll();
            if (r.crit)
            {
                crit = true;
                Assert.True(r.value >= 6 + 1 + 2 + 3, "a six rolls the dice again");
            }
            else
            {
                plain = true;
                // Without a crit each die shows at most 5, so 2*5 + 3 = 13 is the ceiling.
                Assert.InRange(r.value, d.Min(), 2 * 5 + 3);
            }
        }
        // Seed 7 must produce both outcomes or one branch goes untested.
        Assert.True(crit && plain);
    }

    [Fact]
    public void DialoguesLoadFromATextAssetAndFromAPath()
    {
        DialogueCollection fromAsset = DialogueCollection.Load(new TextAsset(File.ReadAllText(Scenes.Data("dialogues.xml"))));
        DialogueCollection fromPath = DialogueCollection.Load(Scenes.Data("dialogues.xml"));

        Assert.Equal(3, fromAsset.Count);
        Assert.Equal(fromAsset.Count, fromPath.Count);
        // Speeches are fetched by their stored index, and options point at other indices.
        DialogueSpeech first = fromPath.getIndex(1);
        Assert.Equal("guard", first.Sprite);
        Assert.Equal(2, first.NumOptions);
        Assert.Equal(2, first.DialogueOption1.gotoIndex);
        Assert.Equal(3, first.DialogueOption2.gotoIndex);
        // Speech 3 has no options and so ends the conversation.
        Assert.Equal(0, fromAsset.getIndex(3).NumOptions);
    }

    [Fact]
    public void ReadInDialoguesFindsASpeechByIndexElseAnEmptyOne()
    {
        Engine.ClearScene();
        new GameObject("Dialogues").AddComponent<ReadInDialogues>().DialogueXML = new TextAsset(File.ReadAllText(Scenes.Data("dialogues.xml")));
        // One frame lets the component read its XML and set Instance.
        Engine.Frame();

        Assert.Equal("Fair enough.", ReadInDialogues.Instance.atIndex(2).DialogueOption1.Text);
        // An unknown index returns a placeholder with index -1, never null.
        Assert.Equal(-1, ReadInDialogues.Instance.atIndex(9).index);
        Assert.Null(ReadInDialogues.Instance.atIndex(-1).Text);
    }

    [Fact]
    public void PersistentDataIsOneInstanceWithTheStartingInventoryAndWeapons()
    {
        // Taken before clearing, to show the singleton survives it.
        PersistentData data = PersistentData.Instance;
        Engine.ClearScene();
        // A second PersistentData must remove its own GameObject.
        new GameObject("another").AddComponent<PersistentData>();

        Assert.Same(data, PersistentData.Instance);
        Assert.Null(GameObject.Find("another"));
        Assert.NotNull(GameObject.Find("Persistent Data"));
        Assert.Equal(new[] { "Molotov", "Smelling Salts", "Tylenol", "Bandages", "Item5", "Item6", "Item7", "Item8", "Item9" },
            data.InventoryItems.ConvertAll(i => i.Name));
        // The empty-named weapon is the first key, the one unarmed slots use.
        Assert.Equal(new[] { "", "Knife", "Pipe", "Pistol", "Brick" }, data.WeaponList.Keys);
    }
}
