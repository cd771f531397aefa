using System;
using com.ms.vjsharp.lang;

namespace java.util.concurrent.atomic
{
	/// <summary>
	/// Thread-safe int counter built on Interlocked operations.
	/// </summary>
	public class AtomicInteger :
		java.lang.Number, java.io.Serializable
	{
		/// <exception cref="java.lang.CloneNotSupportedException"></exception>
		public override System.Object MemberwiseClone()
		{
			System.Object result;
			result = base.MemberwiseClone();
			ObjectImpl.clone(this);

			return result;
		}

		public AtomicInteger()
			: this(0)
		{
		}

		public AtomicInteger(int initialValue)
			: base()
		{
			this.value = initialValue;
		}

		public int getAndIncrement()
		{
			int result = this.getAndAdd(1);

			return result;
		}

		public int getAndDecrement()
		{
			int result = this.getAndAdd(-1);

			return result;
		}

		public int getAndAdd(int delta)
		{
			// Interlocked.Add returns the new value; subtracting delta gives the old one. Example:
			// value 5, delta 3 gives Add 8, result 5. Overflow wraps.
			int result = System.Threading.Interlocked.Add(ref this.value, delta) - delta;

			return result;
		}

		public int incrementAndGet()
		{
			int result = this.addAndGet(1);

			return result;
		}

		public int decrementAndGet()
		{
			int result = this.addAndGet(-1);

			return result;
		}

		public int addAndGet(int delta)
		{
			int result = System.Threading.Interlocked.Add(ref this.value, delta);

			return result;
		}

		public int get()
		{
			// Plain read of an aligned int, which is atomic, though no memory barrier is issued.
			int result = this.value;

			return result;
		}

		public void set(int newValue)
		{

			System.Threading.Interlocked.Exchange(ref this.value, newValue);
		}

		public int setAndGet(int newValue)
		{
			// Despite the name, Exchange returns the previous value, not newValue.
			int result = System.Threading.Interlocked.Exchange(ref this.value, newValue);

			return result;
		}

		public bool compareAndSet(int expect, int update)
		{
			// CompareExchange returns the value seen before the swap; it equals expect only if the
			// swap happened.
			bool result = System.Threading.Interlocked.CompareExchange(ref this.value, update, expect) == expect;

			return result;
		}

		public bool weakCompareAndSet(int expect, int update)
		{
			// Same as compareAndSet; no weaker form is used.
			bool result = this.compareAndSet(expect, update);

			return result;
		}

		public override System.String ToString()
		{
			System.String result = StringImpl.valueOf(this.value);

			return result;
		}

		public override int intValue()
		{
			int result = this.value;

			return result;
		}

		public override long longValue()
		{
			return (long)this.value;
		}

		public override float floatValue()
		{
			return (float)this.value;
		}

		public override double doubleValue()
		{
			return (double)this.value;
		}

		private int value;
	}
}
