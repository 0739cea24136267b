using System.Collections.Generic;
using System.IO;

namespace pelretix.Utils.RecycleBin.TrashKeeperService
{
    /// <summary>
    /// The admin service's file work, run in the calling process with its user's rights. TrashKeeper
    /// uses it when it is built without the admin service. Access keys are not checked here.
    /// </summary>
    public class TrashKeeperLocalService : ITrashKeeper
    {
        // StartGetDirectoryFiles で開始した列挙
        private IEnumerator<string> _files;

        /// <summary>
        /// Without the service's rights, this only makes the path, and for a directory all below
        /// it, writable.
        /// </summary>
        public void SetAccessRuleSystemFullControl(string path, string accessKey)
        {
            SetWritable(path);
            if (Directory.Exists(path))
            {
                foreach (var entry in Directory.EnumerateFileSystemEntries(path, "*", SearchOption.AllDirectories))
                {
                    SetWritable(entry);
                }
            }
        }

        public int GetDirectoryFilesCount(string dirPath)
        {
            return (Directory.GetFiles(dirPath, "*", SearchOption.AllDirectories).Length);
        }

        public void StartGetDirectoryFiles(string path, string searchPattern, SearchOption searchOption, string accessKey)
        {
            _files = Directory.EnumerateFiles(path, searchPattern, searchOption).GetEnumerator();
        }

        // null at the end of the listing.
        public string GetDirectoryFileNext()
        {
            return ((_files != null && _files.MoveNext()) ? _files.Current : null);
        }

        public void DeleteFile(string path, string accessKey)
        {
            File.Delete(path);
        }

        public void DeleteDirectory(string path, bool recursive, string accessKey)
        {
            Directory.Delete(path, recursive);
        }

        private static void SetWritable(string path)
        {
            File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
        }
    }   // TrashKeeperLocalService

}
