// Stand-in for the hotel PMS web API: PmsApi.exe <port> [seed.json]; listens on 127.0.0.1 only.
using System;
using System.IO;
using System.Threading;

namespace PmsApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            int port = args.Length > 0 ? int.Parse(args[0]) : 8700;
            string seed = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            new PmsServer(seed).Start(port);
            Console.WriteLine("PMS stand-in listening on http://127.0.0.1:" + port + "/ (seed: " + seed + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
