// Stand-in for UnityEngine immediate drawing (Unity engine): Gizmos, GUI, Graphics, Cursor, ScreenCapture; nothing drawn.
using System.IO;

namespace UnityEngine
{
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class Cursor
    {
        public static bool visible = true;
        public static Texture2D current;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            current = texture;
        }
    }

    public static class ScreenCapture
    {
        // Writes a small blank PNG of the screen size at the path (relative paths under the working folder, as the player does).
        public static void CaptureScreenshot(string filename)
        {
            byte[] png = Png.Encode(Mathf.Max(1, Screen.width / 16), Mathf.Max(1, Screen.height / 16), (x, y) => Color.black);
            File.WriteAllBytes(filename, png);
        }
    }
}
