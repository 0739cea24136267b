using System.CodeDom.Compiler;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace Shell32
{
	[ComImport]
	[Guid("744129E0-CBE5-11CE-8350-444553540000")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface FolderItems : IEnumerable
	{
		[DispId(-4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}
}
namespace pelretix.Utils.RecycleBin
{
	public enum TrashKeeperOverwriteMode : uint
	{
		None = 0u,
		FillRandom = 1u,
		Fill0x00 = 2u,
		Fill0xFF = 4u
	}
}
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
