/*
 * Plays a paused cinematic when a milestone is unlocked. init hides billboard markers, selection
 * and UI, pauses time, music and the audio mix, and saves the camera pose. It then aims the camera
 * at the nearest relevant entity, its parent, or the settlement when none is found, and shows a
 * modal overlay with the milestone name while a sound plays. update adds timeStep to mTime and,
 * after Time seconds, calls setInteractive once. end reverses each init step and puts the camera
 * back at the saved pose.
 */
using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /**
    <summary>Camera mode to be used when a <see cref="Milestone"/> is unlocked. It slowly pans towards an entity
    that is <see cref="Milestone.getRelevantPhysicalEntities"/>, shows an informative dialog
    for a fixed amount of time, and then leaves the camera in interactive mode again.</summary>
    **/
    public class CameraModeMilestone : CameraMode
    {
        /// <summary>
        /// Overlay panel created in init and removed in end.
        /// </summary>
        private GuiPanel mPanel;

        /// <summary>
        /// Seconds shown so far; -1 means setInteractive has already been called, so update does
        /// nothing more.
        /// </summary>
        private float mTime;

        private Milestone mMilestone;

        /// <summary>
        /// mOldPosition and mOldRotation hold the pose from before init, restored in end.
        /// </summary>
        private Vector3 mOldPosition;

        private Quaternion mOldRotation;

        /// <summary>
        /// Least height above the floor for the cinematic camera; also added directly to the
        /// settlement fallback position.
        /// </summary>
        private const float Height = 5;

        private const float Time = 8;

        public CameraModeMilestone(GameCamera camera, Milestone milestone)
        : base(camera)
        {
             mMilestone = milestone;
        }

        public override void init()
        {
            mCamera.setLayerEnabled(GameConstants.BillboardMarkersLayerMask, false);
            TransientSingleton<Selection>.CurrentInstance.clear(false);
            TransientSingleton<GameGuiManager>.CurrentInstance.setUiVisible(false);
            TransientSingleton<TimeManager>.CurrentInstance.realPause();
            AudioSetup.Instance.PausedSnapshot.TransitionTo(1);

            Transform trans = mCamera.getTransform();
            // Saved before the camera moves below.
            mOldPosition = trans.position;
            mOldRotation = trans.rotation;

            PhysicalEntity entity = findRelevantEntity(mMilestone.getRelevantPhysicalEntities());

            if(entity != null)
            {
                PhysicalEntity focusEntity = entity;
                // Default radius 10 applies when neither the entity nor a usable parent is active.
                float boundingRadius = 10;

                if(entity.isActive())
                {
                    boundingRadius = entity.getMaxHalfSize();
                }
                else
                {
                    // An inactive entity is framed through its parent when it has one; the radius
                    // stays 10 unless the parent is active.
                    PhysicalEntity parentEntity = entity.getParent();
                    if(parentEntity != null)
                    {
                        focusEntity = parentEntity;
                        if(parentEntity.isActive())
                        {
                            boundingRadius = parentEntity.getMaxHalfSize();
                        }
                    }
                }

                // The camera ends up in front of the entity, to its left and above it, looking
                // back at it.
                Vector3 forward = (-focusEntity.getDirection() + focusEntity.getRight() - Constants.Vector3Up * 0.5f).normalized;
                // Stand-off distance is six radii plus 6: radius 2 gives 18, and the default 10
                // gives 66.
                Vector3 cameraPos = focusEntity.getPosition() - forward * (boundingRadius * 6f + 6);
                cameraPos = ensureMinHeight(cameraPos, Height);
                trans.position = cameraPos;
                trans.forward = forward;
            }
            else
            {
                // Random horizontal heading tilted down by about a third, used when no entity was
                // found.
                Vector3 forward = (MeldeMex.Singleton<RandomGenerator>.Instance.randomFlatDirection() - Constants.Vector3Up * 0.33f).normalized;

                float maxEvacuationDistance;
                Vector3 settlementCenter = TransientSingleton<SettlementManager>.CurrentInstance.getAvgSettlementPosition(out maxEvacuationDistance);
                // Backs off past the largest evacuation distance by 15 so the settlement area fits
                // in view.
                Vector3 pos = settlementCenter - forward * (maxEvacuationDistance + 15);
                pos.y += Height;
                pos = ensureMinHeight(pos, Height);
                trans.position = pos;
                trans.forward = forward;
            }

            Texture2D topImage = GlobalResources.getImage(GlobalImage.LoadingScreenOverlayTop);
            Texture2D bottomImage = GlobalResources.getImage(GlobalImage.MilestoneOverlay);
            GuiGridLayout layoutBack = new GuiGridLayout(1, GuiFlags.None);
            layoutBack.setMargin(0);
            float topImageHeight = GuiConstants.getAdjustedSize(topImage.height);
            float bottomImageHeight = GuiConstants.getAdjustedSize(bottomImage.height);

            layoutBack.add(new GuiImage(topImage, Screen.width, topImageHeight, GuiFlags.None));
            // The spacer fills the gap between the top and bottom bands, so the bottom image sits
            // at the screen's bottom edge.
            layoutBack.add(new GuiSpacing(1, Screen.height - topImageHeight - bottomImageHeight));
            layoutBack.add(new GuiImage(bottomImage, Screen.width, bottomImageHeight, GuiFlags.None));

            GuiGridLayout layout = new GuiGridLayout(1, GuiFlags.None);
            layout.setMargin(0);
            // Pushes the labels down past the screen height minus the bottom band, plus 55
            // adjusted units, so they sit inside the bottom band.
            layout.add(new GuiSpacing(0, Screen.height - bottomImageHeight + GuiConstants.getAdjustedSize(55)));
            string id = mMilestone.getId();
            // Title text is looked up under the key "milestone_" plus the milestone id.
            GuiLabel label = new GuiLabel(StringList.get("milestone_" + id), GuiElementSize.Large, GuiFlags.AutoHeight, Screen.width);
            label.setTextColor(GuiSettings.Instance.TextColor);
            label.setAlignment(TextAnchor.MiddleCenter);
            layout.add(label);
            layout.add(new GuiSpacing(1, GuiConstants.getAdjustedSize(10)));
            GuiLabel messageLabel = new GuiLabel(StringList.get("message_milestone_unlocked"), GuiElementSize.Medium, GuiFlags.AutoHeight, Screen.width);
            messageLabel.setTextColor(GuiSettings.Instance.TextColorDark);
            messageLabel.setAlignment(TextAnchor.MiddleCenter);
            layout.add(messageLabel);

            // The frame layout stacks the image grid and the text grid on top of each other.
            GuiFrameLayout composite = new GuiFrameLayout(GuiFlags.None);
            composite.setMargin(0);
            composite.add(layoutBack);
            composite.add(layout);

            // Modal with no background, so CameraModeInteractive.update returns early while this
            // panel exists.
            mPanel = GuiManager.Instance.createPanel(composite, AlignmentFlags.None, GuiPanelFlags.NoBackground | GuiPanelFlags.Modal);

            Singleton<MusicPlayer>.Instance.pause();
            Singleton<SfxPlayer>.Instance.play2D(AudioList<AudioListGameUi>.Instance.MilestoneSound, MeldeMex.AudioFlags.None, 1, 0);
        }

        /// <summary>
        /// Raises position by however much it falls short of minHeight above
        /// GameUtil.floorPosition. For example, floor 3, y 6 and minimum 5 gives y 8; higher
        /// positions are returned unchanged.
        /// </summary>
        private Vector3 ensureMinHeight(Vector3 position, float minHeight)
        {
            Vector3 floorPosition = GameUtil.floorPosition(position);
            float height = position.y - floorPosition.y;
            if(height < minHeight)
            {
                position.y += (minHeight - height);
            }
            return position;
        }

        /// <summary>
        /// Searches active entities first, trying each type in list order, and only then inactive
        /// humans. The first match ends each loop. A null list or no match returns null, which
        /// leads init to frame the settlement.
        /// </summary>
        private PhysicalEntity findRelevantEntity(List<PhysicalEntityType> entityTypes)
        {
            PhysicalEntity entity = null;

            if(entityTypes != null)
            {
                for(int i = 0; i < entityTypes.Count && entity == null; i++)
                {
                    // Nearest is measured from the settlement position given by SettlementManager.
                    entity = TransientSingleton<EntityManager>.CurrentInstance.findNearestActive<PhysicalEntity>(TransientSingleton<SettlementManager>.CurrentInstance.getSettlementPositon(), entityTypes[i]);
                }

                //Looks for inactive entities if it didn't find active ones
                if(entity == null)
                {
                    for(int i = 0; i < entityTypes.Count && entity == null; i++)
                    {
                        entity = TransientSingleton<EntityManager>.CurrentInstance.findNearestInActiveHuman<PhysicalEntity>(TransientSingleton<SettlementManager>.CurrentInstance.getSettlementPositon(), entityTypes[i]);
                    }
                }
            }

            return entity;
        }

        public override void update(float timeStep)
        {
            // The -1 check stops setInteractive from being called on every frame after the
            // timeout.
            if(mTime != -1)
            {
                mTime += timeStep;
                if(mTime >= Time)
                {
                    mCamera.setInteractive();
                    mTime = -1;
                }
            }
        }

        public override void end()
        {
            // Undoes the pause, audio snapshot and hidden UI from init in the same order.
            TransientSingleton<TimeManager>.CurrentInstance.unpause();
            AudioSetup.Instance.DefaultSnapshot.TransitionTo(1);
            TransientSingleton<GameGuiManager>.CurrentInstance.setUiVisible(true);
            GuiManager guiManager = Singleton<GuiManager>.Instance;
            guiManager.removePanel(mPanel);

            Singleton<MusicPlayer>.Instance.unpause();

            // Markers turn back on before the saved pose is restored.
            mCamera.setLayerEnabled(GameConstants.BillboardMarkersLayerMask, true);
            //Restore old position
            mCamera.setPosition(mOldPosition);
            mCamera.setRotation(mOldRotation);
        }

        public override void fixedUpdate(float timeStep)
        {

        }
    }
}
