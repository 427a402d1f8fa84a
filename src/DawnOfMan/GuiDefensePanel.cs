/*
 * Builds the defense panel as a two-column grid, with a row of titles above two alert-level toggle
 * buttons and two gate buttons. The alert buttons are kept in mAlertButtons at the integer value
 * of their level, so onAlert can clear them all, select one and pass that level to the settlement
 * manager. The gate buttons only call setGatesOpen with true or false. createLayout must run
 * before populateLayout, because populateLayout works on the grid that createLayout assigns.
 */
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
    public class GuiDefensePanel : GuiInfoPanel
    {
        private GuiGridLayout mMainLayout = null;
        /// <summary>
        /// Holds two slots, one for each alert button that populateLayout creates.
        /// createAlertButton writes each button at the integer value of its level, so those values
        /// must be 0 and 1.
        /// </summary>
        private GuiButtonToggle[] mAlertButtons = new GuiButtonToggle[2];

        public GuiDefensePanel()
        {
        }

        /// <summary>
        /// Create the layout for the GUI element.
        /// </summary>
        protected override GuiLayout createLayout()
        {
            // With two columns, the four adds in populateLayout form one row of two titles, then
            // one row with the alert group and the gate group.
            mMainLayout = new GuiGridLayout(2, GuiFlags.None);

            mMainLayout.setOuterMargin(0);
            populateLayout();
            return mMainLayout;
        }

        public void populateLayout()
        {
            // Clearing first means populateLayout can run again without adding a second copy of
            // the rows.
            mMainLayout.clear();

            GuiGridLayout alertLayout = new GuiGridLayout(-1, GuiFlags.None);
            mMainLayout.setInnerMargin(0);

            alertLayout.add(createAlertButton(AlertLevel.NoAlert, Icon.AlertLevelNoAlert));
            alertLayout.add(createAlertButton(AlertLevel.Alert, Icon.AlertLevelAlert));
            alertLayout.setBackground(SkinTexture.BoxLayout, BackgroundType.Mosaic);

            GuiGridLayout gateLayout = new GuiGridLayout(-1, GuiFlags.None);
            gateLayout.add(createGateButton(GlobalResources.getIcon(Icon.OpenGates),
                                            StringList.get("tooltip_open_all_gates"),
                                            openGates));
            gateLayout.add(createGateButton(GlobalResources.getIcon(Icon.CloseGates),
                                            StringList.get("tooltip_close_all_gates"),
                                            closeGates));
            gateLayout.setBackground(SkinTexture.BoxLayout, BackgroundType.Mosaic);
            
            // The titles are added before the groups so that each title sits above its group in
            // the two-column grid.
            mMainLayout.add(createTitleLabel(StringList.get("defense_alert_level")));
            mMainLayout.add(createTitleLabel(StringList.get("defense_gates")));
            mMainLayout.add(alertLayout);
            mMainLayout.add(gateLayout);
        }

        private GuiElement createGateButton(Texture2D icon, string text, VoidCallback callback)
        {
            GuiButton button = new GuiButton(icon, text, GuiElementSize.Medium, callback);
            return new GuiModifier(button,
                                   GuiSettings.Instance.ButtonIconColor,
                                   ColorModifierType.ContentColor);
        }

        private GuiLabel createTitleLabel(string str)
        {
            GuiLabel label = new GuiLabel(str, GuiElementSize.Medium);
            label.setTextColor(GuiSettings.Instance.TextColor);
            return label;
        }

        private GuiElement createAlertButton(AlertLevel alertLevel,
                                             Icon icon)
        {
            // The tooltip key comes from the enum name of the level, so a new level needs a
            // matching string entry.
            string tooltip = StringList.get("tooltip_" + alertLevel.ToString().camelCaseToLowerCase());
            GuiButtonToggle button = new GuiButtonToggle(GlobalResources.getIcon(icon),
                                                         tooltip,
                                                         GuiElementSize.Medium,
                                                         onAlert,
                                                         alertLevel);
            // Kept so that onAlert can later reset every alert button.
            mAlertButtons[(int)alertLevel] = button;
            button.setToggleCallback(onToggle, alertLevel);

            // The button starts selected when it matches the settlement's current level, so the
            // panel opens showing the live state.
            if(SettlementManager.CurrentInstance.getAlertLevel() == alertLevel)
            {
                button.setValue(true);
            }

            return new GuiModifier(button,
                                   GuiSettings.Instance.ButtonIconColor,
                                   ColorModifierType.ContentColor);
        }

        /// <summary>
        /// parameter is the boxed AlertLevel that was given to the button. Every button is cleared
        /// before the chosen one is set, so only one stays active.
        /// </summary>
        private void onAlert(object parameter)
        {
            for(int i = 0; i < mAlertButtons.Length; i++)
            {
                mAlertButtons[i].setValue(false);
            }

            mAlertButtons[(int)parameter].setValue(true);

            SettlementManager.CurrentInstance.setAlertLevel((AlertLevel)parameter);
        }

        private void onToggle(object tag, bool active)
        {
            // The active flag is ignored. Toggling a selected button off runs onAlert, which sets
            // it back on, so the selection never ends up empty.
            onAlert(tag);
        }

        private void openGates()
        {
            SettlementManager.CurrentInstance.setGatesOpen(true);
        }

        private void closeGates()
        {
            SettlementManager.CurrentInstance.setGatesOpen(false);
        }

        public override string getTitle()
        {
            return StringList.get("panel_defense");
        }

        public override Texture2D getIcon()
        {
            return GlobalResources.getIcon(Icon.Defense);
        }

        public override GameAction getGameAction()
        {
            return GameAction.OpenPanelDefense;
        }
    }
}
