using System;
using System.Collections;
using java.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;

namespace lornevia.util
{
	public class Enumerator : IEnumerator
	{
		private	Iterator	iterator;
		private object cursor;
		public static IEnumerator EMPTY = new Enumerator(Collections.EMPTY_LIST);

		public Enumerator(Iterator iterator)
		{
			// The enumerator itself is the marker for "no current element", because null is a
			// valid element.
			cursor = this;
			this.iterator = iterator;
		}

		public Enumerator(Collection collection)
		{
			cursor = this;
			iterator = collection.iterator();
		}

		/// <summary>
		/// Whether there are more elements to return.
		/// 
		/// @return True if there are more elements left to enumerate.
		/// </summary>
		///
		public virtual bool MoveNext()
		{
			bool result;
			if (iterator.hasNext())
			{
				cursor = iterator.next();
				result = true;
			}
			else
			{
				// Returns to the marker once the iterator is exhausted. Current therefore throws
				// after the end as well as before the first MoveNext.
				cursor = this;
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Get the current element in the enumerator
		/// 
		/// @return element at the current index
		/// </summary>
		///
		public virtual object Current
		{
			get
			{
				if (cursor == this)
				{
					throw new java.lang.IllegalStateException();
				}
				return cursor;
			}
		}

		/// <summary>
		/// Enumerator can not be reset
		/// 
		/// @exception UnsupportedOperationException is always thrown
		/// 
		/// </summary>
		public virtual void Reset()
		{
			throw new UnsupportedOperationException();
		}

		public virtual System.Object MemberwiseClone()
		{
			object o = this;
			com.ms.vjsharp.lang.ObjectImpl.clone( o );
			return base.MemberwiseClone();
		}


		public override System.String ToString()
		{
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}


		/// <summary>
		/// Empty enumeration instance
		/// </summary>
		public class EmptyEnumerator : IEnumerator
		{
			/// <summary>
			/// Always false
			/// </summary>
			///
            public virtual bool MoveNext()
			{
				return false;
			}

			/// <summary>
			/// Always null
			/// </summary>
			///
			public virtual object Current
			{
				get
				{
					// Returns null instead of throwing, unlike Enumerator.Current.
					return null;
				}
			}

			/// <summary>
			/// Noop
			/// </summary>
			///
			public virtual void  Reset()
			{
			}

			public virtual System.Object MemberwiseClone()
			{
				object o = this;
				com.ms.vjsharp.lang.ObjectImpl.clone( o );
				return base.MemberwiseClone();
			}


			public override System.String ToString()
			{
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
