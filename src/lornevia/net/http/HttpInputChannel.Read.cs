using System;
using com.ms.vjsharp.lang;
namespace lornevia.net.http
{
	public partial class HttpInputChannel
	{
		private partial class Request
		{
			/// <summary>
			/// Runs on a service point worker: reads the next range into the buffer and wakes
			/// the reader. An error is kept, so every later call on the channel reports it.
			/// </summary>
			public virtual void proceed(lornevia.net.http.ServicePoint.Relay relay)
			{
				HttpInputChannel channel = enclosingInstance;
				int n = 0;
				java.io.IOException failure = null;
				try
				{
					int length = buffer.remaining();
					// Once the total is known, the range stops at the end of the resource.
					if (channel.totalSize[0] > 0)
						length = (int) System.Math.Min(length, channel.totalSize[0] - channel.offset);
					n = relay.partialRead(channel.url.getFile(), (int) channel.offset, length, buffer, channel.totalSize);
				}
				catch (java.io.IOException e)
				{
					failure = e;
				}
				lock (this)
				{
					error = failure;
					count = n;
					channel.pending = false;
					ObjectImpl.notifyAll(this);
				}
			}
		}

		/// <summary>
		/// Reads from the current offset through the service point of the URL's host and waits
		/// for the worker; -1 once the offset is at the known end.
		/// </summary>
		/// <exception cref="java.io.IOException">Thrown
		/// </exception>
		public override int read(java.nio.ByteBuffer dst)
		{
			lock (this.request)
			{
				verify();
				if (this.totalSize[0] >= 0 && this.offset >= this.totalSize[0])
					return -1;
				if (dst.remaining() == 0)
					return 0;
				request.buffer = dst;
				request.count = 0;
				pending = true;
				cache.servicePoint(url).request(request, null);
				while (pending)
					ObjectImpl.wait(this.request);
				request.buffer = null;
				if (request.error != null)
					throw request.error;
				this.offset += request.count;
				return request.count;
			}
		}
	}
}
