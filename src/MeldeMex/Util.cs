/*
 * Stateless helpers: converting between CamelCase and underscore names, gzip of byte arrays, a
 * check for folders under program files, screenshot and texture helpers, build date and data
 * paths, plain texture drawing, and finding or destroying a GameObject's descendants by name. Each
 * method works only on its arguments and the engine or file system calls it makes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

namespace MeldeMex
{
    public static class Util
    {
        /// <summary>
        /// "ScenarioId" gives "scenario_id".
        /// </summary>
        public static string camelCaseToLowerCase(this string str)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < str.Length; ++i)
            {
                // Skipping index 0 keeps a leading capital from giving a leading underscore. Every
                // later capital gets one, so "IDs" gives "i_ds".
                if (i > 0 && char.IsUpper(str[i]))
                {
                    result.Append('_');
                }
                result.Append(char.ToLowerInvariant(str[i]));
            }
            return result.ToString();
        }

        /// <summary>
        /// "scenario_id" gives "ScenarioId".
        /// </summary>
        public static string lowerCaseToCamelCase(string str)
        {
            StringBuilder result = new StringBuilder();
            bool upper = true;
            foreach (char c in str)
            {
                if (c != '_')
                {
                    result.Append(upper ? char.ToUpperInvariant(c) : c);
                }
                // Only the character right after an underscore, or the first one, is upper-cased;
                // the others are kept as they are. So "scenario_ID" gives "ScenarioID" and "a__b"
                // gives "AB".
                upper = c == '_';
            }
            return result.ToString();
        }

        public static byte[] compressData(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
            {
                gzip.Write(data, 0, data.Length);
            }
            // Read after the using block because GZipStream writes its final data when disposed;
            // MemoryStream.ToArray still works after the gzip stream closes it.
            return output.ToArray();
        }

        public static byte[] decompressData(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                // Input that is not valid gzip throws InvalidDataException here.
                gzip.CopyTo(output);
            }
            return output.ToArray();
        }

        /// <summary>
        /// Looks for a folder of each name under the program files folder; found gets the names
        /// present, comma separated.
        /// </summary>
        public static bool anyInstalled(string[] names, ref string found)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            foreach (string name in names)
            {
                // GetFolderPath returns an empty string when the folder is unavailable, so nothing
                // matches then. found is appended to, not reset, and must not be null.
                if (folder.Length > 0 && Directory.Exists(Path.Combine(folder, name)))
                {
                    found += (found.Length > 0 ? ", " : string.Empty) + name;
                }
            }
            return found.Length > 0;
        }

        /// <summary>
        /// Nothing is rendered here, so the image is a blank one at the screen's aspect ratio.
        /// </summary>
        public static byte[] captureScreenshot(int width, bool hdr)
        {
            // Multiplying before dividing keeps precision: width 640 on a 1920x1080 screen gives
            // 640*1080/1920 = 360.
            Texture2D texture = new Texture2D(width, width * Screen.height / Screen.width);
            byte[] data = texture.EncodeToJPG();
            UnityEngine.Object.Destroy(texture);
            return data;
        }

        public static Texture2D createResizedTexture(Texture2D texture, int width, int height)
        {
            Texture2D resized = new Texture2D(width, height);
            // Only the name is carried over to the new texture of the requested size.
            resized.name = texture.name;
            return resized;
        }

        public static string getBuildDateString()
        {
            // The assembly file's last write time, formatted with the invariant culture so the
            // text is the same in every locale.
            return File.GetLastWriteTime(typeof(Util).Assembly.Location).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static string getFilesFolder()
        {
            return Application.persistentDataPath;
        }

        public static void quitApplication()
        {
            Application.Quit();
        }

        /// <summary>
        /// Plain: the texture is stretched over the rect; the border ratio is not drawn apart.
        /// </summary>
        public static void renderMosaicTexture(Rect rect, Texture2D texture, float borderRatio)
        {
            GUI.DrawTexture(rect, texture);
        }

        /// <summary>
        /// Plain: as renderMosaicTexture.
        /// </summary>
        public static void renderHorizontalMosaicTexture(Rect rect, Texture2D texture, float borderRatio)
        {
            GUI.DrawTexture(rect, texture);
        }

        /// <summary>
        /// The first descendant named tag, depth first, or null.
        /// </summary>
        public static GameObject getObjectWithTextTag(this GameObject gameObject, string tag)
        {
            GameObject[] found = gameObject.getObjectsWithTextTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        public static GameObject[] getObjectsWithTextTag(this GameObject gameObject, string tag)
        {
            List<GameObject> found = new List<GameObject>();
            // Checks each child, then that child's subtree, which gives depth-first order and
            // includes matches nested under a match; the root itself is never tested.
            foreach (Transform child in gameObject.transform)
            {
                if (child.name == tag)
                {
                    found.Add(child.gameObject);
                }
                found.AddRange(child.gameObject.getObjectsWithTextTag(tag));
            }
            return found.ToArray();
        }

        public static void destroyChildren(this GameObject gameObject)
        {
            for (int i = gameObject.transform.childCount - 1; i >= 0; --i)
            {
                // Unity defers Destroy to the end of the frame, so the children remain under the
                // object until then.
                UnityEngine.Object.Destroy(gameObject.transform.GetChild(i).gameObject);
            }
        }
    }
}
