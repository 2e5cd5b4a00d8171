// Stand-in for the Unity engine (UnityEngine.ScreenCapture): nothing is drawn, so a screenshot is a blank PNG of the screen's size.
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        /// <summary>Writes the PNG; a relative path is under Application.persistentDataPath, as on the mobile players.</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            // The file is written at once here; Unity writes it at the end of the frame.
            File.WriteAllBytes(path, Texture2D.BlankPng(Screen.width, Screen.height));
        }
        public static Texture2D CaptureScreenshotAsTexture() { return new Texture2D(Screen.width, Screen.height); }
    }
}
