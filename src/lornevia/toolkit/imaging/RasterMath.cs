/*
 * A proxy for a raster arithmetic node: each setter encodes its arguments into a message through
 * the nested Specific helper, tagged with one of the RM_ constants, and sends it. Operations,
 * exception kinds, policies and parameter types are ordinal objects, and their integer values are
 * what the messages carry. setDeltaPriority and addInput update local state (the delta field and
 * the inputs LinkMap) and then send. removeInput and clearInputs change only the local map.
 * setOperation, setParameter and setException only send. The getters and hasInput answer from the
 * cached fields without sending anything.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using java.lang;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using java.io;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.toolkit.imaging
{
    /// <summary>
    /// The class implements Topology.RasterExporter, so it can itself be passed as an input to
    /// another node's addInput, which casts it to Proxy to read its handle.
    /// </summary>
    [JavaInterfaces("1;lornevia/toolkit/imaging/Topology+RasterExporter;")]
    public sealed class RasterMath : Proxy, Topology.RasterExporter
    {
        /// <summary>
        /// Message type tag used by setDeltaPriority; the message carries the single delta value.
        /// </summary>
        private const int RM_DELTA_PRIORITY = 720;
        [JavaFlags(0)]
        public int delta;
        /// <summary>
        /// Message type tag used by addInput; the message carries the exporter handle followed by
        /// the position.
        /// </summary>
        private const int RM_INPUT_NUM = 721;
        [JavaFlags(0)]
        public Proxy.LinkMap inputs;
        private const int RM_SET_OP = 722;
        [JavaFlags(0)]
        public RasterMath.Operation op;
        /// <summary>
        /// Message type tag shared by all three setParameter overloads.
        /// </summary>
        private const int RM_SET_CONS = 724;
        /// <summary>
        /// Message type tag used by setException.
        /// </summary>
        private const int RM_SET_EXCEPT = 726;
        /// <summary>
        /// Forwards to the constructor, which accepts the wider Connection type that
        /// ImagingConnection converts to.
        /// </summary>
        public static RasterMath newInstance(ImagingConnection connection)
        {
            return new RasterMath(connection);
        }

        /// <summary>
        /// getType returns the same code that is passed to the base constructor here, so a change
        /// to one should be made to the other.
        /// </summary>
        [JavaFlags(0)]
        public RasterMath(Connection connection)
            : base(connection, 119)
        {
            this.delta = 0;
            this.inputs = new LinkMap(this, 1);
            this.op = RasterMath.Operation.Unknown;
        }

        public override int getType()
        {
            return 119;
        }

        /// <summary>
        /// Caches the value first, then sends it as one int under RM_DELTA_PRIORITY.
        /// </summary>
        public void setDeltaPriority(int delta)
        {
            this.delta = delta;
            new RasterMath.Specific(this, RM_DELTA_PRIORITY).pack(delta).send();
        }

        public int getDeltaPriority()
        {
            return this.delta;
        }

        /// <summary>
        /// The cast to Proxy means ras must be a Proxy instance, or it throws InvalidCastException
        /// before anything is sent. For example, addInput(src, 2) stores src→2 and sends src's
        /// handle followed by 2.
        /// </summary>
        public void addInput(Topology.RasterExporter ras, int posn)
        {
            this.inputs.put(ras, new java.lang.Integer(posn));
            new RasterMath.Specific(this, RM_INPUT_NUM).pack(((Proxy)ras).handle).pack(posn).send();
        }

        /// <summary>
        /// Only the local entry is removed; unlike addInput, no message is sent.
        /// </summary>
        public void removeInput(Topology.RasterExporter ras)
        {
            this.inputs.remove(ras);
        }

        public bool hasInput(Topology.RasterExporter ras)
        {
            return this.inputs.containsKey(ras);
        }

        public void clearInputs()
        {
            this.inputs.clear();
        }

        /// <summary>
        /// Sends only the operation's integer value. Single operations use 1 to 13 and Double
        /// operations use 101 to 109, so Operation.Double.Add sends 101 and Operation.Single.Add
        /// sends 3.
        /// </summary>
        public void setOperation(RasterMath.Operation op)
        {
            new RasterMath.Specific(this, RM_SET_OP).pack(op.value).send();
        }

        /// <summary>
        /// The message holds the index, then a type tag (Parameter.Integer, value 0), then the
        /// value, so the receiver can tell which form the last field takes.
        /// </summary>
        public void setParameter(int index, int value)
        {
            new RasterMath.Specific(this, RM_SET_CONS).pack(index).pack(RasterMath.Parameter.Integer.value).pack(value).send();
        }

        public void setParameter(int index, double value)
        {
            new RasterMath.Specific(this, RM_SET_CONS).pack(index).pack(RasterMath.Parameter.Double.value).pack(value).send();
        }

        /// <summary>
        /// The float is widened to double and tagged Parameter.Double, so it arrives in the same
        /// form as the double overload; setParameter(0, 0.5f) sends 0, 1, 0.5.
        /// </summary>
        public void setParameter(int index, float value)
        {
            new RasterMath.Specific(this, RM_SET_CONS).pack(index).pack(RasterMath.Parameter.Double.value).pack((double)value).send();
        }

        /// <summary>
        /// Sends the exception's value and then the policy's value. For example,
        /// Exception.DivideByZero with Policy.DivideByZero.Zero sends 1 then 3.
        /// </summary>
        public void setException(RasterMath.Exception exception, RasterMath.Policy policy)
        {
            new RasterMath.Specific(this, RM_SET_EXCEPT).pack(exception.value).pack(policy.value).send();
        }

        /// <summary>
        /// An open ordinal type: the public constructor passes the shared ordinals vector to the
        /// base, and both lookup methods search that same vector.
        /// </summary>
        [JavaFlags(41)]
        public class Operation : HashOrdinal
        {
            /// <summary>
            /// Declared before Unknown because static initialisers run in textual order, so the
            /// vector already exists when Unknown's constructor hands it to the base.
            /// </summary>
            private static java.util.Vector ordinals = new java.util.Vector();
            /// <summary>
            /// The placeholder value the constructor assigns to RasterMath.op.
            /// </summary>
            public static readonly RasterMath.Operation Unknown = new Operation("Unknown", -1);
            public Operation(string name, int value)
                : base(name, value, ordinals)
            {
            }

            /// <summary>
            /// Maps a name to its integer value through HashOrdinal.seek over the shared vector.
            /// </summary>
            public static int lookup(string name)
            {
                return HashOrdinal.seek(name, ordinals);
            }

            /// <summary>
            /// When seek does not return an Operation, a new one is built with the number as its
            /// name. For example, lookup(42) yields an Operation named "42" with value 42. That new
            /// instance is also constructed with ordinals.
            /// </summary>
            public static RasterMath.Operation lookup(int value)
            {
                object obj = HashOrdinal.seek(value, ordinals);
                RasterMath.Operation operation;
                if (obj is RasterMath.Operation)
                {
                    operation = (RasterMath.Operation)obj;
                }

                else
                {
                    operation = new RasterMath.Operation(StringImpl.valueOf(value), value);
                }

                return operation;
            }

            /// <summary>
            /// A closed set: the private constructor means only these thirteen constants, valued 1
            /// to 13, can exist.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Single : RasterMath.Operation
            {
                public static readonly RasterMath.Operation.Single Identity = new Single("Identity", 1);
                public static readonly RasterMath.Operation.Single Set = new Single("Set", 2);
                public static readonly RasterMath.Operation.Single Add = new Single("Add", 3);
                public static readonly RasterMath.Operation.Single Subtract = new Single("Subtract", 4);
                public static readonly RasterMath.Operation.Single Multiply = new Single("Multiply", 5);
                public static readonly RasterMath.Operation.Single Reciprocate = new Single("Reciprocate", 6);
                public static readonly RasterMath.Operation.Single Divide = new Single("Divide", 7);
                public static readonly RasterMath.Operation.Single ScaledAddition = new Single("ScaledAddition", 8);
                public static readonly RasterMath.Operation.Single Clip = new Single("Clip", 9);
                public static readonly RasterMath.Operation.Single Absolute = new Single("Absolute", 10);
                public static readonly RasterMath.Operation.Single Logarithm = new Single("Logarithm", 11);
                public static readonly RasterMath.Operation.Single SquareRoot = new Single("SquareRoot", 12);
                public static readonly RasterMath.Operation.Single MappedClip = new Single("MappedClip", 13);
                private Single(string name, int value)
                    : base(name, value)
                {
                }
            }

            /// <summary>
            /// A closed set valued 101 to 109, kept apart from Single's 1 to 13 range, so a value
            /// read back alone still tells which family it belongs to.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Double : RasterMath.Operation
            {
                public static readonly RasterMath.Operation.Double Add = new Double("Add", 101);
                public static readonly RasterMath.Operation.Double Subtract = new Double("Subtract", 102);
                public static readonly RasterMath.Operation.Double Multiply = new Double("Multiply", 103);
                public static readonly RasterMath.Operation.Double Divide = new Double("Divide", 104);
                public static readonly RasterMath.Operation.Double ScaledAdd = new Double("ScaledAdd", 105);
                public static readonly RasterMath.Operation.Double Maximum = new Double("Maximum", 106);
                public static readonly RasterMath.Operation.Double Minimum = new Double("Minimum", 107);
                public static readonly RasterMath.Operation.Double ScaledMultiply = new Double("ScaledMultiply", 108);
                public static readonly RasterMath.Operation.Double ScaledDivide = new Double("ScaledDivide", 109);
                private Double(string name, int value)
                    : base(name, value)
                {
                }
            }
        }
        /// <summary>
        /// Inside RasterMath, the name Exception refers to this ordinal class and not to
        /// System.Exception. Its five kinds are valued 0 to 4.
        /// </summary>
        [JavaFlags(57)]
        public sealed class Exception : Ordinal
        {
            [JavaFlags(12)]
            public static java.util.Vector ordinals = new java.util.Vector();
            public static readonly RasterMath.Exception Negative = new Exception("Negative", 0);
            public static readonly RasterMath.Exception DivideByZero = new Exception("DivideByZero", 1);
            public static readonly RasterMath.Exception Overflow = new Exception("Overflow", 2);
            public static readonly RasterMath.Exception Underflow = new Exception("Underflow", 3);
            public static readonly RasterMath.Exception Precision = new Exception("Precision", 4);
            public Exception(string name, int value)
                : base(name, value, ordinals)
            {
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public override object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            /// <summary>
            /// An instance method, so callers need an existing constant to reach it; for example,
            /// Negative.lookup("Overflow") returns 2.
            /// </summary>
            [JavaFlags(16)]
            public int lookup(string name)
            {
                return Ordinal.lookup(name, ordinals).value;
            }
        }
        /// <summary>
        /// Policies are grouped by exception kind, each in its own hundreds range: DivideByZero 1
        /// to 3, Negative 101 to 104, Overflow 201 to 203, Underflow 301 to 303 and Precision 401
        /// to 405.
        /// </summary>
        [JavaFlags(41)]
        public class Policy : HashOrdinal
        {
            [JavaFlags(12)]
            public static java.util.Vector ordinals = new java.util.Vector();
            public Policy(string name, int value)
                : base(name, value, ordinals)
            {
            }

            /// <summary>
            /// Returns the value of the named policy from the shared vector; as with
            /// Exception.lookup, the caller needs an instance to call it.
            /// </summary>
            [JavaFlags(16)]
            public int lookup(string name)
            {
                return Ordinal.lookup(name, ordinals).value;
            }

            /// <summary>
            /// Choices for the DivideByZero exception kind, paired with it in setException.
            /// </summary>
            [JavaFlags(57)]
            public sealed class DivideByZero : RasterMath.Policy
            {
                public static readonly RasterMath.Policy.DivideByZero Largest = new DivideByZero("Largest", 1);
                public static readonly RasterMath.Policy.DivideByZero Smallest = new DivideByZero("Smallest", 2);
                public static readonly RasterMath.Policy.DivideByZero Zero = new DivideByZero("Zero", 3);
                private DivideByZero(string name, int value)
                    : base(name, value)
                {
                }
            }

            /// <summary>
            /// Choices for the Negative exception kind, valued 101 to 104.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Negative : RasterMath.Policy
            {
                public static readonly RasterMath.Policy.Negative Ignore = new Negative("Ignore", 101);
                public static readonly RasterMath.Policy.Negative Zero = new Negative("Zero", 102);
                public static readonly RasterMath.Policy.Negative Remap = new Negative("Remap", 103);
                public static readonly RasterMath.Policy.Negative Shift = new Negative("Shift", 104);
                private Negative(string name, int value)
                    : base(name, value)
                {
                }
            }

            /// <summary>
            /// Choices for the Overflow exception kind, valued 201 to 203.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Overflow : RasterMath.Policy
            {
                public static readonly RasterMath.Policy.Overflow Truncate = new Overflow("Truncate", 201);
                public static readonly RasterMath.Policy.Overflow Remap = new Overflow("Remap", 202);
                public static readonly RasterMath.Policy.Overflow Scale = new Overflow("Scale", 203);
                private Overflow(string name, int value)
                    : base(name, value)
                {
                }
            }

            /// <summary>
            /// Choices for the Underflow exception kind, valued 301 to 303.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Underflow : RasterMath.Policy
            {
                public static readonly RasterMath.Policy.Underflow Truncate = new Underflow("Truncate", 301);
                public static readonly RasterMath.Policy.Underflow Remap = new Underflow("Remap", 302);
                public static readonly RasterMath.Policy.Underflow Scale = new Underflow("Scale", 303);
                private Underflow(string name, int value)
                    : base(name, value)
                {
                }
            }

            /// <summary>
            /// Choices for the Precision exception kind, valued 401 to 405.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Precision : RasterMath.Policy
            {
                public static readonly RasterMath.Policy.Precision Ignore = new Precision("Ignore", 401);
                public static readonly RasterMath.Policy.Precision Scale1 = new Precision("Scale1", 402);
                public static readonly RasterMath.Policy.Precision Scale2 = new Precision("Scale2", 403);
                public static readonly RasterMath.Policy.Precision Scale4 = new Precision("Scale4", 404);
                public static readonly RasterMath.Policy.Precision Scale8 = new Precision("Scale8", 405);
                private Precision(string name, int value)
                    : base(name, value)
                {
                }
            }
        }
        /// <summary>
        /// Each setter creates a fresh Specific bound to this node through outer.me() and a message
        /// type, chains pack calls in the order the fields appear, and ends with send.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(34)]
        private class Specific : Proxy.Specific
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private RasterMath outer;
            [JavaFlags(0)]
            public Specific(RasterMath outer, int type)
                : base(outer.me(), type)
            {
                this.outer = outer;
            }
        }

        /// <summary>
        /// Private type tags written by setParameter: Integer is 0 and Double is 1. Unlike the
        /// other ordinals here, its constructor passes no ordinals vector to the base.
        /// </summary>
        [JavaFlags(58)]
        private sealed class Parameter : Ordinal
        {
            [JavaFlags(24)]
            public static readonly RasterMath.Parameter Integer = new Parameter("Integer", 0);
            [JavaFlags(24)]
            public static readonly RasterMath.Parameter Double = new Parameter("Double", 1);
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public override object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            private Parameter(string name, int value)
                : base(name, value)
            {
            }
        }
    }
}
