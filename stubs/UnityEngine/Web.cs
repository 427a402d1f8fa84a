// Plain stand-in for the Unity engine API: WWW, of which only the URL escaping is used.
using System;

namespace UnityEngine
{
    public class WWW
    {
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }
}
