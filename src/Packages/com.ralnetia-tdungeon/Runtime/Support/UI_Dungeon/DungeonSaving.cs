/*
 * Saves and restores one dungeon floor's state as four JSON files under persistentDataPath/data.
 * The regular set is named _data0–_data3 and the static-location set _dataStatic0–_dataStatic3.
 * File 0 holds the Dung record (player stats, equipped items, floor flags, walkable tiles), file 1
 * the scene objects, file 2 the creatures and file 3 the player's inventory. SaveFloor and
 * SaveStaticLocation fill the shared fields dung, DO, DO_mob and inv from the live scene and write
 * them. LoadFloor reads them back and rebuilds a generated map, and LoadObjects must run after it
 * to respawn objects, creatures and equipment from those same fields. The GetEffects overloads and
 * SetOnlyEffects carry equipment quality and effect asset paths across the round trip.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using c;
using static Floor;
using System.Text;
using System;
using System.Collections.Generic;

/// <summary>
/// A MonoBehaviour, so it needs a scene object to host it, while the file-check, delete and effect
/// helpers are static and callable without one.
/// </summary>
public class DungeonSaving : MonoBehaviour
{
	/// <summary>
	/// Resolved lazily from GameManager.Instance, or FindObjectOfType in SaveFloor, the first time
	/// a load or save method runs.
	/// </summary>
	private GameManager GM;
	private GenerationManager Gen;
	/// <summary>
	/// The floor header record, replaced by each save and each successful LoadFloor, then read by
	/// LoadObjects.
	/// </summary>
	public Dung dung;
	/// <summary>
	/// Player inventory entries, filled on save from the player's inventory and on load from file
	/// 3.
	/// </summary>
	public List<DungItem> inv;
	/// <summary>
	/// Saved non-creature scene objects: drops, altars, torches and other SavingObject holders.
	/// </summary>
	private List<DungObject> DO;
	/// <summary>
	/// Saved creatures, including mercenaries; a mob's mercenary flag decides how it is
	/// re-registered on load.
	/// </summary>
	private List<DungMob> DO_mob;

	/// <summary>
	/// True only when all four static files exist, so a partial set counts as no save.
	/// </summary>
	public static bool HaveStaticSave()
	{
		return File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic0" + ".json")) && File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic1" + ".json")) && File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic2" + ".json")) && File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic3" + ".json"));
	}

	/// <summary>
	/// Same all-four rule as HaveStaticSave, applied to the regular _data files.
	/// </summary>
	public static bool HaveSave()
	{
		return File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data0" + ".json")) && File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data1" + ".json")) && File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data2" + ".json")) && File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data3" + ".json"));
	}

	/// <summary>
	/// Reads just the static header without touching the instance fields; File.ReadAllBytes throws
	/// when the file is absent, so callers should check HaveStaticSave first.
	/// </summary>
	public static Dung GetDungFromFile()
	{
		string path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic0" + ".json");
		return (Dung)JsonUtility.FromJson(Encoding.UTF8.GetString(File.ReadAllBytes(path)), typeof(Dung));
	}

	/// <summary>
	/// Picks which file set to read, fills dung, DO, DO_mob and inv, and for a generated location
	/// rebuilds the tile map. For a static location it stops after setting the location, leaving
	/// the scene's own layout in place.
	/// </summary>
	public void LoadFloor()
	{
		string path = "";
		string json = "";
		// The static set wins only in a boss arena and only when all four static files exist;
		// otherwise the regular set is tried.
		if (GameManager.Instance.BossArena && HaveStaticSave())
		{
			path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic0" + ".json");
			json = Encoding.UTF8.GetString(File.ReadAllBytes(path));
			dung = (Dung)JsonUtility.FromJson(json, typeof(Dung));
			Debug.Log("LoadFloor starting... " + path);
			path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic1" + ".json");
			json = Encoding.UTF8.GetString(File.ReadAllBytes(path));
			DO = new List<DungObject>(JsonHelper.FromJson<DungObject>(json));
			path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic2" + ".json");
			json = Encoding.UTF8.GetString(File.ReadAllBytes(path));
			DO_mob = new List<DungMob>(JsonHelper.FromJson<DungMob>(json));
			path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic3" + ".json");
			json = Encoding.UTF8.GetString(File.ReadAllBytes(path));
			inv = new List<DungItem>(JsonHelper.FromJson<DungItem>(json));
		}
		else if (HaveSave())
		{
			path = Path.Combine(Application.persistentDataPath + "/data/", "_data0" + ".json");
			json = Encoding.UTF8.GetString(File.ReadAllBytes(path));
			dung = (Dung)JsonUtility.FromJson(json, typeof(Dung));
			Debug.Log("LoadFloor starting... " + path);
			path = Path.Combine(Application.persistentDataPath + "/data/", "_data1" + ".json");
			json = Encoding.UTF8.GetString(File.ReadAllBytes(path));
			DO = new List<DungObject>(JsonHelper.FromJson<DungObject>(json));
			path = Path.Combine(Application.persistentDataPath + "/data/", "_data2" + ".json");
			json = Encoding.UTF8.GetString(File.ReadAllBytes(path));
			DO_mob = new List<DungMob>(JsonHelper.FromJson<DungMob>(json));
			path = Path.Combine(Application.persistentDataPath + "/data/", "_data3" + ".json");
			json = Encoding.UTF8.GetString(File.ReadAllBytes(path));
			inv = new List<DungItem>(JsonHelper.FromJson<DungItem>(json));
		}
		else
		{
			// With no complete set, the fields keep whatever they held before, so LoadObjects
			// should not follow this path.
			Debug.LogWarning("I DONT SEE SAVES");
			return;
		}
		if (!GM)
		{
			GM = GameManager.Instance;
		}
		if (!Gen)
		{
			Gen = GenerationManager.Instance;
		}
		// location and locationGen are stored as ints in Dung and cast back to their enums here
		// and at the map type below.
		GM.location = (Locations)dung.location;
		// Only seeds prevLocation when the preference is blank, so an existing value is never
		// overwritten by the save.
		if (string.IsNullOrWhiteSpace(PlayerPrefs.GetString("prevLocation")) && !string.IsNullOrWhiteSpace(dung.locationName))
		{
			PlayerPrefs.SetString("prevLocation", dung.locationName);
		}
		if (!dung.staticLocation)
		{
			Gen.mapType = ((global::c.MapTypes)dung.locationGen);
			// A fresh Floor of the saved size; only the coordinates listed in dung.floor are then
			// set to floor tiles.
			Gen.GEN.floor = new Floor(dung.floorSize.x, dung.floorSize.y);
			Gen.GEN.sizeX = Gen.GEN.floor.GetWidth();
			Gen.GEN.sizeY = Gen.GEN.floor.GetHeight();
			// Prefers the grid held by GameManager and falls back to searching the scene for a
			// WorldGrid.
			if (GameManager.Instance.WG)
			{
				GameManager.Instance.WG.InitGrid(Gen.GEN.sizeX, Gen.GEN.sizeY);
			}
			else
			{
				FindObjectOfType<WorldGrid>().InitGrid(Gen.GEN.sizeX, Gen.GEN.sizeY);
			}
			{
				// Example: a saved list [(2,3),(2,4)] marks exactly those two cells as floor
				// before NormalizeMap runs.
				foreach (Vector2Int tiles in dung.floor)
				{
					Gen.GEN.floor.SetTile(tiles.x, tiles.y, TileTypes.floor);
				}
				// Normalising, building the floor and then decorating must follow all SetTile
				// calls, since they work from the completed tile layout.
				Gen.GEN.floor.NormalizeMap();
				Gen.GEN.BuildFloor(Gen.GEN.floor);
				Gen.GEN.BuildDecorations();
				return;
			}
		}
	}

	/// <summary>
	/// Applies the state LoadFloor read: player transform and stats, equipment, scene objects,
	/// creatures, floor flags and inventory. It depends on dung, DO, DO_mob and inv having been
	/// filled by a LoadFloor that found a save.
	/// </summary>
	public void LoadObjects()
	{
		if (!GM)
		{
			GM = GameManager.Instance;
		}
		// Registers the scene's PlayerController Character as the local player when none is
		// registered yet; every later Player_Mine call relies on this.
		if (!GM.Player_Mine())
		{
			GM.Player_Add(FindObjectOfType<PlayerController>().GetComponent<Character>());
		}
		Debug.Log("LoadObjects starting...");
		GM.Player_Mine().transform.position = dung.position;
		GM.Player_Mine().transform.rotation = dung.rotation;
		// FullHP is cleared before HP_cur is assigned below, for both full and clear-only loads.
		GM.Player_Mine().FullHP = false;
		// A clear-only save (fullSaving false) restores position and rotation only, and drops
		// mercenaries and the pet flag.
		if (dung.fullSaving)
		{
			GM.Player_Mine().checkPet = dung.petAlive;
			GM.Player_Mine().HP_cur = dung.hp_cur;
			GM.Player_Mine().ST_cur = dung.mp_cur;
			GM.Player_Mine().xp_cur = dung.xp_cur;
			GM.Player_Mine().inv_mod = dung.inv_mod;
			// The saved cleared-floor count is set directly, while the score goes through AddScore
			// at ten times the stored value, e.g. a stored 7 adds 70.
			GM.Player_Mine().ctrl.ClearedFloorsSet(dung.deep);
			GM.Player_Mine().ctrl.AddScore(dung.score*10);
			GM.Player_Mine().killedMobs = dung.killedMobs;
			string path;
			// An empty path marks an empty slot. Each slot loads by full path first, then by the
			// last path segment, and equips a copy made by Copy rather than the loaded asset.
			if (!string.IsNullOrEmpty(dung.head.path))
			{
				path = dung.head.path;
				SO_ItemHead headItem = Resources.Load<SO_ItemHead>(path);
				if (headItem == null)
				{
					string[] array = path.Split('/');
					// Fallback lookup by the last segment, e.g. "A/B/C" tries "C".
					headItem = SO_ItemHead.Copy(Resources.Load<SO_ItemHead>(array[array.Length - 1]), null);
				}
				else
				{
					headItem = SO_ItemHead.Copy(Resources.Load<SO_ItemHead>(path), null);
				}
				// Restores saved quality and effects on the copy before it is equipped, so
				// equipping sees the final stats.
				GetEffects(headItem, dung.head);
				GM.Inventory.EquipItem(headItem);
			}
			if (!string.IsNullOrEmpty(dung.body.path))
			{
				path = dung.body.path;
				SO_ItemBody bodyItem = Resources.Load<SO_ItemBody>(path);
				if (bodyItem == null)
				{
					string[] array = path.Split('/');
					bodyItem = SO_ItemBody.Copy(Resources.Load<SO_ItemBody>(array[array.Length - 1]), null);
				}
				else
				{
					bodyItem = SO_ItemBody.Copy(Resources.Load<SO_ItemBody>(path), null);
				}
				GetEffects(bodyItem, dung.body);
				GM.Inventory.EquipItem(bodyItem);
			}
			if (!string.IsNullOrEmpty(dung.weapon.path))
			{
				path = dung.weapon.path;
				SO_ItemWeapon weaponItem = Resources.Load<SO_ItemWeapon>(path);
				if (weaponItem == null)
				{
					string[] array = path.Split('/');
					weaponItem = SO_ItemWeapon.Copy(Resources.Load<SO_ItemWeapon>(array[array.Length - 1]), null);
				}
				else
				{
					weaponItem = SO_ItemWeapon.Copy(Resources.Load<SO_ItemWeapon>(path), null);
				}
				GetEffects(weaponItem, dung.weapon);
				GM.Inventory.EquipItem(weaponItem);
			}
			if (!string.IsNullOrEmpty(dung.shieldWeapon.path))
			{
				path = dung.shieldWeapon.path;
				SO_ItemWeapon shieldWeaponItem = Resources.Load<SO_ItemWeapon>(path);
				if (shieldWeaponItem == null)
				{
					string[] array = path.Split('/');
					shieldWeaponItem = SO_ItemWeapon.Copy(Resources.Load<SO_ItemWeapon>(array[array.Length - 1]), null);
				}
				else
				{
					shieldWeaponItem = SO_ItemWeapon.Copy(Resources.Load<SO_ItemWeapon>(path), null);
				}
				GetEffects(shieldWeaponItem, dung.shieldWeapon);
				GM.Inventory.EquipItem(shieldWeaponItem);
			}
			if (!string.IsNullOrEmpty(dung.shield.path))
			{
				path = dung.shield.path;
				SO_ItemShield shieldItem = Resources.Load<SO_ItemShield>(path);
				if (shieldItem == null)
				{
					string[] array = path.Split('/');
					shieldItem = SO_ItemShield.Copy(Resources.Load<SO_ItemShield>(array[array.Length - 1]), null);
				}
				else
				{
					shieldItem = SO_ItemShield.Copy(Resources.Load<SO_ItemShield>(path), null);
				}
				GetEffects(shieldItem, dung.shield);
				GM.Inventory.EquipItem(shieldItem);
			}
			// The three artifact slots skip GetEffects, matching the save side, which stores
			// artifacts without effects or quality.
			if (!string.IsNullOrEmpty(dung.art1.path))
			{
				path = dung.art1.path;
				SO_ItemTrash artifact1 = Resources.Load<SO_ItemTrash>(path);
				if (artifact1 == null)
				{
					string[] array = path.Split('/');
					artifact1 = SO_ItemTrash.Copy(Resources.Load<SO_ItemTrash>(array[array.Length - 1]), null);
				}
				else
				{
					artifact1 = SO_ItemTrash.Copy(Resources.Load<SO_ItemTrash>(path), null);
				}
				// Assigns the slot field and also calls EquipArtifact, for each of Art1 to Art3.
				GM.Player_Mine().Art1 = artifact1;
				GM.Player_Mine().EquipArtifact(artifact1);
			}
			if (!string.IsNullOrEmpty(dung.art2.path))
			{
				path = dung.art2.path;
				SO_ItemTrash artifact2 = Resources.Load<SO_ItemTrash>(path);
				if (artifact2 == null)
				{
					string[] array = path.Split('/');
					artifact2 = SO_ItemTrash.Copy(Resources.Load<SO_ItemTrash>(array[array.Length - 1]), null);
				}
				else
				{
					artifact2 = SO_ItemTrash.Copy(Resources.Load<SO_ItemTrash>(path), null);
				}
				GM.Player_Mine().Art2 = artifact2;
				GM.Player_Mine().EquipArtifact(artifact2);
			}
			if (!string.IsNullOrEmpty(dung.art3.path))
			{
				path = dung.art3.path;
				SO_ItemTrash artifact3 = Resources.Load<SO_ItemTrash>(path);
				if (artifact3 == null)
				{
					string[] array = path.Split('/');
					artifact3 = SO_ItemTrash.Copy(Resources.Load<SO_ItemTrash>(array[array.Length - 1]), null);
				}
				else
				{
					artifact3 = SO_ItemTrash.Copy(Resources.Load<SO_ItemTrash>(path), null);
				}
				GM.Player_Mine().Art3 = artifact3;
				GM.Player_Mine().EquipArtifact(artifact3);
			}
		}
		else
		{
			GM.Player_Mine().checkPet = false;
		}
		// On a generated floor the scene's current SavingObjects are destroyed so the saved set
		// replaces them without duplicates. Mercenaries are kept, and static locations keep their
		// scene objects.
		if (!dung.staticLocation)
		{
			SavingObject[] savingObjects = FindObjectsOfType<SavingObject>();
			foreach (SavingObject savingObject in savingObjects)
			{
				if (!savingObject.GetComponent<MercenaryController>())
				{
					Destroy(savingObject.gameObject);
				}
			}
		}
		// Each object loads inside its own try, so one missing prefab or component is logged and
		// skipped without stopping the rest.
		foreach (DungObject item in DO)
		{
			try
			{
				// Drops are rebuilt from the item asset: the prefab comes from CreateDrop, and the
				// sprite is set to the item's Icon.
				if (item.drop)
				{
					GameObject dropObject = Instantiate(ResourcesLoad_Item(item.path).CreateDrop(), item.position, item.rotation);
					dropObject.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesLoad_Item(item.path).Icon;
					if (dropObject.GetComponent<ItemDrop>().item is SO_ItemEquip)
					{
						GetEffects((SO_ItemEquip)dropObject.GetComponent<ItemDrop>().item, item.dropItem);
					}
					// Every branch that restores an ItemDrop sets wasLoaded to true.
					dropObject.GetComponent<ItemDrop>().wasLoaded = true;
				}
				else if (!item.activeAltar)
				{
					// activeAltar false covers a used altar or an inactive torch, the two cases
					// where the save wrote that flag from component state.
					GameObject inactiveObject = Instantiate(ResourcesLoad(item.path), item.position, item.rotation);
					if (inactiveObject.GetComponent<UO_Altar>())
					{
						inactiveObject.GetComponent<UO_Altar>().DisableIUO();
					}
					else if (inactiveObject.GetComponent<UO_Torch>())
					{
						// manualLoaded is set before Initialize, and Initialize receives the saved
						// flag, which is false on this branch.
						inactiveObject.GetComponent<UO_Torch>().manualLoaded = true;
						inactiveObject.GetComponent<UO_Torch>().Initialize(item.activeAltar);
					}
				}
				else
				{
					// activeAltar true: an unused altar, an active torch or any other saved object
					// takes this branch.
					GameObject loadedObject = Instantiate(ResourcesLoad(item.path), item.position, item.rotation);
					if (loadedObject.GetComponent<ItemDrop>())
					{
						loadedObject.GetComponent<ItemDrop>().wasLoaded = true;
					}
					else if (loadedObject.GetComponent<UO_Torch>())
					{
						loadedObject.GetComponent<UO_Torch>().manualLoaded = true;
						loadedObject.GetComponent<UO_Torch>().Initialize(item.activeAltar);
					}
					else if (item.wallAsParent && GenerationManager.Instance && GenerationManager.Instance.GEN && GenerationManager.Instance.GEN.HasObjectsOnWallCache)
					{
						// The object is re-registered in the wall cache at the cell behind it,
						// using the same rotation-to-offset mapping as the save side; the two
						// mappings must stay identical.
						Vector2 position = item.position;
						Quaternion quaternion = item.rotation;
						// eulerAngles.z is normalised to [0,360), so the rounded angle is 0 to
						// 360; 0 and 360 fall to the default case.
						int angle = Mathf.RoundToInt(quaternion.eulerAngles.z);
						switch (angle)
						{
						case 90:
						case -270:
							position.y -= 1f;
							break;
						case 180:
						case -180:
							position.x += 1f;
							break;
						case 270:
						case -90:
							position.y += 1f;
							break;
						default:
							position.x -= 1f;
							break;
						}
						// The float position is truncated toward zero, e.g. (3.6, 5.2) at 90°
						// becomes (3.6, 4.2), then cell (3, 4).
						GenerationManager.Instance.GEN.TryAddObjectToPosCache(new Vector2Int((int)position.x, (int)position.y), loadedObject);
					}
				}
			}
			catch (Exception ex)
			{
				Debug.Log("ERROR: loading of drop - " + ex);
			}
		}
		// The stairs are found by the "Stairs" tag; the portal button and direction arrow are
		// restored only when such an object exists.
		if (GameManager.Instance)
		{
			GenerationManager.Instance.GEN.stairsOnThisFloor = GameObject.FindGameObjectWithTag("Stairs");
			GameManager.Instance.floorWasCleared = dung.wasCleared;
			GameManager.Instance.HealButton.SetActive(dung.healingAvailable);
			if (GenerationManager.Instance.GEN.stairsOnThisFloor)
			{
				GameManager.Instance.PortalButton.SetActive(dung.teleportAvailable);
				if (dung.wasCleared)
				{
					GameManager.Instance.CreateDirArrow();
				}
			}
		}
		// Mobs are instantiated from their saved prefab path, then given level, position and
		// rotation before Init, and their HP after Init.
		foreach (DungMob mob in DO_mob)
		{
			try
			{
				// In a clear-only load, mercenaries are skipped while ordinary mobs are still
				// respawned.
				if (!dung.fullSaving && mob.mercenary)
				{
					continue;
				}
				GameObject mobObject = Instantiate(ResourcesLoad(mob.path));
				mobObject.transform.position = mob.position;
				mobObject.transform.rotation = mob.rotation;
				mobObject.GetComponent<Creature>().lvl = mob.lvl;
				// FullHP is cleared before Init, and saved HP is applied only after Init, so
				// initialisation does not override it.
				mobObject.GetComponent<Creature>().FullHP = false;
				mobObject.GetComponent<Creature>().Init();
				mobObject.GetComponent<Creature>().SetHP_afterLoad(mob.hp_cur);
				// Mercenaries are attached through MercenaryController, while every other mob is
				// registered with GameManager through AddMob.
				if (mob.mercenary)
				{
					MercenaryController.SetAsMercenary(mobObject.GetComponent<Creature>());
				}
				else
				{
					GM.AddMob(mobObject.GetComponent<AIController>());
				}
			}
			catch (Exception ex)
			{
				Debug.Log("ERROR: loading of mobs - [" + mob.path + "]: " + ex);
			}
		}
		// A stored maxMobs of 0 leaves the current mobsCount as it is.
		if (dung.maxMobs > 0)
		{
			GameManager.Instance.mobsCount = dung.maxMobs;
		}
		// With a mob count of 0, the player is healed to HP_max.
		if (GM.mobsCount == 0)
		{
			if (GM.Player_Mine().HP_cur < GM.Player_Mine().HP_max)
			{
				GM.Player_Mine().HP_cur = GM.Player_Mine().HP_max;
			}
		}
		// Inventory is rebuilt only for full saves; entries whose item path no longer loads are
		// skipped.
		if (dung.fullSaving)
		{
			foreach (DungItem v in inv)
			{
				if (ResourcesLoad_Item(v.path))
				{
					// Adds v.count separate copies, e.g. count 3 makes three AddItem calls; a
					// count of 0 or less adds nothing.
					for (int n = v.count; n >= 1; n--)
					{
						// ItemCopy gives each added entry its own instance before effects are
						// applied, rather than the loaded asset.
						SO_Item itemCopy = ItemDrop.ItemCopy(ResourcesLoad_Item(v.path));
						if (itemCopy is SO_ItemEquip)
						{
							GetEffects((SO_ItemEquip)itemCopy, v);
						}
						GM.Player_Mine().AddItem(itemCopy, null, false);
					}
				}
			}
		}
		Debug.Log("LoadObjects finished");
	}

	/// <summary>
	/// Loads a prefab by its full Resources path, then by its last segment, and returns null when
	/// both fail.
	/// </summary>
	public GameObject ResourcesLoad(string path)
	{
		GameObject loaded = Resources.Load<GameObject>(path);
		if (loaded == null)
		{
			string[] array = path.Split('/');
			loaded = Resources.Load<GameObject>(array[array.Length - 1]);
		}
		return loaded;
	}

	/// <summary>
	/// Same two-step lookup as ResourcesLoad, for SO_Item assets.
	/// </summary>
	public SO_Item ResourcesLoad_Item(string path)
	{
		SO_Item loadedItem = Resources.Load<SO_Item>(path);
		if (loadedItem == null)
		{
			string[] array = path.Split('/');
			loadedItem = Resources.Load<SO_Item>(array[array.Length - 1]);
		}
		return loadedItem;
	}

	/// <summary>
	/// Writes the _dataStatic set. It always marks the save as full and static, records the active
	/// scene under FileBasedPrefs "loc", and stores no tile list.
	/// </summary>
	public void SaveStaticLocation()
	{
		if (!GM)
		{
			GM = GameManager.Instance;
		}
		if (!Gen)
		{
			Gen = GenerationManager.Instance;
		}
		if (!GM.Player_Mine())
		{
			GM.Player_Add(FindObjectOfType<PlayerController>().GetComponent<Character>());
		}
		FileBasedPrefs.SetString("loc", SceneManager.GetActiveScene().name);
		// A new Dung each time, so nothing from a previous save or load carries over.
		dung = new Dung();
		dung.location = (int)GM.location;
		dung.locationGen = (int)Gen.mapType;
		dung.locationName = PlayerPrefs.GetString("prevLocation");
		dung.hp_cur = (int)GM.Player_Mine().HP_cur;
		// The HP is truncated to int, and 0 is raised to 1, e.g. 0.7 becomes 0 and then 1, so the
		// save never holds a zero HP.
		if (dung.hp_cur == 0)
		{
			dung.hp_cur = 1;
		}
		dung.mp_cur = (int)GM.Player_Mine().ST_cur;
		dung.xp_cur = (int)GM.Player_Mine().xp_cur;
		dung.position = GM.Player_Mine().transform.position;
		dung.rotation = GM.Player_Mine().transform.rotation;
		dung.inv_mod = GM.Player_Mine().inv_mod;
		dung.petAlive = GM.Player_Mine().ctrl.HasOwnPet();
		dung.fullSaving = true;
		dung.staticLocation = true;
		if (GameManager.Instance)
		{
			dung.wasCleared = GameManager.Instance.floorWasCleared;
			dung.healingAvailable = GameManager.Instance.HealButton.activeInHierarchy;
			dung.teleportAvailable = GameManager.Instance.PortalButton.activeInHierarchy;
			dung.maxMobs = GameManager.Instance.mobsCount;
		}
		// Stores the raw score; LoadObjects passes ten times this value to AddScore.
		dung.deep = GM.Player_Mine().ctrl.GetClearedFloorsCount();
		dung.score = GM.Player_Mine().ctrl.GetScore();
		dung.killedMobs = GM.Player_Mine().killedMobs;
		inv = new List<DungItem>();
		// Every SavingObject in the scene is collected; inactive ones, by flag or hierarchy, are
		// skipped below.
		SavingObject[] array = FindObjectsOfType<SavingObject>();
		DO = new List<DungObject>();
		DO.Clear();
		DO_mob = new List<DungMob>();
		DO_mob.Clear();
		foreach (SavingObject savingObject in array)
		{
			if (!savingObject.active || !savingObject.gameObject.activeInHierarchy)
			{
				continue;
			}
			// Component checks run in a fixed order: Creature, then ItemDrop with an item, then
			// UO_Altar, then UO_Torch, then anything else. An object matching several is saved
			// only under the first.
			if (savingObject.GetComponent<Creature>())
			{
				DO_mob.Add(new DungMob(savingObject.transform, savingObject.path, savingObject.GetComponent<Creature>().lvl, savingObject.GetComponent<Creature>().HP_cur, savingObject.GetComponent<MercenaryController>()));
			}
			else if (savingObject.GetComponent<ItemDrop>() && savingObject.GetComponent<ItemDrop>().item)
			{
				// A drop is stored by its item's path, with a usable item's count or 1, its effect
				// paths, and an equip item's quality or 0.
				DO.Add(new DungObject(savingObject.transform, new DungItem(savingObject.GetComponent<ItemDrop>().item.savingObjectPath, savingObject.GetComponent<ItemDrop>().item is SO_ItemUsable ? ((SO_ItemUsable)savingObject.GetComponent<ItemDrop>().item).count : 1, GetEffects(savingObject.GetComponent<ItemDrop>().item), savingObject.GetComponent<ItemDrop>().item is SO_ItemEquip ? ((int)((SO_ItemEquip)savingObject.GetComponent<ItemDrop>().item).Quality) : 0)));
			}
			else if (savingObject.GetComponent<UO_Altar>())
			{
				// For altars activeAltar holds "not used", while for torches it holds the torch's
				// active state.
				DO.Add(new DungObject(savingObject.transform, savingObject.path)
				{
					activeAltar = !savingObject.GetComponent<UO_Altar>().used
				});
			}
			else if (savingObject.GetComponent<UO_Torch>())
			{
				DO.Add(new DungObject(savingObject.transform, savingObject.path)
				{
					activeAltar = savingObject.GetComponent<UO_Torch>().active
				});
			}
			else
			{
				// A generic object is flagged wallAsParent only if the wall cache at the cell
				// behind it already lists this exact GameObject.
				DungObject dungObject = new DungObject(savingObject.transform, savingObject.path);
				if (GenerationManager.Instance && GenerationManager.Instance.GEN && GenerationManager.Instance.GEN.HasObjectsOnWallCache)
				{
					Vector2 position = savingObject.transform.position;
					Quaternion quaternion = savingObject.transform.rotation;
					// 90 shifts y down, 180 shifts x up, 270 shifts y up, and any other angle
					// shifts x down by one.
					int angle = Mathf.RoundToInt(quaternion.eulerAngles.z);
					switch (angle)
					{
					case 90:
					case -270:
						position.y -= 1f;
						break;
					case 180:
					case -180:
						position.x += 1f;
						break;
					case 270:
					case -90:
						position.y += 1f;
						break;
					default:
						position.x -= 1f;
						break;
					}
					List<GameObject> objectsOnWallCache = GenerationManager.Instance.GEN.GetObjectsOnWallCache(new Vector2Int((int)position.x, (int)position.y));
					if (objectsOnWallCache != null && objectsOnWallCache.Contains(savingObject.gameObject))
					{
						dungObject.wallAsParent = true;
					}
				}
				DO.Add(dungObject);
			}
		}
		// Inventory entries that are null or have no savingObjectPath are left out of the save.
		foreach (SO_Item item in GM.Player_Mine().inventory)
		{
			if (item != null && !string.IsNullOrEmpty(item.savingObjectPath))
			{
				inv.Add(new DungItem(item.savingObjectPath, (item is SO_ItemUsable) ? ((SO_ItemUsable)item).count : 1, GetEffects(item), (item is SO_ItemEquip) ? ((int)((SO_ItemEquip)item).Quality) : 0));
			}
		}
		DungItem head;
		if (GM.Player_Mine().Head)
		{
			// Each equipment slot is stored as null when empty; otherwise it gets count 1, its
			// effect paths and its quality.
			head = new DungItem(GM.Player_Mine().Head.savingObjectPath, 1, GetEffects(GM.Player_Mine().Head), (int)GM.Player_Mine().Head.Quality);
		}
		else
		{
			head = null;
		}
		dung.head = head;
		DungItem body;
		if (GM.Player_Mine().Body)
		{
			string savingObjectPath = GM.Player_Mine().Body.savingObjectPath;
			Qualities quality = GM.Player_Mine().Body.Quality;
			SO_ItemBody bodyItem = GM.Player_Mine().Body;
			body = new DungItem(savingObjectPath, 1, GetEffects((SO_Item)bodyItem), (int)quality);
		}
		else
		{
			body = null;
		}
		dung.body = body;
		DungItem weapon;
		if (GM.Player_Mine().Weapon)
		{
			weapon = new DungItem(GM.Player_Mine().Weapon.savingObjectPath, 1, GetEffects(GM.Player_Mine().Weapon), (int)GM.Player_Mine().Weapon.Quality);
		}
		else
		{
			weapon = null;
		}
		dung.weapon = weapon;
		DungItem shieldWeapon;
		if (GM.Player_Mine().ShieldWeapon)
		{
			shieldWeapon = new DungItem(GM.Player_Mine().ShieldWeapon.savingObjectPath, 1, GetEffects(GM.Player_Mine().ShieldWeapon), (int)GM.Player_Mine().ShieldWeapon.Quality);
		}
		else
		{
			shieldWeapon = null;
		}
		dung.shieldWeapon = shieldWeapon;
		DungItem shield;
		if (GM.Player_Mine().Shield)
		{
			shield = new DungItem(GM.Player_Mine().Shield.savingObjectPath, 1, GetEffects(GM.Player_Mine().Shield), (int)GM.Player_Mine().Shield.Quality);
		}
		else
		{
			shield = null;
		}
		dung.shield = shield;
		DungItem art;
		if (GM.Player_Mine().Art1)
		{
			// Artifacts use the three-argument DungItem constructor, without quality, and with
			// null effects.
			art = new DungItem(GM.Player_Mine().Art1.savingObjectPath, 1, null);
		}
		else
		{
			art = null;
		}
		dung.art1 = art;
		DungItem art2;
		if (GM.Player_Mine().Art2)
		{
			art2 = new DungItem(GM.Player_Mine().Art2.savingObjectPath, 1, null);
		}
		else
		{
			art2 = null;
		}
		dung.art2 = art2;
		DungItem art3;
		if (GM.Player_Mine().Art3)
		{
			art3 = new DungItem(GM.Player_Mine().Art3.savingObjectPath, 1, null);
		}
		else
		{
			art3 = null;
		}
		dung.art3 = art3;
		// json2 (inventory) and json3 (mobs) are written to files 3 and 2 respectively, matching
		// what LoadFloor reads.
		string json = JsonHelper.ToJson(DO.ToArray());
		string json2 = JsonHelper.ToJson(inv.ToArray());
		string json3 = JsonHelper.ToJson(DO_mob.ToArray());
		string json4 = JsonUtility.ToJson(dung);
		// The data directory is created if missing before the first write.
		string path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic1" + ".json");
		if (!Directory.Exists(Application.persistentDataPath + "/data/"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/data/");
		}
		File.WriteAllBytes(path, Encoding.UTF8.GetBytes(json));
		path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic2" + ".json");
		File.WriteAllBytes(path, Encoding.UTF8.GetBytes(json3));
		path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic3" + ".json");
		File.WriteAllBytes(path, Encoding.UTF8.GetBytes(json2));
		// The header file is written last, so on a first save HaveStaticSave turns true only once
		// all four files exist.
		path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic0" + ".json");
		File.WriteAllBytes(path, Encoding.UTF8.GetBytes(json4));
		Debug.Log("Path: " + path);
	}

	/// <summary>
	/// Writes the _data set from the live scene. Unlike the static save, it records the scene name,
	/// takes fullSaving from doClearOnly and the static flag from LobbyManager, and stores the
	/// floor tile list.
	/// </summary>
	public void SaveFloor(bool doClearOnly)
	{
		if (!GM)
		{
			GM = FindObjectOfType<GameManager>();
		}
		if (!Gen)
		{
			Gen = FindObjectOfType<GenerationManager>();
		}
		if (!GM.Player_Mine())
		{
			GM.Player_Add(FindObjectOfType<PlayerController>().GetComponent<Character>());
		}
		dung = new Dung();
		dung.location = (int)GM.location;
		dung.locationGen = (int)Gen.mapType;
		dung.locationName = PlayerPrefs.GetString("prevLocation");
		dung.sceneName = SceneManager.GetActiveScene().name;
		dung.hp_cur = (int)GM.Player_Mine().HP_cur;
		if (dung.hp_cur == 0)
		{
			dung.hp_cur = 1;
		}
		dung.mp_cur = (int)GM.Player_Mine().ST_cur;
		dung.xp_cur = (int)GM.Player_Mine().xp_cur;
		dung.position = GM.Player_Mine().transform.position;
		dung.rotation = GM.Player_Mine().transform.rotation;
		dung.inv_mod = GM.Player_Mine().inv_mod;
		dung.petAlive = GM.Player_Mine().ctrl.HasOwnPet();
		// doClearOnly true saves a clear-only record, which LoadObjects restores without stats,
		// equipment, inventory or mercenaries.
		dung.fullSaving = !doClearOnly;
		dung.staticLocation = LobbyManager.CheckStaticLocation();
		if (GameManager.Instance)
		{
			dung.wasCleared = GameManager.Instance.floorWasCleared;
			dung.healingAvailable = GameManager.Instance.HealButton.activeInHierarchy;
			dung.teleportAvailable = GameManager.Instance.PortalButton.activeInHierarchy;
			dung.maxMobs = GameManager.Instance.mobsCount;
		}
		dung.deep = GM.Player_Mine().ctrl.GetClearedFloorsCount();
		dung.score = GM.Player_Mine().ctrl.GetScore();
		dung.killedMobs = GM.Player_Mine().killedMobs;
		// Scans every cell of the generator's floor and keeps only floor tiles, e.g. a 2×2 map
		// with one floor cell at (1,0) stores [(1,0)] and size (2,2).
		if (Gen)
		{
			dung.floor = new List<Vector2Int>();
			dung.floorSize.x = Gen.GEN.sizeX;
			dung.floorSize.y = Gen.GEN.sizeY;
			for (int i = 0; i < dung.floorSize.x; i++)
			{
				for (int j = 0; j < dung.floorSize.y; j++)
				{
					if (Gen.GEN.floor.GetTile(i, j) == TileTypes.floor)
					{
						dung.floor.Add(new Vector2Int(i, j));
					}
				}
			}
		}
		inv = new List<DungItem>();
		SavingObject[] savingObjects = FindObjectsOfType<SavingObject>();
		DO = new List<DungObject>();
		DO.Clear();
		DO_mob = new List<DungMob>();
		DO_mob.Clear();
		// Object classification here is the same as in SaveStaticLocation, including the
		// wall-cache check, and both must stay aligned with LoadObjects.
		foreach (SavingObject savingObject in savingObjects)
		{
			if (!savingObject.active || !savingObject.gameObject.activeInHierarchy)
			{
				continue;
			}
			if (savingObject.GetComponent<Creature>())
			{
				DO_mob.Add(new DungMob(savingObject.transform, savingObject.path, savingObject.GetComponent<Creature>().lvl, savingObject.GetComponent<Creature>().HP_cur, savingObject.GetComponent<MercenaryController>()));
			}
			else if (savingObject.GetComponent<ItemDrop>() && savingObject.GetComponent<ItemDrop>().item)
			{
				DO.Add(new DungObject(savingObject.transform, new DungItem(savingObject.GetComponent<ItemDrop>().item.savingObjectPath, savingObject.GetComponent<ItemDrop>().item is SO_ItemUsable ? ((SO_ItemUsable)savingObject.GetComponent<ItemDrop>().item).count : 1, GetEffects(savingObject.GetComponent<ItemDrop>().item), savingObject.GetComponent<ItemDrop>().item is SO_ItemEquip ? ((int)((SO_ItemEquip)savingObject.GetComponent<ItemDrop>().item).Quality) : 0)));
			}
			else if (savingObject.GetComponent<UO_Altar>())
			{
				DO.Add(new DungObject(savingObject.transform, savingObject.path)
				{
					activeAltar = !savingObject.GetComponent<UO_Altar>().used
				});
			}
			else if (savingObject.GetComponent<UO_Torch>())
			{
				DO.Add(new DungObject(savingObject.transform, savingObject.path)
				{
					activeAltar = savingObject.GetComponent<UO_Torch>().active
				});
			}
			else
			{
				DungObject dungObject = new DungObject(savingObject.transform, savingObject.path);
				if (GenerationManager.Instance && GenerationManager.Instance.GEN && GenerationManager.Instance.GEN.HasObjectsOnWallCache)
				{
					Vector2 position = savingObject.transform.position;
					Quaternion quaternion = savingObject.transform.rotation;
					int angle = Mathf.RoundToInt(quaternion.eulerAngles.z);
					switch (angle)
					{
					case 90:
					case -270:
						position.y -= 1f;
						break;
					case 180:
					case -180:
						position.x += 1f;
						break;
					case 270:
					case -90:
						position.y += 1f;
						break;
					default:
						position.x -= 1f;
						break;
					}
					List<GameObject> objectsOnWallCache = GenerationManager.Instance.GEN.GetObjectsOnWallCache(new Vector2Int((int)position.x, (int)position.y));
					if (objectsOnWallCache != null && objectsOnWallCache.Contains(savingObject.gameObject))
					{
						dungObject.wallAsParent = true;
					}
				}
				DO.Add(dungObject);
			}
		}
		foreach (SO_Item item in GM.Player_Mine().inventory)
		{
			if (item != null && !string.IsNullOrEmpty(item.savingObjectPath))
			{
				inv.Add(new DungItem(item.savingObjectPath, (item is SO_ItemUsable) ? ((SO_ItemUsable)item).count : 1, GetEffects(item), (item is SO_ItemEquip) ? ((int)((SO_ItemEquip)item).Quality) : 0));
			}
		}
		DungItem head;
		if (GM.Player_Mine().Head)
		{
			head = new DungItem(GM.Player_Mine().Head.savingObjectPath, 1, GetEffects(GM.Player_Mine().Head), (int)GM.Player_Mine().Head.Quality);
		}
		else
		{
			head = null;
		}
		dung.head = head;
		DungItem body;
		if (GM.Player_Mine().Body)
		{
			string savingObjectPath = GM.Player_Mine().Body.savingObjectPath;
			Qualities quality = GM.Player_Mine().Body.Quality;
			SO_ItemBody bodyItem = GM.Player_Mine().Body;
			body = new DungItem(savingObjectPath, 1, GetEffects((SO_Item)bodyItem), (int)quality);
		}
		else
		{
			body = null;
		}
		dung.body = body;
		DungItem weapon;
		if (GM.Player_Mine().Weapon)
		{
			weapon = new DungItem(GM.Player_Mine().Weapon.savingObjectPath, 1, GetEffects(GM.Player_Mine().Weapon), (int)GM.Player_Mine().Weapon.Quality);
		}
		else
		{
			weapon = null;
		}
		dung.weapon = weapon;
		DungItem shieldWeapon;
		if (GM.Player_Mine().ShieldWeapon)
		{
			shieldWeapon = new DungItem(GM.Player_Mine().ShieldWeapon.savingObjectPath, 1, GetEffects(GM.Player_Mine().ShieldWeapon), (int)GM.Player_Mine().ShieldWeapon.Quality);
		}
		else
		{
			shieldWeapon = null;
		}
		dung.shieldWeapon = shieldWeapon;
		DungItem shield;
		if (GM.Player_Mine().Shield)
		{
			shield = new DungItem(GM.Player_Mine().Shield.savingObjectPath, 1, GetEffects(GM.Player_Mine().Shield), (int)GM.Player_Mine().Shield.Quality);
		}
		else
		{
			shield = null;
		}
		dung.shield = shield;
		DungItem art;
		if (GM.Player_Mine().Art1)
		{
			art = new DungItem(GM.Player_Mine().Art1.savingObjectPath, 1, null);
		}
		else
		{
			art = null;
		}
		dung.art1 = art;
		DungItem art2;
		if (GM.Player_Mine().Art2)
		{
			art2 = new DungItem(GM.Player_Mine().Art2.savingObjectPath, 1, null);
		}
		else
		{
			art2 = null;
		}
		dung.art2 = art2;
		DungItem art3;
		if (GM.Player_Mine().Art3)
		{
			art3 = new DungItem(GM.Player_Mine().Art3.savingObjectPath, 1, null);
		}
		else
		{
			art3 = null;
		}
		dung.art3 = art3;
		// As in the static save, inventory goes to file 3 and mobs to file 2.
		string json = JsonHelper.ToJson(DO.ToArray());
		string json2 = JsonHelper.ToJson(inv.ToArray());
		string json3 = JsonHelper.ToJson(DO_mob.ToArray());
		string json4 = JsonUtility.ToJson(dung);
		string path = Path.Combine(Application.persistentDataPath + "/data/", "_data1" + ".json");
		if (!Directory.Exists(Application.persistentDataPath + "/data/"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/data/");
		}
		File.WriteAllBytes(path, Encoding.UTF8.GetBytes(json));
		path = Path.Combine(Application.persistentDataPath + "/data/", "_data2" + ".json");
		File.WriteAllBytes(path, Encoding.UTF8.GetBytes(json3));
		path = Path.Combine(Application.persistentDataPath + "/data/", "_data3" + ".json");
		File.WriteAllBytes(path, Encoding.UTF8.GetBytes(json2));
		// _data0 is written last, so a first save is only detected by HaveSave after the other
		// three files exist.
		path = Path.Combine(Application.persistentDataPath + "/data/", "_data0" + ".json");
		File.WriteAllBytes(path, Encoding.UTF8.GetBytes(json4));
		Debug.Log("Path: " + path);
	}

	/// <summary>
	/// Deletes only when the full set of four exists; a partial set is left on disk.
	/// </summary>
	public static void RemoveSaves()
	{
		if (HaveSave())
		{
			File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_data0" + ".json"));
			File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_data1" + ".json"));
			File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_data2" + ".json"));
			File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_data3" + ".json"));
		}
	}

	/// <summary>
	/// Same all-or-nothing rule as RemoveSaves, for the static set.
	/// </summary>
	public static void RemoveStaticSaves()
	{
		if (HaveStaticSave())
		{
			File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic0" + ".json"));
			File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic1" + ".json"));
			File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic2" + ".json"));
			File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic3" + ".json"));
		}
	}

	/// <summary>
	/// Returns the resource paths of an item's effects, checking weapon, body, head, then shield.
	/// It returns at the first type with a non-empty list, and gives an empty array for other items
	/// or empty lists.
	/// </summary>
	public static string[] GetEffects(SO_Item item)
	{
		List<string> list = new List<string>();
		try
		{
			// Null or empty effect lists fall through to the next type check rather than
			// returning.
			if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).effects != null && ((SO_ItemWeapon)item).effects.Count > 0)
			{
				{
					foreach (ItemEffectWeapon effect in ((SO_ItemWeapon)item).effects)
					{
						list.Add(effect.path);
					}
					return list.ToArray();
				}
			}
			if (item is SO_ItemBody && ((SO_ItemBody)item).effects != null && ((SO_ItemBody)item).effects.Count > 0)
			{
				{
					foreach (ItemEffectArmor effect in ((SO_ItemBody)item).effects)
					{
						list.Add(effect.path);
					}
					return list.ToArray();
				}
			}
			if (item is SO_ItemHead && ((SO_ItemHead)item).effects != null && ((SO_ItemHead)item).effects.Count > 0)
			{
				{
					foreach (ItemEffectArmor effect in ((SO_ItemHead)item).effects)
					{
						list.Add(effect.path);
					}
					return list.ToArray();
				}
			}
			if (item is SO_ItemShield && ((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > 0)
			{
				foreach (ItemEffectArmor effect in ((SO_ItemShield)item).effects)
				{
					list.Add(effect.path);
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
		// Also reached after a caught exception, returning whatever paths were collected up to
		// that point.
		return list.ToArray();
	}

	/// <summary>
	/// Restores the saved quality on an equip item, turning off random quality, and then appends
	/// the effects loaded from the saved paths to its effect list.
	/// </summary>
	public static void GetEffects(SO_ItemEquip item, DungItem d_item)
	{
		// Quality is applied before the effects check, so even an entry with no effects gets its
		// saved quality.
		item.useRandomQuality = false;
		item.ChangeQuality((Qualities)d_item.quality, false);
		try
		{
			// A null or empty effects array ends here, after quality has been set.
			if (d_item.effects == null || d_item.effects.Length == 0)
			{
				return;
			}
			// Each effect path is loaded by full path, then by last segment, and added to the list
			// matching the item's type.
			if (item is SO_ItemWeapon)
			{
				{
					foreach (string path in d_item.effects)
					{
						ItemEffectWeapon itemEffectWeapon = Resources.Load<ItemEffectWeapon>(path);
						if (itemEffectWeapon == null)
						{
							string[] array = path.Split('/');
							itemEffectWeapon = Resources.Load<ItemEffectWeapon>(array[array.Length - 1]);
						}
						((SO_ItemWeapon)item).effects.Add(itemEffectWeapon);
					}
					return;
				}
			}
			if (item is SO_ItemBody)
			{
				{
					foreach (string path in d_item.effects)
					{
						ItemEffectArmor itemEffectArmor = Resources.Load<ItemEffectArmor>(path);
						if (itemEffectArmor == null)
						{
							string[] array = path.Split('/');
							itemEffectArmor = Resources.Load<ItemEffectArmor>(array[array.Length - 1]);
						}
						((SO_ItemBody)item).effects.Add(itemEffectArmor);
					}
					return;
				}
			}
			if (item is SO_ItemHead)
			{
				{
					foreach (string path in d_item.effects)
					{
						ItemEffectArmor itemEffectArmor = Resources.Load<ItemEffectArmor>(path);
						if (itemEffectArmor == null)
						{
							string[] array = path.Split('/');
							itemEffectArmor = Resources.Load<ItemEffectArmor>(array[array.Length - 1]);
						}
						((SO_ItemHead)item).effects.Add(itemEffectArmor);
					}
					return;
				}
			}
			if (item is SO_ItemShield)
			{
				foreach (string path in d_item.effects)
				{
					ItemEffectArmor itemEffectArmor = Resources.Load<ItemEffectArmor>(path);
					if (itemEffectArmor == null)
					{
						string[] array = path.Split('/');
						itemEffectArmor = Resources.Load<ItemEffectArmor>(array[array.Length - 1]);
					}
					((SO_ItemShield)item).effects.Add(itemEffectArmor);
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
	}

	/// <summary>
	/// Like the DungItem overload, but it takes quality and paths directly and returns the item as
	/// SO_ItemEquip. The first cast sits outside the try, so a non-equip item throws to the caller.
	/// </summary>
	public static SO_ItemEquip SetOnlyEffects(SO_Item item, Qualities quality, string[] effs)
	{
		((SO_ItemEquip)item).useRandomQuality = false;
		try
		{
			// With no effect paths, only the quality is applied before returning.
			if (effs == null || effs.Length == 0)
			{
				((SO_ItemEquip)item).ChangeQuality(quality, false);
				return (SO_ItemEquip)item;
			}
			// For each matching type, quality is changed first and the loaded effects are appended
			// after it.
			if (item is SO_ItemWeapon)
			{
				((SO_ItemWeapon)item).ChangeQuality(quality, false);
				{
					foreach (string path in effs)
					{
						ItemEffectWeapon itemEffectWeapon = Resources.Load<ItemEffectWeapon>(path);
						if (itemEffectWeapon == null)
						{
							string[] array = path.Split('/');
							itemEffectWeapon = Resources.Load<ItemEffectWeapon>(array[array.Length - 1]);
						}
						((SO_ItemWeapon)item).effects.Add(itemEffectWeapon);
					}
					return (SO_ItemEquip)item;
				}
			}
			if (item is SO_ItemBody)
			{
				((SO_ItemBody)item).ChangeQuality(quality, false);
				{
					foreach (string path in effs)
					{
						ItemEffectArmor itemEffectArmor = Resources.Load<ItemEffectArmor>(path);
						if (itemEffectArmor == null)
						{
							string[] array = path.Split('/');
							itemEffectArmor = Resources.Load<ItemEffectArmor>(array[array.Length - 1]);
						}
						((SO_ItemBody)item).effects.Add(itemEffectArmor);
					}
					return (SO_ItemEquip)item;
				}
			}
			if (item is SO_ItemHead)
			{
				((SO_ItemHead)item).ChangeQuality(quality, false);
				{
					foreach (string path in effs)
					{
						ItemEffectArmor itemEffectArmor = Resources.Load<ItemEffectArmor>(path);
						if (itemEffectArmor == null)
						{
							string[] array = path.Split('/');
							itemEffectArmor = Resources.Load<ItemEffectArmor>(array[array.Length - 1]);
						}
						((SO_ItemHead)item).effects.Add(itemEffectArmor);
					}
					return (SO_ItemEquip)item;
				}
			}
			if (item is SO_ItemShield)
			{
				((SO_ItemShield)item).ChangeQuality(quality, false);
				foreach (string path in effs)
				{
					ItemEffectArmor itemEffectArmor = Resources.Load<ItemEffectArmor>(path);
					if (itemEffectArmor == null)
					{
						string[] array = path.Split('/');
						itemEffectArmor = Resources.Load<ItemEffectArmor>(array[array.Length - 1]);
					}
					((SO_ItemShield)item).effects.Add(itemEffectArmor);
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
		// Reached after shield handling, for an equip type matching none of the four checks, or
		// after a logged exception.
		return (SO_ItemEquip)item;
	}
}
