/*
 * Stores files on the local disk under one per-product directory inside the user's Personal
 * folder, with each logical folder as a subdirectory. Every method does its work and invokes its
 * callback before returning, so isReady is always true and update has nothing to do. Only write
 * checks that a folder was registered; listing and loading accept any folder name.
 */
using System;
using System.IO;
using UnityEngine;

namespace MeldeMex
{
    public class FileHelperGeneric : FileHelper
    {
        private static readonly char Slash = Path.DirectorySeparatorChar;

        private readonly string mBasePath;

        /// <summary>
        /// Folder names that write accepts, compared by exact, case-sensitive string equality.
        /// </summary>
        private readonly string[] mRegisteredFolders;

        public FileHelperGeneric(string[] fileHelperFolders)
        {
            // Spaces in the product name become underscores before Util.lowerCaseToCamelCase is
            // applied; the result names the single directory that holds every folder.
            string title = Util.lowerCaseToCamelCase(Application.productName.Replace(" ", "_"));
            mBasePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Slash + title;
            Directory.CreateDirectory(mBasePath);

            mRegisteredFolders = fileHelperFolders;
        }

        public override bool isReady()
        {
            return true;
        }

        public override void update()
        {
        }

        public override void listFiles(string folder, ListFilesCallback callback)
        {
            // Stays null when the folder does not exist, so the callback receives null rather than
            // an empty array; an existing but empty folder yields an empty array.
            string[] files = null;

            folder = mBasePath + Slash + folder;

            if (Directory.Exists(folder)) {
                var dir = new DirectoryInfo(folder);
                var fileInfos = dir.GetFiles();
                // The newest file comes first, because compareByDate negates the DateTime
                // comparison; only names, not full paths, are passed on.
                Array.Sort(fileInfos, compareByDate);

                files = new string[fileInfos.Length];
                for (int i = 0; i < fileInfos.Length; ++i) {
                    files[i] = fileInfos[i].Name;
                }
            }

            callback.Invoke(files);

        }

        private int compareByDate(FileInfo a, FileInfo b)
        {
            return -a.LastWriteTime.CompareTo(b.LastWriteTime);
        }

        public override void load(string folder, string filename, LoadCallback callback)
        {
            string path = getPath(folder, filename);

            // A missing file yields Error with null data; a file that exists but cannot be read
            // throws out of this method instead of reaching the callback.
            var result = FileOpResult.Error;
            byte[] data = null;

            if (File.Exists(path)) {
                data = File.ReadAllBytes(path);
                result = FileOpResult.Success;
            }

            callback.Invoke(result, data);
        }

        public override string getPath(string folder, string filename)
        {
            return mBasePath + Slash + folder + Slash + filename;
        }

        public override void write(string folder, FileOp[] ops, WriteCallback callback)
        {
            // An unregistered folder throws here, before any directory is created and without
            // invoking the callback.
            checkFolderIsRegistered(folder);

            folder = mBasePath + Slash + folder;

            Directory.CreateDirectory(folder);

            bool success = true;
            string errorMessage = null;
            // Every op is attempted even after an earlier one fails; the result is Success only if
            // all succeed, and errorMessage holds the last failure's message. Example: with three
            // ops where the first and third fail, the result is Error with the third op's message.
            foreach (var op in ops) {
                bool opSuccess = false;
                string path = folder + Slash + op.Filename;
                if (op is FileOpSave) {
                    try {
                        var save = (FileOpSave)op;

                        // Writing to a .tmp sibling first leaves the old file untouched until the
                        // new bytes are fully written; the old file is then deleted and the temp
                        // file renamed into place.
                        string filenameTemp = path + ".tmp";

                        // Needed when Filename contains subdirectories, since only the folder
                        // itself was created above.
                        Directory.CreateDirectory(Path.GetDirectoryName(path));

                        File.WriteAllBytes(filenameTemp, save.Data);
                        File.Delete(path);
                        File.Move(filenameTemp, path);

                        opSuccess = true;
                    } catch (IOException e) {
                        errorMessage = e.Message;
                    } catch (UnauthorizedAccessException e) {
                        errorMessage = e.Message;
                    }
                } else if (op is FileOpDelete) {
                    try {
                        // File.Delete does not throw for an absent file, so deleting a missing
                        // file counts as success.
                        File.Delete(path);

                        opSuccess = true;
                    } catch (IOException e) {
                        errorMessage = e.Message;
                    } catch (UnauthorizedAccessException e) {
                        errorMessage = e.Message;
                    }
                } else {
                    // Ops earlier in the array have already been applied when this throws, and the
                    // callback is not invoked.
                    throw new Exception("Unhandled FileOp type");
                }

                success = success && opSuccess;
            }

            var result = success ? FileOpResult.Success : FileOpResult.Error;

            if (callback != null) {
                callback.Invoke(result, errorMessage);
            }
        }

        private void checkFolderIsRegistered(string folder)
        {
            foreach (string fileFolder in mRegisteredFolders) {
                if (fileFolder.Equals(folder)) {
                    return;
                }
            }

            throw new Exception("Folder '" + folder + "' has not been registered");
        }
    }
}
