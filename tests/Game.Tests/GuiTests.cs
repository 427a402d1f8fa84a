/*
 * Drives GuiManager directly, without a game, by setting Event.current and calling onGui the way
 * the engine host does: a Layout event, then a Repaint. Texts are read back from GUI.Drawn after
 * each pass. Both tests use the shared GuiManager.Instance, so each removes its panels at the end
 * so the next test starts clean.
 */
using System.Collections.Generic;
using System.Linq;
using MeldeMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GuiTests
    {
        private static void send(EventType type, Vector2 mousePosition)
        {
            // Each call replaces the current event with a new one that carries only the type and
            // the mouse position.
            Event.current = new Event { type = type, mousePosition = mousePosition };
            GuiManager.Instance.onGui();
        }

        /// <summary>
        /// One OnGUI pass as the host runs it without input; returns the texts drawn.
        /// </summary>
        private static List<string> repaint(Vector2 mousePosition = default(Vector2))
        {
            // Clearing first leaves only this pass's records in GUI.Drawn.
            GUI.clearDrawn();
            GUI.beginPass();
            // Layout runs before Repaint, as in Unity's immediate-mode GUI, so elements are placed
            // before they are drawn.
            send(EventType.Layout, mousePosition);
            send(EventType.Repaint, mousePosition);
            return GUI.Drawn.Select(record => record.Text).ToList();
        }

        private static Vector2 centreOf(GuiElement element)
        {
            // The centre is the top-left position plus half the size, e.g. position (10, 20) and
            // size (100, 40) give (60, 40).
            return element.getPosition() + element.getSize() * 0.5f;
        }

        [Fact]
        public void DrawsPanelsToastsAfterTheirDelayAndTooltips()
        {
            EngineHost.reset();
            GuiManager guiManager = GuiManager.Instance;
            guiManager.loadSkin("Gui");
            GuiGridLayout layout = new GuiGridLayout(-1);
            layout.add(new GuiLabel("Hello", GuiElementSize.Small));
            GuiLabel help = new GuiLabel("Help", GuiElementSize.Small);
            help.setTooltip("More help");
            layout.add(help);
            GuiPanel panel = guiManager.createPanel(layout, "Title");

            List<string> drawn = repaint();
            Assert.Contains("Title", drawn);
            Assert.Contains("Hello", drawn);

            // After 0.5 s the toast is still hidden, and after another 0.5 s (1.0 in all) it
            // shows, so 1.0 acts as its delay here.
            guiManager.showToast("Saved", 5.0f, 1.0f);
            guiManager.fixedUpdate(0.5f);
            repaint();
            Assert.DoesNotContain("Saved", repaint());
            guiManager.fixedUpdate(0.5f);
            // The Repaint that sees the delay over builds the toast panel; the next one draws it.
            repaint();
            Assert.Contains("Saved", repaint());

            Assert.DoesNotContain("More help", repaint());
            // The first hovered pass registers the hover; only the second draws the tooltip.
            repaint(centreOf(help));
            Assert.Contains("More help", repaint(centreOf(help)));

            // Leaves the shared manager without this test's toast, tooltip and panel.
            guiManager.fixedUpdate(5.0f);
            // The 5 s update above ends the toast, and this removes the panel, so neither is left
            // on the shared manager.
            guiManager.removePanel(panel);
            repaint();
        }

        [Fact]
        public void ModalPanelTakesInputAloneAndCloseButtonRemovesIt()
        {
            EngineHost.reset();
            GuiManager guiManager = GuiManager.Instance;
            guiManager.loadSkin("Gui");
            List<bool> toggles = new List<bool>();
            GuiToggle toggle = new GuiToggle(GuiElementSize.Medium, (tag, value) => toggles.Add(value));
            int selected = -1;
            GuiSelector selector = new GuiSelector(new[] { "1", "2", "3" }, 0, GuiElementSize.Small, GuiFlags.None,
                (guiSelector, tag, index) => selected = index);
            GuiGridLayout layout = new GuiGridLayout(1);
            layout.add(toggle);
            layout.add(selector);
            GuiPanel panel = guiManager.createPanel(layout, AlignmentFlags.Left);
            repaint();

            bool closed = false;
            GuiGridLayout modalLayout = new GuiGridLayout(1);
            modalLayout.add(new GuiLabel("Sure?", GuiElementSize.Small));
            GuiPanel modal = guiManager.createPanel(modalLayout, "Modal", AlignmentFlags.None, GuiPanelFlags.Modal | GuiPanelFlags.CloseButton);
            modal.setOnCloseCallback(() => closed = true);
            List<string> drawn = repaint();
            Assert.Contains("Sure?", drawn);
            // While the modal is up, the selector's "1" from the other panel is not drawn.
            Assert.DoesNotContain("1", drawn);

            send(EventType.MouseDown, centreOf(toggle));
            // A press on the toggle behind the modal is ignored.
            Assert.Empty(toggles);

            float iconSize = GuiConstants.getIconSize(GuiElementSize.Small);
            float titleMargin = GuiConstants.getMargin() * 2.0f;
            // The close button sits one doubled margin in from the top-right corner, so its centre
            // is x = width - 2·margin - icon/2 and y = 2·margin + icon/2 from the panel's
            // position.
            send(EventType.MouseDown, modal.getPosition() + new Vector2(modal.getSize().x - titleMargin - iconSize * 0.5f, titleMargin + iconSize * 0.5f));
            Assert.True(closed);
            Assert.DoesNotContain("Sure?", repaint());

            send(EventType.MouseDown, centreOf(toggle));
            send(EventType.MouseDown, centreOf(toggle));
            // With the modal gone, input reaches the toggle again, and each press flips it: on,
            // then off.
            Assert.Equal(new[] { true, false }, toggles);

            // The left arrow wraps from the first option to the last.
            send(EventType.MouseDown, selector.getPosition() + Vector2.one);
            Assert.Equal(2, selected);
            Assert.Contains("3", repaint());

            // Only the main panel remains; the modal was already removed by its close button.
            guiManager.removePanel(panel);
        }
    }
}
