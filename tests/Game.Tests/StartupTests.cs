/*
 * Drives the game from startup through GameRunner. The first test collects the init stages from
 * the log and times the intro. It then uses the title screen's entries, the quit request and a new
 * game. Other tests cover skipping the intro and loading settings, profile and save listings from
 * the user folder. They also check the name generator's joining rules and that an exception in a
 * state shows the crash screen while the program keeps running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DawnOfMan;
using MeldeMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartRunsTheInitStagesTheIntroAndTheTitleWhoseEntriesWork()
        {
            using (GameRunner game = new GameRunner())
            {
                List<string> stages = new List<string>();
                // Startup logs "Stage: name"; the part between the first and second colon is kept,
                // so stage names must contain no colon.
                Application.LogCallback onLog = (text, trace, type) => { if (text.StartsWith("Stage: ")) stages.Add(text.Split(':')[1].Trim()); };
                Application.logMessageReceived += onLog;
                game.runUntil(() => game.state() == "GameStateIntro", 10);
                // Unsubscribed right after the init stages, so the handler does not outlive this
                // test.
                Application.logMessageReceived -= onLog;
                Assert.Equal(new[] { "initStageStart", "initStageWaitForSignIn", "initStateLoadSettingsStart", "initStateLoadSettingsWait", "initStageEnd" }, stages);

                // The logo shows for five seconds, then the title.
                int introStart = game.Frame;
                game.run(2);
                Assert.True(GameRunner.shows("company_logo"));
                game.toTitle();
                // Five seconds at the 1/60 s frame step used elsewhere is 300 frames, with a few
                // frames of slack either way.
                Assert.InRange(game.Frame - introStart, 298, 303);
                Assert.True(GameRunner.shows("Load game") && GameRunner.shows("Quit"));

                GameObject walker = GameObject.Find("PrefabWalker(Clone)");
                float x = walker.transform.position.x;
                game.run(60);
                // 60 frames is one second of the title's walker moving, between 1.49 and 2.26
                // units along x.
                Assert.InRange(walker.transform.position.x - x, 1.49f, 2.26f);

                game.click("Quit");
                // Quit only requests the quit; the runner keeps going, so the next click still
                // works.
                Assert.True(Application.isQuitRequested);

                game.click("New game: valley");
                Assert.Equal("GameStateGame", game.state());
                // The settlement name is set a little after the state switch, so the test waits
                // for it.
                game.runUntil(() => SettlementManager.CurrentInstance != null && SettlementManager.CurrentInstance.getSettlementName() != null, 200);
                Assert.Equal("valley", Scenario.CurrentInstance.getId());
                // The name must start with one of these prefixes and go on in lowercase letters.
                Assert.Matches("^(Stone|River|Elk|Ash|Bear)[a-z]+$", SettlementManager.CurrentInstance.getSettlementName());
            }
        }

        [Fact]
        public void AClickSkipsTheIntroButALongFrameDoesNot()
        {
            using (GameRunner game = new GameRunner())
            {
                game.runUntil(() => game.state() == "GameStateIntro", 10);
                // Each frame takes off at most 0.1 s of the intro.
                Time.deltaTime = 1f;
                game.run(10);
                Assert.Equal("GameStateIntro", game.state());
                Time.deltaTime = 1f / 60f;
                // A click at frame 0 in the middle of a 1280 by 720 screen skips the intro
                // straight to the title.
                game.run(2, "0 click 640 360");
                Assert.Equal("GameStateTitle", game.state());
            }
        }

        [Fact]
        public void SettingsProfileAndSavesLoadThroughTheFileHelperWithDefaultsAndRoundTrip()
        {
            // The test language "zz" is created under the resources root and deleted in the
            // finally block, so later tests do not load it.
            string language = Path.Combine(Resources.RootPath, "Strings", "zz");
            using (GameRunner game = new GameRunner())
            {
                try
                {
                    string files = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Application.productName);
                    string settings = Path.Combine(files, "Settings", "settings.sav");
                    Directory.CreateDirectory(Path.GetDirectoryName(settings));
                    // Only the language and the camera rotation mode are set; every other setting
                    // keeps its default.
                    File.WriteAllText(settings, "language = \"zz\"\ncamera_rotation_mode = Orbit\n");
                    Directory.CreateDirectory(Path.Combine(files, "Saves"));
                    File.WriteAllText(Path.Combine(files, "Saves", "old.sav"), "");
                    File.WriteAllText(Path.Combine(files, "Saves", "notes.txt"), "");
                    // "zz" defines only title_quit, so every other key on the title falls back to
                    // English.
                    StringTests.writeStrings(Path.Combine(language, "main.xml"), "title_quit", "Beenden");

                    // The chosen language, with English for the keys it lacks; no profile file gives an empty profile.
                    game.toTitle();
                    Assert.True(GameRunner.shows("Beenden"));
                    Assert.Equal(CameraRotationMode.Orbit, Settings.Instance.getCameraRotationMode());
                    Assert.Equal(0, Profile.Instance.getTotalChallenges(GameModeType.Normal) + Profile.Instance.getTotalMilestones(GameModeType.Normal));
                    Assert.Equal(new[] { "old.sav" }, SavegameManager.Instance.getFiles());

                    Profile.Instance.completeScenario("valley", GameModeType.Hardcore);
                    Profile.Instance.completeMilestone("valley", "fire", GameModeType.Normal);
                    Profile.Instance.save();
                    Profile.Instance.load();
                    Assert.True(Profile.Instance.isReady());
                    // A Hardcore completion counts as a Hardcore challenge and not a Normal one,
                    // while the milestone counts only for Normal; save and load in between prove
                    // these values persist.
                    Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { Profile.Instance.getTotalChallenges(GameModeType.Hardcore), Profile.Instance.getTotalChallenges(GameModeType.Normal),
                        Profile.Instance.getTotalMilestones(GameModeType.Normal), Profile.Instance.getTotalMilestones(GameModeType.Hardcore) });

                    File.Delete(settings);
                    Settings.Instance.load();
                    // With the settings file gone, loading falls back to the default Regular mode.
                    Assert.Equal(CameraRotationMode.Regular, Settings.Instance.getCameraRotationMode());
                }
                finally
                {
                    Directory.Delete(language, true);
                }
            }
        }

        [Fact]
        public void NamesJoinTheirPartsDroppingARepeatedLetter()
        {
            using (TempHome home = new TempHome())
            {
                string path = Path.Combine(home.Root, "names.txt");
                // middle_chance 1 always adds the middle, 0 never does.
                File.WriteAllText(path, "male = { start = [\"Bor\"] middle = [\"rak\"] end = [\"kan\"] middle_chance = 1 }\n"
                    + "female = { start = [\"a\"] middle = [\"x\"] end = [\"a\"] middle_chance = 0 }\n"
                    + "settlement = { start = [\"stone\"] middle = [\"x\"] end = [\"field\"] middle_chance = 0 }\n");
                NameGenerator names = new NameGenerator();
                names.init(path);
                // "Bor"+"rak"+"kan" drops the repeated r and k at the joins, giving "Borakan";
                // "a"+"a" becomes "A"; the result is capitalised; an out-of-range gender gives
                // "InvalidGender".
                Assert.Equal(new[] { "Borakan", "A", "Stonefield", "InvalidGender" },
                    new[] { names.generate(Gender.Male), names.generate(Gender.Female), names.generateSettlement(), names.generate((Gender)9) });
            }
        }

        [Fact]
        public void AnExceptionInAStateShowsTheCrashScreenInsteadOfEndingTheProgram()
        {
            using (GameRunner game = new GameRunner())
            {
                // GameStateInit throws when the scene already holds a camera.
                new GameObject("Camera").AddComponent<Camera>();
                game.run(5);
                // The state stays on GameStateInit, and the error text is drawn on the screen.
                Assert.Equal("GameStateInit", game.state());
                Assert.Contains(GameRunner.screen(), t => t.StartsWith("ERROR: Error: Camera already present in scene"));
                Assert.False(GameRunner.shows("BlackTexture"));
                Assert.False(Application.isQuitRequested);
            }
        }
    }
}
