// Stands in for prserver.exe, the toolkit's imaging (rendering) server that
// lornevia.toolkit.imaging.ImagingConnection starts. It keeps the objects the client makes and
// answers every request the client waits for with a reply of the shape the client reads. What it
// keeps is real: a raster holds the pixels imported into it (from the file the client names, asking
// the client for them when a display or an export needs them) and exports them again as a file the
// client maps (an export of pixels still to be pulled is answered once they are imported, a writable
// one at once when the raster has asked the client for them: that is how the client hands them over;
// what the client writes into a writable export are the raster's pixels once it releases it);
// a virtual window exports its picture (its viewport and the virtual windows placed in it, drawn as
// a screen window's); a multiplexor links the state at its position; a coordinate transformer maps
// points unchanged; the registrar numbers the names it is asked for and makes the singletons asked
// for. Screen windows show their viewports, with their texts and graphics, in the client's windows,
// and find the texts and graphics near a point of theirs (Display.cs, Overlay.cs, Screen.cs); 2D measurements measure shapes and pixels (Measure.cs);
// slice stacks are reformatted and measured in 3D (Volume3D.cs); thresholds, seeds and bit planes
// make binary planes of a raster and export their outlines (Bitplane.cs); an interposer captures a
// raster's image into another raster (once its pixels are in).
// Timers, runs and the queries not named there report an idle server with nothing found. Licence
// options are not read.
using System;
using System.Collections.Generic;
using System.IO;
using Toolkit.Server;

namespace Imaging
{
    /// <summary>A raster: its options (size, pixel format) and the pixels imported into it.</summary>
    public sealed class Raster : Node
    {
        public readonly SortedDictionary<int, int> options = new SortedDictionary<int, int>();
        public byte[] pixels;
        private double[] frame = { 0, 0, 0, 1, 0, 0, 0, 1, 0 };
        private int computed = -1;

        /// <summary>Where the raster lies: its origin, row and column directions (origin in units of the column spacing).</summary>
        public double[] Frame { get { return frame; } }

        private int pullKey;
        private Client puller;
        private bool engaged;

        /// <summary>
        /// The pixels for a display: when there are none yet and the client lets the raster pull them,
        /// the client is told once that the raster is engaged (it then imports them).
        /// </summary>
        public byte[] Need()
        {
            Reformat input = Input(1) as Reformat;
            if (input != null)
            {
                // a raster fed by a reformat holds its image, made again after any change
                int changes = server.changes;
                if (computed != changes)
                {
                    computed = changes;
                    Raster like;
                    double[] values = input.Compute(out like);
                    if (values == null) return pixels = null;
                    int bits = like.Option(13, 16), skip = like.Option(14, 0), step = Math.Max(1, (bits + skip + 7) / 8);
                    byte[] image = new byte[values.Length * step];
                    for (int i = 0; i < values.Length; i++)
                    {
                        long v = (long)Math.Round(values[i]);
                        for (int b = 0; b < step; b++) image[i * step + b] = (byte)(v >> (8 * b));
                    }
                    options[16] = input.width;
                    options[17] = input.height;
                    options[13] = bits;
                    options[14] = skip;
                    options[12] = like.Option(12, 0);
                    pixels = image;
                }
                return pixels;
            }
            Client to = null;
            int key = 0;
            lock (this)
            {
                if (pixels == null && pullKey != 0 && !engaged)
                {
                    engaged = true;
                    to = puller;
                    key = pullKey;
                }
            }
            if (to != null) to.Send(Reply(295, key).Int(2));
            return pixels;
        }

        /// <summary>Whether the image is in: its pixels, and those of the slices a reformat feeding it cuts.</summary>
        public bool Ready()
        {
            Reformat input = Input(1) as Reformat;
            SliceStack stack = input == null ? null : input.Input(14) as SliceStack;
            return (stack == null || stack.Ready()) && Need() != null;
        }

        /// <summary>Takes another raster's image: its options and a copy of its pixels.</summary>
        public void Take(Raster other)
        {
            byte[] image = other.Need();
            lock (this)
            {
                foreach (KeyValuePair<int, int> o in other.options) options[o.Key] = o.Value;
                pixels = image == null ? null : (byte[])image.Clone();
            }
        }

        public int Option(int key, int def) { int v; return options.TryGetValue(key, out v) ? v : def; }
        public int Width { get { return Option(16, 0); } }
        public int Height { get { return Option(17, 0); } }
        public int Bytes { get { return Width * Height * Math.Max(1, (Option(13, 8) + Option(14, 0) + 7) / 8); } }

        /// <summary>Reads (key, type, value) options up to the end marker (key -1) or the byte count.</summary>
        public static void ReadOptions(Message m, int bytes, IDictionary<int, int> into)
        {
            for (int end = m.pos + bytes; m.pos + 12 <= end; )
            {
                int key = m.Int(), type = m.Int();
                int value = type == 29 ? (int)m.Float() : m.Int();
                if (key == -1) break;
                into[key] = value;
            }
        }

        private Writer Options(Writer w)
        {
            foreach (KeyValuePair<int, int> o in options) w.Int(o.Key).Int(21).Int(o.Value);
            return w.Int(-1).Int(21).Int(-1);
        }

        private int OptionBytes { get { return (options.Count + 1) * 12; } }

        private readonly List<Action> waiting = new List<Action>();

        /// <summary>The keys of the exports the client may write into (mode WriteOnce or ReadWrite).</summary>
        private readonly HashSet<int> writable = new HashSet<int>();

        /// <summary>Exports the pixels (blank when there are none) as a file the client maps.</summary>
        private void Export(Client from, int key, int domain, int mode)
        {
            if (mode != 0)
                lock (this) writable.Add(key);
            string file = Prserver.Store(server, "R" + handle.ToString("x") + "." + key, pixels ?? new byte[Bytes]);
            int size = pixels != null ? pixels.Length : Bytes;
            Writer w = Reply(173, key).Int(key).Int(0).Int(domain).Int(mode).Int(OptionBytes).Int(0)
                .Int(file.Length + 1).Int(0).Int(size);
            from.Send(Options(w).String(file));
        }

        public override void Specific(int message, Message m, Client from)
        {
            switch (message)
            {
                case 298:                                                        // set info: options
                    ReadOptions(m, m.Remaining, options);
                    break;
                case 532:                                                        // info
                {
                    Writer w = Reply(170, m.Int()).Int(OptionBytes).Int(Bytes).Int(0).Int(Bytes);
                    from.Send(Options(w));
                    break;
                }
                case 536:                                                        // frame: origin, row, column
                    for (int i = 0; i < 9; i++) frame[i] = m.Double();
                    break;
                case 537:                                                        // frame query: vectors, then the key
                {
                    int key = m.Int();
                    Writer w = Writer.Reply(handle, 172);
                    foreach (double d in frame) w.Double(d);
                    from.Send(w.Int(key));
                    break;
                }
                case 554:                                                        // import from a file
                {
                    int key = m.Int();
                    long offset = ((long)m.Int() << 32) | (uint)m.Int();
                    int at = m.Int(), bytes = m.Int();
                    m.Int();
                    string file = m.WideString();
                    m.pos = 16 + at;
                    ReadOptions(m, bytes, options);
                    int status = 0;
                    try
                    {
                        using (FileStream fs = File.OpenRead(file))
                        {
                            fs.Position = offset;
                            pixels = new byte[Bytes > 0 ? Bytes : (int)Math.Max(0, fs.Length - offset)];
                            for (int got = 0, n; got < pixels.Length && (n = fs.Read(pixels, got, pixels.Length - got)) > 0; ) got += n;
                        }
                    }
                    catch (Exception e)
                    {
                        server.Log("import " + file + ": " + e.Message);
                        status = 1;
                    }
                    from.Send(Reply(299, key).Int(status).Int(0));
                    // loading finished: operation, size, bits, skip, bytes
                    Raise(274, Writer.Event(handle, 274).Int(0).Int(Width).Int(Height).Int(Option(13, 8)).Int(Option(14, 0)).Int(Bytes));
                    List<Action> exports;
                    lock (this)
                    {
                        exports = new List<Action>(waiting);
                        waiting.Clear();
                    }
                    foreach (Action export in exports) export();
                    break;
                }
                case 538:                                                        // export: key, domain, mode, options
                {
                    int key = m.Int(), domain = m.Int(), mode = m.Int(), bytes = m.Int();
                    Dictionary<int, int> asked = new Dictionary<int, int>();
                    ReadOptions(m, bytes, asked);
                    // pixels the raster may still pull from the client: exported once they are imported (a
                    // writable export once the raster asked for them is how the client hands them over: at once)
                    bool defer;
                    lock (this)
                    {
                        defer = pixels == null && pullKey != 0 && (mode == 0 || !engaged);
                        if (defer) waiting.Add(() => Export(from, key, domain, mode));
                    }
                    if (defer) Need();
                    else Export(from, key, domain, mode);
                    break;
                }
                case 539:                                                        // export released
                case 555:
                {
                    // what the client wrote into a writable export are the raster's pixels
                    int key = m.Int();
                    string name = "R" + handle.ToString("x") + "." + key;
                    lock (this)
                        if (writable.Remove(key))
                            pixels = Prserver.Load(server, name);
                    Prserver.Release(server, name);
                    break;
                }
                case 294:                                                        // pull: key, on/off: on
                {
                    int key = m.Int();
                    bool on = m.Int() != 0;
                    lock (this)
                    {
                        pullKey = on ? key : 0;
                        puller = on ? from : null;
                        engaged = false;
                    }
                    if (on) from.Send(Reply(295, key).Int(1));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A virtual (off-screen) window: exports its picture at its size and format, as a screen window draws
    /// it (the viewport linked into it), with the virtual windows placed in it drawn at their places.
    /// </summary>
    public sealed class VirtualWindow : Node
    {
        private int width, height, format, bits;
        private int exports;
        private VirtualWindow parent;
        private int x, y, w, h;

        /// <summary>The window's picture: its viewport, then the windows placed in it, each at its place.</summary>
        public int[] Render(int width, int height)
        {
            int[] rgb = ScreenWindow.Render(this, width, height);
            foreach (ServerObject o in server.Objects())
            {
                VirtualWindow c = o as VirtualWindow;
                if (c == null || c.parent != this || c.w <= 0 || c.h <= 0) continue;
                int[] inner = c.Render(c.w, c.h);
                for (int j = Math.Max(0, -c.y); j < c.h && c.y + j < height; j++)
                    for (int i = Math.Max(0, -c.x); i < c.w && c.x + i < width; i++) rgb[(c.y + j) * width + c.x + i] = inner[j * c.w + i];
            }
            return rgb;
        }

        /// <summary>Whether the images it shows are in (asking for them): its viewport's and those of the windows in it.</summary>
        private bool Ready()
        {
            Viewport view = Input(2) as Viewport;
            foreach (ServerObject o in server.Objects())
                if (o is VirtualWindow && ((VirtualWindow)o).parent == this && !((VirtualWindow)o).Ready()) return false;
            return view == null || view.Source() == null || view.Source().Ready();
        }

        public override void Specific(int message, Message m, Client from)
        {
            switch (message)
            {
                case 20030309:                                                   // open: size, format, bits
                    width = m.Int();
                    height = m.Int();
                    format = m.Short();
                    bits = m.Short();
                    break;
                case 20030004:                                                   // position: place, the window it concerns
                {
                    int px = m.Int(), py = m.Int(), pw = m.Int(), ph = m.Int();
                    VirtualWindow up = server.Find(m.Int()) as VirtualWindow;
                    if (up == null) break;
                    // the window linked into the other is placed in it (a viewer's pane in its canvas), else this one in up
                    VirtualWindow child = All(2).Contains(up) ? up : this;
                    child.parent = child == this ? up : this;
                    child.x = px; child.y = py; child.w = pw; child.h = ph;
                    break;
                }
                case 20030306:                                                   // export: key, cookie, element
                {
                    int key = m.Int(), cookie = m.Int();
                    int bytes = format == 4 ? 4 : format == 7 ? 3 : format == 2 || format == 0 ? 1 : 2;
                    int ext = ++exports;
                    // exported once the images it shows are in (asked for while waiting)
                    new System.Threading.Thread(() =>
                    {
                        for (int i = 0; i < 200 && !Ready(); i++) System.Threading.Thread.Sleep(50);
                        byte[] surface = new byte[Math.Max(0, width * height * bytes)];
                        int[] rgb = Render(width, height);
                        // the pixels as 0xRRGGBB in the surface's bytes, lowest first (blue, green, red)
                        for (int i = 0; i < rgb.Length; i++)
                            for (int b = 0; b < bytes && b < 3; b++) surface[i * bytes + b] = (byte)(rgb[i] >> (8 * b));
                        string file = Prserver.Store(server, "V" + handle.ToString("x") + "." + ext, surface);
                        // key, 0, cookie, no text, no geometry, 0; the image buffer; its size, format and pitch
                        Writer w = Reply(20030307, key).Int(0).Int(cookie).Int(0).Int(0).Int(0);
                        w.Int(ext).Long(0).String(file).Int(surface.Length).Long(0);
                        from.Send(w.Int(width).Int(height).Short((short)format).Short((short)bits).Int(width));
                    }) { IsBackground = true }.Start();
                    break;
                }
                case 20019999:                                                   // export released: 1, buffer
                    m.Int();
                    Prserver.Release(server, "V" + handle.ToString("x") + "." + m.Int());
                    break;
                default: base.Specific(message, m, from); break;
            }
        }
    }

    /// <summary>A multiplexor (122): its states' links (upstream, downstream, link type); the state at its position is linked.</summary>
    public sealed class Multiplexor : Node
    {
        private readonly Dictionary<int, List<int[]>> states = new Dictionary<int, List<int[]>>();
        private int position = int.MinValue;

        public override void Specific(int message, Message m, Client from)
        {
            if (message == 656)                                                  // connect: count, define, the state, its links
            {
                int count = m.Short(), define = m.Short();
                m.Int();
                int name = m.Int();
                List<int[]> links;
                lock (states)
                    if (!states.TryGetValue(name, out links)) states[name] = links = new List<int[]>();
                for (int i = 0; i < count; i++)
                {
                    int[] link = { m.Int(), m.Int(), m.Int() };
                    lock (states)
                    {
                        links.RemoveAll(l => l[0] == link[0] && l[1] == link[1] && l[2] == link[2]);
                        if (define != 0) links.Add(link);
                    }
                }
                if (name == position) Show(name);
            }
            else if (message == 660)                                             // position: the state shown
            {
                m.Int();
                Show(position = m.Int());
            }
            else if (message == 664)                                             // clear
                lock (states) states.Clear();
            else base.Specific(message, m, from);
        }

        /// <summary>Links a state's upstream objects into its downstream ones, last (so they are the ones shown).</summary>
        private void Show(int name)
        {
            List<int[]> links;
            lock (states)
                if (!states.TryGetValue(name, out links)) return;
                else links = new List<int[]>(links);
            foreach (int[] l in links)
            {
                ServerObject up = server.Find(l[0]), down = server.Find(l[1]);
                if (up != null && down != null) down.Linked(l[2], up, false, true);
            }
        }
    }

    /// <summary>The classes whose requests are answered with an idle server or an empty result.</summary>
    public class Element : ServerObject
    {
        public override void Specific(int message, Message m, Client from)
        {
            switch (type * 1000000L + message)
            {
                case 103 * 1000000L + 2201:                                      // run: mode normal
                    from.Send(Reply(500, m.Int()).Int(0));
                    break;
                case 200403 * 1000000L + 20043104:                               // remote timer: idle (nothing waiting,
                    // running, timed out, queued or pending from the client)
                    from.Send(Reply(20043202, m.Int()).Int(0).Int(0).Int(0).Int(0).Int(0).Int(0).Int(0));
                    break;
                case 200403 * 1000000L + 20043103:                               // timer: source, type, no samples
                {
                    int key = m.Int(), source = m.Int(), kind = m.Int();
                    from.Send(Reply(20043201, key).Int(source).Int(kind).Int(0).Int(0).Float(0));
                    break;
                }
                case 122 * 1000000L + 662:                                       // multiplexor position: none
                    from.Send(Reply(154, m.Int()).Int(0).Int(0));
                    break;
                case 107 * 1000000L + 595:                                       // viewport orientation: the axes
                    from.Send(Reply(265, m.Int()).Int(0).Double(1).Double(0).Double(0).Double(0).Double(1).Double(0));
                    break;
                case 145 * 1000000L + 525:                                       // window probe: no match
                    from.Send(Reply(109, m.Int()).Int(0).Int(0).Int(0));
                    break;
                case 1007 * 1000000L + 100700:                                   // coordinates: unchanged
                {
                    int key = m.Int(), source = m.Int(), destination = m.Int(), count = m.Int();
                    Writer w = Reply(100701, key).Int(source).Int(0).Int(destination).Int(0).Int(count).Int(0).Int(0);
                    for (int i = 0; i < count; i++)
                    {
                        w.Double(m.Double()).Double(m.Double()).Double(m.Double());
                        m.Int();
                        m.Int();
                    }
                    from.Send(w);
                    break;
                }
                case 200401 * 1000000L + 20041102:                               // capture: key, source, destination
                {
                    int key = m.Int();
                    Raster source = server.Find(m.Int()) as Raster, target = server.Find(m.Int()) as Raster;
                    if (source == null || target == null)
                    {
                        // anything but a raster into a raster: nothing captured (expired)
                        from.Send(Reply(20041201, key).Int(0).Int(0).Int(1).Int(0).Int(0).Int(0).Int(0).Int(0));
                        break;
                    }
                    // the source's image (once its pixels are in) becomes the target's: status okay, size, format, bits, skip
                    new System.Threading.Thread(() =>
                    {
                        for (int i = 0; i < 200 && !source.Ready(); i++) System.Threading.Thread.Sleep(50);
                        target.Take(source);
                        from.Send(Reply(20041201, key).Int(0).Int(0).Int(0).Int(target.Width).Int(target.Height)
                            .Int(target.Option(12, 0)).Int(target.Option(13, 8)).Int(target.Option(14, 0)));
                    }) { IsBackground = true }.Start();
                    break;
                }
                case 121 * 1000000L + 593:                                       // geometry: no such element
                {
                    int key = m.Int();
                    from.Send(Reply(594, key).Int(m.Int()).Int(0).Int(0));
                    break;
                }
                case 132 * 1000000L + 810:                                       // 3D measurement: nothing counted
                {
                    int key = m.Int(), major = m.Int(), minor = m.Int();
                    from.Send(Reply(213, key).Int(major).Int(minor).Int(0).Int(0).Int(0));
                    break;
                }
                case 113 * 1000000L + 973:                                       // binary volume extents: empty
                    from.Send(Reply(185, m.Int()).Int(0).Int(0).Int(0).Int(0).Int(0).Int(0));
                    break;
                case 113 * 1000000L + 604:                                       // binary volume export: empty
                    from.Send(Reply(180, m.Int()).Int(0).Int(0).Int(0).Int(0));
                    break;
                case 113 * 1000000L + 601:                                       // closest / inside: no points
                    from.Send(Reply(181, m.Int()).Int(0));
                    break;
                case 113 * 1000000L + 970:
                    from.Send(Reply(184, m.Int()).Int(0));
                    break;
                case 133 * 1000000L + 732:                                       // fusion tags: none
                    from.Send(Reply(165, m.Int()).Int(0));
                    break;
                case 133 * 1000000L + 736:                                       // fusion constant: 0
                    from.Send(Reply(167, m.Int()).Int(290).Int(0));
                    break;
                case 136 * 1000000L + 0x343:                                     // seeds: none
                    from.Send(Reply(0xe3, m.Int()).Int(0));
                    break;
                case 146 * 1000000L + 963:
                    from.Send(Reply(290, m.Int()).Int(0).Int(0).Int(0));
                    break;
                case 600 * 1000000L + 600104:                                    // segmentation inputs: none
                    from.Send(Reply(600201, m.Int()).Int(0).Int(0).Int(0));
                    break;
                case 900 * 1000000L + 900104:                                    // threshold inputs: none
                    from.Send(Reply(900201, m.Int()).Int(0).Int(0).Int(0).Int(0).Int(0));
                    break;
                case 134 * 1000000L + 852:                                       // projector coordinates: none
                    from.Send(Reply(216, m.Int()).Int(0).Int(0).Int(0));
                    break;
                case 700 * 1000000L + 10:
                    from.Send(Writer.Reply(handle, 1).Int(m.Int()).Int(0).Int(0).Int(0).Double(0).Double(0).Double(0).Int(0).Int(0));
                    break;
            }
        }
    }

    /// <summary>The registrar: numbers for class and message names, and named singletons.</summary>
    public sealed class Registrar : ServerObject
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, int> singles = new Dictionary<string, int>();
        private static int nextSingle = 0x7F000000;

        public override void Specific(int message, Message m, Client from)
        {
            int key = m.Int();
            if (message == 1001)                                                 // number of a name
            {
                m.Int();
                string name = m.String();
                int id;
                lock (ids)
                    if (!ids.TryGetValue(name, out id)) ids[name] = id = 30000 + ids.Count;
                from.Send(Reply(2001, key).Int(id));
            }
            else if (message == 1002)                                            // singleton: class, name, permanent
            {
                int klass = m.Int(), name = m.Int(), permanent = m.Int();
                int ext;
                lock (singles)
                {
                    string k = klass + "/" + name;
                    if (!singles.TryGetValue(k, out ext))
                    {
                        singles[k] = ext = nextSingle++;
                        server.Adopt(new Element { handle = ext, type = klass }, null);
                    }
                }
                from.Send(Reply(1002, key).Int(klass).Int(name).Int(permanent).Int(ext));
            }
        }
    }

    public static class Prserver
    {
        /// <summary>The folder of exported surfaces: the store folder the client configured, else the temp folder.</summary>
        private static string Folder(Server server)
        {
            Property p = server.GetProperty(1023, server.Atom("RESOURCE_MANAGER", true));
            if (p != null)
                foreach (string line in Message.Latin1.GetString(p.data).Split('\n', '\0'))
                    if (line.StartsWith("StoreDir:") && Directory.Exists(line.Substring(9).Trim())) return line.Substring(9).Trim();
            return Path.GetTempPath();
        }

        public static string Store(Server server, string name, byte[] data)
        {
            string file = Path.Combine(Folder(server), "prs." + server.port + "." + name);
            File.WriteAllBytes(file, data);
            return file;
        }

        public static byte[] Load(Server server, string name)
        {
            return File.ReadAllBytes(Path.Combine(Folder(server), "prs." + server.port + "." + name));
        }

        public static void Release(Server server, string name)
        {
            try { File.Delete(Path.Combine(Folder(server), "prs." + server.port + "." + name)); }
            catch (Exception) { }
        }

        public static void Main(string[] args)
        {
            Server server = new Server(args);
            server.factory = type =>
                type == 106 ? new Raster() :
                type == 107 ? new Viewport() :
                type == 109 ? new PixelTable() :
                type == 118 ? new Measure() :
                type == 112 ? new Transform3D() :
                type == 113 ? new BinaryVolume() :
                type == 120 ? new Text() :
                type == 121 ? new Graphic() :
                type == 123 ? new SliceStack() :
                type == 124 ? new CutSurface() :
                type == 125 ? new Reformat() :
                type == 128 ? new Bitplane() :
                type == 129 ? new Threshold() :
                type == 132 ? new Measure3D() :
                type == 133 ? new Fusion() :
                type == 136 ? new Seed() :
                type == 145 ? new ScreenWindow() :
                type == 1001 ? new Geometric() :
                type == 1002 ? new GreyLevel() :
                type == 200303 ? new VirtualWindow() :
                type == 122 ? new Multiplexor() :
                type == 20050525 ? new Registrar() :
                (ServerObject)new Element();
            Screen.Start(server);
            server.Run();
        }
    }
}
