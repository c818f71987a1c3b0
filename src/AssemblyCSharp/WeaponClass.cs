    /// <summary>
    /// Holds a weapon's name, description, the skill its attacks use, its damage dice, and the name
    /// of a special it applies, empty by default.
    /// </summary>
    public class WeaponClass
    {
        public string Name = "";
        public string Description = "";
        public string SkillUsed = "";
        public Dice Damage = new Dice();
        public string ApplySpecial = "";

        public WeaponClass()
        {

        }

        public WeaponClass(string n, string d, string s, Dice dmg, string sp = "")
        {
            Name = n;
            Description = d;
            SkillUsed = s;
            Damage = dmg;
            ApplySpecial = sp;
        }
    }
