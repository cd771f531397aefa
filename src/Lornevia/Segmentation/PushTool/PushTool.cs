using System;
using System.Collections.Generic;
using System.Drawing;

namespace Lornevia.Segmentation.PushTool
{
    /// <summary>
    /// Pushes the edge of a closed outline with a circular brush: every outline point that the
    /// brush covers is moved out to the brush's rim, away from its centre. Points are added where
    /// the outline gets stretched, so it stays as fine as the brush.
    /// </summary>
    public class PushTool
    {
        private readonly int radius;
        private List<PointF> contour = new List<PointF>();

        public PushTool(int radius)
        {
            this.radius = Math.Max(1, radius);
        }

        public int Radius
        {
            get { return radius; }
        }

        public PointF[] Contour
        {
            get { return contour.ToArray(); }
            set { contour = new List<PointF>(value); }
        }

        /// <summary>
        /// Moves the brush from one centre to the other in steps of at most half its radius,
        /// pushing where it starts and at each step (so it never jumps over an edge it covers). True when
        /// the outline changed.
        /// </summary>
        public bool Push(PointF from, PointF to)
        {
            double length = Math.Sqrt((to.X - from.X) * (to.X - from.X) + (to.Y - from.Y) * (to.Y - from.Y));
            int steps = Math.Max(1, (int)Math.Ceiling(2 * length / radius));
            bool changed = false;
            for (int s = 0; s <= steps; s++)
                changed |= pushAt(from.X + (to.X - from.X) * s / steps, from.Y + (to.Y - from.Y) * s / steps);
            return changed;
        }

        private bool pushAt(double cx, double cy)
        {
            bool changed = false;
            for (int i = 0; i < contour.Count; i++)
            {
                double dx = contour[i].X - cx, dy = contour[i].Y - cy;
                double d = Math.Sqrt(dx * dx + dy * dy);
                if (d >= radius)
                    continue;
                // A point right under the centre is pushed along the outline's normal there.
                if (d < 1e-6)
                {
                    PointF before = contour[(i - 1 + contour.Count) % contour.Count], after = contour[(i + 1) % contour.Count];
                    dx = -(after.Y - before.Y);
                    dy = after.X - before.X;
                    d = Math.Max(1e-6, Math.Sqrt(dx * dx + dy * dy));
                }
                contour[i] = new PointF((float)(cx + dx / d * radius), (float)(cy + dy / d * radius));
                changed = true;
            }
            if (changed)
                refine();
            return changed;
        }

        /// <summary>Halves every edge longer than half the brush radius.</summary>
        private void refine()
        {
            for (int i = 0; i < contour.Count && contour.Count > 1; i++)
            {
                PointF a = contour[i], b = contour[(i + 1) % contour.Count];
                if (Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y)) > radius / 2.0)
                {
                    contour.Insert(i + 1, new PointF((a.X + b.X) / 2, (a.Y + b.Y) / 2));
                    i--;
                }
            }
        }

        /// <summary>A cursor showing the brush: a circle of the given radius with a centre dot.</summary>
        public static System.Windows.Forms.Cursor CreateCircleCursor(int radius)
        {
            int size = 2 * Math.Max(1, radius);
            using (Bitmap bitmap = new Bitmap(size + 1, size + 1))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.Transparent);
                    g.DrawEllipse(Pens.White, 0, 0, size, size);
                    g.FillRectangle(Brushes.White, size / 2, size / 2, 1, 1);
                }
                return new System.Windows.Forms.Cursor(bitmap.GetHicon());
            }
        }
    }
}
