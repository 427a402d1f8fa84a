/*
 * An icon button whose square side comes from the element size. Each render draws it, and on a
 * reported click it plays the click sound before calling the callback.
 */
using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Square icon button that runs its callback when clicked.
    /// </summary>
    public class GuiButton : GuiControl
    {
        private readonly GUIContent mContent = new GUIContent();
        private VoidCallback mCallback;

        public GuiButton(Texture2D icon, string tooltip, GuiElementSize size, VoidCallback callback)
        {
            mContent.image = icon;
            mContent.tooltip = tooltip;
            mCallback = callback;
            float buttonSize = GuiConstants.getTextButtonSize(size);
            mRect.size = new Vector2(buttonSize, buttonSize);
        }

        public override void render()
        {
            if (GUI.Button(mRect, mContent, getButtonStyle()))
            {
                playSound(SkinSound.Click);
                // The callback is called without a null check, so a button must be built with a
                // non-null callback.
                mCallback();
            }
        }
    }
}
