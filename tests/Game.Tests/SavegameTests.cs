/*
 * Exercises saving and loading through GameRunner. It covers quick-save slots and their order,
 * named and automatic saves, the single-save mode, and a full round trip from a quick save through
 * the title screen. It also checks the load list's metadata and delete button, the refusal of
 * mismatched or outdated saves, and a scenario that starts from a save placed beside it. Two
 * helpers work below the GUI: writeSave puts raw text into a save through the platform file helper
 * and rescans the list. liveState serializes the running game's save state, so a loaded game can
 * be compared line by line with the file it came from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DawnOfMan;
using MeldeMex;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRunner;

namespace Game.Tests
{
    public class SavegameTests
    {
        /// <summary>
        /// Binding flags for the private instance fields that liveState reads.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Writes a save through the file helper and lists the saves again, as a save in the game does.
        /// </summary>
        private static void writeSave(string name, string text)
        {
            // The text is compressed with Util.compressData before it is stored; the callback
            // ignores the result and any error, so a failed write shows up only in later
            // assertions.
            GameApi.Instance.getFileHelper().save("Saves", name, Util.compressData(Encoding.UTF8.GetBytes(text)), (result, error) => { });
            // init rescans the saves, so the new file appears in getFiles and in the load list.
            SavegameManager.Instance.init();
        }

        /// <summary>
        /// The running game's GameStateGame.SaveState as the serializer writes it, each line trimmed.
        /// </summary>
        private static string[] liveState()
        {
            // Reads GameManager.mGameState and then its mSaveState by reflection; the second read
            // only works while the current state is a GameStateGame.
            object gameState = typeof(GameManager).GetField("mGameState", Private).GetValue(GameManager.Instance);
            Serializer serializer = new Serializer();
            serializer.serialize(typeof(GameStateGame).GetField("mSaveState", Private).GetValue(gameState));
            serializer.close();
            // Lines are trimmed so that differences in indentation cannot fail the comparison with
            // the saved text.
            return Encoding.UTF8.GetString(serializer.getData()).Split('\n').Select(l => l.Trim()).ToArray();
        }

        [Fact]
        public void QuickSavesCycleThreeSlotsNamedSavesTakeTheNextNameAndAutosaveFollows15MinutesOfPlay()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                SavegameManager saves = SavegameManager.Instance;
                foreach (string name in new[] { "quick1", "quick2", "quick3", "quick1" })
                {
                    game.quickSave(name);
                }
                // Newest first: quick1 was written again over the oldest slot.
                Assert.Equal(new[] { "quick1.sav", "quick3.sav", "quick2.sav" }, saves.getFiles());

                // The first click is expected to write save2 and the second save3, each confirmed
                // by its on-screen notice.
                game.click("Save game");
                game.runUntil(() => GameRunner.shows("Game saved: save2"), 100);
                game.click("Save game");
                game.runUntil(() => GameRunner.shows("Game saved: save3"), 100);

                // Paused time does not count towards the autosave.
                TimeManager.CurrentInstance.realPause();
                // A thousand one-second ticks under a real pause add nothing towards the autosave,
                // as its absence below shows.
                for (int i = 0; i < 1000; i++)
                {
                    saves.tick(1f);
                }
                TimeManager.CurrentInstance.unpause();
                // 899 s of unpaused ticks leave the autosave one second short of 900 s, so no
                // Saving notice appears yet.
                for (int i = 0; i < 899; i++)
                {
                    saves.tick(1f);
                }
                game.run(2);
                Assert.False(GameRunner.shows("Saving"));
                // The game's own tick passes 900 s.
                game.runUntil(() => GameRunner.shows("Game saved: auto1"), 140);
                // The autosave comes first, since the list is ordered newest first.
                Assert.Equal(new[] { "auto1.sav", "save3.sav", "save2.sav", "quick1.sav", "quick3.sav", "quick2.sav" }, saves.getFiles());
            }
        }

        [Fact]
        public void ASingleSaveModeKeepsItsOneSave()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                // A single-save mode writes its one save whatever the key or button.
                GameModeManager.CurrentInstance.initState(GameModeType.Hardcore);
                game.quickSave("hardcore2");
                DateTime written = File.GetLastWriteTimeUtc(savePath("hardcore2.sav"));
                game.click("Save game");
                // The click rewrites that same file, which shows in its later write time, and no
                // second save is added.
                game.runUntil(() => File.GetLastWriteTimeUtc(savePath("hardcore2.sav")) > written, 100);
                Assert.Equal(new[] { "hardcore2.sav" }, SavegameManager.Instance.getFiles());
            }
        }

        [Fact]
        public void AQuickSaveLoadedFromTheTitleRestoresTheWholeGame()
        {
            using (GameRunner game = new GameRunner())
            {
                GameRunner.seed(11);
                game.newGame();
                EntityManager entities = EntityManager.CurrentInstance;
                // Moving the camera completes the first goal.
                game.run(150, Enumerable.Range(0, 100).Select(i => i + " key W").ToArray());
                // The game is put into a varied state before saving: the season position,
                // knowledge, an active storm, a resident's nutrition, two attachments of which one
                // is then destroyed, and a butcher task on a killed animal. This makes the round
                // trip test the references between entities and tasks.
                SeasonManager.CurrentInstance.setTimeOfYear(0.6f);
                KnowledgeManager.CurrentInstance.addKnowledge(7);
                DisasterManager.CurrentInstance.trigger(DisasterManager.CurrentInstance.getDisasterIndex("storm"));
                Resident resident = entities.getEntities().OfType<Resident>().First();
                resident.getNutrition().set(0.6f);
                List<Resource> resources = entities.getEntities().OfType<Resource>().Take(2).ToList();
                resident.attach(resources[0]);
                resident.attach(resources[1]);
                // A destroyed entity leaves no reference behind in what held it.
                entities.destroyPhysicalEntity(resources[0]);
                Animal animal = entities.getEntities().OfType<Animal>().First();
                animal.kill(DeathType.Combat);
                Task task = TaskManager.CurrentInstance.createEntityTask<TaskButcher>(animal);
                resident.setTask(task);
                string settlement = SettlementManager.CurrentInstance.getSettlementName();
                game.quickSave("quick1");
                string text = saveText("quick1.sav");
                // IndexOf finds the newline before "state = {", and adding 11 skips that newline,
                // the 9 characters of "state = {" and the newline after them. SkipLast(1) then
                // drops the last line of the text.
                string[] saved = text.Substring(text.IndexOf("\nstate = {") + 11).Split('\n').Select(l => l.Trim()).SkipLast(1).ToArray();
                Assert.Contains("time_of_year = 0.6", text);
                Assert.Contains("completed = true", text);

                game.click("Quit to the title screen");
                game.toTitle();
                game.loadFromTitle("quick1");
                Assert.False(ErrorManager.hasErrorOcurred());
                // The loaded game's serialized state must match the saved state block line for
                // line.
                Assert.Equal(saved, liveState());
                Assert.Equal(settlement, SettlementManager.CurrentInstance.getSettlementName());
                Resident loaded = (Resident)EntityManager.CurrentInstance.findEntity(resident.getId());
                Assert.Equal(resident.getName(), loaded.getName());
                // Only the surviving resource is still attached. Both directions of that link, and
                // the task's id, target and performer list, must point at the loaded objects.
                Assert.Equal(1, loaded.getAttachmentCount());
                Assert.Same(EntityManager.CurrentInstance.findEntity(resources[1].getId()), loaded.getAttachedEntity());
                Assert.Same(loaded, loaded.getAttachedEntity().getAttachedTo());
                Assert.Same(TaskManager.CurrentInstance.findById(task.getId()), loaded.getTask());
                Assert.Same(EntityManager.CurrentInstance.findEntity(animal.getId()), loaded.getTask().getTarget());
                Assert.Equal(0, loaded.getTask().getPerformers().indexOf(loaded));
                Assert.True(DisasterManager.CurrentInstance.isDisasterActive());
                // The loaded game runs on.
                game.run(128);
                // On failure, the message lists what is on screen.
                Assert.False(ErrorManager.hasErrorOcurred(), string.Join("\n", GameRunner.screen()));
            }
        }

        [Fact]
        public void TheLoadListShowsEachSavesMetadataAndDeletesASave()
        {
            using (GameRunner game = new GameRunner())
            {
                game.toTitle();
                // The metadata reading stops at the state, so a broken state does not matter.
                writeSave("save2.sav", "version = 30\nscenario_id = \"valley\"\npopulation = 7\nsettlement_name = \"Oakvale\"\nera = Neolithic\ngame_time = 3725.5\nstate = { broken");
                writeSave("quick1.sav", "version = 30\npopulation = 3\nsettlement_name = \"Ashford\"\ngame_time = 59\nstate = null");
                game.click("Load game");
                // Game time in seconds is shown as h:mm:ss: 59 becomes 0:00:59, and 3725.5 becomes
                // 1:02:05 (3600 + 120 + 5, with the fraction dropped); quick1 has no era and shows
                // Paleolithic.
                Assert.True(GameRunner.shows("quick1: Ashford, population 3, Paleolithic, 0:00:59"));
                Assert.True(GameRunner.shows("save2: Oakvale, population 7, Neolithic, 1:02:05"));

                // Clicking the last Delete button drawn must remove save2's row and file while
                // quick1 stays.
                GUI.DrawRecord delete = GUI.Drawn.Where(r => r.Tooltip == "Delete").Last();
                game.run(2, "0 click " + delete.Rect.center.x + " " + delete.Rect.center.y);
                Assert.False(GameRunner.shows("save2"));
                Assert.True(GameRunner.shows("quick1: Ashford"));
                Assert.False(File.Exists(savePath("save2.sav")));
                Assert.Equal(new[] { "quick1.sav" }, SavegameManager.Instance.getFiles());
            }
        }

        [Fact]
        public void ASaveOfAChangedScenarioRefusesToLoadAndAnInvalidVersionShowsTheWarning()
        {
            // Each case gives a save version, a seed and the expected warning: a seed that differs
            // from the scenario's 1234, or version 27 with a matching seed.
            string[][] cases = { new[] { "30", "999", "Savegame seed: 999, doesn't match scenario: 1234" }, new[] { "27", "1234", "Invalid savegame version: 27" } };
            foreach (string[] c in cases)
            {
                // A fresh runner for each case keeps the first warning from still being on screen
                // during the second case.
                using (GameRunner game = new GameRunner())
                {
                    game.toTitle();
                    writeSave("quick1.sav", "version = " + c[0] + "\nstate = {\n\tscenario_path = \"Main/Scenarios/valley.scn\"\n\tseed = " + c[1] + "\n}");
                    game.loadFromTitle("quick1");
                    Assert.True(GameRunner.shows(c[2]));
                }
            }
        }

        [Fact]
        public void AScenarioWithASaveBesideItStartsFromThatSave()
        {
            // The real root is kept so the finally block can restore it whatever the test throws.
            string root = Resources.RootPath;
            // The data is copied, so the save beside the scenario is seen by this test alone.
            string copy = Path.Combine(Path.GetTempPath(), "scenario_save_" + Guid.NewGuid().ToString("N"));
            try
            {
                using (GameRunner game = new GameRunner())
                {
                    game.newGame();
                    string settlement = SettlementManager.CurrentInstance.getSettlementName();
                    game.quickSave("quick1");
                    foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                    {
                        string target = Path.Combine(copy, Path.GetRelativePath(root, file));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(file, target);
                    }
                    // The quick save is placed next to the copied scenario as valley.sav.txt, so
                    // starting a new game must load it instead of building a fresh one.
                    File.Copy(savePath("quick1.sav"), Path.Combine(copy, "Main", "Scenarios", "valley.sav.txt"));
                    Resources.RootPath = copy;
                    game.click("Quit to the title screen");
                    game.toTitle();
                    List<string> log = new List<string>();
                    Application.LogCallback onLog = (text, trace, type) => log.Add(text);
                    Application.logMessageReceived += onLog;
                    game.click("New game");
                    game.runUntil(() => game.state() == "GameStateGame" && !GameRunner.shows("Loading"), 400);
                    Application.logMessageReceived -= onLog;
                    // The stage log shows that the scenario-save stage ran and the new-game init
                    // did not, and the settlement name matches the saved one.
                    Assert.Contains(log, l => l.StartsWith("Stage: loadStageLoadScenarioSave"));
                    Assert.DoesNotContain(log, l => l.StartsWith("Stage: loadStateInitNewGame"));
                    Assert.Equal(settlement, SettlementManager.CurrentInstance.getSettlementName());
                }
            }
            finally
            {
                Resources.RootPath = root;
                // The temporary copy is deleted recursively, even when the test fails.
                Directory.Delete(copy, true);
            }
        }
    }
}
