/*
 * Tracks the era and the knowledge points the settlement earns. Points come from population
 * milestones, counted as the PopulationCounts thresholds the living residents have reached, and
 * from the raider kill totals listed in RaiderCounts. They also come from each resource type's
 * production count hitting an EntityProgress step. Event callbacks update the counters in State
 * and add knowledge, and State is saved and loaded whole, so steps already paid are not paid again
 * after a load.
 */
using System;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// The settlement's era and knowledge. Each step of PopulationCounts reached gives
    /// PopulationKnowledge, of RaiderCounts RaiderKnowledge; the scenario's settings (enabled, tech
    /// cost, confirm messages) are kept by initState.
    /// </summary>
    public class KnowledgeManager : TransientSingleton<KnowledgeManager>, SelfSerializable
    {
        public static readonly int[] PopulationCounts = { 10, 20, 30, 40, 50, 60, 80, 100, 120, 150 };
        public static readonly int[] RaiderCounts = { 5, 10, 20, 40, 80 };
        public static readonly int[] AnimalPopulationCounts = { 5, 10, 20, 40, 80 };

        private const int PopulationKnowledge = 3;
        private const int RaiderKnowledge = 2;

        private class State
        {
            public Era Era;
            public int KnowledgeAmount;
            public bool KnowledgeEnabled = true;
            public bool ShowTechConfirmMessages = true;
            public float TechCostMultiplier = 1f;
            /// <summary>
            /// How many PopulationCounts entries have already been paid for; knowledge is added
            /// only when the step count rises above it.
            /// </summary>
            public int PopulationSteps;
            public int KilledRaiders;
            public EntityAmounts HuntedAnimals = new EntityAmounts();
            public EntityAmounts ProducedResources = new EntityAmounts();
        }

        private State mState = new State();

        /// <summary>
        /// New game: the starting population gives no knowledge.
        /// </summary>
        public void initState()
        {
            // With 12 residents at start this is 1, since only 10 is reached, so nothing is paid
            // until 20 residents are alive.
            mState.PopulationSteps = countSteps(PopulationCounts, EntityManager.CurrentInstance.getAliveResidentCount());
        }

        public Era getEra()
        {
            return mState.Era;
        }

        public SuperEra getSuperEra()
        {
            // By enum order, eras from BronzeAge onward count as the metal age and earlier ones as
            // the stone age.
            return mState.Era >= Era.BronzeAge ? SuperEra.MetalAge : SuperEra.StoneAge;
        }

        public int getKnowledgeAmount()
        {
            return mState.KnowledgeAmount;
        }

        public void addKnowledge(int amount)
        {
            mState.KnowledgeAmount += amount;
        }

        public bool isKnowledgeEnabled()
        {
            return mState.KnowledgeEnabled;
        }

        public void setKnowledgeEnabled(bool enabled)
        {
            mState.KnowledgeEnabled = enabled;
        }

        public void setKnowledgeParameters(float techCostMultiplier)
        {
            mState.TechCostMultiplier = techCostMultiplier;
        }

        public void setShowTechConfirmMessages(bool show)
        {
            mState.ShowTechConfirmMessages = show;
        }

        public void onNewResident(Human human)
        {
            int steps = countSteps(PopulationCounts, EntityManager.CurrentInstance.getAliveResidentCount());
            // PopulationSteps never decreases, so after a population drop knowledge comes back
            // only above the highest step already paid; going from 19 to 31 residents pays 2
            // steps, 6 knowledge.
            if (steps > mState.PopulationSteps)
            {
                addKnowledge((steps - mState.PopulationSteps) * PopulationKnowledge);
                mState.PopulationSteps = steps;
            }
        }

        public void onRaiderKilled(Raider raider)
        {
            mState.KilledRaiders++;
            // Pays only when the total equals a listed count: the 5th, 10th, 20th, 40th and 80th
            // kills give 2 each.
            if (Array.IndexOf(RaiderCounts, mState.KilledRaiders) >= 0)
            {
                addKnowledge(RaiderKnowledge);
            }
        }

        public int getKilledRaiderCount()
        {
            return mState.KilledRaiders;
        }

        public void onResourceProduced(ResourceType resourceType)
        {
            mState.ProducedResources.add(resourceType, 1);
            onEntityProgress(resourceType, getProducedResourceCount(resourceType));
        }

        /// <summary>
        /// A type gives its knowledge each time its count reaches a step of EntityProgress.Counts.
        /// </summary>
        private void onEntityProgress(PhysicalEntityType entityType, int count)
        {
            // An exact match is needed, so each step pays once as the count passes through it.
            if (Array.IndexOf(EntityProgress.Counts, count) >= 0)
            {
                addKnowledge(entityType.getKnowledge());
            }
        }

        public int getHuntedAnimalCount(AnimalType animalType)
        {
            return mState.HuntedAnimals.getAmount(animalType);
        }

        public int getProducedResourceCount(ResourceType resourceType)
        {
            return mState.ProducedResources.getAmount(resourceType);
        }

        /// <summary>
        /// The first count above value, int.MaxValue when none is left.
        /// </summary>
        public int getNextCount(int[] counts, int value)
        {
            foreach (int count in counts)
            {
                if (count > value)
                {
                    return count;
                }
            }
            // For PopulationCounts and value 25 this returns 30; at 150 or more no count is
            // greater.
            return int.MaxValue;
        }

        /// <summary>
        /// Counts the entries at or below value without relying on their order; for
        /// PopulationCounts and 45 that is 4.
        /// </summary>
        private static int countSteps(int[] counts, int value)
        {
            int steps = 0;
            for (int i = 0; i < counts.Length; i++)
            {
                if (counts[i] <= value)
                {
                    steps++;
                }
            }
            return steps;
        }

        public void serialize(Serializer serializer, SerializerState serializerState)
        {
            serializer.serialize(mState, serializerState);
        }

        public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }
}
