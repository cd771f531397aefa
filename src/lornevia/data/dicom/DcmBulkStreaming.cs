/*
 * Exposes a window of a file or native input/output handle, given by offset and length, as
 * forward-only read streams and as a serialized byte array. Each getStream call hands out a new
 * DcmBulkStream with its own position, but all of them read through the one DcmIO held by the
 * owner. When a syncRoot object is passed in, stream reads and getState lock on it, so callers
 * sharing that object do not interleave their use of the device. Writing, resizing and seeking are
 * refused.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;
using java.lang;
using lornevia.data;
namespace lornevia.data.dicom
{

	public class DcmBulkStreaming:System.Object , BulkStreaming, BulkState
	{
		private System.String fileName;
		
		private System.String transferSyntax;
		
		private int offset = 0;
		
		private int length = 0;
		
		private DcmIO io;
		
		/// <summary>
		/// Optional lock shared with other holders of the same device; null means reads and
		/// getState run without locking.
		/// </summary>
		private System.Object syncRoot = null;
		
		/// <param name="file"> the bulk data file
		/// </param>
		/// <param name="transferSyntax"> the file transfer syntax
		/// </param>
		public DcmBulkStreaming(System.String file, int offset, int length, System.String transferSyntax)
		{
			fileName = file;
			this.offset = offset;
			this.length = length;
			this.transferSyntax = transferSyntax;
			// Every later read and getState goes through this one DcmIO built from the file name.
			io = new DcmIO(file, true, false);
		}
		
		/// <param name="peer"> the native input/output handle
		/// </param>
		public DcmBulkStreaming(long peer, int offset, int length, System.String transferSyntax)
		{
			this.offset = offset;
			this.length = length;
			this.transferSyntax = transferSyntax;
			io = new DcmIO(peer);
			fileName = io.getName();
			// A handle without a name gets an empty name, so makeString can call IndexOf on it.
			if (fileName == null)
				fileName = "";
		}
		public DcmBulkStreaming(long peer, int offset, int length, System.String transferSyntax, System.Object syncRoot):this(peer, offset, length, transferSyntax)
		{
			this.syncRoot = syncRoot;
		}
		public virtual System.String getFileName()
		{
			return fileName;
		}
		
		public virtual int getOffset()
		{
			return offset;
		}
		
		public virtual int getLength()
		{
			return length;
		}
		
		public virtual System.String getTransferSyntax()
		{
			return transferSyntax;
		}
		
		private System.String makeString()
		{
			java.lang.StringBuffer sbuf = new java.lang.StringBuffer();
			
			sbuf.append(GetType().FullName);
			sbuf.append('[');
			System.String result = getFileName();
			// For a name with '@' past its first character, the text between the last ':' before
			// the '@' and the '@' is left out: "a:b:c@d" gives ix 5 and cx 3, and prints "a:b@d".
			// With no ':' before the '@', only "@d" is printed.
			int ix = result.IndexOf('@');
			if (ix > 0)
			{
				System.String file = fileName.Substring(0, ix);
				int cx = file.LastIndexOf(':');
				if (cx > 0)
				{
					sbuf.append(fileName.Substring(0, cx));
				}
				sbuf.append(fileName.Substring(ix));
			}
			else
			{
				sbuf.append(fileName);
			}
			sbuf.append("  Offset: " + offset);
			sbuf.append("  Length: " + length);
			sbuf.append("  TS: " + transferSyntax);
			sbuf.append(']');
			
			return sbuf.ToString();
		}
		
		public override System.String ToString()
		{
			return makeString();
		}
		
		/// <summary> Returns a {@link BulkStream BulkStream} interface to <code>this</code> BulkStreaming. </summary>
		/// <returns> a BulkStream interface.
		/// </returns>
		public virtual BulkStream getStream()
		{
			return new DcmBulkStream(this);
		}
		
		/// <exception cref="java.io.IOException"> 
		/// </exception>
		public virtual sbyte[] getState()
		{
			// Takes the same lock that stream reads take, so serializing does not interleave with
			// a read on the shared device.
			if (syncRoot == null)
			{
				return readState();
			}
			else
			{
				lock (syncRoot)
				{
					return readState();
				}
			}
		}
		
		/// <exception cref="java.io.IOException"> 
		/// </exception>
		private sbyte[] readState()
		{
			DcmIO state = io;
			// When the window is not the whole device, a separate stream device is connected to
			// copy just length bytes from offset. For example, offset 128 and length 512 on a
			// 1024-byte file copy bytes 128 to 639. Otherwise the device itself is serialized.
			if (offset != 0 || length != io.getLength())
			{
				state = DcmIO.createIO(DcmIO.IOType.Stream, "", 0);
				// This moves the shared device's position, which is why getState holds the
				// syncRoot lock when there is one.
				io.setPosition(offset);
				state.connect(DcmIO.Port.Source, io, length);
			}
			DcmIO tdio = new DcmIO(null, 0);
			state.connect(DcmIO.Port.Target, tdio, 0);
			
			// The number of bytes written into tdio is taken from its position and used to size
			// the result.
			int size = tdio.getPosition();
			sbyte[] bu;
			
			bu = new sbyte[size];
			tdio.read(0, size, bu);
			tdio.close();
			// Only the temporary window device is closed; the owned io stays open for later
			// streams and calls.
			if (state != io)
				state.close();
			
			return bu;
		}
		
		/// <summary> Returns a copy of this object.
		/// </summary>
		/// <returns> a copy of <code>this</code>
		/// </returns>
		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			System.Object _cobj = base.MemberwiseClone();
			
			return _cobj;
		}
		
		public class DcmBulkStream:BulkStream
		{
			private DcmBulkStreaming bulk;
			/// <summary>
			/// Position within the window, not within the file. Each read advances it by the bytes
			/// actually returned.
			/// </summary>
			public int position;
			
			/// <param name="bulk"> the enclosing bulk of this stream
			/// </param>
			public DcmBulkStream(DcmBulkStreaming bulk)
			{
				this.bulk = bulk;
				position = 0;
			}
			
			public virtual int read(long buffer, int count)
			{
				int result = 0;
				
				
				if (bulk.syncRoot == null)
				{
					// Clamps the request to what is left in the window. With length 100, position
					// 90 and count 20, it reads 10 bytes from file position offset + 90.
					if (position + count > bulk.length)
					{
						count = bulk.length - position;
					}
					result = (int) bulk.io.read(buffer, position + bulk.offset, count);
				}
				else
				{
					// The clamp and the read happen under one lock, so no other holder of syncRoot
					// can use the shared device in between.
					lock (bulk.syncRoot)
					{
						if (position + count > bulk.length)
						{
							count = bulk.length - position;
						}
						result = (int) bulk.io.read(buffer, position + bulk.offset, count);
					}
				}
				position += result;
				
				return result;
			}
			
			public virtual bool canRead()
			{
				return true;
			}
			
			public virtual bool canWrite()
			{
				return false;
			}
			
			public virtual bool canSeek()
			{
				// Reading is forward only and setPosition throws, so starting over means taking a
				// new stream from getStream.
				return false;
			}
			
			public virtual int getLength()
			{
				return bulk.length;
			}
			
			/// <exception cref="java.io.IOException"> 
			/// </exception>
			public virtual void  setLength(int length)
			{
				throw new java.lang.UnsupportedOperationException();
			}
			
			public virtual int getPosition()
			{
				return position;
			}
			
			/// <exception cref="java.io.IOException"> 
			/// </exception>
			public virtual void  setPosition(int pos)
			{
				throw new java.lang.UnsupportedOperationException();
			}
			
			/// <summary> Not implemented, throws {@link java.lang.UnsupportedOperationException}.
			/// 
			/// </summary>
			/// <param name="buffer"> the input buffer.
			/// </param>
			/// <param name="count"> the number of bytes to write.
			/// </param>
			public virtual void  write(long buffer, int count)
			{
				throw new java.lang.UnsupportedOperationException();
			}
			
			public virtual System.String getTransferSyntax()
			{
				return bulk.transferSyntax;
			}
			
			public override System.String ToString()
			{
				return bulk.makeString();
			}
			
			/// <summary> Returns a copy of this object.
			/// </summary>
			/// <returns> a copy of <code>this</code>
			/// </returns>
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				System.Object _cobj = base.MemberwiseClone();
				
				return _cobj;
			}
		}
	}
}
