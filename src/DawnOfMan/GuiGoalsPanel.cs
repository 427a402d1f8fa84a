/*
 * Builds a top-aligned GUI panel listing goals and an optional hint, and removes it again on
 * request. The constructor lays out a two-column grid in which each goal's localized description
 * sits beside a bold completed or pending label, or beside an empty spacer when the goal hides its
 * status. The panel is registered with GuiManager as soon as it is constructed, so the owner must
 * call destroy to take it off screen.
 */
using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan {
    public class GuiGoalsPanel {
        private GuiPanel mPanel;

        public GuiGoalsPanel(List<GoalData> goals, string hintId) {
            GuiGridLayout goalsLayout = new GuiGridLayout(2, GuiFlags.None);
            goalsLayout.setOuterMargin(GuiConstants.getMargin());

            // Every goal adds exactly two cells, so each goal fills one grid row. Without the
            // spacer below, later goals would shift into the wrong column.
            for (int i = 0; i < goals.Count; ++i) {
                // The description key is "goal_" plus the goal's id, run through StringReplacer
                // with HTML replacements before display.
                string goalString = StringReplacer.replace(StringList.get("goal_" + goals[i].Goal.Value.getId()), ReplacementFlags.Html);

                var goalStatus = new GuiLabel(goalString, GuiElementSize.Small, GuiFlags.HtmlAndWordWrap);
                goalStatus.setTextColor(GuiSettings.Instance.TextColor);
                goalsLayout.add(goalStatus);

                if (goals[i].Goal.Value.hasToShowStatus())
                {
                    if (goals[i].Completed)
                    {
                        var completedGoalString = new GuiLabel(StringList.get("goal_completed"), GuiElementSize.Small);
                        completedGoalString.setTextColor(GuiSettings.Instance.TextColorBright);
                        completedGoalString.setSkinFont(SkinFont.Bold);
                        completedGoalString.setAlignment(TextAnchor.UpperCenter);
                        goalsLayout.add(completedGoalString);
                    } else {
                        var pendingGoalString = new GuiLabel(StringList.get("goal_pending"), GuiElementSize.Small);
                        pendingGoalString.setTextColor(GuiSettings.Instance.TextColor);
                        pendingGoalString.setSkinFont(SkinFont.Bold);
                        pendingGoalString.setAlignment(TextAnchor.UpperCenter);
                        goalsLayout.add(pendingGoalString);
                    }
                } else {
                    goalsLayout.add(new GuiSpacing(0));
                }
            }

            // A null hintId omits the hint. When a hint is present, it is added as a single cell
            // after the last goal row.
            if (hintId != null) {
                string hintString = StringReplacer.replace(StringList.get(hintId), ReplacementFlags.Html);
                var hintLabel = new GuiLabel(hintString, GuiElementSize.Small, GuiFlags.HtmlAndWordWrap);
                hintLabel.setTextColor(GuiSettings.Instance.TextColor);
                goalsLayout.add(hintLabel);
            }

            mPanel = Singleton<GuiManager>.Instance.createPanel(goalsLayout, AlignmentFlags.Top,  GuiPanelFlags.SmallTexture);
        }

        public void destroy() {
            Singleton<GuiManager>.Instance.removePanel(mPanel);
            mPanel = null;
        }
    }
}
