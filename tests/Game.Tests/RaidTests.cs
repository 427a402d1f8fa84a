/*
 * Drives whole games through GameRunner to check the raid system. It covers when raids arrive and
 * how large they are for each era and population, how residents gather on alert and fight raiders,
 * and what a raider's death does to the kill count, morale and the victorious flag in saves. It
 * also checks how many unarmed hits empty a stat, how raiders deal with the palisade ring, and
 * what they keep when killed. Tests that need exact outcomes seed the random generator first. The
 * helpers below query live entities, place beings relative to the start location and rewrite raid
 * parameters mid-game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DawnOfMan;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRunner;

namespace Game.Tests
{
    public class RaidTests
    {
        private static List<T> alive<T>() where T : Entity
        {
            // Keeps every entity of type T that is not a being, and beings only while they are
            // alive, so dead raiders and residents drop out of the counts.
            return EntityManager.CurrentInstance.getEntities().OfType<T>().Where(e => !(e is Being being) || being.isAlive()).ToList();
        }

        /// <summary>
        /// A point on the ground at this offset from the start location.
        /// </summary>
        private static Vector3 at(float x, float z)
        {
            // The offset has no height; floorPosition puts the resulting point on the ground.
            return GameUtil.floorPosition(SettlementManager.CurrentInstance.getStartLocation() + new Vector3(x, 0f, z));
        }

        private static Raider spawnRaider(float x, float z)
        {
            // Spawns a human-typed Raider on the hostile team at the given offset, outside the
            // attack schedule.
            return EntityManager.CurrentInstance.spawn<Raider>(type<PhysicalEntityType>("human"), new EntityParameters(at(x, z), Team.Hostile));
        }

        private static void setRaid(Era era, int min, int max, int extraPerPopulation)
        {
            // Every time argument is half a game year (2400 s) except the last, a tenth of a year
            // (480 s), which matches the spread around each period that the first test allows.
            TimeValue years = new TimeValue(0.5f, TimeUnit.GameYear);
            AttackManager.CurrentInstance.setRaidParameters(era, years, new[] { new EntityTypeRef<PhysicalEntityType>(type<PhysicalEntityType>("human")) }, min, max, extraPerPopulation, years, years, new TimeValue(0.1f, TimeUnit.GameYear));
        }

        private static bool victorious(Resident resident)
        {
            // The flag is checked only as it appears in the resident's saved text.
            return saved(resident).Contains("victorious = true");
        }

        [Fact]
        public void ARaidComesAfterTheGracePeriodThenEachPeriodWithTheCurrentErasSize()
        {
            using (var game = new GameRunner())
            {
                GameRunner.seed(1);
                game.newGame();
                AttackManager attacks = AttackManager.CurrentInstance;
                // The scenario's SetRaider: grace and period half a year (2400 s) ± 480 s, 2 to 3 raiders.
                attacks.tick(2399);
                // With seed 1 the raid falls exactly at 2400 s, so one second earlier none have
                // spawned and the next second brings them.
                Assert.Empty(alive<Raider>());
                attacks.tick(1);
                List<Raider> raiders = alive<Raider>();
                Assert.InRange(raiders.Count, 2, 3);
                // Each raider spawns more than 240 units away from 512 on x or on z.
                Assert.All(raiders, r => Assert.True(Mathf.Abs(r.getPosition().x - 512) > 240 || Mathf.Abs(r.getPosition().z - 512) > 240));
                Assert.All(raiders, r => Assert.Equal(Team.Hostile, r.getTeam()));
                Assert.Equal("Raiders are coming", MessageLog.CurrentInstance.getMessages().Last().Text);

                // One more per 2 residents; a later era's raids wait for that era.
                setRaid(Era.Paleolithic, 1, 1, 2);
                setRaid(Era.Neolithic, 7, 7, 0);
                // 1919 s after the first raid is still before the earliest possible next raid at
                // 2400 − 480 = 1920 s, so the count must not change.
                attacks.tick(1919);
                Assert.Equal(raiders.Count, alive<Raider>().Count);
                // 1919 + 962 = 2881 s, one past the latest possible raid at 2400 + 480 = 2880 s,
                // so exactly one raid has come: 1 raider plus one per two residents, for example 1
                // + 7 / 2 = 4 with seven residents.
                attacks.tick(962);
                Assert.Equal(raiders.Count + 1 + EntityManager.CurrentInstance.getAliveResidentCount() / 2, alive<Raider>().Count);
                loadEra(Era.Neolithic);
                int count = alive<Raider>().Count;
                // After the era switch, the same 2881 s window must bring exactly the Neolithic
                // raid of seven.
                attacks.tick(2881);
                Assert.Equal(count + 7, alive<Raider>().Count);
            }
        }

        [Fact]
        public void OnAlertResidentsGatherThenRaidersApproachAndAttackAndResidentsFightBack()
        {
            using (var game = new GameRunner())
            {
                GameRunner.seed(2);
                game.newGame();
                // One resident is moved 40 units out, so the alert's gathering is visible: that
                // resident must walk back to within 11 units of the start.
                Resident away = alive<Resident>()[0];
                away.setPosition(at(40, 0));
                game.run(2, "0 key F6");
                game.click("Alert: people take up arms");
                Assert.Equal(AlertLevel.Alert, SettlementManager.CurrentInstance.getAlertLevel());
                game.run(1, "0 key Alpha4");
                game.runUntil(() => Vector3.Distance(away.getPosition(), at(0, 0)) <= 11, 400);

                // Ticking by the full 2400 s grace period forces a raid now. The wait ends only
                // when a resident and a raider have both dropped below full health, which shows
                // that both sides attack.
                AttackManager.CurrentInstance.tick(2400);
                game.runUntil(() => alive<Resident>().Any(r => r.getHealth().getValue() < 1) && alive<Raider>().Any(r => r.getHealth().getValue() < 1), 2000);
            }
        }

        [Fact]
        public void AFightToTheDeathPostsTheAttackersNameAndTheLastRaidersDeathMakesTheVictors()
        {
            using (var game = new GameRunner())
            {
                GameRunner.seed(3);
                game.newGame();
                List<Resident> residents = alive<Resident>();
                Resident victim = residents[0];
                // The victim is weakened to 0.1 health and placed next to the raider at 44. Two
                // residents stand about 3 units away as witnesses, and the rest are sent about 70
                // units off, out of range of the kill's effects.
                victim.setPosition(at(40, 0));
                victim.getHealth().set(0.1f);
                residents[1].setPosition(at(37, 2));
                residents[2].setPosition(at(37, -2));
                for (int i = 3; i < residents.Count; i++)
                {
                    residents[i].setPosition(at(40, -70));
                }
                // A shared morale of 0.5 lets the later checks tell which residents gained from
                // the raider's death.
                residents.ForEach(r => r.getMorale().set(0.5f));
                Raider raider = spawnRaider(44, 0);
                game.run(1, "0 key Alpha4");

                game.runUntil(() => victim.isDead(), 200);
                Assert.True(raider.isAlive());
                Assert.Contains(MessageLog.CurrentInstance.getMessages(), m => m.Text == victim.getName() + " was killed by " + raider.getName());
                float morale = residents[1].getMorale().getValue();

                game.runUntil(() => raider.isDead(), 400);
                Assert.Equal(1, KnowledgeManager.CurrentInstance.getKilledRaiderCount());
                // The nearby witness gains MoraleKillRecovery while the far resident keeps 0.5;
                // since this raider was the last alive, only the two nearby residents are saved as
                // victorious.
                Assert.Equal(morale + GameplayConstants.MoraleKillRecovery, residents[1].getMorale().getValue(), 0.01f);
                Assert.Equal(0.5f, residents[3].getMorale().getValue(), 0.01f);
                Assert.True(victorious(residents[1]) && victorious(residents[2]));
                Assert.False(victorious(residents[3]));
            }
        }

        [Fact]
        public void ARaidersDeathWhileOthersLiveLiftsMoraleWithin30()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                List<Resident> residents = alive<Resident>();
                // The raider spawns at the start location, so these two residents stand just
                // either side of 30 units from it: at 29 one gains morale, at 31 the other does
                // not.
                residents[0].setPosition(at(29, 0));
                residents[1].setPosition(at(31, 0));
                residents.ForEach(r => r.getMorale().set(0.5f));
                Raider raider = spawnRaider(0, 0);
                // A second raider far away keeps the raid going, so this death lifts morale
                // without ending the fight, and no one becomes victorious.
                spawnRaider(100, 0);

                raider.kill(DeathType.Combat, residents[0]);
                Assert.Equal(1, KnowledgeManager.CurrentInstance.getKilledRaiderCount());
                // 0.5 plus the 0.25 rise gives 0.75 for the resident within range.
                Assert.Equal(0.75f, residents[0].getMorale().getValue());
                Assert.Equal(0.5f, residents[1].getMorale().getValue());
                Assert.DoesNotContain(residents, r => victorious(r));
            }
        }

        [Fact]
        public void FiveUnarmedHitsEmptyAFullStat()
        {
            // Five offsets of the first attack damage, taken as a percentage, must bring a new
            // stat down to its minimum.
            Stat health = new Stat();
            for (int i = 0; i < 5; i++)
            {
                health.offset(-GameplayConstants.AttackDamages[0] / 100f);
            }
            Assert.True(health.isMin());
        }

        [Fact]
        public void ARaidMeetsThePalisadeRingAndAKilledRaiderKeepsItsSpearButNotItsSkins()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                Vector3 start = SettlementManager.CurrentInstance.getStartLocation();
                Func<PhysicalEntity, float> distance = e => Vector2.Distance(new Vector2(e.getPosition().x, e.getPosition().z), new Vector2(start.x, start.z));
                // Every wall and gate lies on one circle around the start: their distances differ
                // by at most 0.01, and every resident stands inside the smallest of them.
                List<Structure> ring = all<Structure>().FindAll(s => s.hasAnyFlag(EntityFlags.Wall | EntityFlags.Gate));
                Assert.InRange(ring.Max(distance) - ring.Min(distance), 0f, 0.01f);
                Assert.All(alive<Resident>(), r => Assert.True(distance(r) < ring.Min(distance)));

                SettlementManager.CurrentInstance.setGatesOpen(false);
                AttackManager.CurrentInstance.tick(2400);
                game.run(2);
                // The drawn message's rect gives the click target, and clicking the message must
                // bring the camera to within 50 units of the message's position.
                GUI.DrawRecord message = GUI.Drawn.First(r => r.Text == "Raiders are coming");
                game.run(2, "0 click " + (message.Rect.x + 10) + " " + (message.Rect.y + 10));
                Vector3 edge = MessageLog.CurrentInstance.getMessages().Last().Position.Value;
                game.runUntil(() => Vector3.Distance(GameCamera.CurrentInstance.getPosition(), edge) < 50, 200);

                // The raiders have come up to the gate from outside.
                Vector3 gate = ring.Single(s => s.hasAnyFlag(EntityFlags.Gate)).getPosition();
                // Raiders are placed 10 units outside the gate, along the line from the start
                // through the gate.
                alive<Raider>().ForEach(r => r.setPosition(GameUtil.floorPosition(gate + (gate - start).normalized * 10f)));
                game.run(1, "0 key Alpha4");
                // The test waits for a raider whose gate distance penalty is at least 25; then 100
                // one-second ticks on that raider must bring both the wall and the gate penalty
                // back to 0.
                game.runUntil(() => alive<Raider>().Any(r => r.getGateDistancePenalty() >= 25), 400);
                Raider raider = alive<Raider>().First(r => r.getGateDistancePenalty() >= 25);
                for (int i = 0; i < 100; i++)
                {
                    raider.tick(1f);
                }
                Assert.Equal(0f, raider.getWallDistancePenalty());
                Assert.Equal(0f, raider.getGateDistancePenalty());

                PhysicalEntity outfit = raider.findItem(EntityFlags.Clothing);
                Assert.Equal("skins_outfit", outfit.getEntityType().getId());
                // After a combat death the clothing item is destroyed, while the tool can still be
                // found on the body.
                raider.kill(DeathType.Combat);
                Assert.True(outfit.isDestroyed());
                Assert.Equal("spear", raider.findItem(EntityFlags.Tool).getEntityType().getId());
            }
        }
    }
}
