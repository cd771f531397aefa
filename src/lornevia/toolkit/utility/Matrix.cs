namespace lornevia.toolkit.utility
{
	using System;
	using java.lang;
	using System = global::System;
	using lornevia.toolkit;
	/// Matrix 3D for Frame meaning.<br>
	/// Contents:<br>
	/// 
	///     - implementation of Matrix operations<br>
	///     - Matrix composition by Rotation angles and Rotation axis
	///         methods: void composeAxis, composeDegrees.<br>
	/// 
	/// <p> Transformation matrix notation
    /// [x']   [m00 m01 m02 m03] [x]
    /// [y'] = [m10 m11 m12 m13] [y]
    /// [z']   [m20 m21 m22 m23] [z]
    /// [1 ]   [m30 m31 m32 m33] [1]
	public sealed partial class Matrix
	{
		/// Access to implementation.   
		public double[][] matrix;
		/// <summary>
		/// Modes for composing and decomposing: the matrix as it is, or its inverse.
		/// </summary>
		private const int TX3_DEFAULT = 0;
		private const int TX3_INVERSE = 1;
		/// <summary>
		/// Shared tolerance for the singularity test, the orthogonality checks and the length
		/// checks.
		/// </summary>
		private const double TX3_EPSILON = 1.0e-6;
		// constructor
		public Matrix(double ax, double ay, double az)
		{
			matrix = composeDegrees(Matrix.TX3_DEFAULT, ax, ay, az);
		}
		public Matrix(Vector axis, double angle)
		{
			// The axis is normalized in place, so the caller's vector is changed.
			axis.normalize();
			matrix = composeAxis(axis, angle);
		}
		///
		/// Basis Composition - constructor.
		/// (implementation method to compose the Implementation
		/// Matrix from x, y, while z is computed by cross-product
		///
		/// NOTE: x and y must be orthogonal, else exception will
		///       be thrown.
		///
		public Matrix(Vector x, Vector y)
		{
			matrix = composeBasis(x, y);
		}
		// @ see Cloneable
		public System.Object MemberwiseClone()
		{
			return new Matrix(this.matrix);
		}
		/// @see Object#equals(Object)
		public override bool Equals(System.Object b)
		{
            // Only rows that exist in this matrix are compared; an object that is not a Matrix
            // makes the cast throw.
            double[][] matrix2 = ((Matrix) b).matrix;
            for (int i = 0; i < this.matrix.Length; i++)
            {
                Vector v1 = new Vector(this.matrix[i]);
                Vector v2 = new Vector(matrix2[i]);
                if (!v1.equals(v2))
                    return false;
            }
            return true;
		}
		/// Packs the 3x3 part, row by row, into the message.
		public void  pack(WriteBuffer message)
		{
			message.putDouble(this.matrix[0][0]);
			message.putDouble(this.matrix[0][1]);
			message.putDouble(this.matrix[0][2]);
			message.putDouble(this.matrix[1][0]);
			message.putDouble(this.matrix[1][1]);
			message.putDouble(this.matrix[1][2]);
			message.putDouble(this.matrix[2][0]);
			message.putDouble(this.matrix[2][1]);
			message.putDouble(this.matrix[2][2]);
		}
		public static double[][] toArray(Matrix mtx)
		{
			// The internal array is returned without copying, so changes to it alter the matrix.
			return (mtx.matrix);
		}
		public double get(int i, int j)
		{
			if (i < 0 || i >= matrix.Length || j < 0 || j >= matrix[0].Length)
				throw new IndexOutOfBoundsException();
			return matrix[i][j];
		}
		public void  set(int i, int j, double value)
		{
			if (i < 0 || i >= matrix.Length || j < 0 || j >= matrix[0].Length)
				throw new IndexOutOfBoundsException();
			matrix[i][j] = value;
		}
		public Vector row(int i)
		{
			if (i < 0 || i >= matrix.Length)
				throw new IndexOutOfBoundsException();
			return new Vector(matrix[i][0], matrix[i][1], matrix[i][2]);
		}
		public Vector column(int j)
		{
			// A fresh vector is used so the caller receives a copy of the column, not a view of
			// it.
			return column(j, new Vector(Vector.Zero));
		}
		public Vector column(int j, Vector v)
		{
			if (j < 0 || j >= matrix[0].Length)
				throw new IndexOutOfBoundsException();
			v.set(matrix[0][j], matrix[1][j], matrix[2][j]);
			return v;
		}
		/// Two-dimensional decomposition.
		public void  decompose(Vector x, Vector y)
		{
			x.set(row(0));
			y.set(row(1));
		}
		/// Decomposes the matrix's rows into three axes vectors - faster than
		/// querying each row of the matrix.      
		public void  decompose(Vector x, Vector y, Vector z)
		{
			x.set(row(0));
			y.set(row(1));
			z.set(row(2));
		}
		/// Rotation => Angles are returned in {@code angles} parameter.
		public void  decompose(Angles angles)
		{
			decomposeDegrees(Matrix.TX3_DEFAULT, matrix, angles);
		}
		// transformations ********
		/// Returns corresponding identity matrix.
		public static Matrix identity()
		{
			return new Matrix(Matrix.setIdentityMatrix());
		}
		/// Transpose Matrix.      
		public Matrix transpose()
		{
			return new Matrix(transpose(this.matrix, 1));
		}
		/// Inverse of the rotation matrix.
		public Matrix invert()
		{
			return new Matrix(invertM3(this.matrix));
		}
		/// Instance form of the static inverse.
		public Matrix inverse()
		{
			return Matrix.inverse(this);
		}
		/// Matrix Multiplication operation.
		public static Matrix multiply(Matrix a, Matrix b)
		{
			return new Matrix(multiplyMatrix(a.matrix, b.matrix));
		}
		// internal services
		/// Basis Composition - implements composition from x, y, z orthonormal basis.
		private double[][] composeBasis(Vector x, Vector y)
		{
			// checking prerequisites
			if (!Matrix.equalsZero(x.scalarproduct(y)))
				throw new IllegalArgumentException("orthogonal vectors expected");
			
			// get normalized vectors
			Vector x2 = new Vector(x).unit();
			Vector y2 = new Vector(y).unit();
			// z is the cross product of the unit vectors, which gives a right-handed basis.
			Vector z2 = Vector.vectorproduct(x2, y2);
			
			return composeBasis(Matrix.TX3_INVERSE, x2, y2, z2);
		}
		private double toRadians(double degrees)
		{
			return degrees * (System.Math.PI / 180.0);
		}
		private double toDegrees(double radians)
		{
			return radians * (180.0 / System.Math.PI);
		}
		/// transpose, invert
		private double[][] invertM3(double[][] matrixTmp)
		{
			// For a rotation scaled by s, the transpose divided by s is not the inverse; the
			// column length is passed as the transpose factor.
			double c0len = System.Math.Sqrt(Matrix.getColumnSqrLength(matrixTmp, 0));
			return transpose(matrixTmp, c0len);
		}
		/// Returns squared length of the given column's vector.
		private static double getColumnSqrLength(double[][] matrix, int col)
		{
            return System.Math.Pow(matrix[0][col], 2.0) + System.Math.Pow(matrix[1][col], 2.0) + System.Math.Pow(matrix[2][col], 2.0);
        }
		/// Returns column's vector squared length.
		private static double getColumnSqrLength(Matrix mtx, int col)
		{
			return getColumnSqrLength(Matrix.toArray(mtx), col);
		}
		/// Returns row's vector squared length.
		private static double getRowSqrLength(Matrix mtx, int rowInd)
		{
			Vector rowVect = mtx.row(rowInd);
			// This returns the squared norm, matching the column lengths compared in
			// isRotationValid.
			return rowVect.scalarproduct(rowVect);
		}
		/// Decomposes into angles in degrees, of the matrix or of its inverse.
		private  void  decomposeDegrees(int mode, double[][] matrix, Angles angles)
		{
			switch (mode)
			{
				
				case Matrix.TX3_DEFAULT: 
					decompose(matrix, angles);
					break;
				
				case Matrix.TX3_INVERSE: 
					
					double[][] matrixTmp = invertM3(matrix);
					decompose(matrixTmp, angles);
					break;
				
			}
		}
		/// Decomposes a rotation matrix into angles in degrees.
		public void  decompose(double[][]matrix, Angles angles)
		{
			double _sy, az, ax, ay;
			
			// matrix[2][0] holds minus the sine of the pitch, so r0 is that sine and _sy is the
			// absolute cosine.
			double r0 = - matrix[2][0];
			// Clamping keeps the square root defined when rounding pushes r0 just beyond 1 in
			// magnitude.
			r0 = clipIt(- 1.0, r0, 1.0);
			_sy = System.Math.Sqrt(1 - r0 * r0);
			double r1, r2, r10, r20, r22;
			
			// When the cosine of the pitch is near zero, roll and yaw cannot be separated; yaw is
			// set to zero and all rotation goes into ax.
			if (System.Math.Abs(_sy) < TX3_EPSILON)
			{
				// singularity around Pitch (Y-axis) = +- PD2
				if (r0 >= 0)
				{
					ay = System.Math.PI / 2;
                    r20 = matrix[0][1];
                    r10 = matrix[1][1];
                    // Clamping keeps Acos defined when rounding pushes a value just outside the
                    // range -1 to 1.
                    r10 = clipIt(- 1.0, r10, 1.0);
                    ax = System.Math.Acos(r10);
					if (r20 < 0.0)
						ax = - ax;
				}
				else
				{
					ay = - System.Math.PI / 2;
                    r20 = - matrix[1][2];
                    r10 = - matrix[0][2];
                    r10 = clipIt(- 1.0, r10, 1.0);
                    ax = System.Math.Acos(r10);
					if (r20 < 0.0)
						ax = - ax;
				}
				az = 0.0;
			}
			else
			{
				// general solution
				r1 = matrix[0][0] / _sy;
				r2 = matrix[1][0] / _sy;
				r22 = matrix[2][2] / _sy;
                r20 = matrix[2][1] / _sy;
                r22 = clipIt(-1.0, r22, 1.0);
                ax = System.Math.Acos(r22);
                // Acos only gives 0 to pi, so the sign of the matching sine term chooses the
                // half-turn.
                if (r20 < 0.0)
                    ax = -ax;
                _sy = clipIt(-1.0, _sy, 1.0);
                // _sy is never negative, so the pitch comes out between 0 and pi/2 before its sign
                // is set from r0.
                ay = System.Math.Acos(_sy);
                if (r0 < 0.0)
                    ay = -ay;
                r1 = clipIt(-1.0, r1, 1.0);
                az = System.Math.Acos(r1);
                if (r2 < 0.0)
                    az = -az;
			}
			angles.ax = toDegrees(ax);
			angles.ay = toDegrees(ay);
			angles.az = toDegrees(az);
		}
		/// Clips a value.
		private double clipIt(double a, double val, double b)
		{
			return (val < a)?a:(val > b)?b:val;
		}
		/// Checkings matrix validness (for rotations only) - performed after transformation!
		/// Rows and columns must match the given factor in length and be
		/// mutually orthogonal.
		public static bool isRotationValid(Matrix mtx, double factor)
		{
			bool valid = true;
						
			// The checks stop at the first failure; rows are checked before columns.
			if (!equal(getRowSqrLength(mtx, 0), factor))
				valid = false;
			else if (!equal(getRowSqrLength(mtx, 1), factor))
				valid = false;
			else if (!equal(getRowSqrLength(mtx, 2), factor))
				valid = false;
			else if (!equalsZero(mtx.row(0)
				.scalarproduct(mtx.row(1))))
				valid = false;
			else if (!equalsZero(mtx.row(0)
				.scalarproduct(mtx.row(2))))
				valid = false;
			else if (!equalsZero(mtx.row(1)
				.scalarproduct(mtx.row(2))))
				valid = false;
			
			else if (!equal(getColumnSqrLength(mtx, 0), factor))
				valid = false;
			else if (!equal(getColumnSqrLength(mtx, 1), factor))
				valid = false;
			else if (!equal(getColumnSqrLength(mtx, 2), factor))
				valid = false;
			else if (!equalsZero(mtx.column(0)
				.scalarproduct(mtx.column(1))))
				valid = false;
			else if (!equalsZero(mtx.column(0)
				.scalarproduct(mtx.column(2))))
				valid = false;
			else if (!equalsZero(mtx.column(1)
				.scalarproduct(mtx.column(2))))
				valid = false;
			return valid;
		}
		private static bool equal(double a, double b)
		{
			// The comparison is absolute, not relative, so large factors are held to the same 1e-6
			// tolerance.
			return (System.Math.Abs(a - b) < TX3_EPSILON)?true:false;
		}
		private static bool equalsZero(double a)
		{
			return (System.Math.Abs(a) < TX3_EPSILON)?true:false;
		}
		/// Decomposes 4x3 matrix.
		///<PRE>
		/// Translation and Scaling.
		/// Translation is represented by the 4th column of the matrix -
		/// and is passed in 'args' parameter.
		///
		/// Scaling is the length of the 1st column of the matrix
		/// and its value is stored in args.scaleFactor.
		/// 
		/// Rotation is stored in args.rotation and is computed off the
		/// matrix dividing its elements by that length.
		///</PRE>
		public static void  decomposeM4(double[][] T1, MatrixDecomposeArg args)
		{
			// The scale comes only from the first column, so non-uniform scale leaves the other
			// columns unnormalized; a zero-length column gives infinite or NaN results.
			double len = System.Math.Sqrt(Matrix.getColumnSqrLength(T1, 0));
			args.rotation[0][0] = T1[0][0] / (System.Double) len;
			args.rotation[0][1] = T1[0][1] / (System.Double) len;
			args.rotation[0][2] = T1[0][2] / (System.Double) len;
			
			args.rotation[1][0] = T1[1][0] / (System.Double) len;
			args.rotation[1][1] = T1[1][1] / (System.Double) len;
			args.rotation[1][2] = T1[1][2] / (System.Double) len;
			
			args.rotation[2][0] = T1[2][0] / (System.Double) len;
			args.rotation[2][1] = T1[2][1] / (System.Double) len;
			args.rotation[2][2] = T1[2][2] / (System.Double) len;
			
			// The fourth column is the translation; T1 must have at least four columns in each of
			// its first three rows.
			args.translation[0] = T1[0][3];
			args.translation[1] = T1[1][3];
			args.translation[2] = T1[2][3];
			
			args.scaleFactor = len;
		}
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
		
		public class Angles
		{
			public double ax;
			public double ay;
			public double az;
			public Angles(double ax, double ay, double az)
			{
				this.ax = ax;
				this.ay = ay;
				this.az = az;
			}
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		public class MatrixDecomposeArg
		{
			public double[][] rotation;
			public double[] translation;
			public double scaleFactor;
			public MatrixDecomposeArg(double[][] R, double[] t, double s)
			{
				rotation = R;
				translation = t;
				scaleFactor = s;
			}
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
