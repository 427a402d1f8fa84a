using UnityEngine;

using MeldeMex;

namespace DawnOfMan {

    /// <summary>
    /// The scene's one component: sets up the platform layer and the error screen, starts the game
    /// with GameStateInit, and passes the engine's calls on to GameManager.
    /// </summary>
    public class GameManagerBehaviour : MonoBehaviour {

        /// <summary>
        /// GameStateGame spreads its heavy ticks over this many fixed frames.
        /// </summary>
        private const int FixedFrameCycle = GameConstants.TickTimeSlicing;

        private int mFixedFrameIndex;

        private void Awake() {
            // The folders the game writes through the file helper.
            new GameApiGeneric(new GameApiGeneric.ParamsGeneric(new string[] { "Saves", "Settings", "Profile" }));
            ErrorManager.init(Definitions.VersionNumber);
            Singleton<GameManager>.Instance.setState(new GameStateInit());
        }

        private void Update() {
            GameApi.Instance.update(Time.deltaTime);
            Singleton<GameManager>.Instance.update(Time.deltaTime);
        }

        private void FixedUpdate() {
            Singleton<GameManager>.Instance.fixedUpdate(Time.fixedDeltaTime, mFixedFrameIndex);
            mFixedFrameIndex = (mFixedFrameIndex + 1) % FixedFrameCycle;
        }

        private void OnGUI() {
            Singleton<GameManager>.Instance.onGui();
        }

        private void OnPostRender() {
            Singleton<GameManager>.Instance.onPostRender();
        }
    }
}
