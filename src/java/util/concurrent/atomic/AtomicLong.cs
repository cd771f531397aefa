/*
 * Same design as AtomicInteger for 64-bit values. Add, exchange and compare-and-set go through
 * Interlocked, the increment and decrement helpers forward to the add methods, and get uses
 * Interlocked.Read. ToString and the Number conversions read the field without Interlocked.
 */
using System;
using com.ms.vjsharp.lang;


namespace java.util.concurrent.atomic
{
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
			return this.getAndAdd(1L);
		}

		public long getAndDecrement()
		{
			return this.getAndAdd(-1L);
		}

		public long getAndAdd(long delta)
		{
			// The old value is the new value minus delta: from 10, getAndAdd(-1) stores 9 and
			// returns 9 - (-1) = 10. Wraparound at the long limits cancels out the same way.
			return System.Threading.Interlocked.Add(ref this.value, delta) - delta;
		}

		public long incrementAndGet()
		{
			return this.addAndGet(1L);
		}

		public long decrementAndGet()
		{
			return this.addAndGet(-1L);
		}

		public long addAndGet(long delta)
		{
			return System.Threading.Interlocked.Add(ref this.value, delta);
		}

		public long get()
		{
			// Interlocked.Read keeps the 64-bit read whole on a 32-bit process.
			return System.Threading.Interlocked.Read(ref this.value);
		}

		public void set(long newValue)
		{

			System.Threading.Interlocked.Exchange(ref this.value, newValue);
		}

		public long setAndGet(long newValue)
		{
			// Exchange hands back what it replaced, so the result is the previous value, not
			// newValue.
			return System.Threading.Interlocked.Exchange(ref this.value, newValue);
		}

		public bool compareAndSet(long expect, long update)
		{
			return System.Threading.Interlocked.CompareExchange(ref this.value, update, expect) == expect;
		}

		public bool weakCompareAndSet(long expect, long update)
		{
			return this.compareAndSet(expect, update);
		}

		public override System.String ToString()
		{
			return StringImpl.valueOf(this.value);
		}

		public override int intValue()
		{
			// The cast keeps only the low 32 bits, so 4294967297 (2^32 + 1) becomes 1.
			return (int)this.value;
		}

		public override long longValue()
		{
			return this.value;
		}

		public override float floatValue()
		{
			return (float)this.value;
		}

		public override double doubleValue()
		{
			return (double)this.value;
		}

		private long value;
	}
}
