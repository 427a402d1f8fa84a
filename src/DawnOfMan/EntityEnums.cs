/*
 * Enumerations shared by entities and the game rules: ages, genders, teams, stats, animations,
 * causes of death, entity flags, eras and trade commissions.
 */
using System;

namespace DawnOfMan
{
    public enum Age
    {
        Young,
        Adult,
        Old
    }

    public enum Gender
    {
        Male,
        Female
    }

    public enum Team
    {
        Player,
        /// <summary>
        /// The player's team by number (Transport offers recycling to Team.One).
        /// </summary>
        One = Player,
        /// <summary>
        /// Follows One, which equals Player (0), so Neutral is 1, Hostile is 2 and Count is 3, the
        /// number of teams.
        /// </summary>
        Neutral,
        Hostile,
        Count
    }

    public enum StatType
    {
        Health,
        Stamina,
        Nutrition,
        Hydration,
        Morale
    }

    public enum AnimationType
    {
        Idle,
        Moving,
        Count
    }

    public enum DeathType
    {
        OldAge,
        Starvation,
        Dehydration,
        Thunder,
        Combat
    }

    /// <summary>
    /// Each flag is its own bit so that an entity type can combine several, for example Food |
    /// Drink.
    /// </summary>
    [Flags]
    public enum EntityFlags
    {
        None = 0,
        Food = 1 << 0,
        Drink = 1 << 1,
        Tool = 1 << 2,
        Material = 1 << 3,
        Clothing = 1 << 4,
        Domestic = 1 << 5,
        EraTech = 1 << 6,
        Heavy = 1 << 7,
        VeryHeavy = 1 << 8,
        HerbivoreEdible = 1 << 9,
        PullWithRope = 1 << 10,
        PulledByAnimal = 1 << 11,
        Untradeable = 1 << 12,
        Wall = 1 << 13,
        Gate = 1 << 14
    }

    public enum Era
    {
        /// <summary>
        /// Declared in time order, which ConditionEraUnlocked relies on when it compares eras with
        /// &gt;=.
        /// </summary>
        Paleolithic,
        Neolithic,
        BronzeAge,
        Count
    }

    public enum SuperEra
    {
        StoneAge,
        MetalAge
    }

    public enum Commission
    {
        Low,
        Medium,
        High
    }

    public enum AnimalEnvironmentType
    {
        Surface
    }
}
