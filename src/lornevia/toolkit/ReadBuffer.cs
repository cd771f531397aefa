namespace lornevia.toolkit
{
	using System;
	using java.lang;
	using System = global::System;
	using java.nio;
	using static lornevia.util.Platform;
	public class ReadBuffer : Disposable
	{
		public readonly int length;
		private ByteBuffer peer; //usually 'order(ByteOrder.nativeOrder())'
		public ReadBuffer(ByteBuffer peer)
		{
			// The peer is switched to native byte order, so multi-byte reads follow the host's
			// order whatever order the caller set.
			this.peer = peer.order(ByteOrder.nativeOrder());
			// The limit is captured once at construction; later limit changes on the peer are not
			// reflected in this field.
			length = peer.limit();
		}
		public ReadBuffer(sbyte[] data)
			:this(ByteBuffer.wrap(data))
		{
		}
		public ReadBuffer(sbyte[] data, int offset, int length)
			:this(ByteBuffer.wrap(data, offset, length))
		{
		}
		/// Wraps the given data.<p>
		/// No copy is made.<p>
		/// Memory should be released when there are no more references to the
		/// returned buffer.<p>
		/// Returned buffer's byte order is according to
		/// {@link java.nio.ByteOrder#nativeOrder()}
		/// @see #copy(long,int)}
		public static ReadBuffer wrap(long address, int length)
		{
			return new ReadBuffer(Nio.wrap(address, length));
		}
		/// Wraps the given data.<p>
		/// When freed, cleaner (see code) will be called.  If cleaner is null, will
		/// do nothing.  Otherwise, it must have a no-arg method called free() which,
		/// basically, should do a releasePeer().
		/// {@see #wrap(long,int)}
		public static ReadBuffer wrap(long address, int length, Runnable cleaner)
		{
			return new ReadBuffer(Nio.wrap(address, length, cleaner));
		}
		/// Makes a 'deep copy' of the given array.
		public static ReadBuffer copy(sbyte[] src)
		{
			ByteBuffer peer = ByteBuffer.allocate(src.Length);
			peer.put(src);
			// Flip sets the limit to the bytes written and the position back to zero, so the new
			// buffer reads from the start.
			peer.flip();
			return new ReadBuffer(peer);
		}
		/// Makes a 'deep copy' of the given array.
		public static ReadBuffer copy(sbyte[] src, long offset, int length)
		{
			// ByteBuffer.put takes an int offset, so a larger long offset cannot be passed
			// through.
			if (offset > Integer.MAX_VALUE)
				throw new IllegalArgumentException("offset too large");
			ByteBuffer peer = ByteBuffer.allocate(length);
			peer.put(src, (int) offset, length);
			peer.flip();
			return new ReadBuffer(peer);
		}
		/// Makes a copy of the given memory block.<p>
		/// API on returned buffer is same as the other read buffers.
		/// @see #wrap(long,int)
		public static ReadBuffer copy(long address, int length)
		{
			// A direct buffer is used so the copy also lives outside the managed heap, like the
			// source memory.
			ByteBuffer peer = ByteBuffer.allocateDirect(length);
			peer.put(Nio.wrap(address, length));
			peer.flip();
			return new ReadBuffer(peer);
		}
		/// <summary>
		/// After detach this object no longer owns the buffer, so dispose will not release it and
		/// the caller takes ownership.
		/// </summary>
		public virtual ByteBuffer detach()
		{
			ByteBuffer x = peer;
			peer = null;
			return x;
		}
		override public void  dispose()
		{
			// The null check makes dispose safe to call twice, or after detach.
			if (peer != null)
			{
				Nio.dispose(peer);
				peer = null;
			}
		}
		public int offset()
		{
			return peer.position();
		}
		public void  reset()
		{
			peer.position(0);
		}
		/// <summary>
		/// Peek methods read at an absolute byte index and leave the position unchanged; get
		/// methods advance it.
		/// </summary>
		public int peekInt(int ofs)
		{
			return peer.getInt(ofs);
		}
		public int getInt()
		{
			return peer.getInt();
		}
		public long peekLong(int ofs)
		{
			return peer.getLong(ofs);
		}
		public long getLong()
		{
			return peer.getLong();
		}
		public short peekShort(int ofs)
		{
			return peer.getShort(ofs);
		}
		public short getShort()
		{
			return peer.getShort();
		}
		public float peekFloat(int ofs)
		{
			return peer.getFloat(ofs);
		}
		public float getFloat()
		{
			return peer.getFloat();
		}
		public double peekDouble(int ofs)
		{
			return peer.getDouble(ofs);
		}
		public double getDouble()
		{
			return peer.getDouble();
		}
		public sbyte getByte()
		{
			return peer.get();
		}
		public sbyte[] getBytes(int maxlength)
		{
			// At most maxlength bytes are read, but no more than remain after the current position,
			// so fewer may be returned.
			int length2 = maxlength < peer.remaining()?maxlength:peer.remaining();
			sbyte[] data = new sbyte[length2];
			int i = 0;
            while (i < length2)
            {
                data[i] = getByte();
                i++;
            }
			return data;
		}
		/// Copies the next <code>length</code> bytes into a new buffer and
		/// moves past them.<p>
		/// Returned buffer's byte order is according to
		/// {@link java.nio.ByteOrder#nativeOrder()}
		public ByteBuffer getByteBuffer(int length)
		{
			ByteBuffer result = peer.hasArray()?ByteBuffer.allocate(length):ByteBuffer.allocateDirect(length);
			result.order(ByteOrder.nativeOrder());
			int limit = peer.limit();
			try
			{
				// The limit is narrowed temporarily so put copies at most length bytes; for
				// example, with 10 remaining and length 4, only 4 are copied and the position
				// moves on by 4.
				peer.limit(peer.position() + System.Math.Min(length, peer.remaining()));
				// copy data from buffer to 'peek'
				result.put(peer);
				// reset limit and position for peek.
				result.flip();
			}
			finally
			{
				// The original limit is restored even when the copy throws, so later reads still
				// see the whole buffer.
				peer.limit(limit);
			}
			return result;
		}
		public void  skipInt()
		{
			peer.getInt();
		}
		public System.String getString(int length)
		{
			StringBuffer result = new StringBuffer(length);
			int i = 0;
            while (i < length)
            {
                // Reading stops at the first zero byte, which is consumed but not added; each byte
                // is mapped to one char without decoding.
                sbyte b = getByte();
                if (b == 0)
                    break;
                result.append((char)b);
                i++;
            }
			return result.ToString();
		}
		public System.String getWideString(int length)
		{
			StringBuffer result = new StringBuffer(length);
			int i = 0;
            while (i < length)
            {
                // Each character takes two bytes in the buffer's byte order; a zero unit ends the
                // string.
                char c = (char)getShort();
                if (c == 0)
                    break;
                result.append(c);
                i++;
            }
			return result.ToString();
		}
		public System.String getString()
		{
			return getString(peer.remaining());
		}
		/// <summary>
		/// Reads a NUL terminated string, as WriteBuffer.putString appends it (the platform's default
		/// encoding), and moves past its NUL.
		/// </summary>
		public System.String pullString()
		{
			int end = peer.position();
			while (end < peer.limit() && peer.get(end) != 0)
				end++;
			sbyte[] bytes = new sbyte[end - peer.position()];
			peer.get(bytes);
			if (peer.hasRemaining())
				peer.get();
			return com.ms.vjsharp.lang.StringImpl.createString(bytes);
		}
		public void  align(int multiple)
		{
			// Rounds the position up to the next multiple; for example, position 5 with multiple 4
			// becomes 8, and position 8 stays 8.
			peer.position((peer.position() + multiple - 1) / multiple * multiple);
		}
		public ReadBuffer position(int pos)
		{
			peer.position(pos);
			return this;
		}
		public int remaining()
		{
			return peer.remaining();
		}
		public bool hasArray()
		{
			return peer.hasArray();
		}
		/// Returns the backing array, or a copy of the whole buffer when it has none.
		public sbyte[] array()
		{
			sbyte[] array_;
			if (peer.hasArray())
			{
				// This returns the live backing array, not a copy, and it ignores any array offset
				// of the buffer.
				array_ = peer.array();
			}
			else
			{
				ByteBuffer target = ByteBuffer.allocate(peer.capacity());
				// A duplicate is read so that the position of the real buffer does not move.
				ByteBuffer source = peer.duplicate();
				source.position(0);
				array_ = target.put(source).array();
			}
			return array_;
		}
		/// Returns the address of the buffer's memory, making the buffer direct first.
		public long address()
		{
			direct(true);
			return Nio.address(peer);
		}
		/// Switches the buffer between direct and heap storage, keeping its contents and position.
		public ReadBuffer direct(bool direct)
		{
			if (peer.isDirect() == direct)
				return this;
			ByteBuffer newPeer = direct?ByteBuffer.allocateDirect(length):ByteBuffer.allocate(length);
			// The byte order is carried over because a newly allocated buffer starts in big-endian
			// order.
			newPeer.order(peer.order());
			int fp = peer.position();
			peer.position(0);
			newPeer.put(peer);
			newPeer.position(fp);
			// The old buffer is released only after its bytes have been copied into the new one.
			Nio.dispose(peer);
			peer = newPeer;
			return this;
		}
		public override System.String ToString()
		{
			return new StringBuffer(com.ms.vjsharp.lang.ObjectImpl.jloToString(this)).append("..").append(WriteBuffer.toString(peer)).ToString();
		}
	}
}
