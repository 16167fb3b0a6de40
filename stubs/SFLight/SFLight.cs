// Stand-in for SFLight (Super Fast Soft Shadows package): a 2D light that keeps its intensity, headless.
using UnityEngine;

public class SFLight : MonoBehaviour
{
    public float intensity = 1f;
}
