// Stand-in for UnityEngine.Camera (Unity engine): an orthographic screen/world mapping, nothing drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public Color backgroundColor = Color.black;
        public int cullingMask = -1;
        public bool allowHDR;
        public RenderTexture targetTexture;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public float aspect
        {
            get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
        }

        private float UnitsPerPixel
        {
            get { return pixelHeight > 0 ? 2f * orthographicSize / pixelHeight : 0f; }
        }

        /// <summary>
        /// Always the orthographic mapping from transform.position, even when orthographic is false
        /// and whatever the rotation; e.g. orthographicSize 5 over 1000 pixels gives 0.01 units per
        /// pixel. Unity uses the camera's full projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(c.x + (screen.x - pixelWidth / 2f) * u, c.y + (screen.y - pixelHeight / 2f) * u, c.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            if (u <= 0f) return Vector3.zero;
            return new Vector3((world.x - c.x) / u + pixelWidth / 2f, (world.y - c.y) / u + pixelHeight / 2f, world.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            return ScreenToWorldPoint(new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z));
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 s = WorldToScreenPoint(world);
            return new Vector3(pixelWidth > 0 ? s.x / pixelWidth : 0f, pixelHeight > 0 ? s.y / pixelHeight : 0f, s.z);
        }
    }
}
