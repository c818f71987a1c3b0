/*
 * Runs a turn-based battle: combatants load from a CSV into one list that is re-sorted by Speed
 * each round and walked one living member per turn. RunEvents starts or restarts turns and carries
 * out defending, moving and AI target choice. Update acts each frame as a state machine over
 * shared flags, timers and animator states: it gates player input, resolves attacks and hands off
 * to the next turn. HandleInputBox turns menu clicks into numeric option codes, and SetOptionText,
 * SetTitleText and DisplayDescriptionBox redraw from those codes. EligibleForOutline is the
 * targeting filter that hover previews, immediate effects and target clicks all consult.
 */
using PlayfulSystems.AnimatorProgression;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using cakeslice;
using PlayfulSystems.ProgressBar;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Menu option codes are doubles. Whole numbers pick a top-level menu: 1 position, 2 attack, 3
/// special, 4 items, 5 defend or wait. Tenths pick an entry inside it, such as 2.3 for the third
/// attack or 4.1 for the first inventory slot. SetOptionText opens the submenu that matches the
/// integer part of the code.
/// </summary>
public class Events_Combat : SceneEvents
{
    /// <summary>
    /// Turn order list: turns are taken in list order, and the list is re-sorted by descending
    /// Speed whenever the turn index wraps. Every stored index (ListOfTargetIndices, EnemyTargets,
    /// ClickableUnit.IndexInParty) refers to a position in the current sort.
    /// </summary>
    List<CharacterClass> party = new List<CharacterClass>();
    /// <summary>
    /// Replaced in Start by the list held in PersistentData.Instance, so consuming or removing
    /// items here changes that shared list directly.
    /// </summary>
    List<InventoryItemClass> inventory = new List<InventoryItemClass>();

    /// <summary>
    /// The character whose sprite carries the flash shader; setSelectedCharacter swaps this and
    /// restores the previous one's default material.
    /// </summary>
    CharacterClass selectedCharacter;
    CharacterClass highlightedCharacter;
    /// <summary>
    /// Computed near the end of each Update and copied to MouseHover and ClickableUnit at the start
    /// of the next one, so those components always see the previous frame's value.
    /// </summary>
    bool acceptingUserInput = true;
    /// <summary>
    /// Top margin, in text units, that the turn order text starts at when it scrolls in; Update
    /// shrinks it to zero.
    /// </summary>
    float lineSpacing = 30;
    string AttackString = "";
    string highlightedCharacterName = "";
    string InventoryItemSelected = "";

    /// <summary>
    /// Health bar of the current party member; RunEvents hides it during enemy turns and refills it
    /// for each party member's turn.
    /// </summary>
    ProgressBarPro hb;

    /// <summary>
    /// Top-level menu buttons; SetOptionText enables or disables them by range and marks the one
    /// matching clickedOption as selected.
    /// </summary>
    MouseHover optionPosition;
    MouseHover optionAttack;
    MouseHover optionSpecial;
    MouseHover optionItem;
    MouseHover optionDefend;

    /// <summary>
    /// Submenu entries whose labels and disabled state SetOptionText rewrites each time it runs.
    /// </summary>
    MouseHover rightOption_Attack1;
    MouseHover rightOption_Attack2;
    MouseHover rightOption_Attack3;
    MouseHover rightOption_Withdraw;
    MouseHover rightOption_Melee;
    MouseHover rightOption_Ranged;
    MouseHover rightOption_Special1;
    MouseHover rightOption_Special2;
    MouseHover rightOption_Special3;
    MouseHover rightOption_Item1;
    MouseHover rightOption_Item2;
    MouseHover rightOption_Item3;
    MouseHover rightOption_Item4;
    MouseHover rightOption_Item5;
    /// <summary>
    /// Containers for the four submenus; only the one matching the integer part of clickedOption is
    /// active.
    /// </summary>
    GameObject rightOption_ChangePosition;
    GameObject rightOption_Attack;
    GameObject rightOption_Special;
    GameObject rightOption_Items;

    TMP_Text lbl_BodyPoints;
    TMP_Text lbl_Soak;
    TMP_Text lbl_Status;
    TMP_Text whosOnFirst;
    TMP_Text lbl_Title;

    /// <summary>
    /// Description panel that DisplayDescriptionBox slides up above the options background while
    /// showDescriptionBox is set, and back down otherwise.
    /// </summary>
    GameObject desc_box;
    TMP_Text desc_title;
    TMP_Text desc_text;

    /// <summary>
    /// Position in EnemyTargets that the acting enemy is currently showing as its target. -1 means
    /// no enemy target display is running, which also keeps Update from calling
    /// EnemySelectsATarget.
    /// </summary>
    private int EnemyTargetsCycle = -1;
    /// <summary>
    /// Party indices of the targets the AI can reach, sorted by ascending likelihood, so the last
    /// entry is the preferred target.
    /// </summary>
    private List<int> EnemyTargets = new List<int>();

    /// <summary>
    /// Index into party of the unit whose turn it is; Start sets it to the last index so the first
    /// increment wraps to 0 and triggers the initial sort.
    /// </summary>
    public int currentPartyMember;
    /// <summary>
    /// Last committed menu code (see the class comment); 0 means no menu is open.
    /// </summary>
    private double clickedOption = 0;
    private bool clicked;
    /// <summary>
    /// While true, Update only animates the turn order scroll and skips all other turn logic.
    /// </summary>
    private bool animatingWhosOnFirst = false;

    /// <summary>
    /// Combatant table handed to CharacterClass.LoadFromCSV; each row's UID is then used as the
    /// name of a scene object expected to carry a ClickableUnit.
    /// </summary>
    public TextAsset CombatantsCSV;

    /// <summary>
    /// Caches UI references by scene object name. GameObject.Find only returns active objects, so
    /// each named object has to be active when the scene starts.
    /// </summary>
    void Start()
    {
        hb = GameObject.Find("hb").GetComponent<ProgressBarPro>();
        optionPosition = GameObject.Find("optionPosition").GetComponent<MouseHover>();
        optionAttack = GameObject.Find("optionAttack").GetComponent<MouseHover>();
        optionSpecial = GameObject.Find("optionSpecial").GetComponent<MouseHover>();
        optionItem = GameObject.Find("optionItem").GetComponent<MouseHover>();
        optionDefend = GameObject.Find("optionDefend").GetComponent<MouseHover>();
        rightOption_Attack1 = GameObject.Find("rightOption_Attack1").GetComponent<MouseHover>();
        rightOption_Attack2 = GameObject.Find("rightOption_Attack2").GetComponent<MouseHover>();
        rightOption_Attack3 = GameObject.Find("rightOption_Attack3").GetComponent<MouseHover>();
        rightOption_Withdraw = GameObject.Find("rightOption_Withdraw").GetComponent<MouseHover>();
        rightOption_Melee = GameObject.Find("rightOption_Melee").GetComponent<MouseHover>();
        rightOption_Ranged = GameObject.Find("rightOption_Ranged").GetComponent<MouseHover>();
        rightOption_Special1 = GameObject.Find("rightOption_Special1").GetComponent<MouseHover>();
        rightOption_Special2 = GameObject.Find("rightOption_Special2").GetComponent<MouseHover>();
        rightOption_Special3 = GameObject.Find("rightOption_Special3").GetComponent<MouseHover>();
        rightOption_Item1 = GameObject.Find("rightOption_Item1").GetComponent<MouseHover>();
        rightOption_Item2 = GameObject.Find("rightOption_Item2").GetComponent<MouseHover>();
        rightOption_Item3 = GameObject.Find("rightOption_Item3").GetComponent<MouseHover>();
        rightOption_Item4 = GameObject.Find("rightOption_Item4").GetComponent<MouseHover>();
        rightOption_Item5 = GameObject.Find("rightOption_Item5").GetComponent<MouseHover>();
        rightOption_ChangePosition = GameObject.Find("rightOption_ChangePosition");
        rightOption_Attack = GameObject.Find("rightOption_Attack");
        rightOption_Special = GameObject.Find("rightOption_Special");
        rightOption_Items = GameObject.Find("rightOption_Items");
        lbl_BodyPoints = GameObject.Find("lbl_BodyPoints").GetComponent<TMP_Text>();
        lbl_Soak = GameObject.Find("lbl_Soak").GetComponent<TMP_Text>();
        lbl_Status = GameObject.Find("lbl_Status").GetComponent<TMP_Text>();
        whosOnFirst = GameObject.Find("whosOnFirst").GetComponent<TMP_Text>();
        lbl_Title = GameObject.Find("lbl_Title").GetComponent<TMP_Text>();
        desc_box = GameObject.Find("desc_box");
        desc_title = GameObject.Find("desc_title").GetComponent<TMP_Text>();
        desc_text = GameObject.Find("desc_text").GetComponent<TMP_Text>();

        inventory = PersistentData.Instance.InventoryItems;
        party = CharacterClass.LoadFromCSV(CombatantsCSV);
        foreach (CharacterClass c in party)
        {
            // Links each loaded character to its scene unit, so the unit's clicks and health
            // display work on this same object.
            GameObject.Find(c.UID).GetComponent<ClickableUnit>().character = c;
        }
        // Set to the last index so that RunEvents(3) increments it to party.Count, wraps it to 0
        // and sorts by Speed before the first turn. With 4 combatants, for example, the index goes
        // 3, then 4, then 0.
        currentPartyMember = party.Count - 1;
        RunEvents(3);
    }

    /// <summary>
    /// Rewrites each unit's IndexInParty after a sort so the index a unit carries matches its
    /// position in the sorted list; Update treats ClickableUnit.CurrentlyHighlightedIndex as an
    /// index into party.
    /// </summary>
    void UpdateIndices()
    {
        for (var i = 0; i < party.Count; i++)
        {
            var f = GameObject.Find(party[i].UID);
            // Units whose object cannot be found are skipped and keep their old index.
            if (f != null)
            {
                f.GetComponent<ClickableUnit>().IndexInParty = i;
            }
        }
    }
    /// <summary>
    /// Fills the turn order label starting from startIndex. Static mode shows the starting member
    /// in bold and then the next eight living members, wrapping past the end of the list, so a
    /// member repeats when fewer than nine are alive. Animated mode writes nine names separated by
    /// ellipses and pushes the text down by lineSpacing. Update then scrolls it into place and
    /// redraws it statically.
    /// </summary>
    void setTurnOrderText(int startIndex, bool anim = false)
    {
        animatingWhosOnFirst = anim;
        if (!anim)
        {
            string text = "<b>" + party[startIndex].Name + "</b>";
            for (int i = 0; i < 8; i++)
            {
                startIndex++;
                if (startIndex >= party.Count) { startIndex = 0; }
                // Skips dead members; this loop only ends when it lands on a member with positive
                // BodyPoints.
                while (party[startIndex].BodyPoints <= 0) { startIndex++; if (startIndex >= party.Count) { startIndex = 0; } }
                if (party[startIndex].BodyPoints > 0)
                {
                    text += "\n" + "..." + party[startIndex].Name;
                }
            }
            whosOnFirst.text = text;
        }
        else
        {
            string text = "...";
            // Steps back one so the loop's first increment lands on startIndex itself; -1 wraps to
            // the last index.
            startIndex -= 1;
            if (startIndex < 0) { startIndex = party.Count - 1; }
            for(int i =0; i <= 8; i++)
            {
                startIndex++;
                if (startIndex >= party.Count) { startIndex = 0; }
                while (party[startIndex].BodyPoints <= 0) { startIndex++; if (startIndex >= party.Count) { startIndex = 0; } }
                text += party[startIndex].Name + "\n" + "...";
            }
            // Starts the scroll offset. Update lowers the margin from lineSpacing to 0 over 0.65
            // seconds, so with the default 30 it is 15 at 0.325 seconds.
            whosOnFirst.margin = new Vector4(0, lineSpacing, 0, 0);
            whosOnFirst.text = text;
        }
    }

    /// <summary>
    /// Shared stopwatch for the turn order scroll, the enemy thinking delay, the enemy target
    /// display and the pause before the next turn. Each of these resets it before it starts
    /// counting.
    /// </summary>
    float timeCounter = 0;
    private bool EnemyTurnActive;
    /// <summary>
    /// Set when turn-start upkeep runs on any effect. Once the effect animations finish, Update
    /// uses it once to check whether the current unit is dead or stunned and must lose its turn.
    /// </summary>
    private bool setSpecialEffectAnimationInProgress = false;
    /// <summary>
    /// Planning flags: an attack, special or item has been picked and Update waits for a click on
    /// an eligible unit. A right-click or the next turn clears them.
    /// </summary>
    private bool PlanningAttackPhase2 = false;
    private bool PlanningSpecialPhase = false;
    private bool PlanningItemPhase = false;
    private bool ExecutingSpecial;
    private bool FriendlyOutlinesOn;
    private bool EnemyOutlinesOn;
    private bool SelfOutlinesOn;
    bool DealDamageHalfway = false;
    /// <summary>
    /// Attack and damage rolls are stored when the attack is committed and read when Update
    /// resolves IsAttacking against each target.
    /// </summary>
    RollResult AttackRoll;
    bool AttackedYet = false;
    RollResult DamageDealt;
    /// <summary>
    /// Effect applied on every hit of the pending attack. It is reset to a fresh SpecialClass
    /// before each attack is planned, and the hit code only applies it when its Name is not empty.
    /// </summary>
    SpecialClass SpecialEffectOnHit;
    /// <summary>
    /// Targeting rules of the special or item in play, read by EligibleForOutline. HandleInputBox
    /// and SetTitleText copy them from the chosen SpecialClass or inventory entry.
    /// </summary>
    bool SpecialTargetingEnemies;
    bool SpecialTargetingFriendlies;
    bool SpecialTargetingSelf;
    CanDead SpecialTargetingDead;
    /// <summary>
    /// True while any unit is showing an effect animation; Update clears it once every animator is
    /// back in a finished state.
    /// </summary>
    bool SpecialEffectAnimationInProgress = false;
    /// <summary>
    /// Set while the pause before RunEvents(3) is counting. Update cancels it whenever animations
    /// are still running, so the pause only counts after everything has settled.
    /// </summary>
    bool waitUntilNextTurn = false;
    /// <summary>
    /// Length in seconds of the current pause, compared against timeCounter.
    /// </summary>
    float timeToWait = 0;
    /// <summary>
    /// The turn's action has been taken. This blocks input and lets Update start the end-of-turn
    /// pause once the unit stops moving and all animations finish.
    /// </summary>
    bool ReadyToEndTurn = false;
    bool finishedInitiating = false;
    /// <summary>
    /// False until the first RunEvents finishes. Update does nothing before then, and the first
    /// turn order text is drawn without the scroll animation.
    /// </summary>
    bool firstRunCompleted = false;
    bool showDescriptionBox;
    /// <summary>
    /// True when the hovered or chosen special or item applies at once to every eligible unit
    /// instead of needing a target click. EligibleForOutline only returns true in this case or
    /// during item or special planning.
    /// </summary>
    bool UseImmediately;
    /// <summary>
    /// Dispatches scene event codes. 3 advances to the next living combatant and 1 restarts the
    /// current turn; both share the setup below. 0 does nothing, 2 defends or waits, 4 makes an AI
    /// enemy pick its target, and 5 moves the current unit to the position in clickedOption. Any
    /// other code is logged.
    /// </summary>
    public override void RunEvents(int which)
    {
        switch (which) {
            case 3: //initiate the next turn
            case 1: //restart the current turn
                // Only a new turn advances the index, ticks cooldowns and clears the previous
                // turn's markers; a restart keeps them.
                if (which == 3)
                {
                    //sort party by speed to find out what order we're going in
                    ReadyToEndTurn = false;
                    timeToWait = 1;
                    // The search for the next living member stops on one, or when it comes back to
                    // the index it started from.
                    int previousPartyMember = currentPartyMember;
                    do
                    {
                        currentPartyMember++;
                        if (currentPartyMember >= party.Count)
                        {
                            currentPartyMember = 0;
                            // Sorted by descending Speed each time the index wraps. Each round is
                            // therefore ordered by Speeds as they stand at that moment, including
                            // the reductions from defending and moving.
                            party.Sort(delegate (CharacterClass x, CharacterClass y)
                            {
                                return y.Speed.CompareTo(x.Speed);
                            });
                            UpdateIndices();
                        }
                    } while (party[currentPartyMember].BodyPoints <= 0 && currentPartyMember != previousPartyMember); 
                    // If the search came back to where it started, PersistentData.Quit is called.
                    if(previousPartyMember == currentPartyMember) { PersistentData.Quit();  }//everyone died somehow
                    //remove 1 from cooldown
                    for(int i =0; i < party.Count; i++)
                    {
                        var c = party[i];
                        if(c.Special1.cooldownRemaining > 0) { c.Special1.cooldownRemaining--; }
                        if(c.Special2.cooldownRemaining > 0) { c.Special2.cooldownRemaining--; }
                        if(c.Special3.cooldownRemaining > 0) { c.Special3.cooldownRemaining--; }
                        // Clears the forced unit box and result text left over from the previous
                        // attack.
                        GameObject.Find(c.UID).GetComponent<ClickableUnit>().ForceShowUnitBox = false;
                        GameObject.Find(c.UID).GetComponent<ClickableUnit>().setResultText("");
                        c.IsBeingTargeted = false;
                    }
                    // Drops any on-hit effect from the previous attack.
                    SpecialEffectOnHit = new SpecialClass();
                }

                showDescriptionBox = false;
                SpecialEffectAnimationInProgress = false;
                // Parks the description box so its top edge lines up with the top of DialogueBox.
                // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so
                // corners[1].y - corners[0].y is the height and the centre sits half a height
                // below the top.
                var dialogue_box = GameObject.Find("DialogueBox");
                var dialogue_corners = new Vector3[4];
                dialogue_box.GetComponent<RectTransform>().GetWorldCorners(dialogue_corners);
                var desc_corners = new Vector3[4];
                desc_box.GetComponent<RectTransform>().GetWorldCorners(desc_corners);
                var desc_height = desc_corners[1].y - desc_corners[0].y;
                desc_box.GetComponent<RectTransform>().position = new Vector3(desc_box.GetComponent<RectTransform>().position.x, dialogue_corners[1].y - (desc_height / 2f), 0);
                desc_text.text = "";
                desc_title.text = "";
                // Clears the new member's planned targets and resets the enemy target cycle and
                // the shared timer.
                party[currentPartyMember].ListOfTargetIndices.Clear();
                EnemyTargetsCycle = -1;
                timeCounter = 0;
                // Health, soak and status labels are hidden for enemies and refreshed for party
                // members.
                if (party[currentPartyMember].IsEnemy)
                {
                    hb.gameObject.SetActive(false);
                    lbl_BodyPoints.gameObject.SetActive(false);
                    lbl_Soak.gameObject.SetActive(false);
                    lbl_Status.gameObject.SetActive(false);
                }
                else
                {
                    hb.gameObject.SetActive(true);
                    lbl_BodyPoints.gameObject.SetActive(true);
                    lbl_Soak.gameObject.SetActive(true);
                    lbl_Status.gameObject.SetActive(true);
                    // Bar animation and flashing are switched off while the new member's value is
                    // set, so the bar jumps straight to it. They are switched back on afterwards
                    // so later damage animates.
                    hb.animateBar = false;
                    GameObject.Find("Bar").GetComponent<BarViewColor>().flashOnGain = false;
                    GameObject.Find("Bar").GetComponent<BarViewColor>().flashOnLoss = false;
                    // Fill fraction is BodyPoints over the Might maximum plus the temporary bonus,
                    // capped at 1. For example, 12 BP with a Might maximum of 10 and a bonus of 4
                    // gives 12 / 14, about 0.86.
                    hb.SetValue(Mathf.Min(1f, (float)party[currentPartyMember].BodyPoints / (party[currentPartyMember].Might.Max() + party[currentPartyMember].BodyPointsTemporaryIncrease)), false);
                    lbl_BodyPoints.text = "body points: " + party[currentPartyMember].BodyPoints + "/" + (party[currentPartyMember].Might.Value.Max() + party[currentPartyMember].BodyPointsTemporaryIncrease);
                    // The soak shown is the Might dice added to the Soak dice, reported as
                    // minimum, maximum and average.
                    Dice DamageReduction = party[currentPartyMember].Might.Value.Add(party[currentPartyMember].Soak.Value);
                    lbl_Soak.text = "soak <sprite name=soak>: " + DamageReduction.Min() + "-" + DamageReduction.Max() + " (average:" + DamageReduction.Avg() + ")";
                    GameObject.Find("Bar").GetComponent<BarViewColor>().flashOnGain = true;
                    GameObject.Find("Bar").GetComponent<BarViewColor>().flashOnLoss = true;
                    hb.animateBar = true;

                }
                // Defence lasts until this unit's own next turn, so it is dropped here.
                if (party[currentPartyMember].IsDefending) { party[currentPartyMember].IsDefending = false; }
                party[currentPartyMember].DefendAmount = 0;
                setSpecialEffectAnimationInProgress = false;
                // Effect upkeep for every character runs at the start of each turn. Active effects
                // on living units tick with DoUpkeep, expired ones on living units end with DoEnd
                // and are removed, and effects on dead units are removed without DoEnd. j is
                // stepped back after each removal so the next entry is not skipped.
                for(int i = 0; i < party.Count; i++)
                {
                    var c = party[i];
                    for(int j = 0; j < c.AffectedBySpecials.Count; j++)
                    {
                        var aff = c.AffectedBySpecials[j];
                        if (aff.currentDurationRemaining > 0 && c.BodyPoints > 0) 
                        { 
                        aff.DoUpkeep(c, 0.75f); 
                        }
                        else if (aff.currentDurationRemaining <=0 && c.BodyPoints > 0)
                        {
                            aff.DoEnd(c);
                            c.AffectedBySpecials.RemoveAt(j);
                            j--;
                        }
                        else if (c.BodyPoints <= 0)
                        {
                            c.AffectedBySpecials.RemoveAt(j);
                            j--;
                        }
                        // Any effect present sets both animation flags. Input stays blocked, and
                        // Update later checks for death or stun once the effect animations finish.
                        setSpecialEffectAnimationInProgress = true;
                        SpecialEffectAnimationInProgress = true;
                        GameObject.Find(c.UID).GetComponent<ClickableUnit>().UpdateStatusText();
                    }
                }
                AttackedYet = false;
                lbl_Title.text = party[currentPartyMember].Name;
                setSelectedCharacter(party[currentPartyMember].UID);
                // The first call draws the order statically; later turns scroll it in.
                setTurnOrderText(currentPartyMember, firstRunCompleted);
                UseImmediately = false;
                EnemyTurnActive = false;
                
                if (party[currentPartyMember].IsEnemy == false)
                {
                    lbl_Status.text = parseStatusString(party[currentPartyMember]);
                }
                else
                {
                    lbl_Status.text = "";
                }
                // Closes any submenu and planning mode and resets inventory scrolling before the
                // menu is redrawn.
                clickedOption = 0;
                TopOfInventoryList = 0;
                PlanningAttackPhase2 = false; 
                PlanningSpecialPhase = false;
                PlanningItemPhase = false;
                ExecutingSpecial = false;

                SetOptionText();
                firstRunCompleted = true;
                break;
            case 0:
                break;
            case 2: //defend
                // Defending is only possible away from the Withdrawn position and costs one Speed,
                // which can move this unit later in the next round's order. From Withdrawn the
                // same option only ends the turn, as a wait.
                if( party[currentPartyMember].CurrentRange != Range.Withdrawn) { party[currentPartyMember].IsDefending = true; party[currentPartyMember].Speed--; }//only want to be able to do this if on a position you can attack from
                // DefendAmount is the Dodge average. It is added to every Dodge roll against this
                // unit until the unit's next turn.
                if (party[currentPartyMember].IsDefending) { party[currentPartyMember].DefendAmount = party[currentPartyMember].Dodge.Avg(); }//the dodge roll adds DefendAmount until this unit's next turn
                // Input stops, and Update starts the end-of-turn pause once animations settle.
                acceptingUserInput = false;
                ReadyToEndTurn = true;
                break;
            // Scores each reachable party member: only non-enemies that are not Withdrawn or
            // Disabled and have non-zero BodyPoints qualify, starting at 1. Mood scales the score;
            // Focus multiplies it when the target's range matches and divides it when it is the
            // other one. Integer Random.Range excludes its maximum, so Range(8, 20) / 10f is 0.8
            // to 1.9 and Range(1, 6) is 1 to 5.
            case 4: //ai selects target randomly depending on several variables:
                var CurrentMood = party[currentPartyMember].Mood;
                var CurrentFocus = party[currentPartyMember].Focus;
                var maxLikelihood = 0f;
                EnemyTargets = new List<int>();
                for (int i=0; i < party.Count; i++)
                {
                    var t = party[i];
                    t.likelihood = 0f;
                    if (t.CurrentRange != Range.Withdrawn && t.CurrentRange != Range.Disabled && t.BodyPoints != 0 && !t.IsEnemy)
                    {
                        t.likelihood = 1f;
                        if(CurrentMood == AI_Mood.Aggressive)
                        {
                            // Aggressive favours wounded targets. With 3 of 10 BP left, (1 - 0.3)
                            // × 5 = 3.5, times 0.8 to 1.9, gives 2.8 to 6.65. An unhurt target
                            // scores 0 and is never added.
                            t.likelihood *= ((1f - (float)t.BodyPoints / (t.Might.Value.Max() + t.BodyPointsTemporaryIncrease)) * 5f) * (UnityEngine.Random.Range(8, 20)/10f);
                        }
                        else if (CurrentMood == AI_Mood.Passive)
                        {
                            // Passive favours healthy targets with the same formula on the
                            // remaining fraction, so an unhurt target scores 5 × 0.8 to 1.9.
                            t.likelihood *= (((float)t.BodyPoints / (t.Might.Value.Max() + t.BodyPointsTemporaryIncrease)) * 5f) * (UnityEngine.Random.Range(8, 20) / 10f);
                        }
                        else if (CurrentMood == AI_Mood.Neutral)
                        {
                            // Neutral gives a random score of 1 to 5 times 0.8 to 1.9.
                            t.likelihood *= (UnityEngine.Random.Range(1, 6) * (UnityEngine.Random.Range(8, 20) / 10f));
                        }
                        // && binds tighter than ||, so each side of the || is one focus-and-range
                        // pair.
                        if(CurrentFocus == AI_Focus.Melee && t.CurrentRange == Range.Melee || CurrentFocus == AI_Focus.Ranged && t.CurrentRange == Range.Ranged)
                        {
                            t.likelihood *= (UnityEngine.Random.Range(1, 6) * (UnityEngine.Random.Range(8, 20) / 10f));
                        }
                        else if (CurrentFocus == AI_Focus.Melee && t.CurrentRange == Range.Ranged || CurrentFocus == AI_Focus.Ranged && t.CurrentRange == Range.Melee)
                        {
                            t.likelihood /= (UnityEngine.Random.Range(1, 6) * (UnityEngine.Random.Range(8, 20) / 10f));
                        }
                        // Only positive scores become candidates.
                        if(t.likelihood > 0) { EnemyTargets.Add(i); }
                        if(t.likelihood > maxLikelihood) { maxLikelihood = t.likelihood; }
                    }
                }
                // Ascending sort, so the highest score ends up last.
                EnemyTargets.Sort(delegate (int x, int y)
                {
                    return party[x].likelihood.CompareTo(party[y].likelihood);
                });
                // With no reachable target, the enemy ends its turn without acting.
                if (EnemyTargets.Count == 0) { EnemyTurnActive = false; ReadyToEndTurn = true; break; }//no one in reach: wait
                // Starts the display on the last, highest-scoring entry. EnemySelectsATarget,
                // called from Update after 0.35 seconds, commits to the attack when the cycle
                // index is on the last entry.
                EnemyTargetsCycle = EnemyTargets.Count - 1;
                party[currentPartyMember].ListOfTargetIndices.Clear();
                party[currentPartyMember].ListOfTargetIndices.Add(EnemyTargets[EnemyTargetsCycle]);
                var cu = GameObject.Find(party[EnemyTargets[EnemyTargetsCycle]].UID);
                // Forces the chosen target's unit box to show and clears its outline's
                // eraseRenderer flag.
                cu.GetComponent<ClickableUnit>().ForceShowUnitBox = true;
                cu.GetComponent<Outline>().eraseRenderer = false;
                timeCounter = 0;
                break;
            case 5: //change position
                // Positions are x offsets from the Ranged spot, measured in battlefield width:
                // Withdrawn and Disabled sit at -width/10.5 and Melee at +width/6. total_diff is
                // the offset of the current spot and neg the offset of the chosen one (1.1
                // Withdrawn, 1.2 Melee, 1.3 Ranged).
                var bg = GameObject.Find("bg").GetComponent<SpriteRenderer>();
                var unit = GameObject.Find(party[currentPartyMember].UID);
                var field_width = bg.bounds.size.x;//width of battlefield
                var total_diff = 0f;//how much we want to move them
                var neg = 0f; //how much they've already moved

                if(party[currentPartyMember].CurrentRange == Range.Withdrawn || party[currentPartyMember].CurrentRange == Range.Disabled)
                {
                    total_diff = -field_width/10.5f;
                }else if(party[currentPartyMember].CurrentRange == Range.Ranged)
                {
                    total_diff = 0;
                }
                else if(party[currentPartyMember].CurrentRange == Range.Melee)
                {
                    total_diff = field_width / 6f;
                }

                if (clickedOption == 1.1)
                {
                    neg = -field_width / 10.5f;
                    party[currentPartyMember].CurrentRange = Range.Withdrawn;
                }
                else if (clickedOption == 1.3)
                {
                    neg = 0;
                    party[currentPartyMember].CurrentRange = Range.Ranged;
                }
                else if (clickedOption == 1.2)
                {
                    neg = field_width / 6f;
                    party[currentPartyMember].CurrentRange = Range.Melee;
                }
                else { Debug.Log("RunEvents(5) but clickedOption == " + clickedOption); }

                // Destination is the current x minus the current offset plus the new one. For
                // example, on a field 21 wide a Melee unit at x = 5 that chooses Withdrawn goes to
                // 5 - 3.5 + (-2) = -0.5.
                var target = unit.transform.position.x - total_diff + neg;
                var targetY = unit.transform.position.y;
                party[currentPartyMember].Target = new Vector2(target, targetY);
                party[currentPartyMember].IsInMotion = true;
                // Update leaves animator state 2 alone while resetting idle units. It moves the
                // unit each frame and resets the state and flip on arrival.
                unit.GetComponent<Animator>().SetInteger("state", 2);
                // Faces left when the destination is to the left.
                if (target < unit.transform.position.x)
                {
                    unit.GetComponent<SpriteRenderer>().flipX = true;
                }


                clickedOption = 0;
                // Moving costs three Speed, which can change this unit's place in the next round's
                // order.
                party[currentPartyMember].Speed -= 3;
                ReadyToEndTurn = true;
                break;
            default:
                Debug.Log("Unsupported event #" + which);
                break;      
        }
    }
    /// <summary>
    /// Maps a skill name, compared case-insensitively, to a TextMeshPro sprite tag for menu labels.
    /// Empty or unknown names give an empty string.
    /// </summary>
    string SkillToGlyph(string sn)
    {
        if (String.IsNullOrEmpty(sn)) { return ""; }
        sn = sn.ToUpper();
        if (sn.Equals("MELEEBLUNT")) { return "<sprite name=\"baton\">"; }
        if (sn.Equals("MELEEEDGED")) { return "<sprite name=\"knife\">"; }
        if (sn.Equals("BRAWLING")) { return "<sprite name=\"punch\">"; }
        if (sn.Equals("SMALLGUNS")) { return "<sprite name=\"pistol\">"; }
        if (sn.Equals("BIGGUNS")) { return "<sprite name=\"rifle\">"; }
        if (sn.Equals("THROWING")) { return "<sprite name=\"throw\">"; }
        if (sn.Equals("TK")) { return "<sprite name=\"telepath\">"; }
        return "";
    }
    /// <summary>
    /// Handles a left-button release over the menu using the hovered code in
    /// MouseHover.SelectedOption. Exact codes are tested before ranges, so a whole number opens its
    /// submenu and a fractional one acts. 5 defends or waits at once and 1.x moves at once. 2.x
    /// starts attack planning, 3.x fires an immediate special or starts special planning, and 4.x
    /// scrolls the inventory or uses or readies an item. Update only calls this while input is
    /// accepted.
    /// </summary>
    void HandleInputBox()
    {
        if(Input.GetMouseButtonUp(0) && MouseHover.SelectedOption == 5)//wait cmd
        {
            clickedOption = 5;
            SetOptionText();
            // Code 5 runs the defend event, which acts as a wait from the Withdrawn position.
            RunEvents(2);
        }else if(Input.GetMouseButtonUp(0) && MouseHover.SelectedOption == 1)//change pos
        {
            clickedOption = 1;
            SetOptionText();
        }else if(Input.GetMouseButtonUp(0) && MouseHover.SelectedOption == 2)//attack
        {
            clickedOption = 2;
            SetOptionText();
        }
        else if (Input.GetMouseButtonUp(0) && MouseHover.SelectedOption == 3)//special
        {
            clickedOption = 3;
            SetOptionText();
        }
        else if (Input.GetMouseButtonUp(0) && MouseHover.SelectedOption > 2 && MouseHover.SelectedOption < 3)//attack options
        {
            clickedOption = MouseHover.SelectedOption;
            SetOptionText();
            // The attack now waits for a target click, handled in Update.
            PlanningAttackPhase2 = true;
        }else if (Input.GetMouseButtonUp(0) && MouseHover.SelectedOption > 1 && MouseHover.SelectedOption < 2) //change position options
        {
            clickedOption = MouseHover.SelectedOption;
            SetOptionText();
            RunEvents(5);
        }
        else if (Input.GetMouseButtonUp(0) && MouseHover.SelectedOption > 3 && MouseHover.SelectedOption < 4) //specials options
        {
            clickedOption = MouseHover.SelectedOption;
            SetOptionText();
            SpecialClass s = new SpecialClass();
            // Codes 3.1 to 3.3 map to Special1 to Special3.
            if(clickedOption == 3.1) { s = party[currentPartyMember].Special1; }
            else if(clickedOption == 3.2) { s = party[currentPartyMember].Special2; }
            else if(clickedOption == 3.3) { s = party[currentPartyMember].Special3; }
            else { Debug.Log("How did you get here?  no Special found at this location!"); }
            // Off-cooldown specials marked SelectImmediately are applied at once to every eligible
            // unit; other off-cooldown specials wait for a target click.
            if(s.SelectImmediately && s.cooldownRemaining == 0)
            {
                SpecialTargetingEnemies = s.TargetsEnemies;
                SpecialTargetingFriendlies = s.TargetsFriendlies;
                SpecialTargetingSelf = s.TargetsSelf;
                SpecialTargetingDead = s.CanBeUsedOnDead;
                // UseImmediately must be set before the loop, because EligibleForOutline only
                // returns true in an immediate or planning mode.
                UseImmediately = true;
                party[currentPartyMember].ListOfTargetIndices.Clear();
                for (int i = 0; i < party.Count; i++)
                {
                    CharacterClass p = party[i];
                    if(EligibleForOutline(p))
                    {
                        party[currentPartyMember].ListOfTargetIndices.Add(i);
                        s.DoStart(p, party[currentPartyMember], 0.75f);
                        GameObject.Find(p.UID).GetComponent<ClickableUnit>().UpdateStatusText();
                    }
                }
                // The extra 1 offsets the decrement made at the start of the next turn, so a
                // Cooldown of 2 still shows 2 turns remaining when that turn begins.
                s.cooldownRemaining = s.Cooldown + 1;
                ReadyToEndTurn = true;
                SetTitleText();
            }
            else if (!s.SelectImmediately && s.cooldownRemaining == 0)
            {
                UseImmediately = false;
                PlanningSpecialPhase = true;

                SpecialTargetingEnemies = s.TargetsEnemies;
                SpecialTargetingFriendlies = s.TargetsFriendlies;
                SpecialTargetingSelf = s.TargetsSelf;
                SpecialTargetingDead = s.CanBeUsedOnDead;


            }
            else { Debug.Log("somehow selected a special with a cooldown remaining?"); }
        }
        else if (Input.GetMouseButtonUp(0) && MouseHover.SelectedOption == 4) //items
        {
            clickedOption = MouseHover.SelectedOption;
            SetOptionText();
        }
        else if (Input.GetMouseButtonUp(0) && MouseHover.SelectedOption > 4 && MouseHover.SelectedOption < 5) //inventory options
        {
            clickedOption = MouseHover.SelectedOption;
            SetOptionText();
            // Slot 4.1 scrolls up when the list is already scrolled; otherwise it is an ordinary
            // item slot.
            if(clickedOption == 4.1 && (inventory.Count != 0 && TopOfInventoryList > 0)) //if we clicked up
            {
                TopOfInventoryList--;
                SetOptionText();
                SetTitleText();
                return;
            }
            // Slot 4.5 scrolls down unless the last item already sits in slot 5, either as exactly
            // five items unscrolled or with TopOfInventoryList + 5 equal to the count. With 7
            // items, for example, down is offered at offsets 0 and 1, and at offset 2 slot 5 holds
            // the last item.
            if(clickedOption == 4.5 && inventory.Count >= 5) //if we clicked down and the list is qualified to scroll
            {
                if(!(TopOfInventoryList == 0 && inventory.Count == 5 || TopOfInventoryList + 5 == inventory.Count))
                {
                    TopOfInventoryList++;
                    SetOptionText();
                    SetTitleText();
                    return; 
                }
            }
            //if we reach here then we clicked an option with an item
            int selectedIndex = TopOfInventoryList + ((int)(clickedOption * 10) - 40) - 1;
            SpecialTargetingSelf = inventory[selectedIndex].CanBeUsedOnSelf;
            SpecialTargetingEnemies = inventory[selectedIndex].CanBeUsedOnEnemy;
            SpecialTargetingFriendlies = inventory[selectedIndex].CanBeUsedOnFriend;
            SpecialTargetingDead = inventory[selectedIndex].CanBeUsedOnDead;
            // Immediate items act on every eligible unit at once and then one is consumed; other
            // items wait for a target click.
            if (inventory[selectedIndex].UseImmediately)
            {
                UseImmediately = true;
                for (int i = 0; i < party.Count; i++)
                {
                    CharacterClass p = party[i];
                    if (EligibleForOutline(p))
                    {
                        inventory[selectedIndex].DoUse(p, party[currentPartyMember]);
                        GameObject.Find(p.UID).GetComponent<ClickableUnit>().UpdateStatusText();
                    }
                }
                // A stack loses one; using the last one removes the entry and shifts later items
                // up.
                if(inventory[selectedIndex].Quantity > 1) { inventory[selectedIndex].Quantity --; }
                else { inventory.RemoveAt(selectedIndex); }
                ReadyToEndTurn = true;
                SetTitleText();
                // Holds input until the effect animations report that they have finished.
                SpecialEffectAnimationInProgress = true;
            }
            else
            {
                InventoryItemSelected = inventory[selectedIndex].Name;
                UseImmediately = false;
                PlanningItemPhase = true;
            }
        }
      
    }
    /// <summary>
    /// Per-frame driver. It waits for the first turn to be set up, redraws the title and
    /// description, and does nothing else while the turn order scrolls. Otherwise it marks targeted
    /// units, checks whether a dead or stunned unit must skip, and animates BodyPoints changes. It
    /// then gates input, runs the end-of-turn and enemy timers, moves units and resolves a
    /// committed attack. Finally it handles target hover, right-click cancel and target clicks.
    /// </summary>
    public override void Update()
    {
        
        // Returns until RunEvents has run once, since everything below indexes party with
        // currentPartyMember.
        if (firstRunCompleted && !finishedInitiating)
        {
            finishedInitiating = true;
        }
        else if(!firstRunCompleted) { return; }
        SetTitleText();
        DisplayDescriptionBox();
        // Copies the previous frame's input flag to the hover and click components.
        MouseHover.acceptingUserInput = acceptingUserInput;
        ClickableUnit.acceptingUserInput = acceptingUserInput;
        if (animatingWhosOnFirst)
        {
            timeCounter += Time.deltaTime;
            // The margin shrinks linearly from lineSpacing to 0 over 0.65 seconds; when it reaches
            // 0 the static text replaces the scrolling one.
            float newAmount = lineSpacing * ((0.65f - timeCounter) / 0.65f);
            if (newAmount <= 0)
            {
                timeCounter = 0;
                setTurnOrderText(currentPartyMember, false);
            }
            else
            {
                whosOnFirst.margin = new Vector4(0, newAmount, 0, 0);
            }
        }
        else
        {
            // Each frame, marks exactly the current unit's planned targets as targeted.
            for (int i = 0; i < party.Count; i++)
            {
                if (party[currentPartyMember].ListOfTargetIndices.IndexOf(i) > -1)
                {
                    party[i].IsBeingTargeted = true;
                }
                else
                {
                    party[i].IsBeingTargeted = false;
                }
            }
            // One-shot check after the turn-start upkeep animations end. A current unit that is
            // dead or stunned gets its animator state set and loses its turn after a 1.25 second
            // pause.
            if (setSpecialEffectAnimationInProgress && !SpecialEffectAnimationInProgress)
            {
                setSpecialEffectAnimationInProgress = false;
                if (party[currentPartyMember].BodyPoints <= 0 || party[currentPartyMember].isAffectedBy("Stunned"))
                {
                    Debug.Log("stunned!");
                    if (party[currentPartyMember].BodyPoints <= 0)
                    {
                        GameObject.Find(party[currentPartyMember].UID).GetComponent<Animator>().SetInteger("state", 1);
                    }
                    else
                    {
                        GameObject.Find(party[currentPartyMember].UID).GetComponent<Animator>().SetInteger("state", 5);
                    }
                    ReadyToEndTurn = true;
                    timeToWait = 1.25f;
                    timeCounter = 0;
                    waitUntilNextTurn = true;
                }

            }
            if(party[currentPartyMember].IsEnemy == false)
            {
                lbl_Status.text = parseStatusString(party[currentPartyMember]);
            }
            else
            {
                lbl_Status.text = "";
            }
            {
                // AnimatorsComplete stays true only if every unit has finished its idle, die or
                // stun clip on layer 0 (normalizedTime of at least 1). Its health bar must also
                // have finished and no effect animation may be running.
                bool AnimatorsComplete = true;
                int countParty = 0, countEnemy = 0;
                //do damage animations
                foreach(CharacterClass c in party)
                {
                    var ani = GameObject.Find(c.UID).GetComponent<Animator>();
                    var anistate = ani.GetCurrentAnimatorStateInfo(0);
                    AnimatorsComplete &= (anistate.IsName("base.combat_idle") || anistate.IsName("base.combat_die") || anistate.IsName("base.combat_stun")) && anistate.normalizedTime >= 1;
                    AnimatorsComplete &= GameObject.Find(c.UID).GetComponent<ClickableUnit>().FinishedAnimatingHealthBar;
                        
                        
                    
                    // Counts living units on each side for the win and loss check further down.
                    if (c.IsEnemy && c.BodyPoints > 0) { countEnemy++; }else if(!c.IsEnemy && c.BodyPoints > 0) { countParty++; }
                    // previousBodyPoints holds the value last animated. A drop on a living unit
                    // triggers the hit animation, a drop to 0 or below sets state 1 and clamps
                    // BodyPoints to 0, and a rise is just recorded. Each drop marks animations as
                    // incomplete for this frame.
                    if (c.previousBodyPoints > c.BodyPoints && c.BodyPoints > 0)
                    {
                        ani.SetTrigger("trigger_hit");
                        c.previousBodyPoints = c.BodyPoints;
                        AnimatorsComplete = false;
                    }
                    else if (c.previousBodyPoints > c.BodyPoints && c.BodyPoints <= 0)
                    {
                        ani.SetInteger("state", 1);
                        c.BodyPoints = 0;
                        c.previousBodyPoints = c.BodyPoints;
                        AnimatorsComplete = false;
                    }
                    else if (c.previousBodyPoints < c.BodyPoints)
                    {
                        c.previousBodyPoints = c.BodyPoints;
                    }
                    else if (c.BodyPoints > 0 && !c.isAffectedBy("Stunned") && ani.GetInteger("state") != 2)//alive and not stunned
                    {
                        ani.SetInteger("state", 0);
                    }
                    else if(c.BodyPoints > 0 && c.isAffectedBy("Stunned"))// stunned
                    {
                        ani.SetInteger("state", 5);
                    }
                    // A unit still animating an effect keeps the effect flag set and blocks
                    // completion.
                    if (c.AnimatingEffect != SpecialEffect.None) 
                    { 
                        SpecialEffectAnimationInProgress = true; 
                        AnimatorsComplete = false;
                    }
                    AnimatorsComplete = AnimatorsComplete && c.AnimatingEffect == SpecialEffect.None;


                }
                // Cancels the end-of-turn pause while animations run. ReadyToEndTurn stays set, so
                // the pause restarts from zero once they finish.
                if(AnimatorsComplete == false && waitUntilNextTurn) { waitUntilNextTurn = false; }
                // Input is accepted only on a party member's turn with nothing animating, moving
                // or attacking, no pause running and no action taken yet.
                if (animatingWhosOnFirst || party[currentPartyMember].IsEnemy || setSpecialEffectAnimationInProgress || SpecialEffectAnimationInProgress || AnimatorsComplete == false || party[currentPartyMember].IsInMotion ||party[currentPartyMember].IsAttacking || waitUntilNextTurn || ReadyToEndTurn)
                {
                    acceptingUserInput = false;
                }
                else
                {
                    acceptingUserInput = true;
                }
                if(AnimatorsComplete && SpecialEffectAnimationInProgress)
                {
                    SpecialEffectAnimationInProgress = false;
                }
                // Turn flow only runs when the current unit is idle, no pause is counting and all
                // animations are done.
                if (!party[currentPartyMember].IsInMotion && !party[currentPartyMember].IsAttacking && !waitUntilNextTurn && !EnemyTurnActive && AnimatorsComplete)
                {
                   // Either side left without living units ends the game through
                   // PersistentData.Quit.
                   if(countParty == 0)
                    {
                        PersistentData.Quit();
                    }else if(countEnemy == 0)
                    {
                        PersistentData.Quit();
                    }else if (ReadyToEndTurn)
                    {
                        //wait a bit before moving on to the next character
                        timeToWait = 0.75f;
                        timeCounter = 0;
                        waitUntilNextTurn = true;
                    }else if(party[currentPartyMember].IsEnemy && EnemyTurnActive == false && !ReadyToEndTurn && !setSpecialEffectAnimationInProgress && timeCounter < timeToWait)
                    {
                        timeCounter += Time.deltaTime;
                        timeToWait = 1;
                    }else if (party[currentPartyMember].IsEnemy && EnemyTurnActive == false && !ReadyToEndTurn && !setSpecialEffectAnimationInProgress && timeCounter >= timeToWait)
                    {
                        timeCounter = 0;
                        //enemy plans attack by choosing who it wants to attack:
                        EnemyTargetsCycle = -1;
                        EnemyTurnActive = true;
                        // The enemy scores and shows its target; the target display then runs from
                        // the block further down.
                        RunEvents(4);
                    }
                }else if (waitUntilNextTurn && timeCounter < timeToWait)
                {
                    timeCounter += Time.deltaTime;
                }else if (waitUntilNextTurn && timeCounter >= timeToWait)
                {
                    waitUntilNextTurn = false;
                    RunEvents(3);
                }
                // Once an enemy's target has been shown for 0.35 seconds, EnemySelectsATarget acts
                // on it.
                if(EnemyTurnActive && EnemyTargetsCycle > -1 && !party[currentPartyMember].IsAttacking && timeCounter < 0.35f)
                {
                    timeCounter += Time.deltaTime;
                }else if (EnemyTurnActive && EnemyTargetsCycle > -1 && !party[currentPartyMember].IsAttacking && timeCounter >= 0.35f)
                {
                    timeCounter = 0;
                    EnemySelectsATarget();
                }
                if (acceptingUserInput)
                {
                    HandleInputBox();
                }
                else { showDescriptionBox = false; }
                // Moves the unit toward Target at a quarter of the battlefield width per second.
                // It stops once closer than two frames' step, then returns to state 0 and unflips.
                if (party[currentPartyMember].IsInMotion)
                {
                    if (showDescriptionBox) { showDescriptionBox = false; }
                    var c = GameObject.Find(party[currentPartyMember].UID);
                    var movamount = GameObject.Find("bg").GetComponent<SpriteRenderer>().bounds.size.x / 4 * Time.deltaTime;
                    if (Mathf.Abs(c.transform.position.x - party[currentPartyMember].Target.x) < movamount * 2)
                    {
                        c.GetComponent<Animator>().SetInteger("state", 0);
                        c.GetComponent<SpriteRenderer>().flipX = false;
                        party[currentPartyMember].IsInMotion = false;
                    }
                    else if (c.transform.position.x > party[currentPartyMember].Target.x)
                    {
                        c.transform.Translate(-movamount, 0, 0);
                }
                else if (c.transform.position.x < party[currentPartyMember].Target.x)
                    {
                        c.transform.Translate(movamount, 0, 0);
                    }
                }
                //resolve the attack against each target:
                if (party[currentPartyMember].IsAttacking)
                {
                    // Resolves the committed attack against every planned target in one frame. For
                    // a party member this is the frame after the click; for an enemy it is the
                    // same frame in which EnemySelectsATarget commits. Damage lands here, and the
                    // hit animation follows from the BodyPoints check on the next frame.
                    foreach(int index in party[currentPartyMember].ListOfTargetIndices)
                    {
                        // Defence is a Dodge roll plus DefendAmount; ties go to the attacker.
                        int DefenseRoll = (int)(party[index].RollSkill("DODGE") + party[index].DefendAmount);
                        Debug.Log("Attack:" + AttackRoll + " Defend:" + DefenseRoll);
                        if((int)AttackRoll >= DefenseRoll)
                        {
                            //hit
                            //check if they get hit by a special too
                         
                            if(!String.IsNullOrEmpty(SpecialEffectOnHit.Name))
                            {
                                // The weapon's on-hit effect starts on each hit, before damage is
                                // applied.
                                SpecialEffectOnHit.DoStart(party[index], party[currentPartyMember], 0.75f);
                            }
                            int dr = (int)party[index].RollSkill("SOAK");
                            // Damage is the damage roll minus a Soak roll, floored at 0 and capped
                            // at the target's remaining BodyPoints. For example, 9 damage, 4 soak
                            // and 3 BP left deal 3.
                            int damageDone = Mathf.Min(Mathf.Max(0, (int)DamageDealt - dr), party[index].BodyPoints);
                            party[index].BodyPoints -= damageDone;
                            string text = "";
                            if (DamageDealt.crit && damageDone > 0) { text = "<size=48>CRIT!</size>\n"; } else { text = "hit!\n"; }
                            // The soak percentage uses integer division with a divisor of at least
                            // 1 and is capped at 100. For example, 4 soak against 9 damage shows
                            // 44%.
                            text += "" + Mathf.Min(100, (dr * 100/Mathf.Max(1, (int)DamageDealt))) + "% Soaked!\n";
                            if(damageDone > 0) { text += "-" + damageDone + " BP!"; }
                            else { text += "no damage!"; }
                            GameObject.Find(party[index].UID).GetComponent<ClickableUnit>().setResultText(text);
                            timeToWait = 1.5f;
                        }
                        else
                        {
                            timeToWait = 0.75f;
                            GameObject.Find(party[index].UID).GetComponent<ClickableUnit>().setResultText("Miss!");
                        }
                    }
                    // Each attack resolves once: these flags end the attack and the enemy turn and
                    // start the end-of-turn pause.
                    party[currentPartyMember].IsAttacking = false;
                    EnemyTurnActive = false;
                    ReadyToEndTurn = true;
                }
                // A right-click backs out of any planning mode and closes the submenu.
                if (Input.GetMouseButtonUp(1) && acceptingUserInput)//hitting the right mouse button will cancel your decision and restart the input options phase
                {   
                    PlanningAttackPhase2 = false;
                    PlanningSpecialPhase = false;
                    PlanningItemPhase = false;
                    ExecutingSpecial = false;
                    clickedOption = 0;
                    MouseHover.SelectedOption = 0;
                    SetOptionText();
                }
                // Hover preview: with no menu option hovered, an eligible highlighted unit becomes
                // the sole planned target. The click frame is excluded so the click handler below
                // deals with it.
                if (MouseHover.SelectedOption == 0d && ClickableUnit.CurrentlyHighlightedIndex > -1 && !Input.GetMouseButtonUp(0) && party[currentPartyMember].ListOfTargetIndices.IndexOf(ClickableUnit.CurrentlyHighlightedIndex) < 0 
                    && EligibleForOutline(party[ClickableUnit.CurrentlyHighlightedIndex]))
                {
                    Debug.Log(SpecialTargetingDead);
                    party[currentPartyMember].ListOfTargetIndices.Clear();
                    party[currentPartyMember].ListOfTargetIndices.Add(ClickableUnit.CurrentlyHighlightedIndex);
                }else if ((PlanningItemPhase || PlanningAttackPhase2 || PlanningSpecialPhase) && MouseHover.SelectedOption == 0 && ClickableUnit.CurrentlyHighlightedIndex < 0 && party[currentPartyMember].ListOfTargetIndices.Count > 0)
                {
                    party[currentPartyMember].ListOfTargetIndices.Clear();
                }
                // A left click on an eligible unit while planning commits the action to that
                // single target.
                if(ClickableUnit.CurrentlyHighlightedIndex > -1 && MouseHover.SelectedOption == 0 && Input.GetMouseButtonUp(0) && (PlanningItemPhase || PlanningAttackPhase2 || PlanningSpecialPhase) 
                    && EligibleForOutline(party[ClickableUnit.CurrentlyHighlightedIndex]))
                {
                    SetTitleText();
                    party[currentPartyMember].ListOfTargetIndices.Clear();
                    party[currentPartyMember].ListOfTargetIndices.Add(ClickableUnit.CurrentlyHighlightedIndex);
                    if (PlanningAttackPhase2) //set the attack variables & prepare to move into the next phase of the turn
                    {
                        party[currentPartyMember].IsAttacking = true;
                        PlanningAttackPhase2 = false;
                        AttackedYet = false;
                        SpecialEffectOnHit = new SpecialClass();
                        GameObject c = GameObject.Find(party[currentPartyMember].UID);
                        // Rolls depend on range and option. Melee 2.1 rolls Brawling for both hit
                        // and damage. Melee 2.2 rolls the melee weapon's skill to hit and Might
                        // plus the weapon dice for damage. 2.3 rolls TK for both at either range.
                        // Ranged 2.1 rolls the gun's skill and the weapon dice only. Ranged 2.2
                        // rolls the thrown weapon's skill and Might plus its dice.
                        if(party[currentPartyMember].CurrentRange == Range.Melee && clickedOption == 2.1)
                        {
                            c.GetComponent<Animator>().SetTrigger("trigger_stab");
                            DealDamageHalfway = true;
                            AttackRoll = party[currentPartyMember].RollSkill("BRAWLING");
                            DamageDealt = party[currentPartyMember].RollSkill("BRAWLING");
                        }
                        else if (party[currentPartyMember].CurrentRange == Range.Melee && clickedOption == 2.2)
                        {
                            c.GetComponent<Animator>().SetTrigger("trigger_stab");
                            DealDamageHalfway = true;
                            AttackRoll = party[currentPartyMember].RollSkill(party[currentPartyMember].EquippedWeaponMelee.SkillUsed);
                            DamageDealt = party[currentPartyMember].RollSkill("MIGHT") + party[currentPartyMember].EquippedWeaponMelee.Damage.Roll();
                            // Looks up the on-hit effect in SpecialClass.SpecialList by the
                            // weapon's ApplySpecial key.
                            SpecialEffectOnHit = SpecialClass.SpecialList[party[currentPartyMember].EquippedWeaponMelee.ApplySpecial];
                        }
                        else if (party[currentPartyMember].CurrentRange == Range.Melee && clickedOption == 2.3)
                        {
                            c.GetComponent<Animator>().SetTrigger("trigger_stab");
                            DealDamageHalfway = false;
                            AttackRoll = party[currentPartyMember].RollSkill("TK");
                            DamageDealt = party[currentPartyMember].RollSkill("TK");
                        }
                        else if (party[currentPartyMember].CurrentRange == Range.Ranged && clickedOption == 2.1)
                        {
                            c.GetComponent<Animator>().SetTrigger("trigger_shoot");
                            DealDamageHalfway = true;
                            AttackRoll = party[currentPartyMember].RollSkill(party[currentPartyMember].EquippedWeaponRange.SkillUsed);
                            DamageDealt = party[currentPartyMember].EquippedWeaponRange.Damage.Roll();
                            SpecialEffectOnHit = SpecialClass.SpecialList[party[currentPartyMember].EquippedWeaponRange.ApplySpecial];
                        }
                        else if (party[currentPartyMember].CurrentRange == Range.Ranged && clickedOption == 2.2)
                        {
                            c.GetComponent<Animator>().SetTrigger("trigger_throw");
                            DealDamageHalfway = false;
                            AttackRoll = party[currentPartyMember].RollSkill(party[currentPartyMember].EquippedWeaponThrow.SkillUsed);
                            DamageDealt = party[currentPartyMember].RollSkill("MIGHT") + party[currentPartyMember].EquippedWeaponThrow.Damage.Roll();
                            SpecialEffectOnHit = SpecialClass.SpecialList[party[currentPartyMember].EquippedWeaponThrow.ApplySpecial];
                        }
                        else if (party[currentPartyMember].CurrentRange == Range.Ranged && clickedOption == 2.3)
                        {
                            c.GetComponent<Animator>().SetTrigger("trigger_shoot");
                            DealDamageHalfway = false;
                            AttackRoll = party[currentPartyMember].RollSkill("TK");
                            DamageDealt = party[currentPartyMember].RollSkill("TK");
                        }

                    } else if (PlanningSpecialPhase) //set the special on the character already clicked, run their animations, prepare to move on to next phase
                    {
                        PlanningSpecialPhase = false;
                        SpecialClass s = new SpecialClass();
                        if (clickedOption == 3.1) { s = party[currentPartyMember].Special1; }else if (clickedOption == 3.2) { s = party[currentPartyMember].Special2; }
                        else if (clickedOption == 3.3) { s = party[currentPartyMember].Special3; }
                        // Same cooldown offset as for immediate specials.
                        s.cooldownRemaining = (s.Cooldown + 1);
                        s.DoStart(party[ClickableUnit.CurrentlyHighlightedIndex], party[currentPartyMember], 0.75f);
                        GameObject.Find(party[ClickableUnit.CurrentlyHighlightedIndex].UID).GetComponent<ClickableUnit>().UpdateStatusText();
                        ReadyToEndTurn = true;
                    }
                    else if (PlanningItemPhase) //set the item on the character already clicked, update end of phase, update Inventory of item count if > 1, prepare to move to next phase
                    {
                        // Same slot-to-index formula as in HandleInputBox.
                        int InventoryIndex = TopOfInventoryList + ((int)(clickedOption * 10) - 40) - 1;
                        inventory[InventoryIndex].DoUse(party[ClickableUnit.CurrentlyHighlightedIndex], party[currentPartyMember]);
                        if(inventory[InventoryIndex].Quantity > 1)
                        {
                            inventory[InventoryIndex].Quantity--;
                        }
                        else
                        {
                            inventory.RemoveAt(InventoryIndex);
                        }
                        GameObject.Find(party[ClickableUnit.CurrentlyHighlightedIndex].UID).GetComponent<ClickableUnit>().UpdateStatusText();
                        ReadyToEndTurn = true;
                    }
                    
                }

            }
        }
    }
    /// <summary>
    /// Fills the &lt;&gt; placeholder in a title with a target name plus a space. It uses an
    /// enemy's first planned target, else the highlighted unit when eligible, else nothing. For
    /// example, "N plans to attack &lt;&gt;unarmed..." becomes "N plans to attack T unarmed..." for
    /// target T.
    /// </summary>
    string ParseAttackString(string str)
    {
        if (party[currentPartyMember].IsEnemy && party[currentPartyMember].ListOfTargetIndices.Count > 0)
        {
            return str.Replace("<>", party[party[currentPartyMember].ListOfTargetIndices[0]].Name + " ");
        }
        else if(ClickableUnit.CurrentlyHighlightedIndex > -1 && EligibleForOutline(party[ClickableUnit.CurrentlyHighlightedIndex]))
        {
            return str.Replace("<>", party[ClickableUnit.CurrentlyHighlightedIndex].Name + " ");
        }
        return str.Replace("<>", "");
    }
    /// <summary>
    /// Builds the status text: one line per special still cooling down and one per active effect,
    /// or "status: normal" when there are none.
    /// </summary>
    string parseStatusString(CharacterClass c)
    {
        var ret = "";
        if (c.Special1.cooldownRemaining > 0) { ret += "<sprite name=wait> " + c.Special1.Name + " available in " + c.Special1.cooldownRemaining + " more turns...\n"; }
        if (c.Special2.cooldownRemaining > 0) { ret += "<sprite name=wait> " + c.Special2.Name + " available in " + c.Special2.cooldownRemaining + " more turns...\n"; }
        if (c.Special3.cooldownRemaining > 0) { ret += "<sprite name=wait> " + c.Special3.Name + " available in " + c.Special3.cooldownRemaining + " more turns...\n"; }
        if (c.AffectedBySpecials.Count > 0)
        {
            foreach (SpecialClass s in c.AffectedBySpecials)
            {
                ret += "affected by " + s.Name + " for " + s.currentDurationRemaining + " more turns...\n";
            }
        }
        if (String.IsNullOrEmpty(ret)) { return "status: normal"; }
        return ret;
    }
    /// <summary>
    /// On the last EnemyTargets entry the enemy commits: it targets that unit and rolls its attack
    /// from its current range, and Update resolves it in the same frame. Otherwise it hides the
    /// current candidate's box and outline and advances to show the next one.
    /// </summary>
    private void EnemySelectsATarget()
    {
        if (EnemyTargetsCycle == EnemyTargets.Count - 1)//decide to go through with attacking
        {
            party[currentPartyMember].IsAttacking = true;
            party[currentPartyMember].ListOfTargetIndices.Clear();
            party[currentPartyMember].ListOfTargetIndices.Add(EnemyTargets[EnemyTargets.Count - 1]);
            AttackedYet = false;
            SpecialEffectOnHit = new SpecialClass();
            // A melee attack adds a Might roll to the weapon damage; a ranged attack uses the
            // weapon dice only.
            if (party[currentPartyMember].CurrentRange == Range.Melee)
            {
                GameObject.Find(party[currentPartyMember].UID).GetComponent<Animator>().SetTrigger("trigger_stab");
                DealDamageHalfway = true;
                AttackRoll = party[currentPartyMember].RollSkill(party[currentPartyMember].EquippedWeaponMelee.SkillUsed);
                DamageDealt = party[currentPartyMember].RollSkill("MIGHT") + party[currentPartyMember].EquippedWeaponMelee.Damage.Roll();
                SpecialEffectOnHit = SpecialClass.SpecialList[party[currentPartyMember].EquippedWeaponMelee.ApplySpecial];
            }
            else if (party[currentPartyMember].CurrentRange == Range.Ranged)
            {
                GameObject.Find(party[currentPartyMember].UID).GetComponent<Animator>().SetTrigger("trigger_shoot");
                DealDamageHalfway = true;
                AttackRoll = party[currentPartyMember].RollSkill(party[currentPartyMember].EquippedWeaponRange.SkillUsed);
                DamageDealt = party[currentPartyMember].EquippedWeaponRange.Damage.Roll();
                SpecialEffectOnHit = SpecialClass.SpecialList[party[currentPartyMember].EquippedWeaponRange.ApplySpecial];
            }
        }
        else//cycle through to show the player the targets
        {
            var c = GameObject.Find(party[EnemyTargets[EnemyTargetsCycle]].UID);
            c.GetComponent<ClickableUnit>().ForceShowUnitBox = false;
            c.GetComponent<Outline>().enabled = false;
            c.GetComponent<Outline>().eraseRenderer = true;
            EnemyTargetsCycle++;
            party[currentPartyMember].ListOfTargetIndices.Clear();
            party[currentPartyMember].ListOfTargetIndices.Add(EnemyTargets[EnemyTargetsCycle]);
            var d = GameObject.Find(party[EnemyTargets[EnemyTargetsCycle]].UID);
            d.GetComponent<ClickableUnit>().ForceShowUnitBox = true;
            d.GetComponent<Outline>().enabled = true;
            d.GetComponent<Outline>().eraseRenderer = false;
        }
    }
    int TopOfInventoryList = 0;
    /// <summary>
    /// Redraws the action menu for the current member. Range decides which top-level options and
    /// positions are allowed, and the attack labels. Cooling specials show a wait glyph and are
    /// disabled. The five inventory slots show the page at TopOfInventoryList with up and down
    /// markers, and the submenu and selection marks follow the integer part of clickedOption.
    /// </summary>
    public void SetOptionText()
    {
        // A Disabled unit matches no case, so its top-level options keep whatever state they had
        // before.
        switch (party[currentPartyMember].CurrentRange)
        {
            // Withdrawn units can only move or wait.
            case Range.Withdrawn:
                optionPosition.IsDisabled = false;
                rightOption_Withdraw.IsDisabled = true;
                rightOption_Melee.IsDisabled = false;
                rightOption_Ranged.IsDisabled = false;

                optionAttack.IsDisabled = true;
                optionSpecial.IsDisabled = true;
                optionItem.IsDisabled = true;
                optionDefend.IsDisabled = false;
                optionDefend.SetText("Wait...");
                break;
            case Range.Ranged:
                optionPosition.IsDisabled = false;
                rightOption_Withdraw.IsDisabled = false;
                rightOption_Melee.IsDisabled = false;
                rightOption_Ranged.IsDisabled = true;

                optionAttack.IsDisabled = false;
                // Weapons with an empty Name give an empty label.
                rightOption_Attack1.SetText((!String.IsNullOrEmpty(party[currentPartyMember].EquippedWeaponRange.Name)) ? (SkillToGlyph(party[currentPartyMember].EquippedWeaponRange.SkillUsed) + " " + party[currentPartyMember].EquippedWeaponRange.Name) : "");
                rightOption_Attack2.SetText((!String.IsNullOrEmpty(party[currentPartyMember].EquippedWeaponThrow.Name)) ? (SkillToGlyph(party[currentPartyMember].EquippedWeaponThrow.SkillUsed) + " " + party[currentPartyMember].EquippedWeaponThrow.Name) : "");
                rightOption_Attack3.SetText(SkillToGlyph("TK") + " Ranged TK");
                optionSpecial.IsDisabled = false;
                optionItem.IsDisabled = false;
                optionDefend.IsDisabled = false;
                optionDefend.SetText("Defend...");
                break;
            case Range.Melee:
                optionPosition.IsDisabled = false;
                rightOption_Withdraw.IsDisabled = false;
                rightOption_Melee.IsDisabled = true;
                rightOption_Ranged.IsDisabled = false;

                optionAttack.IsDisabled = false;
                rightOption_Attack1.SetText(SkillToGlyph("Brawling") + " Unarmed");
                rightOption_Attack2.SetText((!String.IsNullOrEmpty(party[currentPartyMember].EquippedWeaponMelee.Name)) ? (SkillToGlyph(party[currentPartyMember].EquippedWeaponMelee.SkillUsed) + " " + party[currentPartyMember].EquippedWeaponMelee.Name) : "");
                rightOption_Attack3.SetText(SkillToGlyph("TK") + " Melee TK");
                optionSpecial.IsDisabled = false;
                optionItem.IsDisabled = false;
                optionDefend.IsDisabled = false;
                optionDefend.SetText("Defend...");
                break;


        }
        rightOption_Special1.SetText(party[currentPartyMember].Special1.cooldownRemaining > 0 ? ("<sprite name=wait>  " + party[currentPartyMember].Special1.Name) : party[currentPartyMember].Special1.Name);
        rightOption_Special2.SetText(party[currentPartyMember].Special2.cooldownRemaining > 0 ? ("<sprite name=wait>  " + party[currentPartyMember].Special2.Name) : party[currentPartyMember].Special2.Name);
        rightOption_Special3.SetText(party[currentPartyMember].Special3.cooldownRemaining > 0 ? ("<sprite name=wait>  " + party[currentPartyMember].Special3.Name) : party[currentPartyMember].Special3.Name);
        rightOption_Special1.IsDisabled = party[currentPartyMember].Special1.cooldownRemaining > 0;
        rightOption_Special2.IsDisabled = party[currentPartyMember].Special2.cooldownRemaining > 0;
        rightOption_Special3.IsDisabled = party[currentPartyMember].Special3.cooldownRemaining > 0;

        // Slot 1 shows the first item only on the first page and is the up control otherwise;
        // slots 2 to 4 show inventory[Top + 1] to inventory[Top + 3].
        if (inventory.Count == 0) { 
            rightOption_Item1.SetText("");
            
        } else if (TopOfInventoryList == 0)
        {
            rightOption_Item1.SetText(inventory[0].Name + "  " + "<size=-8>x" + inventory[0].Quantity + "</size>");

        } else
        {
            rightOption_Item1.SetText("   up...");
        }
        rightOption_Item2.SetText(inventory.Count < 2 ? "" : inventory[TopOfInventoryList + 1].Name + "  " + "<size=-8>x" + inventory[TopOfInventoryList + 1].Quantity + "</size>");
        rightOption_Item3.SetText(inventory.Count < 3 ? "" : inventory[TopOfInventoryList + 2].Name + "  " + "<size=-8>x" + inventory[TopOfInventoryList + 2].Quantity + "</size>");
        rightOption_Item4.SetText(inventory.Count < 4 ? "" : inventory[TopOfInventoryList + 3].Name + "  " + "<size=-8>x" + inventory[TopOfInventoryList + 3].Quantity + "</size>");
        // Slot 5 is the down control unless the last item already falls in it.
        if(inventory.Count < 5)
        {
            rightOption_Item5.SetText("");
        }
        else if (TopOfInventoryList == 0 && inventory.Count == 5 || TopOfInventoryList + 5 == inventory.Count)
        {
            rightOption_Item5.SetText(inventory[TopOfInventoryList + 4].Name + "  " + "<size=-8>x" + inventory[TopOfInventoryList + 4].Quantity + "</size>");
        }
        else
        {
            rightOption_Item5.SetText("   down...");
        }

        // The cast truncates, so 2.3 keeps the attack submenu open, while 0 or 5 closes them all.
        rightOption_ChangePosition.SetActive((int)clickedOption == 1);
        rightOption_Attack.SetActive((int)clickedOption == 2);
        rightOption_Special.SetActive((int)clickedOption == 3);
        rightOption_Items.SetActive((int)clickedOption == 4);

        optionPosition.isSelected = ((int)clickedOption == 1);
        optionAttack.isSelected = ((int)clickedOption == 2);
        optionSpecial.isSelected = ((int)clickedOption == 3);
        optionItem.isSelected = ((int)clickedOption == 4);
        // Defend and wait have no submenu, so that option is never shown as selected.
        optionDefend.isSelected = false;

    }

    /// <summary>
    /// Sets the title and description box from the hovered menu code, or from clickedOption while
    /// an action is being planned. It copies the targeting flags of hovered specials and items so
    /// EligibleForOutline previews match, and gives stunned and enemy turns fixed titles.
    /// Afterwards it clears stale planned targets outside planning, and for immediate actions fills
    /// the targets with every eligible unit.
    /// </summary>
    public void SetTitleText()
    {
        Range r = party[currentPartyMember].CurrentRange;
        string name = "" + party[currentPartyMember].Name;
        if (party[currentPartyMember].isAffectedBy("Stunned"))
        {
            lbl_Title.text = name + " is stunned...";
        }
        else if (party[currentPartyMember].IsEnemy)
        {
            // Enemy titles name the planned target through ParseAttackString.
            showDescriptionBox = false;
            if (r == Range.Melee)
            {
                lbl_Title.text = ParseAttackString(name + " plans to attack <>" + "with " + party[currentPartyMember].WeaponMelee + "...");
            }
            else if (r == Range.Ranged)
            {
                lbl_Title.text = ParseAttackString(name + " plans to attack <>" + "with " + party[currentPartyMember].WeaponRange + "...");
            }
        }
        else
        {
            // Hover descriptions appear only while nothing is being planned; planned attacks are
            // described from clickedOption instead.
            if (MouseHover.SelectedOption == 5 && !PlanningAttackPhase2 && !PlanningSpecialPhase && !PlanningItemPhase)
            {
                UseImmediately = false;
                if (r != Range.Withdrawn)
                {
                    showDescriptionBox = true;
                    desc_title.text = "Defend";
                    desc_text.text = "Spend turn actively defending, increasing ability to dodge attacks.";
                    lbl_Title.text = name + " plans to defend...";
                }
                else if (r == Range.Withdrawn)
                {
                    showDescriptionBox = true;
                    desc_title.text = "Wait";
                    desc_text.text = "Skip turn.";
                    lbl_Title.text = name + " plans to wait...";

                }
            }
            else if (MouseHover.SelectedOption == 1.1 && !PlanningAttackPhase2 && !PlanningSpecialPhase && !PlanningItemPhase) 
            {
                UseImmediately = false;
                showDescriptionBox = true;
                desc_title.text = "Withdraw";
                desc_text.text = "Move back from the combat zone- withdrawn members can't attack or use abilities, but also cannot be hurt.";
                lbl_Title.text = name + " plans to withdraw from combat...";
            }
            else if (MouseHover.SelectedOption == 1.2 && !PlanningAttackPhase2 && !PlanningSpecialPhase && !PlanningItemPhase)
            {
                UseImmediately = false;
                showDescriptionBox = true;
                desc_title.text = "Melee";
                desc_text.text = "Move to a melee position, enabling attacks with melee weapons.";
                lbl_Title.text = name + " plans to move to a melee position...";
            }
            else if (MouseHover.SelectedOption == 1.3 && !PlanningAttackPhase2 && !PlanningSpecialPhase && !PlanningItemPhase)
            {
                UseImmediately = false;
                showDescriptionBox = true;
                desc_title.text = "Ranged";
                desc_text.text = "Move to a ranged position, enabling attacks with ranged weapons.";
                lbl_Title.text = name + " plans to move to a ranged position...";
            }
            else if (MouseHover.SelectedOption == 2.1 || ((PlanningAttackPhase2 && clickedOption == 2.1)))//brawling/melee
            {
                UseImmediately = false;
                // No description box during an enemy turn.
                if(!EnemyTurnActive) { showDescriptionBox = true; }
                if (r == Range.Melee)
                {
                    desc_title.text = "Unarmed";
                    desc_text.text = "Make a melee attack using the Brawling skill.";
                    desc_text.text += "\nDeals " + party[currentPartyMember].MinSkill("BRAWLING") + "-" + party[currentPartyMember].MaxSkill("BRAWLING") + " damage.";
                    lbl_Title.text = ParseAttackString(name + " plans to attack <>" + "unarmed...");
                }
                else if (r == Range.Ranged)
                {
                    desc_title.text = party[currentPartyMember].EquippedWeaponRange.Name;
                    desc_text.text = party[currentPartyMember].EquippedWeaponRange.Description;
                    desc_text.text += "\nDeals " + party[currentPartyMember].EquippedWeaponRange.Damage.Min() + "-" + party[currentPartyMember].EquippedWeaponRange.Damage.Max() + " damage.";
                    lbl_Title.text = ParseAttackString(name + " plans to attack <>" + "with " + party[currentPartyMember].WeaponRange + "...");
                }
            }
            else if (MouseHover.SelectedOption == 2.2 || (PlanningAttackPhase2 && clickedOption == 2.2))//weapon/throw
            {
                UseImmediately = false;
                if (!EnemyTurnActive) { showDescriptionBox = true; }
                if (r == Range.Melee)
                {
                    desc_title.text = party[currentPartyMember].EquippedWeaponMelee.Name;
                    desc_text.text = party[currentPartyMember].EquippedWeaponMelee.Description;
                    // Melee and thrown damage ranges add the Might minimum and maximum to the
                    // weapon dice, matching the Might roll added when the attack is committed.
                    desc_text.text += "\nDeals " + (party[currentPartyMember].EquippedWeaponMelee.Damage.Min() + party[currentPartyMember].MinSkill("MIGHT")) + "-" + (party[currentPartyMember].EquippedWeaponMelee.Damage.Max() + party[currentPartyMember].MaxSkill("MIGHT")) + " damage.";
                    lbl_Title.text = ParseAttackString(name + " plans to attack <>" + "with " + party[currentPartyMember].WeaponMelee + "...");
                }
                else if (r == Range.Ranged)
                {
                    desc_title.text = party[currentPartyMember].EquippedWeaponThrow.Name;
                    desc_text.text = party[currentPartyMember].EquippedWeaponThrow.Description;
                    desc_text.text += "\nDeals " + (party[currentPartyMember].EquippedWeaponThrow.Damage.Min() + party[currentPartyMember].MinSkill("MIGHT")) + "-" + (party[currentPartyMember].EquippedWeaponThrow.Damage.Max() + party[currentPartyMember].MaxSkill("MIGHT")) + " damage.";
                    lbl_Title.text = ParseAttackString(name + " plans to attack <>" + "with " + party[currentPartyMember].WeaponThrow + "...");
                }
            }
            else if (MouseHover.SelectedOption == 2.3 || (PlanningAttackPhase2 && clickedOption == 2.3))//TK
            {
                UseImmediately = false;
                showDescriptionBox = true;
                desc_title.text = "Telekinesis";
                desc_text.text = "Make an attack with the TK skill.";
                desc_text.text += "\nDeals " + party[currentPartyMember].MinSkill("TK") + "-" + party[currentPartyMember].MaxSkill("TK")  + " damage.";
                lbl_Title.text = ParseAttackString(name + " plans to attack <>" + "with telekinetic powers...");
            }
            else if((MouseHover.SelectedOption > 3 && MouseHover.SelectedOption < 4 || (PlanningSpecialPhase && (clickedOption > 3 && clickedOption < 4))) && !PlanningItemPhase && !PlanningAttackPhase2)//specials
            {
                SpecialClass s = new SpecialClass();
                // While planning, the committed code picks the special; otherwise the hovered one
                // does.
                if ((PlanningSpecialPhase && clickedOption == 3.1) || (!PlanningSpecialPhase && MouseHover.SelectedOption == 3.1)) { s = party[currentPartyMember].Special1; }
                else if ((PlanningSpecialPhase && clickedOption == 3.2) || (!PlanningSpecialPhase && MouseHover.SelectedOption == 3.2)) { s = party[currentPartyMember].Special2; }
                else if ((PlanningSpecialPhase && clickedOption == 3.3) || (!PlanningSpecialPhase && MouseHover.SelectedOption == 3.3)) { s = party[currentPartyMember].Special3; }
                SpecialTargetingEnemies = s.TargetsEnemies;
                SpecialTargetingFriendlies = s.TargetsFriendlies;
                SpecialTargetingSelf = s.TargetsSelf;
                SpecialTargetingDead = s.CanBeUsedOnDead;
                UseImmediately = s.SelectImmediately;
                showDescriptionBox = true;
                desc_title.text = s.Name;
                desc_text.text = s.Description;

                lbl_Title.text = "" + party[currentPartyMember].Name + " plans to use " + s.Name + "...";
            }
            else if (MouseHover.SelectedOption > 4 && MouseHover.SelectedOption < 5 || (PlanningItemPhase && (clickedOption > 4 && clickedOption < 5)))//items
            {
                if (!PlanningSpecialPhase && !PlanningAttackPhase2)
                {
                    // selectedIndex is the slot number 1 to 5, taken from the hovered code, or
                    // from clickedOption while an item is being planned.
                    int selectedIndex = (int)(MouseHover.SelectedOption * 10) - 40;
                    if(PlanningItemPhase) { selectedIndex = (int)(clickedOption * 10) - 40; }
                    // No item description when hovering the up or down control or a slot past the
                    // end. For example, 3 items at offset 0 with slot 4 hovered gives 4 > 3.
                    if((inventory.Count!= 0 && TopOfInventoryList != 0 && MouseHover.SelectedOption == 4.1) || (inventory.Count >= 5 && !(TopOfInventoryList == 0 && inventory.Count == 5 || TopOfInventoryList + 5 == inventory.Count) && MouseHover.SelectedOption == 4.5) || TopOfInventoryList + selectedIndex > inventory.Count)
                    {
                        showDescriptionBox = false;
                        lbl_Title.text = "" + party[currentPartyMember].Name;
                        UseImmediately = false;
                    }
                    else
                    {
                        // Slot s maps to inventory[Top + s - 1], as in HandleInputBox.
                        SpecialTargetingSelf = inventory[TopOfInventoryList + selectedIndex - 1].CanBeUsedOnSelf;
                        SpecialTargetingEnemies = inventory[TopOfInventoryList + selectedIndex - 1].CanBeUsedOnEnemy;
                        SpecialTargetingFriendlies = inventory[TopOfInventoryList + selectedIndex - 1].CanBeUsedOnFriend;
                        SpecialTargetingDead = inventory[TopOfInventoryList + selectedIndex - 1].CanBeUsedOnDead;
                        UseImmediately = inventory[TopOfInventoryList + selectedIndex - 1].UseImmediately;
                        InventoryItemSelected = inventory[TopOfInventoryList + selectedIndex - 1].Name;
                        showDescriptionBox = true;
                        desc_title.text = inventory[TopOfInventoryList + selectedIndex - 1].Name;
                        desc_text.text = inventory[TopOfInventoryList + selectedIndex - 1].Description;
                        lbl_Title.text = ParseAttackString("" + party[currentPartyMember].Name + " plans to use " + InventoryItemSelected + "...");
                    }
                }
            }
            else if(MouseHover.SelectedOption == 0 && !PlanningAttackPhase2 && !PlanningSpecialPhase && !PlanningItemPhase)
            {
                UseImmediately = false;
                showDescriptionBox = false;
                lbl_Title.text = "" + party[currentPartyMember].Name;
            }
        }
        // Outside planning, and without an immediate action or a pending attack, any planned
        // targets are cleared so stale markers do not linger.
        if (!UseImmediately && !PlanningItemPhase && !PlanningAttackPhase2 && !PlanningSpecialPhase && acceptingUserInput && !party[currentPartyMember].IsAttacking && party[currentPartyMember].ListOfTargetIndices.Count > 0)
        {
            party[currentPartyMember].ListOfTargetIndices.Clear();
        }
        // Immediate actions target every eligible unit; the list is filled once, while it is
        // empty.
        if (UseImmediately && party[currentPartyMember].ListOfTargetIndices.Count < 1)
        {
            for (int i = 0; i < party.Count; i++)
            {
                CharacterClass c = party[i];
                if (EligibleForOutline(c))
                {
                    party[currentPartyMember].ListOfTargetIndices.Add(i);
                }
            }
        }

    }
    /// <summary>
    /// Targeting filter, checked in order. Without input, inactive or Withdrawn units fail. While
    /// planning an attack, only the opposite side passes and the dead checks are not reached.
    /// Otherwise the flags exclude self, friends or enemies, CanDead.Only excludes living units and
    /// CanDead.No excludes dead ones. A unit passes only during an immediate action or item or
    /// special planning, when a self, friend or enemy flag admits it.
    /// </summary>
    public bool EligibleForOutline(CharacterClass c)
    {
        bool CanTarget_Self = SpecialTargetingSelf;
        bool CanTarget_Enemy = SpecialTargetingEnemies;
        bool CanTarget_Friendly = SpecialTargetingFriendlies;
        CanDead CanTarget_Dead = SpecialTargetingDead;
        if (!acceptingUserInput) { return false; }
        if (!c.Active) { return false; }
        if (c.CurrentRange == Range.Withdrawn) { return false; }
        if(PlanningAttackPhase2 && party[currentPartyMember].IsEnemy == c.IsEnemy) { return false; }
        if (PlanningAttackPhase2 && party[currentPartyMember].IsEnemy != c.IsEnemy) { return true; }

        if (!CanTarget_Self && party[currentPartyMember].UID.Equals(c.UID)) { return false; }
        if (!CanTarget_Friendly && !c.IsEnemy) { return false; }
        if (!CanTarget_Enemy && c.IsEnemy) { return false; }
        if (CanTarget_Dead == CanDead.Only && c.BodyPoints > 0) { return false; }
        if (CanTarget_Dead == CanDead.No && c.BodyPoints <= 0) { return false; }
        if((UseImmediately || PlanningItemPhase || PlanningSpecialPhase) && (CanTarget_Self && party[currentPartyMember].UID.Equals(c.UID) || ((CanTarget_Friendly && !c.IsEnemy || (CanTarget_Enemy && c.IsEnemy))))) { return true; }
        return false;
    }
    /// <summary>
    /// Slides the description box at eight box heights per second. While shown and input is
    /// accepted, it moves up until its bottom edge meets the top of bg_options. Otherwise it moves
    /// down until its bottom edge meets the bottom of bg_options, snapping onto the edge when the
    /// next step would pass it. A box 120 units tall moves 16 units per frame at 60 fps.
    /// </summary>
    private void DisplayDescriptionBox()
    {
        var options_bg = GameObject.Find("bg_options");
        var options_corners = new Vector3[4];
        options_bg.GetComponent<RectTransform>().GetWorldCorners(options_corners);
        var desc_corners = new Vector3[4];
        desc_box.GetComponent<RectTransform>().GetWorldCorners(desc_corners);
        var desc_height = desc_corners[1].y - desc_corners[0].y;
        if (showDescriptionBox && acceptingUserInput)
        {
            if (desc_corners[0].y + (Time.deltaTime * (desc_height) * 8) < options_corners[1].y)
            {
                desc_box.GetComponent<RectTransform>().Translate(Vector3.up * Time.deltaTime * (desc_height) * 8);
            }
            else
            {
                if (desc_corners[0].y != options_corners[1].y)
                {
                    // A centre at edge plus half the height puts the bottom edge exactly on that
                    // edge.
                    desc_box.GetComponent<RectTransform>().position = new Vector3(desc_box.GetComponent<RectTransform>().position.x, options_corners[1].y + (desc_height / 2f), 0);
                }
            }
        }
        else
        {
            if (desc_corners[0].y - (Time.deltaTime * (desc_height) * 8) > options_corners[0].y)
            {
                desc_box.GetComponent<RectTransform>().Translate(Vector3.down * Time.deltaTime * (desc_height) * 8);
            }
            else
            {
                if (desc_corners[0].y != options_corners[0].y)
                {
                    desc_box.GetComponent<RectTransform>().position = new Vector3(desc_box.GetComponent<RectTransform>().position.x, options_corners[0].y + (desc_height / 2f), 0);
                }
            }
        }
    }
    /// <summary>
    /// Moves the flash-shader highlight to the unit with UID n and gives the previous one a new
    /// default sprite material. An empty n with a current selection just removes the highlight, and
    /// an unknown UID is logged.
    /// </summary>
    public void setSelectedCharacter(string n)
    {
        if (string.IsNullOrEmpty(n) && selectedCharacter != null)
        {
            var c = GameObject.Find(selectedCharacter.UID);
            c.GetComponent<ClickableUnit>().isSelected = false;
            c.GetComponent<ClickableUnit>().spriteMaterial = new Material(Shader.Find("Sprites/Default"));
            c.GetComponent<SpriteRenderer>().material = c.GetComponent<ClickableUnit>().spriteMaterial;
            return;
        }
        foreach (CharacterClass c in party)
        {
            if (c.UID.Equals(n))
            {
                var g = GameObject.Find(c.UID);
                if (selectedCharacter != null)
                {
                    var h = GameObject.Find(selectedCharacter.UID);
                    h.GetComponent<ClickableUnit>().isSelected = false;
                    h.GetComponent<ClickableUnit>().spriteMaterial = new Material(Shader.Find("Sprites/Default"));
                    h.GetComponent<SpriteRenderer>().material = h.GetComponent<ClickableUnit>().spriteMaterial;
                }
                selectedCharacter = c;
                
                g.GetComponent<ClickableUnit>().spriteMaterial = new Material(Shader.Find("Sprites/FlashShader"));
                g.GetComponent<SpriteRenderer>().material = g.GetComponent<ClickableUnit>().spriteMaterial;
                g.GetComponent<ClickableUnit>().isSelected = true;
                
                return;
            }
        }
        Debug.Log("Character with UID " + n + " not found while attempting selection");
    }
}
