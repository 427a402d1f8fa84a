/*
 * Enumerations that scenario events and conditions use to name what they read or change: which
 * string, integer, float, time or entity-count game value a condition compares, where a camera
 * focus or location marker points, which features can be switched, and flag sets for gameplay,
 * locks and text replacement. The types hold no logic, and the flag enums are combined bitwise, so
 * their members are single bits and None is zero.
 */
using System;

namespace DawnOfMan
{
    /// <summary>
    /// Why conditions are evaluated: each update, or once when a game starts or is loaded.
    /// </summary>
    public enum EventReason
    {
        Update,
        NewGame,
        LoadGame
    }

    public enum StringGameValue
    {
        CurrentScenario,
        CurrentEra,
        CurrentSuperEra,
        CurrentGameState
    }

    public enum IntGameValue
    {
        Population,
        DomesticAnimalCount,
        CompletedMilestones,
        CompletedHardcoreMilestones,
        CompletedChallenges,
        CompletedHardcoreChallenges,
        ResidentCount,
        Prestige,
        KnowledgeAmount,
        GameSpeed
    }

    public enum FloatGameValue
    {
        CameraDistanceMoved,
        CameraAngleRotated
    }

    public enum TimeGameValue
    {
        GameTime,
        RealTime,
        EraRealTime,
        GoalsCompletedTime,
        EventTriggeredTime,
        PrimalVisionTime,
        MessageTime
    }

    public enum EntityCountGameValue
    {
        All,
        PlayerEntities,
        HuntedAnimals,
        KilledRaiders,
        ProducedResources,
        BuiltStructures,
        AliveAnimals,
        DeadAnimals,
        PredictedAmount,
        LockedTechs,
        ContinuousAmount
    }

    public enum FocusCameraLocation
    {
        LastMarker,
        MarkerAverage,
        Entity,
        /// <summary>
        /// Count follows the real members, so its value, 3, equals their number.
        /// </summary>
        Count
    }

    public enum Modification
    {
        CarveValley,
        Count
    }

    public enum MarkerType
    {
        Position,
        NearestEntity,
        NearestBank,
        NearestDetail,
        NearestMinable,
        NearestWorkArea
    }

    /// <summary>
    /// What a location marker search starts from; the first member is the settlement.
    /// </summary>
    public enum RefPosition
    {
        Settlement,
        NearestMarker
    }

    public enum Feature
    {
        Hints,
        Warnings,
        Knowledge,
        TameableAnimalSpawn,
        TechConfirmMessages,
        /// <summary>
        /// Count is 5, the number of features listed before it.
        /// </summary>
        Count
    }

    [Flags]
    public enum GameplayFlags
    {
        /// <summary>
        /// Flags combine by bitwise or: NoMigration | NoTraders is 3, and a single flag is tested
        /// with (value &amp; flag) != 0.
        /// </summary>
        None = 0,
        NoMigration = 1,
        NoTraders = 2,
        ControllableAnimal = 4
    }

    [Flags]
    public enum LockFlags
    {
        None = 0,
        /// <summary>
        /// Each member is a single bit, so Speed | Panels is 6 and either one can be tested on its
        /// own.
        /// </summary>
        Speed = 2,
        Panels = 4
    }

    [Flags]
    public enum ReplacementFlags
    {
        None = 0,
        Html = 1
    }
}
