// Stand-in for the Windows admin service (see Program.cs). It does the file work with the rights
// of the user who started it, and takes any access key.
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using pelretix.Utils.RecycleBin.TrashKeeperService;

namespace TrashKeeperService
{
    // One instance serves every call, so the listing begun by StartGetDirectoryFiles is kept
    // between GetDirectoryFileNext calls.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AdminService : ITrashKeeper
    {
        private IEnumerator<string> _files;

        // Here: makes the path, and for a directory all below it, writable by its owner.
        public void SetAccessRuleSystemFullControl(string path, string accessKey)
        {
            SetWritable(path);
            if(Directory.Exists(path))
            {
                foreach(var entry in Directory.EnumerateFileSystemEntries(path, "*", SearchOption.AllDirectories))
                {
                    SetWritable(entry);
                }
            }
        }

        public int GetDirectoryFilesCount(string dirPath)
        {
            return Directory.GetFiles(dirPath, "*", SearchOption.AllDirectories).Length;
        }

        public void StartGetDirectoryFiles(string path, string searchPattern, SearchOption searchOption, string accessKey)
        {
            _files = Directory.EnumerateFiles(path, searchPattern, searchOption).GetEnumerator();
        }

        // null at the end of the listing.
        public string GetDirectoryFileNext()
        {
            return (_files != null && _files.MoveNext()) ? _files.Current : null;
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
    }
}
