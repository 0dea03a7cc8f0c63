// The start of the text-mode device: options, then typed commands from standard input, one a line, until
// quit or the end of input; the screen goes to standard output, the log to standard error.
using System;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            HostOptions o = new HostOptions();
            for (int i = 0; i < args.Length; i++)
            {
                string v = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": o.DataDir = v; i++; break;
                    case "--server": o.ServerUrl = v; i++; break;
                    case "--facebook": o.FacebookFile = v; i++; break;
                    case "--apps": o.Apps = (v ?? "").Split(','); i++; break;
                    default:
                        Console.Error.WriteLine("usage: Player [--data DIR] [--server URL] [--facebook FILE] [--apps PKG,...]");
                        return 2;
                }
                if (v == null) { Console.Error.WriteLine("missing value for " + args[i - 1]); return 2; }
            }
            EngineLoop.LogSink = s => Console.Error.WriteLine(s);
            GameHost.Start(o);
            try
            {
                string line;
                while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "quit") break;
                    GameHost.Command(line);
                    Console.Out.Flush();
                }
            }
            finally
            {
                GameHost.Stop();
            }
            return 0;
        }
    }
}
