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
            foreach (Match match in Regex.Matches(text, "{(\\w+)}"))
            {
                GameAction action;
                if (Enum.TryParse(match.Groups[1].Value, out action))
                {
                    string key = GameUtil.getKey(action).ToString();
                    text = text.Replace(match.Value, (flags & ReplacementFlags.Html) != 0 ? "<b>" + key + "</b>" : key);
                }
            }
            return text;
        }
    }
}
