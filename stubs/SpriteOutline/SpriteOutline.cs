// Stand-in for SpriteOutline (sprite outline package): keeps the outline colour, not drawn.
using UnityEngine;

public class SpriteOutline : MonoBehaviour
{
    public Color color = Color.white;

    public void Regenerate()
    {
    }
}
