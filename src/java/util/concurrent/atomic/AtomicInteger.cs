/*
 * Integer counter whose writes go through System.Threading.Interlocked, so each add, exchange and
 * compare-and-set happens as one atomic step. The increment and decrement methods forward to
 * getAndAdd or addAndGet with +1 or -1, and weakCompareAndSet is plain compareAndSet. get,
 * ToString and the Number conversions read the field directly.
 */
using System;
using com.ms.vjsharp.lang;

namespace java.util.concurrent.atomic
{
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
			return this.getAndAdd(1);
		}

		public int getAndDecrement()
		{
			return this.getAndAdd(-1);
		}

		public int getAndAdd(int delta)
		{
			// Interlocked.Add returns the new value, so subtracting delta gives the old one: from
			// 5, getAndAdd(3) stores 8 and returns 8 - 3 = 5. Overflow wraps in both steps, so
			// from int.MaxValue adding 1 stores int.MinValue and still returns int.MaxValue.
			return System.Threading.Interlocked.Add(ref this.value, delta) - delta;
		}

		public int incrementAndGet()
		{
			return this.addAndGet(1);
		}

		public int decrementAndGet()
		{
			return this.addAndGet(-1);
		}

		public int addAndGet(int delta)
		{
			return System.Threading.Interlocked.Add(ref this.value, delta);
		}

		public int get()
		{
			return this.value;
		}

		public void set(int newValue)
		{

			System.Threading.Interlocked.Exchange(ref this.value, newValue);
		}

		public int setAndGet(int newValue)
		{
			// Exchange returns the value it replaced, so this yields the old value rather than
			// newValue.
			return System.Threading.Interlocked.Exchange(ref this.value, newValue);
		}

		public bool compareAndSet(int expect, int update)
		{
			// CompareExchange returns what the field held; equality with expect means the swap to
			// update took place.
			return System.Threading.Interlocked.CompareExchange(ref this.value, update, expect) == expect;
		}

		public bool weakCompareAndSet(int expect, int update)
		{
			return this.compareAndSet(expect, update);
		}

		public override System.String ToString()
		{
			return StringImpl.valueOf(this.value);
		}

		public override int intValue()
		{
			return this.value;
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
