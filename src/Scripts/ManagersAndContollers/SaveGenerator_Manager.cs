/*
 * Builds an in-game save editor. LoadFunction loads the SavingData resource, then rebuilds one row
 * per value in the category chosen in the dropdown, plus fields for coins and gems. SaveFunction
 * parses every row back into FileBasedPrefs under the row's key, writes the save and reloads the
 * view. Button colors track state: white after a load, and red/green once any row reports an edit
 * through SetAsNotSaved.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SaveGenerator_Manager : MonoBehaviour
{
    private SavingData Save;
    /// <summary>
    /// Rows in creation order; SaveFunction's index math for categories 5 and 6 depends on this
    /// exact order.
    /// </summary>
    private List<SaveGenerator_Item> items = new List<SaveGenerator_Item>();
    public static SaveGenerator_Manager Instance;
    public GameObject ItemPrefab;
    public Transform ItemParent;

    public Dropdown dropdown;

    public Button BtnSave;
    public Button BtnLoad;

    public Dropdown dropdownLang;
    
    public InputField coinsField, gemsField;

    public const string path = "/PocketRogues Saves/PRogues.prs";

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The language is set first so that the row titles created below are localized in the chosen
    /// language.
    /// </summary>
    public void LoadFunction(){

        SetLanguage();

        Save = (SavingData)Resources.Load("Save");

        Save.LoadSavingDataClas();
        items.Clear();
        BtnLoad.image.color = Color.white;
        BtnSave.image.color = Color.white;
        dropdown.image.color = Color.white;

        coinsField.text = FileBasedPrefs.GetInt("money", 0).ToString();
        gemsField.text = FileBasedPrefs.GetInt("gems", 0).ToString();

        // Destroy is deferred to the end of the frame, so the old rows remain children until then;
        // the items list was already cleared, so only the new rows are saved.
        if (ItemParent.childCount > 0)
        {
            for (int i = ItemParent.childCount - 1; i >= 0; i--)
            {
                Destroy(ItemParent.GetChild(i).gameObject);
            }
        }

        int val = this.dropdown.value;
        switch (val)
        {
            case 0:

                // Row count comes from the DATA level array, and the name at the same index comes
                // from Save.buildings, so the name array must be at least as long. Categories 1 to
                // 4 follow the same pattern.
                for (int i = 0; i < Save.DATA.buildingsLvls.Length; i++)
                {
                    items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                    items[items.Count - 1].UpdateItem(Save.buildings[i], Save.DATA.buildingsLvls[i]);
                }

                break;
            case 1:

                for (int i = 0; i < Save.DATA.heroSkillsLvls.Length; i++)
                {
                    items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                    items[items.Count - 1].UpdateItem(Save.heroes[i], Save.DATA.heroSkillsLvls[i]);
                }

                break;
            case 2:

                for (int i = 0; i < Save.DATA.locationsLvls.Length; i++)
                {
                    items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                    items[items.Count - 1].UpdateItem(Save.locations[i], Save.DATA.locationsLvls[i], "locations_");
                }

                break;

            case 3:

                for (int i = 0; i < Save.DATA.itemsUsedValues.Length; i++)
                {
                    items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                    items[items.Count - 1].UpdateItem(Save.itemsUsed[i], Save.DATA.itemsUsedValues[i], "trash_");
                }

                break;

            case 4:

                for (int i = 0; i < Save.DATA.itemsEquipmentValues.Length; i++)
                {
                    items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                    items[items.Count - 1].UpdateItem(Save.itemsEquipment[i], Save.DATA.itemsEquipmentValues[i], "item_");
                }

                break;

            case 5:

                // Four rows per class in END, STR, AGL, INT order, 24 in all, so the stat k of
                // class i sits at items[4 * i + k]. The title prefix is not a localization key, so
                // the title falls back to it, giving "<class> END: (<class>_endurance)".
                for (int i = 0; i < 6; i++)
                {
                    items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                    items[items.Count - 1].UpdateItem(((CharacterClasses)i).ToString() + "_endurance", Save.DATA.attributes_End[i], ((CharacterClasses)i).ToString() + " END:");

                    items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                    items[items.Count - 1].UpdateItem(((CharacterClasses)i).ToString() + "_strength", Save.DATA.attributes_Str[i], ((CharacterClasses)i).ToString() + " STR:");

                    items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                    items[items.Count - 1].UpdateItem(((CharacterClasses)i).ToString() + "_agility", Save.DATA.attributes_Agl[i], ((CharacterClasses)i).ToString() + " AGL:");

                    items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                    items[items.Count - 1].UpdateItem(((CharacterClasses)i).ToString() + "_intelegence", Save.DATA.attributes_Int[i], ((CharacterClasses)i).ToString() + " INT:");
                }

                break;

            case 6:

                // Four rows per class and pet type (opened, hp, dmg, def), 72 in all; class c, pet
                // p, field k is at 12 * c + 4 * p + k, so c = 2, p = 1, k = 3 gives 31.
                for (int classes = 0; classes < 6; classes++)
                    for (int petTypes = 0; petTypes < 3; petTypes++)
                    {
                        items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                        items[items.Count - 1].UpdateItem(((PetsDB.Pets)petTypes).ToString() + classes, Save.DATA.allPets[classes].pets[petTypes].opened, ((CharacterClasses)classes).ToString());

                        items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                        items[items.Count - 1].UpdateItem(((PetsDB.Pets)petTypes) + classes.ToString() + "_hp", Save.DATA.allPets[classes].pets[petTypes].hp, ((CharacterClasses)classes).ToString() + " hp");

                        items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                        items[items.Count - 1].UpdateItem(((PetsDB.Pets)petTypes) + classes.ToString() + "_dmg", Save.DATA.allPets[classes].pets[petTypes].dmg, ((CharacterClasses)classes).ToString() + " dmg");

                        items.Add(Instantiate(ItemPrefab, ItemParent).GetComponent<SaveGenerator_Item>());
                        items[items.Count - 1].UpdateItem(((PetsDB.Pets)petTypes) + classes.ToString() + "_def", Save.DATA.allPets[classes].pets[petTypes].spd, ((CharacterClasses)classes).ToString() + " def");
                    }

                break;
        }


    }

    /// <summary>
    /// int.Parse throws on empty or non-numeric text, which stops the method partway: keys written
    /// before that point stay in FileBasedPrefs, but CreateSave and the reload never run.
    /// </summary>
    public void SaveFunction(){

        foreach (var item in items)
        {
            FileBasedPrefs.SetInt(item.key, int.Parse(item.textField.text));
        }

        FileBasedPrefs.SetInt("money", int.Parse(coinsField.text));
        FileBasedPrefs.SetInt("gems", int.Parse(gemsField.text));

        // Writes the same keys again, but selects each row by position, using the layouts built in
        // LoadFunction cases 5 and 6.
        if (dropdown.value == 5)
        {

            for (int i = 0; i < 6; i++){
                FileBasedPrefs.SetInt(((CharacterClasses)i).ToString() + "_endurance", int.Parse(items[4*i].textField.text));

                FileBasedPrefs.SetInt(((CharacterClasses)i).ToString() + "_strength", int.Parse(items[4 * i + 1].textField.text));

                FileBasedPrefs.SetInt(((CharacterClasses)i).ToString() + "_agility", int.Parse(items[4 * i + 2].textField.text));

                FileBasedPrefs.SetInt(((CharacterClasses)i).ToString() + "_intelegence", int.Parse(items[4 * i + 3].textField.text));
            }
        }else if (dropdown.value == 6){

            for (int classes = 0; classes < 6; classes++)
                for (int petTypes = 0; petTypes < 3; petTypes++)
                {
                    FileBasedPrefs.SetInt(((PetsDB.Pets)petTypes).ToString() + classes, int.Parse(items[12 * classes + petTypes* 4].textField.text));

                    FileBasedPrefs.SetInt(((PetsDB.Pets)petTypes) + classes.ToString() + "_hp", int.Parse(items[12 * classes + petTypes * 4 + 1].textField.text));

                    FileBasedPrefs.SetInt(((PetsDB.Pets)petTypes) + classes.ToString() + "_dmg", int.Parse(items[12 * classes + petTypes * 4 + 2].textField.text));

                    FileBasedPrefs.SetInt(((PetsDB.Pets)petTypes) + classes.ToString() + "_def", int.Parse(items[12 * classes + petTypes * 4 + 3].textField.text));
                }

            }

        Save.CreateSave();

        // Reloading rebuilds the rows from the freshly written data and resets the button colors
        // to white.
        LoadFunction();
    }

    public void SetLanguage(){
        // Dropdown index 0 selects Russian; any other index selects English.
        SmartLocalization.LanguageManager.Instance.ChangeLanguage(dropdownLang.value == 0 ? "ru-RU" : "en-US");
    }

    /// <summary>
    /// Only the input texts change; nothing is stored until SaveFunction runs.
    /// </summary>
    public void ResetAllFuntion(){
        if (items.Count > 0){
            foreach (var item in items)
            {
                item.textField.text = "0";
            }
        }
    }

    /// <summary>
    /// Red on the dropdown and Load button and green on Save indicate edits that have not been
    /// written yet; LoadFunction turns all three white again.
    /// </summary>
    public void SetAsNotSaved()
    {
        dropdown.image.color = Color.red;
        BtnLoad.image.color = Color.red;
        BtnSave.image.color = Color.green;
    }
}
