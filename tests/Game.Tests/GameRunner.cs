using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DawnOfMan;
using MeldeMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Starts the game the way the player does (GameManagerBehaviour in a fresh scene) and runs its
    /// frames with input, in a temporary user folder. Dispose it at the end of the test.
    /// </summary>
    internal sealed class GameRunner : IDisposable
    {
        public int Frame;
        private readonly TempHome mHome = new TempHome();

        public GameRunner()
        {
            EngineHost.reset();
            Debug.Silent = true;
            resetStatics();
            Program.start();
        }

        public void Dispose()
        {
            if (GameManager.Instance.getCurrentGameStateId() == "GameStateGame")
            {
                GameManager.Instance.setState(new GameStateTitle());
            }
            mHome.Dispose();
            Debug.Silent = false;
        }

        /// <summary>
        /// Forgets every singleton, the platform layer and a stored error, as a new process would.
        /// </summary>
        private static void resetStatics()
        {
            foreach (Type type in new[] { typeof(GuiManager), typeof(GameManager) }.Select(t => t.Assembly).SelectMany(a => a.GetTypes()))
            {
                Type baseType = type.BaseType;
                if (baseType != null && baseType.IsGenericType && !baseType.ContainsGenericParameters && baseType.GetGenericTypeDefinition() == typeof(Singleton<>))
                {
                    baseType.GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                }
            }
            PlatformTests.clearGameApi();
            ErrorTests.clearError();
        }

        /// <summary>
        /// Runs frames; each input line is "OFFSET key KeyCode", "OFFSET click X Y" and so on, the
        /// offset counted from the first of these frames.
        /// </summary>
        public void run(int frames, params string[] inputs)
        {
            List<string[]> lines = inputs.Select(i => i.Split(' ')).Select(p => { p[0] = (int.Parse(p[0]) + Frame).ToString(); return p; }).ToList();
            for (int end = Frame + frames; Frame < end; Frame++)
            {
                Program.runFrame(Frame, lines);
            }
        }

        public void runUntil(Func<bool> condition, int maxFrames = 20000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                run(1);
            }
            Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
        }

        /// <summary>
        /// Gives RandomGenerator.Instance a fixed seed, so what follows repeats.
        /// </summary>
        public static void seed(int seed)
        {
            typeof(Singleton<RandomGenerator>).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new RandomGenerator(seed));
        }

        public string state()
        {
            return GameManager.Instance.getCurrentGameStateId();
        }

        /// <summary>
        /// The text and tooltips drawn on the last frame.
        /// </summary>
        public static List<string> screen()
        {
            return GUI.Drawn.Select(r => r.Text + (string.IsNullOrEmpty(r.Tooltip) ? "" : " | " + r.Tooltip)).ToList();
        }

        public static bool shows(string text)
        {
            return GUI.Drawn.Any(r => r.Text.Contains(text) || (r.Tooltip != null && r.Tooltip.Contains(text)));
        }

        /// <summary>
        /// Clicks the centre of the button whose text or tooltip contains the text.
        /// </summary>
        public void click(string text)
        {
            GUI.DrawRecord button = GUI.Drawn.First(r => r.Kind == "button" && (r.Text.Contains(text) || (r.Tooltip != null && r.Tooltip.Contains(text))));
            run(2, "0 click " + (button.Rect.x + button.Rect.width / 2) + " " + (button.Rect.y + button.Rect.height / 2));
        }

        public void toTitle()
        {
            runUntil(() => state() == "GameStateTitle" && shows("New game"));
        }

        /// <summary>
        /// From the start to a running new game of the shipped scenario.
        /// </summary>
        public void newGame()
        {
            toTitle();
            click("New game");
            runUntil(() => state() == "GameStateGame" && GameGuiManager.CurrentInstance != null && !shows("Loading"));
        }
    }
}
