/*
 * Wraps a message DataSet with the queue metadata kept beside it: priority, status and posting
 * time. Equals and GetHashCode compare only the message id, while compareTo orders by priority and
 * then posting time, so hash lookups and sorted order use different keys. Priority and status can
 * be changed later; the id, payload and posting time are fixed at construction. Source, target and
 * refid are read from the payload on each call.
 */
namespace lornevia.services.messaging
{
    using System;
    using com.ms.vjsharp.cor;
    using lornevia.util;
    using lornevia.toolkit;
    using lornevia.data.model;
    
    [JavaInterfaces("1;java/lang/Comparable;")]
    public class Envelope : java.lang.Comparable
    {
        private string messageId;
        private Message.Priority messagePriority;
        private Message.Status messageStatus;
        private long postedAt;
        private DataSet payload;
        /// <summary>
        /// Builds an envelope that holds only an id, with normal priority, unknown status and
        /// posting time 0; the payload stays unset, so the accessors that read the payload have no
        /// data here.
        /// </summary>
        public Envelope(string msgid)
        {
            this.messageId = msgid;
            this.messagePriority = Message.Priority.@normal;
            this.messageStatus = Message.Status.@unknown;
            postedAt = 0L;
        }
        public Envelope(DataSet message, long posted, Message.Priority priority, Message.Status status)
        {
            this.payload = message;
            // The id is the first msgid value in the payload, and it is all that Equals and
            // GetHashCode look at.
            this.messageId = message.getStringAt(Message.@msgid, 0);
            this.postedAt = posted;
            this.messagePriority = priority;
            this.messageStatus = status;
        }
        public override int GetHashCode()
        {
            return com.ms.vjsharp.lang.StringImpl.hashCode(this.messageId);
        }
        public override bool Equals(Object o)
        {
            return (o is Envelope && com.ms.vjsharp.lang.StringImpl.equals(this.messageId, ((Envelope)o).messageId));
        }
        [JavaFlags(17)]
        public DataSet message()
        {
            return this.payload;
        }
        [JavaFlags(17)]
        public string msgid()
        {
            return this.messageId;
        }
        [JavaFlags(17)]
        public string source()
        {
            // Null is passed as the default, so a payload with no source value gives null.
            return this.payload.getStringAt(Packet.@source, 0, null);
        }
        [JavaFlags(17)]
        public string target()
        {
            // Unlike source and refid, no default value is passed here.
            return this.payload.getStringAt(Message.@target, 0);
        }
        [JavaFlags(17)]
        public Message.Priority priority()
        {
            return this.messagePriority;
        }
        [JavaFlags(17)]
        public void priority(Message.Priority value)
        {
            this.messagePriority = value;
        }
        [JavaFlags(17)]
        public Message.Status status()
        {
            return this.messageStatus;
        }
        [JavaFlags(17)]
        public void status(Message.Status value)
        {
            this.messageStatus = value;
        }
        [JavaFlags(17)]
        public long posted()
        {
            return this.postedAt;
        }
        [JavaFlags(17)]
        public string refid()
        {
            return this.payload.getStringAt(Message.@refid, 0, null);
        }
        public virtual int compareTo(Object o)
        {
            // The argument must be an Envelope; any other type fails this cast.
            Envelope other = (Envelope)o;
            // Priority decides first and posting time only breaks ties, e.g. equal priorities
            // posted at 100 and 250 give -1 for the earlier one; comparing rather than subtracting
            // the longs keeps the sign right for any two values.
            int result = this.messagePriority.compareTo(other.messagePriority);
            if (result != 0) return result;
            return this.postedAt < other.postedAt ? -1 : (this.postedAt > other.postedAt ? 1 : 0);
        }
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this); Object result = base.MemberwiseClone();
            return result;
        }
        [JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
