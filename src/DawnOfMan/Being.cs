using System.Collections.Generic;
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// A living entity: stats, age and gender, AI rules, walking on A* paths, death.
    /// </summary>
    public class Being : PhysicalEntity
    {
        /// <summary>
        /// Walking speed in units per second, before getMoveSpeedFactor.
        /// </summary>
        private const float MoveSpeed = 4f;
        /// <summary>
        /// Biological years at which a being becomes adult and old, and from which it may die of
        /// old age (each year with even chance).
        /// </summary>
        private const float AdultYears = 15f;
        private const float OldYears = 50f;
        private const float OldAgeDeathYears = 65f;

        public class BeingSaveState
        {
            public Age Age = Age.Adult;
            public Gender Gender;
            public float Years = 25f;
            public Stat Health = new Stat();
            public Stat Stamina = new Stat();
            public Stat Nutrition = new Stat();
            public Stat Hydration = new Stat();
            public Stat Morale = new Stat();
            public bool Dead;
            public bool Recovering;
            public float ConditionTime;
            public object DerivedState;
        }

        protected BeingSaveState mBeingSaveState = new BeingSaveState();

        private AiRuleList mAiRules;
        private NavigationPath mPath;
        private int mPathIndex;
        private Vector3 mMoveTarget;
        private bool mMoving;
        private bool mIdle = true;
        private float mIdleTime;
        private WarningSign mWarningSign = WarningSign.Count;

        public Being()
        {
            mPhysicalEntitySaveState.DerivedState = mBeingSaveState;
        }

        public override void initState(int entityId, EntityType entityType, EntityParameters parameters)
        {
            base.initState(entityId, entityType, parameters);
            mBeingSaveState.Gender = RandomGenerator.Instance.randomBool() ? Gender.Female : Gender.Male;
        }

        public override void init()
        {
            base.init();
            // A recovery is run by its rule: rules start afresh, and so does a loaded being.
            mBeingSaveState.Recovering = false;
            mAiRules = new AiRuleList();
            createAiRules(mAiRules);
        }

        /// <summary>
        /// Becomes the being it replaces (EntityManager.morphBeing): same id, type, place, stats,
        /// age and gender, and its game object; the team stays this class's own.
        /// </summary>
        public virtual void morphFrom(Being source)
        {
            morphPhysicalEntity(source);
            BeingSaveState state = source.mBeingSaveState;
            mBeingSaveState.Age = state.Age;
            mBeingSaveState.Gender = state.Gender;
            mBeingSaveState.Years = state.Years;
            mBeingSaveState.Health = state.Health;
            mBeingSaveState.Stamina = state.Stamina;
            mBeingSaveState.Nutrition = state.Nutrition;
            mBeingSaveState.Hydration = state.Hydration;
            mBeingSaveState.Morale = state.Morale;
            mBeingSaveState.Dead = state.Dead;
            init();
        }

        public virtual void createAiRules(AiRuleList ruleList)
        {
        }

        public virtual string getAiRuleId()
        {
            return string.Empty;
        }

        public override void update(float timeStep)
        {
            base.update(timeStep);
            // Off the map (in a slot) a being does nothing.
            if (isDead() || !isActive())
            {
                return;
            }
            bool acting = false;
            if (mIdleTime > 0f)
            {
                mIdleTime -= timeStep;
            }
            else
            {
                acting = mAiRules.update(this, timeStep);
            }
            // A rule may have morphed or removed this being.
            if (!isDestroyed())
            {
                updateMovement(timeStep);
                mIdle = !acting && !mMoving;
            }
        }

        public override void slicedUpdate(float timeStep)
        {
            base.slicedUpdate(timeStep);
            // Only the sign is kept: it is drawn as its texture, without the colour.
            Color color = default(Color);
            mWarningSign = calculateWarningSign(ref color);
        }

        /// <summary>
        /// Stats decay and recover by GameplayConstants; a need at zero drains health, and health
        /// at zero kills by that need.
        /// </summary>
        public override void tick(float timeStep)
        {
            base.tick(timeStep);
            if (isDead())
            {
                return;
            }
            BeingSaveState state = mBeingSaveState;
            bool nutrition = hasStat(StatType.Nutrition);
            bool hydration = hasStat(StatType.Hydration);
            if (canDecayStats())
            {
                if (nutrition)
                {
                    state.Nutrition.decay(timeStep, GameplayConstants.NutritionDecayTime);
                }
                if (hydration)
                {
                    state.Hydration.decay(timeStep, GameplayConstants.HydrationDecayTime);
                }
            }
            if (hasStat(StatType.Stamina))
            {
                if (mMoving)
                {
                    state.Stamina.decay(timeStep, GameplayConstants.StaminaDecayTime);
                }
                else
                {
                    state.Stamina.recover(timeStep, GameplayConstants.StaminaRecoveryTime);
                }
            }
            bool starving = nutrition && state.Nutrition.isMin();
            bool dehydrated = hydration && state.Hydration.isMin();
            if (state.ConditionTime > 0f)
            {
                state.ConditionTime -= timeStep;
                state.Health.offset(-GameplayConstants.ConditionHealthDecrease * timeStep);
            }
            if (starving || dehydrated)
            {
                state.Health.decay(timeStep, GameplayConstants.HealthDecayTime);
                if (state.Health.isMin())
                {
                    kill(dehydrated ? DeathType.Dehydration : DeathType.Starvation);
                    return;
                }
            }
            else if (state.ConditionTime <= 0f)
            {
                state.Health.recover(timeStep, GameplayConstants.HealthRecoveryTime);
            }
            if (hasStat(StatType.Morale))
            {
                if ((nutrition && state.Nutrition.getValue() < GameplayConstants.StatLowThreshold) || (hydration && state.Hydration.getValue() < GameplayConstants.StatLowThreshold))
                {
                    if (canDecayStats())
                    {
                        state.Morale.decay(timeStep, GameplayConstants.MoraleLowStatsDecayTime);
                    }
                }
                else
                {
                    state.Morale.offset(timeStep * GameplayConstants.MoraleContinuousRecoveryRate);
                }
            }
        }

        /// <summary>
        /// Ages by GameplayConstants.BiologicalYearsPerYear each game year.
        /// </summary>
        public override void yearTick()
        {
            base.yearTick();
            if (isDead())
            {
                return;
            }
            mBeingSaveState.Years += GameplayConstants.BiologicalYearsPerYear;
            mBeingSaveState.Age = mBeingSaveState.Years >= OldYears ? Age.Old : mBeingSaveState.Years >= AdultYears ? Age.Adult : Age.Young;
            if (mBeingSaveState.Years >= OldAgeDeathYears && RandomGenerator.Instance.randomBool())
            {
                kill(DeathType.OldAge);
            }
        }

        public Stat getHealth()
        {
            return mBeingSaveState.Health;
        }

        public Stat getNutrition()
        {
            return mBeingSaveState.Nutrition;
        }

        public Stat getHydration()
        {
            return mBeingSaveState.Hydration;
        }

        public Stat getMorale()
        {
            return mBeingSaveState.Morale;
        }

        public virtual bool hasStat(StatType statType)
        {
            return true;
        }

        protected virtual bool canDecayStats()
        {
            return true;
        }

        public bool isRecovering()
        {
            return mBeingSaveState.Recovering;
        }

        public void setRecovering(bool recovering)
        {
            mBeingSaveState.Recovering = recovering;
        }

        /// <summary>
        /// Ill for ConditionTime give or take ConditionTimeVariance seconds: health drains meanwhile
        /// instead of recovering.
        /// </summary>
        public void fallIll()
        {
            mBeingSaveState.ConditionTime = GameplayConstants.ConditionTime + RandomGenerator.Instance.range(-GameplayConstants.ConditionTimeVariance, GameplayConstants.ConditionTimeVariance);
        }

        public Age getAge()
        {
            return mBeingSaveState.Age;
        }

        public void setAge(Age age)
        {
            mBeingSaveState.Age = age;
            mBeingSaveState.Years = age == Age.Young ? 0f : age == Age.Adult ? AdultYears : OldYears;
        }

        public Gender getGender()
        {
            return mBeingSaveState.Gender;
        }

        public virtual bool canGetPregnant()
        {
            return false;
        }

        public virtual bool canGiveBirth()
        {
            return false;
        }

        public virtual void onBirth()
        {
        }

        public bool isAlive()
        {
            return !mBeingSaveState.Dead;
        }

        public bool isDead()
        {
            return mBeingSaveState.Dead;
        }

        public void kill(DeathType deathType, Being attacker = null)
        {
            if (isAlive())
            {
                mBeingSaveState.Dead = true;
                mBeingSaveState.Health.set(0f);
                setIdle(AnimationType.Count);
                onDeath(deathType, attacker);
            }
        }

        public void thunderKill()
        {
            kill(DeathType.Thunder);
        }

        public virtual void onDeath(DeathType deathType, Being attacker)
        {
        }

        /// <summary>
        /// By age; a being pulling a transport goes at the transport's speed factor too.
        /// </summary>
        public virtual float getMoveSpeedFactor()
        {
            Age age = getAge();
            Transport transport = getAttachedTo() as Transport;
            return (age == Age.Young ? GameplayConstants.YoungSpeedFactor : age == Age.Old ? GameplayConstants.OldSpeedFactor : 1f) * (transport != null ? transport.calculateSpeedFactor() : 1f);
        }

        /// <summary>
        /// Asks A* for a path on the navigation graph and walks it, then to the target itself.
        /// </summary>
        public void moveTo(Vector3 target)
        {
            AStar aStar = EntityManager.CurrentInstance.getAStar();
            while (aStar.isBusy())
            {
                aStar.update();
            }
            mMoveTarget = target;
            mPathIndex = 0;
            mPath = aStar.calculatePath(GetType().Name, EntityManager.CurrentInstance.getNavigationGraph(), getPosition(), null, target, null, PathingFlags.None);
            mMoving = true;
            mIdle = false;
        }

        public bool isMoving()
        {
            return mMoving;
        }

        public void stopMoving()
        {
            mMoving = false;
            mPath = null;
        }

        private void updateMovement(float timeStep)
        {
            if (!mMoving)
            {
                return;
            }
            // A search still running is this being's own: any other finishes it before starting.
            if (!mPath.isComputed())
            {
                EntityManager.CurrentInstance.getAStar().update();
                return;
            }
            List<Vector3> positions = mPath.getPositions();
            Vector3 position = getPosition();
            Vector3 direction = getDirection();
            float step = MoveSpeed * getMoveSpeedFactor() * timeStep;
            // A path may start at a node behind the being (a walk asked again on the way): skip it.
            Vector3 after = positions.Count > 1 ? positions[1] : mMoveTarget;
            if (mPathIndex == 0 && positions.Count > 0 && Vector3.Distance(position, after) < Vector3.Distance(positions[0], after))
            {
                mPathIndex = 1;
            }
            while (step > 0f && mMoving)
            {
                // A partial or blocked path ends at its last position; a full one at the target.
                if (mPathIndex > positions.Count || (mPathIndex == positions.Count && mPath.getStatus() != NavigationPath.Status.Full))
                {
                    stopMoving();
                    break;
                }
                Vector3 next = mPathIndex < positions.Count ? positions[mPathIndex] : mMoveTarget;
                Vector3 offset = next - position;
                float distance = offset.magnitude;
                if (distance > 0.001f)
                {
                    Vector3 flat = new Vector3(offset.x, 0f, offset.z);
                    if (flat.sqrMagnitude > 0.0001f)
                    {
                        direction = flat.normalized;
                    }
                }
                if (distance <= step)
                {
                    position = next;
                    step -= distance;
                    mPathIndex++;
                }
                else
                {
                    position += offset * (step / distance);
                    step = 0f;
                }
            }
            setTransform(position, direction);
        }

        /// <summary>
        /// Stops walking and any current action; the rules resume after time seconds.
        /// </summary>
        public void setIdle(AnimationType animationType, float time = 0f)
        {
            stopMoving();
            mIdle = true;
            mIdleTime = time;
            playAnimation(animationType, WrapMode.Loop);
        }

        public bool isIdle()
        {
            return mIdle;
        }

        /// <summary>
        /// WarningSign.Count means no sign.
        /// </summary>
        protected virtual WarningSign calculateWarningSign(ref Color color)
        {
            return WarningSign.Count;
        }

        public WarningSign getWarningSign()
        {
            return mWarningSign;
        }
    }
}
