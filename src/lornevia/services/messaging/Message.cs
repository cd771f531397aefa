/*
 * Message defines the tags, enums and date format for messages on the bus. Message itself only
 * adds tag constants on top of Packet. The nested Priority and Status enums turn names into values
 * and back through fromString and ToString, and the persistence code depends on that round trip.
 * The shared dateFormat turns post and completion times to and from text.
 */
namespace lornevia.services.messaging
{
    using System;
    using com.ms.vjsharp.cor;
    using lornevia.util;
    using lornevia.toolkit;
    using lornevia.data.model;
    using lornevia.xml;

    /// <summary>
    /// Message extends Packet with the tags for target, priority, status, ids, times and body.
    /// </summary>
    public class Message : Packet
    {
        /// <summary>
        /// Each tag and definition is looked up from Bus once, when the class is initialised.
        /// Fields marked new hide any inherited members with the same names.
        /// </summary>
        public new static readonly DataSetDefinition def = Bus.def("Message");
        public new static readonly int target = Bus.tag("target");
        public new static readonly int priority = Bus.tag("priority");
        public new static readonly int status = Bus.tag("status");
        public new static readonly int msgid = Bus.tag("msgid");
        public new static readonly int refid = Bus.tag("refid");
        public new static readonly int posted = Bus.tag("posted");
        public new static readonly int completed = Bus.tag("completed");
        public new static readonly int body = Bus.tag("body");
        /// <summary>
        /// The pattern gives fourteen digits (year, month, day, 24-hour hour, minute, second), then
        /// a dot and three millisecond digits. DbsProvider formats and parses the posted and
        /// completed columns with it.
        /// </summary>
        public new static readonly java.text.DateFormat dateFormat = new java.text.SimpleDateFormat("yyyyMMddHHmmss.SSS");
        public Message()
            : base()
        {
        }
        
        #region Priority

        /// <summary>
        /// Priority values are low 0, normal 1 and high 2. Envelope sorts by this comparison, so
        /// low sorts ahead of high.
        /// </summary>
        [JavaInterfaces("1;java/lang/Comparable;")]
        [JavaFlags(57)]
        sealed public class Priority : IntEnum, java.lang.Comparable
        {
            public new static readonly Priority low = new Priority("low", 0);
            public new static readonly Priority @normal = new Priority("normal", 1);
            public new static readonly Priority high = new Priority("high", 2);

            private Priority(string name, int value)
                : base(name, value)
            {
            }

            /// <summary>
            /// Matching ignores case, and a null or unknown name maps to normal, so parsing a
            /// priority never fails.
            /// </summary>
            public new static Priority fromString(string name)
            {
                // Each name is compared against the constant's ToString(), and normal is tested
                // first. For example, "HIGH" gives high, while "urgent" falls through every test
                // and gives normal.
                return
                    name == null ? normal :
                        com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(normal.ToString(), name) ? normal :
                            com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(high.ToString(), name) ? high :
                                com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(low.ToString(), name) ? low :
                                    normal;
            }

            /// <summary>
            /// The comparison is by int value, so the ordering follows the values given to low,
            /// normal and high.
            /// </summary>
            public int compareTo(object o)
            {
                Priority p = (Priority)o;
                // The values range from 0 to 2, so the difference stays between -2 and 2. For
                // example, high compared with low gives 2 - 0 = 2.
                return this.intValue() - p.intValue();
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override Object MemberwiseClone()
            {
                // The ObjectImpl.clone call runs before the copy, and its result is discarded. The
                // object returned is the shallow copy made by the base MemberwiseClone.
                com.ms.vjsharp.lang.ObjectImpl.clone(this); Object result = base.MemberwiseClone();
                return result;
            }
        }

        #endregion

        #region Status

        /// <summary>
        /// Status does not implement Comparable, so its values carry no ordering that Envelope
        /// uses.
        /// </summary>
        [JavaFlags(57)]
        sealed public class Status : IntEnum
        {
            public new static readonly Status unknown = new Status("unknown", 0);
            public new static readonly Status pending = new Status("pending", 1);
            public new static readonly Status suspended = new Status("suspended", 2);
            public new static readonly Status completed = new Status("completed", 3);

            private Status(string name, int value)
                : base(name, value)
            {
            }

            /// <summary>
            /// Unlike Priority, a null or unrecognised name maps to unknown here rather than to a
            /// default state.
            /// </summary>
            public new static Status fromString(string name)
            {
                // For example, "Completed" gives completed, and "done" gives unknown. A stored
                // status with no text is therefore read back as unknown, not as completed.
                return
                    com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(pending.ToString(), name) ? pending :
                        com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(completed.ToString(), name) ? completed :
                            com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(suspended.ToString(), name) ? suspended :
                                unknown;
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this); Object result = base.MemberwiseClone();
                return result;
            }
        }

        #endregion
    }
}
