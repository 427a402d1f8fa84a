/*
 * A checkbox control drawn as a skinned button that shows the checkbox texture while its value is
 * true. A click flips the value, passes the tag and new value to the callback and plays the skin's
 * click sound. onEvent simply calls render, so the same button call draws on repaint and detects
 * clicks on input events.
 */
using UnityEngine;

namespace MeldeMex
{
    public class GuiToggle : GuiControl
    {
        /// <summary>
        /// Reused on every call; only its image changes with the value, and the tooltip is set once
        /// by the second constructor.
        /// </summary>
        private readonly GUIContent mContent = new GUIContent();
        private Texture2D mActiveTexture;
        private GUIStyle mGuiStyle;
        /// <summary>
        /// Handed back unchanged as the callback's first argument.
        /// </summary>
        private object mTag;
        private bool mValue;
        private GuiElementSize mElementSize;
        private ToggleCallback mCallback;
        
        public GuiToggle(GuiElementSize size, ToggleCallback callback = null, object tag = null)
        {
            mElementSize = size;
            mRect.size = calculateSize();
            
            mCallback = callback;
            mTag = tag;
            
            mActiveTexture = GuiManager.Instance.getSkin().getTexture(SkinTexture.Checkbox);
        }
        
        public GuiToggle(GuiElementSize size, string tooltip, ToggleCallback callback = null, object tag = null)
        {
            mElementSize = size;
            mRect.size = calculateSize();
            
            mCallback = callback;
            mTag = tag;
            
            mContent.tooltip = tooltip;
            
            mActiveTexture = GuiManager.Instance.getSkin().getTexture(SkinTexture.Checkbox);
        }
        
        /// <summary>
        /// Uses the icon size one step below the requested size, clamped at the smallest. Index 2
        /// gives the index 1 icon of 32 reference pixels, which is 32 by 32 on a 1080-pixel screen;
        /// index 0 stays at 24.
        /// </summary>
        private Vector2 calculateSize()
        {
            int size = Mathf.Max((int)mElementSize - 1, 0);
            float iconSize = GuiConstants.getIconSize((GuiElementSize)size);
            return new Vector2(iconSize, iconSize);
        }
        
        public override void render()
        {
            createStyle();
            
            mContent.image = mValue ? mActiveTexture : null;
            
            // True only on the input event that completes a click, never on repaint.
            if (GUI.Button(mRect, mContent, mGuiStyle))
            {
                mValue = !mValue;
                
                if (mCallback != null)
                {
                    mCallback(mTag, mValue);
                }
                
                SfxDefinition2D sound = GuiManager.Instance.getSkin().getSound(SkinSound.Click);
                SfxPlayer.Instance.play2D(sound);
            }
        }

        public override void onEvent()
        {
            render();
        }

        private void createStyle()
        {
            if (mGuiStyle == null)
            {
                GuiManager guiManager = GuiManager.Instance;
                mGuiStyle = new GUIStyle(GUI.skin.button);
                
                GuiSkin guiSkin = guiManager.getSkin();
                if (guiSkin != null)
                {
                    mGuiStyle.padding = new RectOffset(0, 0, 0, 0);
                    mGuiStyle.normal.background = guiSkin.getTexture(SkinTexture.Button);
                    mGuiStyle.hover.background = guiSkin.getTexture(SkinTexture.ButtonHover);
                    mGuiStyle.active.background = guiSkin.getTexture(SkinTexture.ButtonActive);
                }
            }
        }

        /// <summary>
        /// Sets the state without invoking the callback or playing a sound.
        /// </summary>
        public void setValue(bool value)
        {
            mValue = value;
        }
    }
}
