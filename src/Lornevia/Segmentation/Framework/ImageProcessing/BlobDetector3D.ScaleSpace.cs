using System;
using System.Collections.Generic;

namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    public partial class BlobDetector3D
    {
        /// <summary>
        /// Finds the blobs of an (already downsampled) volume: the volume is smoothed with a Gaussian of std s at a
        /// row of stds, the scale-normalised Laplacian (s squared times the sum of the second differences, negated
        /// for bright blobs) is taken, and its maxima over space and scale are the blobs (radius = s), strongest
        /// first. Blob sizes are diameters; a blob's std is its radius over 1.16, the factor FindBlobs scales back
        /// with.
        /// </summary>
        private static void find_blobs(Image3D img, double minBlobSize, double maxBlobSize,
            bool brightBlobs, out List<Blob> blobs)
        {
            int sx = img.Width;
            int sy = img.Height;
            int sz = img.DepthI;
            double minStd = minBlobSize / (2 * 1.16);
            double maxStd = Math.Max(minStd, maxBlobSize / (2 * 1.16));
            // One scale below and one above the range, since FindPeaks skips the first and the last.
            double deltaStd = minStd / 2;
            int numScales = (int)Math.Ceiling((maxStd - minStd) / deltaStd) + 3;
            Int32[][, ,] responses = new Int32[numScales][, ,];
            ushort[, ,] data = img.Data;
            for (int k = 0; k < numScales; k++)
            {
                double std = (minStd - deltaStd) + k * deltaStd;
                // The kernel exp(-n^2/sigma^2) has std sigma/sqrt(2).
                double[] kernel = GaussianFilter.BuildGaussianKernel(std * Math.Sqrt(2));
                double[, ,] smoothed = new double[sx, sy, sz];
                for (int z = 0; z < sz; z++)
                    for (int y = 0; y < sy; y++)
                        for (int x = 0; x < sx; x++)
                            smoothed[x, y, z] = data[z, y, x];
                for (int axis = 0; axis < 3; axis++)
                {
                    smoothed = Smooth(smoothed, kernel, axis);
                }
                Int32[, ,] response = new Int32[sx, sy, sz];
                double norm = std * std;
                for (int z = 0; z < sz; z++)
                {
                    for (int y = 0; y < sy; y++)
                    {
                        for (int x = 0; x < sx; x++)
                        {
                            double c = smoothed[x, y, z];
                            double laplacian = smoothed[Math.Max(x - 1, 0), y, z] + smoothed[Math.Min(x + 1, sx - 1), y, z]
                                + smoothed[x, Math.Max(y - 1, 0), z] + smoothed[x, Math.Min(y + 1, sy - 1), z]
                                + smoothed[x, y, Math.Max(z - 1, 0)] + smoothed[x, y, Math.Min(z + 1, sz - 1)] - 6 * c;
                            response[x, y, z] = (Int32)Math.Round((brightBlobs ? -laplacian : laplacian) * norm);
                        }
                    }
                }
                responses[k] = response;
            }
            blobs = FindPeaks(responses, sx, sy, sz, minStd - deltaStd, deltaStd);
            // Only a positive response is a blob of the wanted polarity.
            blobs.RemoveAll(delegate(Blob peak) { return peak.strength <= 0; });
        }

        /// <summary>
        /// One pass of a separable filter along the given axis (0 = x, 1 = y, 2 = z); the border value repeats.
        /// </summary>
        private static double[, ,] Smooth(double[, ,] input, double[] kernel, int axis)
        {
            int radius = (kernel.Length - 1) / 2;
            int n = input.GetLength(axis);
            double[, ,] output = new double[input.GetLength(0), input.GetLength(1), input.GetLength(2)];
            for (int x = 0; x < input.GetLength(0); x++)
            {
                for (int y = 0; y < input.GetLength(1); y++)
                {
                    for (int z = 0; z < input.GetLength(2); z++)
                    {
                        double sum = 0;
                        for (int p = 0; p < kernel.Length; p++)
                        {
                            int offs = Math.Min(n - 1, Math.Max(0, (axis == 0 ? x : axis == 1 ? y : z) + p - radius));
                            sum += kernel[p] * (axis == 0 ? input[offs, y, z] : axis == 1 ? input[x, offs, z] : input[x, y, offs]);
                        }
                        output[x, y, z] = sum;
                    }
                }
            }
            return output;
        }
    }
}
