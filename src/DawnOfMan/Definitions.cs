/*
 * Holds the build's version constants and decides which savegame format versions can still be
 * loaded.
 */
using System;

namespace DawnOfMan
{
    public class Definitions
    {
        public const string VersionNumber = "1.1.1";

        /// <summary>
        /// The accepted loadable versions, which include the current SavegameVersion, 30.
        /// </summary>
        public static readonly int[] ValidSavegameVersions = { 28, 29, 30 };

        public const string UnityVersion = "2017.3.1";

        public const int SavegameVersion = 30;

        public const int ProfileVersion = 1;

        public const int SettingsVersion = 1;

        public Definitions()
        {
        }

        public static bool isValidSavegameVersion(int version)
        {
            // This is a linear search of the accepted list, so 29 returns true and 27 returns
            // false.
            return Array.IndexOf(ValidSavegameVersions, version) != -1;
        }
    } // end class Definitions
} // end namespace DawnOfMan
