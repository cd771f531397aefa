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
        public new static readonly DataSetDefinition def;
        public new static readonly int target;
        public new static readonly int priority;
        public new static readonly int status;
        public new static readonly int msgid;
        public new static readonly int refid;
        public new static readonly int posted;
        public new static readonly int completed;
        public new static readonly int body;
        public new static readonly java.text.DateFormat dateFormat;
        public Message()
            : base()
        {
        }
        
        #region Priority

        [JavaInterfaces("1;java/lang/Comparable;")]
        [JavaFlags(57)]
        sealed public class Priority : IntEnum, java.lang.Comparable
        {
            public new static readonly Priority low;
            public new static readonly Priority @normal;
            public new static readonly Priority high;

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
                return this.intValue() - p.intValue();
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

        #region Status

        [JavaFlags(57)]
        sealed public class Status : IntEnum
        {
            public new static readonly Status unknown;
            public new static readonly Status pending;
            public new static readonly Status suspended;
            public new static readonly Status completed;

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
