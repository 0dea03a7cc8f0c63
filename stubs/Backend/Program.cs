// Stand-in game server, run alone: dotnet run --project stubs/Backend -- --urls http://127.0.0.1:PORT [--data DIR]
using System;
using System.Threading;

namespace Backend
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string url = "http://127.0.0.1:5000", data = "./backend-data";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--urls") url = args[++i].Split(';')[0];
                else if (args[i] == "--data") data = args[++i];
            }
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            using (var server = BackendServer.Start(data, url))
            {
                Console.WriteLine("Backend at " + server.Url + " - Ctrl+C stops it.");
                done.Wait();
            }
            return 0;
        }
    }
}
