/*
 * Draws a text annotation from the attributes of its host data set. For each parent graphic
 * annotation it keeps one command set on the parent's text object and one on its geometry object,
 * stored in their associations under COMMAND_SET_KEY. Each set builds its array of commands once.
 * Each command reserves its own slot in the text or geometry object and later replaces that slot
 * with a draw operation or a no-op. enabled() and setContext() draw every command,
 * updateAttribute() redraws only the commands that read the changed tag, and clean() and
 * disabled() dispose the commands and unbind the sets.
 */
using System;
using System.Windows.Forms;
using lornevia.core;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.util;
using lornevia.data;

namespace lornevia.imaging
{
	public class TextAspect : AnnotationAspect, AnnotationAspect.AnnotationEnabled
	{
		/// <summary>Association key of this aspect's command sets.</summary>
		private readonly string COMMAND_SET_KEY;

		/// <summary>Font scaling when the host leaves it unset: text in a bounding box scales with
		/// the box, text at an anchor point keeps a fixed character size.</summary>
		private static readonly string boundingBoxAutoScale = "Y";
		private static readonly string anchorPointAutoScale = "N";

		/// <summary>Bounding box orientation when the host leaves it unset: taken from the box
		/// corners.</summary>
		private static readonly string boundingBoxBias = "AUTOMATIC";

		/**
		 * Constructor. Do not call directly. Use newInstance() instead.
		 * @see AnnotationAspect#newInstance
		 */
		public TextAspect( DataSet host, ContextAspectFactory factory)
			: base(host, factory)
		{
			// The same key names both the text command set, in the text object's association, and
			// the geometry command set, in the geometry object's association. The sets cache their
			// Command arrays under child.me() without the prefix, so the two entries in one
			// association stay distinct.
			COMMAND_SET_KEY = "Text.CommandSet:" + me();
		}

		/**
		 * Returns type text.
		 */
		public virtual string getType()
		{
			return Dicom.Text;
		}

		public override Proxy proxy( ImagingAspect parent)
		{
			return (Proxy) parent.get( 1074598154);
		}

		// Accessors to classes that we need this source to know.
		//
		private TextCommandSet tcmds( ImagingAspect parent) { return bindText( parent); }

		/// <summary>
		/// tcmds and gcmds go through bindText and bindGeom, so any call through them creates and
		/// stores a command set when none is bound yet. hide checks contains(parent) before calling
		/// tcmds, so hiding an unbound parent binds nothing.
		/// </summary>
		private GeomCommandSet gcmds( ImagingAspect parent) { return bindGeom( parent); }

		/// <summary>
		/// Runs the per-parent setup for every parent in getParents() order; enabled() calls this
		/// between host beginUpdate and endUpdate.
		/// </summary>
		protected virtual void setContext()
		{
			ImagingAspect[] parents = getParents();
			
			for( int index = 0; index < parents.Length; ++index)
				setContext( parents[ index]);
		}

		public override void setContext( ImagingAspect parent)
		{
			/*
			 * It is configuring the Text
			 */ 

			if (text( parent) == null)
				return;

			// A parent without a text object is left untouched and is not marked loaded. Text
			// commands are drawn and their visibility set before the parent is marked loaded and
			// the text flushed. Geometry is handled after that and skipped when the parent has
			// none, so a parent can end up loaded with text only.
			tcmds( parent).draw
				();

			tcmds( parent).visibility();

			setLoaded( parent, true);

			text( parent).flush();

			if( geom( parent) == null)
				return;

			gcmds( parent).draw();
			geom( parent).flush();
		}

		public override void updateAttribute( DataSet source, int tag)
		{
			// Ignores changes from any data set but the host. While the aspect is disabled only
			// the TextPrimitive tag gets through, so setting the text still redraws it while other
			// attribute changes are dropped.
			if (source != host() || (!m_enabled && tag != Dicom.TextPrimitive))
				return;

			IteratorBase parents = new IteratorBase( java.util.Arrays.asList( getParents()));

			while( parents.hasNext())
			{
				ImagingAspect parent = (ImagingAspect) parents.next();

				// Parents that validParent rejects get neither a redraw nor a flush.
				if( !validParent( parent))
					continue;

				// Each case redraws only the commands registered under the listed tags in the two
				// init() arrays. A tag with no case still reaches the flushes below.
				switch( tag)
				{
					case Dicom.TextColor:

						// Text color feeds the text foreground and, on the geometry side, both the
						// line color command and the anchor point marker, which also reads
						// TextColor.
						tcmds( parent).draw( Dicom.TextColor);
						gcmds( parent).draw( Dicom.TextColor);
						gcmds( parent).draw( Dicom.AnchorPoint);
						break;

					case Dicom.TextBackgroundColor:
					case Dicom.TextBackgroundColor2:

						// Either background tag can change the backing mode, so the command
						// registered under 537350195 (BackingMode) is redrawn before the
						// background color itself.
						tcmds( parent).draw( 537350195);
						tcmds( parent).draw( Dicom.TextBackgroundColor);
						break;

					case 536940691:
					case Dicom.Font:

						// Both tags redraw the single Font command.
						tcmds( parent).draw( Dicom.Font);
						break;

					case Dicom.ATTACH_CLIP:
					case Dicom.ATTACHMENT_OFFSET_POINTER:
					case Dicom.GRAPHIC_PARENT_ID:
					case Dicom.ATTACH_SPACING:

						// Any attachment tag redraws all four attachment commands, each of which
						// turns into a no-op unless the text is attached.
						tcmds( parent).draw( Dicom.GRAPHIC_PARENT_ID);
						tcmds( parent).draw( Dicom.ATTACH_CLIP);
						tcmds( parent).draw( Dicom.DRAW_ORDER);
						tcmds( parent).draw( Dicom.ATTACH_SPACING);

						if( isAttached())
						{
							// When attached, the text position, the anchor line (geometry tag 2)
							// and the anchor point marker are replaced with no-ops, as their own
							// draw methods also do for attached text.
							tcmds( parent).noop( Dicom.TextPosition);
							gcmds( parent).noop( 2);
							gcmds( parent).noop( Dicom.AnchorPoint);
						}
						break;

					case Dicom.AnchorPoint:
					case 7340036:

						// Moving the anchor affects the alignment, the cursor and both anchor
						// graphics; the justification and position commands fall back to the
						// anchor point when no bounding box exists.
						tcmds( parent).draw( Dicom.BoundingBoxJustification);
						tcmds( parent).draw( Dicom.TextPosition);
						gcmds( parent).draw( 2);
						gcmds( parent).draw( Dicom.AnchorPoint);
						break;

					case 536940672:

						// Redraws the cursor position and the justification only; the geometry
						// side is left as it is.
						tcmds( parent).draw( Dicom.TextPosition);
						tcmds( parent).draw( Dicom.BoundingBoxJustification);
						break;

					case Dicom.AnchorPointsVisibility:

						// Anchor visibility affects only the two geometry anchor commands, which
						// turn into no-ops when it is off.
						gcmds( parent).draw( 2);
						gcmds( parent).draw( Dicom.AnchorPoint);
						break;

					case Dicom.TextCursorIncrement:

						tcmds( parent).draw( Dicom.TextCursorIncrement);
						break;

					case 7340035:
					case Dicom.BoundingBoxPosition:
					case Dicom.BoundingBoxAutoScale:

						// Box changes also redraw Font, because Font's default scaling rule
						// depends on whether hasBoundingBox holds. They also redraw the drawn box
						// outline.
						tcmds( parent).draw( Dicom.TextPosition);
						tcmds( parent).draw( Dicom.BoundingBoxJustification);
						tcmds( parent).draw( Dicom.Font);
						gcmds( parent).draw( Dicom.BoundingBoxPosition);
						break;

					case Dicom.BoundingBoxJustification:
					case Dicom.BoundingBoxVisibility:

						// Same commands as the box position case, with the justification drawn
						// before the position.
						tcmds( parent).draw( Dicom.BoundingBoxJustification);
						tcmds( parent).draw( Dicom.TextPosition);
						tcmds( parent).draw( Dicom.Font);
						gcmds( parent).draw( Dicom.BoundingBoxPosition);
						break;

					case Dicom.TextPrimitive:
					case Dicom.TextPrimitiveVisibility:

						// Content and visibility both go through the TextPrimitive command, which
						// checks TextPrimitiveVisibility itself.
						tcmds( parent).draw( Dicom.TextPrimitive);
						break;

					case Dicom.DrawMode:

						tcmds( parent).draw( Dicom.DrawMode);
						break;

					default: break;
				}

				// Both sets are flushed after every tag, including tags with no case.
				tcmds( parent).flush();

				gcmds( parent).flush();
			}
		}

		public override void clean( ImagingAspect parent)
		{
			// Unbinding disposes the commands, which cuts their slots, and removes the sets. The
			// parent is then marked not loaded, and each object still present is flushed.
			unbindText( parent);
			unbindGeom( parent);

			setLoaded( parent, false);
			
			if (text( parent) != null)
				text( parent).flush();
			
			if (geom( parent) != null)
				geom( parent).flush();
		}

		public override void hide( ImagingAspect parent)
		{
			// Only a parent whose text command set is already bound is hidden. The string slot
			// becomes a no-op, while the other text commands keep their operations.
			if (!contains( parent))
				return;

			tcmds( parent).noop( Dicom.TextPrimitive);
			text( parent).flush();
		}

		public override void show( ImagingAspect parent)
		{
			if (text( parent) == null)
				return;

			// Unlike hide, this binds a command set if none exists. It then draws the string
			// again, which still honours TextPrimitiveVisibility.
			tcmds( parent).draw( Dicom.TextPrimitive);
			text( parent).flush();
		}

		/**
		 * Returns true if the specified parent contains the specified root id.
		 */
		public override bool contains( ImagingAspect parent, int id)
		{
			// Returns false when the parent has no text object. Otherwise the bound text command
			// set is asked about the id, and one is bound first if needed.
			return (text( parent) != null && tcmds( parent).contains( id));
		}

		/**
		 * Returns true if the parent has the commands set bound.
		 */
		public virtual bool contains( ImagingAspect parent)
		{
			// Casts the parent to GraphicAnnotation and its text to Proxy and only looks the key
			// up, so unlike tcmds it never creates a command set.
			return (text( parent) != null)
					 ? ((Proxy) (((GraphicAnnotation) parent).text())).getAssociation().
					   containsKey( COMMAND_SET_KEY)
					 : false;
		}

		/**
		 * Set up the graphic objects draw command set 
		 */
		public virtual TextCommandSet bindText( ImagingAspect _parent)
		{
			GraphicAnnotation parent = (GraphicAnnotation) _parent;

			Association assoc = parent.text().getAssociation();

			// Returns the cached set when one is present, so repeated calls for one parent share a
			// single TextCommandSet and its commands.
			if (assoc.containsKey( COMMAND_SET_KEY))
				return (TextCommandSet) assoc.get( COMMAND_SET_KEY);
			else
			{
				TextCommandSet cmdset = new TextCommandSet( parent, this);
				assoc.put( COMMAND_SET_KEY, cmdset);
				return cmdset;
			}
		}

		/**
		 * Remove all graphic objects command set
		 */
		public virtual void unbindText( ImagingAspect _parent)
		{
			GraphicAnnotation parent = (GraphicAnnotation) _parent;

			Text txt = parent.text();
			if (txt == null)
				return;

			Association assoc = txt.getAssociation();
			// Disposes the set's commands before removing the entry. A parent with no text object
			// or no bound set is left as it is.
			if (assoc.containsKey( COMMAND_SET_KEY))
			{
				TextCommandSet cmdset = (TextCommandSet) assoc.get( COMMAND_SET_KEY);
				cmdset.dispose();
				assoc.remove( COMMAND_SET_KEY);
			}
		}

		public virtual GeomCommandSet bindGeom( ImagingAspect _parent)
		{
			GraphicAnnotation parent = (GraphicAnnotation) _parent;

			Association assoc = parent.geom().getAssociation();

			// Mirrors bindText, but on the geometry object's association.
			if (assoc.containsKey( COMMAND_SET_KEY))
				return (GeomCommandSet) assoc.get( COMMAND_SET_KEY);
			else
			{
				GeomCommandSet cmdset = new GeomCommandSet( parent, this);
				assoc.put( COMMAND_SET_KEY, cmdset);
				return cmdset;
			}
		}

		public virtual void unbindGeom( ImagingAspect _parent)
		{
			GraphicAnnotation parent = (GraphicAnnotation) _parent;

			Geometry geom = parent.geom();
			if (geom == null)
				return;

			Association assoc = geom.getAssociation();

			// Same as unbindText, for the geometry set.
			if (assoc.containsKey( COMMAND_SET_KEY))
			{
				GeomCommandSet cmdset = (GeomCommandSet) assoc.get( COMMAND_SET_KEY);
				cmdset.dispose();
				assoc.remove( COMMAND_SET_KEY);
			}
		}

		/**
		 * Calls setContext()
		 */

		public virtual void enabled()
		{
			// A second call does nothing. The flag is set first, and setContext then draws every
			// parent between host beginUpdate and endUpdate.
			if (m_enabled)
				return;

			m_enabled = true;

			host().beginUpdate();
			setContext();
			host().endUpdate();
		}

		public virtual void disabled()
		{
			if (!m_enabled)
				return;

			// setActive recomputes the flag from the host, so the aspect becomes disabled, and its
			// parents are cleaned, only when the host no longer holds non-empty text. Otherwise it
			// stays enabled and nothing is removed.
			setActive();

			if( !m_enabled)
			{
				ImagingAspect[] parents = getParents();

				host().beginUpdate();

				for( int index = 0; index < parents.Length; ++index)
					clean( parents[ index]);

				host().endUpdate();
			}
		}

		protected virtual void setActive()
		{
			// Enabled only for non-empty text. A host without TextPrimitive, or with an empty
			// first value, gives false; a value such as "A" gives true.
			m_enabled = true;

			if( !host().contains( Dicom.TextPrimitive))
				m_enabled = false;
			else if( "".Equals( host().getStringAt( Dicom.TextPrimitive, 0, "")))
				m_enabled = false;
		}



		public class TextCommandSet : CommandSet
		{
			public TextCommandSet( GraphicAnnotation parent, TextAspect child)
				: base( parent, child) {}

			public override void flush()
			{
				// Flushing does nothing when the parent has no text object.
				if (parent.text() == null)
					return;

				parent.text().flush();
			}

			public override Command[] init()
			{
				Association assoc = parent.text().getAssociation();

				// The array is built once per parent text object and cached under child.me(), so
				// later calls return the same commands and their slot ids.
				if( assoc.containsKey( child.me()))
					return (Command[]) assoc.get( child.me());
				else
				{
					/*
					 * Create Text command when it is necessary.
					 */
					TextAspect myChild = (TextAspect) child;
					// Each constructor reserves a new slot in the text object, in this order,
					// ending with AttachmentEnd. The tag each one gets is the tag that
					// updateAttribute passes to draw or noop. TextCursorIncrement also draws
					// itself while it is being built.
					Command[] cmds = new Command[]
									{
										new Attachment( myChild, this, Dicom.GRAPHIC_PARENT_ID),
										new AttachmentOrder( myChild, this, Dicom.DRAW_ORDER),
										new AttachmentClip( myChild, this, Dicom.ATTACH_CLIP),
										new AttachmentSpacing( myChild, this, Dicom.ATTACH_SPACING),
										new BoundingBoxJustification( myChild, this, Dicom.BoundingBoxJustification),
										new BackingMode( myChild, this, 537350195),
										new BackgroundColor( myChild, this, Dicom.TextBackgroundColor),
										new ForegroundColor( myChild, this, Dicom.TextColor),
										new Font( myChild, this, Dicom.Font),
										new DrawMode( myChild, this, Dicom.DrawMode),
										new TextCursorIncrement( myChild, this, Dicom.TextCursorIncrement),
										new TextPosition( myChild, this, Dicom.TextPosition),
										new TextPrimitive( myChild, this, Dicom.TextPrimitive),
										new AttachmentEnd( myChild, this, Dicom.END)
									};
					assoc.put( child.me(), cmds);
					return cmds;
				}
			}


			public override void dispose()
			{
				// Does nothing if init never ran for this parent. Otherwise each command cuts its
				// slot and the cached array is removed, so a later init builds a fresh one.
				Association assoc = parent.text().getAssociation();

				if( !assoc.containsKey( child.me()))
					return;

				Command[] cmds = (Command[]) assoc.get( child.me());

				if (cmds != null)
				{
					for( int i = 0; i < cmds.Length; i++)
						cmds[i].dispose();
				}

				assoc.remove( child.me());
			}
		}

		public class GeomCommandSet : CommandSet
		{
			public GeomCommandSet( GraphicAnnotation parent, TextAspect child)
				: base( parent, child) {}

			public override void flush()
			{
				if (parent.geom() == null)
					return;

				parent.geom().flush();
			}

			public override Command[] init()
			{
				// Same caching as the text set, on the geometry object's association. The tags
				// given here, including 2 for the anchor line, are the ones updateAttribute uses
				// for the geometry side.
				Association assoc = parent.geom().getAssociation();

				if( assoc.containsKey( child.me()))
					return (Command[]) assoc.get( child.me());
				else
				{
					/*
					 * Create the command set 
					 */
					TextAspect myChild = (TextAspect) child;
			
					Command[] cmds = new Command[]
									{
										new LineWidth( myChild, this, 536940615),
										new LineStyle( myChild, this, Dicom.LineStyle),
										new LineColor( myChild, this, Dicom.TextColor),
										new FillStyle( myChild, this, 7340068),
										new GraphicAnchorLine( myChild, this, 2),
										new GraphicAnchorPoint( myChild, this, Dicom.AnchorPoint),
										new GraphicBoundingBox( myChild, this, Dicom.BoundingBoxPosition)
									};
					assoc.put( child.me(), cmds);
					return cmds;	// factory method
				}
			}

			public override void dispose()
			{
				Association assoc = parent.geom().getAssociation();

				if( !assoc.containsKey( child.me()))
					return;

				Command[] cmds = (Command[]) assoc.get( child.me());

				if (cmds != null)
				{
					for( int i = 0; i < cmds.Length; i++)
						cmds[i].dispose();
				}

				assoc.remove( child.me());
			}
		}

		public abstract class TextCommand : Command
		{
			public TextCommand( TextAspect a, CommandSet owner, int tag)
				: base( owner, tag, owner.parent.text().putNoop( 0,Operation.New)) {}

			public override void dispose()
			{
				// Removes the reserved slot from the text object.
				text().cut( id);
			}

			protected virtual Text text()
			{
				return owner.parent.text();
			}

			public override void noop()
			{
				// Keeps the slot but replaces its operation with a no-op, so a later draw can fill
				// it again under the same id.
				text().putNoop( id, Operation.Replace);
			}

			public virtual string font()
			{
				// If user preference value is not set, use the default font
				String defaultMonoSpaceFont
					= AnnotationAspect.getStringPreference( "text.font", "-14-0-0-0-400-0-0-0-1-0-0-0-0-0-Arial-");

				ResourceProvider rp = owner.parent.getResourceProvider();

				return TextUtility.getFont( host(), rp, defaultMonoSpaceFont);
			}

			public virtual bool hasBoundingBox()
			{
				// A bounding box counts only when both the position and the auto-scale attribute
				// are present. With a position alone, the text uses its anchor point.
				return (host().contains( Dicom.BoundingBoxPosition) &&
						host().contains( Dicom.BoundingBoxAutoScale));
			}
		}

		public abstract class GeomCommand : Command
		{
			public GeomCommand( TextAspect a, CommandSet owner, int tag)
				: base( owner, tag, owner.parent.geom().putNoop( 0, Operation.New)) {}

			public override void dispose()
			{
				geom().cut( id);
			}

			protected virtual Geometry geom()
			{
				return owner.parent.geom();
			}

			public override void noop()
			{
				geom().putNoop( id, Operation.Replace);
			}
		}



		/**
		 * Child command of draw command
		 */
		public class BoundingBoxJustification : TextCommand
		{
			public BoundingBoxJustification( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				// With a box, the horizontal alignment comes from BoundingBoxJustification and the
				// vertical alignment from attachment or cursor direction. Without a box, the
				// alignment is left to TextUtility, based on the anchor point.
				if( hasBoundingBox())
				{
					// dimensions frame size
					Text.Horizontal hpos = Text.Horizontal.Left;
					Text.Vertical vpos = Text.Vertical.Lower;

					// A missing tag reads as CENTER, and a value other than LEFT, CENTER or RIGHT
					// keeps Left. For example, "right" with cursor increment {"LEFT", "UP"} on
					// unattached text gives Right and Upper.
					string hAlign = (string) host().getAt( Dicom.BoundingBoxJustification, 0, "CENTER");
					if( "LEFT".Equals( hAlign.ToUpper()))
						hpos = Text.Horizontal.Left;
					else if( "CENTER".Equals( hAlign.ToUpper()))
						hpos = Text.Horizontal.Center;
					else if( "RIGHT".Equals( hAlign.ToUpper()))
						hpos = Text.Horizontal.Right;

					// Attached text is aligned to the upper edge. Otherwise the second cursor
					// increment value decides: only UP gives Upper, and one value or none gives
					// Lower.
					if( owner.child.isAttached()) // make attached bounding box look better
						vpos = Text.Vertical.Upper;
					else if (host().contains( Dicom.TextCursorIncrement))
					{
						string[] cursorInc = (string[]) host().get( Dicom.TextCursorIncrement).toArray();
						if (cursorInc.Length > 1)
							vpos = "UP".Equals( cursorInc[1].ToUpper()) ? Text.Vertical.Upper : Text.Vertical.Lower;
					}

					text().putJustification( id, Operation.Replace, hpos, vpos);
				}
				else // anchor point
					TextUtility.setAnchorPointAlignment( host(), text(), id, Operation.Replace);
			}
		}

		/**
		 * Child command of draw command
		 */
		public class AttachmentOrder : TextCommand
		{
			public AttachmentOrder( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				// Unattached text gets a no-op. Attached text uses the host's draw order flag,
				// which is true when absent.
				if( text() == null || !owner.child.isAttached())
					noop();
				else
					text().putAttachOrder( id, Operation.Replace, host().getBooleanAt( 
						Dicom.DRAW_ORDER, 0, true));
			}
		}

		/**
		 * Child command of draw command
		 */
		public class AttachmentClip : TextCommand
		{
			public AttachmentClip( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				if( text() == null || !owner.child.isAttached())
					noop();
				else
				{
					Text.Clipping value = Text.Clipping.Project;
					// Missing or unrecognised values give Project; the comparison ignores case.
					string clip = (string) host().getAt( Dicom.ATTACH_CLIP, 0, "PROJECT");

					if( "IGNORE".Equals( clip.ToUpper()))
						value = Text.Clipping.Ignore; // don't clip attachment

					else if( "INTERSECT".Equals( clip.ToUpper()))
						value = Text.Clipping.Intersect; // clip to intersection of two

					else if( "INDEX".Equals( clip.ToUpper()))
						value = Text.Clipping.Index; // indexed picture element of attachment

					text().putAttachClip( id, Operation.Replace, value);
				}
			}
		}

		/**
		 * Child command of draw command
		 */
		public class AttachmentSpacing : TextCommand
		{
			public AttachmentSpacing( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				if( text() == null || !owner.child.isAttached())
					noop();

				// put the text indenting from the object.
				else
				{
					// Spacing defaults to 1 when the host has no value.
					int spacing = host().getIntAt( Dicom.ATTACH_SPACING, 0, 1);
					text().putAttachSpacing( id, Operation.Replace, spacing);
				}
			}
		}

		/**
		 * Child command of draw command
		 */
		public class Attachment : TextCommand
		{
			public Attachment( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				if (text() == null)
					return;

				/*
				 * Attachment for the Text
				 */
				Text.Attachment type = Text.Attachment.None;
				// The local id is the host's parent graphic id, -1 when absent; the command's own
				// slot is this.id.
				int id = host().getIntAt(Dicom.GRAPHIC_PARENT_ID, 0, -1);

				// With no parent graphic id, or nothing stored under 1074598153 in the parent, the
				// slot is set to an unattached entry.
				if (id < 0 || owner.parent.get(1074598153) == null)
				{
					text().putAttachment(this.id, Operation.Replace, null, 0, Text.Attachment.None, 0);
					return;
				}

				DataSet[] children = null;

				// The candidate graphics come from the annotation's GraphicAnnotationChildren; if
				// there are none, the text is not attached.
				if (this.owner.parent.host().contains(Dicom.GraphicAnnotationChildren))
					children = (DataSet[])this.owner.parent.host().get(Dicom.GraphicAnnotationChildren).toArray();

				if (children == null || children.Length == 0)
				{
					text().putAttachment(this.id, Operation.Replace, null, 0, Text.Attachment.None, 0);
					return;
				}

				int pid = 0;
				Geometry p = null;

				// Only children whose own parent graphic id equals the host's are bound through
				// the factory. The first one with a non-zero id for 7340066 becomes the target,
				// and the loop stops.
				for (int j = 0; j < children.Length; j++)
				{
					int cid = children[j].getIntAt(Dicom.GRAPHIC_PARENT_ID, 0, -1);
					if (id != cid)
						continue;

					GraphicAspect child = (GraphicAspect)owner.parent.factory().bind(children[j]);
					if (child == null)
						continue;

					if ((pid = child.id(owner.parent, 7340066)) != 0)
					{
						// Attaching makes the text position a no-op and marks the aspect attached,
						// which the other commands check. This is the only place in this file that
						// sets the flag.
						owner.noop(Dicom.TextPosition);
						p = ((Geometry)owner.parent.get(1074598153));
						type = Text.Attachment.Index;
						owner.child.setAttached(true);
						break;
					}
				}

				// When no child matched, p stays null, pid stays 0 and the type stays None, but
				// the offset pointer value (0 when absent) is still passed.
				text().putAttachment( this.id, Operation.Replace, p,
					pid, type, host().getIntAt( Dicom.ATTACHMENT_OFFSET_POINTER, 0, 0));
			}
		}

		/**
		 * Child command of draw command
		 */
		public class BackingMode : TextCommand
		{
			public BackingMode( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				if( text() == null)
					return;

				// Transparent unless a background color exists. TextBackgroundColor2 takes
				// precedence and gives Shadow even when both tags are present.
				Text.BackingMode mode = Text.BackingMode.Transparent;

				if( host().contains( Dicom.TextBackgroundColor))
					mode = Text.BackingMode.Solid;

				if( host().contains( Dicom.TextBackgroundColor2))
					mode = Text.BackingMode.Shadow;

				text().putBackingMode( id, Operation.Replace, mode);
			}
		}

		/**
		 * Child command of draw command
		 */
		public class DrawMode : TextCommand
		{
			public DrawMode( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				if( host().contains( Dicom.DrawMode))
				{
					// The stored mode string is parsed by Text.DrawMode.parse; with no DrawMode
					// attribute the slot becomes a no-op.
					string saved_mode = host().getStringAt( Dicom.DrawMode, 0);
					Text.DrawMode mode = Text.DrawMode.parse( saved_mode);
					text().putDrawMode( id, Operation.Replace, mode);
				}
				else
					noop();
			}
		}

		/**
		 * Child command of draw command
		 */
		public class BackgroundColor : TextCommand
		{
			public BackgroundColor( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				if (text() == null)
					return;

				// With neither background tag the slot is cleared. When both exist the shadow
				// color wins, matching BackingMode.
				if( !host().contains( Dicom.TextBackgroundColor) &&
					!host().contains( Dicom.TextBackgroundColor2))
				{
					text().putNoop( id, Operation.Replace); // remove background property
					return;
				}

				string c = "";
				if( host().contains( Dicom.TextBackgroundColor))
					c = color( Dicom.TextBackgroundColor);

				if( host().contains( Dicom.TextBackgroundColor2)) //shadow
					c = color( Dicom.TextBackgroundColor2);

				text().putBackground( id, Operation.Replace, c);
			}
		}

		/**
		 * Child command of draw command
		 */
		public class ForegroundColor : TextCommand
		{
			public ForegroundColor( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				if (text() == null)
					return;

				// Reads the text color through the inherited color helper on every draw.
				string c = color( Dicom.TextColor);
				text().putForeground( id, Operation.Replace, c);
			}
		}

		/**
		 * Child command of Position command
		 */
		public class AnchorPoint : TextCommand
		{
			public AnchorPoint( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

            public override void draw()
            {
                if (text() == null)
                    return;
            
                // Attached text keeps a no-op here. Otherwise the cursor goes to the first
                // bounding box corner when hasBoundingBox holds, or else to the anchor point, with
                // upper-left pixel alignment.
                if (owner.child.isAttached())
                {
                    noop(); // attached bounding box draw in sync with line
                    return;
                }

                Coordinate p;
                if (hasBoundingBox())
                    p = TextUtility.getBoundingBoxCorners(host())[0];
                else
                    p = TextUtility.anchorpoint(host());

                text().putCursor(id, Operation.Replace, p, Text.Position.PixelUpperLeft, Text.Position.PixelUpperLeft);

            }
		}

		/**
		 * Child command of draw command
		 */
		public class Font : TextCommand
		{
			public Font( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			/// <summary>
			/// Reads the scaling flag under 537350201, defaulting to Y with a bounding box and N
			/// without. For example, text at an anchor point with no flag gets N and a fixed font,
			/// while a box with no flag gets a font that scales with it. B selects a box sized to
			/// the string.
			/// </summary>
			public override void draw()
			{
				// auto scaling if no bounding box or anchor point
				string onsize = host().getStringAt( 537350201, 0,
						hasBoundingBox() ? boundingBoxAutoScale : anchorPointAutoScale);
                
				// proportional to the box size
				if( "Y".Equals( onsize.ToUpper()))
					text().putFont( id, Operation.Replace, font());

				// box is automatically sized to fit string
				else if( "B".Equals( onsize.ToUpper()))
					text().putBoxedFont( id, Operation.Replace, font());

				// Character size is fixed.
				else
					text().putFixedFont( id, Operation.Replace, font());
			}
		}

		/**
		 * Child command of draw command
		 */
		public class TextPosition : TextCommand
		{
			public TextPosition( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

            public override void draw()
            {
                // Same test as hasBoundingBox. Corners 0 and 2 are passed as opposite corners, and
                // a result with no corners leaves the slot a no-op.
                if (host().contains(Dicom.BoundingBoxPosition) && host().contains(Dicom.BoundingBoxAutoScale))
                {
                    Coordinate[] corners = TextUtility.getBoundingBoxCorners(host());
                    if (corners == null || corners.Length == 0)
                        text().putNoop(id, Operation.Replace);
                    else
                    {
                        string type = host().getStringAt(Dicom.BoundingBoxBias, 0, boundingBoxBias);
                        // AUTOMATIC, the default, lets TextUtility judge orientation from corners
                        // 0 and 2. Any other value is horizontal only when it is exactly
                        // HORIZONTAL, since this comparison, unlike the others, is case-sensitive.
                        bool horiz = "AUTOMATIC".Equals(type) ? TextUtility.isHorizontal(corners[0], corners[2]) : "HORIZONTAL".Equals(type);
                        text().putBoundingBoxPosition(id, Operation.Replace, corners[0], corners[2], horiz);
                    }
                }
                else if (owner.child.isAttached())
                    noop();	// attached cursor position must be left in sync with graphics...
                else
                {
                    // Unattached text without a box is placed at the anchor point, or gets a no-op
                    // when TextUtility finds none.
                    Coordinate p = TextUtility.anchorpoint(host());
                    if (p == null)
                        noop();
                    else
                        text().putCursor(id, Operation.Replace, p, Text.Position.PixelUpperLeft, Text.Position.PixelUpperLeft);
                }
            }
		}

		/**
		 * Child command of draw command
		 */
		public class TextCursorIncrement : TextCommand
		{
			public TextCursorIncrement( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag)
			{
				// Drawing in the constructor sets the increment as soon as the command is created,
				// before setContext runs.
				draw(); // get justification to work reliably
			}

			public override void draw()
			{
				// Defaults are no horizontal step and downward lines. The first value can give
				// LEFT or RIGHT and the second UP or DOWN, ignoring case; any other value keeps
				// the default.
				Text.XIncrement xinc = Text.XIncrement.None;
				Text.YIncrement yinc = Text.YIncrement.Down;

				if (host().contains( Dicom.TextCursorIncrement))
				{
					string[] cursorInc = (string[]) host().get( Dicom.TextCursorIncrement).toArray();

					if( cursorInc.Length > 0)
					{
						if( "LEFT".Equals( cursorInc[0].ToUpper()))
							xinc = Text.XIncrement.Left;

						else if( "RIGHT".Equals( cursorInc[0].ToUpper()))
							xinc = Text.XIncrement.Right;
					}

					if( cursorInc.Length > 1)
					{
						if( "UP".Equals( cursorInc[1].ToUpper()))
							yinc = Text.YIncrement.Up;

						else if( "DOWN".Equals( cursorInc[1].ToUpper()))
							yinc = Text.YIncrement.Down;
					}
				}

				text().putCursorInc( id, Operation.Replace, xinc, yinc);

				// After the increment, unattached text in a box also has its justification
				// rewritten in the BoundingBoxJustification command's slot, so the vertical
				// alignment follows the cursor direction.
				if( owner.child.isAttached())
					return;
				else if (hasBoundingBox())
				{
					// dimensions frame size
					Text.Horizontal hpos = Text.Horizontal.Left;
					Text.Vertical vpos = (yinc == lornevia.toolkit.imaging.Text.YIncrement.Up ? Text.Vertical.Upper : Text.Vertical.Lower);

					// Unlike BoundingBoxJustification.draw, an absent justification tag leaves
					// hpos as Left here, not Center. For example, no tag and increment {"LEFT",
					// "UP"} gives Left and Upper.
					if( host().contains( Dicom.BoundingBoxJustification))
					{
						string hAlign = (string) host().getAt( Dicom.BoundingBoxJustification, 0, "CENTER");
						if( "LEFT".Equals( hAlign.ToUpper()))
							hpos = Text.Horizontal.Left;
						else if( "CENTER".Equals( hAlign.ToUpper()))
							hpos = Text.Horizontal.Center;
						else if( "RIGHT".Equals( hAlign.ToUpper()))
							hpos = Text.Horizontal.Right;
					}

					// Writes into another command's slot, and only when the owner, its command
					// array and a non-negative justification id are available; otherwise only the
					// increment is set.
					if (owner != null && owner.cmds != null && owner.id( Dicom.BoundingBoxJustification) >= 0)
						text().putJustification( owner.id( Dicom.BoundingBoxJustification), Operation.Replace, hpos, vpos);
				}
			}
		}

		/**
		 * Child command of draw command
		 */
		public class TextPrimitive : TextCommand
		{
			public TextPrimitive( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				// Visibility defaults to true. Hidden text or a missing text object leaves a no-op
				// instead of the string.
				bool visible = visibility( Dicom.TextPrimitiveVisibility, true);

				if( text() == null || !visible)
					noop();
				else	// put text in text engine
				{
					// A missing TextPrimitive value draws an empty string.
					string txt = host().getStringAt( Dicom.TextPrimitive, 0, "");
					text().putString( id, Operation.Replace, txt);
				}
			}
		}

		/**
		 * attachment (terminating text attachment) 
		 * Child command of draw command
		 */
		public class AttachmentEnd : TextCommand
		{
			public AttachmentEnd( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				// Marks the end of the attachment entries; it sits last in the init array.
				text().putAttachment( id, Operation.Replace, null, 0, Text.Attachment.End, 0);
			}
		}

		

		/**
		 * Child command of draw command
		 */
		public class FillStyle : GeomCommand
		{
			public FillStyle( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				// Text geometry is always drawn as outlines, whatever the host holds.
				geom().putFillStyle( id, Operation.Replace, Geometry.FillStyle.Outline);
			}
		}

		/**
		 * Child command of draw command
		 */
		public class LineWidth : GeomCommand
		{
			public LineWidth( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				// The inherited thickness, 0.0 when absent, is converted to whole units.
				geom().putLineThickness( id, Operation.Replace,
						com.ms.vjsharp.util.Utilities.doubleToInt( thickness( 0.0)));
			}
		}

		/**
		 * Child command of draw command
		 */
		public class LineStyle : GeomCommand
		{
			public LineStyle( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				Geometry.LineStyle value = Geometry.LineStyle.Solid;
				string style = (string) host().getAt( Dicom.LineStyle, 0, "SOLID");
				double width = thickness( 0.0);

				sbyte[] pattern = new sbyte[ 0];
				// Dash lengths scale with the line: width 2 gives dot_length 10, so DASHED is {10,
				// 10}, DASHEDDOTTED {10, 10, 2, 10} and DOTTED {2, 10}. SOLID and unknown styles
				// keep an empty pattern. In an unchecked context the sbyte casts keep only the low
				// eight bits.
				int dot_length = com.ms.vjsharp.util.Utilities.doubleToInt( 5 * width);

				if( "DASHED".Equals( style.ToUpper()))
				{
					value = Geometry.LineStyle.OnOffDash;
					pattern = new sbyte[ 2];
					pattern[0] = (sbyte) dot_length;
					pattern[1] = (sbyte) dot_length;
				}

				else if( "DASHEDDOTTED".Equals( style.ToUpper()))
				{
					value = Geometry.LineStyle.OnOffDash;
					pattern = new sbyte[ 4];
					pattern[0] = (sbyte) dot_length;
					pattern[1] = (sbyte) dot_length;
					pattern[2] = (sbyte) com.ms.vjsharp.util.Utilities.doubleToInt( width);
					pattern[3] = (sbyte) dot_length;
				}

				else if( "DOTTED".Equals( style.ToUpper()))
				{
					value = Geometry.LineStyle.OnOffDash;
					pattern = new sbyte[ 2];
					pattern[0] = (sbyte) com.ms.vjsharp.util.Utilities.doubleToInt( width);
					pattern[1] = (sbyte) dot_length;
				}

				geom().putLineStyle( id, Operation.Replace, value, pattern);
			}
		}

		/**
		 * Child command of draw command
		 */
		public class LineColor : GeomCommand
		{
			public LineColor( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				// The box, the anchor line and the marker share the text's color.
				geom().putForeground( id, Operation.Replace, color( Dicom.TextColor));
			}
		}

		/**
		 * Child command of draw command (anchor point connection line with text)
		 */
		public class GraphicAnchorLine : GeomCommand
		{
			public GraphicAnchorLine( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				// No line is drawn when the text is attached, when anchor points are hidden (the
				// default), or when the host has no anchor point.
				if( geom() == null)
					return;
				else if( owner.child.isAttached() ||
						!visibility( Dicom.AnchorPointsVisibility, false) ||
						!host().contains( Dicom.AnchorPoint))
				{
                    noop();
					return;
				}

				Coordinate[] p = new Coordinate[] {TextUtility.anchorpoint(host())};

				if( p.Length == 0)
					return;

				Coordinate[] bbox = null;
				if( host().contains( Dicom.BoundingBoxPosition) &&
					host().contains( Dicom.BoundingBoxAutoScale))
					bbox = TextUtility.getBoundingBoxCorners( host());

				// A line is drawn only with a bounding box of at least four corners. Without one
				// the method returns, and the slot keeps whatever it held.
				if( bbox == null || bbox.Length < 4)
					return;

				// Links the text, through its handle and the TextPrimitive command's slot id, to
				// the anchor point using the NearestEdgeMidpointHoriz location rule.
				geom().putAnchorLine( id, Operation.Replace, owner.parent.text().handle,
						((TextAspect) this.owner.child).tcmds( owner.parent).id( Dicom.TextPrimitive), p[ 0],
						3, Geometry.AnchorLocation.NearestEdgeMidpointHoriz);
			}

			public override void visibility()
			{
				// Attached text keeps a no-op. Otherwise the slot's visibility follows
				// AnchorPointsVisibility, which is false when absent.
				if( geom() == null)
					return;
				else if( owner.child.isAttached())
					geom().putNoop( id, Operation.Replace);
				else
					geom().setVisible( id, visibility( Dicom.AnchorPointsVisibility, false));
			}
		}

		/**
		 * Child command of draw command
		 * (anchor point marker)
		 */
		public class GraphicAnchorPoint : GeomCommand
		{
			public GraphicAnchorPoint( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				if( geom() == null)
					return;

				bool visible = visibility( Dicom.AnchorPointsVisibility, false);

				// Same no-op conditions as the anchor line. The marker uses the text color and a
				// thickness that defaults to 1.0.
				if( owner.child.isAttached() || !visible || !host().contains( Dicom.AnchorPoint))
				{
					noop();
					return;
				}

				Coordinate[] p = new Coordinate[] {TextUtility.anchorpoint(host())};

				if( p.Length == 0)
					return;

				geom().putMarker( id, Operation.Replace, p, color( Dicom.TextColor),
								  com.ms.vjsharp.util.Utilities.doubleToInt( thickness( 1.0)));
			}

			public override void visibility()
			{
				if( geom() == null)
					return;
				else if( owner.child.isAttached())
					geom().putNoop( id, Operation.Replace);
				else
				{
					bool visible = visibility( Dicom.AnchorPointsVisibility, false);
					geom().setVisible( id, visible);
				}
			}
		}

		/**
		 * Child command of draw command (bounding box)
		 */
		public class GraphicBoundingBox : GeomCommand
		{
			public GraphicBoundingBox( TextAspect a, CommandSet owner, int tag)
				: base( a, owner, tag) {}

			public override void draw()
			{
				if( geom() == null)
					return;

				// The outline is drawn only for unattached text with a full bounding box and
				// BoundingBoxVisibility set, which defaults to false.
				bool exist =  host().contains( Dicom.BoundingBoxPosition) &&
							host().contains( Dicom.BoundingBoxAutoScale);
				bool visible = visibility( Dicom.BoundingBoxVisibility, false);

				if( owner.child.isAttached() || !visible || !exist)
				{
					noop();
					return;
				}

				Coordinate[] p = TextUtility.getBoundingBoxCorners( host());

				if( p == null || p.Length == 0)
					return;

				// Closes the outline: if the last corner is not close to the first, a copy of the
				// first is appended, so four open corners become five points.
				if( !Coordinate.close( p[0], p[p.Length-1]))
				{
					Coordinate[] newP = new Coordinate[ p.Length+1];
					Array.Copy( p, 0, newP, 0, p.Length);
					newP[ newP.Length-1] = new Coordinate( newP[0].handle, newP[0].x, newP[0].y, newP[0].z);
					p = newP;
				}

				geom().putPolygon( id, Operation.Replace, p);
			}

			public override void visibility()
			{
				// Attached text gets a no-op. Otherwise only the visibility of the existing
				// outline changes.
				if( geom() == null)
					return;
				else if( owner.child.isAttached())
					noop();
				else
				{
					bool visible = visibility( Dicom.BoundingBoxVisibility, false);
					geom().setVisible( id, visible);
				}
			}
		}
	}
}
