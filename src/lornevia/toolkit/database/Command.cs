/*
 * Supplies the shared base for database commands, which each hold a non-null schema table, plus
 * static lookups for column data-type codes and value representations. Each classification test
 * works the same way: a mask of precomputed bits is checked against the bit at position equal to
 * the given code. The nested CommandResult records the table, a caller token and the connection
 * capacity at creation time, and reports the table's connection as its identity.
 */
using System;
using java.lang;
using java.util;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.database;
using lornevia.util;
using Exception = System.Exception;
using String = System.String;
using Object = System.Object;

namespace lornevia.toolkit.database
{
    public abstract class Command
    {
        public readonly lornevia.toolkit.database.Schema.Table table;

        /// <summary>
        /// Rejects a null table up front so every subclass can use the field without checking it
        /// again.
        /// </summary>
        public Command(Schema.Table table)
        {
            if (table == null)
            {
                throw new IllegalArgumentException("table cannot be null");
            }
            this.table = table;
        }

        /// <summary>
        /// Evaluates to 16 at compile time.
        /// </summary>
        public const int offPayload = 32 - 16;

        /// <summary>
        /// Fetched once, when the class is first initialized, so the context broker's infospace
        /// must be reachable by then.
        /// </summary>
        public static readonly DataSetDefinition dsdCode = lornevia.core.ContextBroker.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Code);

        public const short DT_INT8 = 1;
        public const short DT_INT16 = 2;
        public const short DT_INT32 = 3;
        public const short DT_INT64 = 4;
        public const short DT_FLOAT = 5;
        public const short DT_DOUBLE = 6;
        public const short DT_STR = 9;
        public const short DT_VSTR = 10;
        public const short DT_BULK = 11;
        public const short DT_UID = 12;

        /// <summary>
        /// Byte width per data-type code, indexed by the DT_ constant itself. For example, DT_INT32
        /// (3) maps to 4 and DT_DOUBLE (6) maps to 8. Slot 0, the unused slots 7 and 8, and the
        /// string, bulk and UID codes all hold 1.
        /// </summary>
        public static readonly int[] DT_size = { 1, 1, 2, 4, 8, 4, 8, 1, 1, 1, 1, 1, 1 };

        /// <summary>
        /// Each mask sets the bit whose position equals a ValueRepresentation code. Because a C#
        /// int shift uses only the low five bits of the count, the codes must stay within 0 to 31
        /// to keep their bits distinct.
        /// </summary>
        private static readonly int maskAllowsBackslash = 1 << lornevia.data.dicom.ValueRepresentation.Code.LT | 1 << lornevia.data.dicom.ValueRepresentation.Code.ST | 1 << lornevia.data.dicom.ValueRepresentation.Code.UT;

        private static readonly int maskAllowsTrimming = 1 << lornevia.data.dicom.ValueRepresentation.Code.AE | 1 << lornevia.data.dicom.ValueRepresentation.Code.AS | 1 << lornevia.data.dicom.ValueRepresentation.Code.CS | 1 << lornevia.data.dicom.ValueRepresentation.Code.DA | 1 << lornevia.data.dicom.ValueRepresentation.Code.DS | 1 << lornevia.data.dicom.ValueRepresentation.Code.DT | 1 << lornevia.data.dicom.ValueRepresentation.Code.IS | 1 << lornevia.data.dicom.ValueRepresentation.Code.LO | 1 << lornevia.data.dicom.ValueRepresentation.Code.PN | 1 << lornevia.data.dicom.ValueRepresentation.Code.SH | 1 << lornevia.data.dicom.ValueRepresentation.Code.TM | 1 << lornevia.data.dicom.ValueRepresentation.Code.UI;

        private static readonly int maskIsByteStream = 1 << lornevia.data.dicom.ValueRepresentation.Code.OB | 1 << lornevia.data.dicom.ValueRepresentation.Code.OW | 1 << lornevia.data.dicom.ValueRepresentation.Code.OF | 1 << lornevia.data.dicom.ValueRepresentation.Code.UN | 1 << lornevia.data.dicom.ValueRepresentation.Code.OW_OB;

        /// <summary>
        /// Built from DT_ codes rather than value representations. DT_STR, DT_VSTR and DT_UID set
        /// bits 9, 10 and 12.
        /// </summary>
        private static readonly int maskIsStringDT = 1 << DT_STR | 1 << DT_VSTR | 1 << DT_UID;

        private static readonly int maskIsNumberVR = 1 << lornevia.data.dicom.ValueRepresentation.Code.DS | 1 << lornevia.data.dicom.ValueRepresentation.Code.IS | 1 << lornevia.data.dicom.ValueRepresentation.Code.FL | 1 << lornevia.data.dicom.ValueRepresentation.Code.FD | 1 << lornevia.data.dicom.ValueRepresentation.Code.SL | 1 << lornevia.data.dicom.ValueRepresentation.Code.SS | 1 << lornevia.data.dicom.ValueRepresentation.Code.UL | 1 << lornevia.data.dicom.ValueRepresentation.Code.US | 1 << lornevia.data.dicom.ValueRepresentation.Code.US_SS;

        private static readonly int maskIsNumberDT = 1 << DT_INT8 | 1 << DT_INT16 | 1 << DT_INT32 | 1 << DT_INT64 | 1 << DT_FLOAT | 1 << DT_DOUBLE;

        private static readonly int maskIsLocaleSpecific = 1 << lornevia.data.dicom.ValueRepresentation.Code.LO | 1 << lornevia.data.dicom.ValueRepresentation.Code.LT | 1 << lornevia.data.dicom.ValueRepresentation.Code.PN | 1 << lornevia.data.dicom.ValueRepresentation.Code.SH | 1 << lornevia.data.dicom.ValueRepresentation.Code.ST | 1 << lornevia.data.dicom.ValueRepresentation.Code.UT;

        /// <summary>
        /// A single shared read-only map backed by an empty HashMap, so callers can return it
        /// without allocating a new one.
        /// </summary>
        public static readonly Map EMPTY_MAP = java.util.Collections.unmodifiableMap(new java.util.HashMap());

        /// <summary>
        /// Joins the infospace's prefix for the attribute's infoset and the attribute name with a
        /// colon, giving a result shaped like prefix:name.
        /// </summary>
        public static String qname(lornevia.data.model.AttributeDefinition dad)
        {
            Infoset infoset = dad.getInfoset();
            return infoset.getInfospace().getPrefix(infoset) + ":" + dad.getName();
        }

        public static bool allowsBackslash(lornevia.data.dicom.ValueRepresentation vr)
        {
            return (maskAllowsBackslash & (1 << vr.intValue())) != 0;
        }

        public static bool isLocaleSpecific(lornevia.data.dicom.ValueRepresentation vr)
        {
            return (maskIsLocaleSpecific & (1 << vr.intValue())) != 0;
        }

        public static bool allowsTrimming(lornevia.data.dicom.ValueRepresentation vr)
        {
            return (maskAllowsTrimming & (1 << vr.intValue())) != 0;
        }

        public static bool isByteStream(lornevia.data.dicom.ValueRepresentation vr)
        {
            return (maskIsByteStream & (1 << vr.intValue())) != 0;
        }

        public static bool isNumberVR(lornevia.data.dicom.ValueRepresentation vr)
        {
            return (maskIsNumberVR & (1 << vr.intValue())) != 0;
        }

        /// <summary>
        /// Example: isStringDT(DT_UID) tests bit 12 (4096), which is set in the mask, so it returns
        /// true. isStringDT(DT_BULK) tests bit 11 and returns false.
        /// </summary>
        public static bool isStringDT(int type)
        {
            return (maskIsStringDT & (1 << type)) != 0;
        }

        public static bool isNumberDT(int type)
        {
            return (maskIsNumberDT & (1 << type)) != 0;
        }

        public abstract class CommandResult : AbstractAsyncResult
        {

            public readonly lornevia.toolkit.database.Schema.Table table;
            public readonly Object token;
            public readonly int capacity;

            /// <summary>
            /// The table must be non-null because its connection is queried right away. The
            /// capacity is read only once, so later changes on the connection are not reflected
            /// here.
            /// </summary>
            public CommandResult(Schema.Table table, Object token)
            {
                this.table = table;
                this.token = token;
                capacity = table.connection().getCapacity();
            }

            /// <summary>
            /// Returns the table's connection, so any two results on the same connection report the
            /// same identity object.
            /// </summary>
            public override Object identity()
            {
                return table.connection();
            }
        }
    }
}
