/*
 * Checks the save-file helpers against the real file system. TempHome points HOME and
 * Application.persistentDataPath at a throwaway folder, so each test starts with no saves and
 * leaves none behind. The synchronous helper is driven through save, listFiles, load and delete,
 * with each callback writing into a local that the asserts then read. The emulated-async helper is
 * checked by waiting on events that its callbacks set later, from another thread. EngineHost.reset
 * runs before TempHome is built, so the data path that TempHome records and later restores is the
 * reset one.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using MeldeMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Points the user's folder (HOME) and Application.persistentDataPath at a new temp folder;
    /// Dispose puts them back and deletes it.
    /// </summary>
    internal sealed class TempHome : IDisposable
    {
        /// <summary>
        /// A fresh GUID in "N" form (32 hex digits, no dashes) gives each instance its own folder,
        /// so runs never share saves.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "gametest_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so the old HOME and data path are
        /// captured before the constructor overwrites them.
        /// </summary>
        private readonly string mOldHome = Environment.GetEnvironmentVariable("HOME");
        private readonly string mOldData = Application.persistentDataPath;

        public TempHome()
        {
            // The user's folder of FileHelperGeneric is HOME/Documents, or empty if that is missing.
            Directory.CreateDirectory(Path.Combine(Root, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Root);
            Application.persistentDataPath = Root;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", mOldHome);
            Application.persistentDataPath = mOldData;
            // The recursive delete removes every save the test wrote, whatever subfolders the
            // helper made.
            Directory.Delete(Root, true);
        }
    }

    public class FileTests
    {
        private static byte[] bytes(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        [Fact]
        public void GenericHelperSavesListsNewestFirstLoadsAndDeletes()
        {
            EngineHost.reset();
            using (var home = new TempHome())
            {
                var helper = new FileHelperGeneric(new[] { "Saves" });
                string[] files = null;
                // With no save written yet, the helper reports null rather than an empty array.
                helper.listFiles("Saves", f => files = f);
                Assert.Null(files);

                // Starting at Error means the assert below passes only if the callback actually
                // ran and reported Success.
                FileOpResult result = FileOpResult.Error;
                helper.save("Saves", "old.sav", bytes("old"), (r, e) => result = r);
                Assert.Equal(FileOpResult.Success, result);
                // A null callback is accepted; the second save to new.sav replaces the first,
                // which the load below confirms.
                helper.save("Saves", "new.sav", bytes("first"), null);
                helper.save("Saves", "new.sav", bytes("second"), null);
                // The search covers all subfolders, so the test does not depend on where under
                // Root the helper puts "Saves".
                string oldPath = Directory.GetFiles(home.Root, "old.sav", SearchOption.AllDirectories)[0];
                // Backdating old.sav by an hour makes the newest-first order certain even when
                // both saves land in the same clock tick.
                File.SetLastWriteTime(oldPath, DateTime.Now.AddHours(-1));

                // The temporary file is gone once the save is done.
                helper.listFiles("Saves", f => files = f);
                Assert.Equal(new[] { "new.sav", "old.sav" }, files);

                byte[] data = null;
                helper.load("Saves", "new.sav", (r, d) => { result = r; data = d; });
                Assert.Equal(FileOpResult.Success, result);
                Assert.Equal("second", Encoding.UTF8.GetString(data));
                helper.load("Saves", "missing.sav", (r, d) => { result = r; data = d; });
                Assert.Equal(FileOpResult.Error, result);
                Assert.Null(data);

                helper.delete("Saves", "old.sav", (r, e) => result = r);
                // Deleting a file that does not exist still reports Success; result holds only
                // this last callback's value.
                helper.delete("Saves", "never.sav", (r, e) => result = r);
                Assert.Equal(FileOpResult.Success, result);
                helper.listFiles("Saves", f => files = f);
                Assert.Equal(new[] { "new.sav" }, files);

                Exception error = Assert.Throws<Exception>(() => helper.save("Other", "x.sav", bytes("x"), null));
                Assert.Contains("'Other' has not been registered", error.Message);
                // Two GetDirectoryName calls step from old.sav up to the parent of the Saves
                // folder; no "Other" folder there shows the throw came before anything was
                // created.
                Assert.Empty(Directory.GetDirectories(Path.GetDirectoryName(Path.GetDirectoryName(oldPath)), "Other"));
            }
        }

        [Fact]
        public void EmulateAsyncReportsOnATimerLater()
        {
            EngineHost.reset();
            using (var home = new TempHome())
            {
                var helper = new FileHelperGenericEmulateAsync(new[] { "Saves" }, 50);
                Assert.False(helper.isReady());

                var written = new ManualResetEventSlim();
                helper.save("Saves", "a.sav", bytes("a"), (r, e) => written.Set());
                Assert.False(written.IsSet);
                Assert.True(written.Wait(5000));

                var loaded = new ManualResetEventSlim();
                byte[] data = null;
                int thread = Environment.CurrentManagedThreadId;
                int callbackThread = thread;
                helper.load("Saves", "a.sav", (r, d) => { data = d; callbackThread = Environment.CurrentManagedThreadId; loaded.Set(); });
                Assert.Null(data);
                Assert.True(loaded.Wait(5000));
                Assert.Equal("a", Encoding.UTF8.GetString(data));
                Assert.NotEqual(thread, callbackThread);
                Assert.True(helper.isReady());
            }
        }
    }
}
