/*
 * Tests that drive a whole game through GameRunner to check how traders arrive, what they offer,
 * how trading and giving up end a visit, and how these survive a save and load, respond to clicks,
 * move the camera and pick an outfit. The helpers read live state from the CurrentInstance
 * managers, so they are only meaningful after newGame or a load. arrive builds the common starting
 * point for most tests, and playerGoods gives the before-and-after count used to check payment.
 * Each test owns its GameRunner inside a using block, so every game is disposed when the test
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DawnOfMan;
using MeldeMex;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRunner;

namespace Game.Tests
{
    public class TraderTests
    {
        /// <summary>
        /// Queries the entities on every call, so it includes followers as well as the main trader,
        /// and drops destroyed ones, unlike a list captured earlier.
        /// </summary>
        private static List<Trader> traders()
        {
            return EntityManager.CurrentInstance.getEntities().OfType<Trader>().ToList();
        }

        /// <summary>
        /// Spawns a trader directly at the settlement's start location without waiting for the
        /// trader period; tests read its offer right after the spawn.
        /// </summary>
        private static Trader spawnTrader()
        {
            return EntityManager.CurrentInstance.spawn<Trader>(type<HumanType>("human"), new EntityParameters(SettlementManager.CurrentInstance.getStartLocation()));
        }

        /// <summary>
        /// A new game at the highest speed whose first trader group comes at once and waits idle at
        /// the settlement; returns the main trader.
        /// </summary>
        private static Trader arrive(GameRunner game)
        {
            game.newGame();
            // Seeding after newGame keeps the group and its offer the same on every run.
            GameRunner.seed(1);
            game.run(1, "0 key Alpha4");
            // A five-second period brings the first group within the 2000 limit of the next wait.
            SettlementManager.CurrentInstance.setTraderPeriod(new TimeValue(5, TimeUnit.Seconds));
            game.runUntil(() => traders().Count > 0, 2000);
            SettlementManager.CurrentInstance.setTraderPeriod(new TimeValue(0, TimeUnit.Seconds));
            game.runUntil(() => traders().All(t => t.hasArrivedSettlement() && t.isIdle()), 5000);
            // A sliced update shows the trade sign.
            game.run(GameConstants.UpdateTimeSlicing);
            // The main trader is the one without a parent; Single fails if the group has no such
            // trader or more than one.
            return traders().Single(t => t.getParentTrader() == null);
        }

        private static int playerGoods()
        {
            // Counts Resource entities rather than their amounts, so price and units below are
            // compared as entity counts.
            return EntityManager.CurrentInstance.getEntities().OfType<Resource>().Count(r => r.getTeam() == Team.Player);
        }

        [Fact]
        public void TraderArrivesOnceWaitsAndAnyOfTheGroupOpensTheMainTradersPanel()
        {
            using (var game = new GameRunner())
            {
                Trader main = arrive(game);
                Trader follower = traders().First(t => t != main);
                // Single proves the whole group is announced once, with the message pointing at
                // the main trader.
                Assert.Single(MessageLog.CurrentInstance.getMessages(), m => m.Text == "A trader has arrived" && m.Target == main);
                Assert.Equal(WarningSign.Trade, main.getWarningSign());
                // Only the main trader carries the trade sign; the follower reports
                // WarningSign.Count.
                Assert.Equal(WarningSign.Count, follower.getWarningSign());
                Assert.False(GameRunner.shows("Commission"));

                // Selecting a follower opens the main trader's panel while the selection stays on
                // the follower; two frames let the GUI draw it.
                Selection.CurrentInstance.select(follower);
                game.run(2);
                Assert.Same(follower, Selection.CurrentInstance.getSelected());
                Assert.True(GameRunner.shows("Commission"));
                EntityAmounts products = main.getTradeProducts();
                // Both traders hand back the same object, so the group shares one offer.
                Assert.Same(products, follower.getTradeProducts());
                for (int i = 0; i < products.getCount(); i++)
                {
                    Assert.True(GameRunner.shows(products.getType(i).getName()));
                }
            }
        }

        [Fact]
        public void ProductsFollowTheEraTheStablesAndTheKnowledge()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                GameRunner.seed(2);
                ResourceType stone = type<ResourceType>("stone");
                ResourceType knife = type<ResourceType>("knife");
                TechType tech = type<TechType>("animal_domestication");
                AnimalType goat = type<AnimalType>("goat");
                // Each call spawns n new traders and keeps only their offers; the traders stay in
                // the world and pile up across calls.
                Func<int, List<EntityAmounts>> offers = n => Enumerable.Range(0, n).Select(i => spawnTrader().getTradeProducts()).ToList();

                foreach (EntityAmounts products in offers(20))
                {
                    // Stone is forced in the Paleolithic; tools wait for 10 produced, wool and linen for the Bronze Age.
                    Assert.True(products.getAmount(stone) > 0);
                    Assert.True(new[] { "knife", "spear", "wool_outfit", "linen_outfit", "goat" }.All(id => products.getAmount(EntityTypeManager.CurrentInstance.findById(id)) == 0));
                    // Only ResourceType entries count as units, so animals and the tech are left
                    // out of the 6 to 50 range.
                    int units = Enumerable.Range(0, products.getCount()).Where(i => products.getType(i) is ResourceType).Sum(i => products.getAmount(i));
                    Assert.InRange(units, 6, 50);
                }
                // Among 20 offers the tech, always at amount 1, appears in some but not all of
                // them.
                Assert.InRange(offers(20).Count(p => p.getAmount(tech) == 1), 1, 19);
                KnowledgeManager.CurrentInstance.setKnowledgeEnabled(false);
                Assert.All(offers(20), p => Assert.Equal(0, p.getAmount(tech)));

                // Ten produced knives reach the threshold of 10 that lets tools into later offers.
                for (int i = 0; i < 10; i++)
                {
                    KnowledgeManager.CurrentInstance.onResourceProduced(knife);
                }
                // With stables present and domestication unlocked, every offer carries between 1
                // and 5 goats.
                EntityManager.CurrentInstance.spawn(EntityTypeConstants.CurrentInstance.getStablesType(), new EntityParameters(Vector3.zero));
                EntityManager.CurrentInstance.unlockTech(tech);
                List<EntityAmounts> later = offers(20);
                Assert.Contains(later, p => p.getAmount(knife) > 0);
                Assert.All(later, p => Assert.InRange(p.getAmount(goat), 1, 5));
            }
        }

        [Fact]
        public void TradingPaysAndSendsTheGroupAwayWithItsAnimal()
        {
            using (var game = new GameRunner())
            {
                Trader main = arrive(game);
                List<Trader> group = traders();
                Animal animal = main.getAttached<Animal>();
                Assert.NotNull(animal);
                EntityAmounts products = main.getTradeProducts();
                int units = Enumerable.Range(0, products.getCount()).Where(i => products.getType(i) is ResourceType).Sum(i => products.getAmount(i));
                // The price covers every product, animals and tech included, raised by the
                // commission and rounded up; for a total of 20 and a commission of 0.25 it is 25
                // goods.
                int price = Mathf.CeilToInt(Enumerable.Range(0, products.getCount()).Sum(i => products.getAmount(i)) * (1f + main.getCommissionValue()));
                int goods = playerGoods();
                game.clickOn(main);
                game.click("Trade");
                // The player loses price goods and gains only the resource units, so with 25 paid
                // and 18 units received the count drops by 7.
                Assert.Equal(goods - price + units, playerGoods());
                Assert.False(GameRunner.shows("Commission"));
                // Trading ends the visit for the whole group, and the arrival message for the main
                // trader is removed.
                Assert.True(group.All(t => t.isDone()));
                Assert.DoesNotContain(MessageLog.CurrentInstance.getMessages(), m => m.Target == main);

                // group was captured before trading, so the destroyed traders are still checked
                // here although traders() no longer returns them.
                game.runUntil(() => group.All(t => t.isDestroyed()) && animal.isDestroyed(), 5000);
                Assert.Empty(traders());
            }
        }

        [Fact]
        public void AnOfferSavedWhileTheTraderWaitsLoadsTradesAndSavesAgain()
        {
            using (var game = new GameRunner())
            {
                // Quick-saves with F9, waits for the message naming the save, then leaves through
                // Escape and the title screen and loads that save; it leaves only after the
                // message shows.
                Action<string> saveAndLoad = name =>
                {
                    game.run(2, "0 key F9");
                    game.runUntil(() => GameRunner.shows("Game saved: " + name));
                    game.run(2, "0 key Escape");
                    game.toTitle();
                    game.loadFromTitle(name);
                };
                // The panel is open when the game is saved, so the save happens while the trader
                // waits.
                game.clickOn(arrive(game));
                string offer = saved(traders().Single(t => t.getParentTrader() == null).getTradeProducts());
                saveAndLoad("quick1");
                // The main trader is looked up again because the load replaces the entities held
                // before it.
                Trader main = traders().Single(t => t.getParentTrader() == null);
                game.clickOn(main);
                Assert.True(GameRunner.shows("Commission"));
                Assert.Equal(offer, saved(main.getTradeProducts()));
                game.click("Trade");
                Assert.True(main.isDone());
                // A second save after the trade checks that the finished state saves without
                // raising an error.
                saveAndLoad("quick2");
                Assert.False(ErrorManager.hasErrorOcurred());
            }
        }

        [Fact]
        public void ThePanelClosesWhenItsTraderGivesUpAndTheStockStays()
        {
            using (var game = new GameRunner())
            {
                Trader main = arrive(game);
                game.clickOn(main);
                int goods = playerGoods();
                // With the panel left open, the trader gives up on its own, the panel closes and
                // no goods change hands.
                game.runUntil(() => !GameRunner.shows("Commission"), 3000);
                Assert.True(main.isDone());
                Assert.Equal(goods, playerGoods());
                game.runUntil(() => main.isDestroyed(), 5000);
                Assert.Null(Selection.CurrentInstance.getSelected());
            }
        }

        [Fact]
        public void ThePanelClosesWhenItsTraderIsKilledAndNoTradeIsMade()
        {
            using (var game = new GameRunner())
            {
                Trader main = arrive(game);
                game.clickOn(main);
                // The Trade button's rectangle is taken before the kill because the panel stops
                // being drawn afterwards; the click lands on its centre.
                GUI.DrawRecord trade = GUI.Drawn.First(r => r.Kind == "button" && r.Tooltip == "Trade");
                main.thunderKill();
                game.run(2, "0 click " + (trade.Rect.x + trade.Rect.width / 2) + " " + (trade.Rect.y + trade.Rect.height / 2));
                Assert.False(GameRunner.shows("Commission"));
                // The click on the vanished button made no trade, so the visit is not marked done.
                Assert.False(main.isDone());
            }
        }

        [Fact]
        public void ATraderStandingAmongGoodsCanBeClicked()
        {
            using (var game = new GameRunner())
            {
                Trader main = arrive(game);
                // Three stones are placed 0.5, 1.0 and 1.5 units from the trader towards the
                // camera, so they sit in the line of sight of the click.
                Vector3 towardsCamera = (GameCamera.CurrentInstance.getPosition() - main.getPosition()).normalized;
                for (int i = 1; i <= 3; i++)
                {
                    EntityManager.CurrentInstance.spawn(type<ResourceType>("stone"), new EntityParameters(GameUtil.floorPosition(main.getPosition() + towardsCamera * i * 0.5f)));
                }
                game.clickOn(main);
                Assert.True(GameRunner.shows("Commission"));
            }
        }

        [Fact]
        public void TheArrivalMessageFocusesTheCameraOnTheTraderUntilItHasLeft()
        {
            using (var game = new GameRunner())
            {
                Trader main = arrive(game);
                Func<string> clickMessage = () =>
                {
                    // The label's rectangle is read on each call and clicked 10 pixels in from its
                    // top-left corner, following wherever it is drawn at that moment.
                    GUI.DrawRecord label = GUI.Drawn.First(r => r.Text == "A trader has arrived");
                    return "0 click " + (label.Rect.x + 10) + " " + (label.Rect.y + 10);
                };
                game.run(2, clickMessage());
                Assert.IsType<CameraModeFocusEntity>(GameCamera.CurrentInstance.getMode());
                // Clicking the message puts the camera into focus mode, 5 to 10 units from the
                // trader.
                Assert.InRange(Vector3.Distance(GameCamera.CurrentInstance.getPosition(), main.getPosition()), 5f, 10f);

                // Ticking 241 seconds passes the 240-second wait, so the trader leaves while its
                // message is still shown.
                main.tick(241f);
                game.runUntil(() => main.isDestroyed() && GameRunner.shows("A trader has arrived"), 5000);
                Assert.True(GameCamera.CurrentInstance.getMode().isInteractive());
                Vector3 camera = GameCamera.CurrentInstance.getPosition();
                // Once the trader is gone, clicking the remaining message leaves the camera
                // interactive and unmoved.
                game.run(2, clickMessage());
                Assert.True(GameCamera.CurrentInstance.getMode().isInteractive());
                Assert.Equal(camera, GameCamera.CurrentInstance.getPosition());
            }
        }

        [Fact]
        public void AnIdleTraderGivesUpAfter240Seconds()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                Trader trader = spawnTrader();
                game.runUntil(() => trader.hasArrivedSettlement() && trader.isIdle(), 100);
                // Ticks add up: 200 seconds is not enough, and 41 more makes 241, past the
                // 240-second limit.
                trader.tick(200f);
                Assert.False(trader.isDone());
                trader.tick(41f);
                Assert.True(trader.isDone());
                // Giving up leaves no message aimed at the trader.
                Assert.DoesNotContain(MessageLog.CurrentInstance.getMessages(), m => m.Target == trader);
                game.runUntil(() => trader.isDestroyed(), 100);
            }
        }

        [Fact]
        public void OutfitFollowsTheEraAndTheTemperature()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                Trader trader = spawnTrader();
                // Sets the temperature and reads back the model name, which carries the outfit.
                Func<float, string> outfit = temperature =>
                {
                    SeasonManager.CurrentInstance.setTemperature(temperature);
                    return trader.getModel().name;
                };
                // In the Paleolithic, 15 degrees is the boundary: 14.9 gives skins and 15 gives
                // leather.
                Assert.EndsWith("Skins", outfit(14.9f));
                Assert.EndsWith("Leather", outfit(15f));
                loadEra(Era.BronzeAge);
                // In the Bronze Age, cold gives wool and warm gives linen, and the colours come
                // from the human type's Bronze Age trader set.
                Assert.EndsWith("Wool", outfit(-5f));
                Assert.EndsWith("Linen", outfit(24f));
                Assert.Same(type<HumanType>("human").getOutfitColorSet(Era.BronzeAge).Trader, trader.getOutfitColors());
            }
        }
    }
}
