// Stands in for the store of dbserver.exe (the toolkit's "DbS" database of studies): the tables of
// the root's schema, their rows and the meta tables (#SCHEME, #TABLE, #REF) that describe them to
// lornevia.toolkit.database.Schema. A row is kept as the values the client stored (text as its
// bytes, numbers as packed arrays in the machine's order, bulk data as bytes), one file per row
// under <root>/<table>/, written shortly after each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Toolkit.Server;

namespace Dbs
{
    public static class ColumnType
    {
        public const short Int8 = 1, Int16 = 2, Int32 = 3, Int64 = 4, Float = 5, Double = 6, Str = 9, Vstr = 10, Bulk = 11, Uid = 12;
        private static readonly string[] names = { "", "byte", "short", "int", "bigint", "float", "double", "", "", "str", "vstr", "bulk", "uid" };
        private static readonly int[] sizes = { 1, 1, 2, 4, 8, 4, 8, 1, 1, 1, 1, 1, 4 };

        public static short Parse(string name) { return (short)Array.FindIndex(names, n => n.Length > 0 && n.Equals(name, StringComparison.OrdinalIgnoreCase)); }
        public static int Size(short type) { return sizes[type]; }
        public static bool IsText(short type) { return type == Str || type == Vstr; }
        public static bool IsNumber(short type) { return type >= Int8 && type <= Double || type == Uid; }
    }

    public sealed class Column
    {
        public int tag;
        public short type;
        public int length;
        public short index;     // 0 none, 1 unique, 2 multiple
        public string name;
    }

    public sealed class Row
    {
        public int handle;
        public Table table;
        public readonly Dictionary<int, byte[]> values = new Dictionary<int, byte[]>();

        public Row Copy()
        {
            Row r = new Row { handle = handle, table = table };
            foreach (KeyValuePair<int, byte[]> v in values) r.values[v.Key] = v.Value;
            return r;
        }

        /// <summary>The value as text (text columns, and uid numbers in decimal), or null.</summary>
        public string Text(Column c)
        {
            byte[] v;
            if (!values.TryGetValue(c.tag, out v)) return null;
            if (ColumnType.IsText(c.type)) return Message.Latin1.GetString(v);
            if (c.type == ColumnType.Uid) return v.Length >= 4 ? BitConverter.ToInt32(v, 0).ToString() : null;
            return null;
        }

        /// <summary>The first number of a number column, or null.</summary>
        public double? Number(Column c)
        {
            byte[] v;
            if (!values.TryGetValue(c.tag, out v) || v.Length < ColumnType.Size(c.type)) return null;
            switch (c.type)
            {
                case ColumnType.Int8: return (sbyte)v[0];
                case ColumnType.Int16: return BitConverter.ToInt16(v, 0);
                case ColumnType.Int32: case ColumnType.Uid: return BitConverter.ToInt32(v, 0);
                case ColumnType.Int64: return BitConverter.ToInt64(v, 0);
                case ColumnType.Float: return BitConverter.ToSingle(v, 0);
                case ColumnType.Double: return BitConverter.ToDouble(v, 0);
            }
            return null;
        }
    }

    public sealed class Table
    {
        public string name;
        public bool meta;
        public readonly List<Column> columns = new List<Column>();
        public readonly Dictionary<int, Row> rows = new Dictionary<int, Row>();
        public int nextUid = 1;

        public Column Column(int tag) { return columns.FirstOrDefault(c => c.tag == tag); }
        public Column Uid { get { return columns.FirstOrDefault(c => c.type == ColumnType.Uid && c.index == 1); } }
    }

    public sealed class Reference
    {
        public string table, parent;
        public int tag, key;
        public bool notNull;
    }

    /// <summary>One change of a row, kept by an update transaction to take back on abort.</summary>
    public sealed class Undo
    {
        public Table table;
        public int handle;
        public Row before;      // null: the row did not exist
    }

    public sealed class Database
    {
        public readonly string root;
        public readonly Dictionary<string, Table> tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        public readonly List<Reference> references = new List<Reference>();
        public readonly Dictionary<int, Row> rows = new Dictionary<int, Row>();
        public readonly object sync = new object();
        private int nextHandle = 0x40000000;
        private int nextMeta = 0x30000000;
        private readonly HashSet<Row> dirty = new HashSet<Row>();
        private readonly List<string> gone = new List<string>();

        /// <summary>Opens the store in root (made with the default schema beside the program when new).</summary>
        public Database(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
            string schema = Path.Combine(root, "schema.txt");
            if (!System.IO.File.Exists(schema))
                System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dbserver.schema"), schema);
            ReadSchema(System.IO.File.ReadAllLines(schema));
            MakeMeta();
            foreach (Table t in tables.Values.Where(t => !t.meta).ToList()) Load(t);
            Table volumes;
            if (tables.TryGetValue("P10VolumeInfo", out volumes) && volumes.rows.Count == 0)
            {
                // the storage volume of a new root: volume 1, open, in p10files beside the root
                string p10files = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(root).TrimEnd('/', '\\')), "p10files");
                Directory.CreateDirectory(p10files);
                Row volume = Create(volumes, null);
                volume.values[0x00041130] = Text("1");
                volume.values[0x00041131] = Text(p10files);
                volume.values[0x00041132] = Int(1);
            }
            new Thread(() => { for (;;) { Thread.Sleep(300); Flush(); } }) { IsBackground = true }.Start();
        }

        private void ReadSchema(string[] lines)
        {
            Table table = null;
            foreach (string line in lines)
            {
                string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0 || w[0].StartsWith("#")) continue;
                if (w[0] == "table")
                    tables[w[1]] = table = new Table { name = w[1] };
                else if (w[0] == "column")
                    table.columns.Add(new Column
                    {
                        tag = Convert.ToInt32(w[1], 16),
                        type = ColumnType.Parse(w[2]),
                        length = int.Parse(w[3]),
                        index = (short)Array.IndexOf(new[] { "none", "uid", "mult" }, w[4]),
                        name = w[5]
                    });
                else if (w[0] == "reference")
                    references.Add(new Reference { table = w[1], tag = Convert.ToInt32(w[2], 16), parent = w[3], key = Convert.ToInt32(w[4], 16), notNull = w[5] == "notnull" });
            }
        }

        private static byte[] Text(string s) { return Message.Latin1.GetBytes(s); }
        private static byte[] Int(int v) { return BitConverter.GetBytes(v); }

        /// <summary>The meta tables: a row per column (#SCHEME), per table (#TABLE), per reference (#REF).</summary>
        private void MakeMeta()
        {
            Table scheme = Meta("#SCHEME", new[] { 1, 2, 3, 4, 5, 7 }, new[] { ColumnType.Str, ColumnType.Int32, ColumnType.Int32, ColumnType.Int32, ColumnType.Int32, ColumnType.Str });
            Table table = Meta("#TABLE", new[] { 1, 2 }, new[] { ColumnType.Str, ColumnType.Str });
            Table refs = Meta("#REF", new[] { 1, 2, 3, 4, 5 }, new[] { ColumnType.Str, ColumnType.Int32, ColumnType.Str, ColumnType.Int32, ColumnType.Int8 });
            foreach (Table t in tables.Values.Where(t => !t.meta).ToList())
            {
                MetaRow(table, Text(t.name), Text(t.name));
                foreach (Column c in t.columns)
                    MetaRow(scheme, Text(t.name), Int(c.tag), Int(c.length), Int(c.type), Int(c.index), Text(c.name));
            }
            foreach (Reference r in references)
                MetaRow(refs, Text(r.table), Int(r.tag), Text(r.parent), Int(r.key), new[] { (byte)(r.notNull ? 1 : 0) });
        }

        private Table Meta(string name, int[] tags, short[] types)
        {
            Table t = new Table { name = name, meta = true };
            for (int i = 0; i < tags.Length; i++) t.columns.Add(new Column { tag = tags[i], type = types[i], length = ColumnType.IsText(types[i]) ? 0 : 1 });
            tables[name] = t;
            return t;
        }

        private void MetaRow(Table t, params byte[][] values)
        {
            Row r = new Row { handle = nextMeta++, table = t };
            for (int i = 0; i < values.Length; i++) r.values[t.columns[i].tag] = values[i];
            t.rows[r.handle] = r;
            rows[r.handle] = r;
        }

        // ---- rows on disk: handle, value count, then tag, length, bytes per value -------------

        private string RowFile(Row r) { return Path.Combine(root, r.table.name, r.handle.ToString("x8") + ".row"); }

        private void Load(Table t)
        {
            string dir = Path.Combine(root, t.name);
            Directory.CreateDirectory(dir);
            foreach (string f in Directory.GetFiles(dir, "*.row"))
            {
                using (BinaryReader br = new BinaryReader(System.IO.File.OpenRead(f)))
                {
                    Row r = new Row { handle = br.ReadInt32(), table = t };
                    for (int n = br.ReadInt32(); n > 0; n--)
                    {
                        int tag = br.ReadInt32();
                        r.values[tag] = br.ReadBytes(br.ReadInt32());
                    }
                    t.rows[r.handle] = r;
                    rows[r.handle] = r;
                    nextHandle = Math.Max(nextHandle, r.handle + 1);
                    Column uid = t.Uid;
                    double? u = uid == null ? null : r.Number(uid);
                    if (u.HasValue) t.nextUid = Math.Max(t.nextUid, (int)u.Value + 1);
                }
            }
        }

        public void Flush()
        {
            List<Row> write;
            List<string> delete;
            lock (sync)
            {
                write = dirty.Select(r => r.Copy()).ToList();
                delete = new List<string>(gone);
                dirty.Clear();
                gone.Clear();
            }
            foreach (string f in delete) System.IO.File.Delete(f);
            foreach (Row r in write)
            {
                string f = RowFile(r), tmp = f + ".new";
                using (BinaryWriter bw = new BinaryWriter(System.IO.File.Create(tmp)))
                {
                    bw.Write(r.handle);
                    bw.Write(r.values.Count);
                    foreach (KeyValuePair<int, byte[]> v in r.values)
                    {
                        bw.Write(v.Key);
                        bw.Write(v.Value.Length);
                        bw.Write(v.Value);
                    }
                }
                if (System.IO.File.Exists(f)) System.IO.File.Delete(f);
                System.IO.File.Move(tmp, f);
            }
        }

        // ---- changes (lock held by the caller) --------------------------------------------------

        public Row Create(Table t, List<Undo> undo)
        {
            Row r = new Row { handle = nextHandle++, table = t };
            Column uid = t.Uid;
            if (uid != null) r.values[uid.tag] = Int(t.nextUid++);
            t.rows[r.handle] = r;
            rows[r.handle] = r;
            if (undo != null) undo.Add(new Undo { table = t, handle = r.handle });
            dirty.Add(r);
            return r;
        }

        public void Changing(Row r, List<Undo> undo)
        {
            if (undo != null) undo.Add(new Undo { table = r.table, handle = r.handle, before = r.Copy() });
            dirty.Add(r);
        }

        public void Delete(Row r, List<Undo> undo)
        {
            if (!r.table.rows.Remove(r.handle)) return;
            rows.Remove(r.handle);
            if (undo != null) undo.Add(new Undo { table = r.table, handle = r.handle, before = r.Copy() });
            dirty.Remove(r);
            gone.Add(RowFile(r));
        }

        /// <summary>Takes the changes back, the last first; the rows they touched come back as they were.</summary>
        public List<Row> Revert(List<Undo> undo)
        {
            List<Row> touched = new List<Row>();
            for (int i = undo.Count - 1; i >= 0; i--)
            {
                Undo u = undo[i];
                Row current;
                u.table.rows.TryGetValue(u.handle, out current);
                if (current != null)
                {
                    u.table.rows.Remove(u.handle);
                    rows.Remove(u.handle);
                    dirty.Remove(current);
                    gone.Add(RowFile(current));
                    touched.Add(current);
                }
                if (u.before != null)
                {
                    Row r = u.before.Copy();
                    u.table.rows[r.handle] = r;
                    rows[r.handle] = r;
                    gone.Remove(RowFile(r));
                    dirty.Add(r);
                    touched.Add(r);
                }
            }
            undo.Clear();
            return touched;
        }

        /// <summary>Writes a piece of a value: text and bulk at a byte offset, numbers from an element index.</summary>
        public static void Put(Row r, Column c, int sub, int ofs, byte[] data)
        {
            byte[] old;
            r.values.TryGetValue(c.tag, out old);
            if (ColumnType.IsNumber(c.type) && c.type != ColumnType.Uid) ofs = sub * ColumnType.Size(c.type);
            if (ColumnType.IsText(c.type))
            {
                int end = data.Length;
                while (end > 0 && data[end - 1] == 0) end--;
                Array.Resize(ref data, end);
            }
            // a piece at the start begins a new value
            byte[] value = ofs == 0 || old == null ? new byte[ofs + data.Length] : old;
            if (value.Length < ofs + data.Length) Array.Resize(ref value, ofs + data.Length);
            Buffer.BlockCopy(data, 0, value, ofs, data.Length);
            r.values[c.tag] = value;
        }
    }
}
