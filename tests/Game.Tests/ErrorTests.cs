/*
 * Tests for the crash screen drawn by ErrorManager. They read the GUI draw records that the test
 * engine host captures during a repaint. clearError resets the manager's static error state before
 * each test, because that state would otherwise persist from an earlier test in the same process.
 * The tests check that shader errors, warnings and certain set errors are ignored. Only the first
 * error that counts is kept. The full report includes version, platform and a stack trace, and a
 * short message screen offers only Quit.
 */
using System.Linq;
using System.Reflection;
using MeldeMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ErrorTests
    {
        /// <summary>
        /// ErrorManager keeps its first error for the life of the process; tests forget it.
        /// </summary>
        internal static void clearError()
        {
            foreach (string name in new[] { "mErrorString", "mStacktrace" })
            {
                // Both fields are private statics, so they are found by name through reflection
                // and set to null on no instance.
                typeof(ErrorManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        private static GUI.DrawRecord[] render()
        {
            // Earlier draw records are cleared and a Repaint event is installed, so render draws
            // and the returned records come from this call alone.
            GUI.clearDrawn();
            Event.current = new Event { type = EventType.Repaint };
            ErrorManager.render();
            return GUI.Drawn.ToArray();
        }

        [Fact]
        public void FirstUnignoredErrorDrawsTheCrashScreen()
        {
            EngineHost.reset();
            clearError();
            PlatformTests.clearGameApi();
            using (var home = new TempHome())
            {
                try
                {
                    new GameApiGeneric(new GameApiGeneric.ParamsGeneric(new string[0]));
                    ErrorManager.init("1.2.3");
                    Debug.LogError("Shader error in 'Water'");
                    Debug.LogWarning("Low memory");
                    // The error naming a shader and the warning leave no error recorded.
                    Assert.False(ErrorManager.hasErrorOcurred());

                    Debug.LogError("Boom");
                    Debug.LogError("Second");
                    GUI.DrawRecord[] drawn = render();
                    Assert.StartsWith("ERROR: Boom\n\nINFO:\n", drawn[0].Text);
                    Assert.Contains(" v1.2.3 Generic (", drawn[0].Text);
                    Assert.Contains("\n\nSTACK TRACE:\n", drawn[0].Text);
                    // "Second" comes after "Boom" and must not replace or join the first error.
                    Assert.DoesNotContain("Second", drawn[0].Text);
                    Assert.Contains(drawn, d => d.Kind == "button" && d.Text == "Mail us the crash");

                    // The click lands 50 px left of the screen centre and 15 px below 92.5% of its
                    // height. The test expects that point to fall on a button that quits the
                    // application.
                    Event.current = new Event { type = EventType.MouseDown, mousePosition = new Vector2(Screen.width * 0.5f - 50, Screen.height * 0.925f + 15) };
                    ErrorManager.render();
                    Assert.True(Application.isQuitRequested);
                }
                finally
                {
                    // The generic GameApi created above is cleared even if an assertion fails, so
                    // later tests do not inherit it.
                    PlatformTests.clearGameApi();
                }
            }
        }

        [Fact]
        public void SetErrorDrawsTheShortScreenUnlessIgnored()
        {
            EngineHost.reset();
            clearError();
            ErrorManager.setError("FMOD failed to start");
            // This message is ignored like the shader error, and nothing is drawn for it.
            Assert.False(ErrorManager.hasErrorOcurred());
            Assert.Empty(render());

            ErrorManager.setError("Disk full");
            GUI.DrawRecord[] drawn = render();
            Assert.Equal("ERROR: Disk full", drawn[0].Text);
            Assert.Equal(new[] { "Quit" }, drawn.Where(d => d.Kind == "button").Select(d => d.Text));
        }
    }
}
