using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// Raids: once raid parameters are set, after their grace period a raid comes every period plus
    /// or minus the variance, from a point at the map edge. Each era has its parameters; the
    /// current era's are used, else those of the latest earlier era.
    /// </summary>
    public class AttackManager : TransientSingleton<AttackManager>, SelfSerializable
    {
        private const float GroupSpread = 4f;

        private class RaidParameters
        {
            public Era Era;
            public EntityTypeRef<PhysicalEntityType>[] EntityTypes;
            public int[] Mins;
            public int[] Maxes;
            public int ExtraRaiderPerPopulation;
            public float Period;
            public float Variance;
        }

        private class State
        {
            public List<RaidParameters> Raids = new List<RaidParameters>();
            /// <summary>
            /// Time left to the next raid; negative while no raid parameters are set.
            /// </summary>
            public float RaidTime = -1f;
        }

        private State mState = new State();

        public void initState()
        {
        }

        public void init()
        {
        }

        public void setRaidParameters(Era era, TimeValue hardcoreTimer, EntityTypeRef<PhysicalEntityType>[] entityTypes, int min, int max, int extraRaiderPerPopulation, TimeValue gracePeriod, TimeValue period, TimeValue variance)
        {
            int[] mins = new int[entityTypes.Length];
            int[] maxes = new int[entityTypes.Length];
            for (int i = 0; i < entityTypes.Length; i++)
            {
                mins[i] = min;
                maxes[i] = max;
            }
            setRaidParameters(era, hardcoreTimer, entityTypes, mins, maxes, extraRaiderPerPopulation, gracePeriod, period, variance);
        }

        /// <summary>
        /// The first parameters start the grace period; in hardcore games it lasts at most the
        /// hardcore timer.
        /// </summary>
        public void setRaidParameters(Era era, TimeValue hardcoreTimer, EntityTypeRef<PhysicalEntityType>[] entityTypes, int[] mins, int[] maxes, int extraRaiderPerPopulation, TimeValue gracePeriod, TimeValue period, TimeValue variance)
        {
            RaidParameters raid = new RaidParameters();
            raid.Era = era;
            raid.EntityTypes = entityTypes;
            raid.Mins = mins;
            raid.Maxes = maxes;
            raid.ExtraRaiderPerPopulation = extraRaiderPerPopulation;
            raid.Period = period.Value;
            raid.Variance = variance.Value;
            for (int i = mState.Raids.Count - 1; i >= 0; i--)
            {
                if (mState.Raids[i].Era == era)
                {
                    mState.Raids.RemoveAt(i);
                }
            }
            mState.Raids.Add(raid);
            if (mState.RaidTime < 0f)
            {
                mState.RaidTime = gracePeriod.Value;
                if (GameModeManager.CurrentInstance.getGameModeType() == GameModeType.Hardcore)
                {
                    mState.RaidTime = Mathf.Min(mState.RaidTime, hardcoreTimer.Value);
                }
            }
        }

        public void tick(float timeStep)
        {
            if (mState.RaidTime < 0f)
            {
                return;
            }
            mState.RaidTime -= timeStep;
            if (mState.RaidTime <= 0f)
            {
                RaidParameters raid = getCurrentRaid();
                mState.RaidTime = raid.Period + RandomGenerator.Instance.range(-raid.Variance, raid.Variance);
                spawnRaid(raid);
            }
        }

        private RaidParameters getCurrentRaid()
        {
            Era era = KnowledgeManager.CurrentInstance.getEra();
            RaidParameters current = mState.Raids[0];
            foreach (RaidParameters raid in mState.Raids)
            {
                if (raid.Era <= era && (current.Era > era || raid.Era > current.Era))
                {
                    current = raid;
                }
            }
            return current;
        }

        /// <summary>
        /// range(min, max) of each type (max included), plus one of the first type per
        /// ExtraRaiderPerPopulation alive residents; humans come as armed and clothed Raiders.
        /// </summary>
        private void spawnRaid(RaidParameters raid)
        {
            EntityManager entityManager = EntityManager.CurrentInstance;
            RandomGenerator random = RandomGenerator.Instance;
            Vector3 edge = SettlementManager.CurrentInstance.findEdgePosition();
            for (int i = 0; i < raid.EntityTypes.Length; i++)
            {
                int count = random.range(raid.Mins[i], raid.Maxes[i] + 1);
                if (i == 0 && raid.ExtraRaiderPerPopulation > 0)
                {
                    count += entityManager.getAliveResidentCount() / raid.ExtraRaiderPerPopulation;
                }
                PhysicalEntityType entityType = raid.EntityTypes[i].Value;
                for (int j = 0; j < count; j++)
                {
                    EntityParameters parameters = new EntityParameters(GameUtil.floorPosition(edge + random.rangeFlatVector(GroupSpread)), Team.Hostile);
                    if (entityType is HumanType)
                    {
                        Raider raider = entityManager.spawn<Raider>(entityType, parameters);
                        // A spear and the outfit a trader wears in the cold: wool in the metal age,
                        // skins before.
                        string[] items = { "spear", KnowledgeManager.CurrentInstance.getSuperEra() == SuperEra.MetalAge ? "wool_outfit" : "skins_outfit" };
                        for (int n = 0; n < items.Length; n++)
                        {
                            raider.getSlotStorage().addItem(entityManager.spawn(EntityTypeManager.CurrentInstance.findById(items[n]), parameters));
                        }
                    }
                    else
                    {
                        entityManager.spawn(entityType, parameters);
                    }
                }
            }
            MessageLog.CurrentInstance.add(StringList.get("message_raid"), GlobalResources.getIcon(Icon.Defense), edge, MessageFlags.Important | MessageFlags.Negative);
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
