/*
 * Runs the settlement's timed population flows and keeps its settings. initState places the
 * scenario's starting entities around the start location and sets walls and gates on a ring. tick
 * then advances the migration and trader timers, rolls conceptions and counts down pregnancies,
 * and drains morale during a disaster. Migration and birth rates both fall through
 * getPopulationFactor as the alive resident count grows. Newcomers arrive at a random edge point
 * from findEdgePosition. The set methods change rates and flags, and the whole State, pregnancies
 * included, is saved.
 */
using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// The settlement: its start location and starting entities, migration, births, traders, alert
    /// level and gates. Migrants, traders and raiders come from a point at the map edge.
    /// </summary>
    public class SettlementManager : TransientSingleton<SettlementManager>, SelfSerializable
    {
        /// <summary>
        /// Radius of the random scatter of starting entities around the start location.
        /// </summary>
        private const float StartSpread = 6f;
        /// <summary>
        /// The starting walls and gates stand evenly on a ring of this radius around the start
        /// location: residents go out to raiders within GameplayConstants.HumanCombatDistance and
        /// meet them some 25 to 30 units out, so raiders coming from the edge pass the ring first.
        /// </summary>
        private const float WallRingRadius = 35f;
        /// <summary>
        /// Scatter radius for members of a group that arrives at one edge point.
        /// </summary>
        private const float GroupSpread = 3f;
        /// <summary>
        /// Extra distance kept inside the terrain margin when picking edge points.
        /// </summary>
        private const float EdgeMargin = 8f;
        /// <summary>
        /// A woman conceives on average once per this time, her child is born after PregnancyTime.
        /// </summary>
        private const float ConceptionTime = GameplayConstants.YearTime;
        /// <summary>
        /// A quarter of a game year.
        /// </summary>
        private const float PregnancyTime = GameplayConstants.YearTime * 0.25f;
        /// <summary>
        /// The follower count is drawn from RandomGenerator.range(0, MaxTraderFollowers + 1).
        /// </summary>
        private const int MaxTraderFollowers = 2;

        private class Pregnancy
        {
            public EntityRef<Resident> Mother = new EntityRef<Resident>();
            /// <summary>
            /// Time left until the birth, counted down by tickBirths; at or below zero she is due.
            /// </summary>
            public float Time;
        }

        private class State
        {
            public string SettlementName;
            public Vector3 StartLocation;
            public int MigrationMin;
            public int MigrationMax;
            public float MigrationPeriod;
            /// <summary>
            /// By default migration runs at full size up to 50 residents and halves for every 50
            /// above that.
            /// </summary>
            public int MigrationDecreaseStartPopulation = 50;
            public int MigrationDecreaseHalfingPopulation = 50;
            /// <summary>
            /// Game time since the last migration; reset to zero when it fires.
            /// </summary>
            public float MigrationTime;
            /// <summary>
            /// By default births run at full rate up to 150 residents and halve for every 100 above
            /// that.
            /// </summary>
            public int BirthDecreaseStartPopulation = 150;
            public int BirthDecreaseHalfingPopulation = 100;
            public List<Pregnancy> Pregnancies = new List<Pregnancy>();
            public float TraderPeriod;
            public float TraderTime;
            public AlertLevel AlertLevel;
            public bool GatesOpen = true;
            public GameplayFlags GameplayFlags;
            public EntityTypeRef<AnimalType> ControllableAnimal = new EntityTypeRef<AnimalType>();
        }

        private State mState = new State();

        /// <summary>
        /// New game: the starting entities stand around the start location, buildables built, walls
        /// and gates on a ring.
        /// </summary>
        public void initState(string settlementName)
        {
            StartingConditions startingConditions = Scenario.CurrentInstance.getStartingConditions();
            mState.SettlementName = settlementName;
            // The scenario's 2D start position is taken as x and z on the ground plane, then run
            // through GameUtil.floorPosition.
            mState.StartLocation = GameUtil.floorPosition(new Vector3(startingConditions.StartPosition.x, 0f, startingConditions.StartPosition.y));
            List<PhysicalEntity> ring = new List<PhysicalEntity>();
            for (int i = 0; i < startingConditions.EntityTypes.Length; i++)
            {
                for (int j = 0; j < startingConditions.EntityCounts[i]; j++)
                {
                    // Each starting entity is scattered within StartSpread of the start location.
                    PhysicalEntity entity = EntityManager.CurrentInstance.spawn(startingConditions.EntityTypes[i].Value, new EntityParameters(spreadPosition(mState.StartLocation, StartSpread)));
                    if (entity is Buildable)
                    {
                        ((Buildable)entity).setBuilt();
                    }
                    // Walls and gates are collected here and moved onto the ring afterwards,
                    // replacing their scattered position.
                    if (entity.hasAnyFlag(EntityFlags.Wall | EntityFlags.Gate))
                    {
                        ring.Add(entity);
                    }
                }
            }
            for (int i = 0; i < ring.Count; i++)
            {
                // Even spacing by index; e.g. with 4 ring entities the angles are 0, 90, 180 and
                // 270 degrees, putting them 35 units out along +x, +z, -x and -z. Their direction
                // is not changed.
                float angle = i * 2f * Mathf.PI / ring.Count;
                ring[i].setPosition(GameUtil.floorPosition(mState.StartLocation + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * WallRingRadius));
            }
        }

        public Vector3 getStartLocation()
        {
            return mState.StartLocation;
        }

        public Vector3 getSettlementPositon()
        {
            // Returns the start location as well; the residents' mean position comes from
            // getAvgSettlementPosition.
            return mState.StartLocation;
        }

        /// <summary>
        /// The mean position of the alive active residents; radius is the farthest one's distance.
        /// </summary>
        public Vector3 getAvgSettlementPosition(out float radius)
        {
            List<Resident> residents = new List<Resident>();
            Vector3 sum = Vector3.zero;
            foreach (Entity entity in EntityManager.CurrentInstance.getEntities())
            {
                Resident resident = entity as Resident;
                // Only alive, active residents count; residents held in a slot are inactive and
                // left out.
                if (resident != null && resident.isAlive() && resident.isActive())
                {
                    residents.Add(resident);
                    sum += resident.getPosition();
                }
            }
            // With no qualifying resident the start location is returned and radius stays 0.
            radius = 0f;
            if (residents.Count == 0)
            {
                return mState.StartLocation;
            }
            // e.g. residents at x 0 and x 10 give a mean at x 5 and a radius of 5.
            Vector3 average = sum / residents.Count;
            foreach (Resident resident in residents)
            {
                radius = Mathf.Max(radius, Vector3.Distance(average, resident.getPosition()));
            }
            return average;
        }

        public string getSettlementName()
        {
            return mState.SettlementName;
        }

        /// <summary>
        /// Plain stand-in: nothing in the game gives prestige.
        /// </summary>
        public float getPrestige()
        {
            return 0f;
        }

        public void setMigrationParameters(int min, int max, TimeValue period, int decreaseStartPopulation, int decreaseHalfingPopulation)
        {
            mState.MigrationMin = min;
            mState.MigrationMax = max;
            // Only the time value of period is kept.
            mState.MigrationPeriod = period.Value;
            mState.MigrationDecreaseStartPopulation = decreaseStartPopulation;
            mState.MigrationDecreaseHalfingPopulation = decreaseHalfingPopulation;
        }

        public void setBirthParamaters(int decreaseStartPopulation, int decreaseHalfingPopulation)
        {
            mState.BirthDecreaseStartPopulation = decreaseStartPopulation;
            mState.BirthDecreaseHalfingPopulation = decreaseHalfingPopulation;
        }

        public void setTraderPeriod(TimeValue period)
        {
            mState.TraderPeriod = period.Value;
        }

        public void setGameplayFlags(GameplayFlags flags, AnimalType controllableAnimal)
        {
            mState.GameplayFlags = flags;
            mState.ControllableAnimal.Value = controllableAnimal;
        }

        public AlertLevel getAlertLevel()
        {
            return mState.AlertLevel;
        }

        public void setAlertLevel(AlertLevel alertLevel)
        {
            mState.AlertLevel = alertLevel;
        }

        public bool areGatesOpen()
        {
            return mState.GatesOpen;
        }

        public void setGatesOpen(bool open)
        {
            mState.GatesOpen = open;
        }

        public void tick(float gameDeltaCoef, float timeStepCoef)
        {
            // The timer keeps growing while the period is 0, which turns migration off, so a
            // period set later fires on the next tick if enough time has built up.
            mState.MigrationTime += gameDeltaCoef;
            if (mState.MigrationPeriod > 0f && mState.MigrationTime >= mState.MigrationPeriod)
            {
                // The timer resets even when NoMigration blocks the spawn, so the flag skips whole
                // periods rather than delaying them.
                mState.MigrationTime = 0f;
                if ((mState.GameplayFlags & GameplayFlags.NoMigration) == 0)
                {
                    spawnMigrants();
                }
            }
            mState.TraderTime += gameDeltaCoef;
            if (mState.TraderPeriod > 0f && mState.TraderTime >= mState.TraderPeriod)
            {
                // Same pattern as migration: NoTraders skips a visit but still restarts the
                // period.
                mState.TraderTime = 0f;
                if ((mState.GameplayFlags & GameplayFlags.NoTraders) == 0)
                {
                    spawnTraders();
                }
            }
            // Births advance by the same game delta as the timers.
            tickBirths(gameDeltaCoef);
            // Residents lose the running disaster's morale per second.
            Disaster disaster = DisasterManager.CurrentInstance.getCurrentDisaster();
            if (disaster != null)
            {
                EntityManager.CurrentInstance.offsetResidentMorale(getSettlementPositon(), float.MaxValue, -disaster.getMoraleDecrease() * gameDeltaCoef);
            }
        }

        public void onGui()
        {
        }

        /// <summary>
        /// 1 up to the start population, halved for each halving population above it.
        /// </summary>
        private static float getPopulationFactor(int decreaseStartPopulation, int decreaseHalfingPopulation)
        {
            int population = EntityManager.CurrentInstance.getAliveResidentCount();
            // The exponent is residents above the start population divided by the halving
            // population; e.g. start 50, halving 50 and 150 residents give 0.5^2 = 0.25, while 40
            // residents give 0.5^0 = 1.
            return Mathf.Pow(0.5f, Mathf.Max(0, population - decreaseStartPopulation) / (float)decreaseHalfingPopulation);
        }

        private void spawnMigrants()
        {
            float factor = getPopulationFactor(mState.MigrationDecreaseStartPopulation, mState.MigrationDecreaseHalfingPopulation);
            // A random count from MigrationMin upward is scaled and rounded; e.g. a roll of 5 at
            // factor 0.25 gives 1.25, rounded to 1, and a small factor can round the wave to zero.
            int count = Mathf.RoundToInt(RandomGenerator.Instance.range(mState.MigrationMin, mState.MigrationMax + 1) * factor);
            // All migrants of one wave share one edge point.
            Vector3 edge = findEdgePosition();
            for (int i = 0; i < count; i++)
            {
                EntityManager.CurrentInstance.spawn<Migrant>(getHumanType(), new EntityParameters(spreadPosition(edge, GroupSpread)));
            }
        }

        /// <summary>
        /// A main trader, followers, and a pack animal (pulling a transport) when such types exist.
        /// </summary>
        private void spawnTraders()
        {
            EntityManager entityManager = EntityManager.CurrentInstance;
            Vector3 edge = findEdgePosition();
            // The main trader stands on the edge point itself; the others are scattered around it.
            Trader trader = entityManager.spawn<Trader>(getHumanType(), new EntityParameters(edge));
            int followers = RandomGenerator.Instance.range(0, MaxTraderFollowers + 1);
            for (int i = 0; i < followers; i++)
            {
                entityManager.spawn<Trader>(getHumanType(), new EntityParameters(spreadPosition(edge, GroupSpread))).setParentTrader(trader);
            }
            AnimalType animalType = null;
            List<EntityType> animalTypes = EntityTypeManager.CurrentInstance.getTypeEntities<AnimalType>();
            // Takes the first domestic animal type with a positive pull speed bonus, in type list
            // order; the loop stops at the first match.
            for (int i = 0; i < animalTypes.Count && animalType == null; i++)
            {
                if (animalTypes[i].hasAnyFlag(EntityFlags.Domestic) && ((AnimalType)animalTypes[i]).getPullSpeedFactorBonus() > 0f)
                {
                    animalType = (AnimalType)animalTypes[i];
                }
            }
            if (animalType != null)
            {
                // The animal and the transport are neutral, not on the player's team.
                Animal animal = entityManager.spawn<Animal>(animalType, new EntityParameters(spreadPosition(edge, GroupSpread), Team.Neutral));
                List<EntityType> transportTypes = EntityTypeManager.CurrentInstance.getFlaggedEntityTypes(EntityFlags.PulledByAnimal);
                if (transportTypes.Count > 0)
                {
                    // The transport follows the animal it holds; the animal holds it for the trader.
                    Transport transport = entityManager.spawn<Transport>(transportTypes[0], new EntityParameters(spreadPosition(edge, GroupSpread), Team.Neutral));
                    transport.setBuilt();
                    transport.attach(animal);
                    animal.attach(transport);
                }
                // The trader holds the animal whether or not a transport was made; with no
                // suitable animal type the trader comes with followers only.
                trader.attach(animal);
            }
        }

        private void tickBirths(float timeStep)
        {
            EntityManager entityManager = EntityManager.CurrentInstance;
            // Chance per call for each eligible woman; e.g. a time step of a hundredth of
            // ConceptionTime at factor 1 gives 0.01, about one conception per ConceptionTime.
            float chance = timeStep / ConceptionTime * getPopulationFactor(mState.BirthDecreaseStartPopulation, mState.BirthDecreaseHalfingPopulation);
            foreach (Entity entity in entityManager.getEntities())
            {
                Resident resident = entity as Resident;
                // The random roll comes last, so it is only drawn for alive adult women who are
                // not already pregnant and whose canGetPregnant agrees.
                if (resident != null && resident.isAlive() && resident.getAge() == Age.Adult && resident.getGender() == Gender.Female &&
                    findPregnancy(resident) == null && resident.canGetPregnant() && RandomGenerator.Instance.randomBool(chance))
                {
                    Pregnancy pregnancy = new Pregnancy();
                    pregnancy.Mother.Value = resident;
                    pregnancy.Time = PregnancyTime;
                    mState.Pregnancies.Add(pregnancy);
                }
            }
            // Backwards, so RemoveAt does not skip the next entry.
            for (int i = mState.Pregnancies.Count - 1; i >= 0; i--)
            {
                Pregnancy pregnancy = mState.Pregnancies[i];
                Resident mother = pregnancy.Mother.Value;
                pregnancy.Time -= timeStep;
                // A pregnancy stays while the mother lives and either time remains or she cannot
                // give birth yet, so an overdue one waits with Time going further below zero until
                // canGiveBirth allows it. A dead or missing mother ends it without a child.
                if (mother != null && mother.isAlive() && (pregnancy.Time > 0f || !mother.canGiveBirth()))
                {
                    continue;
                }
                mState.Pregnancies.RemoveAt(i);
                if (mother != null && mother.isAlive())
                {
                    // The child takes the mother's type and position and starts young.
                    Resident child = entityManager.spawn<Resident>(mother.getEntityType(), new EntityParameters(mother.getPosition()));
                    child.setAge(Age.Young);
                    child.onBirth();
                }
                // The mother leaves the shelter she gave birth (or died) in.
                if (mother != null && !mother.isActive())
                {
                    mother.getParent().getSlotStorage().removeItem(mother);
                }
            }
        }

        /// <summary>
        /// A pregnant resident whose time has come: she gives birth once off the map, in a shelter
        /// (AiRuleShelter).
        /// </summary>
        public bool isDueToGiveBirth(Being being)
        {
            Pregnancy pregnancy = findPregnancy(being);
            return pregnancy != null && pregnancy.Time <= 0f;
        }

        private Pregnancy findPregnancy(Being mother)
        {
            for (int i = 0; i < mState.Pregnancies.Count; i++)
            {
                // Matched by reference; tickBirths checks before adding, so each mother has at
                // most one pregnancy.
                if (mState.Pregnancies[i].Mother.Value == mother)
                {
                    return mState.Pregnancies[i];
                }
            }
            return null;
        }

        private static HumanType getHumanType()
        {
            // Always the first HumanType in the list; indexing the list throws when there is none.
            return (HumanType)EntityTypeManager.CurrentInstance.getTypeEntities<HumanType>()[0];
        }

        private static Vector3 spreadPosition(Vector3 position, float spread)
        {
            return GameUtil.floorPosition(position + RandomGenerator.Instance.rangeFlatVector(spread));
        }

        /// <summary>
        /// A random point on the edge of the navigable area, on the nearest active node.
        /// </summary>
        public Vector3 findEdgePosition()
        {
            RandomGenerator random = RandomGenerator.Instance;
            float size = TerrainManager.CurrentInstance.getTerrainSize().x;
            float min = GameStateGame.TerrainMargin + EdgeMargin;
            float max = size - GameStateGame.TerrainMargin - EdgeMargin;
            // One coordinate is random along the band and the other is fixed at min or max, and a
            // second coin flip picks which axis is which, giving one of four sides; the x size
            // serves for both axes. E.g. with min 20 and max 492, (300, 0, 20) lies on the low-z
            // side.
            float along = random.range(min, max);
            float across = random.randomBool() ? min : max;
            Vector3 position = random.randomBool() ? new Vector3(along, 0f, across) : new Vector3(across, 0f, along);
            // The point moves to the nearest active navigation node, so arrivals start on the
            // navigation graph.
            return EntityManager.CurrentInstance.getNavigationGraph().findNearestActiveNode(position).getPosition();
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
