/*
 * Locates blobs as local maxima in a stack of integer slices and screens them by the local
 * Hessian. FindPeaks finds interior voxels no lower than their 26 neighbours and has GrowRegion,
 * which shares its visited array, flood each one's equal-valued plateau. Plateaus with no higher
 * neighbour become a Blob at their centroid, sorted strongest first. FindBlobs downsamples by a
 * factor set from minBlobSize and quality, calls find_blobs on the smaller image and maps the
 * results back to full size. CheckBlobs and CheckBlob keep blobs whose Hessian passes check_blob's
 * axis-ratio test.
 */
using System;
using System.Collections.Generic;
namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    public partial class BlobDetector
    {
        /// <summary>
        /// Comparison function for sorting blobs according to strength.
        /// </summary>
        private static int BlobCompare(Blob a, Blob b)
        {
            // Orders by descending strength: for strengths 5 and 3, a=5 gives -1 so it sorts
            // first; equal strengths give 0, and List.Sort does not keep their input order.
            if (a.strength > b.strength)
            {
                return -1;
            }
            else if (a.strength < b.strength)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Performs a region grow from the given [seedX][seedY] locations and saves the result into the returned clump.
        /// </summary>
        /// <param name="seedX"> The seed x. </param>
        /// <param name="seedY"> The seed y. </param>
        private static RegionGrowing3D.Clump GrowRegion(
            int seedX, int seedY, int seedZ, int[][,] imgData,
            int w, int h, int d, bool[,,] visited, out bool isMaximumRegion)
        {
            // Starts true and is cleared if any voxel touching the plateau, visited or not, holds
            // a higher value than the seed.
            isMaximumRegion = true;
            RegionGrowing3D.Clump result = new RegionGrowing3D.Clump();
            List<Point3D> points = result.Points;

            // Depth-first flooding; the order doesn't change the result because each popped voxel
            // scans its whole 3×3×3 neighbourhood, clamped to 0..w-1, 0..h-1 and 0..d-1.
            Stack<Point3D> newPoints = new Stack<Point3D>();
            Point3D pointLocation = new Point3D(seedX, seedY, seedZ);
            // Slices are indexed [z][x, y] while visited is [x, y, z]; every plateau voxel must
            // equal this seed value exactly.
            int levelAtLocation = imgData[seedZ][seedX, seedY];

            newPoints.Push(pointLocation);
            points.Add(pointLocation);
            visited[seedX, seedY, seedZ] = true;

            while (newPoints.Count > 0)
            {
                Point3D point = newPoints.Pop();
                for (int kr = -1; kr <= 1; kr++)
                {
                    int z = point.Z + kr;
                    if ((z >= 0) && (z < d))
                    {
                        for (int y = -1; y <= 1; y++)
                        {
                            int ky = point.Y + y;
                            if ((ky >= 0) && (ky < h))
                            {
                                for (int x = -1; x <= 1; x++)
                                {
                                    int kx = point.X + x;
                                    if ((kx >= 0) && (kx < w))
                                    {
                                        // An already visited voxel is never added again, even at
                                        // the same level; it only counts toward the
                                        // higher-neighbour test.
                                        if (visited[kx, ky, z])
                                        {
                                            if (levelAtLocation < imgData[z][kx, ky])
                                                isMaximumRegion = false;
                                        }
                                        else
                                        {
                                            //Unvisited pixel
                                            int newLevel = imgData[z][kx, ky];
                                            // Beside a seed of 9, a neighbour at 9 joins the
                                            // plateau, one at 8 is left unvisited, and one at 10
                                            // marks the region as not a maximum.
                                            if (newLevel == levelAtLocation)
                                            {

                                                Point3D newPoint = new Point3D(kx, ky, z);
                                                points.Add(newPoint);
                                                newPoints.Push(newPoint);
                                                visited[kx, ky, z] = true;
                                            }
                                            else
                                            {
                                                if (levelAtLocation < newLevel)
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


            return result;
        }

        /// <summary>
        /// Finds the peaks of the blob image and return a list.
        /// </summary>
        private static List<Blob> FindPeaks(
            int[][,] inImg,
            int width,
            int height,
            double peakRadius,
            double deltaPeakRadius)
        {
            int w = width;
            int h = height;
            // The slice count comes from inImg, while width and height are used as the [x, y]
            // bounds of every slice.
            int d = inImg.Length;
            int[][,] imgData = inImg;
            List<Blob> blobs = new List<Blob>();

            bool[,,] visited = new bool[w, h, d];
            // Only interior voxels are seeds, so all 26 neighbours exist; with fewer than three
            // slices, rows or columns no peak is found, though a grown plateau may still reach the
            // border.
            for (int kr = 1; kr < d - 1; kr++)
            {
                for (int y = 1; y < h - 1; y++)
                {
                    for (int x = 1; x < w - 1; x++)
                    {
                        if (!visited[x, y, kr])
                        {
                            // Marked before the test, so a voxel that fails is never retried;
                            // after a grow every plateau voxel is visited, so each plateau yields
                            // at most one blob.
                            visited[x, y, kr] = true;
                            int imageValue = imgData[kr][x, y];

                            // The non-strict >= lets a flat top pass; GrowRegion then decides
                            // whether the whole plateau is a maximum.
                            if ((imageValue >= imgData[kr - 1][x - 1, y - 1]) &&//1st slice
                                (imageValue >= imgData[kr - 1][x, y - 1]) &&
                                (imageValue >= imgData[kr - 1][x + 1, y - 1]) &&
                                (imageValue >= imgData[kr - 1][x - 1, y]) &&
                                (imageValue >= imgData[kr - 1][x, y]) &&
                                (imageValue >= imgData[kr - 1][x + 1, y]) &&
                                (imageValue >= imgData[kr - 1][x - 1, y + 1]) &&
                                (imageValue >= imgData[kr - 1][x, y + 1]) &&
                                (imageValue >= imgData[kr - 1][x + 1, y + 1]) &&
                                (imageValue >= imgData[kr][x - 1, y - 1])   && //2nd slice
                                (imageValue >= imgData[kr][x, y - 1]) &&
                                (imageValue >= imgData[kr][x + 1, y - 1]) &&
                                (imageValue >= imgData[kr][x - 1, y]) &&
                                (imageValue >= imgData[kr][x + 1, y]) &&
                                (imageValue >= imgData[kr][x - 1, y + 1]) &&
                                (imageValue >= imgData[kr][x, y + 1]) &&
                                (imageValue >= imgData[kr][x + 1, y + 1]) &&
                                (imageValue >= imgData[kr + 1][x - 1, y - 1]) && //3rd slice
                                (imageValue >= imgData[kr + 1][x, y - 1]) &&
                                (imageValue >= imgData[kr + 1][x + 1, y - 1]) &&
                                (imageValue >= imgData[kr + 1][x - 1, y]) &&
                                (imageValue >= imgData[kr + 1][x, y]) &&
                                (imageValue >= imgData[kr + 1][x + 1, y]) &&
                                (imageValue >= imgData[kr + 1][x - 1, y + 1]) &&
                                (imageValue >= imgData[kr + 1][x, y + 1]) &&
                                (imageValue >= imgData[kr + 1][x + 1, y + 1]))
                            {
                                bool isMaximumRegion;
                                RegionGrowing3D.Clump clump = GrowRegion(x, y, kr, imgData, w, h, d, visited, out isMaximumRegion);
                                Vector3D centroid = clump.Centroid;

                                if (isMaximumRegion)
                                {
                                    // The radius grows with the centroid's slice: peakRadius 2 and
                                    // deltaPeakRadius 0.5 give 3.5 at Z 3, and a plateau split
                                    // evenly over slices 2 and 3 has Z 2.5 and radius 3.25.
                                    // Strength is the plateau's value.
                                    blobs.Add(new Blob(new Vector2D(centroid.X, centroid.Y),
                                        peakRadius + (centroid.Z * deltaPeakRadius),
                                        imageValue));
                                }
                            }
                        }
                    }
                }
            }

            blobs.Sort(BlobCompare);

            return blobs;
        }
        internal class RegionGrowing3D
        {
            /// <summary>
            /// Holds the voxels of one grown region; GrowRegion fills Points directly.
            /// </summary>
            internal class Clump
            {
                public List<Point3D> Points
                {
                    get { return m_points; }
                }

                public int NumVoxels
                {
                    get { return m_points.Count; }
                }

                /// <summary>
                /// Computed on the first read that finds at least one point, then cached, so points
                /// added later don't change it; read it only once growing ends. For (1,2,0) and
                /// (3,2,0) it is (2,2,0); an empty clump returns Vector3D.Invalid.
                /// </summary>
                public Vector3D Centroid
                {
                    get
                    {
                        if (m_centroid.IsInvalid && m_points.Count > 0)
                        {
                            double x = 0;
                            double y = 0;
                            double z = 0;
                            foreach (Point3D point in m_points)
                            {
                                x += point.X;
                                y += point.Y;
                                z += point.Z;
                            }
                            x /= m_points.Count;
                            y /= m_points.Count;
                            z /= m_points.Count;
                            m_centroid = new Vector3D(x, y, z);
                        }
                        return m_centroid;
                    }
                }

                private List<Point3D> m_points = new List<Point3D>();
                /// <summary>
                /// Vector3D.Invalid marks the centroid as not yet computed.
                /// </summary>
                private Vector3D m_centroid = Vector3D.Invalid;
            }
        }
        /// <summary>
        /// FindBlobs multiplies reported radii by this factor and CheckBlob divides it back out to
        /// get the Hessian scale.
        /// </summary>
        private static double radiusScale = 1.16;
        /// <summary>
        /// Fields are public and mutable; FindBlobs rescales them in place after find_blobs
        /// returns.
        /// </summary>
        public class Blob
        {
            public Vector2D center;
            public double radius;
            public double strength;
            public Blob(Vector2D c, double r, double s)
            {
                center = c; radius = r; strength = s;
            }
        };
        public class Point3D
        {
            public Point3D(int x, int y, int z)
            {
                X = x; Y = y; Z = z;
            }
            public int X;
            public int Y;
            public int Z;
        }
        /// <summary>
        /// Find main blobs and saves their positions, radii, and strengths into blobs.
        /// </summary>
        /// <param name="quality">                          Minimum 0, maximum 1. </param>
        /// <param name="numBlobsToReturn">     The number of blobs to return. </param>
        public static void FindBlobs(Image2D Img, double minBlobSize, double maxBlobSize,
            bool brightBlobs, double MajorAxisToMinorAxisRatio, double quality, int numBlobsToReturn,
            out List<Blob> blobs)
        {
            //Figure out the downsample scale factor:
            double downsampleScale = ((4 + (16 * quality)));
            // quality 0 gives a divisor of 4 and quality 1 gives 20, so higher quality downsamples
            // less: minBlobSize 60 at quality 0.5 gives 60 / 12 = 5.
            double downsampleScaleLimit = minBlobSize / downsampleScale;
            // Clamped to at least 2, so minBlobSize 20 at quality 1 (20 / 20 = 1) still uses a
            // factor of 2.
            if (downsampleScaleLimit < 2) downsampleScaleLimit = 2;


            Image2D imgs = Img.Downsample(downsampleScaleLimit);
            // Size limits are divided by the same factor so they are in downsampled pixels.
            double scaledMinBlobSize = minBlobSize / downsampleScaleLimit;
            double scaledMaxBlobSize = maxBlobSize / downsampleScaleLimit;

            find_blobs(imgs, scaledMinBlobSize, scaledMaxBlobSize,
                brightBlobs, MajorAxisToMinorAxisRatio, numBlobsToReturn, out blobs);

            // A null or empty result is left untouched.
            if (blobs != null && blobs.Count > 0)
            {
                //Scale the blob positions back to the original image size:
                double minStrength = double.MaxValue;
                // The first pass finds the weakest strength so the second can shift every strength
                // to start at 0.
                for (int c = 0; c < blobs.Count; c++)
                {
                    if (blobs[c].strength < minStrength)
                        minStrength = blobs[c].strength;
                }
                for (int c = 0; c < blobs.Count; c++)
                {
                    blobs[c].center.X = (blobs[c].center.X) * downsampleScaleLimit;
                    blobs[c].center.Y = (blobs[c].center.Y) * downsampleScaleLimit;
                    // Radii get both factors: radius 3 at factor 5 becomes 3 × 5 × 1.16 = 17.4.
                    blobs[c].radius = (blobs[c].radius) * (downsampleScaleLimit * radiusScale);
                    blobs[c].strength = blobs[c].strength - minStrength;
                }
            }
        }

        private static List<Blob> CheckBlobs(Image2D scaledImg,
            int num_images, double[] stds, List<Blob> peaks, double MajorAxisToMinorAxisRatio,
            int numBlobsToReturn)
        {
            // One Hessian slot per scale in stds, built only when a peak first needs it;
            // num_images must not exceed stds.Length.
            Hessian[] h = new Hessian[num_images];
            for (int k = 0; k < num_images; k++) h[k] = null;
            //Check these blobs using the Hessian matrix:
            List<Blob> result = new List<Blob>();

            // Peaks are checked in list order, so on a list sorted as FindPeaks returns it the
            // strongest accepted peaks are kept.
            for (int r = 0; r < peaks.Count; r++)
            {
                for (int k = 0; k < num_images; k++)
                {
                    // A peak is tested only at scales within 0.01 of its radius; a peak matching
                    // no scale is dropped.
                    if (CloseEnough(stds[k], peaks[r].radius, 0.01))
                    {
                        if (h[k] == null)
                            h[k] = new Hessian(scaledImg, stds[k]);

                        if (check_blob(h[k], peaks[r], MajorAxisToMinorAxisRatio))
                        {
                            result.Add(peaks[r]);
                        }

                        // Runs only after a matched scale, so a numBlobsToReturn of zero or less
                        // returns after the first matched peak with at most one blob.
                        if (result.Count >= numBlobsToReturn) return result;
                    }
                }
            }
            return result;
        }

        private static bool CloseEnough(double a, double b, double threshold)
        {
            // Open interval: with b 2 and threshold 0.01, 2.005 passes and 2.02 fails.
            if (a > b - threshold && a < b + threshold)
                return true;
            return false;
        }

        private static bool check_blob(Hessian hessian, Blob blob, double MajorAxisToMinorAxisRatio)
        {
            // The centre is truncated to whole pixels and must index inside the Hessian arrays.
            int ixx = hessian.Ixx[(int)blob.center.X, (int)blob.center.Y];
            int iyy = hessian.Iyy[(int)blob.center.X, (int)blob.center.Y];
            int ixy = hessian.Ixy[(int)blob.center.X, (int)blob.center.Y];

            double tr = ixx + iyy;
            double det = ixx * iyy - ixy * ixy;

            // For eigenvalues a and b, tr²/det = (a+b)²/(ab), which is (r+1)²/r when a = r·b and
            // rises as r grows above 1, so this measures elongation without solving for
            // eigenvalues. A zero det gives infinity or NaN here, which the det > 0 test rejects.
            double edgeobjetMeasure = (tr * tr) / det;

            double major_to_minor_ratio = MajorAxisToMinorAxisRatio;

            // Ratio 10 gives 121/10 = 12.1; ixx 4, iyy 2, ixy 1 give tr 6, det 7 and a measure of
            // 36/7 ≈ 5.1, which passes.
            double threshold = ((major_to_minor_ratio + 1) * (major_to_minor_ratio + 1)) / major_to_minor_ratio;
            // det > 0 means both eigenvalues share a sign, so saddle points fail whatever their
            // ratio.
            if (det > 0 && edgeobjetMeasure < threshold)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Check to see if a point inthe given image is actually a "blob"
        /// </summary>
        public static bool CheckBlob(Image2D img, Blob blob, double MajorAxisToMinorAxisRatio)
        {
            // Builds a new Hessian on every call, whereas CheckBlobs reuses one per scale.
            Hessian hessian = new Hessian(img, blob.radius / radiusScale);
            return check_blob(hessian, blob, MajorAxisToMinorAxisRatio);
        }
    }
}
