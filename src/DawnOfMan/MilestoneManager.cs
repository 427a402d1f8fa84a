/*
 * Each tick, checks the scenario's milestones in order and unlocks the first one whose condition
 * holds. The unlock is recorded both in the game's saved state and in the player's profile, and
 * then the camera is handed to a milestone mode. Returning after one unlock, and skipping ticks
 * while the camera mode is not interactive, shows milestones one at a time: the next one can only
 * unlock once the camera is back in an interactive mode.
 */
using MeldeMex;
using System.Collections.Generic;

namespace DawnOfMan
{
    /// <summary>
    /// Unlocks the scenario's milestones: records each in the profile and shows it with the
    /// milestone camera, one at a time while the player has the camera.
    /// </summary>
    public class MilestoneManager : TransientSingleton<MilestoneManager>, SelfSerializable
    {
        private class State
        {
            /// <summary>
            /// Ids unlocked in this game; saved with the game, unlike the profile, which spans
            /// games.
            /// </summary>
            public List<string> UnlockedMilestones = new List<string>();
        }

        private State mState = new State();

        public void initState()
        {
            mState.UnlockedMilestones.Clear();
        }

        public bool isMilestoneUnlocked(Milestone milestone)
        {
            return mState.UnlockedMilestones.Contains(milestone.getId());
        }

        public void tick()
        {
            GameCamera camera = GameCamera.CurrentInstance;
            if (!camera.getMode().isInteractive())
            {
                return;
            }
            Scenario scenario = Scenario.CurrentInstance;
            for (int i = 0; i < scenario.getMilestoneCount(); i++)
            {
                Milestone milestone = scenario.getMilestone(i);
                if (!isMilestoneUnlocked(milestone) && milestone.getCondition().evaluate())
                {
                    mState.UnlockedMilestones.Add(milestone.getId());
                    // An open milestones panel shows it unlocked.
                    GameGuiManager.CurrentInstance.requestRefresh(null);
                    Profile.Instance.completeMilestone(scenario.getId(), milestone.getId(), GameModeManager.CurrentInstance.getGameModeType());
                    // The profile is written at once, so the unlock is kept even if this game is
                    // never saved.
                    Profile.Instance.save();
                    camera.setMode(new CameraModeMilestone(camera, milestone));
                    return;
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
