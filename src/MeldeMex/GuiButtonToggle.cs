using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Square icon button that keeps an on/off value, shown with the pressed button texture while
    /// on. A click flips the value, then runs the click callback and the toggle callback, each with
    /// its own tag.
    /// </summary>
    public class GuiButtonToggle : GuiControl
    {
        private readonly GUIContent mContent = new GUIContent();
        private ObjectCallback mCallback;
        private object mTag;
        private ToggleCallback mToggleCallback;
        private object mToggleTag;
        private bool mValue;

        public GuiButtonToggle(Texture2D icon, string tooltip, GuiElementSize size, ObjectCallback callback, object tag)
        {
            mContent.image = icon;
            mContent.tooltip = tooltip;
            mCallback = callback;
            mTag = tag;
            float buttonSize = GuiConstants.getTextButtonSize(size);
            mRect.size = new Vector2(buttonSize, buttonSize);
        }

        public override void render()
        {
            GUIStyle guiStyle = getButtonStyle();
            guiStyle.normal.background = GuiManager.Instance.getSkin().getTexture(mValue ? SkinTexture.ButtonActive : SkinTexture.Button);
            if (GUI.Button(mRect, mContent, guiStyle))
            {
                mValue = !mValue;
                playSound(SkinSound.Toggle);
                if (mCallback != null)
                {
                    mCallback(mTag);
                }
                if (mToggleCallback != null)
                {
                    mToggleCallback(mToggleTag, mValue);
                }
            }
        }

        public void setToggleCallback(ToggleCallback toggleCallback, object tag)
        {
            mToggleCallback = toggleCallback;
            mToggleTag = tag;
        }

        /// <summary>
        /// Runs no callback and plays no sound.
        /// </summary>
        public void setValue(bool value)
        {
            mValue = value;
        }
    }
}
