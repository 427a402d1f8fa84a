/*
 * Runs the title screen as a game state. init creates a fixed title camera, starts the title music
 * and puts the walker characters on staggered lanes; update moves them along x and wraps each one
 * back when it passes the right edge. destroy removes the walkers, the camera and the panel. Only
 * one menu panel exists at a time and it is rebuilt from a grid layout: the main menu lists a new
 * game per scenario asset, and the load menu lists each save with its details and a delete button.
 * Each button calls a method on an Entry that holds the path, and choosing a game hands a new
 * GameStateGame to the GameManager.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using MeldeMex;

namespace DawnOfMan {

    /// <summary>
    /// The title screen: title music, people walking across in front of the title camera, and the
    /// menu (a new game for each shipped scenario, the saves to load, quit).
    /// </summary>
    public class GameStateTitle : GameState {

        private const string ScenarioFolder = "Main/Scenarios";
        private const string WalkerPrefab = "Main/Title/PrefabWalker";
        private const int WalkerCount = 4;
        private const float WalkerSpeed = 1.5f;

        /// <summary>
        /// Walkers cross from -WalkExtent to WalkExtent along x, then start over.
        /// </summary>
        private const float WalkExtent = 12.0f;

        private GameObject mCameraObject;
        /// <summary>
        /// Filled in init and destroyed in destroy; update advances every entry each frame.
        /// </summary>
        private List<Character> mCharacters = new List<Character>();
        private GuiPanel mPanel;

        public static GameObject createTitleCamera() {
            GameObject cameraObject = new GameObject("TitleCamera");
            cameraObject.AddComponent<Camera>();
            // Looks along z across the walkers' path.
            cameraObject.transform.position = new Vector3(0.0f, 1.6f, -10.0f);
            return cameraObject;
        }

        public override void init() {
            mCameraObject = createTitleCamera();
            Singleton<MusicPlayer>.Instance.play(0, 0.0f, 0.0f);

            for (int i = 0; i < WalkerCount; ++i) {
                GameObject walker = ResourceUtil.instantiate<GameObject>(WalkerPrefab);
                // Spread out before the left edge, each on its own lane.
                walker.transform.position = new Vector3(-WalkExtent - i * 4.0f, 0.0f, i * 1.5f);
                Character character = new Character(walker, WalkerSpeed);
                character.setPaused(false);
                mCharacters.Add(character);
            }

            showMainMenu();
        }

        public override void destroy() {
            foreach (Character character in mCharacters) {
                character.destroy();
            }
            Object.Destroy(mCameraObject);
            Singleton<GuiManager>.Instance.removePanel(mPanel);
        }

        public override void update(float timeStep) {
            foreach (Character character in mCharacters) {
                character.advance(timeStep);
                Transform transform = character.getObject().transform;
                if (transform.position.x > WalkExtent) {
                    // A walker at x 12.3 jumps to -11.7, keeping its overshoot so the spacing
                    // stays even.
                    transform.position -= Vector3.right * WalkExtent * 2.0f;
                }
            }
        }

        private void showMainMenu() {
            // Two columns, so each addEntry call fills one row with a button and its label.
            GuiGridLayout layout = new GuiGridLayout(2);
            // Scenario files are "<id>.scn"; other text assets beside them (their saves) are skipped.
            foreach (TextAsset scenario in Resources.LoadAll<TextAsset>(ScenarioFolder)) {
                if (scenario.name.EndsWith(".scn")) {
                    Entry entry = new Entry(this, ScenarioFolder + "/" + scenario.name);
                    // GetFileNameWithoutExtension drops ".scn", so a scenario named "a.scn" is
                    // listed as "a".
                    addEntry(layout, StringList.get("title_new_game", Path.GetFileNameWithoutExtension(scenario.name)), entry.startNewGame);
                }
            }
            addEntry(layout, StringList.get("title_load_game"), showLoadMenu);
            addEntry(layout, StringList.get("title_quit"), Util.quitApplication);
            showPanel(layout, StringList.get("title_menu"));
        }

        private void showLoadMenu() {
            // Three columns: a row holds the load button, its label and a delete button.
            GuiGridLayout layout = new GuiGridLayout(3);
            string[] files = Singleton<SavegameManager>.Instance.getFiles();
            // When getFiles returns null, only the back entry is shown.
            if (files != null) {
                foreach (string file in files) {
                    SavegameMetadata metadata = new SavegameMetadata();
                    metadata.load(GameApi.Instance.getFileHelper().getPath("Saves", file));
                    Entry entry = new Entry(this, file);
                    // The label joins the file name, settlement, population, era and play time; a
                    // GameTime of 3725 seconds reads 1:02:05.
                    addEntry(layout, Path.GetFileNameWithoutExtension(file) + StringList.get("colon") + StringList.get("title_save_info", metadata.SettlementName, metadata.Population.ToString()) + ", " + metadata.Era + ", " + System.TimeSpan.FromSeconds(metadata.GameTime).ToString(@"h\:mm\:ss"), entry.loadGame);
                    layout.add(new GuiButton(null, StringList.get("title_delete"), GuiElementSize.Small, entry.deleteGame));
                }
            }
            addEntry(layout, StringList.get("title_back"), showMainMenu);
            showPanel(layout, StringList.get("title_load_game"));
        }

        private void showPanel(GuiGridLayout layout, string title) {
            GuiManager guiManager = Singleton<GuiManager>.Instance;
            // The old panel is removed before the next one is created, so switching menus does not
            // stack panels.
            if (mPanel != null) {
                guiManager.removePanel(mPanel);
            }
            mPanel = guiManager.createPanel(layout, title, AlignmentFlags.Left);
        }

        /// <summary>
        /// A menu row: a button, and its text beside it.
        /// </summary>
        private static void addEntry(GuiGridLayout layout, string text, VoidCallback callback) {
            layout.add(new GuiButton(null, text, GuiElementSize.Small, callback));
            GuiLabel label = new GuiLabel(text, GuiElementSize.Medium);
            label.setTextColor(GuiSettings.Instance.TextColor);
            layout.add(label);
        }

        /// <summary>
        /// What a menu entry starts, a scenario or a save: its methods are the entry's callbacks.
        /// </summary>
        private class Entry {

            private GameStateTitle mTitle;
            private string mPath;

            public Entry(GameStateTitle title, string path) {
                mTitle = title;
                mPath = path;
            }

            public void startNewGame() {
                GameStateTitle.startNewGame(mPath);
            }

            public void loadGame() {
                setGame(new GameParameters(mPath));
            }

            public void deleteGame() {
                Singleton<SavegameManager>.Instance.deleteSave(mPath);
                // Rebuilds the load menu so the deleted save's row is gone.
                mTitle.showLoadMenu();
            }
        }

        private static void startNewGame(string scenarioPath) {
            string settlementName = Singleton<NameGenerator>.Instance.generateSettlement();
            Debug.Log("New game: " + scenarioPath + ", settlement " + settlementName);
            // A scenario with a save beside it ("<id>.sav") starts from that save.
            LaunchMode launchMode = Resources.Load<TextAsset>(scenarioPath.Replace(".scn", ".sav")) != null ? LaunchMode.NewSaveScenario : LaunchMode.NewGame;
            setGame(new GameParameters(launchMode, scenarioPath, 0, settlementName, GameModeType.Normal));
        }

        private static void setGame(GameParameters gameParameters) {
            // New and loaded games both leave the title here; a loaded game passes only the save
            // path.
            Singleton<GameManager>.Instance.setState(new GameStateGame(gameParameters));
        }
    }
}
