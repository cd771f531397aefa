/*
 * Builds text-drawing command packets for a remote imaging proxy and sends them over the
 * connection. Each put method first gets an item id from next, then opens a SpecificSet2 packet
 * whose header holds the command, a zero word, that id and the operation. It packs its own
 * arguments and sends, and send fills in the payload length last. The id counter and resetId are
 * state shared by all these methods: reset takes a fresh id as a mark, and cut then drops any id
 * issued before it. Nested Ordinal subclasses supply the enumerated values that are packed as
 * words, and addInput and removeInput keep a lazily created exporter list in step with link calls.
 * constructError maps text error codes to warning types, and the private Font helper reads and
 * rebuilds dash-separated font strings for the public static style, rotation and size wrappers.
 */
using System.ComponentModel;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;
using java.awt;
using java.lang;
using java.util;
using Vector = java.util.Vector;
using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging
{
    // <class implements="Topology.TextExporter" final="true">

    [JavaInterfaces("1;lornevia/toolkit/imaging/Topology+TextExporter;")]
    public sealed partial class Text : Proxy,
                               Topology.TextExporter
    {
        #region text.h mirror
        #region constants
        // specifics
        private const int szSpecific = 16;
        /// <summary>
        /// Byte offset 20 of the header word that holds the payload length. SpecificSet2.send
        /// writes to the same offset using the literal 4 * 5, so a change here must be matched
        /// there.
        /// </summary>
        private const int ofs_num_bytes = 4 * 5;
        /// <summary>
        /// Size in bytes of the fixed header, 32. SpecificSet2.send subtracts the literal 4 * 8
        /// from length(), so the stored count leaves these bytes out; a packet 44 bytes long
        /// records 12.
        /// </summary>
        private const int ofs_data = 4 * 8;
        /// <summary>
        /// Type code given to Specific for the short commands: reset and flush send it with a
        /// Command value followed by three zero words.
        /// </summary>
        private const int TXT_SET = 570;
        /// <summary>
        /// Type code used by every SpecificSet2 packet, so each put method and cut reach the proxy
        /// through it.
        /// </summary>
        private const int TXT_SET2 = 572;
        /// <summary>
        /// Type code for the packet setVisible builds, which carries the id, a zero word and then 1
        /// or 0.
        /// </summary>
        private const int TXT_VISIBLE = 571;
        #endregion
        #region types
        // Specifc set: command
        [JavaFlags(0x3a)]
        private sealed class Command: Ordinal
        {
            #region constants

            /// <summary>
            /// Registry for the Command constants; each private constructor hands it to the Ordinal
            /// base, and lookup searches it. It is declared above the constants because C# runs
            /// static field initializers in textual order, so if it came later the constants would
            /// be built while it is still null.
            /// </summary>
            private static Vector ordinals = new Vector();

            /// <summary>
            /// Values are set explicitly and do not follow declaration order; for example,
            /// BytesPerChar is 19 and CoordinatePos is 27. SpecificSet2 packs command.value as the
            /// first header word, so these numbers, not the field order, decide what the proxy
            /// receives.
            /// </summary>
            public static readonly Command Reset = new Command("Reset", 0);
            public static readonly Command Flush = new Command("Flush", 1);
            public static readonly Command BytesPerChar = new Command("BytesPerChar", 19);
            public static readonly Command Text = new Command("Text", 2);
            public static readonly Command AbsClip = new Command("AbsClip", 3);
            public static readonly Command FracClip = new Command("FracClip", 4);
            public static readonly Command Font = new Command("Font", 5);
            public static readonly Command Foreground = new Command("Foreground", 6);
            public static readonly Command Background = new Command("Background", 7);
            public static readonly Command Function = new Command("Function", 8);
            public static readonly Command FracPos = new Command("FracPos", 9);
            public static readonly Command ScreenPos = new Command("ScreenPos", 10);
            public static readonly Command CoordinatePos = new Command("CoordinatePos", 27);
            public static readonly Command PositionMode = new Command("PositionMode", 11);
            public static readonly Command Increment = new Command("Increment", 12);
            public static readonly Command Backing = new Command("Backing", 13);
            public static readonly Command Error = new Command("Error", 14);
            public static readonly Command Attachment = new Command("Attachment", 15);
            public static readonly Command AttachmentOrder = new Command("AttachmentOrder", 16);
            public static readonly Command AttachmentSpacing = new Command("AttachmentSpacing", 20);
            public static readonly Command AttachmentClip = new Command("AttachmentClip", 24);
            public static readonly Command AttachmentCollide = new Command("AttachmentCollide", 25);
            public static readonly Command ScanEnd = new Command("ScanEnd", 17);
            public static readonly Command UnicodeString = new Command("UnicodeString", 21);
            public static readonly Command UnicodeFont = new Command("UnicodeFont", 18);
            public static readonly Command BoundingBox = new Command("BoundingBox", 28);
            public static readonly Command BoundingBoxPosition = new Command("BoundingBoxPosition", 29);
            public static readonly Command FixedFont = new Command("FixedFont", 32);
            public static readonly Command UnicodeFixedFont = new Command("UnicodeFixedFont", 33);
            public static readonly Command BoxedFont = new Command("BoxedFont", 34);
            public static readonly Command UnicodeBoxedFont = new Command("UnicodeBoxedFont", 35);

            #endregion

            /// <summary>
            /// Searches only this class's ordinals vector and casts the result to Command, so a
            /// value registered by another Ordinal subclass cannot be returned from here.
            /// </summary>
            [JavaFlags(0x18)]
            public static Command lookup(int value)
            {
                return (Command) Ordinal.lookup(value, ordinals);
            }

            /// <summary>
            /// Calls ObjectImpl.clone before the shallow copy, so an exception from that call, such
            /// as the declared CloneNotSupportedException, stops the copy from being made.
            /// </summary>
            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            /// <summary>
            /// Private, so the static fields above are the only Command instances; each one passes
            /// the shared ordinals vector to the base constructor.
            /// </summary>
            private Command(string name, int value)
                : base(name, value, ordinals)
            {
            }
        }

        /// <summary>
        /// Attachment modes for putAttachment. Index is the only mode whose index argument reaches
        /// the proxy, and End also clears the source and external id before packing.
        /// </summary>
        [JavaFlags(0x39)]
        public sealed class Attachment : Ordinal
        {
            #region constants

            private static Vector ordinals = new Vector();

            /// <summary>
            /// Built with the name-only base constructor, so the numbers sent as mode.value are
            /// assigned by Ordinal rather than written here.
            /// </summary>
            public static readonly Attachment None = new Attachment("None");
            public static readonly Attachment Center = new Attachment("Center");
            public static readonly Attachment Index = new Attachment("Index");
            public static readonly Attachment End = new Attachment("End");

            #endregion

            /// <summary>
            /// Same lookup pattern as Command, limited to the four attachment modes in this class's
            /// own registry.
            /// </summary>
            [JavaFlags(0x18)]
            public static Attachment lookup(int value)
            {
                return (Attachment)Ordinal.lookup(value, ordinals);
            }

            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            /// <summary>
            /// Name-only constructor; unlike Position and the increment types, this class has no
            /// overload that takes an explicit value.
            /// </summary>
            private Attachment(string name)
                : base(name, ordinals)
            {
            }
        }

        /// <summary>
        /// Collision policy that putAttachCollision packs as a single word after the header.
        /// </summary>
        [JavaFlags(0x39)]
        public sealed class Collision : Ordinal
        {
            #region constants

            private static Vector ordinals = new Vector();

            /// <summary>
            /// Values come from Ordinal through the name-only constructor, as with Attachment.
            /// </summary>
            public static readonly Collision Ignore = new Collision("Ignore");
            public static readonly Collision Invisible = new Collision("Invisible");

            #endregion

            [JavaFlags(0x18)]
            public static Collision lookup(int value)
            {
                return (Collision) Ordinal.lookup(value, ordinals);
            }

            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            private Collision(string name)
                : base(name, ordinals)
            {
            }
        }

        /// <summary>
        /// Clipping policy that putAttachClip packs as a single word after the header.
        /// </summary>
        [JavaFlags(0x39)]
        public sealed class Clipping : Ordinal
        {
            #region constants

            private static Vector ordinals = new Vector();

            /// <summary>
            /// Each class keeps its own ordinals vector, so Clipping.Ignore and Collision.Ignore
            /// are separate entries even though they share a name.
            /// </summary>
            public static readonly Clipping Ignore = new Clipping("Ignore");
            public static readonly Clipping Project = new Clipping("Project");
            public static readonly Clipping Index = new Clipping("Index");
            public static readonly Clipping Intersect = new Clipping("Intersect");

            #endregion

            [JavaFlags(0x18)]
            public static Clipping lookup(int value)
            {
                return (Clipping) Ordinal.lookup(value, ordinals);
            }

            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            private Clipping(string name)
                : base(name, ordinals)
            {
            }
        }

        /// <summary>
        /// Backing modes used by putBackingMode; putBackingShadow always sends Shadow, whatever
        /// mode was set before.
        /// </summary>
        [JavaFlags(0x39)]
        public sealed class BackingMode : Ordinal
        {
            #region constants

            private static Vector ordinals = new Vector();

            /// <summary>
            /// The explicit values 0, 1 and 3 leave 2 unassigned, so none of these three constants
            /// is registered under 2.
            /// </summary>
            public static readonly BackingMode Transparent = new BackingMode("Transparent", 0);
            public static readonly BackingMode Solid = new BackingMode("Solid", 1);
            public static readonly BackingMode Shadow = new BackingMode("Shadow", 3);

            #endregion

            [JavaFlags(0x18)]
            public static BackingMode lookup(int value)
            {
                return (BackingMode) Ordinal.lookup(value, ordinals);
            }

            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            private BackingMode(string name, int value)
                : base(name, value, ordinals)
            {
            }
        }

        /// <summary>
        /// Anchor flags; the Coordinate and Point forms of putCursor pack two of them after the
        /// position, cflag first and rflag second.
        /// </summary>
        [JavaFlags(0x39)]
        public sealed class Position : Ordinal
        {
            #region constants

            private static Vector ordinals = new Vector();

            /// <summary>
            /// Their numbers come from Ordinal, since these constants pass no value to the
            /// constructor.
            /// </summary>
            public static readonly Position PixelUpperLeft = new Position("PixelUpperLeft");
            public static readonly Position CharUpperLeft = new Position("CharUpperLeft");
            public static readonly Position PixelBottomRight = new Position("PixelBottomRight");
            public static readonly Position CharBottomRight = new Position("CharBottomRight");
            public static readonly Position Ignore = new Position("Ignore");

            #endregion

            [JavaFlags(0x18)]
            public static Position lookup(int value)
            {
                return (Position) Ordinal.lookup(value, ordinals);
            }

            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            private Position(string name)
                : base(name, ordinals)
            {
            }

            private Position(string name, int value)
                : base(name, value, ordinals)
            {
            }
        }

        /// <summary>
        /// Horizontal step direction that putCursorInc packs as the first of its two words.
        /// </summary>
        [JavaFlags(0x39)]
        public sealed class XIncrement : Ordinal
        {
            #region constants

            private static Vector ordinals = new Vector();

            public static readonly XIncrement None = new XIncrement("None");
            public static readonly XIncrement Left = new XIncrement("Left");
            public static readonly XIncrement Right = new XIncrement("Right");

            #endregion

            [JavaFlags(0x18)]
            public static XIncrement lookup(int value)
            {
                return (XIncrement) Ordinal.lookup(value, ordinals);
            }

            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            private XIncrement(string name)
                : base(name, ordinals)
            {
            }

            private XIncrement(string name, int value)
                : base(name, value, ordinals)
            {
            }
        }

        /// <summary>
        /// Vertical step direction that putCursorInc packs after the XIncrement value.
        /// </summary>
        [JavaFlags(0x39)]
        public sealed class YIncrement : Ordinal
        {
            #region constants

            private static Vector ordinals = new Vector();

            public static readonly YIncrement None = new YIncrement("None");
            public static readonly YIncrement Up = new YIncrement("Up");
            public static readonly YIncrement Down = new YIncrement("Down");

            #endregion

            [JavaFlags(0x18)]
            public static YIncrement lookup(int value)
            {
                return (YIncrement) Ordinal.lookup(value, ordinals);
            }

            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            private YIncrement(string name)
                : base(name, ordinals)
            {
            }

            private YIncrement(string name, int value)
                : base(name, value, ordinals)
            {
            }
        }

        /// <summary>
        /// Raster functions that putDrawMode sends under the Function command; values 0 to 15
        /// follow declaration order.
        /// </summary>
        [JavaFlags(0x39)]
        public sealed class DrawMode : Ordinal
        {
            #region constants

            private static Vector ordinals = new Vector();

            public static readonly DrawMode Clear = new DrawMode("Clear", 0);
            public static readonly DrawMode And = new DrawMode("And", 1);
            public static readonly DrawMode AndReverse = new DrawMode("AndReverse", 2);
            public static readonly DrawMode Copy = new DrawMode("Copy", 3);
            public static readonly DrawMode AndInverted = new DrawMode("AndInverted", 4);
            public static readonly DrawMode Noop = new DrawMode("Noop", 5);
            public static readonly DrawMode Xor = new DrawMode("Xor", 6);
            public static readonly DrawMode Or = new DrawMode("Or", 7);
            public static readonly DrawMode Nor = new DrawMode("Nor", 8);
            public static readonly DrawMode Equiv = new DrawMode("Equiv", 9);
            public static readonly DrawMode Invert = new DrawMode("Invert", 10);
            public static readonly DrawMode OrReverse = new DrawMode("OrReverse", 11);
            public static readonly DrawMode CopyInverted = new DrawMode("CopyInverted", 12);
            public static readonly DrawMode OrInverted = new DrawMode("OrInverted", 13);
            public static readonly DrawMode Nand = new DrawMode("Nand", 14);
            public static readonly DrawMode Set = new DrawMode("Set", 15);

            #endregion

            [JavaFlags(0x18)]
            public static DrawMode lookup(int value)
            {
                return (DrawMode) Ordinal.lookup(value, ordinals);
            }

            /// <summary>
            /// Looks a constant up by its name through the string overload of Ordinal.lookup, using
            /// the same registry that lookup by value uses.
            /// </summary>
            public static DrawMode parse(string name)
            {
                return (DrawMode) Ordinal.lookup(name, ordinals);
            }

            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            private DrawMode(string name)
                : base(name, ordinals)
            {
            }

            private DrawMode(string name, int value)
                : base(name, value, ordinals)
            {
            }
        }

        /// <summary>
        /// Horizontal justification that putJustification packs before the vertical value.
        /// </summary>
        [JavaFlags(0x39)]
        public sealed class Horizontal : Ordinal
        {
            #region constants

            private static Vector ordinals = new Vector();

            public static readonly Horizontal Left = new Horizontal("Left", 0);
            public static readonly Horizontal Right = new Horizontal("Right", 1);
            public static readonly Horizontal Center = new Horizontal("Center", 2);

            #endregion

            [JavaFlags(0x18)]
            public static Horizontal lookup(int value)
            {
                return (Horizontal) Ordinal.lookup(value, ordinals);
            }

            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            private Horizontal(string name)
                : base(name, ordinals)
            {
            }

            private Horizontal(string name, int value)
                : base(name, value, ordinals)
            {
            }
        }

        /// <summary>
        /// Vertical justification, sent as the second word of a PositionMode packet.
        /// </summary>
        [JavaFlags(0x39)]
        public sealed class Vertical : Ordinal
        {
            #region constants

            private static Vector ordinals = new Vector();

            public static readonly Vertical Upper = new Vertical("Upper", 0);
            public static readonly Vertical Lower = new Vertical("Lower", 1);
            public static readonly Vertical Center = new Vertical("Center", 2);
            public static readonly Vertical Baseline = new Vertical("Baseline", 3);

            #endregion

            [JavaFlags(0x18)]
            public static Vertical lookup(int value)
            {
                return (Vertical) Ordinal.lookup(value, ordinals);
            }

            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            private Vertical(string name)
                : base(name, ordinals)
            {
            }

            private Vertical(string name, int value)
                : base(name, value, ordinals)
            {
            }
        }
        #endregion
        #endregion
        #region class specifics

        /// <summary>
        /// Base packet type for this proxy; it ties each packet to the owning Text and to a type
        /// code such as TXT_SET or TXT_VISIBLE.
        /// </summary>
        [JavaFlags(0x22)]
        [InnerAttribute]
        private class Specific : Proxy.Specific
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(0x8002)]
            private Text outer;

            /// <summary>
            /// Passes a.me() and the type code to Proxy.Specific and keeps the owner in outer.
            /// </summary>
            [JavaFlags(0)]
            public Specific(Text a, int type)
                : base(a.me(), type)
            {
                outer = a;
                if (a == null)
                    ObjectImpl.getClass(a);
            }
        }

        /// <summary>
        /// Packet type for all per-item commands. The constructor writes a four-word header and
        /// send patches in the payload length, so callers only pack their own arguments in between.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(0x22)]
        private class SpecificSet2 : Specific
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(0x8002)]
            private Text outer;

            [JavaFlags(0)]
            public SpecificSet2(Text a, Command command, Operation type, int id)
                : base(a, TXT_SET2)
            {
                outer = a;
                if (a == null)
                    ObjectImpl.getClass(a);
                // Fixed SET2 header order is command, a zero word, item id, then operation.
                // Callers append their arguments after these four words.
                pack(command.value);
                pack(0);
                pack(id);
                pack(type.value);
            }

            public override void send()
            {
                // Writes the payload length into the header word at byte offset 20
                // (ofs_num_bytes), counting only what follows the 32-byte fixed header (ofs_data).
                // It must run after every pack call, so it is done here just before sending.
                poke(4 * 5, length() - 4 * 8);
                base.send();
            }
        }
        #endregion
        #region text.h errors
        /// <summary>
        /// Root of the text error types; its constants are the major codes that constructError
        /// dispatches on.
        /// </summary>
        [JavaFlags(0x29)]
        public class BaseError : Proxy.BaseError
        {
            /// <summary>
            /// Start of the text error range; the three public codes are this value plus 1, 2 and
            /// 3. constructError compares against the literals 3201 to 3203, so changing these
            /// constants does not change which type is built.
            /// </summary>
            private const int PR_ERR_TEXT = 3200;
            public const int BadFrameOfReference = 3201;
            public const int BadReplace = 3202;
            public const int BadCut = 3203;

            [JavaFlags(0)]
            public BaseError(Text owner, ReadBuffer message)
                : base(owner, message)
            {
            }
        }

        /// <summary>
        /// Warning that constructError builds for major code 3202.
        /// </summary>
        [JavaFlags(0x29)]
        public class BadReplaceWarning : Text.BaseError
        {
            [JavaFlags(0)]
            public BadReplaceWarning(Text owner, ReadBuffer message)
                : base(owner, message)
            {
            }

            /// <summary>
            /// Builds the detail text from getMinor; a minor of 7 gives "... replace failed &lt;id
            /// =7&gt;".
            /// </summary>
            [JavaFlags(0x4)]
            public override string specific()
            {
                return new StringBuffer().append("... replace failed <id =").append(this.getMinor()).append(">").ToString();
            }
        }

        /// <summary>
        /// Warning that constructError builds for major code 3203.
        /// </summary>
        [JavaFlags(0x29)]
        public class BadCutWarning : Text.BaseError
        {
            [JavaFlags(0)]
            public BadCutWarning(Text owner, ReadBuffer message)
                : base(owner, message)
            {
            }

            /// <summary>
            /// Same format as BadReplaceWarning but with the word cut; a minor of 12 gives "... cut
            /// failed &lt;id =12&gt;".
            /// </summary>
            [JavaFlags(0x4)]
            public override string specific()
            {
                return new StringBuffer().append("... cut failed <id =").append(this.getMinor()).append(">").ToString();
            }
        }
        #endregion
        #region proxy members
        /// <summary>
        /// Width in bytes of each numeric text field made by double2string: up to 11 characters
        /// plus at least one trailing zero byte.
        /// </summary>
        const int TXT_PREC = 12;

        /// <summary>
        /// putStringCommand packs the literal 2 as the character width instead of reading this
        /// constant, so the two must agree.
        /// </summary>
        const int bytes_per_wide_character = 2;

        [JavaFlags(0x4)]
        public Vector inputs = null;
       

        /// <summary>
        /// Last id that next handed out for a New operation. It is shared by every put method, so
        /// ids stay unique across command kinds until the counter wraps.
        /// </summary>
        int id;
                
        /// <summary>
        /// Mark set by reset; cut ignores any id below it. It is zero until the first reset.
        /// </summary>
        int resetId;
        #endregion
        #region methods
        /// <summary>
        /// Static factory that only forwards the connection to the constructor.
        /// </summary>
        public static Text newInstance(ImagingConnection connection)
        {
            return new Text(connection);
        }

        [JavaFlags(0)]
        public Text(Connection connection)
            : base(connection, 120)
        {
            id = 0;
            resetId = 0;
        }

        /// <summary>
        /// Picks the item id for a command. For Operation.New it allocates the next id from the
        /// counter; for any other operation it returns the caller's id unchanged.
        /// </summary>
        private int next(int id, Operation op)
        {
            int i;
            if (op == Operation.New)
            {
                this.id++;
                // Zero is skipped when the counter wraps, so a newly allocated id is never 0. For
                // example, after 2147483647 the increment overflows to -2147483648, which is kept;
                // only a wrap that lands exactly on 0 is bumped to 1.
                if (this.id == 0)
                    this.id++;
                i = this.id;
            }
            else
            {
                i = id;
            }
            return i;
        }

        /// <summary>
        /// Returns false when no input has ever been added, since inputs is then null.
        /// </summary>
        public bool hasInput(Topology.TextExporter exporter)
        {
            return inputs != null ? inputs.contains(exporter) : false;
        }

        /// <summary>
        /// A duplicate exporter returns early, so link is called once per exporter. The exporter is
        /// stored before link runs, so if the (Proxy) cast throws InvalidCastException for an
        /// exporter that is not a Proxy, the exporter stays in the list.
        /// </summary>
        public void addInput(Topology.TextExporter exporter)
        {
            if (exporter == null)
            {
                throw new NullPointerException("Null argument to AddInput");
            }
            if (inputs == null)
            {
                // Created with room for 4 entries; the Vector grows as more are added.
                inputs = new Vector(4);
            }
            if (inputs.contains(exporter))
                return;
            inputs.addElement(exporter);
            // Link code 10 with true connects the exporter; removeInput later sends the same code
            // with false.
            link((Proxy)exporter, 10, true);
        }

        public void removeInput(Topology.TextExporter exporter)
        {
            // Exporters that were never added are ignored, so the unlinking call runs only for an
            // exporter that addInput linked.
            if (inputs == null || !inputs.contains(exporter))
                return;
            inputs.removeElement(exporter);
            link((Proxy)exporter, 10, false);
        }

        public void removeAll()
        {
            // Returns early when there is nothing to remove, including when inputs was never
            // created.
            if (inputs == null || inputs.size() == 0)
                return;
            Enumeration e;
            // Iterates over a clone because removeInput deletes from inputs. Walking the live
            // Vector while it shrinks would shift later elements under the enumeration and skip
            // some of them.
            for (e = ((Vector)inputs.clone()).elements(); e.hasMoreElements(); )
            {
                removeInput((Topology.TextExporter)e.nextElement());
            }
            inputs.removeAllElements();
        }

        /// <summary>
        /// Example: after New ids 1 to 5, reset moves the counter and resetId to 6, so cut(5) sends
        /// nothing and the next New item gets 7. The id argument passed to next is ignored for New.
        /// </summary>
        public void reset()
        {
            Text a;
            a = this;
            // Records a fresh id as the reset mark. Any id lower than it was issued before this
            // reset, and cut ignores those ids.
            resetId = a.next(id, Operation.New);
            // Reset uses the short TXT_SET form: the command value followed by three zero words.
            new Specific(this, TXT_SET).pack(Text.Command.Reset.value).pack(0).pack(0).pack(0).send();
        }

        /// <summary>
        /// Same packet shape as reset but with the Flush command; it neither reads nor changes the
        /// id counters.
        /// </summary>
        public void flush()
        {
            new Specific(this, TXT_SET).pack(Text.Command.Flush.value).pack(0).pack(0).pack(0).send();
        }

        public void cut(int id)
        {
            // Ids issued before the last reset are dropped without sending a command, so cut never
            // refers to an item from before the reset.
            if (resetId > id)
            {
                return;
            }
            // The command word is Foreground, but the operation is Cut. The operation selects the
            // action, and no colour follows the header.
            new SpecificSet2(this, Command.Foreground, Operation.Cut, id).send();
        }

        /// <summary>
        /// Does not call next and does not check resetId, so it sends whatever id it is given,
        /// including ids issued before a reset.
        /// </summary>
        public void setVisible(int id, bool visible)
        {
            new Specific(this, TXT_VISIBLE).pack(id).pack(0).pack(visible ? 1 : 0).send();
        }

        /// <summary>
        /// Returns the id actually used, a new one for Operation.New and otherwise the caller's, so
        /// callers can keep it for later operations on the same item.
        /// </summary>
        public int putAttachment(int id, Operation op, Topology.GeometryExporter source, int extid, Text.Attachment mode, int index)
        {
            Text e = this;
            // The id is allocated before the mode checks, so an End attachment created with New
            // still uses up an id.
            id = e.next(id, op);
            // End attachment sends no source, external id or index, so all three are zeroed
            // whatever the caller passed.
            if (mode == Text.Attachment.End)
            {
                source = null;
                extid = 0;
                index = 0;
            }
            else
            {
                // None and Center attachments take no index, so only Index mode passes the
                // caller's index through.
                if (mode == Text.Attachment.None || mode == Text.Attachment.Center)
                    index = 0;
            }
            // A null source is sent as handle 0. Payload order is source handle, extid, mode,
            // index.
            new SpecificSet2(this, Command.Attachment, op, id).pack(source != null ? ((Proxy)source).handle : 0).pack(extid).pack(mode.value).pack(index).send();
            return id;
        }

        /// <summary>
        /// Like every put method, calls next before building the packet, then packs the policy as
        /// one word after the header.
        /// </summary>
        public int putAttachCollision(int id, Operation op, Collision policy)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.AttachmentCollide, op, id).pack(policy.value).send();
            return id;
        }

        /// <summary>
        /// Same shape as putAttachCollision, with the AttachmentClip command and a Clipping value.
        /// </summary>
        public int putAttachClip(int id, Operation op, Clipping policy)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.AttachmentClip, op, id).pack(policy.value).send();
            return id;
        }

        /// <summary>
        /// Sends 1 when textFirst is true and 0 otherwise, as one word after the header.
        /// </summary>
        public int putAttachOrder(int id, Operation op, bool textFirst)
        {
            Text e;
            e = this;
            id = e.next(id, op);
            new SpecificSet2(this, Command.AttachmentOrder, op, id).pack(textFirst ? 1 : 0).send();
            return id;
        }

        /// <summary>
        /// Packs the spacing exactly as given; no range check is made here.
        /// </summary>
        public int putAttachSpacing(int id, Operation op, int spacing)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.AttachmentSpacing, op, id).pack(spacing).send();
            return id;
        }

        /// <summary>
        /// The colour string goes through the string overload of pack, which decides how it is
        /// encoded on the wire.
        /// </summary>
        public int putBackground(int id, Operation op, string color)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.Background, op, id).pack(color).send();
            return id;
        }

        public int putBackingMode(int id, Operation op, BackingMode mode)
        {
            Text e;
            e = this;
            id = e.next(id, op);
            // The Shadow mode gets a default offset of 2,2; the other modes send an offset of 0,0.
            // Use putBackingShadow to give an explicit offset.
            int i = mode != Text.BackingMode.Shadow ? 0 : 2;
            new SpecificSet2(this, Command.Backing, op, id).pack(mode.value).pack(i).pack(i).send();
            return id;
        }

        /// <summary>
        /// Always sends the Shadow mode with the caller's offsets, for example dx 4 and dy -1,
        /// where putBackingMode would send 2 and 2.
        /// </summary>
        public int putBackingShadow(int id, Operation op, int dx, int dy)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.Backing, op, id).pack(BackingMode.Shadow.value).pack(dx).pack(dy).send();
            return id;
        }

        /// <summary>
        /// Absolute clip in integer units, packed as x, y, width and height from the Rectangle. A
        /// null rect throws after next has run, so a New call still advances the counter even
        /// though nothing is sent.
        /// </summary>
        public int putClip(int id, Operation op, Rectangle rect)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.AbsClip, op, id).pack(rect.x).pack(rect.y).pack(rect.width).pack(rect.height).send();
            return id;
        }

        /// <summary>
        /// Turns a number into a fixed 12-byte (TXT_PREC) text field. At most 11 bytes of
        /// Double.toString are copied, so at least one zero byte always ends the field. For
        /// example, 0.3333333432674408 is cut to "0.333333343", and 1.23456789E7 to "1.2345678E7".
        /// </summary>
        private static sbyte[] double2string(double value)
        {
            string s = Double.toString(value);
            int e = s.IndexOf('E');
            // Trace for 1.23456789E7: the length is 12 and e is 10, so the exponent suffix has 2
            // characters and 11 - 2 = 9 leading characters are kept, for 11 in all. Strings
            // without an E are left for the copy below to cut.
            if (s.Length > 11 && e > 0)
            {
                s = s.Substring(0, 11 - (s.Length - e)) + s.Substring(e);
            }
            sbyte[] a = StringImpl.getBytes(s);
            sbyte[] b;
            // New arrays are zero-filled, so short text is padded; 0.5 gives three text bytes
            // followed by nine zero bytes.
            b = new sbyte[TXT_PREC];
            // Longer representations are cut at 11 characters: an exponent suffix is kept and
            // the digits before it are cut.
            java.lang.System.arraycopy((object)a, 0, (object)b, 0, Math.min(11, a.Length));
            return b;
        }

        /// <summary>
        /// Widens to double first, so the float's exact binary value is printed: 0.1f becomes
        /// 0.10000000149011612, which is then cut to 0.100000001.
        /// </summary>
        private static sbyte[] double2string(float value)
        {
            return double2string((double) value);
        }

        /// <summary>
        /// Fractional clip, sent as four 12-byte text fields for x, y, width and height.
        /// </summary>
        public int putClip(int id, Operation op, float x, float y, float width, float height)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.FracClip, op, id).pack(double2string(x)).pack(double2string(y)).pack(double2string(width)).pack(double2string(height)).send();
            return id;
        }

        /// <summary>
        /// Four fractional text fields followed by the coordinate space value packed as a word.
        /// </summary>
        public int putBoundingBox(int id, Operation op, float x, float y, float w, float h, CoordinateAlias space)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.BoundingBox, op, id).pack(double2string(x)).pack(double2string(y)).pack(double2string(w)).pack(double2string(h)).pack(space.value).send();
            return id;
        }

        /// <summary>
        /// Packs x, y and z as 12-byte text fields, then the coordinate's handle and the two anchor
        /// flags.
        /// </summary>
        public int putCursor(int id, Operation op, Coordinate point, Position cflag, Position rflag)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.CoordinatePos, op, id).pack(double2string(point.x)).pack(double2string(point.y)).pack(double2string(point.z)).pack(point.handle).pack(cflag.value).pack(rflag.value).send();
            return id;
        }

        /// <summary>
        /// Does not call next itself. The Coordinate overload allocates the id, so a New call uses
        /// up exactly one id.
        /// </summary>
        public int putCursor(int id, Operation op, int x, int y)
        {
            int i;
            // Integer pixel positions are sent as a coordinate with handle 0 and z 0, anchored at
            // PixelUpperLeft for both flags.
            i = putCursor(id, op, new Coordinate(0, (double) x, (double) y, 0.0), Text.Position.PixelUpperLeft, Text.Position.PixelUpperLeft);
            return i;
        }

        /// <summary>
        /// Screen position in integer units, with the two anchor flags after x and y; unlike the
        /// Coordinate form, it sends no handle and no z.
        /// </summary>
        public int putCursor(int id, Operation op, Point point, Position cflag, Position rflag)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.ScreenPos, op, id).pack(point.x).pack(point.y).pack(cflag.value).pack(rflag.value).send();
            return id;
        }

        /// <summary>
        /// Fractional position with only x and y as text fields; no anchor flags are sent.
        /// </summary>
        public int putCursor(int id, Operation op, float x, float y)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.FracPos, op, id).pack(double2string(x)).pack(double2string(y)).send();
            return id;
        }

        /// <summary>
        /// Packs both Coordinate objects and the flag through their own pack overloads, so those
        /// overloads decide the layout of this payload.
        /// </summary>
        public int putBoundingBoxPosition(int id, Operation op, Coordinate tlhc, Coordinate brhc, bool horizontal)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.BoundingBoxPosition, op, id).pack(tlhc).pack(brhc).pack(horizontal).send();
            return id;
        }

        /// <summary>
        /// Packs the x step first and then the y step.
        /// </summary>
        public int putCursorInc(int id, Operation op, XIncrement xinc, YIncrement yinc)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.Increment, op, id).pack(xinc.value).pack(yinc.value).send();
            return id;
        }

        /// <summary>
        /// Sends mode.value under the Function command; putNoop calls this with a fixed mode.
        /// </summary>
        public int putDrawMode(int id, Operation op, DrawMode mode)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.Function, op, id).pack(mode.value).send();
            return id;
        }

        public int putNoop(int id, Operation op)
        {
            // Sends the Copy draw mode, not the Noop mode.
            id = putDrawMode(id, op, Text.DrawMode.Copy);
            return id;
        }

        /// <summary>
        /// Packs the colour the same way as putBackground but under the Foreground command, which
        /// cut also uses as its command word.
        /// </summary>
        public int putForeground(int id, Operation op, string color)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.Foreground, op, id).pack(color).send();
            return id;
        }

        /// <summary>
        /// Packs the horizontal value before the vertical one.
        /// </summary>
        public int putJustification(int id, Operation op, Horizontal xmode, Vertical ymode)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            new SpecificSet2(this, Command.PositionMode, op, id).pack(xmode.value).pack(ymode.value).send();
            return id;
        }

        /// <summary>
        /// next runs before the string is read, so a null string with Operation.New still advances
        /// the id counter even though nothing is sent.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/UnsupportedOperationException;")]
        private int putStringCommand(Command cmd, int id, Operation op, string str)
        {
            Text b;
            b = this;
            id = b.next(id, op);
            // Payload is the width of one character (2 bytes, UTF-16), then the character count,
            // then the wide characters. A null string fails in StringImpl.length before anything
            // is sent.
            new SpecificSet2(this, cmd, op, id).pack(2).pack(StringImpl.length(str)).packWideString(str).send();
            return id;
        }

        /// <summary>
        /// Sends the font string as wide characters under UnicodeFont; the string is not checked
        /// against the Font format here.
        /// </summary>
        public int putFont(int id, Operation op, string font)
        {
            Text b;
            b = this;
            return b.putStringCommand(Command.UnicodeFont, id, op, font);
        }

        /// <summary>
        /// Same as putFont, but under the UnicodeFixedFont command.
        /// </summary>
        public int putFixedFont(int id, Operation op, string font)
        {
            Text b;
            b = this;
            return b.putStringCommand(Command.UnicodeFixedFont, id, op, font);
        }

        /// <summary>
        /// Same as putFont, but under the UnicodeBoxedFont command.
        /// </summary>
        public int putBoxedFont(int id, Operation op, string font)
        {
            Text b;
            b = this;
            return b.putStringCommand(Command.UnicodeBoxedFont, id, op, font);
        }

        /// <summary>
        /// Public entry to the private Font helper; Font.setStyle decides how the style words are
        /// matched.
        /// </summary>
        public static string setStyle(string font, string style)
        {
            return Font.setStyle(font, style);
        }

        public static string setRotation(string font, float escapement, float orientation)
        {
            string s;
            // Escapement is set before orientation. Each setter returns the input unchanged if the
            // font fails validate.
            s = Font.setOrientation(Font.setEscapement(font, escapement), orientation);
            return s;
        }

        /// <summary>
        /// Returns a name built from weight, italic and underline, or REGULAR when none of them
        /// apply.
        /// </summary>
        public static string getStyle(string font)
        {
            return Font.getStyle(font);
        }

        public static double getHeight(string font)
        {
            double d;
            // Throws NumberFormatException if the height field is not numeric.
            d = Double.parseDouble(Font.getHeight(font));
            return d;
        }

        /// <summary>
        /// A field the font lacks reads as "0" from getSettings, so this returns 0.0 for it, and
        /// also for a null font, instead of throwing.
        /// </summary>
        public static double getWidth(string font)
        {
            double d;
            d = Double.parseDouble(Font.getWidth(font));
            return d;
        }

        /// <summary>
        /// Sends the text as UnicodeString; the character count packed first is StringImpl.length,
        /// the number of UTF-16 units.
        /// </summary>
        public int putString(int id, Operation op, string str)
        {
            Text b;
            b = this;
            return b.putStringCommand(Command.UnicodeString, id, op, str);
        }

        /// <summary>
        /// The minor code is passed on only to base.constructError; the text error types are built
        /// from the owner and the message alone.
        /// </summary>
        [JavaFlags(0x4)]
        public override Proxy.Error constructError(int major, int minor, ReadBuffer message)
        {
            Proxy.Error a;
            // 3202 and 3203 map to the replace and cut warnings. 3201 (BadFrameOfReference) maps
            // to the generic text error, and every other code goes to the base proxy.
            switch (major)
            {
                case 3202:
                    a = new Text.BadReplaceWarning(this, message);
                    break;
                case 3203:
                    a = new Text.BadCutWarning(this, message);
                    break;
                default:
                    if (major != 3201)
                    {
                        a = base.constructError(major, minor, message);
                        break;
                    }
                    a = new Text.BaseError(this, message);
                    break;
            }
            return a;
        }
        #endregion
        #region font
        // <class name="Text.Font" final="true">
        [JavaFlags(0x3a)]
        private sealed partial class Font
        {
            #region constants
            /// <summary>
            /// A font string has the form "-f0-f1-...-f13-face-": 14 numeric fields (indices HEIGHT
            /// to FMLY) and then the face name, each one followed by a dash.
            /// </summary>
            private const string DEL = "-";
            /// <summary>
            /// Compared with each stripped token to decide whether the token replaces the "0"
            /// default.
            /// </summary>
            private const string EMPTY = "";
            private const int HEIGHT = 0;
            private const int WIDTH = 1;
            private const int ESC = 2;
            private const int ORIENT = 3;
            private const int WEIGHT = 4;
            private const int ITL = 5;
            private const int UND = 6;
            private const int STK = 7;
            private const int CHSET = 8;
            private const int OUTPREC = 9;
            private const int CLPPREC = 10;
            private const int QUAL = 11;
            private const int PI = 12;
            private const int FMLY = 13;
            /// <summary>
            /// Number of numeric fields that getSettings reads and validate checks.
            /// </summary>
            private const int SETTINGS = 14;
            #endregion
            #region methods
            /// <summary>
            /// No validation is done; a missing field returns "0".
            /// </summary>
            public static string getHeight(string font)
            {
                return getSettings(font)[HEIGHT];
            }

            public static string setHeight(string font, int height)
            {
                string[] e;
                string s, f;
                // Null, empty or invalid font strings are returned unchanged rather than rebuilt.
                if (font == null || StringImpl.length(font) == 0 || !validate(font))
                {
                    f = font;
                }
                else
                {
                    // The fields come from getSettings, which strips blanks, so the rebuilt string
                    // is normalised; for example, a field written as " 12 " comes back as 12.
                    e = getSettings(font);
                    s = "-";
                    // Rebuilds the whole string with only the height field replaced. The face is
                    // taken again from the original string.
                    s = new StringBuffer().append(s).append(StringImpl.trim(Integer.toString(height))).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[WIDTH]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ESC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ORIENT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[WEIGHT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ITL]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[UND]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[STK]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CHSET]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[OUTPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CLPPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[QUAL]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[PI]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[FMLY]).append("-").ToString();
                    // Any tokens between the fourteenth field and the face are not read by
                    // getSettings, so they are left out of the rebuilt string.
                    s = new StringBuffer().append(s).append(getFace(font)).append("-").ToString();
                    f = s;
                }
                return f;
            }

            /// <summary>
            /// Returns the width field as text, or "0" when it is absent.
            /// </summary>
            public static string getWidth(string font)
            {
                return getSettings(font)[WIDTH];
            }

            /// <summary>
            /// Same rebuild as setHeight, but with the width field replaced by the trimmed decimal
            /// value.
            /// </summary>
            public static string setWidth(string font, int width)
            {
                string[] e;
                string s, f;
                if (font == null || StringImpl.length(font) == 0 || !validate(font))
                {
                    f = font;
                }
                else
                {
                    e = getSettings(font);
                    s = "-";
                    s = new StringBuffer().append(s).append(e[HEIGHT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(StringImpl.trim(Integer.toString(width))).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ESC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ORIENT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[WEIGHT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ITL]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[UND]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[STK]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CHSET]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[OUTPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CLPPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[QUAL]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[PI]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[FMLY]).append("-").ToString();
                    s = new StringBuffer().append(s).append(getFace(font)).append("-").ToString();
                    f = s;
                }
                return f;
            }

            /// <summary>
            /// Returns the escapement in tenths, the unit setEscapement stores.
            /// </summary>
            public static string getEscapement(string font)
            {
                return getSettings(font)[ESC];
            }

            public static string setEscapement(string font, float escapement)
            {
                string s;
                string[] t;
                string u, f;
                if (font == null || StringImpl.length(font) == 0 || !validate(font))
                {
                    f = font;
                }
                else
                {
                    // Angles are stored in tenths, rounded up. For example, 45.25 becomes
                    // ceil(452.5) = 453, and -0.05 becomes ceil(-0.5), which is 0.
                    s = StringImpl.trim(Integer.toString(Utilities.doubleToInt(Math.ceil(10.0 * (double)escapement))));
                    t = getSettings(font);
                    u = "-";
                    u = new StringBuffer().append(u).append(t[HEIGHT]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[WIDTH]).append("-").ToString();
                    u = new StringBuffer().append(u).append(s).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[ORIENT]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[WEIGHT]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[ITL]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[UND]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[STK]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[CHSET]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[OUTPREC]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[CLPPREC]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[QUAL]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[PI]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[FMLY]).append("-").ToString();
                    u = new StringBuffer().append(u).append(getFace(font)).append("-").ToString();
                    f = u;
                }
                return f;
            }

            /// <summary>
            /// Returns the orientation in tenths, the unit setOrientation stores.
            /// </summary>
            public static string getOrientation(string font)
            {
                return getSettings(font)[ORIENT];
            }

            /// <summary>
            /// Uses the same tenths rounding as setEscapement; for example, an orientation of 90 is
            /// stored as 900.
            /// </summary>
            public static string setOrientation(string font, float orientaion)
            {
                string s;
                string[] t;
                string u, f;
                if (font == null || StringImpl.length(font) == 0 || !validate(font))
                {
                    f = font;
                }
                else
                {
                    s = StringImpl.trim(Integer.toString(Utilities.doubleToInt(Math.ceil(10.0 * (double)orientaion))));
                    t = getSettings(font);
                    u = "-";
                    u = new StringBuffer().append(u).append(t[HEIGHT]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[WIDTH]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[ESC]).append("-").ToString();
                    u = new StringBuffer().append(u).append(s).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[WEIGHT]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[ITL]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[UND]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[STK]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[CHSET]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[OUTPREC]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[CLPPREC]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[QUAL]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[PI]).append("-").ToString();
                    u = new StringBuffer().append(u).append(t[FMLY]).append("-").ToString();
                    u = new StringBuffer().append(u).append(getFace(font)).append("-").ToString();
                    f = u;
                }
                return f;
            }

            /// <summary>
            /// Returns the weight field as stored; getStyle parses it as an integer.
            /// </summary>
            public static string getWeight(string font)
            {
                return getSettings(font)[WEIGHT];
            }

            /// <summary>
            /// The weight string is only trimmed and inserted, not checked as a number, yet
            /// getStyle later parses it with Integer.parseInt.
            /// </summary>
            public static string setWeight(string font, string weight)
            {
                string[] e;
                string s, f;
                if (font == null || StringImpl.length(font) == 0 || !validate(font))
                {
                    f = font;
                }
                else
                {
                    e = getSettings(font);
                    s = "-";
                    s = new StringBuffer().append(s).append(e[HEIGHT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[WIDTH]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ESC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ORIENT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(StringImpl.trim(weight)).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ITL]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[UND]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[STK]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CHSET]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[OUTPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CLPPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[QUAL]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[PI]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[FMLY]).append("-").ToString();
                    s = new StringBuffer().append(s).append(getFace(font)).append("-").ToString();
                    f = s;
                }
                return f;
            }

            public static string getItalic(string font)
            {
                return getSettings(font)[ITL];
            }

            /// <summary>
            /// Writes "1" or "0", the values that getStyle tests for.
            /// </summary>
            public static string setItalic(string font, bool italic)
            {
                string[] e;
                string s, f;
                if (font == null || StringImpl.length(font) == 0 || !validate(font))
                {
                    f = font;
                }
                else
                {
                    e = getSettings(font);
                    s = "-";
                    s = new StringBuffer().append(s).append(e[HEIGHT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[WIDTH]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ESC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ORIENT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[WEIGHT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(italic ? "1" : "0").append("-").ToString();
                    s = new StringBuffer().append(s).append(e[UND]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[STK]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CHSET]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[OUTPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CLPPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[QUAL]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[PI]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[FMLY]).append("-").ToString();
                    s = new StringBuffer().append(s).append(getFace(font)).append("-").ToString();
                    f = s;
                }
                return f;
            }

            public static string getUnderline(string font)
            {
                return getSettings(font)[UND];
            }

            /// <summary>
            /// Same as setItalic, but for the underline field.
            /// </summary>
            public static string setUnderline(string font, bool underline)
            {
                string[] e;
                string s, f;
                if (font == null || StringImpl.length(font) == 0 || !validate(font))
                {
                    f = font;
                }
                else
                {
                    e = getSettings(font);
                    s = "-";
                    s = new StringBuffer().append(s).append(e[HEIGHT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[WIDTH]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ESC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ORIENT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[WEIGHT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ITL]).append("-").ToString();
                    s = new StringBuffer().append(s).append(underline ? "1" : "0").append("-").ToString();
                    s = new StringBuffer().append(s).append(e[STK]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CHSET]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[OUTPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CLPPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[QUAL]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[PI]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[FMLY]).append("-").ToString();
                    s = new StringBuffer().append(s).append(getFace(font)).append("-").ToString();
                    f = s;
                }
                return f;
            }

            public static string getStrikeout(string font)
            {
                return getSettings(font)[STK];
            }

            /// <summary>
            /// Same as setItalic, but for the strikeout field, which setStyle leaves as it is.
            /// </summary>
            public static string setStrikeout(string font, bool strikeout)
            {
                string[] e;
                string s, f;
                if (font == null || StringImpl.length(font) == 0 || !validate(font))
                {
                    f = font;
                }
                else
                {
                    e = getSettings(font);
                    s = "-";
                    s = new StringBuffer().append(s).append(e[HEIGHT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[WIDTH]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ESC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ORIENT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[WEIGHT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ITL]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[UND]).append("-").ToString();
                    s = new StringBuffer().append(s).append(strikeout ? "1" : "0").append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CHSET]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[OUTPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CLPPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[QUAL]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[PI]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[FMLY]).append("-").ToString();
                    s = new StringBuffer().append(s).append(getFace(font)).append("-").ToString();
                    f = s;
                }
                return f;
            }

            /// <summary>
            /// The fields read from here to getFamily have no setters; every setter copies them
            /// over from getSettings.
            /// </summary>
            public static string getCharacterSet(string font)
            {
                return getSettings(font)[CHSET];
            }

            public static string getOutPrecision(string font)
            {
                return getSettings(font)[OUTPREC];
            }

            public static string getClipPrecision(string font)
            {
                return getSettings(font)[CLPPREC];
            }

            public static string getQuality(string font)
            {
                return getSettings(font)[QUAL];
            }

            public static string getPitch(string font)
            {
                return getSettings(font)[PI];
            }

            public static string getFamily(string font)
            {
                return getSettings(font)[FMLY];
            }

            /// <summary>
            /// The face is the text between the last two dashes. For example, "-12-0-...-0-Arial-"
            /// gives "Arial". A string with no dash, with its only dash at index 0, or with nothing
            /// before the face returns "".
            /// </summary>
            public static string getFace(string font)
            {
                int[] d;
                int i;
                string s;
                if (font == null || StringImpl.length(font) == 0)
                {
                    s = "";
                }
                else
                {
                    d = new int[2];
                    d[0] = -1;
                    // d[1] is the last dash, which closes the face; d[0] will point just past the
                    // dash before it.
                    d[1] = StringImpl.lastIndexOf(font, "-");
                    if (d[1] <= 0)
                    {
                        s = "";
                    }
                    else
                    {
                        // Walks back one character at a time to the previous dash. For
                        // "-12-Arial", which has no trailing dash, the face found is "12", so a
                        // font string must end in a dash.
                        for (i = d[1] - 1; i >= 0; i += -1)
                        {
                            if (StringImpl.equalsIgnoreCase(StringImpl.substring(font, i, i + 1), "-"))
                            {
                                d[0] = i + 1;
                                break;
                            }
                        }
                        // d[0] stays -1 when no earlier dash exists, and an earlier dash at index
                        // 0 gives d[0] = 1, which is kept. So only a missing earlier dash yields
                        // "".
                        s = d[0] <= 0 ? "" : StringImpl.substring(font, d[0], d[1]);
                    }
                }
                return s;
            }

            /// <summary>
            /// For the style "Regular" no word matches, so italic and underline become 0 while the
            /// weight and strikeout are kept.
            /// </summary>
            public static string setStyle(string font, string style)
            {
                bool b;
                bool bd;
                bool be;
                string[] e;
                string s, h;
                // A null or empty style leaves the font unchanged. The style is not parsed into
                // "regular" in that case.
                if (font == null || StringImpl.length(font) == 0 || style == null || StringImpl.length(style) == 0 || !validate(font))
                {
                    h = font;
                }
                else
                {
                    b = false;
                    bd = false;
                    be = false;
                    // Matching is by substring and ignores case, so "BoldItalic" sets both bold
                    // and italic.
                    if (StringImpl.indexOf(StringImpl.toLowerCase(style), "italic") >= 0)
                    {
                        b = true;
                    }
                    if (StringImpl.indexOf(StringImpl.toLowerCase(style), "bold") >= 0)
                    {
                        bd = true;
                    }
                    if (StringImpl.indexOf(StringImpl.toLowerCase(style), "underline") >= 0)
                    {
                        be = true;
                    }
                    e = getSettings(font);
                    s = "-";
                    s = new StringBuffer().append(s).append(e[HEIGHT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[WIDTH]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ESC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[ORIENT]).append("-").ToString();
                    // Bold forces weight 700. Without bold the existing weight is kept, so
                    // setStyle never clears bold. Italic and underline are set to 0 when absent
                    // from the style.
                    s = new StringBuffer().append(s).append(bd ? "700" : e[WEIGHT]).append("-").ToString();
                    s = new StringBuffer().append(s).append(b ? "1" : "0").append("-").ToString();
                    s = new StringBuffer().append(s).append(be ? "1" : "0").append("-").ToString();
                    s = new StringBuffer().append(s).append(e[STK]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CHSET]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[OUTPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[CLPPREC]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[QUAL]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[PI]).append("-").ToString();
                    s = new StringBuffer().append(s).append(e[FMLY]).append("-").ToString();
                    s = new StringBuffer().append(s).append(getFace(font)).append("-").ToString();
                    h = s;
                }
                return h;
            }

            public static string getStyle(string font)
            {
                string s = "";
                // A weight above 400 counts as bold. A non-numeric weight throws
                // NumberFormatException. Style names are joined with no separator, for example
                // "BOLDITALIC".
                if (Integer.parseInt(getWeight(font)) > 400)
                {
                    s = new StringBuffer().append(s).append("BOLD").ToString();
                }
                if (StringImpl.equalsIgnoreCase(getItalic(font), "1"))
                {
                    s = new StringBuffer().append(s).append("ITALIC").ToString();
                }
                if (StringImpl.equalsIgnoreCase(getUnderline(font), "1"))
                {
                    s = new StringBuffer().append(s).append("UNDERLINE").ToString();
                }
                // A weight of 400 with italic and underline at 0 gives REGULAR; a weight of 401
                // already gives BOLD.
                return StringImpl.length(s) == 0 ? "REGULAR" : s;
            }
            #endregion
            #region private members
            /// <summary>
            /// A font is valid only if it has a non-empty face and at least one of the 14 numeric
            /// fields is not "0".
            /// </summary>
            private static bool validate(string font)
            {
                string[] b;

                int i;
                bool az;
                bool r;
                // Example: a string with the face Arial but all fourteen fields "0" has a face but
                // fails the loop below, so every setter returns it unchanged.
                if (StringImpl.equalsIgnoreCase(getFace(font), ""))
                {
                    r = false;
                }
                else
                {
                    b = getSettings(font);
                    az = false;
                    // Reads exactly 14 entries, so the settings array must hold at least 14
                    // fields.
                    for (i = 0; i < SETTINGS; i++)
                    {
                        if (!StringImpl.equalsIgnoreCase(b[i], "0"))
                        {
                            az = true;
                            break;
                        }
                    }
                    r = az;
                }
                return r;
            }

            /// <summary>
            /// Removes only the space character; tabs and other whitespace stay in the token.
            /// </summary>
            private static string strip(string s)
            {
                StringBuffer a;
                a = new StringBuffer(StringImpl.length(s));
                int i;
                char c;
                for (i = 0; i < StringImpl.length(s); i++)
                {
                    c = StringImpl.charAt(s, i);
                    if (c != ' ')
                        a.append(c);
                }
                return a.ToString();
            }

            /// <summary>
            /// The 14 numeric fields of a font string with blanks removed; fields the string lacks
            /// or leaves empty stay "0".
            /// </summary>
            private static string[] getSettings(string font)
            {
                string[] e = new string[SETTINGS];
                zero(e);
                if (font != null)
                {
                    // StringTokenizer skips empty tokens between adjacent dashes, so an empty
                    // field does not keep its "0"; the later values move one slot to the left
                    // instead. Only a token made of spaces strips to EMPTY and keeps the default.
                    StringTokenizer t = new StringTokenizer(font, DEL);
                    // Stops after 14 tokens, so the face is read as a field only when fewer than
                    // 14 numeric fields come before it; "-12-Arial-" gives field 0 as 12 and field
                    // 1 as Arial.
                    for (int i = 0; i < SETTINGS && t.hasMoreTokens(); i++)
                    {
                        string f = strip(t.nextToken());
                        if (!StringImpl.equalsIgnoreCase(f, EMPTY))
                            e[i] = f;
                    }
                }
                return e;
            }

            /// <summary>
            /// Fills every slot with "0" so that absent fields read as zero rather than null.
            /// </summary>
            private static void zero(string[] arr)
            {
                for (int i = 0; i < arr.Length; i++)
                    arr[i] = "0";
            }

            /// <summary>
            /// Private constructor; Font is used only through its static methods.
            /// </summary>
            private Font()
            {
            }

            /// <summary>
            /// Same clone pattern as the Ordinal types: ObjectImpl.clone runs before the shallow
            /// copy.
            /// </summary>
            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            /// <summary>
            /// Delegates to ObjectImpl.jloToString for the string form.
            /// </summary>
            [JavaFlags(0x408001)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
            #endregion
        }
        #endregion
    }
    //</class>
}
