/*
 * Computes horizontal and vertical image gradients by finite differences, from either an Image2D
 * or a plain int[,] grid indexed [x,y]. Interior pixels use the central difference f(x+1)−f(x−1).
 * The two border pixels use a one-sided difference, doubled so it stays on the same two-pixel
 * scale. The overloads that take a scale pass the raw gradient to GaussianFilter.Run with that
 * scale.
 */
namespace Lornevia.Segmentation.Framework.ImageProcessing
{
	public class Derivatives
	{
		public static int[,] GradX(Image2D i_img)
		{
			var grad = new int[i_img.Width,i_img.Height];
			for(int y=0; y<i_img.Height; y++)
			{
				// Example: a row 3, 5, 9 gives 6 in the middle, 2·(5−3)=4 at the left edge and
				// 2·(9−5)=8 at the right edge. The edge lines read indices 1 and Width−2, so the
				// image needs at least two columns.
				for(int x=1; x<i_img.Width-1; x++)
					grad[x,y] = i_img[x+1,y] - i_img[x-1,y];
				grad[0,   y] = 2*(i_img[1           ,y] - i_img[0       ,y]);
				grad[i_img.Width-1,y] = 2*(i_img[i_img.Width-1,y] - i_img[i_img.Width-2,y]);
			}
			return grad;
		}
		
		public static int[,] GradX(Image2D i_img, double i_scale)
		{
			var grad = GradX(i_img);
			var gauss = GaussianFilter.Run(grad, i_scale);
			return gauss;
		}
		
		public static int[,] GradY(Image2D i_img)
		{
			var grad = new int[i_img.Width,i_img.Height];
			for(int x=0; x<i_img.Width; x++)
			{
				// Same scheme along y; the border rows at 0 and Height−1 need at least two rows.
				for(int y=1; y<i_img.Height-1; y++)
					grad[x,y] = i_img[x,y+1] - i_img[x,y-1];
				grad[x,0   ] = 2*(i_img[x,1            ] - i_img[x,0       ]);
				grad[x,i_img.Height-1] = 2*(i_img[x,i_img.Height-1] - i_img[x,i_img.Height-2]);
			}
			return grad;
		}
		
		public static int[,] GradY(Image2D i_img, double i_scale)
		{
			var grad = GradY(i_img);
			var gauss = GaussianFilter.Run(grad, i_scale);
			return gauss;
		}
		
		
		public static int[,] GradX(int[,] i_img)
		{
			// Dimension 0 is taken as x and dimension 1 as y, matching the Image2D overloads.
			var grad = new int[i_img.GetLength(0),i_img.GetLength(1)];
			for(int y=0; y<i_img.GetLength(1); y++)
			{
				for(int x=1; x<i_img.GetLength(0)-1; x++)
					grad[x,y] = i_img[x+1,y] - i_img[x-1,y];
				grad[0,   y] = 2*(i_img[1           ,y] - i_img[0       ,y]);
				grad[i_img.GetLength(0)-1,y] = 2*(i_img[i_img.GetLength(0)-1,y] - i_img[i_img.GetLength(0)-2,y]);
			}
			return grad;
		}
		
		public static int[,] GradX(int[,] i_img, double i_scale)
		{
			var grad = GradX(i_img);
			var gauss = GaussianFilter.Run(grad, i_scale);
			return gauss;
		}
		
		public static int[,] GradY(int[,] i_img)
		{
			var grad = new int[i_img.GetLength(0),i_img.GetLength(1)];
			for(int x=0; x<i_img.GetLength(0); x++)
			{
				for(int y=1; y<i_img.GetLength(1)-1; y++)
					grad[x,y] = i_img[x,y+1] - i_img[x,y-1];
				grad[x,0   ] = 2*(i_img[x,1            ] - i_img[x,0       ]);
				grad[x,i_img.GetLength(1)-1] = 2*(i_img[x,i_img.GetLength(1)-1] - i_img[x,i_img.GetLength(1)-2]);
			}
			return grad;
		}
		
		public static int[,] GradY(int[,] i_img, double i_scale)
		{
			var grad = GradY(i_img);
			var gauss = GaussianFilter.Run(grad, i_scale);
			return gauss;
		}
	}
}
