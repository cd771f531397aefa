/*
 * Smooths an Image2D by explicit, iterative nonlinear diffusion. Each pass takes the differences
 * between every pixel and its four axis neighbours, weights them by the diffusivity chosen from
 * the Diffusivity enum, and adds lambda times their sum back to the pixel. Run copies the image
 * into a double-valued DataMatrix and repeats the pass in place, reusing one shared set of delta
 * and flux matrices. It then rescales the result to the 16-bit range. DeltaImages and ComputeK are
 * separate helpers that measure neighbour differences on the input image.
 */
using System;
namespace Lornevia.Segmentation.Framework.ImageProcessing
{
	/// <summary>
	/// Impliments anisotropic diffusion using two diffusivities:
	/// E(||\nablaI||) = 1 / ( 1 +  (||\nablaI||/k)^2 )
	///   
	/// Reference: "Scale-space and edge detection using anisotropic diffusion",
	/// P. Perona and J. Malik, IEEE PAMI, vol. 12, no. 7, pp. 629-639, July 1990.
	/// 
	/// E(\nablaI) = exp( -(\nablaI/k)^2 )
	/// 
	/// Reference: "Digital Image Processing", R.C. Gonzalez and R.E. Woods, Addison-Wesley Pub Co., 1993.
	/// </summary>
	public class AnisotropicDiffusion
	{
		/// <summary>
		/// Each value selects a flux function of a neighbour difference d: HighLowContrast uses d *
		/// exp(-(|d|/k)^2), WideSmallerRegions d / (1 + (|d|/k)^2), Biweight Tukey's biweight, and
		/// Default d * exp(-|d|/k).
		/// </summary>
		public enum Diffusivity
		{
			HighLowContrast,
			WideSmallerRegions,
			Biweight,
			HighLowContrastTwo,
			Default
		};

		/// <summary>
		/// The private constructor prevents instances; all work goes through the static methods.
		/// </summary>
		private AnisotropicDiffusion()
		{
		}

		public static Image2D Run(Image2D inImage, double k, int numOfIterations)
		{
			// A step of 0.25 is the usual stability bound for four-neighbour explicit diffusion.
			double lambda = .25;
			return Run(inImage, k, numOfIterations, lambda, AnisotropicDiffusion.Diffusivity.Default);
		}
		/// <summary>
		/// With numOfIterations 0 the loop is skipped and the result is only the input rescaled to
		/// 0..65534.
		/// </summary>
		public static Image2D Run(Image2D inImage, double k, int numOfIterations, double lambda, Diffusivity diffusivity)
		{
			DataMatrix image = ToDataMatrix(inImage);
			// The six work matrices are allocated once and reused by every pass, because each pass
			// resets them first.
			DataMatrices data = new DataMatrices(inImage.Width, inImage.Height);
			for (int i = 0; i < numOfIterations; i++)
			{
				// image is updated in place on every pass, so each iteration starts from the
				// previous result.
				RunAnisotropicDiffusion(inImage, image, data, k, lambda, diffusivity);
			}

			// The output range follows the diffused values' own minimum and maximum, so absolute
			// grey levels of the input are not preserved.
			Image2D returnImage = ToImage2D(image);
			return returnImage;
		}

		/// <summary>
		/// deltaImages[0] holds the absolute difference to the pixel at x - 1 and deltaImages[1] to
		/// the pixel at y - 1; the absolute difference of two ushorts always fits in a ushort.
		/// </summary>
		public static void DeltaImages(Image2D inImage, out Image2D[] deltaImages)
		{
			Image2D columnImage = new Image2D(inImage.Width, inImage.Height);
			Image2D rowImage = new Image2D(inImage.Width, inImage.Height);

			for (int col = 0; col < inImage.Width; col++)
			{
				for (int row = 0; row < inImage.Height; row++)
				{
					if (col != 0)
					{
						// Column 0 and row 0 have no earlier neighbour and stay 0.
						columnImage[col, row] = (ushort)Math.Abs(inImage[col-1,row] - inImage[col,row]);
					}

					if (row != 0)
					{
						rowImage[col,row] = (ushort)Math.Abs(inImage[col,row-1] - inImage[col,row]);
					}
				}
			}

			deltaImages = new Image2D[2];
			deltaImages[0] = columnImage;
			deltaImages[1] = rowImage;
		}

		public static float ComputeK(Image2D inImage)
		{
			Image2D[] deltaImages = null;
			DeltaImages(inImage, out deltaImages);

			// Each table counts how often grey value i occurs together with neighbour difference
			// j, so its size is (largest grey value + 1) times (largest difference + 1) and grows
			// with the image's value range.
			int[,] grayLevelColCount = new int[inImage.Max + 1, deltaImages[0].Max + 1];
			int[,] grayLevelRowCount = new int[inImage.Max + 1, deltaImages[1].Max + 1];

			for (int i = 0; i < grayLevelColCount.GetLength(0); i++)
			{
				for (int j = 0; j < grayLevelColCount.GetLength(1); j++)
				{
					grayLevelColCount[i,j] = 0;
				}
			}

			for (int i = 0; i < grayLevelRowCount.GetLength(0); i++)
			{
				for (int j = 0; j < grayLevelRowCount.GetLength(1); j++)
				{
					grayLevelRowCount[i,j] = 0;
				}
			}

			for (int col = 0; col < inImage.Width; col++)
			{
				for (int row = 0; row < inImage.Height; row++)
				{
					grayLevelColCount[inImage[col,row], deltaImages[0][col,row]]++;
					grayLevelRowCount[inImage[col,row], deltaImages[1][col,row]]++;
				}
			}

			double kCol = 0; // the k of the column's delta image
			double kRow = 0; // the k of the row's delta image

			// For each pair seen at least once, j / count is formed and the largest is kept; for
			// example, difference 40 seen twice gives 20, so rare large differences dominate.
			for (int i = 0; i < grayLevelColCount.GetLength(0); i++)
			{
				for (int j = 0; j < grayLevelColCount.GetLength(1); j++)
				{
					if (grayLevelColCount[i,j] != 0)
					{
						double temp = (double)j / (double)grayLevelColCount[i,j];
						kCol = Math.Max(temp, kCol);
					}
				}
			}

			for (int i = 0; i < grayLevelRowCount.GetLength(0); i++)
			{
				for (int j = 0; j < grayLevelRowCount.GetLength(1); j++)
				{
					if (grayLevelRowCount[i,j] != 0)
					{
						double temp = (double)j / (double)grayLevelRowCount[i,j];
						kRow = Math.Max(temp, kRow);
					}
				}
			}

			// kCol and kRow are computed, but a constant 1 is always returned.
			return 1.0f;
		}
		#region Private methods
		/// <summary>
		/// Performs one run through each pixel in the matrix.
		/// </summary>
		/// <param name="image"> The image. </param>
		private static void RunAnisotropicDiffusion(Image2D inImage, 
            DataMatrix image, DataMatrices data,
			double k, double lambda, Diffusivity diffusivity)
		{
			// Flux matrices are zeroed each pass, so border entries that are never written add
			// nothing.
			data.Reset(0);
			// The locals alias the matrices held in data, so writes through them land in the same
			// storage that the diffusion methods read.
			DataMatrix deltaN = data.deltaN;
			DataMatrix deltaE = data.deltaE;
			DataMatrix fluxN = data.fluxN;
			DataMatrix fluxE = data.fluxE;
			DataMatrix fluxS = data.fluxS;
			DataMatrix fluxW = data.fluxW;

			for (int x = 0; x < image.XDim; x++)
			{
				for (int y = 0; y < image.YDim; y++)
				{
					// The pixel at x = 0 gets no North delta and the pixel at y = 0 no East delta;
					// those entries keep the 0 from Reset, which yields no flux across the image
					// border.
					if (x != 0)
					{
						// Differences are taken against the earlier neighbour on each axis. The
						// South and West fluxes reuse the next pixel's North and East delta with
						// its sign flipped.
						deltaN[x,y] = image[x - 1,y] - image[x,y];
					}

					if (y != 0)
					{
						deltaE[x,y] = image[x,y - 1] - image[x,y];
					}
				}
			}

			// Values not listed in the enum fall through to Default.
			switch (diffusivity)
			{
				default:
				case Diffusivity.Default:
					ComputeDiffusion_Default(image, data, k);
					break;
				case Diffusivity.HighLowContrast:
					ComputeDiffusion_HighLowContrast(image, data, k);
					break;
				case Diffusivity.WideSmallerRegions:
					ComputeDiffusion_WideSmallerRegions(image, data, k);
					break;
				case Diffusivity.Biweight:
					ComputeDiffusion_Biweight(image, data, k, lambda);
					break;
				case Diffusivity.HighLowContrastTwo:
					ComputeDiffusion_HighLowContrastTwo(image, data, k);
					break;
			}

			// Every flux is a weighted neighbour-minus-pixel difference, so the update pulls a
			// pixel toward its neighbours. For example, with lambda 0.25, pixel 100 and one
			// neighbour 104 at full weight, the pixel becomes 101. All fluxes come from the old
			// values before this loop writes, so the update order does not matter.
			for (int x = 0; x < image.XDim; x++)
			{
				for (int y = 0; y < image.YDim; y++)
				{
					image[x,y] = image[x,y] + lambda * (fluxN[x,y] + fluxS[x,y] + fluxE[x,y] + fluxW[x,y]);
				}
			}
		}

		private static void ComputeDiffusion_HighLowContrast(DataMatrix image, DataMatrices data, double k)
		{
			DataMatrix deltaN = data.deltaN;
			DataMatrix deltaE = data.deltaE;
			DataMatrix fluxN = data.fluxN;
			DataMatrix fluxE = data.fluxE;
			DataMatrix fluxS = data.fluxS;
			DataMatrix fluxW = data.fluxW;
			for (int x = 0; x < image.XDim; x++)
			{
				for (int y = 0; y < image.YDim; y++)
				{
					// The weight here falls off faster than the Default weight for large
					// differences: with k 10, a difference of 20 keeps exp(-4), about 0.018 of
					// itself.
					fluxN[x,y] = deltaN[x,y] * Math.Exp(-(Math.Pow((1.0 / k) * Math.Abs(deltaN[x,y]), 2)));
					fluxE[x,y] = deltaE[x,y] * Math.Exp(-(Math.Pow((1.0 / k) * Math.Abs(deltaE[x,y]), 2)));

					if (x != (image.XDim - 1))
					{
						// Reads the delta stored at the next x, negated, which equals image[x+1,
						// y] minus image[x, y]; the last column has no next pixel and keeps 0.
						fluxS[x,y] = -deltaN[x+1,y] * Math.Exp(-(Math.Pow((1.0 / k) * Math.Abs(deltaN[x+1,y]), 2)));
					}

					if (y != (image.YDim - 1))
					{
						fluxW[x,y] = -deltaE[x,y+1] * Math.Exp(-(Math.Pow((1.0 / k) * Math.Abs(deltaE[x,y+1]), 2)));
					}
				}
			}
		}

		private static void ComputeDiffusion_WideSmallerRegions(DataMatrix image, DataMatrices data, double k)
		{
			DataMatrix deltaN = data.deltaN;
			DataMatrix deltaE = data.deltaE;
			DataMatrix fluxN = data.fluxN;
			DataMatrix fluxE = data.fluxE;
			DataMatrix fluxS = data.fluxS;
			DataMatrix fluxW = data.fluxW;
			for (int x = 0; x < image.XDim; x++)
			{
				for (int y = 0; y < image.YDim; y++)
				{
					// These entries hold the diffusivity coefficient times delta, as the other
					// variants do.
					fluxN[x,y] = deltaN[x,y] * (1.0 / (1.0 + Math.Pow(Math.Abs(deltaN[x,y]) / k, 2)));
					// With k 10, a difference of 10 is halved and one of 30 keeps a tenth, so
					// large steps slow down rather than stop.
					fluxE[x,y] = deltaE[x,y] * (1.0 / (1.0 + Math.Pow(Math.Abs(deltaE[x,y]) / k, 2)));

					if (x != (image.XDim - 1))
					{
						fluxS[x,y] = -deltaN[x+1,y] * (1.0 / (1.0 + Math.Pow(Math.Abs(deltaN[x+1,y]) / k, 2)));
					}

					if (y != (image.YDim - 1))
					{
						fluxW[x,y] = -deltaE[x,y+1] * (1.0 / (1.0 + Math.Pow(Math.Abs(deltaE[x,y+1]) / k, 2)));
					}
				}
			}
		}

		private static void ComputeDiffusion_Biweight(DataMatrix image, DataMatrices data, double k, double lambda)
		{
			DataMatrix deltaN = data.deltaN;
			DataMatrix deltaE = data.deltaE;

			DataMatrix fluxN = data.fluxN;
			DataMatrix fluxE = data.fluxE;
			DataMatrix fluxS = data.fluxS;
			DataMatrix fluxW = data.fluxW;

			double minN = deltaN.Min();
			double minE = deltaE.Min();
			double maxN = deltaN.Max();
			double maxE = deltaE.Max();

			for (int x = 0; x < image.XDim; x++)
			{
				for (int y = 0; y < image.YDim; y++)
				{
					// Each flux comes from TukeyFlux alone; South and West take the negated
					// neighbouring delta, as in the other variants.
					fluxN[x,y] = TukeyFlux(deltaN[x,y], k);
					fluxE[x,y] = TukeyFlux(deltaE[x,y], k);

					if (x != (image.XDim - 1))
					{
						fluxS[x,y] = TukeyFlux(-deltaN[x+1,y], k);
					}

					if (y != (image.YDim - 1))
					{
						fluxW[x,y] = TukeyFlux(-deltaE[x,y+1], k);
					}
				}
			}
		}

		private static double TukeyFlux(double val, double k)
		{
			double val2 = Math.Abs(val);
			double result = 0;

			// Tukey's biweight is nonzero only for |val| <= k; larger gradients, treated as edges,
			// get no flux.
			if (val2 <= k)
			{
				// For example, k 4 and val 2 give diff 0.5, then 0.75, and a result of 0.5 * 2 *
				// 0.5625 = 0.5625; at |val| = k the result is exactly 0.
				double diff = val / k;
				diff = 1.0 - diff * diff;
				result = .5 * val * (diff * diff);
			}

			return result;
		}

		private static void ComputeDiffusion_HighLowContrastTwo(DataMatrix image, DataMatrices data, double k)
		{
			DataMatrix deltaN = data.deltaN;
			DataMatrix deltaE = data.deltaE;
			DataMatrix fluxN = data.fluxN;
			DataMatrix fluxE = data.fluxE;
			DataMatrix fluxS = data.fluxS;
			DataMatrix fluxW = data.fluxW;

			// Because k2 is 0, every exponent is 0 and each flux equals its delta.
			double k2 = 0;

			for (int x = 0; x < image.XDim; x++)
			{
				for (int y = 0; y < image.YDim; y++)
				{
					fluxN[x,y] = deltaN[x,y] * Math.Exp(-(k2 * k * k * deltaN[x,y] * deltaN[x,y]));
					fluxE[x,y] = deltaE[x,y] * Math.Exp(-(k2 * k * k * deltaE[x,y] * deltaE[x,y]));

					if (x != (image.XDim - 1))
					{
						fluxS[x,y] = -deltaN[x+1,y] * Math.Exp(-(k2 * k * k * (deltaN[x + 1, y] * deltaN[x + 1, y])));
					}

					if (y != (image.YDim - 1))
					{
						fluxW[x,y] = -deltaE[x,y+1] * Math.Exp(-(k2 * k * k * (deltaE[x, y + 1] * deltaE[x, y + 1])));
					}
				}
			}
		}

		/// <summary>
		/// All four fluxes are set; border entries without a neighbour stay at the zero from Reset.
		/// </summary>
		private static void ComputeDiffusion_Default(DataMatrix image, DataMatrices data, double k)
		{
			DataMatrix deltaN = data.deltaN;
			DataMatrix deltaE = data.deltaE;
			DataMatrix fluxN = data.fluxN;
			DataMatrix fluxE = data.fluxE;
			DataMatrix fluxS = data.fluxS;
			DataMatrix fluxW = data.fluxW;
			for (int x = 0; x < image.XDim; x++)
			{
				for (int y = 0; y < image.YDim; y++)
				{
					// For example, k 1 and a difference of 2 give a flux of 2 * exp(-2), about
					// 0.27.
					fluxN[x,y] = deltaN[x,y] * Math.Exp(-((1.0 / k) * Math.Abs(deltaN[x,y])));
					fluxE[x,y] = deltaE[x,y] * Math.Exp(-((1.0 / k) * Math.Abs(deltaE[x,y])));

					if (x != (image.XDim - 1))
					{
						fluxS[x,y] = -deltaN[x+1,y] * Math.Exp(-((1.0 / k) * Math.Abs(deltaN[x+1,y])));
					}

					if (y != (image.YDim - 1))
					{
						fluxW[x,y] = -deltaE[x,y+1] * Math.Exp(-((1.0 / k) * Math.Abs(deltaE[x,y+1])));
					}
				}
			}
		}
		#endregion
		#region Private helper methods
		internal static Image2D ToImage2D(DataMatrix image)
		{
			// Scaling works on a copy, so the working matrix passed in is left unchanged.
			DataMatrix copy = image.Clone();
			// The output is stretched to fill the range 0..65534 whatever the input range; a
			// constant image becomes all zeros.
			copy.UnitScale();
			Image2D returnImage = new Image2D(copy.XDim, copy.YDim);
			double upper = 65534;
			for (int y = 0; y < returnImage.Height; y++)
			{
				for (int x = 0; x < returnImage.Width; x++)
				{
					// The cast truncates: 60 in a matrix spanning 10 to 110 scales to 0.5 and
					// becomes 32767.
					returnImage[x,y] = (ushort)(copy[x,y] * upper);
				}
			}
			return returnImage;
		}

		internal static DataMatrix ToDataMatrix(Image2D image)
		{
			DataMatrix returnImage = new DataMatrix(image.Width, image.Height);
			for (int y = 0; y < image.Height; y++)
			{
				for (int x = 0; x < image.Width; x++)
				{
					// Values are held as doubles so the iterations can carry fractional and
					// negative intermediate results.
					returnImage[x,y] = image[x,y];
				}
			}

			return returnImage;
		}
		#endregion
		#region Data structures
		/// <summary>
		/// A dense double matrix indexed [x, y] and sized once in the constructor; XDim and YDim
		/// mirror the array's lengths.
		/// </summary>
		internal class DataMatrix
		{
			private int m_xDim;
			private int m_yDim;
			private double[,] m_data;
			public DataMatrix(int xdim, int ydim)
			{
				m_xDim = xdim;
				m_yDim = ydim;
				m_data = new double[xdim,ydim];
			}

			public DataMatrix(int xdim, int ydim, double val)
			{
				m_xDim = xdim;
				m_yDim = ydim;
				m_data = new double[xdim,ydim];
				Reset(val);
			}

			public void Reset(double val)
			{
				for (int i = 0; i < XDim; i++)
				{
					for (int j = 0; j < YDim; j++)
					{
						m_data[i,j] = val;
					}
				}
			}

			public DataMatrix Clone()
			{
				DataMatrix clone = new DataMatrix(this.XDim, this.YDim);
				for (int i = 0; i < XDim; i++)
				{
					for (int j = 0; j < YDim; j++)
					{
						clone[i,j] = this.m_data[i,j];
					}
				}
				return clone;
			}

	        public double this[int row, int col]
	        {
				get
				{
					return m_data[row,col];
				}
				set
				{
					m_data[row,col] = value;
				}
			}
				
		    public int XDim
		    {
		        get {return m_xDim;}
			}

		    public int YDim
		    {
		        get {return m_yDim;}
			}

			/// <summary>
			/// Starts from element [0, 0], so a matrix with no elements throws
			/// IndexOutOfRangeException.
			/// </summary>
			public double Max()
			{
				double max = m_data[0,0];
				for (int i = 0; i < XDim; i++)
				{
					for (int j = 0; j < YDim; j++)
					{
		                max = m_data[i,j] > max ? m_data[i,j] : max;
					}
				}
				return max;
			}

			public double Min()
			{
				double min = m_data[0,0];
				for (int i = 0; i < XDim; i++)
				{
					for (int j = 0; j < YDim; j++)
					{
						min = m_data[i,j] < min ? m_data[i,j] : min;
					}
				}
				return min;
			}

			/// <summary>
			/// For example, the values 10, 60 and 110 become 0, 0.5 and 1.
			/// </summary>
			public void UnitScale()
			{
				double Max = this.Max();
				double Min = this.Min();

				// When all values are equal, scaling would divide by zero, so the matrix is set to
				// 0.
				if (Max == Min)
				{
					Reset(0);
					return;
				}

				SubtractValue(Min);
				DivideValue(Max - Min);
			}

			public void DivideValue(double val)
			{
				// A zero divisor leaves the matrix unchanged instead of producing infinities.
				if(val != 0)
				{
				    double reciprocal = 1 / val;
					for (int i = 0; i < XDim; i++)
					{
						for (int j = 0; j < YDim; j++)
						{
							m_data[i,j] *= reciprocal;
						}
					}
				}
			}

			public void SubtractValue(double val)
			{
				for (int i = 0; i < XDim; i++)
				{
					for (int j = 0; j < YDim; j++)
					{
						m_data[i,j] -= val;
					}
				}
			}
		}

		/// <summary>
		/// Holds references to six DataMatrix objects, so a copy of this struct, such as the one
		/// passed by value into RunAnisotropicDiffusion, still works on the same matrices.
		/// </summary>
		private struct DataMatrices
		{
			public DataMatrix deltaN;
			public DataMatrix deltaE;
			public DataMatrix fluxN;
			public DataMatrix fluxE;
			public DataMatrix fluxS;
			public DataMatrix fluxW;

			public DataMatrices(int xdim, int ydim)
			{
				deltaN = new DataMatrix(xdim, ydim, 0);
				deltaE = new DataMatrix(xdim, ydim, 0);
				fluxN = new DataMatrix(xdim, ydim, 0);
				fluxE = new DataMatrix(xdim, ydim, 0);
				fluxS = new DataMatrix(xdim, ydim, 0);
				fluxW = new DataMatrix(xdim, ydim, 0);
			}

			/// <summary>
			/// The int argument converts to double for each DataMatrix.Reset call, and all six
			/// matrices are cleared together.
			/// </summary>
			public void Reset(int val)
			{
				deltaN.Reset(val);
				deltaE.Reset(val);
				fluxN.Reset(val);
				fluxE.Reset(val);
				fluxS.Reset(val);
				fluxW.Reset(val);
			}
		}
		#endregion
	}
}
