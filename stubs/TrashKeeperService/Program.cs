// Stand-in for the Windows admin service that TrashKeeper calls through TrashKeeperClient
// (contract TrashKeeperService.ITrashKeeper). That service is not part of this repository; this
// console program hosts the same contract over basicHttpBinding at the address in its App.config
// and runs until it is stopped.
using System;
using System.ServiceModel;
using System.Threading;

namespace TrashKeeperService
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            using(ServiceHost host = new ServiceHost(typeof(AdminService)))
            {
                host.Open();
                foreach(var endpoint in host.Description.Endpoints)
                {
                    Console.WriteLine("Listening on {0}", endpoint.Address);
                }
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
