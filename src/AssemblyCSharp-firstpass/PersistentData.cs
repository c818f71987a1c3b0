/*
 * Keeps one PersistentData component alive across scene loads, holding the party, the inventory
 * and a weapon table keyed by name. If no instance exists yet, the first read of Instance creates
 * the GameObject, builds the special and item dictionaries, and seeds the starting inventory and
 * weapons. An instance that reaches Awake first becomes the singleton without that seeding.
 */
using System.Collections.Generic;
using UnityEngine;


public class PersistentData : MonoBehaviour {
    public List<CharacterClass> Party;
    public List<InventoryItemClass> InventoryItems;
    public int someValue;

    public Dictionary<string, WeaponClass> WeaponList;


    private static PersistentData _instance;
    
    public static PersistentData Instance
    {
        get
        {
            if (_instance == null)
            {                
                // AddComponent runs Awake at once, which already sets _instance to this object and
                // marks it to survive scene loads.
                _instance = new GameObject("Persistent Data").AddComponent<PersistentData>();
                SpecialClass.CreateSpecialDictionary();
                InventoryItemClass.CreateInventoryDictionary();

                _instance.InventoryItems = new List<InventoryItemClass>();
                _instance.InventoryItems.Add(new InventoryItemClass("Molotov", 3));
                _instance.InventoryItems.Add(new InventoryItemClass("Smelling Salts", 1));
                _instance.InventoryItems.Add(new InventoryItemClass("Tylenol", 4));
                _instance.InventoryItems.Add(new InventoryItemClass("Bandages", 1));
                _instance.InventoryItems.Add(new InventoryItemClass("Item5", 5));
                _instance.InventoryItems.Add(new InventoryItemClass("Item6", 9));
                _instance.InventoryItems.Add(new InventoryItemClass("Item7", 2));
                _instance.InventoryItems.Add(new InventoryItemClass("Item8", 6));
                _instance.InventoryItems.Add(new InventoryItemClass("Item9", 5));

                _instance.WeaponList = new Dictionary<string, WeaponClass>();
                // The empty key maps to a default WeaponClass, so a lookup with an empty weapon
                // name still finds an entry. Add throws if a name repeats.
                _instance.WeaponList.Add("", new WeaponClass());
                _instance.WeaponList.Add("Knife", new WeaponClass("Knife", "A switchblade. Its cuts bleed.", "MeleeEdged", "1D1", "Bleed"));
                _instance.WeaponList.Add("Pipe", new WeaponClass("Pipe", "A length of lead pipe.", "MeleeBlunt", "1D2"));
                _instance.WeaponList.Add("Pistol", new WeaponClass("Pistol", "A cheap revolver.", "SmallGuns", "2D2"));
                _instance.WeaponList.Add("Brick", new WeaponClass("Brick", "Thrown hard enough, it stuns.", "Throwing", "1D0", "Stunned"));
                

            }

            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);

        }
        else if (_instance != this)
        {
            // Any later copy, such as one in a reloaded scene, is destroyed so only the first
            // survives.
            DestroyImmediate(gameObject);            
        }
    }



    public static void Quit()
    {
        Application.Quit();
    }
}
