/*
 * Holds integer constants for the database toolkit: a server identifier, version 3.8, and codes
 * from 1000 to 1022.
 */
namespace lornevia.toolkit.database
{
    using com.ms.vjsharp.lang;
    using lornevia.util;

    public sealed class Catalog : lornevia.toolkit.Catalog
    {
        public const int IAP_DB_SERVER = 3;

        public const int DB_MAJOR_VERSION = 3;

        public const int DB_MINOR_VERSION = 8;

        /// <summary>
        /// DB_FOLDER through DB_SNMAN run from 1003 to 1012 without gaps.
        /// </summary>
        public const int DB_FOLDER = 1003;

        public const int DB_DATA = 1004;

        public const int DB_TABLE = 1005;

        public const int DB_RECMAN = 1006;

        public const int DB_INDEXMAN = 1007;

        public const int DB_FILESYS = 1008;

        public const int DB_VSPACE = 1009;

        public const int DB_TRANSACTION = 1010;

        public const int DB_SESSION = 1011;

        public const int DB_SNMAN = 1012;

        /// <summary>
        /// The DB_EXTHAN_ codes count down from 1022 to 1009, skipping 1014, and four of them equal
        /// other codes: 1012 is also DB_SNMAN, 1011 DB_SESSION, 1010 DB_TRANSACTION and 1009
        /// DB_VSPACE, so a value alone does not tell which constant it came from.
        /// </summary>
        public const int DB_EXTHAN_TABLE = 1022;

        public const int DB_EXTHAN_SCHEME = 1021;

        public const int DB_EXTHAN_REF = 1020;

        public const int DB_EXTHAN_USER = 1019;

        public const int DB_EXTHAN_CONFIG = 1018;

        public const int DB_EXTHAN_RECMAN = 1017;

        public const int DB_EXTHAN_INDEXMAN = 1016;

        public const int DB_EXTHAN_FILESYS = 1015;

        public const int DB_EXTHAN_VSPACE = 1013;

        public const int DB_EXTHAN_SNMAN = 1012;

        public const int DB_EXTHAN_VS = 1011;

        public const int DB_EXTHAN_VSREF = 1010;

        public const int DB_EXTHAN_ERROR = 1009;

        public const int DB_REPLY_BASE = 1000;

        public Catalog()
        {
        }

        public object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }
    }
}
