/*
 * Loads assets by path from Unity's Resources folders. load logs a warning and returns null for a
 * missing asset, tryLoad returns null silently, and instantiate throws instead and returns a fresh
 * copy.
 */
using System;
using UnityEngine;

namespace MeldeMex
{
    public static class ResourceUtil
    {
        public static T load<T>(string path) where T : UnityEngine.Object
        {
            T resource = tryLoad<T>(path);
            if (resource == null)
            {
                Debug.LogWarning("Resource of type " + typeof(T).Name + " not found: " + path);
            }

            return resource;
        }

        public static T tryLoad<T>(string path) where T : UnityEngine.Object
        {
            T resource = Resources.Load<T>(path);
            return resource;
        }

        public static T instantiate<T>(string path) where T : UnityEngine.Object
        {
            T resource = tryLoad<T>(path);
            if (resource == null)
            {
                throw new Exception("Trying to instantiate " + typeof(T).Name + " that doesn't exist: " + path);
            }

            // Returns a copy made by Object.Instantiate, leaving the loaded asset itself
            // unchanged.
            return GameObject.Instantiate(resource);
        }
    }
}
