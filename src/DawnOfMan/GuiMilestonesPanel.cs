/*
 * Shows every milestone of the current scenario as a large icon label with its localized name and
 * description tooltip. The icon shows whether the milestone is locked or unlocked, with a separate
 * unlocked icon in hardcore mode.
 */
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    public class GuiMilestonesPanel : GuiInfoPanel
    {
        private GuiGridLayout mMainLayout;

        public GuiMilestonesPanel()
        {
        }

        protected override GuiLayout createLayout()
        {
            mMainLayout = new GuiGridLayout(1);
            populateLayout();
            return mMainLayout;
        }

        public void populateLayout()
        {
            mMainLayout.clear();
            // The background and margin are set here, not in createLayout, so they are applied
            // again on each rebuild after the clear.
            mMainLayout.setBackground(SkinTexture.BoxLayout, BackgroundType.Mosaic);
            mMainLayout.setInnerMargin(0);

            GuiGridLayout layout = new GuiGridLayout(2);
            layout.setOuterMargin(0);

            Scenario scenario = Scenario.CurrentInstance;
            int milestoneCount = scenario.getMilestoneCount();
            // Milestones are added in index order from 0 to getMilestoneCount() - 1 into a
            // two-column grid.
            for (int ii = 0; ii < milestoneCount; ii++)
            {
                layout.add(createMilestoneLayout(ii));
            }

            mMainLayout.add(layout);
        }

        private GuiLayout createMilestoneLayout(int milestoneIndex)
        {
            Scenario scenario = Scenario.CurrentInstance;
            Milestone milestone = scenario.getMilestone(milestoneIndex);
            bool unlocked = MilestoneManager.CurrentInstance.isMilestoneUnlocked(milestone);
            // Locked milestones get the locked icon; unlocked ones get the hardcore variant only
            // when the game mode is Hardcore.
            Icon icon = !unlocked ? Icon.MilestoneLocked : (GameModeManager.CurrentInstance.getGameModeType() == GameModeType.Hardcore ? Icon.MilestoneUnlockedHardcore : Icon.MilestoneUnlocked);

            GuiGridLayout layout = new GuiGridLayout(2);
            layout.setOuterMargin(0);

            // Localized keys are built from the milestone id: "milestone_" + id for the name and
            // the same key with a "_description" suffix for the tooltip.
            GuiLabel imageLabel = new GuiLabel(GlobalResources.getIcon(icon), StringList.get("milestone_" + milestone.getId()), GuiElementSize.Large,
                GuiFlags.CenterHorizontally | GuiFlags.CenterVertically);
            imageLabel.setTooltip(StringList.get("milestone_" + milestone.getId() + "_description"));
            imageLabel.setTextColor(GuiSettings.Instance.TextColor);
            imageLabel.setFontSize(GuiConstants.getFontSize(GuiElementSize.Medium));
            layout.add(imageLabel);

            return layout;
        }

        public override string getTitle()
        {
            return StringList.get("panel_milestones");
        }

        public override Texture2D getIcon()
        {
            return GlobalResources.getIcon(Icon.Milestone);
        }

        public override GameAction getGameAction()
        {
            return GameAction.OpenPanelMilestones;
        }
    }
}
