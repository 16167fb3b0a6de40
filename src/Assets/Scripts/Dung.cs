/*
 * Serializable data holders for a dungeon snapshot. Dung keeps the player's placement, equipped
 * items (as DungItem), current stats, progress counters and the layout and flags of the current
 * location. DungObject captures a 2D transform plus a path, with an optional drop item. DungMob
 * adds level, current health and a mercenary flag. DungItem pairs a path with a count, a quality
 * and optional effect strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Dung
{
	public Vector2 position;
	public Quaternion rotation;

	public DungItem head;
	public DungItem body;
	public DungItem shield;
	public DungItem weapon;
	public DungItem shieldWeapon;

	public DungItem art1;
	public DungItem art2;
	public DungItem art3;

	public int hp_cur;
	public int mp_cur;
	public int xp_cur;
	public int inv_mod;
	public bool fullSaving;
	public int deep;
	public int score;
	public int killedMobs;

	public int location;
	public int locationGen;
	public string locationName;
	public string sceneName;

	public bool petAlive;

	public List<Vector2Int> floor;
	public Vector2Int floorSize;
	public bool staticLocation;
	public int maxMobs;
	public bool wasCleared;
	public bool healingAvailable;
	public bool teleportAvailable;
}

[Serializable]
public class DungObject
{
	public Vector2 position;
	public Quaternion rotation;
	public Vector2 size;
	public string path;
	public bool drop;
	public DungItem dropItem;
	public bool wallAsParent;
	/// <summary>
	/// Only field with a default; no constructor sets it, so it is true unless changed after
	/// construction.
	/// </summary>
	public bool activeAltar = true;

	public DungObject() { }
	public DungObject(Transform t, string path, bool drop)
	{
		SetTransform(t);
		this.drop = drop;
		this.path = path;
	}
	/// <summary>
	/// Path is copied from the item, so item must be non-null; drop defaults to true here.
	/// </summary>
	public DungObject(Transform t, DungItem item, bool drop = true)
	{
		SetTransform(t);
		this.drop = drop;
		this.path = item.path;
		this.dropItem = item;
	}
	/// <summary>
	/// Leaves drop false and dropItem null.
	/// </summary>
	public DungObject(Transform t, string path)
	{
		SetTransform(t);
		this.path = path;
	}
	public void SetTransform(Transform t)
	{
		position = t.position; // z value cause error, so don't use it for 2D
		rotation = t.rotation;
		// localScale is narrowed to Vector2, so z scale is lost like z position.
		size = t.localScale;
	}
}

[Serializable]
public class DungMob : DungObject
{
	public int lvl;
	public float hp_cur;
	public bool mercenary;

	public DungMob() { }
	public DungMob(Transform t, string path, int lvl, float hp, bool mercenary)
	{
		SetTransform(t);
		this.path = path;
		this.lvl = lvl;
		this.hp_cur = hp;
		this.mercenary = mercenary;
	}
}

[Serializable]
public class DungItem
{
	public string path;
	public string[] effects;
	public int count;
	public int quality;

	/// <summary>
	/// With only a path, this yields count 1, quality 0 and null effects.
	/// </summary>
	public DungItem(string path, int count = 1, string[] effects = null, int quality = 0)
	{
		this.path = path;
		this.effects = effects;
		this.count = count;
		this.quality = quality;
	}
}
