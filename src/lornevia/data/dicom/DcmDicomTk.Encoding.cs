/*
 * Reads and writes DICOM data sets over toolkit streams, and keeps the tables this needs: VR
 * codes, transfer syntaxes and a tag dictionary. dcmEncCreateDecoder lets a Parser fill a Root's
 * sorted element list; top-level pixel data is left in the stream and found again by its offset.
 * The dcmEnc cursor calls then walk the elements and sequence items, each item a Node with its own
 * PeerTable handle. An encoder Root gathers elements and pixel chunks and writes them only when it
 * closes, through Output. JoeMedia wraps a destination so the preamble and file meta group go out
 * before the first byte of the data set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace lornevia.data.dicom
{
    /// <summary>
    /// The toolkit's DICOM encoding (PS3.5): data sets read from and written to toolkit streams,
    /// the data dictionary, transfer syntaxes and the media stream of a Part-10 file (PS3.10).
    /// A decoder or encoder handle is a data set; the handles of its sequence items (and of the
    /// records of a directory) are data sets as well, each with a cursor of its own.
    /// </summary>
    public partial class DcmDicomTk
    {
        // The toolkit's VR codes, in the order of their numbers (UN is 25).
        private static readonly string[] vrNames = { "AE", "AS", "AT", "CS", "DA", "DS", "DT", "FD", "FL", "IS", "LO", "LT", "OB", "OF", "OW", "PN", "SH", "SL", "SQ", "SS", "ST", "TM", "UI", "UL", "US", "UN", "UT" };
        /// <summary>
        /// Each constant is the index of its name in vrNames, so vrName(VR_OW) gives "OW" and
        /// vrCode("OW") gives 14, and the two must change together. Codes without a constant here
        /// (AS, DA, DS, DT, IS, LT, PN, ST, TM) are still used by number in isText.
        /// </summary>
        internal const int VR_AE = 0, VR_AT = 2, VR_CS = 3, VR_FD = 7, VR_FL = 8, VR_LO = 10, VR_OB = 12, VR_OF = 13, VR_OW = 14, VR_SH = 16, VR_SL = 17, VR_SQ = 18, VR_SS = 19, VR_UI = 22, VR_UL = 23, VR_US = 24, VR_UN = 25, VR_UT = 26;

        /// <summary>
        /// The group FFFE tags are item, item delimitation and sequence delimitation. As ints they
        /// are negative, so code that orders tags compares them as unsigned.
        /// </summary>
        internal const int TAG_ITEM = unchecked((int)0xFFFEE000);
        internal const int TAG_ITEM_END = unchecked((int)0xFFFEE00D);
        internal const int TAG_SEQ_END = unchecked((int)0xFFFEE0DD);
        /// <summary>
        /// Pixel data is handled apart from other elements. A decoder leaves its value in the
        /// stream at the top level, and at any level when it is encapsulated. An encoder writes the
        /// chunks given to dcmEncWritePixels in its place.
        /// </summary>
        internal const int TAG_PIXEL_DATA = 0x7FE00010;

        /// <summary>
        /// These are Status and ErrorComment of the command group, as the built-in dictionary names
        /// them. Unlike the tags above, they are settable statics and not constants.
        /// </summary>
        public static int TAG_STATUS = 0x00000900;
        public static int TAG_ERROR_COMMENT = 0x00000902;

        /// <summary>
        /// These are the two syntaxes detect can return for a stream without a file meta group.
        /// Explicit VR little endian is also the syntax of the meta group and the fallback for a
        /// null UID.
        /// </summary>
        internal const string TS_IMPLICIT_LE = "1.2.840.10008.1.2";
        internal const string TS_EXPLICIT_LE = "1.2.840.10008.1.2.1";

        /// <summary>The toolkit's VR code of a VR name; UN when the name is none it knows.</summary>
        internal static int vrCode(string name)
        {
            // A name shorter than two characters can't be looked up. Only the first two characters
            // count, so a name such as "OB or OW" gives OB's code.
            if (name == null || name.Length < 2)
            {
                return VR_UN;
            }
            int i = Array.IndexOf(vrNames, name.Substring(0, 2));
            if (i >= 0)
            {
                return i;
            }
            // UC and UR have no toolkit code, so they map to LO and UT, which read as text. Any
            // other unknown name, such as OD or OL, becomes UN.
            switch (name.Substring(0, 2))
            {
                case "UC":
                    return VR_LO;
                case "UR":
                    return VR_UT;
                default:
                    return VR_UN;
            }
        }

        internal static string vrName(int code)
        {
            // Out-of-range codes, including the -1 that dictVR returns for a tag without an entry,
            // come back as UN.
            return code >= 0 && code < vrNames.Length ? vrNames[code] : "UN";
        }

        internal static bool isText(int vr)
        {
            // By code as vrNames orders them, the text VRs are AE, AS, CS, DA, DS, DT, IS, LO, LT,
            // PN, SH, ST, TM, UI and UT. Their values are padded with a space (UI with a NUL) and
            // trimmed on reading, and Node.getInt parses them as decimal.
            switch (vr)
            {
                case 0: case 1: case 3: case 4: case 5: case 6: case 9: case 10: case 11: case 15: case 16: case 20: case 21: case 22: case 26:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Explicit VRs whose length takes four bytes after two reserved ones.</summary>
        private static bool longForm(string vr)
        {
            // The list includes VRs the toolkit has no code for (OD, OL, OV, SV, UV), so their
            // headers still parse with the right length size before vrCode maps them to UN.
            // Output.header uses the same test.
            switch (vr)
            {
                case "OB": case "OD": case "OF": case "OL": case "OV": case "OW": case "SQ": case "SV": case "UC": case "UN": case "UR": case "UT": case "UV":
                    return true;
                default:
                    return false;
            }
        }

        internal static int getInt(byte[] b, int off, bool big)
        {
            // Example: bytes 01 02 03 04 give 0x04030201 little endian and 0x01020304 big endian.
            // Four bytes must exist from off. A top byte of 0x80 or more gives a negative int, so
            // callers that need an unsigned length cast the result to uint.
            return big ? (b[off] << 24) | (b[off + 1] << 16) | (b[off + 2] << 8) | b[off + 3]
                       : b[off] | (b[off + 1] << 8) | (b[off + 2] << 16) | (b[off + 3] << 24);
        }

        internal static int getShort(byte[] b, int off, bool big)
        {
            // The result always lies in 0..65535 because bytes are not sign-extended; SS readers
            // cast it to short to get the sign back.
            return big ? (b[off] << 8) | b[off + 1] : b[off] | (b[off + 1] << 8);
        }

        internal static void putInt(byte[] b, int off, int v, bool big)
        {
            // Byte i carries bits 8i to 8i+7 of v and goes to position i (little endian) or 3-i
            // (big endian). For v = 0x01020304, little endian writes 04 03 02 01.
            for (int i = 0; i < 4; i++)
            {
                b[off + (big ? 3 - i : i)] = (byte)(v >> (8 * i));
            }
        }

        internal static void putShort(byte[] b, int off, int v, bool big)
        {
            // Only the low 16 bits of v are kept, so Output passes tag and tag >> 16 whole and
            // gets the element and the group.
            b[off + (big ? 1 : 0)] = (byte)v;
            b[off + (big ? 0 : 1)] = (byte)(v >> 8);
        }

        // ------------------------------------------------------------------------------------
        // Transfer syntaxes
        // ------------------------------------------------------------------------------------

        internal class Syntax
        {
            internal string uid;
            internal bool big;
            internal bool implicitVR;
            /// <summary>
            /// When native is set, pixel data is one plain value rather than fragments; writePixels
            /// chooses its layout by it.
            /// </summary>
            internal bool native;
            /// <summary>
            /// When deflated is set, the data set after the file meta group is raw deflate data.
            /// The constructor never sets it, so it is set afterwards, as the static constructor
            /// does.
            /// </summary>
            internal bool deflated;

            internal Syntax(string uid, bool little, bool @implicit, bool native)
            {
                this.uid = uid;
                // The constructor takes little endian and stores its opposite, so big is true only
                // for a big-endian syntax.
                this.big = !little;
                this.implicitVR = @implicit;
                this.native = native;
            }
        }

        /// <summary>
        /// The table is shared across threads; every read and write of it holds its lock.
        /// </summary>
        private static readonly Dictionary<string, Syntax> syntaxes = new Dictionary<string, Syntax>();

        static DcmDicomTk()
        {
            // The syntaxes are defined before anything reads them. By their flags they are
            // implicit and explicit VR little endian, explicit VR big endian and a deflated
            // explicit little-endian one, all with native pixels.
            encDefineTS(TS_IMPLICIT_LE, true, true, true);
            encDefineTS(TS_EXPLICIT_LE, true, false, true);
            encDefineTS("1.2.840.10008.1.2.2", false, false, true);
            encDefineTS("1.2.840.10008.1.2.1.99", true, false, true);
            syntaxes["1.2.840.10008.1.2.1.99"].deflated = true;
            dictionaryBuiltIns();
        }

        /// <summary>Makes a transfer syntax known: its byte order, VR form and pixel encoding.</summary>
        public static void encDefineTS(string uid, bool littleEndian, bool @implicit, bool nativePixels)
        {
            lock (syntaxes)
            {
                // Redefining a UID replaces its entry. Syntax objects already held by roots keep
                // their old flags.
                syntaxes[uid] = new Syntax(uid, littleEndian, @implicit, nativePixels);
            }
        }

        /// <summary>A syntax not defined is explicit VR little endian with encapsulated pixels.</summary>
        internal static Syntax syntax(string uid)
        {
            // UI values are padded to even length with a NUL and may carry spaces, so the UID is
            // trimmed before lookup. A null UID means explicit VR little endian.
            uid = uid == null ? TS_EXPLICIT_LE : uid.Trim().TrimEnd('\0');
            lock (syntaxes)
            {
                Syntax s;
                if (!syntaxes.TryGetValue(uid, out s))
                {
                    // An unknown UID gets a new object on each call, never stored, with
                    // encapsulated pixels. writePixels therefore writes fragments for it.
                    s = new Syntax(uid, true, false, false);
                }
                return s;
            }
        }

        // ------------------------------------------------------------------------------------
        // Data dictionary
        // ------------------------------------------------------------------------------------

        private class DictEntry
        {
            internal string name;
            internal string vr;
            /// <summary>
            /// vm is the largest multiplicity allowed; int.MaxValue stands for no bound.
            /// </summary>
            internal int vm;
        }

        /// <summary>
        /// Built-in and added entries, keyed by tag. They are looked up before the infospace, so an
        /// entry here wins over its definition.
        /// </summary>
        private static readonly Dictionary<int, DictEntry> dictionary = new Dictionary<int, DictEntry>();
        private static readonly object dictionaryUpdate = new object();

        private static void dictionaryBuiltIns()
        {
            // Each string is "tag VR name", the tag in eight hex digits: "00280010 US Rows"
            // becomes entry 0x00280010 with VR US, name Rows and multiplicity 1.
            string[] entries = {
                // command elements (PS3.7 E.1)
                "00000000 UL CommandGroupLength", "00000002 UI AffectedSOPClassUID", "00000003 UI RequestedSOPClassUID",
                "00000100 US CommandField", "00000110 US MessageID", "00000120 US MessageIDBeingRespondedTo",
                "00000600 AE MoveDestination", "00000700 US Priority", "00000800 US CommandDataSetType",
                "00000900 US Status", "00000901 AT OffendingElement", "00000902 LO ErrorComment", "00000903 US ErrorID",
                "00001000 UI AffectedSOPInstanceUID", "00001001 UI RequestedSOPInstanceUID", "00001002 US EventTypeID",
                "00001005 AT AttributeIdentifierList", "00001008 US ActionTypeID", "00001020 US NumberOfRemainingSuboperations",
                "00001021 US NumberOfCompletedSuboperations", "00001022 US NumberOfFailedSuboperations",
                "00001023 US NumberOfWarningSuboperations", "00001030 AE MoveOriginatorApplicationEntityTitle",
                "00001031 US MoveOriginatorMessageID",
                // file meta information (PS3.10 7.1)
                "00020000 UL FileMetaInformationGroupLength", "00020001 OB FileMetaInformationVersion",
                "00020002 UI MediaStorageSOPClassUID", "00020003 UI MediaStorageSOPInstanceUID", "00020010 UI TransferSyntaxUID",
                "00020012 UI ImplementationClassUID", "00020013 SH ImplementationVersionName",
                "00020016 AE SourceApplicationEntityTitle", "00020100 UI PrivateInformationCreatorUID", "00020102 OB PrivateInformation",
                // directory (PS3.3 F.3)
                "00041130 CS FileSetID", "00041141 CS FileSetDescriptorFileID", "00041142 CS SpecificCharacterSetOfFileSetDescriptorFile",
                "00041200 UL OffsetOfTheFirstDirectoryRecordOfTheRootDirectoryEntity",
                "00041202 UL OffsetOfTheLastDirectoryRecordOfTheRootDirectoryEntity", "00041212 US FileSetConsistencyFlag",
                "00041220 SQ DirectoryRecordSequence", "00041400 UL OffsetOfTheNextDirectoryRecord", "00041410 US RecordInUseFlag",
                "00041420 UL OffsetOfReferencedLowerLevelDirectoryEntity", "00041430 CS DirectoryRecordType",
                "00041432 UI PrivateRecordUID", "00041500 CS ReferencedFileID", "00041510 UI ReferencedSOPClassUIDInFile",
                "00041511 UI ReferencedSOPInstanceUIDInFile", "00041512 UI ReferencedTransferSyntaxUIDInFile",
                "00041600 UL NumberOfReferences",
                // what the toolkit itself reads in a data set
                "00080005 CS SpecificCharacterSet", "00280002 US SamplesPerPixel", "00280008 IS NumberOfFrames",
                "00280010 US Rows", "00280011 US Columns", "00280100 US BitsAllocated", "00280103 US PixelRepresentation",
                "7FE00010 OW PixelData",
            };
            foreach (string e in entries)
            {
                // Fields are split on single spaces, so names can't contain one. A repeated tag
                // keeps the last entry.
                string[] f = e.Split(' ');
                DictEntry d = new DictEntry();
                d.vr = f[1];
                d.name = f[2];
                d.vm = 1;
                dictionary[Convert.ToInt32(f[0], 16)] = d;
            }
            // Three entries allow more than one value: the two AT lists with no bound, and
            // ReferencedFileID with up to 8 components.
            dictionary[0x00001005].vm = int.MaxValue;
            dictionary[0x00000901].vm = int.MaxValue;
            dictionary[0x00041500].vm = 8;
        }

        /// <summary>
        /// An entry the toolkit has, or else the infospace's definition of the tag (the data model
        /// is the rest of the dictionary: whatever it defines, the toolkit reads).
        /// </summary>
        private static DictEntry dictEntry(int tag)
        {
            // Only the table lookup holds the lock. The fallbacks below build a new entry on each
            // call and store nothing.
            lock (dictionary)
            {
                DictEntry d;
                if (dictionary.TryGetValue(tag, out d))
                {
                    return d;
                }
            }
            // Element 0000 of any group is its group length and is always UL, even for a group
            // neither table knows.
            if ((tag & 0xFFFF) == 0)
            {
                DictEntry g = new DictEntry();
                g.vr = "UL";
                g.name = "GroupLength";
                g.vm = 1;
                return g;
            }
            // A failing infospace lookup, and an attribute with no VR, both count as no entry.
            try
            {
                var ad = lornevia.core.ContextBroker.infospace().getAttributeDefinition(tag);
                if (ad != null && ad.getValueRepresentation() != ValueRepresentation.None)
                {
                    DictEntry d = new DictEntry();
                    d.vr = ad.getValueRepresentation().ToString();
                    d.name = ad.getName();
                    d.vm = ad.getMaxOccurs();
                    return d;
                }
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>The multiplicity of a tag, -1 when the dictionary has no entry for it.</summary>
        public static int dcmDictEntryVM(int tag)
        {
            DictEntry d = dictEntry(tag);
            return d == null ? -1 : d.vm;
        }

        public static string dcmDictEntryName(int tag)
        {
            DictEntry d = dictEntry(tag);
            return d == null ? null : d.name;
        }

        public static string dcmDictEntryVR(int tag)
        {
            DictEntry d = dictEntry(tag);
            return d == null ? null : d.vr;
        }

        public static void dcmDictAddEntry(int tag, string name, string vr, int maxOccurs)
        {
            // The entry is added or replaced, including a built-in one, and from then on wins over
            // the infospace definition.
            DictEntry d = new DictEntry();
            d.name = name;
            d.vr = vr;
            d.vm = maxOccurs;
            lock (dictionary)
            {
                dictionary[tag] = d;
            }
        }

        public static void dcmDictEndUpdate()
        {
            System.Threading.Monitor.Exit(dictionaryUpdate);
        }

        private static int dictVR(int tag)
        {
            // This is how implicit-VR elements and elements written as UN get their VR. The result
            // is -1 with no entry, which readDataSet turns into UN, or into a sequence when items
            // follow.
            DictEntry d = dictEntry(tag);
            return d == null ? -1 : vrCode(d.vr);
        }

        // ------------------------------------------------------------------------------------
        // Data sets
        // ------------------------------------------------------------------------------------

        internal class Elem
        {
            internal int tag;
            internal int vr;
            internal byte[] value;
            /// <summary>
            /// items is set only for a sequence. writeElem writes an element that has items as a
            /// sequence, whatever its vr says.
            /// </summary>
            internal List<Node> items;
            /// <summary>
            /// nextItem is the index dcmEncGetNextItem hands out next; land puts it back to 0.
            /// </summary>
            internal int nextItem;
            // where the value lies in the stream read, for values left there (pixel data)
            internal long offset = -1;
            /// <summary>
            /// length is as read from the header, -1 when undefined; for a value left in the stream
            /// it is the byte count at offset.
            /// </summary>
            internal long length;
            /// <summary>
            /// When inStream is set, value is null and the bytes must be read from the root's
            /// source at offset.
            /// </summary>
            internal bool inStream;

            internal Elem(int tag, int vr)
            {
                this.tag = tag;
                this.vr = vr;
            }
        }

        /// <summary>A data set or item, with its cursor.</summary>
        internal class Node
        {
            /// <summary>
            /// The node's handle in PeerTable is what the API returns. The constructor registers it
            /// and forget drops it.
            /// </summary>
            internal readonly long peer;
            /// <summary>
            /// Elements stay sorted by tag compared as unsigned, with one element per tag; index,
            /// put and readDataSet all keep this order.
            /// </summary>
            internal readonly List<Elem> elems = new List<Elem>();
            /// <summary>
            /// -1 means before the first element. dcmEncMoveNext can move the cursor to Count,
            /// which is past the last element.
            /// </summary>
            internal int cursor = -1;
            internal Root root;
            // where the item starts in the stream read (directory record offsets)
            internal long offset = -1;
            internal Node next;
            internal Node lower;

            internal Node(Root root)
            {
                // A Root passes null and becomes its own root. An item shares the root of its
                // decoder or encoder, and so the syntax its values use.
                this.root = root ?? (Root)this;
                this.peer = PeerTable.add(this);
            }

            internal int index(int tag)
            {
                // A binary search that compares tags as unsigned, so group FFFE and groups from
                // 8000 up sort after pixel data. A missing tag gives the complement of its
                // insertion point, which is always negative. Example: with tags 00080005 and
                // 00280010, a search for 00100010 ends with lo at 1 and returns -2, and ~(-2) = 1
                // is where put inserts it.
                uint t = (uint)tag;
                int lo = 0, hi = this.elems.Count - 1;
                while (lo <= hi)
                {
                    int mid = (lo + hi) >> 1;
                    uint m = (uint)this.elems[mid].tag;
                    if (m == t)
                    {
                        return mid;
                    }
                    if (m < t)
                    {
                        lo = mid + 1;
                    }
                    else
                    {
                        hi = mid - 1;
                    }
                }
                return ~lo;
            }

            internal Elem find(int tag)
            {
                int i = this.index(tag);
                return i >= 0 ? this.elems[i] : null;
            }

            /// <summary>The element of the tag, new in its place or in place of the old one.</summary>
            internal Elem put(int tag, int vr)
            {
                // The new element has neither value nor items; callers set one of them afterwards.
                Elem e = new Elem(tag, vr);
                int i = this.index(tag);
                if (i >= 0)
                {
                    this.elems[i] = e;
                }
                else
                {
                    this.elems.Insert(~i, e);
                }
                return e;
            }

            internal Elem current()
            {
                // null both before the first element and after the last.
                return this.cursor >= 0 && this.cursor < this.elems.Count ? this.elems[this.cursor] : null;
            }

            /// <summary>Lets go of the handles of this node and of all below it.</summary>
            internal void forget()
            {
                // Items reached through sequences are dropped recursively. Only PeerTable entries
                // go; the element lists are left as they are.
                PeerTable.remove(this.peer);
                foreach (Elem e in this.elems)
                {
                    if (e.items != null)
                    {
                        foreach (Node n in e.items)
                        {
                            n.forget();
                        }
                    }
                }
            }

            internal string getString(int tag)
            {
                Elem e = this.find(tag);
                if (e == null || e.value == null)
                {
                    return null;
                }
                // The value is decoded with the platform default encoding, with trailing spaces
                // and NULs removed. detect reads TransferSyntaxUID this way.
                return System.Text.Encoding.Default.GetString(e.value).TrimEnd(' ', '\0');
            }

            internal int getInt(int tag, int dflt)
            {
                Elem e = this.find(tag);
                if (e == null || e.value == null)
                {
                    return dflt;
                }
                if (isText(e.vr))
                {
                    int v;
                    // A text number takes the first of its backslash-separated values: "512\1 "
                    // gives 512. A decimal such as "2.5" fails to parse and gives dflt.
                    return int.TryParse(System.Text.Encoding.ASCII.GetString(e.value).Trim(' ', '\0').Split('\\')[0], out v) ? v : dflt;
                }
                // UL and SL with four bytes are read as 32 bits. Any other value of two bytes or
                // more is read as its first 16 bits, unsigned, so an SS of -1 comes back as 65535.
                if (e.value.Length >= 4 && (e.vr == VR_UL || e.vr == VR_SL))
                {
                    return DcmDicomTk.getInt(e.value, 0, this.root.syntax.big);
                }
                if (e.value.Length >= 2)
                {
                    return getShort(e.value, 0, this.root.syntax.big);
                }
                return dflt;
            }

            internal void setString(int tag, int vr, string value)
            {
                // Values are encoded in the root's syntax, so binary values follow its byte order.
                this.put(tag, vr).value = toBytes(value, vr, this.root.syntax);
            }

            internal void setInt(int tag, int vr, int value)
            {
                this.put(tag, vr).value = toBytes(new int[] { value }, vr, this.root.syntax);
            }
        }

        /// <summary>A decoder's or encoder's data set: its syntax and the stream it reads or writes.</summary>
        internal class Root : Node
        {
            internal Syntax syntax;
            /// <summary>
            /// The stream a decoder reads, held with a reference. After inflation it is the
            /// in-memory copy.
            /// </summary>
            internal JoeStream source;
            /// <summary>
            /// An encoder's destination; null after it has been written, or when the encoder was
            /// made without one.
            /// </summary>
            internal JoeStream sink;
            internal bool encoder;
            // read from an inflated copy: nothing in it can be read from the stream given
            internal bool inflated;
            /// <summary>
            /// The chunks from dcmEncWritePixels, in call order; null until the first call.
            /// </summary>
            internal List<byte[]> pixels;

            internal Root(Syntax syntax) : base(null)
            {
                this.syntax = syntax;
            }

            /// <summary>An encoder writes its data set (once) and lets go of its stream.</summary>
            internal void close()
            {
                if (this.encoder && this.sink != null)
                {
                    // sink is cleared before writing, so a second close writes nothing. It is
                    // released in finally even if writing fails.
                    JoeStream s = this.sink;
                    this.sink = null;
                    try
                    {
                        writeDataSet(this, s);
                        s.endOfData();
                    }
                    finally
                    {
                        s.release();
                    }
                }
                if (this.source != null)
                {
                    this.source.release();
                    this.source = null;
                }
                // The handles of the root and of all its items go last; after that they are no
                // longer in PeerTable.
                this.forget();
            }
        }

        // ------------------------------------------------------------------------------------
        // Reading
        // ------------------------------------------------------------------------------------

        /// <summary>Reads elements from a stream, buffered, knowing where each lies.</summary>
        internal class Parser
        {
            private readonly JoeStream s;
            /// <summary>
            /// A 64 KiB window on the stream: bufStart is the stream offset of buf[0], and the
            /// bytes from bufPos to bufLen are still unread.
            /// </summary>
            private readonly byte[] buf = new byte[0x10000];
            private int bufPos;
            private int bufLen;
            private long bufStart;
            /// <summary>
            /// Byte order and VR form of the elements read. The caller sets them before reading,
            /// and detect sets them for the meta group.
            /// </summary>
            internal bool big;
            internal bool implicitVR;

            internal Parser(JoeStream s)
            {
                this.s = s;
                // Reading starts where the stream stands when the parser is made.
                this.bufStart = s.position;
            }

            internal long pos
            {
                // The logical position. The stream's own position runs ahead of it after
                // buffering, which is why sync moves the stream back here.
                get { return this.bufStart + this.bufPos; }
            }

            internal bool ensure(int n)
            {
                // Makes n bytes, at most 65536, available at bufPos. Unread bytes move to the
                // front, and the stream is positioned at their end because other code may have
                // moved it. The stream is then read until n bytes are there. The result is false
                // only when the stream ends first, with what was read still buffered.
                if (this.bufLen - this.bufPos >= n)
                {
                    return true;
                }
                Array.Copy(this.buf, this.bufPos, this.buf, 0, this.bufLen - this.bufPos);
                this.bufStart += this.bufPos;
                this.bufLen -= this.bufPos;
                this.bufPos = 0;
                this.s.position = this.bufStart + this.bufLen;
                while (this.bufLen < n)
                {
                    int k = this.s.read(this.buf, this.bufLen, this.buf.Length - this.bufLen);
                    if (k <= 0)
                    {
                        return false;
                    }
                    this.bufLen += k;
                }
                return true;
            }

            internal void seek(long to)
            {
                // A target inside the window only moves bufPos. Outside it, the window is emptied
                // and the next ensure reads from the target.
                if (to >= this.bufStart && to <= this.bufStart + this.bufLen)
                {
                    this.bufPos = (int)(to - this.bufStart);
                }
                else
                {
                    this.bufStart = to;
                    this.bufPos = this.bufLen = 0;
                }
            }

            /// <summary>Leaves the stream where the reading stands.</summary>
            internal void sync()
            {
                this.s.position = this.pos;
            }

            internal int u16()
            {
                if (!this.ensure(2))
                {
                    // Running out of stream throws EOFException; dcmEncCreateDecoder logs it and
                    // keeps the data set read so far.
                    throw new java.io.EOFException();
                }
                int v = getShort(this.buf, this.bufPos, this.big);
                this.bufPos += 2;
                return v;
            }

            internal int u32()
            {
                if (!this.ensure(4))
                {
                    throw new java.io.EOFException();
                }
                int v = getInt(this.buf, this.bufPos, this.big);
                this.bufPos += 4;
                return v;
            }

            /// <summary>The tag that comes next, without reading it.</summary>
            internal int peekTag()
            {
                // Returns 0 when fewer than four bytes remain, which is never the item tag the
                // callers test for.
                return this.ensure(4) ? (getShort(this.buf, this.bufPos, this.big) << 16) | getShort(this.buf, this.bufPos + 2, this.big) : 0;
            }

            internal string chars(int n)
            {
                if (!this.ensure(n))
                {
                    throw new java.io.EOFException();
                }
                // The two VR characters of an explicit header are decoded as ASCII.
                string v = System.Text.Encoding.ASCII.GetString(this.buf, this.bufPos, n);
                this.bufPos += n;
                return v;
            }

            internal byte[] bytes(long n)
            {
                // The whole length is checked against the stream first, so a damaged length fails
                // before a large array is allocated. Values longer than the window are copied in
                // window-sized runs, refilling with ensure(1).
                if (this.pos + n > this.s.length)
                {
                    throw new java.io.EOFException();
                }
                byte[] v = new byte[n];
                int done = 0;
                while (done < n)
                {
                    if (this.bufPos == this.bufLen && !this.ensure(1))
                    {
                        throw new java.io.EOFException();
                    }
                    int k = (int)Math.Min(n - done, this.bufLen - this.bufPos);
                    Array.Copy(this.buf, this.bufPos, v, done, k);
                    this.bufPos += k;
                    done += k;
                }
                return v;
            }

            /// <summary>
            /// Reads elements into the node until end (when it is not negative), an item's end or
            /// the end of the stream; pixel data of the top level stays in the stream.
            /// </summary>
            internal void readDataSet(Node node, long end, bool top)
            {
                this.readDataSet(node, end, top, false);
            }

            internal void readDataSet(Node node, long end, bool top, bool metaOnly)
            {
                while (end < 0 || this.pos < end)
                {
                    // With metaOnly, reading stops at the first element outside group 0002. The
                    // group is peeked as little endian, the order of the meta group.
                    if (!this.ensure(8) || (metaOnly && getShort(this.buf, this.bufPos, false) != 0x0002))
                    {
                        break;
                    }
                    int group = this.u16();
                    int tag = (group << 16) | this.u16();
                    // An item or sequence delimiter ends this data set; its four length bytes are
                    // consumed so the caller resumes after it.
                    if (tag == TAG_ITEM_END || tag == TAG_SEQ_END)
                    {
                        this.u32();
                        break;
                    }
                    int vr;
                    long len;
                    bool unknown = this.implicitVR;
                    // Implicit syntax and group FFFE have no VR field: the tag is followed by a
                    // 4-byte length, and the VR comes from the dictionary.
                    if (this.implicitVR || group == 0xFFFE)
                    {
                        vr = dictVR(tag);
                        len = (uint)this.u32();
                    }
                    else
                    {
                        string name = this.chars(2);
                        // A long-form VR has two reserved bytes and then a 4-byte length. A short
                        // form has a 2-byte length of at most 65535.
                        if (longForm(name))
                        {
                            this.u16();
                            len = (uint)this.u32();
                        }
                        else
                        {
                            len = this.u16();
                        }
                        vr = vrCode(name);
                        if (vr == VR_UN)
                        {
                            // an element written as unknown is read as the dictionary has it
                            // (its value, or its items, in implicit VR little endian)
                            unknown = true;
                            vr = dictVR(tag);
                        }
                    }
                    // 0xFFFFFFFF is undefined length and is kept as -1 from here on. The uint
                    // casts above keep any other large length positive.
                    if (len == 0xFFFFFFFFL)
                    {
                        len = -1;
                    }
                    Elem e = new Elem(tag, vr < 0 ? VR_UN : vr);
                    // offset is where the value starts, just after the header.
                    e.offset = this.pos;
                    e.length = len;
                    // Pixel data stays in the stream at the top level, and at any level when
                    // encapsulated. A defined length is passed over by seeking, and fragments by
                    // walking their headers.
                    if (tag == TAG_PIXEL_DATA && (top || len < 0))
                    {
                        e.inStream = true;
                        if (len < 0)
                        {
                            this.skipFragments();
                        }
                        else
                        {
                            this.seek(this.pos + len);
                        }
                    }
                    else if (vr == VR_SQ || len < 0 || (vr < 0 && len >= 8 && this.peekTag() == TAG_ITEM && group != 0xFFFE))
                    {
                        // A sequence is read when the VR says SQ, when the length is undefined, or
                        // when a tag unknown to the dictionary has at least eight bytes that begin
                        // with an item tag. Items of an element written as UN, or read in implicit
                        // syntax, are parsed as implicit VR, and the parser's mode is put back
                        // afterwards.
                        e.vr = VR_SQ;
                        e.items = new List<Node>();
                        bool was = this.implicitVR;
                        if (unknown)
                        {
                            this.implicitVR = true;
                        }
                        this.readItems(node.root, e, len);
                        this.implicitVR = was;
                    }
                    else
                    {
                        // Any other value is read into memory, whatever its size.
                        e.value = this.bytes(len);
                    }
                    // A repeated tag replaces the earlier element, so the list stays sorted with
                    // one element per tag.
                    int i = node.index(tag);
                    if (i >= 0)
                    {
                        node.elems[i] = e;
                    }
                    else
                    {
                        node.elems.Insert(~i, e);
                    }
                }
            }

            internal void readItems(Root root, Elem e, long len)
            {
                // Items are read until len bytes are used, a sequence delimiter comes, or the
                // stream ends; len -1 means undefined. Example: len 40 at pos 200 gives end 240.
                // An item at 200 with length 24 has its header up to 208 and its elements up to
                // 232.
                long end = len < 0 ? -1 : this.pos + len;
                while (end < 0 || this.pos < end)
                {
                    if (!this.ensure(8))
                    {
                        break;
                    }
                    // start is the position of the item tag and becomes the item's offset, which
                    // directory record offsets refer to.
                    long start = this.pos;
                    int tag = (this.u16() << 16) | this.u16();
                    long itemLen = (uint)this.u32();
                    if (tag == TAG_SEQ_END)
                    {
                        break;
                    }
                    if (tag != TAG_ITEM)
                    {
                        // Anything other than an item or a sequence delimiter inside a sequence
                        // stops decoding, with the tag in hex and its byte position.
                        throw new java.lang.IllegalStateException("Invalid sequence item (" + tag.ToString("X8") + ") at " + start);
                    }
                    Node item = new Node(root);
                    item.offset = start;
                    this.readDataSet(item, itemLen == 0xFFFFFFFFL ? -1 : this.pos + itemLen, false);
                    e.items.Add(item);
                }
            }

            private void skipFragments()
            {
                // Each fragment header is followed by a seek over its length, without reading the
                // data, until the sequence delimiter. It ends quietly when fewer than eight bytes
                // remain.
                while (this.ensure(8))
                {
                    int tag = (this.u16() << 16) | this.u16();
                    long len = (uint)this.u32();
                    if (tag == TAG_SEQ_END)
                    {
                        return;
                    }
                    this.seek(this.pos + len);
                }
            }

            /// <summary>
            /// The syntax of a data set that came without one: a Part-10 file's own, or explicit or
            /// implicit VR little endian as its first element shows.
            /// </summary>
            internal Syntax detect()
            {
                long start = this.pos;
                // A Part-10 file has a 128-byte preamble followed by "DICM". Its meta group is
                // read into a throwaway root, which gives the TransferSyntaxUID. The parser is
                // left after the meta group, at the data set.
                if (this.ensure(132) && System.Text.Encoding.ASCII.GetString(this.buf, this.bufPos + 128, 4) == "DICM")
                {
                    this.seek(start + 132);
                    Root meta = new Root(syntax(TS_EXPLICIT_LE));
                    this.big = false;
                    this.implicitVR = false;
                    this.readMeta(meta);
                    string ts = meta.getString(0x00020010);
                    // forget drops the temporary root's handle. If the file names no transfer
                    // syntax, syntax(null) gives explicit VR little endian.
                    meta.forget();
                    return syntax(ts);
                }
                // Without a preamble, the first element decides. In explicit VR its bytes 4 and 5
                // are the two capital letters of the VR; in implicit VR they are the low bytes of
                // the length. Reading then starts at that first element.
                this.seek(start);
                if (this.ensure(6))
                {
                    char a = (char)this.buf[this.bufPos + 4], b = (char)this.buf[this.bufPos + 5];
                    if (a >= 'A' && a <= 'Z' && b >= 'A' && b <= 'Z')
                    {
                        return syntax(TS_EXPLICIT_LE);
                    }
                }
                return syntax(TS_IMPLICIT_LE);
            }

            /// <summary>Reads the file meta group (explicit VR little endian) that follows "DICM".</summary>
            internal void readMeta(Node meta)
            {
                this.readDataSet(meta, -1, false, true);
            }
        }

        // ------------------------------------------------------------------------------------
        // Values
        // ------------------------------------------------------------------------------------

        /// <summary>
        /// An element's value as the toolkit gives it: text as its bytes (without padding), numbers
        /// as arrays, anything else as its bytes.
        /// </summary>
        internal static object valueOf(Elem e, bool big)
        {
            // Numeric arrays follow the given byte order. A trailing partial value, such as the
            // third byte of a US value, is dropped by the integer division.
            if (e.value == null)
            {
                return null;
            }
            byte[] v = e.value;
            switch (e.vr)
            {
                case VR_US:
                    {
                        // Example: US bytes 00 02 00 01 little endian give [512, 256].
                        int[] a = new int[v.Length / 2];
                        for (int i = 0; i < a.Length; i++)
                        {
                            a[i] = getShort(v, 2 * i, big);
                        }
                        return a;
                    }
                case VR_SS:
                    {
                        short[] a = new short[v.Length / 2];
                        for (int i = 0; i < a.Length; i++)
                        {
                            a[i] = (short)getShort(v, 2 * i, big);
                        }
                        return a;
                    }
                case VR_UL:
                case VR_SL:
                    {
                        int[] a = new int[v.Length / 4];
                        for (int i = 0; i < a.Length; i++)
                        {
                            a[i] = getInt(v, 4 * i, big);
                        }
                        return a;
                    }
                case VR_AT:
                    {
                        int[] a = new int[v.Length / 4];
                        for (int i = 0; i < a.Length; i++)
                        {
                            // Each AT value is two 16-bit halves, group then element, joined into
                            // one tag.
                            a[i] = (getShort(v, 4 * i, big) << 16) | getShort(v, 4 * i + 2, big);
                        }
                        return a;
                    }
                case VR_FL:
                    {
                        float[] a = new float[v.Length / 4];
                        for (int i = 0; i < a.Length; i++)
                        {
                            // BitConverter uses the machine's byte order both ways, so the int
                            // read here turns back into the same float bits.
                            a[i] = BitConverter.ToSingle(BitConverter.GetBytes(getInt(v, 4 * i, big)), 0);
                        }
                        return a;
                    }
                case VR_FD:
                    {
                        double[] a = new double[v.Length / 8];
                        for (int i = 0; i < a.Length; i++)
                        {
                            // Little endian keeps the high word in the second four bytes, big
                            // endian in the first.
                            long hi = (uint)getInt(v, 8 * i + (big ? 0 : 4), big), lo = (uint)getInt(v, 8 * i + (big ? 4 : 0), big);
                            a[i] = BitConverter.Int64BitsToDouble((hi << 32) | lo);
                        }
                        return a;
                    }
            }
            // Other VRs, text included, come back as sbyte[]: text without trailing spaces and
            // NULs, and OB, OW, UN and the rest as they are.
            int n = v.Length;
            if (isText(e.vr))
            {
                while (n > 0 && (v[n - 1] == ' ' || v[n - 1] == 0))
                {
                    n--;
                }
            }
            sbyte[] s = new sbyte[n];
            Buffer.BlockCopy(v, 0, s, 0, n);
            return s;
        }

        private static double number(object o)
        {
            // Java numbers, strings in invariant format, and anything Convert can turn into a
            // double are accepted; other input throws.
            if (o is java.lang.Number)
            {
                return ((java.lang.Number)o).doubleValue();
            }
            if (o is string)
            {
                return double.Parse(((string)o).Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }
            return Convert.ToDouble(o, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string text(object o)
        {
            if (o is double || o is float || o is java.lang.Double || o is java.lang.Float)
            {
                // Floating values use the round-trip form, so 0.1 stays "0.1" and no digits are
                // lost. Everything else uses ToString.
                return number(o).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            }
            return o.ToString();
        }

        /// <summary>A bulk's bytes (a mapping, or a stream read to its end).</summary>
        private static byte[] bulkBytes(object bulk)
        {
            if (bulk is lornevia.data.BulkMapping)
            {
                lornevia.data.BulkMapping m = (lornevia.data.BulkMapping)bulk;
                // The address is valid only between obtainAddress and releaseAddress, so the copy
                // is made between them.
                long address = m.obtainAddress();
                try
                {
                    byte[] data = new byte[m.getLength()];
                    Marshal.Copy(new IntPtr(address), data, 0, data.Length);
                    return data;
                }
                finally
                {
                    m.releaseAddress();
                }
            }
            // Any other bulk is read as a stream through a 64 KiB unmanaged buffer, copied out
            // after each read, until read returns 0 or less.
            lornevia.data.BulkStream s = bulk is lornevia.data.BulkStreaming ? ((lornevia.data.BulkStreaming)bulk).getStream() : (lornevia.data.BulkStream)bulk;
            MemoryStream all = new MemoryStream();
            IntPtr chunk = Marshal.AllocHGlobal(0x10000);
            try
            {
                byte[] b = new byte[0x10000];
                for (int n; (n = s.read(chunk.ToInt64(), b.Length)) > 0; )
                {
                    Marshal.Copy(chunk, b, 0, n);
                    all.Write(b, 0, n);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(chunk);
            }
            return all.ToArray();
        }

        /// <summary>A value as the bytes of an element of the VR, padded to even length.</summary>
        internal static byte[] toBytes(object value, int vr, Syntax syntax)
        {
            bool big = syntax.big;
            byte[] b;
            // The cases are tried in order. Null gives no bytes, bulk data and byte arrays are
            // copied as they are, text VRs (and OB, UN) get the value as text, and other VRs get
            // binary numbers.
            if (value == null)
            {
                b = new byte[0];
            }
            else if (value is lornevia.data.BulkMapping || value is lornevia.data.BulkStreaming || value is lornevia.data.BulkStream)
            {
                b = bulkBytes(value);
            }
            else if (value is byte[] || value is sbyte[])
            {
                b = new byte[((Array)value).Length];
                Buffer.BlockCopy((Array)value, 0, b, 0, b.Length);
            }
            else if (isText(vr) || vr == VR_OB || vr == VR_UN)
            {
                string s;
                if (value is Array)
                {
                    // Array values are joined with backslashes: [1.5, 2] for DS gives "1.5\2".
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    foreach (object o in (Array)value)
                    {
                        sb.Append(sb.Length > 0 ? "\\" : "").Append(text(o));
                    }
                    s = sb.ToString();
                }
                else
                {
                    s = text(value);
                }
                // Text uses the platform default encoding, the same one getString decodes with.
                b = System.Text.Encoding.Default.GetBytes(s);
            }
            else
            {
                object[] values;
                if (value is string)
                {
                    // A string for a binary VR is split on backslashes, with empty parts dropped,
                    // so "512\256" for US gives two values.
                    values = ((string)value).Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                }
                else if (value is Array)
                {
                    values = new object[((Array)value).Length];
                    Array.Copy((Array)value, values, values.Length);
                }
                else
                {
                    values = new object[] { value };
                }
                // Bytes per value: 8 for FD; 4 for UL, SL, AT, FL and OF; 2 for all others, such
                // as US, SS and OW. Example: [512, 256] as US little endian gives 00 02 00 01.
                int size = vr == VR_FD ? 8 : (vr == VR_UL || vr == VR_SL || vr == VR_AT || vr == VR_FL || vr == VR_OF) ? 4 : 2;
                b = new byte[values.Length * size];
                for (int i = 0; i < values.Length; i++)
                {
                    double d = number(values[i]);
                    switch (vr)
                    {
                        case VR_FD:
                            {
                                long bits = BitConverter.DoubleToInt64Bits(d);
                                putInt(b, 8 * i + (big ? 0 : 4), (int)(bits >> 32), big);
                                putInt(b, 8 * i + (big ? 4 : 0), (int)bits, big);
                                break;
                            }
                        case VR_FL:
                        case VR_OF:
                            putInt(b, 4 * i, BitConverter.ToInt32(BitConverter.GetBytes((float)d), 0), big);
                            break;
                        case VR_AT:
                            {
                                // The cast goes through long so that tags above int.MaxValue, such
                                // as those in group FFFE, keep their bits. The tag is then written
                                // as its group and element halves.
                                int t = (int)(long)d;
                                putShort(b, 4 * i, t >> 16, big);
                                putShort(b, 4 * i + 2, t, big);
                                break;
                            }
                        default:
                            if (size == 4)
                            {
                                // Casting through long keeps the low 32 bits, so 4294967295 for UL
                                // becomes all ones.
                                putInt(b, 4 * i, (int)(long)d, big);
                            }
                            else
                            {
                                putShort(b, 2 * i, (int)(long)d, big);
                            }
                            break;
                    }
                }
            }
            // Values must have even length: text is padded with a space, and UI and binary data
            // with a NUL. Example: the UID "1.2.3" has 5 bytes and becomes 6 with a trailing NUL.
            if ((b.Length & 1) != 0)
            {
                byte[] even = new byte[b.Length + 1];
                Array.Copy(b, even, b.Length);
                even[b.Length] = (byte)(isText(vr) && vr != VR_UI ? ' ' : 0);
                b = even;
            }
            return b;
        }

        // ------------------------------------------------------------------------------------
        // Writing
        // ------------------------------------------------------------------------------------

        /// <summary>Writes to a toolkit stream through a buffer, counting what it wrote.</summary>
        internal class Output
        {
            private readonly JoeStream s;
            /// <summary>
            /// With mem set, every write goes straight to memory; buf is never filled, so flush
            /// does nothing.
            /// </summary>
            private readonly MemoryStream mem;
            private readonly byte[] buf = new byte[0x10000];
            private int n;
            /// <summary>
            /// The number of bytes written so far, across flushes; writeElem records it as an
            /// item's offset.
            /// </summary>
            internal long count;
            private readonly bool big;
            private readonly bool implicitVR;

            internal Output(JoeStream s, Syntax syntax)
            {
                this.s = s;
                this.big = syntax.big;
                this.implicitVR = syntax.implicitVR;
            }

            internal Output(MemoryStream mem, Syntax syntax)
            {
                this.mem = mem;
                this.big = syntax.big;
                this.implicitVR = syntax.implicitVR;
            }

            internal void write(byte[] b, int off, int len)
            {
                this.count += len;
                if (this.mem != null)
                {
                    this.mem.Write(b, off, len);
                    return;
                }
                // A write that would overflow the buffer flushes it first, so a write longer than
                // the whole buffer can go straight to the stream without reordering bytes.
                if (this.n + len > this.buf.Length)
                {
                    this.flush();
                }
                if (len > this.buf.Length)
                {
                    this.s.write(b.Length == len && off == 0 ? b : sub(b, off, len));
                    return;
                }
                Array.Copy(b, off, this.buf, this.n, len);
                this.n += len;
            }

            private static byte[] sub(byte[] b, int off, int len)
            {
                byte[] r = new byte[len];
                Array.Copy(b, off, r, 0, len);
                return r;
            }

            internal void flush()
            {
                if (this.n > 0)
                {
                    this.s.write(sub(this.buf, 0, this.n));
                    this.n = 0;
                }
            }

            internal void tag(int tag, int length)
            {
                // An 8-byte header without a VR, made of the tag halves and a 4-byte length. It
                // serves items, delimiters and implicit VR; -1 is written as FFFFFFFF, undefined
                // length.
                byte[] h = new byte[8];
                putShort(h, 0, tag >> 16, this.big);
                putShort(h, 2, tag, this.big);
                putInt(h, 4, length, this.big);
                this.write(h, 0, 8);
            }

            /// <summary>An element header; a negative length is undefined.</summary>
            internal void header(int tag, int vr, long length)
            {
                int len = length < 0 ? -1 : (int)length;
                // tag >> 16 is an arithmetic shift, so group FFFE gives -2, the same as
                // (short)0xFFFE. Items and delimiters therefore never carry a VR.
                if (this.implicitVR || (tag >> 16) == unchecked((short)0xFFFE))
                {
                    this.tag(tag, len);
                    return;
                }
                string name = vrName(vr);
                // A short-form VR can't hold a length over 65535, so such an element is written as
                // UN, which has a 4-byte length; for example, a 70000-byte US value is written as
                // UN.
                if (!longForm(name) && length > 0xFFFF)
                {
                    name = "UN";
                }
                // Long form is tag, VR, two zero bytes and a 4-byte length, 12 bytes in all; short
                // form is tag, VR and a 2-byte length, 8 bytes.
                byte[] h = new byte[longForm(name) ? 12 : 8];
                putShort(h, 0, tag >> 16, this.big);
                putShort(h, 2, tag, this.big);
                h[4] = (byte)name[0];
                h[5] = (byte)name[1];
                if (h.Length == 12)
                {
                    putInt(h, 8, len, this.big);
                }
                else
                {
                    putShort(h, 6, len, this.big);
                }
                this.write(h, 0, h.Length);
            }
        }

        internal static void writeElem(Output o, Elem e, Root root)
        {
            // Sequences are always written with undefined length. Each item also has undefined
            // length and is closed by an item delimiter, and the sequence by its own delimiter; an
            // SQ with no items still gets that delimiter.
            if (e.items != null || e.vr == VR_SQ)
            {
                o.header(e.tag, VR_SQ, -1);
                if (e.items != null)
                {
                    foreach (Node item in e.items)
                    {
                        // Each item written gets its offset in bytes from the start of this
                        // Output, as read items get theirs from the stream.
                        item.offset = o.count;
                        o.tag(TAG_ITEM, -1);
                        writeItems(o, item, root);
                        o.tag(TAG_ITEM_END, 0);
                    }
                }
                o.tag(TAG_SEQ_END, 0);
                return;
            }
            // A null value is written as an empty one.
            byte[] v = e.value ?? new byte[0];
            o.header(e.tag, e.vr, v.Length);
            o.write(v, 0, v.Length);
        }

        private static void writeItems(Output o, Node node, Root root)
        {
            foreach (Elem e in node.elems)
            {
                // The test keeps the group lengths of groups 0000 to 0002 and leaves out the rest.
                if ((e.tag & 0xFFFF) == 0 && (e.tag >> 16) > 2)
                {
                    // group lengths of the data set would no longer be right
                    continue;
                }
                writeElem(o, e, root);
            }
        }

        /// <summary>
        /// Writes an encoder's data set to a stream: its elements in the order of their tags, and
        /// the pixels written to it as the pixel data, native or in fragments as its syntax is.
        /// </summary>
        internal static void writeDataSet(Root root, JoeStream sink)
        {
            Syntax syntax = root.syntax;
            // A deflated syntax encodes into memory first, because the whole data set must pass
            // through the compressor.
            MemoryStream deflate = syntax.deflated ? new MemoryStream() : null;
            Output o = deflate != null ? new Output(deflate, syntax) : new Output(sink, syntax);
            // Pixels are written only when chunks exist and no element holds pixel data already.
            // They go in before the first element with a larger tag, or at the end.
            bool pixelsDone = root.pixels == null || root.find(TAG_PIXEL_DATA) != null;
            foreach (Elem e in root.elems)
            {
                if (!pixelsDone && (uint)e.tag > TAG_PIXEL_DATA)
                {
                    writePixels(o, root);
                    pixelsDone = true;
                }
                if ((e.tag & 0xFFFF) == 0 && (e.tag >> 16) > 2)
                {
                    continue;
                }
                writeElem(o, e, root);
            }
            if (!pixelsDone)
            {
                writePixels(o, root);
            }
            if (deflate != null)
            {
                MemoryStream packed = new MemoryStream();
                // DeflateStream writes raw deflate data. leaveOpen keeps packed usable after the
                // compressor is disposed, which writes its last block.
                using (System.IO.Compression.DeflateStream z = new System.IO.Compression.DeflateStream(packed, System.IO.Compression.CompressionMode.Compress, true))
                {
                    deflate.WriteTo(z);
                }
                // The compressed data is padded to even length with one zero byte.
                if ((packed.Length & 1) != 0)
                {
                    packed.WriteByte(0);
                }
                sink.write(packed.ToArray());
            }
            else
            {
                // Without deflate, only the rest of the buffer is left to write.
                o.flush();
            }
        }

        private static void writePixels(Output o, Root root)
        {
            // total is the sum of all chunk lengths.
            long total = 0;
            foreach (byte[] p in root.pixels)
            {
                total += p.Length;
            }
            byte[] pad = new byte[1];
            if (root.syntax.native)
            {
                // BitsAllocated is taken as 16 when it is missing. Eight or fewer bits give OB in
                // explicit syntax, otherwise OW; implicit syntax writes no VR anyway.
                int vr = root.getInt(0x00280100, 16) <= 8 && !root.syntax.implicitVR ? VR_OB : VR_OW;
                // The length is rounded up to even, and the odd byte is written as a zero after
                // the chunks: three chunks of 5 bytes give 15 and a header length of 16.
                o.header(TAG_PIXEL_DATA, vr, total + (total & 1));
                foreach (byte[] p in root.pixels)
                {
                    o.write(p, 0, p.Length);
                }
                if ((total & 1) != 0)
                {
                    o.write(pad, 0, 1);
                }
                return;
            }
            // Encapsulated pixels are written as OB with undefined length and an empty first item,
            // a basic offset table with no entries. Each chunk then becomes one fragment, padded
            // to even, followed by the sequence delimiter.
            o.header(TAG_PIXEL_DATA, VR_OB, -1);
            o.tag(TAG_ITEM, 0);
            foreach (byte[] p in root.pixels)
            {
                o.tag(TAG_ITEM, p.Length + (p.Length & 1));
                o.write(p, 0, p.Length);
                if ((p.Length & 1) != 0)
                {
                    o.write(pad, 0, 1);
                }
            }
            o.tag(TAG_SEQ_END, 0);
        }

        // ------------------------------------------------------------------------------------
        // The decoder and encoder API
        // ------------------------------------------------------------------------------------

        private static Node node(long peer)
        {
            // Handles resolve through PeerTable; root and item handles are both Nodes.
            return PeerTable.get<Node>(peer);
        }

        /// <summary>
        /// Reads the data set that follows in the source (a sequence with sequenceTag alone, when
        /// it is one), in the syntax given, or in the one it shows when none is given.
        /// </summary>
        public static long dcmEncCreateDecoder(long source, string transferSyntax, int sequenceTag)
        {
            JoeStream s = JoeStream.of(source);
            // The stream is locked for the whole read, because the parser moves its position.
            lock (s)
            {
                Parser p = new Parser(s);
                // A null or empty syntax makes detect read a file meta group, or judge the syntax
                // from the first element.
                Syntax syntax = transferSyntax == null || transferSyntax.Length == 0 ? p.detect() : DcmDicomTk.syntax(transferSyntax);
                Root root = new Root(syntax);
                // The root holds this reference until close.
                s.addRef();
                root.source = s;
                try
                {
                    if (syntax.deflated)
                    {
                        // sync moves the stream to where parsing stopped, so the rest read is the
                        // deflated data after the meta group. That data is inflated in full into
                        // memory and read through a JoeMem. The original stream's reference is
                        // released, and inflated marks that offsets point into the copy.
                        p.sync();
                        MemoryStream plain = new MemoryStream();
                        using (System.IO.Compression.DeflateStream z = new System.IO.Compression.DeflateStream(new MemoryStream(readRest(s)), System.IO.Compression.CompressionMode.Decompress))
                        {
                            z.CopyTo(plain);
                        }
                        JoeMem m = new JoeMem(plain.ToArray(), s.name);
                        m.addRef();
                        s.release();
                        root.source = m;
                        root.inflated = true;
                        p = new Parser(m);
                    }
                    // Byte order and VR form are set only now, because detect reads the meta group
                    // in its own syntax.
                    p.big = syntax.big;
                    p.implicitVR = syntax.implicitVR;
                    // The items alone are read only when the next tag is an item; otherwise a
                    // normal data set is read even when sequenceTag is set.
                    if (sequenceTag != 0 && p.peekTag() == TAG_ITEM)
                    {
                        // the items alone, without the element around them
                        Elem e = root.put(sequenceTag, VR_SQ);
                        e.items = new List<Node>();
                        p.readItems(root, e, -1);
                    }
                    else
                    {
                        p.readDataSet(root, -1, true);
                    }
                    // The caller's stream is left just after what was read.
                    p.sync();
                    // what is read next is the pixel data, from where the stream stands
                    Elem pixels = root.find(TAG_PIXEL_DATA);
                    if (pixels != null && pixels.inStream)
                    {
                        root.source.position = pixels.offset;
                    }
                }
                catch (java.io.EOFException)
                {
                    // A stream that ends early is logged, and the root is returned with the
                    // elements read so far.
                    log(LOG_ERROR_ENC, "decoder", "Data set ends early", s.name);
                }
                catch (System.Exception)
                {
                    // Any other failure closes the root, releasing the stream and the handles,
                    // before the exception is passed on.
                    root.close();
                    throw;
                }
                return root.peer;
            }
        }

        private static byte[] readRest(JoeStream s)
        {
            // The stream is read from its current position to its end.
            MemoryStream all = new MemoryStream();
            byte[] b = new byte[0x10000];
            for (int n; (n = s.read(b, 0, b.Length)) > 0; )
            {
                all.Write(b, 0, n);
            }
            return all.ToArray();
        }

        /// <summary>An encoder writing to the sink (none: only its sequences are taken out).</summary>
        public static long dcmEncCreateEncoder(long sink, string transferSyntax)
        {
            // A null syntax gives explicit VR little endian, as syntax does.
            Root root = new Root(syntax(transferSyntax));
            root.encoder = true;
            // With sink 0, close writes nothing, but dcmEncGetEncSequence can still write
            // sequences to the streams given to it.
            if (sink != 0)
            {
                root.sink = JoeStream.of(sink);
                root.sink.addRef();
            }
            return root.peer;
        }

        /// <summary>
        /// Ends a decoder or encoder (an encoder writes its data set now); for an item or a
        /// directory record it only puts the cursor back.
        /// </summary>
        public static void dcmEncDestroyDecoder(long peer)
        {
            Node n = PeerTable.get(peer) as Node;
            // A handle that doesn't resolve to a Node is ignored.
            if (n == null)
            {
                return;
            }
            if (n is Root)
            {
                ((Root)n).close();
            }
            else
            {
                // Item and directory record handles stay registered until their root closes.
                n.cursor = -1;
            }
        }

        /// <summary>
        /// Puts the cursor on the element; the stream read goes to its value when the value was
        /// left there (the pixel data).
        /// </summary>
        private static int land(Node n)
        {
            // The result is the tag, or 0 when the cursor is before the first element or past the
            // last.
            Elem e = n.current();
            if (e == null)
            {
                return 0;
            }
            if (e.inStream && n.root.source != null)
            {
                // The source is moved to the value so the caller can read the pixel data from the
                // stream next.
                n.root.source.position = e.offset;
            }
            // Each landing makes dcmEncGetNextItem start again at the first item.
            e.nextItem = 0;
            return e.tag;
        }

        public static int dcmEncMoveNext(long peer)
        {
            Node n = node(peer);
            // The cursor stops at Count. Starting from -1, the first call lands on element 0, each
            // later call on the next one, and after the last every call returns 0.
            if (n.cursor < n.elems.Count)
            {
                n.cursor++;
            }
            return land(n);
        }

        /// <summary>Moves to the tag (0: before the first element); the tag, or 0 when missing.</summary>
        public static int dcmEncMoveTo(long peer, int tag)
        {
            Node n = node(peer);
            if (tag == 0)
            {
                n.cursor = -1;
                return 0;
            }
            int i = n.index(tag);
            // A missing tag leaves the cursor where it was.
            if (i < 0)
            {
                return 0;
            }
            n.cursor = i;
            return land(n);
        }

        public static int dcmEncGetVR(long peer)
        {
            Elem e = node(peer).current();
            // UN when there is no current element.
            return e == null ? VR_UN : e.vr;
        }

        public static object dcmEncGetValue(long peer)
        {
            Node n = node(peer);
            Elem e = n.current();
            // The value is decoded in the root's byte order, for items too.
            return e == null ? null : valueOf(e, n.root.syntax.big);
        }

        /// <summary>The length of the current value; -1 when it is undefined.</summary>
        public static long dcmEncGetValueLength(long peer)
        {
            Elem e = node(peer).current();
            if (e == null)
            {
                return 0;
            }
            // Values left in the stream, and sequences, report their header length, which is -1
            // when undefined.
            return e.value != null ? e.value.Length : e.length;
        }

        public static string dcmEncGetTS(long peer)
        {
            return node(peer).root.syntax.uid;
        }

        /// <summary>0: native pixel data, 1: encapsulated, 2: none, 3: not readable.</summary>
        public static int dcmEncGetPixelStatus(long peer)
        {
            Node n = node(peer);
            Elem e = n.find(TAG_PIXEL_DATA);
            if (e == null)
            {
                return 2;
            }
            // A root read from an inflated copy has no offsets valid in the stream it was given,
            // so its pixel data can't be read there.
            if ((!e.inStream && e.value == null) || n.root.inflated)
            {
                return 3;
            }
            // Undefined length means fragments.
            return e.length < 0 ? 1 : 0;
        }

        /// <summary>The next item of the current sequence; 0 after the last.</summary>
        public static long dcmEncGetNextItem(long peer)
        {
            Elem e = node(peer).current();
            if (e == null || e.items == null || e.nextItem >= e.items.Count)
            {
                return 0;
            }
            // The item's cursor is reset each time it is handed out.
            Node item = e.items[e.nextItem++];
            item.cursor = -1;
            return item.peer;
        }

        /// <summary>A stream over the value of (2007,5084), with the cursor on it; 0 without one.</summary>
        public static long dcmEncGetFFH(long peer)
        {
            Node n = node(peer);
            // The cursor of this node moves to the tag, and land moves the source to the value
            // when the value is in the stream.
            if (dcmEncMoveTo(peer, 0x20075084) == 0)
            {
                return 0;
            }
            Elem e = n.current();
            byte[] v = e.value;
            // A value left in the stream is read from the source at its offset, under the stream's
            // lock.
            if (v == null && e.inStream && n.root.source != null)
            {
                JoeStream s = n.root.source;
                lock (s)
                {
                    s.position = e.offset;
                    v = new byte[e.length];
                    s.read(v);
                }
            }
            // The result is the handle of a new in-memory stream over the bytes, empty when there
            // is no value.
            return new JoeMem(v ?? new byte[0], "").peer;
        }

        public static void dcmEncAddAttribute(long peer, int tag, int vr, object value)
        {
            Node n = node(peer);
            if (vr == VR_SQ)
            {
                // For SQ the value is ignored. An existing sequence keeps its items, and an
                // element of the tag that isn't a sequence is replaced by an empty one.
                Elem old = n.find(tag);
                if (old == null || old.items == null)
                {
                    n.put(tag, VR_SQ).items = new List<Node>();
                }
                return;
            }
            // Any other VR replaces the element with the value encoded in the root's syntax.
            n.put(tag, vr).value = toBytes(value, vr, n.root.syntax);
        }

        public static long dcmEncAddSequenceItem(long peer, int tag)
        {
            Node n = node(peer);
            Elem e = n.find(tag);
            // A missing tag, or one holding a value rather than items, first gets a new empty
            // sequence.
            if (e == null || e.items == null)
            {
                e = n.put(tag, VR_SQ);
                e.items = new List<Node>();
            }
            // The new item belongs to the root, so its handle is dropped when the root closes.
            Node item = new Node(n.root);
            e.items.Add(item);
            return item.peer;
        }

        /// <summary>Writes the sequence of the tag, as an element, to the sink.</summary>
        public static void dcmEncGetEncSequence(long peer, int tag, long sink)
        {
            Node n = node(peer);
            Elem e = n.find(tag);
            // Any element of the tag is written the way writeElem writes it, so a value that isn't
            // a sequence goes out as a plain element. A missing tag writes nothing.
            if (e == null)
            {
                return;
            }
            // A new Output over the sink is flushed at the end; the sink is not released here.
            Output o = new Output(JoeStream.of(sink), n.root.syntax);
            writeElem(o, e, n.root);
            o.flush();
        }

        /// <summary>Takes len bytes of pixels at buffer (the address comes first, as DcmWriter's frame
        /// writers pass it); they are written with the data set.</summary>
        public static long dcmEncWritePixels(long peer, long buffer, long len)
        {
            // Pixels belong to the root, whichever item handle is passed.
            Root root = node(peer).root;
            if (root.pixels == null)
            {
                root.pixels = new List<byte[]>();
            }
            byte[] b = new byte[len];
            // The bytes are copied at once, so the caller's buffer can be reused on return. Each
            // call becomes one fragment in an encapsulated syntax.
            Marshal.Copy(new IntPtr(buffer), b, 0, b.Length);
            root.pixels.Add(b);
            return len;
        }

        // ------------------------------------------------------------------------------------
        // Media (PS3.10)
        // ------------------------------------------------------------------------------------

        private static string localAETitle;
        private static string implClassUID;
        private static string implVersion;
        // a UID under the UUID root (PS3.5 B.2) for when none is set
        internal const string DEFAULT_IMPL_UID = "2.25.238794207624012911962340593712938110466";
        internal const string DEFAULT_IMPL_VERSION = "LORNEVIA_DCMTK";

        /// <summary>
        /// Media streams made afterwards use these values. A null class UID or version falls back
        /// to the defaults, and a null or empty title leaves out SourceApplicationEntityTitle.
        /// </summary>
        public static void setLocalAE(string localAETitle, string implClassUID, string implVersion)
        {
            DcmDicomTk.localAETitle = localAETitle;
            DcmDicomTk.implClassUID = implClassUID;
            DcmDicomTk.implVersion = implVersion;
        }

        /// <summary>
        /// Writes a Part-10 file to a stream: the preamble and the file meta information go first,
        /// when the first data (or the end) comes.
        /// </summary>
        internal class JoeMedia : JoeStream
        {
            private readonly JoeStream dest;
            private readonly Root meta;
            /// <summary>
            /// Set once the meta group has been written. It is set before writing, so a failed
            /// write is not tried again.
            /// </summary>
            private bool started;

            internal JoeMedia(JoeStream dest, string ts, string sopClass, string sopInstance)
            {
                // Takes a reference on dest, released in close. The meta root is always explicit
                // VR little endian, the syntax of the meta group whatever ts is.
                this.dest = dest;
                dest.addRef();
                this.meta = new Root(syntax(TS_EXPLICIT_LE));
                // FileMetaInformationVersion is the two bytes 00 01.
                this.meta.put(0x00020001, VR_OB).value = new byte[] { 0, 1 };
                this.meta.setString(0x00020002, VR_UI, sopClass);
                this.meta.setString(0x00020003, VR_UI, sopInstance);
                this.meta.setString(0x00020010, VR_UI, ts);
                this.meta.setString(0x00020012, VR_UI, implClassUID ?? DEFAULT_IMPL_UID);
                this.meta.setString(0x00020013, VR_SH, implVersion ?? DEFAULT_IMPL_VERSION);
                if (localAETitle != null && localAETitle.Length > 0)
                {
                    this.meta.setString(0x00020016, VR_AE, localAETitle);
                }
            }

            internal void setPrivate(string creator, byte[] info)
            {
                // This must come before the first write, because start writes the meta group only
                // once.
                this.meta.setString(0x00020100, VR_UI, creator);
                this.meta.put(0x00020102, VR_OB).value = toBytes(info, VR_OB, this.meta.syntax);
            }

            private void start()
            {
                // The meta group is written on first use; later calls do nothing.
                if (this.started)
                {
                    return;
                }
                this.started = true;
                writeMeta(this.meta, this.dest);
            }

            internal override long position
            {
                get { return this.dest.position; }
                // Setting the position writes the meta group first, so positions are those of the
                // destination, preamble included.
                set { this.start(); this.dest.position = value; }
            }

            internal override long length
            {
                get { return this.dest.length; }
            }

            internal override string name
            {
                get { return this.dest.name; }
            }

            internal override int read(byte[] buffer, int offset, int count)
            {
                // A media stream always throws on read.
                throw new java.io.IOException("A media stream is written only");
            }

            internal override int write(byte[] buffer, int offset, int count)
            {
                this.start();
                return this.dest.write(buffer, offset, count);
            }

            internal override void endOfData()
            {
                this.start();
                this.dest.endOfData();
            }

            protected override void close()
            {
                // A stream closed with no data still gets its meta group. The meta handles and the
                // destination reference are released even if that write fails.
                try
                {
                    this.start();
                }
                finally
                {
                    this.meta.forget();
                    this.dest.release();
                }
            }
        }

        /// <summary>The preamble, "DICM" and the file meta group with its length.</summary>
        internal static void writeMeta(Root meta, JoeStream dest)
        {
            // The group is encoded in memory first to learn its length. Any stored group length
            // element is skipped, and a new one, 4 bytes little endian, is written ahead of the
            // group.
            MemoryStream group = new MemoryStream();
            Output g = new Output(group, meta.syntax);
            foreach (Elem e in meta.elems)
            {
                if (e.tag != 0x00020000)
                {
                    writeElem(g, e, meta);
                }
            }
            MemoryStream all = new MemoryStream();
            // 128 zero bytes of preamble come first, then "DICM".
            all.Write(new byte[128], 0, 128);
            all.Write(new byte[] { (byte)'D', (byte)'I', (byte)'C', (byte)'M' }, 0, 4);
            Output o = new Output(all, meta.syntax);
            o.header(0x00020000, VR_UL, 4);
            byte[] len = new byte[4];
            putInt(len, 0, (int)group.Length, false);
            o.write(len, 0, 4);
            group.WriteTo(all);
            // Everything is written to the destination in one call.
            dest.write(all.ToArray());
        }

        /// <summary>A stream that writes a Part-10 file of the SOP instance to the destination.</summary>
        public static long createWriteMediaStream(long destination, string transferSyntax, string sopClassUID, string sopInstanceUID)
        {
            // The peer returned is the JoeMedia's; closing it releases the destination.
            return new JoeMedia(JoeStream.of(destination), transferSyntax, sopClassUID, sopInstanceUID).peer;
        }

        public static void dcmMedSetPrivateMediaInfo(long peer, string creatorUID, sbyte[] info)
        {
            // The sbyte[] is reinterpreted as byte[] through Array without a copy; toBytes then
            // copies it.
            PeerTable.get<JoeMedia>(peer).setPrivate(creatorUID, (byte[])(Array)info);
        }
    }
}
