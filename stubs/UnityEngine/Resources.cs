// Plain stand-in for the Unity engine API: Resources, reading the Resources folder beside the game; art loads give blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] mBytes;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text) { mBytes = Encoding.UTF8.GetBytes(text); }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            mBytes = bytes;
        }

        public byte[] bytes { get { return (byte[])mBytes.Clone(); } }

        public string text
        {
            get
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(mBytes), Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        private const string PrefabExtension = ".prefab";

        private static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

        private static string sRootPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Not Unity API: the folder Resources reads (settable for tests).
        /// </summary>
        public static string RootPath
        {
            get { return sRootPath; }
            set { sRootPath = value; sCache.Clear(); }
        }

        internal static void clearCache() { sCache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>
        /// Repeated loads of one path give the same asset, as in Unity.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            string key = type.FullName + "|" + path;
            if (sCache.TryGetValue(key, out Object cached) && cached)
            {
                return cached;
            }
            Object asset = loadUncached(path, type);
            if (asset != null)
            {
                sCache[key] = asset;
            }
            return asset;
        }

        private static Object loadUncached(string path, Type type)
        {
            string name = lastPart(path);
            Object placeholder = createPlaceholder(type, name);
            if (placeholder != null)
            {
                return placeholder;
            }
            if (type == typeof(GameObject))
            {
                return loadPrefab(path, name);
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = findFile(path);
                if (file != null)
                {
                    return new TextAsset(name, File.ReadAllBytes(file));
                }
                if (type == typeof(Object) && findPrefabFile(path) != null)
                {
                    return loadPrefab(path, name);
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        /// <summary>
        /// Every asset of that type under the folder and its subfolders, ordered by path.
        /// </summary>
        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> result = new List<Object>();
            string folder = resolveDirectory(path);
            if (folder == null)
            {
                return result.ToArray();
            }
            string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string extension = Path.GetExtension(file);
                if (extension == ".meta")
                {
                    continue;
                }
                string relative = Path.GetRelativePath(RootPath, file).Replace(Path.DirectorySeparatorChar, '/');
                string assetPath = relative.Substring(0, relative.Length - extension.Length);
                bool isPrefab = extension == PrefabExtension;
                if ((type == typeof(GameObject) && isPrefab) || (!isPrefab && type != typeof(GameObject)))
                {
                    Object asset = Load(assetPath, type);
                    if (asset != null)
                    {
                        result.Add(asset);
                    }
                }
            }
            return result.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in sCache.Where(pair => ReferenceEquals(pair.Value, assetToUnload)).Select(pair => pair.Key).ToList())
            {
                sCache.Remove(key);
            }
        }

        private static Object createPlaceholder(Type type, string name)
        {
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                return new Texture2D(64, 64) { name = name };
            }
            if (type == typeof(Material))
            {
                return new Material { name = name };
            }
            if (type == typeof(Font))
            {
                return new Font(name);
            }
            if (type == typeof(Mesh))
            {
                return new Mesh { name = name };
            }
            if (type == typeof(AudioClip))
            {
                return new AudioClip { name = name };
            }
            if (type == typeof(Sprite))
            {
                return new Sprite { name = name };
            }
            return null;
        }

        /// <summary>
        /// Lines are "child/path" or "child/path: Full.Type.Name"; an empty path is the root. An
        /// anchor's local position may follow its path: "child/path @ x y z".
        /// </summary>
        private static GameObject loadPrefab(string path, string name)
        {
            GameObject root = new GameObject(name, false);
            string file = findPrefabFile(path);
            // With no prefab file this stub still returns an empty object named after the path,
            // whereas Unity's Load returns null for a missing prefab.
            if (file == null)
            {
                return root;
            }
            foreach (string rawLine in File.ReadAllLines(file))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                int colon = line.IndexOf(':');
                string childPath = (colon >= 0 ? line.Substring(0, colon) : line).Trim();
                string typeName = colon >= 0 ? line.Substring(colon + 1).Trim() : string.Empty;
                string[] at = childPath.Split('@');
                childPath = at[0].Trim();
                GameObject target = root;
                foreach (string part in childPath.Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    Transform child = target.transform.Find(part);
                    if (child == null)
                    {
                        child = new GameObject(part, false).transform;
                        child.SetParent(target.transform, false);
                    }
                    target = child.gameObject;
                }
                if (at.Length > 1)
                {
                    float[] xyz = at[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    target.transform.localPosition = new Vector3(xyz[0], xyz[1], xyz[2]);
                }
                if (typeName.Length > 0)
                {
                    Type componentType = findType(typeName);
                    if (componentType == null)
                    {
                        Debug.LogWarning("Prefab " + path + ": unknown component type " + typeName);
                    }
                    else
                    {
                        target.AddComponent(componentType);
                    }
                }
            }
            return root;
        }

        private static Type findType(string fullName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        private static string lastPart(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash >= 0 ? path.Substring(slash + 1) : path;
        }

        /// <summary>
        /// The folder of a Resources path, matching each part without regard to case.
        /// </summary>
        private static string resolveDirectory(string path)
        {
            string current = RootPath;
            if (!Directory.Exists(current))
            {
                return null;
            }
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                string next = Directory.GetDirectories(current)
                    .FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        private static string findFile(string path)
        {
            string name = lastPart(path);
            string folder = resolveDirectory(path.Substring(0, path.Length - name.Length));
            if (folder == null)
            {
                return null;
            }
            string[] files = Directory.GetFiles(folder);
            Array.Sort(files, StringComparer.Ordinal);
            return files.FirstOrDefault(f => Path.GetExtension(f) != PrefabExtension && Path.GetExtension(f) != ".meta" &&
                string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }

        private static string findPrefabFile(string path)
        {
            string name = lastPart(path);
            string folder = resolveDirectory(path.Substring(0, path.Length - name.Length));
            if (folder == null)
            {
                return null;
            }
            return Directory.GetFiles(folder)
                .FirstOrDefault(f => string.Equals(Path.GetFileName(f), name + PrefabExtension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
