/*
 * Turns attributes of a host data set into drawing entries on the geometry of each parent
 * annotation. Per parent geometry, bind lazily creates one CommandSet and stores it in that
 * geometry's association map; the set's init builds a fixed array of Command objects, and each one
 * reserves its own geometry entry when constructed and replaces it whenever it draws. setContext
 * draws every command for a parent, updateAttribute redraws only the commands that depend on the
 * changed tag and then flushes, and clean or unbind dispose the commands, cutting their entries.
 * setActive recomputes the enabled flag from whether tag 0x00700022 holds any float data.
 */
using System;
namespace lornevia.imaging
{
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.toolkit;
	using lornevia.toolkit.imaging;
	using lornevia.toolkit.utility;
	using lornevia.util;

	public class GraphicAspect : AnnotationAspect, Measurable, AnnotationAspect.AnnotationEnabled
	{
		/// <summary>Association key of this aspect's command sets.</summary>
		private readonly string COMMAND_SET_KEY;

		public GraphicAspect(DataSet host, ContextAspectFactory factory):base(host, factory)
		{
			COMMAND_SET_KEY = new System.Text.StringBuilder().Append("Graphic.CommandSet:").Append(me()).ToString();
		}

		/// <summary>
		/// Reads the proxy straight from the parent under a fixed tag; the cast fails if the stored
		/// value is not a Proxy.
		/// </summary>
		public override Proxy proxy(ImagingAspect parent)
		{
			var proxy = (Proxy) parent.get(0x400D1109);
			return proxy;
		}

		/// <summary>
		/// Goes through bind on every call, so all callers share the single CommandSet cached on
		/// the parent's geometry.
		/// </summary>
		private CommandSet cmds(ImagingAspect parent)
		{
			var cmds = bind(parent);
			return cmds;
		}

		/// <summary>
		/// Maps an attribute tag to the geometry entry id of the command registered for it, e.g.
		/// 0x20011050 gives the Marker command's id.
		/// </summary>
		public virtual int id(ImagingAspect parent, int tag)
		{
			var it = this;
			var id = it.cmds(parent).id(tag);
			return id;
		}

		public virtual void setContext()
		{
			var parents = getParents();
			for (var i = 0; i < parents.Length; i++)
				setContext(parents[i]);
		}

		/// <summary>
		/// Does nothing for a parent without geometry. Otherwise it draws all commands before
		/// applying visibility, so visibility acts on entries that already exist; then it syncs
		/// attachments, marks the parent loaded, applies the overlay setting from the annotation
		/// and flushes once.
		/// </summary>
		public override void setContext(ImagingAspect parent)
		{
			var it = this;
			if (geom(parent) == null)
				return ;
			it.cmds(parent).draw();
			it.cmds(parent).visibility();
			it.setAttachment(parent);
			setLoaded(parent, true);
			geom(parent).setOverlay((int) ((GraphicAnnotation) parent).getGraphicLayerSetting(0x00700062), Geometry.OverlayPolicy.Inherit);
			geom(parent).flush();
		}

		/// <summary>
		/// Stops when the change comes from another data set. While disabled it also stops, except
		/// for tag 0x00700022, which still gets through so that fresh coordinate data can be drawn.
		/// </summary>
		public override void updateAttribute(DataSet source, int tag)
		{
			var it = this;
			if (source != host() || !m_enabled && tag != 0x00700022)
				return ;
			// Parents that fail validParent are skipped. Every other parent is flushed after the
			// switch, even when the tag matched no case.
			var parents = new IteratorBase(java.util.Arrays.asList(getParents()));
			while (parents.hasNext())
			{
				var parent = (ImagingAspect) parents.next();
				if (!validParent(parent))
					continue;
				switch (tag)
				{

					// Line width also sets the dash lengths in LineStyle, and a POINT graphic is
					// drawn as a marker sized by thickness, so both are redrawn as well.
					case 0x20011047:
					{
						it.cmds(parent).draw(0x20011047);
						it.cmds(parent).draw(0x20011046);
						var asPointType = (string) host().getAt(0x00700023, 0, "POLYLINE");
						if (asPointType.Equals("POINT", StringComparison.CurrentCultureIgnoreCase))
						{
							it.cmds(parent).draw(0x00700022);
							it.cmds(parent).visibility();
						}
						break;
					}

					// Line style alone; its dash lengths are still derived from the current
					// thickness.
					case 0x20011046:
						it.cmds(parent).draw(0x20011046);
						break;

					// The second tag holds the adjustable-arrow parameters that LineStartCap
					// reads, so either change redraws the start cap.
					case 0x20075050:
					case 0x20075051:
						it.cmds(parent).draw(0x20075050);
						break;

					// Same pairing for the end cap: style tag plus the parameter tag that
					// LineEndCap reads.
					case 0x20075052:
					case 0x20075053:
						it.cmds(parent).draw(0x20075052);
						break;

					case 0x20075054:
						it.cmds(parent).draw(0x20075054);
						break;

					// These tags feed transparency(), fillStyle() and color(), which ContourFill,
					// FillStyle and Color use. The graphic data is redrawn too when it is a POINT
					// marker coloured by color(), or when a marker tag is present.
					case 0x2001103D:
					case 0x20011054:
					case 0x20011057:
					case 0x00700024:
					case 0x20011055:
					{
						it.cmds(parent).draw(0x20011054);
						it.cmds(parent).draw(0x00700024);
						it.cmds(parent).draw(0x20011055);
						var dot = (string) host().getAt(0x00700023, 0, "POLYLINE");
						if (dot.Equals("POINT", StringComparison.CurrentCultureIgnoreCase) || host().contains(0x20011050))
						{
							it.cmds(parent).draw(0x00700022);
							it.cmds(parent).visibility();
						}
						break;
					}

					// Type, units, rectangle flag, curve type, spline settings and angle settings
					// all change geometry that GraphicData computes, so the data entry is redrawn
					// and its visibility reapplied; redrawing data also redraws the marker and the
					// angle arc.
					case 0x00700023:
					case 0x00700005:
					case 0x20011071:
					case 0x2001104B:
					case 0x20075013:
					case 0x20075012:
					case 0x20075015:
					case 0x20075016:
					{
						it.cmds(parent).draw(0x00700022);
						it.cmds(parent).visibility();
						break;
					}

					case 0x00700022:
					{
						it.cmds(parent).draw(0x00700022);
						it.cmds(parent).visibility();
						break;
					}

					// The marker tags (image name, colour, hotspot) only affect the Marker
					// command.
					case 0x20011056:
					case 0x20011050:
					case 0x20075011:
						it.cmds(parent).draw(0x20011050);
						break;

					case 0x2001109B:
					{
						it.setAttachment(parent);
						break;
					}

					// These are the visibility flags that GraphicData, AngleArc and Marker read,
					// so nothing needs redrawing.
					case 0x20075010:
					case 0x20075014:
					{
						it.cmds(parent).visibility();
						break;
					}

					case 0x200110A7:
						it.cmds(parent).draw(0x200110A7);
						break;

					default:
						break;
				}
				it.cmds(parent).flush();
			}
		}

		/// <summary>
		/// Exits when the host has no attachment model (negative or absent, default -1) or the
		/// parent has no object list. It writes the model value back only into objects whose value
		/// under the same tag already equals it.
		/// </summary>
		private void setAttachment(ImagingAspect parent)
		{
			var model = host().getIntAt(0x2001109B, 0, - 1);
			if (model < 0 || !parent.host().contains(0x00700008))
				return ;
			var objects = new DataSet[0];
			objects = (DataSet[]) parent.host().get(0x00700008).toArray(objects);
			for (var i = 0; i < objects.Length; i++)
			{
				if (objects[i] == null || !objects[i].contains(0x2001109B) || model != objects[i].getIntAt(0x2001109B, 0, 0))
					continue;
				objects[i].setAt(0x2001109B, 0, model);
			}
		}

		/// <summary>
		/// Unbinding disposes the commands, which cuts their geometry entries; the flush then
		/// pushes the removal when geometry still exists.
		/// </summary>
		public override void clean(ImagingAspect parent)
		{
			unbind(parent);
			setLoaded(parent, false);
			if (geom(parent) != null)
				geom(parent).flush();
		}

		/// <summary>
		/// Replaces only the GraphicData entry (tag 0x00700022) with a no-op; the other commands'
		/// entries are left as drawn.
		/// </summary>
		public override void hide(ImagingAspect parent)
		{
			var it = this;
			if (geom(parent) == null)
				return ;
			it.cmds(parent).noop(0x00700022);
			geom(parent).flush();
		}

		/// <summary>
		/// Redraws the GraphicData entry that hide blanked, then flushes.
		/// </summary>
		public override void show(ImagingAspect parent)
		{
			var it = this;
			if (geom(parent) == null)
				return ;
			it.cmds(parent).draw(0x00700022);
			geom(parent).flush();
		}

		/// <summary>
		/// Matching ignores case using the current culture. CIRCLE and ELLIPSE are not in this
		/// list.
		/// </summary>
		public virtual bool supported(string type)
		{
			return type.Equals("ANGLE", StringComparison.CurrentCultureIgnoreCase)
					|| type.Equals("SUPPLANGLE", StringComparison.CurrentCultureIgnoreCase)
					|| type.Equals("ARC", StringComparison.CurrentCultureIgnoreCase)
					|| type.Equals("INTERPOLATED", StringComparison.CurrentCultureIgnoreCase)
					|| type.Equals("POINT", StringComparison.CurrentCultureIgnoreCase)
					|| type.Equals("POLYGON", StringComparison.CurrentCultureIgnoreCase)
					|| type.Equals("POLYLINE", StringComparison.CurrentCultureIgnoreCase)
					|| type.Equals("POLYSEGMENT", StringComparison.CurrentCultureIgnoreCase)
					?true:false;
		}

		/// <summary>
		/// Returns false when the parent has no geometry, so a CommandSet is not bound for a
		/// detached parent.
		/// </summary>
		public override bool contains(ImagingAspect parent, int id)
		{
			GraphicAspect it = this;
			var contains = geom(parent) != null?it.cmds(parent).contains(id):false;
			return contains;
		}

		//! Binds parent and child via transient COMMAND_SET_KEY association.
		/// <param name="_parent">parent.
		/// Assumedly the parent is not null and is GraphicAnnotation's instance
		/// </param>
		/// <exception cref="System.InvalidCastException">will be thrown otherwise
		/// </exception>
		/// <returns> CommandSet bound to parent method.
		/// </returns>
		public virtual CommandSet bind(ImagingAspect _parent)
		{
			// The cast throws for any parent that is not a GraphicAnnotation. The lookup makes
			// repeated calls return the same set.
			var parent = (GraphicAnnotation) _parent;
			var context = parent.geom().getAssociation();
			if (context.containsKey(COMMAND_SET_KEY))
				return (CommandSet) context.get(COMMAND_SET_KEY);
			var cmds = new CommandSet(parent, this);
			context.put(COMMAND_SET_KEY, cmds);
			return cmds;
		}

		//! Unbinds parent and child by removing transient COMMAND_SET_KEY association.
		/// <param name="_parent">parent.
		/// Assumedly the parent is not null and is GraphicAnnotation's instance
		/// </param>
		/// <exception cref="System.InvalidCastException">will be thrown otherwise
		/// </exception>
		public virtual void unbind(ImagingAspect _parent)
		{
			// A parent without geometry has nothing stored, so the method returns early. Otherwise
			// the set disposes its commands before its key is removed.
			var parent = (GraphicAnnotation) _parent;
			var geom = parent.geom();
			if (geom == null)
				return ;
			var context = geom.getAssociation();
			if (context.containsKey(COMMAND_SET_KEY))
			{
				var cmds = (CommandSet) context.get(COMMAND_SET_KEY);
				cmds.dispose();
				context.remove(COMMAND_SET_KEY);
			}
		}

		/// <summary>
		/// Case-insensitive lookup. Any unrecognised string, e.g. "DOUBLE", falls back to
		/// LineCapNone, the same as "NONE".
		/// </summary>
		public virtual Geometry.ExtCapStyle getExtCapStyle(string capstyle)
		{
			var xcapStyle = Geometry.ExtCapStyle.LineCapNone;
			if (capstyle.Equals("NONE", StringComparison.CurrentCultureIgnoreCase))
				xcapStyle = Geometry.ExtCapStyle.LineCapNone;
			else if (capstyle.Equals("FLAT", StringComparison.CurrentCultureIgnoreCase))
				xcapStyle = Geometry.ExtCapStyle.LineCapFlat;
			else if (capstyle.Equals("SQUARE", StringComparison.CurrentCultureIgnoreCase))
				xcapStyle = Geometry.ExtCapStyle.LineCapSquare;
			else if (capstyle.Equals("ROUND", StringComparison.CurrentCultureIgnoreCase))
				xcapStyle = Geometry.ExtCapStyle.LineCapRound;
			else if (capstyle.Equals("TRIANGLE", StringComparison.CurrentCultureIgnoreCase))
				xcapStyle = Geometry.ExtCapStyle.LineCapTriangle;
			else if (capstyle.Equals("NOANCHOR", StringComparison.CurrentCultureIgnoreCase))
				xcapStyle = Geometry.ExtCapStyle.LineCapNoAnchor;
			else if (capstyle.Equals("SQUAREANCHOR", StringComparison.CurrentCultureIgnoreCase))
				xcapStyle = Geometry.ExtCapStyle.LineCapSquareAnchor;
			else if (capstyle.Equals("ROUNDANCHOR", StringComparison.CurrentCultureIgnoreCase))
				xcapStyle = Geometry.ExtCapStyle.LineCapRoundAnchor;
			else if (capstyle.Equals("DIAMONDANCHOR", StringComparison.CurrentCultureIgnoreCase))
				xcapStyle = Geometry.ExtCapStyle.LineCapDiamondAnchor;
			else if (capstyle.Equals("ARROWANCHOR", StringComparison.CurrentCultureIgnoreCase))
				xcapStyle = Geometry.ExtCapStyle.LineCapArrowAnchor;
			else if (capstyle.Equals("ADJUSTABLEARROW", StringComparison.CurrentCultureIgnoreCase))
				xcapStyle = Geometry.ExtCapStyle.LineCapAdjustableArrow;
			return xcapStyle;
		}

		/// <summary>
		/// Calling this again while already enabled is a no-op. begin/endUpdate wrap setContext, so
		/// the host sees the redraw as one batch.
		/// </summary>
		public virtual void enabled()
		{
			if (m_enabled)
				return ;
			m_enabled = true;
			host().beginUpdate();
			setContext();
			host().endUpdate();
		}

		/// <summary>
		/// setActive recomputes the flag from the data: with non-empty float data under tag
		/// 0x00700022 the aspect stays enabled and nothing is cleaned. Only when that data is
		/// absent or empty are all parents cleaned.
		/// </summary>
		public virtual void disabled()
		{
			if (!m_enabled)
				return ;
			setActive();
			if (m_enabled)
				return ;
			var parents = getParents();
			host().beginUpdate();
			for (var i = 0; i < parents.Length; i++)
				clean(parents[i]);
			host().endUpdate();
		}

		/// <summary>
		/// Used as a fraction: the angle arc radius is this value times the shorter arm, and the
		/// supplementary extension is twice this value times the first arm. The default is 0.25.
		/// </summary>
		public virtual double getAngleArcRadius()
		{
			var ar = host().getDoubleAt(0x20075015, 0, 0.25);
			return ar;
		}

		public virtual void setActive()
		{
			// Starts as true and drops to false when tag 0x00700022 is missing or holds an empty
			// array.
			m_enabled = true;
			if (!host().contains(0x00700022))
			{
				m_enabled = false;
				return ;
			}
			host().beginUpdate();
			var data = new float[0];
			data = (float[]) host().get(0x00700022).toArray(data);
			host().endUpdate();
			if (data == null || data.Length == 0)
				m_enabled = false;
			else
				return ;
		}

		/// <summary>
		/// Returns the first parent that is a GraphicAnnotation, or null when there is none;
		/// getGeometry and getFilter depend on this.
		/// </summary>
		private GraphicAnnotation getParent()
		{
			var parents = getParents();
			GraphicAnnotation parent = null;
			for (var i = 0; i < parents.Length; i++)
			{
				if (!(parents[i] is GraphicAnnotation))
					continue;
				parent = (GraphicAnnotation) parents[i];
				break;
			}
			return parent;
		}

		public virtual Geometry getGeometry()
		{
			GraphicAspect it = this;
			var parent = it.getParent();
			var geom = parent != null?parent.geom():null;
			return geom;
		}

		/// <summary>
		/// Selects which entry measurements use. The marker entry is chosen only when tag
		/// 0x00700023 (the graphic type) is absent and a marker tag 0x20011050 is present; every
		/// other case uses the GraphicData entry.
		/// </summary>
		public virtual Measure2.Filter getFilter()
		{
			GraphicAspect it = this;
			var parent = it.getParent();
			Measure2.Filter result;
			if (parent == null)
				result = null;
			else
			{
				var filter = new Measure2.Filter();
				var cmds = it.cmds(parent);
				filter.add(parent.geom(), !host().contains(0x00700023)?!host().contains(0x20011050)?cmds.id(0x00700022):cmds.id(0x20011050):cmds.id(0x00700022));
				result = filter;
			}
			return result;
		}

		public class CommandSet : AnnotationAspect.CommandSet
		{
			public CommandSet(GraphicAnnotation parent, GraphicAspect child):base(parent, child)
			{
			}

			/// <summary>
			/// Tolerates a parent whose geometry has gone away.
			/// </summary>
			public override void flush()
			{
				if (parent.geom() == null)
					return ;
				parent.geom().flush();
			}

			/// <summary>
			/// The command array is cached in the geometry association under child.me(), so a
			/// second set created for the same geometry reuses the existing commands and their
			/// entries instead of reserving new ones.
			/// </summary>
			public override AnnotationAspect.Command[] init()
			{
				var context = parent.geom().getAssociation();
				AnnotationAspect.Command[] init;
				// create new command set and insert context value
				if (context.containsKey(child.me()))
					init = (AnnotationAspect.Command[]) context.get(child.me());
				else
				{
					var aspect = (GraphicAspect) child;
					// The tag given to each command is the key used by draw(tag) and id(tag);
					// MarkerFill uses tag 1, which Marker draws explicitly.
					AnnotationAspect.Command[] thisP = {new ContourFill(aspect, this, 0x20011054), new LineWidth(aspect, this, 0x20011047), new LineStyle(aspect, this, 0x20011046), new FillStyle(aspect, this, 0x00700024), new LineStartCap(aspect, this, 0x20075050), new LineEndCap(aspect, this, 0x20075052), new ShadowStyle(aspect, this, 0x20075054), new DrawMode(aspect, this, 0x200110A7), new Color(aspect, this, 0x20011055), new GraphicData(aspect, this, 0x00700022), new MarkerFill(aspect, this, 1), new Marker(aspect, this, 0x20011050), new AngleArc(aspect, this, 0x20075015)};
					context.put(child.me(), thisP);
					init = thisP;
				}
				return init;
			}

			/// <summary>
			/// Each command's dispose cuts its geometry entry; the array is then dropped so the
			/// next init builds fresh commands.
			/// </summary>
			public override void dispose()
			{
				if (parent.geom() == null)
					return ;
				var context = parent.geom().getAssociation();
				if (context.containsKey(child.me()))
				{
					var cmd = (AnnotationAspect.Command[]) context.get(child.me());
					if (cmd != null)
						for (var i = 0; i < cmd.Length; i++)
							cmd[i].dispose();
					context.remove(child.me());
				}
			}
		}

		public abstract class Command : AnnotationAspect.Command
		{
			protected readonly GraphicAspect graphicAspect;

			/// <summary>
			/// Reserves a new geometry entry with a no-op at construction and passes the returned
			/// value to the base as this command's id, which later draws replace and dispose cuts.
			/// This requires the parent geometry to exist when the command is created.
			/// </summary>
			public Command(GraphicAspect aspect, CommandSet owner, int tag):base(owner, tag, owner.parent.geom().putNoop(0, Operation.New))
			{
				graphicAspect = aspect;
			}

			public override void dispose()
			{
				if (geom() != null)
					geom().cut(id);
			}

			/// <summary>
			/// Looked up on every call rather than stored, so commands follow whatever geometry the
			/// parent currently has.
			/// </summary>
			public virtual Geometry geom()
			{
				var geom = owner.parent.geom();
				return geom;
			}

			public override void noop()
			{
				if (geom() != null)
					geom().putNoop(id, Operation.Replace);
			}

			/// <summary>
			/// Buckets the value under tag 0x20011054: below 0.33 gives TRANSPARENT, above 0.66
			/// gives OPAQUE, anything else SEMITRANSPARENT. For example, 0.5 gives SEMITRANSPARENT,
			/// and a missing tag gives "N".
			/// </summary>
			public virtual string transparency()
			{
				var transparency = "N";
				if (host().contains(0x20011054))
				{
					var value = host().getDoubleAt(0x20011054, 0, 0.0);
					transparency = "SEMITRANSPARENT";
					if (value < 0.33)
						transparency = "TRANSPARENT";
					else if (0.66 < value)
						transparency = "OPAQUE";
				}
				return transparency;
			}

			/// <summary>
			/// Returns "N" when tag 0x00700024 is missing or equals "N". Otherwise it returns
			/// STIPPLE unless tag 0x20011057 holds a value other than STIPPLE, in which case it
			/// returns ALPHABLENDING.
			/// </summary>
			public virtual string fillStyle()
			{
				string fillStyle;
				if (!host().contains(0x00700024))
					fillStyle = "N";
				else
				{
					fillStyle = (string) host().getAt(0x00700024, 0, "N");
					if (fillStyle.Equals("N", StringComparison.CurrentCultureIgnoreCase))
						fillStyle = "N";
					else if (!host().contains(0x20011057))
						fillStyle = "STIPPLE";
					else
					{
						fillStyle = (string) host().getAt(0x20011057, 0, "STIPPLE");
						fillStyle = fillStyle.Equals("STIPPLE", StringComparison.CurrentCultureIgnoreCase)?"STIPPLE":"ALPHABLENDING";
					}
				}
				return fillStyle;
			}

			public virtual string color()
			{
				// The boolean under tag 0x00700024 picks the colour source: false uses tag
				// 0x20011055, true uses tag 0x2001103D.
				var tag = !host().getBooleanAt(0x00700024, 0, false)?0x20011055:0x2001103D;
				var color = this.color(tag);
				return color;
			}
		}

		public abstract class Primitive : Command
		{
			public Primitive(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			/// <summary>The coordinate space of the units attribute tag of the host.</summary>
			public virtual CoordinateAlias @alias(int tag)
			{
				return TextUtility.alias(host(), tag);
			}

			/// <summary>
			/// Reads tag 0x00700022 as packed floats, dim per point (default 2), and clamps the
			/// point count to what the data holds. For example, 7 floats with dim 2 and no count
			/// give 3 points, and the last float is ignored. Any dim other than 2 reads three
			/// floats per point.
			/// </summary>
			public virtual Coordinate[] coordinates()
			{
				Coordinate[] coords;
				if (!host().contains(0x00700022))
					coords = emptyCoordinates;
				else
				{
					var data = (float[]) host().get(0x00700022).toArray(emptyFloatArray);
					var dim = host().getIntAt(0x00700020, 0, 2);
					var np = host().getIntAt(0x00700021, 0, System.Int32.MaxValue);
					if (np > data.Length / dim)
						np = data.Length / dim;
					var result = new Coordinate[np];
					var alias = this.@alias(0x00700005);
					if (dim == 2)
						for (var i = 0; i < np; i++)
							result[i] = new Coordinate(alias, data[2 * i], data[2 * i + 1]);
					else
						for (var i = 0; i < np; i++)
							result[i] = new Coordinate(alias, data[3 * i], data[3 * i + 1], data[3 * i + 2]);
					coords = result;
				}
				return coords;
			}
		}

		private class ContourFill:Command
		{
			public ContourFill(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			/// <summary>
			/// Draws a stipple only when the fill style is STIPPLE and a transparency value exists;
			/// the bucket selects one of three pixmaps, and every other case blanks the entry.
			/// </summary>
			public override void draw()
			{
				if (!fillStyle().Equals("STIPPLE", StringComparison.CurrentCultureIgnoreCase))
					geom().putNoop(id, Operation.Replace);
				else
				{
					var transparency = this.transparency();
					if (transparency.Equals("N", StringComparison.CurrentCultureIgnoreCase))
					{
						geom().putNoop(id, Operation.Replace);
					}
					else
					{
						Pixmap pixmap = null;
						if (transparency.Equals("TRANSPARENT", StringComparison.CurrentCultureIgnoreCase))
							pixmap = Pixmap.Transparent;
						else if (transparency.Equals("SEMITRANSPARENT", StringComparison.CurrentCultureIgnoreCase))
							pixmap = Pixmap.SemiTransparent;
						else if (transparency.Equals("OPAQUE", StringComparison.CurrentCultureIgnoreCase))
							pixmap = Pixmap.Opaque;
						geom().putStipple(id, Operation.Replace, pixmap);
					}
				}
			}
		}

		public class LineWidth:Command
		{
			internal LineWidth(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			public override void draw()
			{
				// Thickness is truncated to an integer before it is sent.
				var thickness = (int) this.thickness(0.0);
				geom().putLineThickness(id, Operation.Replace, thickness);
			}
		}

		public class LineStartCap:Command
		{
			internal LineStartCap(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			/// <summary>
			/// With no start-cap tag it returns without touching the entry. The adjustable arrow
			/// takes width, length and fill from indices 0 to 2 of tag 0x20075051, each truncated
			/// to int.
			/// </summary>
			public override void draw()
			{
				if (!host().contains(0x20075050))
					return ;
				var astring = (string) host().getAt(0x20075050, 0, "NONE");
				var style = graphicAspect.getExtCapStyle(astring);
				if (style == Geometry.ExtCapStyle.LineCapAdjustableArrow)
				{
					var width = (int) host().getDoubleAt(0x20075051, 0, 0.0);
					var length = (int) host().getDoubleAt(0x20075051, 1, 0.0);
					var fill = (int) host().getDoubleAt(0x20075051, 2, 0.0);
					geom().putLineStartCap(id, Operation.Replace, style, width, length, fill);
				}
				else
					geom().putLineStartCap(id, Operation.Replace, style);
			}
		}

		public class LineEndCap:Command
		{
			internal LineEndCap(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			/// <summary>
			/// Mirrors LineStartCap, using tag 0x20075052 for the style and tag 0x20075053 for the
			/// arrow parameters.
			/// </summary>
			public override void draw()
			{
				if (!host().contains(0x20075052))
					return ;
				var astring = (string) host().getAt(0x20075052, 0, "NONE");
				var style = graphicAspect.getExtCapStyle(astring);
				if (style == Geometry.ExtCapStyle.LineCapAdjustableArrow)
				{
					var width = (int) host().getDoubleAt(0x20075053, 0, 0.0);
					var length = (int) host().getDoubleAt(0x20075053, 1, 0.0);
					var fill = (int) host().getDoubleAt(0x20075053, 2, 0.0);
					geom().putLineEndCap(id, Operation.Replace, style, width, length, fill);
				}
				else
					geom().putLineEndCap(id, Operation.Replace, style);
			}
		}

		public class ShadowStyle:Command
		{
			internal ShadowStyle(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			public override void draw()
			{
				// Leaves the entry unchanged when the tag is missing. Only "SOLID" (any case)
				// yields a solid shadow; every other value turns it off.
				if (!host().contains(0x20075054))
					return ;
				var style = Geometry.ShadowStyle.Solid;
				var strs = (string) host().getAt(0x20075054, 0, "N");
				if (strs.Equals("SOLID", StringComparison.CurrentCultureIgnoreCase))
					style = Geometry.ShadowStyle.Solid;
				else
					style = Geometry.ShadowStyle.No;
				geom().putShadowStyle(id, Operation.Replace, style);
			}
		}

		public class LineStyle:Command
		{
			internal LineStyle(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			public override void draw()
			{
				// Dash and gap lengths scale with thickness, which has a floor of 1. For example,
				// thickness 2 gives dash 10 and gap 16, so DASHEDDOTTED becomes {10,16,2,16}.
				// Unrecognised styles draw solid with no offsets.
				var style = Geometry.LineStyle.Solid;
				var astring = (string) host().getAt(0x20011046, 0, "SOLID");
				var dot = (int) thickness(0.0);
				if (dot <= 0)
					dot = 1;
				var dash = (sbyte) (5 * dot);
				var spacedash = (sbyte) (8 * dot);
				sbyte[] offsets = new sbyte[0];
				if (astring.Equals("DASHED", StringComparison.CurrentCultureIgnoreCase))
				{
					style = Geometry.LineStyle.OnOffDash;
					offsets = new sbyte[]{dash, spacedash};
				}
				else if (astring.Equals("DASHEDDOTTED", StringComparison.CurrentCultureIgnoreCase))
				{
					style = Geometry.LineStyle.OnOffDash;
					offsets = new sbyte[]{dash, spacedash, (sbyte) dot, spacedash};
				}
				else if (astring.Equals("DOTTED", StringComparison.CurrentCultureIgnoreCase))
				{
					style = Geometry.LineStyle.OnOffDash;
					offsets = new sbyte[]{(sbyte) dot, spacedash};
				}
				geom().putLineStyle(id, Operation.Replace, style, offsets);
			}
		}

		public class FillStyle:Command
		{
			internal FillStyle(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			public override void draw()
			{
				Geometry.FillStyle style;
				// "N" draws an outline. ALPHABLENDING, or a fill with no transparency value, draws
				// solid, because Color carries the alpha in that case. Otherwise it draws a
				// stipple, whose pattern ContourFill supplies.
				if (fillStyle().Equals("N", StringComparison.CurrentCultureIgnoreCase))
					style = Geometry.FillStyle.Outline;
				else if (fillStyle().Equals("ALPHABLENDING", StringComparison.CurrentCultureIgnoreCase) || transparency().Equals("N", StringComparison.CurrentCultureIgnoreCase))
					style = Geometry.FillStyle.Solid;
				else
					style = Geometry.FillStyle.Stipple;
				geom().putFillStyle(id, Operation.Replace, style);
			}
		}

		public class DrawMode:Command
		{
			internal DrawMode(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			public override void draw()
			{
				if (host().contains(0x200110A7))
				{
					var mode = host().getStringAt(0x200110A7, 0);
					var drawMode = Geometry.DrawMode.parse(mode);
					geom().putDrawMode(id, Operation.Replace, drawMode);
				}
				else
					noop();
			}
		}

		public class Color:Command
		{
			internal Color(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			public override void draw()
			{
				// With ALPHABLENDING and a transparency value, an alpha hex byte is appended. For
				// example, 0.5 gives (int)127.5 = 127 = "7f", so "#rrggbb" becomes "#rrggbb7f". A
				// value of 1.0 or more gives "FF". The zero padding widens the chunk to 2 digits
				// for 7-character colours and to 4 digits for 13-character ones.
				var color = this.color();
				if (fillStyle().Equals("ALPHABLENDING", StringComparison.CurrentCultureIgnoreCase) && host().contains(0x20011054))
				{
					var alpha = host().getDoubleAt(0x20011054, 0, 0.0);
					string chunk;
					if (!(alpha < 1.0))
						chunk = "FF";
					else
						chunk = System.Convert.ToString((int) (alpha * 255), 16);
					if (color.Length == 7)
						color = new System.Text.StringBuilder().Append(color).Append("00".Substring(chunk.Length)).Append(chunk).ToString();
					else if (color.Length == 13)
						color = new System.Text.StringBuilder().Append(color).Append("0000".Substring(chunk.Length)).Append(chunk).ToString();
				}
				geom().putForeground(id, Operation.Replace, color);
			}
		}

		public class GraphicData:Primitive
		{
			internal GraphicData(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			/// <summary>
			/// Without data it still redraws the angle arc and the marker, so those commands can
			/// blank their own entries, and then blanks this one. With data it draws the shape
			/// first and then redraws the marker and the arc, which read the same coordinates.
			/// </summary>
			public override void draw()
			{
				var it = this;
				if (!host().contains(0x00700022))
				{
					owner.draw(0x20075015);
					owner.draw(0x20011050);
					noop();
				}
				else
				{
					var type = (string) host().getAt(0x00700023, 0, "POLYLINE");
					if (type.Equals("CIRCLE", StringComparison.CurrentCultureIgnoreCase) || type.Equals("ELLIPSE", StringComparison.CurrentCultureIgnoreCase) || type.Equals("ARC", StringComparison.CurrentCultureIgnoreCase))
						it.setCircle();
					else
						it.setPolydata();
					owner.draw(0x20011050);
					owner.draw(0x20075015);
				}
			}

			/// <summary>
			/// Each shape needs a minimum point count: 2 for CIRCLE, 4 for ELLIPSE, 5 for ARC. With
			/// fewer points the entry is blanked and the count is logged.
			/// </summary>
			private void setCircle()
			{
				var it = this;
				var type = (string) host().getAt(0x00700023, 0, "NONE");
				var coords = coordinates();
				if ((type.Equals("CIRCLE", StringComparison.CurrentCultureIgnoreCase) && coords.Length < 2) || (type.Equals("ELLIPSE", StringComparison.CurrentCultureIgnoreCase) && coords.Length < 4) || (type.Equals("ARC", StringComparison.CurrentCultureIgnoreCase) && coords.Length < 5))
				{
					geom().putNoop(id, Operation.Replace);
					Logger.getLogger("lornevia.imaging").info(new System.Text.StringBuilder("Inconsistent specification for[").Append(type).Append("] ... ").Append(coords.Length).Append(" points").ToString());
				}
				else if (type.Equals("CIRCLE", StringComparison.CurrentCultureIgnoreCase))
				{
					// Circle centre is point 0 and the radius is its distance to point 1; for
					// example (0,0) and (3,4) give radius 5.
					var dx = System.Math.Sqrt(it.square(coords[0].x - coords[1].x) + it.square(coords[0].y - coords[1].y));
					geom().putCircle(id, Operation.Replace, coords[0].x, coords[0].y, dx, @alias(0x00700005));
				}
				else if (type.Equals("ELLIPSE", StringComparison.CurrentCultureIgnoreCase) || type.Equals("ARC", StringComparison.CurrentCultureIgnoreCase))
				{
					// Points 0 to 1 span one axis and points 2 to 3 the other. The centre is the
					// midpoint of 0 to 1 and the rotation is the angle of 0 to 1. For example,
					// (0,0),(4,0),(2,-1),(2,1) give centre (2,0), radii 2 and 1, and rotation 0.
					var dx = System.Math.Sqrt(it.square(coords[1].x - coords[0].x) + it.square(coords[1].y - coords[0].y)) / 2.0;
					var dy = System.Math.Sqrt(it.square(coords[3].x - coords[2].x) + it.square(coords[3].y - coords[2].y)) / 2.0;
					var x0 = (coords[0].x + coords[1].x) / 2.0;
					var y0 = (coords[0].y + coords[1].y) / 2.0;
					var degree = System.Math.Atan2(coords[1].y - coords[0].y, coords[1].x - coords[0].x) * 180.0 / System.Math.PI;
					if (type.Equals("ELLIPSE", StringComparison.CurrentCultureIgnoreCase))
						geom().putEllipse(id, Operation.Replace, x0, y0, dx, dy, degree, @alias(0x00700005));
					else if (type.Equals("ARC", StringComparison.CurrentCultureIgnoreCase))
					{
						// Start and end angles are read from float positions 8 and 9; with 2-D
						// data these are the fifth point's x and y.
						var data = (float[]) host().get(0x00700022).toArray(emptyFloatArray);
						if (data == null || data.Length < 10)
							noop();
						else
						{
							double start = data[8];
							double end = data[9];
							geom().putArc(id, Operation.Replace, x0, y0, dx, dy, start, end, degree, @alias(0x00700005));
						}
					}
				}
			}

			private double square(double x)
			{
				var square = x * x;
				return square;
			}

			private void setPolydata()
			{
				var it = this;
				// Unknown curve types fall back to LINEAR.
				var curveType = (string) host().getAt(0x2001104B, 0, "LINEAR");
				// LINEAR|SMOOTH|QUADRIC
				if (!curveType.Equals("LINEAR", StringComparison.CurrentCultureIgnoreCase) && !curveType.Equals("SMOOTH", StringComparison.CurrentCultureIgnoreCase) && !curveType.Equals("QUADRIC", StringComparison.CurrentCultureIgnoreCase))
					curveType = "LINEAR";
				var type = (string) host().getAt(0x00700023, 0, "POLYLINE");
				// Unsupported types are drawn as polylines. INTERPOLATED becomes a polyline that
				// is smoothed unless a non-linear curve type was already set.
				if (!it.supported(type))
					type = "POLYLINE";
				else if (type.Equals("INTERPOLATED", StringComparison.CurrentCultureIgnoreCase))
				{
					type = "POLYLINE";
					if (curveType.Equals("LINEAR", StringComparison.CurrentCultureIgnoreCase))
						curveType = "SMOOTH";
				}
				var coords = coordinates();
				if (coords.Length <= 0 || type.Equals("", StringComparison.CurrentCultureIgnoreCase))
					noop();
				else if (type.Equals("POINT", StringComparison.CurrentCultureIgnoreCase))
					geom().putMarker(id, Operation.Replace, coords, color(), (int) thickness(1.0));
				else if (type.Equals("ANGLE", StringComparison.CurrentCultureIgnoreCase))
				{
					if (coords.Length < 3)
						noop();
					else
					{
						// Only the first three points (arm, vertex, arm) are drawn as the angle's
						// lines.
						if (coords.Length > 3)
						{
							var t = coords;
							coords = new Coordinate[3];
							System.Array.Copy(t, 0, coords, 0, coords.Length);
						}
						geom().putLine(id, Operation.Replace, coords);
					}
				}
				else if (type.Equals("SUPPLANGLE", StringComparison.CurrentCultureIgnoreCase))
				{
					if (coords.Length < 3)
						noop();
					else
					{
						// Builds four points: A, an extension point past B, then B and C. The
						// extension is B + (B−A)·2·radius. For example, A(0,0), B(4,0) and radius
						// 0.25 give (4,0) + (2,0) = (6,0).
						Coordinate[] t = new Coordinate[4];
						t[0] = coords[0];
						t[1] = null;
						t[2] = coords[1];
						t[3] = coords[2];
						var pnts = t;
						var r1 = coords[0].toVector();
						var r2 = coords[1].toVector();
						var r3 = r2.subtract(r1);
						r3 = r3.scale(2.0 * graphicAspect.getAngleArcRadius());
						var r4 = r2.add(r3);
						pnts[1] = new Coordinate(@alias(0x00700005), r4.x(), r4.y(), r4.z());
						geom().putSegment(id, Operation.Replace, pnts);
					}
				}
				else if (type.Equals("POLYGON", StringComparison.CurrentCultureIgnoreCase) || type.Equals("POLYLINE", StringComparison.CurrentCultureIgnoreCase))
				{
					// A polyline whose last point is close to its first is promoted to a polygon,
					// and its last point is snapped to an exact copy of the first.
					if (type.Equals("POLYLINE", StringComparison.CurrentCultureIgnoreCase) && coords.Length > 1 && Coordinate.close(coords[0], coords[coords.Length - 1]))
					{
						type = "POLYGON";
						coords[coords.Length - 1] = new Coordinate(coords[0].handle, coords[0].x, coords[0].y, coords[0].z);
					}
					if (type.Equals("POLYGON", StringComparison.CurrentCultureIgnoreCase) && ((string) host().getAt(0x20011071, 0, "NONE")).Equals("RECTANGLE", StringComparison.CurrentCultureIgnoreCase))
					{
						// A RECTANGLE polygon is reduced to the bounding box of all its points and
						// drawn as origin plus width and height. For example, points
						// (1,5),(4,2),(3,7) give origin (1,2) and size 3×5.
						if (coords.Length < 2)
							noop();
						else
						{
							var r1 = coords[0].x;
							var r2 = coords[0].y;
							var r3 = r1;
							var r4 = r2;
							for (var i = 0; i < coords.Length; i++)
							{
								r1 = !(r1 < coords[i].x)?coords[i].x:r1;
								r3 = !(r3 > coords[i].x)?coords[i].x:r3;
								r2 = !(r2 < coords[i].y)?coords[i].y:r2;
								r4 = !(r4 > coords[i].y)?coords[i].y:r4;
							}
							geom().putRectangle(id, Operation.Replace, r1, r2, r3 - r1, r4 - r2, @alias(0x00700005));
						}
					}
					else if (!curveType.Equals("LINEAR", StringComparison.CurrentCultureIgnoreCase) && coords.Length > 2)
					{
						// Needs more than two points. Any curve type other than SMOOTH uses the
						// quadratic policy. The segment count is at least 2, and the default total
						// is segments × dim × point count; for example, 2 × 2 × 5 = 20.
						var xspacial = !curveType.Equals("SMOOTH", StringComparison.CurrentCultureIgnoreCase)?Geometry.SplinePolicy.Quadratic:Geometry.SplinePolicy.Smooth;
						var npoints = System.Math.Max(2, host().getIntAt(0x20075012, 0, 2));
						var useless = host().getIntAt(0x00700020, 0, 2);
						useless = host().getIntAt(0x20075013, 0, npoints * useless * coords.Length);
						if (type.Equals("POLYGON", StringComparison.CurrentCultureIgnoreCase))
							geom().putPolygon(id, Operation.Replace, coords, useless, npoints, xspacial);
						else
							geom().putLine(id, Operation.Replace, coords, useless, npoints, xspacial);
					}
					else if (type.Equals("POLYLINE", StringComparison.CurrentCultureIgnoreCase))
						geom().putLine(id, Operation.Replace, coords);
					else
					{
						// A linear polygon is closed explicitly by appending a copy of the first
						// point when its ends are not already close.
						if (!Coordinate.close(coords[0], coords[coords.Length - 1]))
						{
							var t = coords;
							coords = new Coordinate[t.Length + 1];
							System.Array.Copy(t, 0, coords, 0, t.Length);
							coords[coords.Length - 1] = new Coordinate(coords[0].handle, coords[0].x, coords[0].y, coords[0].z);
						}
						geom().putPolygon(id, Operation.Replace, coords);
					}
				}
				else if (type.Equals("POLYSEGMENT", StringComparison.CurrentCultureIgnoreCase))
				{
					// Drops a trailing unpaired point so the count stays even; for example, 5
					// points become 4.
					if (coords.Length % 2 == 1)
					{
						var t = coords;
						coords = new Coordinate[t.Length - 1];
						System.Array.Copy(t, 0, coords, 0, coords.Length);
					}
					geom().putSegment(id, Operation.Replace, coords);
				}
			}

			/// <summary>
			/// Uses tag 0x20075010 (default visible); AngleArc reads the same flag, while Marker
			/// has its own.
			/// </summary>
			public override void visibility()
			{
				geom().setVisible(id, host().getBooleanAt(0x20075010, 0, true));
			}

			private bool supported(string type)
			{
				return type.Equals("ANGLE", StringComparison.CurrentCultureIgnoreCase) || type.Equals("SUPPLANGLE", StringComparison.CurrentCultureIgnoreCase) || type.Equals("ARC", StringComparison.CurrentCultureIgnoreCase) || type.Equals("INTERPOLATED", StringComparison.CurrentCultureIgnoreCase) || type.Equals("POINT", StringComparison.CurrentCultureIgnoreCase) || type.Equals("POLYGON", StringComparison.CurrentCultureIgnoreCase) || type.Equals("POLYLINE", StringComparison.CurrentCultureIgnoreCase) || type.Equals("POLYSEGMENT", StringComparison.CurrentCultureIgnoreCase)?true:false;
			}
		}

		public class MarkerFill:Command
		{
			internal MarkerFill(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			public override void draw()
			{
				if (!host().contains(0x20011054))
					noop();
				else
					geom().putFillStyle(id, Operation.Replace, Geometry.FillStyle.Stipple);
			}
		}

		public class Marker:Primitive
		{
			internal Marker(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			/// <summary>
			/// Because this constant is true, the XOR below gives true exactly when tag 0x20011056
			/// is absent.
			/// </summary>
			private const bool upsideDown = true;

			public override void draw()
			{
				if (!host().contains(0x20011050))
				{
					noop();
					return ;
				}
				var text = (string) host().getAt(0x20011050, 0, "");
				// If the image is not yet known to the parent's resource provider, it is
				// registered with the "#ResourceManager" bundle as an IMAGE and looked up once
				// more. If it is still missing, an error is logged and the entry is blanked.
				Pixmap pixmap = (Pixmap) ImagingUtility.getObject(owner.parent.getResourceProvider(), text);
				if (pixmap == null)
				{
					var bundle = (ResourceBundler) lornevia.core.ContextBroker.bindToObject("#ResourceManager");
					if (bundle != null)
					{
						string[] urls = {text};
						bundle.registerResources(urls, "IMAGE");
						pixmap = (Pixmap) ImagingUtility.getObject(owner.parent.getResourceProvider(), text);
					}
				}
				if (pixmap == null)
				{
					Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(this)).error(new System.Text.StringBuilder().Append("Can't create graphic marker <").Append(text).Append(">").ToString());
					noop();
					return ;
				}
				// Missing data returns without blanking, leaving the previous marker entry as it
				// was; empty coordinates blank it.
				if (!host().contains(0x00700022))
					return ;
				var coords = coordinates();
				if (coords.Length <= 0)
				{
					noop();
					return ;
				}
				// The hotspot comes from tag 0x20075011 (indices 0 and 1) or defaults to the image
				// centre; for example, a 16×9 image gives (8,4).
				int xhot = 0, yhot = 0;
				if (host().contains(0x20075011))
				{
					xhot = host().getIntAt(0x20075011, 0);
					yhot = host().getIntAt(0x20075011, 1);
				}
				else
				{
					xhot = pixmap.getWidth() / 2;
					yhot = pixmap.getHeight() / 2;
				}
				// Draws MarkerFill first, so its fill entry reflects the current transparency tag.
				owner.draw(1);
				string rgb = null;
				var position = host().contains(0x20011056) ^ upsideDown;
				if (host().contains(0x20011054))
				{
					// With tag 0x20011056 absent, position is true and the colour is taken from
					// the pixmap's palette entry 1. Otherwise the tag's integer is converted with
					// dicomRGB. No colour is passed without a transparency tag.
					rgb = !position?ImagingUtility.dicomRGB(host().getIntAt(0x20011056, 0)):(string) pixmap.getColors().get(1);
				}
				geom().putMarker(id, Operation.Replace, coords, pixmap, xhot, yhot, pixmap.getName(), rgb, position);
			}

			public override void visibility()
			{
				geom().setVisible(id, host().getBooleanAt(0x20075014, 0, true));
			}
		}

		public class AngleArc:Primitive
		{
			internal AngleArc(GraphicAspect aspect, CommandSet owner, int tag):base(aspect, owner, tag)
			{
			}

			public override void draw()
			{
				var type = (string) host().getAt(0x00700023, 0, "POLYLINE");
				var isSuppl = type.Equals("SUPPLANGLE", StringComparison.CurrentCultureIgnoreCase);
				var isVisible = host().getBooleanAt(0x20075010, 0, true);
				// Only ANGLE and SUPPLANGLE graphics that have data and are visible get an arc;
				// every other case blanks the entry.
				if (!type.Equals("ANGLE", StringComparison.CurrentCultureIgnoreCase) && !isSuppl || (!host().contains(0x00700022) || !isVisible))
				{
					noop();
					return ;
				}
				var coords = coordinates();
				if (coords.Length < 3)
				{
					noop();
					return ;
				}
				if (coords.Length > 3)
				{
					var t = coords;
					coords = new Coordinate[3];
					System.Array.Copy(t, 0, coords, 0, coords.Length);
				}
				var ox = new Vector(1.0, 0.0, 0.0);
				// axis of X
				var r1 = Vector.subtract(coords[0].toVector(), coords[1].toVector());
				// vector of coordinates
				var r2 = Vector.subtract(coords[2].toVector(), coords[1].toVector());
				// vector of coordinates
				var r3 = System.Math.Min(r1.magnitude(), r2.magnitude()) * graphicAspect.getAngleArcRadius();
				if (!r1.isZero())
					r1.normalize();
				if (!r2.isZero())
					r2.normalize();
				// Acos gives 0 to 180 degrees from the x axis; a negative y component flips it to
				// 360 minus that, so each arm ends up with a full 0 to 360 direction.
				var r4 = System.Math.Acos(Vector.scalarproduct(ox, r1)) * 180.0 / System.Math.PI;
				var r5 = System.Math.Acos(Vector.scalarproduct(ox, r2)) * 180.0 / System.Math.PI;
				var oy = new Vector(0.0, 1.0, 0.0);
				if (Vector.scalarproduct(oy, r1) < 0)
					r4 = 360.0 - r4;
				if (Vector.scalarproduct(oy, r2) < 0)
					r5 = 360.0 - r5;
				var x0 = coords[1].x;
				var y0 = coords[1].y;
				var z0 = 0.0;
				// Position is true when tag 0x20075016 is "N" or absent. For a supplementary angle
				// the span runs from arm 2 to arm 1 reversed, and position is forced true. For
				// example, arms at 0 and 90 give 90 to 180.
				var position = host().getStringAt(0x20075016, 0, "N").Equals("N", StringComparison.CurrentCultureIgnoreCase);
				if (isSuppl)
				{
					var start = r4;
					r4 = r5;
					r5 = start + 180.0;
					if (r5 >= 360)
						r5 -= 360;
					position = true;
				}
				// Arms within 7 degrees count as flat: with position true nothing is drawn,
				// otherwise a full circle is drawn.
				var flat = System.Math.Abs(r4 - r5) <= 7.0?true:false;
				if (flat)
				{
					if (position)
						noop();
					else
						geom().putArc(id, Operation.Replace, x0, y0, r3, r3, 0.0, 360.0, z0, @alias(0x00700005));
				}
				else
				{
					// With position true, a span over 180 is wrapped so the shorter side is drawn;
					// for example, 350 and 10 become −10 to 10. With position false, the wrap
					// applies to spans under 180, so the reflex side is drawn; for example, 90 and
					// 0 become −270 to 0.
					if (position)
					{
						if (r5 < r4 && r4 - r5 > 180.0)
							r4 = - (360.0 - r4);
						else if (r4 < r5 && r5 - r4 > 180.0)
							r5 = - (360.0 - r5);
					}
					else
					{
						if (r5 < r4 && r4 - r5 < 180.0)
							r4 = - (360.0 - r4);
						else if (r4 < r5 && r5 - r4 < 180.0)
							r5 = - (360.0 - r5);
					}
					geom().putArc(id, Operation.Replace, x0, y0, r3, r3, r4, r5, z0, @alias(0x00700005));
				}
			}

			/// <summary>
			/// Shares the graphic's visibility flag (tag 0x20075010) with GraphicData.
			/// </summary>
			public override void visibility()
			{
				geom().setVisible(id, host().getBooleanAt(0x20075010, 0, true));
			}
		}
	}
}
