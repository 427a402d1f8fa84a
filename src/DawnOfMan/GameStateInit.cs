/*
 * Runs startup as a chain of loading stages driven from update, then switches to the intro state.
 * The first stage creates the title camera, global resources, GUI skin and title music. Later
 * stages wait for the platform API, start loading settings, profile and savegames, then wait for
 * those loads. The last stage applies video and language settings. onGui covers the screen in
 * black the whole time.
 */
using UnityEngine;

using MeldeMex;

namespace DawnOfMan {

    /// <summary>
    /// Gets called on game start and means that graphics were initialized. This state loads common resources, settings and profile before the intro is shown.
    /// </summary>
    public class GameStateInit : GameState {

        /// <summary>
        /// Stages run in the order init adds them; the settings wait stage relies on the loads
        /// begun by the stage before it.
        /// </summary>
        private LoadingStages mLoadingStages = new LoadingStages();
        /// <summary>
        /// Set by initStageStart and handed to GameStateIntro, which destroys it.
        /// </summary>
        private GameObject mCameraObject;

        public GameStateInit() {
        }

        public override void init() {
            mLoadingStages.add(initStageStart);
            mLoadingStages.add(initStageWaitForSignIn);
            mLoadingStages.add(initStateLoadSettingsStart);
            mLoadingStages.add(initStateLoadSettingsWait);
            mLoadingStages.add(initStageEnd);
        }

        public override void update(float timeStep) {
            mLoadingStages.updateLoad();
            if (mLoadingStages.isLoaded()) {
                // Reached only after every stage is done, so mCameraObject has been created by
                // then.
                Singleton<GameManager>.Instance.setState(new GameStateIntro(mCameraObject));
            }
        }

        public override void onGui() {
            GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), Constants.getBlackTexture());
        }

        /// <summary>
        /// Initialize common resources such as camera, global resources and gui.
        /// </summary>
        public bool initStageStart() {
            if (Camera.main != null) {
                // A second camera would clash with the title camera created next.
                throw new Error("Camera already present in scene, Unity is probably updating code");
            }

            mCameraObject = GameStateTitle.createTitleCamera();

            GlobalResources.init();

            AudioListGlobal audioList = AudioList<AudioListGlobal>.Instance;

            GuiManager guiManager = Singleton<GuiManager>.Instance;
            guiManager.loadSkin("Gui");

            GuiSkin skin = guiManager.getSkin();
            GuiSettings settings = GuiSettings.Instance;

            skin.setSkinFont(SkinFont.Title, settings.TitleFont);
            skin.setSkinFont(SkinFont.Normal, settings.MainFont);
            skin.setSkinFont(SkinFont.Bold, settings.MainFontBold);
            skin.setSkinFont(SkinFont.Italic, settings.MainFontItalic);
            skin.setSkinFont(SkinFont.Small, settings.SmallFont);

            skin.setSkinSound(SkinSound.Click, audioList.Click);
            skin.setSkinSound(SkinSound.Cancel, audioList.Cancel);
            skin.setSkinSound(SkinSound.Toggle, audioList.Toggle);

            Playlist titleMusic = new Playlist();
            titleMusic.add(audioList.TitleMusic);

            Singleton<AchievementManager>.Instance.init();
            // Title music uses playlist slot 0; the in-game state fills slots 1 to 3.
            Singleton<MusicPlayer>.Instance.setPlaylist(0, titleMusic);

            return true;
        }

        /// <summary>
        /// Sometime init API Signs in user automatically - we may want to wait for that to complete before loading the rest.
        /// </summary>
        private bool initStageWaitForSignIn() {
            // Returns false until the API is ready, holding back the later stages.
            return GameApi.Instance.isReady();
        }

        private bool initStateLoadSettingsStart() {
            Singleton<Settings>.Instance.load();
            Singleton<Profile>.Instance.load();
            Singleton<SavegameManager>.Instance.init();
            return true;
        }

        private bool initStateLoadSettingsWait() {
            // All three loads started in initStateLoadSettingsStart must finish before the final
            // stage runs.
            return Singleton<Settings>.Instance.isReady() && Singleton<Profile>.Instance.isReady() && Singleton<SavegameManager>.Instance.isReady();
        }

        private bool initStageEnd() {
            Settings settings = Singleton<Settings>.Instance;
            settings.applyVideoSettings();
            settings.loadLanguage();

            Singleton<NameGenerator>.Instance.init("Main/Names/names");

            Singleton<GuiManager>.Instance.setDefaultTextColor(GuiSettings.Instance.TextColor);

            return true;
        }

        /// <summary>
        /// Reports loaded at once because the stages are polled in update instead.
        /// </summary>
        public override bool isLoaded() { // After init loading is skipped.
            return true;
        }
    }
}
