/*
 * Base class for editor objects: it removes itself when no editor manager exists and offers enable
 * and save hooks to override.
 */
using UnityEngine;

public abstract class InEditor_Object : MonoBehaviour
{
    public void Start()
    {
        if (InEditor_Manager.Instance == null)
        {
            Destroy(this.gameObject);
        }
    }

    public virtual void EditorEnable()
    {

    }

    public virtual void OnSaving()
    {

    }
}
