/*
 * Places four corner markers around a selected object, sized from its 2D box or circle collider,
 * and destroys its own game object when it is given no object.
 */
using UnityEngine;

public class InEditor_ObjSelector : MonoBehaviour
{
    private float sizeMod = 0.4f;

    public Transform TARGET_OBJECT;

    [Header("Angles")]
    public Transform lt;
    public Transform rt;
    public Transform ld;
    public Transform rd;

    public void SelectObject(Transform obj)
    {
        if (obj == null)
        {
            Destroy(gameObject);
            return;
        }
        // Objects with neither collider type leave the corners where they were.
        if (obj.GetComponentInChildren<BoxCollider2D>() || obj.GetComponentInChildren<CircleCollider2D>())
        {
            float sX=0, sY=0;
            // When both kinds are found the box collider is used; a circle uses its radius for
            // both sizes.
            if (obj.GetComponentInChildren<BoxCollider2D>())
            {
                BoxCollider2D bc = obj.GetComponentInChildren<BoxCollider2D>();
                sX = bc.size.x;
                sY = bc.size.y;
            }
            else if (obj.GetComponentInChildren<CircleCollider2D>())
            {
                CircleCollider2D cc = obj.GetComponentInChildren<CircleCollider2D>();
                sX = cc.radius;
                sY = cc.radius;
            }
            // Each corner sits at size times 0.4 times the object's local scale from the centre: a
            // 2 by 1 box at scale 1 puts lt at (-0.8, 0.4).
            lt.localPosition = new Vector2(sX * -sizeMod * obj.localScale.x, sY * sizeMod * obj.localScale.y);
            rt.localPosition = new Vector2(sX * sizeMod * obj.localScale.x, sY * sizeMod * obj.localScale.y);
            ld.localPosition = new Vector2(sX * -sizeMod * obj.localScale.x, sY * -sizeMod * obj.localScale.y);
            rd.localPosition = new Vector2(sX * sizeMod * obj.localScale.x, sY * -sizeMod * obj.localScale.y);
        }
    }
}
