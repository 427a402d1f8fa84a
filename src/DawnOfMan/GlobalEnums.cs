/*
 * Enumerations naming global assets and UI categories: icons, task markers, context actions,
 * resource categories, UI and global images, warning signs, buildable categories, particles,
 * models and materials. Each one ends with Count, whose value is the number of members before it,
 * so it can size a per-member array or bound a loop.
 */
namespace DawnOfMan
{
    public enum Icon
    {
        AlertLevelAlert,
        AlertLevelNoAlert,
        Blizzard,
        CloseGates,
        Death,
        Decay,
        Defense,
        DomesticAnimals,
        Humans,
        KnowledgeProgress,
        Milestone,
        MilestoneLocked,
        MilestoneUnlocked,
        MilestoneUnlockedHardcore,
        OpenGates,
        Quit,
        ResourceLimits,
        Resources,
        Save,
        ShelteringAnimals,
        Storm,
        Trade,
        Count
    }

    public enum TaskMarker
    {
        /// <summary>
        /// With no member before it, Count is 0 here, so an array sized by it is empty.
        /// </summary>
        Count
    }

    public enum ContextActionType
    {
        Recycle,
        PriorityUp,
        PriorityDown,
        CancelConstruction,
        Count
    }

    public enum SubCategory
    {
        Metal,
        Meat,
        Plants,
        Tools,
        Weapons,
        Count
    }

    public enum SuperCategory
    {
        Food,
        Materials,
        Tools,
        Clothing,
        Count
    }

    public enum UiImage
    {
        Count
    }

    public enum WarningSign
    {
        None,
        Tools,
        Trade,
        Count
    }

    public enum BuildableCategory
    {
        Count
    }

    public enum GlobalParticles
    {
        Blizzard,
        Count
    }

    public enum GlobalModel
    {
        Count
    }

    public enum GlobalImage
    {
        CompanyLogo,
        LoadingScreenOverlayTop,
        MilestoneOverlay,
        Count
    }

    public enum GlobalMaterial
    {
        Rope,
        Count
    }
}
