using System.Collections.Generic;

namespace MeldeMex
{
    /// <summary>
    /// Plain stand-in (no sound is mixed or played here): keeps the playlists by slot, which slot
    /// plays with what silence between tracks, and whether it is paused.
    /// </summary>
    public class MusicPlayer : Singleton<MusicPlayer>
    {
        public const int NoSlot = -1;

        private Dictionary<int, Playlist> mPlaylists = new Dictionary<int, Playlist>();
        private int mSlot = NoSlot;
        private float mSilenceTime;
        private float mSilenceLeft;
        private bool mPaused;

        public void setPlaylist(int slot, Playlist playlist)
        {
            mPlaylists[slot] = playlist;
        }

        /// <summary>
        /// Starts the slot's playlist after initialSilenceTime, with silenceTime between tracks.
        /// </summary>
        public void play(int slot, float silenceTime, float initialSilenceTime)
        {
            mSlot = slot;
            mSilenceTime = silenceTime;
            mSilenceLeft = initialSilenceTime;
            mPaused = false;
        }

        public void stop()
        {
            mSlot = NoSlot;
        }

        public void pause()
        {
            mPaused = true;
        }

        public void unpause()
        {
            mPaused = false;
        }

        public int getSlot()
        {
            return mSlot;
        }

        public Playlist getPlaylist(int slot)
        {
            Playlist playlist;
            mPlaylists.TryGetValue(slot, out playlist);
            return playlist;
        }

        public bool isPaused()
        {
            return mPaused;
        }
    }
}
