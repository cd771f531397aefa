using System;
namespace lornevia.data.dicom
{
    

    using lornevia.util;
    using java.util;
    using java.text;

    /**
     * Represents DICOM's enumerated value representations (VRs).
     * Use the public static members to interact with this class.
     */
    public sealed partial class ValueRepresentation : IntEnum
    {
        // HashMap for text representation lookup
        private static Map hive;

        // the type code of this value representation
        private int type;

        // the length of value fields represented by this value representation
        private int fieldLength;

        #region value representations

        /** Undefined value representation. */
        public static readonly ValueRepresentation None =
        new ValueRepresentation(NAME_None, Code.None, TypeCode.None, -1);

        /** Application entity name. */
        public static readonly ValueRepresentation AE =
            new ValueRepresentation(NAME_AE, Code.AE, TypeCode.String, 16);
        /** Age estring. */
        public static readonly ValueRepresentation AS =
            new ValueRepresentation(NAME_AS, Code.AS, TypeCode.String, 4);
        /** Attribute tag. */
        public static readonly ValueRepresentation AT =
            new ValueRepresentation(NAME_AT, Code.AT, TypeCode.Tag, 4);
        /** Code string. */
        public static readonly ValueRepresentation CS =
            new ValueRepresentation(NAME_CS, Code.CS, TypeCode.String, 16);
        /** Date string. */
        public static readonly ValueRepresentation DA =
            new ValueRepresentation(NAME_DA, Code.DA, TypeCode.String, 8);
        /** Decimal string: a number in the data model (its users read and set doubles); the
            codec writes it as text. */
        public static readonly ValueRepresentation DS =
            new ValueRepresentation(NAME_DS, Code.DS, TypeCode.Double, 16);
        /** Date time string. */
        public static readonly ValueRepresentation DT =
            new ValueRepresentation(NAME_DT, Code.DT, TypeCode.String, 26);
        /** Single precision float. */
        public static readonly ValueRepresentation FL =
            new ValueRepresentation(NAME_FL, Code.FL, TypeCode.Float, 4);
        /** Double precision float. */
        public static readonly ValueRepresentation FD =
            new ValueRepresentation(NAME_FD, Code.FD, TypeCode.Double, 8);
        /** Integer string: a number in the data model (its users read and set ints); the codec
            writes it as text. */
        public static readonly ValueRepresentation IS =
            new ValueRepresentation(NAME_IS, Code.IS, TypeCode.Int, 12);
        /** Long string. */
        public static readonly ValueRepresentation LO =
            new ValueRepresentation(NAME_LO, Code.LO, TypeCode.String, 64);
        /** Long text. */
        public static readonly ValueRepresentation LT =
            new ValueRepresentation(NAME_LT, Code.LT, TypeCode.String, 10240);
        /** Other bytes string. */
        public static readonly ValueRepresentation OB =
            new ValueRepresentation(NAME_OB, Code.OB, TypeCode.Long
                    | TypeCode.Bytes | TypeCode.Bulk, 0);
        /** Other words string. */
        public static readonly ValueRepresentation OW =
            new ValueRepresentation(NAME_OW, Code.OW, TypeCode.Bytes
                    | TypeCode.Bulk, 0);
        /** Person name. */
        public static readonly ValueRepresentation PN =
            new ValueRepresentation(NAME_PN, Code.PN, TypeCode.String, 64);
        /** Short string. */
        public static readonly ValueRepresentation SH =
            new ValueRepresentation(NAME_SH, Code.SH, TypeCode.String, 16);
        /** Signed long. */
        public static readonly ValueRepresentation SL =
            new ValueRepresentation(NAME_SL, Code.SL, TypeCode.Int, 4);
        /** Sequence. */
        public static readonly ValueRepresentation SQ =
            new ValueRepresentation(NAME_SQ, Code.SQ, TypeCode.Long
                    | TypeCode.Sequence, 0);
        /** Signed short. */
        public static readonly ValueRepresentation SS =
            new ValueRepresentation(NAME_SS, Code.SS, TypeCode.Short, 2);
        /** Short text. */
        public static readonly ValueRepresentation ST =
            new ValueRepresentation(NAME_ST, Code.ST, TypeCode.String, 1024);
        /** Time string. */
        public static readonly ValueRepresentation TM =
            new ValueRepresentation(NAME_TM, Code.TM, TypeCode.String, 16);
        /** Unique identifier. */
        public static readonly ValueRepresentation UI =
            new ValueRepresentation(NAME_UI, Code.UI, TypeCode.String, 64);
        /** Unsigned long. */
        public static readonly ValueRepresentation UL =
            new ValueRepresentation(NAME_UL, Code.UL, TypeCode.Int, 4);
        /** Unknown. */
        public static readonly ValueRepresentation UN =
            new ValueRepresentation(NAME_UN, Code.UN, TypeCode.Long
                    | TypeCode.Bytes | TypeCode.Bulk, 0);
        /** Unsigned short. */
        public static readonly ValueRepresentation US =
            new ValueRepresentation(NAME_US, Code.US, TypeCode.Short, 2);
        /** Unlimited text. */
        public static readonly ValueRepresentation UT =
            new ValueRepresentation(NAME_UT, Code.UT, TypeCode.String, unchecked((int)0xffffffffL));
        /// <summary>
        /// The combined VRs below stand for an attribute whose actual VR depends on context. Like
        /// the other bulk VRs, they carry field length 0 rather than a fixed size.
        /// </summary>
        public static readonly ValueRepresentation OF =
            new ValueRepresentation(NAME_OF, Code.OF, TypeCode.Float
                | TypeCode.Bulk, 0);
        public static readonly ValueRepresentation OW_OB =
            new ValueRepresentation(NAME_OW_OB, Code.OW_OB, TypeCode.Bytes
                | TypeCode.Bulk, 0);
        public static readonly ValueRepresentation US_SS =
            new ValueRepresentation(NAME_US_SS, Code.US_SS, TypeCode.Short, 2);
        public static readonly ValueRepresentation US_SS_OW =
            new ValueRepresentation(NAME_US_SS_OW, Code.US_SS_OW, TypeCode.Short
                | TypeCode.Bytes | TypeCode.Bulk, 0);
        /// <summary>
        /// Wildcard takes code 30, the highest bit any mask uses. A further code 31 would share its
        /// bit with None.
        /// </summary>
        public static readonly ValueRepresentation Wildcard =
            new ValueRepresentation(NAME_Wildcard, Code.Wildcard,
                TypeCode.Bytes | TypeCode.Bulk, 0);
        /// <summary>
        /// Names under which the channel codec knows VRs that this table holds under another one: VS,
        /// US or SS as the pixel representation decides, is US_SS; EV, a VR that the element does
        /// not tell (implicit VR, not in the dictionary), is None; CI, a VR that conflicts with the
        /// dictionary's, is Wildcard; UC and UR, text of unlimited length, are held as UT.
        /// </summary>
        public static readonly ValueRepresentation VS = US_SS;
        public static readonly ValueRepresentation EV = None;
        public static readonly ValueRepresentation CI = Wildcard;
        public static readonly ValueRepresentation UC = UT;
        public static readonly ValueRepresentation UR = UT;
        #endregion

        #region value representation masks

        /// <summary>
        /// Each mask holds one bit per Code value, so codes must stay within 0..31. C# masks an int
        /// shift count to five bits, so None (-1) tests bit 31 (1 &lt;&lt; -1 == 1 &lt;&lt; 31). No
        /// mask sets bit 31, so every predicate returns false for None.
        /// </summary>
        private static readonly int maskAllowsBackslash = (1 << Code.AE)
                | (1 << Code.AS) | (1 << Code.CS) | (1 << Code.DA)
                | (1 << Code.DS) | (1 << Code.DT) | (1 << Code.FL)
                | (1 << Code.FD) | (1 << Code.IS) | (1 << Code.LT)
                | (1 << Code.LO) | (1 << Code.OB) | (1 << Code.OW)
                | (1 << Code.PN) | (1 << Code.SH) | (1 << Code.ST)
                | (1 << Code.UI) | (1 << Code.UT) | (1 << Code.UN)
                | (1 << Code.SL) | (1 << Code.SS) | (1 << Code.TM)
                | (1 << Code.UL) | (1 << Code.US) | (1 << Code.UN);

        private static readonly int maskCanBeBulk = (1 << Code.OB)
                | (1 << Code.OF) | (1 << Code.OW) | (1 << Code.UN);

        /// <summary>
        /// This is built from maskCanBeBulk, so every bulk-capable VR also reports
        /// canHaveByteValue().
        /// </summary>
        private static readonly int maskCanHaveByteValue = maskCanBeBulk
                | (1 << Code.OW);

        private static readonly int maskPreservesSpaces = (1 << Code.AE)
                | (1 << Code.AS) | (1 << Code.AT) | (1 << Code.CS)
                | (1 << Code.DA) | (1 << Code.DS) | (1 << Code.DT)
                | (1 << Code.FL) | (1 << Code.FD) | (1 << Code.IS)
                | (1 << Code.OB) | (1 << Code.OF) | (1 << Code.OW)
                | (1 << Code.SL) | (1 << Code.SQ) | (1 << Code.SS)
                | (1 << Code.TM) | (1 << Code.UL) | (1 << Code.UN)
                | (1 << Code.US) | (1 << Code.Wildcard);

        /// <summary>
        /// This is a superset of maskPreservesSpaces plus UI. Any VR that keeps all spaces also
        /// keeps leading ones.
        /// </summary>
        private static readonly int maskPreservesLeadingSpaces = maskPreservesSpaces
                | (1 << Code.UI);

        /// <summary>
        /// This holds the character-set dependent text VRs, none of which is in
        /// maskPreservesLeadingSpaces.
        /// </summary>
        private static readonly int maskIsLocaleSpecific = (1 << Code.LO)
                | (1 << Code.LT) | (1 << Code.PN) | (1 << Code.SH)
                | (1 << Code.ST) | (1 << Code.UT);
        #endregion


        /// <summary>
        /// The length is the value field size in bytes or characters. Zero marks bulk, sequence or
        /// combined VRs with no fixed size, and -1 is used for None and UT.
        /// </summary>
        private ValueRepresentation(string name, int value, int type, int length)
            : base(name, value)
        {
            this.type = type;
            this.fieldLength = length;
        }

        #region instance accessors

        /**
         * Gets the type code of this value representation.
         * @see lornevia.data.dicom.TypeCode
         * @return the type code of this value representation
         */
        public int typeCode()
        {
            return type;
        }

        /**
         * Gets the length of value fields represented by this value
         * representation.
         *
         * @return the length of value fields
         */
        public int length()
        {
            return fieldLength;
        }

        #endregion

        #region static methods

        /**
         * Gets a value representation of the specified name (enum alias).
         *
         * @param fmt
         *           a string containing the name of the value representation
         * @return the value representation associated with the specified name
         */
        /* throws java.text.ParseException */
        public static ValueRepresentation parse(String fmt)
        {
            /* lazy-init value representation look-up table */
            if (hive == null)
            {
                hive = new HashMap();
                hive.put(None.ToString(), None);
                hive.put(AE.ToString(), AE);
                hive.put(AS.ToString(), AS);
                hive.put(AT.ToString(), AT);
                hive.put(CS.ToString(), CS);
                hive.put(DA.ToString(), DA);
                hive.put(DS.ToString(), DS);
                hive.put(DT.ToString(), DT);
                hive.put(FL.ToString(), FL);
                hive.put(FD.ToString(), FD);
                hive.put(DS.ToString(), DS);
                hive.put(IS.ToString(), IS);
                hive.put(LO.ToString(), LO);
                hive.put(LT.ToString(), LT);
                hive.put(OB.ToString(), OB);
                hive.put(OW.ToString(), OW);
                hive.put(PN.ToString(), PN);
                hive.put(SH.ToString(), SH);
                hive.put(SL.ToString(), SL);
                hive.put(SQ.ToString(), SQ);
                hive.put(SS.ToString(), SS);
                hive.put(ST.ToString(), ST);
                hive.put(TM.ToString(), TM);
                hive.put(UI.ToString(), UI);
                hive.put(UL.ToString(), UL);
                hive.put(UN.ToString(), UN);
                hive.put(US.ToString(), US);
                hive.put(UT.ToString(), UT);
                hive.put(OF.ToString(), OF);
                hive.put(OW_OB.ToString(), OW_OB);
                hive.put(US_SS.ToString(), US_SS);
                hive.put(US_SS_OW.ToString(), US_SS_OW);
                hive.put(Wildcard.ToString(), Wildcard);
            }

            // Lookup is an exact match on the string each instance returned from ToString() when
            // the table was built. Null or unknown text falls through to the exception below.
            ValueRepresentation vr = (ValueRepresentation)hive.get(fmt);
            if (vr == null)
            {
                // The error offset is always 0, because the whole string is treated as a single
                // unparsed token.
                throw new java.text.ParseException(
                        "Invalid 'ValueRepresentation' value.", 0);
            }

            return vr;
        }

        #endregion

        #region public services

        /**
         * Determines whether this value representation allows backslash
         * characters as multiple value delimiters within its value fields
         *
         * @return <code>true</code> if this value representation allows
         *         backslashes
         */
        public bool allowsBackslash()
        {
            // The bit index is the code from intValue(). For example, CS (code 3) tests bit 1 << 3
            // == 8 of the mask.
            return ((maskAllowsBackslash & (1 << intValue())) != 0);
        }

        /**
         * Determines whether this value representation can be bulky
         *
         * @return <code>true</code> if this value representation can
         *         potentially assume value of a large size
         */
        public bool canBeBulk()
        {
            // Only OB, OF, OW and UN report true here. SQ and the combined VRs carry TypeCode.Bulk
            // yet still return false.
            return ((maskCanBeBulk & (1 << intValue())) != 0);
        }

        /**
         * Determines whether this value representation can be byte oriented.
         * <p>
         * A byte oriented value representation may have its value processed
         * depending on the transfer syntax byte order used to transfer the data.
         *
         * @return <code>true</code> if this value representation can
         *         potentially represent a byte oriented value.
         */
        public bool canHaveByteValue()
        {
            return ((maskCanHaveByteValue & (1 << intValue())) != 0);
        }

        /**
         * Determines whether this value representation preserves space
         *
         * @return <code>true</code> if this value representation may
         *         preserve space
         */
        public bool preservesSpaces()
        {
            return ((maskPreservesSpaces & (1 << intValue())) != 0);
        }

        /**
         * Determines whether this value representation preserves leading space
         *
         * @return <code>true</code> if this value representation may
         *         preserve leading space
         */
        public bool preservesLeadingSpaces()
        {
            return ((maskPreservesLeadingSpaces & (1 << intValue())) != 0);
        }

        /**
         * Determines whether this value representation is locale specific.
         *
         * @return <code>true</code> if this value representation is locale
         *         specific
         */
        public bool isLocaleSpecific()
        {
            return ((maskIsLocaleSpecific & (1 << intValue())) != 0);
        }

        #endregion

        #region nested types

        /**
         * Documents code constants for DICOM value representations.
         * <p>
         * Code constants map to specific registered internal value
         * representations.
         */
        public sealed class Code
        {
            /**
             * A nonexistent value representation might be used to represent a
             * value of a data item encoded with a negotiated transfer syntax
             * while the value representation itself is actually unknown.
             *
             * @see TransferSyntax#isNegotiated()
             */
            public const int None = -1;

            /**
             * Application entity.
             */
            public const int AE = 0;

            /**
             * Age string.
             */
            public const int AS = 1;

            /**
             * Attribute tag.
             */
            public const int AT = 2;

            /**
             * Code string.
             */
            public const int CS = 3;

            /**
             * Date string.
             */
            public const int DA = 4;

            /**
             * Decimal string.
             */
            public const int DS = 5;

            /**
             * Date time string.
             */
            public const int DT = 6;

            /**
             * Single precision float.
             */
            public const int FL = 7;

            /**
             * Double precision float.
             */
            public const int FD = 8;

            /**
             * Integer string.
             */
            public const int IS = 9;

            /**
             * Long string.
             */
            public const int LO = 10;

            /**
             * Long text.
             */
            public const int LT = 11;

            /**
             * Other bytes.
             */
            public const int OB = 12;

            /**
             * Other words.
             */
            public const int OW = 13;

            /**
             * Person name.
             */
            public const int PN = 14;

            /**
             * Short string.
             */
            public const int SH = 15;

            /**
             * Signed long integer (4 bytes).
             */
            public const int SL = 16;

            /**
             * Sequence of items.
             */
            public const int SQ = 17;

            /**
             * Signed short integer (2 bytes).
             */
            public const int SS = 18;

            /**
             * Short text.
             */
            public const int ST = 19;

            /**
             * Time string.
             */
            public const int TM = 20;

            /**
             * Unique identifier (UID).
             */
            public const int UI = 21;

            /**
             * Unsigned long integer (4 bytes).
             */
            public const int UL = 22;

            /**
             * Unknown value representation (bytes).
             */
            public const int UN = 23;

            /**
             * Unsigned short integer (2 bytes).
             */
            public const int US = 24;

            /**
             * Unlimited text.
             */
            public const int UT = 25;

            public const int OF = 26;

            public const int OW_OB = 27;

            public const int US_SS = 28;

            public const int US_SS_OW = 29;


            /**
             * Any valid value representation (matches with any specific value
             * representation).
             */
            public const int Wildcard = 30;
        }

        #endregion
    }
}
