// Stands in for prserver.exe (see Imaging.cs): 2D binary planes. A pixel value transformer (109)
// keeps the centre and width it is set to; a threshold (129) sets the pixels of its raster whose
// stored values reach that window (its lower edge and up); a seed (136) keeps, of its input's
// 4-connected regions within its tolerance (in pixels) of its seeds, the largest; a bit plane (128)
// holds the plane of its source (a seed, threshold, bit plane, or a geometry's closed shapes: the
// pixels whose centres lie inside them), intersected with its modifier when its operation says so,
// and keeps it once the source is gone, until it is cleared; it exports it as a map (a byte a column
// for each band of 8 rows) or as contours (the outline of each 4-connected region along its
// pixels' edges, in image pixels, from the corner of the region's box).
using System;
using System.Collections.Generic;
using System.Threading;
using Toolkit.Server;

namespace Imaging
{
    /// <summary>The pixels set in a rectangle of the image.</summary>
    public sealed class Plane
    {
        public readonly int x, y, width, height;
        public readonly bool[] bits;

        public Plane(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = Math.Max(0, width);
            this.height = Math.Max(0, height);
            bits = new bool[this.width * this.height];
        }

        public bool this[int px, int py]
        {
            get { return px >= x && py >= y && px < x + width && py < y + height && bits[(py - y) * width + px - x]; }
            set { bits[(py - y) * width + px - x] = value; }
        }

        public static Plane Intersect(Plane a, Plane b)
        {
            int x0 = Math.Max(a.x, b.x), y0 = Math.Max(a.y, b.y);
            Plane p = new Plane(x0, y0, Math.Min(a.x + a.width, b.x + b.width) - x0, Math.Min(a.y + a.height, b.y + b.height) - y0);
            for (int py = p.y; py < p.y + p.height; py++)
                for (int px = p.x; px < p.x + p.width; px++) p[px, py] = a[px, py] && b[px, py];
            return p;
        }

        /// <summary>The 4-connected regions: a label (from 1) for each pixel set, 0 for the others; their sizes by label.</summary>
        public int[] Regions(List<int> sizes)
        {
            int[] labels = new int[bits.Length];
            sizes.Add(0);
            Stack<int> open = new Stack<int>();
            for (int i = 0; i < bits.Length; i++)
            {
                if (!bits[i] || labels[i] != 0) continue;
                int label = sizes.Count, size = 0;
                labels[i] = label;
                open.Push(i);
                while (open.Count > 0)
                {
                    int at = open.Pop(), ax = at % width, ay = at / width;
                    size++;
                    foreach (int n in new[] { ax > 0 ? at - 1 : -1, ax + 1 < width ? at + 1 : -1, ay > 0 ? at - width : -1, ay + 1 < height ? at + width : -1 })
                        if (n >= 0 && bits[n] && labels[n] == 0) { labels[n] = label; open.Push(n); }
                }
                sizes.Add(size);
            }
            return labels;
        }

        private static readonly int[] DX = { 1, 0, -1, 0 }, DY = { 0, 1, 0, -1 };
        // the pixel on the right of an edge leaving a corner east, south, west or north (y down)
        private static readonly int[] RX = { 0, -1, -1, 0 }, RY = { 0, 0, -1, -1 };

        /// <summary>
        /// The outline of each region: the corners of its outer edge, walked with the region on the right, from the
        /// top left corner of its first pixel (turning right first, so regions that touch only at a corner stay apart).
        /// </summary>
        public List<List<int[]>> Outlines()
        {
            List<int> sizes = new List<int>();
            int[] labels = Regions(sizes), first = new int[sizes.Count];
            for (int i = labels.Length - 1; i >= 0; i--) first[labels[i]] = i;
            List<List<int[]>> outlines = new List<List<int[]>>();
            for (int label = 1; label < sizes.Count; label++)
            {
                int x0 = x + first[label] % width, y0 = y + first[label] / width;
                Func<int, int, bool> inside = (px, py) => this[px, py] && labels[(py - y) * width + px - x] == label;
                Func<int, int, int, bool> edge = (vx, vy, d) => inside(vx + RX[d], vy + RY[d]) && !inside(vx + RX[(d + 3) % 4], vy + RY[(d + 3) % 4]);
                List<int[]> corners = new List<int[]>();
                int cx = x0, cy = y0, dir = 0;
                do
                {
                    cx += DX[dir];
                    cy += DY[dir];
                    int next = dir;
                    foreach (int turn in new[] { (dir + 1) % 4, dir, (dir + 3) % 4 })
                        if (edge(cx, cy, turn)) { next = turn; break; }
                    if (next != dir) corners.Add(new[] { cx, cy });
                    dir = next;
                } while (cx != x0 || cy != y0 || dir != 0);
                outlines.Add(corners);
            }
            return outlines;
        }
    }

    /// <summary>What gives a binary plane: it may wait for the pixels of a raster.</summary>
    public interface Binary
    {
        Plane Plane();
        bool Waiting();
    }

    /// <summary>The pixel value transformer (109): the window (centre, width) it is set to.</summary>
    public sealed class PixelTable : Node
    {
        public double center, width;

        public override void Specific(int message, Message m, Client from)
        {
            if (message != 580)
            {
                base.Specific(message, m, from);
                return;
            }
            center = m.Int();
            width = m.Int();
        }
    }

    /// <summary>The threshold (129): the pixels of its raster (input 1) whose values reach the window of its profile (input 4).</summary>
    public sealed class Threshold : Node, Binary
    {
        public bool Waiting()
        {
            Raster raster = Input(1) as Raster;
            return raster != null && raster.Need() == null;
        }

        public Plane Plane()
        {
            Raster raster = Input(1) as Raster;
            PixelTable profile = Input(4) as PixelTable;
            if (raster == null || profile == null || raster.Need() == null) return new Plane(0, 0, 0, 0);
            Plane p = new Plane(0, 0, raster.Width, raster.Height);
            for (int i = 0; i < p.bits.Length; i++) p.bits[i] = Viewport.Value(raster, i) >= profile.center - profile.width / 2;
            return p;
        }
    }

    /// <summary>The seed (136): of its input's regions (input 17) that its seeds reach, the largest (command 4).</summary>
    public sealed class Seed : Node, Binary
    {
        private int command, tolerance;
        private double[][] seeds = new double[0][];

        public override void Specific(int message, Message m, Client from)
        {
            if (message != 0x33f)
            {
                base.Specific(message, m, from);
                return;
            }
            command = m.Int();
            m.Int();                                                             // connectivity: 4
            tolerance = m.Int();
            double[][] set = new double[Math.Max(0, m.Int())][];
            for (int i = 0; i < set.Length; i++) set[i] = new[] { m.Double(), m.Double(), m.Double() };
            seeds = set;
        }

        public bool Waiting()
        {
            Binary input = Input(17) as Binary;
            return input != null && input.Waiting();
        }

        public Plane Plane()
        {
            Binary input = Input(17) as Binary;
            Plane all = input == null ? new Plane(0, 0, 0, 0) : input.Plane(), p = new Plane(all.x, all.y, all.width, all.height);
            if (command != 4) return p;
            List<int> sizes = new List<int>();
            int[] labels = all.Regions(sizes);
            int largest = 0;
            foreach (double[] s in seeds)
                for (int sy = (int)Math.Round(s[1]) - tolerance; sy <= (int)Math.Round(s[1]) + tolerance; sy++)
                    for (int sx = (int)Math.Round(s[0]) - tolerance; sx <= (int)Math.Round(s[0]) + tolerance; sx++)
                        if (all[sx, sy] && sizes[labels[(sy - all.y) * all.width + sx - all.x]] > sizes[largest])
                            largest = labels[(sy - all.y) * all.width + sx - all.x];
            for (int i = 0; i < labels.Length; i++) p.bits[i] = largest != 0 && labels[i] == largest;
            return p;
        }
    }

    /// <summary>The bit plane (128): its source's plane (input 17 labelled source), intersected with its modifier's (operation 4).</summary>
    public sealed class Bitplane : Node, Binary
    {
        private int operation = 1;
        private readonly Dictionary<int, bool> sources = new Dictionary<int, bool>();
        private Plane held = new Plane(0, 0, 0, 0);

        private ServerObject Labelled(bool source)
        {
            ServerObject found = null;
            bool s;
            foreach (ServerObject o in All(17))
                lock (sources)
                    if (sources.TryGetValue(o.handle, out s) && s == source) found = o;
            return found;
        }

        /// <summary>The plane of a source: a binary's, or the pixels inside a geometry's closed shapes (and those of the geometries linked into it).</summary>
        private static Plane Of(ServerObject o)
        {
            if (o is Binary) return ((Binary)o).Plane();
            List<Item> shapes = new List<Item>();
            List<DisplayList> lists = new List<DisplayList>();
            if (o is Graphic) lists.Add((Graphic)o);
            for (int i = 0; i < lists.Count && i < 64; i++)
            {
                shapes.AddRange(lists[i].Items().FindAll(s => s.command == 4 || (s.command >= 8 && s.command <= 11)));
                lists.AddRange(lists[i].Inputs());
            }
            double x0 = double.MaxValue, y0 = double.MaxValue, x1 = double.MinValue, y1 = double.MinValue;
            foreach (Item s in shapes)
                foreach (double[] q in Measure.Outline(s))
                {
                    x0 = Math.Min(x0, q[0]); y0 = Math.Min(y0, q[1]); x1 = Math.Max(x1, q[0]); y1 = Math.Max(y1, q[1]);
                }
            if (x0 > x1) return new Plane(0, 0, 0, 0);
            Plane p = new Plane((int)Math.Floor(x0), (int)Math.Floor(y0), (int)Math.Ceiling(x1) - (int)Math.Floor(x0), (int)Math.Ceiling(y1) - (int)Math.Floor(y0));
            Func<double, double, bool> inside = Measure.Inside(shapes, new int[4]);
            for (int py = p.y; py < p.y + p.height; py++)
                for (int px = p.x; px < p.x + p.width; px++)
                    p[px, py] = inside(px + 0.5, py + 0.5);
            return p;
        }

        public bool Waiting()
        {
            foreach (ServerObject o in new[] { Labelled(true), Labelled(false) })
                if (o is Binary && ((Binary)o).Waiting()) return true;
            return false;
        }

        public Plane Plane()
        {
            ServerObject source = Labelled(true), modifier = Labelled(false);
            if (source != null)
                held = operation == 4 && modifier != null ? Imaging.Plane.Intersect(Of(source), Of(modifier)) : Of(source);
            return held;
        }

        public override void Specific(int message, Message m, Client from)
        {
            switch (message)
            {
                case 772:                                                        // operation, mode
                    operation = m.Int();
                    break;
                case 774:                                                        // label: handle, source (1) or modifier (0)
                {
                    int handle = m.Int();
                    lock (sources) sources[handle] = m.Int() != 0;
                    break;
                }
                case 770:                                                        // load: the empty plane (format 1)
                    if (m.Int() == 1) held = new Plane(0, 0, 0, 0);
                    break;
                case 771:                                                        // export: key, format
                {
                    int key = m.Int(), format = m.Int();
                    if (!Waiting())
                    {
                        from.Send(Export(key, format));
                        break;
                    }
                    new Thread(() =>
                    {
                        for (int i = 0; i < 200 && Waiting(); i++) Thread.Sleep(50);
                        from.Send(Export(key, format));
                    }) { IsBackground = true }.Start();
                    break;
                }
                default:
                    base.Specific(message, m, from);
                    break;
            }
        }

        /// <summary>The plane in the box of its pixels: as a map (4) or as contours (3).</summary>
        private Writer Export(int key, int format)
        {
            Plane p = Plane();
            int x0 = int.MaxValue, y0 = int.MaxValue, x1 = int.MinValue, y1 = int.MinValue;
            for (int py = p.y; py < p.y + p.height; py++)
                for (int px = p.x; px < p.x + p.width; px++)
                    if (p[px, py]) { x0 = Math.Min(x0, px); y0 = Math.Min(y0, py); x1 = Math.Max(x1, px + 1); y1 = Math.Max(y1, py + 1); }
            if (x0 > x1) x0 = y0 = x1 = y1 = 0;
            Writer w = Reply(210, key).Int(format).Int(x0).Int(y0).Int(x1 - x0).Int(y1 - y0);
            if (format == 4)
            {
                byte[] map = new byte[(x1 - x0) * ((y1 - y0 + 7) / 8)];
                for (int py = y0; py < y1; py++)
                    for (int px = x0; px < x1; px++)
                        if (p[px, py]) map[(py - y0) / 8 * (x1 - x0) + px - x0] |= (byte)(1 << ((py - y0) % 8));
                return w.Int(map.Length).Bytes(map);
            }
            if (format != 3) return w.Int(0);
            List<List<int[]>> outlines = p.Outlines();
            int points = 0;
            foreach (List<int[]> o in outlines) points += o.Count;
            w.Int(4 + 8 * outlines.Count + 4 * points).Int(outlines.Count);
            foreach (List<int[]> o in outlines) w.Int(o.Count).Int(1);
            foreach (List<int[]> o in outlines)
                foreach (int[] c in o) w.Short((short)(c[0] - x0)).Short((short)(c[1] - y0));
            return w;
        }
    }
}
