using System;
using System.Collections.Generic;
using System.IO;

namespace lornevia.data.dicom
{
    /// <summary>
    /// The toolkit's DICOMDIR (PS3.10 and PS3.3 F): the directory records of a file-set, linked
    /// as the file links them (first root record, next record, lower level), read from and
    /// written back to the DICOMDIR file. A record handle is a data set of its own.
    /// </summary>
    public partial class DcmDicomTk
    {
        private const int DIR_FIRST_RECORD = 6;
        private const int DIR_NEXT_RECORD = 8;
        private const int DIR_LOWER_RECORD = 9;
        private const int DIR_FILE_ID = 12;
        private const string MEDIA_DIRECTORY_STORAGE = "1.2.840.10008.1.3.10";

        private class DirMedia
        {
            internal readonly long peer;
            internal JoeStream stream;
            internal bool readOnly;
            internal Root meta;
            internal Root dir;
            internal Node first;
            internal bool changed;

            internal DirMedia()
            {
                this.peer = PeerTable.add(this);
            }
        }

        /// <summary>Opens the directory of a DICOMDIR stream (an empty one starts a new file-set).</summary>
        public static long createDirMedia(long stream, bool @readonly)
        {
            JoeStream s = JoeStream.of(stream);
            DirMedia d = new DirMedia();
            d.stream = s;
            d.readOnly = @readonly;
            s.addRef();
            lock (s)
            {
                if (s.length > 0)
                {
                    s.position = 0;
                    Parser p = new Parser(s);
                    if (!p.ensure(132))
                    {
                        throw new java.lang.IllegalStateException("Not a DICOMDIR file: " + s.name);
                    }
                    d.meta = new Root(syntax(TS_EXPLICIT_LE));
                    p.seek(132);
                    p.readMeta(d.meta);
                    d.dir = new Root(syntax(d.meta.getString(0x00020010)));
                    p.big = d.dir.syntax.big;
                    p.implicitVR = d.dir.syntax.implicitVR;
                    p.readDataSet(d.dir, -1, false);
                    Dictionary<long, Node> at = new Dictionary<long, Node>();
                    Elem records = d.dir.find(0x00041220);
                    if (records != null && records.items != null)
                    {
                        foreach (Node r in records.items)
                        {
                            at[r.offset] = r;
                        }
                        foreach (Node r in records.items)
                        {
                            r.next = link(at, r.getInt(0x00041400, 0));
                            r.lower = link(at, r.getInt(0x00041420, 0));
                        }
                    }
                    d.first = link(at, d.dir.getInt(0x00041200, 0));
                }
                else
                {
                    d.meta = new Root(syntax(TS_EXPLICIT_LE));
                    d.dir = new Root(syntax(TS_EXPLICIT_LE));
                    d.meta.setString(0x00020003, VR_UI, newUID());
                    d.dir.setString(0x00041130, VR_CS, "");
                    d.changed = true;
                }
            }
            return d.peer;
        }

        private static Node link(Dictionary<long, Node> at, int offset)
        {
            Node n;
            return offset != 0 && at.TryGetValue((uint)offset, out n) ? n : null;
        }

        /// <summary>A UID under the UUID root (PS3.5 B.2).</summary>
        internal static string newUID()
        {
            byte[] g = Guid.NewGuid().ToByteArray();
            System.Text.StringBuilder digits = new System.Text.StringBuilder();
            for (bool zero = false; !zero; )
            {
                // the 128 bits divided by ten, the remainder being the next digit
                int rest = 0;
                zero = true;
                for (int i = 0; i < g.Length; i++)
                {
                    int v = (rest << 8) | g[i];
                    g[i] = (byte)(v / 10);
                    rest = v % 10;
                    zero &= g[i] == 0;
                }
                digits.Insert(0, (char)('0' + rest));
            }
            return "2.25." + digits.ToString();
        }

        /// <summary>Writes the file back when it changed and closes the directory.</summary>
        public static void destroyDirMedia(long peer)
        {
            DirMedia d = PeerTable.get<DirMedia>(peer);
            PeerTable.remove(peer);
            try
            {
                if (!d.readOnly && d.changed)
                {
                    writeDirectory(d);
                }
            }
            finally
            {
                d.stream.release();
                d.meta.forget();
                d.dir.forget();
            }
        }

        /// <summary>The first record of the file-set, or a record's next or lower-level record; 0 for none.</summary>
        public static long dcmDirGetRecord(long peer, long record, int which)
        {
            DirMedia d = PeerTable.get<DirMedia>(peer);
            Node n;
            switch (which)
            {
                case DIR_FIRST_RECORD:
                    n = d.first;
                    break;
                case DIR_NEXT_RECORD:
                    n = node(record).next;
                    break;
                case DIR_LOWER_RECORD:
                    n = node(record).lower;
                    break;
                default:
                    throw new java.lang.IllegalArgumentException("Unknown record link " + which);
            }
            return n == null ? 0 : n.peer;
        }

        /// <summary>A new record of the type, not yet linked into the directory.</summary>
        public static long dcmDirCreateRecord(long peer, string recordType)
        {
            DirMedia d = PeerTable.get<DirMedia>(peer);
            Node n = new Node(d.dir);
            n.setString(0x00041430, VR_CS, recordType);
            n.setInt(0x00041410, VR_US, 0xFFFF);
            d.changed = true;
            return n.peer;
        }

        /// <summary>
        /// Sets the file reference of a record: the referenced file ID (given as a path), or the
        /// SOP class, SOP instance and transfer syntax of the referenced file.
        /// </summary>
        public static void dcmDirSetRecordElement(long peer, long record, int element, string value)
        {
            DirMedia d = PeerTable.get<DirMedia>(peer);
            Node n = node(record);
            switch (element)
            {
                case 0:
                    n.setString(0x00041510, VR_UI, value);
                    break;
                case 1:
                    n.setString(0x00041511, VR_UI, value);
                    break;
                case 2:
                    n.setString(0x00041512, VR_UI, value);
                    break;
                case DIR_FILE_ID:
                    n.setString(0x00041500, VR_CS, string.Join("\\", value.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries)));
                    break;
                default:
                    throw new java.lang.IllegalArgumentException("Unknown record element " + element);
            }
            d.changed = true;
        }

        /// <summary>Makes the second record the first of the file-set, or the next or lower record of the first.</summary>
        public static void dcmDirLinkRecords(long peer, long from, long to, int which)
        {
            DirMedia d = PeerTable.get<DirMedia>(peer);
            Node n = to == 0 ? null : node(to);
            switch (which)
            {
                case DIR_FIRST_RECORD:
                    d.first = n;
                    break;
                case DIR_NEXT_RECORD:
                    node(from).next = n;
                    break;
                case DIR_LOWER_RECORD:
                    node(from).lower = n;
                    break;
                default:
                    throw new java.lang.IllegalArgumentException("Unknown record link " + which);
            }
            d.changed = true;
        }

        /// <summary>Takes a record, and the records below it, out of the directory.</summary>
        public static void dcmDirDeleteRecord(long peer, long record)
        {
            DirMedia d = PeerTable.get<DirMedia>(peer);
            Node n = node(record);
            if (d.first == n)
            {
                d.first = n.next;
            }
            foreach (Node r in records(d))
            {
                if (r.next == n)
                {
                    r.next = n.next;
                }
                if (r.lower == n)
                {
                    r.lower = n.next;
                }
            }
            n.next = null;
            d.changed = true;
        }

        /// <summary>A file-set attribute (or the file's media SOP instance UID) as text.</summary>
        public static string dcmDirGetFilesetAttrib(long peer, int tag)
        {
            DirMedia d = PeerTable.get<DirMedia>(peer);
            Root from = (tag >> 16) == 2 ? d.meta : d.dir;
            Elem e = from.find(tag);
            if (e == null || e.value == null)
            {
                return null;
            }
            if (isText(e.vr))
            {
                return from.getString(tag);
            }
            return from.getInt(tag, 0).ToString();
        }

        /// <summary>The records as the file holds them: each followed by those below it, then by the next.</summary>
        private static List<Node> records(DirMedia d)
        {
            List<Node> all = new List<Node>();
            walk(d.first, all);
            return all;
        }

        private static void walk(Node r, List<Node> all)
        {
            for (; r != null && !all.Contains(r); r = r.next)
            {
                all.Add(r);
                walk(r.lower, all);
            }
        }

        /// <summary>
        /// Writes the DICOMDIR: its file meta information and the directory data set, with every
        /// record offset taken from where the record lands in the file.
        /// </summary>
        private static void writeDirectory(DirMedia d)
        {
            d.meta.put(0x00020001, VR_OB).value = new byte[] { 0, 1 };
            d.meta.setString(0x00020002, VR_UI, MEDIA_DIRECTORY_STORAGE);
            if (d.meta.find(0x00020003) == null)
            {
                d.meta.setString(0x00020003, VR_UI, newUID());
            }
            d.meta.setString(0x00020010, VR_UI, TS_EXPLICIT_LE);
            d.meta.setString(0x00020012, VR_UI, implClassUID ?? DEFAULT_IMPL_UID);
            d.meta.setString(0x00020013, VR_SH, implVersion ?? DEFAULT_IMPL_VERSION);
            d.dir.syntax = syntax(TS_EXPLICIT_LE);
            if (d.dir.find(0x00041130) == null)
            {
                d.dir.setString(0x00041130, VR_CS, "");
            }
            d.dir.setInt(0x00041212, VR_US, 0);
            List<Node> all = records(d);
            Elem seq = d.dir.put(0x00041220, VR_SQ);
            seq.items = all;
            JoeMem m = new JoeMem(0);
            m.addRef();
            writeMeta(d.meta, m);
            byte[] head = m.toArray();
            m.release();
            // the first pass finds where each record lands, the second writes the offsets
            for (int pass = 0; pass < 2; pass++)
            {
                Node last = d.first;
                while (last != null && last.next != null)
                {
                    last = last.next;
                }
                d.dir.setInt(0x00041200, VR_UL, d.first == null ? 0 : (int)d.first.offset);
                d.dir.setInt(0x00041202, VR_UL, last == null ? 0 : (int)last.offset);
                foreach (Node r in all)
                {
                    r.setInt(0x00041400, VR_UL, r.next == null ? 0 : (int)r.next.offset);
                    r.setInt(0x00041420, VR_UL, r.lower == null ? 0 : (int)r.lower.offset);
                    if (r.find(0x00041410) == null)
                    {
                        r.setInt(0x00041410, VR_US, 0xFFFF);
                    }
                }
                MemoryStream body = new MemoryStream();
                Output o = new Output(body, d.dir.syntax);
                o.count = head.Length;
                foreach (Elem e in d.dir.elems)
                {
                    writeElem(o, e, d.dir);
                }
                if (pass == 1)
                {
                    lock (d.stream)
                    {
                        d.stream.position = 0;
                        d.stream.write(head);
                        d.stream.write(body.ToArray());
                        d.stream.setLength(head.Length + body.Length);
                    }
                }
            }
            d.changed = false;
        }
    }
}
