// Stand-in for the Windows admin service (see Program.cs). It does the file work of
// TrashKeeperLocalService with the rights of the user who started it, and takes any access key.
using System.ServiceModel;
using pelretix.Utils.RecycleBin.TrashKeeperService;

namespace TrashKeeperService
{
    // One instance serves every call, so the listing begun by StartGetDirectoryFiles is kept
    // between GetDirectoryFileNext calls.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AdminService : TrashKeeperLocalService
    {
    }
}
