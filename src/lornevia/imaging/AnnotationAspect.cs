/*
 * Provides the abstract base for aspects that draw annotations for GraphicAnnotation parents on a
 * host DataSet. The constructor registers a listener on the host that passes the tag of each
 * attribute change to updateAttribute. Adding or removing a parent runs setContext or clean
 * between the host's beginUpdate and endUpdate. load and setLoaded keep a per-instance marker key
 * in the proxy's association map, so a later load shows existing drawing instead of rebuilding it.
 * Nested CommandSet and Command classes hold per-tag drawing steps that read their visibility,
 * thickness and colour from host attributes, graphic-layer settings and a static preference cache.
 */
using System;
using Debug = System.Diagnostics.Debug;
using lornevia.imaging;
using java.awt;
using java.awt.geom;
using java.lang;
using java.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.util;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using lornevia.data.model;
using lornevia.core;

namespace lornevia.imaging
{
	/// <summary>
	/// Subclasses supply the proxy and the drawing steps, while this base keeps the flags, the
	/// attribute listener and the loaded-marker logic.
	/// </summary>
	public abstract class AnnotationAspect : ImagingAspect
	{
		////////////////
		#region Public
		////////////////

		[JavaFlags(4)]
		public bool m_visible;

		/// <summary>
		/// Only parentAdded checks this flag: when it is false, setContext is skipped, but
		/// parentRemoved still cleans.
		/// </summary>
		[JavaFlags(4)]
		public bool m_enabled;

		/// <summary>
		/// The constructor sets this to false, and in this class only setAttached changes it.
		/// </summary>
		[JavaFlags(4)]
		public bool m_attached;


		#endregion

		////////////////
		#region Public Abstract Methods
		////////////////

		[JavaFlags(1028)]
		public abstract lornevia.toolkit.Proxy proxy(ImagingAspect parent);

		/// <summary>
		/// Called from parentRemoved between the host's beginUpdate and endUpdate.
		/// </summary>
		[JavaFlags(1028)]
		public abstract void clean(ImagingAspect parent);

		[JavaFlags(1028)]
		public abstract void hide(ImagingAspect parent);

		[JavaFlags(1028)]
		public abstract void show(ImagingAspect parent);

		/// <summary>
		/// Called from parentAdded, and from load when the proxy holds no loaded marker.
		/// </summary>
		[JavaFlags(1028)]
		public abstract void setContext(ImagingAspect parent);

		/// <summary>
		/// Called by AttributeListener once for each attribute change in a non-recurrent event,
		/// with the event's source DataSet and that change's tag.
		/// </summary>
		[JavaFlags(1028)]
		public abstract void updateAttribute(DataSet source, int tag);

		[JavaFlags(1024)]
		public abstract bool contains(ImagingAspect parent, int id);

		#endregion

		////////////////
		#region Public Virtual Methods
		////////////////

		[JavaFlags(4)]
		public virtual string me()
		{
			// The constructor sets identity once from ToString, so this keeps returning that value
			// even if ToString output changes later.
			return this.identity;
		}

		[JavaFlags(4)]
		public virtual string loaded()
		{
			// The constructor builds this as identity plus ".loaded"; it is the key setLoaded
			// writes into the proxy's association map.
			return this.loadedKey;
		}

		#endregion

		////////////////
		#region Constructors
		////////////////

		public AnnotationAspect(DataSet host, ContextAspectFactory factory) : base(host, factory)
		{
			this.m_visible = true;
			this.m_enabled = true;
			this.m_attached = false;
			// The listener holds this aspect and forwards host attribute changes to
			// updateAttribute.
			this.attributeListener = new AnnotationAspect.AttributeListener(this);
			this.host().addListener(this.attributeListener);
			this.identity = this.ToString();
			this.loadedKey = this.identity + ".loaded";
		}

		#endregion

		////////////////
		#region Public Methods
		////////////////

		public virtual void setAttached(bool attached)
		{
			this.m_attached = attached;
		}

		public virtual bool isAttached()
		{
			return this.m_attached;
		}

		public override DataSet host()
		{
			return base.host();
		}

		[JavaFlags(4)]
		public virtual Text text(ImagingAspect parent)
		{
			// A null parent casts to null and then throws on text(); a parent of another type
			// fails the cast.
			return ((GraphicAnnotation)(object)parent).text();
		}

		[JavaFlags(4)]
		public virtual Geometry geom(ImagingAspect parent)
		{
			return ((GraphicAnnotation)(object)parent).geom();
		}

		public override void parentAdded(ImagingAspect parent)
		{
			// Null parents, parents that are not GraphicAnnotation, and a disabled aspect all
			// leave the parent untouched.
			if (parent == null || !(parent is GraphicAnnotation) || !this.m_enabled)
			{
				return;
			}
			// Bracketing setContext with beginUpdate and endUpdate groups the host changes it
			// makes into one update.
			this.host().beginUpdate();
			this.setContext(parent);
			this.host().endUpdate();
		}

		public override void parentRemoved(ImagingAspect parent)
		{
			// Unlike parentAdded, this does not check m_enabled, so a disabled aspect still cleans
			// up.
			if (parent == null || !(parent is GraphicAnnotation))
			{
				return;
			}
			this.host().beginUpdate();
			this.clean(parent);
			this.host().endUpdate();
		}

		public virtual void load(ImagingAspect parent)
		{
			// proxy is called again for each later use, so a subclass proxy must return the same
			// object on each call for the marker checks to agree.
			if (parent == null || this.proxy(parent) == null)
			{
				return;
			}
			// When the marker is present, the drawing already exists and is only shown; otherwise
			// setContext builds it.
			if (this.proxy(parent).getAssociation().containsKey(this.loaded()))
			{
				this.show(parent);
			}
			else
			{
				this.setContext(parent);
			}
		}
		
		[JavaFlags(4)]
		public virtual void setLoaded(ImagingAspect parent, bool loaded)
		{
			if (parent == null || this.proxy(parent) == null)
			{
				return;
			}
			if (loaded)
			{
				// Only the key's presence matters; the stored value is just the key string again.
				this.proxy(parent).getAssociation().put(this.loaded(), (Object)this.loaded());
			}
			else
			{
				if (this.proxy(parent).getAssociation().containsKey(this.loaded()))
				{
					this.proxy(parent).getAssociation().remove(this.loaded());
				}
			}
		}

		[JavaFlags(4)]
		public virtual string color(ImagingAspect parent, string key, string dflt)
		{
			// Layer setting 7340135 is tried first and 7340134 second, with zero meaning unset; if
			// both are zero the preference for key is used, with dflt as its fallback.
			long a = ((GraphicAnnotation)(object)parent).getGraphicLayerSetting(7340135);
			if (a == 0)
			{
				a = ((GraphicAnnotation)(object)parent).getGraphicLayerSetting(7340134);
			}
			string b;
			if (a == 0)
			{
				b = AnnotationAspect.getStringPreference(key, dflt);
			}
			else
			{
				b = ImagingUtility.dicomRGB(a);
			}
			return b;
		}

		[JavaFlags(12)]
		public static string getStringPreference(string key, string dflt)
		{
			string a;
			string b;
			string c;
			if (AnnotationAspect.preferences.containsKey(key))
			{
				a = (string)AnnotationAspect.preferences.get(key);
				// A cached null means an earlier lookup found nothing, so the caller's default is
				// returned without reading Preference again.
				b = (a == null) ? dflt : a;
			}
			else
			{
				c = lornevia.util.Preference.getString(Class.FromType(typeof(AnnotationAspect)), key, "");
				if (StringImpl.length(c) > 0)
				{
					if (StringImpl.equalsIgnoreCase(c, "TRUE"))
					{
						c = "Y";
					}
					else if (StringImpl.equalsIgnoreCase(c, "FALSE"))
					{
						c = "N";
					}
					AnnotationAspect.preferences.put((Object)key, (Object)c);
					b = c;
				}
				else
				{
					AnnotationAspect.preferences.put((Object)key, null);
					b = dflt;
				}
			}
			return b;
		}

		public static void clearPreferences()
		{
			// Emptying the cache makes the next getStringPreference call for each key read
			// Preference again.
			AnnotationAspect.preferences.clear();
		}

		[JavaFlags(4)]
		public virtual void update(ImagingAspect parent, Point wtl, Point wbr, Point2D ptl, Point2D pbr)
		{
		}

		[JavaFlags(4)]
		public virtual bool validParent(ImagingAspect parent)
		{
			// A null parent or one that is not a GraphicAnnotation reaches the logging branch.
			GraphicAnnotation a = parent as GraphicAnnotation;
			// The as cast yields null both for a null parent and for a parent of another type.
			if (a == null)
			{
				Logger.getLogger("lornevia.imaging").info("Invalid parent " + parent + " for " + this.me());
				return false;
			}
			// A GraphicAnnotation parent is valid only when both its text and its geometry are
			// non-null.
			return a.text() != null && a.geom() != null;
		}
		#endregion

		////////////////
		#region Pseudo Inner Classes
		////////////////

		[JavaFlags(1068)]
		public abstract class CommandSet
		{

			[JavaFlags(20)] public readonly GraphicAnnotation parent;
			[JavaFlags(20)] public readonly AnnotationAspect child;
			/// <summary>
			/// Set once from init and searched linearly by tag in indexOf and by id in contains.
			/// </summary>
			[JavaFlags(20)] public readonly AnnotationAspect.Command[] cmds;
			
			#region public abstract methods	
			[JavaFlags(1028)]
			public abstract AnnotationAspect.Command[] init();
			[JavaFlags(1028)]
			public abstract void dispose();
			public abstract void flush();
			#endregion
				
			/// <summary>
			/// init is a virtual call made during construction, so it runs before the body of a
			/// subclass constructor and cannot depend on fields assigned there.
			/// </summary>
			[JavaFlags(0)]
			public CommandSet(GraphicAnnotation parent, AnnotationAspect child)
			{
				this.parent = parent;
				this.child = child;
				this.cmds = this.init();
			}
			
			[JavaFlags(4)]
			public virtual DataSet host()
			{
				return this.child.host();
			}

			[JavaFlags(4)]
			public virtual int indexOf(int tag)
			{
				// The first command with a matching tag wins, so a duplicate tag is never reached;
				// an unknown tag throws IllegalArgumentException naming the class and the tag.
				for (int i = 0; i < this.cmds.Length; i++)
				{
					if (this.cmds[i].tag == tag)
					{
						return i;
					}
				}
				throw new IllegalArgumentException("Exception in " + ObjectImpl.getClass(this).getName() + ": unregistered tag <" + tag + ">");
			}

			/// <summary>
			/// Draws one command and then flushes, while draw() with no argument draws every
			/// command before a single flush.
			/// </summary>
			public virtual void draw(int tag)
			{
				this.cmds[this.indexOf(tag)].draw();
				this.flush();
			}

			public virtual void draw()
			{
				for (int i = 0; i < this.cmds.Length; i++)
				{
					this.cmds[i].draw();
				}
				this.flush();
			}

			public virtual int id(int tag)
			{
				return this.cmds[this.indexOf(tag)].id;
			}

			/// <summary>
			/// Unlike draw, noop does not flush afterwards.
			/// </summary>
			public virtual void noop(int tag)
			{
				this.cmds[this.indexOf(tag)].noop();
			}

			/// <summary>
			/// Only forwards to each command; no flush follows.
			/// </summary>
			public virtual void visibility()
			{
				for (int i = 0; i < this.cmds.Length; i++)
				{
					this.cmds[i].visibility();
				}
			}

			public virtual void visibility(int tag)
			{
				this.cmds[this.indexOf(tag)].visibility();
			}

			/// <summary>
			/// Matches on id, not on tag, and returns false for an empty command array.
			/// </summary>
			public virtual bool contains(int id)
			{
				for (int i = 0; i < this.cmds.Length; i++)
				{
					if (this.cmds[i].id == id)
					{
						return true;
					}
				}
				return false;
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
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

		[JavaFlags(1068)]
		public abstract class Command
		{
			/// <summary>
			/// The key indexOf uses to find this command within its set.
			/// </summary>
			[JavaFlags(20)]
			public readonly int tag;

			/// <summary>
			/// Returned by CommandSet.id and matched by CommandSet.contains.
			/// </summary>
			[JavaFlags(20)]
			public readonly int id;

			[JavaFlags(20)]
			public readonly CommandSet owner;

			/// <summary>
			/// Fallback colours used by color(int) when neither a layer setting nor a preference
			/// gives a value.
			/// </summary>
			private const string WHITE = "#ffffffffffff";

			private const string BLACK = "#000000000000";

			public abstract void dispose();

			[JavaFlags(1028)]
			public abstract void noop();

			[JavaFlags(1028)]
			public abstract void draw();

			[JavaFlags(0)]
			public Command(CommandSet owner, int tag, int id)
			{
				this.tag = tag;
				this.id = id;
				this.owner = owner;
			}

			[JavaFlags(4)]
			public virtual DataSet host()
			{
				return this.owner.child.host();
			}

			public virtual void visibility()
			{
			}

			[JavaFlags(4)]
			public virtual bool visibility(int tag, bool dflt)
			{
				// Each known tag maps to a preference key, and any other tag leaves the key empty.
				// The preference, with dflt as "Y" or "N", is turned into a bool by
				// StringAttribute.isTrue, and that bool is used as the default when the host's own
				// boolean at the tag is read. A host value therefore takes precedence over the
				// preference.
				string a = "";
				switch (tag)
				{
					case 7340053:
						a = "text.anchorpointvisibility";
						break;
					case 537350199:
						a = "text.boundingboxvisibility";
						break;
					case 537350192:
						a = "text.visibility";
						break;
					case 537350160:
						a = "graphic.visibility";
						break;
					case 537350164:
						a = "graphicmarker.visibility";
						break;
				}
				bool b = StringAttribute.isTrue(AnnotationAspect.getStringPreference(a, (!dflt) ? "N" : "Y"));
				return this.host().getBooleanAt(tag, 0, b);
			}

			[JavaFlags(4)]
			public virtual double thickness(double dflt)
			{
				// Reads entry 0 of a fixed host attribute, falling back to dflt.
				return this.host().getDoubleAt(536940615, 0, dflt);
			}

			[JavaFlags(4)]
			public virtual string color(int tag)
			{
				// Two tags share the graphic.foreground preference. A host attribute at the tag
				// replaces any value from the layer settings or preferences, and a tag that
				// matches no case and is absent from the host yields an empty string.
				string a = "";
				switch (tag)
				{
					case 536940605:
						a = this.color("graphic.foreground", WHITE);
						break;
					case 536940629:
						a = this.color("graphic.foreground", WHITE);
						break;
					case 536940707:
						a = this.color("text.foreground", WHITE);
						break;
					case 536940708:
						a = this.color("text.background", BLACK);
						break;
					case 536940709:
						a = this.color("text.shadow", BLACK);
						break;
				}
				if (this.host().contains(tag))
				{
					a = ImagingUtility.getString(this.owner.parent.getResourceProvider(), this.host(), tag);
				}
				return a;
			}

			[JavaFlags(4)]
			public virtual string color(string key, string dflt)
			{
				// Uses the same lookup as AnnotationAspect.color, but the GraphicAnnotation comes
				// from the owning CommandSet.
				long a = this.owner.parent.getGraphicLayerSetting(7340135);
				if (a == 0)
				{
					a = this.owner.parent.getGraphicLayerSetting(7340134);
				}
				string b;
				if (a == 0)
				{
					b = AnnotationAspect.getStringPreference(key, dflt);
				}
				else
				{
					b = ImagingUtility.dicomRGB(a);
				}
				return b;
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual Object MemberwiseClone()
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

		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[JavaFlags(32)]
		[InnerAttribute]
		public class AttributeListener : StateChangeListener
		{

			[JavaFlags(32770)]
			private AnnotationAspect outer;
			
			public virtual void occurred(Object sender, StateChangeEvent e)
			{
				// Recurrent events are ignored, so updateAttribute sees each change only once.
				if (e.isRecurrent())
				{
					return;
				}
				// Changes that are not AttributeStateChange are skipped, and nothing is forwarded
				// when the event has no source.
				DataSet a = (DataSet)e.getSource();
				if (a != null)
				{
					for (int i = 0; i < e.size(); i++)
					{
						if (e.get(i) is AttributeStateChange)
						{
							this.outer.updateAttribute(a, ((ContentStateChange) (AttributeStateChange) e.get(i)).tag());
						}
					}
				}
			}
			
			public AttributeListener(AnnotationAspect outer)
			{
				this.outer = outer;
				if (outer == null)
				{
					ObjectImpl.getClass(outer);
				}
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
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
		[JavaInterface]
  
    	[JavaFlags(1548)]
		public interface AnnotationEnabled
		{
			void enabled();
		
			void disabled();
		}
		#endregion

		//////////////////
		#region Private
		//////////////////

		private readonly string identity;

		private readonly string loadedKey;

		/// <summary>
		/// Kept so the registered listener can be reached after construction.
		/// </summary>
		private StateChangeListener attributeListener;

		[JavaFlags(24)]
		public static readonly float[] emptyFloatArray = new float[0];

		[JavaFlags(24)]
		public static readonly Coordinate[] emptyCoordinates = new Coordinate[0];

		/// <summary>
		/// Static and shared by every instance of every subclass; values are normalised strings or
		/// null for keys that were looked up but not found.
		/// </summary>
		private static Map preferences = new HashMap();

		#endregion
	}
}
