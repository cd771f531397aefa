// Stands in for dbserver.exe, the toolkit's "DbS" database server that
// lornevia.toolkit.database.DatabaseConnection starts (-port, -root and its other options): the
// store of studies of one root folder, served over the toolkit protocol (see Iap.cs, Database.cs,
// Objects.cs). Licence options are not read: this store checks none.
using System;
using Toolkit.Server;

namespace Dbs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Server server = new Server(args);
            Database db = new Database(server.String("root", AppDomain.CurrentDomain.BaseDirectory + "dbs"));
            server.factory = type =>
            {
                switch (type)
                {
                    case 1003: return new Folder { db = db };
                    case 1004: return new Record { db = db };
                    case 1008: return new FileSystem { db = db };
                    case 1010: return new Transaction { db = db };
                    case 1011: return new Session { db = db };
                    case 128: return new Bus { db = db };
                    default: return null;
                }
            };
            // the file system object has a fixed handle; any other watched handle is a row's
            server.watched = (handle, client) =>
            {
                if (handle == 1015) return new FileSystem { db = db, handle = handle, type = 1008 };
                lock (db.sync)
                {
                    Row row;
                    if (!db.rows.TryGetValue(handle, out row)) return null;
                    return new Record { db = db, handle = handle, type = 1004, table = row.table, row = row };
                }
            };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => db.Flush();
            server.Run();
        }
    }
}
