/*
 * Argument types that TrashKeeper fills and raises on its worker thread for the start,
 * preparation, overwrite progress, deletions, bin tidy-up, errors and end of a pass. The setters
 * are internal, so only this library assigns the values.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace pelretix.Utils.RecycleBin
{
    // 開始イベント引数
    public class TrashKeeperStartedEventArgs : EventArgs
    {
        // ターゲットドライブ
        public List<DriveInfo> TargetDrives { get; internal set; }

    }   // TrashKeeperStartedEventArgs

    // 終了イベント引数
    public class TrashKeeperFinishedEventArgs : EventArgs
    {
        // 中断有無
        public bool Aborted { get; internal set; }

    }   // TrashKeeperFinishedEventArgs

    // 準備完了イベント引数
    public class TrashKeeperPreparedEventArgs : EventArgs
    {
        // 保存有効期限[日]
        public int RetentionPeriod { get; internal set; }

        // 総ファイル数
        public int TotalFiles { get; internal set; }

    }   // TrashKeeperPreparedEventArgs

    // 上書き進捗イベント引数
    public class TrashKeeperOverwriteProgressEventArgs : EventArgs
    {
        // 項目名称
        public string Name { get; internal set; }

        // ごみ箱パス名
        public string Path { get; internal set; }

        // ファイルサイズ
        public long FileSize { get; internal set; }

        // 書き込み済みサイズ
        public long WrittenSize { get; internal set; }

    }   // TrashKeeperOverwriteProgressEventArgs

    // 削除イベント引数
    public class TrashKeeperDeletedEventArgs : EventArgs
    {
        // 項目名称
        public string Name { get; internal set; }

        // ごみ箱パス名
        public string Path { get; internal set; }

    }   // TrashKeeperDeletedEventArgs

    // 確認イベント引数
    public class TrashKeeperValidateEventArgs : EventArgs
    {
        // 有効物
        public string[] ValidTPaths { get; internal set; }
        public string[] ValidRPaths { get; internal set; }
        public string[] InvalidIPaths { get; internal set; }
        /// <summary>
        /// Number of files in ValidRPaths: one for each file entry, plus the files inside each
        /// folder entry as counted by the service.
        /// </summary>
        public int ValidRPathFiles { get; internal set; }

    }   //  TrashKeeperValidateEventArgs

    // エラーイベント引数
    public class TrashKeeperErrorEventArgs : EventArgs
    {
        // 例外
        public Exception Error { get; internal set; }
    }   // TrashKeeperErrorEventArgs

}   // mu.Utils.RecycleBin
