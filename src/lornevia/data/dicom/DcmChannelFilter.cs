/*
 * Reads DICOM data elements one at a time through an inner DcmChannelDecoder and re-emits them, or
 * newly built elements, to a WritableByteChannel. read() advances to the next element and caches
 * it in element, its length in br and the decoder state in state. The query methods, value(),
 * write(channel) and bypass() all act on that cached element. The transfer syntax seen in the meta
 * information sets order and explicitSyntax, which later headers follow. The typed write overloads
 * fill the shared trailer buffer, pad it to even length and emit it as one element. writePrologue
 * must precede writeEpilogue, and the pair can only repeat in that order, which isSealed enforces.
 */
using System;
using java.io;
using java.nio;
using java.nio.channels;
using java.nio.channels.spi;
using java.util;
using lornevia.data.dicom.codec;
using lornevia.data.dicom.channels;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.data.dicom {
	public partial class DcmChannelFilter : DcmChannelCodec
	{
		private const int DICM = 1296255300;
		private const short itemGroup = -2;
		private const int itemStart = - 73728;//'\xFFFE', '\xE000'
		private const int itemEnd = - 73715;//'\xFFFE', '\xE00D'
		private const int sequenceEnd = - 73507;//'\xFFFE', '\xE0DD'
		private const short pixelGroup = 32736;
		private const int pixelDataTag = 2145386512;//'\x7FE0', '\x0010'

		/// <summary>
		/// Compared with the value of inner.readNext().getState(); any other value ends reading in
		/// read().
		/// </summary>
		private const int stateMetainfo = 1;
		private const int stateLeading = 2;
		private const int stateDataset = 3;
		private const int stateEndOfSet = 4;

		/// <summary>
		/// Sentinel element that read() installs once input is exhausted, so later accessors still
		/// have an element to query.
		/// </summary>
		static private readonly DcmChannelCodec.DataElement error = new DcmChannelCodec.DataElement(- 2, 0, 0L, 0L);
		public const int transferSyntaxUid = 131088;//'\u0002', '\u0010'
		public const int undfinedLength = - 1;
		private const int endOfSet = - 4113;

		private DcmChannelDecoder inner;
		private int state;
		private ByteBuffer header;
		private ByteBuffer trailer;
		private ByteOrder order;
		/// <summary>
		/// unknown stays true until a transfer syntax element has been parsed; ensureTransferSyntax
		/// then writes one itself.
		/// </summary>
		private bool unknown = true, explicitSyntax = true;
		/// <summary>
		/// isSealed starts true so that the first writePrologue is allowed.
		/// </summary>
		private bool eof = false, isSealed = true;

		private DcmChannelCodec.DataElement element;
		/// <summary>
		/// Length of the current element as cached by gear() and the sequence walkers; zero makes
		/// value() return null.
		/// </summary>
		private int br;

		public readonly static ReadableByteChannel emptyChannel = new EmptyByteChannel();

		/// <summary>
		/// Reports end of stream on every read; it is the input used by the parameterless
		/// constructor.
		/// </summary>
		[JavaFlags(32)]
		[InnerAttribute]
		[JavaInterfaces("1;java/nio/channels/ReadableByteChannel;")]
		public class EmptyByteChannel : ReadableByteChannel
		{
			virtual public int read(ByteBuffer dst)
			{
				return - 1;
			}
			virtual public bool isOpen()
			{
				return true;
			}
			virtual public void  close()
			{
			}

			virtual public void  Dispose()
			{
			}
		}

		private readonly static DcmChannelCodec.Dictionary stub = new StubDictionary();

		/// <summary>
		/// Answers 0 for every tag, so the decoder gets no VR from this dictionary.
		/// </summary>
		[JavaFlags(32)]
		[InnerAttribute]
		[JavaInterfaces("1;lornevia/data/dicom/codec/DcmChannelCodec+Dictionary;")]
		public class StubDictionary : DcmChannelCodec.Dictionary
		{
			public virtual int lookupVR(int tag)
			{
				return 0;
			}

			public virtual int lookupVR(int tag, System.String implClassUid)
			{
				return 0;
			}
		}

		[JavaFlags(42)]
		private class VrTuple : IntTuple
		{
			public readonly ValueRepresentation vr;
			public VrTuple(int key, ValueRepresentation vr):base(key)
			{
				this.vr = vr;
			}
		}

		[JavaFlags(42)]
		private class RVTuple : IntTuple
		{
			public int vrcode;
			/// <summary>
			/// Swaps the pair: the ValueRepresentation's int value becomes the key and the code
			/// becomes vrcode, so VR2vr can be searched by ValueRepresentation.
			/// </summary>
			public RVTuple(VrTuple tuple) : base(tuple.vr.intValue())
			{
				vrcode = tuple.key;
			}
		}

		/// <summary>
		/// Keyed by code for vr(); VR_UNKNOWN is present here but not in VR2vr, so None maps back
		/// to code 0 through the not-found path.
		/// </summary>
		private static VrTuple[] vr2VR = new VrTuple[]{new VrTuple(DicomVr.VR_UNKNOWN, ValueRepresentation.None), new VrTuple(DicomVr.VR_AE, ValueRepresentation.AE), new VrTuple(DicomVr.VR_AS, ValueRepresentation.AS), new VrTuple(DicomVr.VR_AT, ValueRepresentation.AT), new VrTuple(DicomVr.VR_CS, ValueRepresentation.CS), new VrTuple(DicomVr.VR_DA, ValueRepresentation.DA), new VrTuple(DicomVr.VR_DS, ValueRepresentation.DS), new VrTuple(DicomVr.VR_DT, ValueRepresentation.DT), new VrTuple(DicomVr.VR_FL, ValueRepresentation.FL), new VrTuple(DicomVr.VR_FD, ValueRepresentation.FD), new VrTuple(DicomVr.VR_IS, ValueRepresentation.IS), new VrTuple(DicomVr.VR_LO, ValueRepresentation.LO), new VrTuple(DicomVr.VR_LT, ValueRepresentation.LT), new VrTuple(DicomVr.VR_OB, ValueRepresentation.OB), new VrTuple(DicomVr.VR_OW, ValueRepresentation.OW), new VrTuple(DicomVr.VR_PN, ValueRepresentation.PN), new VrTuple(DicomVr.VR_SH, ValueRepresentation.SH), new VrTuple(DicomVr.VR_SL, ValueRepresentation.SL), new VrTuple(DicomVr.VR_SQ, ValueRepresentation.SQ), new VrTuple(DicomVr.VR_SS, ValueRepresentation.SS), new VrTuple(DicomVr.VR_ST, ValueRepresentation.ST), new VrTuple(DicomVr.VR_TM, ValueRepresentation.TM), new VrTuple(DicomVr.VR_UI, ValueRepresentation.UI), new VrTuple(DicomVr.VR_UL, ValueRepresentation.UL), new VrTuple(DicomVr.VR_UN, ValueRepresentation.UN), new VrTuple(DicomVr.VR_US, ValueRepresentation.US), new VrTuple(DicomVr.VR_UT, ValueRepresentation.UT),};
		private static RVTuple[] VR2vr =  {
			new RVTuple(new VrTuple(DicomVr.VR_AE, ValueRepresentation.AE)),
			new RVTuple(new VrTuple(DicomVr.VR_AS, ValueRepresentation.AS)),
			new RVTuple(new VrTuple(DicomVr.VR_AT, ValueRepresentation.AT)),
			new RVTuple(new VrTuple(DicomVr.VR_CS, ValueRepresentation.CS)),
			new RVTuple(new VrTuple(DicomVr.VR_DA, ValueRepresentation.DA)),
			new RVTuple(new VrTuple(DicomVr.VR_DS, ValueRepresentation.DS)),
			new RVTuple(new VrTuple(DicomVr.VR_DT, ValueRepresentation.DT)),
			new RVTuple(new VrTuple(DicomVr.VR_FL, ValueRepresentation.FL)),
			new RVTuple(new VrTuple(DicomVr.VR_FD, ValueRepresentation.FD)),
			new RVTuple(new VrTuple(DicomVr.VR_IS, ValueRepresentation.IS)),
			new RVTuple(new VrTuple(DicomVr.VR_LO, ValueRepresentation.LO)),
			new RVTuple(new VrTuple(DicomVr.VR_LT, ValueRepresentation.LT)),
			new RVTuple(new VrTuple(DicomVr.VR_OB, ValueRepresentation.OB)),
			new RVTuple(new VrTuple(DicomVr.VR_OW, ValueRepresentation.OW)),
			new RVTuple(new VrTuple(DicomVr.VR_PN, ValueRepresentation.PN)),
			new RVTuple(new VrTuple(DicomVr.VR_SH, ValueRepresentation.SH)),
			new RVTuple(new VrTuple(DicomVr.VR_SL, ValueRepresentation.SL)),
			new RVTuple(new VrTuple(DicomVr.VR_SQ, ValueRepresentation.SQ)),
			new RVTuple(new VrTuple(DicomVr.VR_SS, ValueRepresentation.SS)),
			new RVTuple(new VrTuple(DicomVr.VR_ST, ValueRepresentation.ST)),
			new RVTuple(new VrTuple(DicomVr.VR_TM, ValueRepresentation.TM)),
			new RVTuple(new VrTuple(DicomVr.VR_UI, ValueRepresentation.UI)),
			new RVTuple(new VrTuple(DicomVr.VR_UL, ValueRepresentation.UL)),
			new RVTuple(new VrTuple(DicomVr.VR_UN, ValueRepresentation.UN)),
			new RVTuple(new VrTuple(DicomVr.VR_US, ValueRepresentation.US)),
			new RVTuple(new VrTuple(DicomVr.VR_UT, ValueRepresentation.UT)),
		};

		public DcmChannelFilter():this(emptyChannel)
		{
		}

		public DcmChannelFilter(ReadableByteChannel input)
		{
			// Both scratch buffers start at 128 bytes in little-endian order; gear() later
			// switches them to the dataset's order.
			header = ByteBuffer.allocate(128).order(ByteOrder.LITTLE_ENDIAN);
			trailer = ByteBuffer.allocate(128).order(ByteOrder.LITTLE_ENDIAN);
			order = ByteOrder.LITTLE_ENDIAN;
			inner = new DcmChannelDecoder(stub, input);
			inner.setEncoding("1.2.840.10008.1.2.1");
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		virtual public bool read()
		{
			// Reading past the end is an error; a false return from an earlier call already
			// signalled the end.
			if (eof)
				throw new EOFException();
			state = inner.readNext().getState();
			switch (state)
			{
				case stateMetainfo: 
					// Meta information is always little endian regardless of the dataset's
					// transfer syntax.
					gear(ByteOrder.LITTLE_ENDIAN);
					if (element.getTag() == transferSyntaxUid)
						parseTransferSyntax(inner.getTransferSyntaxUid());
					return true;

				case stateEndOfSet: 
				case stateDataset: 
					gear(order);
					return true;

				// A leading-state element with tag 0 falls out of the switch and is treated as end
				// of input, like any unlisted state.
				case stateLeading: 
					gear(order);
					if (element.getTag() != 0)
						return true;
					
					break;
				}
			// After the end, element becomes the error sentinel, br 0 and eof true, so value()
			// returns null and the next read() throws.
			element = error;
			br = 0;
			eof = true;
			return false;
		}

		private void  gear(ByteOrder order)
		{
			header.order(order);
			trailer.order(order);
			element = inner.getElement();
			// br depends on element, so the element must be fetched first.
			br = length();
		}

		private void  parseTransferSyntax(System.String syntax)
		{
			// With negate true the XOR inverts the comparison: "1.2.840.10008.1.2" gives true ^
			// true = false (implicit), any other UID gives true. order only changes for
			// "1.2.840.10008.1.2.2" and is never reset to little endian here.
			bool negate = true;
			unknown = false;
			if ("1.2.840.10008.1.2.2".Equals(syntax))
				order = ByteOrder.BIG_ENDIAN;
			explicitSyntax = "1.2.840.10008.1.2".Equals(syntax) ^ negate;
		}

		// methods to access dataset //

		/// <summary>Returns transfer syntax uid of current dataset.</summary>
		[JavaFlags(17)]
		public System.String transferSyntax()
		{
			return inner.getTransferSyntaxUid();
		}

		/// <summary>  Checks if the reader stayed on set item terminator tag.
		/// 
		/// </summary>
		[JavaFlags(17)]
		public bool isEndOfSet()
		{
			return state == stateEndOfSet;
		}

		[JavaFlags(17)]
		public bool isMetainfo()
		{
			return state == stateMetainfo;
		}

		[JavaFlags(17)]
		public bool isSequence()
		{
			return element.isSequence();
		}

		[JavaFlags(17)]
		public bool isSequenceEnd() 
		{
			return element.getTag() == sequenceEnd;
		}

		[JavaFlags(17)]
		public bool isSequenceItem()
		{
			return element.getTag() == itemStart;
		}

		[JavaFlags(17)]
		public bool isSequenceItemEnd()
		{
			return element.getTag() == itemEnd;
		}

		[JavaFlags(17)]
		public bool isPixelData()
		{
			// Pixel data inside a sequence item is not counted; only the top-level element
			// matches.
			return nesting() == 0 && tag() == pixelDataTag;
		}

		[JavaFlags(17)]
		public int nesting()
		{
			return inner.getNestingLevel();
		}

		[JavaFlags(17)]
		public bool isPixelGroup()
		{
			return nesting() == 0 && group() == pixelGroup;
		}

		[JavaFlags(17)]
		public bool isEof()
		{
			return this.eof;
		}

		[JavaFlags(17)]
		public ValueRepresentation vr()
		{
			// A code absent from vr2VR yields ValueRepresentation.None instead of an error.
			int vridx = IntTuple.indexOf(vr2VR, element.getVr());
			return vridx >= 0?vr2VR[vridx].vr:ValueRepresentation.None;
		}
		

		[JavaFlags(17)]
		public int vrcode()
		{
			return element.getVr();
		}

		[JavaFlags(17)]
		public int tag()
		{
			return element.getTag();
		}

		[JavaFlags(17)]
		public int length()
		{
			// The long length is truncated to int; an undefined length therefore comes back as -1,
			// matching undfinedLength.
			return (int) element.getLength();
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(17)]
		public ByteBuffer value()
		{
			ByteBuffer bb;
			// The value is read from the decoder only for a non-zero length, so zero-length
			// elements return null without touching input.
			if (br != 0)
			{
				inner.readElementValue();
				bb = element.getValue();
			}
			else
			{
				bb = null;
			}
			return bb;
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(17)]
		public System.String stringValue()
		{
			value(); // make element's value loaded
			return element.getStringValue();
		}

		// methods to access payloads //

		[JavaThrownExceptions("1;java/io/IOException;")]
		virtual public DcmEncodedBulk pixelData(int frameSize, int count)
		{
			// Valid only while the current element is the pixel data tag, otherwise
			// IllegalStateException.
			if (((object) element) == null || tag() != pixelDataTag)
				throw new java.lang.IllegalStateException();
			DcmBufferedInputChannel bis = inner.getBufferedInput();
			DcmInputChannel channel;
			// The bulk object records the channel, its current position and br as the byte count
			// instead of reading the data; without a DcmInputChannel underneath there is nothing
			// to reference and null is returned.
			if (bis.channel() is DcmInputChannel)
			{
				channel = (DcmInputChannel) bis.channel();
				return new DcmEncodedBulk(channel, inner.getTransferSyntaxUid(), count, frameSize, bis.channelPosition(), br);
			}
			return null;
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(17)]
		public void  writePreamble(WritableByteChannel channel)
		{
			// Clearing the whole backing array makes all 128 written bytes zero, whatever earlier
			// writes left in it.
			Arrays.fill(header.array(), 0);
			header.position(0);
			header.limit(128);
			channel.write(header);
			header.clear();
			header.order(ByteOrder.LITTLE_ENDIAN);
			// header was flipped to write the zeros, so it is cleared and reset to little endian
			// before the 4-byte marker goes in.
			header.putInt(DICM);
			header.flip();
			channel.write(header);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(17)]
		public void  writePrologue(WritableByteChannel channel)
		{
			// Calling it twice without writeEpilogue in between throws; writeEpilogue sets
			// isSealed back to true.
			if (!isSealed)
				throw new java.lang.IllegalStateException();
			header.order(ByteOrder.LITTLE_ENDIAN);
			header.clear();
			header.putInt(DICM);
			header.flip();
			writeValue(channel, header);
			isSealed = false;
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(17)]
		public void  writeEpilogue(WritableByteChannel channel)
		{
			// Emits a header with tag endOfSet and zero length in the current explicit/implicit
			// form, then marks both input and output as finished.
			writeHeader(channel, endOfSet, 21315, 0, explicitSyntax);
			eof = true;
			isSealed = true;
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(17)]
		public void  ensureTransferSyntax(WritableByteChannel channel)
		{
			// Only when no transfer syntax element was seen in the meta information; the UID is
			// taken from the decoder, parsed so later headers use its order and form, then written
			// as an element.
			if (unknown)
			{
				System.String syntaxUid = inner.getTransferSyntaxUid();
				parseTransferSyntax(syntaxUid);
				// Rounds the UID length up to even: 19 characters gives (19 + 1) & ~1 = 20, and
				// the extra byte stays zero from allocation.
				ByteBuffer syntax = ByteBuffer.allocate(StringImpl.length(syntaxUid) + 1 & ~ 1);
				syntax.put(StringImpl.getBytes(syntaxUid));
				syntax.position(0);
				// Written in explicit form regardless of the dataset syntax.
				writeHeader(channel, transferSyntaxUid, 18773, syntax.capacity(), true);
				writeValue(channel, syntax);
			}
		}

		// methods to create dataset //

		[JavaFlags(17)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public void  write(WritableByteChannel channel)
		{
			// Sequences are only copied from the top level; writeSequence consumes the whole
			// sequence, advancing past it.
			if (element.isSequence())
			{
				if (nesting() != 1)
					throw new java.lang.IllegalStateException("nested sequence");
				
				writeSequence(channel);
			}
			else
			{
				writeHeader(channel, element.getTag(), element.getVr(), br, @explicit());
				writeValue(channel, value());
			}
		}

		private bool @explicit()
		{
			// Meta information elements are always written explicit, whatever the dataset syntax.
			return state == stateMetainfo || this.explicitSyntax;
		}

		[JavaFlags(17)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public void  bypass()
		{
			// Only sequences need draining here; for any other element nothing is done.
			if (element.isSequence())
			{
				if (nesting() != 1)
					throw new java.lang.IllegalStateException("nested sequence");
				
				bypassSequence();
			}
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		virtual public void  close()
		{
			DcmBufferedInputChannel bis = inner.getBufferedInput();
			if (((object) bis) != null && ((AbstractInterruptibleChannel) bis).isOpen())
                bis.close();
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		private void  writeSequence(WritableByteChannel channel)
		{
			// The sequence's own length is kept so that its delimiter is only written when the
			// length was undefined (-1).
			int ifd = (int) (element.getLength());
			int chunkLength = 0;
			writeHeader(channel, element.getTag(), element.getVr(), br, explicitSyntax);
			// Captured at entry; the loop stops at the sequence end that brings nesting back below
			// this level, so nested sequence ends do not stop it.
			int nestingLevel = nesting();
			for (; ; )
			{
				state = inner.readNext().getState();
				element = inner.getElement();
				br = length();
				if (element.isSequence())
				{
					writeSequence(channel);
				}
				else
				{
					int tag = element.getTag();
					if (tag == itemStart)
					{
						// Remembered so the matching item end is only written for an item of
						// undefined length.
						chunkLength = br;
						writeHeader(channel, tag, element.getVr(), br, explicitSyntax);
					}
					else if (tag == itemEnd)
					{
						if (chunkLength == undfinedLength)
							writeHeader(channel, tag, element.getVr(), br, explicitSyntax);
					}
					else if (tag == sequenceEnd)
					{
						if (ifd == undfinedLength)
							writeHeader(channel, tag, element.getVr(), br, explicitSyntax);
						if (nesting() < nestingLevel)
							break;
					}
					else 
					{
						writeHeader(channel, tag, element.getVr(), br, explicitSyntax);
						writeValue(channel, value());
					}
				}
			}
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		private void  bypassSequence()
		{
			// Same traversal as writeSequence but writes nothing; recursion handles nested
			// sequences before the end check.
			int nestingLevel = nesting();
			for (; ; )
			{
				state = inner.readNext().getState();
				element = inner.getElement();
				br = length();
				if (element.isSequence())
				{
					bypassSequence();
				}
				if (element.getTag() == sequenceEnd && nesting() < nestingLevel)
					break;
			}
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		private void  writeValue(WritableByteChannel channel, ByteBuffer value)
		{
			// A null value, such as value() gives for a zero-length element, writes nothing.
			if (((object) value) != null)
				channel.write(value);
		}

		// service methods //

		private void  ensure(int length)
		{
			if (length > trailer.remaining())
			{
				// Grows to 1.5 times the bytes already held plus the request: position 100 needing
				// 40 gives (3*140)/2 = 210; existing content is copied over.
				int newLength = (3 * (trailer.position() + length))/2;
				ByteBuffer transshipment = ByteBuffer.allocate(newLength);
				trailer.flip();
				transshipment.put(trailer);
				trailer = transshipment;
			}
			// A freshly allocated buffer is big endian by default, so the header's current order
			// is reapplied every time.
			trailer.order(header.order());
		}


		[JavaThrownExceptions("1;java/io/IOException;")]
		private void  write(WritableByteChannel channel, int tag, ValueRepresentation vr)
		{
			// Element values must have even length; the extra byte reserved by each ensure(length
			// + 1) leaves room for this zero pad.
			if ((trailer.position() & 1) != 0)
				trailer.put(0x00);
			trailer.flip();
			// The header length is the padded byte count and the code comes from the reverse
			// lookup in VR2vr.
			writeHeader(channel, tag, DcmChannelFilter.vr(vr), trailer.limit(), @explicit());
			if (trailer.limit() > 0)
				writeValue(channel, trailer);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		virtual public void  write(WritableByteChannel channel, int tag, ValueRepresentation vr, System.String value)
		{
			// Accepted only for representations whose typeCode has bit 256 set, or DS and IS;
			// anything else throws IllegalArgumentException. A null string writes a zero-length
			// element.
			if ((vr.typeCode() & 256) != 0 || vr == ValueRepresentation.DS || vr == ValueRepresentation.IS)
			{
				trailer.clear();
				if (value != null)
				{
					ensure(StringImpl.length(value) + 1);
					trailer.put(StringImpl.getBytes(value));
				}
				write(channel, tag, vr);
			}
			else
			{
				throw new java.lang.IllegalArgumentException(vr.ToString());
			}
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		virtual public void  write(WritableByteChannel channel, int tag, ValueRepresentation vr, int[] value)
		{
			// A null or empty array skips the switch, so it writes a zero-length element even for
			// a representation the switch would reject.
			trailer.clear();
			if (value != null && value.Length > 0)
			{
				switch (vr.intValue())
				{
					// These codes are written as 16-bit values, truncating each int.
					case 24: 
					case 18: 
					{
						ensure(2 * value.Length);
						for (int i = 0;i < value.Length;i++)
							trailer.putShort((short) value[i]);
						break;
					}

					case 2: 
					case 22: 
					case 16: 
					{
						ensure(4 * value.Length);
						for (int i = 0;i < value.Length;i++)
							trailer.putInt(value[i]);
						break;
					}

					// Written as decimal text separated by backslashes; stepping position back one
					// drops the trailing separator: {1, 23} gives "1\23", 4 bytes, needing no pad.
					case 9: 
					{
						for (int i = 0;i < value.Length;i++)
						{
							System.String str = java.lang.Integer.toString(value[i]);
							ensure(StringImpl.length(str) + 1);
							trailer.put(StringImpl.getBytes(str));
							trailer.put((sbyte) '\\');
						}
						trailer.position(trailer.position() - 1);
						break;
					}

					default: 
						throw new java.lang.IllegalArgumentException(vr.ToString());
				}
			}
			write(channel, tag, vr);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		virtual public void  write(WritableByteChannel channel, int tag, ValueRepresentation vr, double[] value)
		{
			trailer.clear();
			if (value != null && value.Length > 0)
			{
				switch (vr.intValue())
				{
					// Text form via Double.toString: {1.5} gives "1.5", 3 bytes, padded to 4 by
					// the private write.
					case 5: 
					{
						for (int i = 0;i < value.Length;i++)
						{
							System.String str = java.lang.Double.toString(value[i]);
							ensure(StringImpl.length(str) + 1);
							trailer.put(StringImpl.getBytes(str));
							trailer.put((sbyte) '\\');
						}
						trailer.position(trailer.position() - 1);
						break;
					}

					case 7: 
					{
						ensure(4 * value.Length);
						for (int i = 0;i < value.Length;i++)
							trailer.putFloat((float) value[i]);
						break;
					}

					case 8: 
					{
						ensure(8 * value.Length);
						for (int i = 0;i < value.Length;i++)
							trailer.putDouble(value[i]);
						break;
					}

					default: 
						throw new java.lang.IllegalArgumentException(vr.ToString());
				}
			}
			write(channel, tag, vr);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		virtual public void  write(WritableByteChannel channel, int tag, ValueRepresentation vr, System.String[] value)
		{
			// The same representations as the single-string overload are accepted.
			if ((vr.typeCode() & 256) != 0 || vr == ValueRepresentation.DS || vr == ValueRepresentation.IS)
			{
				trailer.clear();
				if (value != null && value.Length > 0)
				{
					for (int i = 0;i < value.Length;i++)
					{
						// A null or empty entry still reserves and writes a separator, leaving an
						// empty slot: {"A", null, "BC"} gives A, two backslashes, BC, 5 bytes,
						// padded to 6.
						if (System.String.ReferenceEquals(value[i], null) || StringImpl.length(value[i]) <= 0)
							ensure(1);
						else
						{
							ensure(StringImpl.length(value[i]) + 1);
							trailer.put(StringImpl.getBytes(value[i]));
						}
						trailer.put((sbyte) '\\');
					}
					trailer.position(trailer.position() - 1);
				}
				write(channel, tag, vr);
			}
			else
			{
				throw new java.lang.IllegalArgumentException(vr.ToString());
			}
		}

		private static int vr(ValueRepresentation vr)
		{
			// Returns 0 when the representation has no entry in VR2vr, for example None.
			int vridx = IntTuple.indexOf(VR2vr, vr.intValue());
			return vridx >= 0?VR2vr[vridx].vrcode:0;
		}


		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public new virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this) ;
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		override public System.String ToString()
		{
			return ObjectImpl.jloToString(this) ;
		}

		[JavaInterfaces("1;java/lang/Comparable;")]
		[JavaFlags(42)]
		private partial class IntTuple: java.lang.Comparable
		{
			public readonly int key;
			public IntTuple(int key)
			{
				this.key = key;
			}
			public virtual int compareTo(System.Object o)
			{
				// Orders tuples by ascending key.
				return key - ((IntTuple) o).key;
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this) ;
				return base.MemberwiseClone();
			}
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this) ;
			}
		}
	}

}
