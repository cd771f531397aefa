/*
 * Exposes a java.util.Collection as an EnumerableIterable, so it can be walked by foreach or by a
 * Java iterator.
 */
using java.util;
using java.lang;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.util
{
	public class EnumerableImpl : EnumerableIterable
	{
		private Collection _collection;

		public static readonly EnumerableIterable EMPTY = new EnumerableImpl(Collections.EMPTY_LIST);

		public  EnumerableImpl(Collection collection)
		{
			// The given collection is held itself, so later changes to it show through.
			_collection = collection;
		}

		public override Iterator iterator()
		{
			return _collection.iterator();
		}
	}
}
