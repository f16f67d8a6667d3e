// Game server stand-in: command-line start, `dotnet run --project stubs/GameServer -- <port>` (default 5050).
using System;
using System.Threading;

namespace GameServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 5050;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer [port]");
                return 2;
            }
            var server = new GameServer { Log = Console.WriteLine };
            server.Start(port);
            Console.WriteLine("Game server stand-in listening on " + server.Url + "/ (Ctrl+C to stop)");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            done.Wait();
            server.Stop();
            return 0;
        }
    }
}
