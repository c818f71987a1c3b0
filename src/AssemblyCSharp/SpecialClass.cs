/*
 * Status effects and powers live in a static dictionary keyed by name, filled once by
 * CreateSpecialDictionary; a second call throws, since Dictionary.Add rejects the keys already
 * present. DoStart applies one to a target: a special with a duration is copied onto the target's
 * list of current effects, and Burning deals 2 at once. DoUpkeep is run on such a copy each turn;
 * it counts the copy down, and Burning and Bleed deal 1. Both play the target's glow, and damage
 * never takes body points below zero.
 */
using UnityEngine;
using System.Collections.Generic;

    public enum SpecialEffect
    {
        None,
        Good,
        Bad
    };

    public class SpecialClass
    {
        public string Name = "";
        public string Description = "";
        public int Cooldown;
        /// <summary>
        /// Cooldown and Duration are the template's settings, while the remaining counters belong
        /// to each copy. The copy constructor does not carry the counters over, so they start at 0.
        /// </summary>
        public int cooldownRemaining;
        public int Duration;
        public int currentDurationRemaining;
        public SpecialEffect Effect;

        public bool SelectImmediately;
        public bool TargetsEnemies;
        public bool TargetsFriendlies;
        public bool TargetsSelf;
        public CanDead CanBeUsedOnDead;



        public SpecialClass()
        {

        }

        public SpecialClass(string n, string d, int c, int dur, SpecialEffect ef, bool si = false, bool e = true, bool f = false, bool s = false, CanDead cd = CanDead.No)
        {
            Name = n;
            Description = d;
            Cooldown = c;
            Duration = dur;
            Effect = ef;
            SelectImmediately = si;
            TargetsEnemies = e;
            TargetsFriendlies = f;
            TargetsSelf = s;
            CanBeUsedOnDead = cd;
        }

        public SpecialClass(SpecialClass fromDic)
        {
            Name = fromDic.Name;
            Description = fromDic.Description;
            Cooldown = fromDic.Cooldown;
            Duration = fromDic.Duration;
            Effect = fromDic.Effect;
            SelectImmediately = fromDic.SelectImmediately;
            TargetsEnemies = fromDic.TargetsEnemies;
            TargetsFriendlies = fromDic.TargetsFriendlies;
            TargetsSelf = fromDic.TargetsSelf;
            CanBeUsedOnDead = fromDic.CanBeUsedOnDead;
        }

        public static Dictionary<string, SpecialClass> SpecialList = new Dictionary<string, SpecialClass>();
        public static void CreateSpecialDictionary()
        {
            SpecialList.Add("", new SpecialClass());
            // Burning: cooldown 3, lasts 2 turns, harmful, chosen at once, aimed at enemies.
            SpecialList.Add("Burning", new SpecialClass("Burning",
                "Sets every enemy on fire: 2 damage now " +
                "\nand 1 more each turn while they burn.",
                3, 2, SpecialEffect.Bad, true));
            SpecialList.Add("Bleed", new SpecialClass("Bleed",
                "An open wound: 1 damage each turn until it closes.",
                0, 3, SpecialEffect.Bad));
            SpecialList.Add("Stunned", new SpecialClass("Stunned",
                "Stuns an enemy, who loses a turn.",
                2, 3, SpecialEffect.Bad));
            // Healing has duration 0, so DoStart adds nothing to the target's effects. It targets
            // friendlies and self, not enemies.
            SpecialList.Add("Healing", new SpecialClass("Healing",
                "Restores body points.",
                0, 0, SpecialEffect.Good, false, false, true, true));
        }

        public void DoStart(CharacterClass target, CharacterClass source, float seconds)
        {
            if (Duration > 0)
            {
                SpecialClass affecting = new SpecialClass(this);
                affecting.currentDurationRemaining = Duration;
                target.AffectedBySpecials.Add(affecting);
            }
            if (Name.Equals("Burning"))
            {
                // For example, 5 body points become 3, and 1 becomes 0.
                target.BodyPoints = Mathf.Max(0, target.BodyPoints - 2);
            }
            Glow(target, seconds);
        }

        public void DoUpkeep(CharacterClass target, float seconds)
        {
            // Bleed started with duration 3 counts 2, 1, 0 over three upkeeps, dealing 1 each
            // time.
            currentDurationRemaining--;
            if (Name.Equals("Burning") || Name.Equals("Bleed"))
            {
                target.BodyPoints = Mathf.Max(0, target.BodyPoints - 1);
            }
            Glow(target, seconds);
        }

        public void DoEnd(CharacterClass target)
        {
            Debug.Log(target.Name + " is no longer affected by " + Name);
        }

        void Glow(CharacterClass target, float seconds)
        {
            target.AnimatingEffect = Effect;
            Animator glow = GameObject.Find(target.UID).transform.Find("glow").GetComponent<Animator>();
            // Animator speed is 1/seconds, so 0.5 seconds plays at double speed.
            glow.speed = 1f / seconds;
            glow.SetTrigger("trigger_glow");
        }
    }
