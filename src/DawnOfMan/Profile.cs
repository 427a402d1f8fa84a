/*
 * Holds progress across games as lists of completed scenario ids and "scenario/milestone" ids,
 * kept apart for normal and hardcore mode, and reads and writes them as one file through the
 * platform file helper. load starts an asynchronous read whose callback replaces the whole state,
 * so anything recorded before the read finishes is replaced. Completing a scenario or milestone
 * adds its id only once. Changes reach the file only when save is called.
 */
using System.Collections.Generic;

using MeldeMex;

namespace DawnOfMan {

    /// <summary>
    /// The player's progress over all games, per game mode, kept in the user's files; a missing
    /// file gives an empty profile. Loading is asynchronous: isReady tells when it has finished.
    /// </summary>
    public class Profile : Singleton<Profile> {

        private const string Folder = "Profile";
        private const string FileName = "profile.sav";

        private class Progress {
            public List<string> Scenarios = new List<string>();
            /// <summary>
            /// "scenario/milestone" ids.
            /// </summary>
            public List<string> Milestones = new List<string>();
        }

        private class State {
            public int Version = Definitions.ProfileVersion;
            public Progress Normal = new Progress();
            public Progress Hardcore = new Progress();
        }

        private State mState = new State();
        private bool mIsReady;

        public void load() {
            mIsReady = false;
            GameApi.Instance.getFileHelper().load(Folder, FileName, onLoaded);
        }

        private void onLoaded(FileOpResult result, byte[] data) {
            // A fresh state comes first, so a failed or missing read gives an empty profile
            // instead of keeping earlier data.
            mState = new State();
            if (result == FileOpResult.Success) {
                Deserializer.deserializeData(data, FileName, mState);
            }
            // Set on failure too: isReady means the read has finished, not that it succeeded.
            mIsReady = true;
        }

        public bool isReady() {
            return mIsReady;
        }

        public void save() {
            Serializer serializer = new Serializer();
            serializer.serialize(mState);
            serializer.close();
            // Null callback: the outcome of the write is not checked.
            GameApi.Instance.getFileHelper().save(Folder, FileName, serializer.getData(), null);
        }

        public void completeScenario(string scenarioId, GameModeType gameModeType) {
            addOnce(getProgress(gameModeType).Scenarios, scenarioId);
        }

        public void completeMilestone(string scenarioId, string milestoneId, GameModeType gameModeType) {
            // The scenario prefix keeps milestones with the same id in different scenarios apart.
            addOnce(getProgress(gameModeType).Milestones, scenarioId + "/" + milestoneId);
        }

        public bool isScenarioCompleted(string scenarioId, GameModeType gameModeType) {
            return getProgress(gameModeType).Scenarios.Contains(scenarioId);
        }

        public int getTotalMilestones(GameModeType gameModeType) {
            return getProgress(gameModeType).Milestones.Count;
        }

        /// <summary>
        /// The number of scenarios completed in that mode.
        /// </summary>
        public int getTotalChallenges(GameModeType gameModeType) {
            return getProgress(gameModeType).Scenarios.Count;
        }

        private Progress getProgress(GameModeType gameModeType) {
            // Every mode other than Hardcore counts as Normal.
            return gameModeType == GameModeType.Hardcore ? mState.Hardcore : mState.Normal;
        }

        private static void addOnce(List<string> list, string id) {
            if (!list.Contains(id)) {
                list.Add(id);
            }
        }
    }
}
