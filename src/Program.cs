/*
 * Hands the trans server service to the service control dispatcher.
 */
using System.ServiceProcess;

namespace Elysium.TransServer.Service
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new ElysiumTransServerService());
        }
    }
}
