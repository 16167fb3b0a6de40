// Stand-in for Unity's SendMouseEvents (Unity engine): OnMouseEnter/Over/Exit/Down/Drag/Up/UpAsButton to the nearest collider under the mouse.
namespace UnityEngine
{
    internal static class MouseEvents
    {
        static readonly string[] Names = { "OnMouseEnter", "OnMouseOver", "OnMouseExit", "OnMouseDown", "OnMouseDrag", "OnMouseUp", "OnMouseUpAsButton" };
        static GameObject s_LastHit, s_DownHit;

        // Runs before Update, as Unity's player loop does; nothing is queried while no script has a mouse message.
        internal static void Run()
        {
            if (!AnyReceiver()) return;
            GameObject hit = HitUnderMouse();
            if (Input.GetMouseButtonDown(0))
            {
                if (hit != null)
                {
                    s_DownHit = hit;
                    Send(hit, "OnMouseDown");
                }
            }
            else if (!Input.GetMouseButton(0))
            {
                if (s_DownHit != null)
                {
                    if (hit == s_DownHit) Send(s_DownHit, "OnMouseUpAsButton");
                    Send(s_DownHit, "OnMouseUp");
                }
                s_DownHit = null;
            }
            else if (s_DownHit != null) Send(s_DownHit, "OnMouseDrag");

            if (hit == s_LastHit)
            {
                if (hit != null) Send(hit, "OnMouseOver");
            }
            else
            {
                if (s_LastHit != null) Send(s_LastHit, "OnMouseExit");
                if (hit != null)
                {
                    Send(hit, "OnMouseEnter");
                    Send(hit, "OnMouseOver");
                }
            }
            s_LastHit = hit;
        }

        static bool AnyReceiver()
        {
            foreach (Component c in Host.s_Components)
            {
                if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
                foreach (string n in Names)
                    if (Messages.Find(c.GetType(), n) != null) return true;
            }
            return false;
        }

        // The collider nearest the camera (smallest z) under the mouse, Ignore Raycast (layer 2) left out.
        static GameObject HitUnderMouse()
        {
            // Only Camera.main and 2D colliders are tested here, while Unity also checks 3D
            // colliders and every camera.
            Camera cam = Camera.main;
            if (cam == null) return null;
            GameObject best = null;
            foreach (Collider2D c in Physics2D.OverlapPointAll(cam.ScreenToWorldPoint(Input.mousePosition), ~(1 << 2)))
                if (best == null || c.transform.position.z < best.transform.position.z) best = c.gameObject;
            return best;
        }

        static void Send(GameObject go, string name)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                Messages.Call(mb, name);
        }
    }
}
