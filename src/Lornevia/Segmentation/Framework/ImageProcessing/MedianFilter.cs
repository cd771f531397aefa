/*
 * Applies a median filter with an odd kernel, keeping a histogram per row so each step after the
 * first column updates counts for the column leaving and the column entering instead of
 * re-sorting. Pixels within half a kernel of an edge are copied unchanged.
 */
using System;
namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    public class MedianFilter
    {
        public static Image2D Run(Image2D i_img, int i_kernelWidth, int i_kernelHeight)
        {
            if (i_kernelWidth % 2 == 0 || i_kernelHeight % 2 == 0)
            {
                throw new ArgumentException("MedianFilter: Kernel dimensions must be odd.");
            }

            // Carried across a row: curMax is the current median and curMaxFreq counts window
            // values strictly below it.
            ushort         curMax = 0;
            int            curMaxFreq = 0;
            Image2D        img = new Image2D(i_img.Width, i_img.Height);    
            int            colDist = (i_kernelWidth - 1) / 2;
            int            rowDist = (i_kernelHeight - 1) / 2;
            // Zero-based rank of the median; 3×3 gives 9 / 2 = 4, equal to (n-1)/2 since n is odd.
            int            medianPos = (i_kernelWidth * i_kernelHeight) / 2;
            int            maxPixelValue = (i_img.Is8Bit) ? 256 : 65536;
            int[]          freq = new int[maxPixelValue];
            
            for (int row = rowDist; row < img.Height - rowDist; row++)
            {
                for (int col = colDist; col < img.Width - colDist; col++)
                {
                    // The first column of each row rebuilds the histogram and finds the median by
                    // sorting.
                    if (col == colDist)
                    {
                        ushort[]  neighbors = new ushort[i_kernelWidth * i_kernelHeight];
                        int       count = 0;

                        freq = new int[maxPixelValue];

                        for (int kernelRow = -rowDist; kernelRow <= rowDist; kernelRow++)
                        {
                            for (int kernelCol = -colDist; kernelCol <= colDist; kernelCol++)
                            {
                                ushort pixelValue = i_img[col + kernelCol, row + kernelRow];

                                neighbors[count++] = pixelValue;
                                freq[pixelValue]++;
                            }
                        }

                        Array.Sort(neighbors);

                        curMax = neighbors[(neighbors.Length - 1) / 2];
                        curMaxFreq = 0;
                        foreach (int pixelValue in neighbors)
                        {
                            if (pixelValue >= curMax) 
                            {
                                break;
                            }
                            curMaxFreq++;
                        }
                    }
                    else
                    {
                        int  leftCol = (col - colDist - 1);
                        int  rightCol = (col + colDist);

                        for (int kernelRow = -rowDist; kernelRow <= rowDist; kernelRow++)
                        {
                            ushort  leftValue = i_img[leftCol, row + kernelRow];
                            ushort  rightValue = i_img[rightCol, row + kernelRow];

                            freq[leftValue]--;        
                            // Only values below curMax change curMaxFreq, keeping it a count under
                            // the old median.
                            if (leftValue < curMax) curMaxFreq--;

                            freq[rightValue]++;               
                            if (rightValue < curMax) curMaxFreq++;
                        }

                        if (curMaxFreq > medianPos)
                        {
                            // After curMax--, subtracting freq[curMax] makes curMaxFreq count
                            // values below the new curMax.
                            while (curMaxFreq > medianPos)
                            {
                                curMax--;
                                curMaxFreq -= freq[curMax];
                            }
                        }
                        else
                        {
                            // Stops at the first curMax whose count up to itself exceeds
                            // medianPos. Dropping 1,2,3 from [1,1,2,3,5,5,5,7,9] and adding 8,8,9
                            // leaves 1 below 5; adding freq[5]=3 gives 4, 6 adds 0, and 7 stops
                            // since 4+1 > 4.
                            while (curMaxFreq + freq[curMax] <= medianPos)
                            {
                                curMaxFreq += freq[curMax];  
                                curMax++;
                            }
                        }
                    }

                    img[col, row] = curMax;
                }
            }

            { //Fill in the edges with original data
                // Edge pixels lack a full window, so they keep the input values.
                for(int col=0; col<i_img.Width; col++)
                {
                    for(int row=0; row<rowDist; row++)
                    {
                        img[col, row] = i_img[col, row];
                    }
                    for(int row=i_img.Height - rowDist; row < i_img.Height; row++)
                    {
                        img[col, row] = i_img[col, row];
                    }
                }
                for(int row = 0; row < i_img.Height; row++)
                {
                    for(int col=0; col<colDist; col++)
                    {
                        img[col, row] = i_img[col, row];
                    }
                    for(int col=i_img.Width - colDist; col < i_img.Width; col++)
                    {
                        img[col, row] = i_img[col, row];
                    }
                }
            }

            return img;
        }    
    }
}
