using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Base for elements the player clicks: they draw through GUI.Button, which also detects the
    /// click, so input events run the same code as the Repaint.
    /// </summary>
    public abstract class GuiControl : GuiElement
    {
        private GUIStyle mButtonStyle;

        public override void onEvent()
        {
            render();
        }

        /// <summary>
        /// Built on first use, because GUI.skin can only be read inside an OnGUI call.
        /// </summary>
        protected GUIStyle getButtonStyle()
        {
            if (mButtonStyle == null)
            {
                GuiSkin guiSkin = GuiManager.Instance.getSkin();
                mButtonStyle = new GUIStyle(GUI.skin.button);
                mButtonStyle.padding = new RectOffset(0, 0, 0, 0);
                mButtonStyle.normal.background = guiSkin.getTexture(SkinTexture.Button);
                mButtonStyle.hover.background = guiSkin.getTexture(SkinTexture.ButtonHover);
                mButtonStyle.active.background = guiSkin.getTexture(SkinTexture.ButtonActive);
            }
            return mButtonStyle;
        }

        protected void playSound(SkinSound sound)
        {
            SfxPlayer.Instance.play2D(GuiManager.Instance.getSkin().getSound(sound));
        }
    }
}
