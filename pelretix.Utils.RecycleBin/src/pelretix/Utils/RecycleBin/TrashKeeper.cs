using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;

namespace pelretix.Utils.RecycleBin
{
    using TrashKeeperService;

    /// <summary>
    /// The worker reads the settings fields directly during a pass without the lock, so a change
    /// made while Processing is true can take effect partway through that pass.
    /// </summary>
    public class TrashKeeper : IDisposable
    {
        // アクセスキー
        private const string _AccessKey = "<ACCESS_KEY>";

        // 管理者サービスアクセスキー
        private const string _ServiceAccessKey = "<SERVICE_ACCESS_KEY>";

        // サポートしているファイルフォーマット
        private const string _SupportFormats = "NTFS";

        // 保存有効期間[日]
        private int _retentionPeriod;

        // ターゲットドライブ
        private List<string> _targetDrives;

        // キャッシュデータサイズ[byte]
        private int _owSize = 262144;

        // 上書きモード
        private TrashKeeperOverwriteMode _owMode;

        /// <summary>
        /// Pairs a selected drive with the bin folder that FindDriveBins computed for it; that
        /// folder may not exist.
        /// </summary>
        private class DriveBinInfo
        {
            public DriveInfo DriveInfo { get; set; }
            public string BinPath { get; set; }
        }   // DriveBinInfo
        /// <summary>
        /// Cleared and rebuilt by FindDriveBins at the start of every pass.
        /// </summary>
        private List<DriveBinInfo> _driveBins = new List<DriveBinInfo>();

        private class TrashObjectInfo
        {
            public string oName { get; set; }
            public string rPath { get; set; }
            public string iPath { get; set; }
            public string tPath { get; set; }
        }   // TrashObjectInfo
        /// <summary>
        /// FindTrashObjects fills this list with the orphans from ValidateTrash first and the
        /// expired shell items after them, and DeleteTrashObjects walks it in that order.
        /// </summary>
        private List<TrashObjectInfo> _trashObjs = new List<TrashObjectInfo>();

        // 中断イベント
        private ManualResetEvent _abortEvent = new ManualResetEvent(true);

        // 中断リクエスト
        private bool _abortRequest = false;
        /// <summary>
        /// Thrown by the abort checks to unwind to Do. DeleteTrashObjects and DeleteDirectory catch
        /// it, do their own cleanup and rethrow it.
        /// </summary>
        private class AbortRequestException : Exception { }

        // 処理中
        private bool _processing = false;

        // タイマー実行閾値
        private const int _TimerInterval = 15000;

        // TrashKeeper管理者サービス (without it, the same work runs in this process)
        ITrashKeeper _trashKeeperService = new TrashKeeperLocalService();

        // TrashKeeperコンストラクタ
        public TrashKeeper(bool useAdminService, string accessKey)
        {
            // The key is compared ignoring case, and a null or different key throws before any
            // service connection is made.
            if (accessKey == null || accessKey.ToLower() != _AccessKey.ToLower())
            {
                throw new ArgumentException("Invalid access key");
            }

            // Without the admin service, the file work runs in this process with the user's rights.
            if (useAdminService)
            {
                // TrashKeeper管理者サービス接続
                TrashKeeperClient client = new TrashKeeperClient();
                // A failure to open throws from the constructor, and the local service set at
                // field initialisation is replaced only after Open succeeds.
                client.Open();
                // From here on, every delete, count, enumeration and ACL call on the service goes
                // to the admin service through this client.
                _trashKeeperService = client;
            }
        }

        // IDisposable
        public void Dispose()
        {
            // Abort blocks until the worker signals _abortEvent, so it is called outside the lock:
            // the worker's handlers may take the lock meanwhile.
            Abort();

            lock (this)
            {
                // Only the admin-service client is closed; the in-process service is left as it
                // is.
                if (_trashKeeperService is TrashKeeperClient)
                {
                    // 切断
                    ((TrashKeeperClient)_trashKeeperService).Close();
                }

                _abortEvent.Close();
            }
        }

        // 処理中判定
        public bool Processing
        {
            get
            {
                lock (this)
                {
                    // Do sets this when it claims a pass and clears it at the end of its finally
                    // block. A thread created by Start does not count until Do has claimed the
                    // pass.
                    return (_processing);
                }
            }
        }

        // 保存有効期間
        public int RetentionPeriod
        {
            get
            {
                lock (this)
                {
                    return (_retentionPeriod);
                }
            }
            set
            {
                lock (this)
                {
                    // Counted in whole days. FindTrashObjects selects an item when its age in
                    // calendar days is at least this value.
                    _retentionPeriod = value;
                }
            }
        }

        // ターゲットドライブ
        public string TargetDrives
        {
            get
            {
                lock (this)
                {
                    // A null list, which means no drive filter, reads back as an empty string;
                    // otherwise the entries are joined with ';'.
                    return (_targetDrives == null ? string.Empty : string.Join(";", _targetDrives));
                }
            }
            set
            {
                lock (this)
                {
                    // For example, "C;D:" becomes ["C", "D:"]. A null or empty value removes the
                    // drive filter in FindDriveBins.
                    _targetDrives = (string.IsNullOrEmpty(value) ? null : value.Split(';').ToList());
                }
            }
        }

        // 上書きサイズ
        public int OverwriteSize
        {
            get
            {
                lock (this)
                {
                    return (_owSize);
                }
            }
            set
            {
                // Block size in bytes for the overwrite passes, 262144 by default. It must be
                // positive, because OverwriteData and OverwriteRandomData divide by it.
                lock (this)
                {
                    _owSize = value;
                }
            }
        }

        // 上書きモード
        public TrashKeeperOverwriteMode OverwriteMode
        {
            get
            {
                lock (this)
                {
                    return (_owMode);
                }
            }
            set
            {
                lock (this)
                {
                    // Treated as flags: each of Fill0x00, Fill0xFF and FillRandom that is set adds
                    // one pass in DeleteFile, run in that order.
                    _owMode = value;
                }
            }
        }

        // 開始スレッド
        public void Start()
        {
            lock (this)
            {
                // Every call starts a new thread. If a pass is already running, Do returns at once
                // and that thread ends.
                Thread thread = new Thread(() => { Do(); });
                thread.Start();
            }
        }   //  Start

        // 停止
        public void Abort()
        {
            lock (this)
            {
                // There is nothing to wait for when idle, and a second caller during the same pass
                // returns at once without waiting.
                if (!_processing || _abortRequest)
                {
                    return;
                }

                // The worker sees the flag at its next check in FindTrashObjects, DeleteFile or
                // the overwrite loops.
                _abortRequest = true;

            }   //  lock (this)

            // Waits outside the lock until the finally block in Do signals, which happens after
            // the Finished event has been raised.
            _abortEvent.WaitOne();

        }   //  Abort

        // 処理本体
        private void Do()
        {
            lock (this)
            {
                // A thread from a repeated Start call leaves here, so only one pass runs at a
                // time.
                if (_processing)
                {
                    return;
                }

                _processing = true;
                // The event is reset and the request cleared under the same lock that sets
                // _processing. Abort therefore only waits on a pass that has really begun, and
                // its request is kept.
                _abortEvent.Reset();
                _abortRequest = false;
            }

            try
            {
                // The order matters: FindTrashObjects filters shell items by _driveBins, and
                // DeleteTrashObjects works through the _trashObjs it built.
                FindDriveBins();

                FindTrashObjects();

                DeleteTrashObjects();
            }
            catch (AbortRequestException)
            {
            }
            catch (Exception e)
            {
                // Any other exception ends the pass and is written to the event log as a warning.
                // Finished is still raised afterwards.
                pelretix.Libs.Diagnostics.Log.WriteEntry("garrito", e.ToString(), System.Diagnostics.EventLogEntryType.Warning, 0);
            }
            finally
            {
                // Passes the request flag, so an Abort that arrives after the last check still
                // reports the pass as aborted.
                NotifyFinishedEvent(_abortRequest);

                _abortEvent.Set();
                _abortRequest = false;
                // _processing is cleared last, after the event is set, so a new pass can only
                // begin once this pass has raised its notifications.
                _processing = false;
            }

        }   // Do

        // 無効なゴミ箱の整理
        private void ValidateTrash()
        {
            List<string> validTPaths = new List<string>();
            List<string> invalidIPaths = new List<string>();
            List<string> validRPaths = new List<string>();
            int validRPathFiles = 0;

            foreach (var driveBin in _driveBins)
            {
                // A drive where this user has never recycled anything has no bin folder.
                if (!Directory.Exists(driveBin.BinPath))
                {
                    continue;
                }

                foreach (var path in Directory.EnumerateFiles(driveBin.BinPath, "!I*", SearchOption.TopDirectoryOnly))
                {
                    string rPath = Path.Combine(Path.GetDirectoryName(path), Path.GetFileName(path).Replace("!I", "$I"));
                    try
                    {
                        validTPaths.Add(path);
                        File.Move(path, rPath);
                    }
                    catch (Exception e)
                    {
                        NotifyErrorEvent(e);
                    }
                }   // foreach (var path in Directory.EnumerateFiles(driveBin.BinPath, "!I*", SearchOption.TopDirectoryOnly))

                foreach (var path in Directory.EnumerateFiles(driveBin.BinPath, "$I*", SearchOption.TopDirectoryOnly))
                {
                    string rPath = Path.Combine(Path.GetDirectoryName(path), Path.GetFileName(path).Replace("$I", "$R"));
                    // For $IAB12CD.txt this looks for $RAB12CD.txt as either a file or a folder.
                    // If neither exists, the info file has no data and is deleted.
                    if (!File.Exists(rPath) && !Directory.Exists(rPath))
                    {
                        try
                        {
                            invalidIPaths.Add(path);
                            File.Delete(path);
                        }
                        catch (Exception e)
                        {
                            NotifyErrorEvent(e);
                        }
                    }
                }   // foreach (var path in Directory.EnumerateFiles(driveBin.BinPath, "$I*", SearchOption.TopDirectoryOnly))

                foreach (var path in Directory.EnumerateFiles(driveBin.BinPath, "$R*", SearchOption.TopDirectoryOnly))
                {
                    string iPath = Path.Combine(Path.GetDirectoryName(path), Path.GetFileName(path).Replace("$R", "$I"));
                    if (!File.Exists(iPath))
                    {
                        // Access to the data is opened up before it is queued, so that the later
                        // delete is not refused by its ACL.
                        SetAccessRuleSystemFullControl(path, true);

                        ++ validRPathFiles;

                        var trashObj = new TrashObjectInfo();

                        trashObj.oName = null;
                        trashObj.rPath = path;
                        trashObj.iPath = null;
                        trashObj.tPath = null;

                        _trashObjs.Add(trashObj);

                        validRPaths.Add(path);
                    }
                }   // foreach (var path in Directory.EnumerateFiles(driveBin.BinPath, "$R*", SearchOption.TopDirectoryOnly))

                foreach (var path in Directory.EnumerateDirectories(driveBin.BinPath, "$R*", SearchOption.TopDirectoryOnly))
                {
                    string iPath = Path.Combine(Path.GetDirectoryName(path), Path.GetFileName(path).Replace("$R", "$I"));
                    if (!File.Exists(iPath))
                    {
                        SetAccessRuleSystemFullControl(path, true);

                        // An orphaned $R folder adds the number of files the service counts inside
                        // it.
                        validRPathFiles += _trashKeeperService.GetDirectoryFilesCount(path);

                        var trashObj = new TrashObjectInfo();

                        trashObj.oName = null;
                        trashObj.rPath = path;
                        trashObj.iPath = null;
                        trashObj.tPath = null;

                        _trashObjs.Add(trashObj);

                        validRPaths.Add(path);
                    }
                }   // foreach (var path in Directory.EnumerateDirectories(driveBin.BinPath, "$R*", SearchOption.TopDirectoryOnly))

            }   // foreach (var driveBin in _driveBins)

            // Raised once for all drives together. ValidRPathFiles counts files, while ValidRPaths
            // lists the queued entries.
            NotifyValidateEvent(validTPaths.ToArray(), validRPaths.ToArray(), invalidIPaths.ToArray(), validRPathFiles);

        }   // ValidateTrash

        // ドライブゴミ箱ディレクトリの検索
        private void FindDriveBins()
        {
            // Splitting "NTFS" on ';' gives a one-item list.
            var fmts = _SupportFormats.Split(';').ToList();

            _driveBins.Clear();

            DriveInfo[] di = DriveInfo.GetDrives();
            for (int i = 0; i < di.Length; ++i)
            {
                var drive = di[i];

                // With no drive list every drive passes. Otherwise both sides are upper-cased and
                // compared by prefix, so the entry "c" matches "C:\".
                if (_targetDrives == null || _targetDrives.Where(p => drive.Name.ToUpper().StartsWith(p.ToUpper())).Count() > 0)
                {
                    // DriveFormat is read only after the drive is known to be ready.
                    if (drive.IsReady && drive.DriveType == DriveType.Fixed)
                    {
                        foreach (var fmt in fmts.Where(p => p.ToUpper() == drive.DriveFormat.ToUpper()))
                        {
                            string binPath;

                            switch (fmt.ToUpper())
                            {
                                // The constant also serves as the case label. The bin is the
                                // per-user folder named by the current user's SID string under the
                                // root's $RECYCLE.BIN folder.
                                case _SupportFormats:
                                    binPath = Path.Combine(drive.Name, "$RECYCLE.BIN", WindowsIdentity.GetCurrent().User.ToString());
                                    break;
                                case "FAT32":
                                    binPath = Path.Combine(drive.Name, "$RECYCLE.BIN");
                                    break;
                                default:
                                    // Inside a switch, continue moves the enclosing foreach on to
                                    // the next format.
                                    continue;
                            }

                            _driveBins.Add(new DriveBinInfo { DriveInfo = drive, BinPath = binPath });

                        }   //  foreach (var fmt in fmts)

                    }   // if (drive.IsReady && drive.DriveType == DriveType.Fixed)

                }   // if (_targetDrives == null || _targetDrives.Where(p=> drive.Name.ToUpper().StartsWith(p.ToUpper())).Count() > 0)

            }   // for (int i = 0; i < di.Length; ++i)

            // Started is raised even when no drive qualified, in which case TargetDrives is an
            // empty list.
            NotifyStartedEvent(_driveBins);

        }   // FindDriveBins

        // ゴミ箱から保存日数超過オブジェクトの検索
        private void FindTrashObjects()
        {
            // Cleared before ValidateTrash runs, so the orphan entries it adds come first in the
            // list.
            _trashObjs.Clear();

            ValidateTrash();

            // Shell.Application is created late-bound from its ProgID, and NameSpace is invoked by
            // name with its result cast to the Folder interface.
            Type shellApplicationType = Type.GetTypeFromProgID("Shell.Application");
            object shellApplication = Activator.CreateInstance(shellApplicationType);
            var folder = (Shell32.Folder)shellApplicationType.InvokeMember("NameSpace", BindingFlags.InvokeMethod, null, shellApplication, new object[] { 10 });

            int totalFiles = 0;

            foreach (Shell32.FolderItem folderItem in folder.Items())
            {
                // Abort is honoured between items. The exception leaves _trashObjs partly filled,
                // and DeleteTrashObjects does not run in that pass.
                if (_abortRequest)
                {
                    throw (new AbortRequestException());
                }

                var rPath = folderItem.Path;
                // Only items whose path root, such as "C:\", equals a selected drive's Name,
                // ignoring case, are considered.
                if (_driveBins.Where(p => p.DriveInfo.Name.ToUpper() == Path.GetPathRoot(rPath).ToUpper()).Count() > 0)
                {
                    var oName = folderItem.Name;
                    var oPath = Path.Combine(folder.GetDetailsOf(folderItem, 1), oName);
                    // Detail column 2 is parsed as the deletion date after left-to-right and
                    // right-to-left marks are stripped. If parsing fails, the exception leaves the
                    // loop and Do ends the pass.
                    var dDeleted = DateTime.Parse(folder.GetDetailsOf(folderItem, 2).Replace("\u200E", "").Replace("\u200F", ""));
                    var dNow = DateTime.Now;
                    // Only calendar dates are compared, so an item deleted at 23:50 yesterday is 1
                    // day old at 00:10 today. With RetentionPeriod 30, an item deleted on the 1st
                    // qualifies from the 31st; with the default 0, every listed item qualifies.
                    var span = new DateTime(dNow.Year, dNow.Month, dNow.Day) - new DateTime(dDeleted.Year, dDeleted.Month, dDeleted.Day);
                    if (span.Days >= _retentionPeriod)
                    {
                        // For example, $RAB12CD.txt gives $IAB12CD.txt and !IAB12CD.txt in the
                        // same folder.
                        var iPath = Path.Combine(Path.GetDirectoryName(rPath), Path.GetFileName(rPath).Replace("$R", "$I"));
                        var tPath = Path.Combine(Path.GetDirectoryName(rPath), Path.GetFileName(rPath).Replace("$R", "!I"));

                        var trashObj = new TrashObjectInfo();

                        trashObj.oName = oName;
                        trashObj.rPath = rPath;
                        trashObj.iPath = iPath;
                        trashObj.tPath = tPath;

                        _trashObjs.Add(trashObj);

                        SetAccessRuleSystemFullControl(rPath, true);

                        // A folder counts the files the service finds inside it, and a file counts
                        // as one. The total covers only these expired items; the orphans go out in
                        // the Validate event instead.
                        if (Directory.Exists(rPath))
                        {
                            totalFiles += _trashKeeperService.GetDirectoryFilesCount(rPath);
                        }
                        else
                        {
                            ++totalFiles;
                        }   //  if (Directory.Exists(rPath))
                    }
                }   //  if (_driveBins.Where(p => p.DriveInfo.Name.ToUpper() == Path.GetPathRoot(rPath).ToUpper()).Count() > 0)
            }   //  foreach (Shell32.FolderItem folderItem in folder.Items())

            NotifyPreparedEvent(_retentionPeriod, totalFiles);
        }   // FindTrashObjects

        // ゴミ箱から保存日数超過オブジェクトを削除
        private void DeleteTrashObjects()
        {
            foreach (var trashObj in _trashObjs)
            {
                try
                {
                    try
                    {
                        // 一時情報ファイル作成（削除意思表明）
                        if (!string.IsNullOrEmpty(trashObj.iPath))
                        {
                            // If this rename fails, the entry is reported and skipped untouched.
                            File.Move(trashObj.iPath, trashObj.tPath);
                        }
                    }
                    catch (Exception e)
                    {
                        NotifyErrorEvent(e);
                        continue;
                    }

                    // 削除
                    if (File.Exists(trashObj.rPath))
                    {
                        bool overwrite = CheckOverwrite(trashObj.rPath, false);

                        // ファイルの場合
                        DeleteFile(trashObj.rPath, overwrite);

                        // 一時情報ファイルの削除
                        DeleteFile(trashObj.tPath, overwrite);

                        // 通知
                        NotifyDeletedEvent(trashObj.oName, trashObj.rPath);

                    }
                    else if (Directory.Exists(trashObj.rPath))
                    {
                        // ディレクトリの場合
                        DeleteDirectory(trashObj.rPath);

                        // 一時情報ファイルの削除
                        DeleteFile(trashObj.tPath, CheckOverwrite(trashObj.rPath, true));
                    }

                }   //  try { } 
                catch (AbortRequestException e)
                {
                    // 再構成
                    if (File.Exists(trashObj.tPath))
                    {
                        File.Move(trashObj.tPath, trashObj.iPath);
                    }

                    throw (e);
                }
                catch (Exception e)
                {
                    // 再構成
                    if (File.Exists(trashObj.tPath))
                    {
                        File.Move(trashObj.tPath, trashObj.iPath);
                    }

                    NotifyErrorEvent(e);
                }

            }   //  foreach (var trashObj in _trashObjs)

        }   // DeleteTrashObjects

        // ディレクトリ削除
        private void DeleteDirectory(string path)
        {
            // The service holds the enumeration state, so StartGetDirectoryFiles must come first.
            // GetDirectoryFileNext is then called until it returns null or empty.
            _trashKeeperService.StartGetDirectoryFiles(path, "*", SearchOption.AllDirectories, _ServiceAccessKey);

            for (; ; )
            {
                var file = _trashKeeperService.GetDirectoryFileNext();
                if (string.IsNullOrEmpty(file))
                {
                    break;
                }

                try
                {
                    // Each file goes through DeleteFile, so the abort check and the overwrite
                    // passes apply per file. Deleted is raised with the bare file name.
                    DeleteFile(file, CheckOverwrite(file, false));

                    // 通知
                    NotifyDeletedEvent(Path.GetFileName(file), file);

                }
                catch (AbortRequestException e)
                {
                    // An abort stops the whole walk, while any other failure for a file is
                    // reported and the walk continues.
                    throw (e);
                }
                catch (Exception e)
                {
                    NotifyErrorEvent(e);
                }
            }   // for (; ; )

            // The folder tree is removed only when the service counts no files left. Otherwise the
            // thrown exception sends DeleteTrashObjects into its restore path.
            if (_trashKeeperService.GetDirectoryFilesCount(path) == 0)
            {
                _trashKeeperService.DeleteDirectory(path, true, _ServiceAccessKey);
            }
            else
            {
                throw new Exception(string.Format("Failed to delete one or more files in the directory.[{0}]", path));
            }

        }   // DeleteDirectory

        // ファイル削除
        private void DeleteFile(string path, bool overwrite)
        {
            // Checked before any overwrite or delete of this file.
            if (_abortRequest)
            {
                throw (new AbortRequestException());
            }

            // ファイルコンテンツを上書きする
            if (overwrite)
            {
                // With several flags set, the file is written once per flag, with zeros, then
                // 0xFF, then random bytes, before it is deleted.
                if ((_owMode & TrashKeeperOverwriteMode.Fill0x00) != 0)
                {
                    OverwriteData(path, 0x00);
                }
                if ((_owMode & TrashKeeperOverwriteMode.Fill0xFF) != 0)
                {
                    OverwriteData(path, 0xFF);
                }
                if ((_owMode & TrashKeeperOverwriteMode.FillRandom) != 0)
                {
                    OverwriteRandomData(path);
                }

            }   //  if (overwrite)

            // ファイルを削除
            _trashKeeperService.DeleteFile(path, _ServiceAccessKey);

        }   // DeleteFile

        // 指定した値で上書き
        void OverwriteData(string path, byte val)
        {
            FileInfo fi = new FileInfo(path);

            // Ceiling division: with the default 262144-byte block, a 600000-byte file gives
            // (600000 + 262143) / 262144 = 3 blocks. An empty file gives 0 and is never opened.
            long blockCount = (fi.Length + _owSize - 1) / _owSize;

            // One buffer of the fill byte is reused for every block, and each write is the full
            // _owSize length.
            byte[] data = Enumerable.Repeat(val, _owSize).ToArray();

            if (blockCount > 0)
            {
                // FileShare.None keeps other handles off the file while it is written, and blocks
                // are written one after another from offset 0.
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None))
                {
                    for (int i = 0; i < blockCount; ++i)
                    {
                        if (_abortRequest)
                        {
                            throw (new AbortRequestException());
                        }

                        fs.Write(data, 0, _owSize);

                        // WrittenSize is cumulative and computed as a long, so a large block count
                        // cannot overflow int. Name is null in these progress events.
                        NotifyOverwriteProgressEvent(null, path, fi.Length, (long)_owSize * (i + 1));
                    }
                }
            }

        }   // OverwriteData

        // 乱数値で上書き
        void OverwriteRandomData(string path)
        {
            FileInfo fi = new FileInfo(path);

            // Uses the same ceiling block count as OverwriteData.
            long blockCount = (fi.Length + _owSize - 1) / _owSize;

            byte[] data = new byte[_owSize];

            var dev = new RNGCryptoServiceProvider();

            if (blockCount > 0)
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None))
                {
                    for (int i = 0; i < blockCount; ++i)
                    {
                        if (_abortRequest)
                        {
                            throw (new AbortRequestException());
                        }

                        // The same buffer is refilled from the cryptographic generator before each
                        // block, so every block gets fresh random bytes.
                        dev.GetBytes(data);

                        fs.Write(data, 0, _owSize);

                        NotifyOverwriteProgressEvent(null, path, fi.Length, (long)_owSize * (i + 1));
                    }
                }
            }

        }   // OverwriteRandomData

        // 上書きチェック
        private bool CheckOverwrite(string path, bool directory)
        {
            return (false);
        }   // CheckOverwrite

        // アクセス権を変更
        private void SetAccessRuleSystemFullControl(string path, bool recursive)
        {
            // For a file, a FullControl deny for Everyone is removed, FullControl is granted to
            // LocalSystem and the current user, and the ACL is written back. If this process is
            // refused, the service makes the change using the service key.
            if (File.Exists(path))
            {
                try
                {
                    FileInfo fi = new FileInfo(path);

                    FileSecurity fs = fi.GetAccessControl();
                    FileSystemAccessRule stopRule = new FileSystemAccessRule("Everyone", FileSystemRights.FullControl, AccessControlType.Deny);
                    fs.RemoveAccessRule(stopRule);
                    AddFullControlRules(fs);
                    fi.SetAccessControl(fs);
                }
                catch (UnauthorizedAccessException)
                {
                    _trashKeeperService.SetAccessRuleSystemFullControl(path, _ServiceAccessKey);
                }

            }
            else if (Directory.Exists(path))
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(path);

                    DirectorySecurity ds = di.GetAccessControl();
                    // A folder's ACL is changed in process only when its owner is the current
                    // user. Otherwise it is left as it is, unless reading it throws
                    // UnauthorizedAccessException and the service is asked instead.
                    if (ds.GetOwner(typeof(NTAccount)) == new NTAccount(WindowsIdentity.GetCurrent().Name))
                    {
                        FileSystemAccessRule stopRule = new FileSystemAccessRule("Everyone", FileSystemRights.FullControl, AccessControlType.Deny);
                        ds.RemoveAccessRule(stopRule);
                        AddFullControlRules(ds);
                        di.SetAccessControl(ds);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    _trashKeeperService.SetAccessRuleSystemFullControl(path, _ServiceAccessKey);
                }

                // The recursion reaches the children whether or not the folder's own ACL changed,
                // and each child takes the file or folder branch above.
                if (recursive)
                {
                    foreach (var path1 in Directory.EnumerateDirectories(path, "*", SearchOption.TopDirectoryOnly))
                    {
                        SetAccessRuleSystemFullControl(path1, recursive);
                    }
                    foreach (var path1 in Directory.EnumerateFiles(path, "*", SearchOption.TopDirectoryOnly))
                    {
                        SetAccessRuleSystemFullControl(path1, recursive);
                    }
                }
            }

        }   // SetAccessRuleSystemFullControl

        // SYSTEM と実行ユーザーにフルコントロールを付与
        private static void AddFullControlRules(FileSystemSecurity security)
        {
            // Adds allow rules only. The rule for the user is skipped when the current identity
            // has no SID.
            var systemSid = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
            security.AddAccessRule(new FileSystemAccessRule(systemSid, FileSystemRights.FullControl, AccessControlType.Allow));
            var userSid = WindowsIdentity.GetCurrent().User;
            if (userSid != null)
            {
                security.AddAccessRule(new FileSystemAccessRule(userSid, FileSystemRights.FullControl, AccessControlType.Allow));
            }
        }   // AddFullControlRules

        // 開始通知
        private void NotifyStartedEvent(List<DriveBinInfo> driveBins)
        {
            // Handlers run on the worker thread. The list holds every drive whose bin path was
            // computed, whether or not that folder exists.
            if (_startedEvent != null)
            {
                var e = new TrashKeeperStartedEventArgs();

                e.TargetDrives = new List<DriveInfo>();

                if (driveBins != null)
                {
                    foreach (var driveBin in driveBins)
                    {
                        e.TargetDrives.Add(driveBin.DriveInfo);
                    }
                }

                _startedEvent(this, e);
            }

        }   //  NotifyStartedEvent

        // 終了通知
        private void NotifyFinishedEvent(bool aborted)
        {
            if (_finishedEvent != null)
            {
                var e = new TrashKeeperFinishedEventArgs();

                e.Aborted = aborted;

                _finishedEvent(this, e);
            }

        }   //  NotifyFinishedEvent

        // 準備完了通知
        private void NotifyPreparedEvent(int retentionPeriod, int totalFiles)
        {
            // Raised once listing is done and before any deletion starts.
            if (_preparedEvent != null)
            {
                var e = new TrashKeeperPreparedEventArgs();

                e.RetentionPeriod = retentionPeriod;

                e.TotalFiles = totalFiles;

                _preparedEvent(this, e);
            }

        }   //  NotifyPreparedEvent

        // 上書き進捗通知
        private void NotifyOverwriteProgressEvent(string oName, string rPath, long fileSize, long writtenSize)
        {
            if (_overwriteProgressEvent != null)
            {
                var e = new TrashKeeperOverwriteProgressEventArgs();

                e.Name = oName;
                e.Path = rPath;
                e.FileSize = fileSize;
                e.WrittenSize = writtenSize;

                _overwriteProgressEvent(this, e);
            }

        }   //  NotifyOverwriteProgressEvent

        // 削除通知
        private void NotifyDeletedEvent(string oName, string rPath)
        {
            if (_deletedEvent != null)
            {
                var e = new TrashKeeperDeletedEventArgs();

                e.Name = oName;
                e.Path = rPath;

                _deletedEvent(this, e);
            }

        }   // NotifyDeletedEvent

        // 無効物整理通知
        private void NotifyValidateEvent(string[] validTPaths, string[] validRPaths, string[] invalidIPaths, int validRPathFiles)
        {
            if (_validateEvent != null)
            {
                var e = new TrashKeeperValidateEventArgs();

                e.ValidTPaths = validTPaths;
                e.ValidRPaths = validRPaths;
                e.InvalidIPaths = invalidIPaths;
                e.ValidRPathFiles = validRPathFiles;

                _validateEvent(this, e);
            }

        }   //  NotifyValidateEvent

        // エラー発生通知
        private void NotifyErrorEvent(Exception error)
        {
            // Reporting an error here does not stop the pass; the caller goes on with the next
            // item or file.
            if (_errorEvent != null)
            {
                var e = new TrashKeeperErrorEventArgs();

                e.Error = error;

                _errorEvent(this, e);
            }

        }   // NotifyErrorEvent

        // 開始イベント
        private EventHandler<TrashKeeperStartedEventArgs> _startedEvent;
        /// <summary>
        /// add and remove take the instance lock. The Notify methods read the field without the
        /// lock and invoke the handlers on the worker thread.
        /// </summary>
        public event EventHandler<TrashKeeperStartedEventArgs> StartedEvent
        {
            add
            {
                lock (this)
                {
                    _startedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    _startedEvent -= value;
                }
            }
        }

        // 終了イベント
        private EventHandler<TrashKeeperFinishedEventArgs> _finishedEvent;
        public event EventHandler<TrashKeeperFinishedEventArgs> FinishedEvent
        {
            add
            {
                lock (this)
                {
                    _finishedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    _finishedEvent -= value;
                }
            }
        }

        // 準備完了イベント
        private EventHandler<TrashKeeperPreparedEventArgs> _preparedEvent;
        public event EventHandler<TrashKeeperPreparedEventArgs> PreparedEvent
        {
            add
            {
                lock (this)
                {
                    _preparedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    _preparedEvent -= value;
                }
            }
        }

        // 上書き進捗イベント
        private EventHandler<TrashKeeperOverwriteProgressEventArgs> _overwriteProgressEvent;
        public event EventHandler<TrashKeeperOverwriteProgressEventArgs> OverwriteProgressEvent
        {
            add
            {
                lock (this)
                {
                    _overwriteProgressEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    _overwriteProgressEvent -= value;
                }
            }
        }

        // 削除イベント
        private EventHandler<TrashKeeperDeletedEventArgs> _deletedEvent;
        public event EventHandler<TrashKeeperDeletedEventArgs> DeletedEvent
        {
            add
            {
                lock (this)
                {
                    _deletedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    _deletedEvent -= value;
                }
            }
        }

        // 確認イベント
        private EventHandler<TrashKeeperValidateEventArgs> _validateEvent;
        public event EventHandler<TrashKeeperValidateEventArgs> ValidateEvent
        {
            add
            {
                lock (this)
                {
                    _validateEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    _validateEvent -= value;
                }
            }
        }

        // エラーイベント
        private EventHandler<TrashKeeperErrorEventArgs> _errorEvent;
        public event EventHandler<TrashKeeperErrorEventArgs> ErrorEvent
        {
            add
            {
                lock (this)
                {
                    _errorEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    _errorEvent -= value;
                }
            }
        }
    }   // TrashKeeper

}   // mu.Utils.RecycleBin
