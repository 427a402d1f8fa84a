using MeldeMex;

namespace DawnOfMan {

    /// <summary>
    /// Tells the platform what the player is doing: the current game state's id.
    /// </summary>
    public class RichPresenceManager : Singleton<RichPresenceManager> {

        public void update() {
            GameApi.Instance.setRichPresence(Singleton<GameManager>.Instance.getCurrentGameStateId());
        }
    }
}
