namespace DawnOfMan {

    /// <summary>
    /// What GameStateGame starts: a scenario location for a new game, or a savegame to load.
    /// </summary>
    public class GameParameters {

        private LaunchMode mLaunchMode;
        private string mScenarioPath;
        private int mLocationIndex;
        private string mSettlementName;
        private GameModeType mGameModeType;
        private string mSavegameName;

        public GameParameters(LaunchMode launchMode, string scenarioPath, int locationIndex, string settlementName, GameModeType gameModeType, string savegameName = null) {
            mLaunchMode = launchMode;
            mScenarioPath = scenarioPath;
            mLocationIndex = locationIndex;
            mSettlementName = settlementName;
            mGameModeType = gameModeType;
            mSavegameName = savegameName;
        }

        /// <summary>
        /// Loads a savegame; the scenario, settlement and game mode come from the save.
        /// </summary>
        public GameParameters(string savegameName) : this(LaunchMode.LoadGame, null, 0, null, GameModeType.Normal, savegameName) {
        }

        public LaunchMode getLaunchMode() {
            return mLaunchMode;
        }

        public string getScenarioPath() {
            return mScenarioPath;
        }

        public int getLocationIndex() {
            return mLocationIndex;
        }

        public string getSettlementName() {
            return mSettlementName;
        }

        public GameModeType getGameModeType() {
            return mGameModeType;
        }

        public string getSavegameName() {
            return mSavegameName;
        }

        /// <summary>
        /// Names under Main/LoadingScreens: none are given, so the default screen shows.
        /// </summary>
        public string[] getLoadingScreens() {
            return null;
        }
    }
}
