/*
 * Turns a game-value enum member into its live value. Each function switches on the member and
 * reads the matching scene manager (scenario, knowledge, entity, settlement, time, event or
 * camera) or the player profile, with separate functions for strings, ints, floats, elapsed times
 * and per-type entity counts. A member without a case throws an Exception naming it, so a new
 * member needs a case here. Only the scenario, resident count and prestige cases check for a
 * missing manager, returning null or 0.
 */
using MeldeMex;
using System;

namespace DawnOfMan
{
    public static class GameValue
    {
        public static string getStringGameValue(StringGameValue gameValue)
        {
            switch (gameValue)
            {
                case StringGameValue.CurrentScenario:
                    // With no scenario loaded, the result is null rather than an exception.
                    if (TransientSingleton<Scenario>.CurrentInstance != null)
                    {
                        return TransientSingleton<Scenario>.CurrentInstance.getId();
                    }
                    return null;
                case StringGameValue.CurrentEra:
                    // The era and super era come back as their ToString text.
                    return TransientSingleton<KnowledgeManager>.CurrentInstance.getEra().ToString();
                case StringGameValue.CurrentSuperEra:
                    return TransientSingleton<KnowledgeManager>.CurrentInstance.getSuperEra().ToString();
                case StringGameValue.CurrentGameState:
                    return Singleton<GameManager>.Instance.getCurrentGameStateId();
                default:
                    throw new Exception("Invalid string game value: " + gameValue);
            }
        }

        public static int getIntGameValue(IntGameValue gameValue)
        {
            switch (gameValue)
            {
                case IntGameValue.Population:
                    return TransientSingleton<EntityManager>.CurrentInstance.getAliveResidentCount();
                case IntGameValue.DomesticAnimalCount:
                    return TransientSingleton<EntityManager>.CurrentInstance.getResidentAnimalCount();
                case IntGameValue.CompletedMilestones:
                    // Milestone and challenge totals come from the profile, counted separately for
                    // normal and hardcore modes.
                    return Singleton<Profile>.Instance.getTotalMilestones(GameModeType.Normal);
                case IntGameValue.CompletedHardcoreMilestones:
                    return Singleton<Profile>.Instance.getTotalMilestones(GameModeType.Hardcore);
                case IntGameValue.CompletedChallenges:
                    return Singleton<Profile>.Instance.getTotalChallenges(GameModeType.Normal);
                case IntGameValue.CompletedHardcoreChallenges:
                    return Singleton<Profile>.Instance.getTotalChallenges(GameModeType.Hardcore);
                case IntGameValue.ResidentCount:
                    if (TransientSingleton<EntityManager>.CurrentInstance != null)
                    {
                        return TransientSingleton<EntityManager>.CurrentInstance.getResidentCount();
                    }
                    return 0;
                case IntGameValue.Prestige:
                    if (TransientSingleton<SettlementManager>.CurrentInstance != null)
                    {
                        // Prestige is scaled by 1000 and rounded to fit an int, so 0.4567 becomes
                        // 457.
                        return UnityEngine.Mathf.RoundToInt(TransientSingleton<SettlementManager>.CurrentInstance.getPrestige() * 1000f);
                    }
                    return 0;
                case IntGameValue.KnowledgeAmount:
                    return TransientSingleton<KnowledgeManager>.CurrentInstance.getKnowledgeAmount();
                case IntGameValue.GameSpeed:
                    // Mathf.RoundToInt rounds halves to the even value, so time scales of 1.5 and
                    // 2.5 both report 2.
                    return UnityEngine.Mathf.RoundToInt(TransientSingleton<TimeManager>.CurrentInstance.getTimeScale());
                default:
                    throw new Exception("Invalid int game value: " + gameValue);
            }
        }

        public static float getFloatGameValue(FloatGameValue gameValue)
        {
            switch (gameValue)
            {
                case FloatGameValue.CameraDistanceMoved:
                    return TransientSingleton<GameCamera>.CurrentInstance.getDisplacementFromReferencePosition();
                case FloatGameValue.CameraAngleRotated:
                    return TransientSingleton<GameCamera>.CurrentInstance.getAngleFromReferenceRotation();
                default:
                    throw new Exception("Invalid float game value: " + gameValue);
            }
        }

        public static double getTimeGameValue(TimeGameValue gameValue)
        {
            switch (gameValue)
            {
                case TimeGameValue.GameTime:
                    // Elapsed times come back as double, exactly as EventManager returns them.
                    return TransientSingleton<EventManager>.CurrentInstance.getGameTimeElapsed();
                case TimeGameValue.RealTime:
                    return TransientSingleton<EventManager>.CurrentInstance.getRealTimeElapsed();
                case TimeGameValue.EraRealTime:
                    return TransientSingleton<EventManager>.CurrentInstance.getEraRealTimeElapsed();
                case TimeGameValue.GoalsCompletedTime:
                    return TransientSingleton<EventManager>.CurrentInstance.getGoalsCompletedTimeElapsed();
                case TimeGameValue.EventTriggeredTime:
                    return TransientSingleton<EventManager>.CurrentInstance.getEventTriggeredTimeElapsed();
                case TimeGameValue.PrimalVisionTime:
                    return TransientSingleton<EventManager>.CurrentInstance.getPrimalVisionTimeElapsed();
                case TimeGameValue.MessageTime:
                    return TransientSingleton<EventManager>.CurrentInstance.getMessageTimeElapsed();
                default:
                    throw new Exception("Invalid time game value: " + gameValue);
            }
        }

        public static int getEntityCountGameValue(EntityCountGameValue gameValue, EntityType entityType)
        {
            switch (gameValue)
            {
                case EntityCountGameValue.All:
                    return TransientSingleton<EntityManager>.CurrentInstance.getEntityCount(entityType);
                case EntityCountGameValue.PlayerEntities:
                    // Only Team.Player entities are counted here, and the same holds for
                    // BuiltStructures below.
                    return TransientSingleton<EntityManager>.CurrentInstance.getEntityCount(Team.Player, entityType);
                case EntityCountGameValue.HuntedAnimals:
                    // entityType is cast to the kind each case needs (AnimalType, ResourceType,
                    // BuildableType or Recipe), so the caller must pass one of that kind.
                    return TransientSingleton<KnowledgeManager>.CurrentInstance.getHuntedAnimalCount((AnimalType)entityType);
                case EntityCountGameValue.KilledRaiders:
                    // The killed-raider and locked-tech counts ignore entityType.
                    return TransientSingleton<KnowledgeManager>.CurrentInstance.getKilledRaiderCount();
                case EntityCountGameValue.ProducedResources:
                    return TransientSingleton<KnowledgeManager>.CurrentInstance.getProducedResourceCount((ResourceType)entityType);
                case EntityCountGameValue.BuiltStructures:
                    return TransientSingleton<EntityManager>.CurrentInstance.getBuiltEntityCount(Team.Player, (BuildableType)entityType);
                case EntityCountGameValue.AliveAnimals:
                    return TransientSingleton<EntityManager>.CurrentInstance.getAliveEntityCount((AnimalType)entityType);
                case EntityCountGameValue.DeadAnimals:
                    return TransientSingleton<EntityManager>.CurrentInstance.getDeadAnimalCount((AnimalType)entityType);
                case EntityCountGameValue.PredictedAmount:
                    {
                        int entityCount = TransientSingleton<EntityManager>.CurrentInstance.getEntityCount(entityType);
                        // The crafting queue's predicted output is added to the existing count, so
                        // 4 owned plus 3 predicted gives 7.
                        entityCount += CraftQueue.calculatePredictedProduction().getAmount(entityType);
                        return entityCount;
                    }
                case EntityCountGameValue.LockedTechs:
                    return TransientSingleton<EntityManager>.CurrentInstance.countLockedTechs();
                case EntityCountGameValue.ContinuousAmount:
                    return TransientSingleton<EntityManager>.CurrentInstance.getContinuousRecipeCount((Recipe)entityType);
                default:
                    // An unknown count throws, as in the other functions.
                    throw new Exception("Invalid entity count: " + gameValue);
            }
        }
    } // end class GameValue
} // end namespace DawnOfMan
