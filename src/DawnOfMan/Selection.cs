using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// The entity the player clicked: a left click outside the GUI panels selects the nearest active
    /// entity along the mouse ray (within its half size of the ray); GameUtil.FollowKey follows it
    /// with the camera. A click on a dead animal while a resident is selected orders that resident
    /// to butcher it, a click on a free transport to get it. The key of a context action of the
    /// selected entity runs it.
    /// </summary>
    public class Selection : TransientSingleton<Selection>
    {
        private EntityManager mEntityManager;
        private PhysicalEntity mSelected;

        public Selection(EntityManager entityManager, BankManager bankManager, GameGuiManager gameGuiManager)
        {
            mEntityManager = entityManager;
        }

        public PhysicalEntity getSelected()
        {
            return mSelected;
        }

        public void select(PhysicalEntity entity)
        {
            mSelected = entity;
            entity.onSelected();
        }

        public void clear(bool playSound)
        {
            mSelected = null;
        }

        public void update(float timeStep)
        {
            GameCamera camera = GameCamera.CurrentInstance;
            if (!camera.getMode().isInteractive())
            {
                return;
            }
            Vector3 mousePosition = Input.mousePosition;
            if (Input.GetMouseButtonDown(0) && !GuiManager.Instance.isInsideAnyPanels(new Vector2(mousePosition.x, Screen.height - mousePosition.y)))
            {
                PhysicalEntity entity = pick(camera.getCameraComponent().ScreenPointToRay(mousePosition));
                Animal animal = entity as Animal;
                Transport transport = entity as Transport;
                if (mSelected is Resident && animal != null && animal.isDead())
                {
                    ((Resident)mSelected).addButcherTask(animal);
                }
                else if (mSelected is Resident && transport != null && transport.isFree())
                {
                    ((Resident)mSelected).setCommandTarget(transport);
                }
                else if (entity != null)
                {
                    select(entity);
                }
                else
                {
                    clear(false);
                }
            }
            if (mSelected != null && Input.GetKeyDown(GameUtil.FollowKey))
            {
                camera.setMode(new CameraModeFocusEntity(camera, mSelected));
            }
            // Entities without actions give none (null).
            List<ContextAction> actions = mSelected != null ? mSelected.getContextActions() : null;
            for (int i = 0; actions != null && i < actions.Count; i++)
            {
                if (actions[i].getType() == ContextActionType.Recycle && Input.GetKeyDown(GameUtil.getKey(actions[i].getGameAction())))
                {
                    ((Buildable)mSelected).startRecycling();
                    clear(false);
                    return;
                }
            }
        }

        private PhysicalEntity pick(Ray ray)
        {
            PhysicalEntity nearest = null;
            float nearestDistance = float.MaxValue;
            List<Entity> entities = mEntityManager.getEntities();
            for (int i = 0; i < entities.Count; i++)
            {
                PhysicalEntity entity = entities[i] as PhysicalEntity;
                if (entity == null || !entity.isActive())
                {
                    continue;
                }
                Vector3 center = entity.getPosition() + Vector3.up * (entity.getHeight() * 0.5f);
                float distance = Vector3.Dot(center - ray.origin, ray.direction);
                if (distance > 0f && distance < nearestDistance && Vector3.Distance(ray.origin + ray.direction * distance, center) < entity.getMaxHalfSize())
                {
                    nearest = entity;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }
    }
}
