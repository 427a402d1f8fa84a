/*
 * Owns the GUI skin and every open panel, and drives them from Unity's OnGUI and update loops.
 * onGui sends Repaint events to render, which draws the letterbox bars, the panels, the toast and
 * tooltip panels and finally the fade overlay. Layout events are skipped, and all other events go
 * to onEvent. While any modal panel is open, only the most recently added one renders and receives
 * events, with the tooltip panel drawn over it. Toast timing runs in fixedUpdate, while the toast
 * and tooltip panels are built and removed during render through the same calls used for ordinary
 * panels.
 */
using System.Collections.Generic;
using UnityEngine;
using MeldeMex;

namespace MeldeMex
{
    public class GuiManager : Singleton<GuiManager>
    {
        private GuiSkin mGuiSkin;
        
        /// <summary>
        /// Seconds left before a toast may appear. It is counted down in fixedUpdate and checked in
        /// updateToast.
        /// </summary>
        private float mToastDelay;
        /// <summary>
        /// Seconds the toast stays up. When fixedUpdate brings it to zero or below, the text is
        /// cleared and the toast panel removed.
        /// </summary>
        private float mToastTime;
        private string mToastText;
        
        /// <summary>
        /// Text that replaces the toast whenever less than 0.1 seconds of toast time remain; null
        /// turns this off.
        /// </summary>
        private string mInfoText;
        /// <summary>
        /// Toast text seen on the previous repaint, so updateToast can rebuild the panel when the
        /// text changes.
        /// </summary>
        private string mPreviousToastText;
        
        private GuiPanel mToastPanel;
        private GuiPanel mTooltipPanel;
        /// <summary>
        /// GUI.tooltip from the previous repaint. A change removes the tooltip panel so it can be
        /// rebuilt for the new text.
        /// </summary>
        private string mPreviousTooltip;

        /// <summary>
        /// Turns tooltip text into the layout shown in the tooltip panel; it defaults to
        /// tooltipStringToLayout.
        /// </summary>
        private TooltipCallback mTooltipCallback;

        private readonly PerformanceTimer mRenderTimer = new PerformanceTimer("GuiManager.render()", 0);

        private readonly PerformanceTimer mFixedUpdateTimer = new PerformanceTimer("GuiManager.fixedUpdate()", 0);

        private readonly PerformanceTimer mUpdateTimer = new PerformanceTimer("GuiManager.update()", 0);

        private Color mDefaultTextColor = Constants.ColorWhite;

        /// <summary>
        /// Sets the render and event order. Ordinary panels are inserted at the front and tooltip
        /// panels appended, so tooltip panels draw after all others. Modal panels are kept here as
        /// well.
        /// </summary>
        private List<GuiPanel> mPanels;
        /// <summary>
        /// Modal panels in the order they were added; the last one is the active modal.
        /// </summary>
        private List<GuiPanel> mModalPanels;
        
        private GUISkin mGUIGuiSkin;
        
        /// <summary>
        /// Alpha, from 0 to 1, of the black overlay drawn over everything; 0 turns it off.
        /// </summary>
        private float mFade;
        /// <summary>
        /// Fraction of screen height covered by each black letterbox bar: 0.1 on a 1080-pixel
        /// screen gives two 108-pixel bars.
        /// </summary>
        private float mLetterbox;

        public GuiManager()
        {
            mPanels = new List<GuiPanel>();
            mModalPanels = new List<GuiPanel>();
            
            mTooltipCallback = tooltipStringToLayout;
        }
        
        public void loadSkin(string skinFolderPath)
        {
            mGuiSkin = new GuiSkin(skinFolderPath);
        }

        public GuiPanel createPanel(GuiElement mainElement, string title = "", AlignmentFlags alignment = AlignmentFlags.None, GuiPanelFlags flags = GuiPanelFlags.None)
        {
            GuiPanel panel = new GuiPanel(mainElement, title, alignment, flags);
            addPanel(panel);
            return panel;
        }

        public GuiPanel createPanel(GuiElement mainElement, AlignmentFlags alignment, GuiPanelFlags flags = GuiPanelFlags.None)
        {
            GuiPanel panel = new GuiPanel(mainElement, string.Empty, alignment, flags);
            addPanel(panel);
            return panel;
        }
        
        /// <summary>
        /// Runs the panel's close callback even if the panel was not in the list. It also drops the
        /// panel from the modal list, so the next older modal becomes active.
        /// </summary>
        public void removePanel(GuiPanel panel)
        {
            mPanels.Remove(panel);
            panel.invokeOnCloseCallback();
            
            if (mModalPanels.Contains(panel))
            {
                mModalPanels.Remove(panel);
            }
        }

        /// <summary>
        /// Empties only mPanels, without invoking close callbacks; mModalPanels is not touched.
        /// </summary>
        public void clear()
        {
            mPanels.Clear();
        }

        /// <summary>
        /// A modal panel goes into both lists: the modal list picks the active one, and mPanels
        /// keeps it for update and hit testing.
        /// </summary>
        private void addPanel(GuiPanel panel)
        {
            if (panel.hasAnyFlag(GuiPanelFlags.Modal))
            {
                mModalPanels.Add(panel);
            }
            
            if (panel.hasAnyFlag(GuiPanelFlags.Tooltip))
            {
                mPanels.Add(panel);
            }
            else
            {
                // The newest ordinary panel comes first, so it is drawn first and gets events
                // first.
                mPanels.Insert(0, panel);    
            }
        }

        /// <summary>
        /// Reads Event.current, so it must be called from OnGUI, once for each event.
        /// </summary>
        public void onGui()
        {
            EventType eventType = Event.current.type;
            
            switch (eventType)
            {
                case EventType.Repaint:
                    render();
                    break;
                // Layout events are ignored, so panels get neither a render call nor an onEvent
                // call for them.
                case EventType.Layout:
                    break;
                default:
                    onEvent();
                    break;
            }
        }
        
        /// <summary>
        /// Order matters here. updateToast runs after renderPanels because GUI.tooltip is filled in
        /// while the panels' controls draw. A toast or tooltip panel created there first appears on
        /// the next repaint. The fade is drawn last so it darkens everything.
        /// </summary>
        private void render()
        {
            mRenderTimer.startSample();
            
            renderLetterbox();
            
            renderPanels();
            
            updateToast();

            renderFade();
            
            mRenderTimer.stopSample();
        }

        private void renderLetterbox()
        {
            if (mLetterbox > 0.0f)
            {
                // The bottom bar starts at Screen.height * (1 - mLetterbox) and is given the full
                // screen height, so it extends past the bottom edge.
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height * mLetterbox), Constants.getBlackTexture());
                GUI.DrawTexture(new Rect(0, Screen.height - Screen.height * mLetterbox, Screen.width, Screen.height), Constants.getBlackTexture());
            }
        }

        /// <summary>
        /// Non-repaint input goes only to the active modal panel if there is one. Otherwise every
        /// panel gets it, newest ordinary panel first.
        /// </summary>
        private void onEvent()
        {
            GuiPanel modalPanel = getCurrentModelPanel();
            if (modalPanel != null)
            {
                modalPanel.onEvent();
            }
            else
            {
                for (int n = 0; n < mPanels.Count; n++)
                {
                    mPanels[n].onEvent();
                }
            }
        }

        private void renderPanels()
        {
            // With a modal open, only that modal and the tooltip panel are drawn; the toast panel
            // is not.
            GuiPanel modalPanel = getCurrentModelPanel();
            if (modalPanel != null)
            {
                modalPanel.render();
                if (mTooltipPanel != null)
                {
                    mTooltipPanel.render();
                }
            }
            else
            {
                for (int n = 0; n < mPanels.Count; n++)
                {
                    mPanels[n].render();
                }
            }
        }

        /// <summary>
        /// Returns the most recently added modal panel, or null when none is open.
        /// </summary>
        private GuiPanel getCurrentModelPanel()
        {
            if (mModalPanels.Count > 0)
            {
                return mModalPanels[mModalPanels.Count - 1];
            }
            
            return null;
        }

        /// <summary>
        /// Tints GUI.color black with mFade as alpha, then restores the previous colour so later
        /// drawing is unaffected.
        /// </summary>
        private void renderFade()
        {
            if (mFade > 0.0f)
            {
                Color color = GUI.color;
                GUI.color = new Color(0.0f, 0.0f, 0.0f, mFade);
                GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), Constants.getBlackTexture());
                GUI.color = color;
            }
        }

        private void updateToast()
        {
            // Info text takes over once the toast has less than 0.1 seconds left. Resetting the
            // time to 0.1 lets fixedUpdate expire it soon, and the next repaint restores it, so
            // the info text keeps being shown.
            if (mInfoText != null)
            {
                if (mToastTime < 0.1f)
                {
                    mToastText = mInfoText;
                    mToastTime = 0.1f;
                }
            }

            // A changed toast text replaces the whole panel rather than editing its label.
            if (mToastPanel != null && mToastText != mPreviousToastText)
            {
                removePanel(mToastPanel);
                mToastPanel = null;
            }

            // A new toast panel is built only once any delay has run out, and only for non-empty
            // text. It is placed at 85 percent of the screen height.
            if (mToastText != null && mToastPanel == null && mToastDelay <= 0.0f && mToastText.Length > 0)
            {
                GuiGridLayout gridLayout = new GuiGridLayout(1, GuiFlags.None);
                gridLayout.setOuterMargin(GuiConstants.getMargin() * 0.75f);
                
                GuiLabel label = new GuiLabel(mToastText, GuiElementSize.Small, GuiFlags.AutoSize | GuiFlags.Centered);
                label.setTextColor(mDefaultTextColor);
                
                gridLayout.add(label);
                mToastPanel = createPanel(gridLayout, string.Empty, AlignmentFlags.None, GuiPanelFlags.Tooltip);
                mToastPanel.setY(Screen.height * 0.85f);
            }

            mPreviousToastText = mToastText;

            // GUI.tooltip holds the tooltip of the control under the mouse from the panels just
            // drawn. A change since the last repaint discards the old tooltip panel.
            if (mTooltipPanel != null && GUI.tooltip != mPreviousTooltip)
            {
                removePanel(mTooltipPanel);
                mTooltipPanel = null;
            }
            if (GUI.tooltip != null && GUI.tooltip.Length > 0)
            {
                if (mTooltipPanel == null)
                {
                    GuiLayout layout = mTooltipCallback(GUI.tooltip);
                    mTooltipPanel = createPanel(layout, string.Empty, AlignmentFlags.None, GuiPanelFlags.Tooltip);
                }

                // Input.mousePosition has its origin at the bottom left and GUI coordinates at the
                // top left, hence Screen.height - mousePosition.y.
                Vector2 mousePosition = Input.mousePosition;
                Vector2 size = mTooltipPanel.getSize();
                // Keeps the panel's right edge on screen and places the panel 32 reference pixels
                // below the cursor.
                float x = Mathf.Min(mousePosition.x, Screen.width - size.x);
                float y = Screen.height - mousePosition.y + GuiConstants.getAdjustedSize(32.0f);
                // If that overflows the bottom, the panel goes above the cursor instead. On a
                // 1080-pixel screen with the mouse at GUI y 980 and an 80-pixel panel, 980 + 32 =
                // 1012 exceeds 1000, so y becomes 980 - 80 = 900.
                if (y > Screen.height - size.y)
                {
                    y = Screen.height - mousePosition.y - size.y;
                }
                mTooltipPanel.setPosition(new Vector2(x, y));
            }

            mPreviousTooltip = GUI.tooltip;
        }

        /// <summary>
        /// Default tooltip layout: one column holding a single auto-sized small label in the
        /// default text colour.
        /// </summary>
        public GuiLayout tooltipStringToLayout(string tooltip)
        {
            GuiGridLayout gridLayout = new GuiGridLayout(1, GuiFlags.None);
            gridLayout.setOuterMargin(GuiConstants.getMargin() * 0.75f);
            gridLayout.setInnerMargin(0.0f);
            GuiLabel label = new GuiLabel(tooltip, GuiElementSize.Small, GuiFlags.AutoSize);
            label.setTextColor(mDefaultTextColor);
            gridLayout.add(label);

            return gridLayout;
        }

        /// <summary>
        /// Counts the toast delay and duration down by the time step. When the duration runs out,
        /// the text is cleared and the panel removed at once.
        /// </summary>
        public void fixedUpdate(float timeStep)
        {
            mFixedUpdateTimer.startSample();
            
            if (mToastDelay > 0.0f)
            {
                mToastDelay -= timeStep;
            }

            if (mToastTime > 0.0f)
            {
                mToastTime -= timeStep;
                if (mToastTime <= 0.0f)
                {
                    mToastText = null;
                    if (mToastPanel != null)
                    {
                        removePanel(mToastPanel);
                        mToastPanel = null;
                    }
                }
            }
            
            mFixedUpdateTimer.stopSample();
        }

        public void update(float timeStep)
        {
            mUpdateTimer.startSample();
            
            // The panel count is read once, so panels added during the loop are not updated until
            // the next call.
            for (int n = mPanels.Count, i = 0; i < n; i++)
            {
                mPanels[i].update(timeStep);
            }
            
            mUpdateTimer.stopSample();
        }

        /// <summary>
        /// Replaces any current toast at once. The delay counts down at the same time as toastTime,
        /// so the toast is visible for toastTime - delay seconds: 5 and 2 give about 3 seconds.
        /// </summary>
        public void showToast(string toastText, float toastTime = 5.0f, float delay = 0.0f)
        {
            mToastText = toastText;
            mToastDelay = delay;
            mToastTime = toastTime;
        }

        public void setInfoText(string infoText)
        {
            mInfoText = infoText;
        }
        
        /// <summary>
        /// Tests only visible panels, including modal, toast and tooltip panels, against a point in
        /// GUI coordinates.
        /// </summary>
        public bool isInsideAnyPanels(Vector2 position)
        {
            for (int n = 0; n < mPanels.Count; ++n)
            {
                if (mPanels[n].isVisible())
                {
                    if (mPanels[n].isInside(position))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public GuiSkin getSkin()
        {
            return mGuiSkin;
        }

        public void setTooltipCallback(TooltipCallback tooltipCallback)
        {
            mTooltipCallback = tooltipCallback;
        }

        public bool anyModalPanels()
        {
            return mModalPanels.Count > 0;
        }
        
        public void setLetterBox(float amount)
        {
            mLetterbox = amount;
        }

        public void setFade(float amount)
        {
            mFade = amount;
        }

        public void setDefaultTextColor(Color color)
        {
            mDefaultTextColor = color;
        }

        /// <summary>
        /// Forgetting the previous tooltip makes the next repaint treat the tooltip as changed.
        /// That removes any tooltip panel so it is rebuilt.
        /// </summary>
        public void clearTooltip()
        {
            mPreviousTooltip = null;
        }
    }
}
