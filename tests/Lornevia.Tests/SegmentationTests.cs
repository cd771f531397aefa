using System;
using System.Collections.Generic;
using System.Reflection;
using Lornevia.Segmentation.Framework;
using Lornevia.Segmentation.Framework.ImageProcessing;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>033's filters and segmentations on small images whose right result is known.</summary>
    public class SegmentationTests
    {
        /// <summary>An image of the given size with value inside the square [x0, x1) x [y0, y1) and background elsewhere.</summary>
        private static Image2D Square(int width, int height, int x0, int y0, int x1, int y1, ushort value, ushort background)
        {
            Image2D image = new Image2D(width, height);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    image[x, y] = (x >= x0 && x < x1 && y >= y0 && y < y1) ? value : background;
            return image;
        }

        [Fact]
        public void GaussianOfAnImpulseKeepsItsSumAndIsSymmetric()
        {
            double[] kernel = GaussianFilter.BuildGaussianKernel(2.0);
            Assert.Equal(7, kernel.Length);
            double kernelSum = 0;
            foreach (double k in kernel)
                kernelSum += k;
            Assert.Equal(1.0, kernelSum, 9);

            int[,] impulse = new int[15, 15];
            impulse[7, 7] = 100000;
            int[,] smoothed = GaussianFilter.Run(impulse, 2.0);
            long sum = 0;
            foreach (int v in smoothed)
                sum += v;
            // each of the 7 x 7 pixels reached loses less than 1 to truncation
            Assert.InRange(sum, 100000 - 49, 100000);
            Assert.InRange(smoothed[7, 7], (int)(100000 * kernel[3] * kernel[3]) - 1, (int)(100000 * kernel[3] * kernel[3]));
            for (int dx = 0; dx <= 3; dx++)
            {
                for (int dy = 0; dy <= 3; dy++)
                {
                    Assert.Equal(smoothed[7 + dx, 7 + dy], smoothed[7 - dx, 7 - dy]);
                    Assert.Equal(smoothed[7 + dx, 7 + dy], smoothed[7 - dx, 7 + dy]);
                    Assert.Equal(smoothed[7 + dx, 7 + dy], smoothed[7 + dy, 7 + dx]);
                }
            }
            Assert.True(smoothed[7, 7] > smoothed[8, 7] && smoothed[8, 7] > smoothed[9, 7]);
            Assert.Equal(0, smoothed[11, 7]);
        }

        [Fact]
        public void MedianFilterRemovesSaltNoise()
        {
            Image2D image = Square(9, 9, 0, 0, 9, 9, 100, 100);
            image[2, 2] = 65535;
            image[5, 4] = 4000;
            image[6, 6] = 0;
            Image2D filtered = MedianFilter.Run(image, 3, 3);
            for (int x = 1; x < 8; x++)
                for (int y = 1; y < 8; y++)
                    Assert.Equal(100, filtered[x, y]);
            Assert.Throws<ArgumentException>(() => MedianFilter.Run(image, 2, 3));
        }

        [Fact]
        public void CannyFindsTheEdgeOfASquare()
        {
            // a bright square [6, 14) x [6, 14) on a dark background
            Image2D image = Square(20, 20, 6, 6, 14, 14, 1000, 0);
            Mask2D edges = CannyEdge.Run(image, 100, 50);
            for (int i = 7; i < 13; i++)
            {
                // the step lies between pixels 5 and 6 (and 13 and 14): one of each pair is an edge
                Assert.True(edges[5, i] || edges[6, i]);
                Assert.True(edges[13, i] || edges[14, i]);
                Assert.True(edges[i, 5] || edges[i, 6]);
                Assert.True(edges[i, 13] || edges[i, 14]);
            }
            for (int x = 0; x < 20; x++)
            {
                for (int y = 0; y < 20; y++)
                {
                    bool nearEdge = x >= 4 && x <= 15 && y >= 4 && y <= 15 && !(x >= 8 && x <= 11 && y >= 8 && y <= 11);
                    if (!nearEdge)
                        Assert.False(edges[x, y]);
                }
            }

            // with thresholds of its own choice (the strongest 30% of the edge pixels start a trace), on a disk of
            // radius 8 with a soft rim: edge pixels only on the ring at the disk's radius
            Image2D disk = new Image2D(32, 32);
            for (int x = 0; x < 32; x++)
                for (int y = 0; y < 32; y++)
                    disk[x, y] = (ushort)(1000 * Math.Min(1, Math.Max(0, 8.5 - Math.Sqrt((x - 16) * (x - 16) + (y - 16) * (y - 16)))));
            Mask2D ring = CannyEdge.Run(disk);
            int found = 0;
            for (int x = 0; x < 32; x++)
            {
                for (int y = 0; y < 32; y++)
                {
                    if (ring[x, y])
                    {
                        found++;
                        double r = Math.Sqrt((x - 16) * (x - 16) + (y - 16) * (y - 16));
                        Assert.InRange(r, 6.5, 9.5);
                    }
                }
            }
            Assert.True(found >= 8);
        }

        [Fact]
        public void HessiansGiveTheSecondDerivativesAndEigenvalues()
        {
            // f = x^2 + 3 y^2 has Hxx = 2, Hyy = 6; f = x y has Hxy = 1 (steps of 1)
            Image2D quadric = new Image2D(12, 12);
            Image2D saddle = new Image2D(12, 12);
            for (int x = 0; x < 12; x++)
            {
                for (int y = 0; y < 12; y++)
                {
                    quadric[x, y] = (ushort)(x * x + 3 * y * y);
                    saddle[x, y] = (ushort)(x * y);
                }
            }
            Hessian2D h = new Hessian2D(quadric, 1);
            Assert.Equal(2f, h.Hxx[5, 5]);
            Assert.Equal(6f, h.Hyy[5, 5]);
            Assert.Equal(0f, h.Hxy[5, 5]);
            Assert.Equal(8f, h.Trace()[4, 7]);
            Assert.Equal(new double[] { 2, 6 }, h.Eigenvalues(5, 5));
            // a step of 2 scales the second derivatives by 4
            Assert.Equal(8f, new Hessian2D(quadric, 2).Hxx[5, 5]);
            double[] saddleEigen = new Hessian2D(saddle, 1).Eigenvalues(6, 6);
            Assert.Equal(-1, saddleEigen[0], 9);
            Assert.Equal(1, saddleEigen[1], 9);

            // the smoothed Hessian of a bright ridge along y: strongly negative across it, nothing along it
            Image2D ridge = Square(21, 21, 9, 0, 12, 21, 1000, 0);
            Hessian smoothed = new Hessian(ridge, 1.5);
            Assert.True(smoothed.Ixx[10, 10] < -100);
            Assert.Equal(0, smoothed.Iyy[10, 10]);
            Assert.Equal(0, smoothed.Ixy[10, 10]);

            // the 3-D Hessian's eigenvalues: [[2 1 0] [1 2 0] [0 0 5]] has 1, 3 and 5
            Hessian3D h3 = new Hessian3D();
            h3.Hxx = new float[,,] { { { 2 } } };
            h3.Hyy = new float[,,] { { { 2 } } };
            h3.Hzz = new float[,,] { { { 5 } } };
            h3.Hxy = new float[,,] { { { 1 } } };
            h3.Hxz = new float[,,] { { { 0 } } };
            h3.Hyz = new float[,,] { { { 0 } } };
            double[] eigen = h3.Eigenvalues(0, 0, 0);
            Assert.Equal(1, eigen[0], 9);
            Assert.Equal(3, eigen[1], 9);
            Assert.Equal(5, eigen[2], 9);
        }

        [Fact]
        public void AnisotropicDiffusionSmoothsRegionsAndKeepsTheEdge()
        {
            // two flat halves (100 and 200) with a noise spike of 10 in the dark one
            Image2D image = Square(16, 16, 8, 0, 16, 16, 200, 100);
            image[4, 8] = 110;
            Image2D result = AnisotropicDiffusion.Run(image, 20, 20, 0.25, AnisotropicDiffusion.Diffusivity.HighLowContrast);
            // the output is stretched to 0..65534: the spike is almost gone from the dark half, the edge stays a step
            Assert.InRange(result[4, 8], 0, 1000);
            Assert.InRange(result[7, 8], 0, 1000);
            Assert.InRange(result[8, 8], 64000, 65534);
            Assert.InRange(result[15, 0], 64000, 65534);
            // a flat image stays flat (all 0)
            Assert.Equal(0, AnisotropicDiffusion.Run(Square(4, 4, 0, 0, 4, 4, 9, 9), 20, 3).Max);
            // through 1 / (1 + (d/k)^2) and Tukey's biweight the spike is smoothed too
            foreach (AnisotropicDiffusion.Diffusivity diffusivity in new[] { AnisotropicDiffusion.Diffusivity.WideSmallerRegions, AnisotropicDiffusion.Diffusivity.Biweight })
            {
                result = AnisotropicDiffusion.Run(image, 20, 20, 0.25, diffusivity);
                Assert.InRange(result[4, 8], 0, 2000);
                Assert.InRange(result[15, 0], 64000, 65534);
            }
        }

        [Fact]
        public void DistanceMapOfASinglePoint()
        {
            Mask2D point = new Mask2D(11, 11);
            point[5, 5] = true;
            Image2D cityBlock = DistanceMap.Run(point, DistanceMask.CityBlock);
            Assert.Equal(0, cityBlock[5, 5]);
            Assert.Equal(3, cityBlock[8, 5]);
            Assert.Equal(6, cityBlock[8, 8]);
            Assert.Equal(10, cityBlock[0, 0]);
            // the EDM steps (41 a pixel, 58 a diagonal, 92 a knight's move) approach the Euclidean distance
            Image2D edm = DistanceMap.Run(point, DistanceMask.EDM);
            Assert.Equal(3, edm[5, 2]);
            Assert.Equal(4, edm[8, 8]);
            Assert.Equal(2, edm[6, 7]);
            Image2D chamfer = DistanceMap.Run(point, DistanceMask.ChamferThree);
            Assert.Equal(6, chamfer[5, 3]);
            Assert.Equal(8, chamfer[3, 3]);
            // a chess board's diagonal step costs 1, as a straight one does
            Image2D chessBoard = DistanceMap.Run(point, DistanceMask.ChessBoard);
            Assert.Equal(1, chessBoard[6, 6]);
            Assert.Equal(3, chessBoard[8, 8]);
            Assert.Equal(5, chessBoard[0, 0]);
            // the Euclidean mask's steps (2 a pixel) come out in pixels
            Image2D euclidean = DistanceMap.Run(point, DistanceMask.Euclidean);
            Assert.Equal(1, euclidean[6, 5]);
            Assert.Equal(3, euclidean[5, 8]);
            // no set pixel: nothing is reached
            Assert.Equal(65535, DistanceMap.Run(new Mask2D(3, 3), DistanceMask.EDM)[1, 1]);
        }

        [Fact]
        public void RegionGrowingOfAKnownSquare()
        {
            // one slice, a plateau of 7 on [3, 7) x [2, 6) in a background of 3
            int[][,] slices = new int[1][,];
            slices[0] = new int[10, 10];
            for (int x = 0; x < 10; x++)
                for (int y = 0; y < 10; y++)
                    slices[0][x, y] = (x >= 3 && x < 7 && y >= 2 && y < 6) ? 7 : 3;
            MethodInfo grow = typeof(BlobDetector).GetMethod("GrowRegion", BindingFlags.NonPublic | BindingFlags.Static);
            object[] args = { 4, 3, 0, slices, 10, 10, 1, new bool[10, 10, 1], null };
            object clump = grow.Invoke(null, args);
            Assert.Equal(16, clump.GetType().GetProperty("NumVoxels").GetValue(clump));
            Vector3D centroid = (Vector3D)clump.GetType().GetProperty("Centroid").GetValue(clump);
            Assert.Equal(4.5, centroid.X, 9);
            Assert.Equal(3.5, centroid.Y, 9);
            Assert.True((bool)args[8]);
            bool[,,] visited = (bool[,,])args[7];
            Assert.True(visited[6, 5, 0]);
            Assert.False(visited[7, 5, 0]);

            // a brighter neighbour: the same square is no longer a maximum region
            slices[0][7, 5] = 9;
            args = new object[] { 6, 5, 0, slices, 10, 10, 1, new bool[10, 10, 1], null };
            clump = grow.Invoke(null, args);
            Assert.Equal(16, clump.GetType().GetProperty("NumVoxels").GetValue(clump));
            Assert.False((bool)args[8]);
        }

        [Fact]
        public void BlobFindingFindsAKnownBlobsCentre()
        {
            // a bright disk of radius 6 centred on (40, 22)
            Image2D image = new Image2D(64, 64);
            for (int x = 0; x < 64; x++)
                for (int y = 0; y < 64; y++)
                    image[x, y] = (ushort)((x - 40) * (x - 40) + (y - 22) * (y - 22) <= 36 ? 1000 : 0);
            List<BlobDetector.Blob> blobs;
            BlobDetector.FindBlobs(image, 8, 24, true, 2, 1, 3, out blobs);
            Assert.NotEmpty(blobs);
            Assert.InRange(blobs[0].center.X, 38, 42);
            Assert.InRange(blobs[0].center.Y, 20, 24);
            Assert.InRange(blobs[0].radius, 3, 12);
            // looking for dark blobs finds none there
            BlobDetector.FindBlobs(image, 8, 24, false, 2, 1, 3, out blobs);
            Assert.DoesNotContain(blobs, b => Math.Abs(b.center.X - 40) < 3 && Math.Abs(b.center.Y - 22) < 3);

            // a bright ball of radius 5 centred on (12, 18, 14) in a volume
            Image3D volume = new Image3D(28, 32, 28);
            for (int z = 0; z < 28; z++)
                for (int y = 0; y < 32; y++)
                    for (int x = 0; x < 28; x++)
                        volume.Data[z, y, x] = (ushort)((x - 12) * (x - 12) + (y - 18) * (y - 18) + (z - 14) * (z - 14) <= 25 ? 1000 : 0);
            List<BlobDetector3D.Blob> balls;
            BlobDetector3D.FindBlobs(volume, 6, 16, true, 0, out balls);
            Assert.NotEmpty(balls);
            Assert.InRange(balls[0].center.X, 10, 14);
            Assert.InRange(balls[0].center.Y, 16, 20);
            Assert.InRange(balls[0].center.Z, 12, 16);
        }
    }
}
