/*
 * Exposes the pixel data of a DICOM input channel as per-frame bulk objects, streams and channels.
 * The constructor fixes the byte order from the transfer syntax and the end offset of the data,
 * then calls readOffsets. On its first call, expand builds one bulk per frame, with at least one.
 * Uncompressed data in a local file gets memory-mapped views, other data gets streaming or lazily
 * resolved bulks, and when a BulkProvider is set every frame is copied into provider memory
 * instead. Streams, channels and mappings all share the one input channel. StreamImpl moves the
 * channel to its own position under a lock on it before each read, walks item headers and fills
 * offset table entries that are still zero.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using java.io;
using java.lang;
using java.nio;
using java.nio.channels;
using java.util;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.data.dicom.channels;
using lornevia.util;

namespace lornevia.data.dicom.codec
{
    [JavaInterfaces("1;lornevia/data/BulkStreaming;")]
	public partial class DcmChannelBulk : DcmChannelCodec, BulkStreaming
	{
		/// <summary>
		/// Must be called before the first expand, because once bulks exist expand returns them and
		/// never looks at the provider.
		/// </summary>
		[JavaFlags(0)]
		 virtual public void setBulkProvider(DicomContext.BulkProvider bulkProvider)
		{
			this.bulkProvider = bulkProvider;
		}
		
		/// <summary>
		/// Shared by every stream, channel and mapping created here, so closing any BulkChannelImpl
		/// closes it for all of them.
		/// </summary>
		private readonly DcmInputChannel input;
		
		/// <summary>
		/// Byte length of the pixel data value; -1 marks undefined-length, fragmented encoding, as
		/// tested by fragmented().
		/// </summary>
		private int dataLength;
		
		private System.String tscUid;
		
		private int frameSizeBytes;
		
		private int numberOfFrames;
		
		/// <summary>
		/// Frame start offsets relative to baseOffset; a zero entry past index 0 means the offset
		/// is not yet known, and BulkMappingImpl and StreamImpl.nextFragment fill such entries
		/// while reading item headers.
		/// </summary>
		private int[] offsetTable;
		
		/// <summary>
		/// Absolute channel position to which StreamImpl.position and the offsetTable entries are
		/// added.
		/// </summary>
		private long baseOffset;
		
		/// <summary>
		/// Bounds the last frame when mappings compute lengths; 0 means unknown, and nextFragment
		/// then records the input position at the sequence delimiter.
		/// </summary>
		private long eofOffset;

		private bool uncompressed=false;
		
		private bool fragmentedPixelData;

		private ByteOrder byteOrder;
		
		private DicomContext.BulkProvider bulkProvider;
		
		/// <summary>
		/// Static, so shared by all instances; expand consults it only when memory mapping does not
		/// apply.
		/// </summary>
		private static bool streamFrames;
		
		/// <summary>
		/// Built once by expand or readToProvider and returned unchanged afterwards.
		/// </summary>
		private Bulk[] bulks;
		
		/// <exception cref="java.io.IOException">
		/// </exception>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public DcmChannelBulk(DcmInputChannel input, int dataLength, System.String tscUid, int frameSizeBytes, int numFrames, long baseOffset)
		{
			this.input = input;
			this.dataLength = dataLength;
			this.tscUid = tscUid;
			// Only the one UID compared here selects big-endian; every other transfer syntax is
			// read little-endian.
			byteOrder = !StringImpl.equals("1.2.840.10008.1.2.2", tscUid)?ByteOrder.LITTLE_ENDIAN:ByteOrder.BIG_ENDIAN;
			this.frameSizeBytes = frameSizeBytes;
			this.numberOfFrames = numFrames;
			this.baseOffset = baseOffset;
			
			// Example: dataLength 4096 gives eofOffset 4096; undefined length (-1) on a 10000-byte
			// input with baseOffset 1200 gives 8800; an InputChannelBuffered reports size -1,
			// which leaves 0.
			if (dataLength > 0)
			{
				eofOffset = dataLength;
			}
			else if (input.size() > 0)
			{
				eofOffset = (int)(input.size()-baseOffset);
			}
			else
			{
				eofOffset = 0;
			}
			
			readOffsets();
		}
		
		/// <exception cref="java.io.IOException">
		/// </exception>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public DcmChannelBulk(DcmBufferedInputChannel input, int dataLength, System.String tscUid, int frameSizeBytes, int numFrames, long baseOffset):this(new InputChannelBuffered(input), dataLength, tscUid, frameSizeBytes, numFrames, baseOffset)
		{
		}
		
		virtual public System.String getFileName()
		{
			return input.uri();
		}
		
		virtual public BulkStream getStream()
		{
			// A frame count of 0 is treated as a single frame, the same rule expand uses.
			BulkStream res = new StreamImpl(this, 0, (numberOfFrames != 0)?numberOfFrames:1);
			
			return res;
		}
		
		virtual public DcmInputChannel getBulkChannel(int sframe, int eframe)
		{
			// The returned channel continues into the next frame of its range when one frame ends,
			// and closing it closes the shared input.
			return new BulkChannelImpl(this,sframe, eframe);
		}
		
		virtual public System.String getTransferSyntax()
		{
			return tscUid;
		}
		
		/// <summary>
		/// Mapping needs a local file, so a null URI or one with an http or https scheme, checked
		/// case-insensitively, rules it out.
		/// </summary>
		private bool isMappableInput()
		{
			if (input.uri() != null)
			{
				System.String url = StringImpl.toLowerCase(input.uri());
				return (!StringImpl.startsWith(url, "http://") && !StringImpl.startsWith(url, "https://"));
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Synchronized so concurrent callers build the array only once. Example: numberOfFrames 0
		/// yields one bulk; uncompressed data in a local file gives a BulkMappingImpl per frame,
		/// otherwise BulkStreamingImpl when streamFrames is set, otherwise a LazyBulk that picks
		/// mapping or streaming when provided.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		virtual public Bulk[] expand()
		{
			if (bulks == null)
			{
				if (bulkProvider == null)
				{
					int count = numberOfFrames <= 0 ? 1 : numberOfFrames;
					bulks = new Bulk[count];
					for (int i = 0; i < count; i++)
					{
						if (uncompressed && isMappableInput())
						{
							bulks[i] = new BulkMappingImpl(this, i);
						}
						else if (streamFrames)
						{
							bulks[i] = new BulkStreamingImpl(this, i);
						}
						else
						{
							bulks[i] = new LazyBulk(this, i);
						}
					}
				}
				else
				{
					readToProvider();
				}
			}
			return bulks;
		}
		
		/// <summary>
		/// Logs the cause and returns, rather than throws, a bare IllegalStateException for the
		/// caller to throw.
		/// </summary>
		private IllegalStateException error(java.lang.Exception e)
		{
			Logger.getLogger(ObjectImpl.getClass(this)).error(e);
			return new IllegalStateException();
		}
		
		private bool fragmented()
		{
			return dataLength == -1;
		}
		
		/// <summary>
		/// Copies each frame into memory supplied by the provider and keeps the provider's
		/// ActiveBulk objects as the bulks. Throws if bulks already exist or no provider is set; a
		/// short read or an endWrite returning false aborts with IllegalStateException.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void readToProvider()
		{
			if (bulks != null)
			{
				throw new IllegalStateException("bulk data already created.");
			}
			if (bulkProvider == null)
			{
				throw new IllegalStateException("BulkProvider is not set.");
			}
			int count = numberOfFrames <= 0 ? 1 : numberOfFrames;
			bulks = new Bulk[count];
			for (int i = 0; i < count; i++)
			{
				BulkStreamingImpl frame = new BulkStreamingImpl(this, i);
				BulkStream stream = frame.getStream();
				// Frame numbers passed to the provider start at 1, while i starts at 0.
				DicomContext.BulkProvider.ActiveBulk active = bulkProvider.getBulk(i + 1, stream.getLength(), tscUid);
				long address = active.beginWrite(stream.getLength());
				int written = stream.read(address, stream.getLength());
				if (written != stream.getLength())
				{
					throw new IllegalStateException("Incompleted frame.");
				}
				if (!active.endWrite(written, true))
				{
					throw new IllegalStateException("The apllication rejected the pixel data.");
				}
				bulks[i] = active;
			}
		}
		
		/// <summary>
		/// Adapts a buffered channel to DcmInputChannel, translating buffer positions to absolute
		/// channel positions through bufferOffset.
		/// </summary>
		[JavaFlags(58)]
		private sealed class InputChannelBuffered:DcmInputChannel
		{
			public InputChannelBuffered(DcmBufferedInputChannel dcmInput)
			{
				// mark conext of buffer
				dcmInput.mark();
				// compact buffer data to the beginning of buffer
				dcmInput.compact();
				
				this.dcmInput = dcmInput;
				// Example: channel position 5000 and buffer position 0 give bufferOffset 5000, so
				// absolute position 5120 maps to buffer position 120.
				bufferOffset = dcmInput.channelPosition() - dcmInput.position();
			}
			
			
			[JavaFlags(0)]
			public DcmBufferedInputChannel dcmInput;
			
			private long bufferOffset;
			
			public override System.String uri()
			{
				return (dcmInput.channel() is DcmInputChannel)?((DcmInputChannel) dcmInput.channel()).uri():null;
			}
			
			public override bool canSeek()
			{
				return true;
			}
			
			public override bool canSkip()
			{
				return true;
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]
			public override long position()
			{
				return dcmInput.position() + bufferOffset;
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]
			public override void position(long newPosition)
			{
				// Positions before the start of the compacted buffer cannot be reached again and
				// are rejected.
				if (newPosition < bufferOffset)
				{
					throw new IllegalArgumentException();
				}

				int rel = (int)(newPosition - bufferOffset);
				if (rel > dcmInput.remaining())
				{
					dcmInput.skip(rel);
				}
				
				dcmInput.position(rel);
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]
			public override long size()
			{
				// Size is reported as unknown, so the outer constructor leaves eofOffset at 0 when
				// dataLength is not positive, and nextFragment skips its fragment-size check.
				return - 1;
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]
			public override long skip(long n)
			{
				return dcmInput.skip(n);
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]
			public override int read(ByteBuffer dst)
			{
				return dcmInput.read(dst);
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]

			[JavaFlags(4)]
			public override void  implCloseChannel()
			{
				dcmInput.close();
			}
		}

		[JavaFlags(60)]
		public sealed partial class Item
		{
			/// <summary>
			/// Header size that callers add to offsets to step past an item header.
			/// </summary>
			private const int itemLength = 8;
			
			private ByteBuffer itemBuff;
			
			private int tag;
			
			private int length;
			
			public Item(ByteOrder bo)
			{
				tag = 0;
				length = 0;
				itemBuff = ByteBuffer.allocate(itemLength);
				itemBuff.order(bo);
			}



			[JavaFlags(1)]
			public int getTag()
			{
				return tag;
			}
			
			public static int getItemlength()
			{
				return itemLength;
			}
			
			[JavaFlags(1)]
			public int getDataLength()
			{
				return length;
			}
			
			[JavaFlags(1)]
			public bool isSeqDelimition()
			{
				// Tags are compared as signed ints, hence the unchecked casts.
				return tag == unchecked((int) (0xfffee0dd));
			}
			
			[JavaFlags(1)]
			public bool isItemDelimition()
			{
				return tag == unchecked((int) (0xfffee00d));
			}
			
			[JavaFlags(1)]
			public bool isItem()
			{
				return tag == unchecked((int) (0xfffee000));
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(1)]
			public Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(1)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Defers the choice between a mapped and a streamed view of one frame until provide is
		/// called.
		/// </summary>
		[JavaInterfaces("1;lornevia/data/DeferredBulk;")]
		[JavaFlags(34)]
		private class LazyBulk : DeferredBulk
		{
			private int frameIndex;
			[JavaFlags(32770)][EditorBrowsable(EditorBrowsableState.Never)]private DcmChannelBulk owner;
			
			public LazyBulk(DcmChannelBulk b, int frameIndex)
			{
                owner = b;
                if (b == null)
                {
                    ObjectImpl.getClass(b);
                }
				this.frameIndex = frameIndex;
			}
			
			public virtual AsyncResult provide()
			{
				
				// The result is complete at once; the bulk itself is built anew each time state is
				// read.
				return new AsyncResultImpl(this);
			}
			
			public virtual System.String getTransferSyntax()
			{
                return owner.tscUid;
			}
			
			public virtual System.String getFileName()
			{
                return owner.input.uri();
			}


            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(1)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(1)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
			
			[JavaFlags(32)]
			public class AsyncResultImpl:AbstractAsyncResult
			{
				[JavaFlags(32770)][EditorBrowsable(EditorBrowsableState.Never)]    private LazyBulk lazyBulk;
				public override System.Object state()
				{
					// Maps the frame when the pixel data is not fragmented and the input is a
					// local file, otherwise streams it; each call creates a new object.
					return (!(lazyBulk.owner.fragmentedPixelData || !lazyBulk.owner.isMappableInput()))? new BulkMappingImpl(lazyBulk.owner, lazyBulk.frameIndex) : (Object) new BulkStreamingImpl(lazyBulk.owner, lazyBulk.frameIndex);
				}
				
				public override System.Object identity()
				{
					return lazyBulk;
				}
				
				public override bool isCompleted()
				{
					return true;
				}
				
				public AsyncResultImpl(LazyBulk b)
				{
                    lazyBulk = b;
                    if (b == null)
                    {
                        ObjectImpl.getClass(b);
                    }
				}
				
				[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[JavaFlags(1)]
				public override System.Object MemberwiseClone()
				{
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				
				[JavaFlags(1)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
		}
		
		/// <summary>
		/// Presents the frames of a StreamImpl range as one DcmInputChannel over the owner's input.
		/// </summary>
		[JavaFlags(34)]
		private class BulkChannelImpl:DcmInputChannel
		{
			private StreamImpl stream;
			[JavaFlags(32770)][EditorBrowsable(EditorBrowsableState.Never)]private DcmChannelBulk owner;
			
			public BulkChannelImpl(DcmChannelBulk b, int sframe, int eframe)
			{
                owner = b;
                if (b == null)
                {
                    ObjectImpl.getClass(b);
                }
				stream = new StreamImpl(b, sframe, eframe);
			}
			
			public override System.String uri()
			{
                return owner.input.uri();
			}
			
			public override bool canSeek()
			{
				return stream.canSeek();
			}
			
			/// <summary>
			/// Skipping is reported with the stream's seek capability, which StreamImpl declares
			/// false.
			/// </summary>
			public override bool canSkip()
			{
				return stream.canSeek();
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]
			public override long position()
			{
				return stream.getPosition();
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]

			public override void position(long newPosition)
			{
				// Narrowed to int because StreamImpl positions are ints.
				stream.setPosition((int) newPosition);
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]
			public override long size()
			{
				return stream.getLength();
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]

			public override long skip(long n)
			{
				// Returns the distance actually moved, as reported by the stream after setting the
				// position.
				int pos = stream.getPosition();
				stream.setPosition(pos + (int) n);
				return stream.getPosition() - pos;
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]

			public override int read(ByteBuffer dst)
			{
				int n = stream.read(dst);
				// At the end of a frame the channel goes on with the next frame of its range.
				if (n < 0 && stream.hasNext())
				{
					stream.next();
					n = stream.read(dst);
				}
				return n;
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]


			[JavaFlags(4)]
			public override void implCloseChannel()
			{
				// Closes the shared input, which ends reading for every bulk and stream of the
				// owner.
				owner.input.close();
			}

		}
		
		[JavaInterfaces("1;lornevia/data/BulkStreaming;")]
		[JavaFlags(34)]
		private partial class BulkStreamingImpl:BulkStreaming
		{
			[JavaFlags(4)]public int iframe;
			[JavaFlags(4)]public StreamImpl stream;

			[JavaFlags(2)]			public BulkStreamingImpl(DcmChannelBulk b, int iframe)
			{
                owner = b;
                if (b == null)
                {
                    ObjectImpl.getClass(b);
                }
				this.iframe = iframe;
			}

			[JavaFlags(32770)][EditorBrowsable(EditorBrowsableState.Never)]private DcmChannelBulk owner;

			public virtual System.String getFileName()
			{
                // A null URI is reported here as an empty string, unlike LazyBulk and the owner,
                // which pass it through.
                return owner.input.uri() == null ? "" : owner.input.uri();
			}
			
			public virtual System.String getTransferSyntax()
			{
                return owner.tscUid;
			}

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(1)]
            public virtual System.Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

			[JavaFlags(1)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Memory-mapped view of one frame's bytes in the file; offset and length are computed once
		/// in the constructor and mapped on demand.
		/// </summary>
		[JavaInterfaces("1;lornevia/data/BulkMapping;")]
		[JavaFlags(34)]
		private class BulkMappingImpl:BulkStreamingImpl, BulkMapping
		{
			private FileChannel channel;
			
			private ByteBuffer memBuf;
			
			/// <summary>
			/// Number of outstanding obtainAddress calls, guarded by mutex.
			/// </summary>
			private long refCount=0;
			
			private readonly System.Object mutex;
			
			private int offset;
			
			private int length;
			
			[JavaFlags(32770)][EditorBrowsable(EditorBrowsableState.Never)]private DcmChannelBulk owner;
			
			[JavaFlags(2)]			public BulkMappingImpl(DcmChannelBulk b, int iframe):base(b, iframe)
			{
				owner = b;
				if (b == null)
				{
                    ObjectImpl.getClass(b);
				}
				mutex = new System.Object();
				if (b.fragmentedPixelData)
				{
					throw new IllegalStateException("BulkMapping can't be created on fragmented pixel data");
				}
				// Frame 0 properly starts at offset 0, so a zero entry counts as unknown only for
				// later frames.
				if (b.offsetTable[iframe] == 0 && iframe > 0)
				{
					throw new IllegalStateException("Offset is unknown");
				}
				// Example: offsetTable {0, 512} with eofOffset 1024 gives frame 1 a length of 1024
				// - 512 = 512 and an offset of baseOffset + 512.
				length = (int)(iframe + 1 >= b.offsetTable.Length?b.eofOffset:b.offsetTable[iframe + 1]) - b.offsetTable[iframe];
				offset = (int) (b.baseOffset + b.offsetTable[iframe]);
				
				// Compressed frames start with an item header, so its data length replaces the
				// length above and the offset moves past the 8-byte header.
				if (!b.uncompressed)
				{
					try
					{
						DcmChannelBulk.Item item = new DcmChannelBulk.Item(b.byteOrder);
						b.input.position(offset);
						item.read(b.input);
					    if (!item.isItem())
					    {
							throw new IllegalStateException("Invalid frame encoding");
					    }
					    offset += DcmChannelBulk.Item.getItemlength();
                        length = item.getDataLength();
                        if (length < 0)
                        {
							throw new IllegalStateException("Invalid frame encoding");
                        }
                        // Fills the next frame's unknown offset. Example: entry 1000 with an item
                        // length of 5000 gives 1000 + 8 + 5000 = 6008.
                        if (iframe + 1 < b.offsetTable.Length && b.offsetTable[iframe + 1] == 0)
                        {
                            b.offsetTable[iframe + 1] = b.offsetTable[iframe] + DcmChannelBulk.Item.getItemlength() + length;
                        }
					}
					catch (IOException e)
					{
						// I/O failures surface as IllegalStateException carrying the original
						// exception text.
						throw new IllegalStateException(e.ToString());
					}
				}
				
			}
			
			public virtual bool canRead()
			{
				return true;
			}
			
			public virtual bool canWrite()
			{
				return false;
			}
			
			public virtual int getOffset()
			{
				return offset;
			}
			
			public virtual int getLength()
			{
				return length;
			}

			/// <summary>
			/// Maps the frame on the first outstanding call and returns its native address; later
			/// calls reuse the same mapping. Every call must be paired with releaseAddress.
			/// </summary>
			public virtual long obtainAddress()
			{
				lock (mutex)
				{
					refCount++;
					if (memBuf == null)
					{
						RandomAccessFile rf = null;
						try
						{
							if (owner.input is DcmInputFileChannel)
							{
								// A file-backed input lends its own channel; otherwise the file
								// named by the URI is opened read-only.
								channel = ((DcmInputFileChannel) owner.input).channel();
							}
							else
							{
								File f = new File(owner.input.uri());
								rf = new RandomAccessFile(f, "r");
								channel = Platform.Nio.Channels.getChannel(rf);
							}
							// Rejects a file shorter than offset plus length before trying to map
							// it.
							if (channel.size() < (long) getOffset() + getLength())
							{
								Logger.getLogger(ObjectImpl.getClass(this)).error("Invalid input data");
								throw new IllegalStateException("Invalid input data");
							}
							memBuf = channel.map(FileChannel.MapMode.READ_ONLY, getOffset(), getLength());
							if (memBuf == null)
							{
								Logger.getLogger(ObjectImpl.getClass(this)).error("Invalid input data");
								throw new IllegalStateException("Invalid input data");
							}
						}
						catch (IOException e)
						{
							Logger.getLogger(ObjectImpl.getClass(this)).error(e.ToString());
							throw new IllegalStateException(e.getMessage());
						}
						finally
						{
							// Closing the RandomAccessFile after mapping is fine, because a NIO
							// mapping stays valid once it is created.
							if (rf != null)
							{
								try
								{
									rf.close();
								}
								catch (IOException ce)
								{
									Logger.getLogger(ObjectImpl.getClass(this)).error(ce.ToString());
								}
							}
						}
					}
					return Platform.Nio.address(memBuf);
				}
			}

			/// <summary>
			/// When the count drops back to zero the mapping is disposed; reaching zero with no
			/// mapping throws.
			/// </summary>
			public virtual void releaseAddress()
			{
				lock (mutex)
				{
					if ((refCount += -1) == 0)
					{
						if (memBuf != null)
						{
							Platform.Nio.dispose(memBuf);
							memBuf = null;
						}
						else
						{
							throw new IllegalStateException();
						}
					}
				}
			}
		}
		
		[JavaFlags(50)]
		[JavaInterfaces("1;lornevia/data/dicom/BulkMultiStream;")]
		private sealed partial class StreamImpl:BulkMultiStream
		{
			/// <summary>
			/// Index of the current frame. StreamImpl reads frames sframe onward from the shared
			/// input, tracking its place within the pixel data through position, limit and eoframe.
			/// </summary>
			[JavaFlags(4)]public int iframe;
			private int sframe;
			
			private int eframe;
			
			/// <summary>
			/// Frame size in bytes; set from position when the sequence delimiter is read, or to
			/// the cached total by readInCache.
			/// </summary>
			private int framesz;
			
			/// <summary>
			/// Read offset relative to baseOffset; it counts item headers as well as fragment data.
			/// </summary>
			private int position;
			
			/// <summary>
			/// End of the current fragment's data, relative to baseOffset; remaining() is limit
			/// minus position.
			/// </summary>
			private int limit;
			
			/// <summary>
			/// Offset at which the current frame ends; read stops there instead of entering another
			/// fragment.
			/// </summary>
			private int eoframe;
			
			private Item item;
			
			private bool eof = false;
			
			/// <summary>
			/// Whole frame held in memory by readInCache; while it is set, read serves bytes from
			/// it and does not touch the input.
			/// </summary>
			private ByteBuffer frameCache;
			
			[JavaFlags(32770)][EditorBrowsable(EditorBrowsableState.Never)]private DcmChannelBulk owner;
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]
			public int read(ByteBuffer buffer)
			{
				// Locks the shared input, because every stream moves it to its own position before
				// reading.
				lock(owner.input)
				{
					
					// Cached path: copies as much as fits and drops the cache once it is drained.
					if (frameCache != null)
					{
						int req = buffer.remaining();
						int rcnt = frameCache.remaining();
						if (req > frameCache.remaining())
						{
							buffer.put(frameCache);
						}
						else
						{
							int limit = frameCache.limit();
							frameCache.limit(req);
							buffer.put(frameCache);
							frameCache.limit(limit);
							rcnt = req;
						}
						if (frameCache.remaining() == 0)
						{
							frameCache = null;
						}
						return rcnt;
					}
					
					if (buffer.remaining() == 0)
					{
						return 0;
					}
					if (eof)
					{
						return 0;
					}
					
					// Remembers the buffer's starting position so the byte count can be computed
					// at the end.
					int n = buffer.position();
					
					// Positioning first is needed because another stream or mapping may have moved
					// the shared input since the last read.
					owner.input.position(owner.baseOffset + position);
					while (true)
					{
						if (buffer.remaining() == 0)
						{
							break;
						}
						
						// The current fragment is used up: stop at the frame end, or step over the
						// next item header when there is one.
						if (remaining() == 0)
						{
							if (position == eoframe)
							{
								break;
							}
							if (!nextFragment())
							{
								break;
							}
						}
						
						// len ends up as the smaller of the buffer's free space and the bytes left
						// in the fragment.
						int len = Integer.MAX_VALUE;
						if (len > buffer.remaining())
						{
							len = buffer.remaining();
						}
						if (len > remaining())
						{
							len = remaining();
						}


                        int nLimit = buffer.limit();
                        // Narrowing the buffer's limit keeps the read from running past the
                        // fragment end into the next item header; the original limit is restored
                        // right after.
                        buffer.limit(buffer.position() + len);
                        int rd = owner.input.read(buffer);
                        buffer.limit(nLimit);
                        if (rd <= 0)
                        {
                            break;
                        }
                        position += rd;
                    }

                    n = (buffer.position()) - n;
                    // Returns -1 when nothing was copied, which BulkChannelImpl.read treats as the
                    // end of a frame.
                    return (n <= 0) ? -1 : n;
                }
            }
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			public void reset()
			{
				// Item is created lazily and only for undefined-length data; nextFragment returns
				// false while it is null.
				if (item == null && owner.fragmented())
				{
					item = new Item(owner.byteOrder);
				}
				// A seekable input can reread frames, so cached state is dropped; otherwise the
				// cached frame is rewound to replay it, and next is called only if the end has not
				// been reached.
				if (owner.input.canSeek())
				{
					eof = false;
					frameCache = null;
					iframe = sframe;
					this.next();
				}
				else
				{
					if (frameCache != null)
					{
						frameCache.rewind();
					}
					iframe = sframe;
					if (!eof)
					{
						next();
					}
				}
			}
			
			public bool canRead()
			{
				return true;
			}
			
			public bool canWrite()
			{
				return false;
			}
			
			public bool canSeek()
			{
				return false;
			}
			
			public int getLength()
			{
				return owner.fragmented()?framesz:framesz;
			}
			
			public void setLength(int length)
			{
				throw new UnsupportedOperationException();
			}
			
			public int getPosition()
			{
				throw new UnsupportedOperationException();
			}
			
			public void setPosition(int pos)
			{
				throw new UnsupportedOperationException();
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]
			private int getNextFragmentSize()
			{
				// Peeks at the next item header, then restores the input position and returns
				// header plus data size; a data length of 1000 gives 1008. A sequence delimiter
				// sets eof and returns 0 without restoring the position.
				Item item = new Item(owner.byteOrder);
				
				long pos = owner.input.position();
				item.read(owner.input);
				
				if (item.getTag() == unchecked((int) (0xfffee0dd)))
				{
					eof = true;
					return 0;
				}
				if (!item.isItem())
				{
					throw new IllegalStateException("invlaid fragment");
				}
				owner.input.position(pos);
				return Item.getItemlength() + item.getDataLength();
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]
			private bool nextFragment()
			{
				// Reads the next item header at the current input position; returns false without
				// reading while item is null.
				if (item == null)
				{
					return false;
				}
				item.read(owner.input);

                // Sequence delimiter: the pixel data ends here, so position becomes the frame size
                // and an unknown eofOffset is taken from the input position.
                if (item.getTag() == unchecked((int)(0xfffee0dd)))
                {
                    eof = true;
                    if (owner.eofOffset == 0)
                    {
                        owner.eofOffset = owner.input.position();
                    }
                    framesz = position;
                    return false;
                }
                if (item.getTag() != unchecked((int)(0xfffee000)))
                {
                    throw new IllegalStateException();
                }
                int fragmentLength = item.getDataLength();
                if (fragmentLength < 0)
                {
                    throw new IllegalStateException("invalid fragment length");
                }
                long inputSize = owner.input.size();
                // When the input size is known, a fragment claiming more bytes than remain in the
                // input is rejected before any read.
                if (inputSize > 0 && fragmentLength > inputSize - owner.input.position())
                {
                    throw new IllegalStateException("invalid fragment length");
                }
                // Example: position 0 at the header of a 2000-byte fragment gives position 8 and
                // limit 2008.
                position += Item.getItemlength();
				limit = position + item.getDataLength();
                // Fills a still-unknown table entry for this frame; frame 0 and indexes beyond the
                // table are never touched.
                if (iframe < owner.offsetTable.Length && owner.offsetTable[iframe] == 0 && iframe > 0)
                {
                    owner.offsetTable[iframe] = owner.offsetTable[iframe - 1] + Item.getItemlength() + item.getDataLength();
                }
                return true;
			}
			
			private int remaining()
			{
				return limit - position;
			}
			
			public void write(long buffer, int count)
			{
				throw new UnsupportedOperationException();
			}
			
			public System.String getTransferSyntax()
			{
				return owner.tscUid;
			}
			
			public bool hasNext()
			{
				// BulkChannelImpl checks this before moving on to the next frame when one frame is
				// exhausted.
				return iframe < eframe;
			}
			
			/// <exception cref="java.io.IOException">
			/// </exception>
			[JavaThrownExceptions("1;java/io/IOException;")]
			private void  readInCache()
			{
				// Reads every remaining fragment up to the sequence delimiter into separate
				// buffers, then keeps them as frameCache; framesz becomes the total number of
				// bytes read.
				ArrayList list = new ArrayList();
				int n = 0;
				while (true)
				{
					nextFragment();
					
					if (eof)
					{
						break;
					}
					
					ByteBuffer b = ByteBuffer.allocate(item.getDataLength());
					b.order(owner.byteOrder);
					n += read(b);
					
					list.add(b);
				}
				
				//save length and sefl content
				framesz = n;
				// optimise buffer memory, just store array directly
				if (list.size() == 1)
				{
					// A single fragment's buffer is kept as it is, rewound for reading.
					frameCache = (ByteBuffer) list.get(0);
					frameCache.rewind();
				}
				else if (list.size() > 1)
				{
					// Several fragments are copied in order into one buffer of the summed size;
					// with no fragments at all frameCache is left unchanged.
					frameCache = ByteBuffer.allocate(n);
					frameCache.order(owner.byteOrder);
					for (int i=0; i < list.size(); i++)
					{
						frameCache.put((ByteBuffer) list.get(i));
					}
					frameCache.rewind();
				}
			}
			
			public void  remove()
			{
				throw new UnsupportedOperationException();
			}

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(1)]
			public System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(1)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
	}
}
