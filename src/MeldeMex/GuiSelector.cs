/*
 * Shows one option of a list between two arrow buttons. The constructor sizes the control from the
 * widest option measured in a label style. Each render draws the current option and checks both
 * arrows, and a click moves the index by one with wraparound, plays the click sound and reports
 * the selector, its tag and the new index. The setters change only the content or style used by
 * the next render.
 */
using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// One option of a list between a left and a right arrow button; the arrows step through the
    /// options, wrapping at both ends, and report the new index through the callback.
    /// </summary>
    public class GuiSelector : GuiControl
    {
        private readonly GUIContent mContent = new GUIContent();
        private GUIStyle mGuiStyle;
        private string[] mOptions;
        private int mIndex;
        /// <summary>
        /// Handed back unchanged to the callback together with the sender and the new index.
        /// </summary>
        private object mTag;
        private SelectorCallback mCallback;
        private Color mArrowColor = Constants.ColorWhite;

        public GuiSelector(string[] options, int index, GuiElementSize size, GuiFlags flags, SelectorCallback callback, object tag = null)
        {
            mOptions = options;
            // Not checked here; render reads mOptions[mIndex], so options must be non-empty and
            // index within 0..Length-1.
            mIndex = index;
            mFlags = flags;
            mCallback = callback;
            mTag = tag;

            mGuiStyle = GuiLabel.createStyle(size);
            mGuiStyle.alignment = TextAnchor.MiddleCenter;

            // The arrows are square buttons as tall as the selector, with the widest option
            // between them.
            float height = GuiConstants.getTextButtonSize(size);
            float width = 0.0f;
            foreach (string option in options)
            {
                width = Mathf.Max(width, mGuiStyle.CalcSize(new GUIContent(option)).x);
            }
            // A button size of 30 and a widest option of 50 give a 110x30 control: one 30-wide
            // arrow on each side of the label.
            mRect.size = new Vector2(width + height * 2.0f, height);
        }

        public override void render()
        {
            float arrowSize = mRect.height;
            mContent.text = mOptions[mIndex];
            GUI.Label(new Rect(mRect.x + arrowSize, mRect.y, mRect.width - arrowSize * 2.0f, arrowSize), mContent, mGuiStyle);

            // The previous content colour is saved and restored so the arrow tint does not leak
            // into controls drawn later.
            Color contentColor = GUI.contentColor;
            GUI.contentColor = mArrowColor;
            int step = 0;
            if (GUI.Button(new Rect(mRect.x, mRect.y, arrowSize, arrowSize), "<", getButtonStyle()))
            {
                step = -1;
            }
            // Both arrows are checked every pass; if both report a click in the same pass, the
            // right arrow wins because its step is assigned last.
            if (GUI.Button(new Rect(mRect.x + mRect.width - arrowSize, mRect.y, arrowSize, arrowSize), ">", getButtonStyle()))
            {
                step = 1;
            }
            GUI.contentColor = contentColor;

            if (step != 0)
            {
                // Adding Length keeps the sum non-negative, because C# % keeps the sign of the
                // dividend. With 3 options, index 0 and step -1 give 2; index 2 and step +1 give
                // 0.
                mIndex = (mIndex + step + mOptions.Length) % mOptions.Length;
                playSound(SkinSound.Click);
                mCallback(this, mTag, mIndex);
            }
        }

        public void setTooltip(string tooltip)
        {
            // mContent is the label's content, so the tooltip applies to the middle label only,
            // not to the arrows.
            mContent.tooltip = tooltip;
        }

        public void setSkinFont(SkinFont font)
        {
            // Applies the skin's font definition to this selector's own style; the width measured
            // in the constructor is kept.
            GuiManager.Instance.getSkin().getFontDefinition(font).applyToStyle(mGuiStyle);
        }

        public void setTextColor(Color color)
        {
            mGuiStyle.normal.textColor = color;
        }

        public void setArrowColor(Color color)
        {
            mArrowColor = color;
        }
    }
}
