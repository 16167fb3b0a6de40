using System;
using UnityEngine;

/// <summary>
/// Serializable lets Unity store this Locations-to-Sprite map in serialized fields.
/// </summary>
[Serializable]
public class LocationSpriteDictionary : UnitySerializedDictionary<Locations, Sprite> { }
