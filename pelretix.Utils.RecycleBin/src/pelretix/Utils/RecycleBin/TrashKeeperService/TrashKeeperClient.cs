using System.IO;
using System.ServiceModel;

namespace pelretix.Utils.RecycleBin.TrashKeeperService
{
    // TrashKeeper管理者サービスクライアント
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class TrashKeeperClient : ClientBase<ITrashKeeper>, ITrashKeeper
    {
        public TrashKeeperClient()
        {
        }

        public TrashKeeperClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public TrashKeeperClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public TrashKeeperClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public TrashKeeperClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public void SetAccessRuleSystemFullControl(string path, string accessKey)
        {
            Channel.SetAccessRuleSystemFullControl(path, accessKey);
        }

        public int GetDirectoryFilesCount(string dirPath)
        {
            return Channel.GetDirectoryFilesCount(dirPath);
        }

        public void StartGetDirectoryFiles(string path, string searchPattern, SearchOption searchOption, string accessKey)
        {
            Channel.StartGetDirectoryFiles(path, searchPattern, searchOption, accessKey);
        }

        public string GetDirectoryFileNext()
        {
            return Channel.GetDirectoryFileNext();
        }

        public void DeleteFile(string path, string accessKey)
        {
            Channel.DeleteFile(path, accessKey);
        }

        public void DeleteDirectory(string path, bool recursive, string accessKey)
        {
            Channel.DeleteDirectory(path, recursive, accessKey);
        }
    }   // TrashKeeperClient

}   // mu.Utils.RecycleBin.TrashKeeperService
