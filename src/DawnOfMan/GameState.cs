using UnityEngine;

namespace DawnOfMan {

    /// <summary>
    /// One screen of the game (init, intro, title, game), owned by GameManager. A state is loaded
    /// by calling updateLoad once a frame until isLoaded, then onReady; only then is it updated and
    /// drawn.
    /// </summary>
    public class GameState {

        public virtual void init() {
        }

        public virtual void destroy() {
        }

        public virtual void updateLoad() {
        }

        public virtual bool isLoaded() {
            return true;
        }

        public virtual float getLoadProgress() {
            return 0.0f;
        }

        public virtual Texture2D getLoadingScreen() {
            return null;
        }

        /// <summary>
        /// States that take several frames to load show the loading screen meanwhile.
        /// </summary>
        public virtual bool requiresLoadingScreen() {
            return false;
        }

        public virtual void onReady() {
        }

        public virtual void update(float timeStep) {
        }

        public virtual void fixedUpdate(float timeStep, int frameIndex) {
        }

        public virtual void onGui() {
        }

        public virtual void onPostRender() {
        }
    }
}
