using System;
using System.Text;
using lornevia.toolkit;

namespace lornevia.toolkit.utility {
	
	/**
	* provide a mutable three dimensional vector.
	*
	* @see Point
	*/
	public class Vector {
	
		private double xValue;
		private double yValue;
		private double zValue;
	
		public class Immutable : Vector {
	
			public Immutable(double x, double y, double z) : base (x, y, z) {
			}
	
			public Immutable(Vector v) : this (v.xValue, v.yValue, v.zValue) {
			}
	
			/// <summary>
			/// Every setter in Vector funnels through this overload, so overriding it alone blocks
			/// all mutation of the constants.
			/// </summary>
			public override void set(double x, double y, double z) {
				throw new NotSupportedException("vector is immutable");
			}
	
		}
	
		/**
		* a constant zero vector. You do not want to throw this vector away.
		*/
		public static readonly Vector Zero = new Immutable(0.0, 0.0, 0.0);
	
		/**
		* a constant vector pointing in the direction of positive x.
		*/
		public static readonly Vector Row = new Immutable(1.0, 0.0, 0.0);
	
		/**
		* a constant vector pointing in the direction of positive y.
		*/
		public static readonly Vector Column = new Immutable(0.0, 1.0, 0.0);
	
		/**
		* a constant vector pointing in the direction of positive z.
		*/
		public static readonly Vector Stack = new Immutable(0.0, 0.0, 1.0);
	
		/**
		* create a new three dimensional vector.
		*/
		public Vector(double x, double y, double z) {
			this.xValue = x;
			this.yValue = y;
			this.zValue = z;
		}
	
		/**
		* create a new two dimensional vector.
		*/
		public Vector(double x, double y) : this(x, y, 0.0) {
		}
	
		/**
		* create a new three dimensional vector and initialize it from array. The  
		* array's size may be between two and three.
		*
		* @param array the values to use for vector initialization.
		*/
		public Vector(double []array) {
			xValue = array[0];
			yValue = array[1];
			// A two-element array yields z of 0; a one-element or empty array throws on the
			// missing index, and elements beyond the third are ignored.
			zValue = (array.Length <= 2) ? 0.0 : array[2];
		}
	
		/**
		* create a new three dimensional vector and initialize it as a copy of v.
		*
		* @param v the vector to copy.
		*/
		public Vector(Vector v) : this(v.xValue, v.yValue, v.zValue) {
		}
	
		/**
		* return a new array formed by the components in v.
		*/
		public static double []toArray(Vector v) {
			double []array = {v.xValue, v.yValue, v.zValue};
			return array;
		}
	
		/**
		* return a new float array formed by the components of the first two
		* dimensions in v.
		*/
		public static float []toFloatArray2(Vector v) {
			float []array = {(float) v.xValue, (float) v.yValue};
			return array;
		}
	
		/**
		*
		* return a new float array formed by the components of the first three
		* dimensions in v.
		*/
		public static float []toFloatArray3(Vector v) {
			float []array = {(float) v.xValue, (float) v.yValue, (float) v.zValue};
			return array;
		}
	
		/**
		*  return a new array formed by the components in vectors.
		*
		* @see #toVector
		*/
		public static double []toArray(Vector []vectors) {
			// Three doubles per vector in x, y, z order, so two vectors give a length of 6; this
			// is the layout toVector reads back.
			double []array = new double[vectors.Length * 3];
			int ix = 0;
			for (int i=0; i<vectors.Length; i++) {
				array[ix++] = vectors[i].xValue;  
				array[ix++] = vectors[i].yValue;  
				array[ix++] = vectors[i].zValue;  
			}
			return array;
		}
	
		/**
		* return a new vector array by grouping the array components into vectors.
		*
		* @param array double array containing vector components, size must be  
		* multiple of three.
		*
		* @see #toArray
		*/
		public static Vector []toVector(double []array) {
	
			// An empty array is rejected along with lengths not divisible by three, so the result
			// always holds at least one vector.
			if ((array.Length == 0) || ((array.Length%3) != 0)) {
				throw new System.ArgumentException("array length must be multiple of 3");
			}
			int items = array.Length / 3;
			Vector []vector = new Vector[items];
			int j = 0;
			for (int i=0; i<items; i++) {
				// The arguments are evaluated left to right, so j advances x, y, z in order; six
				// elements make two vectors from indices 0-2 and 3-5.
				vector[i] = new Vector(array[j++], array[j++], array[j++]);
			}
			return vector;
		}
	
		/**
		* create and returns a copy of this object.
		*
		* see Object#clone
		*/
		public virtual System.Object MemberwiseClone() {
			// Always returns a plain mutable Vector, even when called on an Immutable, so copies
			// of the constants can be changed.
			return new Vector(this);
		}
	
		/**
		* get x component.
		*/
		public virtual double x() {
			return xValue;
		}
	
		/**
		* the x component.
		*/
		public virtual double X {
			get {
				return x();
			}
		}
	
		/**
		* get y component.
		*/
		public virtual double y() {
			return yValue;
		}
	
		/**
		* the y component.
		*/
		public virtual double Y {
			get {
				return y();
			}
		}
	
		/**
		* get z component.
		*/
		public virtual double z() {
			return zValue;
		}
	
		/**
		* the z component.
		*/
		public virtual double Z {
			get {
				return z();
			}
		}
	
		/**
		* set all three components.
		*/
		public virtual void set(double x, double y, double z) {
			this.xValue = x;
			this.yValue = y;
			this.zValue = z;
		}
	
		/**
		* test for vector equality.
		*/
		public virtual bool equals(Vector b) {
			// Components within TX3_EPSILON of each other count as equal, so a vector with every
			// component below 0.000001 in magnitude compares equal to Zero.
			return (System.Math.Abs(b.xValue - xValue) < TX3_EPSILON &&
				System.Math.Abs(b.yValue - yValue) < TX3_EPSILON &&
				System.Math.Abs(b.zValue - zValue) < TX3_EPSILON);
		}
	
		/**
		* set the values of this vector to the ones in v.
		*/
		public virtual void set(Vector v) {
			set(v.xValue, v.yValue, v.zValue);
		}
	
		/**
		* return the i-th vector component. 0 for X, 1 for Y, 2 for Z.
		*/
		public virtual double get(int i) {
			switch (i) {
			case 0:
				return xValue;
			case 1:
				return yValue;
			case 2:
				return zValue;
			}
			throw new System.IndexOutOfRangeException();
		}
	
		/**
		* set the i-th vector component to the specified value. 0 for X, 1 for Y,
		* 2 for Z.
		*/
		public virtual void set(int i, double value) {
			switch (i) {
			case 0:
				set(value, yValue, zValue);
				break;
			case 1:
				set(xValue, value, zValue);
				break;
			case 2:
				set(xValue, yValue, value);
				break;
			default:
				throw new System.IndexOutOfRangeException();
			}
		}
	
		/**
		* return the sum of vectors a and b.
		*/
		public static Vector add(Vector a, Vector b) {
			return new Vector(a.xValue + b.xValue, a.yValue + b.yValue, a.zValue + b.zValue);
		}
	
		/**
		* return the sum of this vector and b.
		*/
		public virtual Vector add(Vector b) {
			return add(this, b);
		}
	
		/**
		* return the difference between vectors a and b.
		*/
		public static Vector subtract(Vector a, Vector b) {
			return new Vector(a.xValue - b.xValue, a.yValue - b.yValue, a.zValue - b.zValue);
		}
	
		/**
		* return the difference between this vector and b.
		*/
		public virtual Vector subtract(Vector b) {
			return subtract(this, b);
		}
	
		/**
		* return the given vector with each component negated. 
		*/
		public static Vector negate(Vector b) {
			return new Vector(-b.xValue, -b.yValue, -b.zValue);
		}
	
		/**
		* return this vector with each component negated.
		*/
		public virtual Vector negate() {
			return negate(this);
		}
	
		/**
		* return the given vector with each component multiplied by f.
		*/
		public static Vector scale(Vector a, double f) {
			return new Vector(a.xValue * f, a.yValue * f, a.zValue * f);
		}
	
		/**
		* return this vector with each component multiplied by f.
		*/
		public virtual Vector scale(double f) {
			return scale(this, f);
		}
	
		/**
		* return this vector with each component divided by f.
		*/
		public static Vector divide(Vector a, double f) {
			// No zero check: dividing by 0 yields infinities or NaN rather than throwing.
			return new Vector(a.xValue / f, a.yValue / f, a.zValue / f);
		}
	
		/**
		* return this vector with each component divided by f.
		*/
		public virtual Vector divide(double f) {
			return divide(this, f);
		}
	
		/**
		* return the cross product of vectors a and b.
		*/
		public static Vector vectorproduct(Vector a, Vector b) {
			return new Vector(
				a.yValue*b.zValue - a.zValue*b.yValue,
				a.zValue*b.xValue - a.xValue*b.zValue,
				a.xValue*b.yValue - a.yValue*b.xValue);
		}
	
		/**
		* return the cross product of vectors this and b.
		*/
		public virtual Vector vectorproduct(Vector b) {
			return vectorproduct(this, b);
		}
	
		/**
		* return the norm of this vector. This is the squared magnitude of the
		* vector. That is, v.norm() == v.dot(v).
		*
		* @see #magnitude
		*/
		public virtual double norm() {
			return xValue*xValue + yValue*yValue + zValue*zValue;
		}
	
		/**
		* return the magnitude of this vector.
		*/
		public virtual double magnitude() {
			return System.Math.Sqrt(norm());
		}
	
		/**
		* return the dot product of vectors a and b.
		*/
		public static double scalarproduct(Vector a, Vector b) {
			return a.xValue*b.xValue + a.yValue*b.yValue + a.zValue*b.zValue;
		}
	
		/**
		* return the dot product of vectors this and b.
		*/
		public virtual double scalarproduct(Vector b) {
			return scalarproduct(this, b);
		}
	
		/**
		* multiply the matrix a by the vector m and return the resulting vector.
		*/
		public static Vector multiply(Matrix m, Vector a) {
			return multiply(m.matrix, a);
		}
	
		/**
		* return the unit vector of this vector.
		*/
		public virtual Vector unit() {
			// Near-zero vectors are rejected by the epsilon test, so magnitude is never zero in
			// the division below.
			if (equals(Zero)) {
				throw new ArithmeticException("zero vector");
			}
			return divide(this, magnitude());
		}
	
		/**
		* normalize this vector to unit length.
		*/
		public virtual void normalize() {
			if (equals(Zero)) {
				throw new ArithmeticException("zero vector");
			}
	
			// The magnitude is taken once before the set, since the components change during
			// normalization.
			double m = magnitude();
			set(xValue / m, yValue / m, zValue / m);
		}
	
		/**
		* makes this vector and argument orthonormal with each other.
		*/
		public virtual void orthonormalize(Vector v) {
			// A zero cross product means the vectors are parallel or one is zero, and no
			// orthogonal pair can be built from them.
			Vector n = vectorproduct(this, v);
	
			if (n.equals(Zero)) {
				throw new ArithmeticException("colinear or zero vectors");
			}
			set(vectorproduct(v, n).unit());
	
			// Both results use n and the original this, so this must be rewritten only after n is
			// computed; v is changed in place as well.
			v.set(vectorproduct(n, this).unit());
		}
	
		/**
		* return true if this vector is zero.
		*/
		public virtual bool isZero() {
			return equals(Zero);
		}
	
		/**
		* minimize the two vectors.
		*/
		public virtual void minimize(Vector b) {
			set(xValue < b.xValue ? xValue : b.xValue,
				yValue < b.yValue ? yValue : b.yValue,
				zValue < b.zValue ? zValue : b.zValue);
		}

		/**
		* maximize the two vectors.
		*/
		public virtual void maximize(Vector b) {
			set(xValue > b.xValue ? xValue : b.xValue,
				yValue > b.yValue ? yValue : b.yValue,
				zValue > b.zValue ? zValue : b.zValue);
		}
	
		/**
		* calculate the first vector projected onto the second vector.
		*/
		public static Vector project(Vector v, Vector onto) {
			// The result is onto scaled by (onto.v)/(onto.onto); for v=(1,1,0) and onto=(2,0,0),
			// k=2, m=4, giving (1,0,0). A zero onto gives NaN components.
			double k = scalarproduct(onto, v);
			double m = scalarproduct(onto, onto);
			return scale(onto, k/m);
		}
	
		/**
		* multiply vector vec with double[] matrix matrix.
		*/
		private static Vector multiply(double [][]matrix, Vector vec) {
			// Only the row count and the first row's length are checked; shorter later rows throw
			// on indexing.
			if (matrix.Length != 3 || matrix[0].Length != 3) {
				throw new System.ArgumentException("double[3,3] expected");
			}
			
			double x = matrix[0][0]*vec.get(0) + matrix[0][1]*vec.get(1) + matrix[0][2]*vec.get(2);
			double y = matrix[1][0]*vec.get(0) + matrix[1][1]*vec.get(1) + matrix[1][2]*vec.get(2);
			double z = matrix[2][0]*vec.get(0) + matrix[2][1]*vec.get(1) + matrix[2][2]*vec.get(2);
	
			Vector result = new Vector(x, y, z);
	
			return result;
		}
	
		public override System.String ToString() {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(xValue).Append(',').Append(yValue).Append(',').Append(zValue);
			return sb.ToString();
		}
	
		private const int TX3_OK = 0;
		private const int TX3_PARAM_ERROR = 4; 
		private const int TX3_NOT_VALID = 6;
		private const double TX3_EPSILON = 0.000001;

		/**
		* Convert the vector in to an array of doubles
		*/
		public virtual double[] toArray() {
			double[] array = { xValue, yValue, zValue };
			return array;
		}

		/**
		* Pack the the class into a WriteBuffer
		*/
		public virtual void pack(WriteBuffer message) {
			// Each putDouble aligns to eight bytes first, so padding may precede x; unpack must
			// read with the matching aligned reads.
			message.putDouble(xValue);
			message.putDouble(yValue);
			message.putDouble(zValue);
		}

		/**
		* Unpack the the class from a ReadBuffer
		*/
	    public static Vector unpack(ReadBuffer message) {
			// C# evaluates arguments left to right, so reads come back in x, y, z order as pack
			// wrote them.
			return new Vector(message.getDouble(), message.getDouble(), message.getDouble());
		}

		/**
		* Return the index of the largest component of the vector
		*/
		public virtual int largestComponent() {

			double fx = System.Math.Abs(xValue);
			double fy = System.Math.Abs(yValue);
			double fz = System.Math.Abs(zValue);

			int result;
			
			// Ties favor the lower index, so (1,1,0) returns 0 and (0,2,-2) returns 1.
			if (fx >= fy && fx >= fz)
			{
				result = 0;
			}
			else if (fy >= fx && fy >= fz)
			{
				result = 1;
			}
			else
			{
				result = 2;
			}
			
			return result;
		}
	}
}
