// Stand-in for SFRenderer (Super Fast Soft Shadows package): the camera's light renderer settings, kept, not drawn.
using UnityEngine;

public class SFRenderer : MonoBehaviour
{
    public Color _ambientLight = Color.black;
    public bool shadows = true;
}
