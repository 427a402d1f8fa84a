/*
 * Checks resident needs in a running game: thirst, hunger and morale, and the recovery each
 * triggers. start begins a new game at the highest speed and returns the residents, so needs are
 * set by hand and the game is run until a resident starts or stops recovering, with frame limits
 * as a timeout. After each recovery, the need is expected to rise by exactly one portion, within a
 * small window.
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
    public class NeedsTests
    {
        /// <summary>
        /// A new game at the highest speed; returns its residents.
        /// </summary>
        private static List<Resident> start(GameRunner game)
        {
            game.newGame();
            game.run(1, "0 key Alpha4");
            return all<Resident>();
        }

        [Fact]
        public void AThirstyResidentDrinksAtTheNearestBankOfTheLakeAndOneAboveItsThresholdDoesNot()
        {
            using (var game = new GameRunner())
            {
                List<Resident> residents = start(game);
                // 0.2 sends this resident to drink, while the 0.3 below keeps the other from
                // going.
                residents[0].getHydration().set(0.2f);
                // A whole drink would not fit.
                residents[1].getHydration().set(0.3f);
                // The bank's position is nullable; Value throws if the nearest bank has none.
                Vector3 bank = BankManager.CurrentInstance.findNearest(residents[0].getPosition()).getPosition().Value;
                NavigationNode node = EntityManager.CurrentInstance.getNavigationGraph().findNearestAnyNode(bank);
                // The node at the bank is dry but links to a water node, so the bank lies on the
                // shore.
                Assert.True(!node.hasAnyFlag(NodeFlags.Water) && node.getLinks().Exists(l => l.Node.hasAnyFlag(NodeFlags.Water)));

                game.runUntil(() => residents[0].isRecovering(), 2000);
                // The hydration when drinking starts is the base for the gain checked below.
                float hydration = residents[0].getHydration().getValue();
                Assert.True(MathUtil.flatDistance(residents[0].getPosition(), bank) <= 2f);
                Assert.False(residents[1].isRecovering());
                // The second resident stayed within 20 of the start location instead of walking to
                // the lake.
                Assert.True(MathUtil.flatDistance(residents[1].getPosition(), SettlementManager.CurrentInstance.getStartLocation()) < 20f);
                game.runUntil(() => !residents[0].isRecovering(), 1000);
                // A sliced tick (eight game seconds here) may decay it in the frame the drink ends.
                Assert.InRange(residents[0].getHydration().getValue(), hydration + GameplayConstants.HydrationRecoveryPerResource - 0.01f, hydration + GameplayConstants.HydrationRecoveryPerResource + 0.001f);
            }
        }

        [Fact]
        public void AHungryResidentFetchesMeatNobodyElseGoesForAndEatsIt()
        {
            using (var game = new GameRunner())
            {
                Resident resident = start(game)[0];
                game.run(2, "0 key F1");
                // The F1 panel shows the ten meat in stock before anyone eats.
                Assert.Equal("10", GUI.Drawn.Last(r => r.Tooltip == "Meat").Text);
                Resource taken = EntityManager.CurrentInstance.findNearestFreeResource(resident.getPosition(), EntityFlags.Food);
                // Marking the nearest free meat as targeted takes it out of the search, so the
                // hungry resident must fetch another.
                taken.addTargeter();
                resident.getNutrition().set(0.2f);
                game.runUntil(() => resident.isRecovering(), 2000);
                float nutrition = resident.getNutrition().getValue();
                // The targeted meat is still active and has no parent, so nobody picked it up.
                Assert.True(taken.isActive() && taken.getParent() == null);
                game.run(1);
                // Stock falls to 9 once the meal is taken.
                Assert.Equal("9", GUI.Drawn.Last(r => r.Tooltip == "Meat").Text);
                game.runUntil(() => !resident.isRecovering(), 1000);
                Assert.InRange(resident.getNutrition().getValue(), nutrition + GameplayConstants.NutritionRecoveryPerMeal - 0.01f, nutrition + GameplayConstants.NutritionRecoveryPerMeal + 0.001f);
            }
        }

        [Fact]
        public void AResidentWithANeedUnderHalfLosesNoMoraleWhileItRecoversAtTheTotem()
        {
            using (var game = new GameRunner())
            {
                Resident resident = start(game)[0];
                resident.getMorale().set(0.3f);
                resident.getHydration().set(0.45f);
                game.runUntil(() => resident.isRecovering(), 2000);
                // The limit is 64 × 60 frames, longer than the waits for start.
                game.runUntil(() => !resident.isRecovering(), 64 * 60);
                // Morale is full while hydration is still under 0.5, so the visit went on and gave
                // morale without being broken off.
                Assert.True(resident.getMorale().isMax() && resident.getHydration().getValue() < 0.5f);
            }
        }

        [Fact]
        public void AResidentLowInMoraleVisitsTheTotemAndNotAgainUntilItsCooldownHasRunOutEvenAcrossASave()
        {
            using (var game = new GameRunner())
            {
                Resident resident = start(game)[0];
                Structure totem = all<Structure>().Single(s => s.getStructureType().getId() == "totem");
                resident.getMorale().set(0.3f);
                game.runUntil(() => resident.isRecovering(), 2000);
                // The resident recovers within 3 units of the totem, so the visit is at the totem
                // itself.
                Assert.True(MathUtil.flatDistance(resident.getPosition(), totem.getPosition()) <= 3f);
                game.runUntil(() => !resident.isRecovering(), 64 * 60);
                Assert.True(resident.getMorale().isMax() && resident.hasMoraleCooldown(totem.getStructureType()));

                // On cooldown the totem draws nobody.
                resident.getMorale().set(0.3f);
                // 64 × 5 frames with morale at 0.3 and no visit started shows the cooldown blocks
                // it.
                game.run(64 * 5);
                Assert.False(resident.isRecovering());

                game.quickSave("quick1");
                game.click("Quit to the title screen");
                game.toTitle();
                game.loadFromTitle("quick1");
                game.run(1, "0 key Alpha4");
                // The old object belongs to the game that was torn down, so the resident is looked
                // up again by id in the loaded one.
                resident = (Resident)EntityManager.CurrentInstance.findEntity(resident.getId());
                StructureType totemType = type<StructureType>("totem");
                Assert.True(resident.hasMoraleCooldown(totemType));
                // Once the cooldown runs out, low morale sends the resident to the totem again.
                game.runUntil(() => !resident.hasMoraleCooldown(totemType), 64 * 60);
                resident.getMorale().set(0.3f);
                game.runUntil(() => resident.isRecovering(), 2000);
            }
        }
    }
}
