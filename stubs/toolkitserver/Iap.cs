// Stands in for what the toolkit servers (prserver.exe, hcserver.exe, dbserver.exe) share: the IMS
// Access Protocol as lornevia.toolkit.Connection, Core and Proxy speak it, over a TCP port.
//
// A client connects and sends a 24-byte request (short 1, short 0, ints major, minor, mode, process
// id, 0); the server answers (1,2) major, minor, client handle, capacity and (2,2) the client's
// handle range. Every later message starts with a 32-bit type (16-bit type and minor from the
// server) and a 32-bit length in 4-byte words. The server keeps, for every client, the objects it
// creates (Create/Destroy/Watch), the events it selects, the links it makes, the properties it
// sets and queries, the atoms it interns and names; it answers pings, hands out handle ranges and
// passes object-specific messages (106) to the object's class. Its administrator answers inquiries
// about the run queue and connection paths. A server ends a few seconds after its
// last client has gone (or when told to shut down), unless it was started as a daemon.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Toolkit.Server
{
    /// <summary>A message from a client, read in order; floats and doubles at their alignment.</summary>
    public sealed class Message
    {
        public readonly byte[] data;
        public int pos;

        public Message(byte[] data, int pos)
        {
            this.data = data;
            this.pos = pos;
        }

        public int Type { get { return BitConverter.ToInt32(data, 0); } }
        public int Remaining { get { return data.Length - pos; } }

        public int Int() { int v = BitConverter.ToInt32(data, pos); pos += 4; return v; }
        public short Short() { short v = BitConverter.ToInt16(data, pos); pos += 2; return v; }
        public sbyte Byte() { return (sbyte)data[pos++]; }
        public float Float() { Align(4); float v = BitConverter.ToSingle(data, pos); pos += 4; return v; }
        public double Double() { Align(8); double v = BitConverter.ToDouble(data, pos); pos += 8; return v; }
        public void Align(int n) { pos = (pos + n - 1) / n * n; }

        public byte[] Bytes(int n)
        {
            n = Math.Max(0, Math.Min(n, Remaining));
            byte[] b = new byte[n];
            Buffer.BlockCopy(data, pos, b, 0, n);
            pos += n;
            return b;
        }

        /// <summary>A NUL-terminated 8-bit string (the bytes kept as Latin-1 characters).</summary>
        public string String()
        {
            int end = pos;
            while (end < data.Length && data[end] != 0) end++;
            string s = Latin1.GetString(data, pos, end - pos);
            pos = Math.Min(end + 1, data.Length);
            return s;
        }

        /// <summary>A string of 16-bit characters ended by a 16-bit zero.</summary>
        public string WideString()
        {
            StringBuilder sb = new StringBuilder();
            for (char c; pos + 1 < data.Length && (c = (char)Short()) != 0; ) sb.Append(c);
            return sb.ToString();
        }

        public static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
    }

    /// <summary>
    /// A message to a client: 16-bit type and minor, the length word, then the fields, each right
    /// after the one before (the client reads them so); Align pads where the client aligns.
    /// </summary>
    public sealed class Writer
    {
        private readonly MemoryStream stream = new MemoryStream();

        public Writer(int type, int minor)
        {
            Short((short)type).Short((short)minor).Int(0);
        }

        public Writer(int type) : this(type, 0) { }

        /// <summary>A reply of an object: target, reply type, then what the reply carries.</summary>
        public static Writer Reply(int target, int type) { return new Writer(12).Int(target).Int(type); }

        /// <summary>An event of an object: target and event type, then the event's fields.</summary>
        public static Writer Event(int target, int type) { return new Writer(4).Int(target).Int(type); }

        /// <summary>An error about an object: target, sequence, major and minor code, then a text.</summary>
        public static Writer Error(int target, int major, int minor, string text)
        {
            return new Writer(3).Int(target).Int(0).Int(major).Int(minor).String(text ?? "");
        }

        public int Length { get { return (int)stream.Length; } }
        public Writer Int(int v) { stream.Write(BitConverter.GetBytes(v), 0, 4); return this; }
        public Writer Short(short v) { stream.Write(BitConverter.GetBytes(v), 0, 2); return this; }
        public Writer Byte(int v) { stream.WriteByte((byte)v); return this; }
        public Writer Float(float v) { stream.Write(BitConverter.GetBytes(v), 0, 4); return this; }
        public Writer Double(double v) { stream.Write(BitConverter.GetBytes(v), 0, 8); return this; }
        public Writer Bytes(byte[] b) { return Bytes(b, 0, b.Length); }
        public Writer Bytes(byte[] b, int ofs, int len) { stream.Write(b, ofs, len); return this; }
        public Writer String(string s) { Bytes(Message.Latin1.GetBytes(s ?? "")); return Byte(0); }
        public Writer Long(long v) { stream.Write(BitConverter.GetBytes(v), 0, 8); return this; }

        public Writer Align(int n)
        {
            while (stream.Length % n != 0) stream.WriteByte(0);
            return this;
        }

        public byte[] ToArray()
        {
            Align(4);
            byte[] b = stream.ToArray();
            Buffer.BlockCopy(BitConverter.GetBytes(b.Length / 4), 0, b, 4, 4);
            return b;
        }
    }

    /// <summary>A server object: made by a client's Create (or Watch of a handle the server knows).</summary>
    public class ServerObject
    {
        public int handle;
        public int type;
        public Client owner;
        public Server server;

        /// <summary>An object-specific message (106): its type and what follows the type.</summary>
        public virtual void Specific(int message, Message m, Client from) { }

        /// <summary>A link made (or removed) between this object and another (107, 109).</summary>
        public virtual void Linked(int type, ServerObject other, bool asSource, bool add) { }

        public virtual void Destroyed() { }

        /// <summary>A client has selected (asked to be sent) the events of a type of this object.</summary>
        public virtual void Selected(int type, Client c) { }

        /// <summary>The key every request that waits for a reply carries first.</summary>
        public Writer Reply(int type, int key) { return Writer.Reply(handle, type).Int(key); }

        /// <summary>Sends an event to every client that selected its type on this object.</summary>
        public void Raise(int type, Writer evt)
        {
            foreach (Client c in server.Selecting(handle, type)) c.Send(evt);
        }
    }

    /// <summary>
    /// The server's administrator (fixed handle 1014): its inquiries (499) about the run queue and the objects
    /// upstream of one are answered for a server that runs nothing in the background: no entry is queued and
    /// no path is traced.
    /// </summary>
    public sealed class Administrator : ServerObject
    {
        public override void Specific(int message, Message m, Client from)
        {
            if (message != 499) return;
            int key = m.Int();
            short inquiry = m.Short();
            m.Short();                                                         // format
            m.Short();                                                         // element count
            m.Short();
            m.Int();
            // reply CTL_INFO: key, inquiry, format Bits32, element count, status Okay, 0
            Writer w = Reply(51, key).Short(inquiry).Short(2);
            if (inquiry == 13)                                                 // run queue: completed, canceled, waiting, entries
                w.Short(4).Short(0).Int(0).Int(0).Int(0).Int(0).Int(0);
            else if (inquiry == 9)                                             // connection path: depth, direction
            {
                m.Int();                                                       // start
                m.Int();                                                       // depth
                w.Short(2).Short(0).Int(0).Int(0).Int(m.Int());
            }
            else
                w.Short(0).Short(2).Int(0);                                    // status Unknown
            from.Send(w);
        }
    }

    /// <summary>One client connection.</summary>
    public sealed class Client
    {
        public readonly Server server;
        public readonly int id;
        public int process;
        private readonly Socket socket;
        private readonly object sendLock = new object();

        public Client(Server server, Socket socket, int id)
        {
            this.server = server;
            this.socket = socket;
            this.id = id;
        }

        public void Send(Writer w) { Send(w.ToArray()); }

        public void Send(byte[] b)
        {
            lock (sendLock)
            {
                try { socket.Send(b); }
                catch (Exception) { }
            }
        }

        private bool Read(byte[] b, int ofs, int len)
        {
            while (len > 0)
            {
                int n;
                try { n = socket.Receive(b, ofs, len, SocketFlags.None); }
                catch (Exception) { return false; }
                if (n <= 0) return false;
                ofs += n;
                len -= n;
            }
            return true;
        }

        public void Run()
        {
            try
            {
                byte[] hello = new byte[24];
                if (!Read(hello, 0, 24)) return;
                int major = BitConverter.ToInt32(hello, 4), minor = BitConverter.ToInt32(hello, 8);
                process = BitConverter.ToInt32(hello, 16);
                int start = server.NextRange();
                Send(new Writer(1, 2).Int(major).Int(minor).Int(start).Int(server.capacity));
                Send(new Writer(2, 2).Int(start).Int(start + 0xFFFF).Int(0).Int(0));
                byte[] head = new byte[8];
                while (Read(head, 0, 8))
                {
                    int length = BitConverter.ToInt32(head, 4) * 4;
                    if (length < 8) break;
                    byte[] data = new byte[length];
                    Buffer.BlockCopy(head, 0, data, 0, 8);
                    if (!Read(data, 8, length - 8)) break;
                    try { server.Dispatch(this, new Message(data, 8)); }
                    catch (Exception e) { server.Log("message " + BitConverter.ToInt32(data, 0) + ": " + e); }
                }
            }
            finally
            {
                try { socket.Close(); } catch (Exception) { }
                server.Gone(this);
            }
        }
    }

    /// <summary>
    /// A property of an object: its type, element width (Core.Format 0, 1, 2) and elements, and when
    /// it was set (properties set later have higher serials).
    /// </summary>
    public sealed class Property
    {
        public int type, format, count;
        public byte[] data;
        public long serial;

        public int Int(int i) { return 4 * i + 4 <= data.Length ? BitConverter.ToInt32(data, 4 * i) : 0; }
        public float Float(int i) { return 4 * i + 4 <= data.Length ? BitConverter.ToSingle(data, 4 * i) : 0; }
    }

    public class Server
    {
        public readonly Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly int port;
        public readonly int capacity;
        private readonly bool daemon;
        private readonly object sync = new object();
        private readonly Dictionary<int, ServerObject> objects = new Dictionary<int, ServerObject>();
        private readonly Dictionary<long, Property> properties = new Dictionary<long, Property>();
        private readonly Dictionary<long, List<Client>> selections = new Dictionary<long, List<Client>>();
        private readonly Dictionary<string, int> atoms = new Dictionary<string, int>();
        private readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private readonly List<Client> clients = new List<Client>();
        private int ranges;
        private int clientCount;
        private int serial;
        private int linger = 5;
        private readonly bool verbose;

        /// <summary>Makes the server object for a Create of the given type (null: a plain object).</summary>
        public Func<int, ServerObject> factory = type => null;

        public Server(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("-")) continue;
                string key = args[i].Substring(1);
                string value = i + 1 < args.Length && !args[i + 1].StartsWith("-") ? args[++i] : "";
                // -default and -prdefault come in numbers: keep them all
                options[options.ContainsKey(key) ? key + "." + i : key] = value;
            }
            port = Int("port", 5102);
            capacity = Int("msgsize", 65536);
            daemon = String("daemon", "no").Equals("yes", StringComparison.OrdinalIgnoreCase);
            verbose = Int("debug", 0) > 0;
            Adopt(new Administrator { handle = 1014, type = 100 }, null);
        }

        public string String(string key, string def)
        {
            string v;
            return options.TryGetValue(key, out v) && v.Length > 0 ? v : def;
        }

        public int Int(string key, int def)
        {
            int v;
            return int.TryParse(String(key, ""), out v) ? v : def;
        }

        public void Log(string text)
        {
            if (verbose) Console.Error.WriteLine(text);
        }

        public int NextRange()
        {
            lock (sync) return (++ranges) << 16;
        }

        /// <summary>Serves the port until no client is left (at once for a daemon: never).</summary>
        public void Run()
        {
            TcpListener listener = new TcpListener(IPAddress.Any, port);
            try { listener.Start(); }
            catch (SocketException e)
            {
                // -2 to the client that started it: a communications setup error
                Console.Error.WriteLine("port " + port + ": " + e.Message);
                Environment.Exit(254);
            }
            bool ending = false;
            new Thread(() =>
            {
                for (;;)
                {
                    Thread.Sleep(1000);
                    lock (sync)
                    {
                        if (daemon || clientCount > 0 || --linger > 0) continue;
                        ending = true;
                    }
                    // ends the accepting below, and with it the server (its other threads are background ones)
                    listener.Stop();
                    return;
                }
            }) { IsBackground = true }.Start();
            for (;;)
            {
                Socket s;
                try { s = listener.AcceptSocket(); }
                catch (Exception) when (ending) { return; }
                s.NoDelay = true;
                Client c;
                lock (sync)
                {
                    c = new Client(this, s, ++serial);
                    clients.Add(c);
                    clientCount = clients.Count;
                }
                new Thread(c.Run) { IsBackground = true }.Start();
            }
        }

        public void Gone(Client c)
        {
            List<ServerObject> owned = new List<ServerObject>();
            lock (sync)
            {
                clients.Remove(c);
                clientCount = clients.Count;
                foreach (ServerObject o in objects.Values) if (o.owner == c) owned.Add(o);
                foreach (ServerObject o in owned) objects.Remove(o.handle);
                foreach (List<Client> l in selections.Values) l.Remove(c);
                if (clientCount == 0) linger = Math.Max(linger, 5);
            }
            foreach (ServerObject o in owned) o.Destroyed();
        }

        public ServerObject Find(int handle)
        {
            lock (sync)
            {
                ServerObject o;
                return objects.TryGetValue(handle, out o) ? o : null;
            }
        }

        /// <summary>The objects the clients made, as they are now.</summary>
        public List<ServerObject> Objects()
        {
            lock (sync) return new List<ServerObject>(objects.Values);
        }

        /// <summary>Puts an object the server made itself (e.g. for a Watch) under its handle.</summary>
        public void Adopt(ServerObject o, Client owner)
        {
            o.server = this;
            o.owner = owner;
            lock (sync) objects[o.handle] = o;
        }

        /// <summary>Called for a handle no Create made: an object the server can produce (or null).</summary>
        public Func<int, Client, ServerObject> watched = (handle, client) => null;

        public List<Client> Selecting(int handle, int type)
        {
            lock (sync)
            {
                List<Client> l;
                return selections.TryGetValue(Key(handle, type), out l) ? new List<Client>(l) : new List<Client>();
            }
        }

        private static long Key(int a, int b) { return ((long)a << 32) | (uint)b; }

        public int Atom(string name, bool create)
        {
            lock (sync)
            {
                int atom;
                if (atoms.TryGetValue(name, out atom)) return atom;
                if (!create) return 0;
                atom = 0x1000 + atoms.Count;
                atoms[name] = atom;
                names[atom] = name;
                return atom;
            }
        }

        public string AtomName(int atom)
        {
            lock (sync)
            {
                string name;
                return names.TryGetValue(atom, out name) ? name : "";
            }
        }

        /// <summary>A property of an object by the name of its atom (null when unset).</summary>
        public Property GetProperty(int handle, string name)
        {
            int atom = Atom(name, false);
            return atom == 0 ? null : GetProperty(handle, atom);
        }

        public Property GetProperty(int handle, int name)
        {
            lock (sync)
            {
                Property p;
                return properties.TryGetValue(Key(handle, name), out p) ? p : null;
            }
        }

        private long propertySerial;

        public void SetProperty(int handle, int name, Property p)
        {
            lock (sync)
            {
                if (p != null) p.serial = ++propertySerial;
                if (p == null) properties.Remove(Key(handle, name));
                else properties[Key(handle, name)] = p;
            }
            // the property event: its name and whether it was deleted
            Writer evt = Writer.Event(handle, 1).Int(name).Int(p == null ? 1 : 0);
            foreach (Client c in Selecting(handle, 1)) c.Send(evt);
        }

        /// <summary>Hook for messages the core does not know; true when handled.</summary>
        public Func<Client, int, Message, bool> extra = (c, type, m) => false;

        /// <summary>Counts the messages dispatched, so that a renderer can tell when something may have changed.</summary>
        public int changes;

        public void Dispatch(Client c, Message m)
        {
            int type = m.Type;
            Interlocked.Increment(ref changes);
            switch (type)
            {
                case 101:   // create: handle, type
                {
                    int handle = m.Int(), otype = m.Int();
                    ServerObject o = factory(otype) ?? new ServerObject();
                    o.handle = handle;
                    o.type = otype;
                    Adopt(o, c);
                    break;
                }
                case 102:   // destroy: handle
                {
                    int handle = m.Int();
                    ServerObject o;
                    lock (sync)
                    {
                        if (objects.TryGetValue(handle, out o)) objects.Remove(handle);
                    }
                    if (o != null) o.Destroyed();
                    break;
                }
                case 103:   // watch: handle, add
                {
                    int handle = m.Int();
                    if (m.Int() != 0 && Find(handle) == null)
                    {
                        ServerObject o = watched(handle, c);
                        if (o != null) Adopt(o, c);
                    }
                    break;
                }
                case 104:   // select: handle, add, event type
                {
                    int handle = m.Int();
                    bool add = m.Int() != 0;
                    int evt = m.Int();
                    lock (sync)
                    {
                        List<Client> l;
                        if (!selections.TryGetValue(Key(handle, evt), out l)) selections[Key(handle, evt)] = l = new List<Client>();
                        if (add && !l.Contains(c)) l.Add(c);
                        if (!add) l.Remove(c);
                    }
                    ServerObject o = add ? Find(handle) : null;
                    if (o != null) o.Selected(evt, c);
                    break;
                }
                case 106:   // object specific: handle, message type, payload
                {
                    int handle = m.Int(), message = m.Int();
                    ServerObject o = Find(handle);
                    if (o == null)
                    {
                        o = watched(handle, c);
                        if (o != null) Adopt(o, c);
                    }
                    if (o != null) o.Specific(message, m, c);
                    break;
                }
                case 107:   // connect: link type, source, sink, add
                case 109:   // connect with a label
                {
                    int link = m.Int(), source = m.Int(), sink = m.Int();
                    bool add = m.Int() != 0;
                    ServerObject from = Find(source), to = Find(sink);
                    if (from != null) from.Linked(link, to, true, add);
                    if (to != null) to.Linked(link, from, false, add);
                    break;
                }
                case 110:   // a further handle range
                {
                    int start = NextRange();
                    c.Send(new Writer(6).Int(start).Int(start + 0xFFFF));
                    break;
                }
                case 121:   // property set: handle, name, type, format, count, 0, elements
                {
                    int handle = m.Int(), name = m.Int();
                    Property p = new Property { type = m.Int(), format = m.Int(), count = m.Int() };
                    m.Int();
                    p.data = m.Bytes(p.count * (p.format == 2 ? 4 : p.format == 1 ? 2 : 1));
                    SetProperty(handle, name, p);
                    break;
                }
                case 122:   // property query: handle, name, type, key
                {
                    int handle = m.Int(), name = m.Int(), ptype = m.Int(), key = m.Int();
                    Property p = GetProperty(handle, name);
                    Writer w = new Writer(11).Int(handle).Int(key).Int(name).Int(p != null ? p.type : ptype);
                    if (p == null) w.Int(0).Int(0);
                    else w.Int(p.format).Int(p.count).Bytes(p.data);
                    c.Send(w);
                    break;
                }
                case 123:   // property delete: handle, name
                {
                    int handle = m.Int();
                    SetProperty(handle, m.Int(), null);
                    break;
                }
                case 201:   // atom: 0 to create (1 to look up only), key, name
                {
                    bool create = m.Int() == 0;
                    int key = m.Int();
                    c.Send(new Writer(21).Int(Atom(m.String(), create)).Int(key));
                    break;
                }
                case 202:   // atom name: atom, key
                {
                    int atom = m.Int(), key = m.Int();
                    c.Send(new Writer(22).Int(atom).Int(key).String(AtomName(atom)));
                    break;
                }
                case 301:   // shutdown: grace (s), conditional (only when no other client is left)
                {
                    int grace = m.Int();
                    bool conditional = m.Int() != 0;
                    lock (sync)
                    {
                        if (!daemon && (!conditional || clients.Count <= 1)) linger = Math.Max(1, grace);
                    }
                    break;
                }
                case 302:   // ping: key, sync
                    c.Send(new Writer(31).Int(m.Int()));
                    break;
                case 303:   // flush
                    break;
                default:
                    if (!extra(c, type, m)) Log("unknown message " + type);
                    break;
            }
        }
    }
}
