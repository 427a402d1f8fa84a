/*
 * Builds the limits panel, where each Limit from LimitsManager appears as an icon plus a selector
 * for its value. populateLayout clears the root and adds six titled sections separated by spacers:
 * food and drink, clothing, material, tools, transport and domestic. A limit with an entity type
 * is matched by flag, or for transport by exact type. A limit without an entity type is matched by
 * whether its subcategory is in the array passed to the section. The public static builders also
 * create selector cells; their change handler writes the picked index back to the Limit and
 * reloads the tooltips from it.
 */
using System;
using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    public class GuiLimitsPanel : GuiInfoPanel
    {
        private GuiGridLayout mMainLayout;

        public GuiLimitsPanel()
        {
        }

        protected override GuiLayout createLayout()
        {
            mMainLayout = new GuiGridLayout(1);
            mMainLayout.setOuterMargin(0);
            populateLayout();
            return mMainLayout;
        }

        public void populateLayout()
        {
            // Clearing lets the panel be rebuilt with no repeated sections.
            mMainLayout.clear();

            // Food and drink get the food subcategory list, so limits that have only a subcategory
            // and no entity type also appear in this section.
            createCategory(EntityFlags.Food | EntityFlags.Drink, ResourceType.FoodSubCategories);
            mMainLayout.add(new GuiSpacing(1, 1));
            createCategory(EntityFlags.Clothing);
            mMainLayout.add(new GuiSpacing(1, 1));
            createCategory(EntityFlags.Material);
            mMainLayout.add(new GuiSpacing(1, 1));
            createSubCategories(EntityFlags.Tool, ResourceType.ToolSubCategories);
            mMainLayout.add(new GuiSpacing(1, 1));
            // The transport section is chosen by exact type instead of a flag; the type argument
            // also switches its title to the transport string.
            createCategory(EntityFlags.None, null, typeof(TransportType));
            mMainLayout.add(new GuiSpacing(1, 1));
            createCategory(EntityFlags.Domestic);
        }

        /// <summary>
        /// category selects limits by entity flag; subCategories and type are optional extra ways
        /// to match a limit.
        /// </summary>
        private void createCategory(EntityFlags category, SubCategory[] subCategories = null, System.Type type = null)
        {
            GuiGridLayout layout = new GuiGridLayout(6);
            layout.setBackground(SkinTexture.BoxLayout, BackgroundType.Mosaic);
            layout.setOuterMargin(GuiConstants.getMargin());
            layout.setInnerMargin(GuiConstants.getMargin());

            List<Limit> limitList = LimitsManager.CurrentInstance.getLimits();
            foreach (Limit limit in limitList)
            {
                EntityType entityType = limit.getEntityType();
                // A limit with an entity type is kept if it has any of the flags or its runtime
                // type equals type exactly, so subclasses do not match; when type is null the type
                // test is always false. A limit without an entity type is kept only if
                // subCategories is non-null and contains its subcategory.
                if (entityType != null)
                {
                    if (entityType.hasAnyFlag(category) || entityType.GetType() == type)
                    {
                        layout.add(createResourceLimitLayout(limit));
                    }
                }
                else if (subCategories != null && Array.IndexOf(subCategories, limit.getSubCategory()) != -1)
                {
                    layout.add(createResourceLimitLayout(limit));
                }
            }

            // Transport has no flag-based name, so its title is looked up directly; all other
            // titles use GuiResourcesPanel.getCategoryName.
            GuiLabel sectionLabel = new GuiLabel(type == typeof(TransportType) ? StringList.get("transport") : GuiResourcesPanel.getCategoryName(category),
                GuiElementSize.Medium, GuiFlags.AutoSize, float.MaxValue);
            sectionLabel.setTextColor(GuiSettings.Instance.TextColor);
            mMainLayout.add(sectionLabel);
            mMainLayout.add(layout);
        }

        /// <summary>
        /// Matches limits like createCategory, but with no type test, and uses GuiFlags.Background
        /// in place of the mosaic box background.
        /// </summary>
        private void createSubCategories(EntityFlags category, SubCategory[] subCategories)
        {
            GuiGridLayout layout = new GuiGridLayout(6, GuiFlags.Background);
            layout.setOuterMargin(GuiConstants.getMargin());
            layout.setInnerMargin(GuiConstants.getMargin());

            List<Limit> limitList = LimitsManager.CurrentInstance.getLimits();
            foreach (Limit limit in limitList)
            {
                EntityType entityType = limit.getEntityType();
                if (entityType == null)
                {
                    if (subCategories != null && Array.IndexOf(subCategories, limit.getSubCategory()) != -1)
                    {
                        layout.add(createResourceLimitLayout(limit));
                    }
                }
                else if (entityType.hasAnyFlag(category))
                {
                    layout.add(createResourceLimitLayout(limit));
                }
            }


            GuiLabel sectionLabel = new GuiLabel(GuiResourcesPanel.getCategoryName(category), GuiElementSize.Medium, GuiFlags.AutoSize, float.MaxValue);
            sectionLabel.setTextColor(GuiSettings.Instance.TextColor);
            mMainLayout.add(sectionLabel);
            mMainLayout.add(layout);
        }

        private void createCategories()
        {
        }

        public static GuiLayout createResourceLimitLayout(ResourceType resourceType)
        {
            // Looks up the limit for this resource type and builds the same icon-plus-selector
            // cell from it.
            return createResourceLimitLayout(LimitsManager.CurrentInstance.findLimit(resourceType));
        }

        public static GuiLayout createResourceLimitLayout(Limit limit)
        {
            // The tooltip read here is only the starting one; the selector's change handler
            // replaces it on both controls.
            string tooltip = limit.getTooltip();

            GuiGridLayout layout = new GuiGridLayout(2);
            layout.setInnerMargin(GuiConstants.getMargin() * 0.25f);
            layout.setOuterMargin(0);

            GuiLabel iconLabel = new GuiLabel(limit.getIcon(), (StringCallback)null, tooltip, GuiElementSize.Medium);
            // The icon is left untinted only when the limit's subcategory is SubCategory.Count and
            // its entity type is a ResourceType; every other limit's icon is tinted with
            // IconColor.
            if (limit.getSubCategory() != SubCategory.Count || !(limit.getEntityType() is ResourceType))
            {
                layout.add(new GuiModifier(iconLabel, GuiSettings.Instance.IconColor, ColorModifierType.Color));
            }
            else
            {
                layout.add(iconLabel);
            }

            // The selector starts at the limit's current option index; on change it stores the new
            // index on the limit, then reads the tooltip again so both the selector and the
            // captured icon label show the new value.
            GuiSelector selector = new GuiSelector(Limit.Options, limit.getValueOptionIndex(), GuiElementSize.Small, GuiFlags.CenterVertically,
                delegate (GuiSelector guiSelector, object tag, int value)
                {
                    limit.setLimitIndex(value);
                    string newTooltip = limit.getTooltip();
                    guiSelector.setTooltip(newTooltip);
                    iconLabel.setTooltip(newTooltip);
                });
            // Width is fixed at 3.5 times the selector's height, e.g. a height of 20 gives a width
            // of 70.
            selector.setWidth( selector.getSize().y * 3.5f);
            selector.setTooltip(tooltip);
            selector.setSkinFont(SkinFont.Bold);
            selector.setTextColor(GuiSettings.Instance.TextColor);
            selector.setArrowColor(GuiSettings.Instance.TextColor);

            layout.add(selector);

            return layout;
        }

        /// <summary>
        /// Builds a standalone selector with no icon, centered horizontally; its change handler
        /// updates only its own tooltip.
        /// </summary>
        public static GuiSelector createResourceLimitSelector(Limit limit)
        {
            GuiSelector selector = new GuiSelector(Limit.Options, limit.getValueOptionIndex(), GuiElementSize.Small,
                GuiFlags.CenterHorizontally,
                delegate (GuiSelector guiSelector, object tag, int value)
                {
                    limit.setLimitIndex(value);
                    string newTooltip = limit.getTooltip();
                    guiSelector.setTooltip(newTooltip);
                });
            string tooltip = limit.getTooltip();
            selector.setWidth( selector.getSize().y * 3.5f);
            selector.setTooltip(tooltip);
            selector.setSkinFont(SkinFont.Bold);
            selector.setTextColor(GuiSettings.Instance.TextColor);
            selector.setArrowColor(GuiSettings.Instance.TextColor);

            return selector;
        }

        public override string getTitle()
        {
            return StringList.get("limits");
        }

        public override string getHelpId()
        {
            // Help identifier the panel framework uses for this panel's help page.
            return "resource_limits";
        }

        public override Texture2D getIcon()
        {
            return GlobalResources.getIcon(Icon.ResourceLimits);
        }

        public override GameAction getGameAction()
        {
            return GameAction.OpenPanelLimits;
        }
    }
}
