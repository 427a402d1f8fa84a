using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// A raider fights the nearest resident within reach. A wall, or a gate while the gates are
    /// closed, standing across the straight way to it is attacked first while its condition lasts:
    /// of several, the nearest by distance plus the raider's penalty for its kind.
    /// </summary>
    public class AiRuleRaiderCombat : AiRuleCombat
    {
        private const float BlockDistance = 3f;

        protected override bool isEnemy(Being other)
        {
            return other is Resident;
        }

        protected override Structure findBlocker(Being being, Being target)
        {
            Raider raider = (Raider)being;
            bool gatesClosed = !SettlementManager.CurrentInstance.areGatesOpen();
            Vector3 way = target.getPosition() - being.getPosition();
            way.y = 0f;
            Structure blocker = null;
            float blockerDistance = float.MaxValue;
            foreach (Entity entity in EntityManager.CurrentInstance.getEntities())
            {
                Structure structure = entity as Structure;
                if (structure == null || structure.getCondition().isMin() || !structure.hasAnyFlag(gatesClosed ? EntityFlags.Wall | EntityFlags.Gate : EntityFlags.Wall))
                {
                    continue;
                }
                bool gate = structure.hasAnyFlag(EntityFlags.Gate);
                Vector3 offset = structure.getPosition() - being.getPosition();
                offset.y = 0f;
                float along = Vector3.Dot(offset, way) / way.sqrMagnitude;
                float distance = offset.magnitude + (gate ? raider.getGateDistancePenalty() : raider.getWallDistancePenalty());
                if (along > 0f && along < 1f && (offset - way * along).magnitude < BlockDistance && distance < blockerDistance)
                {
                    blocker = structure;
                    blockerDistance = distance;
                }
            }
            return blocker;
        }

        protected override void onBlockerHit(Being being, Structure blocker)
        {
            if (blocker.hasAnyFlag(EntityFlags.Gate))
            {
                ((Raider)being).onGateAttacked();
            }
            else
            {
                ((Raider)being).onWallAttacked();
            }
        }
    }
}
