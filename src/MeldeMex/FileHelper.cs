/*
 * Defines the storage interface for per-folder files: listing, loading, path lookup and a batched
 * write that applies an array of FileOp entries, with results delivered through delegate callbacks
 * rather than return values. save and delete each wrap a single op in a one-element array and
 * route it through write, so an implementation only has to handle batches.
 */
using UnityEngine;

namespace MeldeMex
{
    public abstract class FileHelper
    {
        public delegate void ListFilesCallback(string[] files);

        public delegate void LoadCallback(FileOpResult result, byte[] data);

        public delegate void WriteCallback(FileOpResult result, string errorMessage);

        public abstract bool isReady();

        public abstract void update();

        public abstract void listFiles(string folder, ListFilesCallback callback);

        public void save(string folder, string filename, byte[] data, WriteCallback callback)
        {
            write(folder, new FileOp[1] { new FileOpSave(filename, data) }, callback);
        }

        public abstract void load(string folder, string filename, LoadCallback callback);

        /// <summary>
        /// Where the file of that folder is kept.
        /// </summary>
        public abstract string getPath(string folder, string filename);

        public void delete(string folder, string filename, WriteCallback callback)
        {
            write(folder, new FileOp[1] { new FileOpDelete(filename) }, callback);
        }

        public abstract void write(string folder, FileOp[] ops, WriteCallback callback);
    }
}
