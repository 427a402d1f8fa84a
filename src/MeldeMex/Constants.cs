/*
 * Holds shared conditional-compilation symbol names, cached copies of common vectors and colors,
 * and two lazily built lookups: the quality level names and a one-pixel black texture. Each lookup
 * fills a static field on its first call and returns the cached value afterwards.
 */
using UnityEngine;

namespace MeldeMex
{
    public class Constants
    {
        public const string PelnonexDebugString = "MW_DEBUG"; // For enabling our internal debugging code
        public const string PelnonexProfilingString = "MW_PROFILING"; // For enabling our internal profiling code
        public const string PelnonexSteamString = "MW_STEAM"; // If the game is built using Steam SDK
        public const string PelnonexGogString = "MW_GOG"; // If the game is build using the GOG stdlib
        public const string UnityDebugString = "UnityDebug"; // For enabling debugging of Unity using Unity's file
        private static string[] QualityLevelNames = null;
        // Use these to avoid generating garbage every time we use the equivalent methods
        public static readonly Vector2 Vector2Zero = Vector2.zero;
        public static readonly Vector2 Vector2One = Vector2.one;

        public static readonly Vector3 Vector3Zero = Vector3.zero;
        public static readonly Vector3 Vector3One = Vector3.one;
        public static readonly Vector3 Vector3Up = Vector3.up;
        public static readonly Vector3 Vector3Down = Vector3.down;
        public static readonly Vector3 Vector3Forward = Vector3.forward;
        public static readonly Vector3 Vector3Right = Vector3.right;
        
        public static readonly Vector2i Vector2iZero = new Vector2i(0, 0);
        public static readonly Vector2i Vector2iOne = new Vector2i(1, 1);

        public static readonly Color ColorWhite = Color.white;
        public static readonly Color ColorBlack = Color.black;
        public static readonly Color ColorRed = Color.red;
        public static readonly Color ColorGreen = Color.green;
        public static readonly Color ColorBlue = Color.blue;
        /// <summary>
        /// Orange and dark gray have no Unity shortcut, so they are built from RGBA components.
        /// Dark gray is a quarter intensity, darker than Color.gray.
        /// </summary>
        public static readonly Color ColorOrange = new Color(1.0f, 0.5f, 0.0f, 1.0f);
        public static readonly Color ColorYellow = Color.yellow;
        public static readonly Color ColorCyan = Color.cyan;
        public static readonly Color ColorGray = Color.gray;
        public static readonly Color ColorDarkGray = new Color(0.25f, 0.25f, 0.25f, 1.0f);

        public static string getQualityLevelName(int index)
        {
            if (QualityLevelNames == null)
            {
                QualityLevelNames = QualitySettings.names;
            }
            // The index isn't range checked, so a value outside 0 to names.Length - 1 throws
            // IndexOutOfRangeException.
            return QualityLevelNames[index];
        }

        private static Texture2D BlackTexture = null;
        public static Texture2D getBlackTexture()
        {
            // Unity's overloaded null check is also true for a destroyed texture, so a cached
            // texture that was destroyed gets rebuilt here.
            if (BlackTexture == null)
            {
                BlackTexture = new Texture2D(1, 1);
                BlackTexture.name = "BlackTexture";
                BlackTexture.SetPixel(0, 0, new Color32(0, 0, 0, 255));
                // Apply uploads the pixel set above to the GPU; without it the texture would not
                // show the black value when sampled.
                BlackTexture.Apply();
            }
            return BlackTexture;
        }
    }
}
