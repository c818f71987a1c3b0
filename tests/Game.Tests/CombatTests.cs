// The combat scene, played through the host as a player plays it.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds the combat scene afresh through Host.Load with a fixed seed, so the dice repeat
/// from run to run and the exact result texts below can be checked. Tests run one at a time because
/// they share static game state such as PersistentData.Instance and MouseHover.
/// </summary>
public class CombatTests
{
    /// <summary>
    /// Expected x positions are derived from this width and checked within 0.25 either way. For
    /// example, a withdrawn Rex sits near -1 - 12.5/6 - 12.5/10.5 = -1 - 2.083 - 1.190 ≈ -4.27.
    /// </summary>
    const float FieldWidth = 12.5f;

    static string Attack(string option, string target)
    {
        // Each step is a separate command, and the click lands on whatever the last hover pointed
        // at. Host.Do fails the test if any printed output mentions an exception.
        return Host.Do("hover optionAttack", "click", "hover " + option, "click", "hover " + target, "click");
    }

    /// <summary>
    /// Always picks the acting unit's first special. Each target is clicked in its own Host.Do, and
    /// the outputs are joined. With no target, nothing is clicked after the option.
    /// </summary>
    static string UseSpecial(params string[] target)
    {
        string output = Host.Do("hover optionSpecial", "click", "hover rightOption_Special1", "click");
        foreach (string t in target) output += Host.Do("hover " + t, "click");
        return output;
    }

    static string UseItem(string option, params string[] target)
    {
        // Same pattern as UseSpecial, but the item slot is passed in, so callers can pick any of
        // the listed items.
        string output = Host.Do("hover optionItem", "click", "hover " + option, "click");
        foreach (string t in target) output += Host.Do("hover " + t, "click");
        return output;
    }

    static float BottomOf(string name)
    {
        Vector3[] corners = new Vector3[4];
        ((RectTransform)GameObject.Find(name).transform).GetWorldCorners(corners);
        // Unity fills the corners bottom-left first, so index 0 gives the rect's bottom edge in
        // world space.
        return corners[0].y;
    }

    static int Quantity(string item)
    {
        InventoryItemClass found = PersistentData.Instance.InventoryItems.Find(i => i.Name == item);
        // A used-up item reads 0 whether the inventory drops it or keeps it at a zero count.
        return found == null ? 0 : found.Quantity;
    }

    [Fact]
    public void StartShowsTheFirstInTurnAndFlashesIt()
    {
        Host.Load(Scenes.Combat, 1);

        Assert.Equal("Rex", Host.Text("lbl_Title"));
        // StartsWith, because the turn list may run on past the one full round shown.
        Assert.StartsWith("<b>Rex</b>\n...Mia\n...Thug\n...Goon\n...Rex", Host.Text("whosOnFirst"));
        Assert.Equal("body points: 13/13", Host.Text("lbl_BodyPoints"));
        Assert.Equal("soak <sprite name=soak>: 4-14 (average:9)", Host.Text("lbl_Soak"));
        Assert.Equal("status: normal", Host.Text("lbl_Status"));
        ClickableUnit rex = GameObject.Find("rex").GetComponent<ClickableUnit>();
        Assert.Equal("Sprites/FlashShader", GameObject.Find("rex").GetComponent<SpriteRenderer>().material.shader.name);
        // The stub Material keeps floats in a dictionary and reads 0 for an unset one. Sampling
        // twice, 0.2 s apart, shows only that the flash value is being driven, not any particular
        // curve.
        float flash = rex.spriteMaterial.GetFloat("_FlashAmount");
        Host.Do("wait 0.2");
        Assert.NotEqual(flash, rex.spriteMaterial.GetFloat("_FlashAmount"));
        Assert.False(GameObject.Find("mia").GetComponent<ClickableUnit>().isSelected);
    }

    [Fact]
    public void ChangingPositionMovesTheUnitCostsSpeedAndEndsTheTurn()
    {
        Host.Load(Scenes.Combat, 1);

        // The "wait 2" lets the slide to the new spot finish before the position is read.
        Host.Do("hover optionPosition", "click", "hover rightOption_Withdraw", "click", "wait 2");
        Assert.Equal(Range.Withdrawn, Host.Unit("rex").CurrentRange);
        Assert.Equal(-3, Host.Unit("rex").Speed);
        Assert.InRange(GameObject.Find("rex").transform.position.x, -1 - FieldWidth / 6 - FieldWidth / 10.5f - 0.25f, -1 - FieldWidth / 6 - FieldWidth / 10.5f + 0.25f);

        // TurnOf moves the mouse off everything first, then waits in 0.5 s steps, up to 100 times,
        // for Mia's turn.
        Host.TurnOf("Mia");
        Host.Do("hover optionPosition", "click", "hover rightOption_Melee", "click", "wait 2");
        Assert.Equal(Range.Melee, Host.Unit("mia").CurrentRange);
        Assert.InRange(GameObject.Find("mia").transform.position.x, -3 + FieldWidth / 6 - 0.25f, -3 + FieldWidth / 6 + 0.25f);
    }

    [Fact]
    public void AnAttackThatBeatsDodgeDealsDamageLessSoakAndTheWeaponsSpecial()
    {
        Host.Load(Scenes.Combat, 4);

        string output = Attack("rightOption_Attack2", "thug");
        // Pulls the two printed roll values. A hit needs the attack roll to be at least the defend
        // roll.
        Match roll = Regex.Match(output, @"Attack:(\d+) Defend:(\d+)");
        Assert.True(int.Parse(roll.Groups[1].Value) >= int.Parse(roll.Groups[2].Value));
        Assert.Contains("Thug.lbl_results: hit! | 36% Soaked! | -7 BP!", output);
        // The thug starts this scene at 8 BP, so the 7 BP blow leaves 8 - 7 = 1.
        Assert.Equal(1, Host.Unit("thug").BodyPoints);
        Assert.True(Host.Unit("thug").isAffectedBy("Bleed"));
    }

    [Fact]
    public void ResultTextTellsACritAMissAndAFullSoak()
    {
        Host.Load(Scenes.Combat, 2);
        // With seed 2 the same attack is a crit. Seed 1 gives a miss, and the thug keeps all 8 BP
        // and gets no Bleed.
        Assert.Contains("Thug.lbl_results: CRIT! | 36% Soaked! | -8 BP!", Attack("rightOption_Attack2", "thug"));

        Host.Load(Scenes.Combat, 1);
        Assert.Contains("Thug.lbl_results: Miss!", Attack("rightOption_Attack2", "thug"));
        Assert.Equal(8, Host.Unit("thug").BodyPoints);
        Assert.False(Host.Unit("thug").isAffectedBy("Bleed"));

        Host.Load(Scenes.Combat, 12);
        // Rex defends so the turn passes to Mia, whose first attack is then soaked in full.
        Host.Do("hover optionDefend", "click");
        Host.TurnOf("Mia");
        Assert.Contains("Thug.lbl_results: hit! | 100% Soaked! | no damage!", Attack("rightOption_Attack1", "thug"));

        // The CSV is replaced after Scenes.Combat() returns and before Host.Load's "wait 1" plays
        // any frame. It gives all four units 5 body points, range 3 and no specials.
        Host.Load(() =>
        {
            Scenes.Combat();
            GameObject.Find("Events").GetComponent<Events_Combat>().CombatantsCSV = new TextAsset("UID,NAME,ACTIVE,ISENEMY,BODYPOINTS,CURRENTRANGE,SPECIAL1,SPECIAL2,SPECIAL3\n"
                + "rex,Rex,1,0,5,3,,,\nmia,Mia,1,0,5,3,,,\nthug,Thug,1,1,5,3,,,\ngoon,Goon,1,1,5,3,,,\n");
        }, 1);
        Host.TurnOf("Rex");
        Assert.Contains("Thug.lbl_results: hit! | 0% Soaked! | no damage!", Attack("rightOption_Attack3", "thug"));
    }

    [Fact]
    public void DefendingAddsToDodgeAndAWithdrawnUnitWaitsInstead()
    {
        Host.Load(Scenes.Combat, 1);

        Host.Do("hover optionPosition", "click", "hover rightOption_Withdraw", "click");
        // After Rex withdraws, Mia, who has not withdrawn, still sees Defend.
        Host.TurnOf("Mia");
        Assert.Contains("Defend...", Host.Text("optionDefend"));
        Host.Do("hover optionDefend", "click");
        CharacterClass mia = Host.Unit("mia");
        Assert.True(mia.IsDefending);
        // Defending adds exactly the average of the unit's Dodge range.
        Assert.Equal(mia.Dodge.Avg(), mia.DefendAmount);
        Assert.Equal(-1, mia.Speed);

        Host.TurnOf("Mia");
        Host.Do("hover optionDefend", "click");
        Host.TurnOf("Rex");
        // The withdrawn Rex is offered Wait in the same slot. Clicking it sets no defence, yet the
        // turn still passes, which the last TurnOf checks.
        Assert.Equal("Wait...", Host.Text("optionDefend"));
        Host.Do("hover optionDefend", "click");
        Assert.False(Host.Unit("rex").IsDefending);
        Assert.Equal(-3, Host.Unit("rex").Speed);
        Host.TurnOf("Mia");
    }

    [Fact]
    public void SpecialsGoOnEveryEligibleTargetOrOnAClickedOneAndCoolDown()
    {
        Host.Load(Scenes.Combat, 1);

        // Clicking Mia first does not apply the stun. It stays pending until the goon is clicked,
        // and nothing spreads to the thug.
        UseSpecial("mia", "goon");
        Assert.False(Host.Unit("mia").isAffectedBy("Stunned"));
        Assert.True(Host.Unit("goon").isAffectedBy("Stunned"));
        Assert.False(Host.Unit("thug").isAffectedBy("Stunned"));
        Assert.Equal(3, Host.Unit("rex").Special1.cooldownRemaining);

        Host.TurnOf("Mia");
        // The cooldown drops from 3 to 2 once the turn comes round to Mia.
        Assert.Equal(2, Host.Unit("rex").Special1.cooldownRemaining);
        UseSpecial();
        // With no target clicked, Mia's special lands on both enemies. The wait lets its damage
        // apply: 8 - 2 = 6 BP on the thug.
        Host.Do("wait 0.5");
        Assert.Equal(6, Host.Unit("thug").BodyPoints);
        Assert.True(Host.Unit("thug").isAffectedBy("Burning") && Host.Unit("goon").isAffectedBy("Burning"));
        Assert.False(Host.Unit("rex").isAffectedBy("Burning"));
        Assert.Contains("Burning available in 4 more turns...", Host.Text("lbl_Status"));
    }

    [Fact]
    public void AMolotovHitsEveryEnemyAtOnceAndIsUsedUp()
    {
        Host.Load(Scenes.Combat, 1);

        UseItem("rightOption_Item1");
        Host.Do("wait 0.5");
        Assert.Equal(6, Host.Unit("thug").BodyPoints);
        Assert.Equal(6, Host.Unit("goon").BodyPoints);
        Assert.True(Host.Unit("goon").isAffectedBy("Burning"));
        Assert.Equal(12, Host.Unit("mia").BodyPoints);
        // One Molotov of the starting stock is spent, and the ally Mia is left at her full 12 BP.
        Assert.Equal(2, Quantity("Molotov"));

        Host.Load(Scenes.Combat, 1);
        // This removes eight entries from index 1 on, leaving the first item (read here as the
        // Molotov) at a count of 1. Host.Load restores the starting inventory for the next test.
        PersistentData.Instance.InventoryItems.RemoveRange(1, 8);
        PersistentData.Instance.InventoryItems[0].Quantity = 1;
        UseItem("rightOption_Item1");
        Assert.Equal(0, Quantity("Molotov"));
        Assert.Equal("Rex", Host.Text("lbl_Title"));
    }

    [Fact]
    public void AnAllyItemGoesOnlyOnAClickedEligibleAllyAndRunsOut()
    {
        Host.Load(Scenes.Combat, 1);
        Host.Unit("mia").BodyPoints = 0;
        Host.TurnOf("Rex");

        // Neither Rex nor the thug takes the salts, so the count stays at 1 until Mia, who is down
        // at 0 BP, is clicked.
        UseItem("rightOption_Item2", "rex", "thug");
        Assert.Equal(1, Quantity("Smelling Salts"));
        Host.Do("hover mia", "click");
        Assert.Equal(3, Host.Unit("mia").BodyPoints);
        Assert.Equal(0, Quantity("Smelling Salts"));

        SpecialClass bleed = new SpecialClass(SpecialClass.SpecialList["Bleed"]);
        // Bleed is put on by hand with three turns left. Reaching Mia's turn ticks it once, from 3
        // to 2 BP.
        bleed.currentDurationRemaining = 3;
        Host.Unit("mia").AffectedBySpecials.Add(bleed);
        Host.TurnOf("Mia");
        Assert.Equal(2, Host.Unit("mia").BodyPoints);
        UseItem("rightOption_Item3", "mia");
        Assert.Equal(4, Host.Unit("mia").BodyPoints);
        Assert.False(Host.Unit("mia").isAffectedBy("Bleed"));
        Assert.Equal(0, Quantity("Bandages"));

        // The animator state is set by hand to 1, the value the thug's animator shows at 0 BP in
        // the effects test. Using the salts must set it back to 0.
        Animator rex = GameObject.Find("rex").GetComponent<Animator>();
        Host.Unit("rex").BodyPoints = 0;
        rex.SetInteger("state", 1);
        new InventoryItemClass("Smelling Salts", 1).DoUse(Host.Unit("rex"), Host.Unit("mia"));
        Assert.Equal(0, rex.GetInteger("state"));
    }

    [Fact]
    public void TheItemListScrollsPastFive()
    {
        Host.Load(Scenes.Combat, 1);

        Host.Do("hover optionItem", "click");
        // Past five items, the fifth slot becomes a scroll-down entry. After one step down, the
        // first slot scrolls up and the second shows Tylenol.
        Assert.Equal("   down...", Host.Text("rightOption_Item5"));
        Host.Do("hover rightOption_Item5", "click");
        Assert.Equal("   up...", Host.Text("rightOption_Item1"));
        Assert.StartsWith("Tylenol", Host.Text("rightOption_Item2"));
        // The mouse still rests on the fifth slot, so four more clicks keep scrolling down until
        // Item8 and Item9 fill the last two slots.
        Host.Do("click", "click", "click", "click");
        Assert.StartsWith("Item8", Host.Text("rightOption_Item4"));
        Assert.StartsWith("Item9", Host.Text("rightOption_Item5"));
        Host.Do("hover rightOption_Item1", "click");
        // One step up moves the list back by one, putting Item5 in the second slot.
        Assert.StartsWith("Item5", Host.Text("rightOption_Item2"));
    }

    [Fact]
    public void AnEnemyAttacksATargetInReach()
    {
        Host.Load(Scenes.Combat, 1);

        Host.Do("hover optionPosition", "click", "hover rightOption_Withdraw", "click");
        Host.TurnOf("Mia");
        Host.Do("hover optionDefend", "click");
        // With Rex withdrawn, both enemies plan against Mia, and her result line follows a printed
        // roll.
        string output = Host.TurnOf("Mia");
        Assert.Contains("Thug plans to attack Mia with Pipe...", output);
        Assert.Contains("Goon plans to attack Mia with Pistol...", output);
        Assert.DoesNotContain("attack Rex", output);
        Assert.Matches(@"Attack:\d+ Defend:\d+\s+Mia.lbl_results: (hit|CRIT|Miss)", output);

        Host.Do("hover optionPosition", "click", "hover rightOption_Withdraw", "click");
        Host.TurnOf("Rex");
        // With both party members withdrawn, the goon's turn comes and no roll is printed at all.
        output = Host.Do("hover optionDefend", "click") + Host.TurnOf("Rex");
        Assert.Contains("lbl_Title: Goon", output);
        Assert.DoesNotContain("Attack:", output);
    }

    [Fact]
    public void AnAggressiveEnemyLeavesUnhurtTargetsAlone()
    {
        Host.Load(Scenes.Combat, 5);
        // The thug is made Aggressive, and only Rex is left hurt, at 10 of 13 BP.
        Host.Unit("thug").Mood = AI_Mood.Aggressive;
        Host.Unit("rex").BodyPoints = 10;
        Host.TurnOf("Rex");

        Host.Do("hover optionDefend", "click");
        Host.TurnOf("Mia");
        string output = Host.Do("hover optionDefend", "click");
        // The enemy's attack may come a few frames late, so this waits in 0.5 s steps, at most 20
        // times, until a roll shows.
        for (int i = 0; i < 20 && !output.Contains("Attack:"); i++) output += Host.Do("wait 0.5");
        Assert.Contains("Thug plans to attack Rex", output);
    }

    [Fact]
    public void EffectsTickEachTurnStunSkipsATurnWearOffAndKill()
    {
        Host.Load(Scenes.Combat, 1);
        Host.Unit("thug").BodyPoints = 2;
        Host.TurnOf("Rex");

        UseSpecial("goon");
        Host.TurnOf("Mia");
        // The Burning hit takes the thug from 2 BP to 0, and its animator state turns to 1. The
        // stunned goon then skips its turn without planning.
        string output = UseSpecial() + Host.TurnOf("Rex");
        Assert.Equal(0, Host.Unit("thug").BodyPoints);
        Assert.Equal(1, GameObject.Find("thug").GetComponent<Animator>().GetInteger("state"));
        Assert.Contains("lbl_Title: Goon is stunned...", output);
        Assert.DoesNotContain("Goon plans", output);
        Assert.DoesNotContain("Thug plans", output);
        // The goon's total loss is written as the sum 8 - 2 - 1 - 1 = 4.
        Assert.Equal(8 - 2 - 1 - 1, Host.Unit("goon").BodyPoints);

        Host.Do("hover optionDefend", "click");
        output = Host.TurnOf("Mia");
        // One more round ends both effects, with no further loss for the goon.
        Assert.Contains("Goon is no longer affected by Burning", output);
        Assert.Contains("Goon is no longer affected by Stunned", output);
        Assert.Equal(4, Host.Unit("goon").BodyPoints);
    }

    [Fact]
    public void TheGameQuitsWhenOneSideHasNoOneStanding()
    {
        Host.Load(Scenes.Combat, 2);
        // With the goon already at 0 BP, only the thug stands on the enemy side. The quit is
        // checked before and after the attack on it.
        Host.Unit("goon").BodyPoints = 0;
        Host.TurnOf("Rex");
        Assert.False(Engine.Quitting);

        Attack("rightOption_Attack2", "thug");
        Host.Do("wait 3");
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void ARightClickCancelsAHalfMadeChoice()
    {
        Host.Load(Scenes.Combat, 1);

        // The right click comes after picking the knife but before the target. The later click on
        // the thug must start nothing.
        string output = Host.Do("hover optionAttack", "click", "hover rightOption_Attack2", "click", "rclick", "hover thug", "click", "wait 1");
        Assert.DoesNotContain("Attack:", output);
        Assert.Null(GameObject.Find("rightOption_Attack"));
        Assert.Equal("Rex", Host.Text("lbl_Title"));
        Assert.Equal(8, Host.Unit("thug").BodyPoints);
    }

    [Fact]
    public void HoveringAUnitShowsItsUnitBox()
    {
        Host.Load(Scenes.Combat, 1);

        string output = Host.Do("hover goon", "hover rex");
        // Carriage returns are dropped so the match holds whatever line ending the output uses.
        // Moving from the goon to Rex hides the goon's box.
        Assert.Contains("Goon.lbl_name: Goon\nGoon.lbl_health: 100%\nGoon.lbl_status: status: normal", output.Replace("\r", ""));
        Assert.Contains("Rex.lbl_status: bp: 13/13 | status: normal", output);
        Assert.Contains("Goon.lbl_name: (hidden)", output);
        // Moving to an empty spot and waiting a second hides Rex's box as well.
        Assert.Contains("Rex.lbl_name: (hidden)", Host.Do("mouse 500 700", "wait 1"));
    }

    [Fact]
    public void HoveringAnOptionRaisesItsDescriptionBox()
    {
        Host.Load(Scenes.Combat, 1);

        Host.Do("hover optionAttack", "click");
        string output = Host.Do("hover rightOption_Attack2", "wait 0.5");
        Assert.Contains("desc_title: Knife", output);
        Assert.Contains("desc_text: A switchblade. Its cuts bleed. | Deals 5-20 damage.", output);
        // While an option is hovered, the description box rises exactly 200 above the options
        // background. Once the mouse leaves, it drops back level with it.
        Assert.Equal(BottomOf("bg_options") + 200, BottomOf("desc_box"));
        Host.Do("mouse 500 700", "wait 0.5");
        Assert.Equal(BottomOf("bg_options"), BottomOf("desc_box"));
    }
}
