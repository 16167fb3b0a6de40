/*
 * Shows one chest slot's item and button, and saves or restores that slot's item as a
 * colon-separated string under "chest" plus the slot index in FileBasedPrefs. Initialize fills the
 * slot from an item or clears it, which also erases the saved entry. InitializeLocked turns the
 * slot into a locked cell. The button handlers pass the click on to ChestContainer.Instance.
 * SaveItem and LoadItem share one string format, so a change to one must be matched in the other.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestItemSlot : MonoBehaviour {

	SO_Item item;


	/// <summary>
	/// Set by InitializeLocked and cleared by Initialize; it decides whether a click buys the cell
	/// or puts an item in.
	/// </summary>
	bool locked;

	public Image ItemIcon;
	public Image CountBG;
	public Button GetItemButton;
	public Image[] effectsList;
	public Sprite LockSprite;

	public Color ColorGet;
	public Color ColorEmpty;

	/// <summary>
	/// Slot number used in the save key and passed to ChestContainer; only Initialize assigns it.
	/// </summary>
	int index;


	public void Initialize (SO_Item item, int index){
		// A negative index keeps the earlier value, so the slot can be redrawn without renumbering
		// it; the empty branch below then clears the key of that kept index.
		if (index >= 0) {

			this.index = index;
		}
		// The count badge and every effect icon start hidden, and the type branches below turn
		// back on only what they need.
		CountBG.gameObject.SetActive (false);
		for (int i = 0; i < effectsList.Length; i++) {
			effectsList [i].gameObject.SetActive (false);
		}
		if (item != null) {
			this.item = item;

			ItemIcon.sprite = item.Icon;
			ItemIcon.color = new Color (0.9f, 0.9f, 0.9f, 1);

			GetItemButton.gameObject.SetActive (true);
			// A "lang" value of 1 picks the alternate-language label; any other value gives
			// English.
			GetItemButton.GetComponentInChildren<Text> ().text = (FileBasedPrefs.GetInt("lang", 0) == 1)? "ЗАБРАТЬ" : "PICK UP";
			GetItemButton.GetComponentInChildren<Text> ().color = ColorGet;

			if (item is SO_ItemEquip) {
				// Effect image i shows only if the equipment's effects list has more than i
				// entries; e.g. a weapon with 2 effects and 4 images shows images 0 and 1 and
				// hides 2 and 3. Each sprite is the buff icon when UseEffectDescription is set,
				// and the effect's own icon otherwise.
				for (int i = 0; i < effectsList.Length; i++) {
					effectsList [i].gameObject.SetActive (true);
					if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).effects != null && ((SO_ItemWeapon)item).effects.Count > i) {
						effectsList [i].sprite = (((SO_ItemWeapon)item).effects [i].UseEffectDescription) ? ((SO_ItemWeapon)item).effects [i].effectBuff.icon : ((SO_ItemWeapon)item).effects [i].Icon;
					} else if (item is SO_ItemHead && ((SO_ItemHead)item).effects != null && ((SO_ItemHead)item).effects.Count > i) {
						effectsList [i].sprite = (((SO_ItemHead)item).effects [i].UseEffectDescription) ? ((SO_ItemHead)item).effects [i].effectBuff.icon : ((SO_ItemHead)item).effects [i].Icon;
					} else if (item is SO_ItemShield && ((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > i) {
						effectsList [i].sprite = (((SO_ItemShield)item).effects [i].UseEffectDescription) ? ((SO_ItemShield)item).effects [i].effectBuff.icon : ((SO_ItemShield)item).effects [i].Icon;
					} else if (item is SO_ItemBody && ((SO_ItemBody)item).effects != null && ((SO_ItemBody)item).effects.Count > i) {
						effectsList [i].sprite = (((SO_ItemBody)item).effects [i].UseEffectDescription) ? ((SO_ItemBody)item).effects [i].effectBuff.icon : ((SO_ItemBody)item).effects [i].Icon;
					} else {
						effectsList [i].gameObject.SetActive (false);
					}
				}
			
			}

			else if (item is SO_ItemUsable) {
				CountBG.gameObject.SetActive (true);
				CountBG.GetComponentInChildren<Text> ().text = ((SO_ItemUsable)item).count.ToString ();
			}



		} else {
			this.item = null;
			ItemIcon.sprite = null;
			ItemIcon.color = new Color (0.1f, 0.1f, 0.1f, 0);
			CountBG.gameObject.SetActive (false);

			GetItemButton.gameObject.SetActive (true);
			GetItemButton.GetComponentInChildren<Text> ().text = (FileBasedPrefs.GetInt("lang", 0) == 1)? "СЛОЖИТЬ" : "PUT IN";
			GetItemButton.GetComponentInChildren<Text> ().color = ColorEmpty;
			// An empty slot also blanks its saved entry, so LoadItem returns null for it later.
			FileBasedPrefs.SetString ("chest" + index, "");
		}
		locked = false;
	}




	public void SaveItem(SO_Item item, int index){
		
		// Format is path:type:value then effect paths; e.g. a usable with count 3 gives path:u:3,
		// and equipment of quality 2 with two effects gives path:e:2:effA:effB: with a trailing
		// colon. Trash writes path:t: and any other type writes path:x: with no value.
		string itemToWrite = "";

		itemToWrite += item.savingObjectPath;
		itemToWrite += ":";
		itemToWrite += (item is SO_ItemEquip)?"e" :
			(item is SO_ItemUsable)?"u" :
			(item is SO_ItemTrash)?"t" : "x";
		itemToWrite += ":";
		if (item is SO_ItemUsable) {
			itemToWrite += ((SO_ItemUsable)item).count;
		}  else if (item is SO_ItemEquip) {
			itemToWrite += (int)((SO_ItemEquip)item).Quality;
			itemToWrite += ":";
            
            if (item is SO_ItemWeapon){ 
				foreach (ItemEffectWeapon effect in ((SO_ItemWeapon)item).effects) {
					itemToWrite += effect.path;
					itemToWrite += ":";
				}
			} else if (item is SO_ItemHead){ 
				foreach (ItemEffectArmor effect in ((SO_ItemHead)item).effects) {
					itemToWrite += effect.path;
					itemToWrite += ":";
				}
			} else if (item is SO_ItemBody){ 
				foreach (ItemEffectArmor effect in ((SO_ItemBody)item).effects) {
					itemToWrite += effect.path;
					itemToWrite += ":";
				}
			} else if (item is SO_ItemShield){ 
				foreach (ItemEffectArmor effect in ((SO_ItemShield)item).effects) {
					itemToWrite += effect.path;
					itemToWrite += ":";
				}
			} 
		}



		Debug.Log ("s: " + itemToWrite);
		FileBasedPrefs.SetString("chest" + index, itemToWrite);
		Debug.Log ("saved data: " + FileBasedPrefs.GetString("chest" + index));
	}


	public SO_Item LoadItem(int index){
		try {
			Debug.Log ("chest "+ index + " : " + FileBasedPrefs.GetString("chest" + index));
			if (!string.IsNullOrEmpty (FileBasedPrefs.GetString ("chest" + index))) {
				string s = FileBasedPrefs.GetString ("chest" + index);

				Debug.Log ("loaded string: " + s);

				string[] data = s.Split (':');
                // Field 0 is the Resources path; if nothing loads from it, the method falls
                // through to return null.
                if (Resources.Load<SO_Item>(data[0])){
                

                    SO_Item newItem = ItemDrop.ItemCopy(Resources.Load<SO_Item>(data[0]));

				
                    // A negative saved count is ignored, leaving the count that ItemCopy produced;
                    // trash and other types match neither branch and are returned as loaded.
                    if (data[1] == "u" && int.Parse(data[2]) >= 0 && newItem is SO_ItemUsable) {
					    ((SO_ItemUsable)newItem).count = int.Parse(data[2]);
				    } else if (data[1] == "e" && newItem is SO_ItemEquip) {
					    ((SO_ItemEquip)newItem).useRandomQuality = false;
					    ((SO_ItemEquip)newItem).ChangeQuality((Qualities)int.Parse(data[2]), false);

					    // Field 2 holds the quality, and fields 3 onward are effect paths; each
					    // one that loads as an ItemEffect is appended to the list of the matching
					    // equipment type.
					    if (data.Length > 3) {
						    for (int i = 3; i < data.Length; i++) {
							    if (Resources.Load<ItemEffect>(data[i])) {
								    if (newItem is SO_ItemWeapon)
									    ((SO_ItemWeapon)newItem).effects.Add (Resources.Load<ItemEffectWeapon>(data[i]));
								    else if (newItem is SO_ItemBody)
									    ((SO_ItemBody)newItem).effects.Add (Resources.Load<ItemEffectArmor>(data[i]));
								    else if (newItem is SO_ItemHead)
									    ((SO_ItemHead)newItem).effects.Add (Resources.Load<ItemEffectArmor>(data[i]));
								    else if (newItem is SO_ItemShield)
									    ((SO_ItemShield)newItem).effects.Add (Resources.Load<ItemEffectArmor>(data[i]));
							    }	
						    }
					    }
				    }

                    // Every loaded equipment item gets NormalizeEffects after its effects are
                    // added, including items saved without effects.
                    if (newItem is SO_ItemEquip)
                        ((SO_ItemEquip)newItem).NormalizeEffects();
                    return newItem;
                }
			}
		} catch (System.Exception e) {
			// Any parse or load exception is logged, and the slot then reads as empty.
			Debug.Log ("ERROR on loading chest items: " + e);
		}
		return null;
	}

	/// <summary>
	/// buyText decides whether the buy button is visible at all; the slot stays locked until
	/// Initialize runs again.
	/// </summary>
	public void InitializeLocked (bool buyText){
		ItemIcon.sprite = LockSprite;


		ItemIcon.color = new Color (0, 0, 0, 0.6f);
		CountBG.gameObject.SetActive (false);
		GetItemButton.gameObject.SetActive (buyText);
		GetItemButton.GetComponentInChildren<Text> ().text = (FileBasedPrefs.GetInt("lang", 0) == 1)? "КУПИТЬ" : "BUY";
		GetItemButton.GetComponentInChildren<Text> ().color = ColorGet;

		for (int i = 0; i < effectsList.Length; i++) {
			effectsList [i].gameObject.SetActive (false);
		}

		locked = true;
	}

	/// <summary>
	/// Both handlers end the same way: a locked slot shows ChestContainer's buy warning, and an
	/// unlocked one asks ChestContainer to put an item into this index.
	/// </summary>
	public  void BuyNewCell(){
		if (locked) {
			ChestContainer.Instance.ShowBuySlotWarning ();
		} else {
			Btn_PutOrGetItem ();
		}
	}


	public void Btn_PutOrGetItem(){
		if (!locked) {
			ChestContainer.Instance.BtnSlot_PutItem (index);
		} else {
			BuyNewCell ();
		}
	}

	public SO_Item GetItem (){
		return item;
	}

}
