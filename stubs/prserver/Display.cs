// Stands in for prserver.exe (see Imaging.cs): the 2D display pipeline. A viewport shows its raster
// through its grey level transformer (modality rescale, VOI window, presentation inversion) and its
// geometric transformer (displayed area, zoom, pan, flip and turns as the client's
// GeometricTransformer computes them), with the texts and graphics of its overlays on top; a screen
// window draws the viewport it is given into the client's window (Screen.cs), or the fusion of the
// viewports a fusion is given (a colour blend by its alpha, or one of them passed).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Toolkit.Server;

namespace Imaging
{
    /// <summary>A server object with inputs: the objects linked into it, by link type.</summary>
    public class Node : Element
    {
        private readonly List<KeyValuePair<int, ServerObject>> inputs = new List<KeyValuePair<int, ServerObject>>();

        public override void Linked(int type, ServerObject other, bool asSource, bool add)
        {
            if (asSource || other == null) return;
            lock (inputs)
            {
                inputs.RemoveAll(p => p.Key == type && p.Value == other);
                if (add) inputs.Add(new KeyValuePair<int, ServerObject>(type, other));
            }
        }

        /// <summary>The objects linked in under a link type that are still there, oldest first.</summary>
        public List<ServerObject> All(int type)
        {
            List<ServerObject> all = new List<ServerObject>();
            lock (inputs)
                foreach (KeyValuePair<int, ServerObject> p in inputs)
                    if (p.Key == type && server.Find(p.Value.handle) == p.Value) all.Add(p.Value);
            return all;
        }

        /// <summary>The object linked in last under a link type (null when none).</summary>
        public ServerObject Input(int type)
        {
            List<ServerObject> all = All(type);
            return all.Count == 0 ? null : all[all.Count - 1];
        }

        public Property Prop(string name) { return server.GetProperty(handle, name); }

        public float Float(string name, float def)
        {
            Property p = Prop(name);
            return p == null || p.count < 1 ? def : p.Float(0);
        }

        public int Int(string name, int def)
        {
            Property p = Prop(name);
            return p == null || p.count < 1 ? def : p.Int(0);
        }
    }

    /// <summary>The grey level transformer (1002): modality rescale, then the VOI window, then inversion.</summary>
    public sealed class GreyLevel : Node
    {
        /// <summary>The display level (0-255) of a stored pixel value.</summary>
        public Func<double, int> Lut(int bits)
        {
            double slope = Float("GreyLevelTransformer.ModalityScale", 1), intercept = Float("GreyLevelTransformer.ModalityIntercept", 0);
            Property c = Prop("GreyLevelTransformer.VOIWindowCenter"), w = Prop("GreyLevelTransformer.VOIWindowWidth");
            bool invert = Int("GreyLevelTransformer.PresentationInvert", 0) != 0;
            double top = Math.Pow(2, bits) - 1;
            double center = c != null ? c.Float(0) : (top * slope + intercept + intercept) / 2;
            double width = w != null ? w.Float(0) : Math.Max(1, top * Math.Abs(slope));
            return v =>
            {
                // the linear VOI function of DICOM PS3.3 C.11.2.1.2
                double x = v * slope + intercept, y;
                if (x <= center - 0.5 - (width - 1) / 2) y = 0;
                else if (x > center - 0.5 + (width - 1) / 2) y = 255;
                else y = ((x - (center - 0.5)) / (width - 1) + 0.5) * 255;
                int level = (int)Math.Round(y);
                return invert ? 255 - level : level;
            };
        }
    }

    /// <summary>
    /// The geometric transformer (1001): the image to window matrix of the displayed area, computed as
    /// the client's GeometricTransformer computes it from the same properties.
    /// </summary>
    public sealed class Geometric : Node
    {
        private float[] Floats(string name, params float[] def)
        {
            Property p = Prop(name);
            if (p == null) return def;
            float[] v = new float[def.Length];
            for (int i = 0; i < v.Length; i++) v[i] = p.Float(i);
            return v;
        }

        /// <summary>The forward (image to window) matrix, in column order, for a window of the given size.</summary>
        public double[] Forward(int width, int height)
        {
            Property size = Prop("GeometricTransformer.rasterSize");
            int rw = size != null ? size.Int(0) : 0, rh = size != null ? size.Int(1) : 0;
            float[] tl = Floats("GeometricTransformer.topLeftHandCorner", 1, 1), br = Floats("GeometricTransformer.bottomRightHandCorner", rw, rh);
            Property both = Prop("GeometricTransformer.topLeftBottomRightCorners");
            Property ptl = Prop("GeometricTransformer.topLeftHandCorner");
            if (both != null && (ptl == null || both.serial > ptl.serial))
            {
                tl = new[] { both.Float(0), both.Float(1) };
                br = new[] { both.Float(2), both.Float(3) };
            }
            // the normalized aspect: from the pixel spacing once set, else from the aspect ratio
            double ax = 1, ay = 1;
            Property spacing = Prop("GeometricTransformer.pixelSpacing"), aspect = Prop("GeometricTransformer.pixelAspectRatio");
            float[] ps = Floats("GeometricTransformer.pixelSpacing", 1, 1);
            if (spacing != null) { double max = Math.Max(ps[0], ps[1]); ax = ps[0] / max; ay = ps[1] / max; }
            else if (aspect != null) { double max = Math.Max(aspect.Int(0), aspect.Int(1)); ax = aspect.Int(0) / max; ay = aspect.Int(1) / max; }
            int policy = Int("GeometricTransformer.presentationSizeMode", 0);
            int turn = Int("GeometricTransformer.imageRotation", 0);
            bool flip = Int("GeometricTransformer.horizontalFlip", 0) != 0;
            bool turn90 = turn == 90 || turn == 270;
            double xzoom, yzoom, uzoom = 1, vzoom = 1;
            if (policy == 0)                                                     // scale to fit
            {
                double dw = (Math.Abs(br[0] - tl[0]) + 1) * ax, dh = (Math.Abs(br[1] - tl[1]) + 1) * ay;
                double ww = turn90 ? height : width, wh = turn90 ? width : height;
                double ratio = Math.Min(ww / dw, wh / dh);
                xzoom = ratio * ax;
                yzoom = ratio * ay;
            }
            else if (policy == 2)                                                // magnify
            {
                float magnification = Float("GeometricTransformer.magnificationRatio", 1);
                xzoom = magnification * ax;
                yzoom = magnification * ay;
            }
            else                                                                 // true size
            {
                float[] device = Floats("GeometricTransformer.devicePixelSpacing", 1, 1);
                xzoom = ps[0];
                yzoom = ps[1];
                uzoom = 1.0 / device[0];
                vzoom = 1.0 / device[1];
            }
            double xshift = Shift(tl[0], br[0], rw / 2.0), yshift = Shift(tl[1], br[1], rh / 2.0);
            float[] twist = Floats("GeometricTransformer.twist", 0, 0, 0, 0);
            double rotation = 0, xc = 0, yc = 0;
            if (twist[1] != 0 && turn == 0)
            {
                rotation = twist[1];
                xc = twist[2] - rw * 0.5;
                yc = twist[3] - rh * 0.5;
            }
            int orientation = turn == 0 ? 0 : turn == 90 ? (flip ? -90 : 90) : turn == 180 ? 180 : (flip ? 90 : -90);
            // as the client's GetTransforms: from the raster centre, twisted, panned, zoomed, turned,
            // mirrored, device-zoomed and put at the window centre
            double[] m = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
            Apply(m, 1, 0, 0, 1, width / 2.0, height / 2.0);
            Apply(m, uzoom, 0, 0, vzoom, 0, 0);
            Apply(m, flip ? -1 : 1, 0, 0, 1, 0, 0);
            Rotate(m, orientation);
            Apply(m, xzoom, 0, 0, yzoom, 0, 0);
            Apply(m, 1, 0, 0, 1, xshift, yshift);
            Apply(m, 1, 0, 0, 1, xc, yc);
            Rotate(m, rotation);
            Apply(m, 1, 0, 0, 1, -xc, -yc);
            Apply(m, 1, 0, 0, 1, -rw / 2.0, -rh / 2.0);
            return m;
        }

        private static double Shift(double nearest, double farthest, double center)
        {
            return center == 0 ? 0 : -(nearest - 1 + (farthest - (nearest - 1)) / 2 - center);
        }

        private static void Apply(double[] m, double a, double b, double c, double d, double tx, double ty)
        {
            double[] t = { a, b, 0, c, d, 0, tx, ty, 1 }, r = new double[9];
            for (int col = 0; col < 3; col++)
                for (int row = 0; row < 3; row++)
                    r[col * 3 + row] = m[row] * t[col * 3] + m[3 + row] * t[col * 3 + 1] + m[6 + row] * t[col * 3 + 2];
            Array.Copy(r, m, 9);
        }

        private static void Rotate(double[] m, double degrees)
        {
            double r = degrees * Math.PI / 180.0, c = Math.Cos(r), s = Math.Sin(r);
            if (Math.Abs(c) < 1e-12) c = 0;
            if (Math.Abs(s) < 1e-12) s = 0;
            Apply(m, c, s, -s, c, 0, 0);
        }

        /// <summary>The inverse of a forward matrix (null when it has none).</summary>
        public static double[] Invert(double[] m)
        {
            double det = m[0] * m[4] - m[3] * m[1];
            if (det == 0) return null;
            double[] inv = { m[4] / det, -m[1] / det, 0, -m[3] / det, m[0] / det, 0, 0, 0, 1 };
            inv[6] = -(inv[0] * m[6] + inv[3] * m[7]);
            inv[7] = -(inv[1] * m[6] + inv[4] * m[7]);
            return inv;
        }
    }

    /// <summary>
    /// A viewport (107): its raster (link 1) through its transformer (3) and grey levels (4), and the
    /// texts (10) and graphics (12) over it.
    /// </summary>
    public sealed class Viewport : Node
    {
        private double background = double.NegativeInfinity;

        public override void Specific(int message, Message m, Client from)
        {
            if (message == 598) background = m.Double();                        // raster background
            else base.Specific(message, m, from);
        }

        /// <summary>The raster this viewport shows: its input, or the raster a filter in between takes.</summary>
        public Raster Source()
        {
            ServerObject o = Input(1);
            for (int i = 0; i < 8 && o is Node && !(o is Raster); i++) o = ((Node)o).Input(1);
            return o as Raster;
        }

        /// <summary>
        /// Draws the viewport's image into a window of the given size (RGB pixels, 0xRRGGBB; none drawn for null) and
        /// gives how its overlays map to the window.
        /// </summary>
        public Mapping Render(int[] rgb, int width, int height)
        {
            Raster raster = Source();
            byte[] pixels = raster == null || rgb == null ? null : raster.Need();
            if (background > double.NegativeInfinity && rgb != null)
            {
                int bg = (int)background & 0xFF;
                for (int i = 0; i < rgb.Length; i++) rgb[i] = bg * 0x010101;
            }
            Geometric gt = Input(3) as Geometric;
            int display = (width + 3) / 4 * 4;
            double[] fwd;
            if (gt != null)
            {
                // the window the client sized this viewport's transformer to (the display is its width rounded up to 4)
                Property size = server.GetProperty(gt.handle, "GeometricTransformer.windowSize");
                if (size != null && size.type == handle) display = (size.Int(0) + 3) / 4 * 4;
                fwd = gt.Forward(display, size != null && size.type == handle ? size.Int(1) : height);
            }
            else fwd = new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
            double[] f = fwd;
            Mapping map = (x, y, space) =>
                space == 1020 || space == 1016 ? new PointF((float)x, (float)y) :
                space == 1019 ? new PointF((float)(x * width), (float)(y * height)) :
                new PointF((float)(f[0] * x + f[3] * y + f[6]), (float)(f[1] * x + f[4] * y + f[7]));
            double[] inv = Geometric.Invert(fwd);
            if (inv == null || rgb == null || pixels == null || raster.Width <= 0 || raster.Height <= 0) return map;
            int bits = raster.Option(13, 8), step = Math.Max(1, (bits + raster.Option(14, 0) + 7) / 8);
            int format = raster.Option(12, 0), rw = raster.Width, rh = raster.Height;
            GreyLevel gl = Input(4) as GreyLevel;
            Func<double, int> lut = gl != null ? gl.Lut(bits) : (v => (int)Math.Max(0, Math.Min(255, v * 255 / (Math.Pow(2, bits) - 1))));
            bool smooth = gt != null && gt.Int("GeometricTransformer.interpolation", 1) != 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    double u = inv[0] * (x + 0.5) + inv[3] * (y + 0.5) + inv[6], v = inv[1] * (x + 0.5) + inv[4] * (y + 0.5) + inv[7];
                    if (u < 0 || v < 0 || u >= rw || v >= rh) continue;
                    if (format == 1)                                             // true colour
                    {
                        int at = ((int)v * rw + (int)u) * step;
                        if (at + 2 < pixels.Length) rgb[y * width + x] = (pixels[at] << 16) | (pixels[at + 1] << 8) | pixels[at + 2];
                        continue;
                    }
                    double value;
                    if (smooth)
                    {
                        // bilinear between the centres of the four nearest pixels
                        double fu = Math.Max(0, u - 0.5), fv = Math.Max(0, v - 0.5);
                        int u0 = Math.Min((int)fu, rw - 1), v0 = Math.Min((int)fv, rh - 1), u1 = Math.Min(u0 + 1, rw - 1), v1 = Math.Min(v0 + 1, rh - 1);
                        double du = fu - u0, dv = fv - v0;
                        value = (Value(pixels, v0 * rw + u0, step, bits, format) * (1 - du) + Value(pixels, v0 * rw + u1, step, bits, format) * du) * (1 - dv)
                              + (Value(pixels, v1 * rw + u0, step, bits, format) * (1 - du) + Value(pixels, v1 * rw + u1, step, bits, format) * du) * dv;
                    }
                    else value = Value(pixels, (int)v * rw + (int)u, step, bits, format);
                    rgb[y * width + x] = lut(value) * 0x010101;
                }
            }
            return map;
        }

        /// <summary>The stored value of a raster's pixel (by its index in the raster).</summary>
        public static double Value(Raster raster, int index)
        {
            int bits = raster.Option(13, 8);
            return Value(raster.pixels, index, Math.Max(1, (bits + raster.Option(14, 0) + 7) / 8), bits, raster.Option(12, 0));
        }

        /// <summary>A stored pixel value: unsigned or signed (format 5) integers, or floats (format 3).</summary>
        private static double Value(byte[] pixels, int index, int step, int bits, int format)
        {
            int at = index * step;
            if (at + step > pixels.Length) return 0;
            if (format == 3 && step == 4) return BitConverter.ToSingle(pixels, at);
            long v = 0;
            for (int i = step - 1; i >= 0; i--) v = (v << 8) | pixels[at + i];
            v &= (1L << Math.Min(bits, 32)) - 1;
            if (format == 5 && bits > 0 && (v & (1L << (bits - 1))) != 0) v -= 1L << bits;
            return v;
        }
    }

    /// <summary>
    /// A fusion (133): the displays linked into it (link 2), in the order of the tags the client gives them, fused by
    /// its operation: PASS.n (101..109) shows the n-th; an operation the client named in its configuration
    /// ("Fusion.op.Name") ColorBlend mixes the first and the second, the second weighted by constant 0 (alpha,
    /// 0.5 when unset); any other shows the first.
    /// </summary>
    public sealed class Fusion : Node
    {
        private readonly SortedDictionary<int, int> tags = new SortedDictionary<int, int>();   // tag -> display
        private readonly Dictionary<int, double> constants = new Dictionary<int, double>();
        private int operation;

        public override void Specific(int message, Message m, Client from)
        {
            switch (message)
            {
                case 731:                                                        // tags: count, (display, tag) each
                    lock (tags)
                    {
                        tags.Clear();
                        for (int i = m.Int(); i > 0; i--)
                        {
                            int display = m.Int();
                            tags[m.Int()] = display;
                        }
                    }
                    break;
                case 733: operation = m.Int(); break;
                case 735:                                                        // constant: index, kind, value
                {
                    int index = m.Int(), kind = m.Int();
                    if (kind == 290) constants[index] = m.Int();
                    else if (kind == 291) constants[index] = m.Double();
                    break;
                }
                default: base.Specific(message, m, from); break;
            }
        }

        /// <summary>The viewports fused, in tag order.</summary>
        public List<Viewport> Views()
        {
            List<Viewport> views = new List<Viewport>();
            List<ServerObject> linked = All(2);
            lock (tags)
                foreach (int display in tags.Values)
                {
                    Viewport v = server.Find(display) as Viewport;
                    if (v != null && linked.Contains(v)) views.Add(v);
                }
            return views;
        }

        /// <summary>The name the client gave the operation in its configuration (lines "key:value").</summary>
        private string Name()
        {
            Property config = server.GetProperty(1023, "RESOURCE_MANAGER");
            if (config == null || config.data == null) return null;
            string key = "Fusion." + operation + ".Name:";
            foreach (string line in Message.Latin1.GetString(config.data).Split('\n'))
                if (line.StartsWith(key)) return line.Substring(key.Length).Trim('\0', ' ');
            return null;
        }

        public Mapping Render(int[] rgb, int width, int height)
        {
            List<Viewport> views = Views();
            if (views.Count == 0) return null;
            if (operation >= 101 && operation <= 109)
                return views[Math.Min(operation - 101, views.Count - 1)].Render(rgb, width, height);
            Mapping map = views[0].Render(rgb, width, height);
            if (views.Count < 2 || Name() != "ColorBlend") return map;
            int[] second = new int[rgb.Length];
            views[1].Render(second, width, height);
            double alpha;
            if (!constants.TryGetValue(0, out alpha)) alpha = 0.5;
            for (int i = 0; i < rgb.Length; i++)
            {
                int mixed = 0;
                for (int shift = 0; shift < 24; shift += 8)
                    mixed |= (int)Math.Round(((rgb[i] >> shift) & 0xFF) * (1 - alpha) + ((second[i] >> shift) & 0xFF) * alpha) << shift;
                rgb[i] = mixed;
            }
            return map;
        }
    }

    /// <summary>
    /// A screen window (145): the client's window it draws into and the viewport (or fusion) it shows (link 2). A probe
    /// finds the items of the texts (120) or geometries (121) shown in it within a tolerance of a window point, in
    /// the size it was last drawn at: nearest first, the nearest only for the Nearest policy.
    /// </summary>
    public sealed class ScreenWindow : Node
    {
        public int window, width = 1, height = 1;

        public override void Specific(int message, Message m, Client from)
        {
            if (message == 520) window = m.Int();                                // the client's window (0: none)
            else if (message == 525)                                             // probe: key, point, type, base, search, policy, 4, tolerance
            {
                int key = m.Int(), x = m.Int(), y = m.Int(), kind = m.Int();
                m.Int();
                m.Int();
                int policy = m.Int();
                m.Int();
                float tolerance = m.Float();
                Fusion fusion = Input(2) as Fusion;
                List<Viewport> fused = fusion == null ? null : fusion.Views();
                Viewport view = fused == null ? Input(2) as Viewport : fused.Count > 0 ? fused[0] : null;
                List<Tuple<double, DisplayList, int>> hits = new List<Tuple<double, DisplayList, int>>();
                if (view != null)
                {
                    Mapping map = view.Render(null, width, height);
                    foreach (ServerObject o in view.All(kind == 120 ? 10 : 12))
                        if (o is DisplayList && o.type == kind) ((DisplayList)o).Probe(map, new PointF(x, y), tolerance, hits, 0);
                }
                hits.Sort((a, b) => a.Item1.CompareTo(b.Item1));
                if (policy == 0 && hits.Count > 1) hits.RemoveRange(1, hits.Count - 1);    // Nearest
                // status Okay; each match: the list, its id, and for a geometry one more
                Writer w = Reply(109, key).Int(hits.Count).Int(0).Int(kind);
                foreach (Tuple<double, DisplayList, int> hit in hits)
                {
                    w.Int(hit.Item2.handle).Int(0).Int(hit.Item3);
                    if (kind == 121) w.Int(0);
                }
                from.Send(w);
            }
            else base.Specific(message, m, from);
        }

        public override void Destroyed() { window = 0; }

        /// <summary>A window's picture: black, with the viewport it shows drawn in, its graphics and texts over it.</summary>
        public static int[] Render(Node window, int width, int height)
        {
            int[] rgb = new int[width * height];
            Fusion fusion = window.Input(2) as Fusion;
            List<Viewport> fused = fusion == null ? null : fusion.Views();
            Viewport view = fused == null ? window.Input(2) as Viewport : fused.Count > 0 ? fused[0] : null;
            if (view == null) return rgb;
            Mapping map = fusion == null ? view.Render(rgb, width, height) : fusion.Render(rgb, width, height);
            List<DisplayList> overlays = new List<DisplayList>();
            foreach (ServerObject o in view.All(12)) if (o is DisplayList) overlays.Add((DisplayList)o);
            foreach (ServerObject o in view.All(10)) if (o is DisplayList) overlays.Add((DisplayList)o);
            if (overlays.Count == 0) return rgb;
            using (Bitmap picture = new Bitmap(width, height, PixelFormat.Format32bppRgb))
            {
                Rectangle all = new Rectangle(0, 0, width, height);
                BitmapData bits = picture.LockBits(all, ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
                Marshal.Copy(rgb, 0, bits.Scan0, rgb.Length);
                picture.UnlockBits(bits);
                using (Graphics g = Graphics.FromImage(picture))
                {
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                    foreach (DisplayList overlay in overlays) overlay.Draw(g, map, 0);
                }
                bits = picture.LockBits(all, ImageLockMode.ReadOnly, PixelFormat.Format32bppRgb);
                Marshal.Copy(bits.Scan0, rgb, 0, rgb.Length);
                picture.UnlockBits(bits);
            }
            for (int i = 0; i < rgb.Length; i++) rgb[i] &= 0xFFFFFF;
            return rgb;
        }
    }
}
