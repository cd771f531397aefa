// Stands in for prserver.exe (see Imaging.cs): the overlays of a viewport. A text (120) and a
// geometry (121) are display lists: items under the ids the client picks, each made (New),
// replaced (Replace) or cut (Cut) by one request, with the items of the texts and geometries linked
// into them drawn after their own. Drawing attributes (colour, font, justification, line width and style)
// hold for the items after them; positions are in window pixels, window fractions or image pixels, or
// the point of a geometry's item that a text is attached to.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Toolkit.Server;

namespace Imaging
{
    /// <summary>How an overlay reaches the window: a point of a coordinate space to window pixels.</summary>
    public delegate PointF Mapping(double x, double y, int space);

    /// <summary>One item of a display list: its command and what the request carried for it.</summary>
    public sealed class Item
    {
        public int id, command;
        public bool visible = true;
        public int[] ints = new int[0];
        public double[] numbers = new double[0];
        public string text;
        public int space;
    }

    public abstract class DisplayList : Node
    {
        private readonly List<Item> items = new List<Item>();

        protected abstract int SetType { get; }
        protected abstract int VisibleType { get; }
        protected abstract int ControlType { get; }
        protected abstract int InputType { get; }

        /// <summary>Reads an item's arguments (after command, byte count, id and operation).</summary>
        protected abstract void Read(Item item, Message m, int end);

        public override void Specific(int message, Message m, Client from)
        {
            if (message == SetType)
            {
                Item item = new Item { command = m.Int() };
                int bytes = m.Int();
                item.id = m.Int();
                int op = m.Int();
                int end = m.pos + bytes;
                if (op != 2) Read(item, m, end);
                lock (items)
                {
                    int at = items.FindIndex(i => i.id == item.id);
                    if (op == 2) { if (at >= 0) items.RemoveAt(at); }
                    else if (op == 1 && at >= 0) { item.visible = items[at].visible; items[at] = item; }
                    else items.Add(item);
                }
            }
            else if (message == VisibleType)
            {
                int id = m.Int();
                m.Int();
                bool visible = m.Int() != 0;
                lock (items) foreach (Item i in items) if (i.id == id) i.visible = visible;
            }
            else if (message == ControlType)
            {
                if (m.Int() == 0) lock (items) items.Clear();                    // reset (1: flush)
            }
            else base.Specific(message, m, from);
        }

        public List<Item> Items()
        {
            lock (items) return new List<Item>(items);
        }

        /// <summary>The lists linked into this one, drawn after it.</summary>
        public List<DisplayList> Inputs()
        {
            List<DisplayList> lists = new List<DisplayList>();
            foreach (ServerObject o in All(InputType)) if (o is DisplayList && o != this) lists.Add((DisplayList)o);
            return lists;
        }

        /// <summary>Held while drawing or probing: libgdiplus measures and draws on one thread at a time.</summary>
        public static readonly object Gdi = new object();

        public void Draw(Graphics g, Mapping map, int depth)
        {
            lock (Gdi) Paint(g, map);
            if (depth < 8) foreach (DisplayList l in Inputs()) l.Draw(g, map, depth + 1);
        }

        protected abstract void Paint(Graphics g, Mapping map);

        /// <summary>
        /// Adds the shown items of this list and of the lists of its type linked into it that lie within the
        /// tolerance (window pixels) of a window point: their distance, list and id.
        /// </summary>
        public void Probe(Mapping map, PointF at, float tolerance, List<Tuple<double, DisplayList, int>> hits, int depth)
        {
            List<KeyValuePair<Item, double>> distances;
            lock (Gdi) distances = Distances(map, at);
            foreach (KeyValuePair<Item, double> d in distances)
                if (d.Value <= tolerance) hits.Add(Tuple.Create(d.Value, this, d.Key.id));
            if (depth < 8) foreach (DisplayList l in Inputs()) if (l.type == type) l.Probe(map, at, tolerance, hits, depth + 1);
        }

        /// <summary>The distance (window pixels) of each shown item that draws something from a window point.</summary>
        protected abstract List<KeyValuePair<Item, double>> Distances(Mapping map, PointF at);

        /// <summary>The distance of a point from a segment.</summary>
        protected static double Distance(PointF p, PointF a, PointF b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, t = dx == 0 && dy == 0 ? 0 : ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / (dx * dx + dy * dy);
            t = Math.Max(0, Math.Min(1, t));
            return Math.Sqrt(Math.Pow(p.X - a.X - t * dx, 2) + Math.Pow(p.Y - a.Y - t * dy, 2));
        }

        /// <summary>A colour as the client names it: "#rgb" in 4, 8 or 16 bits a channel, or a colour name.</summary>
        public static Color ColorOf(string name, Color def)
        {
            if (string.IsNullOrEmpty(name)) return def;
            name = name.Trim();
            if (name.StartsWith("#") && name.Length > 1 && (name.Length - 1) % 3 == 0)
            {
                int n = (name.Length - 1) / 3;
                int[] c = new int[3];
                for (int i = 0; i < 3; i++)
                {
                    int v = Convert.ToInt32(name.Substring(1 + i * n, n), 16);
                    c[i] = n == 1 ? v * 17 : v >> (4 * n - 8);
                }
                return Color.FromArgb(c[0], c[1], c[2]);
            }
            Color named = Color.FromName(name);
            return named.IsKnownColor ? named : def;
        }

        /// <summary>A NUL-ended 8-bit string.</summary>
        protected static string Chars(Message m, int end)
        {
            int start = m.pos;
            while (m.pos < end && m.data[m.pos] != 0) m.pos++;
            string s = Message.Latin1.GetString(m.data, start, m.pos - start);
            m.pos = Math.Min(m.pos + 1, end);
            return s;
        }
    }

    /// <summary>A text (120): strings at cursors, in fonts and colours, lines following the increment.</summary>
    public sealed class Text : DisplayList
    {
        protected override int SetType { get { return 572; } }
        protected override int VisibleType { get { return 571; } }
        protected override int ControlType { get { return 570; } }
        protected override int InputType { get { return 10; } }

        private static double Number(Message m)
        {
            // a number written as text in a 12-byte field
            string s = Message.Latin1.GetString(m.Bytes(12)).TrimEnd('\0');
            double v;
            return double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        protected override void Read(Item item, Message m, int end)
        {
            switch (item.command)
            {
                case 2: case 5: case 18: case 21: case 32: case 33: case 34: case 35:   // strings and fonts
                {
                    int width = m.Int(), count = m.Int();
                    char[] chars = new char[Math.Max(0, count)];
                    for (int i = 0; i < chars.Length && m.pos + width <= end; i++) chars[i] = width == 2 ? (char)m.Short() : (char)m.data[m.pos++];
                    item.text = new string(chars);
                    break;
                }
                case 6: case 7:                                                  // foreground, background
                    item.text = Chars(m, end);
                    break;
                case 9:                                                          // cursor at a window fraction
                    item.numbers = new[] { Number(m), Number(m) };
                    item.space = 1019;
                    break;
                case 10:                                                         // cursor at a window pixel
                    item.numbers = new double[] { m.Int(), m.Int() };
                    item.space = 1020;
                    break;
                case 27:                                                         // cursor at a coordinate
                    item.numbers = new[] { Number(m), Number(m), Number(m) };
                    item.space = m.Int();
                    break;
                default:
                {
                    List<int> ints = new List<int>();
                    while (m.pos + 4 <= end) ints.Add(m.Int());
                    item.ints = ints.ToArray();
                    break;
                }
            }
        }

        /// <summary>The height in pixels of a font string "-height-width-...-face-".</summary>
        private static Font FontOf(string font)
        {
            string[] fields = (font ?? "").Split('-');
            int height = 14;
            string face = "Sans";
            if (fields.Length > 2)
            {
                int h;
                if (int.TryParse(fields[1], out h) && h != 0) height = Math.Abs(h);
                for (int i = fields.Length - 1; i > 1; i--)
                    if (fields[i].Length > 0) { face = fields[i]; break; }
            }
            return new Font(face, height, GraphicsUnit.Pixel);
        }

        protected override void Paint(Graphics g, Mapping map)
        {
            Lay(g, map, null);
        }

        /// <summary>A string's distance from the point: none inside the box it is drawn in.</summary>
        protected override List<KeyValuePair<Item, double>> Distances(Mapping map, PointF at)
        {
            List<KeyValuePair<Item, RectangleF>> boxes = new List<KeyValuePair<Item, RectangleF>>();
            using (Bitmap scratch = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(scratch))
                Lay(g, map, boxes);
            return boxes.ConvertAll(b => new KeyValuePair<Item, double>(b.Key, Math.Sqrt(Math.Pow(Math.Max(0, Math.Max(b.Value.Left - at.X, at.X - b.Value.Right)), 2)
                + Math.Pow(Math.Max(0, Math.Max(b.Value.Top - at.Y, at.Y - b.Value.Bottom)), 2))));
        }

        /// <summary>Draws the strings, and gives the box each is drawn in when asked.</summary>
        private void Lay(Graphics g, Mapping map, List<KeyValuePair<Item, RectangleF>> boxes)
        {
            Font font = FontOf(null);
            Color color = Color.White, back = Color.Black;
            int xmode = 0, ymode = 1, xinc = 0, yinc = 2, backing = 0;
            PointF at = PointF.Empty, attached = new PointF(float.NaN, float.NaN);
            foreach (Item item in Items())
            {
                if (!item.visible) continue;
                switch (item.command)
                {
                    case 5: case 18: case 32: case 33: case 34: case 35:
                        font = FontOf(item.text);
                        break;
                    case 6:
                        color = ColorOf(item.text, color);
                        break;
                    case 7:
                        back = ColorOf(item.text, back);
                        break;
                    case 9: case 10: case 27:
                        at = map(item.numbers[0], item.numbers[1], item.space);
                        break;
                    case 15:                                                     // attachment: geometry, its item, Index (2), the item's point
                    {
                        // the string goes at that point, or on by the increment when the one before was attached there too
                        Item shape = item.ints.Length > 3 && item.ints[2] == 2 && server.Find(item.ints[0]) is Graphic source ? source.Items().Find(i => i.id == item.ints[1]) : null;
                        if (shape == null || shape.numbers.Length <= 2 * item.ints[3] + 1) break;
                        PointF point = map(shape.numbers[2 * item.ints[3]], shape.numbers[2 * item.ints[3] + 1], shape.space);
                        if (point != attached) at = attached = point;
                        break;
                    }
                    case 11:
                        if (item.ints.Length > 1) { xmode = item.ints[0]; ymode = item.ints[1]; }
                        break;
                    case 12:
                        if (item.ints.Length > 1) { xinc = item.ints[0]; yinc = item.ints[1]; }
                        break;
                    case 13:
                        if (item.ints.Length > 0) backing = item.ints[0];
                        break;
                    case 2: case 21:
                    {
                        SizeF size = g.MeasureString(item.text, font, PointF.Empty, StringFormat.GenericTypographic);
                        // Left/Right/Center: the string starts, ends or is centred at the cursor;
                        // Upper/Lower/Center: it lies above, below or across it
                        float x = xmode == 1 ? at.X - size.Width : xmode == 2 ? at.X - size.Width / 2 : at.X;
                        float y = ymode == 0 ? at.Y - size.Height : ymode == 2 ? at.Y - size.Height / 2 : ymode == 3 ? at.Y - font.Size : at.Y;
                        if (backing == 3)
                            using (Brush shadow = new SolidBrush(back)) g.DrawString(item.text, font, shadow, x + 1, y + 1, StringFormat.GenericTypographic);
                        else if (backing == 1)
                            using (Brush solid = new SolidBrush(back)) g.FillRectangle(solid, x, y, size.Width, size.Height);
                        using (Brush brush = new SolidBrush(color)) g.DrawString(item.text, font, brush, x, y, StringFormat.GenericTypographic);
                        if (boxes != null) boxes.Add(new KeyValuePair<Item, RectangleF>(item, new RectangleF(x, y, size.Width, size.Height)));
                        // the next string goes on by the increment
                        at = new PointF(at.X + (xinc == 1 ? -size.Width : xinc == 2 ? size.Width : 0), at.Y + (yinc == 1 ? -size.Height : yinc == 2 ? size.Height : 0));
                        break;
                    }
                }
            }
        }
    }

    /// <summary>A geometry (121): lines, polygons, markers, circles, ellipses and rectangles in colours and widths.</summary>
    public sealed class Graphic : DisplayList
    {
        protected override int SetType { get { return 590; } }
        protected override int VisibleType { get { return 591; } }
        protected override int ControlType { get { return 592; } }
        protected override int InputType { get { return 12; } }

        protected override void Read(Item item, Message m, int end)
        {
            switch (item.command)
            {
                case 3: case 4: case 5:                                          // line, polygon, segment: spline, samples, span, points
                case 6:                                                          // marker: size, points, colour
                {
                    int first = m.Int();
                    int count;
                    if (item.command == 6) count = m.Int();
                    else { m.Int(); m.Int(); count = m.Int(); }
                    item.ints = new[] { first };
                    item.numbers = new double[Math.Max(0, count) * 2];
                    for (int i = 0; i < count && m.pos < end; i++)
                    {
                        item.numbers[2 * i] = m.Double();
                        item.numbers[2 * i + 1] = m.Double();
                        m.Double();
                        item.space = m.Int();
                        m.Int();
                    }
                    if (item.command == 6) item.text = Chars(m, end);
                    break;
                }
                case 8: case 9: case 10: case 11:                                // circle, ellipse, arc, rectangle: space, then numbers
                {
                    item.space = m.Int();
                    m.Int();
                    List<double> numbers = new List<double>();
                    while (m.pos + 8 <= end) numbers.Add(m.Double());
                    item.numbers = numbers.ToArray();
                    break;
                }
                case 13:                                                         // foreground
                    item.text = Chars(m, end);
                    break;
                case 15:                                                         // line style: Solid (0) or OnOffDash, then the dash lengths (bytes)
                {
                    item.ints = new[] { m.Int() };
                    item.numbers = new double[Math.Max(0, m.Int())];
                    for (int i = 0; i < item.numbers.Length && m.pos < end; i++) item.numbers[i] = m.Byte();
                    break;
                }
                default:
                {
                    List<int> ints = new List<int>();
                    while (m.pos + 4 <= end) ints.Add(m.Int());
                    item.ints = ints.ToArray();
                    break;
                }
            }
        }

        /// <summary>
        /// A shape's distance from the point: from its lines, a marker's cross, a circle's, ellipse's or rectangle's
        /// outline; none inside a filled shape.
        /// </summary>
        protected override List<KeyValuePair<Item, double>> Distances(Mapping map, PointF at)
        {
            List<KeyValuePair<Item, double>> distances = new List<KeyValuePair<Item, double>>();
            bool fill = false;
            foreach (Item item in Items())
            {
                if (!item.visible) continue;
                double d = double.PositiveInfinity;
                switch (item.command)
                {
                    case 14: fill = item.ints.Length > 0 && item.ints[0] != 0; break;
                    case 3: case 4: case 5: case 6:
                    {
                        PointF[] p = new PointF[item.numbers.Length / 2];
                        for (int i = 0; i < p.Length; i++) p[i] = map(item.numbers[2 * i], item.numbers[2 * i + 1], item.space);
                        if (item.command == 6)
                        {
                            float m = Math.Max(2, item.ints[0]);
                            foreach (PointF q in p)
                                d = Math.Min(d, Math.Min(Distance(at, new PointF(q.X - m, q.Y), new PointF(q.X + m, q.Y)), Distance(at, new PointF(q.X, q.Y - m), new PointF(q.X, q.Y + m))));
                        }
                        else
                            for (int i = 0; i + 1 < p.Length; i += item.command == 5 ? 2 : 1) d = Math.Min(d, Distance(at, p[i], p[i + 1]));
                        if (item.command == 4 && p.Length > 2)
                        {
                            d = Math.Min(d, Distance(at, p[p.Length - 1], p[0]));
                            if (fill)
                                using (GraphicsPath path = new GraphicsPath())
                                {
                                    path.AddPolygon(p);
                                    if (path.IsVisible(at)) d = 0;
                                }
                        }
                        else if (p.Length == 1) d = Math.Min(d, Distance(at, p[0], p[0]));
                        break;
                    }
                    case 8: case 9: case 10: case 11:
                    {
                        if (item.numbers.Length < 3) break;
                        PointF c = map(item.numbers[0], item.numbers[1], item.space);
                        PointF r = map(item.numbers[0] + item.numbers[2], item.numbers[1] + (item.command == 8 ? item.numbers[2] : item.numbers.Length > 3 ? item.numbers[3] : 0), item.space);
                        float rx = Math.Abs(r.X - c.X), ry = Math.Abs(r.Y - c.Y);
                        if (item.command == 8) rx = ry = Math.Max(rx, ry);
                        using (GraphicsPath path = new GraphicsPath())
                        {
                            if (item.command == 11) path.AddRectangle(new RectangleF(Math.Min(c.X, r.X), Math.Min(c.Y, r.Y), rx, ry));
                            else path.AddEllipse(c.X - rx, c.Y - ry, 2 * rx, 2 * ry);
                            path.Flatten();
                            PointF[] p = path.PathPoints;
                            for (int i = 0; i < p.Length; i++) d = Math.Min(d, Distance(at, p[i], p[(i + 1) % p.Length]));
                            if (fill && path.IsVisible(at)) d = 0;
                        }
                        break;
                    }
                }
                if (!double.IsInfinity(d)) distances.Add(new KeyValuePair<Item, double>(item, d));
            }
            return distances;
        }

        protected override void Paint(Graphics g, Mapping map)
        {
            Color color = Color.White;
            float width = 1;
            bool fill = false;
            float[] dashes = null;
            g.SmoothingMode = SmoothingMode.None;
            foreach (Item item in Items())
            {
                if (!item.visible) continue;
                using (Pen pen = new Pen(color, width))
                using (Brush brush = new SolidBrush(color))
                {
                    // dash lengths are pixels, a pen's dash pattern counts in line widths
                    if (dashes != null) pen.DashPattern = Array.ConvertAll(dashes, d => Math.Max(1, d) / width);
                    switch (item.command)
                    {
                        case 13: color = ColorOf(item.text, color); break;
                        case 15: dashes = item.ints[0] != 0 && item.numbers.Length > 0 ? Array.ConvertAll(item.numbers, d => (float)d) : null; break;
                        case 14: fill = item.ints.Length > 0 && item.ints[0] != 0; break;
                        case 16: width = item.ints.Length > 0 ? Math.Max(1, item.ints[0]) : 1; break;
                        case 3: case 4: case 5: case 6:
                        {
                            PointF[] p = new PointF[item.numbers.Length / 2];
                            for (int i = 0; i < p.Length; i++) p[i] = map(item.numbers[2 * i], item.numbers[2 * i + 1], item.space);
                            if (p.Length == 0) break;
                            if (item.command == 6)
                            {
                                float s = Math.Max(2, item.ints[0]);
                                using (Pen mark = new Pen(ColorOf(item.text, color)))
                                    foreach (PointF q in p) { g.DrawLine(mark, q.X - s, q.Y, q.X + s, q.Y); g.DrawLine(mark, q.X, q.Y - s, q.X, q.Y + s); }
                            }
                            else if (item.command == 5)
                                for (int i = 0; i + 1 < p.Length; i += 2) g.DrawLine(pen, p[i], p[i + 1]);
                            else if (item.command == 4 && p.Length > 2)
                            {
                                if (fill) g.FillPolygon(brush, p);
                                else g.DrawPolygon(pen, p);
                            }
                            else if (p.Length > 1) g.DrawLines(pen, p);
                            break;
                        }
                        case 8: case 9: case 10: case 11:
                        {
                            if (item.numbers.Length < 3) break;
                            PointF c = map(item.numbers[0], item.numbers[1], item.space);
                            PointF r = map(item.numbers[0] + item.numbers[2], item.numbers[1] + (item.command == 8 ? item.numbers[2] : item.numbers.Length > 3 ? item.numbers[3] : 0), item.space);
                            float rx = Math.Abs(r.X - c.X), ry = Math.Abs(r.Y - c.Y);
                            if (item.command == 8) rx = ry = Math.Max(rx, ry);
                            if (item.command == 11)
                            {
                                RectangleF box = new RectangleF(Math.Min(c.X, r.X), Math.Min(c.Y, r.Y), rx, ry);
                                if (fill) g.FillRectangle(brush, box); else g.DrawRectangle(pen, box.X, box.Y, box.Width, box.Height);
                            }
                            else if (fill) g.FillEllipse(brush, c.X - rx, c.Y - ry, 2 * rx, 2 * ry);
                            else g.DrawEllipse(pen, c.X - rx, c.Y - ry, 2 * rx, 2 * ry);
                            break;
                        }
                    }
                }
            }
        }
    }
}
