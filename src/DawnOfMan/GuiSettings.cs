using UnityEngine;

using MeldeMex;

namespace DawnOfMan {

    /// <summary>
    /// Plain stand-in for the fonts and colours set in the editor: the default font in each style
    /// and fixed colours.
    /// </summary>
    public class GuiSettings : Singleton<GuiSettings> {

        public FontDefinition TitleFont = new FontDefinition(null, FontStyle.Bold);
        public FontDefinition MainFont = new FontDefinition(null, FontStyle.Normal);
        public FontDefinition MainFontBold = new FontDefinition(null, FontStyle.Bold);
        public FontDefinition MainFontItalic = new FontDefinition(null, FontStyle.Italic);
        public FontDefinition SmallFont = new FontDefinition(null, FontStyle.Normal);

        public Color TextColor = new Color(0.9f, 0.85f, 0.75f, 1.0f);
        public Color TextColorBright = Color.white;
        public Color TextColorDark = new Color(0.55f, 0.5f, 0.4f, 1.0f);
        public Color IconColor = new Color(0.9f, 0.85f, 0.75f, 1.0f);
        public Color ButtonIconColor = new Color(0.9f, 0.85f, 0.75f, 1.0f);
        public Color BarNeutral = Color.gray;
        public Color BarYellow = Color.yellow;
    }
}
