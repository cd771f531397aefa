using System;
using System.Collections.Generic;
namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    public partial class BlobDetector
    {
        /// <summary>
        /// Finds the blobs of an (already downsampled) image: the scale-normalised Laplacian (the trace of the Hessian
        /// times std squared, negated for bright blobs) is computed at a row of stds, its maxima over space and scale
        /// are the candidate blobs (radius = the std of their scale), and those that pass the Hessian shape check are
        /// kept, strongest first. Blob sizes are diameters; a blob's std is its radius over radiusScale.
        /// </summary>
        private static void find_blobs(Image2D img, double minBlobSize, double maxBlobSize,
            bool brightBlobs, double MajorAxisToMinorAxisRatio, int numBlobsToReturn, out List<Blob> blobs)
        {
            double minStd = minBlobSize / (2 * radiusScale);
            double maxStd = Math.Max(minStd, maxBlobSize / (2 * radiusScale));
            // One scale below and one above the range, since FindPeaks skips the first and the last.
            double deltaStd = minStd / 2;
            int num_images = (int)Math.Ceiling((maxStd - minStd) / deltaStd) + 3;
            double[] stds = new double[num_images];
            int[][,] responses = new int[num_images][,];
            for (int k = 0; k < num_images; k++)
            {
                stds[k] = (minStd - deltaStd) + k * deltaStd;
                Hessian hessian = new Hessian(img, stds[k]);
                double norm = stds[k] * stds[k];
                int[,] response = new int[img.Width, img.Height];
                for (int x = 0; x < img.Width; x++)
                {
                    for (int y = 0; y < img.Height; y++)
                    {
                        double trace = hessian.Ixx[x, y] + hessian.Iyy[x, y];
                        response[x, y] = (int)Math.Round((brightBlobs ? -trace : trace) * norm);
                    }
                }
                responses[k] = response;
            }
            List<Blob> peaks = FindPeaks(responses, img.Width, img.Height, stds[0], deltaStd);
            // Only a positive response is a blob of the wanted polarity.
            peaks.RemoveAll(delegate(Blob peak) { return peak.strength <= 0; });
            blobs = CheckBlobs(img, num_images, stds, peaks, MajorAxisToMinorAxisRatio, numBlobsToReturn);
        }
    }
}
