/*
 * Reads a file through native calls on an opaque handle, with INVALID (-1) meaning not open or
 * already closed. The constructor opens the file read-only and throws FileNotFoundException when
 * no handle comes back. Each size, position and read call first checks the handle and throws
 * ClosedChannelException once it is INVALID. Reads go into the buffer's backing array when it has
 * one, otherwise to its native address. Closing releases the handle and resets it to INVALID, and
 * skip is built on the public position methods, so it gets the same check.
 */
namespace lornevia.data.dicom.channels {
	using java.io;
	using java.lang;
	using java.nio;
	using java.nio.channels;
	using java.nio.channels.spi;
	using System.Runtime.InteropServices;
	
	
	public class DcmInputNativeFileChannel : DcmInputChannel {
		
		private const long INVALID = -1L;
		
		private long handle;
		
		private string fileName;
		
		[DllImport("lornevia.data.dicom.dll", EntryPoint="NativeFile_niopenRO", CharSet=CharSet.Unicode)]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern long niopenRO(string file);
		
		[DllImport("lornevia.data.dicom.dll", EntryPoint="NativeFile_niclose")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern void niclose(long handle);
		
		[DllImport("lornevia.data.dicom.dll", EntryPoint="NativeFile_nireadAddress")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern int nireadAddress(long handle, long buffer, int length);
		
		[DllImport("lornevia.data.dicom.dll", EntryPoint="NativeFile_nireadArray")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern int nireadArray(long handle, sbyte[] buffer, int offset, int length);
		
		[DllImport("lornevia.data.dicom.dll", EntryPoint="NativeFile_nisize")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern long nisize(long handle);
		
		[DllImport("lornevia.data.dicom.dll", EntryPoint="NativeFile_niseek")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern void niseek(long handle, long position);
		
		[DllImport("lornevia.data.dicom.dll", EntryPoint="NativeFile_nitell")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern long nitell(long handle);
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public DcmInputNativeFileChannel(string file) {
			this.fileName = file;
			this.handle = DcmInputNativeFileChannel.niopenRO(file);
			if (this.handle == INVALID) {
				throw new FileNotFoundException();
			}
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public DcmInputNativeFileChannel(File file) : 
				this(file.getAbsolutePath()) {
		}
		
		public override string uri() {
			return this.fileName;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long size() {
			if (this.handle == INVALID) {
				throw new ClosedChannelException();
			}
			return DcmInputNativeFileChannel.nisize(this.handle);
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long position() {
			if (this.handle == INVALID) {
				throw new ClosedChannelException();
			}
			return DcmInputNativeFileChannel.nitell(this.handle);
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override void position(long position) {
			if (this.handle == INVALID) {
				throw new ClosedChannelException();
			}
			DcmInputNativeFileChannel.niseek(this.handle, position);
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override int read(ByteBuffer buffer) {
			if (this.handle == INVALID) {
				throw new ClosedChannelException();
			}
			int num = buffer.remaining();
			int start;
			if (num != 0) {
				start = buffer.position();
				if (buffer.hasArray()) {
					sbyte[] array = buffer.array();
					// The index adds arrayOffset because the buffer may be a slice of a larger
					// array; position 5 in a buffer with offset 100 writes from index 105.
					num = DcmInputNativeFileChannel.nireadArray(this.handle, array, buffer.arrayOffset() + start, num);
				} else {
					num = DcmInputNativeFileChannel.nireadAddress(this.handle, (lornevia.util.Platform.Nio.address(buffer) + start), num);
				}
				// Zero or a negative value from the native read becomes -1, end of data; a buffer
				// with no room returns 0 without a native call.
				if (num > 0) {
					buffer.position(start + num);
					start = num;
				} else {
					start = -1;
				}
			} else {
				start = 0;
			}
			return start;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public virtual int read(sbyte[] array, int offset, int length) {
			if (this.handle == INVALID) {
				throw new ClosedChannelException();
			}
			// The check on offset + length catches int overflow: offset 2 with length
			// Int32.MaxValue wraps negative and is rejected here rather than slipping past the
			// bounds check below.
			if ((offset < 0) 
						|| ((length < 0) 
						|| (offset + length) < 0)) {
				throw new IllegalArgumentException();
			}
			if ((offset + length) > array.Length) {
				throw new IndexOutOfBoundsException();
			}
			int num;
			// A zero length returns 0 with no native call; otherwise, as in the buffer read, a
			// result of zero or less becomes -1.
			if (length == 0) {
				num = 0;
			} else {
				num = DcmInputNativeFileChannel.nireadArray(this.handle, array, offset, length);
				if (num <= 0) {
					num = -1;
				}
			}
			return num;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void implCloseChannel() {
			// Through close() this runs once, since AbstractInterruptibleChannel guards it; a
			// direct second call throws here.
			if (this.handle == INVALID) {
				throw new ClosedChannelException();
			}
			DcmInputNativeFileChannel.niclose(this.handle);
			this.handle = INVALID;
		}
		
		public static void init() {
		}
		
		[com.ms.vjsharp.cor.JavaFlags(17)]
		public sealed override bool canSeek() {
			return true;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(17)]
		public sealed override bool canSkip() {
			return true;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		[com.ms.vjsharp.cor.JavaFlags(17)]
		public sealed override long skip(long n) {
			// Example: at position 100, skip(50) seeks to 150 and returns 150 − 100 = 50; the
			// result is whatever the native tell reports after the seek.
			long num = this.position();
			this.position(num + n);
			return this.position() - num;
		}
	}
}
