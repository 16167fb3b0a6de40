/*
 * One skill upgrade: a linear per-level value with display flags, or per-level custom strings for
 * each language.
 */
using System;
using UnityEngine;


[System.Serializable]
public class UpgradeClass{
    public float valueDefault = 0;
    public float valuePerLvl = 0;
    public bool percents = false;
    public string id;
    public int step = 1;
    public bool onlyOdd = false;
    public bool notInt = false;

    public string[] Custom_RU;
    public string[] Custom_EN;
}
