/*
 * Grayscale erosion and dilation with a square (2r+1)×(2r+1) window, done as two separable 1-D
 * passes: min or max along y into pTempImg, then along x into pOutImg. Pixel (x,y) sits at
 * x*height + y, so y is the contiguous axis. Window positions outside the image reflect about the
 * edge without repeating it. The reflection is applied only once, so the radius must stay below
 * both width and height for indices to remain inside the buffers, each of which must hold
 * width*height values.
 */
namespace Lornevia.Segmentation.Framework.ImageProcessing
{
	public class GrayMorph
	{
		static unsafe void Erode(ushort* pInImg, ushort* pOutImg, ushort* pTempImg, int width, int height, int i_radius)
		{
			int w2 = 2*width;
			int h2 = 2*height;
			int r = i_radius;
			int n = 2*r+1;

			// erode rows
			for (int x=0; x< width; x++)
			{
				int xw = x*height;
				for (int y = 0; y < height; y++)
				{
					// MaxValue is the identity for the minimum, so each sample can only lower or
					// keep it; dilation starts from 0 for the same reason.
					ushort v = ushort.MaxValue;
					int by = y-r;
					for(int i=0; i<n; i++)
					{
						int j = by+i;
						if(j<0)		  j = -j;
						// Reflection example with height 5: j=−2 reads index 2, and j=5 reads
						// 10−5−2=3.
						if(j>=height) j = h2 - j - 2;
						var x1 = pInImg[j + xw];
						if(x1<v)
							v = x1;
					}
					pTempImg[xw + y] = v;								
				}
				
			}
			
			// erode colums
			for (int x = 0; x < width; x++)
			{
				int xw = x*height;
				for (int y = 0; y < height; y++)
				{
					ushort v = ushort.MaxValue;
					int bx = x-r;
					for(int i=0; i<n; i++)
					{
						int j = bx+i;
						if(j<0)		 j =  -j;
						if(j>=width) j = w2 - j - 2;
						var x1 = pTempImg[y + j*height];
						if(x1<v) 
							v = x1;
					}
					pOutImg[y + xw] = v;
				}
			}
		}
		
		static unsafe void Dilate(ushort* pInImg, ushort* pOutImg, ushort* pTempImg, int width, int height, int i_radius)
		{
			int w2 = 2*width;
			int h2 = 2*height;
			int r = i_radius;
			int n = 2*r+1;

			// dilate rows
			for (int x=0; x< width; x++)
			{
				int xw = x*height;
				for (int y = 0; y < height; y++)
				{
					ushort v = 0;
					int by = y-r;
					for(int i=0; i<n; i++)
					{
						int j = by+i;
						if(j<0)		  j = -j;
						if(j>=height) j = h2 - j - 2;
						var x1 = pInImg[j + xw];
						if(x1>v) v = x1;
					}
					pTempImg[xw + y] = v;								
				}
				
			}
			
			// dilate colums
			for (int x = 0; x < width; x++)
			{
				int xw = x*height;
				for (int y = 0; y < height; y++)
				{
					ushort v = 0;
					int bx = x-r;
					for(int i=0; i<n; i++)
					{
						int j = bx+i;
						if(j<0)		 j =  -j;
						if(j>=width) j = w2 - j - 2;
						var x1 = pTempImg[y + j*height];
						if(x1>v) v = x1;
					}
					pOutImg[y + xw] = v;
				}
			}
		}
	}
}
