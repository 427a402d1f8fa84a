using MeldeMex;
using System.Collections.Generic;

namespace DawnOfMan {

    /// <summary>
    /// Checks the achievements' conditions during a game and unlocks them through GameApi. The
    /// achievements are read from Main/Achievements/achievements; texts "achievement_" + id.
    /// </summary>
    public class AchievementManager : Singleton<AchievementManager> {

        private class Achievement {
            public string Id;
            public LogicalCondition Condition;
        }

        private class State {
            public List<Achievement> Achievements = new List<Achievement>();
        }

        private State mState;

        /// <summary>
        /// Called at start-up and again when a game ends, so the next game is checked afresh.
        /// </summary>
        public void init() {
            mState = new State();
            Deserializer deserializer = new Deserializer("Main/Achievements/achievements", null);
            LogicalCondition.addAllToDeserializer(deserializer);
            deserializer.deserialize(mState);
            deserializer.close();
        }

        /// <summary>
        /// Runs during a game only; the conditions read its managers.
        /// </summary>
        public void tick() {
            foreach (Achievement achievement in mState.Achievements) {
                if (!GameApi.Instance.isAchievementUnlocked(achievement.Id) && achievement.Condition.evaluate()) {
                    GameApi.Instance.unlockAchievement(achievement.Id);
                }
            }
        }
    }
}
