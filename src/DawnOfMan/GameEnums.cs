/*
 * Enumerations shared across the game: input actions, game mode, how a game is launched, save
 * kinds, camera rotation styles, message flags, time units, alert levels, statistics, weather and
 * wind. Only MessageFlags is a bit set, with each member shifted into its own bit.
 */
using System;

namespace DawnOfMan
{
    public enum GameAction
    {
        CameraMoveForward,
        CameraMoveBack,
        CameraMoveLeft,
        CameraMoveRight,
        CameraRotateLeft,
        CameraRotateRight,
        CameraPitchUp,
        CameraPitchDown,
        CameraZoomIn,
        CameraZoomOut,
        OpenPanelResources,
        OpenPanelLimits,
        OpenPanelDomesticAnimals,
        OpenPanelKnowledgeProgress,
        OpenPanelMilestones,
        OpenPanelDefense,
        Remove,
        /// <summary>
        /// Count equals the number of actions above it, 17, so it can size a per-action array.
        /// </summary>
        Count
    }

    public enum GameModeType
    {
        Normal,
        Hardcore
    }

    public enum LaunchMode
    {
        NewGame,
        LoadGame,
        NewSaveScenario
    }

    public enum SaveType
    {
        Save,
        Quick,
        Auto,
        Hardcore
    }

    public enum CameraRotationMode
    {
        Regular,
        Orbit
    }

    [Flags]
    public enum MessageFlags
    {
        None = 0,
        Important = 1 << 0,
        Negative = 1 << 1,
        Condensable = 1 << 2
    }

    public enum TimeUnit
    {
        Seconds,
        GameYear
    }

    public enum AlertLevel
    {
        NoAlert,
        Alert
    }

    public enum GameStat
    {
        /// <summary>
        /// Its value 0 indexes GameStatsManager's counter array, which is sized by the number of
        /// members in this enum.
        /// </summary>
        HumanBirths
    }

    public enum Weather
    {
        Sunny,
        Storm,
        Blizzard
    }

    public enum Wind
    {
        Calm,
        VeryWindy
    }
}
