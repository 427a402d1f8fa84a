using UnityEngine;

using MeldeMex;

namespace DawnOfMan {

    /// <summary>
    /// Owns the current game state and drives it, the GUI manager and the error manager from the
    /// scene's behaviour. Once an error is shown, only the crash screen is updated and drawn.
    /// </summary>
    public class GameManager : Singleton<GameManager> {

        private GameState mGameState;
        private bool mReady;

        /// <summary>
        /// The old state is destroyed and the new one initialized at once; it is then loaded over the
        /// following frames.
        /// </summary>
        public void setState(GameState gameState) {
            if (mGameState != null) {
                mGameState.destroy();
            }
            mGameState = gameState;
            mReady = false;
            Debug.Log("Game state: " + getCurrentGameStateId());
            mGameState.init();
        }

        public string getCurrentGameStateId() {
            return mGameState.GetType().Name;
        }

        public void update(float timeStep) {
            ErrorManager.update(timeStep);
            if (ErrorManager.hasErrorOcurred()) {
                return;
            }

            Singleton<GuiManager>.Instance.update(timeStep);

            if (!mReady) {
                if (!mGameState.isLoaded()) {
                    mGameState.updateLoad();
                    return;
                }
                mReady = true;
                mGameState.onReady();
            }

            mGameState.update(timeStep);
        }

        public void fixedUpdate(float timeStep, int frameIndex) {
            if (ErrorManager.hasErrorOcurred()) {
                return;
            }

            Singleton<GuiManager>.Instance.fixedUpdate(timeStep);

            if (mReady) {
                mGameState.fixedUpdate(timeStep, frameIndex);
            }
        }

        public void onGui() {
            if (!ErrorManager.hasErrorOcurred()) {
                if (mReady) {
                    mGameState.onGui();
                    Singleton<GuiManager>.Instance.onGui();
                }
                else if (mGameState.requiresLoadingScreen()) {
                    renderLoadingScreen();
                }
            }

            ErrorManager.render();
        }

        public void onPostRender() {
            if (mReady && !ErrorManager.hasErrorOcurred()) {
                mGameState.onPostRender();
            }
        }

        /// <summary>
        /// The state's loading screen over the whole screen, with a progress bar and percentage
        /// near the bottom.
        /// </summary>
        private void renderLoadingScreen() {
            Texture2D loadingScreen = mGameState.getLoadingScreen();
            if (loadingScreen != null) {
                GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), loadingScreen);
            }

            float progress = mGameState.getLoadProgress();
            Rect bar = new Rect(Screen.width * 0.25f, Screen.height * 0.9f, Screen.width * 0.5f, 8.0f);
            GUI.DrawTexture(new Rect(bar.x, bar.y, bar.width * progress, bar.height), Texture2D.whiteTexture);
            GUI.Label(new Rect(bar.x, bar.y - 32.0f, bar.width, 24.0f), StringList.get("loading", Mathf.RoundToInt(progress * 100.0f).ToString()));
        }
    }
}
