using java.lang;
using lornevia.toolkit.utility;
using Vector = java.util.Vector;

namespace lornevia.toolkit.imaging
{
	/// <summary>
	/// The 2D graphics object of the imaging server. It holds a list of items, each under an id
	/// that the client picks: shapes, and the drawing attributes (colour, line and fill styles,
	/// caps, draw mode) that hold for the shapes after them. It exports its drawing to viewports and
	/// other geometries, and the drawing rendered as a bit plane to whatever takes a binary input.
	/// </summary>
	public class Geometry : Proxy, Topology.GeometryExporter, Topology.BinaryExporter
	{
		private const int GEOM2_SET = 590;
		private const int GEOM2_VISIBLE = 591;
		private const int GEOM2_CONTROL = 592;
		private const int GEOM2_RETRIEVE = 593;
		private const int GEOM2_REPLY_RETRIEVE = 594;

		private sealed class Command : Ordinal
		{
			private static Vector ordinals = new Vector();

			public static readonly Command Reset = new Command("Reset", 0);
			public static readonly Command Flush = new Command("Flush", 1);
			public static readonly Command Noop = new Command("Noop", 2);
			public static readonly Command Line = new Command("Line", 3);
			public static readonly Command Polygon = new Command("Polygon", 4);
			public static readonly Command Segment = new Command("Segment", 5);
			public static readonly Command Marker = new Command("Marker", 6);
			public static readonly Command PixmapMarker = new Command("PixmapMarker", 7);
			public static readonly Command Circle = new Command("Circle", 8);
			public static readonly Command Ellipse = new Command("Ellipse", 9);
			public static readonly Command Arc = new Command("Arc", 10);
			public static readonly Command Rectangle = new Command("Rectangle", 11);
			public static readonly Command Bitplane = new Command("Bitplane", 12);
			public static readonly Command Foreground = new Command("Foreground", 13);
			public static readonly Command FillStyle = new Command("FillStyle", 14);
			public static readonly Command LineStyle = new Command("LineStyle", 15);
			public static readonly Command LineThickness = new Command("LineThickness", 16);
			public static readonly Command LineStartCap = new Command("LineStartCap", 17);
			public static readonly Command LineEndCap = new Command("LineEndCap", 18);
			public static readonly Command ShadowStyle = new Command("ShadowStyle", 19);
			public static readonly Command DrawMode = new Command("DrawMode", 20);
			public static readonly Command Stipple = new Command("Stipple", 21);
			public static readonly Command AnchorLine = new Command("AnchorLine", 22);
			public static readonly Command SpaceBitplane = new Command("SpaceBitplane", 23);
			public static readonly Command Overlay = new Command("Overlay", 24);
			public static readonly Command Combination = new Command("Combination", 25);
			public static readonly Command TransformOrder = new Command("TransformOrder", 26);
			public static readonly Command RunLength = new Command("RunLength", 27);
			public static readonly Command ConvertBitplane = new Command("ConvertBitplane", 28);
			public static readonly Command Invert = new Command("Invert", 29);

			private Command(string name, int value) : base(name, value, ordinals)
			{
			}
		}

		/// <summary>
		/// An item request: command, a word that send() fills with the number of argument bytes,
		/// item id and operation, then the arguments.
		/// </summary>
		private class Specific : Proxy.Specific
		{
			private readonly bool set;

			public Specific(Geometry owner, int type) : base(owner.me(), type)
			{
				set = false;
			}

			public Specific(Geometry owner, Command command, Operation op, int id) : base(owner.me(), GEOM2_SET)
			{
				set = true;
				pack(command.value);
				pack(0);
				pack(id);
				pack(op.value);
			}

			public override void send()
			{
				if (set)
				{
					poke(4 * 5, length() - 4 * 8);
				}
				base.send();
			}
		}

		private readonly Vector inputs = new Vector(4);
		private Topology.Transform3Exporter transformer;
		private int id;
		private int resetId;

		public static Geometry newInstance(Connection connection)
		{
			return new Geometry(connection);
		}

		public Geometry(Connection connection) : base(connection, Catalog.PR_GEOM2D)
		{
			id = 0;
			resetId = 0;
		}

		/// <summary>
		/// A New item gets the next id of the counter (never 0); any other operation keeps the id
		/// the caller gives.
		/// </summary>
		private int next(int id, Operation op)
		{
			if (op != Operation.New)
			{
				return id;
			}
			this.id++;
			if (this.id == 0)
			{
				this.id++;
			}
			return this.id;
		}

		private Specific item(Command command, Operation op, int id)
		{
			return new Specific(this, command, op, id);
		}

		private void control(Command command, int value)
		{
			new Specific(this, GEOM2_CONTROL).pack(command.value).pack(0).pack(value).send();
		}

		public override Proxy.Reply constructReply(int type, ReadBuffer message)
		{
			return type == GEOM2_REPLY_RETRIEVE ? new RetrieveReply(this, message) : null;
		}

		// * ****************** *
		// inputs: other geometries are drawn with this one, binary planes are drawn as shapes

		public bool hasInput(Topology.GeometryExporter exporter)
		{
			return inputs.contains(exporter);
		}

		public bool hasInput(Topology.BinaryExporter exporter)
		{
			return inputs.contains(exporter);
		}

		public bool hasInput(Geometry exporter)
		{
			return hasInput((Topology.GeometryExporter)exporter);
		}

		public void addInput(Topology.GeometryExporter exporter)
		{
			addInput((Proxy)exporter, Catalog.IO_GEOM2D);
		}

		public void addInput(Topology.BinaryExporter exporter)
		{
			addInput((Proxy)exporter, Catalog.IO_BP);
		}

		public void addInput(Geometry exporter)
		{
			addInput((Topology.GeometryExporter)exporter);
		}

		public void removeInput(Topology.GeometryExporter exporter)
		{
			removeInput((Proxy)exporter, Catalog.IO_GEOM2D);
		}

		public void removeInput(Topology.BinaryExporter exporter)
		{
			removeInput((Proxy)exporter, Catalog.IO_BP);
		}

		public void removeInput(Geometry exporter)
		{
			removeInput((Topology.GeometryExporter)exporter);
		}

		private void addInput(Proxy exporter, int type)
		{
			if (exporter == null)
			{
				throw new NullPointerException("Null argument to addInput");
			}
			if (inputs.contains(exporter))
			{
				return;
			}
			inputs.addElement(exporter);
			link(exporter, type, true);
		}

		private void removeInput(Proxy exporter, int type)
		{
			if (!inputs.contains(exporter))
			{
				return;
			}
			inputs.removeElement(exporter);
			link(exporter, type, false);
		}

		public void setTransformer(Topology.Transform3Exporter transformer)
		{
			this.transformer = (Topology.Transform3Exporter)setInput((Proxy)this.transformer, (Proxy)transformer, Catalog.IO_3TX);
		}

		/// <summary>
		/// Whether the transformer applies before (true) or after the geometry's own placement.
		/// </summary>
		public void setTransformOrder(bool first)
		{
			control(Command.TransformOrder, first ? 1 : 0);
		}

		// * ****************** *
		// list control

		/// <summary>
		/// Empties the list. Ids handed out before the reset are stale, and cut ignores them.
		/// </summary>
		public void reset()
		{
			resetId = next(id, Operation.New);
			control(Command.Reset, 0);
		}

		public void flush()
		{
			control(Command.Flush, 0);
		}

		public void cut(int id)
		{
			if (resetId > id)
			{
				return;
			}
			item(Command.Noop, Operation.Cut, id).send();
		}

		public void setVisible(int id, bool visible)
		{
			new Specific(this, GEOM2_VISIBLE).pack(id).pack(0).pack(visible ? 1 : 0).send();
		}

		/// <summary>
		/// Asks for the points of an item; the listener gets a RetrieveReply whose token is the
		/// given token.
		/// </summary>
		public void retrieve(int id, Proxy.Listener listener, object token)
		{
			new Specific(this, GEOM2_RETRIEVE).pack(addListener(listener, token)).pack(id).send();
		}

		// * ****************** *
		// items

		public int putNoop(int id, Operation op)
		{
			id = next(id, op);
			item(Command.Noop, op, id).send();
			return id;
		}

		public int putLine(int id, Operation op, Coordinate[] points)
		{
			return putPoints(Command.Line, id, op, points, 0, 0, SplinePolicy.None);
		}

		/// <summary>
		/// A curve through the points: samples is the number of points the server computes in
		/// all, span the number of points per piece.
		/// </summary>
		public int putLine(int id, Operation op, Coordinate[] points, int samples, int span, SplinePolicy spline)
		{
			return putPoints(Command.Line, id, op, points, samples, span, spline);
		}

		public int putPolygon(int id, Operation op, Coordinate[] points)
		{
			return putPoints(Command.Polygon, id, op, points, 0, 0, SplinePolicy.None);
		}

		public int putPolygon(int id, Operation op, Coordinate[] points, int samples, int span, SplinePolicy spline)
		{
			return putPoints(Command.Polygon, id, op, points, samples, span, spline);
		}

		/// <summary>
		/// Separate lines, one per pair of points.
		/// </summary>
		public int putSegment(int id, Operation op, Coordinate[] points)
		{
			return putPoints(Command.Segment, id, op, points, 0, 0, SplinePolicy.None);
		}

		private int putPoints(Command command, int id, Operation op, Coordinate[] points, int samples, int span, SplinePolicy spline)
		{
			id = next(id, op);
			item(command, op, id).pack(spline.value).pack(samples).pack(span).pack(points.Length).pack(points).send();
			return id;
		}

		/// <summary>
		/// A square dot of the given size and colour at each point.
		/// </summary>
		public int putMarker(int id, Operation op, Coordinate[] points, string color, int size)
		{
			id = next(id, op);
			item(Command.Marker, op, id).pack(size).pack(points.Length).pack(points).pack(color != null ? color : "").send();
			return id;
		}

		/// <summary>
		/// The pixmap at each point, its hot spot on the point, tinted with rgb when it is not null;
		/// upright draws it as it is, otherwise mirrored top to bottom.
		/// </summary>
		public int putMarker(int id, Operation op, Coordinate[] points, Pixmap pixmap, int xhot, int yhot, string name, string rgb, bool upright)
		{
			id = next(id, op);
			sbyte[] bytes = Pixmap.pixmap2bytes(pixmap);
			item(Command.PixmapMarker, op, id).pack(xhot).pack(yhot).pack(upright).pack(points.Length).pack(points)
				.pack(name != null ? name : "").pack(rgb != null ? rgb : "").pad(4).pack(bytes.Length).pack(bytes).send();
			return id;
		}

		public int putCircle(int id, Operation op, double x, double y, double radius, CoordinateAlias space)
		{
			id = next(id, op);
			item(Command.Circle, op, id).pack(space.value).pack(0).pack(x).pack(y).pack(radius).send();
			return id;
		}

		/// <summary>
		/// The ellipse inscribed in the box of the four corners, turned by angle degrees.
		/// </summary>
		public int putEllipse(int id, Operation op, Coordinate[] corners, double angle)
		{
			Coordinate middle = centre(corners);
			double rx = distance(corners[0], corners[3]) / 2.0;
			double ry = distance(corners[0], corners[1]) / 2.0;
			double turn = angle + java.lang.Math.atan2(corners[0].y - corners[3].y, corners[0].x - corners[3].x) * 180.0 / java.lang.Math.PI;
			return putEllipse(id, op, middle.x, middle.y, rx, ry, turn, new CoordinateAlias("", middle.handle));
		}

		public int putEllipse(int id, Operation op, double x, double y, double rx, double ry, double angle, CoordinateAlias space)
		{
			id = next(id, op);
			item(Command.Ellipse, op, id).pack(space.value).pack(0).pack(x).pack(y).pack(rx).pack(ry).pack(angle).send();
			return id;
		}

		/// <summary>
		/// The part of an ellipse from start to end degrees, the ellipse turned by angle degrees.
		/// </summary>
		public int putArc(int id, Operation op, double x, double y, double rx, double ry, double start, double end, double angle, CoordinateAlias space)
		{
			id = next(id, op);
			item(Command.Arc, op, id).pack(space.value).pack(0).pack(x).pack(y).pack(rx).pack(ry).pack(start).pack(end).pack(angle).send();
			return id;
		}

		/// <summary>
		/// The rectangle of the four corners, which need not be axis-aligned.
		/// </summary>
		public int putRectangle(int id, Operation op, Coordinate[] corners)
		{
			return putPoints(Command.Polygon, id, op, new Coordinate[] { corners[0], corners[1], corners[2], corners[3], corners[0] }, 0, 0, SplinePolicy.None);
		}

		public int putRectangle(int id, Operation op, double x, double y, double width, double height, CoordinateAlias space)
		{
			id = next(id, op);
			item(Command.Rectangle, op, id).pack(space.value).pack(0).pack(x).pack(y).pack(width).pack(height).send();
			return id;
		}

		/// <summary>
		/// The set pixels of a binary input as a shape.
		/// </summary>
		public int putBitplane(int id, Operation op, Topology.BinaryExporter plane)
		{
			id = next(id, op);
			item(Command.Bitplane, op, id).pack(((Proxy)plane).handle).send();
			return id;
		}

		/// <summary>
		/// The space that the pixels of a binary input are placed in.
		/// </summary>
		public void putSpaceBitplane(Topology.BinaryExporter plane, CoordinateAlias space)
		{
			control(Command.SpaceBitplane, ((Proxy)plane).handle);
			control(Command.SpaceBitplane, space.value);
		}

		/// <summary>
		/// Keeps the rendered item as runs of set pixels, so that it can be exported as a plane.
		/// </summary>
		public void runLengthEncode(int id)
		{
			control(Command.RunLength, id);
		}

		/// <summary>
		/// Renders the binary inputs at the given scale, connectivity and with or without their
		/// outline only.
		/// </summary>
		public void convertBitplane(double scale, int connectivity, bool outline)
		{
			new Specific(this, GEOM2_CONTROL).pack(Command.ConvertBitplane.value).pack(connectivity).pack(outline ? 1 : 0).pack(0).pack(scale).send();
		}

		/// <summary>
		/// The items whose inside and outside are swapped when the drawing is rendered as a plane.
		/// </summary>
		public void invertShapes(int[] ids)
		{
			new Specific(this, GEOM2_CONTROL).pack(Command.Invert.value).pack(0).pack(ids.Length).pack(ids).send();
		}

		public void setCombination(Combination mode)
		{
			control(Command.Combination, mode.value);
		}

		/// <summary>
		/// The overlay colour value of the drawing (a DICOM grey or RGB value) and whether the
		/// items' own colours take it.
		/// </summary>
		public void setOverlay(int value, OverlayPolicy policy)
		{
			new Specific(this, GEOM2_CONTROL).pack(Command.Overlay.value).pack(policy.value).pack(value).send();
		}

		// * ****************** *
		// attributes

		/// <summary>
		/// A colour as "#rrggbb" or "#rrrrggggbbbb", optionally followed by an alpha channel.
		/// </summary>
		public int putForeground(int id, Operation op, string color)
		{
			id = next(id, op);
			item(Command.Foreground, op, id).pack(color != null ? color : "").send();
			return id;
		}

		public int putFillStyle(int id, Operation op, FillStyle style)
		{
			id = next(id, op);
			item(Command.FillStyle, op, id).pack(style.value).send();
			return id;
		}

		/// <summary>
		/// The style and its dash pattern: on and off lengths in pixels, taken in turn.
		/// </summary>
		public int putLineStyle(int id, Operation op, LineStyle style, sbyte[] dashes)
		{
			id = next(id, op);
			item(Command.LineStyle, op, id).pack(style.value).pack(dashes.Length).pack(dashes).send();
			return id;
		}

		public int putLineThickness(int id, Operation op, int thickness)
		{
			id = next(id, op);
			item(Command.LineThickness, op, id).pack(thickness).send();
			return id;
		}

		public int putLineStartCap(int id, Operation op, ExtCapStyle style)
		{
			return putCap(Command.LineStartCap, id, op, style, 0, 0, 0);
		}

		/// <summary>
		/// An adjustable arrow of the given width and length, filled or not.
		/// </summary>
		public int putLineStartCap(int id, Operation op, ExtCapStyle style, int width, int length, int fill)
		{
			return putCap(Command.LineStartCap, id, op, style, width, length, fill);
		}

		public int putLineEndCap(int id, Operation op, ExtCapStyle style)
		{
			return putCap(Command.LineEndCap, id, op, style, 0, 0, 0);
		}

		public int putLineEndCap(int id, Operation op, ExtCapStyle style, int width, int length, int fill)
		{
			return putCap(Command.LineEndCap, id, op, style, width, length, fill);
		}

		private int putCap(Command command, int id, Operation op, ExtCapStyle style, int width, int length, int fill)
		{
			id = next(id, op);
			item(command, op, id).pack(style.value).pack(width).pack(length).pack(fill).send();
			return id;
		}

		public int putShadowStyle(int id, Operation op, ShadowStyle style)
		{
			id = next(id, op);
			item(Command.ShadowStyle, op, id).pack(style.value).send();
			return id;
		}

		public int putDrawMode(int id, Operation op, DrawMode mode)
		{
			id = next(id, op);
			item(Command.DrawMode, op, id).pack(mode.value).send();
			return id;
		}

		/// <summary>
		/// The pattern that stippled fills use; null draws them solid.
		/// </summary>
		public int putStipple(int id, Operation op, Pixmap pixmap)
		{
			id = next(id, op);
			sbyte[] bytes = pixmap == null ? new sbyte[0] : Pixmap.pixmap2bytes(pixmap);
			item(Command.Stipple, op, id).pack(bytes.Length).pack(bytes).send();
			return id;
		}

		/// <summary>
		/// A line from the anchor point to the item textId of the text object text, ending gap
		/// pixels short of the text's box at the given place.
		/// </summary>
		public int putAnchorLine(int id, Operation op, int text, int textId, Coordinate anchor, int gap, AnchorLocation location)
		{
			id = next(id, op);
			item(Command.AnchorLine, op, id).pack(text).pack(textId).pack(gap).pack(location.value).pack(anchor).send();
			return id;
		}

		// * ****************** *
		// helpers

		private static Coordinate centre(Coordinate[] corners)
		{
			double x = 0.0, y = 0.0, z = 0.0;
			for (int i = 0; i < corners.Length; i++)
			{
				x += corners[i].x;
				y += corners[i].y;
				z += corners[i].z;
			}
			return new Coordinate(corners[0].handle, x / corners.Length, y / corners.Length, z / corners.Length);
		}

		private static double distance(Coordinate a, Coordinate b)
		{
			return java.lang.Math.sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		}

		/// <summary>
		/// A copy of the pixmap whose colour nearest to transparent is marked transparent.
		/// </summary>
		public static Pixmap transparentPixmap(Pixmap pixmap, string transparent, bool usingStippleFill)
		{
			Pixmap copy = Pixmap.bytes2pixmap(Pixmap.pixmap2bytes(pixmap));
			copy.transparentColor(transparent, usingStippleFill);
			return copy;
		}

		// * ****************** *
		// enumerations

		public sealed class FillStyle : Ordinal
		{
			private static Vector ordinals = new Vector();
			public static readonly FillStyle Outline = new FillStyle("Outline");
			public static readonly FillStyle Solid = new FillStyle("Solid");
			public static readonly FillStyle Stipple = new FillStyle("Stipple");

			private FillStyle(string name) : base(name, ordinals)
			{
			}
		}

		public sealed class LineStyle : Ordinal
		{
			private static Vector ordinals = new Vector();
			public static readonly LineStyle Solid = new LineStyle("Solid");
			public static readonly LineStyle OnOffDash = new LineStyle("OnOffDash");

			private LineStyle(string name) : base(name, ordinals)
			{
			}
		}

		public sealed class ExtCapStyle : Ordinal
		{
			private static Vector ordinals = new Vector();
			public static readonly ExtCapStyle LineCapNone = new ExtCapStyle("LineCapNone");
			public static readonly ExtCapStyle LineCapFlat = new ExtCapStyle("LineCapFlat");
			public static readonly ExtCapStyle LineCapSquare = new ExtCapStyle("LineCapSquare");
			public static readonly ExtCapStyle LineCapRound = new ExtCapStyle("LineCapRound");
			public static readonly ExtCapStyle LineCapTriangle = new ExtCapStyle("LineCapTriangle");
			public static readonly ExtCapStyle LineCapNoAnchor = new ExtCapStyle("LineCapNoAnchor");
			public static readonly ExtCapStyle LineCapSquareAnchor = new ExtCapStyle("LineCapSquareAnchor");
			public static readonly ExtCapStyle LineCapRoundAnchor = new ExtCapStyle("LineCapRoundAnchor");
			public static readonly ExtCapStyle LineCapDiamondAnchor = new ExtCapStyle("LineCapDiamondAnchor");
			public static readonly ExtCapStyle LineCapArrowAnchor = new ExtCapStyle("LineCapArrowAnchor");
			public static readonly ExtCapStyle LineCapAdjustableArrow = new ExtCapStyle("LineCapAdjustableArrow");

			private ExtCapStyle(string name) : base(name, ordinals)
			{
			}
		}

		public sealed class ShadowStyle : Ordinal
		{
			private static Vector ordinals = new Vector();
			public static readonly ShadowStyle No = new ShadowStyle("No");
			public static readonly ShadowStyle Solid = new ShadowStyle("Solid");

			private ShadowStyle(string name) : base(name, ordinals)
			{
			}
		}

		public sealed class SplinePolicy : Ordinal
		{
			private static Vector ordinals = new Vector();
			public static readonly SplinePolicy None = new SplinePolicy("None");
			public static readonly SplinePolicy Quadratic = new SplinePolicy("Quadratic");
			public static readonly SplinePolicy Smooth = new SplinePolicy("Smooth");

			private SplinePolicy(string name) : base(name, ordinals)
			{
			}
		}

		public sealed class OverlayPolicy : Ordinal
		{
			private static Vector ordinals = new Vector();
			public static readonly OverlayPolicy Inherit = new OverlayPolicy("Inherit");

			private OverlayPolicy(string name) : base(name, ordinals)
			{
			}
		}

		public sealed class AnchorLocation : Ordinal
		{
			private static Vector ordinals = new Vector();
			public static readonly AnchorLocation NearestEdgeMidpointHoriz = new AnchorLocation("NearestEdgeMidpointHoriz");

			private AnchorLocation(string name) : base(name, ordinals)
			{
			}
		}

		/// <summary>
		/// How items are drawn over what is below them: painted, exclusive-or'd, or not at all.
		/// </summary>
		public sealed class DrawMode : Ordinal
		{
			private static Vector ordinals = new Vector();
			public static readonly DrawMode Copy = new DrawMode("Copy");
			public static readonly DrawMode Xor = new DrawMode("Xor");
			public static readonly DrawMode Noop = new DrawMode("Noop");

			private DrawMode(string name) : base(name, ordinals)
			{
			}

			/// <summary>
			/// The mode of this name, case ignored; Copy for a null or unknown name.
			/// </summary>
			public static DrawMode parse(string name)
			{
				for (int i = 0; name != null && i < ordinals.size(); i++)
				{
					DrawMode mode = (DrawMode)ordinals.elementAt(i);
					if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode.name, name))
					{
						return mode;
					}
				}
				return Copy;
			}
		}

		/// <summary>
		/// How the binary inputs of a geometry make one plane: the pixels set in all of them, or in
		/// any.
		/// </summary>
		public sealed class Combination : Ordinal
		{
			private static Vector ordinals = new Vector();
			public static readonly Combination Intersect = new Combination("Intersect");
			public static readonly Combination Union = new Combination("Union");

			private Combination(string name) : base(name, ordinals)
			{
			}

			/// <summary>
			/// The combination of this name, case ignored; Intersect for a null or unknown name.
			/// </summary>
			public static Combination parse(string name)
			{
				for (int i = 0; name != null && i < ordinals.size(); i++)
				{
					Combination mode = (Combination)ordinals.elementAt(i);
					if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode.name, name))
					{
						return mode;
					}
				}
				return Intersect;
			}
		}

		/// <summary>
		/// The points of an item: after the reply header come the item id, the command that made
		/// it, the number of points and the points.
		/// </summary>
		public sealed class RetrieveReply : Proxy.Reply
		{
			public readonly int id;
			private readonly RetrieveResult result;

			public RetrieveReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				message.skipInt();
				id = message.getInt();
				int command = message.getInt();
				int count = message.getInt();
				Coordinate[] points = Coordinate.unpack(message, count);
				if (command == Command.Line.value)
				{
					result = new Line(points);
				}
				else if (command == Command.Polygon.value)
				{
					result = new Polygon(points);
				}
				else if (command == Command.Segment.value)
				{
					result = new Segment(points);
				}
				else if (command == Command.Marker.value || command == Command.PixmapMarker.value)
				{
					result = new Marker(points);
				}
				else
				{
					result = null;
				}
			}

			/// <summary>
			/// The item's points by kind, or null for an item without points.
			/// </summary>
			public RetrieveResult getResult()
			{
				return result;
			}

			public abstract class RetrieveResult
			{
				public readonly Coordinate[] points;

				protected RetrieveResult(Coordinate[] points)
				{
					this.points = points;
				}
			}

			public sealed class Line : RetrieveResult
			{
				public Line(Coordinate[] points) : base(points)
				{
				}
			}

			public sealed class Polygon : RetrieveResult
			{
				public Polygon(Coordinate[] points) : base(points)
				{
				}
			}

			public sealed class Segment : RetrieveResult
			{
				public Segment(Coordinate[] points) : base(points)
				{
				}
			}

			public sealed class Marker : RetrieveResult
			{
				public Marker(Coordinate[] points) : base(points)
				{
				}
			}
		}
	}
}
