/*
 * Tests for scenario events: conditions, actions and the repeat flag. readEvent parses scenario
 * text with the same condition and action registrations as scenario loading. evaluate runs each
 * parsed condition separately for a given EventReason. markersAt counts location markers at an x
 * coordinate in the marker manager's saved text. Most tests run inside a live game from GameRunner
 * and check the results through saved manager state, visible screen text and direct manager
 * queries.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DawnOfMan;
using MeldeMex;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRunner;

namespace Game.Tests
{
    public class EventTests
    {
        /// <summary>
        /// Reads an event (conditions, actions, repeat) from scenario text, the way Scenario.load
        /// reads the .scn.
        /// </summary>
        private static ScenarioEvent readEvent(string text)
        {
            // Deserializer reads from a path, so the text goes through a temporary file that is
            // deleted once parsing ends.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            Deserializer deserializer = new Deserializer(path, null);
            // Both registrations come before deserialize, so type names such as ValueEquals or
            // SetGoal in the text can be matched.
            LogicalCondition.addAllToDeserializer(deserializer);
            ScenarioAction.addAllToDeserializer(deserializer);
            ScenarioEvent scenarioEvent = new ScenarioEvent();
            deserializer.deserialize(scenarioEvent);
            deserializer.close();
            File.Delete(path);
            return scenarioEvent;
        }

        /// <summary>
        /// Evaluates each condition on its own.
        /// </summary>
        private static bool[] evaluate(string conditions, EventReason reason = EventReason.Update)
        {
            // Each condition is evaluated on its own and the results are returned in source order,
            // so one failing condition does not hide the others.
            return readEvent("conditions = [ " + conditions + " ]").Conditions.Select(c => c.evaluate(reason)).ToArray();
        }

        private static int markersAt(int x)
        {
            // The trailing space after the number stops x = 54 from also matching a marker at 540.
            return Regex.Matches(saved(MarkerManager.CurrentInstance), "\tposition = " + x + " ").Count;
        }

        [Fact]
        public void NewGameRunsStartEventsOnceAndShowsGoalsCompleted()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                game.run(64);
                Assert.Single(GameRunner.screen(), s => s.Contains("Move the camera with <b>W</b>"));
                Assert.Contains("Grow the settlement to 8 people", GameRunner.screen());
                Assert.Equal(2, GameRunner.screen().Count(s => s == "Pending"));
                Assert.Equal(1, markersAt(540));
                // Running the load-game handler on the running game does not replay the new-game
                // events, so the marker at 540 stays single.
                EventManager.CurrentInstance.onLoadGame();
                Assert.Equal(1, markersAt(540));

                // Eight people complete the second goal and show the milestone; the camera that
                // shows it and goes back moves no goal.
                for (int i = 0; i < 3; i++)
                {
                    // Three humans added to the starting five (the count condition test sees five)
                    // give the eight the goal asks for.
                    EntityManager.CurrentInstance.spawn(EntityTypeManager.CurrentInstance.findById("human"), new EntityParameters(SettlementManager.CurrentInstance.getStartLocation(), Team.Player));
                }
                // The first wait catches the milestone camera. The second waits until control
                // returns, so that camera movement has had its chance to affect goals.
                game.runUntil(() => GameCamera.CurrentInstance.getMode() is CameraModeMilestone, 64);
                game.runUntil(() => GameCamera.CurrentInstance.getMode().isInteractive(), 1000);
                game.run(64);
                Assert.Single(GameRunner.screen(), s => s == "Completed");
                Assert.Single(GameRunner.screen(), s => s == "Pending");

                // W is held on each of the first 90 frames, moving the camera far enough to
                // complete the camera goal.
                game.run(100, Enumerable.Range(0, 90).Select(i => i + " key W").ToArray());
                Assert.Equal(2, GameRunner.screen().Count(s => s == "Completed"));
            }
        }

        [Fact]
        public void EveryActionRunsFromScenarioData()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                // One event runs every action in sequence. ClearGoals and the marker clears come
                // first, so only the markers and goal set after them survive.
                readEvent(@"actions = [
                    ClearGoals { } SetGoal { id = ""grow_settlement"" } SetGoalsHint { value = ""hint_x"" }
                    ClearLocationMarkers { } ClearUiMarkers { } SetLocationMarker { marker_type = NearestBank }
                    SetLocationMarker { marker_type = Position position = 600 500 }
                    FocusCamera { location = LastMarker distance = 30 }
                    HideUi { hide_quick_panels = true } SetUiLocked { lock_flags = Panels }
                    SetAnimalPopulation { animal_type = ""wild_goat"" min = 7 max = 9 }
                    SetBirthParameters { decrease_start_population = 71 decrease_halfing_population = 72 }
                    SetDiseaseParameters { period = { amount = 73 unit = Seconds } individual_disease_chance = 0.25 }
                    SetMigrationParameters { min = 74 max = 75 period = { amount = 76 unit = Seconds } }
                    SetTraderPeriod { value = { amount = 77 unit = Seconds } }
                    SetRaider { era = Paleolithic entity_types = [ ""human"" ] min = 78 max = 79 }
                    SetFeatureEnabled { feature = Hints value = false } SetFeatureEnabled { feature = Warnings value = false }
                    SetFeatureEnabled { feature = Knowledge value = false } SetFeatureEnabled { feature = TameableAnimalSpawn value = false }
                    SetFeatureEnabled { feature = TechConfirmMessages value = false }
                    SetGameplayFlags { flags = NoMigration|NoTraders }
                    SetKnowledgeParameters { tech_cost_multiplier = 2.5 }
                    ModifyLocation { location_index = 0 position = 300 0 300 modification = CarveValley }
                    SetTimeOfYear { value = 0.5 } SetTimeScale { index = 3 } ClearTrees { }
                ]").run(Scenario.CurrentInstance);
                // The expected values are looked for in the joined saved text of all these
                // managers, so each string only has to appear somewhere in it.
                string state = saved(GoalManager.CurrentInstance, MarkerManager.CurrentInstance, FaunaManager.CurrentInstance, SettlementManager.CurrentInstance,
                    DiseaseManager.CurrentInstance, AttackManager.CurrentInstance, HintManager.CurrentInstance, WarningManager.CurrentInstance);
                foreach (string expected in new[] { "goal = \"grow_settlement\"", "hint_id = \"hint_x\"", "max = 9", "tameable_animal_spawn = false",
                    "birth_decrease_start_population = 71", "period = 73", "migration_min = 74", "migration_period = 76", "trader_period = 77",
                    "maxes = [\n\t\t\t79", "enabled = false\nenabled = false", "gameplay_flags = NoMigration|NoTraders" })
                {
                    Assert.Contains(expected, state);
                }
                // ClearGoals removed the starting camera goal, so its id no longer appears.
                Assert.DoesNotContain("move_camera", state);
                // The start marker was cleared, leaving exactly one marker at 600. The other
                // surviving marker is the one at the nearest bank.
                Assert.Single(Regex.Matches(state, "\tposition = 600 "));
                Vector3 bank = BankManager.CurrentInstance.findNearest(SettlementManager.CurrentInstance.getSettlementPositon()).getPosition().Value;
                Assert.Equal(1, markersAt((int)bank.x));
                Assert.False(KnowledgeManager.CurrentInstance.isKnowledgeEnabled());
                Assert.Contains("show_tech_confirm_messages = false\ntech_cost_multiplier = 2.5", saved(KnowledgeManager.CurrentInstance));
                // CarveValley at 300, 300 lowers the ground into shallow water, which the
                // navigation graph marks on the nearest node.
                Assert.True(EntityManager.CurrentInstance.getNavigationGraph().findNearestAnyNode(new Vector3(300, 0, 300)).hasAnyFlag(NodeFlags.ShallowWater));
                Assert.Equal(0.5f, SeasonManager.CurrentInstance.getTimeOfYear());
                // Time scale index 3 maps to a scale of 4.
                Assert.Equal(4f, TimeManager.CurrentInstance.getTimeScale());
                Assert.True(GameGuiManager.CurrentInstance.isUiLocked(LockFlags.Panels) && !GameGuiManager.CurrentInstance.isUiLocked(LockFlags.Speed));

                // A save and load of the marker, which has no goals, keeps it usable.
                Deserializer.deserializeData(Encoding.UTF8.GetBytes(saved(MarkerManager.CurrentInstance)), "save", MarkerManager.CurrentInstance);
                game.run(128);
                Assert.False(GameRunner.shows("Resources [F1]"));
                Assert.True(GameRunner.shows("hint_x"));
                Vector3 camera = GameCamera.CurrentInstance.getPosition();
                // The camera frames the last marker at 600, 500 from a distance of 30, ending at z
                // = 500 - 30 = 470.
                Assert.True(Mathf.Abs(camera.x - 600) < 1 && Mathf.Abs(camera.z - 470) < 1, camera.ToString());

                // An entity name that matches nothing raises a ScenarioDefinitionError while the
                // action runs, not when it is parsed.
                Assert.Throws<ScenarioDefinitionError>(() => readEvent("actions = [ FocusCamera { location = Entity entity_name = \"nobody\" } ]").run(Scenario.CurrentInstance));
                // ModifyLocation without a modification throws a plain Exception. Assert.Throws
                // requires that exact type.
                Assert.Throws<Exception>(() => readEvent("actions = [ ModifyLocation { location_index = 0 } ]").run(Scenario.CurrentInstance));

                Assert.Equal(new[] { false }, evaluate("ScenarioCompleted { scenario_id = \"valley\" }"));
                // QuitGame also records the scenario as completed, which is why the same condition
                // flips to true before the title screen appears.
                readEvent("actions = [ QuitGame { } ]").run(Scenario.CurrentInstance);
                Assert.Equal(new[] { true }, evaluate("ScenarioCompleted { scenario_id = \"valley\" }"));
                game.run(2);
                Assert.Equal("GameStateTitle", game.state());
            }
        }

        [Fact]
        public void LogicConditionsPassTheReasonToTheirParts()
        {
            string conditions = "Not { condition = NewGame { } } And { conditions = [ InitGame { } Not { condition = NewGame { } } ] } Or { conditions = [ NewGame { } Not { condition = InitGame { } } ] }";
            // Under Update, InitGame and NewGame are false, giving true, false and true.
            Assert.Equal(new[] { true, false, true }, evaluate(conditions, EventReason.Update));
            Assert.Equal(new[] { false, false, true }, evaluate(conditions, EventReason.NewGame));
            // Under LoadGame, InitGame is true and NewGame false. So the And gets true and true,
            // and the Or gets false and false.
            Assert.Equal(new[] { true, true, false }, evaluate(conditions, EventReason.LoadGame));
        }

        [Fact]
        public void ValueConditionsReadTheGame()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                string conditions = "ValueEquals { value = CurrentScenario reference = \"valley\" } ValueEquals { value = CurrentEra reference = \"Neolithic\" } " +
                    "ValueReached { int_value = Population value = 5 } ValueReached { int_value = Population value = 6 } ValueReached { float_value = CameraDistanceMoved value = 20 } " +
                    "EraUnlocked { era = Neolithic } TechUnlocked { tech = \"animal_domestication\" } IsAlive { entity_name = \"human\" }";
                // In a fresh valley game the population is 5: it reaches 5 but not 6. The camera
                // has not moved 20 units, and neither the era nor the tech is unlocked.
                Assert.Equal(new[] { true, false, true, false, false, false, false, true }, evaluate(conditions));
                loadEra(Era.Neolithic);
                EntityManager.CurrentInstance.unlockTech((TechType)EntityTypeManager.CurrentInstance.findById("animal_domestication"));
                // Moving the camera 30 units passes the 20-unit threshold. The population stays at
                // 5, so the fourth condition stays false.
                GameCamera.CurrentInstance.setPosition(GameCamera.CurrentInstance.getPosition() + new Vector3(30, 0, 0));
                Assert.Equal(new[] { true, true, true, false, true, true, true, true }, evaluate(conditions));
            }
        }

        [Fact]
        public void EventsRunOnceUnlessRepeatedAndTimesElapse()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                // A time scale of 0 freezes game time while real time keeps running. The two
                // events below separate on exactly that.
                TimeManager.CurrentInstance.setTimeScale(0);
                Scenario.CurrentInstance.getEvents().Add(readEvent("conditions = [ TimeElapsed { value = GameTime time = { amount = 1 unit = Seconds } } ] actions = [ SetLocationMarker { marker_type = Position position = 100 100 } ]"));
                Scenario.CurrentInstance.getEvents().Add(readEvent("conditions = [ TimeElapsed { value = RealTime time = { amount = 1 unit = Seconds } } ] actions = [ SetLocationMarker { marker_type = Position position = 200 200 } ] repeat = true"));
                game.run(128);
                Assert.Equal(0, markersAt(100));
                // The real-time event repeats, so it adds a marker many times over 128 frames. The
                // game-time event has not fired yet.
                Assert.True(markersAt(200) > 10);
                string times = "TimeElapsed { value = EventTriggeredTime time = { amount = 0.1 unit = Seconds } } TimeElapsed { value = GoalsCompletedTime time = { amount = 0.1 unit = Seconds } } TimeElapsed { value = RealTime time = { amount = 1 unit = Seconds } }";
                Assert.Equal(new[] { false, false, true }, evaluate(times));
                TimeManager.CurrentInstance.setTimeScale(1);
                game.run(128);
                // Once game time runs, the non-repeating event fires exactly once.
                Assert.Equal(1, markersAt(100));
            }
        }

        [Fact]
        public void CountConditionsCompareEntityCounts()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                string conditions = "EntityCountReached { entity_type = \"human\" count = 5 } EntityCountReached { value = PlayerEntities entity_type = \"human\" count = 6 } " +
                    "EntityCountComparison { entity_type = \"human\" other_entity_type = \"spear\" } EntityCountComparison { entity_type = \"spear\" other_entity_type = \"human\" } " +
                    "EntityNearMarker { entity_type = \"human\" distance = 60 } EntityNearMarker { entity_type = \"human\" distance = 1 }";
                // At start there are 5 humans and 0 spears. Humans are within 60 units of the last
                // marker but none within 1 unit.
                Assert.Equal(new[] { true, false, true, false, true, false }, evaluate(conditions));
                // The new human appears at the last marker, which makes six and brings one within
                // 1 unit.
                EntityManager.CurrentInstance.spawn(EntityTypeManager.CurrentInstance.findById("human"), new EntityParameters(MarkerManager.CurrentInstance.getLastLocationMarkerPosition(), Team.Player));
                Assert.Equal(new[] { true, true, true, false, true, true }, evaluate(conditions));
            }
        }

        [Fact]
        public void MilestoneAndAchievementUnlockWhenTheSettlementGrows()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                GameCamera camera = GameCamera.CurrentInstance;
                Vector3 position = camera.getPosition();
                for (int i = 0; i < 5; i++)
                {
                    // Five humans spawned on top of the starting five trigger the first milestone.
                    EntityManager.CurrentInstance.spawn(EntityTypeManager.CurrentInstance.findById("human"), new EntityParameters(SettlementManager.CurrentInstance.getStartLocation(), Team.Player));
                }
                game.runUntil(() => camera.getMode() is CameraModeMilestone, 64);
                game.run(2);
                Assert.True(GameRunner.shows("Settlers") && GameRunner.shows("Milestone unlocked"));
                Assert.Equal(1, Profile.Instance.getTotalMilestones(GameModeType.Normal));
                PhysicalEntity human = EntityManager.CurrentInstance.findNearestActive<PhysicalEntity>(camera.getPosition(), (PhysicalEntityType)EntityTypeManager.CurrentInstance.findById("human"));
                // During the milestone the camera is moved to within 30 units of a human.
                Assert.True(Vector3.Distance(human.getPosition(), camera.getPosition()) < 30);
                game.run(470);
                Assert.True(camera.getMode() is CameraModeMilestone);
                game.run(20);
                Assert.True(camera.getMode().isInteractive() && !GameRunner.shows("Milestone unlocked"));
                // When the milestone camera hands control back, the camera returns to its exact
                // earlier position.
                Assert.Equal(position, camera.getPosition());
                game.run(64);
                // Running on after the milestone ends does not count it a second time.
                Assert.Equal(1, Profile.Instance.getTotalMilestones(GameModeType.Normal));

                Assert.True(GameApi.Instance.isAchievementUnlocked("growing_tribe"));
            }
        }
    }
}
