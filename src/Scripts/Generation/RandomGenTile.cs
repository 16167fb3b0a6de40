using System;
using UnityEngine;
using UnityEngine.Tilemaps;

// A decoration tile laid over the floor by Perlin noise, with the surface it makes.
[Serializable]
public class RandomGenTile
{
    public TileBase tile;
    [Range(0f, 1f)] public float chance = 0.3f;

    [Header("Surface")]
    public float customSpeed = 1f;
    public FloorSurfaceTypes surfaceType;

    [Header("Appearance")]
    public bool showHeadOnly;
    public GameObject[] customStepsParticles;
    public float stepsAfterExitTime;
    public GameObject[] customStepsParticles_AfterExit;
}
