/*
 * Tests for the disaster system, run inside a full game hosted by GameRunner. Each test starts a
 * new game and moves the DisasterManager along by hand. tick advances the countdown to the next
 * disaster. update advances the running disaster's own clock and effects. The results are read
 * from the managers' saved text (through the statically imported saved), the message log, resident
 * morale, scene objects, the snow particle system, the season temperature and a quicksave that is
 * loaded again. The disasters are driven straight from the test, so the time scale set at the
 * start does not stretch these durations.
 */
using System.Linq;
using System.Text;
using DawnOfMan;
using MeldeMex;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRunner;

namespace Game.Tests
{
    public class DisasterTests
    {
        /// <summary>
        /// Counts the strikes currently parented under the scene object named "Thunder".
        /// GameObject.Find returns null once that object is gone, so call this only while a storm
        /// is running.
        /// </summary>
        private static int thunderCount()
        {
            return GameObject.Find("Thunder").transform.childCount;
        }

        [Fact]
        public void AStormComesAfterItsPeriodStrikesKillsAndClears()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                DisasterManager disasters = DisasterManager.CurrentInstance;
                TerrainManager terrain = TerrainManager.CurrentInstance;
                // A fast speed is set first so the test can later see the storm reset it to 1.
                TimeManager.CurrentInstance.setTimeScale(8f);
                // The storm's period is half a year (2400 s) plus or minus 480 s.
                disasters.tick(1900f);
                Assert.False(disasters.isDisasterActive());
                disasters.tick(1000f);
                Assert.IsType<DisasterStorm>(disasters.getCurrentDisaster());
                // Weather and wind are checked as substrings of the terrain's serialized state
                // rather than through getters.
                Assert.Contains("weather = Storm", saved(terrain));
                Assert.Contains("wind = VeryWindy", saved(terrain));
                Assert.Equal(1f, TimeManager.CurrentInstance.getTimeScale());
                Message message = MessageLog.CurrentInstance.getMessages().Last();
                Assert.Equal("A thunderstorm has begun", message.Text);
                Assert.Same(GlobalResources.getIcon(Icon.Storm), message.Icon);

                // Residents lose 0.2 morale over the storm's 180 s.
                Resident resident = EntityManager.CurrentInstance.getEntities().OfType<Resident>().First();
                float morale = resident.getMorale().getValue();
                // 90 s is half the 180 s storm, so the expected loss is 0.2 / 2 = 0.1. It is
                // compared to 3 decimal places.
                SettlementManager.CurrentInstance.tick(90f, 90f);
                Assert.Equal(morale - 0.1f, resident.getMorale().getValue(), 3);

                // No strikes below half intensity, then one every 2 s plus or minus 1.
                for (int i = 0; i < 36; i++)
                {
                    // 36 steps of 0.25 s make 9 s of storm. The fade test shows intensity at 0.25
                    // after 5 s, so a steady ramp is still below half at this point and no strike
                    // may have fallen.
                    disasters.update(0.25f);
                }
                Assert.Equal(0, thunderCount());
                for (int i = 0; i < 160; i++)
                {
                    // These 160 steps add 40 s. At one strike every 1 to 3 s that gives roughly 13
                    // to 40 strikes, so the assertion leaves room for the random spacing.
                    disasters.update(0.25f);
                }
                Assert.InRange(thunderCount(), 14, 40);

                // A strike kills the being within 5 units of it, and only that.
                resident.setPosition(GameUtil.floorPosition(new Vector3(300f, 0f, 700f)));
                DisasterStorm storm = (DisasterStorm)disasters.getCurrentDisaster();
                // The strike is called directly, so the random timer plays no part. 6 units is
                // outside the 5-unit kill radius.
                storm.spawnThunder(resident.getPosition() + new Vector3(6f, 0f, 0f));
                Assert.True(resident.isAlive());
                storm.spawnThunder(resident.getPosition() + new Vector3(4f, 0f, 0f));
                Assert.True(resident.isDead());
                Assert.EndsWith("was struck by lightning", MessageLog.CurrentInstance.getMessages().Last().Text);

                // One 1000 s step outlasts the 180 s storm. Ending the storm must restore sunny
                // weather and remove the whole "Thunder" parent.
                disasters.update(1000f);
                Assert.False(disasters.isDisasterActive());
                Assert.Contains("weather = Sunny", saved(terrain));
                Assert.Null(GameObject.Find("Thunder"));
            }
        }

        [Fact]
        public void IntensityRampsInAndOutOverTheFadeTime()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                DisasterManager disasters = DisasterManager.CurrentInstance;
                // 3000 s is past the longest storm period of 2880 s, so a storm is running after
                // this call.
                disasters.tick(3000f);
                disasters.update(5f);
                Assert.Equal(0.25f, disasters.getIntensity(), 3);
                disasters.update(50f);
                // The next 50 s push intensity past any ramp-in. The value must be exactly 1, so
                // it is capped rather than overshooting.
                Assert.Equal(1f, disasters.getIntensity());
                float last = 1f;
                // The loop records the intensity from before each 1 s step. The last value seen
                // before the disaster ends shows whether the fade-out brought it close to 0.
                while (disasters.isDisasterActive())
                {
                    last = disasters.getIntensity();
                    disasters.update(1f);
                }
                Assert.InRange(last, 0f, 0.05f);
            }
        }

        [Fact]
        public void DisastersWaitForTheirSeasonAndNoTransitionAndOneRunsAtATime()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                DisasterManager disasters = DisasterManager.CurrentInstance;
                SeasonManager seasons = SeasonManager.CurrentInstance;
                TerrainManager terrain = TerrainManager.CurrentInstance;
                // Both overdue, but in the last quarter of spring.
                seasons.setTimeOfYear(0.2f);
                disasters.tick(7000f);
                Assert.False(disasters.isDisasterActive());
                seasons.setTimeOfYear(0.1f);
                // Changing the wind puts the terrain into a weather change. The next assertion
                // shows that no disaster may start while that change is under way.
                terrain.setWind(Wind.VeryWindy);
                disasters.tick(1f);
                Assert.False(disasters.isDisasterActive());
                // Letting the terrain settle clears the change, so the overdue storm can now start
                // on the next tick.
                terrain.fixedUpdate(5f, 0.1f);
                // The overdue blizzard still waits for winter; the storm comes.
                disasters.tick(1f);
                Assert.IsType<DisasterStorm>(disasters.getCurrentDisaster());
                // Triggering the blizzard while the storm runs leaves the storm in place and the
                // weather unchanged: only one disaster at a time.
                disasters.trigger(disasters.getDisasterIndex("blizzard"));
                Assert.IsType<DisasterStorm>(disasters.getCurrentDisaster());
                Assert.Contains("weather = Storm", saved(terrain));

                // Its end is a weather transition too.
                disasters.update(1000f);
                // The tick directly after the storm ends finds the weather still changing back, so
                // even the overdue blizzard must wait.
                disasters.tick(1f);
                Assert.False(disasters.isDisasterActive());
                terrain.fixedUpdate(5f, 0.8f);
                seasons.setTimeOfYear(0.8f);
                // The season manager has to process the new time of year before the blizzard sees
                // winter.
                seasons.fixedUpdate(0f, 0f, 0);
                disasters.tick(1f);
                Assert.IsType<DisasterBlizzard>(disasters.getCurrentDisaster());
            }
        }

        [Fact]
        public void ABlizzardChillsSnowsAroundTheCameraAndClears()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                DisasterManager disasters = DisasterManager.CurrentInstance;
                SeasonManager seasons = SeasonManager.CurrentInstance;
                GameCamera camera = GameCamera.CurrentInstance;
                seasons.setTimeOfYear(0.8f);
                // Two frames let the season settle at the new time of year before the disaster
                // clock is pushed past the blizzard's period.
                game.run(2);
                disasters.tick(7000f);
                Assert.IsType<DisasterBlizzard>(disasters.getCurrentDisaster());
                Assert.Contains("weather = Blizzard", saved(TerrainManager.CurrentInstance));
                // Starting the blizzard sets -10 at once. One further disaster tick plus one
                // season tick bring it to -15.
                Assert.Equal(-10f, seasons.getTemperature());
                disasters.tick(1f);
                seasons.tick(1f);
                Assert.Equal(-15f, seasons.getTemperature());

                ParticleSystem snow = GameObject.Find("PrefabParticlesBlizzard(Clone)").GetComponent<ParticleSystem>();
                // Emission stays at zero until the first update feeds in the blizzard's intensity.
                Assert.Equal(0f, snow.emission.rateOverTime.constant);
                camera.setPosition(new Vector3(400f, 50f, 300f));
                disasters.update(10f);
                // The emitter is moved to a point 20 units in front of the camera, along its view
                // direction, so the snow follows the player's view.
                Assert.Equal(new Vector3(400f, 50f, 300f) + camera.getDirection() * 20f, snow.transform.position);
                Assert.Equal(5f, snow.emission.rateOverTime.constant, 3);
                // The game's speed reaches the snow: 8 at the highest speed, 0 while paused.
                game.run(2, "0 key Alpha4");
                Assert.Equal(8f, snow.main.simulationSpeed);
                game.run(2, "0 key Space");
                Assert.Equal(0f, snow.main.simulationSpeed);

                // After the blizzard clears, two season ticks bring the temperature only to -5,
                // not back to where it was before the blizzard.
                disasters.update(1000f);
                Assert.Contains("weather = Sunny", saved(TerrainManager.CurrentInstance));
                seasons.tick(1f);
                seasons.tick(1f);
                Assert.Equal(-5f, seasons.getTemperature());
            }
        }

        [Fact]
        public void AnActiveDisasterSurvivesASaveAndIsRebuiltOnLoad()
        {
            using (GameRunner game = new GameRunner())
            {
                game.newGame();
                SeasonManager.CurrentInstance.setTimeOfYear(0.8f);
                game.run(2);
                DisasterManager.CurrentInstance.tick(7000f);
                DisasterManager.CurrentInstance.update(10f);
                // Pausing stops the disaster state from moving between the snapshot and the
                // quicksave. That lets the loaded state be compared to it exactly.
                TimeManager.CurrentInstance.pause();
                string state = saved(DisasterManager.CurrentInstance);
                SavegameManager.Instance.requestQuickSave();
                game.runUntil(() => GameRunner.shows("Game saved"));

                GameManager.Instance.setState(new GameStateTitle());
                game.toTitle();
                game.loadFromTitle("quick1");
                DisasterManager disasters = DisasterManager.CurrentInstance;
                // The loaded manager must serialize to the same text. It must also rebuild the
                // disaster object, the terrain weather and the snow particles, none of which the
                // text alone shows.
                Assert.Equal(state, saved(disasters));
                Assert.IsType<DisasterBlizzard>(disasters.getCurrentDisaster());
                Assert.Contains("weather = Blizzard", saved(TerrainManager.CurrentInstance));
                Assert.NotNull(GameObject.Find("PrefabParticlesBlizzard(Clone)"));
                game.run(128);
                // 128 frames after loading, the blizzard's chill applies again and reaches -15.
                Assert.Equal(-15f, SeasonManager.CurrentInstance.getTemperature());
            }
        }
    }
}
