/*
 * Maps a byte range of a file into memory and hands out its native address, sharing native
 * mappings through a static list of MappedPool objects. The constructor finds or creates a pool
 * that covers the range and locks it to get an address. dispose releases that pool, and clean
 * drops pools that no window uses. Pool lookup, locking and release all happen while holding the
 * monitor of the pools list.
 */
using java.util;
using static lornevia.util.Platform;
namespace lornevia.toolkit.imaging
{
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Mapping;")]
	public class MappedFile : Disposable, Mapping
	{
		private readonly long fileOffset;
		private readonly int fileLength;
		private MappedPool pool;
		private long mappedAddress;
		/// <summary>
		/// Shared by every instance, and its monitor also guards the user counts of the pools it
		/// holds.
		/// </summary>
		private static readonly ArrayList pools = new ArrayList(16);
		private static readonly MappedPool[] emptyPools = new MappedPool[0];

		public MappedFile(string file, long offset, int length)
		{
			if (!(offset >= 0L))
			{
				throw new java.lang.IllegalArgumentException("offset must be positive");
			}
			if (!(length > 0))
			{
				throw new java.lang.IllegalArgumentException("length must be positive");
			}
			fileOffset = offset;
			fileLength = length;
			// Holding the list lock across both seek and lock stops clean from destroying a pool
			// between it being found and being counted.
			lock (MappedFile.pools)
			{
				pool = MappedFile.seek(file, offset, length);
				mappedAddress = pool.@lock(this);
			}
		}

		public override void dispose()
		{
			// A zero address marks a disposed window, so a second call does nothing.
			if (mappedAddress != 0L)
			{
				lock (MappedFile.pools)
				{
					pool.release(this);
				}
				mappedAddress = 0L;
				pool = null;
			}
		}

		public virtual string filename()
		{
			return pool.file;
		}

		public virtual int length()
		{
			return fileLength;
		}

		public virtual int offset()
		{
			// A pooled pool calls this while locking, so an offset above int range makes the
			// constructor throw.
			if (!(fileOffset <= 2147483647L))
			{
				throw new java.lang.UnsupportedOperationException("offset out of range");
			}
			return (int)fileOffset;
		}

		public virtual long address()
		{
			return mappedAddress;
		}

		private static MappedPool seek(string file, long offset, int length)
		{
			int index;
			MappedPool pool;
			lock (pools)
			{
				// The linear scan returns the first pool whose mapping covers the whole range. C#
				// locks are re-entrant, so callers that already hold the list lock do not block
				// here.
				for (index = 0; index < MappedFile.pools.size(); index++)
				{
					pool = (MappedPool)MappedFile.pools.get(index);
					if (pool.contains(file, offset, length))
					{
						return pool;
					}
				}
				pool = new MappedPool(file, offset, length);
				MappedFile.pools.add(pool);
				return pool;
			}
		}

		public static void clean()
		{
			MappedPool[] pools;
			int index;
			lock (MappedFile.pools)
			{
				pools = (MappedPool[])MappedFile.pools.toArray(emptyPools);
				MappedFile.pools.clear();
				// A pool still in use survives: its dispose leaves the native mapping alone, and
				// the pool goes back into the list.
				for (index = 0; index < pools.Length; index++)
				{
					pools[index].dispose();
					if (pools[index].users() > 0)
					{
						MappedFile.pools.add(pools[index]);
					}
				}
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public new virtual object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override string ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
