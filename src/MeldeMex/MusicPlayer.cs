namespace MeldeMex
{
    /// <summary>
    /// Plain stand-in: no music is mixed or played here, so its calls do nothing.
    /// </summary>
    public class MusicPlayer : Singleton<MusicPlayer>
    {
        public void setPlaylist(int slot, Playlist playlist)
        {
        }

        /// <summary>
        /// Would start the slot's playlist after initialSilenceTime, with silenceTime between
        /// tracks.
        /// </summary>
        public void play(int slot, float silenceTime, float initialSilenceTime)
        {
        }

        public void stop()
        {
        }

        public void pause()
        {
        }

        public void unpause()
        {
        }
    }
}
