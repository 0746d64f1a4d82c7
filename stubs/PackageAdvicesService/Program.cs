// Stand-in for the Package Advices Service (PAS) REST back end: serves PASURL from pas-data.json until Enter is pressed.
using System;
using System.Configuration;
using System.IO;

namespace PackageAdvicesService.StandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = ConfigurationManager.AppSettings["PASURL"];
            PasStandIn standIn = new PasStandIn(url, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pas-data.json"));
            standIn.Start();
            Console.WriteLine("PAS stand-in listens on {0}", url);
            Console.WriteLine("Press Enter to stop.");
            Console.ReadLine();
            standIn.Stop();
        }
    }
}
