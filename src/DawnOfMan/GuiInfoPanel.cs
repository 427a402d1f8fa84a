using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Base of the info panels: shows the layout of the derived panel in a GuiManager panel with its
    /// title and a close button; GameGuiManager toggles it by its GameAction key.
    /// </summary>
    public abstract class GuiInfoPanel
    {
        private GuiPanel mPanel;

        protected abstract GuiLayout createLayout();

        public abstract string getTitle();

        public abstract Texture2D getIcon();

        public abstract GameAction getGameAction();

        public virtual string getHelpId()
        {
            return null;
        }

        /// <summary>
        /// The callback of the panel's top bar button.
        /// </summary>
        public void requestToggle()
        {
            GameGuiManager.CurrentInstance.requestToggle(this);
        }

        public bool isOpen()
        {
            return mPanel != null;
        }

        public void open()
        {
            mPanel = GuiManager.Instance.createPanel(createLayout(), getTitle(), AlignmentFlags.Left, GuiPanelFlags.CloseButton);
            // Also runs when the player closes the panel with its close button.
            mPanel.setOnCloseCallback(onClose);
        }

        public void close()
        {
            if (mPanel != null)
            {
                GuiManager.Instance.removePanel(mPanel);
            }
        }

        /// <summary>
        /// Builds the layout again, so figures read only at build time are brought up to date.
        /// </summary>
        public void refresh()
        {
            if (mPanel != null)
            {
                bool visible = mPanel.isVisible();
                close();
                open();
                mPanel.setVisible(visible);
            }
        }

        public void setVisible(bool visible)
        {
            if (mPanel != null)
            {
                mPanel.setVisible(visible);
            }
        }

        private void onClose()
        {
            mPanel = null;
        }
    }
}
