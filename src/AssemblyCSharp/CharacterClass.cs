/*
 * Holds the combat data for one character and rolls its skills as dice. Each Skill pairs an
 * uppercased name with a Dice value. RollSkill, MinSkill and MaxSkill pick a skill by
 * case-insensitive name; each derived skill adds its governing attribute (Might, Agility, Wit or
 * Charm) to its own dice, and TK adds the best attribute. LoadFromCSV builds one CharacterClass
 * per data row of a comma-separated asset, matching columns by header name, then resolves the
 * three weapon names through PersistentData's weapon list.
 */
using UnityEngine;
using System.Collections.Generic;




    /// <summary>
    /// LoadFromCSV casts the CURRENTRANGE column straight to this type, so member order fixes the
    /// codes: 0 Withdrawn, 1 Disabled, 2 Ranged, 3 Melee, and a blank cell gives Withdrawn.
    /// </summary>
    public enum Range
    {
        Withdrawn,
        Disabled,
        Ranged,
        Melee
    };

    public enum AI_Mood
    {
        Neutral,
        Aggressive,
        Passive
    };

    public enum AI_Focus
    {
        Melee,
        Ranged
    };

    public enum CombatStatus
    {
    };

    /// <summary>
    /// Being a struct, a Skill is copied on assignment; the loader can still change a character's
    /// dice in place only because each skill is a public field of the class, not a property.
    /// </summary>
    public struct Skill
    {
        public string Name;
        public Dice Value;

        public Skill(string n, string d)
        {
            Name = n.ToUpper();
            Value = new Dice(d);
        }

        /// <summary>
        /// Leaves the dice as Dice's parameterless constructor makes them; every skill field of
        /// CharacterClass starts this way until a CSV column sets it.
        /// </summary>
        public Skill(string n)
        {
            Name = n.ToUpper();
            Value = new Dice();
        }

        public RollResult Roll()
        {
            return Value.Roll();
        }

        public int Min()
        {
            return Value.Min();
        }

        public int Avg()
        {
            return Value.Avg();
        }

        public int Max()
        {
            return Value.Max();
        }
    };

    public class CharacterClass
    {
        public List<int> ListOfTargetIndices = new List<int>();

        public string Name;
        public string UID;
        public bool Active;
        public bool IsEnemy;
        /// <summary>
        /// InventoryItemClass healing caps this at Might's highest roll plus
        /// BodyPointsTemporaryIncrease.
        /// </summary>
        public int BodyPoints;
        public int DefendAmount;
        public CombatStatus CombatStatus;        
        public bool IsInMotion;
        public Vector2 Target;
        public bool IsAttacking;
        public int AttackingTarget;
        public float likelihood;
        public int BodyPointsBeforeTemporaryIncrease;
        public int BodyPointsTemporaryIncrease;
        public SpecialEffect AnimatingEffect;
        public bool IsDefending;
        public bool CanBeAnalyzed;
        public int previousBodyPoints;
        public bool IsBeingTargeted;
        public int Speed;


        /// <summary>
        /// isAffectedBy matches names here without regard to case, while the Bandages item removes
        /// only the first entry named exactly Bleed.
        /// </summary>
        public List<SpecialClass> AffectedBySpecials = new List<SpecialClass>();

        public AI_Mood Mood;
        public AI_Focus Focus;
        public Range CurrentRange;


        //SKILL ASSIGNMENTS
        public Skill Soak = new Skill("Soak");

        public Skill Might = new Skill("Might");

        public Skill Agility = new Skill("Agility");

        public Skill Wit = new Skill("Wit");

        public Skill Charm = new Skill("Charm");
        public Skill TK = new Skill("TK");

        public Skill MeleeBlunt = new Skill("MeleeBlunt");
        public Skill MeleeEdged = new Skill("MeleeEdged");
        public Skill Brawling = new Skill("Brawling");

        public Skill SmallGuns = new Skill("SmallGuns");
        public Skill BigGuns = new Skill("BigGuns");
        public Skill Throwing = new Skill("Throwing");

        public Skill Dodge = new Skill("Dodge");

        public Skill Perception = new Skill("Perception");
        public Skill Medicine = new Skill("Medicine");
        public Skill Speech = new Skill("Speech");
        public Skill Hack = new Skill("Hack");
        public Skill Craft = new Skill("Craft");


        /// <summary>
        /// Uppercases the name so lookups ignore case, then sums the governing attribute's roll
        /// with the skill's own roll, so BRAWLING rolls Might and Brawling and adds the two
        /// results; attributes roll alone. TK is the exception: it takes the highest average of
        /// Wit, Might, Charm and Agility as a fixed base and adds only the TK roll, so that base
        /// never varies.
        /// </summary>
        public RollResult RollSkill(string s)
        {
            s = s.ToUpper();
            if (s.Equals("MIGHT")) return Might.Roll();
            else if (s.Equals("SOAK")) return Might.Roll() + Soak.Roll();
            else if (s.Equals("MELEEBLUNT")) return Might.Roll() + MeleeBlunt.Roll();
            else if (s.Equals("BRAWLING")) return Might.Roll() + Brawling.Roll();

            else if (s.Equals("AGILITY")) return Agility.Roll();
            else if (s.Equals("DODGE")) return Agility.Roll() + Dodge.Roll();
            else if (s.Equals("SMALLGUNS")) return Agility.Roll() + SmallGuns.Roll();
            else if (s.Equals("BIGGUNS")) return Agility.Roll() + BigGuns.Roll();
            else if (s.Equals("THROWING")) return Agility.Roll() + Throwing.Roll();
            else if (s.Equals("MELEEEDGED")) return Agility.Roll() + MeleeEdged.Roll();

            else if (s.Equals("WIT")) return Wit.Roll();
            else if (s.Equals("PERCEPTION")) return Wit.Roll() + Perception.Roll();
            else if (s.Equals("MEDICINE")) return Wit.Roll() + Medicine.Roll();
            else if (s.Equals("HACK")) return Wit.Roll() + Hack.Roll();
            else if (s.Equals("CRAFT")) return Wit.Roll() + Craft.Roll();

            else if (s.Equals("CHARM")) return Charm.Roll();
            else if (s.Equals("SPEECH")) return Charm.Roll() + Speech.Roll();

            else if (s.Equals("TK")) return Mathf.Max(new int[] { Wit.Avg(), Might.Avg(), Charm.Avg(), Agility.Avg() }) + TK.Roll();
            else
            {
                Debug.Log("Unrecognized skill: " + s);
                // An unknown name is logged and answered with a default-constructed RollResult
                // instead of an exception.
                return new RollResult();
            }
        }

        /// <summary>
        /// Mirrors RollSkill's pairing but sums each part's lowest possible value; for TK it takes
        /// the largest of the four attribute minimums, not averages, so the TK range reported here
        /// and by MaxSkill brackets the base that RollSkill fixes at the best average.
        /// </summary>
        public int MinSkill(string s)
        {
            s = s.ToUpper();
            if (s.Equals("MIGHT")) return Might.Min();
            else if (s.Equals("SOAK")) return Might.Min() + Soak.Min();
            else if (s.Equals("MELEEBLUNT")) return Might.Min() + MeleeBlunt.Min();
            else if (s.Equals("BRAWLING")) return Might.Min() + Brawling.Min();

            else if (s.Equals("AGILITY")) return Agility.Min();
            else if (s.Equals("DODGE")) return Agility.Min() + Dodge.Min();
            else if (s.Equals("SMALLGUNS")) return Agility.Min() + SmallGuns.Min();
            else if (s.Equals("BIGGUNS")) return Agility.Min() + BigGuns.Min();
            else if (s.Equals("THROWING")) return Agility.Min() + Throwing.Min();
            else if (s.Equals("MELEEEDGED")) return Agility.Min() + MeleeEdged.Min();

            else if (s.Equals("WIT")) return Wit.Min();
            else if (s.Equals("PERCEPTION")) return Wit.Min() + Perception.Min();
            else if (s.Equals("MEDICINE")) return Wit.Min() + Medicine.Min();
            else if (s.Equals("HACK")) return Wit.Min() + Hack.Min();
            else if (s.Equals("CRAFT")) return Wit.Min() + Craft.Min();

            else if (s.Equals("CHARM")) return Charm.Min();
            else if (s.Equals("SPEECH")) return Charm.Min() + Speech.Min();

            else if (s.Equals("TK")) return Mathf.Max(new int[] { Wit.Min(), Might.Min(), Charm.Min(), Agility.Min() }) + TK.Min();
            else
            {
                Debug.Log("Unrecognized skill: " + s);
                // Unknown names are logged and give 0 rather than throwing.
                return 0;
            }
        }

        /// <summary>
        /// Same pairing using each part's highest value; a character whose Might and Brawling dice
        /// top out at 6 and 4 gets 10 for BRAWLING.
        /// </summary>
        public int MaxSkill(string s)
        {
            s = s.ToUpper();
            if (s.Equals("MIGHT")) return Might.Max();
            else if (s.Equals("SOAK")) return Might.Max() + Soak.Max();
            else if (s.Equals("MELEEBLUNT")) return Might.Max() + MeleeBlunt.Max();
            else if (s.Equals("BRAWLING")) return Might.Max() + Brawling.Max();

            else if (s.Equals("AGILITY")) return Agility.Max();
            else if (s.Equals("DODGE")) return Agility.Max() + Dodge.Max();
            else if (s.Equals("SMALLGUNS")) return Agility.Max() + SmallGuns.Max();
            else if (s.Equals("BIGGUNS")) return Agility.Max() + BigGuns.Max();
            else if (s.Equals("THROWING")) return Agility.Max() + Throwing.Max();
            else if (s.Equals("MELEEEDGED")) return Agility.Max() + MeleeEdged.Max();

            else if (s.Equals("WIT")) return Wit.Max();
            else if (s.Equals("PERCEPTION")) return Wit.Max() + Perception.Max();
            else if (s.Equals("MEDICINE")) return Wit.Max() + Medicine.Max();
            else if (s.Equals("HACK")) return Wit.Max() + Hack.Max();
            else if (s.Equals("CRAFT")) return Wit.Max() + Craft.Max();

            else if (s.Equals("CHARM")) return Charm.Max();
            else if (s.Equals("SPEECH")) return Charm.Max() + Speech.Max();

            else if (s.Equals("TK")) return Mathf.Max(new int[] { Wit.Max(), Might.Max(), Charm.Max(), Agility.Max() }) + TK.Max();
            else
            {
                Debug.Log("Unrecognized skill: " + s);
                return 0;
            }
        }


        /// <summary>
        /// Weapon names read from the CSV; LoadFromCSV uses them as keys into
        /// PersistentData.Instance.WeaponList and overwrites the Equipped fields below with the
        /// results.
        /// </summary>
        public string WeaponRange = "";
        public string WeaponMelee = "";
        public string WeaponThrow = "";

        public WeaponClass EquippedWeaponRange = new WeaponClass();
        public WeaponClass EquippedWeaponMelee = new WeaponClass();
        public WeaponClass EquippedWeaponThrow = new WeaponClass();


        public SpecialClass Special1;
        public SpecialClass Special2;
        public SpecialClass Special3;


        /// <summary>
        /// Linear scan comparing uppercased names, so burning matches a special named Burning; an
        /// empty list gives false.
        /// </summary>
        public bool isAffectedBy(string sp)
        {
            sp = sp.ToUpper();
            foreach (SpecialClass sc in AffectedBySpecials)
            {
                if (sc.Name.ToUpper().Equals(sp))
                {
                    return true;
                }
            }
            return false;
        }




        /// <summary>
        /// Expects a header row followed by one row per character; headers are uppercased so column
        /// names ignore case and order, while cell values keep their case. Columns with unknown
        /// headers are skipped.
        /// </summary>
        public static List<CharacterClass> LoadFromCSV(TextAsset csv)
        {
            List<CharacterClass> myList = new List<CharacterClass>();

            int index = 0;
            // Trimming each line afterwards strips a trailing carriage return, so Windows line
            // endings parse the same.
            string[] split = csv.text.Trim().Split('\n');
            // An empty asset or a header alone is rejected: at least one character row is
            // required.
            if (split.Length < 2)
            {
                Debug.Log("Invalid CSV file- not enough rows!");
                return new List<CharacterClass>();
            }

            string[] headerColumns = split[0].Trim().ToUpper().Split(',');
            string[] rowColumns;

            for (int i = 1; i < split.Length; i++)
            {
                // Cells are split on every comma with no quoting, so a value cannot itself contain
                // a comma.
                rowColumns = split[i].Trim().Split(',');
                // One bad row discards the whole load, including rows already parsed, and returns
                // an empty list.
                if (rowColumns.Length != headerColumns.Length)
                {
                    Debug.Log("Invalid CSV file- column count mismatch!  " + headerColumns.Length + " columns in header, but " + rowColumns.Length + " columns in row " + i);
                    return new List<CharacterClass>();
                }


                // index always equals i - 1 here, pointing at the character just added.
                myList.Add(new CharacterClass());


                // Each cell is matched against the header in the same position; skill cells hand
                // their raw dice text straight to that skill's Dice value.
                for (int j = 0; j < rowColumns.Length; j++)
                {
                    string header = headerColumns[j].Trim();
                    string s = rowColumns[j].Trim();

                    // ACTIVE and ISENEMY are true only for the exact text 1, so true or yes read
                    // as false; a non-numeric BODYPOINTS or CURRENTRANGE makes int.Parse throw,
                    // while an empty one gives 0. If a header repeats, the later cell overwrites
                    // the earlier.
                    if (header.Equals("NAME")) myList[index].Name = s;
                    else if (header.Equals("UID")) myList[index].UID = s;
                    else if (header.Equals("ACTIVE")) myList[index].Active = s.Equals("1");
                    else if (header.Equals("ISENEMY")) myList[index].IsEnemy = s.Equals("1");
                    else if (header.Equals("BODYPOINTS")) myList[index].BodyPoints = string.IsNullOrEmpty(s) ? 0 : int.Parse(s);
                    else if (header.Equals("CURRENTRANGE")) myList[index].CurrentRange = (Range)(string.IsNullOrEmpty(s) ? 0 : int.Parse(s));
                    else if (header.Equals("SPECIAL1")) myList[index].Special1 = SpecialClass.SpecialList[s];
                    else if (header.Equals("SPECIAL2")) myList[index].Special2 = SpecialClass.SpecialList[s];
                    else if (header.Equals("SPECIAL3")) myList[index].Special3 = SpecialClass.SpecialList[s];


                    //SKILLS
                    else if (header.Equals("SOAK")) myList[index].Soak.Value = s;


                    else if (header.Equals("MIGHT")) myList[index].Might.Value = s;
                    else if (header.Equals("AGILITY")) myList[index].Agility.Value = s;
                    else if (header.Equals("WIT")) myList[index].Wit.Value = s;
                    else if (header.Equals("CHARM")) myList[index].Charm.Value = s;
                    else if (header.Equals("TK")) myList[index].TK.Value = s;

                    else if (header.Equals("MELEEBLUNT")) myList[index].MeleeBlunt.Value = s;
                    else if (header.Equals("MELEEEDGED")) myList[index].MeleeEdged.Value = s;
                    else if (header.Equals("BRAWLING")) myList[index].Brawling.Value = s;

                    else if (header.Equals("SMALLGUNS")) myList[index].SmallGuns.Value = s;
                    else if (header.Equals("BIGGUNS")) myList[index].BigGuns.Value = s;
                    else if (header.Equals("THROWING")) myList[index].Throwing.Value = s;

                    else if (header.Equals("DODGE")) myList[index].Dodge.Value = s;

                    else if (header.Equals("PERCEPTION")) myList[index].Perception.Value = s;
                    else if (header.Equals("MEDICINE")) myList[index].Medicine.Value = s;
                    else if (header.Equals("SPEECH")) myList[index].Speech.Value = s;
                    else if (header.Equals("HACK")) myList[index].Hack.Value = s;
                    else if (header.Equals("CRAFT")) myList[index].Craft.Value = s;
                    else if (header.Equals("WEAPONRANGE")) myList[index].WeaponRange = s;
                    else if (header.Equals("WEAPONMELEE")) myList[index].WeaponMelee = s;
                    else if (header.Equals("WEAPONTHROW")) myList[index].WeaponThrow = s;






                }
                // Weapons are resolved only after every cell is read, so weapon columns may sit
                // anywhere in the row; the lookups run for every row, even when a weapon column is
                // absent.
                myList[index].EquippedWeaponRange = PersistentData.Instance.WeaponList[myList[index].WeaponRange];
                myList[index].EquippedWeaponMelee = PersistentData.Instance.WeaponList[myList[index].WeaponMelee];
                myList[index].EquippedWeaponThrow = PersistentData.Instance.WeaponList[myList[index].WeaponThrow];



                index++;
            }

            return myList;
        }
    }
