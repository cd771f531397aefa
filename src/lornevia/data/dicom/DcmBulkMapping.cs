using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;
using java.lang;
using lornevia.data;
namespace lornevia.data.dicom
{

	/// <summary>
	/// Read-only view of a byte range of a file, handed out as a memory-mapped address that is
	/// shared and reference counted across callers.
	/// </summary>
	public class DcmBulkMapping:System.Object , BulkMapping, BulkState
	{
		private System.String transferSyntax;
		
		private System.String fileName;
		
		private int offset = 0;
		
		private int length = 0;
		
		private long address = 0;
		
		private int refCount;
		
		private DcmIO io;
		
		private System.Object obj = new System.Object();
		
		/// <param name="file"> the bulk data file
		/// </param>
		/// <param name="transferSyntax"> the file transfer syntax
		/// </param>
		public DcmBulkMapping(System.String file, int offset, int length, System.String transferSyntax)
		{
			this.transferSyntax = transferSyntax;
			this.length = length;
			this.offset = offset;
			fileName = file;
		}
		
		/// <param name="io"> the input/output device handle
		/// </param>
		/// <param name="transferSyntax"> the file transfer syntax
		/// </param>
		public DcmBulkMapping(DcmIO io, int offset, int length, System.String transferSyntax):this(io.getPeer(), offset, length, transferSyntax)
		{
		}
		
		/// <param name="peer"> the native input/output handle
		/// </param>
		/// <param name="transferSyntax"> the file transfer syntax
		/// </param>
		public DcmBulkMapping(long peer, int offset, int length, System.String transferSyntax)
		{
			this.transferSyntax = transferSyntax;
			this.length = length;
			this.offset = offset;
			
			io = new DcmIO(peer);
			fileName = io.getName();
		}
		public virtual System.String getTransferSyntax()
		{
			return transferSyntax;
		}
		
		public virtual bool canRead()
		{
			return true;
		}
		
		public virtual bool canWrite()
		{
			return false;
		}
		
		public virtual System.String getFileName()
		{
			return (fileName != null)?fileName:"";
		}
		
		public virtual int getOffset()
		{
			return offset;
		}
		
		public virtual int getLength()
		{
			return length;
		}
		
		public virtual long obtainAddress()
		{
			// Every address obtain must be paired with one releaseAddress; the mapping is dropped
			// only when the count returns to zero.
			lock (obj)
			{
				if (address == 0L)
				{
					// Built from a file name, the device is opened lazily on first mapping and
					// closed again on the last release.
					if ((System.Object) io == null)
					{
						io = new DcmIO(fileName, true, false);
					}
					if (!io.canMap())
					{
						throw new java.lang.IllegalStateException("Can not memory map a stream");
					}
					// The whole range must lie inside the file, e.g. offset 100 and length 50 need
					// a file of at least 150 bytes.
					if (io.getLength() < offset + length)
					{
						throw new java.lang.IllegalStateException("Invalid input data");
					}
					address = io.getMapAddress();
					if (address == 0L)
					{
						throw new java.lang.IllegalStateException("Failed to memory map bulk data");
					}
					// The returned address points at the start of this range, not at the start of
					// the file.
					address += offset;
				}
				refCount++;
				return address;
			}
		}
		
		public virtual void  releaseAddress()
		{
			lock (obj)
			{
				// An extra release drives the count below zero; it is then reset to zero so the
				// next obtain starts fresh.
				refCount--;
				
				if (refCount <= 0)
				{
					// A device wrapped from a peer handle with no file name is kept open here,
					// since it can only be rebuilt from a name.
					if ((System.Object) io != null && fileName != null && !fileName.Equals(""))
					{
						io.releaseMapAdress();
						io.dispose();
						io = null;
					}
					address = 0;
					refCount = 0;
				}
			}
		}
		
		public override System.String ToString()
		{
			java.lang.StringBuffer sbuf = new java.lang.StringBuffer();
			sbuf.append(GetType().FullName);
			sbuf.append('[');
			sbuf.append(getFileName());
			sbuf.append("  Offset: " + offset);
			sbuf.append("  Length: " + length);
			sbuf.append("  TS: " + transferSyntax);
			sbuf.append(']');
			
			return sbuf.ToString();
		}
		
		/// <summary>
		/// Serializes where the data lives: by file name, offset and length when a name exists,
		/// otherwise by copying the device's content. Returns null when there is neither a name nor
		/// a device.
		/// </summary>
		public virtual sbyte[] getState()
		{
			DcmIO io1 = new DcmIO(null, 0);
			int size;
			
			if ((fileName == null) || (fileName.Length == 0))
			{
				if ((System.Object) io == null)
				{
					return null;
				}
				io.connect(DcmIO.Port.Target, io1, 0);
			}
			else
			{
				DcmIO.serializeMapping(fileName, offset, length, io1);
			}
			// The position after writing equals the number of bytes produced, so it sizes the
			// returned array.
			size = io1.getPosition();
			sbyte[] _state;
			_state = new sbyte[size];
			io1.read(0, size, _state);
			io1.close();
			return _state;
		}
		
		/// <summary> Returns a {@link BulkStream BulkStream} interface to <code>this</code> BulkMapping. </summary>
		/// <returns> a BulkStream interface
		/// </returns>
		public virtual BulkStream getStream()
		{
			return new BulkMappingStream(this);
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
		
		public class BulkMappingStream:BulkStream
		{
			private int position;
			
			private DcmBulkMapping bulk;
			
			public virtual bool canRead()
			{
				return bulk.canRead();
			}
			
			public virtual bool canWrite()
			{
				return bulk.canWrite();
			}
			
			public virtual bool canSeek()
			{
				bool result = true;
				
				return result;
			}
			
			public virtual int getLength()
			{
				return bulk.getLength();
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
			
			public virtual void  setPosition(int pos)
			{
				// The end of the range is a valid position, so reads from there return nothing.
				if (pos < 0 || pos > bulk.length)
				{
					throw new java.lang.IllegalArgumentException();
				}
				position = pos;
			}
			
			/// <exception cref="java.io.IOException"> 
			/// </exception>
			public virtual int read(long buffer, int count)
			{
				// Clamps the request to the bytes left, e.g. position 90, count 20 and length 100
				// read only 10.
				if (position + count > bulk.length)
				{
					count = bulk.length - position;
				}
				// Reads through the device directly, so the device must already be open, which
				// only the peer constructor or a prior obtainAddress ensures.
				int result = (int) bulk.io.read(buffer, position + bulk.offset, count);
				position += result;
				
				return result;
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
				return bulk.getTransferSyntax();
			}
			
			/// <param name="bulk"> the enclosing bulk of this stream
			/// </param>
			public BulkMappingStream(DcmBulkMapping bulk)
			{
				this.bulk = bulk;
				position = 0;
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
			
			/// <summary> Returns a string representation of the object.
			/// </summary>
			/// <returns> a string representation.
			/// </returns>
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
	}
}
