using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Text, an icon, or an icon followed by text. A text callback is read again on every draw,
    /// but the size is taken from its text when the label is built.
    /// </summary>
    public class GuiLabel : GuiElement
    {
        private readonly GUIContent mContent = new GUIContent();
        private GUIStyle mGuiStyle;
        private StringCallback mTextCallback;
        private GuiElementSize mElementSize;
        private float mMaxWidth;

        /// <summary>
        /// With AutoWidth the width fits the text but stays within the given width; without it a
        /// given width is kept as it is.
        /// </summary>
        public GuiLabel(string text, GuiElementSize size, GuiFlags flags = GuiFlags.None, float width = 0.0f)
        {
            mContent.text = text;
            init(size, flags, width);
        }

        public GuiLabel(StringCallback textCallback, GuiElementSize size, GuiFlags flags = GuiFlags.None)
        {
            mTextCallback = textCallback;
            init(size, flags, 0.0f);
        }

        public GuiLabel(Texture2D icon, GuiElementSize size, GuiFlags flags = GuiFlags.None) : this(icon, null, size, flags)
        {
        }

        public GuiLabel(Texture2D icon, string text, GuiElementSize size, GuiFlags flags = GuiFlags.None)
        {
            mContent.image = icon;
            mContent.text = text;
            init(size, flags, 0.0f);
        }

        public GuiLabel(Texture2D icon, StringCallback textCallback, string tooltip, GuiElementSize size = GuiElementSize.Medium)
        {
            mContent.image = icon;
            mContent.tooltip = tooltip;
            mTextCallback = textCallback;
            init(size, GuiFlags.None, 0.0f);
        }

        private void init(GuiElementSize size, GuiFlags flags, float width)
        {
            mElementSize = size;
            mFlags = flags;
            mMaxWidth = width;
            mGuiStyle = createStyle(size);
            mGuiStyle.wordWrap = hasAnyFlag(GuiFlags.HtmlAndWordWrap);
            calculateSize();
        }

        /// <summary>
        /// A plain label style in the skin font for the size. A new GUIStyle rather than a copy of
        /// GUI.skin.label, so labels can be built outside OnGUI. Rich text is on for every label,
        /// because StringList colours its parameters with tags.
        /// </summary>
        internal static GUIStyle createStyle(GuiElementSize size)
        {
            GUIStyle guiStyle = new GUIStyle();
            guiStyle.richText = true;
            guiStyle.fontSize = GuiConstants.getFontSize(size);
            guiStyle.normal.textColor = Constants.ColorWhite;
            GuiManager.Instance.getSkin().getFontDefinition(GuiConstants.getSkinFont(size)).applyToStyle(guiStyle);
            return guiStyle;
        }

        private void calculateSize()
        {
            if (mTextCallback != null)
            {
                mContent.text = mTextCallback();
            }

            // The icon is drawn at the icon size of the element size, left of the text.
            float iconSize = mContent.image != null ? GuiConstants.getIconSize(mElementSize) : 0.0f;
            Vector2 size = string.IsNullOrEmpty(mContent.text) ? Vector2.zero : mGuiStyle.CalcSize(new GUIContent(mContent.text));
            size.x += iconSize;
            if (mMaxWidth > 0.0f && (!hasAnyFlag(GuiFlags.AutoWidth) || size.x > mMaxWidth))
            {
                size.x = mMaxWidth;
            }
            size.y = Mathf.Max(size.y, iconSize);
            mRect.size = size;
        }

        public override void render()
        {
            if (mTextCallback != null)
            {
                mContent.text = mTextCallback();
            }
            GUI.Label(mRect, mContent, mGuiStyle);
        }

        public void setAlignment(TextAnchor alignment)
        {
            mGuiStyle.alignment = alignment;
        }

        /// <summary>
        /// Resizes the label, undoing an earlier setWidth; setSkinFont does the same.
        /// </summary>
        public void setFontSize(int fontSize)
        {
            mGuiStyle.fontSize = fontSize;
            calculateSize();
        }

        public void setSkinFont(SkinFont font)
        {
            GuiManager.Instance.getSkin().getFontDefinition(font).applyToStyle(mGuiStyle);
            calculateSize();
        }

        public void setTextColor(Color color)
        {
            mGuiStyle.normal.textColor = color;
        }

        public void setTooltip(string tooltip)
        {
            mContent.tooltip = tooltip;
        }
    }
}
