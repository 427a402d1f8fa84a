/*
 * Checks the game's lifecycle through GameRunner: the ordered load stages and the progress label
 * of a new game, time scale and pausing, the season clock and temperature, keyboard camera control
 * within bounds, and the teardown on quitting to the title. Stages are read from log messages and
 * progress from the drawn "Loading" label while frames run. Each test owns its GameRunner and
 * disposes it at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DawnOfMan;
using MeldeMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NewGameTests
    {
        /// <summary>
        /// Holds the key for the given frames, then lets the camera settle.
        /// </summary>
        private static void hold(GameRunner game, string key, int frames)
        {
            // Builds one script line per frame, "i key K" for i from 0 to frames - 1, then runs 30
            // more frames; hold(game, "W", 30) runs 60 frames with W held on the first 30.
            game.run(frames + 30, Enumerable.Range(0, frames).Select(i => i + " key " + key).ToArray());
        }

        [Fact]
        public void NewGameRunsEveryStageInOrderWithRisingProgressAndStartsTheMusic()
        {
            using (GameRunner game = new GameRunner())
            {
                game.toTitle();
                List<string> stages = new List<string>();
                List<int> progress = new List<int>();
                // Only log lines starting "Stage: " count, and the name after the first colon is
                // kept, trimmed.
                Application.LogCallback onLog = (text, trace, type) => { if (text.StartsWith("Stage: ")) stages.Add(text.Split(':')[1].Trim()); };
                Application.logMessageReceived += onLog;
                game.click("New game");
                game.runUntil(() =>
                {
                    string label = GameRunner.screen().FirstOrDefault(t => t.StartsWith("Loading "));
                    if (label != null)
                    {
                        // "Loading " is 8 characters, so "Loading 42%" gives 42 once the percent
                        // sign is trimmed.
                        progress.Add(int.Parse(label.Substring(8).TrimEnd('%')));
                    }
                    // Loading is done when the game GUI manager exists and no loading label is
                    // drawn; the limit is 200 frames.
                    return GameGuiManager.CurrentInstance != null && label == null;
                }, 200);
                // Unsubscribing keeps the handler from outliving the test on the static log event.
                Application.logMessageReceived -= onLog;

                Assert.Equal(new[] { "loadStageInitScenario", "initStartingConditions", "loadStageInitTerrain", "loadStageUpdateLoadTerrain",
                    "loadStageInitNavigationGraph", "loadStageUpdateLoadNavigationGraph", "loadStageLoadEntityTypes", "loadStateInitNewGame",
                    "loadStateInitTerrainNavigation", "loadStageInitManagers", "loadStageRunNewGameEvents", "loadStageInitHelp", "loadStageInitMusic",
                    "loadStageInitEnd" }, stages);
                Assert.True(progress.Count > 10);
                // Sorting leaves the list unchanged only if progress never went down.
                Assert.Equal(progress.OrderBy(p => p), progress);
                Assert.Equal(100, progress.Last());
                Assert.Equal("GameStateGame", game.state());
            }
        }

        [Fact]
        public void TimeRunsAtTheChosenSpeedAndStopsWhilePaused()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                TimeManager time = TimeManager.CurrentInstance;
                SeasonManager seasons = SeasonManager.CurrentInstance;
                Assert.Equal(1f, time.getTimeScale());
                game.run(2, "0 key Alpha4");
                Assert.Equal(8f, time.getTimeScale());
                float year = seasons.getTimeOfYear(), realTime = Time.fixedTime;
                game.run(64);
                // Game seconds are 8 × real fixed seconds, measured as the change in time of year
                // times YearTime, to 1 decimal.
                Assert.Equal(8f * (Time.fixedTime - realTime), (seasons.getTimeOfYear() - year) * GameplayConstants.YearTime, 1);

                game.run(2, "0 key Space");
                Assert.Equal(0f, time.getTimeScale());
                year = seasons.getTimeOfYear();
                game.run(64);
                // While paused, the time of year does not move over 64 frames.
                Assert.Equal(year, seasons.getTimeOfYear());
                // Unpausing restores the chosen speed.
                game.run(2, "0 key Space");
                Assert.Equal(8f, time.getTimeScale());

                // A real pause stops time whatever the speed; its end gives the chosen scale back.
                time.realPause();
                Assert.True(time.isRealPaused());
                // Choosing speed 2 during a real pause leaves the scale at 0 until unpause applies
                // it.
                game.run(2, "0 key Alpha2");
                Assert.Equal(0f, time.getTimeScale());
                time.unpause();
                Assert.Equal(2f, time.getTimeScale());
            }
        }

        [Fact]
        public void SeasonsAndTemperatureFollowTheTimeOfYear()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                SeasonManager seasons = SeasonManager.CurrentInstance;
                Assert.Equal("Spring", seasons.getSeasonId());
                Assert.Equal(14f, seasons.getTemperature());

                // Steps forward by the gap between the current time of year and 0.3, so time of
                // year lands on 0.3.
                seasons.fixedUpdate(0.3f * GameplayConstants.YearTime - seasons.getTimeOfYear() * GameplayConstants.YearTime, 0f, 0);
                Assert.Equal("Summer", seasons.getSeasonId());
                Assert.Equal(24f, seasons.getTemperature());
                Assert.Equal(0.2f, seasons.getSeasonProgress(), 3);

                // A set temperature holds until a tick passes without a new set.
                seasons.setTemperature(-30f);
                // The first tick after a set keeps -30; the next tick with no new set returns to
                // the season's 24.
                seasons.tick(1f);
                Assert.Equal(-30f, seasons.getTemperature());
                seasons.tick(1f);
                Assert.Equal(24f, seasons.getTemperature());

                // 0.3 plus 0.6 puts time of year at 0.9.
                seasons.fixedUpdate(0.6f * GameplayConstants.YearTime, 0f, 0);
                Assert.Equal("Winter", seasons.getSeasonId());
                Assert.Equal(-5f, seasons.getTemperature());
                // The year wraps round to spring.
                seasons.fixedUpdate(0.2f * GameplayConstants.YearTime, 0f, 0);
                Assert.Equal("Spring", seasons.getSeasonId());
                // 0.9 plus 0.2 is 1.1, which wraps to 0.1.
                Assert.Equal(0.1f, seasons.getTimeOfYear(), 3);
            }
        }

        [Fact]
        public void CameraMovesZoomsAndRotatesWithKeysInsideItsBoundsAboveTheGround()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                GameCamera camera = GameCamera.CurrentInstance;
                Vector3 start = camera.getPosition();
                hold(game, "W", 30);
                // Holding W moves the camera forward along z while x stays put.
                Assert.True(camera.getPosition().z > start.z + 10f);
                Assert.Equal(start.x, camera.getPosition().x, 2);

                hold(game, "Z", 60);
                // Zooming past the limits clamps the height at MinHeight and MaxHeight.
                Assert.Equal(CameraModeInteractive.MinHeight, camera.getCurrentHeight());
                hold(game, "X", 120);
                Assert.Equal(CameraModeInteractive.MaxHeight, camera.getCurrentHeight());

                hold(game, "E", 20);
                Assert.True(camera.getAngleFromReferenceRotation() > 10f);

                // The camera is placed far past its bounds; one move with D pulls it back to the x
                // bound and keeps z within bounds.
                camera.setPosition(new Vector3(5000f, 0f, 5000f));
                hold(game, "D", 10);
                Vector3 position = camera.getPosition();
                Assert.Equal(camera.getBoundsMax().x, position.x);
                Assert.True(position.z <= camera.getBoundsMax().z);
                // Height is measured from the floor under the camera, so it stays MaxHeight above
                // the ground there.
                Assert.Equal(GameUtil.floorPosition(position).y + CameraModeInteractive.MaxHeight, position.y, 2);
            }
        }

        [Fact]
        public void EscapeQuitsToTheTitleTearsEveryManagerDownAndANewGameLoadsAgain()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                // Escape on one of four frames quits to the title screen.
                game.run(4, "0 key Escape");
                Assert.Equal("GameStateTitle", game.state());
                foreach (Type type in new[] { typeof(GameStateGame), typeof(GuiManager) }.SelectMany(t => t.Assembly.GetTypes()))
                {
                    // Only types whose direct base is a closed TransientSingleton<> are checked,
                    // and each must have no current instance.
                    if (type.BaseType != null && type.BaseType.IsGenericType && !type.BaseType.ContainsGenericParameters && type.BaseType.GetGenericTypeDefinition() == typeof(TransientSingleton<>))
                    {
                        Assert.True(type.BaseType.GetProperty("CurrentInstance").GetValue(null) == null, type.Name + " is still current");
                    }
                }

                // A second new game after teardown loads again and fills the entity manager.
                game.newGame();
                Assert.NotNull(EntityManager.CurrentInstance);
                Assert.True(EntityManager.CurrentInstance.getEntities().Count > 0);
            }
        }
    }
}
