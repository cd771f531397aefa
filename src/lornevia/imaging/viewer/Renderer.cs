/*
 * Renderer passes render requests and queries on to a Switcher that it creates in connect and
 * drops in disconnect or Dispose. Most of its forwarding methods first check valid(), which is
 * true only while that Switcher exists; otherwise they return null, an empty array or nothing.
 * connect also registers a DataPortListener on the port, so pins that come or go later reach the
 * same Switcher. The nested Model classes hold only constants and template copiers that name the
 * keys and string values of the renderer's data sets. The expected order of calls is connect, then
 * any number of updates and queries, then disconnect or Dispose.
 */
namespace lornevia.imaging.viewer
{
    using System;
    using System.ComponentModel;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    using java.awt;
    using java.awt.geom;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.util;
    using Iterator = java.util.Iterator;

    /// <summary>
    /// Holds one Switcher reference and one Port reference. DataPortListener reaches back into this
    /// object through its owner field to read the switcher.
    /// </summary>
    [JavaInterfaces("2;lornevia/imaging/viewer/RenderSource;System/IDisposable;")]
    public class Renderer : RenderSource, IDisposable
    {
        /// <summary>
        /// Disposes the switcher and clears the field, so a second call returns at the null check
        /// and valid() then reports false. Unlike disconnect, it leaves the control model, the port
        /// listener and the pin connections as they are.
        /// </summary>
        public virtual void Dispose()
        {
            if (switcher == null)
            {
                return;
            }

            switcher.Dispose();
            switcher = null;
        }

        /// <summary>
        /// Gives static code in this class the logger that was created once when the type was
        /// initialized.
        /// </summary>
        private static Logger logger()
        {
            return Renderer.log;
        }

        /// <summary>
        /// Takes apart what connect set up. It reads switcher without a null check, so it needs a
        /// connect call with no disconnect or Dispose since.
        /// </summary>
        public virtual void disconnect()
        {
            // The control model is detached while the switcher is still alive, before it is
            // disposed further down.
            switcher.setControlModel(null);
            if (dataPort != null)
            {
                // The listener is removed before the pins are walked, so connected or disconnected
                // callbacks can no longer reach this switcher while it is being taken down.
                dataPort.removeListener(dataPortSink);
                // Detaches each pin currently on the port, whether connect or the listener
                // connected it. With a null port this whole block is skipped.
                Iterator pins = dataPort.pins().iterator();
                while (pins.hasNext())
                {
                    Pin pin = (Pin) pins.next();
                    switcher.disconnect(pin);
                }
            }

            // Disposing and then nulling the field makes valid() false, so later forwarding calls
            // and a later Dispose return early.
            switcher.Dispose();
            switcher = null;
        }

        /// <summary>
        /// Forwards a redraw for the given index, site, size and pixel spacing to the switcher. It
        /// does nothing when not connected.
        /// </summary>
        public virtual void update(int index, lornevia.toolkit.Proxy site, Dimension size,
            Point2D devicePixelSpacing)
        {
            // The local alias serves only to call valid(); it always refers to this same object.
            Renderer renderer = this;
            if (!renderer.valid())
            {
                return;
            }

            switcher.update(index, site, size, devicePixelSpacing);
        }

        /// <summary>
        /// Asks the switcher to reconfigure, or does nothing when there is no switcher.
        /// </summary>
        public virtual void reconfigure()
        {
            Renderer renderer = this;
            if (!renderer.valid())
            {
                return;
            }

            switcher.reconfigure();
        }

        /// <summary>
        /// Passes the focused site to the switcher. It is a no-op before connect or after teardown.
        /// </summary>
        public virtual void focus(lornevia.toolkit.Proxy site)
        {
            Renderer renderer = this;
            if (!renderer.valid())
            {
                return;
            }

            switcher.focus(site);
        }

        /// <summary>
        /// Returns the switcher's proxy for the index, or null when not connected, so callers must
        /// handle a null result.
        /// </summary>
        public virtual lornevia.toolkit.Proxy getCookie(int index)
        {
            Renderer renderer = this;
            lornevia.toolkit.Proxy proxy;
            if (!renderer.valid())
            {
                proxy = null;
            }
            else
            {
                proxy = switcher.getCookie(index);
            }

            return proxy;
        }

        /// <summary>
        /// Reads switcher without going through valid(), so it needs a live connection, unlike the
        /// guarded methods around it.
        /// </summary>
        public virtual bool isCineActive()
        {
            return switcher.isCineActive();
        }

        /// <summary>
        /// Returns the switcher's data point for the pin and index, or null when not connected.
        /// </summary>
        public virtual DataPoint getDataPoint(Pin pin, int index)
        {
            Renderer renderer = this;
            DataPoint dataPoint;
            if (!renderer.valid())
            {
                dataPoint = null;
            }
            else
            {
                dataPoint = switcher.getDataPoint(pin, index);
            }

            return dataPoint;
        }

        /// <summary>
        /// When not connected, returns an empty array rather than null, so a caller can loop over
        /// the result without a check. When connected, it returns the switcher's point indices for
        /// the pin.
        /// </summary>
        public virtual int[] getSiteIndices(Pin pin)
        {
            Renderer renderer = this;
            if (!renderer.valid())
            {
                // A new zero-length array is allocated on each unconnected call.
                return new int[0];
            }

            return switcher.getPointIndices(pin);
        }

        /// <summary>
        /// Returns the switcher's control pin, or null when there is no switcher.
        /// </summary>
        public virtual Pin getPrimaryPin()
        {
            Renderer renderer = this;
            Pin pin;
            if (!renderer.valid())
            {
                pin = null;
            }
            else
            {
                pin = switcher.controlPin();
            }

            return pin;
        }

        /// <summary>
        /// Uses its own null test, which is the same as valid(), and passes the start value to
        /// incrActivateStates.
        /// </summary>
        public virtual void defineIncrStates(int start)
        {
            if (switcher == null)
            {
                return;
            }

            switcher.incrActivateStates(start);
        }

        /// <summary>
        /// True exactly when switcher is non-null. The int c is just a 0-or-1 flag that is compared
        /// against zero.
        /// </summary>
        private bool valid()
        {
            int c;
            if (switcher == null)
            {
                c = 0;
            }
            else
            {
                c = 1;
            }

            return c != 0;
        }

        /// <summary>
        /// The single listener instance is built here and kept for the object's whole life, so
        /// connect and disconnect add and remove the same object on the port.
        /// </summary>
        public Renderer()
        {
            dataPortSink = new Renderer.DataPortListener(this);
        }

        /// <summary>
        /// A new switcher renders for the sink under the control model; the pins already on the
        /// data port are connected to it, and the port listener brings the later ones.
        /// </summary>
        public virtual void connect(RenderSink sink, Port port, DataSet model)
        {
            // Each call builds a new Switcher around the given sink and stores it in the field
            // that every forwarding method reads.
            switcher = new Switcher(sink);
            // The control model is set before any pin is connected, so the switcher already has it
            // when the first pin arrives.
            switcher.setControlModel(model);
            // The port is kept, and may be null, so disconnect can later remove the listener and
            // detach the pins.
            dataPort = port;
            if (port != null)
            {
                Iterator pins = port.pins().iterator();
                while (pins.hasNext())
                {
                    switcher.connect((Pin) pins.next());
                }

                // The listener is added only after the existing pins are connected. With a null
                // port, neither happens, and disconnect skips its port step.
                port.addListener(dataPortSink);
            }
        }

        /// <summary>
        /// Calls ObjectImpl.clone on this object, then returns base.MemberwiseClone, which is a
        /// shallow copy. The copy shares the same switcher, dataPort and dataPortSink, and that
        /// listener's owner stays the original Renderer.
        /// </summary>
        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        /// <summary>
        /// Produces the text form through ObjectImpl.jloToString instead of the default .NET
        /// formatting.
        /// </summary>
        [JavaFlags(4227073)]
        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }

        /// <summary>
        /// Constant holder for the renderer data set. Name is its string identifier, and the int
        /// fields are opaque keys. Some keys repeat across classes: 1074221056 is the value of name
        /// here, in Mixer.Operation and in Property.
        /// </summary>
        [JavaFlags(57)]
        public sealed class Model
        {
            public const string Name = "viewer:Renderer";
            public const int klass = 1074221058;
            public const int name = 1074221056;
            public const int operation = 1074221569;
            public const int pins = 1074221570;
            public const int cine = 1074221571;
            public const int fusion = 1074221572;
            public const int scheme = 1074221573;
            public const int indexer = 1074221574;

            /// <summary>
            /// Returns the result of copy() on the shared static rendererTemplate, cast to DataSet,
            /// rather than handing out the template field itself.
            /// </summary>
            public static DataSet template()
            {
                // The cast assumes that copy() on a DataSet yields a DataSet; any other result
                // would make the cast fail.
                return (DataSet) Renderer.rendererTemplate.copy();
            }

            public Model()
            {
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }

            /// <summary>
            /// Names the scheme data set. Its value key, 1074221060, is the same number as
            /// Mixer.Parameter.value.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Scheme
            {
                public const string Name = "viewer:Scheme";
                public const int value = 1074221060;

                public Scheme()
                {
                }

                /// <summary>
                /// Every nested constant class repeats this same clone and ToString pair, with the
                /// same behavior as Renderer.MemberwiseClone and Renderer.ToString.
                /// </summary>
                [JavaFlags(4227077)]
                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public object MemberwiseClone()
                {
                    ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }

                [JavaFlags(4227073)]
                public override string ToString()
                {
                    return ObjectImpl.jloToString(this);
                }
            }

            /// <summary>
            /// Groups the string values for operations by family. Each string starts with an
            /// uppercase family prefix followed by a variant, for example "INTERLEAVE.2XY" or
            /// "WINDOW.PASS.2".
            /// </summary>
            [JavaFlags(57)]
            public sealed class Operation
            {
                public Operation()
                {
                }

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public object MemberwiseClone()
                {
                    ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }

                [JavaFlags(4227073)]
                public override string ToString()
                {
                    return ObjectImpl.jloToString(this);
                }

                /// <summary>
                /// Nine pass-through variants, "PASS.1" through "PASS.9". The field names _1 to _9
                /// match the digit in each string.
                /// </summary>
                [JavaFlags(57)]
                public sealed class PassThrough
                {
                    public const string _1 = "PASS.1";
                    public const string _2 = "PASS.2";
                    public const string _3 = "PASS.3";
                    public const string _4 = "PASS.4";
                    public const string _5 = "PASS.5";
                    public const string _6 = "PASS.6";
                    public const string _7 = "PASS.7";
                    public const string _8 = "PASS.8";
                    public const string _9 = "PASS.9";

                    public PassThrough()
                    {
                    }

                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    [JavaFlags(4227077)]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }

                /// <summary>
                /// Interleave variants pair a count, 2 or 3, with an axis: X, Y or XY.
                /// </summary>
                [JavaFlags(57)]
                public sealed class Interleave
                {
                    public const string _2X = "INTERLEAVE.2X";
                    public const string _2Y = "INTERLEAVE.2Y";
                    public const string _2XY = "INTERLEAVE.2XY";
                    public const string _3X = "INTERLEAVE.3X";
                    public const string _3Y = "INTERLEAVE.3Y";
                    public const string _3XY = "INTERLEAVE.3XY";

                    public Interleave()
                    {
                    }

                    [JavaFlags(4227077)]
                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }

                /// <summary>
                /// Windowed values reuse the names of other families under a "WINDOW." prefix. For
                /// example, _INTERLEAVE_2XY is "INTERLEAVE.2XY" with "WINDOW." in front.
                /// </summary>
                [JavaFlags(57)]
                public sealed class Windowed
                {
                    public const string _PASS_2 = "WINDOW.PASS.2";
                    public const string _INTERLEAVE_2XY = "WINDOW.INTERLEAVE.2XY";

                    public Windowed()
                    {
                    }

                    [JavaFlags(4227077)]
                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }

                /// <summary>
                /// Dither variants carry a grid size and a trailing count, as in "DITHER.4X4.2".
                /// </summary>
                [JavaFlags(57)]
                public sealed class Dither
                {
                    public const string _2X2_2 = "DITHER.2X2.2";
                    public const string _4X4_2 = "DITHER.4X4.2";

                    public Dither()
                    {
                    }

                    [JavaFlags(4227077)]
                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }

                [JavaFlags(57)]
                public sealed class Weight
                {
                    public const string _2 = "WEIGHT.2";
                    public const string _3 = "WEIGHT.3";

                    public Weight()
                    {
                    }

                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    [JavaFlags(4227077)]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }

                /// <summary>
                /// Color values are channel combinations, plus "HUE.BRIGHTNESS". Unlike the other
                /// families, they carry no family prefix.
                /// </summary>
                [JavaFlags(57)]
                public sealed class Color
                {
                    public const string RG = "RG";
                    public const string RB = "RB";
                    public const string GB = "GB";
                    public const string RGB = "RGB";
                    public const string HUE_BRIGHTNESS = "HUE.BRIGHTNESS";

                    public Color()
                    {
                    }

                    [JavaFlags(4227077)]
                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }
            }

            /// <summary>
            /// Holds only the indexer's data set name; it has no key constants.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Indexer
            {
                public const string Name = "viewer:Indexer";

                public Indexer()
                {
                }

                [JavaFlags(4227077)]
                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public object MemberwiseClone()
                {
                    ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }

                [JavaFlags(4227073)]
                public override string ToString()
                {
                    return ObjectImpl.jloToString(this);
                }
            }

            /// <summary>
            /// Constants for the fusion data set. Name is "viewer:Fusion" even though the class is
            /// called Mixer.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Mixer
            {
                public const string Name = "viewer:Fusion";
                public const int operation = 1074221062;

                /// <summary>
                /// Returns the result of copy() on Switcher.fusionTemplate, a static template
                /// declared on Switcher rather than here.
                /// </summary>
                public static DataSet template()
                {
                    return (DataSet) Switcher.fusionTemplate.copy();
                }

                public Mixer()
                {
                }

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public object MemberwiseClone()
                {
                    ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }

                [JavaFlags(4227073)]
                public override string ToString()
                {
                    return ObjectImpl.jloToString(this);
                }

                /// <summary>
                /// Keys of an operation entry inside the fusion set. Its name key equals
                /// Model.name, and its colors key equals Parameter.colors, 1074221586.
                /// </summary>
                [JavaFlags(57)]
                public sealed class Operation
                {
                    public const string Name = "viewer:Operation";
                    public const int name = 1074221056;
                    public const int multiplicity = 1074221585;
                    public const int colors = 1074221586;
                    public const int path = 1074221587;
                    public const int parameter = 1074221081;

                    public Operation()
                    {
                    }

                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    [JavaFlags(4227077)]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }

                /// <summary>
                /// Keys for one fusion parameter. The leading underscores keep _int, _double and
                /// _default from clashing with C# keywords.
                /// </summary>
                [JavaFlags(57)]
                public sealed class Parameter
                {
                    /// <summary>
                    /// static readonly rather than const, because the value comes from
                    /// Config.Parameter when the type is initialized.
                    /// </summary>
                    public static readonly string Name = Config.Parameter;
                    public const int index = 1074221057;
                    public const int value = 1074221060;
                    public const int _int = 1074221074;
                    public const int _ints = 1074221075;
                    public const int _double = 1074221078;
                    public const int _doubles = 1074221079;
                    public const int _default = 1074221080;
                    public const int colors = 1074221586;

                    public Parameter()
                    {
                    }

                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    [JavaFlags(4227077)]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }
            }

            /// <summary>
            /// Constants for the cine data set, with its own template copier and nested policy and
            /// context constants.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Cine
            {
                public const string Name = "viewer:Cine";
                public const int play = 1074221455;
                public const int end = 1074221347;
                public const int factor = 1074221348;
                public const int skipAllowed = 1074221349;
                public const int frameRate = 1074221350;
                public const int playbackRate = 1074221351;
                public const int timeStamps = 1074221352;
                public const int stickState = 1074221353;

                /// <summary>
                /// Returns the result of copy() on Switcher.cineTemplate, cast to DataSet.
                /// </summary>
                public static DataSet template()
                {
                    return (DataSet) Switcher.cineTemplate.copy();
                }

                public Cine()
                {
                }

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public object MemberwiseClone()
                {
                    ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }

                [JavaFlags(4227073)]
                public override string ToString()
                {
                    return ObjectImpl.jloToString(this);
                }

                /// <summary>
                /// The three string values accepted for the cine end policy.
                /// </summary>
                [JavaFlags(57)]
                public sealed class EndPolicy
                {
                    public const string loop = "loop";
                    public const string yoyo = "yoyo";
                    public const string stick = "stick";

                    public EndPolicy()
                    {
                    }

                    [JavaFlags(4227077)]
                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }

                /// <summary>
                /// Small context numbers, 11 to 13. They do not overlap Model.Context's 1 to 4, so
                /// both sets can be used as distinct values.
                /// </summary>
                [JavaFlags(57)]
                public sealed class Context
                {
                    public const int syncMaster = 11;
                    public const int active = 12;
                    public const int timeStamper = 13;

                    public Context()
                    {
                    }

                    [JavaFlags(4227077)]
                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }

                /// <summary>
                /// Keys for cine synchronization. The nested GapPolicy lists the two accepted gap
                /// values.
                /// </summary>
                [JavaFlags(57)]
                public sealed class Synchronizer
                {
                    public const int gap = 1074221600;
                    public const int scrollPin = 1074221601;

                    public Synchronizer()
                    {
                    }

                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    [JavaFlags(4227077)]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }

                    [JavaFlags(57)]
                    public sealed class GapPolicy
                    {
                        public const string extend = "extend";
                        public const string blank = "blank";

                        public GapPolicy()
                        {
                        }

                        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                        [JavaFlags(4227077)]
                        public object MemberwiseClone()
                        {
                            ObjectImpl.clone(this);
                            return base.MemberwiseClone();
                        }

                        [JavaFlags(4227073)]
                        public override string ToString()
                        {
                            return ObjectImpl.jloToString(this);
                        }
                    }
                }
            }

            /// <summary>
            /// Renderer property names, each starting with '#'. The nested policy classes list the
            /// string values each property accepts.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Property
            {
                public static readonly string Name;
                public const int name = 1074221056;
                public const string INTERACTIVITY = "#Interactivity";
                public const string MEMORY_HINT = "#MemoryHint";
                public const string OVERLAY = "#Overlay";
                public const string INTERPOLATION = "#Interpolation";
                public const string BLANKING = "#Blanking";

                public Property()
                {
                }

                [JavaFlags(4227077)]
                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public object MemberwiseClone()
                {
                    ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }

                [JavaFlags(4227073)]
                public override string ToString()
                {
                    return ObjectImpl.jloToString(this);
                }

                /// <summary>
                /// Accepted values for the "#MemoryHint" property.
                /// </summary>
                [JavaFlags(57)]
                public sealed class MemoryHintPolicy
                {
                    public const string INTERACTION = "Interaction";
                    public const string CINE = "Cine";
                    public const string MINIMUM_MEMORY = "MinimumMemory";
                    public const string LOW_MEMORY = "LowMemory";

                    public MemoryHintPolicy()
                    {
                    }

                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    [JavaFlags(4227077)]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }

                /// <summary>
                /// Accepted values for the "#Overlay" property. IDLE here is "Idle", the same
                /// string as BlankingPolicy.IDLE.
                /// </summary>
                [JavaFlags(57)]
                public sealed class OverlayPolicy
                {
                    public const string OFF = "Off";
                    public const string IDLE = "Idle";
                    public const string LAST = "Last";
                    public const string ALWAYS = "Always";
                    public const string INTERACT = "Interact";

                    public OverlayPolicy()
                    {
                    }

                    [JavaFlags(4227077)]
                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }

                /// <summary>
                /// Accepted values for the "#Interpolation" property.
                /// </summary>
                [JavaFlags(57)]
                public sealed class InterpolationPolicy
                {
                    public const string REPLICATE = "Replicate";
                    public const string BILINEAR = "Bilinear";
                    public const string BICUBIC = "Bicubic";

                    public InterpolationPolicy()
                    {
                    }

                    [JavaFlags(4227077)]
                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }

                /// <summary>
                /// Accepted values for the "#Blanking" property.
                /// </summary>
                [JavaFlags(57)]
                public sealed class BlankingPolicy
                {
                    public const string NOOP = "Noop";
                    public const string BLANK = "Blank";
                    public const string IDLE = "Idle";

                    public BlankingPolicy()
                    {
                    }

                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    [JavaFlags(4227077)]
                    public object MemberwiseClone()
                    {
                        ObjectImpl.clone(this);
                        return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }
            }

            /// <summary>
            /// Context numbers 1 to 4 at the Model level, separate from Cine.Context's 11 to 13.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Context
            {
                public const int multiplexor = 1;
                public const int states = 2;
                public const int controlIndexer = 3;
                public const int displayedPins = 4;

                public Context()
                {
                }

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public object MemberwiseClone()
                {
                    ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }

                [JavaFlags(4227073)]
                public override string ToString()
                {
                    return ObjectImpl.jloToString(this);
                }
            }
        }

        /// <summary>
        /// Receives pin events from the port that connect registered it on, and passes each event
        /// to the owner's current switcher. Events that arrive while the owner has no switcher are
        /// dropped by the valid() check.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class DataPortListener : Portal.Listener
        {
            /// <summary>
            /// The Renderer this listener was built for. It is set once in the constructor and read
            /// on every event.
            /// </summary>
            [JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private Renderer owner;

            /// <summary>
            /// Connects a newly added port pin to the owner's switcher, unless the owner is not
            /// connected.
            /// </summary>
            public virtual void connected(Pin pin)
            {
                if (!owner.valid())
                {
                    return;
                }

                // Reads owner.switcher at event time, so after a reconnect the pins go to the
                // newest Switcher.
                owner.switcher.connect(pin);
            }

            /// <summary>
            /// Detaches a pin that was removed from the port. It is ignored when the owner has no
            /// switcher.
            /// </summary>
            public virtual void disconnected(Pin pin)
            {
                if (!owner.valid())
                {
                    return;
                }

                owner.switcher.disconnect(pin);
            }

            /// <summary>
            /// Stores the owner. When renderer is null, the guarded branch passes that null to
            /// ObjectImpl.getClass.
            /// </summary>
            public DataPortListener(Renderer renderer)
            {
                owner = renderer;
                if (renderer == null)
                {
                    ObjectImpl.getClass(renderer);
                }
            }

            /// <summary>
            /// Shallow copy through ObjectImpl.clone and base.MemberwiseClone; the copy keeps the
            /// same owner.
            /// </summary>
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Created once when the type is initialized, for the Renderer class, and returned by
        /// logger().
        /// </summary>
        private static readonly Logger log = Logger.getLogger(java.lang.Class.FromType(typeof(Renderer)));
        /// <summary>
        /// The listener object that connect adds to the port and disconnect removes. Assigning a
        /// different object between those calls would make removeListener receive an object that
        /// was never added.
        /// </summary>
        [JavaFlags(0)]
        public Portal.Listener dataPortSink;
        /// <summary>
        /// Loaded once when the type is initialized, through LocaleResourceManager.getTemplate,
        /// from the three named resources for the Renderer class. Model.template hands out copies
        /// of it.
        /// </summary>
        [JavaFlags(24)]
        public static readonly DataSet
            rendererTemplate = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(Renderer)), "Renderer.model", "Renderer.graft", "renderer.xml");

        /// <summary>
        /// Null before connect and after disconnect or Dispose. valid() and DataPortListener test
        /// it before forwarding.
        /// </summary>
        private Switcher switcher;

        /// <summary>
        /// The port given to the last connect call, possibly null. disconnect reads it to remove
        /// the listener and detach the pins.
        /// </summary>
        private Port dataPort;
    }
}
