/*
 * Describes one step of a FileHelper.write batch: a file name relative to the target folder, plus
 * bytes for a save or nothing for a delete; write chooses the action by the op's runtime type.
 */
namespace MeldeMex
{
    public abstract class FileOp
    {
        public readonly string Filename;

        protected FileOp(string filename)
        {
            Filename = filename;
        }
    }

    public class FileOpSave : FileOp
    {
        public readonly byte[] Data;

        public FileOpSave(string filename, byte[] data) : base(filename)
        {
            Data = data;
        }
    }

    public class FileOpDelete : FileOp
    {
        public FileOpDelete(string filename) : base(filename)
        {
        }
    }
}
