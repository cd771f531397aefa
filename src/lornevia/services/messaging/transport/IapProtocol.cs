namespace lornevia.services.messaging.transport {
    /// <summary>
    /// Computing symbollics of the IMS Access Protocol.
    /// Reference: IMS V8 Toolkit User Guide.
    /// </summary>
    public interface IapProtocol {
        /// <summary>
        /// Width of each 32-bit field in the PDU layout below. The header packs a 2-byte
        /// majorVersion at offset 0, a 2-byte minorVersion at 2 and a 4-byte bodyLength at 4,
        /// giving 2 + 2 + 4 = 8 = IAP_HEADER_SIZE. From IAP_OFF_EXTHAN onward, each field is
        /// INT32_BYTES wide: extended flags at 8, type at 12, secondary key at 16 and size at 20.
        /// The body therefore starts at 20 + 4 = 24, which is IAP_OFF_PAYLOAD and also
        /// IAP_INITIAL_SIZE, the smallest PDU with no body. Adding a field before the payload
        /// shifts IAP_OFF_PAYLOAD and IAP_INITIAL_SIZE by 4, so both must be changed together. The
        /// DSB message ids are offsets from IAP_DSB_MESS_BASE: bind is base + 0 = 2048, bind reply
        /// is base + 1, transaction is base + 2 and base + 3, and pre-available is base + 4 = 2052.
        /// Some numbers repeat across groups, for example IAP_XCONNECT and IAP_CONN_EXT_MSG are
        /// both 2. A value therefore only has meaning together with the field it is read from, not
        /// on its own.
        /// </summary>
        public const int INT32_BYTES = 4;

        /// <summary>IMS Access Protocol header size in bytes</summary>
        public const int IAP_HEADER_SIZE = 8;
        /// <summary>IMS Access Protocol simplest PDU size in bytes</summary>
        public const int IAP_INITIAL_SIZE = 24;

        /// <summary>IMS Access Protocol offset to majorVersion</summary>
        public const int IAP_OFF_MAJOR = 0;
        /// <summary>IMS Access Protocol offset to minorVersion</summary>
        public const int IAP_OFF_MINOR = 2;
        /// <summary>IMS Access Protocol offset to bodyLength</summary>
        public const int IAP_OFF_LENGTH = 4;
        /// <summary>IMS Access Protocol offset to extendedPDU flags</summary>
        public const int IAP_OFF_EXTHAN = 8;
        /// <summary>IMS Access Protocol offset to PDU type</summary>
        public const int IAP_OFF_TYPE = 12;
        /// <summary>IMS Access Protocol offset to secondary type</summary>
        public const int IAP_OFF_KEY = 16;
        /// <summary>IMS Access Protocol offset to PDU size</summary>
        public const int IAP_OFF_SIZE = 20;
        /// <summary>IMS Access Protocol offset to body content</summary>
        public const int IAP_OFF_PAYLOAD = 24;

        /// <summary>IMS Access Protocol connect request pdu type</summary>
        public const int IAP_YCONNECT = 1;
        /// <summary>IMS Access Protocol connect reply PDU type</summary>
        public const int IAP_XCONNECT = 2;
        /// <summary>IMS Access Protocol connect request extended
        /// handle range</summary>
        public const int IAP_CONN_EXT_MSG = 2;

        /// <summary>IMS Access Protocol event PDU type</summary>
        public const int IAP_EVENT = 4;
        /// <summary>IMS Access Protocol error PDU type</summary>
        public const int IAP_ERROR = 5;
        /// <summary>IMS Access Protocol reply extended handle range</summary>
        public const int IAP_R_O_QUERY_EXT_HAN_RANGE = 6;

        /// <summary>IMS Access Protocol service message reply PDU type</summary>
        public const int IAP_R_MESS = 12;

        /// <summary>IMS Access Protocol create object request PDU type  </summary>
        public const int IAP_O_CREATE = 101;
        /// <summary>IMS Access Protocol destroy object request PDU type</summary>
        public const int IAP_O_DESTROY = 102;
        /// <summary>IMS Access Protocol select object request PDU type</summary>
        public const int IAP_O_SELECT = 104;

        /// <summary>IMS Access Protocol object service message request
        /// PDU type</summary>
        public const int IAP_O_MESS = 106;

        /// <summary>IMS Access Protocol query reply handle
        /// range request PDU type</summary>
        public const int IAP_O_QUERY_EXT_HAN_RANGE = 110;

        /// <summary>IMS Access Protocol shutdown service request PDU type</summary>
        public const int IAP_S_SHUTDOWN = 301;
        /// <summary>IMS Access Protocol flush object request PDU type</summary>
        public const int IAP_S_FLUSH = 303;

        /// <summary>IMS Access Protocol DSB server process pdu type</summary>
        public const int IAP_DSB_SERVER = 128;

        /// <summary>IMS Access Protocol major version number of IMS/DSB</summary>
        public const int IAP_DSB_MAJOR_VERSION = 3;
        
        /// <summary>IMS Access  Protocol minor version number of IMS/DSB</summary>
        public const int IAP_DSB_MINOR_VERSION = 8;
        
        /// <summary>IMS Access Protocol IMS/DSB request message base</summary>
        public const int IAP_DSB_MESS_BASE = 2048;
        /// <summary>IMS Access Protocol IMS/DSB bind request PDU id</summary>
        public const int IAP_DSB_O_BIND = 2048;
        /// <summary>IMS Access Protocol IMS/DSB bind reply PDU type</summary>
        public const int IAP_DSB_R_BIND = 2049;
        /// <summary>IMS Access Protocol IMS/DSB transaction request
        ///  PDU type</summary>
        public const int IAP_DSB_O_TRANSACT = 2050;
        /// <summary>IMS Access Protocol IMS/DSB transaction reply
        /// PDU type</summary>
        public const int IAP_DSB_R_TRANSACT = 2051;
        /// <summary>IMS Access Protocol IMS/DSB PDU type notify</summary>
        public const int IAP_DSB_PRE_AVAILABLE = 2052;

        /// <summary>IMS Access Protocol IMS/DSB domain size</summary>
        public const int IAP_DSB_DOMAIN_SIZE = 65536;
    }
}
