namespace lornevia.toolkit.utility
{
	public sealed partial class Matrix
	{
		/// Identity - constructor.
		public Matrix()
		{
			matrix = setIdentityMatrix();
		}
		/// Copies the rows of the given array.
		public Matrix(double[][] m)
		{
			matrix = new double[m.Length][];
			for (int i = 0; i < m.Length; i++)
				matrix[i] = (double[]) m[i].Clone();
		}
		/// Returns a new 3x3 identity array.
		private static double[][] setIdentityMatrix()
		{
			double[][] m = new double[][] { new double[3], new double[3], new double[3] };
			m[0][0] = m[1][1] = m[2][2] = 1.0;
			return m;
		}
		/// Transposes, dividing every element by the factor.
		private static double[][] transpose(double[][] m, double factor)
		{
			double[][] t = new double[m[0].Length][];
			for (int i = 0; i < t.Length; i++)
			{
				t[i] = new double[m.Length];
				for (int j = 0; j < m.Length; j++)
					t[i][j] = m[j][i] / factor;
			}
			return t;
		}
		/// Matrix product a x b.
		private static double[][] multiplyMatrix(double[][] a, double[][] b)
		{
			double[][] p = new double[a.Length][];
			for (int i = 0; i < a.Length; i++)
			{
				p[i] = new double[b[0].Length];
				for (int j = 0; j < b[0].Length; j++)
				{
					double sum = 0.0;
					for (int k = 0; k < b.Length; k++)
						sum += a[i][k] * b[k][j];
					p[i][j] = sum;
				}
			}
			return p;
		}
		/// General inverse (by the adjugate); a singular matrix is refused.
		public static Matrix inverse(Matrix mtx)
		{
			double[][] m = mtx.matrix;
			double[][] r = new double[][] { new double[3], new double[3], new double[3] };
			r[0][0] = m[1][1] * m[2][2] - m[1][2] * m[2][1];
			r[0][1] = m[0][2] * m[2][1] - m[0][1] * m[2][2];
			r[0][2] = m[0][1] * m[1][2] - m[0][2] * m[1][1];
			r[1][0] = m[1][2] * m[2][0] - m[1][0] * m[2][2];
			r[1][1] = m[0][0] * m[2][2] - m[0][2] * m[2][0];
			r[1][2] = m[0][2] * m[1][0] - m[0][0] * m[1][2];
			r[2][0] = m[1][0] * m[2][1] - m[1][1] * m[2][0];
			r[2][1] = m[0][1] * m[2][0] - m[0][0] * m[2][1];
			r[2][2] = m[0][0] * m[1][1] - m[0][1] * m[1][0];
			double det = m[0][0] * r[0][0] + m[0][1] * r[1][0] + m[0][2] * r[2][0];
			if (Matrix.equalsZero(det))
				throw new java.lang.IllegalArgumentException("singular matrix");
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					r[i][j] /= det;
			return new Matrix(r);
		}
		/// Rotation by angles in degrees about x, then y, then z:
		/// Rz(az) Ry(ay) Rx(ax), the form decompose reads back; or its inverse.
		private double[][] composeDegrees(int mode, double ax, double ay, double az)
		{
			double sx = System.Math.Sin(toRadians(ax)), cx = System.Math.Cos(toRadians(ax));
			double sy = System.Math.Sin(toRadians(ay)), cy = System.Math.Cos(toRadians(ay));
			double sz = System.Math.Sin(toRadians(az)), cz = System.Math.Cos(toRadians(az));
			double[][] m = new double[][]
			{
				new double[] { cz * cy, cz * sy * sx - sz * cx, cz * sy * cx + sz * sx },
				new double[] { sz * cy, sz * sy * sx + cz * cx, sz * sy * cx - cz * sx },
				new double[] { - sy, cy * sx, cy * cx }
			};
			return mode == Matrix.TX3_INVERSE ? transpose(m, 1) : m;
		}
		/// Rotation by an angle in degrees about a unit axis (right-handed).
		private double[][] composeAxis(Vector axis, double angle)
		{
			double s = System.Math.Sin(toRadians(angle)), c = System.Math.Cos(toRadians(angle)), t = 1.0 - c;
			double x = axis.x(), y = axis.y(), z = axis.z();
			return new double[][]
			{
				new double[] { c + x * x * t, x * y * t - z * s, x * z * t + y * s },
				new double[] { y * x * t + z * s, c + y * y * t, y * z * t - x * s },
				new double[] { z * x * t - y * s, z * y * t + x * s, c + z * z * t }
			};
		}
		/// The basis x, y, z as the columns of the matrix; or, inverse, as its rows.
		private double[][] composeBasis(int mode, Vector x, Vector y, Vector z)
		{
			double[][] m = new double[][]
			{
				new double[] { x.x(), x.y(), x.z() },
				new double[] { y.x(), y.y(), y.z() },
				new double[] { z.x(), z.y(), z.z() }
			};
			return mode == Matrix.TX3_INVERSE ? m : transpose(m, 1);
		}
	}
}
