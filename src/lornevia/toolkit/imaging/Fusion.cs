/*
 * Client-side proxy for a remote fusion object that combines several display inputs, each
 * registered under an integer tag, using a selectable operation. Setters store the value locally
 * where a getter exists, then send a typed request built through the private Specific wrapper,
 * which chains pack calls and ends with send. Queries register a listener and pack the value
 * returned by addListener; the answer is decoded by constructReply into TagsReply or
 * ConstantReply, while incoming events and errors go through constructEvent and constructError.
 * Adding or removing inputs re-sends the whole handle/tag list, and Operation and Constant map
 * wire integers to named values.
 */
using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging
{
    public class Fusion : Proxy, Topology.DisplayExporter
    {
        private const int PRE_FUS_FINISH = 91;
        private const int PRE_FUS_OPCHANGE = 92;

        /// <summary>
        /// Maps each input display proxy to its boxed tag; updateTags serializes this map in full,
        /// so it is the single source for what the remote side is told.
        /// </summary>
        public Proxy.LinkMap inputs;

        public static Fusion newInstance(ImagingConnection toolkit) {

            Fusion fusion = new Fusion(toolkit);

            return fusion;
        }

        public Fusion(Connection connection) : base(connection, 133) {

            inputs = new Proxy.LinkMap(this, 2);
            // Both are local caches only; nothing is sent during construction, so the getters
            // report 0 and Unknown until the matching setter runs.
            delta = 0;
            operation = Operation.Unknown;
        }

        /// <summary>
        /// Events with any other type code yield null.
        /// </summary>
        public override Proxy.Event constructEvent(int type, ReadBuffer message) {
            switch (type) {
                case PRE_FUS_FINISH:
                    return new FinishEvent(this, message);
                case PRE_FUS_OPCHANGE:
                    return new OperationEvent(this, message);
                default:
                    return null;
            }
        }

        /// <summary>
        /// FUS_RTAGS and FUS_RCONS are the reply codes that answer getTags and getConstant; any
        /// other code yields null.
        /// </summary>
        public override Proxy.Reply constructReply(int type, ReadBuffer message) {
            switch (type) {
                case FUS_RTAGS:
                    return new TagsReply(this, message);
                case FUS_RCONS:
                    return new ConstantReply(this, message);
                default:
                    return null;
            }
        }

        public virtual void addFinishListener(Proxy.Listener listener) {
            addEventListener(PRE_FUS_FINISH, listener);
        }

        public virtual void removeFinishListener(Proxy.Listener listener) {
            removeEventListener(PRE_FUS_FINISH, listener);
        }

        public virtual void addOperationChangeListener(Proxy.Listener listener) {
            addEventListener(PRE_FUS_OPCHANGE, listener);
        }

        public virtual void removeOperationChangeListener(Proxy.Listener listener) {
            removeEventListener(PRE_FUS_OPCHANGE, listener);
        }

        /// <summary>
        /// A tag identifies at most one input here: a display already holding this tag is removed
        /// first, which sends its own tag update. Passing null therefore just drops whatever
        /// display held the tag, and the new pair is added and sent only when display is non-null,
        /// so one call can send two updates.
        /// </summary>
        public virtual void addInput(Proxy display, int tag) {
            if (containsInput(tag)) {
                removeInput(getInput(tag));
            }
            if (display != null) {
                inputs.put(display, new java.lang.Integer(tag));
                updateTags();
            }
        }

        public virtual void removeInput(Proxy display) {
            inputs.remove(display);
            updateTags();
        }

        /// <summary>
        /// Empties only the local map; unlike addInput and removeInput it sends no tag update.
        /// </summary>
        public virtual void clearInput() {
            inputs.clear();
        }

        public virtual bool containsInput(int tag) {
            return inputs.containsValue(new java.lang.Integer(tag));
        }

        public virtual bool containsInput(Proxy display) {
            return inputs.containsKey(display);
        }

        /// <summary>
        /// Linear scan over the map entries, returning the first display whose tag equals the
        /// argument, or null when no entry matches.
        /// </summary>
        public virtual Proxy getInput(int tag) {
            java.lang.Integer tagValue = new java.lang.Integer(tag);
            java.util.Set entries = inputs.entrySet();
            java.util.Iterator ii = entries.iterator();
            while (ii.hasNext()) {
                java.util.Map.Entry entry = (java.util.Map.Entry)ii.next();
                if (entry.getValue().Equals(tagValue)) {
                    object key = entry.getKey();
                    return (Proxy)key;
                }
            }
            return null;
        }

        private int delta;
        private const int FUS_DELTA_PRIORITY = 730;

        /// <summary>
        /// The cached value is what getDeltaPriority returns; it is never read back from the remote
        /// side.
        /// </summary>
        public virtual void setDeltaPriority(int delta) {
            this.delta = delta;
            new Specific(this, FUS_DELTA_PRIORITY).pack(delta).send();
        }

        public virtual int getDeltaPriority() {
            return delta;
        }

        private const int FUS_SET_TAGS = 731;

        /// <summary>
        /// Wire layout is the entry count followed by one handle/tag pair per entry, e.g. two
        /// inputs give [2, h1, t1, h2, t2]. Count and pairs both come from the same map, so they
        /// agree.
        /// </summary>
        private void updateTags() {
            new Specific(this, FUS_SET_TAGS)
                .pack(inputs.size())
                .packInputs(inputs)
                .send();
        }

        private const int FUS_GET_TAGS = 732;
        private const int FUS_RTAGS = 165;

        /// <summary>
        /// The answer arrives later as a TagsReply delivered to the listener registered here.
        /// </summary>
        public virtual void getTags(Proxy.Listener listener, object token) {
            new Specific(this, FUS_GET_TAGS).pack(addListener(listener, token)).send();
        }

        private const int FUS_SET_CONS = 735;

        /// <summary>
        /// Integers are widened and sent with the Double type tag, so setConstant(0, 5) transmits
        /// the value 5.0.
        /// </summary>
        public virtual void setConstant(int index, int val) {
            setConstant(index, (double)val);
        }

        public virtual void setConstant(int index, double val) {
            // Layout is index, Constant type tag, then the payload.
            new Specific(this, FUS_SET_CONS).pack(index).pack(Constant.Double.value).pack(val).send();
        }

        /// <summary>
        /// Chooses the type tag from the runtime type: int arrays and double arrays send their
        /// length before the elements, boxed Integer and Double send one value, and a string is
        /// parsed and sent as a Double. For example setConstant(2, new int[]{4, 5}) packs 2, the
        /// Integers tag, 2, then the array. A value of any other type sends nothing.
        /// </summary>
        public virtual void setConstant(int index, object val) {
            if (val is int[]) {
                int[] ints = (int[])val;
                new Specific(this, FUS_SET_CONS).pack(index).pack(Constant.Integers.value).pack(ints.Length).pack(ints).send();
            }
            else if (val is java.lang.Integer) {
                java.lang.Integer integer = (java.lang.Integer)val;
                new Specific(this, FUS_SET_CONS).pack(index).pack(Constant.Integer.value).pack(integer.intValue()).send();
            }
            else if (val is double[]) {
                double[] doubles = (double[])val;
                new Specific(this, FUS_SET_CONS).pack(index).pack(Constant.Doubles.value).pack(doubles.Length).pack(doubles).send();
            }
            else if (val is java.lang.Double) {
                java.lang.Double dbl = (java.lang.Double)val;
                new Specific(this, FUS_SET_CONS).pack(index).pack(Constant.Double.value).pack(dbl.doubleValue()).send();
            }
            else if (val is string) {
                new Specific(this, FUS_SET_CONS).pack(index).pack(Constant.Double.value).pack(java.lang.Double.parseDouble((string)val)).send();
            }
        }

        private const int FUS_GET_CONS = 736;
        private const int FUS_RCONS = 167;

        /// <summary>
        /// The answer arrives later as a ConstantReply, whose type tag selects how its payload is
        /// read.
        /// </summary>
        public virtual void getConstant(Proxy.Listener listener, object token) {
            new Specific(this, FUS_GET_CONS).pack(addListener(listener, token)).send();
        }

        private const int FUS_SET_OP = 733;

        /// <summary>
        /// The cached operation is what getOperation returns.
        /// </summary>
        public virtual void setOperation(Operation op) {
            operation = op;
            new Specific(this, FUS_SET_OP).pack(op.value).send();
        }

        private Operation operation = Operation.Unknown;

        public virtual Operation getOperation() {
            return operation;
        }

        /// <summary>
        /// Only the two fusion-specific major codes (1601 and 1602) get their own classes; every
        /// other code falls through to the base proxy.
        /// </summary>
        public override Proxy.Error constructError(int major, int minor, ReadBuffer message) {
            switch (major) {
                case BaseError.SourceMissing:
                    return new SourceMissingWarning(this, message);
                case BaseError.UnknownOperation:
                    return new UnknownOperationError(this, message);
                default:
                    return base.constructError(major, minor, message);
            }
        }

        /// <summary>
        /// Thin chaining wrapper around Proxy.Specific that returns itself from each pack so
        /// requests can be written as one expression; send must come last.
        /// </summary>
        private class Specific {

            public Specific(Fusion fusion, int type) {
                inner = new Proxy.Specific(fusion.me(), type);
            }

            private readonly Proxy.Specific inner;

            public virtual void send() {
                inner.send();
            }

            public virtual Specific pack(int[] value) {
                inner.pack(value);
                return this;
            }

            public virtual Specific pack(double value) {
                inner.pack(value);
                return this;
            }

            public virtual Specific pack(double[] value) {
                inner.pack(value);
                return this;
            }

            public virtual Specific pack(int value) {
                inner.pack(value);
                return this;
            }

            /// <summary>
            /// Writes each entry as the display's handle then its tag, matching the pair order
            /// TagsReply reads back.
            /// </summary>
            public virtual Specific packInputs(Proxy.LinkMap inputs) {
                java.util.Iterator ii = inputs.entrySet().iterator();
                while (ii.hasNext()) {
                    java.util.Map.Entry entry = (java.util.Map.Entry)ii.next();
                    Proxy display = (Proxy)entry.getKey();
                    java.lang.Integer tag = (java.lang.Integer)entry.getValue();
                    inner.pack(display.handle);
                    inner.pack(tag.intValue());
                }
                return this;
            }
        }

        /// <summary>
        /// Carries the operation named in the event's single integer; values with no registered
        /// Operation still produce one through Operation.lookup.
        /// </summary>
        public class FinishEvent : Proxy.Event {
            public readonly Operation op;

            public FinishEvent(Proxy source, ReadBuffer message) : base(source, message) {
                op = Operation.lookup(message.getInt());
            }
        }

        public class OperationEvent : Proxy.Event {
            public readonly Operation op;

            public OperationEvent(Proxy source, ReadBuffer message) : base(source, message) {
                op = Operation.lookup(message.getInt());
            }
        }

        /// <summary>
        /// The two arrays are parallel: ext_han[i] is the handle whose tag is tag[i].
        /// </summary>
        public class TagsReply : Proxy.Reply {
            public readonly int[] ext_han;
            public readonly int[] tag;

            public TagsReply(Proxy source, ReadBuffer message) : base(source, message) {
                // One leading integer is skipped before the count; readCount rejects a negative
                // count, and zero gives two empty arrays.
                message.skipInt();
                int count = readCount(message);
                System.Collections.Generic.List<int> handles = new System.Collections.Generic.List<int>();
                System.Collections.Generic.List<int> tags = new System.Collections.Generic.List<int>();
                for (int i = 0; i < count; i++) {
                    handles.Add(message.getInt());
                    tags.Add(message.getInt());
                }
                ext_han = handles.ToArray();
                tag = tags.ToArray();
            }
        }

        /// <summary>
        /// Type tags sent by setConstant and decoded by ConstantReply, one per supported payload
        /// shape.
        /// </summary>
        private sealed class Constant : Ordinal {
            private static java.util.Vector ordinals = new java.util.Vector();

            public static readonly Constant Integer = new Constant("Integer", 290);
            public static readonly Constant Double = new Constant("Double", 291);
            public static readonly Constant Integers = new Constant("Integer[]", 292);
            public static readonly Constant Doubles = new Constant("Double[]", 293);

            private Constant(string name, int value) : base(name, value, ordinals) {
            }

            public static Constant lookup(int value) {
                return (Constant)Ordinal.lookup(value, ordinals);
            }
        }

        public class ConstantReply : Proxy.Reply {
            public readonly object value;

            /// <summary>
            /// After skipping one integer, the type tag selects the payload: a boxed Integer, a
            /// boxed Double, or a counted int or double array. A tag that matches none of the four
            /// leaves value null.
            /// </summary>
            public ConstantReply(Proxy source, ReadBuffer message) : base(source, message) {
                message.skipInt();
                Constant type = Constant.lookup(message.getInt());
                if (type == Constant.Integer) {
                    value = new java.lang.Integer(message.getInt());
                }
                else if (type == Constant.Integers) {
                    int count = readCount(message);
                    System.Collections.Generic.List<int> ints = new System.Collections.Generic.List<int>();
                    for (int i = 0; i < count; i++) ints.Add(message.getInt());
                    value = ints.ToArray();
                }
                else if (type == Constant.Double) {
                    value = new java.lang.Double(message.getDouble());
                }
                else if (type == Constant.Doubles) {
                    // In this branch one further integer follows the count and is skipped before
                    // the doubles are read.
                    int count = readCount(message);
                    System.Collections.Generic.List<double> doubles = new System.Collections.Generic.List<double>();
                    message.skipInt();
                    for (int i = 0; i < count; i++) doubles.Add(message.getDouble());
                    value = doubles.ToArray();
                }
                else {
                    value = null;
                }
            }
        }

        /// <summary>
        /// Registry of operation codes. The nested classes group them by hundreds: Pass 101 to 109,
        /// Interleave 2xx, Windowed 3xx, Dither 4xx, Weight 5xx and Color 6xx.
        /// </summary>
        public class Operation : HashOrdinal {
            private static java.util.Vector ordinals = new java.util.Vector();

            public static readonly Operation Unknown = new Operation("unknown", -1);

            public Operation(string name, int value) : base(name, value, ordinals) {
            }

            /// <summary>
            /// Returns the integer that HashOrdinal.seek finds for the name, not an Operation
            /// instance.
            /// </summary>
            public static int lookup(string name) {
                return HashOrdinal.seek(name, ordinals);
            }

            /// <summary>
            /// An unregistered value is not rejected: it becomes a new Operation named by its
            /// decimal text, so lookup(999) returns an Operation named "999". The nested groups'
            /// static instances exist only once C# has initialized that nested class, so a lookup
            /// before then can fall back to this path.
            /// </summary>
            public static Operation lookup(int value) {
                object op = HashOrdinal.seek(value, ordinals);
                if (op is Operation) {
                    return (Operation)op;
                }
                else {
                    return new Operation(value.ToString(), value);
                }
            }

            // pass operation rule
            public sealed class Pass : Operation {
                private Pass(string name, int value) : base(name, value) { }

                public static readonly Pass _1 = new Pass("1", 101);
                public static readonly Pass _2 = new Pass("2", 102);
                public static readonly Pass _3 = new Pass("3", 103);
                public static readonly Pass _4 = new Pass("4", 104);
                public static readonly Pass _5 = new Pass("5", 105);
                public static readonly Pass _6 = new Pass("6", 106);
                public static readonly Pass _7 = new Pass("7", 107);
                public static readonly Pass _8 = new Pass("8", 108);
                public static readonly Pass _9 = new Pass("9", 109);
            }

            public sealed class Interleave : Operation {
                private Interleave(string name, int value) : base(name, value) { }

                public static readonly Interleave _2x = new Interleave("2x", 201);
                public static readonly Interleave _2y = new Interleave("2y", 202);
                public static readonly Interleave _2xy = new Interleave("2xy", 203);
                public static readonly Interleave _3x = new Interleave("3x", 211);
                public static readonly Interleave _3y = new Interleave("3y", 212);
                public static readonly Interleave _3xy = new Interleave("3xy", 213);
            }

            public sealed class Windowed : Operation {
                private Windowed(string name, int value) : base(name, value) { }

                /// <summary>
                /// The names encode parameters; Pass2 carries 301 and Interleave2xy carries 303.
                /// </summary>
                public static readonly Windowed Pass2 = new Windowed("1/1/0/0", 301);
                public static readonly Windowed Interleave2xy = new Windowed("2xy/2xy/5/5", 303);
            }

            public sealed class Dither : Operation {
                private Dither(string name, int value) : base(name, value) { }

                public static readonly Dither _2X2_2 = new Dither("2X2>2", 401);
                public static readonly Dither _4X4_2 = new Dither("4X4>2", 402);
            }

            public sealed class Weight : Operation {
                private Weight(string name, int value) : base(name, value) { }

                public static readonly Weight _2 = new Weight("2", 501);
                public static readonly Weight _3 = new Weight("3", 502);
            }

            public sealed class Color : Operation {
                private Color(string name, int value) : base(name, value) { }

                public static readonly Color RG = new Color("RG", 601);
                public static readonly Color RB = new Color("RB", 602);
                public static readonly Color GB = new Color("GB", 603);
                public static readonly Color RGB = new Color("RGB", 604);

                /// <summary>
                /// Hue-based combinations sit at 611 to 614, apart from the channel-mix values 601
                /// to 604.
                /// </summary>
                public static readonly Color HueBrightness = new Color("HueBrightness", 611);
                public static readonly Color HueSaturation1 = new Color("HueSaturation1", 612);
                public static readonly Color HueSaturation2 = new Color("HueSaturation2", 613);
                public static readonly Color HueSaturation3 = new Color("HueSaturation3", 614);
            }
        }

        /// <summary>
        /// Shared guard for every counted read; a negative value such as -3 throws
        /// InvalidDataException with the message "negative element count [-3]" instead of sizing a
        /// loop from it.
        /// </summary>
        private static int readCount(ReadBuffer message) {
            int count = message.getInt();
            if (count < 0) {
                throw new System.IO.InvalidDataException("negative element count [" + count + "]");
            }
            return count;
        }

        private const int FUS_PROP_BASE = 133000;
        /// <summary>
        /// Public property code, one above the private FUS_PROP_BASE.
        /// </summary>
        public const int FUS_PROP_MIN_MEM = 133001;

        /// <summary>
        /// Base for fusion-specific errors; the constants below are the major codes that
        /// constructError matches.
        /// </summary>
        public class BaseError : Proxy.BaseError {
            private const int PR_ERR_FUS = 1600;

            public const int SourceMissing = PR_ERR_FUS + 1;
            public const int UnknownOperation = PR_ERR_FUS + 2;

            public BaseError(Fusion owner, ReadBuffer message) : base(owner, message) {
            }
        }

        public class SourceMissingWarning : BaseError {

            public SourceMissingWarning(Fusion owner, ReadBuffer message) : base(owner, message) {
            }

            /// <summary>
            /// The minor code is appended to the text, so minor 3 yields "... missing source
            /// connection [3]".
            /// </summary>
            public override string specific() {
                return "... missing source connection [" + getMinor() + "]";
            }
        }

        public class UnknownOperationError : BaseError {

            public UnknownOperationError(Fusion owner, ReadBuffer message) : base(owner, message) {
            }

            /// <summary>
            /// Uses the same format as the warning above, with the minor code in brackets.
            /// </summary>
            public override string specific() {
                return "... unknown operation [" + getMinor() + "]";
            }
        }
    }
}
