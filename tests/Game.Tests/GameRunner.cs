using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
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

        public static List<T> all<T>() where T : Entity
        {
            return EntityManager.CurrentInstance.getEntities().OfType<T>().ToList();
        }

        public static T type<T>(string id) where T : EntityType
        {
            return (T)EntityTypeManager.CurrentInstance.findById(id);
        }

        /// <summary>
        /// An entity of that type at the start location; Team.Count keeps the class's own team.
        /// </summary>
        public static T spawn<T>(string id, Team team = Team.Count) where T : PhysicalEntity, new()
        {
            return EntityManager.CurrentInstance.spawn<T>(type<EntityType>(id), new EntityParameters(SettlementManager.CurrentInstance.getStartLocation(), team));
        }

        /// <summary>
        /// Gives the being that gender, which the game only draws at random.
        /// </summary>
        public static void setGender(Being being, Gender gender)
        {
            object state = typeof(Being).GetField("mBeingSaveState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(being);
            state.GetType().GetField("Gender").SetValue(state, gender);
        }

        /// <summary>
        /// Puts the game in that era, as a save of it would.
        /// </summary>
        public static void loadEra(Era era)
        {
            KnowledgeManager knowledge = KnowledgeManager.CurrentInstance;
            Deserializer.deserializeData(Encoding.UTF8.GetBytes(saved(knowledge).Replace("era = " + knowledge.getEra(), "era = " + era)), "save", knowledge);
        }

        /// <summary>
        /// Clicks the middle of the entity where the camera shows it.
        /// </summary>
        public void clickOn(PhysicalEntity entity)
        {
            Vector3 point = GameCamera.CurrentInstance.getCameraComponent().WorldToScreenPoint(entity.getPosition() + Vector3.up * entity.getHeight() * 0.5f);
            run(2, "0 click " + (int)point.x + " " + (int)(Screen.height - point.y));
        }

        /// <summary>
        /// The objects as a save writes them.
        /// </summary>
        public static string saved(params object[] objects)
        {
            Serializer serializer = new Serializer();
            foreach (object item in objects)
            {
                serializer.serialize(item);
            }
            serializer.close();
            return Encoding.UTF8.GetString(serializer.getData());
        }

        /// <summary>
        /// Where FileHelperGeneric keeps the game's saves.
        /// </summary>
        public static string savePath(string name)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Game", "Saves", name);
        }

        public static string saveText(string name)
        {
            return Encoding.UTF8.GetString(Util.decompressData(File.ReadAllBytes(savePath(name))));
        }

        /// <summary>
        /// Saves quickly with F9, under the name given (quick1, quick2, ...).
        /// </summary>
        public void quickSave(string name)
        {
            run(2, "0 key F9");
            runUntil(() => shows("Game saved: " + name), 100);
        }

        /// <summary>
        /// From the title, loads the save listed under that entry.
        /// </summary>
        public void loadFromTitle(string entry)
        {
            click("Load game");
            click(entry);
            runUntil(() => state() == "GameStateGame" && !shows("Loading") || ErrorManager.hasErrorOcurred(), 400);
        }
    }
}
