using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Progress bar: a dark background with a coloured part as wide as the value (0 to 1). Both the
    /// value and the text, shown as the bar's tooltip, are read on every draw.
    /// </summary>
    public class GuiBar : GuiElement
    {
        private readonly GUIContent mContent = new GUIContent();
        private readonly GUIStyle mGuiStyle = new GUIStyle();
        private StringCallback mTextCallback;
        private FloatCallback mValueCallback;
        private Color mColor = Constants.ColorWhite;

        public GuiBar(StringCallback textCallback, FloatCallback valueCallback, GuiElementSize size, GuiFlags flags)
        {
            mTextCallback = textCallback;
            mValueCallback = valueCallback;
            mFlags = flags;
            // As tall as an icon of the same size and three times as wide.
            float iconSize = GuiConstants.getIconSize(size);
            mRect.size = new Vector2(iconSize * 3.0f, iconSize);
        }

        public override void render()
        {
            GUI.DrawTexture(mRect, Constants.getBlackTexture());

            Color color = GUI.color;
            GUI.color = mColor;
            GUI.DrawTexture(new Rect(mRect.x, mRect.y, mRect.width * Mathf.Clamp01(mValueCallback()), mRect.height), Texture2D.whiteTexture);
            GUI.color = color;

            mContent.tooltip = mTextCallback();
            GUI.Label(mRect, mContent, mGuiStyle);
        }

        public void setColor(Color color)
        {
            mColor = color;
        }
    }
}
