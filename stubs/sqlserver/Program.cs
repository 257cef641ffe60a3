// A stand-in for SQL Server written for this project: a small TDS server on 127.0.0.1 that hands
// every statement to SQLite, for machines where no SQL Server can run.
//
//   dotnet stubs/sqlserver/bin/SqlServerStandIn.dll --port 14330 --db /path/vg.db --schema src/App_Data/schema.sql [--verbose]
//
// A database file that does not exist yet is created from the T-SQL schema script.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 14330;
            string db = null, schema = null;
            bool verbose = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--db": db = args[++i]; break;
                    case "--schema": schema = args[++i]; break;
                    case "--verbose": verbose = true; break;
                    default:
                        Console.Error.WriteLine("usage: SqlServerStandIn --db FILE [--schema schema.sql] [--port 14330] [--verbose]");
                        return 2;
                }
            }
            if (db == null)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn --db FILE [--schema schema.sql] [--port 14330] [--verbose]");
                return 2;
            }

            var engine = new SqlEngine(db, schema) { Verbose = verbose };
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", database " + db);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var session = new TdsSession(client, engine);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }
}
