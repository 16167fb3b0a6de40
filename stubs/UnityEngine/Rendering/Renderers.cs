// Stand-in for UnityEngine renderers (Unity engine): Renderer, SpriteRenderer, mesh, line and trail renderers, particles; values kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;

        /// <summary>
        /// Returns and replaces the shared material itself; Unity's getter hands back a
        /// per-renderer copy made on first access.
        /// </summary>
        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        /// <summary>
        /// Only one material is kept: setting an array stores its first entry, where Unity keeps
        /// every slot.
        /// </summary>
        public Material[] materials
        {
            get { return sharedMaterial != null ? new[] { sharedMaterial } : new Material[0]; }
            set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
        }

        /// <summary>
        /// True whenever the renderer is enabled and active; Unity's isVisible means some camera is
        /// rendering it.
        /// </summary>
        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Vector3 s = transform.lossyScale;
                Vector3 size = sprite.bounds.size;
                return new Bounds(transform.position, new Vector3(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y), 0));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        public bool receiveShadows = true;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
        public Mesh sharedMesh
        {
            get { return mesh; }
            set { mesh = value; }
        }
    }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        private int[] indices = new int[0];
        private MeshTopology topology;

        /// <summary>
        /// The submesh argument is ignored, so one index list serves every submesh.
        /// </summary>
        public void SetIndices(int[] values, MeshTopology meshTopology, int submesh)
        {
            indices = values;
            topology = meshTopology;
        }

        public int[] GetIndices(int submesh)
        {
            return indices;
        }

        public void RecalculateBounds()
        {
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[2]; // a new LineRenderer holds two points, as in Unity
        public bool loop;
        public bool useWorldSpace = true;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, Mathf.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }

        public void SetPositions(Vector3[] values)
        {
            for (int i = 0; i < values.Length && i < positions.Length; i++) positions[i] = values[i];
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public bool emitting = true;

        public void Clear()
        {
        }
    }

    public class ParticleSystem : Component
    {
        private bool playing;
        public int particleCount;

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Clear()
        {
            particleCount = 0;
        }

        public void Emit(int count)
        {
            particleCount += count;
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }
}
