/*
 * Represents a rotation as a four-component quaternion (w scalar, x/y/z vector) and converts it to
 * and from Euler angles, rotation matrices, angle-axis form and frame axes. Arithmetic comes in
 * three styles: static methods and plain instance methods return new objects, while set and the
 * Local variants overwrite this object and return it for chaining. Nothing keeps the value at unit
 * length, and toRotationMatrix, toAngleAxis, unitInverse and intermediate assume unit input, so
 * products that build up should be passed through normalize. The interpolation section builds on
 * dot, exp, log and unitInverse: slerp blends two rotations, and squad chains three slerps using
 * control points from intermediate.
 */
using System;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;

namespace lornevia.toolkit.utility
{
	/// <summary>
	/// General Quaternion and Angle-Axis functionality:
	/// Quaternions provide a 3D rotation without the problems of Gimbal
	/// lock that occur with Euler angles
	/// </summary>
	public class Quaternion
	{
		/// <summary>
		/// Plain mutable doubles with w as the scalar part; outside the class they can be read only
		/// through the accessors below.
		/// </summary>
		private double mW;
		private double mX;
		private double mY;
		private double mZ;
		
		public double w() // JavaToDotNetAdapter
		{
			return mW;
		}
		
		public double x() // JavaToDotNetAdapter
		{
			return mX;
		}
		
		public double y() // JavaToDotNetAdapter
		{
			return mY;
		}
		
		public double z() // JavaToDotNetAdapter
		{
			return mZ;
		}

		#region AngleAxis
		/// <summary>
		/// Immutable result of toAngleAxis: the angle in radians, in [0, 2π] because it is
		/// 2·acos(w), plus the normalised axis.
		/// </summary>
		public class AngleAxis
		{
			public readonly double ax;
			public readonly double ay;
			public readonly double az;
			public readonly double angle;

			public AngleAxis(double angle, double ax, double ay, double az)
			{
				this.angle = angle;
				this.ax = ax;
				this.ay = ay;
				this.az = az;
			}
			
		    public virtual Object MemberwiseClone()
		    {
		    	  com.ms.vjsharp.lang.ObjectImpl.clone(this);
			    return base.MemberwiseClone();
		    }
			
			public override String ToString() // JavaToDotNetAdapter
			{
			     return com.ms.vjsharp.lang.ObjectImpl.jloToString((object)this);
			}

		}
		
		/// <summary>
		/// Angle-axis value for a rotation with no defined axis: angle 0 about (1, 0, 0), returned
		/// when the vector part is zero.
		/// </summary>
		public class AnyAxis : AngleAxis
		{
			public AnyAxis()
				: base(0, 1, 0, 0)
			{
			}
		}
		#endregion //AngleAxis

		#region Pair
		/// <summary>
		/// Two quaternions returned together by intermediate: a is built from the positive tangent
		/// term and b from the negated one.
		/// </summary>
		public class Pair
		{
			public readonly Quaternion a;
			public readonly Quaternion b;

			public Pair(Quaternion a, Quaternion b)
			{
				this.a = a;
				this.b = b;
			}
			
		    public virtual Object MemberwiseClone()
		    {
		    	  com.ms.vjsharp.lang.ObjectImpl.clone(this);
			    return base.MemberwiseClone();
		    }
			
			public override String ToString() // JavaToDotNetAdapter
			{
			     return com.ms.vjsharp.lang.ObjectImpl.jloToString((object)this);
			}
		}
		#endregion //Pair

		/// <summary>
		/// Both are shared instances whose fields can still be changed through set, negate or the
		/// Local methods, which would alter them for every user; the static inverse returns Zero
		/// itself. Identity is (w=1, 0, 0, 0), the no-rotation value.
		/// </summary>
		public static readonly Quaternion Zero = new Quaternion(0, 0, 0, 0);
		public static readonly Quaternion Identity = new Quaternion();

		private const double HALF_PI = Math.PI / 2;
		/// <summary>
		/// Below this, exp, log and the static slerps treat a sine as zero rather than divide by
		/// it; the instance slerps use 0.1 instead.
		/// </summary>
		private const double EPSILON = 0.001;


		#region Basics

		/// <summary>
		/// Arguments arrive in w, x, y, z order but set takes x, y, z, w, so the call reorders them
		/// so each lands in its own field.
		/// </summary>
		public Quaternion(double w, double x, double y, double z)
		{
			set(x, y, z, w);
		}
		
		public Quaternion(Quaternion q)
			: this(q.mW, q.mX, q.mY, q.mZ)
		{
		}
		
		public Quaternion()
			: this(1, 0, 0, 0)
		{
		}
		
		/// <summary>
		/// Stores a copy of static slerp(interp, q1, q2): interp 0 gives q1 and 1 gives q2, except
		/// that nearly equal or nearly opposite inputs give q1 for any interp.
		/// </summary>
		public Quaternion(double interp, Quaternion q1, Quaternion q2)
			: this(slerp(interp, q1, q2))
		{
		}

		public virtual void set(double x, double y, double z, double w)
		{
			mX = x;
			mY = y;
			mZ = z;
			mW = w;
		}

		public virtual Quaternion set(Quaternion q)
		{
			this.mX = q.mX;
			this.mY = q.mY;
			this.mZ = q.mZ;
			this.mW = q.mW;
			return this;
		}
		#endregion //Basics


		#region Euler angles

		//Setup the quaternion to perform a rotation
		//of (x, y, z) radians around the three axis

		/// <summary>
		/// Constructs quaternion from Euler angles (in radians).
		/// </summary>
		public Quaternion(float[] angles)
		{
			// Throws IllegalArgumentException unless exactly three angles are given; each is taken
			// as radians.
			fromAngles(angles);
		}

		/// <summary>
		/// Each angle is halved, and the sines and cosines are combined as the product of three
		/// single-axis rotations, so the result is unit length for finite input. Example:
		/// fromAngles(0, 0, π) has sinZ = 1, cosZ = 0 and sinX = sinY = 0, giving mX = mY = 0, mZ =
		/// 1, mW = 0, a half turn about z.
		/// </summary>
		public virtual void fromAngles(double xAngle, double yAngle, double zAngle)
		{
			double angle;

			angle = (xAngle * 0.5);
			double sinX = (double) java.lang.Math.sin(angle);
			double cosX = (double) java.lang.Math.cos(angle);

			angle = (yAngle * 0.5);
			double sinY = (double) java.lang.Math.sin(angle);
			double cosY = (double) java.lang.Math.cos(angle);

			angle = (zAngle * 0.5);
			double sinZ = (double) java.lang.Math.sin(angle);
			double cosZ = (double) java.lang.Math.cos(angle);

			double cosXcosY = cosX*cosY;
			double sinXsinY = sinX*sinY;

			mX = sinX*cosY*cosZ - cosX*sinY*sinZ;
			mY = cosX*sinY*cosZ + sinX*cosY*sinZ;
			mZ = cosXcosY*sinZ - sinXsinY*cosZ;
			mW = cosXcosY*cosZ + sinXsinY*sinZ;
		}

		/// <summary>
		/// A null array is replaced by a new one; a non-null array must have length three. Slot 1
		/// receives the angle labelled roll, slot 2 pitch and slot 0 yaw.
		/// </summary>
		public virtual double[] toAngles(double[] angles)
		{
			if (angles == null)
				angles = new double[3];
			else if (angles.Length != 3)
				throw new java.lang.IllegalArgumentException("Angles array must have three elements");

			double sqw = mW*mW;
			double sqx = mX*mX;
			double sqy = mY*mY;
			double sqz = mZ*mZ;
			double unit = sqx + sqy + sqz + sqw; // if normalised is one, otherwise is correction factor
			double test = mX*mY + mZ*mW;

			// test reaches 0.5·unit when pitch is ±90°, where the other two angles cannot be
			// separated; the 0.499 cutoff also keeps asin's argument in the general branch within
			// ±0.998. Example: a 90° turn about z has w = z = 0.7071, so test = 0.5, and this
			// branch sets slot 2 to π/2, slot 0 to 0 and slot 1 to 2·atan2(0, 0.7071) = 0.
			if (test > 0.499*unit) 
			{ // singularity at north pole
				angles[1] = 2 * (double) java.lang.Math.atan2(mX, mW);
				angles[2] = (double) HALF_PI;
				angles[0] = 0;
			}
			else if (test < -0.499*unit) 
			{ // singularity at south pole
				angles[1] = -2 * (double) java.lang.Math.atan2(mX, mW);
				angles[2] = (double) - HALF_PI;
				angles[0] = 0;
			}
			else 
			{
				// Identity example: test = 0 and unit = 1, so every atan2 and asin call here
				// returns 0.
				angles[1] = (double) java.lang.Math.atan2(2 * mY * mW - 2 * mX * mZ, sqx - sqy - sqz + sqw); // roll
				angles[2] = (double) java.lang.Math.asin(2 * test/unit); // pitch
				angles[0] = (double) java.lang.Math.atan2(2 * mX * mW - 2 * mY * mZ, -sqx + sqy - sqz + sqw); // yaw
			}
			return angles;
		}
		
		public virtual void fromAngles(float[] angles)
		{
			if (angles.Length != 3)
				throw new java.lang.IllegalArgumentException("Angles array must have three elements");

			fromAngles(angles[0], angles[1], angles[2]);
		}

		#endregion //Euler angles
		
		#region Matrix

		/// <summary>
		/// Builds a quaternion from the Matrix that represents a rotation
		/// </summary>
		public virtual void fromRotationMatrix(Matrix matrix)
		{
			// Reads the upper-left 3×3 of matrix.matrix, first index being the row, the same
			// layout that toRotationMatrix writes.
			fromRotationMatrix(matrix.matrix[0][0], matrix.matrix[0][1], matrix.matrix[0][2], matrix.matrix[1][0], matrix.matrix[1][1], matrix.matrix[1][2], matrix.matrix[2][0], matrix.matrix[2][1], matrix.matrix[2][2]);
		}

		/// <summary>
		/// For a proper rotation tr equals 4w², so when it is positive w = √tr/2 and s = 1/(4w)
		/// scales the off-diagonal differences. Example: the identity matrix gives tr = 4, s =
		/// 0.25, w = 1 and x = y = z = 0.
		/// </summary>
		private void fromRotationMatrix(double m00, double m01, double m02, double m10, double m11, double m12, double m20, double m21, double m22)
		{
			double tr = m00 + m11 + m22 + 1;

			if (tr > 0)
			{
				double s = 0.5/(double) java.lang.Math.sqrt(tr);
				mW = 0.25/s;
				mX = (m21 - m12)*s;
				mY = (m02 - m20)*s;
				mZ = (m10 - m01)*s;
			}
			else if (m00 > m11 && m00 > m22)
			{
				// Otherwise the largest diagonal element chooses which of x, y or z comes from the
				// square root, keeping s well away from zero before it divides the other terms.
				// Example: a half turn about x has diagonal (1, −1, −1), so tr = 0, this branch
				// runs with s = √4·2 = 4, and it yields x = 1, y = z = w = 0.
				double s = (double) java.lang.Math.sqrt(1.0 + m00 - m11 - m22) * 2;
				mX =  0.25 * s;
				mY =  (m01 + m10)/s;
				mZ =  (m02 + m20)/s;
				mW =  (m12 - m21)/s;
			}
			else if (m11 > m22)
			{
				double s = (double) java.lang.Math.sqrt(1.0 + m11 - m00 - m22) * 2;
				mX =  (m01 + m10)/s;
				mY =  0.25 * s;
				mZ =  (m12 + m21)/s;
				mW =  (m02 - m20)/s;
			}
			else
			{
				double s = (double) java.lang.Math.sqrt(1.0 + m22 - m00 - m11) * 2;
				mX =  (m02 + m20)/s;
				mY =  (m12 + m21)/s;
				mZ =  0.25 * s;
				mW =  (m01 - m10)/s;
			}		
		}

		/// <summary>
		/// Writes the rotation of this quaternion into the upper-left 3x3
		/// of the given Matrix and returns it.
		/// </summary>
		public virtual Matrix toRotationMatrix(Matrix result)
		{
			// Uses the unit-quaternion formula, so a non-unit quaternion does not give a rotation
			// matrix. Only the nine upper-left entries of result are written; any other entries
			// keep their previous values. Example: Identity makes every product term 0, giving the
			// 3×3 identity.
			double xs = 2 * mX;
			double ys = 2 * mY;
			double zs = 2 * mZ;
			double xw = mW * xs;
			double yw = mW * ys;
			double zw = mW * zs;
			double xx = mX * xs;
			double xy = mX * ys;
			double xz = mX * zs;
			double yy = mY * ys;
			double yz = mY * zs;
			double zz = mZ * zs;

			result.matrix[0][0] = 1.0f - (yy + zz);
			result.matrix[0][1] = xy - zw;
			result.matrix[0][2] = xz + yw;
			result.matrix[1][0] = xy + zw;
			result.matrix[1][1] = 1.0f - (xx + zz);
			result.matrix[1][2] = yz - xw;
			result.matrix[2][0] = xz - yw;
			result.matrix[2][1] = yz + xw;
			result.matrix[2][2] = 1.0f - (xx + yy);
			return result;
		}

		public virtual Matrix toRotationMatrix()
		{
			// Allocates a new Matrix on each call; the other overload lets a caller reuse one.
			return toRotationMatrix(new Matrix());
		}
		#endregion //Matrix

		#region AngleAxis

		public virtual Quaternion fromAngleAxis(double angle, Vector axis)
		{
			// The axis is normalised through unit first, so any nonzero length is accepted.
			Vector normAxis = axis.unit();
			fromAngleNormalAxis(angle, normAxis);
			return this;
		}
		
		public virtual Quaternion fromAngleNormalAxis(double angle, Vector axis)
		{
			// The axis must already be unit length or the result is not a unit quaternion.
			// Example: angle π about (0, 0, 1) gives w = cos(π/2) ≈ 0 and z = 1.
			double halfAngle = 0.5f*angle;
			double fSin = (double) java.lang.Math.sin(halfAngle);
			mW = (double) java.lang.Math.cos(halfAngle);
			mX = fSin*axis.x();
			mY = fSin*axis.y();
			mZ = fSin*axis.z();
			return this;
		}

		public static Quaternion fromAngleAxis(double angle, double ax, double ay, double az)
		{
			// Same construction as fromAngleNormalAxis but into a new object, and (ax, ay, az) is
			// used as given without normalising.
			double halfAngle = 0.5 * angle;
			double fSin = (double) java.lang.Math.sin(halfAngle);
			double _w = (double) java.lang.Math.cos(halfAngle);
			double _x = fSin * ax;
			double _y = fSin * ay;
			double _z = fSin * az;
			return new Quaternion(_w, _x, _y, _z);
		}

		public virtual double toAngleAxis(Vector axis)
		{
			// A zero vector part has no axis to report, so the axis becomes (1, 0, 0) and the
			// angle 0.
			double sqrLength = mX*mX + mY*mY + mZ*mZ;
			if (sqrLength == 0.0)
			{
				axis.set(1.0f, 0.0f, 0.0f);
				return 0.0f;
			}

			// acos needs |w| ≤ 1, which holds for unit quaternions; the returned angle lies in [0,
			// 2π].
			double angle = 2.0*(double) java.lang.Math.acos(mW);
			double invLength = 1.0/((double) java.lang.Math.sqrt(sqrLength));
			axis.set(mX*invLength, mY*invLength ,mZ*invLength);
			return angle;
		}

		public static AngleAxis toAngleAxis(Quaternion q)
		{
			// Static form returns a new AngleAxis instead of filling a Vector, and AnyAxis when
			// the vector part is zero.
			double sqrLength = q.mX*q.mX + q.mY*q.mY + q.mZ*q.mZ;
			if (sqrLength > 0.0)
			{
				double angle = 2.0*java.lang.Math.acos(q.mW);
				double invLength = 1.0/java.lang.Math.sqrt(sqrLength);
				double _x = q.mX*invLength;
				double _y = q.mY*invLength;
				double _z = q.mZ*invLength;
				return new AngleAxis(angle, _x, _y, _z);
			}

			return new AnyAxis();
		}
		
		public AngleAxis toAngleAxis()
		{
			return toAngleAxis(this);
		}
		#endregion //AngleAxis

		#region Algebra
		public static Quaternion add(Quaternion a, Quaternion b)
		{
			// Component-wise sum; the result is generally not unit length even when both inputs
			// are.
			return new Quaternion(a.mW + b.mW, a.mX + b.mX, a.mY + b.mY, a.mZ + b.mZ);
		}
		
		public virtual Quaternion add(Quaternion q)
		{
			return new Quaternion(mW + q.mW, mX + q.mX, mY + q.mY, mZ + q.mZ);
		}

		/// <summary>
		/// Changes this object and returns it so calls can be chained.
		/// </summary>
		public virtual Quaternion addLocal(Quaternion q)
		{
			mX += q.mX;
			mY += q.mY;
			mZ += q.mZ;
			mW += q.mW;

			return this;
		}

		public static Quaternion subtract(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.mW - b.mW, a.mX - b.mX, a.mY - b.mY, a.mZ - b.mZ);
		}
		
		public virtual Quaternion subtract(Quaternion q)
		{
			return new Quaternion(mW - q.mW, mX - q.mX, mY - q.mY, mZ - q.mZ);
		}
		
		public virtual Quaternion subtractLocal(Quaternion q)
		{
			mX -= q.mX;
			mY -= q.mY;
			mZ -= q.mZ;
			mW -= q.mW;

			return this;
		}

		public static Quaternion multiply(Quaternion a, Quaternion b)
		{
			// Hamilton product a·b. Order matters: for unit inputs, applying the result to a
			// vector rotates by b first and then by a.
			return new Quaternion(
				a.mW*b.mW - a.mX*b.mX - a.mY*b.mY - a.mZ*b.mZ,
				a.mW*b.mX + a.mX*b.mW + a.mY*b.mZ - a.mZ*b.mY,
				a.mW*b.mY + a.mY*b.mW + a.mZ*b.mX - a.mX*b.mZ,
				a.mW*b.mZ + a.mZ*b.mW + a.mX*b.mY - a.mY*b.mX);
		}
		
		public Quaternion multiply(Quaternion q)
		{
			return multiply(this, q);
		}
		
		public virtual Quaternion mult(Quaternion q)
		{
			return mult(q, null);
		}
		
		public virtual Quaternion mult(Quaternion q, Quaternion res)
		{
			if (res == null)
				res = new Quaternion();
			
			// Computes this·q, the same product as multiply, into res. Fields of res are written
			// while this and q are still being read, so res must be a different object from both.
			double qw = q.mW, qx = q.mX, qy = q.mY, qz = q.mZ;
			res.mX = mX * qw + mY * qz - mZ * qy + mW * qx;
			res.mY = -mX * qz + mY * qw + mZ * qx + mW * qy;
			res.mZ = mX * qy - mY * qx + mZ * qw + mW * qz;
			res.mW = -mX * qx - mY * qy - mZ * qz + mW * qw;
			return res;
		}

		/// <summary>
		/// Applies rotation represented by given matrix to this quaternion
		/// </summary>
		public virtual void apply(Matrix matrix)
		{
			// The current value is saved first because fromRotationMatrix overwrites it; the final
			// value is the saved quaternion times the one read from matrix.
			double qw = w(), qx = x(), qy = y(), qz = z();

			this.fromRotationMatrix(matrix);
			
			double rw = w(), rx = x(), ry = y(), rz = z();
			this.mX = qx * rw + qy * rz - qz * ry + qw * rx;
			this.mY = -qx * rz + qy * rw + qz * rx + qw * ry;
			this.mZ = qx * ry - qy * rx + qz * rw + qw * rz;
			this.mW = -qx * rx - qy * ry - qz * rz + qw * rw;
		}

		/// <summary>
		/// Sets a quaternion from 3 axes
		/// </summary>
		public virtual void fromAxes(Vector[] axis)
		{
			// Throws IllegalArgumentException unless exactly three axes are given.
			if (axis.Length != 3)
				throw new java.lang.IllegalArgumentException("Axis array must have three elements");

			fromAxes(axis[0], axis[1], axis[2]);
		}

		/// <summary>
		/// Sets a quaternion from 3 axes
		/// </summary>
		public virtual void fromAxes(Vector xAxis, Vector yAxis, Vector zAxis)
		{
			// Each axis becomes one column of the rotation matrix, so the axes must be orthonormal
			// for the result to be a rotation; toAxes reads the same columns back.
			this.fromRotationMatrix(xAxis.x(), yAxis.x(), zAxis.x(),
					xAxis.y(), yAxis.y(), zAxis.y(),
					xAxis.z(), yAxis.z(), zAxis.z());
		}

		public virtual void toAxes(Vector[] axis)
		{
			// axis needs at least three slots; each existing element is handed to column and
			// replaced by what column returns.
			Matrix rotation = toRotationMatrix(new Matrix());

			axis[0] = rotation.column(0, axis[0]);
			axis[1] = rotation.column(1, axis[1]);
			axis[2] = rotation.column(2, axis[2]);
		}

		public virtual Vector mult(Vector v)
		{
			return mult(v, null);
		}

		/// <summary>
		/// Multiplies this quaternion by a specified vector and stores result
		/// in that vector
		/// </summary>
		public virtual Vector multLocal(Vector v)
		{
			// Expands q·v·q* into three polynomials that all use the original components of v,
			// which only the final set overwrites. For a non-unit quaternion the rotated vector is
			// also scaled by its squared norm.
			double xx = mW*mW*v.x() + 2*mY*mW*v.z() - 2*mZ*mW*v.y() +
				mX*mX*v.x() + 2*mY*mX*v.y() + 2*mZ*mX*v.z() -
				mZ*mZ*v.x() - mY*mY*v.x();
			double yy = 2*mX*mY*v.x() + mY*mY*v.y() + 2*mZ*mY*v.z() +
				2*mW*mZ*v.x() - mZ*mZ*v.y() + mW*mW*v.y() -
				2*mX*mW*v.z() - mX*mX*v.y();
			double zz = 2*mX*mZ*v.x() + 2*mY*mZ*v.y() + mZ*mZ*v.z() -
				2*mW*mY*v.x() - mY*mY*v.z() + 2*mW*mX*v.y() -
				mX*mX*v.z() + mW*mW*v.z();

			v.set(xx, yy, zz);
			return v;
		}

		/// <summary>
		/// Multiplies this quaternion by the passed in quaternion in the order
		/// given and stores the result in this quaternion.
		/// </summary>
		public virtual Quaternion multLocal(Quaternion q)
		{
			// Both operands are copied into locals before any field is written, so q may be this
			// itself.
			double qw = this.mW, qx = this.mX, qy = this.mY, qz = this.mZ;
			double rw = q.mW, rx = q.mX, ry = q.mY, rz = q.mZ;

			double x = qx*rw + qy*rz - qz*ry + qw*rx;
			double y = -qx*rz + qy*rw + qz*rx + qw*ry;
			double z = qx*ry - qy*rx + qz*rw + qw*rz;
			mW = -qx*rx - qy*ry - qz*rz + qw*rw;
			mX = x;
			mY = y;
			mZ = z;
			return this;
		}

		/// <summary>
		/// Multiplies this quaternion by the passed in quaternion in the order
		/// given and stores the result in this quaternion.
		/// </summary>
		public virtual Quaternion multLocal(float qx, float qy, float qz, float qw)
		{
			// Same product as the Quaternion overload, with the right operand given as float
			// components in x, y, z, w order.
			double oqw = this.mW, oqx = this.mX, oqy = this.mY, oqz = this.mZ;
			double x = oqx*qw + oqy*qz - oqz*qy + oqw*qx;
			double y = -oqx*qz + oqy*qw + oqz*qx + oqw*qy;
			double z = oqx*qy - oqy*qx + oqz*qw + oqw*qz;
			mW = -oqx*qx - oqy*qy - oqz*qz + oqw*qw;
			mX = x;
			mY = y;
			mZ = z;
			return this;
		}

		public virtual Vector mult(Vector v, Vector store)
		{
			// A null store gets a new Vector. The components of v are copied into locals before
			// store.set, so store may be v itself; a zero vector skips the polynomials.
			if (store == null)
				store = new Vector(Vector.Zero);
			if (v.x() == 0 && v.y() == 0 && v.z() == 0)
			{
				store.set(0, 0, 0);
			}
			else
			{
				double vx = v.x(), vy = v.y(), vz = v.z();
				double xx = mW*mW*vx + 2*mY*mW*vz - 2*mZ*mW*vy +
					mX*mX*vx + 2*mY*mX*vy + 2*mZ*mX*vz -
					mZ*mZ*vx - mY*mY*vx;
				double yy = 2*mX*mY*vx + mY*mY*vy + 2*mZ*mY*vz +
					2*mW*mZ*vx - mZ*mZ*vy + mW*mW*vy -
					2*mX*mW*vz - mX*mX*vy;
				double zz = 2*mX*mZ*vx + 2*mY*mZ*vy + mZ*mZ*vz -
					2*mW*mY*vx - mY*mY*vz + 2*mW*mX*vy -
					mX*mX*vz + mW*mW*vz;

				store.set(xx, yy, zz);
			}
			return store;
		}

		/// <summary>
		/// Returns a new scaled quaternion; multLocal(float) scales this one in place.
		/// </summary>
		public virtual Quaternion mult(float scalar)
		{
			return new Quaternion(scalar*mW, scalar*mX, scalar*mY, scalar*mZ);
		}

		public virtual Quaternion multLocal(float scalar)
		{
			mW *= scalar;
			mX *= scalar;
			mY *= scalar;
			mZ *= scalar;
			return this;
		}
		
		public static Quaternion scale(Quaternion q, double c)
		{
			return new Quaternion(q.mW*c, q.mX*c, q.mY*c, q.mZ*c);
		}
		
		public Quaternion scale(double c)
		{
			return scale(this, c);
		}
		
		/// <summary>
		/// q and −q stand for the same rotation, but Equals treats them as different.
		/// </summary>
		public static Quaternion negate(Quaternion q)
		{
			return new Quaternion(-q.mW, -q.mX, -q.mY, -q.mZ);
		}
		#endregion //Algebra

		#region Norms
		public static double dot(Quaternion a, Quaternion b)
		{
			// For unit quaternions this is the cosine of half the angle between the two rotations;
			// the slerps use its sign to choose the shorter arc.
			return a.mW*b.mW + a.mX*b.mX + a.mY*b.mY + a.mZ*b.mZ;
		}

		public static double norm(Quaternion q)
		{
			return dot(q, q);
		}
		
		public virtual double dot(Quaternion q)
		{
			return mW*q.mW + mX*q.mX + mY*q.mY + mZ*q.mZ;
		}

		public virtual double norm()
		{
			// Squared length with no square root: a unit quaternion gives 1 and (2, 0, 0, 0) gives
			// 4.
			return mW*mW + mX*mX + mY*mY + mZ*mZ;
		}

		/// <summary>
		/// Normalise the quaternion in-place
		/// </summary>
		public virtual void normalize()
		{
			// Scales by 1/√norm; for a zero quaternion n is infinite and all components become
			// NaN.
			double n = 1.0/java.lang.Math.sqrt(norm());
			mX *= n;
			mY *= n;
			mZ *= n;
			mW *= n;
		}
		#endregion //Norms

		#region Inverse

		public static Quaternion inverse(Quaternion q)
		{
			// The conjugate is divided by the squared length, so q times the result is Identity.
			// Example: (2, 0, 0, 0) has norm 4 and gives (0.5, 0, 0, 0). A zero quaternion returns
			// the shared Zero instance.
			double norm = q.mW*q.mW + q.mX*q.mX + q.mY*q.mY + q.mZ*q.mZ;
			if (norm > 0.0)
			{
				norm = 1.0/norm;
				return new Quaternion(q.mW*norm, -q.mX*norm, -q.mY*norm, -q.mZ*norm);
			}

			return Zero;
		}
		
		public virtual Quaternion inverse()
		{
			// Same as the static form, except that a zero quaternion returns null.
			double norm = this.norm();
			if(norm > 0.0)
			{
				double invNorm = 1.0/norm;
				return new Quaternion(mW*invNorm, -mX*invNorm, -mY*invNorm, -mZ*invNorm);
			}

			return null;
		}

		public virtual Quaternion inverseLocal()
		{
			// A zero quaternion is left unchanged; otherwise the vector part is multiplied by
			// −1/norm and w by +1/norm.
			double norm = this.norm();
			if (norm > 0.0) 
			{
				double invNorm = 1.0/norm;
				mX *= -invNorm;
				mY *= -invNorm;
				mZ *= -invNorm;
				mW *= invNorm;
			}
            return this;
		}

		public Quaternion unitInverse()
		{
			//  assert:  unitInverse(q) == inverse(q)   for all unit q
			return new Quaternion(mW, -mX, -mY, -mZ);
		}


		public virtual void negate()
		{
			mX *= -1;
			mY *= -1;
			mZ *= -1;
			mW *= -1;
		}
		#endregion //Inverse


		#region Misc

		public static Quaternion exp(Quaternion q)
		{
			// Treats q as a pure vector part v (w is ignored) and returns (cos|v|, sin|v|·v/|v|).
			// When |sin| < EPSILON the vector part is copied unscaled, which also avoids dividing
			// by a zero magnitude. Example: v = (π/2, 0, 0) gives sin 1, cos 0 and scale 0.6366,
			// so the result is (w=0, x=1).
			double magnitude = java.lang.Math.sqrt(q.mX*q.mX + q.mY*q.mY + q.mZ*q.mZ);
			double sinThetaDivTheta = java.lang.Math.sin(magnitude);
			double cosTheta = java.lang.Math.cos(magnitude);

			double x = q.mX;
			double y = q.mY;
			double z = q.mZ;

			if (java.lang.Math.abs(sinThetaDivTheta) >= EPSILON)
			{
				double scale = sinThetaDivTheta/magnitude;
				x = scale*q.mX;
				y = scale*q.mY;
				z = scale*q.mZ;
			}

			return new Quaternion(cosTheta, x, y, z);
		}
		
		public Quaternion exp()
		{
			return exp(this);
		}
		
		public static Quaternion log(Quaternion q)
		{
			// w is always 0 and the vector part is scaled by θ/sinθ with θ = acos(w). It is copied
			// unchanged when |w| ≥ 1 or sinθ < EPSILON. Example: (w=0, x=1) gives θ = π/2 and
			// scale π/2, so the result (0, π/2, 0, 0) undoes the exp example.
			double w = 0.0f;
			double x = q.mX;
			double y = q.mY;
			double z = q.mZ;

			if (java.lang.Math.abs(q.mW) < 1.0)
			{
				double theta = java.lang.Math.acos(q.mW);
				double sinTheta = java.lang.Math.sin(theta);

				if (java.lang.Math.abs(sinTheta) >= EPSILON)
				{
					double scale = theta / sinTheta;
					x = scale * q.mX;
					y = scale * q.mY;
					z = scale * q.mZ;
				}
			}

			return new Quaternion(w, x, y, z);
		}
		
		public Quaternion log()
		{
			return log(this);
		}

		/// <summary>
		/// Checks if the two quaternions are equal.
		///
		/// @param q
		///            the quaternion to compare to.
		/// @return true if the objects are equal, false if not.
		/// </summary>
		public override bool Equals(System.Object o)
		{
			// Exact comparison with ==, so values that differ only by rounding are unequal.
			return (o != null && (o is Quaternion) && equals((Quaternion) o));
		}
		
		public virtual bool equals(Quaternion q)
		{
			return (mW == q.mW && mX == q.mX && mY == q.mY && mZ == q.mZ);
		}

		/// <summary>
		/// Combines the component values into a hash code.
		/// </summary>
		/// <returns>
		/// Hash value for this Quaternion object based on its values
		/// </returns>
		public override int GetHashCode()
		{
			// Each component is narrowed to float before hashing, so doubles that round to the
			// same float share a hash.
			int hash = 37;
			hash = 37*hash + java.lang.Float.floatToIntBits((float) mX);
			hash = 37*hash + java.lang.Float.floatToIntBits((float) mY);
			hash = 37*hash + java.lang.Float.floatToIntBits((float) mZ);
			hash = 37*hash + java.lang.Float.floatToIntBits((float) mW);

			return hash;
		}
		
		public override String ToString() // JavaToDotNetAdapter
		{
		    // Prints in x, y, z, w order, unlike the w-first constructor.
		    return new java.lang.StringBuffer().append("[x=").append(mX).append(" y=").append(mY).append(" z=").append(mZ).append(" w=").append(mW).append("]").ToString();
		}

		/// <summary>
		/// Multiply vector by the rotation matrix of quaternion
		/// </summary>
		public static double[] multiply(Quaternion q, double px, double py, double pz)
		{
			// Builds the full rotation matrix, which assumes a unit q, and multiplies the column
			// vector (px, py, pz); it returns a new three-element array.
			double[][] m = q.toRotationMatrix().matrix;

			double[] product = new double[3];
			product[0] = m[0][0] * px + m[0][1] * py + m[0][2] * pz;
			product[1] = m[1][0] * px + m[1][1] * py + m[1][2] * pz;
			product[2] = m[2][0] * px + m[2][1] * py + m[2][2] * pz;

			return product;
		}

	    public virtual Object MemberwiseClone()
	    {
	    	com.ms.vjsharp.lang.ObjectImpl.clone(this);
		    return base.MemberwiseClone();
	    }
		#endregion //Misc

		#region Spherically linear interpolations

		/// <summary>
		/// Spherically linear interpolation between q1 and q2, stored in
		/// this quaternion.
		/// </summary>
		public virtual Quaternion slerp(Quaternion q1, Quaternion q2, float t)
		{
			// Identical inputs are copied straight into this.
			if (q1.mX == q2.mX && q1.mY == q2.mY && q1.mZ == q2.mZ && q1.mW == q2.mW)
			{
				set(q1);
				return this;
			}

			double result = q1.mX * q2.mX + q1.mY * q2.mY + q1.mZ * q2.mZ + q1.mW * q2.mW;
			// A negative dot puts q2 on the far hemisphere, so q2 is negated in place to take the
			// shorter arc; the caller's object changes.
			if (result < 0.0)
			{
				q2.mX = -q2.mX;
				q2.mY = -q2.mY;
				q2.mZ = -q2.mZ;
				q2.mW = -q2.mW;
				result = -result;
			}

			double scale0 = 1 - t;
			double scale1 = t;
			// When 1 − dot ≤ 0.1 the rotations are close and the plain weights 1 − t and t are
			// kept, so the result is not renormalised. Example: dot 0 and t = 0.5 give θ = π/2 and
			// both weights sin(π/4) ≈ 0.7071.
			if ((1 - result) > 0.1)
			{
				double theta = java.lang.Math.acos(result);
				double invSinTheta = 1.0 / java.lang.Math.sin(theta);
				scale0 = java.lang.Math.sin((1 - t) * theta) * invSinTheta;
				scale1 = java.lang.Math.sin(t * theta) * invSinTheta;
			}

			mX = scale0 * q1.mX + scale1 * q2.mX;
			mY = scale0 * q1.mY + scale1 * q2.mY;
			mZ = scale0 * q1.mZ + scale1 * q2.mZ;
			mW = scale0 * q1.mW + scale1 * q2.mW;
			return this;
		}

		/// <summary>
		/// Spherically linear interpolation between this quaternion and q2,
		/// stored in this quaternion.
		/// </summary>
		public virtual void slerp(Quaternion q2, float changeAmnt)
		{
			// Equal inputs leave this unchanged.
			if (mX == q2.mX && mY == q2.mY && mZ == q2.mZ && mW == q2.mW)
				return;

			double result = mX * q2.mX + mY * q2.mY + mZ * q2.mZ + mW * q2.mW;
			// As in the three-argument form, q2 is negated in place when the dot is negative, and
			// this object's own components serve as the start point.
			if (result < 0.0)
			{
				q2.mX = -q2.mX;
				q2.mY = -q2.mY;
				q2.mZ = -q2.mZ;
				q2.mW = -q2.mW;
				result = -result;
			}

			double scale0 = 1 - changeAmnt;
			double scale1 = changeAmnt;
			if ((1 - result) > 0.1f)
			{
				double theta = java.lang.Math.acos(result);
				double invSinTheta = 1.0 / java.lang.Math.sin(theta);
				scale0 = java.lang.Math.sin((1 - changeAmnt) * theta) * invSinTheta;
				scale1 = java.lang.Math.sin(changeAmnt * theta) * invSinTheta;
			}

			mX = scale0 * mX + scale1 * q2.mX;
			mY = scale0 * mY + scale1 * q2.mY;
			mZ = scale0 * mZ + scale1 * q2.mZ;
			mW = scale0 * mW + scale1 * q2.mW;
		}

		/// <summary>
		/// Spherically linear interpolation between two quaternions.
		/// Parameter t belongs to [0, 1].
		/// </summary>
		public static Quaternion slerp(double t, Quaternion p, Quaternion q, bool shortest)
		{
			// Clamping keeps acos defined when rounding pushes the dot just past ±1.
			double cosAngle = p.dot(q);
			if (cosAngle < -1.0) cosAngle = -1.0;
			else if (cosAngle > 1.0) cosAngle = 1.0;
			// With shortest true, a negative dot negates the caller's q in place; with false the
			// longer arc is kept.
			if (cosAngle < 0.0f)
			{
				if (shortest)
				{
					cosAngle = -cosAngle;
					q.negate();
				}
			}

			double angle = java.lang.Math.acos(cosAngle);
			double sinAngle = java.lang.Math.sin(angle);

			// Nearly equal inputs, or nearly opposite ones when shortest is false, return a copy
			// of p for any t. Example: at angle π/2 and t = 0.5, both coefficients are sin(π/4)/1
			// ≈ 0.7071.
			if (sinAngle < EPSILON)
			{
				return new Quaternion(p);
			}

			double coeff_p = java.lang.Math.sin((1.0f - t) * angle) / sinAngle;
			double coeff_q = java.lang.Math.sin(t * angle) / sinAngle;

			return new Quaternion(
				coeff_p * p.mW + coeff_q * q.mW,
				coeff_p * p.mX + coeff_q * q.mX,
				coeff_p * p.mY + coeff_q * q.mY,
				coeff_p * p.mZ + coeff_q * q.mZ);
		}
		
		/// <summary>
		/// Spherically linear interpolation between two quaternions.
		/// Parameter t belongs to [0, 1].
		/// </summary>
		public static Quaternion slerp(double t, Quaternion p, Quaternion q)
		{
			return slerp(t, p, q, false);
		}
		
		public static Quaternion slerpExtraSpins(double t, Quaternion p, Quaternion q, int extraSpins)
		{
  			// No hemisphere flip is made, and the near-parallel case returns p itself rather than
  			// a copy.
  			double cosAngle = p.dot(q);
			if (cosAngle < -1.0) cosAngle = -1.0;
			else if (cosAngle > 1.0) cosAngle = 1.0;
			
			double angle = java.lang.Math.acos(cosAngle);
			double sinAngle = java.lang.Math.sin(angle);
    
			if (sinAngle < EPSILON)
   			{
				return p;
   			}
  
			// The phase pushes the sine arguments so the path winds around extra times. At t = 1,
			// coeff_p = sin(−π·extraSpins)/sinAngle = 0 and coeff_q = (−1)^extraSpins, so one
			// extra spin ends at −q, the same rotation as q.
			double phase = (double) (Math.PI * extraSpins *  t);
			
			double inv_sin_angle = 1.0f / sinAngle;
			double coeff_p = java.lang.Math.sin((1.0f - t) * angle - phase) * inv_sin_angle;
			double coeff_q = java.lang.Math.sin(t * angle + phase) * inv_sin_angle;;

			return new Quaternion(
				coeff_p * p.mW + coeff_q * q.mW,
				coeff_p * p.mX + coeff_q * q.mX,
				coeff_p * p.mY + coeff_q * q.mY,
				coeff_p * p.mZ + coeff_q * q.mZ);
		}
		
		/// <summary>
		/// For Spherical Quadratic Interpolation 
		/// </summary>
		public static Pair intermediate(Quaternion q0, Quaternion q1, Quaternion q2)
		{
			// unitInverse serves as the inverse, so all three inputs must be unit quaternions. e0
			// and e1 are the relative rotations q0→q1 and q1→q2; a quarter of the difference of
			// their logs is exponentiated and applied after q1 with both signs.
			Quaternion q0inv = q0.unitInverse();
			Quaternion q1inv = q1.unitInverse();

			Quaternion e0 = q0inv.multiply(q1);
			Quaternion e1 = q1inv.multiply(q2);
			Quaternion sum = e0.log().subtract(e1.log()).scale(0.25);

			Quaternion neg = negate(sum);

			return new Pair(q1.multiply(sum.exp()),q1.multiply(neg.exp()));
		}

		/// <summary>
		/// Spherical Quadratic Interpolation
		/// </summary>
		public static Quaternion squad(double t, Quaternion p, Quaternion a, Quaternion b, Quaternion q)
		{
			// Blends the outer slerp (p to q) with the inner one (a to b) by weight 2t(1 − t):
			// this is 0 at t = 0 and t = 1 and 0.5 at t = 0.5, so the curve starts at p and ends
			// at q.
			Quaternion T = slerp(t, p, q);
			Quaternion A = slerp(t, a, b);
			return slerp(2*t*(1-t), T, A);
		}
		#endregion //Spherically linear interpolations
	}
}
