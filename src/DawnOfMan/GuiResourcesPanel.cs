/*
 * Builds the resources panel: each resource type appears as an icon label whose text comes from an
 * EntityCounter and whose tooltip is the resource name. Food and drink are shown in one flat grid
 * in the order the manager returns them. Clothing, material and tools are grouped into a separate
 * grid for each subcategory. Every section is a title label followed by a mosaic box in the
 * single-column root. getCategoryName is public and static, and GuiLimitsPanel also uses it for
 * its titles.
 */
using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    public class GuiResourcesPanel : GuiInfoPanel
    {
        private GuiGridLayout mMainLayout;

        public GuiResourcesPanel()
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
            mMainLayout.clear();

            // Food and drink share one section, and it uses the unsorted builder, so it is not
            // split by subcategory.
            createCategoryUnsorted(EntityFlags.Food | EntityFlags.Drink);
            mMainLayout.add(new GuiSpacing(1, 1));
            createCategory(EntityFlags.Clothing);
            mMainLayout.add(new GuiSpacing(1, 1));
            createCategory(EntityFlags.Material);
            mMainLayout.add(new GuiSpacing(1, 1));
            createCategory(EntityFlags.Tool);
        }

        private void createCategory(EntityFlags category)
        {
            GuiGridLayout layout = new GuiGridLayout(1);
            layout.setBackground(SkinTexture.BoxLayout, BackgroundType.Mosaic);
            layout.setOuterMargin(GuiConstants.getMargin());
            layout.setInnerMargin(0);

            List<EntityType> entityTypes = EntityTypeManager.CurrentInstance.getTypeEntities<ResourceType>();
            // Subcategories are bucketed by their integer value, so every resource's
            // getSubCategory() must cast to a value from 0 to 15.
            int subCategoryMaxCount = 16;
            List<ResourceType>[] resourceTypes = new List<ResourceType>[subCategoryMaxCount];
            for (int ii = 0; ii < subCategoryMaxCount; ii++)
            {
                resourceTypes[ii] = new List<ResourceType>();
            }

            // The foreach casts each returned EntityType to ResourceType.
            foreach (ResourceType resourceType in entityTypes)
            {
                resourceTypes[(int)resourceType.getSubCategory()].Add(resourceType);
            }

            for (int ii = 0; ii < subCategoryMaxCount; ii++)
            {
                // Each subcategory gets its own 7-column grid, so a new subcategory always starts
                // on a fresh row; grids that end up empty are left out.
                GuiGridLayout resourceLayout = new GuiGridLayout(7);
                resourceLayout.setOuterMargin(0);
                resourceLayout.setInnerMargin(GuiConstants.getMargin() * 0.5f);
                foreach (ResourceType resourceType in resourceTypes[ii])
                {
                    if (resourceType != null && resourceType.hasAnyFlag(category))
                    {
                        // The counter's getCountString is passed as a callback, so the label text
                        // comes from the counter rather than being fixed when the panel is built.
                        EntityCounter counter = new EntityCounter(resourceType);
                        GuiLabel iconLabel = new GuiLabel(resourceType.getIcon(), counter.getCountString, resourceType.getName());
                        // Labels are three times as wide as they are tall, to leave room for the
                        // count beside the icon.
                        iconLabel.setWidth(iconLabel.getHeight() * 3);
                        resourceLayout.add(iconLabel);
                    }
                }

                if (resourceLayout.getElementCount() > 0)
                {
                    layout.add(resourceLayout);
                }
            }

            GuiLabel sectionLabel = new GuiLabel(getCategoryName(category), GuiElementSize.Medium, GuiFlags.AutoSize, float.MaxValue);
            sectionLabel.setTextColor(GuiSettings.Instance.TextColor);
            mMainLayout.add(sectionLabel);
            mMainLayout.add(layout);
        }

        /// <summary>
        /// Same cells as createCategory, but all matching resources go into one 7-column grid in
        /// manager order.
        /// </summary>
        private void createCategoryUnsorted(EntityFlags category)
        {
            GuiGridLayout layout = new GuiGridLayout(1);
            layout.setBackground(SkinTexture.BoxLayout, BackgroundType.Mosaic);
            layout.setOuterMargin(GuiConstants.getMargin());
            layout.setInnerMargin(0);

            List<EntityType> entityTypes = EntityTypeManager.CurrentInstance.getTypeEntities<ResourceType>();

            GuiGridLayout resourceLayout = new GuiGridLayout(7);
            resourceLayout.setOuterMargin(0);
            resourceLayout.setInnerMargin(GuiConstants.getMargin() * 0.5f);
            foreach (ResourceType resourceType in entityTypes)
            {
                if (resourceType != null && resourceType.hasAnyFlag(category))
                {
                    EntityCounter counter = new EntityCounter(resourceType);
                    GuiLabel iconLabel = new GuiLabel(resourceType.getIcon(), counter.getCountString, resourceType.getName());
                    iconLabel.setWidth(iconLabel.getHeight() * 3);
                    resourceLayout.add(iconLabel);
                }
            }

            if (resourceLayout.getElementCount() > 0)
            {
                layout.add(resourceLayout);
            }

            GuiLabel sectionLabel = new GuiLabel(getCategoryName(category), GuiElementSize.Medium, GuiFlags.AutoSize, float.MaxValue);
            sectionLabel.setTextColor(GuiSettings.Instance.TextColor);
            mMainLayout.add(sectionLabel);
            mMainLayout.add(layout);
        }

        public static string getCategoryName(EntityFlags category)
        {
            // Any flag set containing Food or Drink gets the combined title. Other flags form the
            // key "category_" plus the flag name passed through Util.camelCaseToLowerCase.
            if ((category & EntityFlags.Food) != 0 || (category & EntityFlags.Drink) != 0)
            {
                return StringList.get("category_food_and_drink");
            }

            return StringList.get("category_" + Util.camelCaseToLowerCase(category.ToString()));
        }

        public override string getTitle()
        {
            return StringList.get("resources");
        }

        public override Texture2D getIcon()
        {
            return GlobalResources.getIcon(Icon.Resources);
        }

        public override GameAction getGameAction()
        {
            return GameAction.OpenPanelResources;
        }
    }
}
