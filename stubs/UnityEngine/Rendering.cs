// Stand-in for Unity's rendering-side types that the project touches (Camera, Canvas, Renderer,
// SpriteRenderer, Graphics, the immediate-mode GUI, Handheld movies, UnityEngine.U2D.SpriteAtlas).
// Nothing is drawn: these keep the state the code sets and answer from it.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        // the game's cameras are 2D (UI and sprite effects): orthographic, of Unity's default size
        const float orthographicSize = 5f;
        public RenderTexture targetTexture { get; set; }

        float Aspect { get { return targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height; } }
        float PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>Screen pixels (z: distance in front of the camera) to world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = position.x / PixelWidth * 2f - 1f, ny = position.y / PixelHeight * 2f - 1f;
            Vector3 local = new Vector3(nx * orthographicSize * Aspect, ny * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public sealed class Canvas : Behaviour { }

    public class Renderer : Component
    {
        Material instance;
        public Material sharedMaterial { get; set; }
        /// <summary>This renderer's own copy of its material, made on first use (as Unity does).</summary>
        public Material material
        {
            get
            {
                if (instance == null) { instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material { name = "Default-Material" }; sharedMaterial = instance; }
                return instance;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public static class Graphics
    {
        /// <summary>Copies the source into the render texture through the material's shader; nothing is drawn here.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (dest != null && source != null && mat != null) mat.SetTexture("_MainTex", source);
        }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    /// <summary>Immediate-mode GUI: no one clicks it here, so buttons answer false; a text area hands its text back.</summary>
    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
        public static string TextArea(Rect position, string text) { return text; }
    }

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

    public static class Handheld
    {
        /// <summary>The movies asked for (none is shown here; each ends at once).</summary>
        public static readonly List<string> PlayedMovies = new List<string>();
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            PlayedMovies.Add(path);
            Debug.Log("PlayFullScreenMovie: " + path);
            return true;
        }
    }
}

namespace UnityEngine.U2D
{
    /// <summary>A sprite atlas whose art doesn't ship: each sprite asked for is a blank sprite named after it.</summary>
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        public Sprite GetSprite(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!sprites.TryGetValue(name, out Sprite s) || !s) sprites[name] = s = (Sprite)Resources.AssetPlaceholder(typeof(Sprite), name);
            return s;
        }
    }
}
