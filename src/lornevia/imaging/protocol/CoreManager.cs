/*
 * Maps named components of a composite onto rectangles computed by a LayoutEngine, and leaves the
 * toolkit work to subclasses through its abstract members. setModel attaches the listeners,
 * creates the surface if the model defines one, builds the layout from the model's layout text,
 * records members, and hands the descriptor's composite instance to setComposite. regenerate lays
 * out the site's bounds: CellResizer fills cellmap with one rectangle per cell, and reposition
 * then moves each component named in contentToCellMap to its cell's rectangle. CompositeSink keeps
 * watching the descriptor, so a later composite instance also reaches setComposite.
 */
using System;
using System.ComponentModel;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using java.util;
using lornevia.data.model;
using lornevia.util;
using lornevia.toolkit;
using Composite = lornevia.imaging.protocol.PresentationEngine.Model.Composite;
using lornevia.imaging;
using lornevia.core;
using Rectangle = java.awt.Rectangle;
using Point = java.awt.Point;
namespace lornevia.imaging.protocol
{
	
	[JavaInterfaces("1;lornevia/imaging/protocol/WindowManager;")]
	public abstract partial class CoreManager : WindowManager
	{
		[JavaFlags(24)]
		public static readonly Logger logger;
		private LayoutEngine layoutEngine;
		
		[JavaFlags(20)]
		public readonly TreeMap cellmap;
		
		[JavaFlags(20)]
		public readonly Binder binder;
		
		[JavaFlags(20)]
		public readonly TreeSet members;
		
		[JavaFlags(4)]
		public Object site;
		
		[JavaFlags(4)]
		public DataSet model;
		
		[JavaFlags(20)]
		public readonly Context context;
		
		[JavaFlags(20)]
		public readonly DataSet descriptor;
		
		[JavaFlags(4)]
		public bool listeningToDescriptor;
		
		/// <summary>
		/// Maps each component name to a cell name, which findComponentRectangle then uses as the
		/// key into cellmap.
		/// </summary>
		[JavaFlags(4)]
		public HashMap contentToCellMap;
		private StateChangeListener compositeSink;
		private LayoutEngine.Resizer sorter;
		private StateChangeListener modelChangeListener;
		/// <summary>
		/// Monitor bounds are taken from getSurfaces on the first setLocationSize and reused after
		/// that.
		/// </summary>
		private Rectangle[] monitors;
		
		[JavaFlags(4)]
		public virtual Rectangle findComponentRectangle(String componentName)
		{
			// The lookup has two steps: component name to cell, then cell to rectangle. A name
			// with no cell gets an empty 0,0,0,0 rectangle, so callers still have something to
			// move to.
			Object obj = this.contentToCellMap.get(componentName);
			Rectangle rectangle;
			if (obj != null)
			{
				obj = ((Object)this.cellmap.get(obj));
				rectangle = (Rectangle)obj;
			}
			else
			{
				rectangle = new Rectangle(0, 0, 0, 0);
			}
			return rectangle;
		}
		
		public virtual void addChild(String name, Object child)
		{
			// With no site there is nowhere to place the child, so the call is ignored. Otherwise
			// only names mapped to a cell are moved.
			if (this.site == null)
			{
			}
			else
			{
				Rectangle rect = findComponentRectangle(name);
				if (contentToCellMap.containsKey(name))
				{
					move(child, rect != null?rect:new Rectangle(0, 0, 0, 0));
				}
			}
		}
		
		public virtual void removeChild(String name)
		{
			if (contentToCellMap.containsKey(name))
			{
				// setComponent with no arguments supplies the control for this name. That control
				// is collapsed to zero size before it is removed from its parent.
				Object obj = setComponent(name, null);
				if (obj != null)
				{
					move(obj, new Rectangle(0, 0, 0, 0));
					removeControl(obj);
				}
				
			}
		}
		
		private void reposition()
		{
			if (site != null)
			{
				// Each mapped name gets its control from setComponent and is moved to its cell's
				// rectangle. A null control is skipped.
				Iterator iterator = contentToCellMap.keySet().iterator();
				while (iterator.hasNext())
				{
					String name = (String)iterator.next();
					Object child = setComponent(name, null);
					Rectangle rect = findComponentRectangle(name);
					if (child != null)
					{
						move(child, rect != null?rect:new Rectangle(0, 0, 0, 0));
					}
				}
			}
		}
		
		[JavaFlags(4)]
		public virtual void regenerate()
		{
			CoreManager t = this;
			if (layoutEngine != null)
			{
				Rectangle rect;
				if (site == null)
				{
					// With no site, the layout is computed for a fixed 100 by 100 area.
					rect = new Rectangle(0, 0, 100, 100);
				}
				else
				{
					rect = getPosition(site);
				}
				// Children are placed relative to the site, so the origin is zeroed to keep the
				// site's own position from offsetting every cell.
				rect.x = (rect.y = 0);
				// Clearing first means cells missing from the new layout leave no old rectangle
				// behind. generate then refills the map through sorter.resize, once per cell.
				cellmap.clear();
				layoutEngine.generate(sorter, rect);
				t.reposition();
			}
		}
		
		private void setLayout(String layout)
		{
			CoreManager t = this;
			// A new engine replaces any earlier layout. reconcileContent runs before regenerate,
			// which lays out and repositions.
			layoutEngine = new LayoutEngine();
			layoutEngine.setOutline(layout);
			t.reconcileContent();
			regenerate();
		}
		
		private void addMember(String member)
		{
			members.add(member);
		}
		
		public virtual Object getParent(String name)
		{
			// A name is a child of the site if it is a member or is mapped to a cell; otherwise
			// the result is null.
			return !members.contains(name) && !contentToCellMap.containsKey(name) ? null : site;
		}
		
		public virtual DataSet getModel()
		{
			return model;
		}
		
		public virtual void setModel(DataSet model)
		{
			CoreManager t = this;
			// The change listener moves from the old model to the new one, so only the current
			// model notifies it.
			if (this.model != null)
			{
				this.model.removeListener(modelChangeListener);
			}
			this.model = model;
			this.model.addListener(modelChangeListener);
			if (model.contains(Composite.surface))
			{
				// Only the first surface value is used, and the surface is created before the
				// layout is set.
				createSurface((DataSet) model.get(Composite.surface).getAt(0));
			}
			
			// The layout outline is the first value of the model's layout attribute.
			String layout = (String)model.getAt(Composite.layout, 0);
			t.setLayout(layout);
			if (model.contains(Composite.member))
			{
				DataAttribute dataAttribute = model.get(Composite.member);
				for (int i = 0; i < dataAttribute.size(); i++)
				{
					t.addMember((String) dataAttribute.getAt(i));
				}
				
			}
			
			// On the first call compositeSink is not yet registered. A composite instance already
			// stored on the descriptor is therefore read here directly, including one that a
			// subclass's createSurface has just stored.
			Object obj = descriptor.aspects(context).get(PresentationEngine.Model.Context.compositeInstance);
			if (obj != null)
			{
				setComposite(obj, null);
			}
			if (!listeningToDescriptor)
			{
				descriptor.addListener(compositeSink);
				listeningToDescriptor = true;
			}
			
		}
		
		private Rectangle getSurfaceSize(DataSet surface, Rectangle surfaceSize)
		{
			int width = 0;
			int height = 0;
			// With fsize and a monitor, the size is a fraction of the monitor. For example,
			// factors 0.5 and 0.75 on a 1920 by 1080 monitor give 960 by 810. Otherwise the
			// absolute size values are used.
			if (surfaceSize != null && surface.contains(Composite.Surface.fsize))
			{
				double widthFactor = surface.getDoubleAt(Composite.Surface.fsize, 0);
				double heightFactor = surface.getDoubleAt(Composite.Surface.fsize, 1);
				width = (int)java.lang.Math.round(widthFactor * surfaceSize.width);
				height = (int)java.lang.Math.round(heightFactor * surfaceSize.height);
			}
			else
			{
				width = surface.getIntAt(Composite.Surface.size, 0);
				height = surface.getIntAt(Composite.Surface.size, 1);
			}
			// This rectangle sits at 0,0; setLocationSize reads only its width and height.
			return new Rectangle(width, height);
		}
		
		private Point getSurfaceLocation(DataSet surface, Rectangle surfaceSize)
		{
			int x = 0;
			int y = 0;
			// A fractional location is offset by the monitor's origin. For example, factor 0.25 on
			// a monitor at x 1920 that is 1280 wide gives 0.25*1280+1920 = 2240.
			if (surfaceSize != null && surface.contains(Composite.Surface.flocation))
			{
				double xFactor = surface.getDoubleAt(Composite.Surface.flocation, 0);
				double yFactor = surface.getDoubleAt(Composite.Surface.flocation, 1);
				x = (int)java.lang.Math.round(xFactor * surfaceSize.width + surfaceSize.x);
				y = (int)java.lang.Math.round(yFactor * surfaceSize.height + surfaceSize.y);
			}
			else
			{
				// Absolute location values are used as given, with no monitor offset.
				x = surface.getIntAt(Composite.Surface.location, 0);
				y = surface.getIntAt(Composite.Surface.location, 1);
			}
			return new Point(x, y);
		}
		
		[JavaFlags(4)]
		public virtual void setLocationSize(DataSet surface, Object control)
		{
			// unit is the index into monitors, and it defaults to 0.
			int unit = 0;
			if (surface.contains(Composite.Surface.unit))
			{
				String unitText = (String)surface.get(Composite.Surface.unit).getAt(0);
				// parseInt throws on text that is not an integer.
				unit = java.lang.Integer.parseInt(unitText);
				if (unit < 0)
				{
					logger.warn((Object)"Monitor ID in surface definition is less than 0. Will be reset to 0.");
					unit = 0;
				}
			}
			if (monitors == null)
			{
				monitors = getSurfaces();
			}
			// An index past the last known monitor also falls back to 0.
			if (unit < 0 || unit >= monitors.Length)
			{
				logger.warn((Object)"Monitor ID not valid (either less than 0 or greater the number of available monitors). Reset to primary.");
				unit = 0;
			}
			Point location = getSurfaceLocation(surface, monitors[unit]);
			Rectangle size = getSurfaceSize(surface, monitors[unit]);
			Rectangle rect = new Rectangle(location.x, location.y, size.width, size.height);
			move(control, rect);
		}
		
		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual Object MemberwiseClone()
		{
			ObjectImpl.clone((Object)this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override String ToString()
		{
			return ObjectImpl.jloToString((Object)this);
		}
		
		static CoreManager()
		{
			logger = Logger.getLogger("protocol");
		}
		
		public CoreManager(Context context, DataSet descriptor, Binder binder)
		{
			layoutEngine = null;
			cellmap = new TreeMap();
			members = new TreeSet();
			model = null;
			listeningToDescriptor = false;
			contentToCellMap = new HashMap(10);
			// Each listener keeps a reference to this manager; setModel attaches them later.
			compositeSink = new CoreManager.CompositeSink(this);
			sorter = new CoreManager.CellResizer(this);
			modelChangeListener = new CoreManager.ModelChangeListener(this);
			monitors = null;
			this.context = context;
			this.descriptor = descriptor;
			this.binder = binder;
		}
		
        /// <summary>
        /// These hooks are toolkit-specific: subclasses define how a surface is created, where a
        /// control sits, the monitor list, and how controls are moved, removed, bound and hosted.
        /// </summary>
        public abstract void createSurface(DataSet surface);

        public abstract Rectangle getPosition(object site);

        public abstract Rectangle[] getSurfaces();

        public abstract void move(object child, Rectangle position);

        public abstract void removeControl(object child);

        public abstract object setComponent(string name, object[] args);

        public abstract void setComposite(object c, object[] args);

        [InnerAttribute, JavaFlags(0x20), JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class CompositeSink : StateChangeListener
        {
            [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
            private CoreManager owner;

            /// <summary>
            /// Only compositeInstance aspect changes that were added or modified are handled, and
            /// removals are ignored. The value is reread from the source data set in the owner's
            /// context and passed to setComposite.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent @event)
            {
                DataSet dataSet = (DataSet)source;
                for (int i = 0; i < @event.size(); i++)
                {
                    StateChange sc = @event.get(i);
                    if (sc is AspectStateChange)
                    {
                        AspectStateChange aspectStateChange = (AspectStateChange)sc;
                        if (aspectStateChange.tag() == PresentationEngine.Model.Context.compositeInstance && (aspectStateChange.transition() == StateTransition.Added || aspectStateChange.transition() == StateTransition.Modified))
                        {
                            object site = dataSet.aspects(this.owner.context).get(PresentationEngine.Model.Context.compositeInstance);
                            this.owner.setComposite(site, null);
                        }
                    }
                }
            }

            public CompositeSink(CoreManager owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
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

        [JavaInterfaces("1;lornevia/imaging/LayoutEngine+Resizer;"), JavaFlags(0x20), InnerAttribute]
        public class CellResizer : LayoutEngine.Resizer
        {
            [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
            private CoreManager owner;

            /// <summary>
            /// The engine calls this during generate. If a cell is reported twice, its last
            /// rectangle wins.
            /// </summary>
            public virtual void resize(LayoutEngine engine, string cell, Rectangle rc)
            {
                this.owner.cellmap.put(cell, rc);
            }

            public CellResizer(CoreManager owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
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

        [JavaFlags(0x20), InnerAttribute, JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public partial class ModelChangeListener : StateChangeListener
        {
            [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
            private CoreManager owner;

            public ModelChangeListener(CoreManager owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }

            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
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
    }

	
	
	
}
