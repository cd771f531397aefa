/*
 * Defines the channel contract shared by the input sources in this namespace: a
 * ReadableByteChannel with a name, a size and a position, plus canSeek and canSkip flags telling
 * whether position(long) and skip are usable on a given source. Closing comes from
 * AbstractInterruptibleChannel, which calls each subclass's implCloseChannel.
 */
namespace lornevia.data.dicom.channels {
	using System;
	using java.nio;
	using java.nio.channels;
	using java.nio.channels.spi;
	
	
	[com.ms.vjsharp.cor.JavaInterfaces("1;java/nio/channels/ReadableByteChannel;")]
	public abstract class DcmInputChannel : AbstractInterruptibleChannel, ReadableByteChannel {
		
		public abstract string uri();
		
		public abstract bool canSeek();
		
		public abstract bool canSkip();
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public abstract long position();
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public abstract void position(long newPosition);
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public abstract long size();
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public abstract long skip(long n);
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public abstract int read(ByteBuffer p0);
		
		public DcmInputChannel() {
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public override Object MemberwiseClone() {
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override String ToString() {
			var hashCode = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			return hashCode;
		}
	}
}
