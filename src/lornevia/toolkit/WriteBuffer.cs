using System; 
using System.Text; 
using java.nio;
using Nio = lornevia.util.Platform.Nio;

namespace lornevia.toolkit {
	/**
	 * A convenience class for creating and manipulating various message buffers. It
	 * simplifies the problem of using java.nio.ByteBuffer class by dynamically
	 * expanding its internal buffer whenever the java.nio.ByteBuffer runs out of
	 * spare space. For limited number of cases the client has an explicit control
	 * on how much data the write buffer holds. If the sizes are known in advance
	 * is advised to specify an initial capacity for the write buffer which could
	 * avoid a dynamic re-_allocation.
	 * <p>
	 * The primary motivation for this class was to support correct data alignment
	 * for the doubles and floats. Depending on the processor architecture
	 * misaligned data may be fixed up or may cause a trap.
	 */
	public class WriteBuffer : lornevia.util.Platform.Disposable {

		/**
		 * The default initial capacity.
		 */
		private const int DEFAULT_CAPACITY = 64;

		/**
		 * The underlying java.nio.ByteBuffer object.
		 */
		private ByteBuffer peer; 

		/**
		 * The page for automatic buffer re-_allocation. Whenever the Java buffer
		 * runs out of spare bytes this much space will be added to re-_allocate
		 * on the next write operation. This value must be a natural power of
		 * two because at the time of buffer re-_allocation we must ensure that
		 * all buffered data is aligned for every floating point operation to come.
		 * If you know that all data will be aligned by 4 bytes then you would use
		 * a page of size 4 (4,8,16 etc).
		 */
		private readonly int page; 

		private const int EXTRA = 1;
		private const int BYTE = sizeof(sbyte);
		private const int SHORT = sizeof(short);
		private const int INTEGER = sizeof(int);
		private const int FLOAT = sizeof(float);
		private const int DOUBLE = sizeof(double);
		private const sbyte nil = (sbyte) '\0';

		/**
		 * Instantiate a new write buffer with the specified initial capacity. If the
		 * capacity of the buffer is not enough then it will be automaticall resized.
		 *
		 * @param capacity the initial capacity.
		 */
		public WriteBuffer(int capacity) : this(ByteBuffer.allocate(capacity)) {
		}

		/**
		 * Construct a message from a Byte Buffer. The buffer object could be either
		 * heap or direct byte buffers. This buffer object object will use given
		 * byte buffer object internally.
		 */
		public WriteBuffer(ByteBuffer peer) {
			// Native byte order keeps the doubles and floats readable in place by native code on
			// the same machine.
			this.peer = peer.order(ByteOrder.nativeOrder());
			// The initial capacity becomes the growth page, so alignment across growth holds only
			// when that capacity is a multiple of the widest alignment used.
			this.page = peer.capacity(); 
		}

		/**
		 * Instantiate a new write buffer with a default capacity. 
		 */
		public WriteBuffer() : this(DEFAULT_CAPACITY) {
		}

		/**
		 * Wraps the specified byte buffer assuming that it is a direct byte buffer.
		 * The specified address is the address of the direct byte buffer. The
		 * specified length is capacity (and also the limit) of the byte buffer.
		 */
		public WriteBuffer(long address, int length)
			: this(Nio.wrap(address, length)) {
		}
		public static WriteBuffer wrap(long address, int length) {
			return new WriteBuffer(address, length);
		}
		public static WriteBuffer wrap(long address, int length, java.lang.Runnable cleaner) {
			return new WriteBuffer(Nio.wrap(address, length, cleaner));
		}

		private java.nio.ByteBuffer ensure(int size) {
			if (peer.remaining() < size) {
				//Note: The number of pages to be auto-allocated. Ensure there is at least one
				//page of free space for the next auto write operation.
				int pages = (size + page - 1) / page + EXTRA;
				int length = peer.capacity() + pages * page;
				java.nio.ByteBuffer tmp = peer.isDirect() ? java.nio.ByteBuffer.allocateDirect(length) : java.nio.ByteBuffer.allocate(length);
				// Flip makes only the bytes written so far get copied; the new buffer's position
				// ends just after them, so appends continue in place.
				peer.flip();
				tmp.order(ByteOrder.nativeOrder()).put(peer);

				// The old buffer is released here, so any ByteBuffer obtained from detach or
				// earlier external references must not be used after growth.
				Nio.dispose(peer);
				peer = tmp;
			}
			return peer;
		}

		/**
		 * Align the space in this write buffer to nbytes. This means add extra space
		 * after the write position to satisfy the alignment requirnments. 
		 * <p>
		 * NOTE!!! This buffer will not clear the space the padded space during 
		 * alignment so the client should take the approporiate actions to define 
		 * the contents of the buffer if relevant.
		 */
		public WriteBuffer align(int nbytes) {
			int start = peer.position();
			// Rounds up to the next multiple: position 13 with nbytes 8 gives 16. Padding bytes
			// keep whatever contents the buffer already had.
			int aligned = (start + nbytes - 1) / nbytes * nbytes;
			if (aligned > start) {
				// Growth must happen before moving the position, since position past capacity
				// would throw.
				ensure(aligned - start);
				position(aligned);
			}
			return this;
		}

		/**
		 * Detach and return the underlying java.nio.ByteBuffer object. This methods
		 * will clear the referene to the underlying java.nio.ByteBuffer object. 
		 * This method is intended for internal use only.
		 */
		public ByteBuffer detach() {
			ByteBuffer buffer = peer;
			peer = null;
			return buffer;
		}

		/**
		 * Dispose the underlying contents.
		 */
		public override void dispose() {
			if (peer != null) {
				Nio.dispose(peer);
				peer = null;
			}
		}

		/**
		 * Append a signed byte.
		 */
		public WriteBuffer putByte(sbyte value) {
			ensure(BYTE).put(value);
			return this;
		}

		/**
		 * Append a byte array.
		 */
		public WriteBuffer putByte(sbyte []value) {
			ensure(value.Length).put(value);
			return this;
		}

		/**
		 * Append a subsequence of the specified byte array.
		 */
		public WriteBuffer putByte(sbyte []value, int ofs, int len) {
			ensure(len).put(value, ofs, len);
			return this;
		}

		/**
		 * Append a single signed integer.
		 */
		public WriteBuffer putInt(int value) {
			ensure(INTEGER).putInt(value);
			return this;
		}

		/**
		 * Append a signed integer array.
		 */
        public WriteBuffer putInt(int[] value) {
			// Space is reserved once for the whole array so the loop writes straight to peer
			// without further growth.
			ensure(INTEGER*value.Length);
			for (int i = 0; i < value.Length; ++i) {
				peer.putInt(value[i]);
			}
			return this;
		}

		/**
		 * Append a subsequence of the specified signed integer array.
		 */
		public WriteBuffer putInt(int[] value, int ofs, int count) {
			ensure(INTEGER*count);
			for (int i = 0; i < count; ++i) {
				peer.putInt(value[ofs+i]);
			}
			return this;
		}

		/**
		 * Overwrite the specified signed integer at given offset.
		 */
		public WriteBuffer putInt(int ofs, int value) {
			// Absolute write: no growth and no position change, so ofs must lie inside the current
			// capacity.
			peer.putInt(ofs, value);
			return this;
		}

		/**
		 * Peek a signed integer.
		 */
		public int peekInt(int ofs) {
			return peer.getInt(ofs);
		}

		/**
		 * Append a single short value.
		 */
		public WriteBuffer putShort(short value) {
			ensure(SHORT).putShort(value);
			return this;
		}

		/**
		 * Append a subsequcene of the specified short array to the current
		 * buffer.
		 */
		public WriteBuffer putShort(short[] value, int ofs, int count) {
			ensure(SHORT*count);
			for (int i = 0; i < count; ++i) {
				peer.putShort(value[ofs+i]);
			}
			return this;
		}

		/**
		 * Append a short array to the current buffer.
		 */
		public WriteBuffer putShort(short[] value) {
			ensure(SHORT*value.Length);
			for (int i = 0; i < value.Length; ++i) {
				peer.putShort(value[i]);
			}
			return this;
		}

		/**
		 * Append a character array to the current buffer.
		 */
		public WriteBuffer putShort(char[] value) {
			ensure(SHORT*value.Length);
			for (int i = 0; i < value.Length; ++i) {
				peer.putShort((short) value[i]);
			}
			return this;
		}

		/**
		 * Appened a float value.
		 */
		public WriteBuffer putFloat(float value) {
			// Alignment is applied before the space check so the reserve covers the value after
			// any padding.
			align(FLOAT).ensure(FLOAT).putFloat(value);
			return this;
		}

		/**
		 * Appened a single double value.
		 */
		public WriteBuffer putDouble(double value) {
			align(DOUBLE).ensure(DOUBLE).putDouble(value);
			return this;
		}

		/**
		 * Appened a single double value. This operation varifies that
		 * double data fits into the current page but doesn't align the data
		 * the data. The client is responsible for the correct alignment of
		 * the doubles.
		 */
		public WriteBuffer putDoubleNotAligned(double value) {
			ensure(DOUBLE).putDouble(value);
			return this;
		}
                /**
		 * Append the given byte array and increase the position.
		 *
		 * @param bytes byte array to be appended at the current position.
		 */
		public WriteBuffer put(sbyte[] bytes) {
			ensure(bytes.Length);
			peer.put(bytes);
			return this;
		}
		
		/**
		 * Put a part of sbyte array at the current position.
		 */
		public WriteBuffer put(sbyte[] blob, int offset, int length) {
			if (length < 0) {
				throw new java.lang.IllegalArgumentException();
			}
			ensure(length);
			peer.put(blob, offset, length);
			return this;
		}
		
		/**
		 * Put a ByteBuffer at the current position.
		 */
		public WriteBuffer put(ByteBuffer blob) {
			ensure(blob.remaining());
			peer.put(blob);
			return this;
		}
		
		/**
		 * Put a ByteBuffer with length at the current position.
		 */
		public WriteBuffer put(ByteBuffer blob, int length) {
			if (length > blob.remaining()) {
				throw new java.lang.IndexOutOfBoundsException("length too large");
			}
			int limit = blob.limit();
			// The source limit is narrowed so put copies exactly length bytes; the finally block
			// restores it even if growth or the copy throws.
			blob.limit(blob.position()+length);
			
			try {
				ensure(length);
				peer.put(blob);
			} finally {
				blob.limit(limit);
			}
			return this;
		}
		
		/**
		 * Put a ByteBuffer with length at the current position.
		 */
		public WriteBuffer put(ByteBuffer blob, int offset, int length) {
			if (length < 0) {
				throw new java.lang.IllegalArgumentException();
			}
			ensure(length);
			// A duplicate keeps the caller's position and limit untouched; the copy starts at
			// offset in the source.
			ByteBuffer duplicate = blob.duplicate();
			duplicate.limit(offset + length);
			duplicate.position(offset);
			peer.put(duplicate);
			return this;
		}

		/**
		 * Append a NUL terminated string.
		 */
		public WriteBuffer putString(String value) {
            putByte(com.ms.vjsharp.lang.StringImpl.getBytes(value));
			putByte(nil);
			return this;
		}

		/**
		 * Append an ISO-8859-1 terminated string.
		 */
		public WriteBuffer putLatin1String(String value) {
			return putString(value, "ISO-8859-1");
		}


		/**
		 * Append a string in the specified encoding. The string is appended up to
		 * length bytes excludign the NUL character which is always appended last.
		 * 
		 * @param value the string to be appended.
		 */
		public WriteBuffer putString(
			String value,
			String encoding) {
			sbyte[] bytes;
			int nullbytes;
			try {
				bytes = com.ms.vjsharp.lang.StringImpl.getBytes(value, encoding);
				// The byte width of one encoded character sets how many NUL bytes terminate the
				// string, e.g. two for a 16-bit encoding.
				nullbytes = com.ms.vjsharp.lang.StringImpl.getBytes("1", encoding).Length;
			} catch (java.io.UnsupportedEncodingException e) {
				throw new java.lang.IllegalArgumentException("Encoding " + encoding + " not supported by system: " + e.ToString());
			}
			ensure(bytes.Length + nullbytes);
			for (int i = 0; i < bytes.Length; ++i) {
				peer.put(bytes[i]);
			}
			for (int i = 0; i < nullbytes; ++i) {
				peer.put(nil);
			}
			return this;
		}

		/**
		 * Reset this buffer to be able to reuse it. This is really handy feature
		 * which allows us to reuse this buffer for successive ping-pong operations. 
		 * The amount allocated space before the reset operation will be reused. If
		 * the successive operations are not data increasing then no further 
		 * re-_allocation will be necessary.
		 * 
		 * @return a handle to this buffer.
		 */
		public WriteBuffer reset() {
			// Capacity and page stay as they were, so reuse avoids reallocating when later
			// contents are no larger.
			peer.position(0);
			return this;
		}

		/**
		 * Set the position of the underlying java.nio.ByteBuffer object. Use this
		 * method with extra care because changing the position in the middle our 
		 * a progression of methods will produce unpredictable results.
		 */
		public WriteBuffer position(int pos) {
			peer.position(pos);
			return this;
		}

		/**
		 * Return the length of the write buffer.
		 */
		public int length() {
			return peer.position();
		}

		/**
		 * Return true if the underlying java.nio.ByteBuffer object is allocated
		 * from one of the byte array's providers.
		 */
		public bool hasArray() {
			return peer.hasArray();
		}

		/**
		 * Return the offset within this backing array of the first element of this
		 * buffer.
		 */
		public int arrayOffset() {
			return peer.arrayOffset();
		}

		/**
		 * Return the byte array which backs this buffer. The buffer may or may not
		 * be backed with array. Use hasArray() to test if the buffer is backed with
		 * array. If it's not backed with array then we access the internal 
		 * java.nio.ByteBuffer object using get(byte[]).
		 *
		 * @return a Java array backing this buffer.
		 */
		public sbyte[] array() {
			if (peer.hasArray()) {
				return peer.array();
			} else {
				/*
				 * For non array backed java.nio.ByteBuffer objects I create a new byte
				 * array.
				 */
				ByteBuffer bb = java.nio.ByteBuffer.allocate(peer.position());
				// Flipping a duplicate leaves this buffer's position unchanged so writes can
				// continue.
				ByteBuffer bb2 = peer.duplicate();
				(bb2).flip();
				return bb.put(bb2).array();
			}
		}

		/**
		 * Return the address of the backing native buffer. If the buffer is not
		 * direct then address() will make it direct first.
		 * 
		 * @return the address of the native buffer.
		 */
		public long address() {
			// Converting to direct may replace peer, so an address obtained earlier is stale after
			// growth or a further direct call.
			direct(true);
			return Nio.address(peer);
		}

		/**
		 * Make a new buffer with same immidiate contents but with direct or heap
		 * backing store.
		 *
		 * @return this buffer.
		 */
		public WriteBuffer direct(bool direct) {
			if (peer.isDirect() != direct) {
				int capacity = peer.capacity();
				ByteBuffer direct_peer = direct ? ByteBuffer.allocateDirect(capacity) : ByteBuffer.allocate(capacity);
				direct_peer.order(peer.order());

				peer.flip();
				direct_peer.put(peer);
				// The old buffer is freed after its contents are copied, keeping byte order and
				// written length.
				Nio.dispose(peer);
				peer = direct_peer;
			}
			return this;
		}

        /**
		 * Format the given byte buffer into a string.
		 * 
		 * @param buffer the buffer
		 * @return the string
		 */
		public static System.String toString(ByteBuffer b) {
			if (b == null) {
				return "<<null>>";
			}
			StringBuilder sb = new StringBuilder(b.ToString());
			// Four ints are shown only when at least 16 bytes lie within the limit, so getInt
			// cannot go out of bounds.
			if (b.limit() >= 16) {
				sb.Append("..[");
				sb.Append(b.getInt(0)).Append(',');
				sb.Append(b.getInt(4)).Append(',');
				sb.Append(b.getInt(8)).Append(',');
				sb.Append(b.getInt(12)).Append(']');
			}
			return sb.ToString();
		}

		public override System.String ToString() {
			return new StringBuilder(base.ToString()).Append("[").Append("page=").Append(page).Append("]" + "..").Append(toString(peer)).ToString();
		}
	}
}
