/*
 * Collects written bytes into one growing heap buffer in native byte order, exposed as a writable
 * channel. Each write copies all remaining bytes of the source, first moving existing content into
 * a larger buffer if they would not fit; size() and toByteBuffer() then report and expose what has
 * been written so far.
 */
using System;
using java.nio;
using java.nio.channels;
using java.nio.channels.spi;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.data
{
	[JavaInterfaces("1;java/nio/channels/WritableByteChannel;")]
	public class ByteBufferWriter : AbstractInterruptibleChannel, WritableByteChannel
	{

		private ByteBuffer bp;

		public ByteBufferWriter(int capacity)
		{
			bp = ByteBuffer.allocate(capacity).order(ByteOrder.nativeOrder());
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		virtual public int write(ByteBuffer src)
		{
			int delta = src.remaining();
			if (delta > bp.remaining())
			{
				// Growth is 1.5 times the old capacity plus the incoming bytes: capacity 10,
				// incoming 5 with 2 bytes free gives (3*15)/2 = 22; the new buffer keeps the old
				// byte order.
				int ns = bp.capacity() + delta;
				ns = (3*ns)/2;
				ByteBuffer transshipment = ByteBuffer.allocate(ns).order(bp.order());
				// The old buffer is flipped so that only its written bytes [0, position) are
				// copied, leaving the new buffer's position just after them.
				bp.flip();
				bp = transshipment.put(bp);
			}
			bp.put(src);
			return delta;
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(4)]
		override public void implCloseChannel()
		{
		}

		virtual public void  clear()
		{
			bp.clear();
		}

		virtual public int size()
		{
			return bp.position();
		}

		[JavaFlags(4)]
		virtual public ByteBuffer inner()
		{
			return bp;
		}

		virtual public ByteBuffer toByteBuffer()
		{
			// The duplicate shares the bytes but has its own position and limit, so flipping it
			// yields a view of the written bytes without disturbing further writes; duplicate()
			// does not carry over byte order, hence order() again.
			ByteBuffer section = bp.duplicate().order(bp.order());
			section.flip();
			return section;
		}

		override public System.String ToString()
		{
			return new System.Text.StringBuilder(ObjectImpl.jloToString(this)).Append(" [pos=").Append(bp.position()).Append(']').ToString();
		}

		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public override System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this) ;
			return base.MemberwiseClone();
		}
	}
}
