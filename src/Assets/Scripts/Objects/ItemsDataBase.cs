/*
 * Holds the game's item definitions as inspector-assigned arrays of item assets, grouped by slot
 * and by class, behind a static Instance that is set on Awake. JsonHelper lets JsonUtility read
 * and write arrays by wrapping each one in an object with a single Items field, because
 * JsonUtility cannot take a bare array as its root.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ItemsDataBase : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is null before this component wakes. If several instances exist,
    /// the last one to wake wins.
    /// </summary>
    public static ItemsDataBase Instance;
    private void Awake()
    {
        Instance = this;
    }
    public List<SO_Item> items = new List<SO_Item>();
    public SO_ItemUsable[] usableItems;
    public SO_ItemUsable[] passiveItems;
    public SO_ItemTrash[] artifactItems;
    public SO_ItemHead[] equipmentHead;
    public SO_ItemBody[] equipmentBody;
    public SO_ItemWeapon[] equipmentWeapon_WARRIOR;
    public SO_ItemShield[] equipmentSecondWeapon_WARRIOR;
    public SO_ItemWeapon[] equipmentWeapon_ARCHER;
    public SO_ItemShield[] equipmentSecondWeapon_ARCHER;
    public SO_ItemWeapon[] equipmentWeapon_WIZARD;
    public SO_ItemShield[] equipmentSecondWeapon_WIZARD;
    public SO_ItemWeapon[] equipmentWeapon_HUNTER;
    public SO_ItemShield[] equipmentSecondWeapon_HUNTER;
    public SO_ItemWeapon[] equipmentWeapon_BERSERKER;
    public SO_ItemWeapon[] equipmentWeapon_NECROMANCER;
    public SO_ItemShield[] equipmentSecondWeapon_NECROMANCER;
    public SO_Item[] defaultItems;

    /// <summary>
    /// These lists are hidden from the inspector and start empty, and nothing in this class fills
    /// them.
    /// </summary>
    [HideInInspector]
    public List<SO_ItemHead> itemsHead = new List<SO_ItemHead>();
    [HideInInspector]
    public List<SO_ItemBody> itemsBody = new List<SO_ItemBody>();
    [HideInInspector]
    public List<SO_ItemWeapon> itemsWeapon_WARRIOR = new List<SO_ItemWeapon>();
    [HideInInspector]
    public List<SO_ItemShield> itemsSecondWeapon_WARRIOR = new List<SO_ItemShield>();
    [HideInInspector]
    public List<SO_ItemWeapon> itemsWeapon_ARCHER = new List<SO_ItemWeapon>();
    [HideInInspector]
    public List<SO_ItemShield> itemsSecondWeapon_ARCHER = new List<SO_ItemShield>();
    [HideInInspector]
    public List<SO_ItemWeapon> itemsWeapon_WIZARD = new List<SO_ItemWeapon>();
    [HideInInspector]
    public List<SO_ItemShield> itemsSecondWeapon_WIZARD = new List<SO_ItemShield>();
    [HideInInspector]
    public List<SO_ItemWeapon> itemsWeapon_HUNTER = new List<SO_ItemWeapon>();
    [HideInInspector]
    public List<SO_ItemShield> itemsSecondWeapon_HUNTER = new List<SO_ItemShield>();
    [HideInInspector]
    public List<SO_ItemWeapon> itemsWeapon_BERSERKER = new List<SO_ItemWeapon>();
    [HideInInspector]
    public List<SO_ItemWeapon> itemsWeapon_NECROMANCER = new List<SO_ItemWeapon>();
    [HideInInspector]
    public List<SO_ItemShield> itemsSecondWeapon_NECROMANCER = new List<SO_ItemShield>();
}

public static class JsonHelper
{
    /// <summary>
    /// Expects JSON shaped like {"Items":[...]}, so a string written by ToJson round-trips. T must
    /// be a type JsonUtility can serialize.
    /// </summary>
    public static T[] FromJson<T>(string json)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.Items;
    }

    public static string ToJson<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper);
    }

    /// <summary>
    /// prettyPrint adds indentation and line breaks. Otherwise the output matches the one-argument
    /// overload.
    /// </summary>
    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper, prettyPrint);
    }

    /// <summary>
    /// Must be Serializable so that JsonUtility writes the public Items field.
    /// </summary>
    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }
}
