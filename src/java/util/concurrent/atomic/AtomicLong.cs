using System;
using com.ms.vjsharp.lang;


namespace java.util.concurrent.atomic
{
	/// <summary>
	/// Thread-safe long counter built on Interlocked operations.
	/// </summary>
	public class AtomicLong :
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

		public AtomicLong()
			: this(0L)
		{
		}

		public AtomicLong(long initialValue)
			: base()
		{
			this.value = initialValue;
		}

		public long getAndIncrement()
		{
			long result = this.getAndAdd(1L);

			return result;
		}

		public long getAndDecrement()
		{
			long result = this.getAndAdd(-1L);

			return result;
		}

		public long getAndAdd(long delta)
		{
			// Add returns the new value; subtracting delta gives the old. Example: value 10, delta
			// -1 gives 9, result 10.
			long result = System.Threading.Interlocked.Add(ref this.value, delta) - delta;

			return result;
		}

		public long incrementAndGet()
		{
			long result = this.addAndGet(1L);

			return result;
		}

		public long decrementAndGet()
		{
			long result = this.addAndGet(-1L);

			return result;
		}

		public long addAndGet(long delta)
		{
			long result = System.Threading.Interlocked.Add(ref this.value, delta);

			return result;
		}

		public long get()
		{
			// Interlocked.Read keeps the 64-bit read whole on a 32-bit process.
			long result = System.Threading.Interlocked.Read(ref this.value);

			return result;
		}

		public void set(long newValue)
		{

			System.Threading.Interlocked.Exchange(ref this.value, newValue);
		}

		public long setAndGet(long newValue)
		{
			// Returns the previous value, not newValue.
			long result = System.Threading.Interlocked.Exchange(ref this.value, newValue);

			return result;
		}

		public bool compareAndSet(long expect, long update)
		{
			// True only when the value seen before the swap equalled expect.
			bool result = System.Threading.Interlocked.CompareExchange(ref this.value, update, expect) == expect;

			return result;
		}

		public bool weakCompareAndSet(long expect, long update)
		{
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
			// Narrowing keeps the low 32 bits; 4294967297L becomes 1.
			return (int)this.value;
		}

		public override long longValue()
		{
			long result = this.value;

			return result;
		}

		public override float floatValue()
		{
			// Large values lose precision; float keeps 24 significant bits.
			return (float)this.value;
		}

		public override double doubleValue()
		{
			return (double)this.value;
		}

		private long value;
	}
}
