/*
 * Defines usable inventory items and what using each one does to characters.
 * CreateInventoryDictionary fills the static InventoryList with template items, and the copying
 * constructors create an owned stack by copying a template's flags and setting a quantity. DoUse
 * applies the effect chosen by the item's Name to a target CharacterClass, starting a copy of a
 * SpecialClass and adjusting body points or effects.
 */
using UnityEngine;
using System.Collections.Generic;

    /// <summary>
    /// Says whether an item may target an unconscious character; No is the constructor default, and
    /// Smelling Salts uses Only.
    /// </summary>
    public enum CanDead
    {
        No,
        Only
    };

    public class InventoryItemClass
    {
        public string Name;
        public string Description;
        public int Quantity;

        public bool UsedDuringBattle;
        public bool CanBeUsedOnEnemy;
        public bool CanBeUsedOnFriend;
        public bool CanBeUsedOnSelf;
        public bool UseImmediately;
        public CanDead CanBeUsedOnDead;



        /// <summary>
        /// Every flag defaults to true except CanBeUsedOnDead, which defaults to No; the positional
        /// order is battle, enemy, friend, self, immediate, and Quantity stays 0.
        /// </summary>
        public InventoryItemClass(string n, string d, bool u = true, bool e = true, bool f = true, bool s = true, bool ui = true, CanDead cd = CanDead.No)
        {
            Name = n;
            Description = d;
            UsedDuringBattle = u;
            CanBeUsedOnEnemy = e;
            CanBeUsedOnFriend = f;
            CanBeUsedOnSelf = s;
            UseImmediately = ui;
            CanBeUsedOnDead = cd;

        }

        public InventoryItemClass(InventoryItemClass fromDic, int q)
        {
            Name = fromDic.Name;
            Description = fromDic.Description;
            UsedDuringBattle = fromDic.UsedDuringBattle;
            CanBeUsedOnEnemy = fromDic.CanBeUsedOnEnemy;
            CanBeUsedOnFriend = fromDic.CanBeUsedOnFriend;
            CanBeUsedOnSelf = fromDic.CanBeUsedOnSelf;
            UseImmediately = fromDic.UseImmediately;
            CanBeUsedOnDead = fromDic.CanBeUsedOnDead;
            Quantity = q;

        }

        /// <summary>
        /// Looks the template up by key, so CreateInventoryDictionary must run first; a missing key
        /// throws KeyNotFoundException.
        /// </summary>
        public InventoryItemClass(string str, int q)
        {
            InventoryItemClass fromDic = InventoryList[str];
            Name = fromDic.Name;
            Description = fromDic.Description;
            UsedDuringBattle = fromDic.UsedDuringBattle;
            CanBeUsedOnEnemy = fromDic.CanBeUsedOnEnemy;
            CanBeUsedOnFriend = fromDic.CanBeUsedOnFriend;
            CanBeUsedOnSelf = fromDic.CanBeUsedOnSelf;
            UseImmediately = fromDic.UseImmediately;
            CanBeUsedOnDead = fromDic.CanBeUsedOnDead;
            Quantity = q;
        }

        public static Dictionary<string, InventoryItemClass> InventoryList = new Dictionary<string, InventoryItemClass>();
        /// <summary>
        /// Calling this twice throws, since Dictionary.Add rejects a key already present.
        /// </summary>
        public static void CreateInventoryDictionary()
        {
            InventoryList.Add("Molotov", new InventoryItemClass("Molotov",
                "Russian for \"ouch.\"" +
                "\nDeals 2 damage to all enemies and sets them on fire.",
                true, true, false, false, true,
                CanDead.No));
            InventoryList.Add("Tylenol", new InventoryItemClass("Tylenol",
                "Better than nothing. " +
                "\nRestores +3bp to an ally.",
                true, false, true, true, false));
            InventoryList.Add("Smelling Salts", new InventoryItemClass("Smelling Salts",
                "Will revive an unconcious ally.",
                true, false, true, false, false, CanDead.Only));
            InventoryList.Add("Bandages", new InventoryItemClass("Bandages",
                "Stops bleeding and restores +2bp to an ally.",
                true, false, true, true, false));
            InventoryList.Add("Item5", new InventoryItemClass("Item5", "This is the fifth item.", true, false, false, true, false));
            InventoryList.Add("Item6", new InventoryItemClass("Item6", "This is the sixth item.", true, false, false, true, false));
            InventoryList.Add("Item7", new InventoryItemClass("Item7", "This is the seventh item.", true, false, false, true, false));
            InventoryList.Add("Item8", new InventoryItemClass("Item8", "This is the eighth item.", true, false, false, true, false));
            InventoryList.Add("Item9", new InventoryItemClass("Item9", "This is the ninth item.", true, false, false, true, false));
        }

        /// <summary>
        /// Matches Name exactly and case-sensitively; any other name, including Item5 to Item9,
        /// does nothing. Molotov needs a source, because it finds the thrower's GameObject by the
        /// source's UID.
        /// </summary>
        public void DoUse(CharacterClass target, CharacterClass source = null)
        {
            if (Name.Equals("Molotov"))
            {
                GameObject.Find(source.UID).GetComponent<Animator>().SetTrigger("trigger_throw");
                (new SpecialClass(SpecialClass.SpecialList["Burning"])).DoStart(target, source, 0.75f);

            }
            else if (Name.Equals("Tylenol"))
            {
                // Heals 3 but never above Might's highest roll plus the temporary increase: with a
                // maximum of 12, no increase and 11 points, the result is 12.
                target.BodyPoints = Mathf.Min(target.Might.Value.Max() + target.BodyPointsTemporaryIncrease, target.BodyPoints + 3);
                (new SpecialClass(SpecialClass.SpecialList["Healing"])).DoStart(target, source, 0.75f);
            }
            else if (Name.Equals("Smelling Salts"))
            {
                // Sets rather than adds: a fifth of Might's maximum by integer division, but at
                // least 3, so a maximum of 20 gives 4 and a maximum of 12 gives 3.
                target.BodyPoints = Mathf.Max(target.Might.Value.Max() / 5, 3);
                (new SpecialClass(SpecialClass.SpecialList["Healing"])).DoStart(target, source, 0.75f);
                GameObject.Find(target.UID).GetComponent<Animator>().SetInteger("state", 0);
            }
            else if (Name.Equals("Bandages"))
            {
                target.BodyPoints = Mathf.Min(target.Might.Value.Max() + target.BodyPointsTemporaryIncrease, target.BodyPoints + 2);
                // Only the first effect named exactly Bleed is removed; a second Bleed entry would
                // remain.
                int bleedIndex = -1;
                for (int i=0; i<target.AffectedBySpecials.Count; i++)
                {
                    if (target.AffectedBySpecials[i].Name.Equals("Bleed"))
                    {
                        bleedIndex = i;
                        break;
                    }
                }
                if (bleedIndex > -1)
                {
                    target.AffectedBySpecials.RemoveAt(bleedIndex);
                }
                (new SpecialClass(SpecialClass.SpecialList["Healing"])).DoStart(target, source, 0.75f);
            }
        }
    }
