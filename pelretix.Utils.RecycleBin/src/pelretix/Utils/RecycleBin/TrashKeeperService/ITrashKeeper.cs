using System.CodeDom.Compiler;
using System.IO;
using System.ServiceModel;

namespace pelretix.Utils.RecycleBin.TrashKeeperService
{
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[ServiceContract(ConfigurationName = "TrashKeeperService.ITrashKeeper")]
	public interface ITrashKeeper
	{
		[OperationContract(Action = "http://tempuri.org/ITrashKeeper/SetAccessRuleSystemFullControl", ReplyAction = "http://tempuri.org/ITrashKeeper/SetAccessRuleSystemFullControlResponse")]
		void SetAccessRuleSystemFullControl(string path, string accessKey);

		[OperationContract(Action = "http://tempuri.org/ITrashKeeper/GetDirectoryFilesCount", ReplyAction = "http://tempuri.org/ITrashKeeper/GetDirectoryFilesCountResponse")]
		int GetDirectoryFilesCount(string dirPath);

		[OperationContract(Action = "http://tempuri.org/ITrashKeeper/StartGetDirectoryFiles", ReplyAction = "http://tempuri.org/ITrashKeeper/StartGetDirectoryFilesResponse")]
		void StartGetDirectoryFiles(string path, string searchPattern, SearchOption searchOption, string accessKey);

		[OperationContract(Action = "http://tempuri.org/ITrashKeeper/GetDirectoryFileNext", ReplyAction = "http://tempuri.org/ITrashKeeper/GetDirectoryFileNextResponse")]
		string GetDirectoryFileNext();

		[OperationContract(Action = "http://tempuri.org/ITrashKeeper/DeleteFile", ReplyAction = "http://tempuri.org/ITrashKeeper/DeleteFileResponse")]
		void DeleteFile(string path, string accessKey);

		[OperationContract(Action = "http://tempuri.org/ITrashKeeper/DeleteDirectory", ReplyAction = "http://tempuri.org/ITrashKeeper/DeleteDirectoryResponse")]
		void DeleteDirectory(string path, bool recursive, string accessKey);
	}
}
