/*
 * Tests the generic platform API's achievement handling end to end, using a temporary home folder.
 * It loads a string table and a GUI skin so that the unlock toast can be drawn. It then checks
 * that only one GameApi may exist at a time and that an unlock both shows a toast and is written
 * to the achievements save file. A new instance must read the unlock back, a repeated unlock must
 * write nothing, and a reset must clear the stored state. The resource root and the static
 * instance are restored in a finally block, so later tests see neither.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MeldeMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlatformTests
    {
        /// <summary>
        /// GameApi has no way to forget its one instance (destroy keeps it), so tests clear it.
        /// </summary>
        internal static void clearGameApi()
        {
            // Sets the private static mInstance field to null through reflection; the null target
            // works because the field is static.
            typeof(GameApi).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void AchievementUnlocksOnceIsReadBackAndResets()
        {
            EngineHost.reset();
            clearGameApi();
            string oldRoot = Resources.RootPath;
            using (var home = new TempHome())
            {
                try
                {
                    Resources.RootPath = home.Root;
                    // The "(1)" placeholder in the completed message is filled with the
                    // achievement's localized name, which gives the "Unlocked: Fire" checked
                    // below.
                    StringTests.writeStrings(Path.Combine(home.Root, "Strings/en/main.xml"), "achievement_completed", "Unlocked: (1)", "achievement_fire", "Fire");
                    StringList.loadLanguage("en", null);
                    GuiManager.Instance.loadSkin("Gui");

                    var parameters = new GameApiGeneric.ParamsGeneric(new[] { "Saves" });
                    GameApi api = new GameApiGeneric(parameters);
                    // A second construction while an instance is registered throws, which is why
                    // each later GameApiGeneric is preceded by clearGameApi.
                    Assert.Throws<Exception>(() => new GameApiGeneric(parameters));
                    Assert.Same(api, GameApi.Instance);

                    api.unlockAchievement("fire");
                    Assert.True(api.isAchievementUnlocked("fire"));
                    // The toast panel made during one Repaint is drawn from the next.
                    Event.current = new Event { type = EventType.Repaint };
                    GuiManager.Instance.onGui();
                    GUI.clearDrawn();
                    GuiManager.Instance.onGui();
                    Assert.Contains(GUI.Drawn, d => d.Text == "Unlocked: Fire");

                    // A new instance reads the file back; unlocking again saves nothing.
                    string file = Path.Combine(Util.getFilesFolder(), "Achievements", "achievements.sav");
                    clearGameApi();
                    api = new GameApiGeneric(parameters);
                    Assert.True(api.isAchievementUnlocked("fire"));
                    Assert.False(api.isAchievementUnlocked("water"));
                    // Deleting the file first makes the next check meaningful: unlocking an
                    // achievement that is already known must not write the file again.
                    File.Delete(file);
                    api.unlockAchievement("fire");
                    Assert.False(File.Exists(file));

                    api.resetAchievements();
                    Assert.False(api.isAchievementUnlocked("fire"));
                    clearGameApi();
                    // A fresh instance still sees fire as locked, so the reset also cleared the
                    // stored file, not just the in-memory state.
                    Assert.False(new GameApiGeneric(parameters).isAchievementUnlocked("fire"));
                }
                finally
                {
                    clearGameApi();
                    Resources.RootPath = oldRoot;
                }
            }
        }
    }
}
