using System;
using System.Text.RegularExpressions;

namespace DawnOfMan
{
    /// <summary>
    /// Fills the placeholders of goal and hint texts: `{CameraMoveForward}` (a GameAction name)
    /// becomes the key bound to it.
    /// </summary>
    public static class StringReplacer
    {
        public static string replace(string text, ReplacementFlags flags)
        {
            return Regex.Replace(text, "{(\\w+)}", match =>
            {
                GameAction action;
                if (!Enum.TryParse(match.Groups[1].Value, out action))
                {
                    return match.Value;
                }
                string key = GameUtil.getKey(action).ToString();
                return (flags & ReplacementFlags.Html) != 0 ? "<b>" + key + "</b>" : key;
            });
        }
    }
}
