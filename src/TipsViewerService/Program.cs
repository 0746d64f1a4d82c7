/*
 * Hosts the PAService WCF service from the console and prints the address and contract of each
 * endpoint once the host is open. It keeps serving until Enter is pressed, then closes the host.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using PackageAdvicesService.Services;

namespace PackageAdvicesService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (ServiceHost host = new ServiceHost(typeof(PAService)))
            {
                host.Open();
                // The endpoints are read after Open, so the list shows what the opened host
                // describes.
                foreach (ServiceEndpoint endpoint in host.Description.Endpoints)
                {
                    Console.WriteLine("TipsViewerService listens on {0} ({1})", endpoint.Address, endpoint.Contract.ContractType.FullName);
                }
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
                host.Close();
            }
        }
    }
}
