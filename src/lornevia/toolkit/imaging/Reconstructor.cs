/*
 * A proxy for a node that exports a binary volume and takes Topology.BinaryExporter inputs, each
 * paired with a Vector position. setDeltaPriority and setInteractivity cache their value and send
 * it through the nested Specific helper. setInterpolation only sends. addInput stores the
 * exporter→position pair in a LinkMap and sends a connect message. Incoming traffic is decoded by
 * two overrides: constructEvent turns the PRE_RECONCOMPUTE type into a ComputeEvent, the same type
 * under which addComputeListener registers listeners. constructError maps codes 1401 to 1406 onto
 * the nested error classes and passes every other code to the base.
 */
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
    [JavaInterfaces("1;lornevia/toolkit/imaging/Topology+BinaryVolumeExporter;")]
    public sealed class Reconstructor : Proxy, Topology.BinaryVolumeExporter
    {
        /// <summary>
        /// An indexed map: getInput and getPosition read the key and the value at the same index,
        /// so they describe the same input.
        /// </summary>
        private Proxy.LinkMap inputs;
        private const int RECON_DELTA_PRIORITY = 797;
        [JavaFlags(0)]
        public int delta;
        private const int RECON_INTERACTIVE = 794;
        /// <summary>
        /// Cached copy of the last interactivity sent, starting at 1.0f.
        /// </summary>
        [JavaFlags(0)]
        public float interactivity;
        private const int RECON_INTERP = 793;
        private const int RECON_CONNECT = 790;
        private const int PRE_RECONCOMPUTE = 77;
        public static Reconstructor newInstance(ImagingConnection connection)
        {
            return new Reconstructor(connection);
        }

        [JavaFlags(0)]
        public Reconstructor(Connection connection)
            : base(connection, 131)
        {
            this.inputs = new LinkMap(this, 17);
            this.interactivity = 1.0f;
        }

        /// <summary>
        /// Only PRE_RECONCOMPUTE is decoded; every other type returns null.
        /// </summary>
        [JavaFlags(4)]
        public override Proxy.Event constructEvent(int type, ReadBuffer message)
        {
            int num = type;
            Proxy.Event @event;
            if (num == PRE_RECONCOMPUTE)
            {
                @event = new Reconstructor.ComputeEvent(this, this, message);
            }
            else
            {
                @event = null;
            }

            return @event;
        }

        public void setDeltaPriority(int delta)
        {
            this.delta = delta;
            new Reconstructor.Specific(this, RECON_DELTA_PRIORITY).pack(delta).send();
        }

        public int getDeltaPriority()
        {
            return this.delta;
        }

        /// <summary>
        /// Caches first, then sends the float under RECON_INTERACTIVE.
        /// </summary>
        public void setInteractivity(float value)
        {
            this.interactivity = value;
            new Reconstructor.Specific(this, RECON_INTERACTIVE).pack(value).send();
        }

        public float getInteractivity()
        {
            return this.interactivity;
        }

        /// <summary>
        /// Sends the ordinal value, 0 for NearestNeighbour and 1 for Cubic, without caching it
        /// locally.
        /// </summary>
        public void setInterpolation(Reconstructor.Interpolation policy)
        {
            new Reconstructor.Specific(this, RECON_INTERP).pack(policy.value).send();
        }

        /// <summary>
        /// input must be a Proxy for the handle cast to succeed. The message is true, 1, the handle
        /// and then the three coordinates narrowed to float. For example, v = (1, 2, 3) sends true,
        /// 1, handle, 1f, 2f, 3f.
        /// </summary>
        public void addInput(Topology.BinaryExporter input, Vector v)
        {
            this.inputs.put(input, v);
            new Reconstructor.Specific(this, RECON_CONNECT).pack(true).pack(1).pack(((Proxy)input).handle).pack((float)v.x()).pack((float)v.y()).pack((float)v.z()).send();
        }

        /// <summary>
        /// Removes only the local entry; no message is sent.
        /// </summary>
        public void removeInput(Topology.BinaryExporter input)
        {
            this.inputs.remove(input);
        }

        public void clearInput()
        {
            this.inputs.clear();
        }

        public bool containsInput(Topology.BinaryExporter ras)
        {
            return this.inputs.containsKey(ras);
        }

        public int getInputCount()
        {
            return this.inputs.size();
        }

        public Vector getPosition(int index)
        {
            return (Vector)this.inputs.getValueAt(index);
        }

        public Topology.BinaryExporter getInput(int index)
        {
            return (Topology.BinaryExporter)this.inputs.getKeyAt(index);
        }

        /// <summary>
        /// Registers the listener under PRE_RECONCOMPUTE, the same type constructEvent turns into a
        /// ComputeEvent.
        /// </summary>
        public void addComputeListener(Proxy.Listener listener)
        {
            this.addEventListener(PRE_RECONCOMPUTE, listener);
        }

        public void removeComputeListener(Proxy.Listener listener)
        {
            this.removeEventListener(PRE_RECONCOMPUTE, listener);
        }

        /// <summary>
        /// Inside Reconstructor, BaseError in the case labels means the nested
        /// Reconstructor.BaseError. For example, major 1403 gives a StackSizeError, 1401 gives a
        /// plain BaseError, and an unlisted code such as 9999 falls through to base.constructError.
        /// </summary>
        [JavaFlags(4)]
        public override Proxy.Error constructError(int major, int minor, ReadBuffer message)
        {
            int num = major;
            Proxy.Error error;
            switch (num)
            {
                case BaseError.ConcurrentSlice:
                    error = new Reconstructor.ConcurrentSliceError(this, message);
                    break;

                case BaseError.BadStackSize:
                    error = new Reconstructor.StackSizeError(this, message);
                    break;

                case BaseError.BadBinarySource:
                case BaseError.InvalidInterpolation:
                case BaseError.Failure:
                case BaseError.BinaryVolumeClipped:
                    error = new Reconstructor.BaseError(this, message);
                    break;

                default:
                    error = base.constructError(major, minor, message);
                    break;
            }

            return error;
        }

        [InnerAttribute]
        [JavaFlags(34)]
        private class Specific : Proxy.Specific
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private Reconstructor outer;
            [JavaFlags(0)]
            public Specific(Reconstructor outer, int type)
                : base(outer.me(), type)
            {
                this.outer = outer;
            }
        }

        /// <summary>
        /// ordinals is declared before the constants, so it exists when their constructors register
        /// with it.
        /// </summary>
        [JavaFlags(41)]
        public class Interpolation : Ordinal
        {
            private static readonly java.util.Vector ordinals = new java.util.Vector();
            public static readonly Reconstructor.Interpolation NearestNeighbour = new Interpolation("NearestNeighbour", 0);
            public static readonly Reconstructor.Interpolation Cubic = new Interpolation("Cubic", 1);
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public override object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            /// <summary>
            /// Casts whatever Ordinal.lookup finds for the value; for example, lookup(1) returns
            /// Cubic.
            /// </summary>
            [JavaFlags(24)]
            public static Reconstructor.Interpolation lookup(int value)
            {
                return (Reconstructor.Interpolation)Ordinal.lookup(value, ordinals);
            }

            private Interpolation(string name, int value)
                : base(name, value, ordinals)
            {
            }
        }
        /// <summary>
        /// Decodes a progress message as five ints in a fixed order: an active flag, the
        /// interpolation value, total, current and percentage.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(49)]
        public sealed class ComputeEvent : Proxy.Event
        {
            public readonly bool active;
            public readonly Reconstructor.Interpolation interpolation;
            public readonly int total;
            public readonly int current;
            public readonly int percentage;
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private Reconstructor outer;
            public ComputeEvent(Reconstructor outer, Proxy source, ReadBuffer message)
                : base(source, message)
            {
                this.outer = outer;
                // Any nonzero first int sets active to true. Both branches then read the remaining
                // four ints in the same order, so the buffer is consumed identically either way.
                if (message.getInt() != 0)
                {
                    int flag = 1;
                    this.active = flag != 0;
                    this.interpolation = Reconstructor.Interpolation.lookup(message.getInt());
                    this.total = message.getInt();
                    this.current = message.getInt();
                    this.percentage = message.getInt();
                    return;
                }

                int flag2 = 0;
                this.active = flag2 != 0;
                this.interpolation = Reconstructor.Interpolation.lookup(message.getInt());
                this.total = message.getInt();
                this.current = message.getInt();
                this.percentage = message.getInt();
            }

            /// <summary>
            /// True only when current equals total and percentage is exactly 100. For example, 40
            /// of 40 at 99 percent returns false.
            /// </summary>
            public bool isComplete()
            {
                int flag;
                if (this.current != this.total || this.percentage != 100)
                {
                    flag = 0;
                }
                else
                {
                    flag = 1;
                }

                return flag != 0;
            }
        }
        /// <summary>
        /// The error codes sit just above PR_ERR_RECON (1400). They are listed here so that
        /// constructError can switch on them.
        /// </summary>
        [JavaFlags(41)]
        public class BaseError : Proxy.BaseError
        {
            private const int PR_ERR_RECON = 1400;
            [JavaFlags(24)]
            public const int BadBinarySource = 1401;
            public const int ConcurrentSlice = 1402;
            public const int BadStackSize = 1403;
            [JavaFlags(24)]
            public const int InvalidInterpolation = 1404;
            [JavaFlags(24)]
            public const int Failure = 1405;
            [JavaFlags(24)]
            public const int BinaryVolumeClipped = 1406;
            [JavaFlags(0)]
            public BaseError(Reconstructor owner, ReadBuffer message)
                : base(owner, message)
            {
            }
        }
        [JavaFlags(41)]
        public class ConcurrentSliceError : Reconstructor.BaseError
        {
            [JavaFlags(0)]
            public ConcurrentSliceError(Reconstructor owner, ReadBuffer message)
                : base(owner, message)
            {
            }

            /// <summary>
            /// Reports the minor code as the source of the concurrent slice, for example "...
            /// concurrent slice detected for source &lt;3&gt;".
            /// </summary>
            [JavaFlags(4)]
            public override string specific()
            {
                return new java.lang.StringBuffer().append("... concurrent slice detected for source <").append(this.getMinor()).append(">").ToString();
            }
        }
        [JavaFlags(41)]
        public class StackSizeError : Reconstructor.BaseError
        {
            [JavaFlags(0)]
            public StackSizeError(Reconstructor owner, ReadBuffer message)
                : base(owner, message)
            {
            }

            /// <summary>
            /// Appends the minor code to the message, for example "... too few slices? &lt;2&gt;".
            /// </summary>
            [JavaFlags(4)]
            public override string specific()
            {
                return new java.lang.StringBuffer().append("... too few slices? <").append(this.getMinor()).append(">").ToString();
            }
        }
    }
}
