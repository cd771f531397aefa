/*
 * Holds what is needed to read DICOM data: transfer-syntax encodings with their byte order,
 * two-letter value-representation codes, tag numbers for the meta, directory and pixel groups, and
 * a mutable record for one element. A tag is an int with the group in the high 16 bits and the
 * element number in the low 16, so tags of one group sort together. That ordering lets
 * BasicDictionary map a tag to a VR by binary search through IntTuple.indexOf over a table sorted
 * by tag. DataElement carries one element's tag, VR, length and value buffer, and works out its
 * Type from tag and VR whenever it is reset. PixelInfo gathers group 40 values from elements
 * passed to its set method and computes frame and total byte sizes from them, while Convert turns
 * element bytes into strings with any trailing zero pad byte removed.
 */
using System;
using lornevia.data;
using lornevia.util;

namespace lornevia.data.dicom.codec
{
    public abstract partial class DcmChannelCodec
	{
        #region Inner Classes

        /// <summary>
        /// Pairs a transfer-syntax UID with the byte order its values are read in. The implicit and
        /// explicit little-endian instances share an order and differ here only by UID; ERR holds
        /// null in both fields, so its ToString gives null.
        /// </summary>
        public sealed class Encoding
		{
            public readonly string uid;
            public readonly java.nio.ByteOrder order;
            public static readonly Encoding ERR = new Encoding(null, null);
			public static readonly Encoding ImplicitLittleEndian = new Encoding("1.2.840.10008.1.2", java.nio.ByteOrder.LITTLE_ENDIAN);
			public static readonly Encoding LittleEndian = new Encoding("1.2.840.10008.1.2.1", java.nio.ByteOrder.LITTLE_ENDIAN);
			public static readonly Encoding BigEndian = new Encoding("1.2.840.10008.1.2.2", java.nio.ByteOrder.BIG_ENDIAN);

			public Encoding(string uid, java.nio.ByteOrder order)
			{
				this.uid = uid;
				this.order = order;
			}

            /// <summary>
            /// Matches by exact string equality against the implicit little-endian and big-endian
            /// UIDs only; anything else, including null, the explicit little-endian UID or an
            /// unknown syntax, falls back to LittleEndian, so this method never returns ERR.
            /// </summary>
            public static Encoding fromString(string syntax)
			{
				return ImplicitLittleEndian.uid.Equals(syntax) ? ImplicitLittleEndian : BigEndian.uid.Equals(syntax) ? BigEndian : LittleEndian;
			}

            public override string ToString()
            {
                return uid;
            }
		}

		/// <summary>
		/// Each VR code is its two ASCII letters packed into an int, the first letter in the low
		/// byte; for example, 'S'(0x53) and 'Q'(0x51) give 0x5153 = 20819. VR_UNKNOWN, VR_US_SS and VR_CONFLICT are
		/// sentinels and are not letter pairs.
		/// </summary>
		public class DicomVr
		{
			/// <summary>
			/// The sentinels sit outside the letter-pair range: 0 marks a VR not known or not
			/// found, 1 marks an element that may be US or SS, and -1 marks a conflict. isValidVr
			/// returns false for all three.
			/// </summary>
			public const int VR_UNKNOWN = 0;
			public const int VR_US_SS = 1;
			public const int VR_SQ = 20819;
			public const int VR_OB = 16975;
			public const int VR_OW = 22351;
			public const int VR_UN = 20053;
			public const int VR_UI = 18773;
			public const int VR_AE = 17729;
			public const int VR_AS = 21313;
			public const int VR_AT = 21569;
			public const int VR_CS = 21315;
			public const int VR_DA = 16708;
			public const int VR_DS = 21316;
			public const int VR_DT = 21572;
			public const int VR_FL = 19526;
			public const int VR_FD = 17478;
			public const int VR_IS = 21321;
			public const int VR_LO = 20300;
			public const int VR_LT = 21580;
			public const int VR_PN = 20048;
			public const int VR_SH = 18515;
			public const int VR_SL = 19539;
			public const int VR_SS = 21331;
			public const int VR_ST = 21587;
			public const int VR_TM = 19796;
			public const int VR_UL = 19541;
			public const int VR_US = 21333;
			public const int VR_UT = 21589;
			public const int VR_OF = 17999;
			public const int VR_CONFLICT = -1;

			/// <summary>
			/// True for exactly the 27 letter-pair codes declared above and false for the sentinels
			/// and any other int; the codes are written here as literals, so a new VR constant must
			/// be added to this test as well.
			/// </summary>
			public static bool isValidVr(int vr)
			{
                return vr == 20819 || vr == 16975 || vr == 22351 || vr == 20053 || vr == 18773 || vr == 17729 || vr == 21313 || vr == 21569 || vr == 21315 || vr == 16708 || vr == 21316 || vr == 21572 || vr == 19526 || vr == 17478 || vr == 21321 || vr == 20300 || vr == 21580 || vr == 20048 || vr == 18515 || vr == 19539 || vr == 21331 || vr == 21587 || vr == 19796 || vr == 19541 || vr == 21333 || vr == 21589 || vr == 17999;
			}

			/// <summary>
			/// Turns a code back into its letter pair, for example 21333 gives "US"; sentinel 0
			/// gives "VR_UNKNOWN", sentinel 1 gives "US_SS", and VR_CONFLICT, like any unlisted
			/// value, falls to "INVALID_VR".
			/// </summary>
			public static string toString(int vr)
			{
				switch (vr)
				{
                    case 0:
                        return "VR_UNKNOWN";
					case 1:
                        return "US_SS";
					case 20819:
                        return "SQ";
					case 16975:
                        return "OB";
					case 22351:
                        return "OW";
					case 20053:
                        return "UN";
					case 18773:
                        return "UI";
					case 17729:
                        return "AE";
					case 21313:
                        return "AS";
					case 21569:
                        return "AT";
					case 21315:
                        return "CS";
					case 16708:
                        return "DA";
					case 21316:
                        return "DS";
					case 21572:
                        return "DT";
					case 19526:
                        return "FL";
					case 17478:
                        return "FD";
					case 21321:
                        return "IS";
					case 20300:
                        return "LO";
					case 21580:
                        return "LT";
					case 20048:
                        return "PN";
					case 18515:
                        return "SH";
					case 19539:
                        return "SL";
					case 21331:
                        return "SS";
					case 21587:
                        return "ST";
					case 19796:
                        return "TM";
					case 19541:
                        return "UL";
					case 21333:
                        return "US";
					case 21589:
                        return "UT";
					case 17999:
                        return "OF";
					default:
                        return "INVALID_VR";
				}
			}

            /// <summary>
            /// The code of a two-letter VR name, for example "SQ" gives VR_SQ; any other text gives
            /// VR_UNKNOWN.
            /// </summary>
            public static int fromString(string vr)
            {
                // The packing does not check the letters, so two characters that name no VR, such
                // as "ZZ", still give a nonzero code; isValidVr tells such codes apart from real
                // ones.
                return (vr == null || vr.Length != 2) ? VR_UNKNOWN : vr[0] | (vr[1] << 8);
            }

            public DicomVr() { }
		}

        /// <summary>
        /// Tag numbers of the file meta group, group 2 in the high 16 bits and the element number
        /// in the low 16; for example 131088 is 0x00020010, and getGroup on it gives 2.
        /// </summary>
        public sealed class MetaInfo
        {
            public const int group = 2;
            public const int fileMetaInformationVersion = 131073;
            public const int mediaStorageSOPClassUid = 131074;
            public const int mediaStorageSOPInstanceUid = 131075;
            public const int transferSyntaxUid = 131088;
            public const int implementationClassUid = 131090;
            public const int implementationVersionName = 131091;
            public const int sourceApplicationEntityTitle = 131094;
            public const int privateInformationCreatorUid = 131328;
            public const int privateInformation = 131330;
        }

        /// <summary>
        /// Tag numbers of group 4, packed the same way; for example 266544 is 0x00041130. They are
        /// declared in ascending order, the same order they take in BasicDictionary's table.
        /// </summary>
        public sealed class Dicomdir
		{
			public const int group = 4;
			public const int fileSetID = 266544;
			public const int fileSetDescriptorFileID = 266561;
			public const int specificCharacterSetOfFileSetDescriptorFile = 266562;
			public const int offsetOfFirstRootDirectoryRecord = 266752;
			public const int offsetOfLastRootDirectoryRecord = 266754;
			public const int fileSetConsistencyFlag = 266770;
			public const int directoryRecordSeq = 266784;
			public const int offsetOfNextDirectoryRecord = 267264;
			public const int recordInUseFlag = 267280;
			public const int offsetOfLowerLevelDirectoryEntity = 267296;
			public const int directoryRecordType = 267312;
			public const int privateRecordUid = 267314;
			public const int referenecedFileID = 267520;
			public const int directoryRecordOffset = 267524;
			public const int referenecedSOPClassUidInFile = 267536;
			public const int referenecedSOPInstanceUidInFile = 267537;
            public const int referenecedSOPTransferSyntaxUidInFile = 267538;
			public const int referencedRelatedGeneralSOPClassUidInFile = 267546;
			public const int numberOfReferences = 267776;
		}

        /// <summary>
        /// Tag numbers of group 40; rows, 2621456, is 0x00280010. PixelInfo repeats several of
        /// these values under its own names, so the two sets must agree.
        /// </summary>
        public sealed class ImagePixel
        {
            public const int group = 40;
            public const int samplesPerPixel = 2621442;
            public const int numberOfFrames = 2621448;
            public const int rows = 2621456;
            public const int columns = 2621457;
            public const int bitsAllocated = 2621696;
            public const int bitsStored = 2621697;
            public const int highBit = 2621698;
            public const int pixelRepresentation = 2621699;
            public const int redLutDescriptor = 2625793;
            public const int greenLutDescriptor = 2625794;
            public const int blueLutDescriptor = 2625795;
        }

		/// <summary>
		/// Base row for lookup tables keyed by an int and searched with indexOf.
		/// </summary>
		public class IntTuple : java.lang.Comparable
		{
			public readonly int key;

			public IntTuple(int key)
			{
				this.key = key;
			}

            public virtual int compareTo(object o)
			{
				// Orders by subtracting keys, so the result is negative, zero or positive as the
				// receiver's key is smaller, equal or larger; o must be an IntTuple or the cast
				// throws InvalidCastException.
				return key - ((IntTuple)o).key;
			}

			/// <summary>
			/// Binary search of a table sorted by key; returns the index of the entry whose key
			/// equals key, or a negative number when there is none.
			/// </summary>
			public static int indexOf(IntTuple[] table, int key)
			{
				int low = 0;
				int high = table.Length - 1;
				while (low <= high)
				{
					// The table must be sorted ascending by key, or the halving can step past an
					// entry that is present.
					int mid = (low + high) >> 1;
					int midKey = table[mid].key;
					if (midKey < key)
						low = mid + 1;
					else if (midKey > key)
						high = mid - 1;
					else
						return mid;
				}
				// On a miss, low is the slot where key would go, and -(low + 1) stays negative
				// even for slot 0; for keys 10, 20, 30 and key 25 the loop ends with low 2 and
				// returns -3, and an empty table returns -1.
				return -(low + 1);
			}
		}

        /// <summary>
        /// Maps a tag to a VR code, with a second form that also takes an implementation class UID.
        /// </summary>
        public interface Dictionary
        {
            int lookupVR(int tag);
            int lookupVR(int tag, string implClassUid);
        }

        public sealed class BasicDictionary : Dictionary
        {
            /// <summary>
            /// Sorted ascending by tag, which indexOf requires, so a new row must go in tag order.
            /// The three LUT descriptor tags map to the US_SS sentinel rather than to one VR.
            /// </summary>
            private static Entry[] vrarr = new Entry[]
            {
                new Entry(MetaInfo.fileMetaInformationVersion, DicomVr.VR_OB),
                new Entry(MetaInfo.mediaStorageSOPClassUid, DicomVr.VR_UI),
                new Entry(MetaInfo.mediaStorageSOPInstanceUid, DicomVr.VR_UI),
                new Entry(MetaInfo.transferSyntaxUid, DicomVr.VR_UI),
                new Entry(MetaInfo.implementationClassUid, DicomVr.VR_UI),
                new Entry(MetaInfo.implementationVersionName, DicomVr.VR_SH),
                new Entry(MetaInfo.sourceApplicationEntityTitle, DicomVr.VR_AE),
                new Entry(MetaInfo.privateInformationCreatorUid, DicomVr.VR_UI),
                new Entry(MetaInfo.privateInformation, DicomVr.VR_OB),
                new Entry(Dicomdir.fileSetID, DicomVr.VR_CS),
                new Entry(Dicomdir.fileSetDescriptorFileID, DicomVr.VR_CS),
                new Entry(Dicomdir.specificCharacterSetOfFileSetDescriptorFile, DicomVr.VR_CS),
                new Entry(Dicomdir.offsetOfFirstRootDirectoryRecord, DicomVr.VR_UL),
                new Entry(Dicomdir.offsetOfLastRootDirectoryRecord, DicomVr.VR_UL),
                new Entry(Dicomdir.fileSetConsistencyFlag, DicomVr.VR_US),
                new Entry(Dicomdir.directoryRecordSeq, DicomVr.VR_SQ),
                new Entry(Dicomdir.offsetOfNextDirectoryRecord, DicomVr.VR_UL),
                new Entry(Dicomdir.recordInUseFlag, DicomVr.VR_US),
                new Entry(Dicomdir.offsetOfLowerLevelDirectoryEntity, DicomVr.VR_UL),
                new Entry(Dicomdir.directoryRecordType, DicomVr.VR_CS),
                new Entry(Dicomdir.privateRecordUid, DicomVr.VR_UI),
                new Entry(Dicomdir.referenecedFileID, DicomVr.VR_CS),
                new Entry(Dicomdir.directoryRecordOffset, DicomVr.VR_UL),
                new Entry(Dicomdir.referenecedSOPClassUidInFile, DicomVr.VR_UI),
                new Entry(Dicomdir.referenecedSOPInstanceUidInFile, DicomVr.VR_UI),
                new Entry(Dicomdir.referenecedSOPTransferSyntaxUidInFile, DicomVr.VR_UI),
                new Entry(Dicomdir.referencedRelatedGeneralSOPClassUidInFile, DicomVr.VR_UI),
                new Entry(Dicomdir.numberOfReferences, DicomVr.VR_UL),
                new Entry(ImagePixel.samplesPerPixel, DicomVr.VR_US),
                new Entry(ImagePixel.numberOfFrames, DicomVr.VR_IS),
                new Entry(ImagePixel.rows, DicomVr.VR_US),
                new Entry(ImagePixel.columns, DicomVr.VR_US),
                new Entry(ImagePixel.bitsAllocated, DicomVr.VR_US),
                new Entry(ImagePixel.bitsStored, DicomVr.VR_US),
                new Entry(ImagePixel.highBit, DicomVr.VR_US),
                new Entry(ImagePixel.pixelRepresentation, DicomVr.VR_US),
                new Entry(ImagePixel.redLutDescriptor, DicomVr.VR_US_SS),
                new Entry(ImagePixel.greenLutDescriptor, DicomVr.VR_US_SS),
                new Entry(ImagePixel.blueLutDescriptor, DicomVr.VR_US_SS)
            };

            /// <summary>
            /// Same as the two-argument form with no implementation class UID.
            /// </summary>
            public int lookupVR(int tag)
            {
                return lookupVR(tag, null);
            }

            public int lookupVR(int tag, string implClassUid)
			{
				// Any tag whose element number is 0 is a group length and gets VR_UL (19541, 'U'
				// in the low byte and 'L' in the high), whether or not its group is in the table;
				// 131072 gives UL this way.
				if ((tag & 65535) == 0)
				{
                    return 19541;
                }
				else
				{
                    // A tag missing from the table, such as a group 8 tag, gives 0, which is
                    // VR_UNKNOWN.
                    int index = DcmChannelCodec.IntTuple.indexOf(vrarr, tag);
                    return index >= 0 ? vrarr[index].vr : 0;
				}
			}

            /// <summary>
            /// Table row pairing a tag, held as the IntTuple key, with its VR code.
            /// </summary>
            private class Entry : IntTuple
            {
                public readonly int vr;

                public Entry(int key, int vr) : base(key)
                {
                    this.vr = vr;
                }
            }
		}

		/// <summary>
		/// One element's header and value. The copy constructor and setValue store the given buffer
		/// itself, so every holder sees changes to its bytes or its position.
		/// </summary>
		public sealed class DataElement
		{
			public const int UNDEFINED_LENGTH = -1;
			public const int GROUP_MASK = -65536;
			public const int METAINFO_GROUP = 2;
			public const int METAINFO_GROUP_LENGTH_TAG = 131072;
			public const int ELEMENT_MASK = 65535;
			/// <summary>
			/// These tags are in group 0xFFFE; its high bit makes them negative as ints, for
			/// example ITEM_TAG is 0xFFFEE000.
			/// </summary>
			public const int ITEM_TAG = -73728;
			public const int ITEM_DELIMITATION_ITEM_TAG = -73715;
			public const int SEQ_DELIMITATION_ITEM_TAG = -73507;
			public const int DATASET_END_TAG = -4113;
			public const int PIXEL_DATA_TAG = 2145386512;
			public const int FILE_TRANSFER_SYNTAX_UID_TAG = 131088;
			public const int FILE_META_INFO_VERSION_TAG = 131073;
			public const int SOP_CLASS_UID_TAG = 524310;
			public const int MODALITY_TAG = 524384;
			/// <summary>
			/// Bit 16 is the low bit of the group, which is set for odd groups.
			/// </summary>
			public const int PRIVATE_MASK = 65536;
            /// <summary>
            /// The fields are public and can be written directly; type is worked out again only by
            /// the constructor taking tag and VR and by the set overloads, not by setTag or setVr.
            /// </summary>
            public int tag;
            public int vr;
            public long length;
            public Type type;
            /// <summary>
            /// True when value holds this element's bytes, or when the element has no value bytes
            /// to load, as for sequences, items and delimiters.
            /// </summary>
            public bool valueValid;
            public java.nio.ByteBuffer value;
            /// <summary>
            /// -1 when no file position applies, as set by the default constructor and by the set
            /// overloads that take no offset.
            /// </summary>
            public long fileOffset;

			public long getFileOffset()
			{
				return fileOffset;
			}

			/// <summary>
			/// Copies every field; value is the same buffer object, so both elements share its
			/// position.
			/// </summary>
			public DataElement(DataElement el)
			{
				tag = el.tag;
				vr = el.vr;
				length = el.length;
				type = el.type;
				valueValid = el.valueValid;
				fileOffset = el.fileOffset;
                value = el.value;
			}

			/// <summary>
			/// An empty element: tag 0 makes isEmpty true, and type is DATA without
			/// updateTypeAndValue running.
			/// </summary>
			public DataElement()
			{
				tag = 0;
				vr = 0;
				length = 0L;
				type = Type.DATA;
				valueValid = false;
				fileOffset = -1L;
			}

			/// <summary>
			/// Works out type from tag and VR and leaves value null until setValue is called.
			/// </summary>
			public DataElement(int tag, int vr, long length, long fileOffset)
			{
				this.tag = tag;
				this.vr = vr;
				this.length = length;
				this.fileOffset = fileOffset;
				updateTypeAndValue();
			}

			public void setTag(int tag)
			{
				this.tag = tag;
			}

			public int getTag()
			{
				return tag;
			}

			/// <summary>
			/// Low 16 bits of the tag: 131088 (0x00020010) gives 16.
			/// </summary>
			public int getNumber()
			{
				return tag & 65535;
			}

			public int getGroup()
			{
				// The unsigned shift keeps the group positive for negative tags: ITEM_TAG gives
				// 65534 (0xFFFE), where a signed shift would give -2.
				return (int)((uint)tag >> 16);
			}

			public int getVr()
			{
				return vr;
			}

			public long getLength()
			{
				return length;
			}

			public void setLength(long length)
			{
				this.length = length;
			}

            public java.nio.ByteBuffer getValue()
            {
                // Rewinding before returning lets each caller read from offset 0; the rewind moves
                // the position for every holder of this buffer.
                if (value != null)
                    value.rewind();
                return value;
            }

			public string getStringValue()
			{
                // Null when no value has been read or set, and the empty string for length 0.
                if (valueValid && value != null)
                {
                    if (length == 0L)
                    {
                        return "";
                    }
                    else
                    {
                        java.nio.ByteBuffer bb = value;
                        sbyte[] ba = bb.array();
                        // Index of the last value byte: for a buffer at position 0, offset 0 and
                        // length 6, last is 5, and a zero there is the even-length pad.
                        int last = bb.position() + bb.arrayOffset() + (int)length - 1;
                        int count = (int)length;
                        if (ba[last] == 0)
                        {
                            // The pad byte is left out of the string; the element keeps its
                            // length.
                            count--;
                        }
                        // The string is built straight from the backing array, starting at the
                        // buffer's current position plus its offset and spanning the length less
                        // any pad byte.
                        return com.ms.vjsharp.lang.StringImpl.createString(ba, bb.arrayOffset() + bb.position(), count);
                    }
                }
                return null;
			}

			public long getUlValue(int index)
			{
                // Reads four bytes at a byte index, not a value index, in the buffer's byte order,
                // and masks to unsigned: stored bits 0xFFFFFFFF give 4294967295 instead of -1. An
                // absent value gives 0.
                return (valueValid && value != null) ? (value.getInt(index) & 4294967295L) : 0L;
			}

            public int getSlValue(int index)
            {
                // Signed counterpart of getUlValue, also read at a byte index.
                return (valueValid && value != null) ? value.getInt(index) : 0;
            }

            public short getSsValue(int index)
            {
                return (valueValid && value != null) ? value.getShort() : (short)0;
            }

            public int getUsValue(int index)
            {
                return (valueValid && value != null) ? value.getShort() & ELEMENT_MASK : 0;
            }

            public float getFlValue(int index)
            {
                // Reinterprets the four bytes at the byte index as an IEEE float bit pattern; no
                // integer-to-float conversion takes place.
                return (valueValid && value != null) ? java.lang.Float.intBitsToFloat(value.getInt(index)) : 0.0f;
            }

            public float getOfValue(int index)
            {
                return (valueValid && value != null) ? java.lang.Float.intBitsToFloat(value.getInt(index)) : 0.0f;
            }

            public double getFdValue(int index)
            {
                return (valueValid && value != null) ? java.lang.Double.longBitsToDouble(value.getLong()) : 0.0f;
            }

            /// <summary>
            /// Rewinds and takes the length from the remaining bytes, which after a rewind is the
            /// buffer's limit; null sets length to 0. valueValid becomes true either way, so a null
            /// value also counts as read.
            /// </summary>
            public void setValue(java.nio.ByteBuffer value)
            {
                if (value != null)
                {
                    value.rewind();
                    this.length = value.remaining();
                }
                else
                {
                    this.length = 0;
                }
                this.value = value;
                valueValid = true;
            }

            /// <summary>
            /// Keeps the given length even if it differs from the buffer's limit; getStringValue
            /// uses length, not the limit, to bound what it reads.
            /// </summary>
            public void setValue(java.nio.ByteBuffer value, int length)
            {
                if (value != null)
                    value.rewind();
                this.value = value;
                this.length = length;
                valueValid = true;
            }

			public void setVr(int vr)
			{
				this.vr = vr;
			}

            /// <summary>
            /// Reuses this object for a new tag with VR 0, zero length and no file position, so the
            /// type follows from the tag alone.
            /// </summary>
            public void set(int tag)
            {
                this.tag = tag;
                this.vr = 0;
                this.length = 0L;
                this.value = null;
                this.fileOffset = -1L;
                updateTypeAndValue();
            }

            /// <summary>
            /// Resets to a header at the given file offset with no value; valueValid is whatever
            /// updateTypeAndValue decides for this tag and VR.
            /// </summary>
            public void set(int tag, int vr, long length, long fileOffset)
            {
                this.tag = tag;
                this.vr = vr;
                this.length = length;
                this.value = null;
                this.fileOffset = fileOffset;
                updateTypeAndValue();
            }

            public void set(int tag, int vr, long length, java.nio.ByteBuffer value)
            {
                this.tag = tag;
                this.vr = vr;
                this.length = length;
                this.fileOffset = -1L;
                // updateTypeAndValue must come before setValue because it clears value and
                // valueValid. With a non-null value, setValue then replaces length with the
                // buffer's remaining bytes, so the length argument then only counts for the type
                // decision, as with UN of undefined length.
                updateTypeAndValue();
                setValue(value);
            }
		
			public bool isUndefinedLength()
			{
				// Compares only the low 32 bits, so both UNDEFINED_LENGTH (-1) and 4294967295
				// count as undefined.
				return (length & 4294967295L) == 4294967295L;
			}

			public bool isSequence()
			{
                return type == Type.SEQUENCE;
			}

            public bool isValueValid()
            {
                return valueValid;
            }

            public bool isPixelData()
            {
                return tag == PIXEL_DATA_TAG;
            }

			public bool isImplicitHeader()
			{
                // True only for the item, item delimitation and sequence delimitation tags.
                return tag == ITEM_TAG || tag == ITEM_DELIMITATION_ITEM_TAG || tag == SEQ_DELIMITATION_ITEM_TAG;
			}

			public bool isPrivateCreator()
			{
				// 130816 is 0x1FF00: the test needs bit 16 set (odd group), bits 8 to 15 clear and
				// a nonzero low byte; 0x00090010 passes, while 0x00091010 and 0x00080010 do not.
				return (((tag & 130816) == 65536) && ((tag & 255) != 0));
			}

			public bool isItem()
			{
                // An item tag counts as an item unless type is PIXEL_FRAME; updateTypeAndValue
                // never sets that type, so it can only come from a direct write to the public
                // field.
                return tag == ITEM_TAG && type != Type.PIXEL_FRAME;
			}

			public bool isEmpty()
			{
				return tag == 0;
			}

			public Type getType()
			{
				return type;
			}

            private void updateTypeAndValue()
            {
                // Clearing value first means every path through here drops the previous buffer.
                // The SQ and UN test comes before the tag switch, so VR wins over tag: UN with
                // length 0xFFFFFFFF becomes SEQUENCE, while UN with a defined length goes on to
                // the switch.
                value = null;
                valueValid = false;
                if (vr == DicomVr.VR_SQ || (vr == DicomVr.VR_UN && isUndefinedLength()))
                {
                    type = Type.SEQUENCE;
                    valueValid = true;
                }
                else
                {
                    switch (tag)
                    {
                        // Items and delimiters are marked valid because they have no value bytes
                        // to load.
                        case ITEM_TAG:
                            type = Type.ITEM;
                            valueValid = true;
                            break;
                        case ITEM_DELIMITATION_ITEM_TAG:
                            type = Type.ITEM_END_MARK;
                            valueValid = true;
                            break;
                        case SEQ_DELIMITATION_ITEM_TAG:
                            type = Type.SEQUENCE_END_MARK;
                            valueValid = true;
                            break;
                        // Pixel data stays invalid until setValue supplies its bytes.
                        case PIXEL_DATA_TAG:
                            type = Type.PIXEL_DATA;
                            break;
                        default:
                            // Element number 0 marks a group length, for example
                            // METAINFO_GROUP_LENGTH_TAG, 131072.
                            type = (getNumber() == 0) ? Type.GROUP_LENGTH : Type.DATA;
                            break;
                    }
                }
            }

            /// <summary>
            /// A fixed set of instances compared by reference; the constructor has no access
            /// modifier and so is private, which lets no code outside this class make more
            /// instances.
            /// </summary>
            public sealed class Type
            {
                public static readonly Type DATA = new Type("DATA");
                public static readonly Type SEQUENCE = new Type("SEQUENCE");
                public static readonly Type ITEM = new Type("ITEM");
                public static readonly Type GROUP_LENGTH = new Type("GROUP_LENGTH");
                public static readonly Type PIXEL_DATA = new Type("PIXEL_DATA");
                public static readonly Type ITEM_END_MARK = new Type("ITEM_END_MARK");
                public static readonly Type SEQUENCE_END_MARK = new Type("SEQUENCE_END_MARK");
                public static readonly Type DATASET_END_MARK = new Type("DATASET_END_MARK");
                public static readonly Type PIXEL_FRAME = new Type("PIXEL_FRAME");
                public static readonly Type END_OF_PIXEL_FRAMES = new Type("END_OF_PIXEL_FRAMES");

                Type(string name)
                {
                    this.name = name;
                }

                public sealed override string ToString()
                {
                    return name;
                }

                private readonly string name;
            }
		}

        /// <summary>
        /// Mutable description of the image, filled one element at a time through set; the derived
        /// sizes are 0 until rows, columns, bits allocated and samples per pixel are all nonzero.
        /// </summary>
        public class PixelInfo
        {
            public const int PIXEL_INFO_GROUP = 40;
            public const int ROWS_TAG = 2621456;
            public const int COLUMNS_TAG = 2621457;
            public const int BITS_ALLOCATED_TAG = 2621696;
            public const int PIXEL_REPRESENTATION_TAG = 2621699;
            public const int NUMBER_OF_FRAMES_TAG = 2621448;
            public const int SAMPLES_PER_PIXEL_TAG = 2621442;
            public const int RED_LUT_DESCRIPTOR_TAG = 2625793;
            public const int GREEN_LUT_DESCRIPTOR_TAG = 2625794;
            public const int BLUE_LUT_DESCRIPTOR_TAG = 2625795;
            public const int RED_LUT_TABLE_TAG = 2626049;
            public const int GREEN_LUT_TABLE_TAG = 2626050;
            public const int BLUE_LUT_TABLE_TAG = 2626051;
            /// <summary>
            /// Positions within each three-value LUT descriptor; getLutEntries reads index 0 and
            /// getLutBitsAllocated index 2.
            /// </summary>
            public const int LUT_LENGTH_INDEX = 0;
            public const int LUT_FIRST_PIXEL_INDEX = 1;
            public const int LUT_BITS_ALLOCATED_INDEX = 2;

            private int numberOfFrames;
            private int bitsAllocated;
            private int rows;
            private int columns;
            private int samplesPerPixel;
            private int pixelRepresentation;
            /// <summary>
            /// -1 means no data length has been set.
            /// </summary>
            private int dataLength;
            private int[] redLutDescriptor;
            private int[] greenLutDescriptor;
            private int[] blueLutDescriptor;

            public PixelInfo()
            {
                numberOfFrames = 0;
                bitsAllocated = 0;
                rows = 0;
                columns = 0;
                samplesPerPixel = 0;
                pixelRepresentation = 0;
                dataLength = -1;
                this.redLutDescriptor = new int[3];
                this.greenLutDescriptor = new int[3];
                this.blueLutDescriptor = new int[3];
            }

            /// <summary>
            /// Copies the image fields and copies the LUT descriptors into fresh arrays, so the two
            /// objects' descriptors change apart; dataLength is not copied and starts at -1.
            /// </summary>
            public PixelInfo(PixelInfo pixelinfo)
			{
                numberOfFrames = 0;
                bitsAllocated = 0;
                rows = 0;
                columns = 0;
                samplesPerPixel = 0;
                pixelRepresentation = 0;
                dataLength = -1;
                this.redLutDescriptor = new int[3];
                this.greenLutDescriptor = new int[3];
                this.blueLutDescriptor = new int[3];

                this.numberOfFrames = pixelinfo.numberOfFrames;
				this.pixelRepresentation = pixelinfo.pixelRepresentation;
				this.rows = pixelinfo.rows;
				this.columns = pixelinfo.columns;
				this.bitsAllocated = pixelinfo.bitsAllocated;
				this.samplesPerPixel = pixelinfo.samplesPerPixel;

                for (int i = 0; i < 3; i++)
				{
					this.redLutDescriptor[i] = pixelinfo.redLutDescriptor[i];
					this.greenLutDescriptor[i] = pixelinfo.greenLutDescriptor[i];
					this.blueLutDescriptor[i] = pixelinfo.blueLutDescriptor[i];
				}
			}

			public virtual int getLutEntries()
			{
				// Reads the red descriptor only. Bits per entry of 0 means no LUT and gives 0, and
				// an entry count of 0 stands for 65536: {256, 0, 8} gives 256 and {0, 0, 16} gives
				// 65536.
				return this.redLutDescriptor == null || this.redLutDescriptor[2] == 0 ? 0 : (this.redLutDescriptor[0] != 0 ? this.redLutDescriptor[0] : 65536);
			}

            public virtual int getLutBitsAllocated()
			{
				// Bits per entry from the red descriptor, or 0 when none was set.
				return this.redLutDescriptor == null || this.redLutDescriptor[2] == 0 ? 0 : this.redLutDescriptor[2];
			}

            /// <summary>
            /// Takes the value of one group 0x0028 element whose value has been read. Elements of
            /// other tags, and elements without a value, leave the description unchanged.
            /// </summary>
            public void set(DataElement el)
            {
                // getValue rewinds the buffer; the reads below use absolute offset 0, so they
                // neither depend on nor move the position.
                java.nio.ByteBuffer v = el.getValue();
                if (v == null || v.remaining() == 0)
                    return;
                switch (el.getTag())
                {
                    case NUMBER_OF_FRAMES_TAG:
                        try
                        {
                            // The frame count is stored as text, so it is parsed instead of read
                            // as a short; text that does not parse leaves the earlier count.
                            numberOfFrames = java.lang.Integer.parseInt(el.getStringValue().Trim());
                        }
                        catch (java.lang.NumberFormatException)
                        {
                        }
                        break;
                    case BITS_ALLOCATED_TAG:
                        // Unsigned 16-bit read in the buffer's byte order: bits that form short -1
                        // give 65535.
                        bitsAllocated = v.getShort(0) & 65535;
                        break;
                    case ROWS_TAG:
                        rows = v.getShort(0) & 65535;
                        break;
                    case COLUMNS_TAG:
                        columns = v.getShort(0) & 65535;
                        break;
                    case SAMPLES_PER_PIXEL_TAG:
                        samplesPerPixel = v.getShort(0) & 65535;
                        break;
                    case PIXEL_REPRESENTATION_TAG:
                        pixelRepresentation = v.getShort(0) & 65535;
                        break;
                    case RED_LUT_DESCRIPTOR_TAG:
                        setDescriptor(redLutDescriptor, v);
                        break;
                    case GREEN_LUT_DESCRIPTOR_TAG:
                        setDescriptor(greenLutDescriptor, v);
                        break;
                    case BLUE_LUT_DESCRIPTOR_TAG:
                        setDescriptor(blueLutDescriptor, v);
                        break;
                }
            }

            private static void setDescriptor(int[] descriptor, java.nio.ByteBuffer v)
            {
                // Fills up to three unsigned 16-bit values from byte offsets 0, 2 and 4, stopping
                // before a value would pass the limit; with limit 4 only two are written and the
                // third keeps its earlier value.
                for (int i = 0; i < descriptor.Length && 2 * i + 1 < v.limit(); i++)
                    descriptor[i] = v.getShort(2 * i) & 65535;
            }

            public virtual int getDataLength()
            {
                return dataLength;
            }

            public virtual void setDataLength(int dataLength)
            {
                this.dataLength = dataLength;
            }

			public int getNumberOfFrames()
			{
                return numberOfFrames;
			}

			public int uncompressedSizeBytes()
			{
				// A count of 0, as when no frame-count element was seen, is taken as one frame; 10
				// frames of 524288 bytes give 5242880.
				int frames = this.numberOfFrames > 0 ? this.numberOfFrames : 1;
				// checked makes a product past int range throw OverflowException instead of
				// wrapping.
				return checked((int)((long)frames * this.frameSizeBytes()));
			}

			public int getBitsAllocated()
			{
                return bitsAllocated;
			}

			public int getRows()
			{
                return rows;
			}

			public int getColumns()
			{
                return columns;
			}

			public int getSamplesPerPixel()
			{
                return samplesPerPixel;
			}

			public int getPixelRepresentation()
			{
                return pixelRepresentation;
			}

			public int frameSizeBytes()
			{
				// Multiplying in long before dividing by 8 stops the bit count wrapping first; 16
				// bits, 1 sample and 512 by 512 give 524288 bytes. A result past int range throws
				// OverflowException, and a bit total that is not a multiple of 8 is rounded down.
				return checked((int)((long)this.bitsAllocated * this.samplesPerPixel * this.rows * this.columns / 8));
			}
        }

        /// <summary>
        /// Contract for objects that build attributes and pixel data from elements; pixel-data
        /// creation takes the data length, syntax, frame size in bytes and frame count as separate
        /// arguments.
        /// </summary>
        public interface AttrFactory
        {
            void reset();
            bool nextElement(DataElement el);
            object createAttribute();
            object createPixelData(lornevia.data.dicom.channels.DcmBufferedInputChannel input, int dataLength, string syntax, int frameSizeBytes, int numFrames);
            object createIconPixelData(java.nio.ByteBuffer input, string syntax);
            void complete(DataTransformer cluster);
        }

        public partial class Convert
        {
            /// <summary>
            /// Separator between the values of one multi-valued string element.
            /// </summary>
            private static readonly char[] backslash = new char[1] { '\\' };
            /// <summary>
            /// Converts using the VR already recorded on the element.
            /// </summary>
            public static object toArray(DataElement element)
            {
                return toArray(element, element.getVr());
            }

            private static string toDcmString(java.nio.ByteBuffer buffer, int length)
            {
                if (length == 0)
                    return "";

                // The pad check reads the absolute index length - 1 and the string starts at the
                // backing array's offset, so neither depends on the buffer's position; bytes 'A',
                // 'B', 'C', 0 with length 4 give "ABC".
                if (buffer.get( length - 1) == 0)
                    length--;
                return com.ms.vjsharp.lang.StringImpl.createString(buffer.array(), buffer.arrayOffset(), length);
            }

            private static string[] toDcmStringArray(java.nio.ByteBuffer buffer, int length)
            {
                string s = toDcmString(buffer, length);
                // Zero-length data gives an empty array instead of one empty value.
                return (s.Length == 0) ? new string[0] : Platform.split(s, backslash, false);
            }
        }
        #endregion Inner Classes
    }
}
