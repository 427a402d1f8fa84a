/*
 * Turns asset file names into readable display names. It drops the extension and a few fixed name
 * parts, splits on underscores and capital letters, and capitalizes each word. The overload that
 * takes an object goes through getAssetPath, which throws on every call.
 */
using System;
using UnityEngine;
using System.Text;
using System.IO;

namespace MeldeMex
{
    public static class EditorUtil
    {
        public static string getAssetPath(UnityEngine.Object obj)
        {
            throw new Exception("Can not call AssetDatabase.GetAssetPath in game");
        }

        public static string getCleanName(UnityEngine.Object obj)
        {
            return getCleanName(getAssetPath(obj));
        }

        /// <summary>
        /// Example: 'rock_bigPrefab_Desktop.png' loses '.png', then '_Desktop' and 'Prefab',
        /// leaving 'rock_big', which the loop turns into 'Rock Big'.
        /// </summary>
        public static string getCleanName(string name)
        {
            name = Path.GetFileNameWithoutExtension(name);
            // Remove unnecessary parts
            name = name.Replace("_Desktop", string.Empty);
            name = name.Replace("Prefab", string.Empty);
            name = name.Replace("albedo", string.Empty);

            // Add space between counting words and capitalize each part
            StringBuilder sb = new StringBuilder();
            bool capitalize = true;
            foreach (char c in name)
            {
                if (capitalize)
                {
                    sb.Append(char.ToUpper(c));
                    capitalize = false;
                }
                else if (c == '_')
                {
                    sb.Append(" ");
                    capitalize = true;
                }
                else if (c == char.ToUpper(c))
                {
                    sb.Append(" ");
                    sb.Append(c);
                    capitalize = false;
                }
                else
                {
                    sb.Append(c);
                    capitalize = false;
                }
            }

            return sb.ToString();
        }
    }
}
