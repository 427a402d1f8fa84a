/*
 * Enums for file operation results, audio flags, and particle playback state and time scaling.
 */
using System;

namespace MeldeMex
{
    public enum FileOpResult
    {
        Success,
        Error
    }

    [Flags]
    public enum AudioFlags
    {
        None = 0
    }

    public enum ParticleState
    {
        Playing,
        Stopping,
        WaitingToDestroy
    }

    public enum ParticleTimeScale
    {
        Full,
        Partial
    }
}
