/*
 * Keeps one static table of localized strings keyed by id. The strings are loaded from XML files
 * in Resources and from optional disk folders, with English filling any keys the chosen language
 * lacks. loadLanguage must run before exists, get or getStringCount, because mStrings is null
 * until then. The get overloads replace the markers (1), (2) and (3) with parameters, optionally
 * wrapped in rich-text color tags, and return the key in brackets when it is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;

namespace MeldeMex
{
    public static class StringList
    {
        private static Dictionary<string, string> mStrings;

        public static bool exists(string key)
        {
            return mStrings.ContainsKey(key);
        }

        public static string get(string key)
        {
            string result;
            if (mStrings.TryGetValue(key, out result))
            {
                return result;
            }

            // A missing key gives visible text, for example '[menu_title]', rather than an
            // exception.
            return "[" + key + "]";
        }

        public static string get(string key, string parameter)
        {
            string result;
            if (mStrings.TryGetValue(key, out result))
            {
                // Example: 'Found (1) coins' with '5' gives 'Found 5 coins'; every occurrence of
                // the marker is replaced.
                return result.Replace("(1)", parameter);
            }

            return "[" + key + "]";
        }

        public static string get(string key, string parameter, Color highlightedColor)
        {
            string result;
            if (mStrings.TryGetValue(key, out result))
            {
                // ToHtmlStringRGBA gives eight hex digits, so red makes
                // '<color=#FF0000FF>5</color>', which Unity rich text draws in that color.
                string color = "#" + ColorUtility.ToHtmlStringRGBA(highlightedColor);
                return result.Replace("(1)", "<color=" + color + ">" + parameter + "</color>");
            }

            return "[" + key + "]";
        }

        public static string get(string key, string parameter, string parameter2)
        {
            string result;
            if (mStrings.TryGetValue(key, out result))
            {
                // Replacements run in order, so a first parameter that contains '(2)' has that
                // marker replaced too.
                return result.Replace("(1)", parameter).Replace("(2)", parameter2);
            }

            return "[" + key + "]";
        }

        public static string get(string key, string parameter, string parameter2, Color highlightedColor)
        {
            string result;
            if (mStrings.TryGetValue(key, out result))
            {
                string color = "#" + ColorUtility.ToHtmlStringRGBA(highlightedColor);
                return result.Replace("(1)", "<color=" + color + ">" + parameter + "</color>").Replace("(2)", "<color=" + color + ">" + parameter2 + "</color>");
            }

            return "[" + key + "]";
        }

        public static string get(string key, string parameter, string parameter2, string parameter3, Color highlightedColor)
        {
            string result;
            if (mStrings.TryGetValue(key, out result))
            {
                string color = "#" + ColorUtility.ToHtmlStringRGBA(highlightedColor);
                return result.Replace("(1)", "<color=" + color + ">" + parameter + "</color>").Replace("(2)", "<color=" + color + ">" + parameter2 + "</color>").Replace("(3)", "<color=" + color + ">" + parameter3 + "</color>");
            }

            return "[" + key + "]";
        }

        // Load a language file and the english language file as a fallback, returns number of missing keys
        public static int loadLanguage(string code, string[] extraFolders)
        {
            int missingKeysCount = 0;
            mStrings = loadLanguageFiles(code, extraFolders);

            // For 'en' no fallback runs and the method returns 0.
            if (code != "en")
            {
                // Keys still missing are taken from the English resource files and counted. Only
                // the first 24 are logged, because the count is raised before the < 25 test.
                Dictionary<string, string> defaultLanguageFile = loadLanguageResourceFiles("en");
                foreach (KeyValuePair<string, string> pair in defaultLanguageFile)
                {
                    if (!mStrings.ContainsKey(pair.Key))
                    {
                        missingKeysCount++;
                        mStrings.Add(pair.Key, pair.Value);
                        if (missingKeysCount < 25)
                        {
                            Debug.Log("Missing string: " + pair.Key);
                        }
                    }
                }

                // Allow english language files loaded from disk to override the ones in the resources folder
                Dictionary<string, string> extraLanguageFile = loadLanguageExtraFiles("en", extraFolders);
                // Keys already present are kept, so these English disk strings only fill gaps left
                // after the resource files, and they are not counted.
                foreach (KeyValuePair<string, string> pair in extraLanguageFile)
                {
                    if (!mStrings.ContainsKey(pair.Key))
                    {
                        mStrings.Add(pair.Key, pair.Value);
                    }
                }
            }

            return missingKeysCount;
        }

        public static Dictionary<string, string> loadLanguageFiles(string languageCode, string[] extraFolders)
        {
            // Resource strings come first. An extra-folder key that repeats one of them throws,
            // while repeats inside either group only log a warning in loadFile.
            Dictionary<string, string> allStrings = loadLanguageResourceFiles(languageCode);

            if (extraFolders != null)
            {
                Dictionary<string, string> extraStrings = loadLanguageExtraFiles(languageCode, extraFolders);
                foreach (KeyValuePair<string, string> pair in extraStrings)
                {
                    if (allStrings.ContainsKey(pair.Key))
                    {
                        throw new Exception("Trying to use string key that already exists: " + pair.Key);
                    }
                    allStrings.Add(pair.Key, pair.Value);
                }
            }

            return allStrings;
        }

        public static Dictionary<string, string> loadLanguageResourceFiles(string languageCode)
        {
            string folderName = "Strings/" + languageCode;

            Dictionary<string, string> strings = new Dictionary<string, string>();
            // Gathers the TextAssets under Resources/Strings/<code>, for example Strings/de for
            // code 'de'.
            UnityEngine.Object[] objects = Resources.LoadAll(folderName, typeof(TextAsset));
            for (int i = 0; i < objects.Length; i++)
            {
                TextAsset textAsset = objects[i] as TextAsset;
                if (textAsset != null)
                {
                    try
                    {
                        loadFile(strings, textAsset.text, textAsset.name);
                    }
                    catch (XmlException e)
                    {
                        // Rethrown with the asset name so the malformed file can be found.
                        throw new Exception("Could not load file: " + objects[i].name + "\n" + e.Message);
                    }
                }
            }

            return strings;
        }

        public static Dictionary<string, string> loadLanguageExtraFiles(string languageCode, string[] extraFolders)
        {
            Dictionary<string, string> strings = new Dictionary<string, string>();
            if (extraFolders != null)
            {
                for (int i = 0; i < extraFolders.Length; i++)
                {
                    // The pattern is '<code>_*.lng.xml', for example 'de_items.lng.xml' for 'de',
                    // and a missing folder makes GetFiles throw. Folders are read in array order,
                    // and the first file to define a key keeps it.
                    string[] files = Directory.GetFiles(extraFolders[i], languageCode + "_*.lng.xml");
                    for (int j = 0; j < files.Length; j++)
                    {
                        string contents = File.ReadAllText(files[j]);
                        loadFile(strings, contents, Path.GetFileName(files[j]));
                    }
                }
            }
            return strings;
        }

        private static void loadFile(Dictionary<string, string> strings, string contents, string name)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities named in
            // the file.
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(contents);

            // The root element must be named 'strings'; without it rootNode is null and the loop
            // throws.
            XmlNode rootNode = xmlDocument["strings"];
            foreach (XmlNode node in rootNode.ChildNodes)
            {
                if (node.Name == "string")
                {
                    // The key is the first attribute's value, whatever that attribute is called.
                    string key = node.Attributes[0].Value;
                    string value = node.InnerText;

                    if (!strings.ContainsKey(key))
                    {
                        // Multi-line values are trimmed before '(n)' becomes a newline, so
                        // surrounding layout whitespace is removed but written line breaks stay:
                        // 'Hello(n)World' gives Hello and World on two lines.
                        if (value.Contains("\n"))
                        {
                            value = value.Trim();
                        }
                        value = value.Replace("(n)", "\n");

                        strings.Add(key, value);
                    }
                    else
                    {
                        Debug.LogWarning("Duplicate string: " + key);
                    }
                }
            }

            // The count is the size of the shared dictionary, so it includes strings from files
            // loaded into it earlier.
            Debug.Log("Loaded " + name + ", " + strings.Count + " strings");
        }

        public static int getStringCount(string prefix)
        {
            int count = 0;
            // Counts consecutive keys prefix_0, prefix_1 and so on up to the first gap; with
            // tip_0, tip_1 and tip_3 it returns 2.
            while (mStrings.ContainsKey(prefix + "_" + count))
            {
                count++;
            }
            return count;
        }
    }
}
