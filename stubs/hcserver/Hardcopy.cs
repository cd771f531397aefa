// Stands in for hcserver.exe, the toolkit's hardcopy server that lornevia.toolkit.hardcopy's
// HardcopyConnection starts: its formatter (fixed handle 1022: printers, their formats, media, frame
// geometry, monitor events), job queue (1021), jobs (503) and frames (504).
//
// The printers come from the server settings the client sends (Configurator): "Printers: a,b"
// names them and "<name>.Type: Disk|DICOM|GDI|Null" gives each its kind; with none named there is
// one Disk printer, "Disk". A Disk printer writes each frame of a submitted job as an image file
// (PGM for grey, PPM for colour, its bytes in the order the client names) built from the pictures
// imported into it: to the job's "file" option, else to <temp>/hcserver. Other kinds accept jobs and report them finished without
// output (no film printer or Windows printer is behind them). Licence options are not read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Toolkit.Server;

namespace Hardcopy
{
    public sealed class Printer
    {
        public string name;
        public int type;          // 0 null, 1 disk, 2 DICOM, 3 GDI
    }

    /// <summary>A picture imported into a frame: its pixels as the file holds them.</summary>
    public sealed class Picture
    {
        public int key, format, bits, skip, columns, rows;
        public int[] order = { 0, 1, 2 };                                      // the red, green and blue bytes of a colour pixel
        public byte[] pixels;
    }

    public sealed class Frame : ServerObject
    {
        public int width, height;
        public readonly List<Picture> pictures = new List<Picture>();

        public override void Specific(int message, Message m, Client from)
        {
            if (message == 615)                                                // size
            {
                width = m.Int();
                height = m.Int();
            }
            else if (message == 618)                                           // import a picture from a file
            {
                Picture p = new Picture { key = m.Int() };
                m.Int();                                                       // compression
                p.format = m.Int();
                p.bits = m.Int();
                p.skip = m.Int();
                m.Int();                                                       // byte order
                p.columns = m.Int();
                p.rows = m.Int();
                for (int i = 0; i < 4; i++) m.Double();                        // pan, zoom
                m.Int();                                                       // interpolation
                m.Int();                                                       // orientation
                m.Int();                                                       // option bytes
                int offset = 0, length = 0;
                for (int k; m.Remaining >= 12 && (k = m.Int()) != -1; )
                {
                    int t = m.Int();
                    int v = t == 29 ? (int)m.Float() : m.Int();
                    if (k == 20) offset = v;
                    if (k == 21) length = v;
                    if (k == 27) p.order = new[] { v / 100, v / 10 % 10, v % 10 };
                }
                if (m.Remaining >= 8) { m.Int(); m.Int(); }                    // the terminator's type and value
                string file = m.String();
                int status = 0;
                try
                {
                    using (FileStream fs = File.OpenRead(file))
                    {
                        fs.Position = offset;
                        p.pixels = new byte[length];
                        int got = 0;
                        for (int n; got < length && (n = fs.Read(p.pixels, got, length - got)) > 0; ) got += n;
                    }
                    pictures.Add(p);
                }
                catch (Exception e)
                {
                    server.Log("import " + file + ": " + e.Message);
                    status = 1;                                               // mapping failure
                }
                from.Send(Writer.Reply(handle, 650).Int(status).Int(p.key));
            }
        }

        /// <summary>The frame as one image: the pictures side by side in a row, grey or colour.</summary>
        public void Write(string file)
        {
            bool colour = pictures.Any(p => p.format == 51);
            int w = pictures.Sum(p => p.columns), h = pictures.Count == 0 ? 0 : pictures.Max(p => p.rows);
            if (w == 0 || h == 0) { w = Math.Max(1, width); h = Math.Max(1, height); }
            int channels = colour ? 3 : 1;
            byte[] image = new byte[w * h * channels];
            int x0 = 0;
            foreach (Picture p in pictures)
            {
                int bytes = Math.Max(1, (p.bits + p.skip + 7) / 8);
                for (int y = 0; y < p.rows; y++)
                    for (int x = 0; x < p.columns; x++)
                    {
                        int at = (y * p.columns + x) * bytes;
                        if (at + bytes > p.pixels.Length) continue;
                        int to = (y * w + x0 + x) * channels;
                        if (colour && p.format == 51)
                            for (int c = 0; c < 3; c++) image[to + c] = p.pixels[at + p.order[c]];
                        else
                        {
                            // grey: the top 8 of the sample's bits
                            int v = bytes == 1 ? p.pixels[at] : BitConverter.ToUInt16(p.pixels, at) >> Math.Max(0, p.bits - 8);
                            for (int c = 0; c < channels; c++) image[to + c] = (byte)Math.Min(255, v);
                        }
                    }
                x0 += p.columns;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            using (FileStream fs = File.Create(file))
            {
                byte[] head = Encoding.ASCII.GetBytes((colour ? "P6" : "P5") + "\n" + w + " " + h + "\n255\n");
                fs.Write(head, 0, head.Length);
                fs.Write(image, 0, image.Length);
            }
        }
    }

    public sealed class Job : ServerObject
    {
        public readonly Dictionary<string, string> options = new Dictionary<string, string>();
        public readonly List<Frame> frames = new List<Frame>();
        public Formatter formatter;

        public override void Specific(int message, Message m, Client from)
        {
            if (message == 502)                                                // options: count, then pairs
            {
                int n = m.Int();
                for (int i = 0; i + 1 < n; i += 2) options[m.String()] = m.String();
            }
            else if (message == 503)                                           // insert a frame (before another)
            {
                Frame f = server.Find(m.Int()) as Frame, before = server.Find(m.Int()) as Frame;
                if (f == null) return;
                int at = before == null ? -1 : frames.IndexOf(before);
                if (at < 0) frames.Add(f); else frames.Insert(at, f);
            }
            else if (message == 505)                                           // submit
                formatter.Print(this, from);
        }
    }

    public sealed class Formatter : ServerObject
    {
        private int jobs;

        public List<Printer> Printers()
        {
            Dictionary<string, string> config = Config();
            string names;
            if (!config.TryGetValue("Printers", out names) || names.Trim().Length == 0) names = "Disk";
            List<Printer> list = new List<Printer>();
            foreach (string name in names.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0))
            {
                string kind;
                config.TryGetValue(name + ".Type", out kind);
                int type = Array.FindIndex(new[] { "Null", "Disk", "DICOM", "GDI" }, k => k.Equals(kind ?? (name == "Disk" ? "Disk" : "Null"), StringComparison.OrdinalIgnoreCase));
                list.Add(new Printer { name = name, type = type < 0 ? 0 : type });
            }
            return list;
        }

        /// <summary>The server settings: the "key: value" lines the Configurator stored in its property.</summary>
        private Dictionary<string, string> Config()
        {
            Dictionary<string, string> config = new Dictionary<string, string>();
            Property p = server.GetProperty(1023, server.Atom("RESOURCE_MANAGER", true));
            if (p == null) return config;
            foreach (string line in Message.Latin1.GetString(p.data).Split('\n', '\0'))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) config[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            return config;
        }

        public override void Specific(int message, Message m, Client from)
        {
            int key = message == 523 || message == 524 ? 0 : m.Int();
            switch (message)
            {
                case 521:                                                       // printers
                {
                    List<Printer> list = Printers();
                    Writer w = Reply(801, key).Int(list.Count);
                    foreach (Printer p in list) w.Int(p.type).Int(1).String(p.name).Align(4);
                    from.Send(w);
                    break;
                }
                case 525:                                                       // film formats: one sheet
                    from.Send(Reply(807, key).Int(1).Int(1).String("STANDARD\\1,1").Align(4));
                    break;
                case 526:                                                       // information
                    from.Send(Reply(808, key).String("stand-in printer " + m.String()));
                    break;
                case 530:                                                       // status
                    from.Send(Reply(812, key).String("NORMAL"));
                    break;
                case 527:                                                       // media types
                    from.Send(Reply(809, key).Int(1).String("PAPER"));
                    break;
                case 528:                                                       // media sizes (a leading entry first)
                    from.Send(Reply(810, key).Int(1).String("").String("8INX10IN"));
                    break;
                case 529:                                                       // media formats
                    from.Send(Reply(811, key).Int(1).String("STANDARD\\1,1"));
                    break;
                case 522:                                                       // frame geometry
                {
                    m.Int();
                    Frame f = server.Find(m.Int()) as Frame;
                    int w = f != null && f.width > 0 ? f.width : 2048, h = f != null && f.height > 0 ? f.height : 2560;
                    from.Send(Reply(802, key).Int(w).Int(h).Int(0).Double(0.1).Double(0.1).Double(w * 0.1).Double(h * 0.1));
                    break;
                }
                case 533:                                                       // medium geometry
                    from.Send(Reply(813, key).Int(0).Double(0.8).Int(1).Double(203.2));
                    break;
            }
        }

        /// <summary>Queues the job, answers its id, prints it and reports the finish to the monitors.</summary>
        public void Print(Job job, Client from)
        {
            int id;
            lock (this) id = ++jobs;
            from.Send(Writer.Reply(job.handle, 101).Int(0).Int(id));
            string name;
            job.options.TryGetValue("printer", out name);
            Printer printer = Printers().FirstOrDefault(p => p.name == name) ?? Printers().First();
            int atom = server.Atom(printer.name, true);
            try
            {
                if (printer.type == 1)
                {
                    string file;
                    if (!job.options.TryGetValue("file", out file) || file.Length == 0)
                        file = Path.Combine(Path.GetTempPath(), "hcserver", "job" + id + ".pnm");
                    for (int i = 0; i < job.frames.Count; i++)
                        job.frames[i].Write(i == 0 ? file : Path.ChangeExtension(file, null) + "." + (i + 1) + Path.GetExtension(file));
                }
                Raise(803, Writer.Event(handle, 803).Int(803).Int(atom).Int(id));
            }
            catch (Exception e)
            {
                Raise(804, Writer.Event(handle, 804).Int(804).Int(atom).String(e.Message));
            }
        }
    }

    /// <summary>The job queue: nothing waits in it (jobs print as they are submitted).</summary>
    public sealed class Queue : ServerObject
    {
        public override void Specific(int message, Message m, Client from)
        {
            if (message == 703) from.Send(Reply(103, m.Int()).Int(0));
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            Server server = new Server(args);
            Formatter formatter = new Formatter { handle = 1022, type = 505 };
            server.Adopt(formatter, null);
            server.Adopt(new Queue { handle = 1021, type = 506 }, null);
            server.factory = type => type == 503 ? new Job { formatter = formatter } : type == 504 ? (ServerObject)new Frame() : null;
            server.Run();
        }
    }
}
