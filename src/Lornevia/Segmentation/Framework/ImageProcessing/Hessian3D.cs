/*
 * Holds the six second-derivative volumes of a 3-D image, all indexed [z,y,x]. It assembles them
 * into a symmetric 3×3 Hessian in x, y, z order, or passes them to MathUtils.Eigenvalues3x3 as the
 * diagonal followed by the xy, xz and yz terms.
 */
namespace Lornevia.Segmentation.Framework.ImageProcessing
{
	public class Hessian3D
	{

		public float[,,] Hxx, Hyy, Hzz; // 2nd derivatives
		public float[,,] Hxy, Hyz, Hxz; // mixed derivatives
		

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
		
		private int m_depth;
		public int Depth
		{
			get{return m_depth;}
		}
		
		private int m_scale;


		public double[,] this[int z, int y, int x]
		{
			get
			{
				double[,] hess = new double[3,3];
				hess[0,0] = Hxx[z,y,x];
				hess[1,1] = Hyy[z,y,x];
				hess[2,2] = Hzz[z,y,x];
				hess[0,1] = hess[1,0] = Hxy[z,y,x];
				hess[1,2] = hess[2,1] = Hyz[z,y,x];
				hess[2,0] = hess[0,2] = Hxz[z,y,x];
				return hess;
			}
		}

		public double[] Eigenvalues(int z, int y, int x)
		{
			return MathUtils.Eigenvalues3x3(Hxx[z,y,x], Hyy[z,y,x], Hzz[z,y,x],
			                                Hxy[z,y,x], Hxz[z,y,x], Hyz[z,y,x]);
		}
	}
}
