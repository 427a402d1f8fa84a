/*
 * Drives whole games through GameRunner to check how beings behave: the starting residents,
 * pathfinding, migration, tools and needs, death and morale, births, the focus camera, and walking
 * around blocked nodes. Each test makes its own GameRunner in a using block, so the game is
 * disposed when the test ends. Tests then either run frames with scripted input strings or call
 * tick methods on entities directly, and they assert through the managers' CurrentInstance objects
 * and the all<T> and spawn<T> helpers. The private helpers count log messages, start a seeded
 * game, and read a being's private path.
 */
using System.Collections.Generic;
using System.Linq;
using DawnOfMan;
using MeldeMex;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRunner;

namespace Game.Tests
{
    public class BeingsTests
    {
        private static int posted(string text)
        {
            return MessageLog.CurrentInstance.getMessages().Where(m => m.Text == text).Sum(m => m.Count);
        }

        /// <summary>
        /// A new game at the highest speed, seeded.
        /// </summary>
        private static void start(GameRunner game)
        {
            game.newGame();
            GameRunner.seed(5);
            game.run(1, "0 key Alpha4");
        }

        [Fact]
        public void ANewGameStartsWithTheScenariosResidentsAtTheStartLocation()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                Vector3 start = SettlementManager.CurrentInstance.getStartLocation();
                List<Resident> residents = all<Resident>();
                Assert.Equal(5, residents.Count);
                Assert.All(residents, r => Assert.True(r.isAlive() && r.isActive() && MathUtil.flatDistance(r.getPosition(), start) < 10f && r.getGameObject().transform.position == r.getPosition()));
            }
        }

        private static NavigationPath pathOf(Being being)
        {
            // Reads the private field mPath by reflection. If that field is renamed, GetField
            // gives null and GetValue throws, so this test breaks with the field.
            return (NavigationPath)typeof(Being).GetField("mPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(being);
        }

        [Fact]
        public void BeingsAskingForPathsInOneFrameEachGetAFullShortPath()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                List<Resident> residents = all<Resident>();
                Vector3 start = SettlementManager.CurrentInstance.getStartLocation();
                Vector3[] targets = { start + new Vector3(300f, 0f, 40f), start + new Vector3(-40f, 0f, 300f), start + new Vector3(-300f, 0f, -200f) };
                for (int i = 0; i < targets.Length; i++)
                {
                    residents[i].moveTo(targets[i]);
                }
                AStar aStar = EntityManager.CurrentInstance.getAStar();
                while (aStar.isBusy())
                {
                    aStar.update();
                }
                for (int i = 0; i < targets.Length; i++)
                {
                    NavigationPath path = pathOf(residents[i]);
                    List<Vector3> positions = path.getPositions();
                    // The length counts the legs from the resident to the first node and from the
                    // last node to the target, plus every leg between nodes.
                    float length = MathUtil.flatDistance(residents[i].getPosition(), positions[0]) + MathUtil.flatDistance(positions[positions.Count - 1], targets[i]);
                    for (int p = 1; p < positions.Count; p++)
                    {
                        length += MathUtil.flatDistance(positions[p - 1], positions[p]);
                    }
                    Assert.Equal(NavigationPath.Status.Full, path.getStatus());
                    // The bound allows 20% over the straight line plus 64 units. For the first
                    // target, 300 east and 40 north, the straight line is about 302.7 units, so
                    // the path must stay under about 427 units, counting from the resident's
                    // actual position.
                    Assert.True(length < MathUtil.flatDistance(residents[i].getPosition(), targets[i]) * 1.2f + 64f);
                }
            }
        }

        [Fact]
        public void MigrantsComeByTheParametersWalkToTheSettlementAndBecomeResidentsInPlace()
        {
            using (var game = new GameRunner())
            {
                start(game);
                SettlementManager settlement = SettlementManager.CurrentInstance;
                int knowledge = KnowledgeManager.CurrentInstance.getKnowledgeAmount();
                // Five every 5 s while there are up to 5 residents, halved for each 5 more.
                settlement.setMigrationParameters(5, 5, new TimeValue(5, TimeUnit.Seconds), 5, 5);
                game.runUntil(() => all<Migrant>().Count > 0, 1000);
                settlement.setMigrationParameters(4, 4, new TimeValue(0, TimeUnit.Seconds), 5, 5);
                List<Migrant> migrants = all<Migrant>();
                Assert.Equal(5, migrants.Count);
                Migrant migrant = migrants[0];
                // Migrants appear more than 100 units from the settlement, so they have a real
                // walk ahead of them.
                Assert.True(MathUtil.flatDistance(migrant.getPosition(), settlement.getSettlementPositon()) > 100f);
                game.run(2);
                Assert.True(migrant.isMoving());

                // A migrant keeps its id when it turns into a resident. The wait therefore ends
                // when the entity under that id is no longer a Migrant, and the next line can cast
                // it to Resident.
                game.runUntil(() => !(EntityManager.CurrentInstance.findEntity(migrant.getId()) is Migrant), 3000);
                Resident resident = (Resident)EntityManager.CurrentInstance.findEntity(migrant.getId());
                Assert.Equal(migrant.getPosition(), resident.getPosition());
                Assert.Equal(migrant.getName(), resident.getName());
                Assert.Equal(Team.Neutral, migrant.getTeam());
                Assert.Equal(Team.Player, resident.getTeam());
                Assert.True(MathUtil.flatDistance(resident.getPosition(), settlement.getSettlementPositon()) <= 10f);

                game.runUntil(() => all<Migrant>().Count == 0, 3000);
                // Ten is the five starting residents plus the five migrants, so no further group
                // may arrive between the parameter change and this point.
                Assert.Equal(10, EntityManager.CurrentInstance.getAliveResidentCount());
                Assert.Equal(5, posted("A migrant has joined the settlement"));
                // Ten residents reach the first population step.
                Assert.Equal(knowledge + 3, KnowledgeManager.CurrentInstance.getKnowledgeAmount());

                // Ten residents halve the next group: two of four.
                settlement.setMigrationParameters(4, 4, new TimeValue(5, TimeUnit.Seconds), 5, 5);
                game.runUntil(() => all<Migrant>().Count > 0, 1000);
                Assert.Equal(2, all<Migrant>().Count);
            }
        }

        [Fact]
        public void EveryGrownUpTakesAToolWhileToolsLastAndNeedsDecayToAPressingNeed()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                List<Resident> residents = all<Resident>();
                // Five tools lie at the start for six grown-ups and a child, who needs none.
                residents[3].setAge(Age.Young);
                spawn<Resident>("human");
                spawn<Resident>("human");
                // Six grown-ups share five tools. Exactly five end up holding one, the child holds
                // none, and the shortage shows one "warning_tools" entry.
                game.run(64 * 10);
                Assert.Equal(5, all<Resident>().Count(r => r.containsAny(EntityFlags.Tool)));
                Assert.False(residents[3].containsAny(EntityFlags.Tool));
                Assert.Single(GUI.Drawn, d => d.Text == "warning_tools");

                Resident resident = residents[0];
                residents[1].setRecovering(true);
                float hydration = residents[1].getHydration().getValue();
                // Ticks are called directly with one second each, outside any frame. After 700
                // seconds no stat is at its minimum yet. After 1500 seconds hydration is at its
                // minimum and nutrition lies between 0.16 and 0.18.
                for (int second = 0; second < 1500; second++)
                {
                    resident.tick(1f);
                    residents[1].tick(1f);
                    if (second == 700)
                    {
                        Assert.False(resident.anyMinStats());
                    }
                }
                Assert.True(resident.getHydration().isMin() && resident.anyMinStats());
                Assert.InRange(resident.getNutrition().getValue(), 0.16f, 0.18f);
                // A recovering resident's needs don't decay.
                Assert.Equal(hydration, residents[1].getHydration().getValue());
            }
        }

        [Fact]
        public void ADeathIsAnnouncedAndLowersTheMoraleOfResidentsNearbyWithinBounds()
        {
            using (var game = new GameRunner())
            {
                start(game);
                List<Resident> residents = all<Resident>();
                Resident dying = residents[0], near = residents[1], far = residents[2], low = residents[3], old = residents[4];
                far.setPosition(dying.getPosition() + new Vector3(25f, 0f, 0f));
                // The residents' morale starts at 1, as far's unchanged value shows. A death costs
                // near 0.2, taking it to 0.8. Low would drop from 0.1 to -0.1 but is held at 0.
                // Far, 25 units away, is untouched.
                low.getMorale().set(0.1f);
                dying.getHydration().set(0f);
                dying.tick(300f);
                Assert.True(dying.isDead());
                Assert.Equal(1, posted(dying.getName() + " died of thirst"));
                Assert.Equal(0.8f, near.getMorale().getValue(), 3);
                Assert.Equal(1f, far.getMorale().getValue());
                Assert.Equal(0f, low.getMorale().getValue());
                // Adding 0.5 to 0.8 is capped at 1, which checks the upper bound.
                EntityManager.CurrentInstance.offsetResidentMorale(near.getPosition(), 20f, 0.5f);
                Assert.Equal(1f, near.getMorale().getValue());

                // Old age comes from 65 years, five a game year; adults of 50 are old.
                old.setAge(Age.Adult);
                for (int year = 0; year < 7; year++)
                {
                    old.yearTick();
                }
                Assert.Equal(Age.Old, old.getAge());
                Assert.True(old.isAlive());
                // This loop has no limit: it relies on old age killing the resident at some point.
                while (old.isAlive())
                {
                    old.yearTick();
                }
                Assert.Equal(1, posted(old.getName() + " died of old age"));

                // Above 50 residents old age dies silently; other deaths are still announced.
                HumanType human = (HumanType)EntityTypeManager.CurrentInstance.findById("human");
                // The 47 extra humans are spawned at far's position to raise the population past
                // the threshold for silent old-age deaths.
                for (int i = 0; i < 47; i++)
                {
                    EntityManager.CurrentInstance.spawn(human, new EntityParameters(far.getPosition()));
                }
                // Names repeat, so far may share old's: its death adds nothing.
                int announced = posted(far.getName() + " died of old age");
                far.kill(DeathType.OldAge);
                near.kill(DeathType.Starvation);
                // The count is compared with its value before the kill rather than with zero,
                // because an earlier death may already have posted the same text.
                Assert.Equal(announced, posted(far.getName() + " died of old age"));
                Assert.Equal(1, posted(near.getName() + " starved to death"));
            }
        }

        [Fact]
        public void AMotherDueToGiveBirthSheltersInAHutWhereHerChildIsBorn()
        {
            using (var game = new GameRunner())
            {
                start(game);
                SettlementManager settlement = SettlementManager.CurrentInstance;
                settlement.setGameplayFlags(GameplayFlags.NoMigration | GameplayFlags.NoTraders, null);
                List<Resident> residents = all<Resident>();
                // Every resident is made male and then only the mother is made female, so she
                // alone can become pregnant in the year tick that follows.
                residents.ForEach(r => setGender(r, Gender.Male));
                Resident mother = residents[0];
                setGender(mother, Gender.Female);

                // A year gives a woman one pregnancy on average: she conceives and is due at once.
                settlement.tick(GameplayConstants.YearTime, 1f);
                // All huts are destroyed after the year tick, so the mother has nowhere to shelter
                // while she is due.
                all<Structure>().Where(s => s.getEntityType().getId() == "hut").ToList().ForEach(EntityManager.CurrentInstance.destroyPhysicalEntity);
                Assert.True(settlement.isDueToGiveBirth(mother));
                Assert.False(settlement.isDueToGiveBirth(residents[1]));
                // Without a shelter she can't give birth.
                game.run(200);
                Assert.True(mother.isActive() && settlement.isDueToGiveBirth(mother));
                Assert.Equal(5, all<Resident>().Count);

                Structure hut = EntityManager.CurrentInstance.spawn<Structure>(EntityTypeManager.CurrentInstance.findById("hut"), new EntityParameters(mother.getPosition() + new Vector3(20f, 0f, 0f)));
                hut.setBuilt();
                // Once the hut is built she goes inactive inside it, and the hut becomes her
                // parent.
                game.runUntil(() => !mother.isActive(), 1000);
                Assert.Same(hut, mother.getParent());
                game.runUntil(() => all<Resident>().Count == 6, 200);
                Resident child = all<Resident>().Last();
                Assert.Equal(Age.Young, child.getAge());
                Assert.Equal(1, posted("A child has been born"));
                // After the birth she is active again and no longer due, and the hut has a free
                // human slot, which shows she has left it.
                Assert.True(mother.isActive() && !settlement.isDueToGiveBirth(mother));
                Assert.True(hut.getSlotStorage().anySpaceLeft(SlotType.Human));
            }
        }

        [Fact]
        public void ClickingABeingSelectsItAndTheFocusCameraOrbitsItUntilEscape()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                Resident resident = all<Resident>()[0];
                // Away from the others at the start, who could stand in front of it.
                resident.setPosition(GameUtil.floorPosition(resident.getPosition() + new Vector3(15f, 0f, 0f)));
                // Standing still, its rules paused, so the orbit keeps its distance.
                resident.setIdle(AnimationType.Count, 60f);
                game.clickOn(resident);
                Assert.Same(resident, Selection.CurrentInstance.getSelected());

                // Focus mode hides the "Resources [F1]" text, and pressing Escape brings it back.
                game.run(2, "0 key C");
                Assert.IsType<CameraModeFocusEntity>(GameCamera.CurrentInstance.getMode());
                Assert.False(GameRunner.shows("Resources [F1]"));
                Vector3 camera = GameCamera.CurrentInstance.getPosition();
                game.run(20, "0 key D", "1 key D", "2 key D");
                Assert.NotEqual(camera, GameCamera.CurrentInstance.getPosition());
                // Orbiting with D moves the camera but keeps its distance to the resident. The two
                // distances must agree when rounded to two decimal places.
                Assert.Equal(Vector3.Distance(camera, resident.getPosition()), Vector3.Distance(GameCamera.CurrentInstance.getPosition(), resident.getPosition()), 2);

                game.run(2, "0 key Escape");
                Assert.IsType<CameraModeInteractive>(GameCamera.CurrentInstance.getMode());
                Assert.True(GameRunner.shows("Resources [F1]"));
            }
        }

        [Fact]
        public void ABeingWalksAroundABlockedRegionOnAnAStarPath()
        {
            using (var game = new GameRunner())
            {
                start(game);
                Resident resident = all<Resident>()[0];
                // Its rules paused, it walks only where it is sent.
                resident.setIdle(AnimationType.Count, 1000f);
                Vector3 from = resident.getNearestActiveNode().getPosition();
                resident.setPosition(from);
                NavigationGraph graph = EntityManager.CurrentInstance.getNavigationGraph();
                // A wall of nodes 32 units east, from 48 south to 48 north (the nodes are 16 apart).
                for (int z = -48; z <= 48; z += 16)
                {
                    graph.findNearestAnyNode(from + new Vector3(32f, 0f, z)).setActive(false);
                }
                Vector3 target = from + new Vector3(64f, 0f, 0f);
                resident.moveTo(target);
                float detour = 0f;
                // The lambda records the largest north-south offset reached on the walk and stops
                // the run, with 2000 as its limit, once the resident stops moving.
                game.runUntil(() =>
                {
                    detour = Mathf.Max(detour, Mathf.Abs(resident.getPosition().z - from.z));
                    return !resident.isMoving();
                }, 2000);
                // A detour of at least 48 units means the path went around the end of the wall
                // instead of straight through it.
                Assert.True(detour >= 48f);
                Assert.True(MathUtil.flatDistance(resident.getPosition(), target) < 1f);
            }
        }
    }
}
