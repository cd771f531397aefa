/*
 * Outlines lesions in 2D images and in slice stacks. Segment and Propagate set up a band of
 * candidate radii on 64 rays around a centre. outline scores each candidate by windowed edge
 * strength and picks one radius per ray, and toPoints turns those radii back into points.
 * EditContour keeps the untouched arc of an existing outline and replaces the rest with two
 * cheapest pixel paths through the edit point, built by pixelCosts and path. SegmentMpr takes a
 * start and end for each slice from where the plane outlines cross it, then calls Segment. The
 * parameters set by SetParam are shared by all of these and read on every call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Lornevia.Segmentation.Framework;

namespace Lornevia.Segmentation.LesionContouring
{
    /// <summary>
    /// Outlines lesions on the windowed image (pixel values mapped to 0..1 over the window).
    /// Segment and Propagate search the outline along rays from the lesion centre: on each ray the
    /// radius with the strongest edge of the lesion's appearance, neighbouring rays differing by at
    /// most SearchFixPointStep samples (dynamic programming). EditContour traces the changed part
    /// of an outline as the cheapest pixel path through the edit point, edge pixels costing
    /// EdgeCost and others NonEdgeCost.
    /// </summary>
    public class LesionSegmenter : ILesionSegmenter
    {
        /// <summary>
        /// Number of rays, spaced evenly from angle 0 in steps of 2π/64 (5.625°); also the number
        /// of points in every outline Segment and Propagate return.
        /// </summary>
        private const int Rays = 64;
        /// <summary>
        /// Candidate radii per ray, spread evenly from rMin to rMax inclusive, so sample j sits at
        /// rMin + (rMax - rMin) * j / 39.
        /// </summary>
        private const int Samples = 40;
        /// <summary>
        /// Edge strength, on the 0..1 windowed scale, above which a ray sample or pixel is charged
        /// edgeCost instead of nonEdgeCost.
        /// </summary>
        private const double EdgeThreshold = 0.1;

        /// <summary>
        /// Also the largest jump in sample index between neighbouring rays in outline, and the
        /// thinning stride of traced paths in path.
        /// </summary>
        private int searchFixPointStep = 2;
        private int edgeCost = 1;
        private int nonEdgeCost = 10;
        /// <summary>
        /// Read by outline: "bright" scores only where the inside is brighter than the outside,
        /// "dark" only the reverse, and any other value either way.
        /// </summary>
        private string lesionAppearance = "mixed";

        /// <summary>
        /// Unknown names are ignored. SearchFixPointStep is kept at least 1 because path uses it as
        /// a modulus and outline needs a non-empty range of moves.
        /// </summary>
        public void SetParam(string name, int value)
        {
            if (name == "SearchFixPointStep")
                searchFixPointStep = Math.Max(1, value);
            else if (name == "EdgeCost")
                edgeCost = value;
            else if (name == "NonEdgeCost")
                nonEdgeCost = value;
        }

        /// <summary>
        /// Stored lower case so the comparisons in outline match whatever case the caller used; a
        /// null value leaves the setting as it was.
        /// </summary>
        public void SetParam(string name, string value)
        {
            if (name == "LesionAppearance" && value != null)
                lesionAppearance = value.ToLowerInvariant();
        }

        /// <summary>
        /// start and end are taken as the two ends of a diameter across the lesion.
        /// </summary>
        public void Segment(Image2D image, PointF start, PointF end, int windowCenter, int windowWidth, ref SegmentedItem result)
        {
            double cx = (start.X + end.X) / 2.0, cy = (start.Y + end.Y) / 2.0;
            // Half the start-to-end distance, at least 2. For example start (10, 10) and end (30,
            // 10) give the centre (20, 10) and r0 = 10, so every ray is searched from 5 to 15
            // pixels.
            double r0 = Math.Max(2.0, Math.Sqrt((end.X - start.X) * (end.X - start.X) + (end.Y - start.Y) * (end.Y - start.Y)) / 2.0);
            double[] rMin = new double[Rays], rMax = new double[Rays];
            for (int k = 0; k < Rays; k++)
            {
                rMin[k] = 0.5 * r0;
                rMax[k] = 1.5 * r0;
            }
            // The same band on every ray, so the outline may be anything from half to one and a
            // half times the drawn radius.
            double[] radii = outline(image, cx, cy, rMin, rMax, windowCenter, windowWidth);
            result = new SegmentedItem(toPoints(cx, cy, radii));
        }

        /// <summary>
        /// Fits an outline from a neighbouring image to this one: the search band on each ray hugs
        /// the given contour, and the found radii are then averaged over neighbouring rays.
        /// </summary>
        public void Propagate(SegmentedItem contour, Image2D image, int windowCenter, int windowWidth, int smoothFactor, ref SegmentedItem result)
        {
            PointF[] points = contour.GetContour();
            double cx = 0, cy = 0;
            foreach (PointF p in points)
            {
                cx += p.X;
                cy += p.Y;
            }
            // The centre is the plain mean of the contour points, not the area centroid.
            cx /= points.Length;
            cy /= points.Length;
            // The previous radius on each ray is that of the outline point nearest in angle.
            double[] rMin = new double[Rays], rMax = new double[Rays];
            for (int k = 0; k < Rays; k++)
            {
                double angle = 2 * Math.PI * k / Rays, best = double.MaxValue, radius = 2;
                foreach (PointF p in points)
                {
                    // IEEERemainder folds the angle difference into -π..π, so rays near 0 and
                    // points near 2π still match: a point at 355° is 5° from ray 0, not 355°.
                    double d = Math.Abs(Math.IEEERemainder(Math.Atan2(p.Y - cy, p.X - cx) - angle, 2 * Math.PI));
                    if (d < best)
                    {
                        best = d;
                        // The floor of 2 matches Segment's smallest radius and keeps the band from
                        // collapsing when a point sits on the centre.
                        radius = Math.Max(2.0, Math.Sqrt((p.X - cx) * (p.X - cx) + (p.Y - cy) * (p.Y - cy)));
                    }
                }
                // The band lets the outline shrink or grow by up to 30% per ray from the previous
                // one.
                rMin[k] = 0.7 * radius;
                rMax[k] = 1.3 * radius;
            }
            double[] radii = outline(image, cx, cy, rMin, rMax, windowCenter, windowWidth);
            double[] smooth = new double[Rays];
            for (int k = 0; k < Rays; k++)
            {
                // Circular moving average over 2·smoothFactor + 1 rays, wrapping across ray 0;
                // smoothFactor 0 leaves the radii unchanged, and 2 averages each ray with two on
                // either side.
                for (int j = -smoothFactor; j <= smoothFactor; j++)
                    smooth[k] += radii[(k + j + Rays) % Rays];
                smooth[k] /= 2 * smoothFactor + 1;
            }
            result = new SegmentedItem(toPoints(cx, cy, smooth));
        }

        /// <summary>
        /// Replaces the part of the outline around the active point with a path drawn through the
        /// edit point, keeping the rest. When the item has fewer than two fixed points, the arc
        /// ends are a quarter of the outline either side of the active point.
        /// </summary>
        public void EditContour(EditInfo editInfo, ref SegmentedItem result)
        {
            PointF[] points = editInfo.Item.GetContour();
            int n = points.Length;
            int[] fixedPoints = editInfo.Item.FixedPoints;
            // With n = 64 and ActiveIndex 10 the defaults are a = 26 and b = 58; the check below
            // then swaps them to a = 58, b = 26, so that index 10 lies on the forward arc from a
            // to b.
            int a = fixedPoints != null && fixedPoints.Length > 1 ? fixedPoints[0] : (editInfo.ActiveIndex + n / 4) % n;
            int b = fixedPoints != null && fixedPoints.Length > 1 ? fixedPoints[1] : (editInfo.ActiveIndex + 3 * n / 4) % n;
            // The arc from one fixed point to the other that holds the active point is replaced.
            if ((editInfo.ActiveIndex - a + n) % n > (b - a + n) % n)
            {
                int swap = a;
                a = b;
                b = swap;
            }
            // Computed over the whole image for each edit and shared by both path searches.
            double[,] cost = pixelCosts(editInfo.Image, editInfo.WindowCenter, editInfo.WindowWidth);
            List<PointF> contour = new List<PointF>();
            // The kept arc runs forward from b up to but not including a, so the new contour
            // starts with points[b] at index 0.
            for (int i = b; i != a; i = (i + 1) % n)
                contour.Add(points[i]);
            // The index where points[a] will sit, since the first path begins with it.
            int newA = contour.Count;
            // The first path starts at points[a] and ends at the edit point.
            contour.AddRange(path(cost, points[a], editInfo.EditPoint));
            List<PointF> back = path(cost, editInfo.EditPoint, points[b]);
            // The return path's last point is points[b], already at index 0, and its first is the
            // edit point, already added as the end of the first path; dropping both avoids
            // duplicates. path always returns at least two points, so both removals are valid.
            back.RemoveAt(back.Count - 1);
            back.RemoveAt(0);
            contour.AddRange(back);
            // The new fixed points are the two ends of the replaced arc, so a later edit of this
            // item uses them as its arc ends.
            result = new SegmentedItem(contour.ToArray(), new int[] { newA, 0 });
        }

        /// <summary>
        /// Each slice is outlined as by Segment, from the longest chord that the plane outlines
        /// cut at the slice's depth, windowed over the pixel values around that chord.
        /// </summary>
        public void SegmentMpr(List<SegmentedMprImage> zStack, List<SegmentedMprImage> xStack, List<SegmentedMprImage> yStack)
        {
            // Slices that no plane outline crosses keep whatever Item they had.
            foreach (SegmentedMprImage slice in zStack)
            {
                PointF start = PointF.Empty, end = PointF.Empty;
                double longest = 0;
                // Both x and y planes are searched; the single longest crossing chord among them
                // decides the slice's start and end.
                foreach (SegmentedMprImage plane in xStack)
                    longest = chord(plane, slice.ZIndex, true, longest, ref start, ref end);
                foreach (SegmentedMprImage plane in yStack)
                    longest = chord(plane, slice.ZIndex, false, longest, ref start, ref end);
                if (longest == 0)
                    continue;
                // The window is taken over a box around the chord, widened by half its length on
                // each side; a 20-pixel chord gives a 10-pixel margin.
                int margin = (int)Math.Ceiling(longest / 2);
                int x0 = Math.Max(0, (int)Math.Min(start.X, end.X) - margin), x1 = Math.Min(slice.Image.Width - 1, (int)Math.Max(start.X, end.X) + margin);
                int y0 = Math.Max(0, (int)Math.Min(start.Y, end.Y) - margin), y1 = Math.Min(slice.Image.Height - 1, (int)Math.Max(start.Y, end.Y) + margin);
                int min = int.MaxValue, max = int.MinValue;
                for (int x = x0; x <= x1; x++)
                {
                    for (int y = y0; y <= y1; y++)
                    {
                        min = Math.Min(min, slice.Image[x, y]);
                        max = Math.Max(max, slice.Image[x, y]);
                    }
                }
                // Only true when the box is empty, which happens when the chord lies wholly
                // outside the slice image.
                if (min > max)
                    continue;
                SegmentedItem item = null;
                // Window centre is the mid-range and width the full range of the box (at least 1),
                // so the box's darkest pixel maps to 0 and its brightest to 1.
                Segment(slice.Image, start, end, (min + max) / 2, Math.Max(1, max - min), ref item);
                slice.Item = item;
            }
        }

        /// <summary>
        /// The chord that the plane's outline cuts at the given depth (the outermost crossings of
        /// that row of the plane image), as points of the slice, when longer than the longest so
        /// far; returns the longest length.
        /// </summary>
        private static double chord(SegmentedMprImage plane, double depth, bool xPlane, double longest, ref PointF start, ref PointF end)
        {
            PointF[] points = plane.Contour;
            if (points == null || points.Length < 2)
                return longest;
            // Starting reversed means that with no crossing high - low is negative, and the chord
            // is rejected below.
            double low = double.MaxValue, high = double.MinValue;
            for (int i = 0; i < points.Length; i++)
            {
                PointF a = points[i], b = points[(i + 1) % points.Length];
                // The half-open test counts a vertex shared by two edges only once and skips
                // horizontal edges, so the division below never has a zero denominator.
                if ((a.Y <= depth && depth < b.Y) || (b.Y <= depth && depth < a.Y))
                {
                    // The crossing's position along the row; for the edge (4, 8)–(10, 12) at depth
                    // 10 this is 4 + 6 · 2 / 4 = 7.
                    double h = a.X + (b.X - a.X) * (depth - a.Y) / (b.Y - a.Y);
                    low = Math.Min(low, h);
                    high = Math.Max(high, h);
                }
            }
            if (high - low <= longest)
                return longest;
            // The plane's own position becomes the fixed coordinate of the chord in the slice: X
            // for an x plane, with the crossings giving Y, and Y for a y plane.
            float at = (float)plane.ZIndex;
            start = xPlane ? new PointF(at, (float)low) : new PointF((float)low, at);
            end = xPlane ? new PointF(at, (float)high) : new PointF((float)high, at);
            return high - low;
        }

        /// <summary>The radius of the outline on each ray.</summary>
        private double[] outline(Image2D image, double cx, double cy, double[] rMin, double[] rMax, int windowCenter, int windowWidth)
        {
            // cost[k, j] is the price of placing the outline on ray k at sample j; lower is
            // better.
            double[,] cost = new double[Rays, Samples];
            for (int k = 0; k < Rays; k++)
            {
                double cos = Math.Cos(2 * Math.PI * k / Rays), sin = Math.Sin(2 * Math.PI * k / Rays);
                for (int j = 0; j < Samples; j++)
                {
                    double r = rMin[k] + (rMax[k] - rMin[k]) * j / (Samples - 1);
                    // Pixels half a pixel inside and outside the candidate radius along the ray
                    // are compared to give the edge strength there.
                    double inside = windowed(image, cx + (r - 0.5) * cos, cy + (r - 0.5) * sin, windowCenter, windowWidth);
                    double outside = windowed(image, cx + (r + 0.5) * cos, cy + (r + 0.5) * sin, windowCenter, windowWidth);
                    double edge = lesionAppearance == "bright" ? Math.Max(0, inside - outside) : lesionAppearance == "dark" ? Math.Max(0, outside - inside) : Math.Abs(inside - outside);
                    // An edge of 0.6 costs 0.4 · edgeCost and an edge of 0.05 costs 0.95 ·
                    // nonEdgeCost, so with the defaults 0.4 against 9.5.
                    cost[k, j] = (1 - edge) * (edge > EdgeThreshold ? edgeCost : nonEdgeCost);
                }
            }
            // The rays are walked one and a half times round, so the outline closes on itself; the
            // middle turn is kept.
            int steps = Rays + Rays / 2;
            // total[s, j] is the cheapest summed cost of any path ending at sample j on step s,
            // and from[s, j] is the sample it came from on step s - 1.
            double[,] total = new double[steps, Samples];
            int[,] from = new int[steps, Samples];
            // Any sample may start the path on ray 0.
            for (int j = 0; j < Samples; j++)
                total[0, j] = cost[0, j];
            for (int s = 1; s < steps; s++)
            {
                for (int j = 0; j < Samples; j++)
                {
                    total[s, j] = double.MaxValue;
                    // Only samples within searchFixPointStep of j on the previous step may precede
                    // it, which limits how fast the radius can change between rays.
                    for (int d = -searchFixPointStep; d <= searchFixPointStep; d++)
                    {
                        if (j + d >= 0 && j + d < Samples && total[s - 1, j + d] < total[s, j])
                        {
                            total[s, j] = total[s - 1, j + d];
                            from[s, j] = j + d;
                        }
                    }
                    // Step s uses ray s % Rays, so steps 64 to 95 go round the first half again.
                    total[s, j] += cost[s % Rays, j];
                }
            }
            // The cheapest end sample on the last step starts the traceback.
            int last = 0;
            for (int j = 1; j < Samples; j++)
                if (total[steps - 1, j] < total[steps - 1, last])
                    last = j;
            double[] radii = new double[Rays];
            // Walking back from step 95 to step 16, only steps 16 to 79 are written: one full turn
            // from the middle of the path, which with 64 rays is rays 16..63 and then 0..15.
            for (int s = steps - 1; s >= Rays / 4; s--)
            {
                if (s < Rays / 4 + Rays)
                    radii[s % Rays] = rMin[s % Rays] + (rMax[s % Rays] - rMin[s % Rays]) * last / (Samples - 1);
                // This must come after the radius is written, because from[s, last] gives the
                // sample of step s - 1.
                last = from[s, last];
            }
            return radii;
        }

        /// <summary>
        /// Point k lies at angle 2πk / radii.Length from the centre, matching the ray angles used
        /// in outline.
        /// </summary>
        private static PointF[] toPoints(double cx, double cy, double[] radii)
        {
            PointF[] points = new PointF[radii.Length];
            for (int k = 0; k < radii.Length; k++)
                points[k] = new PointF((float)(cx + radii[k] * Math.Cos(2 * Math.PI * k / radii.Length)), (float)(cy + radii[k] * Math.Sin(2 * Math.PI * k / radii.Length)));
            return points;
        }

        /// <summary>The pixel value mapped to 0..1 over the window; 0 outside the image.</summary>
        private static double windowed(Image2D image, double x, double y, int windowCenter, int windowWidth)
        {
            int ix = (int)Math.Round(x), iy = (int)Math.Round(y);
            if (ix < 0 || iy < 0 || ix >= image.Width || iy >= image.Height)
                return 0;
            double value = image[ix, iy];
            // The window starts at windowCenter - windowWidth / 2 and spans windowWidth values.
            // Centre 100 and width 200 map 0 to 0, 50 to 0.25, and anything at or above 200 to 1;
            // the width is taken as at least 1.
            return Math.Min(1, Math.Max(0, (value - (windowCenter - windowWidth / 2.0)) / Math.Max(1, windowWidth)));
        }

        /// <summary>The cost of crossing each pixel: low on edges (strong windowed gradient).</summary>
        private double[,] pixelCosts(Image2D image, int windowCenter, int windowWidth)
        {
            double[,] cost = new double[image.Width, image.Height];
            for (int x = 0; x < image.Width; x++)
            {
                for (int y = 0; y < image.Height; y++)
                {
                    // Central differences of windowed values; at the image border the outside
                    // sample reads 0.
                    double gx = windowed(image, x + 1, y, windowCenter, windowWidth) - windowed(image, x - 1, y, windowCenter, windowWidth);
                    double gy = windowed(image, x, y + 1, windowCenter, windowWidth) - windowed(image, x, y - 1, windowCenter, windowWidth);
                    // Each difference lies in -1..1, so the magnitude is at most √2; halving and
                    // capping keeps edge in 0..1.
                    double edge = Math.Min(1, Math.Sqrt(gx * gx + gy * gy) / 2);
                    // The 0.01 floor keeps every step positive, so even along edges a shorter path
                    // wins. With the defaults a pixel with edge 0.5 costs 0.51 and a flat one
                    // 10.01.
                    cost[x, y] = 0.01 + (1 - edge) * (edge > EdgeThreshold ? edgeCost : nonEdgeCost);
                }
            }
            return cost;
        }

        /// <summary>
        /// The cheapest 8-connected pixel path from one point to the other (both included), within
        /// a box around them; every SearchFixPointStep-th pixel is kept.
        /// </summary>
        private List<PointF> path(double[,] cost, PointF from, PointF to)
        {
            int w = cost.GetLength(0), h = cost.GetLength(1);
            // The search box reaches at least 10 pixels, or half the Manhattan distance between
            // the ends, past their bounding box, clipped to the image.
            int margin = Math.Max(10, (int)(Math.Abs(from.X - to.X) + Math.Abs(from.Y - to.Y)) / 2);
            int x0 = Math.Max(0, (int)Math.Min(from.X, to.X) - margin), y0 = Math.Max(0, (int)Math.Min(from.Y, to.Y) - margin);
            int x1 = Math.Min(w - 1, (int)Math.Max(from.X, to.X) + margin), y1 = Math.Min(h - 1, (int)Math.Max(from.Y, to.Y) + margin);
            int bw = x1 - x0 + 1, bh = y1 - y0 + 1;
            // Ends that are off the image or between pixels are rounded and clamped into the box.
            int source = clampIndex(from, x0, y0, bw, bh), target = clampIndex(to, x0, y0, bw, bh);
            double[] dist = new double[bw * bh];
            int[] previous = new int[bw * bh];
            for (int i = 0; i < dist.Length; i++)
            {
                dist[i] = double.MaxValue;
                previous[i] = -1;
            }
            dist[source] = 0;
            // Dijkstra's queue. Tuples order by distance and then by node, so entries with equal
            // distances never collide in the set.
            SortedSet<Tuple<double, int>> open = new SortedSet<Tuple<double, int>>();
            open.Add(Tuple.Create(0.0, source));
            while (open.Count > 0)
            {
                Tuple<double, int> current = open.Min;
                // Taking the minimum settles that node; the search stops as soon as the target is
                // settled, so its chain of previous nodes is final.
                open.Remove(current);
                int node = current.Item2;
                if (node == target)
                    break;
                int nx = node % bw, ny = node / bw;
                for (int dx = -1; dx <= 1; dx++)
                {
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        int mx = nx + dx, my = ny + dy;
                        if ((dx == 0 && dy == 0) || mx < 0 || my < 0 || mx >= bw || my >= bh)
                            continue;
                        int next = my * bw + mx;
                        // A diagonal step costs √2 times the entered pixel's cost; the start
                        // pixel's own cost is never counted.
                        double d = dist[node] + cost[x0 + mx, y0 + my] * (dx != 0 && dy != 0 ? Math.Sqrt(2) : 1);
                        if (d < dist[next])
                        {
                            // The old queue entry is removed before the new one is added, so each
                            // node appears in the queue at most once.
                            if (dist[next] != double.MaxValue)
                                open.Remove(Tuple.Create(dist[next], next));
                            dist[next] = d;
                            previous[next] = node;
                            open.Add(Tuple.Create(d, next));
                        }
                    }
                }
            }
            List<PointF> points = new List<PointF>();
            int count = 0;
            // The 8-connected box is fully connected, so the chain from the target always reaches
            // the source, whose previous is -1.
            for (int node = target; node != -1; node = previous[node], count++)
            {
                // count is the number of steps from the target; with searchFixPointStep 2, a chain
                // target, p1, p2, p3, source keeps target, p2 and source.
                if (node == target || node == source || count % searchFixPointStep == 0)
                    points.Add(new PointF(x0 + node % bw, y0 + node / bw));
            }
            points.Reverse();
            // When both ends round to the same pixel the chain has one node; adding from gives the
            // two-point minimum that EditContour relies on.
            if (points.Count == 1)
                points.Insert(0, from);
            // The ends are replaced by the exact given points rather than their pixel centres.
            points[0] = from;
            points[points.Count - 1] = to;
            return points;
        }

        /// <summary>
        /// Row-major index within the box, which is bw pixels wide.
        /// </summary>
        private static int clampIndex(PointF p, int x0, int y0, int bw, int bh)
        {
            int x = Math.Min(bw - 1, Math.Max(0, (int)Math.Round(p.X) - x0));
            int y = Math.Min(bh - 1, Math.Max(0, (int)Math.Round(p.Y) - y0));
            return y * bw + x;
        }
    }
}
