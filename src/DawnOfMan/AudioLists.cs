using UnityEngine;

using MeldeMex;

namespace DawnOfMan {

    /// <summary>
    /// Plain stand-ins for the sound lists set in the editor (no sound is played): each list is made
    /// on first use through AudioList&lt;T&gt;.Instance and holds empty sound definitions and clips.
    /// </summary>
    public class AudioList<T> : Singleton<T> where T : class, new() {
    }

    public class AudioListGlobal {
        public SfxDefinition2D Click = new SfxDefinition2D();
        public SfxDefinition2D Cancel = new SfxDefinition2D();
        public SfxDefinition2D Toggle = new SfxDefinition2D();
        public AudioClip TitleMusic = new AudioClip();
    }

    public class AudioListGameMusic {
        public AudioClip[] GameMusic = { new AudioClip() };
        public Playlist TensionMusic = new Playlist();
        public Playlist ExtremeTensionMusic = new Playlist();
        /// <summary>
        /// Seconds of silence between tracks, and before the first one.
        /// </summary>
        public float SilenceTime = 120.0f;
        public float InitialSilenceTime = 10.0f;
    }

    public class AudioListGameAmbient {
        public SfxDefinitionAmbient Blizzard = new SfxDefinitionAmbient { Loop = true };
        public SfxDefinitionAmbient AmbientRainyVeryWindy = new SfxDefinitionAmbient { Loop = true };
        public SfxDefinitionAmbient Thunder = new SfxDefinitionAmbient();
    }

    public class AudioListGameUi {
        public SfxDefinition2D MilestoneSound = new SfxDefinition2D();
    }

    /// <summary>
    /// Plain stand-in for the audio mixer: its snapshots do nothing.
    /// </summary>
    public class AudioSetup : Singleton<AudioSetup> {

        public class Snapshot {
            public void TransitionTo(float timeToReach) {
            }
        }

        public Snapshot DefaultSnapshot = new Snapshot();
        public Snapshot PausedSnapshot = new Snapshot();
    }
}
