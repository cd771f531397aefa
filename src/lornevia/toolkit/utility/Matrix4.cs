using System;


namespace lornevia.toolkit.utility {
    public partial class Matrix4 {
        /// <summary> 
        /// Data stored using the standard Ogre convention:
        /// Indexing is matrix[row, col].
        /// 
        ///  |  00   01   02   03  | 
        ///  |  10   11   12   13  |
        ///  |  20   21   22   23  |
        ///  |  30   31   32   33  |
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public double[][] matrix;
        /// <summary>
        /// Tolerance used by every approximate comparison in this class.
        /// </summary>
        private static double EPSILON = 1.0E-6;
        /// <summary>
        /// Gets whether a double is close to zero.
        /// </summary>
        private static bool equalsZeroEpsilon(double a) {
            return System.Math.Abs(a) < EPSILON;
        }
        /// <summary>
        /// Gets whether the difference between a and b is close to zero.
        /// </summary>
        private static bool equalsEpsilon(double a, double b) {
            return System.Math.Abs(a - b) < EPSILON;
        }

        /// <summary>
        /// Checks for a full 4x4 jagged array: four non-null rows of exactly four entries. Anything
        /// else is rejected with an IllegalArgumentException before any element is read.
        /// </summary>
        private static void validateCorrectSize(double[][] m) {
            if (m == null || m.Length != 4 || m[0] == null || m[1] == null || m[2] == null || m[3] == null || m[0].Length != 4 || m[1].Length != 4 || m[2].Length != 4 || m[3].Length != 4) {
                throw new java.lang.IllegalArgumentException("double[4,4] expected");
            }
        }
        /// <summary>
        /// Gets the 3x3 rotation matrix part of this transformation.
        /// </summary>
        public virtual Matrix getRotation() {
            // Copies only the upper-left 3x3 block, so the translation column and the bottom row
            // are left out of the result.
            Matrix a = new Matrix();
            a.matrix[0][0] = matrix[0][0];
            a.matrix[0][1] = matrix[0][1];
            a.matrix[0][2] = matrix[0][2];
            a.matrix[1][0] = matrix[1][0];
            a.matrix[1][1] = matrix[1][1];
            a.matrix[1][2] = matrix[1][2];
            a.matrix[2][0] = matrix[2][0];
            a.matrix[2][1] = matrix[2][1];
            a.matrix[2][2] = matrix[2][2];
            return a;
        }
        /// <summary>
        /// Sets the 3x3 rotation matrix part of this transformation.
        /// </summary>
        public virtual void setRotation(Matrix m) {
            // Overwrites only the upper-left 3x3 block. The translation column and the bottom row
            // of this matrix keep their values.
            matrix[0][0] = m.matrix[0][0];
            matrix[0][1] = m.matrix[0][1];
            matrix[0][2] = m.matrix[0][2];
            matrix[1][0] = m.matrix[1][0];
            matrix[1][1] = m.matrix[1][1];
            matrix[1][2] = m.matrix[1][2];
            matrix[2][0] = m.matrix[2][0];
            matrix[2][1] = m.matrix[2][1];
            matrix[2][2] = m.matrix[2][2];
        }
        /// <summary>
        /// Gets the translation component.
        /// </summary>
        public virtual Vector getTranslation() {
            // The translation is kept in column 3 of rows 0 to 2, which matches the row-major
            // layout described on the field.
            return new Vector(matrix[0][3], matrix[1][3], matrix[2][3]);
        }
        /// <summary>
        /// Sets the translation component.
        /// </summary>
        public virtual void setTranslation(Vector v) {
            matrix[0][3] = v.x();
            matrix[1][3] = v.y();
            matrix[2][3] = v.z();
        }
        /// <summary>
        /// Multiplies this transformation by a 3-dimensional vector 
        /// </summary>
        public virtual double[] multiplyVector(double[] v) {
            // Direction transform: the translation column is ignored, as if w were 0. For example,
            // a pure translation leaves (1, 0, 0) unchanged.
            double[] a = new double[3];
            a[0] = matrix[0][0] * v[0] + matrix[0][1] * v[1] + matrix[0][2] * v[2];
            a[1] = matrix[1][0] * v[0] + matrix[1][1] * v[1] + matrix[1][2] * v[2];
            a[2] = matrix[2][0] * v[0] + matrix[2][1] * v[1] + matrix[2][2] * v[2];
            return a;
        }
        /// <summary>
        /// @see #multiplyVector(double[])
        /// </summary>
        public virtual Vector multiplyVector(Vector v) {
            return multiplyVector(this, v);
        }
        /// <summary>
        /// Multiplies this transformation by a vector of (x, y, z, 1).
        /// The 1 places the vector in 3-dimensional space.
        /// </summary>
        public virtual double[] multiplyPoint(double[] v) {
            // Point transform with an implicit w of 1, so column 3 is added. For example,
            // translation(5, 0, 0) maps (1, 2, 3) to (6, 2, 3). Row 3 is never read.
            double[] a = new double[3];
            a[0] = matrix[0][0] * v[0] + matrix[0][1] * v[1] + matrix[0][2] * v[2] + matrix[0][3];
            a[1] = matrix[1][0] * v[0] + matrix[1][1] * v[1] + matrix[1][2] * v[2] + matrix[1][3];
            a[2] = matrix[2][0] * v[0] + matrix[2][1] * v[1] + matrix[2][2] * v[2] + matrix[2][3];
            return a;
        }
        /// <summary>
        /// @see #multiplyPoint(double[])
        /// </summary>
        public virtual Vector multiplyPoint(Vector v) {
            return multiplyPoint(this, v);
        }
        /// <summary>
        /// Multiply this transformation with another one: result = this * t 
        /// </summary>
        public virtual Matrix4 multiply(Matrix4 t) {
            // The result is this times t, so t is applied to a point first and this second.
            Matrix4 a = new Matrix4();
            Matrix4.multiply(matrix, t.matrix, a.matrix);
            return a;
        }
        /// <summary>
        /// Inverts the rigid transformation a into r: the rotation part is
        /// transposed and the translation is rotated back and negated.
        /// </summary>
        public virtual double[][] transpose(double[][] a, double[][] r) {
            // Writes the transposed rotation into r, then builds the new translation as -(R^T *
            // t). For example, with identity rotation and t = (1, 2, 3) the new translation is
            // (-1, -2, -3). This is the true inverse only when the 3x3 block is orthonormal.
            r[0][0] = a[0][0];
            r[0][1] = a[1][0];
            r[0][2] = a[2][0];
            r[1][0] = a[0][1];
            r[1][1] = a[1][1];
            r[1][2] = a[2][1];
            r[2][0] = a[0][2];
            r[2][1] = a[1][2];
            r[2][2] = a[2][2];
            // These lines read r[0..2][0..2], which were written just above, and a[0..2][3]. They
            // must run after the rotation block is filled. Passing the same array as a and r would
            // read overwritten values.
            r[0][3] = -(r[0][0] * a[0][3] + r[0][1] * a[1][3] + r[0][2] * a[2][3]);
            r[1][3] = -(r[1][0] * a[0][3] + r[1][1] * a[1][3] + r[1][2] * a[2][3]);
            r[2][3] = -(r[2][0] * a[0][3] + r[2][1] * a[1][3] + r[2][2] * a[2][3]);
            // r[3][0..2] are not written here. They stay at whatever r already held, which is zero
            // for a new Matrix4 only if its constructor fills them.
            r[3][3] = 1d;
            return r;
        }
        /// <summary>
        /// @see #transpose(double[][],double[][])
        /// </summary>
        public virtual Matrix4 transpose() {
            Matrix4 a = new Matrix4();
            transpose(matrix, a.matrix);
            return a;
        }
        /// <summary>
        /// Converts this object to an array.
        /// Parameter array.  This array will be duplicated.  If the array
        /// is at least size 4, then new arrays will not be created for each
        /// dimension.  Similarly, if the array is size 16 and the dimensions
        /// are the java type, then a new array will not be created.
        /// If any data needs to be copied and no array is given, a new array
        /// is created.  However, reducing the number of objects will improve speed.
        /// A one-dimensional array is of the java type.
        /// return double[][] or double[] double[][] of this Matrix or
        /// a double[] equal the values of this Matrix
        /// </summary>
        public virtual object toArray(object array) {
            // Uses the runtime class to choose between the two layouts: an array of arrays is
            // filled as double[][], and anything else is cast to a flat double[].
            java.lang.Class a = com.ms.vjsharp.lang.ObjectImpl.getClass(array);
            if (a.getComponentType().isArray()) {
                double[][] b = (double[][])array;
                // A two-level array with fewer than 4 rows is not reused. A fresh array from the
                // parameterless overload is returned instead.
                if (b.Length < 4) {
                    return toArray();
                }
                for (int c = 0; c < 4; c++) {
                    // A short or missing row is replaced in place inside the caller's array. A row
                    // that is null at this index would throw on .Length before it could be
                    // replaced.
                    if (b[c].Length < 4) {
                        b[c] = new double[4];
                    }
                    System.Array.Copy(matrix[c], 0, b[c], 0, 4);
                }
                return b;
            }
            double[] d = (double[])array;
            // A flat array shorter than 16 is replaced by a new one, so callers must use the
            // return value rather than their own reference.
            if (d.Length < 16) {
                d = new double[16];
            }
            for (int e = 0; e < 4; e++) {
                // Row-major flattening: row e fills indices 4e to 4e+3, so element [1][2] ends up
                // at index 6.
                System.Array.Copy(matrix[e], 0, d, 4 * e, 4);
            }
            return d;
        }
        /// <summary>
        /// Returns true if all the double of this Matrix are within
        /// EPSILON of the values of the Identity matrix.
        /// </summary>
        public virtual bool equalsIdentity() {
            return Matrix4.equalsIdentity(matrix);
        }
        /// <summary>
        /// Returns true if all the double of this matrix are within
        /// EPSILON of the values of the Identity matrix.
        /// </summary>
        public static bool equalsIdentity(double[][] m) {
            // Checks all 16 entries, including the bottom row, so a matrix with a non-unit m[3][3]
            // is not treated as the identity.
            return Matrix4.equalsEpsilon(m[0][0], 1d) && Matrix4.equalsZeroEpsilon(m[0][1]) && Matrix4.equalsZeroEpsilon(m[0][2]) && Matrix4.equalsZeroEpsilon(m[0][3])
                && Matrix4.equalsZeroEpsilon(m[1][0]) && Matrix4.equalsEpsilon(m[1][1], 1d) && Matrix4.equalsZeroEpsilon(m[1][2]) && Matrix4.equalsZeroEpsilon(m[1][3])
                && Matrix4.equalsZeroEpsilon(m[2][0]) && Matrix4.equalsZeroEpsilon(m[2][1]) && Matrix4.equalsEpsilon(m[2][2], 1d) && Matrix4.equalsZeroEpsilon(m[2][3])
                && Matrix4.equalsZeroEpsilon(m[3][0]) && Matrix4.equalsZeroEpsilon(m[3][1]) && Matrix4.equalsZeroEpsilon(m[3][2]) && Matrix4.equalsEpsilon(m[3][3], 1d);
        }
        /// <summary>
        /// Return Identity Matrix.
        /// The translation component is zero.
        /// </summary>
        public static Matrix4 identity() {
            Matrix4 a = new Matrix4();
            // The identity is built as a scale of 1 on every axis.
            Matrix4.setScaleMatrix(a.matrix, 1d, 1d, 1d);
            return a;
        }
        /// <summary>
        /// Return Scaling Matrix.
        /// </summary>
        public static Matrix4 scale(double sx, double sy, double sz) {
            Matrix4 a = new Matrix4();
            Matrix4.setScaleMatrix(a.matrix, sx, sy, sz);
            return a;
        }
        /// <summary>
        /// Set Scaling Matrix.
        /// </summary>
        public static void setScaleMatrix(double[][] m, double sx, double sy, double sz) {
            // Every one of the 16 entries is written, so m can hold anything beforehand and is
            // fully reset.
            m[0][0] = sx;
            m[0][1] = 0d;
            m[0][2] = 0d;
            m[0][3] = 0d;
            m[1][0] = 0d;
            m[1][1] = sy;
            m[1][2] = 0d;
            m[1][3] = 0d;
            m[2][0] = 0d;
            m[2][1] = 0d;
            m[2][2] = sz;
            m[2][3] = 0d;
            m[3][0] = 0d;
            m[3][1] = 0d;
            m[3][2] = 0d;
            m[3][3] = 1d;
        }
        /// <summary>
        /// Return Translation Matrix.
        /// </summary>
        public static Matrix4 translation(double tx, double ty, double tz) {
            Matrix4 a = new Matrix4();
            Matrix4.setTranslationMatrix(a.matrix, tx, ty, tz);
            return a;
        }
        /// <summary>
        /// Return Translation Matrix.
        /// </summary>
        public static Matrix4 translation(Vector v) {
            Matrix4 a = new Matrix4();
            Matrix4.setTranslationMatrix(a.matrix, v.x(), v.y(), v.z());
            return a;
        }
        /// <summary>
        /// Set Translation Matrix.
        /// </summary>
        public static void setTranslationMatrix(double[][] m, double tx, double ty, double tz) {
            // Also writes all 16 entries. Any rotation or scale already in m is discarded, not
            // combined.
            m[0][0] = 1d;
            m[0][1] = 0d;
            m[0][2] = 0d;
            m[0][3] = tx;
            m[1][0] = 0d;
            m[1][1] = 1d;
            m[1][2] = 0d;
            m[1][3] = ty;
            m[2][0] = 0d;
            m[2][1] = 0d;
            m[2][2] = 1d;
            m[2][3] = tz;
            m[3][0] = 0d;
            m[3][1] = 0d;
            m[3][2] = 0d;
            m[3][3] = 1d;
        }
        /// <summary> 
        /// Returns whether or not this Object is the same type and
        /// has the same values as the specified Object.
        /// </summary>
        public override bool Equals(object obj) {
            // The 'is' test rejects null and non-Matrix4 objects before the cast.
            if (!(obj is Matrix4)) {
                return false;
            }
            Matrix4 a = (Matrix4)obj;
            // Equality is approximate, but GetHashCode is not overridden alongside it, so equal
            // matrices are not grouped in hashed collections.
            return Matrix4.equals(matrix, a.matrix);
        }
        /// <summary>
        /// Returns true if all the data of thie Matrix4 are within EPSILON
        /// of the parameter Matrix4.
        /// </summary>
        public static bool equals(double[][] a, double[][] b) {
            // Both arrays are validated before any element is read, so a wrong shape raises
            // IllegalArgumentException rather than an index error.
            Matrix4.validateCorrectSize(a);
            Matrix4.validateCorrectSize(b);
            return Matrix4.equalsEpsilon(a[0][0], b[0][0]) && Matrix4.equalsEpsilon(a[0][1], b[0][1]) && Matrix4.equalsEpsilon(a[0][2], b[0][2]) && Matrix4.equalsEpsilon(a[0][3], b[0][3])
                && Matrix4.equalsEpsilon(a[1][0], b[1][0]) && Matrix4.equalsEpsilon(a[1][1], b[1][1]) && Matrix4.equalsEpsilon(a[1][2], b[1][2]) && Matrix4.equalsEpsilon(a[1][3], b[1][3])
                && Matrix4.equalsEpsilon(a[2][0], b[2][0]) && Matrix4.equalsEpsilon(a[2][1], b[2][1]) && Matrix4.equalsEpsilon(a[2][2], b[2][2]) && Matrix4.equalsEpsilon(a[2][3], b[2][3])
                && Matrix4.equalsEpsilon(a[3][0], b[3][0]) && Matrix4.equalsEpsilon(a[3][1], b[3][1]) && Matrix4.equalsEpsilon(a[3][2], b[3][2]) && Matrix4.equalsEpsilon(a[3][3], b[3][3]);
        }
        /// <summary>
        /// Gets the squared length of the column.
        /// </summary>
        private static double getColumnSqrLength(double[][] matrix, int col) {
            // Sum of the squares of rows 0 to 2 in the given column. Row 3 is excluded.
            return System.Math.Pow(matrix[0][col], 2d) + System.Math.Pow(matrix[1][col], 2d) + System.Math.Pow(matrix[2][col], 2d);
        }
        /// <summary>
        /// Multiplies Matrix m by Point p and places the result in Point r.
        /// </summary>
        public static void multiplyPoint(double[][] m, double[] p, double[] r) {
            // r must be a separate array from p. Otherwise r[0] would be overwritten before it is
            // read for r[1] and r[2].
            r[0] = m[0][0] * p[0] + m[0][1] * p[1] + m[0][2] * p[2] + m[0][3];
            r[1] = m[1][0] * p[0] + m[1][1] * p[1] + m[1][2] * p[2] + m[1][3];
            r[2] = m[2][0] * p[0] + m[2][1] * p[1] + m[2][2] * p[2] + m[2][3];
        }
        /// <summary>
        /// Multiplies Matrix by Point.
        /// </summary>
        public static Vector multiplyPoint(Matrix4 m, Vector p) {
            // Copies the vector into a temporary array so that the array overload can write into a
            // separate result array.
            double[] a = new double[] { p.x(), p.y(), p.z() };
            double[] b = new double[3];
            Matrix4.multiplyPoint(m.matrix, a, b);
            return new Vector(b);
        }
        /// <summary>
        /// Multiplies Matrix m by Vector v and places the result in Vector r.
        /// </summary>
        public static void multiplyVector(double[][] m, double[] v, double[] r) {
            // Same aliasing rule as the point version: r must not be the same array as v.
            r[0] = m[0][0] * v[0] + m[0][1] * v[1] + m[0][2] * v[2];
            r[1] = m[1][0] * v[0] + m[1][1] * v[1] + m[1][2] * v[2];
            r[2] = m[2][0] * v[0] + m[2][1] * v[1] + m[2][2] * v[2];
        }
        /// <summary>
        /// Multiplies Matrix m by Vector v.  The Vector is a 3D.
        /// </summary>
        public static Vector multiplyVector(Matrix4 m, Vector v) {
            double[] a = new double[] { v.x(), v.y(), v.z() };
            double[] b = new double[3];
            Matrix4.multiplyVector(m.matrix, a, b);
            return new Vector(b);
        }
        /// <summary>
        /// Copies the values of a to r.
        /// </summary>
        public static double[][] copy(double[][] a, double[][] r) {
            // Copies element by element into the existing rows of r, so r must already be a 4x4
            // array. No rows are shared afterwards.
            r[0][0] = a[0][0];
            r[0][1] = a[0][1];
            r[0][2] = a[0][2];
            r[0][3] = a[0][3];
            r[1][0] = a[1][0];
            r[1][1] = a[1][1];
            r[1][2] = a[1][2];
            r[1][3] = a[1][3];
            r[2][0] = a[2][0];
            r[2][1] = a[2][1];
            r[2][2] = a[2][2];
            r[2][3] = a[2][3];
            r[3][0] = a[3][0];
            r[3][1] = a[3][1];
            r[3][2] = a[3][2];
            r[3][3] = a[3][3];
            return r;
        }
        /// <summary>
        /// Returns the clone of this object.
        /// </summary>
        public virtual object MemberwiseClone() {
            // Returns a deep copy: the new instance gets its own data filled through copy, not the
            // shared rows.
            Matrix4 a = new Matrix4();
            Matrix4.copy(matrix, a.matrix);
            return a;
        }
        /// <summary>
        /// Add the values of two Matrices.
        /// </summary>
        public static void add(double[][] a, double[][] b, double[][] r) {
            // Element by element. Because each entry reads only its own position, r may be the
            // same array as a or b.
            r[0][0] = a[0][0] + b[0][0];
            r[0][1] = a[0][1] + b[0][1];
            r[0][2] = a[0][2] + b[0][2];
            r[0][3] = a[0][3] + b[0][3];
            r[1][0] = a[1][0] + b[1][0];
            r[1][1] = a[1][1] + b[1][1];
            r[1][2] = a[1][2] + b[1][2];
            r[1][3] = a[1][3] + b[1][3];
            r[2][0] = a[2][0] + b[2][0];
            r[2][1] = a[2][1] + b[2][1];
            r[2][2] = a[2][2] + b[2][2];
            r[2][3] = a[2][3] + b[2][3];
            r[3][0] = a[3][0] + b[3][0];
            r[3][1] = a[3][1] + b[3][1];
            r[3][2] = a[3][2] + b[3][2];
            r[3][3] = a[3][3] + b[3][3];
        }
        /// <summary>
        /// Add the values of two Matrices.
        /// </summary>
        public static Matrix4 add(Matrix4 a, Matrix4 b) {
            Matrix4 c = new Matrix4();
            add(a.matrix, b.matrix, c.matrix);
            return c;
        }
        /// <summary>
        /// Subtract the values of Matrices.
        /// </summary>
        public static void subtract(double[][] a, double[][] b, double[][] r) {
            // Like add, each entry depends only on its own position, so r may alias a or b.
            r[0][0] = a[0][0] - b[0][0];
            r[0][1] = a[0][1] - b[0][1];
            r[0][2] = a[0][2] - b[0][2];
            r[0][3] = a[0][3] - b[0][3];
            r[1][0] = a[1][0] - b[1][0];
            r[1][1] = a[1][1] - b[1][1];
            r[1][2] = a[1][2] - b[1][2];
            r[1][3] = a[1][3] - b[1][3];
            r[2][0] = a[2][0] - b[2][0];
            r[2][1] = a[2][1] - b[2][1];
            r[2][2] = a[2][2] - b[2][2];
            r[2][3] = a[2][3] - b[2][3];
            r[3][0] = a[3][0] - b[3][0];
            r[3][1] = a[3][1] - b[3][1];
            r[3][2] = a[3][2] - b[3][2];
            r[3][3] = a[3][3] - b[3][3];
        }
        /// <summary>
        /// Subtract the values of Matrices.
        /// </summary>
        public static Matrix4 subtract(Matrix4 a, Matrix4 b) {
            Matrix4 c = new Matrix4();
            Matrix4.subtract(a.matrix, b.matrix, c.matrix);
            return c;
        }
        /// <summary>
        /// Returns the result of multiplying two matrices.
        /// </summary>
        public static double[][] multiply(double[][] a, double[][] b, double[][] r) {
            // Every entry reads a whole row of a and a whole column of b, so r must not alias a or
            // b. Earlier writes would corrupt later reads.
            r[0][0] = a[0][0] * b[0][0] + a[0][1] * b[1][0] + a[0][2] * b[2][0] + a[0][3] * b[3][0];
            r[0][1] = a[0][0] * b[0][1] + a[0][1] * b[1][1] + a[0][2] * b[2][1] + a[0][3] * b[3][1];
            r[0][2] = a[0][0] * b[0][2] + a[0][1] * b[1][2] + a[0][2] * b[2][2] + a[0][3] * b[3][2];
            r[0][3] = a[0][0] * b[0][3] + a[0][1] * b[1][3] + a[0][2] * b[2][3] + a[0][3] * b[3][3];
            r[1][0] = a[1][0] * b[0][0] + a[1][1] * b[1][0] + a[1][2] * b[2][0] + a[1][3] * b[3][0];
            r[1][1] = a[1][0] * b[0][1] + a[1][1] * b[1][1] + a[1][2] * b[2][1] + a[1][3] * b[3][1];
            r[1][2] = a[1][0] * b[0][2] + a[1][1] * b[1][2] + a[1][2] * b[2][2] + a[1][3] * b[3][2];
            r[1][3] = a[1][0] * b[0][3] + a[1][1] * b[1][3] + a[1][2] * b[2][3] + a[1][3] * b[3][3];
            r[2][0] = a[2][0] * b[0][0] + a[2][1] * b[1][0] + a[2][2] * b[2][0] + a[2][3] * b[3][0];
            r[2][1] = a[2][0] * b[0][1] + a[2][1] * b[1][1] + a[2][2] * b[2][1] + a[2][3] * b[3][1];
            r[2][2] = a[2][0] * b[0][2] + a[2][1] * b[1][2] + a[2][2] * b[2][2] + a[2][3] * b[3][2];
            r[2][3] = a[2][0] * b[0][3] + a[2][1] * b[1][3] + a[2][2] * b[2][3] + a[2][3] * b[3][3];
            r[3][0] = a[3][0] * b[0][0] + a[3][1] * b[1][0] + a[3][2] * b[2][0] + a[3][3] * b[3][0];
            r[3][1] = a[3][0] * b[0][1] + a[3][1] * b[1][1] + a[3][2] * b[2][1] + a[3][3] * b[3][1];
            r[3][2] = a[3][0] * b[0][2] + a[3][1] * b[1][2] + a[3][2] * b[2][2] + a[3][3] * b[3][2];
            r[3][3] = a[3][0] * b[0][3] + a[3][1] * b[1][3] + a[3][2] * b[2][3] + a[3][3] * b[3][3];
            return r;
        }
        /// <summary>
        /// Returns the result of multiplying two matrices.
        /// </summary>
        public static Matrix4 multiply(Matrix4 a, Matrix4 b) {
            Matrix4 c = new Matrix4();
            Matrix4.multiply(a.matrix, b.matrix, c.matrix);
            return c;
        }
        /// <summary>
        /// Returns a data value at the position in the
        /// specified row and column.
        /// </summary>
        /// <param name="r">Row position.</param>
        /// <param name="c">Column position.</param>
        /// <returns>value at position row/col in the Matrix data.</returns> 
        public virtual double @get(int r, int c) {
            // The column bound comes from row 0 only. It relies on every row having the same
            // length.
            if (r < 0 || r >= matrix.Length || c < 0 || c >= matrix[0].Length) {
                throw new java.lang.IndexOutOfBoundsException();
            }
            double a = matrix[r][c];
            return a;
        }
        /// <summary>
        /// Sets a data value at the position in the
        /// specified row and column.
        /// </summary>
        /// <param name="r">Row position.</param>
        /// <param name="c">Column position.</param>
        /// <param name="value">New data for this Matrix[r,c].</param>
        public virtual void @set(int r, int c, double value) {
            // Same bounds rule as the getter. An index outside the range throws before any write.
            if (r < 0 || r >= matrix.Length || c < 0 || c >= matrix[0].Length) {
                throw new java.lang.IndexOutOfBoundsException();
            }
            matrix[r][c] = value;
        }
        /// <summary>
        /// Returns a String that represents the value of this Object.
        /// Endline after every row.
        /// </summary>
        /// <returns>Information about the Matrix.</returns>
        public override string ToString() {
            java.lang.StringBuffer a = new java.lang.StringBuffer();
            // Each value is followed by a space, including the last one in a row, and each row
            // ends with a newline.
            for (int b = 0; b < 4; b++) {
                for (int c = 0; c < 4; c++) {
                    a.append(matrix[b][c]).append(' ');
                }
                a.append('\n');
            }
            return a.ToString();
        }
    }
}
