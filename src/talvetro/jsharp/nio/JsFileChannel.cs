/*
 * Exposes a file opened through the Java I/O classes, or a FileStream given directly, as a
 * java.nio FileChannel backed by that FileStream. Each public operation takes the opSync monitor,
 * checks the channel is open and allowed to read or write, and calls a private helper shaped like
 * a Win32 call that returns false and records the failure message for the current thread; the
 * caller then throws w32Exception. Reads and writes turn the buffer into a native address, either
 * a direct buffer's address or a pinned heap array. Positional calls seek, transfer and seek back.
 * Mapping goes through MemoryMappedFile, transfers copy in 8M frames, and granted locks are kept
 * in lockList until released or the channel closes.
 */
namespace talvetro.jsharp.nio
{
	using System;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;
	using System.IO.MemoryMappedFiles;
	using talvetro.jsharp;

	/// <summary>A JsharpScript version of FileChannelImpl, using
	/// native methods. The behavior is the same as the SUN implementation,
	/// just uses different native call-throughs for speed and to
	/// use Windows calls.
	/// 
	/// This file channel for .NET uses the Win32 API for all possible
	/// functions.
	/// </summary>
	public partial class JsFileChannel : java.nio.channels.FileChannel
	{
		/// <summary>
		/// The Win32 calls this channel was written against, done by the FileStream the file was
		/// opened with. Each returns false on an I/O failure and leaves its message in lastError.
		/// </summary>
		[ThreadStatic]
		private static string lastError;

		/// <summary>
		/// Each helper ends its catch with return fail(e), so only IOException is turned into
		/// false. The message goes to the thread-static lastError, and w32Exception on the same
		/// thread reads it back.
		/// </summary>
		private static bool fail(System.IO.IOException e)
		{
			lastError = e.Message;
			return false;
		}

		private static bool ReadFile(
			System.IO.FileStream handle,
			IntPtr buf,
			  int count,
			[Out] int[] actual,
			IntPtr overlapped)
		{
			try
			{
				// FileStream reads into a managed array, so the bytes are staged here and then
				// copied to the native address. actual[0] can be less than count near the end of
				// the file, and it is 0 at the end. Only that many bytes are copied, so the rest
				// of the native memory is left as it was.
				byte[] data = new byte[count];
				actual[0] = handle.Read(data, 0, count);
				Marshal.Copy(data, 0, buf, actual[0]);
				return true;
			}
			catch (System.IO.IOException e)
			{
				return fail(e);
			}
		}

		/// <summary>
		/// Like WriteFile, the bytes reach the file before this returns: the stream's buffer is
		/// flushed.
		/// </summary>
		private static bool WriteFile(
			System.IO.FileStream handle,
			IntPtr buf,
			  int count,
			[Out] int[] actual,
			IntPtr overlapped)
		{
			try
			{
				// The bytes are copied out of native memory first. FileStream.Write either writes
				// all count bytes or throws, so actual[0] is set to count.
				byte[] data = new byte[count];
				Marshal.Copy(buf, data, 0, count);
				handle.Write(data, 0, count);
				handle.Flush();
				actual[0] = count;
				return true;
			}
			catch (System.IO.IOException e)
			{
				return fail(e);
			}
		}

		private static bool SetEndOfFile(
			System.IO.FileStream handle)
		{
			try
			{
				// The length is set to the current position, so the caller must seek first.
				// truncate does this by calling position(size) before calling here.
				handle.SetLength(handle.Position);
				return true;
			}
			catch (System.IO.IOException e)
			{
				return fail(e);
			}
		}

		/// <summary>
		/// The move methods FILE_BEGIN, FILE_CURRENT and FILE_END are the SeekOrigin values.
		/// </summary>
		private static bool SetFilePointerEx(
			System.IO.FileStream handle,
			  long distance,
			  long[] newDistance,
			  int moveMethod)
		{
			try
			{
				// The new absolute position comes back in newDistance[0]. position() uses a
				// distance of 0 from the current position to read it without moving.
				newDistance[0] = handle.Seek(distance, (System.IO.SeekOrigin) moveMethod);
				return true;
			}
			catch (System.IO.IOException e)
			{
				return fail(e);
			}
		}

		private static bool GetFileSizeEx(
			System.IO.FileStream handle,
			[Out] long[] size)
		{
			try
			{
				size[0] = handle.Length;
				return true;
			}
			catch (System.IO.IOException e)
			{
				return fail(e);
			}
		}

		/// <summary>
		/// Only offset and offsetHigh are read by the lock helpers, and together they carry the
		/// start of the region in two 32-bit halves. Example: position 0x100000010 gives offset
		/// 0x10 and offsetHigh 1.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class OVERLAPPED
		{
			public IntPtr @internal;
			public IntPtr internalHigh;
			public int offset;
			public int offsetHigh;
			public IntPtr hEvent;

			public OVERLAPPED(long position)
			{
				offset = lowInt32(position);
				offsetHigh = highInt32(position);
			}
		}

		/// <summary>
		/// FileStream.Lock never waits and its locks are exclusive, so a lock held elsewhere fails at
		/// once whatever the flags ask.
		/// </summary>
		private static bool LockFileEx(
			System.IO.FileStream handle,
			int dwFlags,
			int reserved,
			int bytesLow,
			int bytesHigh,
			[In] OVERLAPPED overlapped)
		{
			try
			{
				// The start and the length are rebuilt from their halves with toInt64. dwFlags and
				// reserved are not used.
				handle.Lock(toInt64(overlapped.offsetHigh, overlapped.offset), toInt64(bytesHigh, bytesLow));
				return true;
			}
			catch (System.IO.IOException e)
			{
				return fail(e);
			}
		}

		private static bool UnlockFileEx(
			System.IO.FileStream handle,
			int reserved,
			int bytesLow,
			int bytesHigh,
			[In] OVERLAPPED overlapped)
		{
			try
			{
				handle.Unlock(toInt64(overlapped.offsetHigh, overlapped.offset), toInt64(bytesHigh, bytesLow));
				return true;
			}
			catch (System.IO.IOException e)
			{
				return fail(e);
			}
		}

		private static bool FlushFileBuffers(
			System.IO.FileStream handle)
		{
			try
			{
				// Flush(true) also asks the operating system to write its own buffers to disk, not
				// just this stream's buffer.
				handle.Flush(true);
				return true;
			}
			catch (System.IO.IOException e)
			{
				return fail(e);
			}
		}

		/// <summary>
		/// position() passes the literal 1 (current) and position(long) passes the literal 0
		/// (begin), which match these values.
		/// </summary>
		private const int FILE_BEGIN = 0;
		private const int FILE_CURRENT = 1;
		private const int FILE_END = 2;

		/// <summary>
		/// lockImpl builds these flags and passes them on, but LockFileEx does not read them.
		/// </summary>
		private const int LOCKFILE_FAIL_IMMEDIATELY = 1;
		private const int LOCKFILE_EXCLUSIVE_LOCK = 2;

		private const int STANDARD_RIGHTS_REQUIRED = 0x000F0000;

		private const int FILE_MAP_COPY = 0x0001;
		private const int FILE_MAP_WRITE = 0x0002;
		private const int FILE_MAP_READ = 0x0004;
		private const int FILE_MAP_EXECUTE = 0x0008;
		private const int FILE_EXTEND_SIZE = 0x0010;
		private const int FILE_MAP_ALL_ACCESS =
			STANDARD_RIGHTS_REQUIRED |
			FILE_MAP_COPY |
			FILE_MAP_WRITE |
			FILE_MAP_READ |
			FILE_MAP_EXECUTE |
			FILE_EXTEND_SIZE;

		private const int PAGE_READONLY = 0x02;
		private const int PAGE_READWRITE = 0x04;
		private const int PAGE_WRITECOPY = 0x08;
		private const int PAGE_EXECUTE_READ = 0x20;
		private const int PAGE_EXECUTE_READWRITE = 0x40;
		private const int SEC_IMAGE = 0x1000000;
		private const int SEC_RESERVE = 0x4000000;
		private const int SEC_COMMIT = 0x8000000;
		private const int SEC_NOCACHE = 0x10000000;

		/// <summary>
		/// These are fixed by the constructor from the kind of stream. read, write, truncate, map
		/// and both transfers check them before doing any I/O.
		/// </summary>
		private readonly bool canRead;
		private readonly bool canWrite;
		/// <summary>
		/// implCloseChannel closes this object, and its type decides which close method is called.
		/// </summary>
		private object peer;

		/// <summary>
		/// This is the same FileStream object held by the descriptor, so the channel and the Java
		/// stream share one file position.
		/// </summary>
		private System.IO.FileStream handle;

		/// <summary>
		/// Every public operation takes this monitor. Monitor is reentrant, so read(ByteBuffer[])
		/// can call read(ByteBuffer), and the positional calls can call position(), on the same
		/// thread.
		/// </summary>
		private object opSync;

		/// <summary>
		/// Holds every lock granted and not yet released. A lock is valid exactly while it is in
		/// this list.
		/// </summary>
		private java.util.List lockList;

		/// <summary>
		/// Set once by the static constructor and then read by getHandle for each descriptor.
		/// </summary>
		private static FieldInfo fdField;

		/// <summary>Returns an IOException whose message is
		/// that of this thread's last I/O failure.</summary>
		public static java.io.IOException w32Exception()
		{
			// The message is null on a thread that has had no failure recorded.
			java.io.IOException exc = new java.io.IOException(lastError);
			return exc;
		}

		/// <summary>
		/// A FileInputStream gives a read-only channel, and a descriptor with no FileStream in it
		/// is refused.
		/// </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public JsFileChannel(java.io.FileInputStream stream)
		{
			opSync = new object();
			lockList = new java.util.ArrayList();

			handle = getHandle(stream.getFD());
			if (handle == null)
			{
				throw new java.lang.IllegalArgumentException();
			}

			this.peer = stream;
			this.canRead = true;
			this.canWrite = false;
		}

		/// <summary>
		/// A FileOutputStream gives a write-only channel.
		/// </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public JsFileChannel(java.io.FileOutputStream stream)
		{
			opSync = new object();
			lockList = new java.util.ArrayList();

			handle = getHandle(stream.getFD());
			if (handle == null)
			{
				throw new java.lang.IllegalArgumentException();
			}

			this.peer = stream;
			this.canRead = false;
			this.canWrite = true;
		}

		/// <summary>
		/// A RandomAccessFile gives a channel that can both read and write, whatever mode the file
		/// was opened in.
		/// </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public JsFileChannel(java.io.RandomAccessFile file)
		{
			opSync = new object();
			lockList = new java.util.ArrayList();

			handle = getHandle(file.getFD());
			if (handle == null)
			{
				throw new java.lang.IllegalArgumentException();
			}

			this.peer = file;
			this.canRead = true;
			this.canWrite = true;
		}

		/// <summary>
		/// The handle is checked first, so a stream that is already closed or has an invalid handle
		/// is refused. The read and write rights are then copied from the stream itself.
		/// </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public JsFileChannel(System.IO.FileStream stream)
		{
			opSync = new object();
			lockList = new java.util.ArrayList();

			SafeHandle safe = stream.SafeFileHandle;
			if (safe.IsClosed || safe.IsInvalid)
			{
				throw new java.lang.IllegalArgumentException();
			}

			// The stream is borrowed and not owned. It stays usable only while it is open.
			handle = stream;
			peer = stream;
			canRead = stream.CanRead;
			canWrite = stream.CanWrite;
		}

		static JsFileChannel()
		{
			// Type.GetField with no binding flags finds only a public field named fd.
			fdField = typeof(java.io.FileDescriptor).GetField("fd");
		}

		private System.IO.FileStream getHandle(java.io.FileDescriptor fd)
		{
			// The descriptor's field holds the FileStream the file was opened with; a descriptor
			// without one gives null, which the constructors refuse.
			return (System.IO.FileStream) fdField.GetValue(fd);
		}
	
		/// <summary>
		/// Returns the number of bytes read, which is 0 at the end of the file. begin and end
		/// bracket the blocking call, and end receives whether the whole length arrived. A zero
		/// length returns before begin, so that case never touches the stream.
		/// </summary>
		[JavaThrownExceptions ("1;java/io/IOException;")]
		[JavaFlags (18)]
		private int read(System.IntPtr address, int length)
		{
			
			if (length == 0)
				return 0;

			begin();

			int[] nr = new int[1];

			if (!JsFileChannel.ReadFile(handle, address, length, nr, IntPtr.Zero))
				throw JsFileChannel.w32Exception();
			end(nr[0] == length);

			return nr[0];
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override int read(java.nio.ByteBuffer dst)
		{
			
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				if (!this.isOpen())
					throw new java.nio.channels.ClosedChannelException();
				if (!this.canRead)
					throw new java.nio.channels.NonReadableChannelException();

				// An empty buffer returns 0, not -1, even at the end of the file.
				if (dst.remaining() == 0)
					return 0;

				int nr = 0;

				// The target address is the buffer's base address plus its position, and
				// remaining() bytes go there. Example: base 0x1000 and position 16 give 0x1010.
				if (dst.isDirect())
				{
					JsNativeBuffer buffer = (JsNativeBuffer) dst;
					nr = read(new System.IntPtr((long) ((System.IntPtr) buffer.address()).ToInt64() + (long) dst.position()), 
							dst.remaining());
				}
				else if (dst.hasArray())
				{
					// The array is pinned so the collector cannot move it while its address is
					// used, and the finally frees the pin even if the read throws. The element
					// index is arrayOffset plus position.
					GCHandle h = GCHandle.Alloc(dst.array(), GCHandleType.Pinned);
					try
					{
						nr = read(Marshal.UnsafeAddrOfPinnedArrayElement((System.Array) dst.array(), dst.arrayOffset() + dst.position()), dst.remaining());
					}
					finally
					{
						h.Free();
					}
				}
				else
				{
					throw new java.lang.UnsupportedOperationException();
				}
				
				// The buffer position moves only by the bytes actually read, and a read of 0 bytes
				// from the stream is reported as -1, the end-of-stream value.
				if (nr > 0)
					dst.position(dst.position() + nr);

				return nr <= 0 ? -1 : nr;

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override long read(java.nio.ByteBuffer[] dsts, int offset, int length)
		{
			
			// The array bounds are checked before the monitor is taken.
			if (offset < 0 || length < 0 || offset + length > dsts.Length)
				throw new java.lang.IllegalArgumentException();

			long totr;
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				totr = 0L;
				// Empty buffers are skipped. The loop stops at the first buffer left partly
				// filled, and -1 is returned only if nothing at all was read. Example: three
				// 10-byte buffers with 15 bytes left in the file read 10 and then 5, the second
				// buffer keeps 5 free, and 15 is returned.
				for (int i = 0; i < length; i++)
				{
					java.nio.ByteBuffer dst = dsts[offset + i];
					if (dst == null)
						throw new java.lang.IllegalArgumentException();
					if (dst.remaining() == 0)
						continue;
					int nr = read(dst);
					if (nr < 0)
					{
						if (totr == 0L)
							totr = -1L;
						break;
					}
					totr += (long) nr;
					if (dst.remaining() != 0)
						break;
				}
				return totr;

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override int read(java.nio.ByteBuffer dst, long position)
		{
			
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				// A position past the size returns 0, but a position equal to the size reaches
				// read and gets -1. Example: with size 100, position 100 gives -1 and position 101
				// gives 0.
				if (position < 0L)
					throw new java.lang.IllegalArgumentException();
				if (position > this.size())
					return 0;
				// The old position is put back in the finally, even when the read throws, so the
				// channel position does not change.
				long pos = this.position();
				try
				{
					this.position(position);
					return this.read(dst);
				}
				finally
				{
					this.position(pos);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		/// <summary>
		/// Works like the private read, but through WriteFile. Its count is the full length once
		/// the call succeeds.
		/// </summary>
		[JavaThrownExceptions ("1;java/io/IOException;")]
		[JavaFlags (18)]
		private int write(System.IntPtr address, int length)
		{
			if (length == 0)
				return 0;

			begin();

			int[] nr = new int[1];

			if (!JsFileChannel.WriteFile(handle, address, length, nr, IntPtr.Zero))
				throw JsFileChannel.w32Exception();
			end(nr[0] == length);

			return nr[0];
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override int write(java.nio.ByteBuffer src)
		{
			
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				if (!this.isOpen())
					throw new java.nio.channels.ClosedChannelException();
				if (!this.canWrite)
					throw new java.nio.channels.NonWritableChannelException();

				// An empty buffer returns 0 before any address is built or any array is pinned.
				if (src.remaining() == 0)
					return 0;

				int nr = 0;

				if (src.isDirect())
				{
					JsNativeBuffer buffer = (JsNativeBuffer) src;
					nr = write(new IntPtr((long) ((System.IntPtr) buffer.address()).ToInt64() + (long) src.position()), 
						src.remaining());
				}
				else if (src.hasArray())
				{
					GCHandle h = GCHandle.Alloc(src.array(), GCHandleType.Pinned);
					try
					{
						nr = write(Marshal.UnsafeAddrOfPinnedArrayElement((System.Array) src.array(), src.arrayOffset() + src.position()), src.remaining());
					}
					finally
					{
						h.Free();
					}
				}
				else
				{
					throw new java.lang.UnsupportedOperationException();
				}
				
				// WriteFile reports the full count, so on success the buffer is left with no bytes
				// remaining.
				src.position(src.position() + nr);
				return nr;

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override long write(java.nio.ByteBuffer[] srcs, int offset, int length)
		{
			
			// The array bounds are checked before the monitor is taken.
			if (offset < 0 || length < 0 || offset + length > srcs.Length)
				throw new java.lang.IllegalArgumentException();

			long totw;
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				totw = 0L;
				// Empty buffers are skipped, and the loop stops after a buffer that was not
				// drained. The return value is the total bytes written.
				for (int i = 0; i < length; i++)
				{
					java.nio.ByteBuffer src = srcs[offset + i];
					if (src == null)
						throw new java.lang.IllegalArgumentException();
					if (src.remaining() == 0)
						continue;
					int nr = write(src);
					totw += nr;
					if (src.remaining() != 0)
						break;
				}
				return totw;

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override int write(java.nio.ByteBuffer src, long position)
		{
			
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				// There is no size check here. Seeking past the end and then writing makes the
				// file grow to position plus the bytes written.
				if (position < 0L)
					throw new java.lang.IllegalArgumentException();
				long pos = this.position();
				try
				{
					this.position(position);
					return this.write(src);
				}
				finally
				{
					this.position(pos);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override long position()
		{
			
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				if (!this.isOpen())
					throw new java.nio.channels.ClosedChannelException();

				long[] nx = new long[1];

				// Moving by 0 from the current position leaves the stream where it is and returns
				// the position.
				if (!JsFileChannel.SetFilePointerEx(handle, 0L, nx, 1))
					throw JsFileChannel.w32Exception();
				return nx[0];

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override java.nio.channels.FileChannel position(long newPosition)
		{
			
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				if (!this.isOpen())
					throw new java.nio.channels.ClosedChannelException();

				if (newPosition < 0L)
					throw new java.lang.IllegalArgumentException();

				long[] nx = new long[1];

				// This seeks from the start. Positions past the end are accepted, as FileStream
				// allows.
				if (!JsFileChannel.SetFilePointerEx(handle, newPosition, nx, 0))
					throw JsFileChannel.w32Exception();
				
				return this;

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override long size()
		{
			
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				if (!this.isOpen())
					throw new java.nio.channels.ClosedChannelException();

				long[] nx = new long[1];

				if (!JsFileChannel.GetFileSizeEx(handle, nx))
					throw JsFileChannel.w32Exception();
				return nx[0];

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override java.nio.channels.FileChannel truncate(long size)
		{
			
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				if (!this.isOpen())
					throw new java.nio.channels.ClosedChannelException();
				if (!this.canWrite)
					throw new java.nio.channels.NonWritableChannelException();

				// The file is shortened only when size is at least 0 and below the current length,
				// and the position is then clamped to the new end. Example: a length of 100 with
				// position 80 and truncate(50) gives a length of 50 and position 50. With
				// truncate(200), the file is unchanged and the position stays 80.
				long pos = this.position();
				if (size >= 0L && size < this.size())
				{
					this.position(size);
					if (!SetEndOfFile(handle))
						throw JsFileChannel.w32Exception();
					if (pos > size)
						pos = size;
				}
				this.position(pos);

				return this;

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override void force(bool metaData)
		{
			
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				if (!this.isOpen())
					throw new java.nio.channels.ClosedChannelException();

				// metaData is not used, because the same full flush is done either way.
				if (!FlushFileBuffers(handle))
					throw JsFileChannel.w32Exception();

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override long transferTo(long position, long count, java.nio.channels.WritableByteChannel dst)
		{
			
			// These checks run before the monitor is taken. The destination is checked for write
			// rights only when it is itself a JsFileChannel.
			if (!this.isOpen())
				throw new java.nio.channels.ClosedChannelException();
			if (!dst.isOpen())
				throw new java.nio.channels.ClosedChannelException();
			if (!this.canRead)
				throw new java.nio.channels.NonReadableChannelException();
			if (dst is JsFileChannel && !((JsFileChannel) dst).canWrite)
				throw new java.nio.channels.NonWritableChannelException();
			
			if (position < 0L || count < 0L)
				throw new java.lang.IllegalArgumentException();
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				// The copy stops at whichever comes first, position plus count or the end of the
				// file. Example: size 100, position 30 and count 50 give an end of 80. With count
				// 100, the end stays at 100. A position at or past the size returns 0.
				long sz = size();
				if (count < sz - position)
					sz = position + count;
		
				long tot = 0L;
				while (position < sz)
				{
					// Each frame is at most FRAME_SIZE, so the cast to int stays in range. Mapping
					// does not move this channel's position.
					int chunk = (int) java.lang.Math.min((long) (sz - position), (long) FRAME_SIZE);
					
					java.nio.MappedByteBuffer buf = map(java.nio.channels.FileChannel.MapMode.READ_ONLY, position, chunk);
					
					try
					{
						int nr = dst.write(buf);
						tot += nr;
						position += nr;
						// A short write ends the transfer, and the total so far is returned.
						if (nr < chunk)
							break;
					}
					finally
					{
						((JsNativeBuffer) buf).dispose();
					}
				}
				return tot;

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override long transferFrom(java.nio.channels.ReadableByteChannel src, long position, long count)
		{
			
			if (!this.isOpen())
				throw new java.nio.channels.ClosedChannelException();
			if (!src.isOpen())
				throw new java.nio.channels.ClosedChannelException();
			if (!this.canWrite)
				throw new java.nio.channels.NonWritableChannelException();

			if (position < 0L || count < 0L)
				throw new java.lang.IllegalArgumentException();

			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				// A JsFileChannel source is read through read-only mappings of its own file, one
				// frame at a time. Any other source is read into one direct buffer.
				long tot = 0L;
				if (src is JsFileChannel)
				{
					JsFileChannel srcc = (JsFileChannel) src;

					long pos = srcc.position();
					// Copying starts at the source channel's current position, and the source
					// position is advanced by the bytes copied. The count is cut to the bytes
					// left in the source.
					if (count > srcc.size() - pos)
						count = srcc.size() - pos;
					while (tot < count)
					{
						int n = (int) java.lang.Math.min((long) (count - tot), (long) FRAME_SIZE);
						java.nio.MappedByteBuffer buf = srcc.map(java.nio.channels.FileChannel.MapMode.READ_ONLY, pos, n);
						try
						{
							// The mapped buffer holds exactly n bytes. write(buf, position) writes
							// all of them, so tot, the source position and the target position all
							// move by the same amount.
							int nr = buf.limit();
							write(buf, position);
							tot += nr;
							pos += nr;
							srcc.position(pos);
							position += nr;
						}
						finally
						{
							((JsNativeBuffer) buf).dispose();
						}
					}
				}
				else
				{
					// Only one direct FRAME_SIZE buffer is used for a non-file source, and it is
					// disposed in the finally. Each read is capped at 8M and cut to the count
					// still left.
					java.nio.ByteBuffer buf = java.nio.ByteBuffer.allocateDirect((int) FRAME_SIZE);
					try
					{
						while (tot < count)
						{
							// The limit is cut to what is left of count, and flip then exposes
							// only the bytes read. Example: a count of 10M reads 8M, then with a
							// limit of 2M reads 2M. 2M is below the 8M capacity, so the loop ends
							// with tot at 10M.
							buf.clear();
							buf.limit((int) java.lang.Math.min((long) (count - tot), (long) FRAME_SIZE));
							int nr = src.read(buf);
							// A source at its end stops the copy without adding to the total.
							if (nr < 0)
								break;
							
							buf.flip();
							write(buf, position);
							tot += nr;
							position += nr;
							if (nr < buf.capacity())
								break;
						}
					}
					finally
					{
						((JsNativeBuffer) buf).dispose();
					}
				}
				return tot;

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		/// <summary>
		/// The mask keeps the low 32 bits. When bit 31 is set the int comes out negative, which
		/// toInt64 reads back as unsigned. Example: 0x180000000 gives a low of 0x80000000, which is
		/// -2147483648, and a high of 1.
		/// </summary>
		private static int lowInt32(long value)
		{
			int low = (int)(value & 0xFFFFFFFF);
			return low;
		}

		/// <summary>
		/// The high DWORD: the upper 32 bits of the value.
		/// </summary>
		private static int highInt32(long value)
		{
			// An arithmetic shift, so a negative value keeps its sign in the high half.
			int high = (int)(value >> 32);
			return high;
		}

		/// <summary>
		/// Joins a high and a low DWORD into one 64-bit value; the low half counts as unsigned.
		/// </summary>
		private static long toInt64(int high, int low)
		{
			// The cast to uint stops a negative low half from spreading its sign into the high
			// bits. Example: toInt64(1, -2147483648) gives 0x180000000.
			long value = ((long)high << 32) | (uint)low;
			return value;
		}

		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override java.nio.MappedByteBuffer map(java.nio.channels.FileChannel.MapMode mode, long position, long size)
		{
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				if (!isOpen())
					throw new java.nio.channels.ClosedChannelException();

				// READ_ONLY needs read rights, READ_WRITE needs both, and any other mode is mapped
				// as CopyOnWrite, which also needs both.
				MemoryMappedFileAccess access = MemoryMappedFileAccess.ReadWrite;

				if (mode == 
						java.nio.channels.FileChannel.MapMode.READ_ONLY
						)
				{
					if (!canRead)
						throw 
							new java.nio.channels.NonReadableChannelException();
					access = MemoryMappedFileAccess.Read;
				}
				else if (mode == 
							java.nio.channels.FileChannel.MapMode.READ_WRITE
							)
				{
					if (!canRead)
						throw 
							new java.nio.channels.NonReadableChannelException();
					if (!canWrite)
						throw 
							new java.nio.channels.NonWritableChannelException();
					access = MemoryMappedFileAccess.ReadWrite;
				}
				else
				{
					if (!canRead)
						throw 
							new java.nio.channels.NonReadableChannelException();
					if (!canWrite)
						throw 
							new java.nio.channels.NonWritableChannelException();
					access = MemoryMappedFileAccess.CopyOnWrite;
				}

				// A negative position or a size of 0 or less is refused.
				if (position < 0 || size <= 0)
					throw new java.lang.IllegalArgumentException();

				// The view has to start on an allocation-granularity boundary, so the start is
				// rounded down and the view is widened by the difference. The mask works when the
				// granularity is a power of two. Example: with 65536 and position 70000,
				// alignedPos is 65536, delta is 4464 and alignedSize is 4464 plus size.
				long alignment = JsRuntime.sysAllocationGranularity();
				long alignedPos = position & ~(alignment - 1);
				long delta = position - alignedPos;
				long alignedSize = delta + size;
				long end = position + size;

				// When end is past the current file size and the mapping is writable, the file grows
				// to that length first, as Windows does; the mapping then covers the whole file.
				MemoryMappedFile hMap;
				MemoryMappedViewAccessor view;
				try
				{
					if (mode == java.nio.channels.FileChannel.MapMode.READ_WRITE && end > handle.Length)
						handle.SetLength(end);
					// A capacity of 0 maps the file at its current length, and leaveOpen true
					// keeps the FileStream open when the map is disposed. An empty file, or a
					// read-only or private region past the end, fails in one of these two calls.
					hMap = MemoryMappedFile.CreateFromFile(handle, null, 0L, access, null, System.IO.HandleInheritability.None, true);
					view = hMap.CreateViewAccessor(alignedPos, alignedSize, access);
				}
				catch (System.SystemException e)
				{
					// Any SystemException from the resize, the map or the view is rethrown as a
					// Java IOException with the same message.
					throw new java.io.IOException(e.Message);
				}
				
				// The buffer starts delta bytes into the view and spans size bytes, so its index 0
				// is at the requested position.
				return JsRuntime.newNativeByteBuffer(
					new JsRuntime.MappedFileBuffer(hMap, view, (int) delta, (int) size));
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override java.nio.channels.FileLock @lock(long position, long size, bool shared)
		{
			// A blocking lock, which throws if the region cannot be locked.
			java.nio.channels.FileLock lck = lockImpl(position, size, shared, true);
			return lck;
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		public override java.nio.channels.FileLock tryLock(long position, long size, bool shared)
		{
			// A non-blocking lock, which returns null if the region cannot be locked.
			java.nio.channels.FileLock lck = lockImpl(position, size, shared, false);
			return lck;
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		private java.nio.channels.FileLock lockImpl(long position, long size, bool shared, bool block)
		{
			
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				if (!this.isOpen())
					throw new java.nio.channels.ClosedChannelException();
				if (position < 0L)
					throw new java.lang.IllegalArgumentException();
				// A lock that is not shared asks for an exclusive lock. A non-blocking call adds
				// the fail-at-once flag.
				int options = !shared ? LOCKFILE_EXCLUSIVE_LOCK : 0;
				if (!block)
					options |= LOCKFILE_FAIL_IMMEDIATELY;
				OVERLAPPED overlapped = new OVERLAPPED(position);
				// A blocking call waits without holding opSync, so other operations on this
				// channel can go on meanwhile.
				if (block)
					System.Threading.Monitor.Exit(obj);
				bool locked;
				try
				{
					locked = JsFileChannel.LockFileEx(handle, options, 0, 
						lowInt32(size), 
						highInt32(size), overlapped);
				}
				finally
				{
					// The monitor is taken back even if the lock call throws, so the Exit in the
					// outer finally stays balanced.
					if (block)
						System.Threading.Monitor.Enter(obj);
				}
				// A failure throws with the recorded message for lock() and returns null for
				// tryLock(). No entry is added to lockList in either case.
				if (!locked)
				{
					if (block)
						throw JsFileChannel.w32Exception();
					return null;
				}
				
				JsFileLock result = new JsFileLock(this, position, size, shared);
				lockList.add(result);
				return result;

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		private bool isValid(JsFileLock @lock)
		{
			
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				return lockList.contains(@lock);

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		private void release(JsFileLock @lock)
		{
			
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				
				// A lock not in the list has already been released, so releasing it again does
				// nothing.
				if (!lockList.remove(@lock))
					return;

				// The region is rebuilt from the lock's own position and size, split into halves
				// the same way as when it was locked.
				OVERLAPPED overlapped = new OVERLAPPED(@lock.position());
				UnlockFileEx(
					handle, 
					0, 
					lowInt32(@lock.size()), 
					highInt32(@lock.size()), 
					overlapped
					);

			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		[JavaThrownExceptions ("1;java/io/IOException;")]
		[JavaFlags (4)]
		public override void implCloseChannel()
		{
			java.nio.channels.FileLock fl;
			object obj;
			obj = this.opSync;
			System.Threading.Monitor.Enter(obj);
			try
			{
				// Each release goes back through release(JsFileLock), which removes the lock from
				// the list, so the loop ends. The locks are freed while the handle is still open,
				// before the peer is closed.
				while (!lockList.isEmpty())
				{
					fl = (java.nio.channels.FileLock) (lockList.get(0));
					fl.release();
				}
				if (peer is java.io.FileInputStream)
					((java.io.FileInputStream) peer).close();
				else if (peer is java.io.FileOutputStream)
					((java.io.FileOutputStream) peer).close();
				else if (peer is java.io.RandomAccessFile)
					((java.io.RandomAccessFile) peer).close();
				else if (peer is System.IO.FileStream)
					((System.IO.FileStream) peer).Close();
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	
		/// <summary>
		/// A lock whose state is held by its channel's lockList, not by the lock itself.
		/// </summary>
		[JavaFlags (40)]
		public class JsFileLock : java.nio.channels.FileLock
		{
		
			[JavaFlags (0)]
			public JsFileLock(JsFileChannel channel, long position, long size, bool shared) : 
					base(channel, position, size, shared)
						
			{
			}
			
			public override bool isValid()
			{
				
				// Membership in the channel's lockList decides validity, so the lock turns invalid
				// after release or after the channel closes.
				return ((JsFileChannel) channel()).isValid(this);
			}
		
			[JavaThrownExceptions ("1;java/io/IOException;")]
			public override void release()
			{
				((JsFileChannel) channel()).release(this);
			}
		}
	
		/// <summary>
		/// Caps each mapping and the direct buffer used by the transfers, which keeps every chunk
		/// length within int range.
		/// </summary>
		private static long FRAME_SIZE = 8 * 1024 * 1024; // 8M.
	}
}
