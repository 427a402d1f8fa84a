/*
 * Pairs a Unity font with a font style and copies both onto a GUIStyle in one call.
 */
using System;
using UnityEngine;

namespace MeldeMex
{
    [Serializable]
    public class FontDefinition
    {
        public Font Font;
        public FontStyle FontStyle;

        public FontDefinition(Font font, FontStyle fontStyle)
        {
            Font = font;
            FontStyle = fontStyle;
        }

        public void applyToStyle(GUIStyle guiStyle)
        {
            guiStyle.font = Font;
            guiStyle.fontStyle = FontStyle;
        }
    }
}
