// Stands in for the objects of dbserver.exe (the DbS stand-in) that lornevia.toolkit.database's
// proxies talk to: folders (1003: a table's rows under a qualification, with insert and delete
// events when dynamic), records (1004: bind, insert by keys, store, retrieve, delete, locks), update
// transactions (1010: changes taken back unless committed), the file system check (1008) and the
// session's lock counts (1011). The data service bus (128) hosts no endpoints here: a bind is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Toolkit.Server;

namespace Dbs
{
    public abstract class DbObject : ServerObject
    {
        public Database db;

        protected Table TableNamed(string name)
        {
            Table t;
            return db.tables.TryGetValue(name, out t) ? t : null;
        }
    }

    public sealed class Folder : DbObject
    {
        private const int STATIC = 1, DYNAMIC = 2;
        public Table table;
        private int kind = STATIC;
        private Qualification qual;
        private HashSet<int> members = new HashSet<int>();
        private readonly List<int> added = new List<int>(), removed = new List<int>();

        public static readonly List<Folder> dynamic = new List<Folder>();

        private IEnumerable<int> Contents()
        {
            if (table == null) return Enumerable.Empty<int>();
            Qualification q = qual ?? Qualification.Parse("", table);
            return table.rows.Values.Where(r => q.Matches(r)).Select(r => r.handle)
                .Concat(added.Where(h => table.rows.ContainsKey(h))).Except(removed).Distinct().OrderBy(h => h).ToList();
        }

        public override void Specific(int message, Message m, Client from)
        {
            lock (db.sync)
            {
                switch (message)
                {
                    case 1301: table = TableNamed(m.String()); break;                          // bind
                    case 1302:                                                                  // type
                        kind = m.Int();
                        lock (dynamic)
                        {
                            if (kind == DYNAMIC && !dynamic.Contains(this)) dynamic.Add(this);
                            if (kind != DYNAMIC) dynamic.Remove(this);
                        }
                        members = new HashSet<int>(Contents());
                        break;
                    case 1303: from.Send(Reply(2303, m.Int()).Int(kind)); break;               // type of
                    case 1304:                                                                  // qualification
                        try { qual = table == null ? null : Qualification.Parse(m.String(), table); }
                        catch (FormatException e)
                        {
                            qual = null;
                            table = null;
                            server.Log("qualification: " + e.Message);
                        }
                        members = new HashSet<int>(Contents());
                        break;
                    case 1305: List(m.Int(), from); break;                                     // list
                    case 1306: added.Add(m.Int()); break;                                      // add
                    case 1307: removed.Add(m.Int()); break;                                    // remove
                    case 1308: removed.AddRange(Contents()); break;                            // empty
                    case 1309: from.Send(Reply(2309, m.Int()).Int(Contents().Count())); break; // size of
                }
            }
        }

        /// <summary>The handles in batches that fit a message, the last flagged complete.</summary>
        private void List(int key, Client to)
        {
            List<int> all = Contents().ToList();
            int batch = Math.Max(1, (server.capacity - 64) / 4), sent = 0;
            do
            {
                int n = Math.Min(batch, all.Count - sent);
                Writer w = Reply(2305, key).Int(n).Int(sent + n == all.Count ? 1 : 0);
                for (int i = 0; i < n; i++) w.Int(all[sent + i]);
                to.Send(w);
                sent += n;
            } while (sent < all.Count);
        }

        /// <summary>After a change of a row: insert, delete and modify events of the dynamic folders.</summary>
        public static void Changed(Database db, IEnumerable<Row> rows, Client by)
        {
            List<Folder> folders;
            lock (dynamic) folders = new List<Folder>(dynamic);
            foreach (Row r in rows)
                foreach (Folder f in folders.Where(f => f.table == r.table))
                {
                    bool was = f.members.Contains(r.handle);
                    bool now = r.table.rows.ContainsKey(r.handle) && (f.qual == null || f.qual.Matches(r));
                    if (now) f.members.Add(r.handle); else f.members.Remove(r.handle);
                    // 5, 6, 7 go to the other clients, 11, 12, 13 to all
                    int evt = now && !was ? 5 : was && !now ? 6 : now ? 7 : 0;
                    if (evt == 0) continue;
                    foreach (int type in new[] { evt, evt + 6 })
                    {
                        Writer w = Writer.Event(f.handle, type).Int(r.handle);
                        if (evt == 7) w.Int(3);
                        w.Int(by.id);
                        foreach (Client c in f.server.Selecting(f.handle, type))
                            if (type > 10 || c != by) c.Send(w);
                    }
                }
        }

        public override void Destroyed()
        {
            lock (dynamic) dynamic.Remove(this);
        }
    }

    public sealed class Record : DbObject
    {
        public Table table;
        public Row row;

        private List<Undo> Undo(Client c) { return Transaction.Of(c); }

        public override void Specific(int message, Message m, Client from)
        {
            List<Row> changed = new List<Row>();
            lock (db.sync)
            {
                if (row != null && !db.rows.ContainsKey(row.handle) && message != 1201) row = null;
                switch (message)
                {
                    case 1201:                                                      // bind to a table
                        table = TableNamed(m.String());
                        row = null;
                        break;
                    case 1202:                                                      // store: count, 0, values
                        if (row == null) break;
                        m.Int();
                        m.Int();
                        db.Changing(row, Undo(from));
                        Values(m, (c, sub, ofs, data) => Database.Put(row, c, sub, ofs, data));
                        changed.Add(row);
                        break;
                    case 1203: Retrieve(m, from); break;                           // retrieve
                    case 1204:                                                      // delete
                        if (row == null) break;
                        db.Delete(row, Undo(from));
                        changed.Add(row);
                        break;
                    case 1206: changed.AddRange(Insert(m, from)); break;           // insert by keys
                    case 1207:                                                      // lock: granted
                        from.Send(Reply(2207, m.Int()).Int(row == null ? 6 : 0));
                        break;
                    case 1208: break;                                               // unlock
                    case 1209:                                                      // lock info: none held
                        from.Send(Reply(2209, m.Int()).Int(row == null ? 6 : 0).Int(0).Int(0).Int(0));
                        break;
                    case 1210:                                                      // memory-mapped bulk: not offered
                    {
                        int key = m.Int(), tag = m.Int();
                        m.Int(); m.Int();
                        int len = m.Int();
                        from.Send(Reply(2210, key).Int(Database_BULK_UNAVAIL).Int(0).Int(len));
                        break;
                    }
                    case 1211: from.Send(Reply(2211, m.Int()).Int(Database_BULK_UNAVAIL)); break;
                    case 1216:
                    {
                        int key = m.Int(), tag = m.Int();
                        m.Int();
                        from.Send(Reply(2216, key).Int(tag).Int(0).Int(m.Int()).Int(Database_BULK_UNAVAIL).Int(0));
                        break;
                    }
                    case 1217:
                    {
                        int key = m.Int(), tag = m.Int();
                        m.Int();
                        from.Send(Reply(2217, key).Int(tag).Int(0).Int(m.Int()).Int(0).Int(0).Int(Database_BULK_UNAVAIL).Int(0).String(""));
                        break;
                    }
                }
            }
            if (changed.Count > 0) Folder.Changed(db, changed, from);
        }

        private const int Database_BULK_UNAVAIL = 1030;

        /// <summary>Reads values: tag, column type, element index, byte offset, length, bytes, to 8 bytes.</summary>
        private void Values(Message m, Action<Column, int, int, byte[]> put)
        {
            while (m.Remaining >= 16)
            {
                int tag = m.Int();
                m.Short();
                int sub = m.Short(), ofs = m.Int(), length = m.Int();
                byte[] data = m.Bytes(length);
                m.Align(8);
                Column c = row.table.Column(tag);
                if (c != null && c.type != ColumnType.Uid) put(c, sub, ofs, data);
            }
        }

        /// <summary>
        /// Finds the row whose keys are the given values, or makes it when there is none, and binds
        /// this record to it. Answers status, number of matches (0 made, 1 found, 2 ambiguous), 0, uid.
        /// </summary>
        private List<Row> Insert(Message m, Client from)
        {
            int key = m.Int();
            m.Int();
            m.Int();
            m.Int();
            Row keys = new Row { table = table };
            if (table != null)
            {
                row = keys;
                Values(m, (c, sub, ofs, data) => { if (c.tag != 0) Database.Put(keys, c, sub, ofs, data); });
                row = null;
            }
            List<Row> found = table == null ? new List<Row>() : table.rows.Values.Where(r => keys.values.All(v =>
            {
                byte[] mine;
                return r.values.TryGetValue(v.Key, out mine) && mine.SequenceEqual(v.Value);
            })).ToList();
            List<Row> changed = new List<Row>();
            int uid = 0;
            if (table == null || table.meta)
            {
                from.Send(Reply(2206, key).Int(2304).Int(0).Int(0).Int(0));
                return changed;
            }
            if (found.Count == 0)
            {
                row = db.Create(table, Undo(from));
                foreach (KeyValuePair<int, byte[]> v in keys.values) row.values[v.Key] = v.Value;
                changed.Add(row);
            }
            else if (found.Count == 1)
                row = found[0];
            Column u = table.Uid;
            if (row != null && u != null) uid = (int)(row.Number(u) ?? 0);
            from.Send(Reply(2206, key).Int(0).Int(Math.Min(found.Count, 2)).Int(0).Int(uid));
            return changed;
        }

        /// <summary>
        /// Answers the values asked for (tag, element, count): tag, type, 0, byte offset, length,
        /// bytes padded to 8; text with its terminating NUL, a uid as its decimal text. Values the
        /// row does not have are left out. Long values go in pieces over as many messages as needed.
        /// </summary>
        private void Retrieve(Message m, Client from)
        {
            int key = m.Int(), count = m.Int();
            List<Tuple<Column, int, byte[]>> items = new List<Tuple<Column, int, byte[]>>();
            int room = server.capacity - 96;
            for (int i = 0; i < count && m.Remaining >= 12; i++)
            {
                int tag = m.Int(), sub = m.Int(), n = m.Int();
                Column c = row == null ? null : row.table.Column(tag);
                byte[] v;
                if (c == null || !row.values.TryGetValue(tag, out v)) continue;
                if (ColumnType.IsText(c.type) || c.type == ColumnType.Uid)
                {
                    byte[] text = Message.Latin1.GetBytes(row.Text(c));
                    Array.Resize(ref text, text.Length + 1);
                    items.Add(Tuple.Create(c, 0, text));
                }
                else
                    for (int ofs = 0; ofs == 0 || ofs < v.Length; ofs += room)
                    {
                        byte[] piece = new byte[Math.Min(room, v.Length - ofs)];
                        Buffer.BlockCopy(v, ofs, piece, 0, piece.Length);
                        items.Add(Tuple.Create(c, ofs, piece));
                    }
            }
            int next = 0;
            do
            {
                int n = 0, size = 40;
                while (next + n < items.Count && (n == 0 || size + 24 + items[next + n].Item3.Length <= server.capacity))
                    size += 24 + items[next + n++].Item3.Length;
                Writer w = Reply(2203, key).Int(n).Int(next + n == items.Count ? 1 : 0).Int(0);
                for (int i = next; i < next + n; i++)
                {
                    Tuple<Column, int, byte[]> it = items[i];
                    w.Int(it.Item1.tag).Short(it.Item1.type).Short(0).Int(it.Item2).Int(it.Item3.Length).Bytes(it.Item3).Align(8);
                }
                from.Send(w);
                next += n;
            } while (next < items.Count);
        }
    }

    public sealed class Transaction : DbObject
    {
        private static readonly Dictionary<Client, Transaction> open = new Dictionary<Client, Transaction>();
        private readonly List<Undo> undo = new List<Undo>();

        /// <summary>The change log of the client's open update transaction, or null.</summary>
        public static List<Undo> Of(Client c)
        {
            lock (open)
            {
                Transaction t;
                return open.TryGetValue(c, out t) ? t.undo : null;
            }
        }

        public override void Specific(int message, Message m, Client from)
        {
            if (message == 1501 && m.Int() == 1)                              // start: an update
                lock (open) open[from] = this;
            else if (message == 1502)                                          // commit
            {
                lock (open) if (open.ContainsKey(from) && open[from] == this) open.Remove(from);
                lock (db.sync) undo.Clear();
                db.Flush();
                from.Send(Writer.Reply(handle, 2502).Int(0));
            }
        }

        /// <summary>A transaction disposed of before its commit is aborted: its changes go.</summary>
        public override void Destroyed()
        {
            lock (open) if (open.ContainsKey(owner) && open[owner] == this) open.Remove(owner);
            List<Row> touched;
            lock (db.sync) touched = db.Revert(undo);
            if (touched.Count > 0) Folder.Changed(db, touched, owner);
        }
    }

    public sealed class FileSystem : DbObject
    {
        public override void Specific(int message, Message m, Client from)
        {
            if (message != 1001) return;                                       // check a folder
            int key = m.Int();
            m.Int();
            string dir = m.String();
            int status = 0;
            if (File.Exists(dir)) status = 2;
            else if (!Directory.Exists(dir)) status = 1;
            else
                try
                {
                    string probe = Path.Combine(dir, Path.GetRandomFileName());
                    File.WriteAllText(probe, "");
                    File.Delete(probe);
                }
                catch (Exception) { status = 4; }
            from.Send(Reply(2001, key).Int(status));
        }
    }

    public sealed class Session : DbObject
    {
        public override void Specific(int message, Message m, Client from)
        {
            if (message == 1601) from.Send(Reply(2601, m.Int()).Int(0).Int(0));    // lock counts
            if (message == 1602) from.Send(Reply(2602, m.Int()).Int(0));           // lock states
        }
    }

    public sealed class Bus : DbObject
    {
        public override void Specific(int message, Message m, Client from)
        {
            int key = m.Int();
            if (message == 2048) from.Send(Reply(2049, key).Int(0));               // bind: refused
            if (message == 2050) from.Send(Reply(2051, key).Int(0).String("no endpoint is bound"));
        }
    }
}
