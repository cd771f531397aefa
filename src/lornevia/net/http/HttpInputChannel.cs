/*
 * Exposes a resource at an HTTP URL as a seekable, skippable DICOM input channel. The request
 * object is the lock for the read offset and holds the last I/O error. Before any position query
 * or change, verify checks that the channel is open, that no operation is pending and that no
 * error is stored. Seeking past 0 needs a known total size, and every position is clamped to that
 * size.
 */
using System;
namespace lornevia.net.http
{
	public partial class HttpInputChannel : lornevia.data.dicom.channels.DcmInputChannel
	{
		private partial class Request : lornevia.net.http.ServicePoint.Requestor
		{
			/// <summary>
			/// Per-request state: the destination buffer, the I/O failure that verify rethrows, and
			/// a byte count.
			/// </summary>
			public java.nio.ByteBuffer buffer;
			public java.io.IOException error;
			public int count;
			public Request(HttpInputChannel enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private void  InitBlock(HttpInputChannel enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private HttpInputChannel enclosingInstance;
		}
		private volatile ServicePointCache cache;
		private volatile bool pending = false;
		private java.net.URL url;
		private long offset;
		/// <summary>
		/// A one-element array shaped like the total argument of Relay.partialRead, which writes
		/// the resource length into element 0. The value -1 means the length is not known yet, and
		/// size returns it as is.
		/// </summary>
		private int[] totalSize = new int[]{- 1};
		private readonly Request request;
		/// <exception cref="java.lang.Exception">Thrown
		/// </exception>
		public HttpInputChannel(ServicePointCache cache, System.String url)
		{
			{
				request = new Request(this);
			}
			this.cache = cache;
			// java.net.URL throws for a malformed address, so construction fails before any
			// request is made.
			this.url = new java.net.URL(url);
		}
		public override System.String uri()
		{
			return url.ToString();
		}
		public override bool canSeek()
		{
			return true;
		}
		public override bool canSkip()
		{
			return true;
		}
		/// <exception cref="java.io.IOException">Thrown
		/// </exception>
		public override long position()
		{
			lock (this.request)
			{
				verify();
				return this.offset;
			}
		}
		/// <exception cref="java.io.IOException">Thrown
		/// </exception>
		public override void  position(long newPosition)
		{
			if (newPosition < 0)
			{
				throw new java.lang.IllegalArgumentException();
			}
			lock (this.request)
			{
				verify();
				// With a known size the offset is clamped: for size 1000, a request for 1500 gives
				// 1000. Without a known size only a rewind to 0 is allowed.
				if (this.totalSize[0] > 0)
				{
					this.offset = System.Math.Min(this.totalSize[0], newPosition);
				}
				else if (newPosition == 0)
					this.offset = newPosition;
				else
					throw new java.lang.IllegalStateException();
			}
		}
		/// <exception cref="java.io.IOException">Thrown
		/// </exception>
		public override long skip(long n)
		{
			if (n < 0)
			{
				throw new java.lang.IllegalArgumentException();
			}
			lock (this.request)
			{
				long position2 = this.offset;
				// Going through position reuses its checks and clamping, so the result is the
				// distance actually moved: offset 900, size 1000 and n 200 return 100.
				position(this.offset + n);
				return this.offset - position2;
			}
		}
		/// <exception cref="java.io.IOException">Thrown
		/// </exception>
		public override long size()
		{
			return this.totalSize[0];
		}
		private System.String format(java.lang.Exception e)
		{
			System.String message = e.getMessage();
			java.lang.StringBuffer sb = new java.lang.StringBuffer(e.GetType().FullName);
			if (e.getMessage() != null)
				sb.append(": ").append(e.getMessage());
			return message;
		}
		/// <exception cref="java.io.IOException">Thrown
		/// </exception>
		public override void  implCloseChannel()
		{
			lock (this.request)
			{
				cache = null;
			}
		}
		/// <exception cref="java.io.IOException">Thrown
		/// </exception>
		private void  verify()
		{
			if (!isOpen())
				throw new java.nio.channels.ClosedChannelException();
			if (pending)
				throw new java.io.IOException("pending i/o operation");
			// A stored error is rethrown on each later call until it is cleared.
			if (request.error != null)
				throw request.error;
		}
	}
}
