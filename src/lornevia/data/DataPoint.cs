/*
 * Holds an immutable tuple of integers whose hash is computed once at construction, compared by
 * value in Equals and ordered lexicographically in compareTo. Constructors copy a caller's array
 * or share another point's, and no method writes to point afterwards. The nested Span walks every
 * point inside a box of given extents in odometer order, handing out a new DataPoint per step.
 */
namespace lornevia.data
{
	using System;

	public sealed class DataPoint : ICloneable, java.lang.Comparable
	{
		/// <summary>
		/// Set by hash(), which reads point, so every constructor assigns point first.
		/// </summary>
		private readonly int hashValue;

		private readonly int[] point;

		public static readonly DataPoint EMPTY = new DataPoint(new int[0]);

		public DataPoint(int c0)
		{
			int[] values = new int[1];
			values[0] = c0;
			this.point = values;
			this.hashValue = this.hash();
		}

		public DataPoint(int c0, int c1)
		{
			int[] values = new int[2];
			values[0] = c0;
			values[1] = c1;
			this.point = values;
			this.hashValue = this.hash();
		}

		public DataPoint(int c0, int c1, int c2)
		{
			int[] values = new int[3];
			values[0] = c0;
			values[1] = c1;
			values[2] = c2;
			this.point = values;
			this.hashValue = this.hash();
		}

		/// <summary>
		/// Copies the array so later changes by the caller cannot alter the point or its cached
		/// hash; null gives rank 0.
		/// </summary>
		public DataPoint(int[] point)
		{
			if (point != null)
			{
				int[] copy = new int[point.Length];
				this.point = copy;
				java.lang.System.arraycopy(point, 0, copy, 0, point.Length);
			}
			else
			{
				this.point = DataPoint.EMPTY.point;
			}
			this.hashValue = this.hash();
		}

		/// <summary>The point of rank 0, which stands for the first entry of any view.</summary>
		public DataPoint() : this((int[]) null)
		{
		}

		/// <summary>
		/// Shares the array and hash rather than copying, relying on point never being written
		/// after construction.
		/// </summary>
		public DataPoint(DataPoint other)
		{
			if (other != null)
			{
				this.point = other.point;
				this.hashValue = other.hashValue;
			}
			else
			{
				this.point = DataPoint.EMPTY.point;
				this.hashValue = this.hash();
			}
		}

		public int @get(int i)
		{
			return this.point[i];
		}

		public int rank()
		{
			return this.point.Length;
		}

		public override bool Equals(object p)
		{
			DataPoint other = p as DataPoint;
			if (other == null)
			{
				return false;
			}
			if (this.point.Length != other.point.Length)
			{
				return false;
			}
			for (int index = 0; index < this.point.Length; index++)
			{
				if (this.point[index] != other.point[index])
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			return this.hashValue;
		}

		/// <summary>
		/// For (1,2): 17*37+1 = 630, then 630*37+2 = 23312.
		/// </summary>
		private int hash()
		{
			int result = 17;
			for (int index = 0; index < this.point.Length; index++)
			{
				result = (result * 37) + this.point[index];
			}
			return result;
		}

		/// <summary>
		/// The trailing comma is overwritten by ']', so (1,2) ends in "[1,2]" and rank 0 ends in
		/// "[]".
		/// </summary>
		public override string ToString()
		{
			java.lang.StringBuffer text = new java.lang.StringBuffer(com.ms.vjsharp.lang.ObjectImpl.getClass(this).getName()).append('[');
			for (int index = 0; index < this.point.Length; index++)
			{
				text.append(this.point[index]).append(',');
			}
			if (this.point.Length > 0)
			{
				text.setCharAt(text.length() - 1, ']');
			}
			else
			{
				text.append(']');
			}
			return text.ToString();
		}

		public int[] toArray()
		{
			int[] copy = new int[this.point.Length];
			java.lang.System.arraycopy(point, 0, copy, 0, this.point.Length);
			return copy;
		}

		/// <summary>
		/// Shallow: the clone shares point and hashValue with this instance.
		/// </summary>
		public new object MemberwiseClone()
		{
			try
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			catch (java.lang.CloneNotSupportedException)
			{
				throw new java.lang.InternalError(com.ms.vjsharp.lang.ObjectImpl.getClass(this).getName());
			}
		}

		object ICloneable.Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Returns the difference at the first differing coordinate, so (1,5) against (2,0) gives
		/// -1; null or a rank mismatch throws.
		/// </summary>
		public int compareTo(object o)
		{
			DataPoint other = (DataPoint)o;
			if (other == null)
			{
				throw new java.lang.IllegalArgumentException();
			}
			if (this.point.Length != other.point.Length)
			{
				throw new java.lang.IllegalArgumentException();
			}
			for (int index = 0; index < this.point.Length; index++)
			{
				int difference = this.point[index] - other.point[index];
				if (difference != 0)
				{
					return difference;
				}
			}
			return 0;
		}

		public class Span : java.util.Iterator
		{
			private readonly int[] _length;

			private int _dim;

			private readonly int[] _point;

			public Span(int[] len)
			{
				this._dim = 0;
				// Cloned so the caller can reuse or change its array during iteration.
				this._length = (int[])len.Clone();
				this._point = new int[this._length.Length];
			}

			/// <summary>
			/// A zero length in any dimension, or rank 0, gives no points; otherwise iteration ends
			/// when dimension 0 reaches its length.
			/// </summary>
			public virtual bool hasNext()
			{
				for (int index = 0; index < this._point.Length; index++)
				{
					if (this._point[index] >= this._length[index])
					{
						return false;
					}
				}
				return this._point.Length > 0;
			}

			/// <summary>
			/// Trailing dimensions about to overflow reset to 0 and carry left, while dimension 0
			/// is never reset. With lengths {2,3}, (0,2) becomes (1,0), and after (1,2) the point
			/// is (2,0), so six points come out.
			/// </summary>
			public virtual object next()
			{
				DataPoint current = new DataPoint(this._point);
				this._dim = this._point.Length - 1;
				while (this._dim > 0 && this._point[this._dim] + 1 >= this._length[this._dim])
				{
					this._point[this._dim] = 0;
					this._dim--;
				}
				this._point[this._dim] = this._point[this._dim] + 1;
				return current;
			}

			public virtual void remove()
			{
				throw new java.lang.UnsupportedOperationException();
			}
		}
	}
}
