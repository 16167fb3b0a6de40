using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Color Adjustments/Brightness")]

public class Brightness : MonoBehaviour
{
    [Range(0.5f, 2.0f)]
    public float brightness = 1.0f;
    public Shader shaderDerp;

    private Material m_Material;

    // Use this for initialization
    void Start ()
    {
        // Disable if we don't support image effects
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }

        // Disable the image effect if the shader can't
        // run on the users graphics card
        if (!shaderDerp || !shaderDerp.isSupported)
            enabled = false;
    }

    #region Helper
    /// <summary>
    /// Created lazily on first use and created again after OnDisable destroys it.
    /// </summary>
    Material material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = new Material(shaderDerp);
                // HideAndDontSave keeps the material out of the scene and out of unloading, so it
                // must be destroyed explicitly.
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material;
        }
    }

    void OnDisable()
    {
        if (m_Material)
        {
            // DestroyImmediate is used because the component also runs in edit mode.
            DestroyImmediate(m_Material);
        }
    }
    #endregion

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Set every frame so inspector changes apply immediately.
        material.SetFloat("_Brightness", brightness);
        Graphics.Blit(source, destination, material);
    } 
}
