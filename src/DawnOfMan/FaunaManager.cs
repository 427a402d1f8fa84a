/*
 * Tops up wild animal herds once per tick. For each registered population it scales Min and Max by
 * the factor for the current era and counts the live animals of that type. When the count falls
 * below the scaled minimum, it spawns neutral animals at settlement edge positions up to the
 * scaled maximum. The populations and the tameable switch live in one State object that is saved
 * and loaded whole, so a loaded game keeps the scenario's settings.
 */
using MeldeMex;
using System.Collections.Generic;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// Keeps the wild animal populations the scenario sets: when fewer than Min (times the era's
    /// factor) of a type are alive, a herd arrives from the map edge to bring it to Max. Tameable
    /// types (those with a domestication tech) only while their spawn is enabled.
    /// </summary>
    public class FaunaManager : TransientSingleton<FaunaManager>, SelfSerializable
    {
        private class Population
        {
            public EntityTypeRef<AnimalType> AnimalType = new EntityTypeRef<AnimalType>();
            public int Min;
            public int Max;
            /// <summary>
            /// Indexed by era number; a null array or an era past its end uses factor 1.
            /// </summary>
            public float[] EraFactors;
        }

        private class State
        {
            public List<Population> Populations = new List<Population>();
            public bool TameableAnimalSpawn = true;
        }

        private State mState = new State();

        /// <summary>
        /// Replaces the type's earlier population.
        /// </summary>
        public void setAnimalPopulation(AnimalType animalType, int min, int max, float[] eraFactors)
        {
            // Walks backward so RemoveAt does not skip the entry shifted into the freed slot;
            // every earlier entry for the type is dropped.
            for (int i = mState.Populations.Count - 1; i >= 0; i--)
            {
                if (mState.Populations[i].AnimalType.Value == animalType)
                {
                    mState.Populations.RemoveAt(i);
                }
            }
            Population added = new Population { Min = min, Max = max, EraFactors = eraFactors };
            added.AnimalType.Value = animalType;
            mState.Populations.Add(added);
        }

        public void setTameableAnimalSpawn(bool value)
        {
            mState.TameableAnimalSpawn = value;
        }

        public void init()
        {
        }

        public void tick(float timeStep)
        {
            // A zero or negative step spawns nothing.
            if (timeStep <= 0f)
            {
                return;
            }
            int era = (int)KnowledgeManager.CurrentInstance.getEra();
            foreach (Population population in mState.Populations)
            {
                AnimalType animalType = population.AnimalType.Value;
                // With Min 4, Max 10 and factor 0.5, the thresholds round to 2 and 5: at 1 alive,
                // 4 animals spawn.
                float factor = population.EraFactors != null && era < population.EraFactors.Length ? population.EraFactors[era] : 1f;
                int count = EntityManager.CurrentInstance.getAliveEntityCount(animalType);
                if ((mState.TameableAnimalSpawn || animalType.getDomesticationTech() == null) && count < Mathf.RoundToInt(population.Min * factor))
                {
                    // The loop starts at the live count, so it spawns the whole gap to the scaled
                    // Max in one tick, each animal at its own edge position.
                    for (int i = count; i < Mathf.RoundToInt(population.Max * factor); i++)
                    {
                        EntityManager.CurrentInstance.spawn<Animal>(animalType, new EntityParameters(SettlementManager.CurrentInstance.findEdgePosition(), Team.Neutral));
                    }
                }
            }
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
