// Stand-in for the SailPlay server, the Cofix delivery API and the plug-in's update server: the
// program. Arguments: the port, then the data file (data.json beside the program by default).
using System;
using System.IO;
using System.Threading;

namespace StandInServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            using var server = Server.Start(int.Parse(args[0]), args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.json"));
            Console.WriteLine($"{server.Url} (Enter or Ctrl+C stops)");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            new Thread(() =>
            {
                if (Console.ReadLine() != null)
                    stop.Set();
            }) { IsBackground = true }.Start();
            stop.Wait();
        }
    }
}
