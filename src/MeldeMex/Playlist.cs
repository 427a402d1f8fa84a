using System.Collections.Generic;
using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Plain stand-in (no sound is mixed or played here): the music tracks of one playlist, in
    /// order.
    /// </summary>
    public class Playlist
    {
        private List<AudioClip> mTracks = new List<AudioClip>();

        public void add(AudioClip track)
        {
            mTracks.Add(track);
        }
    }
}
