// Stands in for prserver.exe (see Imaging.cs): 2D measurement (Measure2, 118). A query measures the
// shapes the filter names (items of geometries, by id) or, without a filter, the measure's own
// geometry or its whole raster: the shape's length, perimeter, angle, area, extents, centre and
// centroid in image pixels, and the statistics of the raster's stored pixel values whose centres lie
// inside it, and where their maximum lies (a biased mean is answered as their mean, its divisions and
// bias not applied). Replies come as the client's Measure2.Reply reads them.
using System;
using System.Collections.Generic;
using System.Threading;
using Toolkit.Server;

namespace Imaging
{
    public sealed class Measure : Node
    {
        private const int Okay = 0, BadParameter = 2, BadType = 3, BadShape = 5, BadRaster = 6;

        public override void Specific(int message, Message m, Client from)
        {
            if (message != 640)
            {
                base.Specific(message, m, from);
                return;
            }
            int key = m.Int(), query = m.Int();
            int type = query & 0x7FFFFFFF;
            int bytes = m.Int();
            m.Int();
            int start = m.pos;
            int[] ints = new int[Math.Max(0, bytes / 4)];
            double[] reals = new double[0];
            if (bytes > 0 && (type == 114 || type == 105 || type == 115))
            {
                // histogram: bins, 0, interval, start; locations: value, max, 0; biased mean: x, y divisions, bias
                reals = type == 114 ? new double[] { m.Int(), m.Int(), m.Double(), m.Double() } : type == 105 ? new double[] { m.Double(), m.Int() } : new double[] { m.Int(), m.Int(), m.Double() };
            }
            else
                for (int i = 0; i < ints.Length; i++) ints[i] = m.Int();
            m.pos = start + bytes;
            List<Item> shapes = new List<Item>();
            if ((query & unchecked((int)0x80000000)) != 0 && m.pos + 4 <= m.data.Length)
            {
                int pairs = m.Int();
                for (int i = 0; i < pairs && m.pos + 8 <= m.data.Length; i++)
                {
                    Graphic g = server.Find(m.Int()) as Graphic;
                    int id = m.Int();
                    if (g != null) foreach (Item item in g.Items()) if (item.id == id) shapes.Add(item);
                }
            }
            else
            {
                Graphic own = Input(12) as Graphic;
                if (own != null) foreach (Item item in own.Items()) if (item.command >= 3 && item.command <= 11 && item.command != 7) shapes.Add(item);
            }
            Raster raster = (type > 100 ? (type == 101 && ints.Length >= 3 ? server.Find(ints[2]) : Input(1)) : null) as Raster;
            if (raster != null && raster.Need() == null)
            {
                // the pixels are being pulled from the client: answer once they are in
                new Thread(() =>
                {
                    for (int i = 0; i < 200 && raster.Need() == null; i++) Thread.Sleep(50);
                    from.Send(Answer(key, type, shapes, raster, ints, reals));
                }) { IsBackground = true }.Start();
                return;
            }
            from.Send(Answer(key, type, shapes, raster, ints, reals));
        }

        private Writer Answer(int key, int type, List<Item> shapes, Raster raster, int[] ints, double[] reals)
        {
            Writer fail = Reply(120, key);
            if (type > 100 && (raster == null || raster.pixels == null)) return fail.Int(BadRaster).Int(type);
            if (type < 100 && shapes.Count == 0) return fail.Int(BadShape).Int(type);
            Writer w = Reply(120, key).Int(Okay).Int(type).Int(0).Int(0).Int(0);
            switch (type)
            {
                case 1: return w.Int(shapes.Count);                              // count
                case 2: return w.Double(Sum(shapes, s => Length(s, true)));      // perimeter
                case 3: return w.Double(Sum(shapes, s => Length(s, s.command == 4 || s.command >= 8))); // length
                case 4: return w.Double(Angle(shapes[0]));                       // angle
                case 6: return w.Double(Sum(shapes, Area));                      // area
                case 5: case 7: case 8:                                          // extents, centre, centroid
                {
                    double x0 = double.MaxValue, y0 = double.MaxValue, x1 = double.MinValue, y1 = double.MinValue, sx = 0, sy = 0;
                    int n = 0;
                    foreach (Item s in shapes)
                        foreach (double[] p in Outline(s))
                        {
                            x0 = Math.Min(x0, p[0]); y0 = Math.Min(y0, p[1]); x1 = Math.Max(x1, p[0]); y1 = Math.Max(y1, p[1]);
                            sx += p[0]; sy += p[1]; n++;
                        }
                    if (n == 0) return fail.Int(BadShape).Int(type);
                    int space = shapes[0].space;
                    if (type == 5) return Point(Point(w, x0, y0, space), x1, y1, space);
                    return type == 7 ? Point(w, (x0 + x1) / 2, (y0 + y1) / 2, space) : Point(w, sx / n, sy / n, space);
                }
            }
            // pixel queries: the stored values inside the shapes (the whole raster without shapes)
            int width = raster.Width, height = raster.Height;
            if (type == 101)                                                     // value at row, column
            {
                int row = ints.Length > 0 ? ints[0] : 0, col = ints.Length > 1 ? ints[1] : 0;
                if (ints.Length < 2 && shapes.Count > 0) { double[] p = Outline(shapes[0])[0]; col = (int)p[0]; row = (int)p[1]; }
                if (row < 0 || col < 0 || row >= height || col >= width) return fail.Int(BadParameter).Int(type);
                return w.Double(Viewport.Value(raster, row * width + col));
            }
            List<double> values = new List<double>();
            List<int> inside = new List<int>();
            double cx = 0, cy = 0;
            // the pixels of the shapes' box (the whole raster without shapes)
            int[] box = { 0, 0, width, height };
            Func<double, double, bool> within = shapes.Count > 0 ? Inside(shapes, box) : null;
            for (int y = Math.Max(0, box[1]); y < Math.Min(height, box[3]); y++)
                for (int x = Math.Max(0, box[0]); x < Math.Min(width, box[2]); x++)
                {
                    if (within != null && !within(x + 0.5, y + 0.5)) continue;
                    values.Add(Viewport.Value(raster, y * width + x));
                    inside.Add(y * width + x);
                    cx += x + 0.5;
                    cy += y + 0.5;
                }
            if (type == 108) return w.Int(values.Count);
            if (values.Count == 0) return fail.Int(BadShape).Int(type);
            values.Sort();
            double mean = 0;
            foreach (double v in values) mean += v;
            mean /= values.Count;
            if (type == 103)                                                     // maxima: the largest value, a pixel (column, row) of each region holding it
            {
                Plane top = new Plane(0, 0, width, height);
                foreach (int i in inside) top.bits[i] = Viewport.Value(raster, i) == values[values.Count - 1];
                List<int> sizes = new List<int>();
                int[] labels = top.Regions(sizes), first = new int[sizes.Count];
                for (int i = labels.Length - 1; i >= 0; i--) first[labels[i]] = i;
                w.Double(values[values.Count - 1]).Int(raster.handle).Int(sizes.Count - 1);
                for (int label = 1; label < sizes.Count; label++) w.Short((short)(first[label] % width)).Short((short)(first[label] / width));
                return w;
            }
            switch (type)
            {
                case 106: return Point(w, cx / values.Count, cy / values.Count, 1021);
                case 109: return w.Double(values[values.Count - 1]);
                case 110: return w.Double(values[0]);
                case 111: case 115: return w.Double(mean);                       // mean; biased mean (as the mean)
                case 107:
                {
                    double sum = 0;
                    foreach (double v in values) sum += (v - mean) * (v - mean);
                    return w.Double(Math.Sqrt(sum / values.Count));
                }
                case 113: return w.Double(values.Count % 2 == 1 ? values[values.Count / 2] : (values[values.Count / 2 - 1] + values[values.Count / 2]) / 2);
                case 112:
                {
                    double mode = values[0];
                    for (int i = 0, best = 0; i < values.Count; )
                    {
                        int j = i;
                        while (j < values.Count && values[j] == values[i]) j++;
                        if (j - i > best) { best = j - i; mode = values[i]; }
                        i = j;
                    }
                    return w.Double(mode);
                }
                case 114:                                                        // histogram: bins of the interval from the start
                {
                    int bins = (int)reals[0];
                    double interval = reals[2], first = reals[3];
                    int[] counts = new int[Math.Max(0, bins)];
                    foreach (double v in values)
                    {
                        int b = interval > 0 ? (int)Math.Floor((v - first) / interval) : 0;
                        if (b < 0 || b >= counts.Length) return fail.Int(11).Int(type);
                        counts[b]++;
                    }
                    w.Int(counts.Length).Int(0).Double(interval).Double(first);
                    foreach (int c in counts) w.Int(c);
                    return w;
                }
            }
            return fail.Int(BadType).Int(type);
        }

        private static Writer Point(Writer w, double x, double y, int space)
        {
            return w.Double(x).Double(y).Double(0).Int(space).Int(0);
        }

        private static double Sum(List<Item> shapes, Func<Item, double> f)
        {
            double sum = 0;
            foreach (Item s in shapes) sum += f(s);
            return sum;
        }

        /// <summary>A shape's points: a line's or polygon's vertices, the outline of a circle, ellipse or rectangle.</summary>
        internal static List<double[]> Outline(Item s)
        {
            List<double[]> points = new List<double[]>();
            double[] n = s.numbers;
            if (s.command >= 3 && s.command <= 6)
                for (int i = 0; i + 1 < n.Length; i += 2) points.Add(new[] { n[i], n[i + 1] });
            else if (s.command == 11 && n.Length >= 4)
            {
                points.Add(new[] { n[0], n[1] });
                points.Add(new[] { n[0] + n[2], n[1] });
                points.Add(new[] { n[0] + n[2], n[1] + n[3] });
                points.Add(new[] { n[0], n[1] + n[3] });
            }
            else if ((s.command == 8 && n.Length >= 3) || (s.command >= 9 && s.command <= 10 && n.Length >= 4))
            {
                double rx = n[2], ry = s.command == 8 ? n[2] : n[3], turn = s.command == 8 ? 0 : (s.command == 9 && n.Length > 4 ? n[4] : n.Length > 6 ? n[6] : 0) * Math.PI / 180;
                for (int i = 0; i < 360; i++)
                {
                    double a = i * Math.PI / 180, ex = rx * Math.Cos(a), ey = ry * Math.Sin(a);
                    points.Add(new[] { n[0] + ex * Math.Cos(turn) - ey * Math.Sin(turn), n[1] + ex * Math.Sin(turn) + ey * Math.Cos(turn) });
                }
            }
            return points;
        }

        private static double Length(Item s, bool closed)
        {
            if (s.command == 8 && s.numbers.Length >= 3) return 2 * Math.PI * s.numbers[2];
            List<double[]> p = Outline(s);
            double length = 0;
            for (int i = 0; i + 1 < p.Count; i += s.command == 5 ? 2 : 1) length += Distance(p[i], p[i + 1]);
            if ((closed || s.command >= 8) && p.Count > 2) length += Distance(p[p.Count - 1], p[0]);
            return length;
        }

        private static double Distance(double[] a, double[] b)
        {
            return Math.Sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[1] - b[1]) * (a[1] - b[1]));
        }

        /// <summary>The angle in degrees at the second point of a three point line (or between two segments).</summary>
        private static double Angle(Item s)
        {
            List<double[]> p = Outline(s);
            double ux, uy, vx, vy;
            if (p.Count == 3) { ux = p[0][0] - p[1][0]; uy = p[0][1] - p[1][1]; vx = p[2][0] - p[1][0]; vy = p[2][1] - p[1][1]; }
            else if (p.Count >= 4) { ux = p[1][0] - p[0][0]; uy = p[1][1] - p[0][1]; vx = p[3][0] - p[2][0]; vy = p[3][1] - p[2][1]; }
            else return 0;
            double a = Math.Abs(Math.Atan2(ux * vy - uy * vx, ux * vx + uy * vy)) * 180 / Math.PI;
            return a;
        }

        private static double Area(Item s)
        {
            if (s.command == 8 && s.numbers.Length >= 3) return Math.PI * s.numbers[2] * s.numbers[2];
            if (s.command == 9 && s.numbers.Length >= 4) return Math.PI * s.numbers[2] * s.numbers[3];
            if (s.command == 11 && s.numbers.Length >= 4) return Math.Abs(s.numbers[2] * s.numbers[3]);
            List<double[]> p = Outline(s);
            double area = 0;
            for (int i = 0; i < p.Count; i++)
            {
                double[] a = p[i], b = p[(i + 1) % p.Count];
                area += a[0] * b[1] - b[0] * a[1];
            }
            return Math.Abs(area) / 2;
        }

        /// <summary>
        /// Whether a point lies inside any of the shapes; their outlines are made here once, not for every point
        /// asked about (an ellipse's has 360 points). The box gets the pixels (x0, y0, x1, y1) that hold the outlines.
        /// </summary>
        internal static Func<double, double, bool> Inside(List<Item> shapes, int[] box)
        {
            List<List<double[]>> outlines = shapes.ConvertAll(Outline);
            box[0] = box[1] = int.MaxValue;
            box[2] = box[3] = int.MinValue;
            foreach (List<double[]> outline in outlines)
                foreach (double[] q in outline)
                {
                    box[0] = Math.Min(box[0], (int)Math.Floor(q[0])); box[1] = Math.Min(box[1], (int)Math.Floor(q[1]));
                    box[2] = Math.Max(box[2], (int)Math.Ceiling(q[0]) + 1); box[3] = Math.Max(box[3], (int)Math.Ceiling(q[1]) + 1);
                }
            return (x, y) =>
            {
                for (int i = 0; i < shapes.Count; i++)
                    if (Inside(shapes[i], outlines[i], x, y)) return true;
                return false;
            };
        }

        /// <summary>Whether a point lies inside a closed shape (even-odd rule over its outline p).</summary>
        private static bool Inside(Item s, List<double[]> p, double x, double y)
        {
            if (s.command == 3 || s.command == 5 || s.command == 6) return false;
            if (s.command == 8 && s.numbers.Length >= 3)
                return (x - s.numbers[0]) * (x - s.numbers[0]) + (y - s.numbers[1]) * (y - s.numbers[1]) <= s.numbers[2] * s.numbers[2];
            bool inside = false;
            for (int i = 0, j = p.Count - 1; i < p.Count; j = i++)
                if ((p[i][1] > y) != (p[j][1] > y) && x < (p[j][0] - p[i][0]) * (y - p[i][1]) / (p[j][1] - p[i][1]) + p[i][0])
                    inside = !inside;
            return inside;
        }
    }
}
