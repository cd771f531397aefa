using java.lang;
using java.nio;
using java.nio.channels;
using java.nio.channels.spi;
namespace lornevia.data.dicom.channels
{
	
	public class DcmBufferedInputChannel : AbstractInterruptibleChannel, ReadableByteChannel
	{
		private const int defaultCacheSize = 16384;
		private ReadableByteChannel source;
		private Skipper skipper;
		private ByteBuffer cache;
		private int markOrigin;
		private long cacheBase;
		private bool eof;
		private long[] marks;
		private int markp;
		public DcmBufferedInputChannel(ReadableByteChannel channel) :
			this(channel, 16384)
		{
		}
		
		public DcmBufferedInputChannel(ReadableByteChannel channel, int initialCacheSize)
		{
			// ------------------------------------
			this.markOrigin = -1;
			this.cacheBase = 0L;
			// ------------------------------------
			
			this.marks = new long[8];
			this.source = channel;
			this.skipper = this.getSkipper(channel);
			this.cache = ByteBuffer.allocate(initialCacheSize);
			this.clear();
		}
		
		public virtual ReadableByteChannel channel()
		{
			return this.source;
		}
		
		public ByteBuffer buffer()
		{
			return this.cache;
		}
		
		private void clear()
		{
            cache.clear();
            cache.limit(0);
		}
		
		public virtual void resetCache()
		{
			this.markOrigin = 0;
			this.markp = 0;
			this.cacheBase = 0L;
			this.clear();
		}
		
		public bool isEnd()
		{
			return this.eof && (cache.remaining() == 0);
		}
		
		public sealed override void implCloseChannel()
		{
			
			this.source.close();
		}
		
		public virtual DcmBufferedInputChannel order(ByteOrder order)
		{
			this.cache.order(order);
			return this;
		}
		
		public virtual ByteOrder order()
		{
			return this.cache.order();
		}
		
		public long channelPosition()
		{
			return this.cacheBase + cache.position();
		}
		
		public int remaining()
		{
			return cache.remaining();
		}
		
		public int position()
		{
			return cache.position();
		}
		
		public DcmBufferedInputChannel position(int pos)
		{
			
            cache.position(pos);
			long fileOffset = this.cacheBase + pos;
			while ((this.markp > 0) && (fileOffset < this.marks[this.markp - 1]))
			{
				--this.markp;
			}
			if (this.markp == 0)
			{
				this.markOrigin = -1;
			}
			return this;
		}
		
		public DcmBufferedInputChannel mark()
		{
			
			if (this.markp == this.marks.Length)
			{
				long[] newMarks = new long[3 * this.marks.Length / 2];
				java.lang.System.arraycopy(this.marks, 0, newMarks, 0,
						this.marks.Length);
				this.marks = newMarks;
			}
			int pos = cache.position();
			this.marks[this.markp++] = this.cacheBase + pos;
			if (this.markp == 1)
			{
				this.markOrigin = pos;
			}
			return this;
		}
		
		public DcmBufferedInputChannel reset()
		{
			
			if (this.markp == 0)
			{
				throw new java.lang.IllegalStateException();
			}
            cache.position(
					(int) (this.marks[--this.markp] - this.cacheBase));
			if (this.markp == 0)
			{
				this.markOrigin = -1;
			}
			return this;
		}
		
		public sbyte read()
		{
			return this.cache.get();
		}
		
		public short readShort()
		{
			return this.cache.getShort();
		}
		
		public char readChar()
		{
			return this.cache.getChar();
		}
		
		public int readInt()
		{
			return this.cache.getInt();
		}
		
		public float readFloat()
		{
			return this.cache.getFloat();
		}
		
		public long readLong()
		{
			return this.cache.getLong();
		}
		
		public double readDouble()
		{
			return this.cache.getDouble();
		}
		
		public void read(sbyte[] dst, int offset, int length)
		{
			this.cache.get(dst, offset, length);
		}
		
		public void read(sbyte[] dst)
		{
			this.cache.get(dst, 0, dst.Length);
		}
		
		public int read(ByteBuffer dst)
		{
			
			if (this.eof && (cache.remaining() == 0))
			{
				return -1;
			}
			int dstCount = dst.remaining();
			if ((dstCount <= cache.remaining())
					|| this.eof)
			{
				// dst-count may be less than remaining
				this.putTo(dst);
			}
			else if (this.markOrigin < 0)
			{
				// cache from head
				dst.put(this.cache);
				this.cacheBase += cache.limit();
				this.clear();

				// read direct
				long w = this.source.read(dst);
				if (w < 0L)
				{
					this.eof = true;
				}
				else
				{
					this.cacheBase += w;
				}
			}
			else
			{
				// expand cache-capacity
				this.expand(dst.remaining());
				this.putTo(dst);
			}
			int actualCount = dstCount - dst.remaining();
			return ((actualCount == 0) && this.eof) ? -1 : actualCount;
		}
		
		private void putTo(ByteBuffer dst)
		{
			// for eof and read-head cache range
			int oldLimit = cache.limit();
			int expectLimit = cache.position()
					+ dst.remaining();
			if (expectLimit < oldLimit)
			{
                cache.limit(expectLimit);
			}
			dst.put(this.cache);
            cache.limit(oldLimit);
		}
		
		public void compact()
		{
			if (this.markOrigin < 0)
			{
				this.cacheBase += cache.position();
				this.cache.compact();
			}
			else
			{
				int remain = cache.position() - this.markOrigin;
                cache.position(this.markOrigin);
				this.cacheBase += cache.position();
				this.cache.compact();
                cache.position(remain);
                cache.limit(cache.limit() - this.markOrigin);
				this.markOrigin = 0;
			}
		}
		
		private void extend(int count)
		{
			int capacity = 3 * (cache.capacity() + count) / 2;

			ByteBuffer tmp = ByteBuffer.allocate(capacity)
					.order(this.cache.order());
			tmp.put(this.cache);
			this.cache = tmp;
		}
		
		private void expand(int count)
		{
			int flgPos = cache.position() - this.markOrigin;
			int limit = cache.limit() - this.markOrigin;
			if (cache.capacity() < flgPos + count)
			{
                cache.position(this.markOrigin);
				this.extend(count - this.markOrigin);
			}
			else if (this.markOrigin > 0)
			{
                cache.position(this.markOrigin);
				this.cache.compact();
			}
			this.cacheBase += this.markOrigin;
			this.markOrigin = 0;
            cache.clear();
            cache.position(limit);
			this.eof = this.source.read(this.cache) < 0;
            cache.flip();
            cache.position(flgPos);
		}
		
		public bool ensure(int size)
		{
			
			if (size < 0)
			{
				return false;
			}
			if (size <= cache.remaining())
			{
				return true;
			}
			if (this.isEnd())
			{
				return false;
			}
			if (this.markOrigin < 0)
			{
				this.compact();
				int remain = cache.remaining();
				if (size > remain)
				{
					this.extend(size - remain);
				}
				this.eof = this.source.read(this.cache) < 0;
                cache.flip();
			}
			else
			{
				this.expand(size - cache.remaining());
			}
			return size <= cache.remaining();
		}
		
		public long skip(long count)
		{
			
			if ((count < 0L)
					|| (count > 1073741823L))
			{
				throw new java.lang.IllegalArgumentException();
			}
			if (this.eof && (cache.remaining() == 0))
			{
				return 0L;
			}
			long actual = count;
			if ((actual <= cache.remaining()) || this.eof)
			{
				if (actual > cache.remaining())
				{
					actual = cache.remaining();
				}
                cache.position(cache.position()
						+ (int) actual);
			}
			else if (this.markOrigin < 0)
			{
				long skipped = this.skipper.skip(
						actual - cache.remaining());
				if (skipped < 0L)
				{
					this.eof = true;
					actual = 0L;
					this.cacheBase += cache.limit();
				}
				else
				{
					actual = cache.remaining() + skipped;
					this.cacheBase += cache.position() + actual;
				}
				this.clear();
			}
			else
			{
				this.expand((int) count);
				if (actual > cache.remaining())
				{
					actual = cache.remaining();
				}
                cache.position(cache.position()
						+ (int) actual);
			}
			return actual;
		}
		
		private Skipper getSkipper(ReadableByteChannel channel)
		{
			if (channel is DcmInputChannel)
			{
				return (((DcmInputChannel) channel).canSeek() ? new DcmChannelSkipper(
                        channel)
                        : new ReadableChannelSkipper(channel));
			}
			return (channel is FileChannel
					? new FileChannelSkipper(channel)
					: new ReadableChannelSkipper(channel));
		}
		
		public virtual DcmInputChannel unwrap()
		{
			return new UnbufferedChannel(this);
		}

		private interface Skipper
		{
			long skip(long count);
		}

		private sealed class DcmChannelSkipper : Skipper
		{
			public DcmChannelSkipper(ReadableByteChannel channel)
			{
				this.channel = (DcmInputChannel) channel;
			}
			
		
			public long skip(long count)
			{
				if (count < 0L)
				{
					throw new java.lang.IllegalArgumentException();
				}
				long current = this.channel.position();
				long destination = current + count;
				if (destination > this.channel.size())
				{
					destination = this.channel.size();
				}
				this.channel.position(destination);
				return destination - current;
			}
			
			public DcmInputChannel channel;
		}

		private sealed class FileChannelSkipper : Skipper
		{
			public FileChannelSkipper(ReadableByteChannel channel)
			{
				this.channel = (FileChannel) channel;
			}
			
			public long skip(long count)
			{
				if (count < 0L)
				{
					throw new java.lang.IllegalArgumentException();
				}
				long current = this.channel.position();
				long destination = current + count;
				if (destination > this.channel.size())
				{
					destination = this.channel.size();
				}
				this.channel.position(destination);
				return destination - current;
			}
			
			public FileChannel channel;
		}

		private sealed class ReadableChannelSkipper : Skipper
		{
			public ReadableChannelSkipper(ReadableByteChannel channel)
			{
				
				// ------------------------------------
				this.buffer = ByteBuffer.allocate(1024);
				// ------------------------------------
				this.channel = channel;
			}
			
			public long skip(long count)
			{
				long skipped = 0L;
				while (count > 0L)
				{
                    buffer.clear();
					if (count < buffer.limit())
					{
                        buffer.limit((int) count);
					}
					if (this.channel.read(this.buffer) <= 0)
					{
						break;
					}
					count -= buffer.position();
					skipped += buffer.position();
				}
				return skipped;
			}
			
			public ReadableByteChannel channel;
			public ByteBuffer buffer;
		}
		
		private class UnbufferedChannel : DcmInputChannel
		{
			private DcmBufferedInputChannel inner;

			public UnbufferedChannel(DcmInputChannel inner)
			{
				this.inner = new DcmBufferedInputChannel(inner);
			}
			
			public UnbufferedChannel(DcmBufferedInputChannel inner)
			{
				this.inner = inner;
			}
			
			private DcmInputChannel outer()
			{
				return (DcmInputChannel) this.inner.channel();
			}

			public override string uri()
			{
				return this.outer().uri();
			}
			public override bool canSeek()
			{
				return this.outer().canSeek();
			}
			public override bool canSkip()
			{
				return this.outer().canSkip();
			}
			public override long size()
			{
				return this.outer().size();
			}
			
			public override void implCloseChannel()
			{
				this.inner.close();
			}
			
			public override long skip(long n)
			{
				return this.inner.skip(n);
			}
			
			public override int read(ByteBuffer dst)
			{
				return this.inner.read(dst);
			}
			
			public override long position()
			{
				return this.inner.channelPosition();
			}
			
			public override void position(long newPosition)
			{
				if (newPosition >= this.inner.channelPosition())
				{
					this.inner.skip(newPosition
							- this.inner.channelPosition());
				}
				else if (newPosition >= (this.inner.channelPosition()
						- this.inner.position()))
				{
					this.inner.position(this.inner.position()
							- (int) (this.inner.channelPosition() - newPosition));
				}
				else
				{
					this.outer().position(0L);
					this.inner = new DcmBufferedInputChannel(
                             this.outer());
					this.inner.skip(newPosition);
				}
			}
		}
		
	}
}
