/*
 * Detects edges in a 2-D image in three stages. Gradient magnitudes are thinned by non-maximum
 * suppression along a quantized gradient direction. Two thresholds are then either picked from the
 * histogram of the thinned image or supplied by the caller. Finally, hysteresis keeps each pixel
 * above the high threshold together with every 8-connected chain of pixels above the low one. The
 * public Run overloads chain these steps in that order, so thresholds always apply to the
 * suppressed image rather than to the raw gradient. HighThresholdPercentage and
 * LowThresholdPercentage are static, so a change affects every later call of findThreshold.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    public class CannyEdge
    {

        #region Public API.
        /// <summary>
        /// Runs the specified input img.
        /// </summary>
        /// <param name="inputImg">The input img.</param>
        /// <returns></returns>
        public static Mask2D Run(Image2D inputImg)
        {
            int hiThresh, loThresh;
            // Uses the scaled gradient magnitude and throws away the thresholds that were chosen.
            return Run(inputImg, true, out hiThresh, out loThresh);
        }
        /// <summary>
        /// Runs the specified input img.
        /// </summary>
        /// <param name="inputImg">The input img.</param>
        /// <param name="doScaling">if set to <c>true</c> [do scaling].</param>
        /// <param name="hiThresh">The hi thresh.</param>
        /// <param name="loThresh">The lo thresh.</param>
        /// <returns></returns>
        public static Mask2D Run(Image2D inputImg, bool doScaling, out int hiThresh, out int loThresh)
        {
            Image2D nms = NonMaxSuppressedImg(inputImg, doScaling);
            // Thresholds are taken from the suppressed image, so they are on the same scale as the
            // pixels that hysteresis compares them with.
            findThreshold(out hiThresh, out loThresh, nms);
            Mask2D outputMask = hysteresis(hiThresh, loThresh, nms);
            return outputMask;
        }
        /// <summary>
        /// Runs the specified input img.
        /// </summary>
        /// <param name="inputImg">The input img.</param>
        /// <param name="hiThresh">The hi thresh.</param>
        /// <param name="loThresh">The lo thresh.</param>
        /// <returns></returns>
        public static Mask2D Run(Image2D inputImg, int hiThresh, int loThresh)
        {
            // Uses the unscaled magnitude, so the supplied thresholds must be on the raw
            // gradient-magnitude scale, not the scaled one used by the auto-threshold overload.
            Image2D nms = NonMaxSuppressedImg(inputImg, false);
            Mask2D outputMask = hysteresis(hiThresh, loThresh, nms);
            return outputMask;
        }

        #endregion
        #region NMX
        /// <summary>
        /// Codes for the four quantized gradient directions stored in the direction image; the
        /// switch below only needs them to be distinct.
        /// </summary>
        const ushort Dir90 = 10; // north south
        const ushort Dir0 = 20; // east west
        const ushort Dir45 = 30; // northeast to southwest
        const ushort Dir315 = 40; // northwest to southeast
        /// <summary>
        /// Gets the non max suppressed img.
        /// </summary>
        /// <param name="inputImg">The input img.</param>
        /// <param name="doScaling">if set to <c>true</c> [do scaling].</param>
        /// <returns></returns>
        public static Image2D NonMaxSuppressedImg(Image2D inputImg, bool doScaling)
        {
            int width = inputImg.Width;
            int height = inputImg.Height;
            GradientField gradFld = new GradientField(inputImg);
            // nms is built from this magnitude image; suppressed pixels are then zeroed in nms
            // through nmsimg, while every comparison reads magimg.
            Image2D mag = doScaling ? gradFld.MagnetudeScaled : gradFld.Magnetude;
            Image2D nms = new Image2D(mag);
            // direction image
            Image2D dir = new Image2D(width, height);
            ushort[,] dimg = dir.Data;
            ushort[,] magimg = mag.Data;

            // nms img
            ushort[,] nmsimg = nms.Data;

            // gradient array
            Vector2D[,] gradArr = gradFld.Data;

            // First pass sorts each interior pixel's gradient into one of four directions. The
            // outermost rows and columns are skipped here and in the suppression pass, so they are
            // never classified or suppressed.
            for (int y = 1; y < height - 1; y++)
            {
                for (int x = 1; x < width - 1; x++)
                {
                    Vector2D theGrad = gradArr[x, y];
                    double dirAngle;
                    // Testing X first avoids a division by zero in the Atan below; a gradient with
                    // both components zero is labelled Dir90.
                    if (theGrad.X == 0)
                    {
                        dimg[x, y] = Dir90;
                    }
                    else if (theGrad.Y == 0)
                    {
                        dimg[x, y] = Dir0;
                    }
                    else
                    {
                        // Atan of Y/X gives -90 to 90 degrees, so opposite gradients fold onto one
                        // axis. Example: gradient (2, 2) gives 45, inside the inclusive band 22.5
                        // to 67.5, so it becomes Dir45; gradient (3, -1) gives about -18.4 and
                        // becomes Dir0.
                        dirAngle = Math.Atan((double)theGrad.Y / (double)theGrad.X) * 180 / Math.PI;
                        if (dirAngle > 67.5 || dirAngle < -67.5)
                        {
                            dimg[x, y] = Dir90;
                        }
                        else if (dirAngle > -22.5 && dirAngle < 22.5)
                        {
                            dimg[x, y] = Dir0;
                        }
                        else if (dirAngle >= 22.5 && dirAngle <= 67.5)
                        {
                            dimg[x, y] = Dir45;
                        }
                        else if (dirAngle <= -22.5 && dirAngle >= -67.5)
                        {
                            dimg[x, y] = Dir315;
                        }
                    } // else
                } // for x
            } // for y

            // Second pass zeroes a pixel when it is strictly below either neighbour along its
            // gradient direction; because the comparisons are strict, equal neighbours on a flat
            // ridge both survive.
            for (int y = 1; y < height - 1; y++)
            {
                for (int x = 1; x < width - 1; x++)
                {
                    switch (dimg[x, y])
                    {
                        case Dir90:
                            if (magimg[x, y] < magimg[x, y - 1] || magimg[x, y] < magimg[x, y + 1])
                            {
                                nmsimg[x, y] = 0; ;
                            }
                            break;
                        case Dir0:
                            if (magimg[x, y] < magimg[x - 1, y] || magimg[x, y] < magimg[x + 1, y])
                            {
                                nmsimg[x, y] = 0; ;
                            }
                            break;
                        case Dir315:
                            // Dir315 comes from negative angles, so its two neighbours lie on the
                            // opposite diagonal from those used for Dir45.
                            if (magimg[x, y] < magimg[x - 1, y + 1] || magimg[x, y] < magimg[x + 1, y - 1])
                            {
                                nmsimg[x, y] = 0;
                            }
                            break;
                        case Dir45:
                            if (magimg[x, y] < magimg[x - 1, y - 1] || magimg[x, y] < magimg[x + 1, y + 1])
                            {
                                nmsimg[x, y] = 0;
                            }
                            break;
                    }
                }
            }
            return nms;
        }

        #endregion
        #region Hysteresis

        /// <summary>
        /// Hysteresis
        /// </summary>
        /// <param name="iHighThreshold">The i high threshold.</param>
        /// <param name="iLowThreshold">The i low threshold.</param>
        /// <param name="nonMaxSupressedImg">The non max supressed img.</param>
        /// <returns></returns>
        public static Mask2D hysteresis(int iHighThreshold, int iLowThreshold, Image2D nonMaxSupressedImg)
        {
            // Scans every pixel, border included. A pixel strictly above the high threshold that
            // is not yet in the mask starts a trace; the mask check stops a chain already reached
            // from an earlier seed from being traced again.
            int width = nonMaxSupressedImg.Width;
            int height = nonMaxSupressedImg.Height;
            ushort[,] inBuf = nonMaxSupressedImg.Data;
            Mask2D outputMaskImg = new Mask2D(width, height);
            bool[,] outBuf = outputMaskImg.Data;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (inBuf[x, y] > iHighThreshold && !outBuf[x, y])
                    {
                        trace(x, y, iLowThreshold, outputMaskImg, nonMaxSupressedImg);
                    }
                }
            }
            return outputMaskImg;
        }
        /// <summary>
        /// trace
        /// </summary>
        /// <param name="xStart">The x start.</param>
        /// <param name="yStart">The y start.</param>
        /// <param name="iLowThreshold">The i low threshold.</param>
        /// <param name="outputMask">The output mask.</param>
        /// <param name="nonMaxSupressedImg">The non max supressed img.</param>
        private static void trace(int xStart, int yStart, int iLowThreshold, Mask2D outputMask, Image2D nonMaxSupressedImg)
        {
            int width = nonMaxSupressedImg.Width;
            int height = nonMaxSupressedImg.Height;
            ushort[,] inBuf = nonMaxSupressedImg.Data;
            bool[,] outBuf = outputMask.Data;

            // Depth-first flood using an explicit stack instead of recursion. Pixels are marked
            // when pushed, so each one enters the stack at most once.
            Stack stack = new Stack();
            stack.Push(new System.Drawing.Point(xStart, yStart));
            outputMask[xStart, yStart] = true;
            while (stack.Count > 0)
            { // while stack is not empty
                System.Drawing.Point p = (System.Drawing.Point)stack.Pop();
                int x = p.X;
                int y = p.Y;

                for (int yOffs = -1; yOffs <= 1; yOffs++)
                {
                    for (int xOffs = -1; xOffs <= 1; xOffs++)
                    {
                        if (xOffs != 0 || yOffs != 0)
                        {
                            // This bounds check lets traces run to the image edge, unlike the
                            // suppression loops, which stop one pixel short.
                            if (x + xOffs >= 0 && x + xOffs < width
                                && y + yOffs >= 0 && y + yOffs < height)
                            {
                                // The low threshold is strict as well: a neighbour exactly equal
                                // to iLowThreshold is not added.
                                if (inBuf[x + xOffs, y + yOffs] > iLowThreshold
                                    && outBuf[x + xOffs, y + yOffs] == false)
                                {
                                    outBuf[x + xOffs, y + yOffs] = true;
                                    stack.Push(new System.Drawing.Point(x + xOffs, y + yOffs));
                                }
                            }
                        }
                    }
                }
            } // end while
        }
        #endregion

        #region Threshold Selection
        /// <summary>
        /// Finds the threshold.
        /// </summary>
        /// <param name="iHighThreshold">The i high threshold.</param>
        /// <param name="iLowThreshold">The i low threshold.</param>
        /// <param name="inputImage">The input image.</param>
        public static void findThreshold(out int iHighThreshold, out int iLowThreshold, Image2D inputImage)
        {
            // Builds a 65536-bin histogram with one bin per possible ushort value, so every pixel
            // value indexes its bin directly.
            int width = inputImage.Width;
            int height = inputImage.Height;
            const int relevantMaxWidth = 65535;
            ushort[,] inBuf = inputImage.Data;

            // calculate histogram
            int[] HistBin = new int[65536];

            for (int n = 0; n <= relevantMaxWidth; n++)
            {
                HistBin[n] = 0;
            }



            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    HistBin[inBuf[x, y]]++;
                }
            }
            // calculate high threshold
            int hiThresh = HistBin[relevantMaxWidth];
            int val = relevantMaxWidth;
            // Zero pixels, which include all suppressed ones, are left out of the count. The high
            // threshold is found by summing bins downward from 65535 until the top (1 -
            // HighThresholdPercentage) share of nonzero pixels is covered. Example: 1000 pixels
            // with 200 zeros leaves 800 nonzero, so nLimit is 240 at the default 0.7, and
            // iHighThreshold is the highest value at or above which at least 240 pixels lie.
            int nLimit = Convert.ToInt32(((inputImage.Height * inputImage.Width) - HistBin[0]) * (1 - HighThresholdPercentage));

            while (hiThresh < nLimit)
            {
                val--;
                if (val < 0)
                {
                    break;
                }
                hiThresh += HistBin[val];
            }
            // Hysteresis tests with strict >, so pixels exactly equal to this value do not seed
            // traces.
            iHighThreshold = val;

            // The low threshold sums upward from bin 1, again skipping zeros, until (1 -
            // LowThresholdPercentage) of the nonzero pixels are covered. At the default 0.5 this
            // is the median nonzero value, which is 400 pixels in the example above. In an
            // all-zero image both limits are 0, so the results are 65535 and 1.
            val = 1;
            hiThresh = HistBin[1];
            // calculate low threshold
            nLimit = Convert.ToInt32(((inputImage.Height * inputImage.Width) - HistBin[0]) * (1 - LowThresholdPercentage));
            while (hiThresh < nLimit)
            {
                val++;
                if (val > 65535)
                {
                    break;
                }
                hiThresh += HistBin[val];
            }
            iLowThreshold = val;
        }

        /// <summary>
        /// The percentage threshold for defining high threshold.
        /// </summary>
        public static double HighThresholdPercentage = 0.7;
        /// <summary>
        /// The percentage threshold for defining low threshold.
        /// </summary>
        public static double LowThresholdPercentage = 0.5;

        #endregion
    }

}
