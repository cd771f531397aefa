using System;
using Lornevia.Segmentation.Framework;

namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    /// <summary>
    /// Names the distance-measure kinds.
    /// </summary>
    public enum DistanceMask
    {
        CityBlock, ChessBoard, ChamferThree, ChamferFive, Euclidean, EDM
    };

    /// <summary>
    /// Implements the Sticks Filter
    /// </summary>
    /// <remarks>
    /// We use the Binary version of the Sticks Filter.
    /// </remarks>
    public class SticksFilter
    {
        /// <summary>
        /// Builds the pixel offsets of a stick for each angle step from 0 to 180 degrees.
        /// </summary>
        /// <param name="i_stickRadius">Number of pixels on each side of the stick centre</param>
        /// <param name="i_angleIncr">Angle step in degrees</param>
        /// <param name="i_imgHeight">Height of the image</param>
        private static int[][] BuildStickRep(int i_stickRadius, int i_angleIncr, int i_imgHeight)
        {
            // Both 0 and 180 degrees are included, which is why one is added. A step of 45 gives 5
            // sticks at 0, 45, 90, 135 and 180. The step must be nonzero, and it only covers 180
            // exactly if it divides 180.
            int iNoSticks = (180 / i_angleIncr) + 1;
            int[][] rtnSticks = new int[iNoSticks][];

            for (int iStick = 0; iStick < iNoSticks; iStick++)
            {
                int stickAngle = (iStick * i_angleIncr);
                rtnSticks[iStick] = CalcPixelOffsets(stickAngle, i_stickRadius, i_imgHeight);                
            }
            return rtnSticks;
        }

        /// <summary>
        /// Calculates the location of points on a line
        /// </summary>
        /// <remarks>
        /// It will round the offset along the line's slope, as we are only concerned with a 2d projection
        /// of the original image.
        /// </remarks>
        private static int[] CalcPixelOffsets(double i_stickAngleDeg, int i_stickRadius, int i_imgHeight)
        {
            // The stick is centred on its middle pixel. A radius of 3 gives 7 offsets, for steps
            // -3 to 3.
            int iStickPixels = (2 * i_stickRadius) + 1;
            int[] rtn = new int[iStickPixels];

            //Special Case - Horizontal Lines - We map to a vector
            if (Math.Abs(i_stickAngleDeg - 90.0) >= 45.0)
            {
                double m = Math.Tan(Core.PI_OVER_180 * i_stickAngleDeg);
                for (int xPred = 0; xPred < iStickPixels; xPred++)
                {
                    // Shifts x values from 0, 1, 2, 3, ..., to -3, -2, -1, 0, 1, 2, ...
                    int nxPred = xPred - i_stickRadius;
                    int y_dash = (int)Math.Round(m * nxPred);
                    // Each offset is a linear index relative to the centre, with one unit along
                    // the long axis being i_imgHeight elements. At 45 degrees and height 100, step
                    // 1 gives 100 - 1 = 99.
                    rtn[xPred] = (nxPred * i_imgHeight) - y_dash;
                }
            }
            else
            {
                // Measuring the angle from 90 keeps m within [-1, 1] for near-vertical lines. This
                // avoids the infinite tangent at 90.
                double m = Math.Tan(Core.PI_OVER_180 * (i_stickAngleDeg - 90)); // to get top half of sphere
                for (int xPred = 0; xPred < iStickPixels; xPred++)
                {
                    // Shifts x values from 0, 1, 2, 3, ..., to -3, -2, -1, 0, 1, 2, ...
                    int nxPred = xPred - i_stickRadius;
                    int y_dash = (int)Math.Round(m * nxPred);
                    // Here the rounded coordinate is scaled by i_imgHeight and the step is
                    // subtracted. At exactly 90 degrees m is 0, so the offsets are -nxPred,
                    // running +3 to -3 for a radius of 3.
                    rtn[xPred] = (y_dash * i_imgHeight) - nxPred;
                }
            }          

            return rtn;
        }
    }
}
