/*
 * Shows the player's domestic animals as a strip of three live counts (resident, sheltering and
 * capacity) above a table with one column per domestic animal type. The first column of the table
 * holds row headings. The rows are type icons, editable limits and totals, then for each gender a
 * subtotal row followed by one row per age. No count is stored: each cell's label reads a
 * counter's getCountString callback, so the values stay current while the panel is open.
 * populateLayout replaces mMainLayout with a new grid that holds both parts, and createLayout
 * returns that grid.
 */
using System.Collections.Generic;
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Show detail about domestic animals.
    /// </summary>
    public class GuiDomesticAnimalsPanel : GuiInfoPanel
    {
        private GuiGridLayout mMainLayout = null;
        private const float LayoutWidth = 540.0f;
        
        public GuiDomesticAnimalsPanel()
        {
        }

        /// <summary>
        /// Create the layout for the GUI element.
        /// </summary>
        protected override GuiLayout createLayout()
        {
            mMainLayout = new GuiGridLayout(1, GuiFlags.None);

            mMainLayout.setOuterMargin(0);

            populateLayout();

            return mMainLayout;
        }

        public void populateLayout()
        {
            // Animal statistics layout.
            GuiGridLayout animalStatisticsLayout = new GuiGridLayout(-1, GuiFlags.None);
            animalStatisticsLayout.setOuterMargin(GuiConstants.getMargin());
            animalStatisticsLayout.setBackground(SkinTexture.BoxLayout, BackgroundType.Mosaic);

            // Each counter wraps an EntityManager query, and the label is given the counter's
            // getCountString method rather than a fixed string.
            CallbackCounter animalCountCounter = new CallbackCounter(EntityManager.CurrentInstance.getResidentAnimalCount, true);
            animalStatisticsLayout.add(createLabel(GlobalResources.getIcon(Icon.DomesticAnimals),
                                                   animalCountCounter.getCountString,
                                                   StringList.get("tooltip_animal_count")));

            CallbackCounter shelteringAnimalCounter = new CallbackCounter(EntityManager.CurrentInstance.getShelteringAnimalCount, true);
            animalStatisticsLayout.add(createLabel(GlobalResources.getIcon(Icon.ShelteringAnimals),
                                                   shelteringAnimalCounter.getCountString,
                                                   StringList.get("tooltip_sheltering_animals")));

            CallbackCounter animalCapacityCounter = new CallbackCounter(EntityManager.CurrentInstance.getAnimalCapacity, true);
            // The capacity entry uses the icon of the stables type, not a fixed Icon value.
            animalStatisticsLayout.add(createLabel(EntityTypeConstants.CurrentInstance.getStablesType().getIcon(),
                                                   animalCapacityCounter.getCountString,
                                                   StringList.get("tooltip_animal_capacity")));

            // Every count cell gets this width so the numbers in a column line up under the icon
            // above them. The value is scaled by getAdjustedSize.
            float cellWidth = GuiConstants.getAdjustedSize(120.0f);

            // Populate types.
            List<EntityType> typeList = EntityTypeManager.CurrentInstance.getFlaggedEntityTypes(EntityFlags.Domestic);

            // The table has one heading column plus one column per type. Every row below must add
            // exactly typeList.Count + 1 elements, or later cells move into the wrong columns. For
            // example, with 3 domestic types each row is 4 cells.
            GuiGridLayout animalLayout = new GuiGridLayout(typeList.Count + 1, GuiFlags.None);
            animalLayout.setOuterMargin(GuiConstants.getMargin());
            animalLayout.setBackground(SkinTexture.BoxLayout, BackgroundType.Mosaic);

            // Add blank space for gender and age.
            animalLayout.add(new GuiSpacing(1, 1));

            // The blank cell added just before this loop fills the heading column, so each icon in
            // this row sits over its type's column.
            for(int i = 0; i < typeList.Count; i++)
            {
                // This cast requires every type flagged Domestic to be an AnimalType. Any other
                // type throws InvalidCastException here and in the loops below.
                AnimalType animalType = (AnimalType)typeList[i];
                GuiLabel animalLabel = new GuiLabel(animalType.getIcon(),
											        GuiElementSize.Small,
											        GuiFlags.CenterHorizontally);
				animalLabel.setTooltip(animalType.getName());

                animalLabel.setAlignment(TextAnchor.UpperCenter);
                animalLayout.add(new GuiModifier(animalLabel,
                                                 GuiSettings.Instance.IconColor,
                                                 ColorModifierType.ContentColor));
            }

            // Limits row.
            GuiLabel limitsLabel = new GuiLabel(StringList.get("limits"), GuiElementSize.Medium, GuiFlags.None);
            animalLayout.add(limitsLabel);
            limitsLabel.setTextColor(GuiSettings.Instance.TextColorBright);

            for(int i = 0; i < typeList.Count; i++)
            {
                // A type with no limit gets a blank cell instead of a selector, which keeps the
                // row at full width.
                Limit limit = LimitsManager.CurrentInstance.findLimit((AnimalType)typeList[i]);

                if(limit != null)
                {
                    GuiSelector selector = GuiLimitsPanel.createResourceLimitSelector(limit);
                    animalLayout.add(selector);
                }
                else
                {
                    animalLayout.add(new GuiSpacing(1, 1));
                }
            }

            // Total row.
            GuiLabel totalLabel = new GuiLabel(StringList.get("animal_count_total"), GuiElementSize.Medium, GuiFlags.None);
            animalLayout.add(totalLabel);
            totalLabel.setTextColor(GuiSettings.Instance.TextColorBright);

            for(int i = 0; i < typeList.Count; i++)
            {
                AnimalType animalType = (AnimalType)typeList[i];
                // Counts all of the player's animals of this type, with no gender or age filter.
                BeingCounter counter = new BeingCounter(Team.Player, animalType, false);

                GuiLabel label = new GuiLabel(counter.getCountString, GuiElementSize.Medium, GuiFlags.None);
                label.setWidth(cellWidth);
                label.setTextColor(GuiSettings.Instance.TextColor);
                label.setAlignment(TextAnchor.UpperCenter);
                animalLayout.add(label);
            }

            // Gender rows.
            for(Gender gender = Gender.Female; gender >= 0; gender--)
            {
                // The enclosing loop starts at Female and steps down through each lower Gender
                // value to zero, so the Female block comes first. The string key is built from the
                // enum name of the gender.
                GuiLabel subTotalLabel = new GuiLabel(StringList.get("animal_count_" + gender.ToString().camelCaseToLowerCase()), GuiElementSize.Medium, GuiFlags.None);
                subTotalLabel.setTextColor(GuiSettings.Instance.TextColorBright);
                animalLayout.add(subTotalLabel);

                // Total gender row.
                for(int i = 0; i < typeList.Count; i++)
                {
                    AnimalType animalType = (AnimalType)typeList[i];
                    // Narrows the count to one gender, giving a per-gender total that appears
                    // above that gender's age rows.
                    BeingCounter counter = new BeingCounter(Team.Player, animalType, gender, false);

                    GuiLabel label = new GuiLabel(counter.getCountString, GuiElementSize.Medium, GuiFlags.None);
                    label.setTextColor(GuiSettings.Instance.TextColorDark);
                    label.setWidth(cellWidth);
                    label.setAlignment(TextAnchor.UpperCenter);
                    animalLayout.add(label);
                }

                // Age rows.
                for(Age age = Age.Young; age <= Age.Old; age++)
                {
                    // The enclosing loop runs from Young to Old inclusive and adds one row per age
                    // under the current gender.
                    GuiLabel ageLabel = new GuiLabel(age.getAnimalAgeString(), GuiElementSize.Small, GuiFlags.None);
                    ageLabel.setTextColor(GuiSettings.Instance.TextColor);
                    animalLayout.add(ageLabel);

                    for(int i = 0; i < typeList.Count; i++)
                    {
                        AnimalType animalType = (AnimalType)typeList[i];
                        // Filters by type, gender and age together, so each cell counts one
                        // combination.
                        BeingCounter counter = new BeingCounter(Team.Player, animalType, gender, age, false);

                        GuiLabel label = new GuiLabel(counter.getCountString, GuiElementSize.Small, GuiFlags.None);
                        label.setTextColor(GuiSettings.Instance.TextColorDark);
                        label.setWidth(cellWidth);
                        label.setAlignment(TextAnchor.UpperCenter);
                        animalLayout.add(label);
                    }
                }
            }

            // This replaces the grid that createLayout assigned. createLayout reads mMainLayout
            // after this call, so it returns this new grid.
            mMainLayout = new GuiGridLayout(1, GuiFlags.None);
            mMainLayout.setOuterMargin(0);
            mMainLayout.add(animalStatisticsLayout);
            mMainLayout.add(animalLayout);
        }

        private GuiLayout createLabel(Texture2D image, StringCallback callback, string tooltip)
        {
            // Two columns: the icon first, then the live count text.
            GuiGridLayout layout = new GuiGridLayout(2, GuiFlags.None);
            layout.setMargin(0);
            
            GuiLabel imageLabel = new GuiLabel(image, GuiElementSize.Medium, GuiFlags.None);
            imageLabel.setTooltip(tooltip);

            layout.add(new GuiModifier(imageLabel,
                                       GuiSettings.Instance.IconColor,
                                       ColorModifierType.Color));

            // The label reads its text from the callback, so the count updates without rebuilding
            // the label.
            GuiLabel resourceCountLabel = new GuiLabel(callback, GuiElementSize.Medium, GuiFlags.None);
            resourceCountLabel.setTooltip(tooltip);
            resourceCountLabel.setAlignment(TextAnchor.MiddleLeft);
            // The width is three times the label's own height, so the count cell scales with the
            // element size.
            resourceCountLabel.setWidth(resourceCountLabel.getHeight() * 3);

            layout.add(resourceCountLabel);

            return layout;
        }

        public override string getTitle()
        {
            return StringList.get("domestic_animals");
        }

        public override Texture2D getIcon()
        {
            return GlobalResources.getIcon(Icon.DomesticAnimals);
        }

        public override GameAction getGameAction()
        {
            return GameAction.OpenPanelDomesticAnimals;
        }
    }
}
