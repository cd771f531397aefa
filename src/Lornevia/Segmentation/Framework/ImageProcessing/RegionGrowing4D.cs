/*
 * Flood-fills, from a seed voxel, the connected plateau of voxels that share the seed's value in a
 * stack of 3-D volumes indexed by a fourth coordinate. The fill steps to all 80 neighbours that
 * differ by at most one in each of x, y, z and w. It writes into the visited array shared with
 * FindPeaks, so voxels taken by one plateau are skipped by the later peak scan. Through
 * isMaximumRegion it reports whether any neighbour of the plateau is brighter. The collected
 * points go into a Clump, whose Centroid averages them once and caches the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    public partial class BlobDetector3D
    {
        /// <summary>
        /// Encapsulates a 4-D point
        /// </summary>
        public class Point4D
        {
            /// <summary>
            /// Initializes an instance of the 4-D point
            /// </summary>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <param name="z"></param>
            /// <param name="w"></param>
            public Point4D(int x, int y, int z, int w)
            {
                X = x; Y = y; Z = z; W = w;
            }
            /// <summary>
            /// X
            /// </summary>
            public int X;
            /// <summary>
            /// Y
            /// </summary>
            public int Y;
            /// <summary>
            /// Z
            /// </summary>
            public int Z;
            /// <summary>
            /// W
            /// </summary>
            public int W;
        }

        /// <summary>
        /// The main algorithm for region growing (formally speaking clumping) which starts from a given seed
        /// </summary>
        /// <param name="seedX"></param>
        /// <param name="seedY"></param>
        /// <param name="seedZ"></param>
        /// <param name="seedW"></param>
        /// <param name="imgData"></param>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        /// <param name="sz"></param>
        /// <param name="sw"></param>
        /// <param name="visited"></param>
        /// <param name="isMaximumRegion"></param>
        /// <returns></returns>
        private static RegionGrowing4D.Clump GrowRegion(int seedX, int seedY, int seedZ, int seedW,
            Int32[][, ,] imgData, int sx, int sy, int sz, int sw,
            Boolean[, , ,] visited, out Boolean isMaximumRegion)
        {
            // Starts true and is only ever cleared, so a single brighter neighbour anywhere around
            // the plateau rejects the whole region.
            isMaximumRegion = true;
            RegionGrowing4D.Clump retVal = new RegionGrowing4D.Clump();
            List<Point4D> points = retVal.Points;
            Stack<Point4D> stack = new Stack<Point4D>();
            Point4D p = new Point4D(seedX, seedY, seedZ, seedW);
            // Only voxels exactly equal to this seed value join the region; nearby values that are
            // not equal stop the fill.
            Int32 testColor = imgData[seedW][seedX, seedY, seedZ];

            stack.Push(p);
            points.Add(p);
            // Voxels are marked visited when pushed, so each enters the stack and Points at most
            // once.
            visited[seedX, seedY, seedZ, seedW] = true;

            while (stack.Count > 0) // while stack is not empty
            {
                Point4D cp = stack.Pop();

                // Unlike the interior-only scan in FindPeaks, every axis is bounds-checked here,
                // so a plateau may reach the edges of the volume and of the scale stack. The zero
                // offset revisits the current voxel itself, which is visited and equal, so it
                // changes nothing.
                for (int w = -1; w <= 1; w++)
                {
                    int cw = cp.W + w;
                    if (cw >= 0 && cw < sw)
                    {
                        for (int z = -1; z <= 1; z++)
                        {
                            int cz = cp.Z + z;
                            if (cz >= 0 && cz < sz)
                            {
                                for (int y = -1; y <= 1; y++)
                                {
                                    int cy = cp.Y + y;
                                    if (cy >= 0 && cy < sy)
                                    {
                                        for (int x = -1; x <= 1; x++)
                                        {


                                            int cx = cp.X + x;
                                            // A brighter neighbour clears the maximum flag even
                                            // when it was already visited.
                                            if (cx >= 0 && cx < sx && visited[cx, cy, cz, cw] && testColor < imgData[cw][cx, cy, cz])
                                            {
                                                isMaximumRegion = false;
                                            }
                                            if (cx >= 0 && cx < sx && !visited[cx, cy, cz, cw])
                                            {
                                                Int32 c = imgData[cw][cx, cy, cz];
                                                // Equal neighbours are added. Lower ones are neither
                                                // added nor marked visited, so they stay available
                                                // to the peak scan.
                                                if (c == testColor)
                                                {
                                                    Point4D np = new Point4D(cx, cy, cz, cw);
                                                    points.Add(np);
                                                    stack.Push(np);
                                                    visited[cx, cy, cz, cw] = true;
                                                }
                                                else if (testColor < c)
                                                {
                                                    // make false if a higher intensity point is found
                                                    isMaximumRegion = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } // end while
            return retVal;
        }

        internal class RegionGrowing4D
        {
            internal class Clump
            {
                /// <summary>
                /// Gets the points.
                /// </summary>
                public List<Point4D> Points
                {
                    get { return m_points; }
                }
                /// <summary>
                /// Gets the num voxels.
                /// </summary>
                public Int32 NumVoxels
                {
                    get { return m_points.Count; }
                }
                /// <summary>
                /// Gets the centroid.
                /// </summary>
                public Vector4D Centroid
                {
                    get
                    {
                        // Computed on the first read and then cached, so points added afterwards
                        // are not reflected. Example: points (1,2,3,0) and (3,2,3,1) give
                        // (2,2,3,0.5), and FindPeaks turns that w of 0.5 into radius peakRadius +
                        // 0.5 * deltaPeakRadius. With no points, the invalid value is returned.
                        if (m_centroid.IsInvalid && m_points.Count > 0)
                        {
                            Double x = 0;
                            Double y = 0;
                            Double z = 0;
                            Double w = 0;
                            foreach (Point4D p in m_points)
                            {
                                x += p.X;
                                y += p.Y;
                                z += p.Z;
                                w += p.W;
                            }
                            double n = m_points.Count;
                            x /= n;
                            y /= n;
                            z /= n;
                            w /= n;
                            m_centroid = new Vector4D(x, y, z, w);
                        }
                        return m_centroid;
                    }
                }

                private List<Point4D> m_points = new List<Point4D>();
                /// <summary>
                /// Vector4D.Invalid marks the centroid as not yet computed.
                /// </summary>
                private Vector4D m_centroid = Vector4D.Invalid;
            }
        }
    }
}
