/*
 * Each update, a being goes for the closest living, active enemy that is strictly inside getReach.
 * It walks toward a blocking structure when a subclass reports one, or else toward the enemy. It
 * hits only when goTo returns true for HitDistance and the cooldown in mHitTime has run out.
 * Subclasses change who counts as an enemy, the search radius and what blocks the way through the
 * virtual hooks.
 */
using System.Collections.Generic;

namespace DawnOfMan
{
    /// <summary>
    /// Fights the nearest living enemy within reach: walks up to it and hits it every second for
    /// GameplayConstants.AttackDamages by the fighting attribute of the best weapon carried (health
    /// is 0..1, damages are in hundredths). A resident's enemies are hostile beings.
    /// </summary>
    public class AiRuleCombat : AiRule
    {
        private const float HitDistance = 2f;
        private const float HitPeriod = 1f;

        /// <summary>
        /// Seconds left until the next hit. It counts down only while an enemy is found, including
        /// while walking, so it may already be at or below zero on arrival, and then the first hit
        /// lands at once.
        /// </summary>
        private float mHitTime;

        public override bool update(Being being, float timeStep)
        {
            Being target = findNearestEnemy(being);
            if (target == null)
            {
                // With no enemy, update returns false and leaves the cooldown as it is.
                return false;
            }
            mHitTime -= timeStep;
            Structure blocker = findBlocker(being, target);
            // The cast gives both operands of ?? a common type. A blocker, when there is one,
            // becomes the goal in place of the enemy.
            PhysicalEntity goal = (PhysicalEntity)blocker ?? target;
            if (goTo(being, goal.getPosition(), HitDistance, timeStep) && mHitTime <= 0f)
            {
                mHitTime = HitPeriod;
                // Example: a table entry of 25 takes 0.25 off a 0..1 stat, so four such hits empty
                // full health.
                float damage = GameplayConstants.AttackDamages[getWeaponLevel(being)] / 100f;
                if (blocker != null)
                {
                    blocker.getCondition().offset(-damage);
                    onBlockerHit(being, blocker);
                }
                else
                {
                    target.getHealth().offset(-damage);
                    if (target.getHealth().isMin())
                    {
                        target.kill(DeathType.Combat, being);
                    }
                }
            }
            // Returns true whenever an enemy was found, whether this step walked or hit.
            return true;
        }

        /// <summary>
        /// A structure standing in the way to the target, hit first (its condition falls by the
        /// damage); none here.
        /// </summary>
        protected virtual Structure findBlocker(Being being, Being target)
        {
            return null;
        }

        protected virtual void onBlockerHit(Being being, Structure blocker)
        {
        }

        protected virtual float getReach()
        {
            return GameplayConstants.HumanCombatDistance;
        }

        protected virtual bool isEnemy(Being other)
        {
            return other.getTeam() == Team.Hostile;
        }

        private Being findNearestEnemy(Being being)
        {
            Being nearest = null;
            // The best distance starts at the reach, so only enemies strictly closer than it
            // count. On equal distances the first one in the entity list wins.
            float nearestDistance = getReach();
            List<Entity> entities = EntityManager.CurrentInstance.getEntities();
            for (int i = 0; i < entities.Count; i++)
            {
                Being other = entities[i] as Being;
                if (other != null && other != being && !other.isDestroyed() && other.isAlive() && other.isActive() && isEnemy(other))
                {
                    float distance = (other.getPosition() - being.getPosition()).magnitude;
                    if (distance < nearestDistance)
                    {
                        nearest = other;
                        nearestDistance = distance;
                    }
                }
            }
            return nearest;
        }

        private static int getWeaponLevel(Being being)
        {
            Resource weapon = being.getSlotStorage().findTool(ResourceAttribute.Fighting);
            int level = weapon != null ? weapon.getResourceType().getAttribute(ResourceAttribute.Fighting) : 0;
            // Clamped so that having no tool (level 0) or a level beyond the table still picks a
            // valid entry.
            return UnityEngine.Mathf.Clamp(level, 0, GameplayConstants.AttackDamages.Length - 1);
        }
    }
}
