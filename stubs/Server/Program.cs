// Stand-in for the product's web server: the console start (arguments --port/--db/--portal or SYVORIO_PORT/SYVORIO_DB/SYVORIO_PORTAL).
using System.Globalization;

namespace SyvoRioServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string port = Environment.GetEnvironmentVariable("SYVORIO_PORT");
            string db = Environment.GetEnvironmentVariable("SYVORIO_DB");
            string portal = Environment.GetEnvironmentVariable("SYVORIO_PORTAL");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = args[i + 1]; break;
                    case "--db": db = args[i + 1]; break;
                    case "--portal": portal = args[i + 1]; break;
                    default: return Usage("unknown argument " + args[i]);
                }
            }
            if (args.Length % 2 != 0) return Usage("missing value after " + args[args.Length - 1]);
            if (!int.TryParse(port, NumberStyles.Integer, CultureInfo.InvariantCulture, out int p) || p <= 0 || p > 65535)
                return Usage("a port is needed (--port N or SYVORIO_PORT)");
            if (string.IsNullOrWhiteSpace(db))
                return Usage("a MariaDB connection string is needed (--db \"...\" or SYVORIO_DB)");

            Server.Start(p, db, string.IsNullOrWhiteSpace(portal) ? null : portal);
            Console.WriteLine("listening on http://127.0.0.1:" + p.ToString(CultureInfo.InvariantCulture) + "/");
            var stop = new ManualResetEvent(false);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { Server.Stop(); stop.Set(); };
            if (!Console.IsInputRedirected)
            {
                Console.WriteLine("press Enter to stop");
                if (Console.ReadLine() != null) { Server.Stop(); return 0; }
            }
            stop.WaitOne();
            return 0;
        }

        static int Usage(string message)
        {
            Console.Error.WriteLine(message);
            Console.Error.WriteLine("usage: SyvoRioServer --port N --db \"<MySqlConnector connection string>\" [--portal URL]");
            return 2;
        }
    }
}
