/*
 * Builds a knowledge-progress panel in which each cell is an icon next to a progress bar showing
 * how close a count is to its next threshold. createLayout makes the single-column root and calls
 * populateLayout, which clears it and adds four titled sections: a general section for population,
 * raiders killed and resident animals, then sections for animal, buildable and resource types.
 * Every cell comes from createEntityLayout, which takes a text callback and a fraction callback.
 * The general-section callbacks ask KnowledgeManager.getNextCount for the next threshold and treat
 * int.MaxValue as having no further threshold, which reports full progress.
 */
using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    public class GuiKnowledgeProgressPanel : GuiInfoPanel
    {
        /// <summary>
        /// Root column that holds the section titles and boxes; createLayout assigns it, and
        /// populateLayout needs it to be non-null, so createLayout must run first.
        /// </summary>
        private GuiGridLayout mMainLayout;

        public GuiKnowledgeProgressPanel()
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
            // Clearing first lets populateLayout be called again to rebuild the panel without
            // repeating sections.
            mMainLayout.clear();

            // Each section passes its own element size and column count: the general row is medium
            // with 6 columns, and the type grids get smaller as their column count grows (8, 8,
            // 10).
            createGeneralCategory(StringList.get("progress_general"), GuiElementSize.Medium, 6);
            createCategory<AnimalType>(StringList.get("progress_hunted_animals"), GuiElementSize.Small, 8);
            createCategory<BuildableType>(StringList.get("progress_built_structures"), GuiElementSize.Small, 8);
            createCategory<ResourceType>(StringList.get("progress_resources_acquired"), GuiElementSize.VerySmall, 10);
        }

        /// <summary>
        /// Wraps a grid of the three fixed population, raider and animal cells in a mosaic box,
        /// then appends a title label and that box to the root.
        /// </summary>
        private void createGeneralCategory(string title, GuiElementSize elementSize, int columns)
        {
            GuiGridLayout layout = new GuiGridLayout(1);
            layout.setBackground(SkinTexture.BoxLayout, BackgroundType.Mosaic);
            layout.setOuterMargin(GuiConstants.getMargin());
            layout.setInnerMargin(0);

            GuiGridLayout gridLayout = new GuiGridLayout(columns);
            gridLayout.setOuterMargin(0);
            gridLayout.setInnerMargin(GuiConstants.getMargin() * 0.5f);

            // Method-group callbacks are passed rather than values, so the bar can ask for current
            // counts after the panel is built.
            GuiLayout populationLayout =
                createEntityLayout(
                    GlobalResources.getIcon(Icon.Humans),
                    new StringCallback(getPopulationTooltip),
                    new FloatCallback(getPopulationProgress),
                    elementSize);
            gridLayout.add(populationLayout);

            GuiLayout raidersKilledLayout =
                createEntityLayout(
                    GlobalResources.getIcon(Icon.Death),
                    new StringCallback(getRaiderTooltip),
                    new FloatCallback(getRaiderProgress),
                    elementSize);
            gridLayout.add(raidersKilledLayout);

            GuiLayout residentAnimalCountLayout =
                createEntityLayout(
                    GlobalResources.getIcon(Icon.DomesticAnimals),
                    new StringCallback(getResidentAnimalsTooltip),
                    new FloatCallback(getResidentAnimalsProgress),
                    elementSize);
            gridLayout.add(residentAnimalCountLayout);

            layout.add(gridLayout);

            GuiLabel sectionLabel = new GuiLabel(title, GuiElementSize.Medium, GuiFlags.AutoSize, float.MaxValue);
            sectionLabel.setTextColor(GuiSettings.Instance.TextColor);
            // The label is added before its box, so each title sits directly above its section.
            mMainLayout.add(sectionLabel);
            mMainLayout.add(layout);
        }

        private string getPopulationTooltip()
        {
            int aliveResidentEntities = EntityManager.CurrentInstance.getAliveResidentCount();
            // getNextCount takes a threshold table and the current count and gives the next
            // target; the tooltip and the progress method compute it the same way but separately.
            int nextCount = KnowledgeManager.CurrentInstance.getNextCount(KnowledgeManager.PopulationCounts, aliveResidentEntities);
            return EntityProgress.getText(StringList.get("tooltip_total_population"), aliveResidentEntities, nextCount, 3);
        }

        private float getPopulationProgress()
        {
            int aliveResidentEntities = EntityManager.CurrentInstance.getAliveResidentCount();
            int nextCount = KnowledgeManager.CurrentInstance.getNextCount(KnowledgeManager.PopulationCounts, aliveResidentEntities);
            // Worked example: 7 residents with a next threshold of 10 gives 7/10 = 0.7; a next
            // count of int.MaxValue gives 1, which shows a full bar.
            return nextCount == int.MaxValue ? 1 : (float)aliveResidentEntities / (float)nextCount;
        }

        private string getRaiderTooltip()
        {
            int knownKilledCount = KnowledgeManager.CurrentInstance.getKilledRaiderCount();
            int nextCount = KnowledgeManager.CurrentInstance.getNextCount(KnowledgeManager.RaiderCounts, knownKilledCount);
            return EntityProgress.getText(StringList.get("progress_raiders_killed"), knownKilledCount, nextCount, 2);
        }

        private float getRaiderProgress()
        {
            int knownKilledCount = KnowledgeManager.CurrentInstance.getKilledRaiderCount();
            int nextCount = KnowledgeManager.CurrentInstance.getNextCount(KnowledgeManager.RaiderCounts, knownKilledCount);
            // Same ratio as the population bar, but it uses the killed-raider count and the
            // RaiderCounts table.
            return nextCount == int.MaxValue ? 1 : (float)knownKilledCount / (float)nextCount;
        }

        private string getResidentAnimalsTooltip()
        {
            int residentAnimalCount = EntityManager.CurrentInstance.getResidentAnimalCount();
            int nextCount = KnowledgeManager.CurrentInstance.getNextCount(KnowledgeManager.AnimalPopulationCounts, residentAnimalCount);
            return EntityProgress.getText(StringList.get("domestic_animals"), residentAnimalCount, nextCount, 1);
        }

        private float getResidentAnimalsProgress()
        {
            int residentAnimalCount = EntityManager.CurrentInstance.getResidentAnimalCount();
            int nextCount = KnowledgeManager.CurrentInstance.getNextCount(KnowledgeManager.AnimalPopulationCounts, residentAnimalCount);
            return nextCount == int.MaxValue ? 1 : (float)residentAnimalCount / (float)nextCount;
        }

        /// <summary>
        /// Generic section builder: T picks which entity types to list, and only types that pass
        /// the filter below get a cell.
        /// </summary>
        private void createCategory<T>(string title, GuiElementSize elementSize, int columns)
        {
            GuiGridLayout layout = new GuiGridLayout(1);
            layout.setBackground(SkinTexture.BoxLayout, BackgroundType.Mosaic);
            layout.setOuterMargin(GuiConstants.getMargin());
            layout.setInnerMargin(0);

            List<EntityType> entityTypes = null;
            // BuildableType is not fetched directly; it is made of structures plus transports, and
            // the new list is a copy, so AddRange does not change the list returned by the
            // manager.
            if (typeof(T) == typeof(BuildableType))
            {
                entityTypes = new List<EntityType>(EntityTypeManager.CurrentInstance.getTypeEntities<StructureType>());
                entityTypes.AddRange(EntityTypeManager.CurrentInstance.getTypeEntities<TransportType>());
            }
            else
            {
                entityTypes = EntityTypeManager.CurrentInstance.getTypeEntities<T>();
            }

            GuiGridLayout gridLayout = new GuiGridLayout(columns);
            gridLayout.setOuterMargin(0);
            gridLayout.setInnerMargin(GuiConstants.getMargin() * 0.5f);

            foreach (EntityType type in entityTypes)
            {
                PhysicalEntityType entityType = type as PhysicalEntityType;
                // A type is shown only if it is a PhysicalEntityType with positive knowledge and
                // without the Domestic flag; animals must also have the Surface environment type,
                // while non-animals skip that test.
                if (entityType != null && entityType.getKnowledge() > 0 && !entityType.hasAnyFlag(EntityFlags.Domestic) &&
                    (!(entityType is AnimalType) || ((AnimalType)entityType).getEnvironmentType() == AnimalEnvironmentType.Surface))
                {
                    gridLayout.add(createEntityLayout(entityType, elementSize));
                }
            }

            layout.add(gridLayout);

            GuiLabel sectionLabel = new GuiLabel(title, GuiElementSize.Medium, GuiFlags.AutoSize, float.MaxValue);
            sectionLabel.setTextColor(GuiSettings.Instance.TextColor);
            mMainLayout.add(sectionLabel);
            mMainLayout.add(layout);
        }

        private GuiGridLayout createEntityLayout(PhysicalEntityType entityType, GuiElementSize elementSize)
        {
            // Each type gets its own EntityProgress instance, and its getText and getProgress are
            // bound as the cell's callbacks.
            EntityProgress entityProgress = new EntityProgress(entityType);

            return createEntityLayout(
                entityType.getIcon(),
                new StringCallback(entityProgress.getText),
                new FloatCallback(entityProgress.getProgress),
                elementSize);
        }

        private GuiGridLayout createEntityLayout(Texture2D icon, StringCallback stringCallback,
            FloatCallback floatCallback, GuiElementSize elementSize)
        {
            GuiGridLayout entityTypeLayout = new GuiGridLayout(-1);
            entityTypeLayout.setOuterMargin(0);
            entityTypeLayout.setInnerMargin(GuiConstants.getMargin() * 0.5f);

            GuiLabel icon_ = new GuiLabel(icon, elementSize);
            // The icon's tooltip is read once here, while the bar receives the callbacks
            // themselves.
            icon_.setTooltip(stringCallback());
            GuiBar progressBar = new GuiBar(stringCallback, floatCallback, elementSize,
                GuiFlags.MaxWidth | GuiFlags.CenterHorizontally);
            // All bars use the neutral bar color, whatever their fill.
            progressBar.setColor(GuiSettings.Instance.BarNeutral);

            entityTypeLayout.add(icon_);
            entityTypeLayout.add(progressBar);

            return entityTypeLayout;
        }

        public override string getTitle()
        {
            // Title, icon and game action are the overrides GuiInfoPanel uses to present and open
            // this panel.
            return StringList.get("knowledge_progress");
        }



        public override Texture2D getIcon()
        {
            return GlobalResources.getIcon(Icon.KnowledgeProgress);
        }

        public override GameAction getGameAction()
        {
            return GameAction.OpenPanelKnowledgeProgress;
        }
    }
}
