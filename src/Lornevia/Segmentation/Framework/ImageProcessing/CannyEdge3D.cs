using System;
using Lornevia.Segmentation.Framework;
using System.Collections;
using Vector3d = Lornevia.Segmentation.Framework.Vector3D;

namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    /// <summary>
    /// Canny edge detection on a 3D volume: gradient, non-max suppression to one-voxel-wide edges,
    /// then hysteresis from thresholds either given or chosen from the histogram.
    /// </summary>
    public class CannyEdge3D
    {
        /// <summary>
        /// Table of 3D directions.
        /// </summary>
        /// <remarks>
        /// These are all the possble directions combined in
        /// the x, y, and z direction.
        /// </remarks>
        static int[] DirX = null;
        static int[] DirY = null;
        static int[] DirZ = null;

        /// <summary>
        /// Table of 3D directions
        /// </summary>
        static Vector3d[] Dirs = null;
        static int NumDirs = -1;

        /// <summary>
        /// The percentage of pixels which should not be edges
        /// </summary>
        public static double HighThresholdPercentage = 0.7;
        public static double LowThresholdPercentage = 0.5;

        static CannyEdge3D()
        {
            // Thirteen directions, one from each +/- pair of the 26 neighbours. Non-max
            // suppression checks both the offset and its negation, so the other half is never
            // needed.
            DirX = new int[] { 0, -1, -1, -1, 0, 1, 1, 1, 0, -1, -1, -1, 0};
            DirY = new int[] { 1, 1, 0, -1, -1, -1, 0, 1, 1, 1, 0, -1, 0};
            DirZ = new int[] { 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1};

            // All three tables must keep the same length, since they are indexed together by
            // NumDirs.
            NumDirs = DirX.Length;

            Dirs = new Vector3d[NumDirs];
            for (int i = 0; i < NumDirs; i++)
            {
                // Normalised so the dot product with the gradient compares angle only. The
                // diagonal offsets are longer and would otherwise win too often.
                Dirs[i] = new Vector3d((double) DirX[i], (double) DirY[i], (double) DirZ[i]);
                Dirs[i].Normalize();
            }
        }

        /// <summary>
        /// Runs the 3D Canny Edge Detector returning the edge mask.
        /// </summary>
        /// <remarks>
        /// All post processing is controlled from here.
        /// 1. Smooth image
        /// 2. Calc Gradients
        /// 3. Calc. Gradient Angles
        /// 4. Perform Non-Max Suppression  (makes it a 1 voxel wide edge)
        /// 5. Hystoresis
        /// </remarks>
        /// <param name="inputImg">The image we want to find the edges of</param>
        /// <returns>The mask of the edges</returns>
        public static Mask3D Run(Image3D inputImg)
        {
            int upperThreshold;
            int lowerThreshold;
            // Thresholds found here are discarded, and the gradient is always rescaled.
            return Run(inputImg, true, out upperThreshold, out lowerThreshold);
        }

        public static Mask3D Run(Image3D inputImg,
                                 bool doScaling,
                                 out int hiThresh,
                                 out int loThresh)
        {
            Image3D nonMaxSupressedImg = NonMaxSuppressedImg(inputImg, doScaling);

            // Thresholds are taken from the suppressed image, so the many zeroed voxels fall into
            // histogram bin 0, which FindThresholds leaves out.
            FindThresholds(out hiThresh, out loThresh, nonMaxSupressedImg);

            Mask3D outputMask = Hysteresis(hiThresh, loThresh, nonMaxSupressedImg);

            return outputMask;
        }

        public static Mask3D Run(Image3D inputImg,
                                 int hiThresh,
                                  int loThresh)
        {
            // Fixed thresholds are compared against the unscaled magnitude, so they must be in raw
            // gradient units.
            Image3D nonMaxSupressedImg = NonMaxSuppressedImg(inputImg, false);
            Mask3D outputMask = Hysteresis(hiThresh, loThresh, nonMaxSupressedImg);

            return outputMask;
        }

        /// <summary>
        /// Performs non-max suppression in 3D
        /// </summary>
        /// <remarks>
        /// This makes the image have a single pixel turn edge!
        /// 
        /// 1. Calculates the closest gradient direction at each pixel.
        /// 2. If it is the maximum in the (+/-)gradient direction
        ///    it is given its magntidue, else it is given 0.
        /// </remarks>
        /// <param name="inputImg">The image we want to find the edges of</param>
        /// <param name="doScaling">Whether to linearly rescale gradient.</param>
        /// <returns>The scaled gradient magnitude image</returns>
        public static Image3D NonMaxSuppressedImg(Image3D inputImg, bool doScaling)
        {
            // Only interior voxels are visited, so border voxels keep their gradient magnitude
            // unsuppressed. Volumes with a side shorter than 3 skip both stages.
            int Width = (int) inputImg.Width;
            int Height = (int) inputImg.Height;
            int Depth = (int) inputImg.DepthI;

            GradientField3D gf = new GradientField3D(inputImg);
            Image3D gradientMag = doScaling ? gf.MagnitudeScaled : gf.Magnitude;
            // Suppression writes into a copy, so every neighbour comparison reads the unmodified
            // magnitudes.
            Image3D NmsImg = new Image3D(gradientMag);

            /// Allocate Closest array
            Image3D closestDir = new Image3D((int) Width, (int) Height, (int) Depth);

            ushort[,,] data = closestDir.Data;

            ushort[,,] grad_data = gradientMag.Data;
            ushort[,,] nms_data = NmsImg.Data;
            Vector3d[,,] origGradDataV3D = gf.Data;

            // Stage 1 - Find the closest direction
            for (int z = 1; z < Depth - 1; z++)
            {
                for (int y = 1; y < Height - 1; y++)
                {
                    for (int x = 1; x < Width - 1; x++)
                    {
                        // Get the gradient at this location.
                        Vector3d grad = origGradDataV3D[z, y, x];

                        // Go through all the directions to find the 1 which has the maxim abs dot
                        // with the gradient direction.

                        int iMaxIndex = -1;
                        // Starts below any possible |dot|. A zero gradient gives 0 for every
                        // direction, and the strict > then picks index 0.
                        double MaxDot = double.MinValue;

                        for (int i = 0; i < NumDirs; i++)
                        {
                            // Result can only be between 0 and 1.

                            double AbsDot = Math.Abs(Vector3d.Dot(grad, Dirs[i]));

                            if (AbsDot > MaxDot)
                            {
                                MaxDot = AbsDot;
                                iMaxIndex = i;
                            }
                        }

                        // The direction index is stored in a ushort image, which relies on NumDirs
                        // staying below 65536.
                        data[z, y, x] = (ushort) iMaxIndex;
                    }
                }
            }

            // Loop through all pixels again
            for (int z = 1; z < Depth - 1; z++)
            {
                for (int y = 1; y < Height - 1; y++)
                {
                    for (int x = 1; x < Width - 1; x++)
                    {
                        // Despite its name, this holds the gradient magnitude at this voxel, not
                        // an index.
                        int currentVolIndex = grad_data[z, y, x];

                        int iCurrDirIndex = (int) data[z, y, x];

                        int iDirX = DirX[iCurrDirIndex];
                        int iDirY = DirY[iCurrDirIndex];
                        int iDirZ = DirZ[iCurrDirIndex];

                        // Perform Non-Maximal suppression
                        if (grad_data[z + iDirZ, y + iDirY, x + iDirX] > currentVolIndex
                            || grad_data[z - iDirZ, y - iDirY, x - iDirX] > currentVolIndex)
                            nms_data[z, y, x] = 0;
                    }
                }
            }
            return NmsImg;
        }

        /// <summary>
        /// Performas hysterisis, to remove false edges.
        /// </summary>
        /// <param name="iHighThreshold">The upper Threshold</param>
        /// <param name="iLowThreshold">The lower Threshold</param>
        /// <param name="nonMaxSupressedImg">The image after non max supression</param>
        /// <returns>The mask of the edges</returns>
        public static Mask3D Hysteresis(int iHighThreshold,
                                        int iLowThreshold,
                                        Image3D nonMaxSupressedImg)
        {
            int Width = (int) nonMaxSupressedImg.Width;
            int Height = (int) nonMaxSupressedImg.Height;
            int Depth = (int) nonMaxSupressedImg.DepthI;

            ushort[,,] nms = nonMaxSupressedImg.Data;
            Mask3D outputMask = new Mask3D((int) Width, (int) Height, (int) Depth);

            for (int z = 0; z < Depth; z++)
            {
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        // Operate only on the upper Threshold
                        if (nms[z, y, x] > iHighThreshold && !outputMask[z, y, x])
                            Trace(x, y, z, iLowThreshold, outputMask, nonMaxSupressedImg);
                    }
                }
            }

            return outputMask;
        }

        /// <summary>
        /// Traces out the edge, from a specific seed point
        /// </summary>
        private static void Trace(int xStart,
                                  int yStart,
                                  int zStart,
                                  int iLowThreshold,
                                  Mask3D outputMask,
                                  Image3D nonMaxSupressedImg)
        {
            int Width = (int) nonMaxSupressedImg.Width;
            int Height = (int) nonMaxSupressedImg.Height;
            int Depth = (int) nonMaxSupressedImg.DepthI;

            ushort[,,] nms = nonMaxSupressedImg.Data;

            // An explicit stack instead of recursion, so long connected edges cannot overflow the
            // call stack.
            Stack s = new Stack();
            s.Push(new IntVec3D(xStart, yStart, zStart));
            // The seed is marked before it is pushed, and every neighbour is marked on push. Each
            // voxel therefore enters the stack at most once.
            outputMask[zStart, yStart, xStart] = true;

            while (s.Count > 0)
            {
                IntVec3D current = (IntVec3D) s.Pop();

                int x = current.X, y = current.Y, z = current.Z;

                // Loop through all neighbours
                for (int neigh_z = -1; neigh_z <= 1; neigh_z++)
                {
                    int new_z = z + neigh_z;

                    if (new_z < 0 || new_z >= Depth)
                        continue;

                    // Checks all 26 neighbours, so edges connect through faces, edges and corners.
                    for (int neigh_y = -1; neigh_y <= 1; neigh_y++)
                    {
                        int new_y = y + neigh_y;

                        if (new_y < 0 || new_y >= Height)
                            continue;

                        for (int neigh_x = -1; neigh_x <= 1; neigh_x++)
                        {
                            int new_x = x + neigh_x;

                            if (new_x < 0 || new_x >= Width)
                                continue;

                            // We don't want to check the middle pixel
                            if (neigh_x == 0 && neigh_y == 0 && neigh_z == 0)
                                continue;

                            // If the lower Threshold has been exceeded and the point is not yet marked
                            if (nms[new_z, new_y, new_x] > iLowThreshold && !outputMask[new_z, new_y, new_x])
                            {
                                outputMask[new_z, new_y, new_x] = true;
                                // Mask this point (record it has an edge), and start tracing from this point
                                s.Push(new IntVec3D(new_x, new_y, new_z));
                            }
                        }
                    }
                }
            }
        }


        public static void FindThresholds(out int iHighThreshold, out int iLowThreshold, Image3D inputImage)
        {
            Histogram hist = new Histogram(inputImage);
            int totalNoCounts = hist.NumSamples;

            //  Find the noise floor - we don't want to cause noise edge
            int[] data = hist.Data;

            // Accumulates counts from the top bin downwards until the fraction 1 -
            // HighThresholdPercentage of nonzero samples is covered. For example, 1000 nonzero
            // samples with 0.7 gives a limit of 300, and the threshold is the bin where the
            // running count reaches 300.
            int iHistIndex = data.Length - 1;
            int iCount = data[iHistIndex];

            // Upper 30%
            int iCountsUpperLimit = Convert.ToInt32((totalNoCounts - data[0]) * (1 - HighThresholdPercentage));
            while (iCount < iCountsUpperLimit)
            {
                iHistIndex--;
                // Running past bin 0 leaves the high threshold at -1.
                if (iHistIndex < 0)
                    break;
                iCount += data[iHistIndex];
            }
            iHighThreshold = iHistIndex;

            // Lower 50%
            iHistIndex = 1;
            iCount = data[1];

            int iCountsLowerLimit = Convert.ToInt32((totalNoCounts - data[0]) * (1 - LowThresholdPercentage));

            while (iCount < iCountsLowerLimit)
            {
                iHistIndex++;
                // Stops at the ushort range, leaving the threshold at 65536.
                if (iHistIndex > 65535)
                    break;

                iCount += data[iHistIndex];
            }
            iLowThreshold = iHistIndex;
        }
    }
}
