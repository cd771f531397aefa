using System;
using com.ms.vjsharp.cor;
using lornevia.core;
using lornevia.data.model;

namespace lornevia.data.dicom
{
	
	/// <summary> Encoder for DICOM datasets.
	/// </summary>
	[JavaFlags(0x20)]
	public partial class DcmEncoder:DcmEncBase
	{
		/// <summary>
		/// Per-encoder state that decides ambiguous value representations; each sequence item gets
		/// its own copy so changes inside an item never reach the parent.
		/// </summary>
		private class EncodingContext
		{
			public readonly System.String transferSyntax;
			public short pixelRepresentation;
			public short waveformBits;
			public short audioSampleFormat;
			public short bitsAllocated;
			public java.util.ArrayList inheritedCharsets;
			
			public EncodingContext(System.String ts)
			{
				pixelRepresentation = 0;
				waveformBits = 8;
				audioSampleFormat = 0;
				bitsAllocated = 8;
				transferSyntax = ts;
			}
			
			/// <summary>
			/// Copies every field from the parent, including the inherited character set list,
			/// which is shared by reference rather than duplicated.
			/// </summary>
			public EncodingContext(EncodingContext ctx)
			{
				pixelRepresentation = 0;
				waveformBits = 8;
				audioSampleFormat = 0;
				bitsAllocated = 8;
				transferSyntax = ctx.transferSyntax;
				pixelRepresentation = ctx.pixelRepresentation;
				waveformBits = ctx.waveformBits;
				audioSampleFormat = ctx.audioSampleFormat;
				bitsAllocated = ctx.bitsAllocated;
				inheritedCharsets = ctx.inheritedCharsets;
			}
		}
		
		private DicomContext context;
		private java.util.ArrayList characterSets;
		private bool isItem;
		private EncodingContext encodingCtx;
		
		/// <summary> Constructs a new DicomEncoder using native endian explicit vr encodings and
		/// the default coding factories provided by the toolkit
		/// </summary>
		/// <param name="sink">  the sink IO object to control output
		/// </param>
		/// <param name="transferSyntax">  the TS UID
		/// </param>
		/// <throws>  IOException if an IOException occurs </throws>
		public DcmEncoder(DcmIO sink, System.String transferSyntax, DicomContext ctx):this(sink.getPeer(), transferSyntax, ctx)
		{
		}
		
		/// <summary> Constructs a new DicomEncoder using native endian explicit vr encodings and
		/// the default coding factories provided by the toolkit
		/// </summary>
		/// <param name="sink">  the sink IO object to control output
		/// </param>
		/// <param name="transferSyntax">  the TS UID
		/// </param>
		/// <throws>  IOException if an IOException occurs </throws>
		public DcmEncoder(long sink, System.String transferSyntax, DicomContext ctx)
		{
			characterSets = new java.util.ArrayList();
			isItem = false;
			encodingCtx = null;
			context = ctx;
			// A null transfer syntax falls back to explicit VR little endian, so the encoding
			// context always has a syntax to compare against.
			if (transferSyntax == null)
				transferSyntax = DicomConstants.TS.ExplicitVRLittleEndian;
			
			peer = DcmDicomTk.dcmEncCreateEncoder(sink, transferSyntax);
			encodingCtx = new EncodingContext(transferSyntax);
		}
		
		/// <summary> Constructs an encoder around an existing toolkit peer, using the
		/// implicit VR little endian transfer syntax.
		/// </summary>
		[JavaFlags(0)]
		public DcmEncoder(long peer, DicomContext ctx):this(peer, ctx, new EncodingContext(DicomConstants.TS.ImplicitVRLittleEndian))
		{
		}
		
		/// <summary> Constructs an encoder for a sequence item around an existing toolkit peer.
		/// </summary>
		private DcmEncoder(long peer, DicomContext ctx, EncodingContext encCtx)
		{
			characterSets = new java.util.ArrayList();
			isItem = false;
			encodingCtx = null;
			context = ctx;
			encodingCtx = encCtx;
			this.peer = peer;
			isItem = true;
		}
		
		/// <summary> Obtain the context being used by this encoder.
		/// </summary>
		/// <returns> the context
		/// </returns>
		public virtual DicomContext getDicomContext()
		{
			return context;
		}
		
		/// <summary> Write the encoded version of pixel data from a packed presentation format
		/// to the destination. This only works for uncompressed datasets.
		/// </summary>
		/// <param name="len">  the length in bytes
		/// </param>
		/// <param name="buffer">  the data to write
		/// </param>
		/// <returns> the number of bytes written or -1 if error
		/// 
		/// </returns>
		/// <throws>  IOException if an IO error </throws>
		public virtual long writePixels(long len, long buffer)
		{
			return DcmDicomTk.dcmEncWritePixels(peer, len, buffer);
		}
		
		/// <summary> Adds a new item to a sequence attribute.
		/// </summary>
		/// <param name="tag">  the sequence tag
		/// </param>
		/// <returns> number representing the record
		/// </returns>
		/// <throws>  IllegalStateException if no begin enocde performed </throws>
		public virtual DcmEncoder addSequenceItem(int tag)
		{
			// Items only inherit when this level has declared its own character sets; otherwise
			// the item keeps the list this level inherited.
			if (characterSets.size() > 0)
			{
				// inherit character-sets for this item
				encodingCtx.inheritedCharsets = characterSets;
			}
			
			long peer2 = DcmDicomTk.dcmEncAddSequenceItem(peer, toToolkitTag(tag));
			// The item gets a copy of the context, so pixel and waveform settings made inside it
			// stay local.
			return new DcmEncoder(peer2, context, new EncodingContext(encodingCtx));
		}
		
		public virtual void  getEncodedSequence(int sequenceTag, DcmIO sink)
		{
			DcmDicomTk.dcmEncGetEncSequence(peer, toToolkitTag(sequenceTag), sink.getPeer());
		}
		
		
		/// <summary>
		/// A short array yields its first element and an empty array yields the default; any Number
		/// is narrowed with shortValue, so out-of-range values wrap.
		/// </summary>
		private short toShort(System.Object value, short defaultVal)
		{
			short retval;
			if (value is short[])
			{
				short[] ary = (short[]) value;
				if (ary.Length > 0)
					retval = ary[0];
				else
					retval = defaultVal;
			}
			else if (value is java.lang.Number)
			{
				retval = ((java.lang.Number) value).shortValue();
			}
			else
			{
				retval = defaultVal;
			}
			return retval;
		}
		
		/// <summary> Add an attribute to the Datastream with the provided tag,
		/// dictionary data or null is not stored, and value.
		/// The value will depend upon the VR, and data type of the
		/// attribute.
		/// </summary>
		/// <param name="tag">  the attribute tag
		/// </param>
		/// <param name="at">  the attribute to add
		/// </param>
		public virtual void  addAttribute(DataAttribute at, int tag)
		{
			
			ValueRepresentation vr = ValueRepresentation.UN;
			if (at != null)
			{
				vr = at.definition().getValueRepresentation();
				
				//if there is no specified tag, then use the default from the definition
				if (tag == 0)
				{
					tag = at.definition().getTag();
				}
			}
			else
			{
				//without an attribute or a tag there is nothing to encode
				if (tag == 0)
					return;
				
				// With no attribute, the VR comes from the dictionary and an empty string is
				// written as the value.
				vr = ContextBroker.infospace().getAttributeDefinition(tag).getValueRepresentation();
			}
			
			System.Object value = null;
			if (at == null)
			{
				value = "";
			}
			else if (at is SequenceAttribute)
			{
				
				SequenceAttribute seqat = (SequenceAttribute) at;
				for (int valueIdx = 0; valueIdx < seqat.size(); valueIdx++)
				{
					DataSet aDataset = seqat.get(valueIdx);
					// Empty items are dropped unless the context allows encoding them, so an empty
					// sequence may produce no items at all.
					if (aDataset.size() > 0 || context.getAllowEncodeEmptyItems())
					{
						DcmEncoder item = addSequenceItem(tag);
						for (int i = 0; i < aDataset.size(); i++)
						{
							item.addAttribute(aDataset.getAt(i), 0);
						}
					}
				}
			}
			else if (at is StringAttribute)
			{
				// Specific Character Set values are collected before this attribute's own value is
				// encoded, so its later text attributes and child items use them.
				if (tag == DicomConstants.SpecificCharacterSet)
				{
					StringAttribute sat = (StringAttribute) at;
					if (sat != null)
					{
						for (int i = 0; i < sat.size(); i++)
						{
							System.String t = sat.get(i);
							t = t == null ? null : t.Trim();
							if (t != null && t.Length > 0)
								characterSets.add(t);
							else
							{
								// I _think_ this allows the the StringCodec to not check which char set it's supposed
								// to be using, which then defaults to the 'US Ascii'
								// this is the only place that ISO 2022 IR 6 is specified
								//  - now it seems we need to specify this as default, as the DICOM library doesn't seem to support
								//    specific character set inheritence - hmph!
								//  eg. when we encode an SR doc which contains SQ of which each SQ item specifies the char set, we get
								//  the warning "specific char set not set at base level" then "specific char set already set" so its forced to use
								//  US character set only, garbling non-ansi chars. No base level tag should be needed at all.  
								//  So we'll try adding an initial entry to the list for now ... 
								if (i == 0)
									characterSets.add("ISO 2022 IR 6"); 
							}
						}
					}
				}
				
				// Only locale-specific VRs go through the text encoder; own character sets take
				// priority over inherited ones, and with neither the plain string form is used.
				if (isLocaleSpecific(vr))
				{
					if (characterSets.size() > 0)
					{
						value = context.getTextEncoder().encode((StringAttribute) at, characterSets, this);
					}
					else if (encodingCtx.inheritedCharsets != null && encodingCtx.inheritedCharsets.size() > 0)
					{
						value = context.getTextEncoder().encode((StringAttribute) at, encodingCtx.inheritedCharsets, this);
					}
					else
					{
						value = at.toDcmString();
					}
				}
				else
				{
					value = at.toDcmString();
				}
			}
			else if (at is IntAttribute || at is DoubleAttribute)
			{
				// if the VR is IS or DS then pass as String otherwise as Array
				if (vr == ValueRepresentation.IS || vr == ValueRepresentation.DS)
				{
					value = at.toDcmString();
				}
				else
				{
					value = at.toArray();
				}
			}
			else if (at is ShortAttribute || at is FloatAttribute || at is ByteAttribute)
			{
				value = at.toArray();
			}
			else if (at is BulkAttribute)
			{
				// A bulk attribute with no value encodes nothing, because a null value is never
				// passed on.
				if (at.size() > 1)
				{
					throw new java.lang.IllegalStateException("Bulk Attributes with multiple values are not supported");
				}
				if (at.size() > 0)
				{
					value = at.getAt(0);
				}
			}
			else
			{
				throw new java.lang.IllegalStateException("Unknown attribute type " + at);
			}
			
			if (value != null)
			{
				addAttribute(value, tag, vr);
			}
		}
		
		
		
		/// <summary>
		/// Maps a VR to the toolkit's numeric code; ambiguous VRs are resolved first, and any VR
		/// not listed maps to 25.
		/// </summary>
		private int getToolkitVR(ValueRepresentation vr, int tag)
		{
			//first check if we need to use an application encoder to determine the VR
			if (vr == ValueRepresentation.OW_OB || vr == ValueRepresentation.US_SS || vr == ValueRepresentation.US_SS_OW)
			{
				DicomContext.VREncoder vrf = context.getVREncoder();
				if (vrf != null)
					vr = vrf.encodeVR(vr, tag, encodingCtx.transferSyntax, this);
				
				//if the vr hasn't been fully resolved, use the default value
				if (vr == ValueRepresentation.US_SS)
				{
					//DICOM uses rules outside of PS3.6 for when US/SS are unambiguous and cannot be encoded as-is
					//by default always write them as US
					vr = ValueRepresentation.US;
					
					// SS is chosen only for signed pixel data and only for the tags listed below;
					// every other tag stays US.
					if (encodingCtx.pixelRepresentation == 1)
					{
						//check against the list of tags for which a VR of SS is allowed
						//(0028,0106) (0028,0107) (0028,0109) (0028,0108) (0028,0110) (0028,0111) (0028,0120)
						//(0028,1101) (0028,1102) (0028,1103) (0028,3002) (0060,3004) and (0060,3006)
						if (tag == 0x00280106 || tag == 0x00280107 || tag == 0x00280109 || tag == 0x00280108 || tag == 0x00280110 || tag == 0x00280111 || tag == 0x00280120 || tag == 0x00281101 || tag == 0x00281102 || tag == 0x00281103 || tag == 0x00283002 || tag == 0x00603004 || tag == 0x00603006)
						{
							vr = ValueRepresentation.SS;
						}
					}
				}
				else if (vr == ValueRepresentation.OW_OB)
				{
					//in the event of an ambiguous OW/OB VR, default to OW
					
					//This default is potentially incorrect for some media, but can be corrected in certain
					//cases depending upon the target format
					
					vr = ValueRepresentation.OW;
					
					if (tag == DicomConstants.PixelData)
					{
						//if bits allocated < 9 and tranfer syntax is not native litle endian, then VR should be OB
						//otherwise, VR will remain OW
						if (encodingCtx.bitsAllocated <= 8 && System.String.CompareOrdinal(encodingCtx.transferSyntax, DicomConstants.TS.ImplicitVRLittleEndian) != 0)
						{
							vr = ValueRepresentation.OB;
						}
					}
					else if (tag == 0x5400100A || tag == 0x54001010 || tag == 0x54000112 || tag == 0x54000110)
					{
						// Waveform data follows the waveform bit width: 8 bits or fewer gives OB,
						// wider gives OW.
						vr = encodingCtx.waveformBits <= 8 ? ValueRepresentation.OB : ValueRepresentation.OW;
					}
					else if (tag == 0x50003000)
					{
						//override for curve data
						if (System.String.CompareOrdinal(encodingCtx.transferSyntax, DicomConstants.TS.ImplicitVRLittleEndian) == 0)
						{
							vr = ValueRepresentation.OB;
						}
					}
					else if ((tag & ~16711680) == 0x5000200C && encodingCtx.audioSampleFormat == 1)
					{
						//override for audio data
						vr = ValueRepresentation.OB;
					}
				}
				else if (vr == ValueRepresentation.US_SS_OW)
				{
					//default if logic above cannot resolve the VR
					vr = ValueRepresentation.OW;
				}
			}
			
			if (vr == ValueRepresentation.CS)
				return 3;
			if (vr == ValueRepresentation.SS)
				return 19;
			if (vr == ValueRepresentation.DS)
				return 5;
			if (vr == ValueRepresentation.US)
				return 24;
			if (vr == ValueRepresentation.UL)
				return 23;
			if (vr == ValueRepresentation.UI)
				return 22;
			if (vr == ValueRepresentation.PN)
				return 15;
			if (vr == ValueRepresentation.SL)
				return 17;
			if (vr == ValueRepresentation.SQ)
				return 18;
			if (vr == ValueRepresentation.AE)
				return 0;
			if (vr == ValueRepresentation.AS)
				return 1;
			if (vr == ValueRepresentation.AT)
				return 2;
			if (vr == ValueRepresentation.DA)
				return 4;
			if (vr == ValueRepresentation.DT)
				return 6;
			if (vr == ValueRepresentation.FD)
				return 7;
			if (vr == ValueRepresentation.FL)
				return 8;
			if (vr == ValueRepresentation.IS)
				return 9;
			if (vr == ValueRepresentation.LO)
				return 10;
			if (vr == ValueRepresentation.LT)
				return 11;
			if (vr == ValueRepresentation.OB)
				return 12;
			if (vr == ValueRepresentation.OF)
				return 13;
			if (vr == ValueRepresentation.OW)
				return 14;
			if (vr == ValueRepresentation.SH)
				return 16;
			if (vr == ValueRepresentation.ST)
				return 20;
			if (vr == ValueRepresentation.TM)
				return 21;
			if (vr == ValueRepresentation.UT)
				return 26;
			return 25;
		}
	}
}
