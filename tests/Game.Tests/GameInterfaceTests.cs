/*
 * Exercises the in-game panels through GameRunner. Each test starts a new game, feeds scripted
 * input to run (a frame index, then a key or mouse action) or clicks a text or tooltip, and then
 * reads GUI.Drawn, the records of what the last frame drew. labelOf and pressed find records by
 * tooltip, and the static import of GameRunner supplies spawn, all and setGender for putting
 * entities into the world. Every test owns its GameRunner and disposes it at the end.
 */
using System.Collections.Generic;
using System.Linq;
using DawnOfMan;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRunner;

namespace Game.Tests
{
    public class GameInterfaceTests
    {
        /// <summary>
        /// The text of the drawn label or button whose tooltip is the given one.
        /// </summary>
        private static string labelOf(string tooltip)
        {
            // Last returns the final record drawn with that tooltip, since one tooltip can sit on
            // several records; it throws when none matches.
            return GUI.Drawn.Last(r => r.Tooltip == tooltip).Text;
        }

        private static bool pressed(string tooltipStart)
        {
            // Single throws unless exactly one tooltip starts with the prefix, so callers must use
            // prefixes that pick out one button; "No alert" does not start with "Alert", so the
            // two don't clash.
            return GUI.Drawn.Single(r => r.Tooltip.StartsWith(tooltipStart)).Background == "ButtonActive";
        }

        [Fact]
        public void EachPanelOpensWithItsKeyShowsTheLiveFiguresAndClosesByKeyOrCloseButton()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                // F1 is pressed on the first of two frames, and the figures are read from what the
                // last frame drew.
                game.run(2, "0 key F1");
                Assert.Equal(new[] { "10", "30", "30", "2", "3" }, new[] { "Meat", "Wood", "Stone", "Spear", "Knife" }.Select(labelOf));
                spawn<Resource>("wood");
                game.run(1);
                // The Wood figure goes from 30 to 31 after one spawned wood, which shows the panel
                // reads stock each frame rather than once when it opens.
                Assert.Equal("31", labelOf("Wood"));

                // One panel at a time: the next key replaces it.
                game.run(2, "0 key F2");
                Assert.False(GameRunner.shows("Food and drink") && GameRunner.shows("Spear"));
                // A "-" shows that no limit is set for that good.
                Assert.True(GameRunner.shows("Meat limit: -") && GameRunner.shows("Sledge limit: -") && GameRunner.shows("Goat limit: -"));

                game.run(2, "0 key F3");
                Assert.Equal(new[] { "0", "0", "0" }, new[] { "Domestic animals", "Animals in shelter", "Animal capacity" }.Select(labelOf));
                // The stables count only once setBuilt is called; with them, the capacity label
                // reads 10.
                Structure stables = spawn<Structure>("stables");
                stables.setBuilt();
                Animal goat = spawn<Animal>("goat");
                setGender(goat, Gender.Female);
                goat.setAge(Age.Old);
                // This goat is neutral, so the domestic count rises to 1, not 2.
                spawn<Animal>("goat", Team.Neutral);
                game.run(1);
                Assert.Equal(new[] { "1", "0", "10" }, new[] { "Domestic animals", "Animals in shelter", "Animal capacity" }.Select(labelOf));
                // Total, females, young, adult, old, males, young, adult, old.
                Assert.Equal("1 1 - - 1 - - - -", string.Join(" ", GUI.Drawn.SkipWhile(r => r.Text != "Total").Where(r => r.Rect.x > 60 && r.Rect.x < 80).Select(r => r.Text)));

                game.run(2, "0 key F4");
                Assert.True(GameRunner.shows("Population: 5 / 10 (next: +3 knowledge)") && GameRunner.shows("Stables: 1 / 10 (next: +5 knowledge)"));

                game.run(2, "0 key F5");
                Assert.Equal("icon_milestone_locked", GUI.Drawn.Single(r => r.Text == "Settlers").Image);

                game.run(2, "0 key F6");
                Assert.True(GameRunner.shows("Alert level") && GameRunner.shows("Close all gates") && !GameRunner.shows("Settlers"));
                // A second F6 closes the panel it opened, rather than reopening it.
                game.run(2, "0 key F6");
                Assert.False(GameRunner.shows("Alert level"));
                game.click("Resources [F1]");
                // The frame run after the click draws the reopened panel, so its close button
                // exists when it is clicked.
                game.run(1);
                game.click("CloseWindow");
                Assert.False(GameRunner.shows("Food and drink"));
            }
        }

        [Fact]
        public void AlertButtonsActAsARadioGroupForTheAlertLevelAndGateButtonsOpenAndCloseAllGates()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                SettlementManager settlement = SettlementManager.CurrentInstance;
                game.run(2, "0 key F6");
                Assert.True(pressed("No alert") && !pressed("Alert"));
                // The pressed button stays pressed when clicked again.
                foreach (string button in new[] { "Alert:", "Alert:" })
                {
                    // The same button is clicked twice; the loop's asserts show the second click
                    // leaves the level at Alert instead of toggling it off.
                    game.click(button);
                    game.run(1);
                    Assert.Equal(AlertLevel.Alert, settlement.getAlertLevel());
                    Assert.True(pressed("Alert") && !pressed("No alert"));
                }
                game.click("No alert");
                game.run(1);
                Assert.Equal(AlertLevel.NoAlert, settlement.getAlertLevel());
                Assert.True(pressed("No alert") && !pressed("Alert"));

                game.click("Close all gates");
                // The gate buttons act on the click itself, with no frame run between click and
                // assert.
                Assert.False(settlement.areGatesOpen());
                game.click("Open all gates");
                Assert.True(settlement.areGatesOpen());
            }
        }

        [Fact]
        public void ALimitSelectorSetsTheLimitAndItsTooltipAndResidentsDoNotButcherWithMeatAtTheLimit()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                Limit meatLimit = LimitsManager.CurrentInstance.findLimit(EntityTypeManager.CurrentInstance.findById("meat"));
                game.run(2, "0 key F2");
                // "-", 250, 100, 50, 25, 10.
                for (int i = 0; i < 5; i++)
                {
                    // Five steps left from "-" pass 250, 100, 50 and 25 and end on 10.
                    game.click("<");
                }
                game.run(1);
                Assert.Equal(10, meatLimit.getValue());
                Assert.Equal(2, GUI.Drawn.Count(r => r.Tooltip == "Meat limit: 10"));
                // Two records carry the limit tooltip; the label right of x = 60 is the one that
                // shows the number.
                Assert.Equal("10", GUI.Drawn.First(r => r.Tooltip == "Meat limit: 10" && r.Kind == "label" && r.Rect.x > 60).Text);

                // The ten meat in stock are at the limit: no resident takes the butchering.
                Resident resident = all<Resident>()[0];
                // The knife gives the resident a butchering tool, so only the meat limit can keep
                // it from the task.
                resident.getSlotStorage().addItem(spawn<Resource>("knife"));
                Animal prey = spawn<Animal>("wild_goat", Team.Neutral);
                prey.kill(DeathType.Combat);
                resident.addButcherTask(prey);
                // The butcher task is read back by id 1.
                Task task = TaskManager.CurrentInstance.findById(1);
                // Idle once the starting goods are stored.
                game.run(1, "0 key Alpha4");
                game.runUntil(() => resident.isIdle(), 3000);
                // A manual tick runs task assignment now; with ten meat against a limit of 10,
                // nobody takes the task.
                TaskManager.CurrentInstance.tick(1f);
                Assert.Equal(0, task.getPerformers().Count);

                // One step right raises the limit to 25, so the same stock is under it and a
                // performer with a butchering tool takes the task.
                game.click(">");
                Assert.Equal("25", labelOf("Meat limit: 25"));
                game.runUntil(() => task.getPerformers().Count > 0, 2000);
                Assert.True(task.getPerformers()[0].hasTool(ResourceAttribute.Butchering, false));
            }
        }

        [Fact]
        public void MessagesShowAtTheBottomLeftCondensedUnderTheirLogAndATooltipOverAHoveredIcon()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                List<Resident> residents = all<Resident>();
                residents[0].kill(DeathType.OldAge);
                game.run(2);
                GUI.DrawRecord message = GUI.Drawn.Single(r => r.Text.Contains("died of old age"));
                Assert.Equal(residents[0].getName() + " died of old age", message.Text);
                // Bottom left means x under 20 and y over 650 in GUI coordinates.
                Assert.True(message.Rect.x < 20 && message.Rect.y > 650);
                residents[1].kill(DeathType.OldAge);
                game.run(2);
                // A second death of the same kind merges both messages into one line with a count.
                Assert.Equal("Humans died of old age (2)", GUI.Drawn.Single(r => r.Text.Contains("died of old age")).Text);

                GUI.DrawRecord icon = GUI.Drawn.First(r => r.Tooltip == "Domestic animals [F3]");
                // The toolbar icon's tooltip text is not drawn until the mouse is over it.
                Assert.DoesNotContain(GUI.Drawn, r => r.Text == "Domestic animals [F3]");
                // The script moves the mouse 5 pixels inside the icon's top-left corner on frame
                // 0.
                game.run(2, "0 mouse " + (icon.Rect.x + 5) + " " + (icon.Rect.y + 5));
                GUI.DrawRecord tooltip = GUI.Drawn.Single(r => r.Text == "Domestic animals [F3]");
                Assert.True(tooltip.Rect.y > icon.Rect.y);
            }
        }
    }
}
