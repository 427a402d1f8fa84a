/*
 * Runs the disk-backed helper with artificial latency: isReady stays false until asyncDelayMs
 * after construction, and listFiles, load and write (so save and delete as well) each start a
 * one-shot System.Threading.Timer that performs the inherited operation after the same delay.
 * Callbacks therefore run on a thread-pool thread rather than the caller's, and exceptions from
 * the inherited code, such as an unregistered folder in write, are raised there instead of to the
 * caller.
 */
using UnityEngine;
using System.Threading;

namespace MeldeMex {
    public class FileHelperGenericEmulateAsync : FileHelperGeneric
    {

        private int mDelay;
        private bool mIsInitialised;
        private Timer mInitTimer;

        public FileHelperGenericEmulateAsync(string[] registeredFolders, int asyncDelayMs = 1000):base(registeredFolders)
        {
            mDelay = asyncDelayMs;
            // A period of -1 fires once. The timer is kept, so it is not collected before it fires.
            mInitTimer = new Timer(obj => {
                mIsInitialised = true;
            }, null, mDelay, -1);
        }

        public override bool isReady() {
            return mIsInitialised;
        }

        public override void listFiles(string folder, ListFilesCallback callback) {

            new Timer(obj => {
                base.listFiles(folder, callback);
            }, null, mDelay, -1);
        }

        public override void load(string folder, string filename, LoadCallback callback) {
            new Timer(obj => {
                base.load(folder, filename, callback);
            }, null, mDelay, -1);
        }

        public override void write(string folder, FileOp[] ops, WriteCallback callback) {
            new Timer(obj => {
                base.write(folder, ops, callback);
            }, null, mDelay, -1);
        }
    }
}
