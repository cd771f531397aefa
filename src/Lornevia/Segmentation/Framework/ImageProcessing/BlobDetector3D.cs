using System;
using System.Collections.Generic;

namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    public partial class BlobDetector3D
    {
        public class Blob
        {
            /// <summary>
            /// The center
            /// </summary>
            public Vector3D center;
            /// <summary>
            /// The radius
            /// </summary>
            public double radius;
            /// <summary>
            /// The strength
            /// </summary>
            public double strength;
            /// <summary>
            /// Initializes a new instance of the <see cref="Blob"/> class.
            /// </summary>
            /// <param name="c">The c.</param>
            /// <param name="r">The r.</param>
            /// <param name="s">The s.</param>
            public Blob(Vector3D c, double r, double s)
            {
                center = c;
                radius = r;
                strength = s;
            }
        }

        /// <summary>
        /// Orders blobs by descending strength.
        /// </summary>
        private static int BlobCompare(Blob a, Blob b)
        {
            // Sorts strongest first; equal strengths keep no set order.
            if (a.strength > b.strength)
            {
                return -1;
            }
            if (a.strength < b.strength)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Finds the regional maxima of a scale-space stack of volumes.
        /// </summary>
        /// <param name="inImg">The volumes, one per scale.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="depth">The depth.</param>
        /// <param name="peakRadius">The radius at the first scale.</param>
        /// <param name="deltaPeakRadius">The radius step per scale.</param>
        /// <returns>The peaks, strongest first.</returns>
        private static List<Blob> FindPeaks(Int32[][, ,] inImg, int width, int height, int depth,
            double peakRadius, double deltaPeakRadius)
        {
            int sx = width;
            int sy = height;
            int sz = depth;
            int sw = inImg.Length;
            Int32[][, ,] imgData = inImg;
            List<Blob> peaks = new List<Blob>();
            // One flag per voxel per scale, shared with region growing so that a plateau is
            // handled only once.
            Boolean[, , ,] visited = new Boolean[sx, sy, sz, sw];

            // The outer shell in every dimension, including the first and last scale, is skipped,
            // so a full 3x3x3x3 neighbourhood always exists.
            for (int cw = 1; cw < sw - 1; cw++)
            {
                for (int cz = 1; cz < sz - 1; cz++)
                {
                    for (int cy = 1; cy < sy - 1; cy++)
                    {
                        for (int cx = 1; cx < sx - 1; cx++)
                        {
                            if (visited[cx, cy, cz, cw])
                            {
                                continue;
                            }
                            visited[cx, cy, cz, cw] = true;
                            Int32 value = imgData[cw][cx, cy, cz];

                            // the point must not be lower than any of its 80 neighbours
                            bool isPeak = true;
                            for (int w = -1; w <= 1 && isPeak; w++)
                            {
                                for (int z = -1; z <= 1 && isPeak; z++)
                                {
                                    for (int y = -1; y <= 1 && isPeak; y++)
                                    {
                                        for (int x = -1; x <= 1 && isPeak; x++)
                                        {
                                            // A neighbour equal to the centre does not cancel the
                                            // peak; flat regions are settled by GrowRegion.
                                            if ((x != 0 || y != 0 || z != 0 || w != 0)
                                                && value < imgData[cw + w][cx + x, cy + y, cz + z])
                                            {
                                                isPeak = false;
                                            }
                                        }
                                    }
                                }
                            }

                            if (isPeak)
                            {
                                Boolean isMaximumRegion;
                                RegionGrowing4D.Clump clump = GrowRegion(cx, cy, cz, cw, imgData,
                                    sx, sy, sz, sw, visited, out isMaximumRegion);
                                Vector4D centroid = clump.Centroid;
                                // A plateau with a higher neighbour anywhere is dropped, while its
                                // voxels stay marked as visited.
                                if (isMaximumRegion)
                                {
                                    peaks.Add(new Blob(new Vector3D(centroid.X, centroid.Y, centroid.Z),
                                        peakRadius + centroid.W * deltaPeakRadius, value));
                                }
                            }
                        }
                    }
                }
            }
            peaks.Sort(new Comparison<Blob>(BlobCompare));
            return peaks;
        }

        /// <summary>
        /// Finds the blobs of a volume.
        /// </summary>
        /// <param name="Img">The volume.</param>
        /// <param name="minBlobSize">The minimum blob size.</param>
        /// <param name="maxBlobSize">The maximum blob size.</param>
        /// <param name="brightBlobs">if set to <c>true</c> bright blobs are searched.</param>
        /// <param name="quality">The quality.</param>
        /// <param name="blobs">The blobs found.</param>
        public static void FindBlobs(Image3D Img, double minBlobSize, double maxBlobSize,
            bool brightBlobs, double quality, out List<Blob> blobs)
        {
            double scale;
            double radiusFactor = 1.16;
            // Quality 0 gives 4 samples across the smallest blob, and quality 1 gives 20.
            double samplesPerBlob = 4.0 + 16.0 * quality;
            scale = minBlobSize / samplesPerBlob;
            // The downsample factor is never below 2; a minimum size of 80 at quality 0 gives a
            // factor of 20.
            if (scale < 2.0)
            {
                scale = 2.0;
            }
            Image3D downsampled = Img.Downsample(scale);
            double minSize = minBlobSize / scale;
            double maxSize = maxBlobSize / scale;
            find_blobs(downsampled, minSize, maxSize, brightBlobs, out blobs);
            if (blobs != null && blobs.Count > 0)
            {
                double minStrength = double.MaxValue;
                for (int i = 0; i < blobs.Count; i++)
                {
                    if (blobs[i].strength < minStrength)
                    {
                        minStrength = blobs[i].strength;
                    }
                }
                for (int i = 0; i < blobs.Count; i++)
                {
                    // Centres and radii found on the downsampled volume are scaled back to input
                    // voxels, and radii are widened by 1.16.
                    blobs[i].center.X = blobs[i].center.X * scale;
                    blobs[i].center.Y = blobs[i].center.Y * scale;
                    blobs[i].center.Z = blobs[i].center.Z * scale;
                    blobs[i].radius *= scale * radiusFactor;
                    // Strengths are shifted so the weakest blob has strength 0.
                    blobs[i].strength -= minStrength;
                }
            }
        }
    }
    
}
