using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// Butchering a dead animal: residents with a butchering tool walk to it, and the first to reach
    /// it turns it into meat.
    /// </summary>
    public class TaskButcher : Task
    {
        private const float ReachDistance = 3f;
        private const string MeatTypeId = "meat";

        public override int getMaxPerformers()
        {
            return 2;
        }

        protected override bool canPerform(Human human)
        {
            // No one butchers while the meat in stock is at its limit.
            return human.hasTool(ResourceAttribute.Butchering, false) && !LimitsManager.CurrentInstance.isLimitReached(EntityTypeManager.CurrentInstance.findById(MeatTypeId));
        }

        public override void update(float timeStep)
        {
            PhysicalEntity target = getTarget();
            if (target == null || target.isDestroyed())
            {
                destroy();
                return;
            }
            EntityList<Human> performers = getPerformers();
            for (int i = 0; i < performers.Count; i++)
            {
                Human human = performers[i];
                if (human == null)
                {
                    continue;
                }
                if (Vector3.Distance(human.getPosition(), target.getPosition()) <= ReachDistance)
                {
                    butcher(target);
                    return;
                }
                if (!human.isMoving())
                {
                    human.moveTo(target.getPosition());
                }
            }
        }

        /// <summary>
        /// Plain form: the animal is removed and one meat resource, counted as produced, is left where
        /// it lay.
        /// </summary>
        private void butcher(PhysicalEntity target)
        {
            Vector3 position = target.getPosition();
            EntityManager.CurrentInstance.destroyPhysicalEntity(target);
            EntityType meatType = EntityTypeManager.CurrentInstance.findById(MeatTypeId);
            EntityManager.CurrentInstance.spawn(meatType, new EntityParameters(position));
            KnowledgeManager.CurrentInstance.onResourceProduced((ResourceType)meatType);
            destroy();
        }
    }
}
