/*
 * Tuning values for survival stats, morale, work durations, hunting, fishing, mud, time,
 * temperature, combat, infections, transport and farm animals. Several are derived from others at
 * compile time, so changing a base value also changes every value built on it.
 */
namespace DawnOfMan
{
    public static class GameplayConstants
    {
        public const float StaminaRecoveryTime = 180;
        public const float HealthRecoveryTime = 1200f;
        /// <summary>
        /// Rest recovers at the same pace as stamina, 180.
        /// </summary>
        public const float RestRecoveryTime = StaminaRecoveryTime;
        public const float NutritionRecoveryTime = 30f;
        public const float NutritionRecoveryPerMeal = 0.5f;
        public const float HydrationRecoveryTime = 30f;
        public const float HydrationRecoveryPerResource = 0.75f;

        public const float RestDecayTime = 1500f;
        public const float NutritionDecayTime = 1800f;
        public const float HydrationDecayTime = 1500f;
        public const float HerbivoreNutritionDecayTime = 1500f;
        public const float HerbivoreHydrationDecayTime = 1500f;
        public const float HealthDecayTime = 300f;
        /// <summary>
        /// Stamina decays in one third of its recovery time: 180 / 3 = 60.
        /// </summary>
        public const float StaminaDecayTime = StaminaRecoveryTime / 3;
        public const float FuelDecayTime = 600f;

        public const float MoraleStructureRecoveryTime = 360;
        public const float MoraleAlcoholRecoveryTime = 60;
        public const float MoraleRecoveryPerAlcoholicResource = 0.5f;
        /// <summary>
        /// The rate is 1 / (60 * 20) = 1/1200, about 0.000833.
        /// </summary>
        public const float MoraleContinuousRecoveryRate = 1f / (60 * 20);
        public const float MoraleKillRecovery = 0.25f;
        public const float MoraleKillRecoveryRadius = 30f;

        /* Morale decay rate */
        public const float MoraleLowStatsDecayTime = 120;
        public const float MoraleCarryHeavyDecayTime = 600;
        public const float MoraleRawFoodDecay = 0.2f;
        public const float MoraleHarvestingDecay = 0.1f;
        public const float MoralePlantingDecay = 0.1f;
        public const float MoraleDeathDecay = 0.2f;
        public const float MoraleDeathDecayRadius = 20f;

        /* When a given stat reaches this, its is considered low */
        public const float StatLowThreshold = 0.5f;
        /* When a given stat reaches this, its is considered critical */
        public const float StatCriticalThreshold = 0.25f;
        /// <summary>
        /// The warning sign (0.3) sits between the critical threshold of 0.25 and the low threshold
        /// of 0.5.
        /// </summary>
        public const float StatWarningSign = 0.3f;

        /* Task and work area constants */
        /* Butcher constants */
        public const float ButcherTime = 30f;
        /* Collect constants */
        public const float CollectionTime = 30f;

        /* Gather constants */
        public const float GatheringTime = 30f;

        /* Extractor constants */
        public const float WaterExtractionTime = 10f;
        public const float FishingTime = 75f;
        public const float MilkingTime = 50f;
        public const float ShearingTime = 50f;
        public const float MudExtractionTime = 50f;

        /* Mine constants */
        public const float MiningTime = 90f;

        /* Woodcutter constants */
        public const float CuttingDownTime = 120f;

        /* Harvester constants */
        public const float HarvestingTime = 75f;

        /* Plant constantts */
        public const float PlantingTime = 50f;

        /* Hunting */
        public const float HuntSprintDistance = 20f;
        public const float PredatorEscapeDistance = 20f;
        public const float PredatorEscapeRunDistance = 40f;
        public const float YoungSpeedFactor = 0.666f;
        public const float OldSpeedFactor = 0.75f;
        public const float YoungHealthFactor = 0.5f;
        public const float OldHealthFactor = 0.75f;
        public const float FemaleHealthFactor = 0.9f;
        public const float YoungStaminaFactor = 0.5f;
        public const float OldStaminaFactor = 0.75f;

        /* Fishing */
        public const float FishingDecrease = 0.332f;
        /// <summary>
        /// Fishing recovers over 20 * 6 * 60 = 7200.
        /// </summary>
        public const float FishingRecoveryTime = 20 * 6 * 60;

        /* Taming */
        public const float TamingTime = 60f;

        /* Mud */
        public const float MudDecrease = 0.332f;
        /// <summary>
        /// Mud recovers over 10 * 4 * 60 = 2400.
        /// </summary>
        public const float MudRecoveryTime = 10 * 4 * 60;

        /* Birds */
        public const float BirdHeight = 25f;

        /* Crafting */
        public const int MaxQueuedCraftingItems = 16;

        /* Time */
        public const float YearTime = 20 * 4 * 60;
        /// <summary>
        /// Five biological years pass per game year, and YearTime is 20 * 4 * 60 = 4800.
        /// </summary>
        public const int BiologicalYearsPerYear = 5;
        /// <summary>
        /// These are static readonly because a TimeValue instance can't be const. Raw food decays
        /// in a quarter game year, food in one and other resources in two.
        /// </summary>
        public static readonly TimeValue DefaultRawFoodDecayTime = new TimeValue(0.25f, TimeUnit.GameYear);
        public static readonly TimeValue DefaultFoodDecayTime = new TimeValue(1f, TimeUnit.GameYear);
        public static readonly TimeValue DefaultResourceDecayTime = new TimeValue(2f, TimeUnit.GameYear);

        /* Structures */
        public const float MaxStructureHeightDifference = 1.5f;

        /* Temperature */
        public const float WarmTemperature = 20f;
        /// <summary>
        /// Cold (15) sits 5 below warm (20), and fire and structures each add 15.
        /// </summary>
        public const float ColdTemperature = 15f;
        public const float WarmthAttributeTemperature = 7.5f;
        /// <summary>
        /// The recovery factor of 1/2500 = 0.0004 is twice the decay factor of 1/5000 = 0.0002.
        /// </summary>
        public const float BodyTemperatureRecoveryFactor = 1f / 2500;
        public const float BodyTemperatureDecayFactor = 1f / 5000;
        public const float FireTemperatureBonus = 15f;
        public const float StructureTemperatureBonus = 15f;

        /* Combat */
        public const float SurpriseAttackFactor = 2f;
        public const float RangedAttackReducedDamageDistance = 2f;
        public const float PreferMeleeDistance = 7f;
        public const float AlertStatsDecayFactor = 0.5f;
        public const float HumanCombatSprintDistance = 30f;
        public const float HumanCombatDistance = 50f;
        public const float AnimalCombatDistance = 30f;
        public const float WatchtowerRangeFactor = 1.5f;
        public const float ClothingArmor = 0.1f;

        /* Trader */
        public const float TraderWaitTime = 240f;

        /* Tree Regrowth */
        public const float TreeRegrowthCooldown = 14400f;
        /// <summary>
        /// This equals the cooldown, 14400, which is three YearTime spans of 4800.
        /// </summary>
        public const float TreeRegrowthTime = 14400f;

        public const float YoungGuardDistance = 5f;
        /// <summary>
        /// The squared form, 5 * 5 = 25, lets callers compare squared distances without a square
        /// root.
        /// </summary>
        public const float SqrYoungGuardDistance = YoungGuardDistance * YoungGuardDistance;

        /* State triggered by infections */
        public const float ConditionHealthTriggerThreshold = 0.75f;
        public const float ConditionTime = 5 * 60;
        /// <summary>
        /// Condition durations vary by up to 120 around the base of 300.
        /// </summary>
        public const float ConditionTimeVariance = 2 * 60;
        /// <summary>
        /// The rate is 0.5 / 300, about 0.00167, so over a full ConditionTime the health decrease
        /// totals 0.5.
        /// </summary>
        public const float ConditionHealthDecrease = 0.5f / ConditionTime;
        public const float ConditionDelay = 5 * 60;
        /// <summary>
        /// Animals lose health 5/3 as fast, about 0.00278, which totals about 0.83 over 300.
        /// </summary>
        public const float ConditionAnimalHealthDecrease = ConditionHealthDecrease * 5 / 3;
        public const int CombatInfectionChance = 8;
        public const int LowStatsDiseaseChance = 8;

        /* Distances */
        public const float CollectionDistance = 2f;
        public const float HarvestDistance = 2f;
        public const int MiningToolDecay = 2;
        public const int WoodcuttingToolDecay = 3;

        /* Tasks */
        public const float AnimalWanderPeriod = 60f;
        public const float HumanWanderPeriod = 30f;
        public const float WanderVariance = 10f;

        /* Transport */
        public const float KeepTransportDistance = 40f;
        public const float MaxChildCarryDistance = 200f;
        /// <summary>
        /// The squared form is 200 * 200 = 40000, for comparison with squared distances.
        /// </summary>
        public const float SqrMaxChildCarryDistance = MaxChildCarryDistance * MaxChildCarryDistance;

        /* Settlement */
        public const int MaxSettlementNameLength = 20;

        /* Loading transport */
        public const float TansportSearchRadius = 75f;

        /* Mining */
        public const int MiningResourcesPerState = 3;

        /* Farm animals */
        public const int AnimalsOverLimitForExtraSlaughterTask = 3;
        public const int DomesticAnimalNoBirthLimitTolerance = 10;
        public const int DomesticAnimalNoBirthCapacityTolerance = 20;

        /// <summary>
        /// This array holds four entries from 20 to 40. readonly fixes only the array reference, so
        /// code can still change the elements.
        /// </summary>
        public static readonly float[] AttackDamages =
        {
            20,
            30,
            35,
            40
        };

        /// <summary>
        /// This array holds four speed multipliers from 1 to 2, and an index above 3 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static readonly float[] AttributeSpeeds =
        {
            1,
            1.5f,
            1.75f,
            2
        };
    } // end class GameplayConstants
} // end namespace DawnOfMan
