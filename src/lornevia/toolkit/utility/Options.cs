/*
 * Holds an ordered list of keyed options whose values are boxed Integers or Floats, with booleans
 * stored as 1 or 0, and serializes them as fixed 12-byte records of key, type tag and value. add
 * appends even if the key is already present, while replace overwrites the first entry with that
 * key or appends. When the list is sealed, pack, totalBytes and toByteBuffer first append one
 * trailing OPT_END_KEY record, so the list itself grows. unpack rebuilds a list from a byte count,
 * and checksum runs Adler32 over the values.
 */
using System;

using lornevia.toolkit;

namespace lornevia.toolkit.utility
{
public class Options
{
    /// <summary>
    /// Order is kept and duplicate keys are allowed; seek, indexOf, remove and replace all act on
    /// the first entry with a key.
    /// </summary>
    private java.util.ArrayList options;
/** Sealed boolean flag. */
    private readonly bool isSealed;
    /// <summary>
    /// Used as both key and value of the end marker that seal appends.
    /// </summary>
    public const int OPT_END_KEY = -1;

    /// <summary>
    /// Each Option is copied into a fresh list, so a later add or remove on either Options leaves
    /// the other unchanged; the boxed values are shared. A null inner gives an empty list.
    /// </summary>
    public Options(java.util.ArrayList inner, bool seal)
    {
        isSealed = seal;
        options = new java.util.ArrayList();
        if (inner != null) {
            for (int i = 0; i < inner.size(); i++)
                options.add(new Option((Option)(inner.get(i))));
        }
    }
    /// <summary>
    /// Keeps the source's seal flag, whereas the next constructor sets it explicitly.
    /// </summary>
    public Options(Options options) :
        this(options.options, options.isSealed)
    {
    }
    public Options(Options options, bool seal) :
        this(options.options, seal)
    {
    }
/** Create a new (possibly sealed) empty Options. By default, a
        sealed (i.e., non-extendable) Options is generated. */
    public Options(bool seal) :
        this((java.util.ArrayList)null, seal)
    {
    }
/** Create a new sealed empty Options. <p> Note that, by default,
        the Options is sealed and so can not be extended. If you do not
        want to block later additions to the Options, then you should use
        Options(boolean) to non-sealed Options explicitly. */
    public Options() :
        this((java.util.ArrayList)null, true)
    {
    }
    public virtual Options clear()
    {
        options.clear();
        return this;
    }
    public virtual Options add(int key, float value)
    {
        options.add(new Option(key, value));
        return this;
    }
    public virtual Options add(int key, int value)
    {
        options.add(new Option(key, value));
        return this;
    }
    /// <summary>
    /// Booleans become Integer options of 1 or 0, so get returns an Integer, not a boolean.
    /// </summary>
    public virtual Options add(int key, bool value)
    {
        options.add(new Option(key, (value) ? (1) : (0)));
        return this;
    }
    /// <summary>
    /// Removes only the first match. The loop stops right after removing it because an ArrayList
    /// changed during iteration makes the iterator's next call throw.
    /// </summary>
    public virtual Options remove(int key)
    {
        java.util.Iterator ix = options.iterator();
        int i = 0;
        while (ix.hasNext()) {
            Option o = (Option)(ix.next());
            if (o.key == key) {
                options.remove(i);
                break;
            }
            i++;
        }
        return this;
    }
    public virtual int indexOf(int key)
    {
        java.util.Iterator ix = options.iterator();
        int i = 0;
        while (ix.hasNext()) {
            Option o = (Option)(ix.next());
            if (o.key == key)
                return i;
            i++;
        }
        return -1;
    }
    /// <summary>
    /// Replaces the first match in place, keeping its position, or appends if none. Example:
    /// [(5,1),(7,2)] with replace(5,9) becomes [(5,9),(7,2)].
    /// </summary>
    public Options replace(int key, int value)
    {
        Option o = new Option(key, value);
        int i = indexOf(key);
        if (i < 0)
            options.add(o);
        else
            options.set(i, o);
        return this;
    }
    public Options replace(int key, float value)
    {
        Option o = new Option(key, value);
        int i = indexOf(key);
        if (i < 0)
            options.add(o);
        else
            options.set(i, o);
        return this;
    }
    public Options replace(int key, bool flag)
    {
        return replace(key, (flag) ? (1) : (0));
    }
    private Options replace(Option src)
    {
        Option o = new Option(src);
        int i = indexOf(o.key);
        if (i < 0)
            options.add(o);
        else
            options.set(i, o);
        return this;
    }
    /// <summary>
    /// Upserts each of other's options in their order, copying them, so later changes to other do
    /// not reach this list.
    /// </summary>
    public Options replace(Options other)
    {
        java.util.Iterator ox = other.options.iterator();
        while (ox.hasNext())
            replace((Option)(ox.next()));
        return this;
    }
    public int size()
    {
        return options.size();
    }
    public Option[] toArray(Option[] arr)
    {
        return (Option[])(options.toArray(arr));
    }
    public Option seek(int key)
    {
        java.util.Iterator ix = options.iterator();
        while (ix.hasNext()) {
            Option o = (Option)(ix.next());
            if (o.key == key)
                return o;
        }
        return null;
    }
    /// <summary>
    /// Returns the boxed java.lang.Integer or java.lang.Float, or null when the key is absent.
    /// </summary>
    public Object get(int key)
    {
        Option o = seek(key);
        return (o != null) ? (o.value) : (null);
    }
/** Pad the cached options with OPT_END_KEY, if not already padded.
        @see OPT_END_KEY */
    private void seal()
    {
        // Unsealed lists never get an end marker.
        if (!isSealed)
            return;
        // Checking the last entry keeps repeated pack or totalBytes calls from adding a second
        // marker: [(3,1)] becomes [(3,1),(-1,-1)] once and stays that way.
        int k = options.size();
        if (k > 0) {
            Option o = (Option)(options.get(k - 1));
            if (o.key == OPT_END_KEY)
                return;
        }
        add(OPT_END_KEY, OPT_END_KEY);
    }
/** Serialize the options in the (sealed) Options to the specified
        network message and return it. */
    public WriteBuffer pack(WriteBuffer message)
    {
        // Sealing here changes the list, so size() is one larger after the first pack of a sealed
        // Options.
        this.seal();
        java.util.Iterator ix = options.iterator();
        while (ix.hasNext())
            ((Option)(ix.next())).pack(message);
        return message;
    }
    public java.nio.ByteBuffer pack(java.nio.ByteBuffer message)
    {
        this.seal();
        java.util.Iterator ix = options.iterator();
        while (ix.hasNext())
            ((Option)(ix.next())).pack(message);
        return message;
    }
    public virtual java.nio.ByteBuffer toByteBuffer()
    {
        // totalBytes seals first, so the buffer is sized to include the end marker that pack then
        // writes.
        int nbytes = this.totalBytes();
        java.nio.ByteBuffer buffer = java.nio.ByteBuffer.allocate(nbytes).
        order(java.nio.ByteOrder.nativeOrder());
        pack(buffer);
        return buffer;
    }
/** Determine the total number of bytes required to represent the
     * (sealed) Options. */
    public int totalBytes()
    {
        this.seal();
        int nbytes = 0;
        java.util.Iterator ix = options.iterator();
        while (ix.hasNext()) {
            ix.next();
            // Every option takes the same 12 bytes, so two options plus the marker come to 36.
            nbytes += Option.totalBytes();
        }
        return nbytes;
    }
/** Convert the Options in the network message to a local options
        list. */
    public static Options unpack(ReadBuffer buffer, int totalBytes)
    {
        // Reads 12-byte records until the count is used up: 36 bytes yields three options. The
        // result comes from new Options() and is therefore sealed, but a marker read from the
        // buffer stays last, so seal will not add another.
        int m = totalBytes;
        Options ox = new Options();
        while (m > 0) {
            Option o = Option.read(buffer);
            ox.options.add(o);
            m -= Option.totalBytes();
        }
        return ox;
    }
/** Returns a checksum on the options list based upon the Adler32
        checksum algorithm. */
    public virtual long checksum()
    {
        // Covers only the values, in list order; keys and type tags do not enter the sum. seal is
        // not called, so the marker counts only if the list was already sealed.
        java.util.zip.Adler32 checksum = new java.util.zip.Adler32();
        java.util.Iterator ix = options.iterator();
        while (ix.hasNext()) {
            Option o = (Option)(ix.next());
            o.update(checksum);
        }
        return checksum.getValue();
    }

    public new virtual Object MemberwiseClone()
    {
        com.ms.vjsharp.lang.ObjectImpl.clone(this);
        return base.MemberwiseClone();
    }
    public override String ToString()
    {
        return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
    }
    /// <summary>
    /// An immutable pair of an int key and a boxed Integer or Float value.
    /// </summary>
    public sealed class Option
    {
        /// <summary>
        /// Type tags are written between the key and the value, and read tells the two value kinds
        /// apart by them.
        /// </summary>
        private const int OPT_INT = 21;
        private const int OPT_FLT = 29;
        public readonly int key;
        public readonly Object value;
        private const int szCARD32 = 4;
        private Option(int key, Object value)
        {
            this.key = key;
            this.value = value;
        }
        public Option(int key, float value) :
            this(key, new java.lang.Float(value))
        {
        }
        public Option(int key, int value) :
            this(key, new java.lang.Integer(value))
        {
        }
        public Option(Option o)
        {
            key = o.key;
            value = o.value;
        }
        /// <summary>
        /// Record layout is key, tag, value; any value that is not an Integer is written as a
        /// Float.
        /// </summary>
        public void pack(WriteBuffer message)
        {
            message.putInt(key);
            if (value is java.lang.Integer) {
                message.putInt(OPT_INT);
                message.putInt(((java.lang.Integer)value).intValue());
            } else {
                message.putInt(OPT_FLT);
                message.putFloat((((java.lang.Float)value).floatValue()));
            }
        }
        public void pack(java.nio.ByteBuffer message)
        {
            message.putInt(key);
            if (value is java.lang.Integer) {
                message.putInt(OPT_INT);
                message.putInt(((java.lang.Integer)value).intValue());
            } else {
                message.putInt(OPT_FLT);
                message.putFloat((((java.lang.Float)value).floatValue()));
            }
        }
        /// <summary>
        /// Key, tag and value are three 4-byte fields, so every option takes 12 bytes whatever its
        /// type.
        /// </summary>
        public static int totalBytes()
        {
            const int nbytes = ((3) * 4);
            return nbytes;
        }
        public static Option read(ReadBuffer buffer)
        {
            int k = buffer.getInt();
            int t = buffer.getInt();
            // Any tag other than the two known ones gives null.
            switch (t) {
            case OPT_INT: {
                return new Option(k, buffer.getInt());
            }

            case OPT_FLT: {
                return new Option(k, buffer.getFloat());
            }

            default: {
                return null;
            }
            }
        }
/** Update the passed Adler32 checksum with the contents of this
            Option. */
        public void update(java.util.zip.Adler32 checksum)
        {
            // Adler32.update(int) adds only the low byte, so each of the four bytes of the value
            // is added in turn.
            if (value is java.lang.Integer)
                updateInt(checksum, ((java.lang.Integer)value).intValue());
            else
                updateInt(checksum, java.lang.Float.floatToIntBits
                (((java.lang.Float)value).floatValue()));
        }
        /// <summary>
        /// Feeds the high byte first. Example: 0x01020304 feeds 1, 2, 3, then 4, since each update
        /// keeps only the low 8 bits of its argument.
        /// </summary>
        private static void updateInt(java.util.zip.Adler32 checksum, int v)
        {
            checksum.update(v >> 24);
            checksum.update(v >> 16);
            checksum.update(v >> 8);
            checksum.update(v);
        }

        public new Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        public override String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
}
