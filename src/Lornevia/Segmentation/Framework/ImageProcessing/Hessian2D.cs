/*
 * Estimates second derivatives of an Image2D at a fixed pixel step s using central differences. It
 * exposes per-pixel Hessian matrices, their eigenvalues and the trace. The constructor fills Hxx,
 * Hyy and Hxy once, and the other members only read them.
 */
namespace Lornevia.Segmentation.Framework.ImageProcessing
{
	public class Hessian2D
	{
		public float[,] Hxx, Hyy;	// 2nd derivatives
		public float[,] Hxy;		// mixed derivatives

		private int m_width;
		public int Width
		{
			get{return m_width;}
		}
		
		private int m_height;
		public int Height
		{
			get{return m_height;}
		}
		
		private int m_scale;

		#region Constructors

		public Hessian2D(Image2D inImg, int scale)
		{
			m_width  = inImg.Width;
			m_height = inImg.Height;
			m_scale  = scale;

			Hxx = new float[m_width,m_height];
			Hyy = new float[m_width,m_height];
			Hxy = new float[m_width,m_height];

			int s = scale;
			var data = inImg.Data;

			// A border s pixels wide is skipped and stays 0. Values are not divided by s², so they
			// grow with the step.
			for(int y=s; y<m_height-s; y++)
			{
				for(int x=s;  x<m_width-s; x++)
				{
					var o = -2*data[x,y];
					Hxx[x,y] = (o +    data[x+s,y] +    data[x-s,y]);
					Hyy[x,y] = (o +    data[x,y+s] +    data[x,y-s]);
					Hxy[x,y] = 0.25f*(data[x+s,y+s] + data[x-s,y-s] - data[x-s,y+s] - data[x+s,y-s]);
				}
			}
		}

		#endregion

		#region Methods

		public float[,] Trace()
		{
			float[,] l = new float[m_width,m_height];
			for(int y=0; y<m_height; y++)
			{
				for(int x=0; x<m_width; x++)
				{
					l[x,y] = Hxx[x,y] + Hyy[x,y];
				}
			}
			return l;
		}

		public double[,] this[int x, int y]
		{
			get
			{
				double[,] hess = new double[2,2];
				hess[0,0] = Hxx[x,y];
				hess[1,1] = Hyy[x,y];
				hess[0,1] = hess[1,0] = Hxy[x,y];
				return hess;
			}
		}

		public double[] Eigenvalues(int x, int y)
		{
			var dxx = (double)Hxx[x,y];
			var dyy = (double)Hyy[x,y];
			var dxy = (double)Hxy[x,y];
			var a  = dyy + dxx;
			var b  = dyy - dxx;
			var dt = System.Math.Sqrt(b*b + 4*dxy*dxy);

			double[] l = new double[2];
			// Closed form for a symmetric 2×2 matrix, with l[0] ≤ l[1]. For example, Hxx=1, Hyy=3,
			// Hxy=0 gives a=4 and dt=2, so the eigenvalues are 1 and 3.
			l[0] = 0.5*(a - dt);
			l[1] = 0.5*(a + dt);
			return l;
		}
		
	}
#endregion
}
