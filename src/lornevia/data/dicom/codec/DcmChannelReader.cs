using java.nio.channels;
using lornevia.data;
using lornevia.data.dicom.channels;
using lornevia.data.model;
using lornevia.util;
using System;
namespace lornevia.data.dicom.codec
{
	
	public partial class DcmChannelReader : DcmChannelCodec
	{
		/// <summary>
		/// Shared with the decoder as both its dictionary and its attribute factory, so the options
		/// set on it here (pass-all, bulk provider) apply to every later decode.
		/// </summary>
		private readonly DcmChannelReader.Adapter adapter;
		private readonly DcmChannelTransformer decoder;
		private Infospace infospace;
		
		public DcmChannelReader()
		{
			adapter = new DcmChannelReader.Adapter();
			// The infospace is read from the context broker once, when the reader is built, and is
			// used only to look up sequence definitions in readSequence.
			infospace = lornevia.core.ContextBroker.infospace();
			decoder = new DcmChannelTransformer(adapter, adapter);
		}
		
		public DcmChannelReader(DcmChannelReader.Adapter adapter)
		{
			this.adapter = adapter ?? new DcmChannelReader.Adapter();
			infospace = lornevia.core.ContextBroker.infospace();
			decoder = new DcmChannelTransformer(this.adapter, this.adapter);
		}
		
		/// <exception cref="java.io.IOException"></exception>
		public DcmChannelReader(DcmInputChannel input)
		{
			adapter = new DcmChannelReader.Adapter();
			infospace = lornevia.core.ContextBroker.infospace();
			decoder = new DcmChannelTransformer(adapter, adapter, input);
		}
		
		/// <summary>Returns the transfer syntax of the input data.  Applications should not need to use this. </summary>
		public string getTransferSyntaxUid()
		{
			// Forwards to the decoder, so the value reflects whatever the last decode detected or
			// setEncoding forced.
			return decoder.getTransferSyntaxUid();
		}
		
		/// <summary>Rarely, applications may want to
		/// directly set how the data
		/// should be decoded.  Such
		/// uses will often be because
		/// the transfer syntax might
		/// come from somewhere other
		/// than a DICOM file.  Normal
		/// applications do not need
		/// to invoke this method.  Note: This method does not affect how
		/// the data is received, but rather how to interpret bytes as
		/// objects.
		/// </summary>
		public virtual void  setEncoding(string transferSyntaxUid)
		{
			decoder.setEncoding(transferSyntaxUid);
		}
		
		/// <summary>Resets a decoding channel so that it can begin decoding
		/// a new input.  Do not invoke this method while a transformation
		/// is being performed, however it is safe to invoke this method
		/// in a DataCluster handler that is responding to the
		/// endDataset event.  Normal applications are unlikely to invoke
		/// this method.
		/// </summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual void  reset(DcmInputChannel input)
		{
			decoder.reset(input);
		}
		
		/// <summary>Decodes the entire input. The only information
		/// available once this method is done is the
		/// resultant pixel data, which you can then
		/// translate.
		/// </summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual void  read(DcmInputChannel input)
		{
			decoder.read(input);
		}
		
		/// <summary>Decodes the entire input using a reader.</summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual void  read(DataTransformer cluster, DcmInputChannel input)
		{
			decoder.read(cluster, input);
		}
		
		/// <summary>Decodes the entire input using a reader.</summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual void  read(DataTransformer cluster, DcmIO input)
		{
			decoder.read(cluster, new DcmInputIOChannel(input));
		}
		
		/// <summary>Decodes the entire input using a reader.</summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual void  read(DataTransformer cluster, System.String fileName)
		{
			decoder.read(cluster, new DcmInputNativeFileChannel(fileName));
		}
		
		/// <summary>Decodes the entire input using a reader.</summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual void  read(DataTransformer cluster, java.io.File file)
		{
			decoder.read(cluster, new DcmInputNativeFileChannel(file));
		}
		
		/// <summary>Decodes the entire input using a reader.  Make sure to
		/// exhaust the inputStream before invoking this method again.
		/// </summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual void  read(DataTransformer cluster, DcmInputChannel input, string transferSyntaxUid)
		{
			decoder.read(cluster, input, transferSyntaxUid);
		}
		
		/// <summary>Decodes the entire input using a reader.  Make sure to
		/// exhaust the inputStream before invoking this method again.
		/// </summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual void  read(DataTransformer cluster, DcmInputChannel input, string transferSyntaxUid, DataAttribute[] extraAttr)
		{
			decoder.read(cluster, input, transferSyntaxUid, extraAttr);
		}
		
		/// <summary>This method is used to read in a sequence
		/// with a given encoding.  It is useful when, for
		/// example, a consumer is processing the contents
		/// of an "Other Image Sequence".
		/// </summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual SequenceAttribute readSequence(DcmInputChannel input, int tag, string transferSyntaxUid)
		{
			// A tag unknown to the infospace yields null rather than an exception, so callers must
			// check the result.
			AttributeDefinition attrDef = infospace.getAttributeDefinition(tag);
			if (attrDef == null)
				return null;
			
			DataSetDefinition nestedAttrDef;
			// Uses the first nested data set definition. A tag without one falls back to the
			// "Code" data set of its infoset, which needs the definition to be an
			// EntityDefinitionImpl or the cast throws.
			if (attrDef.getNestedDataSetDefinitions().Length > 0)
				nestedAttrDef = attrDef.getNestedDataSetDefinitions()[0];
			else
				nestedAttrDef = attrDef.getInfoset().getDataSetDefinition("Code");
			
			DataSet ret = new DataSet(nestedAttrDef);
			DataTransformer cluster = new DatasetTransformer(ret);
			
			// Reset must come before setEncoding, so that the reset cannot overwrite the transfer
			// syntax given by the caller.
			decoder.reset(input);
			decoder.setEncoding(transferSyntaxUid);
			// The third argument asks for partial data, so a sequence that is cut short still
			// returns what was decoded.
			decoder.transform(cluster, null, true);
			
			// Null when the input held no element with this tag, because the cast is applied to
			// whatever the data set returns.
			return (SequenceAttribute)ret.get(tag);
		}
		
		/// <summary> Returns an array of the Bulk objects for a file.</summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual Bulk[] getPixelData(string fileName)
		{
			Bulk[] pixels = getPixelData(new DcmInputNativeFileChannel(fileName));
			
			return pixels;
		}
		
		/// <summary> Returns an array of the Bulk objects.  If the input is canSeek(),
		/// then the caller MUST <code>close()</code> the input when done.  Otherwise,
		/// the input is consumed.
		/// </summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual Bulk[] getPixelData(DcmInputChannel input)
		{
			decoder.read(input);
			
			// The whole input is read first, so that skipToPixel starts from a decoder that has
			// its transfer syntax and pixel layout.
			DcmChannelBulk bulk = decoder.skipToPixel();
			Bulk[] pixels = bulk.expand();
			
			return pixels;
		}
		
		/// <summary>Decodes the entire file, not stopping at the
		/// <code>0x7FE00010</code> tag. and generates the objects
		/// for the tags you are interested in.
		/// </summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual void  transform(DataTransformer cluster)
		{
			decoder.transform(cluster);
		}
		
		/// <exception cref="java.io.IOException">When reading from the underlying inputStream fails.</exception>
		public virtual void  transform(DataTransformer cluster, DataAttribute[] extraAttr)
		{
			decoder.transform(cluster, extraAttr);
		}
		
		/// <exception cref="java.io.IOException">When reading from the underlying inputStream fails.</exception>
		public virtual void  transform(DataTransformer cluster, DataAttribute[] extraAttr, bool partialData)
		{
			decoder.transform(cluster, extraAttr, partialData);
		}
		
		/// <summary>Sets the provider used for the bulk data.</summary>
		/// <param name="provider">The bulk provider.
		/// </param>
		public virtual void  setBulkProvider(DicomContext.BulkProvider provider)
		{
			adapter.setBulkProvider(provider);
		}
		
		/// <summary>This allows you to retrieve attribute that are not
		/// defined.  This will create objects that are rudimentary;
		/// however, you can manipulate them.  Objects are wrapped in a
		/// java.lang.Object, including String and Array objects.
		/// </summary>
		/// <param name="passAll">Pass Everything, including undefined attributes
		/// </param>
		public virtual void  setPassAll(bool passAll)
		{
			adapter.setPassAll(passAll);
		}
		
		/// <summary>Returns true if pass all.</summary>
		public virtual bool isPassAll()
		{
			return adapter.isPassAll();
		}
		
		/// <summary>Sets to skip meta information. If true then only the Dataset is parsed.
		/// This is useful in cases when the file meta information header is missing
		/// or the transfer syntax is known a priory, so the decoder must not try to
		/// read the information and update the format according to it.
		/// </summary>
		public virtual void  setSkipMetaInfo(bool skipMetaInfo)
		{
			decoder.setSkipMetaInfo(skipMetaInfo);
		}
		
		/// <summary>Returns true when the meta information is skiped.</summary>
		public virtual bool isSkipMetaInfo()
		{
			return decoder.isSkipMetaInfo();
		}
		
		/// <summary>Option for how to treat unknown 32-bit length VR.</summary>
		public static void  setUnknownVrAsOB(bool value)
		{
			DcmChannelReader.Adapter.setUnknownVrAsOB(value);
		}
		
		/// <summary>Either transfers the tags required before you can retrieve the Bulk, or it
		/// transfers no tags, but skips to where the pixel data starts.  
		/// <p>
		/// Note: After this method has been invoked, you must call its <code>transferComplete()</code>
		/// method to resume the transfer before running another transfer.
		/// <p>
		/// The rest of the stream contains the pixel data.
		/// </summary>
		/// <exception cref="java.io.IOException">if an I/O error occurs.</exception>
		public virtual BulkInfo transferToPixelData(DataTransformer cluster)
		{
			if (cluster != null)
			{
				// The caller's stop flag is saved and put back in the finally block, so this call
				// leaves the decoder's mode unchanged even when the transform throws.
				bool stopAtPixelData = decoder.isStopAtPixelData();
				try 
				{
					decoder.setStopAtPixelData(true);
					decoder.transform(cluster);
				}
				finally 
				{
					decoder.setStopAtPixelData(stopAtPixelData);
				}
			}
			else
			{
				// With no cluster, no attributes are produced and the decoder only moves to the
				// start of the pixel element.
				decoder.skipToPixelData();
			}
			
			// BulkInfo reads live decoder state each time it is asked, so its values are valid
			// only until the next decode or reset.
			return new BulkInfo(this);
		}
		
		
		public partial class Adapter : DcmChannelCodec.Dictionary, DcmChannelCodec.AttrFactory
		{				
			public virtual DicomContext.BulkProvider getBulkProvider()
			{
				return bulkProvider;
			}
			
			/// <summary>This allows you to retrieve attribute that are not
			/// defined.  This will create objects that are rudimentary;
			/// however, you can manipulate them.  Objects are wrapped in a
			/// java.lang.Object, including String and Array objects.
			/// </summary>
			/// <param name="passAll">Pass Everything, including undefined attributes
			/// </param>
			public virtual void  setPassAll(bool passAll)
			{
				this.passAll = passAll;
			}
			
			/// <summary>Returns true if pass all.</summary>
			public virtual bool isPassAll()
			{
				return passAll;
			}
			
			/// <summary>Sets a converter.</summary>
			public virtual void  setBulkProvider(DicomContext.BulkProvider provider)
			{
				bulkProvider = provider;
			}
			
			/// <summary>Resets to initial state.</summary>
			public virtual void  reset()
			{
				// The character set is cleared so that a specific character set from one data set
				// is not used to decode text in the next one.
				defaultCharset = null;
				overlays.clear();
			}
			
			public virtual void  complete(DataTransformer cluster)
			{
				// Overlay and curve elements held back during the decode are sent to the cluster
				// only here, as sequences after all other attributes.
				if (!overlays.isEmpty())
				{
					overlays.transfer(cluster);
				}
				// Private definitions made during the decode are added to the infoset in one step
				// at the end, not once per new tag.
				if (needToSyncInfoset)
				{
					dicom.reconfigure();
					needToSyncInfoset = false;
				}
			}
			
			public virtual void  setDicomContext(DicomContext ctx)
			{
				context = ctx;
			}
			
			public virtual DicomContext getDicomContext()
			{
				return context;
			}
			
			/// <summary>Sometimes this is called after the attributes have been retrieved.
			/// Sometimes before.
			/// </summary>
			public object createAttribute()
			{
				// An overlay or curve element is buffered instead of built; the null return tells
				// the caller to add nothing now.
				if (current != null && overlays.checkAndAddAttribute(current))
					return null;
				object value = attribute();
				// The cached element, definition and attribute are cleared after each use, so the
				// next tag starts a fresh lookup.
				currentDefinition = null;
				currentAttribute = null;
				current = null;
				return value;
			}
			
			public virtual object createIconPixelData(java.nio.ByteBuffer input, string syntax)
			{
				return input == null ? null : new DcmByteBufferBulk(input, syntax);
			}
			
			public virtual object createPixelData(DcmBufferedInputChannel input, int length, string syntax, int frameSizeBytes, int numFrames)
			{
				// Cached element state is cleared first, so a definition cached for an earlier tag
				// is never used for an element that follows the pixel data.
				currentDefinition = null;
				currentAttribute = null;
				current = null;
				try 
				{
					// A seekable channel lets the bulk read the pixels later from the recorded
					// position. Otherwise the bulk keeps the buffered input, and the bytes must be
					// read before the stream moves on.
					if (input.channel() is DcmInputChannel && ((DcmInputChannel)input.channel()).canSeek())
					{
						DcmChannelBulk bulk = new DcmChannelBulk((DcmInputChannel)input.channel(), length, syntax, frameSizeBytes, numFrames, input.channelPosition());
						bulk.setBulkProvider(bulkProvider);
						return bulk;
					}
					else
					{
						DcmChannelBulk bulk = new DcmChannelBulk(input, length, syntax, frameSizeBytes, numFrames, input.channelPosition());
						bulk.setBulkProvider(bulkProvider);
						return bulk;
					}
				}
				catch (java.io.IOException)
				{
					// An I/O failure here gives no bulk object instead of an exception, so callers
					// must allow for a null pixel value.
					return null;
				}
			}
			
			public int lookupVR(int tag)
			{
				// The cached definition is kept only while it belongs to the same tag, so a lookup
				// followed by the value scan of one element needs only one lookup.
				if (currentDefinition != null && currentDefinition.getTag() != tag)
					currentDefinition = null;
				
				// Private creator elements are answered before the definition lookup, so they
				// never get a generated private definition.
				if (isPrivateCreator(tag))
					return 0x4F4C; // private creator ID
            else if (definition(tag, 0, true) != null)
					return translateVr(currentDefinition.getValueRepresentation());
				else
					return 0;
			}
			
			private bool isPrivateCreator(int tag)
			{
				// A creator tag has an odd group and an element from 0x0001 to 0x00FF. For example
				// 0x00290010 matches, 0x00291010 does not because of its 0x10 element byte, and
				// 0x00290000 does not because its low byte is zero.
				return (tag & 0x0001ff00) == 0x00010000 && (tag & 0x00ff) != 0;
			}
			
			//
			// Implements DcmChannelCodec.AttrFactory.
			// 
			
			public int lookupVR(int tag, string implClassUid)
			{
				return lookupVR(tag);
			}
			
			private bool addStringValue(sbyte[] bytes, int offset, int length, bool trim, bool allowNull)
			{
				// When the definition's maximum number of values is reached, any further values
				// are dropped without error.
				if (currentAttribute.size() == currentDefinition.getMaxOccurs())
					return false; // rest of string(s) discarded
				
				string value;
				// Text representations use the data set's character set once one has been set.
				// Until then, and for all other representations, the platform default encoding is
				// used.
				if (isLocaleSpecific(currentDefinition.getValueRepresentation()) && defaultCharset != null)
					value = context.getTextEncoder().decode(bytes, offset, length, defaultCharset);
				else
					value = System.Text.Encoding.Default.GetString((byte[])(System.Array)bytes, offset, length);
				
				if (trim)
					value = com.ms.vjsharp.lang.StringImpl.trim(value);
				// A first value that is empty becomes a database null when allowed. Later empty
				// values are kept as empty strings so that value positions stay in order.
				if (currentAttribute.size() == 0 && value.Length == 0 && allowNull)
					currentAttribute.setDBNull(true);
				else
					currentAttribute.add(value);
				
				return true;
			}
			
			private AttributeDefinition definition(int tag, int vr, bool vrLookup)
			{
				if (currentDefinition == null)
				{
					// Private tags get their own definitions only in pass-all mode. Otherwise they
					// are looked up in the infospace like any other tag, and an unknown one gives
					// null.
					if (passAll && isPrivateTag(tag))
					{
						currentDefinition = (AttributeDefinition) privates.get(tag);
						// Private groups are keyed by group and the high byte of the element. For
						// example 0x00291010 and 0x002910FF share the key 0x00291000.
						PrivateGroupDefinition pgd = (PrivateGroupDefinition) privateGroups.get((int) unchecked((uint) tag & 0xffffff00));
						// A cached private definition is used again only if it still belongs to
						// the group definition now in force, since one element number can mean
						// different things under different creators.
						if (currentDefinition != null && pgd == currentDefinition.getPrivateGroupDefinition())
							return currentDefinition;
						if (!vrLookup)
						{
							// Create private definition only if this call is not vrLookup.
							// Also note that when this method is called after the attribute
							// is scanned, this is called with vr == 0 and vrLookup == false.
							// This indicates that the value representation of this attribute
							// was not explicitly specified in the dataset, so we have to get
							// the value representation from the previous vrLookup call.
							if (pgd != null && pgd.isOurTag(tag))
								currentDefinition = createPrivateDefinition(tag, vr, pgd.getCreatorName());
							else
								currentDefinition = createPrivateDefinition(tag, vr, "OE Unknown Creator");
							return currentDefinition;
						}
					}
					currentDefinition = infospace.getAttributeDefinition(tag); // null if unmatched
				}
				return currentDefinition;
			}
			
			/// <summary>
			/// An odd group number marks a private tag. For example 0x00290010 is private and
			/// 0x00280010 is not.
			/// </summary>
			public static bool isPrivateTag(int tag)
			{
				return (tag & 0x00010000) != 0;
			}
			
			/// <summary>Creates a private definition for the tag.  Handles situation where
			/// a single private group definition is being shared by multiple sequence levels.
			/// </summary>
			private AttributeDefinition createPrivateDefinition(int tag, int vr, string privateCreatorName)
			{
				// With no creator name, the name is built from the tag instead, so definitions for
				// different tags stay distinct.
				bool emptyCreator = privateCreatorName == null;
				if (emptyCreator)
				{
					logger.warn("The private creator is empty for the tag: " + System.Convert.ToString(current.getTag(), 16));
					privateCreatorName = System.Convert.ToString(tag, 16);
					
					// The hex tag is padded to eight digits behind '#'. For example 0x291010
					// becomes "#00291010", followed by the empty-creator suffix.
					privateCreatorName = "#00000000".Substring(0, (9 - privateCreatorName.Length) - (0)) + privateCreatorName + emptyCreatorName;
				}
				else
				{
					System.Text.StringBuilder buf = new System.Text.StringBuilder();
					// Letters and digits are kept, whitespace is dropped and any other character
					// becomes '_'. For example "AB CD.1" becomes "ABCD_1", so the name can be used
					// as part of a definition name.
					for (int i = 0; i < privateCreatorName.Length; i++)
					{
						char c = privateCreatorName[i];
						if (System.Char.IsLetterOrDigit(c))
							buf.Append(c);
						else if (!System.Char.IsWhiteSpace(c))
							buf.Append('_');
						// skip whitespace
					}
					privateCreatorName = buf.ToString();
				}
				AttributeDefinition pat = (AttributeDefinition) privates.get(tag);
				// A definition already made for this tag is used again only when its creator
				// matches, so the same element under another creator gets its own definition.
				if (pat != null && pat.getPrivateGroupDefinition().getCreatorName().Equals(privateCreatorName))
					return pat;
				
				PrivateGroupDefinition pgd = dicom.getPrivateGroupDefinition(tag, privateCreatorName);
				if (pgd != null && pgd.isTagMappable())
				{
					// A mapped group that does not own this tag is reported and returns null, so
					// the element is not defined.
					if (!pgd.isOurTag(tag))
					{
						System.String sb1 = new System.Text.StringBuilder("The attribute ").Append(System.Convert.ToString(tag, 16)).Append(" with Private Creator'").Append(privateCreatorName).Append("' is conflicting with another private group ").Append(System.Convert.ToString(pgd.getOriginalGroup(), 16)).ToString();
						logger.warn(sb1);
						return null;
					}
					else
					{
						// Tags of a mappable group are renumbered first, and the infospace
						// definition at the new number is used when there is one.
						int newTag = pgd.translateTag(tag);
						pat = infospace.getAttributeDefinition(newTag);
						if (pat != null)
							return pat;
					}
				}
				
				string name = System.Convert.ToString(tag, 16);
				ValueRepresentation valueRep = translateVr(vr);
				// For example tag 0x291010 gives "X00291010". A tag with the top bit set already
				// has eight hex digits, so no zeros are added.
				name = "X00000000".Substring(0, (9 - name.Length) - (0)) + name;
				
				if (!emptyCreator)
					name = name + privateCreatorName;
				
				AttributeDefintionBuilder builder = new AttributeDefintionBuilder(dicom, name, tag, true);
				if (privateCreatorName != null)
					builder.setPrivateCreatorName(privateCreatorName);
				builder.minOccurs(0);
				// Generated definitions accept any number of values, so addStringValue never drops
				// values of an unknown private tag.
				builder.maxOccurs((System.Int32.MaxValue));
				builder.valueRepresentation(valueRep);
				builder.typeCode(valueRep.typeCode());
				pat = builder.complete();
				
				privates.put(tag, pat);
				// Marks the infoset to be rebuilt in complete, after the decode ends.
				needToSyncInfoset = true;
				return pat;
			}
			
			public static object toArray(DataElement element, ValueRepresentation vr)
			{
				return DcmChannelCodec.Convert.toArray(element, translateVr(vr));
			}
			
			public static bool has16BitLength(ValueRepresentation vr)
			{
				// Each mask holds one bit for each VR class number, and the test takes the bit of
				// the class number the VR maps to.
				return (maskHas16BitLength & (1 << translateVr(vr))) != 0;
			}
			
			public static bool canUndefineLength(ValueRepresentation vr)
			{
				return (maskCanUndefineLength & (1 << translateVr(vr))) != 0;
			}
			
			public static bool allowsBackslash(ValueRepresentation vr)
			{
				return (maskAllowsBackslash & (1 << translateVr(vr))) != 0;
			}
			
			public static bool allowsTrimming(ValueRepresentation vr)
			{
				return (maskAllowsTrimming & (1 << translateVr(vr))) != 0;
			}
			
			public static bool isLocaleSpecific(ValueRepresentation vr)
			{
				return (maskIsLocaleSpecific & (1 << translateVr(vr))) != 0;
			}
			
			/// <summary> Option for how to treat unknown 32-bit length VR.
			/// 
			/// </summary>
			public static void  setUnknownVrAsOB(bool value)
			{
				// This is static, so it changes the handling of unknown VRs for every reader in
				// the process, including ones already built.
				unknownVR = (value == false)?ValueRepresentation.UN:ValueRepresentation.OB;
			}
			
			public static int translateVr(ValueRepresentation vr)
			{
				return joe2vr.get(vr.intValue());
			}
			
			public static ValueRepresentation translateVr(int vr)
			{
				// A VR of 0 means no known representation. It maps to UN, or to OB once
				// setUnknownVrAsOB(true) has been called.
				if (vr == 0)
					return unknownVR;
				else
					return (ValueRepresentation) vr2joe.get(vr);
			}
			
			private const int typeCode_US_SS = 6;
			private const int typeCode_OW_OB = 5;
			
			private static void  hash(ValueRepresentation vr, int vrCode)
			{
				joe2vr.put(vr.intValue(), vrCode);
				vr2joe.put(vrCode, vr);
			}
			
			public Adapter()
			{
				this.dicom = lornevia.core.ContextBroker.infospace().getInfosetByPrefix("dicom");
				this.infospace = lornevia.core.ContextBroker.infospace();
				this.privates = new lornevia.util.IntHashtable();
				this.privateGroups = new lornevia.util.IntHashtable();
				this.logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(DcmChannelReader)));
				overlays = new Adapter.OverlayCurveData(this);
			}
			
			private DataElement current;
			private AttributeDefinition currentDefinition;
			private DataAttribute currentAttribute;
			private string defaultCharset;
			private DicomContext context = DicomContext.getContext("DicomDefault");
			private DicomContext.BulkProvider bulkProvider;
			private bool passAll = false;
			private bool needToSyncInfoset = false;
			private Infoset dicom;
			private Infospace infospace;
			private IntHashtable privates;
			private IntHashtable privateGroups;
			public const string emptyCreatorName = "_EmptyCreator";
			private static readonly int maskHas16BitLength;
			private static readonly int maskAllowsBackslash;
			private static readonly int maskAllowsTrimming;
			private static readonly int maskIsLocaleSpecific;
			private static readonly int maskCanUndefineLength;
			private static IntIntHashtable joe2vr = new IntIntHashtable();
			private static IntHashtable vr2joe = new IntHashtable();
			private static ValueRepresentation unknownVR = ValueRepresentation.UN;
			private readonly Logger logger;
			private readonly Adapter.OverlayCurveData overlays;
			
			public sealed class OverlayCurveData
			{
				private System.Collections.ArrayList overlays;
				private System.Collections.ArrayList curves;
				private const int overlayGroup = 0x6000;
				private const int curveGroup = 0x5000;
				private bool transfering;
				
				public bool isEmpty()
				{
					return overlays.Count == 0 && curves.Count == 0;
				}
				
				public void  clear()
				{
					overlays.Clear();
					curves.Clear();
				}
				
				public void  transfer(DataTransformer cluster)
				{
					// Curves are sent before overlays. Each group found becomes one sequence item,
					// with an id counting up from 1 in the order the groups were found.
					transferOverlay(curves, 0x20011066, 0x20011052, cluster);
					transferOverlay(overlays, 0x20011065, 0x20011051, cluster);
				}
				
				private void  transferOverlay(System.Collections.ArrayList container, int seqTag, int idTag, DataTransformer cluster)
				{
					// While this flag is set, checkAndAddAttribute buffers nothing, so the
					// elements replayed through createAttribute below are built and not buffered
					// again.
					transfering = true;
					for (int i = 0; i < container.Count; ++i)
					{
						cluster.beginSequence(seqTag);
						
						System.Collections.ArrayList overlay = (System.Collections.ArrayList) container[i];
						
						object value = DataCluster.createAttribute(owner.dicom.getAttributeDefinition(idTag), (i + 1).ToString());
						if (value != null)
							cluster.addAttribute(idTag, value);
						
						// force reinitialization
						owner.currentDefinition = null;
						owner.currentAttribute = null;
						
						for (int j = 0; j < overlay.Count; ++j)
						{
							owner.current = (DataElement) overlay[j];
							// The group's low byte is cleared so that each item uses the base
							// group. For example 0x60020010 becomes 0x60000010, and items differ
							// only by their id value.
							int newTag = owner.current.getTag() & unchecked((int) 0xff00ffff);
							owner.current.setTag(newTag);
							value = owner.createAttribute();
							if (value != null)
								cluster.addAttribute(newTag, value);
						}
						
						cluster.endSequence();
					}
					transfering = false;
				}
				
				private void  addAttribute(System.Collections.ArrayList container, DataElement el)
				{
					System.Collections.ArrayList sublist;
					// Elements are kept in order, and a new sublist begins whenever the group's
					// low byte changes. For example 0x6000, 0x6000, 0x6002 gives two sublists. A
					// group that appears again after another gives a further sublist, not the
					// first one.
					if (container.Count == 0)
					{
						sublist = new System.Collections.ArrayList();
						// A copy is stored, because the current element is cleared after each
						// attribute.
						sublist.Add(new DataElement(el));
						container.Add(sublist);
					}
					else
					{
						sublist = (System.Collections.ArrayList) container[container.Count - 1];
						DataElement lastDE = (DataElement) sublist[sublist.Count - 1];
						if ((lastDE.getGroup() & 0xff) != (el.getGroup() & 0xff))
						{
							// create new sublist
							sublist = new System.Collections.ArrayList();
							sublist.Add(new DataElement(el));
							container.Add(sublist);
						}
						else
							sublist.Add(new DataElement(el));
					}
				}
				
				public bool checkAndAddAttribute(DataElement el)
				{
					if (transfering)
						return false;
					
					// The mask keeps the high byte and the odd bit. For example 0x6002 gives
					// 0x6000 and counts as an overlay, while the private group 0x6001 gives 0x6001
					// and does not.
					int group = el.getGroup() & 0xff01;
					if (group == overlayGroup)
					{
						addAttribute(overlays, el);
						return true;
					}
					else if (group == curveGroup)
					{
						addAttribute(curves, el);
						return true;
					}
					return false;
				}
				
				public OverlayCurveData(Adapter enclosingInstance)
				{
					InitBlock(enclosingInstance);
					overlays = new System.Collections.ArrayList();
					curves = new System.Collections.ArrayList();
					transfering = false;
				}
				private void  InitBlock(Adapter enclosingInstance)
				{
					this.owner = enclosingInstance;
				}
				private Adapter owner;
			}
			static Adapter()
			{
				{
					// OB, OW, SQ, UN and UT can have values longer than a 16-bit length allows.
					// Every other class counts as having a 16-bit length, including class numbers
					// that have no VR.
					int maskAnyLengthVRs = 1 << OB_CLASS | 1 << OW_CLASS | 1 << SQ_CLASS | 1 << UN_CLASS | 1 << UT_CLASS;
					int maskNotAnyLengthVRs = ~ (maskAnyLengthVRs);
					maskHas16BitLength = maskNotAnyLengthVRs;
					// Only these four classes may have an undefined length; UT may not.
					int maskCanUndefineLength = (1 << OB_CLASS | 1 << OW_CLASS | 1 << SQ_CLASS | 1 << UN_CLASS);
					Adapter.maskCanUndefineLength = maskCanUndefineLength;
					maskAllowsBackslash = 1 << AE_CLASS | 1 << AS_CLASS | 1 << AT_CLASS | 1 << CS_CLASS | 1 << DA_CLASS | 1 << DS_CLASS | 1 << DT_CLASS | 1 << FD_CLASS | 1 << FL_CLASS | 1 << IS_CLASS | 1 << LO_CLASS | 1 << LT_CLASS | 1 << OB_CLASS | 1 << OF_CLASS | 1 << OW_CLASS | 1 << PN_CLASS | 1 << SH_CLASS | 1 << SL_CLASS | 1 << SS_CLASS | 1 << ST_CLASS | 1 << TM_CLASS | 1 << UI_CLASS | 1 << UL_CLASS | 1 << UN_CLASS | 1 << US_CLASS | 1 << UT_CLASS;
					int maskAllowsTrimming = maskAllowsBackslash;
					Adapter.maskAllowsTrimming = maskAllowsTrimming;
					// These text classes follow the data set's specific character set in
					// addStringValue.
					int maskIsLocaleSpecific = 1 << CS_CLASS | 1 << LO_CLASS | 1 << LT_CLASS | 1 << PN_CLASS | 1 << SH_CLASS | 1 << ST_CLASS | 1 << UC_CLASS | 1 << UT_CLASS;
					Adapter.maskIsLocaleSpecific = maskIsLocaleSpecific;
					hash(ValueRepresentation.VS, VS_CLASS);
					hash(ValueRepresentation.SQ, SQ_CLASS);
					hash(ValueRepresentation.UN, UN_CLASS);
					hash(ValueRepresentation.AE, AE_CLASS);
					hash(ValueRepresentation.AS, AS_CLASS);
					hash(ValueRepresentation.AT, AT_CLASS);
					hash(ValueRepresentation.CI, CI_CLASS);
					hash(ValueRepresentation.CS, CS_CLASS);
					hash(ValueRepresentation.DA, DA_CLASS);
					hash(ValueRepresentation.DS, DS_CLASS);
					hash(ValueRepresentation.DT, DT_CLASS);
					hash(ValueRepresentation.EV, EV_CLASS);
					hash(ValueRepresentation.FD, FD_CLASS);
					hash(ValueRepresentation.FL, FL_CLASS);
					hash(ValueRepresentation.IS, IS_CLASS);
					hash(ValueRepresentation.LO, LO_CLASS);
					hash(ValueRepresentation.LT, LT_CLASS);
					hash(ValueRepresentation.OB, OB_CLASS);
					hash(ValueRepresentation.OF, OF_CLASS);
					hash(ValueRepresentation.OW, OW_CLASS);
					hash(ValueRepresentation.PN, PN_CLASS);
					hash(ValueRepresentation.SH, SH_CLASS);
					hash(ValueRepresentation.SL, SL_CLASS);
					hash(ValueRepresentation.SS, SS_CLASS);
					hash(ValueRepresentation.ST, ST_CLASS);
					hash(ValueRepresentation.TM, TM_CLASS);
					hash(ValueRepresentation.UC, UC_CLASS);
					hash(ValueRepresentation.UI, UI_CLASS);
					hash(ValueRepresentation.UL, UL_CLASS);
					hash(ValueRepresentation.UN, UN_CLASS);
					hash(ValueRepresentation.UR, UR_CLASS);
					hash(ValueRepresentation.US, US_CLASS);
					hash(ValueRepresentation.UT, UT_CLASS);
				}
			}
		}
		
		public class BulkInfo
		{
			private DcmChannelReader reader;
			
			public virtual DcmBufferedInputChannel channel()
			{
				return reader.decoder.getBufferedInput();
			}
			
			public virtual long elementLength()
			{
				return reader.decoder.getElement().getLength();
			}
			
			public virtual DcmChannelCodec.PixelInfo pixelInfo()
			{
				return reader.decoder.getPixelInfo();
			}
			
			public virtual string transferSyntaxUid()
			{
				return reader.decoder.getTransferSyntaxUid();
			}
			
			public BulkInfo(DcmChannelReader p)
			{
				this.reader = p;
			}
		}
	}
}
