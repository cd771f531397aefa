// Stands in for prserver.exe (see Imaging.cs): 3D. A slice stack (123) holds the rasters of the
// slices, placed by their frames (origins in units of the column spacing, row and column
// directions): a point of the stack (along the first slice's row, column and normal) has the value
// interpolated from the slices around it. A reformat (125) cuts its stack with its cut surface (124,
// planar: the plane of its 3D transformer (112) through the stack, in output pixels of its zoom)
// and is the input of the raster that shows it. A binary volume (113) is a set of stack voxels:
// its box (extents), combined with its source and modifier by its operation. A 3D measure (132)
// counts and takes the statistics of the stack's values over the voxels of its binary volume.
using System;
using System.Collections.Generic;
using Toolkit.Server;

namespace Imaging
{
    /// <summary>A slice stack: its slices in order, each a raster and its offset.</summary>
    public sealed class SliceStack : Node
    {
        private readonly List<int> slices = new List<int>();

        public override void Specific(int message, Message m, Client from)
        {
            if (message != 680)
            {
                base.Specific(message, m, from);
                return;
            }
            bool add = m.Int() != 0;
            int count = m.Int();
            lock (slices)
                for (int i = 0; i < count && m.pos + 16 <= m.data.Length; i++)
                {
                    int raster = m.Int();
                    m.Float(); m.Float(); m.Float();
                    slices.Remove(raster);
                    if (add) slices.Add(raster);
                }
        }

        /// <summary>Whether every slice has its pixels (those without are asked for).</summary>
        public bool Ready()
        {
            bool ready = true;
            lock (slices)
                foreach (int handle in slices)
                {
                    Raster r = server.Find(handle) as Raster;
                    if (r != null && r.Need() == null) ready = false;
                }
            return ready;
        }

        /// <summary>The slices with pixels, along the stack's normal, with their frames.</summary>
        public List<Raster> Slices()
        {
            List<Raster> list = new List<Raster>();
            lock (slices)
                foreach (int handle in slices)
                {
                    Raster r = server.Find(handle) as Raster;
                    if (r != null && r.Need() != null && r.Width > 0) list.Add(r);
                }
            if (list.Count == 0) return list;
            double[] n = Normal(list[0]);
            list.Sort((a, b) => Dot(a.Frame, 0, n).CompareTo(Dot(b.Frame, 0, n)));
            return list;
        }

        public static double[] Normal(Raster r)
        {
            double[] f = r.Frame;
            return new[] { f[4] * f[8] - f[5] * f[7], f[5] * f[6] - f[3] * f[8], f[3] * f[7] - f[4] * f[6] };
        }

        public static double Dot(double[] v, int at, double[] w) { return v[at] * w[0] + v[at + 1] * w[1] + v[at + 2] * w[2]; }

        /// <summary>
        /// The value at a stack point (column, row and normal coordinates in units of the column
        /// spacing): bilinear in the slices, linear between them; NaN outside the stack.
        /// </summary>
        public static double Sample(List<Raster> slices, double x, double y, double z)
        {
            if (slices.Count == 0) return double.NaN;
            double[] f0 = slices[0].Frame, n = Normal(slices[0]);
            double[] p = new double[3];
            for (int i = 0; i < 3; i++) p[i] = x * f0[3 + i] + y * f0[6 + i] + z * n[i];
            int k = 0;
            while (k + 1 < slices.Count && Dot(slices[k + 1].Frame, 0, n) <= z) k++;
            double d0 = Dot(slices[k].Frame, 0, n);
            if (k + 1 < slices.Count && z > d0)
            {
                double d1 = Dot(slices[k + 1].Frame, 0, n), t = (z - d0) / (d1 - d0);
                return In(slices[k], p) * (1 - t) + In(slices[k + 1], p) * t;
            }
            return Math.Abs(z - d0) <= 0.5 ? In(slices[k], p) : double.NaN;
        }

        /// <summary>The value of a slice at a point of its plane (pixel centres at whole numbers).</summary>
        private static double In(Raster r, double[] p)
        {
            double[] f = r.Frame;
            double[] d = { p[0] - f[0], p[1] - f[1], p[2] - f[2] };
            double u = Dot(d, 0, new[] { f[3], f[4], f[5] }), v = Dot(d, 0, new[] { f[6], f[7], f[8] });
            int w = r.Width, h = r.Height;
            if (u < -0.5 || v < -0.5 || u > w - 0.5 || v > h - 0.5) return double.NaN;
            u = Math.Max(0, Math.Min(w - 1, u));
            v = Math.Max(0, Math.Min(h - 1, v));
            int u0 = (int)u, v0 = (int)v, u1 = Math.Min(u0 + 1, w - 1), v1 = Math.Min(v0 + 1, h - 1);
            double du = u - u0, dv = v - v0;
            return (Viewport.Value(r, v0 * w + u0) * (1 - du) + Viewport.Value(r, v0 * w + u1) * du) * (1 - dv)
                 + (Viewport.Value(r, v1 * w + u0) * (1 - du) + Viewport.Value(r, v1 * w + u1) * du) * dv;
        }
    }

    /// <summary>A 3D transformer: policy, rotation (rows), translation and scale.</summary>
    public sealed class Transform3D : Node
    {
        public double[] rotation = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
        public double[] translation = { 0, 0, 0 };
        public double scale = 1;

        public override void Specific(int message, Message m, Client from)
        {
            if (message != 620)
            {
                base.Specific(message, m, from);
                return;
            }
            m.Int();
            double[] r = new double[9], t = new double[3];
            for (int i = 0; i < 9; i++) r[i] = m.Double();
            for (int i = 0; i < 3; i++) t[i] = m.Double();
            double s = m.Double();
            rotation = r;
            translation = t;
            scale = s == 0 ? 1 : s;
        }

        /// <summary>The stack point of a point of the transformer's space (the inverse of q = scale R s + t).</summary>
        public double[] ToStack(double[] q)
        {
            double[] d = { (q[0] - translation[0]) / scale, (q[1] - translation[1]) / scale, (q[2] - translation[2]) / scale };
            double[] r = rotation;
            return new[] { r[0] * d[0] + r[3] * d[1] + r[6] * d[2], r[1] * d[0] + r[4] * d[1] + r[7] * d[2], r[2] * d[0] + r[5] * d[1] + r[8] * d[2] };
        }
    }

    /// <summary>A cut surface: its shape, thickness and zoom (output pixels per stack unit); its transformer (link 5).</summary>
    public sealed class CutSurface : Node
    {
        public int shape;
        public double thickness;
        public double zoom = 1;

        public override void Specific(int message, Message m, Client from)
        {
            switch (message)
            {
                case 675: m.Int(); m.Int(); m.Int(); m.Int(); shape = m.Int(); break;
                case 670: thickness = m.Double(); break;
                case 671: zoom = m.Float(); if (zoom <= 0) zoom = 1; break;
                default: base.Specific(message, m, from); break;
            }
        }
    }

    /// <summary>A reformat: its slice stack (link 14) cut by its surface (link 13) into an image of its size. It is
    /// finished (event 48, with interpolation 0) once it has both, and again after each change of it.</summary>
    public sealed class Reformat : Node
    {
        public int width = 256, height = 256, render;

        public override void Specific(int message, Message m, Client from)
        {
            switch (message)
            {
                case 693: width = m.Int(); height = m.Int(); Finished(null); break;
                case 2103: render = m.Int(); Finished(null); break;
                default: base.Specific(message, m, from); break;
            }
        }

        public override void Linked(int type, ServerObject other, bool asSource, bool add)
        {
            base.Linked(type, other, asSource, add);
            Finished(null);
        }

        public override void Selected(int type, Client c)
        {
            if (type == 48) Finished(c);
        }

        /// <summary>Tells the client (or all that selected it) that the reformat is finished, when it can cut.</summary>
        private void Finished(Client c)
        {
            CutSurface surface = Input(13) as CutSurface;
            if (!(Input(14) is SliceStack) || surface == null || !(surface.Input(5) is Transform3D)) return;
            Writer finish = Writer.Event(handle, 48).Int(0);
            if (c != null) c.Send(finish); else Raise(48, finish);
        }

        /// <summary>
        /// The image (values of the slices' format, outside the stack 0): output pixel (i, j) is the
        /// plane point ((i + 0.5 - width / 2) / zoom, (j + 0.5 - height / 2) / zoom, 0) of the transformer;
        /// a thick slab takes the maximum, minimum or mean along the normal (render 1, 2, 3).
        /// </summary>
        public double[] Compute(out Raster format)
        {
            format = null;
            SliceStack stack = Input(14) as SliceStack;
            CutSurface surface = Input(13) as CutSurface;
            Transform3D tx = surface == null ? null : surface.Input(5) as Transform3D;
            if (stack == null || tx == null) return null;
            List<Raster> slices = stack.Slices();
            if (slices.Count == 0) return null;
            format = slices[0];
            double[] values = new double[width * height];
            int layers = surface.thickness > 0 && render != 0 ? Math.Max(1, (int)Math.Round(surface.thickness)) : 1;
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                {
                    double u = (i + 0.5 - width / 2.0) / surface.zoom, v = (j + 0.5 - height / 2.0) / surface.zoom, acc = 0;
                    int n = 0;
                    double best = double.NaN;
                    for (int l = 0; l < layers; l++)
                    {
                        double w = layers == 1 ? 0 : l - (layers - 1) / 2.0;
                        double[] s = tx.ToStack(new[] { u, v, w });
                        double value = SliceStack.Sample(slices, s[0], s[1], s[2]);
                        if (double.IsNaN(value)) continue;
                        acc += value;
                        n++;
                        if (double.IsNaN(best) || (render == 2 ? value < best : value > best)) best = value;
                    }
                    values[j * width + i] = n == 0 ? 0 : render == 1 || render == 2 ? best : acc / n;
                }
            return values;
        }
    }

    /// <summary>A binary volume: a set of stack voxels.</summary>
    public sealed class BinaryVolume : Node
    {
        private int operation = 1, source, modifier;
        private int[] box;

        public override void Specific(int message, Message m, Client from)
        {
            switch (message)
            {
                case 605: operation = m.Int(); break;
                case 607:                                                        // which input is the source
                {
                    int input = m.Int();
                    if (m.Int() != 0) source = input; else modifier = input;
                    break;
                }
                case 971: box = new[] { m.Int(), m.Int(), m.Int(), m.Int(), m.Int(), m.Int() }; break;
                default: base.Specific(message, m, from); break;
            }
        }

        private BinaryVolume Operand(int handle)
        {
            BinaryVolume v = server.Find(handle) as BinaryVolume;
            return v != null && All(7).Contains(v) && v != this ? v : null;
        }

        private bool InBox(int x, int y, int z)
        {
            return box == null || (x >= box[0] && x <= box[1] && y >= box[2] && y <= box[3] && z >= box[4] && z <= box[5]);
        }

        /// <summary>Whether a voxel belongs: Copy the source, Complement the box without the source, Add, Minus and
        /// Intersect of source and modifier (a missing operand counts as all voxels), any other the box.</summary>
        public bool Contains(int x, int y, int z, int depth)
        {
            BinaryVolume s = depth < 16 ? Operand(source) : null, t = depth < 16 ? Operand(modifier) : null;
            Func<BinaryVolume, bool> has = v => v == null || v.Contains(x, y, z, depth + 1);
            switch (operation)
            {
                case 1: return InBox(x, y, z) && has(s);
                case 2: return InBox(x, y, z) && (s == null || !s.Contains(x, y, z, depth + 1));
                case 3: return (s != null && s.Contains(x, y, z, depth + 1)) || (t != null && t.Contains(x, y, z, depth + 1));
                case 4: return has(s) && (t == null || !t.Contains(x, y, z, depth + 1));
                case 7: return has(s) && has(t);
                default: return InBox(x, y, z);
            }
        }
    }

    /// <summary>A 3D measure: statistics of its stack (link 14) over its binary volume (link 7).</summary>
    public sealed class Measure3D : Node
    {
        public override void Specific(int message, Message m, Client from)
        {
            if (message != 810)
            {
                base.Specific(message, m, from);
                return;
            }
            int key = m.Int(), major = m.Int(), minor = m.Int(), bytes = m.Int();
            List<int> asked = new List<int>();
            if (major == 0 && minor == 1)                                        // a list of statistics: range, then the kinds
            {
                m.Float(); m.Float(); m.Float();
                for (int i = 0; i < (bytes - 12) / 16; i++) asked.Add(m.Int());
            }
            SliceStack stack = Input(14) as SliceStack;
            if (stack != null && !stack.Ready())
            {
                // the slices' pixels are being pulled from the client: answer once they are in
                new System.Threading.Thread(() =>
                {
                    for (int i = 0; i < 200 && !stack.Ready(); i++) System.Threading.Thread.Sleep(50);
                    from.Send(Answer(key, major, minor, asked, stack));
                }) { IsBackground = true }.Start();
                return;
            }
            from.Send(Answer(key, major, minor, asked, stack));
        }

        private Writer Answer(int key, int major, int minor, List<int> asked, SliceStack stack)
        {
            BinaryVolume shape = Input(7) as BinaryVolume;
            List<Raster> slices = stack == null ? new List<Raster>() : stack.Slices();
            Writer w = Reply(213, key).Int(major).Int(minor);
            if (slices.Count == 0) return w.Int(8).Int(0).Int(0);                // empty slice stack
            double[] n = SliceStack.Normal(slices[0]);
            List<double> values = new List<double>();
            foreach (Raster r in slices)
            {
                int z = (int)Math.Round(SliceStack.Dot(r.Frame, 0, n));
                for (int y = 0; y < r.Height; y++)
                    for (int x = 0; x < r.Width; x++)
                        if (shape == null || shape.Contains(x, y, z, 0)) values.Add(Viewport.Value(r, y * r.Width + x));
            }
            if (major == 5) return w.Int(0).Int(8).Int(0).Double(values.Count); // volume in voxels
            if (major != 0 || minor != 1) return w.Int(2).Int(0).Int(0);         // not measured here
            values.Sort();
            double mean = 0, sum = 0;
            foreach (double v in values) mean += v;
            mean = values.Count == 0 ? 0 : mean / values.Count;
            foreach (double v in values) sum += (v - mean) * (v - mean);
            w.Int(0).Int(asked.Count * 16).Int(0);
            foreach (int kind in asked)
            {
                double value = 0;
                if (values.Count > 0)
                    switch (kind)
                    {
                        case 2: value = values.Count; break;
                        case 3: value = mean; break;
                        case 5: value = values.Count % 2 == 1 ? values[values.Count / 2] : (values[values.Count / 2 - 1] + values[values.Count / 2]) / 2; break;
                        case 6: value = values[values.Count - 1]; break;
                        case 7: value = values[0]; break;
                        case 8: value = Math.Sqrt(sum / values.Count); break;
                        case 4:
                        {
                            int best = 0;
                            for (int i = 0; i < values.Count; )
                            {
                                int j = i;
                                while (j < values.Count && values[j] == values[i]) j++;
                                if (j - i > best) { best = j - i; value = values[i]; }
                                i = j;
                            }
                            break;
                        }
                    }
                w.Int(kind).Int(0).Double(value);
            }
            return w;
        }
    }
}
