using System;
using Lornevia.Segmentation.Framework;

namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    /// <summary>
    /// Gaussian filter.
    /// </summary>
    public class GaussianFilter
    {
        /// <summary>
        /// Runs this instance.
        /// </summary>
        /// <param name="pInImg">The p in img.</param>
        /// <param name="pOutImg">The p out img.</param>
        /// <param name="pTempImg">The p temp img.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="i_sigma">The sigma.</param>
        public unsafe static void Run(ushort* pInImg, ushort* pOutImg, 
            double* pTempImg, int width, int height, double i_sigma)
        {
            double[] kernel = BuildGaussianKernel(i_sigma);            
            Run(pInImg, pOutImg, pTempImg, width, height, kernel);
        }
        /// <summary>
        /// Runs the specified p in img.
        /// </summary>
        /// <param name="pInImg">The p in img.</param>
        /// <param name="pOutImg">The p out img.</param>
        /// <param name="pTempImg">The p temp img.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="i_sigma">The sigma.</param>
        public unsafe static void Run(int* pInImg, int* pOutImg, double* pTempImg, 
            int width, int height, double i_sigma)
        {
            double[] kernel = BuildGaussianKernel(i_sigma);
            Run(pInImg, pOutImg, pTempImg, width, height, kernel);
        }
        /// <summary>
        /// Runs the filter on an array indexed [x,y] and returns the smoothed copy.
        /// </summary>
        /// <param name="i_img">The image.</param>
        /// <param name="i_sigma">The sigma.</param>
        public unsafe static int[,] Run(int[,] i_img, double i_sigma)
        {
            int width = i_img.GetLength(0);
            int height = i_img.GetLength(1);
            int[,] outImg = new int[width, height];
            double[] tempImg = new double[width * height];
            // An [x,y] array lies x by x in memory, which is the column layout the pointer overload reads.
            fixed (int* pInImg = i_img, pOutImg = outImg)
            fixed (double* pTempImg = tempImg)
            {
                Run(pInImg, pOutImg, pTempImg, width, height, i_sigma);
            }
            return outImg;
        }
        /// <summary>
        /// Runs the specified p in img.
        /// </summary>
        /// <param name="pInImg">The p in img.</param>
        /// <param name="pOutImg">The p out img.</param>
        /// <param name="pTempImg">The p temp img.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="kernel">The kernel.</param>
        public unsafe static void Run(ushort* pInImg, ushort* pOutImg,
            double* pTempImg, int width, int height, double[] kernel)
        {
            // The kernel length is assumed odd, so the radius is half of length minus one; a 7-tap
            // kernel gives a radius of 3.
            int lKernel = kernel.Length;
            int kernelRadius = (lKernel - 1) / 2;
            int i, j, p, lineStart, vOffset;
            double sum;
            // Twice the size is used to mirror indices past the far edge: with height 10, an
            // offset of 11 maps to 20 - 11 - 2 = 7.
            int totalWidth = 2 * width;
            int totalHeight = 2 * height;
            // The image is stored column by column, so pixel (i, j) lives at i * height + j and
            // this first pass runs down each column.
            for (i = 0; i < width; i++) // for each column
            {
                lineStart = i * height;
                for (j = 0; j < height; j++) // for each row
                {
                    sum = 0.0;
                    vOffset = j - kernelRadius;
                    for (p = 0; p < lKernel; p++)
                    {
                        int offs = vOffset + p;
                        // Offsets before the start are mirrored about the edge without repeating
                        // it, so -2 reads index 2; this holds only while the radius is smaller
                        // than the image size.
                        if (offs < 0)
                        {
                            offs = -offs;
                        }
                        if (offs >= height)
                        {
                            // Mirrors about the last pixel without repeating it; a radius of
                            // height or more would still leave the index out of range.
                            offs = totalHeight - offs - 2;
                        }
                        sum += kernel[p] * (double)pInImg[offs + lineStart];
                    }
                    // The vertical pass is kept in doubles so the second pass rounds only once.
                    pTempImg[j + lineStart] = sum;
                }
            }
            // The second pass smooths along rows, reading the column-filtered values and stepping
            // one column of height elements at a time.
            for (i = 0; i < width; i++) // for each column
            {
                lineStart = i * height;
                for (j = 0; j < height; j++) // for each row
                {
                    sum = 0.0;
                    vOffset = i - kernelRadius;
                    for (p = 0; p < lKernel; p++)
                    {
                        int offs = vOffset + p;
                        if (offs < 0)
                        {
                            offs = -offs;
                        }
                        if (offs >= width)
                        {
                            offs = totalWidth - offs - 2;
                        }
                        sum += kernel[p] * (double)pTempImg[j + offs * height];
                    }
                    // The cast truncates toward zero and does not clamp; because the kernel sums
                    // to one, the result stays within the input range.
                    pOutImg[j + lineStart] = (ushort)sum;
                }
            }
        }

        /// <summary>
        /// Runs the specified p in img.
        /// </summary>
        /// <param name="pInImg">The p in img.</param>
        /// <param name="pOutImg">The p out img.</param>
        /// <param name="pTempImg">The p temp img.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="kernel">The kernel.</param>
        public unsafe static void Run(int* pInImg, int* pOutImg,
            double* pTempImg, int width, int height, double[] kernel)
        {
            // Same two-pass separable filter as the ushort overload, on int pixels; the same
            // column-major layout and mirroring rules apply.
            int lKernel = kernel.Length;
            int kernelRadius = (lKernel - 1) / 2;
            int i, j, p, lineStart, vOffset;
            double sum;

            int totalWidth = 2 * width;
            int totalHeight = 2 * height;

            for (i = 0; i < width; i++) // for each column
            {
                lineStart = i * height;
                for (j = 0; j < height; j++) // for each row
                {
                    sum = 0.0;
                    vOffset = j - kernelRadius;
                    for (p = 0; p < lKernel; p++)
                    {
                        int offs = vOffset + p;
                        if (offs < 0)
                        {
                            offs = -offs;
                        }
                        if (offs >= height)
                        {
                            offs = totalHeight - offs - 2;
                        }
                        sum += kernel[p] * (double)pInImg[offs + lineStart];
                    }
                    pTempImg[j + lineStart] = sum;
                }
            }
            for (i = 0; i < width; i++) // for each column
            {
                lineStart = i * height;
                for (j = 0; j < height; j++) // for each row
                {
                    sum = 0.0;
                    vOffset = i - kernelRadius;
                    for (p = 0; p < lKernel; p++)
                    {
                        int offs = vOffset + p;
                        if (offs < 0)
                        {
                            offs = -offs;
                        }
                        if (offs >= width)
                        {
                            offs = totalWidth - offs - 2;
                        }
                        sum += kernel[p] * (double)pTempImg[j + offs * height];
                    }
                    // The fraction is dropped by truncation, not rounding.
                    pOutImg[j + lineStart] = (int)sum;
                }
            }
        }

        /// <summary>
        /// Builds the gaussian kernel.
        /// </summary>
        /// <param name="i_sigma">The sigma.</param>
        /// <returns></returns>
        public static double[] BuildGaussianKernel(double i_sigma)
        {
            // A zero sigma would divide by zero below, and a negative one gives no meaningful
            // width, so both are refused.
            if (i_sigma <= 0)
            {
                throw new ArgumentException("GaussianFilter: Width of Gaussian must be greater than zero.");
            }

            // The radius is 1.5 times sigma, truncated, with a floor of 1; sigma 2 gives radius 3
            // and 7 taps, sigma 0.5 gives radius 1.
            int kernelRadius = (int)((3 * 0.5) * i_sigma);
            if (kernelRadius < 1)
            {
                kernelRadius = 1;
            }

            double[] kernel = new double[2 * kernelRadius + 1];
            // The exponent is -n²/sigma², with no factor of two, so this curve is narrower than
            // exp(-n²/(2 sigma²)) for the same sigma.
            double temp = 1 / (i_sigma * i_sigma);
            for (int n = 0; n <= kernelRadius; n++)
            {
                kernel[kernelRadius + n] = Math.Exp(-temp * (n * n));
                // The kernel is symmetric, so each weight is computed once and mirrored about the
                // centre.
                kernel[kernelRadius - n] = kernel[kernelRadius + n];
            }
            double sum = 0.0;
            for (int i = 0; i < kernel.Length; i++)
            {
                sum += kernel[i];
            }
            // Dividing by the sum makes the weights add to one, so a flat image comes out
            // unchanged.
            for (int i = 0; i < kernel.Length; i++)
            {
                kernel[i] /= sum;
            }
            return kernel;
        }
        /// <summary>
        /// Builds the gaussian kernel.
        /// </summary>
        /// <param name="i_sigma">The sigma.</param>
        /// <param name="kernelRadius">The kernel radius.</param>
        /// <param name="gap">The gap.</param>
        /// <returns></returns>
        private static double[] BuildGaussianKernel(double i_sigma, int kernelRadius, double gap)
        {
            if (i_sigma <= 0)
            {
                throw new ArgumentException("GaussianFilter: Width of Gaussian must be greater than zero.");
            }

            // Here the caller sets the radius, and taps are spaced gap units apart, so the
            // distance for tap n is n * gap.
            double[] kernel = new double[2 * kernelRadius + 1];
            double temp = 1 / (i_sigma * i_sigma);
            for (int n = 0; n <= kernelRadius; n++)
            {
                double d = n * gap;
                kernel[kernelRadius + n] = Math.Exp(-temp * (d * d));
                kernel[kernelRadius - n] = kernel[kernelRadius + n];
            }
            double sum = 0.0;
            for (int i = 0; i < kernel.Length; i++)
            {
                sum += kernel[i];
            }
            for (int i = 0; i < kernel.Length; i++)
            {
                kernel[i] /= sum;
            }
            return kernel;
        }
    }

}
