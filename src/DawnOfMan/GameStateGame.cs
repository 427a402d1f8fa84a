using UnityEngine;

using MeldeMex;

namespace DawnOfMan {
    /// <summary>
    /// Game state for playing when game save or scenario is loaded.
    /// </summary>
    public class GameStateGame : GameState {
        /// <summary>
        /// The band along each terrain edge that the camera and the arrivals keep out of.
        /// </summary>
        public const float TerrainMargin = 256.0f;

        /// <summary>
        /// Strucure holding the game state for serialization (saving and loading).
        /// </summary>
        public class SaveState {
            /// <summary>
            /// Set only for NewGame and NewSaveScenario launches; for LoadGame it stays empty here
            /// and is expected to come from the deserialized save.
            /// </summary>
            public string ScenarioPath;
            public int LocationIndex;
            /// <summary>
            /// -1 means no seed yet; loadStageInitScenario then takes the scenario's seed,
            /// otherwise the two must match or loading throws.
            /// </summary>
            public int Seed = -1;

            public EntityManager EntityManager;
            public SettlementManager SettlementManager;
            public LimitsManager LimitsManager;
            public GameCamera GameCamera;
            public TaskManager TaskManager;
            public SeasonManager SeasonManager;
            public TerrainManager TerrainManager;
            public KnowledgeManager KnowledgeManager;
            public GameStatsManager GameStatsManager;
            public BankManager BankManager;
            public FaunaManager FaunaManager;
            public EventManager EventManager;
            public MilestoneManager MilestoneManager;
            public GoalManager GoalManager;
            public GameGuiManager GameGuiManager;
            public MarkerManager MarkerManager;
            public AttackManager AttackManager;
            public DisasterManager DisasterManager;
            public DiseaseManager DiseaseManager;
            public GameModeManager GameModeManager;
            public ChartsManager ChartsManager;
            public HintManager HintManager;
            public WarningManager WarningManager;
        }

        /// <summary>
        /// Leaves mGameParameters null, so init would fail on getLaunchMode if this state were
        /// started through this constructor.
        /// </summary>
        public GameStateGame(){
        }

        /// <summary>
        /// Constructor for starting or loading a game.
        /// </summary>
        /// <param name="gameParameters">Parameters of the game to be started or loaded.</param>
        public GameStateGame(GameParameters gameParameters) {
            mGameParameters = gameParameters;

            // Fields are written into the existing mSaveState, so a later savegame deserialization
            // into it can overwrite or complete them.
            if (gameParameters.getLaunchMode() == LaunchMode.NewGame || gameParameters.getLaunchMode() == LaunchMode.NewSaveScenario){
                mSaveState.ScenarioPath = gameParameters.getScenarioPath();
                mSaveState.LocationIndex = gameParameters.getLocationIndex();
            }
        }

        public override void destroy() {
            Debug.Log("Destroying game state");

            // Unregister error manager state info callback.
            ErrorManager.setStateInfoCallback(null);

            // Teardown runs only after init has created every manager; any field still null here
            // would throw.
            mPrimalVisionManager.destroy();

            mSaveState.GameCamera.destroy();
            mSaveState.SettlementManager.destroy();
            mSaveState.LimitsManager.destroy();
            mSaveState.TaskManager.destroy();
            mSaveState.SeasonManager.destroy();
            mSaveState.TerrainManager.destroy();
            mSaveState.KnowledgeManager.destroy();
            mSaveState.GameStatsManager.destroy();
            mSaveState.BankManager.destroy();
            mSaveState.FaunaManager.destroy();
            mSaveState.EventManager.destroy();
            mSaveState.MilestoneManager.destroy();
            mSaveState.GoalManager.destroy();
            mSaveState.GameGuiManager.destroy();
            mSaveState.MarkerManager.destroy();
            mSaveState.AttackManager.destroy();
            mSaveState.DisasterManager.destroy();
            mSaveState.DiseaseManager.destroy();
            mSaveState.GameModeManager.destroy();
            mSaveState.EntityManager.destroy();
            mSaveState.ChartsManager.destroy();
            mSaveState.HintManager.destroy();
            mSaveState.WarningManager.destroy();
            // DisasterManager.destroy is also called earlier in this list, so it runs twice per
            // teardown.
            mSaveState.DisasterManager.destroy();

            mScenario.destroy();
            mEntityTypeManager.destroy();
            mTimeManager.destroy();
            mSelection.destroy();
            mParticleManager.destroy();
            mHelpManager.destroy();
            mEntityTypeConstants.destroy();
            mNavigationGraph.destroy();

            // Engine-wide singletons are reset after the game managers are gone, so the title
            // state starts from default audio and an empty GUI.
            Singleton<SavegameManager>.Instance.endGame();

            Singleton<GuiManager>.Instance.clear();
            Singleton<MusicPlayer>.Instance.stop();
            // Restores normal sound speed, because in-game time scaling may have changed it.
            Singleton<SfxPlayer>.Instance.onTimeScaleChanged(1.0f);
            Singleton<SfxPlayer>.Instance.stopAllLoopingSounds();
            Singleton<MusicPlayer>.Instance.unpause();

            AudioSetup.Instance.DefaultSnapshot.TransitionTo(1f);

            // Achievement tracking is re-initialized for whatever state follows.
            Singleton<AchievementManager>.Instance.init();
        }

        public override void init() {
            // Only object construction happens here; all real loading is queued as stages that
            // later run one by one from updateLoad.
            mHelpManager = new HelpManager();
            mNavigationGraph = new NavigationGraph();
            mEntityTypeManager = new EntityTypeManager();
            mTimeManager = new TimeManager();
            mScenario = new Scenario();
            mPrimalVisionManager = new PrimalVisionManager();
            mEntityTypeConstants = new EntityTypeConstants();

            mSaveState.WarningManager = new WarningManager();
            mSaveState.GameGuiManager = new GameGuiManager();
            mSaveState.MarkerManager = new MarkerManager();
            mSaveState.BankManager = new BankManager();
            mSaveState.FaunaManager = new FaunaManager();
            mSaveState.EventManager = new EventManager();
            mSaveState.MilestoneManager = new MilestoneManager();
            mSaveState.GoalManager = new GoalManager();
            // The entity manager is given the navigation graph, so the graph must be created
            // before it.
            mSaveState.EntityManager = new EntityManager(mNavigationGraph);
            mSaveState.TerrainManager = new TerrainManager();
            mSaveState.GameCamera = new GameCamera();
            mSaveState.TaskManager = new TaskManager();
            mSaveState.SettlementManager = new SettlementManager();
            mSaveState.LimitsManager = new LimitsManager();
            mSaveState.SeasonManager = new SeasonManager();
            mSaveState.KnowledgeManager = new KnowledgeManager();
            mSaveState.GameStatsManager = new GameStatsManager();
            mSaveState.AttackManager = new AttackManager();
            mSaveState.DisasterManager = new DisasterManager();
            mSaveState.DiseaseManager = new DiseaseManager();
            mSaveState.GameModeManager = new GameModeManager();
            mSaveState.ChartsManager = new ChartsManager();
            mSaveState.HintManager = new HintManager();

            // Picked now so the loading screen can already show while the stages below run.
            mLoadingScreen = loadLoadingScreen();

            LaunchMode launchMode = mGameParameters.getLaunchMode();
            mSelection = new Selection(mSaveState.EntityManager, mSaveState.BankManager, mSaveState.GameGuiManager);
            mParticleManager = new ParticleManager();

            // Init the time manager (use entity manager).
            mTimeManager.init(mSaveState.EntityManager);

            // Savegame data is read before the scenario stage so that the saved scenario path,
            // location and seed are in mSaveState when the scenario loads.
            if (launchMode == LaunchMode.LoadGame) {
                mLoadingStages.add(loadStageInitLoadGame);
                mLoadingStages.add(loadStageWaitLoadGame);                
            }

            // Load fresh save.
            if (launchMode == LaunchMode.NewSaveScenario) {
                mLoadingStages.add(loadStageLoadScenarioSave);
            }

            mLoadingStages.add(loadStageInitScenario);

            // Starting conditions need the scenario loaded but have to be applied before terrain
            // init reads terrain state.
            if (launchMode == LaunchMode.NewGame) {
                mLoadingStages.add(initStartingConditions);
            }

            // The stage order below is a dependency chain: terrain heightmap, then navigation
            // graph, then entity types, then game state that refers to them.
            mLoadingStages.add(loadStageInitTerrain);
            mLoadingStages.add(loadStageUpdateLoadTerrain);

            // Init navigation graph (terrain heightmap needs to be loaded).
            mLoadingStages.add(loadStageInitNavigationGraph);
            mLoadingStages.add(loadStageUpdateLoadNavigationGraph);

            mLoadingStages.add(loadStageLoadEntityTypes);

            // A new game builds settlements and camera start here; loaded games already got this
            // state from the savegame.
            if (launchMode == LaunchMode.NewGame) {
                mLoadingStages.add(loadStateInitNewGame);
            }

            if (launchMode == LaunchMode.NewSaveScenario) {
                mLoadingStages.add(loadStateInitNewSaveScenario);
            }

            // Needs the start location, which comes from the new game's settlement init or from
            // the loaded save.
            mLoadingStages.add(loadStateInitTerrainNavigation);

            mLoadingStages.add(loadStageInitManagers);

            // Only loaded saves have a name to check; it must run after the managers are
            // initialized.
            if (launchMode == LaunchMode.LoadGame) {
                mLoadingStages.add(loadStageCheckSaveName);
            }

            if (launchMode == LaunchMode.NewGame) {
                mLoadingStages.add(loadStageRunNewGameEvents);
            }
            else {
                mLoadingStages.add(loadStageRunLoadGameEvents);
            }

            mLoadingStages.add(loadStageInitHelp);
            mLoadingStages.add(loadStageInitMusic);
            // Final stage: hooks up the GUI tooltip callback and error state info once every
            // manager exists.
            mLoadingStages.add(loadStageInitEnd);
        }

        /// <summary>
        /// Gets the loading screen ad part of game parameters.
        /// Falls back to default loading screen if not set.
        /// </summary>
        /// <returns>Loading screen.</returns>
        private Texture2D loadLoadingScreen(){
            Texture2D loadingScreen = null;
            string[] loadingScreens = mGameParameters.getLoadingScreens();
            // A random entry from the parameters' list is used; an empty list, a null list or a
            // texture that fails to load all fall back to the default screen.
            if (loadingScreens != null && loadingScreens.Length > 0){
                // range(0, Length) is used as an index, so it is expected to exclude the upper
                // bound.
                loadingScreen = ResourceUtil.load<Texture2D>("Main/LoadingScreens/" + loadingScreens[Singleton<RandomGenerator>.Instance.range(0, loadingScreens.Length)]);
            }
            if (loadingScreen == null){
                loadingScreen = ResourceUtil.load<Texture2D>("Main/LoadingScreens/" + Scenario.DefaultLoadingScreen);
            }
            return loadingScreen;
        }

        /// <summary>
        /// Initial loading of scenario, we need to determine away to generate or retrieve seed for entire game.
        /// </summary>
        public bool loadStageInitScenario() {
            // For loads, path and location index were filled from the savegame by the earlier
            // stages.
            mScenario.load(mSaveState.ScenarioPath, mSaveState.LocationIndex);

            int scenarioSeed = mScenario.getLocation().Seed;

            // No seed from a savegame, use the one from the scenario.
            if (mSaveState.Seed == -1) {
                mSaveState.Seed = scenarioSeed;

            }
            // Savegame seed does not match scenario seed.
            else if (mSaveState.Seed != scenarioSeed) {
                // Scenario has most likely changed.
                throw new GameException("Savegame seed: " + mSaveState.Seed + ", doesn't match scenario: " + scenarioSeed + ", scenario has probably changed: " + mScenario.getId());
            }

            return true;
        }

        public bool initStartingConditions() {

            // Reads through Scenario.CurrentInstance, which only points at the right scenario
            // after loadStageInitScenario has run.
            StartingConditions startingConditions = Scenario.CurrentInstance.getStartingConditions();

            mSaveState.TerrainManager.initState(startingConditions);
            mSaveState.SeasonManager.initState(startingConditions);

            return true;
        }

        /// <summary>
        /// Starts loading vegetation types.
        /// </summary>
        public bool loadStageInitTerrain() {
            ExtraQualitySettings qualitySettings = ExtraQualitySettingsBehaviour.Instance.getCurrent();
            // Grass and detail distance and density follow the active quality preset, which is
            // fixed at this point.
            mSaveState.TerrainManager.init(qualitySettings.DetailDistance, qualitySettings.DetailDensity);
            return true;
        }

        /// <summary>
        /// Runs every loading tick until the terrain says it is loaded; returning false keeps this
        /// stage active.
        /// </summary>
        public bool loadStageUpdateLoadTerrain() {
            mSaveState.TerrainManager.updateLoad();
            return mSaveState.TerrainManager.isLoaded();
        }

        public bool loadStageInitNavigationGraph() {
            initNavigationGraph();
            return true;
        }

        public bool loadStageUpdateLoadNavigationGraph() {
            mNavigationGraph.updateLoad();
            return mNavigationGraph.isLoaded();
        }

        public bool loadStageLoadEntityTypes() {
            mEntityTypeManager.load();
            return true;
        }

        /// <summary>
        /// Starts loading game from savegame.
        /// </summary>
        public bool loadStageInitLoadGame() {
            loadGame();
            return true;
        }

        /// <summary>
        /// Waits for save game loading to complete.
        /// </summary>
        public bool loadStageWaitLoadGame() {

            // Check if the save data has been loaded (asynchronous).
            if (mSaveData != null){

                Savegame parsedSavegame = new Savegame(mSaveState);                
                // Deserializing into a Savegame wrapped around mSaveState fills the state's
                // manager fields in place.
                Deserializer.deserializeData(mSaveData, mGameParameters.getSavegameName(), parsedSavegame);
                // Cleared so the byte buffer can be freed once it has been parsed.
                mSaveData = null;

                // A version mismatch only shows a warning (120 second duration) and loading goes
                // on.
                if (!Definitions.isValidSavegameVersion(parsedSavegame.Version)) {
                    ErrorManager.visualWarning("Invalid savegame version: " + parsedSavegame.Version, 120f);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the on start save file (only used when loading not start from menu but rather from scenario editor).
        /// </summary>
        public bool loadStageLoadScenarioSave() {
            Savegame parsedSavegame = new Savegame(mSaveState);
            
            // The companion save is expected at the scenario path with ".scn" replaced by ".sav",
            // for example "a/b.scn" becomes "a/b.sav".
            Deserializer.deserializePath(mSaveState.ScenarioPath.Replace(".scn", ".sav"), parsedSavegame);

            return true;
        }

        /// <summary>
        /// Init new game state (new settlements, tasks, events). Only used when loading game directly from menu (e.g. new game).
        /// </summary>
        public bool loadStateInitNewGame() {
            mSaveState.SettlementManager.initState(mGameParameters.getSettlementName());
            // Must follow SettlementManager.initState, because the start location comes from the
            // settlement just created.
            mSaveState.GameCamera.initState(SettlementManager.CurrentInstance.getStartLocation());
            mSaveState.LimitsManager.initState();
            mSaveState.EventManager.initState();
            mSaveState.MilestoneManager.initState();
            mSaveState.AttackManager.initState();
            mSaveState.DisasterManager.initState();
            mSaveState.DiseaseManager.initState();

            mSaveState.GameModeManager.initState(mGameParameters.getGameModeType());

            return true;
        }

        /// <summary>
        /// Additional init when loading save generated by editor.
        /// </summary>
        public bool loadStateInitNewSaveScenario() {
            mSaveState.GameModeManager.initState(mGameParameters.getGameModeType());

            return true;
        }

        /// <summary>
        /// Inits terrain navigatgion and removes innaccesible navigation nodes.
        /// Should be executed after chunks are created and navigation graph is populated.
        /// </summary>
        public bool loadStateInitTerrainNavigation() {
            mSaveState.TerrainManager.initNavigation();
            // Nodes that cannot be reached from the settlement start location are removed, so the
            // start location must already be known.
            mSaveState.EntityManager.getNavigationGraph().deleteInnaccesible(SettlementManager.CurrentInstance.getStartLocation());
            return true;
        }

        /// <summary>
        /// Initializes save state dependent managers.
        /// </summary>
        public bool loadStageInitManagers() {
            mSaveState.EntityManager.init();
            mSaveState.TaskManager.init();
            mSaveState.SeasonManager.init();
            mSaveState.FaunaManager.init();            
            mSaveState.BankManager.init();
            mSaveState.DisasterManager.init();
            mSaveState.DiseaseManager.init();
            mSaveState.GameModeManager.init();
            mSaveState.ChartsManager.init();
            mSaveState.AttackManager.init();
            mSaveState.EventManager.init();

            // Register post save callback.
            Singleton<SavegameManager>.Instance.initGame(mSaveState);

            // Keeps the camera 256 units inside each terrain edge. Example: for a 2048-wide
            // terrain it is clamped to 256..1792 on both x and z.
            float margin = TerrainMargin;
            // Only the x size is used for both axes, so the terrain is treated as square.
            float maxPosition = mSaveState.TerrainManager.getTerrainSize().x - margin;
            mSaveState.GameCamera.init(new Vector3(margin, 0.0f, margin), new Vector3(maxPosition, 0.0f, maxPosition));

            return true;
        }

        /// <summary>
        /// Runs  new game specific post-initialization.
        /// </summary>
        public bool loadStageRunNewGameEvents() {
            mSaveState.EventManager.onNewGame();
            // Knowledge state is initialized only for new games; loaded games keep the knowledge
            // stored in the save.
            mSaveState.KnowledgeManager.initState();
            return true;
        }

        /// <summary>
        /// Checks savegame name (if there is such). When loading a game all counters such as score etc. will remain the same, but savegame name will be changed.
        /// If there is a savegame (the same) with the same time and same name, savegame will not be saved until some action is taken so scores can be lost.
        /// </summary>
        public bool loadStageCheckSaveName() {
            mSaveState.GameModeManager.checkSaveName(mGameParameters.getSavegameName());
            return true;
        }

        /// <summary>
        /// Runs load game specific post-initialization.
        /// </summary>
        public bool loadStageRunLoadGameEvents() {
            mSaveState.EventManager.onLoadGame();
            return true;
        }

        /// <summary>
        /// Initializes help manager and loads group groups.
        /// </summary>
        public bool loadStageInitHelp() {
            mHelpManager.init(mEntityTypeManager);
            mSaveState.HintManager.init();
            return true;
        }

        /// <summary>
        /// Sets 3 playlists: normal music, tension and extreme tension.
        /// 
        /// Should be executed before update and render managers.
        /// </summary>
        public bool loadStageInitMusic() {
            AudioListGameMusic gameMusic = AudioList<AudioListGameMusic>.Instance;
            MusicPlayer player = Singleton<MusicPlayer>.Instance;

            Playlist normalMusic = new Playlist();
            for (int i = 0, count = gameMusic.GameMusic.Length; i < count; i++) {
                normalMusic.add(gameMusic.GameMusic[i]);
            }

            // Slot 1 is the normal game playlist that onReady starts; slots 2 and 3 hold the
            // tension playlists, and slot 0 is set by GameStateInit for the title music.
            player.setPlaylist(1, normalMusic);
            player.setPlaylist(2, gameMusic.TensionMusic);
            player.setPlaylist(3, gameMusic.ExtremeTensionMusic);

            // The game camera must exist, which is true after loadStageInitManagers.
            Singleton<SfxPlayer>.Instance.setCamera(GameCamera.CurrentInstance.getCameraComponent());

            return true;
        }

        private void createSingleTrackPlaylist() {

        }

        /// <summary>
        /// Final initialization before game is ready.
        /// </summary>
        public bool loadStageInitEnd() {
            Singleton<GuiManager>.Instance.setTooltipCallback(mSaveState.GameGuiManager.tooltipStringToLayout);
            // The navigation graph was changed by deleteInnaccesible after entities were set up,
            // so entities are notified once loading is done.
            EntityManager.CurrentInstance.onNavigationGraphUpdated();

            mSaveState.GameGuiManager.init();

            mSaveState.GoalManager.init();

            // From here on, error reports include scenario, location and game mode; destroy sets
            // it back to null.
            ErrorManager.setStateInfoCallback(getStateInfo);

            return true;
        }

        public override void onReady() {
            // If game was loaded during silent (remaining) time, delay set music will play delay is set here.
            Singleton<MusicPlayer>.Instance.play(1, AudioList<AudioListGameMusic>.Instance.SilenceTime, AudioList<AudioListGameMusic>.Instance.InitialSilenceTime);

            // Free loaded assets.
            Resources.UnloadAsset(mLoadingScreen);
        }

        public override void updateLoad() {
            mLoadingStages.updateLoad();
        }

        public override bool isLoaded() {
            return mLoadingStages.isLoaded();
        }

        /// <summary>
        /// Gets the overall loading progress by summing all managers progress.
        /// </summary>
        /// <returns>Load progress.</returns>
        public override float getLoadProgress() {
            // Weights sum to 1: 40% stage count, 40% terrain, 20% navigation graph. Example: half
            // the stages done with terrain complete and graph at 0 gives 0.2 + 0.4 + 0 = 0.6.
            float progress = 0.4f * mLoadingStages.getProgress();

            if (mSaveState.TerrainManager != null) {
                progress += mSaveState.TerrainManager.getLoadProgress() * 0.4f;
            }

            if (mNavigationGraph != null) {
                progress += mNavigationGraph.getLoadProgress() * 0.2f;
            }

            return progress;
        }

        private void initNavigationGraph() {
            Vector3 terrainSize = mSaveState.TerrainManager.getTerrainSize();

            // Spacing of heightmap samples in world units. Example: a 2048 terrain with a 1025
            // heightmap gives 2048 / 1024 = 2.
            float heightSpacing = 1.0f * terrainSize.x / (mSaveState.TerrainManager.getHeightMapSize() - 1.0f);
            // Snaps the 256 margin down to a heightmap sample so graph nodes fall on samples.
            // Example: with spacing 3, 256 % 3 = 1, giving 255.
            float position = TerrainMargin - TerrainMargin % heightSpacing;
            // The graph covers the terrain minus a 256 band on each side, the same band the camera
            // is held out of.
            mNavigationGraph.init(new Vector2(position, position), new Vector2(position + terrainSize.x - 2 * TerrainMargin, position + terrainSize.x - 2 * TerrainMargin), heightSpacing,
                TerrainConstants.TerrainLayerIndex, TerrainConstants.WaterPlaneLayerIndex, TerrainManager.CurrentInstance.getTerrain().hasEdibleDetail);
        }

        public override bool requiresLoadingScreen() {
            return true;
        }

        public override void fixedUpdate(float timeStep, int frameIndex) {
            // World time is the real step scaled by game speed; at pause the scale is 0, so
            // gameDelta is 0 while camera and GUI keep using timeStep.
            float gameDelta = mTimeManager.getTimeScale() * timeStep;

            mSaveState.GameCamera.fixedUpdate(timeStep);
            mSaveState.GameGuiManager.fixedUpdate(timeStep);
            mPrimalVisionManager.update(timeStep);

            mNavigationGraph.update();

            mSelection.update(timeStep);

            Singleton<SavegameManager>.Instance.update(timeStep);

            mSaveState.EventManager.update(timeStep, gameDelta);


            mSaveState.TaskManager.fixedUpdate(timeStep, gameDelta, frameIndex);

            mSaveState.GoalManager.update();

            mSaveState.EntityManager.fixedUpdate(gameDelta, frameIndex);

            // Terrain, particles, seasons and disasters only advance while game time runs.
            if (gameDelta > 0.0f) {
                mSaveState.TerrainManager.fixedUpdate(timeStep, mSaveState.SeasonManager.getTimeOfYear());
                mParticleManager.update(gameDelta);  // NOTE: This has to be called after mSaveState.TerrainManager.fixedUpdate, order of execution is important!
                mSaveState.SeasonManager.fixedUpdate(gameDelta, timeStep, frameIndex);
                mSaveState.DisasterManager.update(gameDelta);
            }

            // Scales per-step time to the cycle of frame slots, so a tick run once per cycle gets
            // the whole cycle's time. Example: a 1/64 step gives a coefficient of 1.
            float timeStepCoef = timeStep * GameConstants.TickTimeSlicing;
            float gameDeltaCoef = gameDelta * GameConstants.TickTimeSlicing;

            // Heavy per-manager ticks are spread out so each frame index runs at most one of them;
            // index 15 and indexes above 18 run none.
            switch (frameIndex) {
                case 0:
                        mSaveState.GameGuiManager.tick();
                    break;
                case 1:
                        mSaveState.BankManager.tick(gameDeltaCoef);
                    break;
                case 2:
                        mSaveState.FaunaManager.tick(gameDeltaCoef);
                    break;
                case 3:
                    // Deals warnings based on events, but these are checked each frame, so do not run while game is paused.
                    if (gameDelta > 0.0f) {
                        mSaveState.WarningManager.tick(timeStepCoef);                        
                    }
                    break;
                case 4:
                        mSaveState.SeasonManager.tick(gameDeltaCoef);
                    break;
                case 5:
                        mSaveState.SettlementManager.tick(gameDeltaCoef, timeStepCoef);
                    break;
                case 6:
                        mSaveState.AttackManager.tick(gameDeltaCoef);
                    break;
                case 7:
                        mSaveState.MilestoneManager.tick();
                    break;
                case 8:
                        Singleton<AchievementManager>.Instance.tick();
                    break;
                case 9:
                        mSaveState.DisasterManager.tick(gameDeltaCoef);
                    break;
                case 10:
                        mSaveState.TerrainManager.tick();
                    break;
                case 11:
                        mSaveState.DiseaseManager.tick(gameDeltaCoef);
                    break;
                case 12:
                        Singleton<SavegameManager>.Instance.tick(timeStepCoef);
                    break;
                case 13:
                    // Needs to run totally after all commands such as move/erect/assign/attack which are executed in different managers.
                    // Does get all morale bonuses, so call right after all commands are executed and before morale check which is slow operation.
                    if (gameDelta > 0.0f) {
                        mSaveState.TaskManager.tick(timeStepCoef);
                    }
                    break;
                case 14:
                        mSaveState.ChartsManager.tick(gameDeltaCoef);
                    break;
                case 16:
                        mSaveState.MarkerManager.tick();
                    break;
                case 17:
                        mSaveState.HintManager.tick();
                    break;
                case 18:
                        Singleton<RichPresenceManager>.Instance.update();
                    break;
                default:
                    break;
            }
        }

        public override void update(float timeStep) {
            mSaveState.GameGuiManager.update(timeStep);
            mSaveState.SeasonManager.update(timeStep);
            mSaveState.GameCamera.update(timeStep);
            mSaveState.TerrainManager.update(timeStep);
            mSaveState.TaskManager.update();

            // Quitting waits until no modal panel is open, so open dialogs are not cut off.
            if (mSaveState.GameGuiManager.isQuitGameRequested() && Singleton<GuiManager>.Instance.anyModalPanels() == false) {
                Singleton<GameManager>.Instance.setState(new GameStateTitle());
            }
        }

        public override void onGui() {
            TerrainManager.CurrentInstance.onGui();
            mSaveState.SettlementManager.onGui();
            mSaveState.EntityManager.onGui();
        }

        public override void onPostRender() {
            mSaveState.GameGuiManager.onPostRender();

            Singleton<SavegameManager>.Instance.onPostRender();
        }

        /// <summary>
        /// Trggers loader for savegame file - savegame will be passed into callbackthrough game parameters when asynchronous loading is complete.
        /// </summary>
        private void loadGame() {
            // Asynchronous; the result comes back through onSaveLoaded and is picked up by
            // loadStageWaitLoadGame.
            GameApi.Instance.getFileHelper().load("Saves", mGameParameters.getSavegameName(), onSaveLoaded);
        }

        /// <summary>
        /// Callback that is supossed to be executedwhen savegame was loaded.
        /// </summary>
        private void onSaveLoaded(FileOpResult result, byte[] data) {
            if (result == FileOpResult.Success) {
                mSaveData = data;
            }
            else {
                // Any failed read throws from the callback, so the waiting stage never sees data.
                throw new System.Exception("Could not load savegame: " + mGameParameters.getSavegameName());
            }
        }

        public override Texture2D getLoadingScreen(){
            return mLoadingScreen;
        }

        public string getStateInfo() {
            return "Scenario ID: " + mScenario.getId() + ", Location: " + mScenario.getLocationName() + ", Game Mode: " + mSaveState.GameModeManager.getGameModeType().ToString();
        }

        private GameParameters mGameParameters;
        private byte[] mSaveData;
        private LoadingStages mLoadingStages = new LoadingStages();

        private Texture2D mLoadingScreen;    // Loading screen used to init gui material.            
        private ParticleManager mParticleManager;
        private EntityTypeConstants mEntityTypeConstants;

        // Instances of major managers.
        private Scenario mScenario;
        private NavigationGraph mNavigationGraph;
        private EntityTypeManager mEntityTypeManager;
        private Selection mSelection;
        private TimeManager mTimeManager;
        private HelpManager mHelpManager;
        private PrimalVisionManager mPrimalVisionManager;

        private SaveState mSaveState = new SaveState();
    }
}
