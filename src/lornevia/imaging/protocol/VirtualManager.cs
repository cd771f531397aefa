using System;
using java.awt;
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.util;
namespace lornevia.imaging.protocol
{
	public class VirtualManager:CoreManager
	{
		/// <summary>
		/// Construct a new VirtualManager context.
		/// </summary>
		/// <param name="context">The PresentationEngine that supplies the imaging toolkit.</param>
		/// <param name="descriptor">A template DataSet that PresentationEngine uses to extrude displayobjects.</param>
		/// <param name="binder">The binder that binds components by name.</param>
		public VirtualManager(Context context, DataSet descriptor, Binder binder):base(context, descriptor, binder){
			PresentationEngine engine = (PresentationEngine)context;
			ImagingConnection toolkit = (ImagingConnection)((ContextAspectFactory)engine.context()).get("#Toolkit");
			this.virtualWindow = VirtualWindow.newInstance(toolkit);
		}

		virtual public VirtualWindow canvas() {
			return this.virtualWindow;
		}

		override public void removeControl(object child) {
		}

		/// <summary>
		/// A virtual viewer is sized to its cell and its window placed at the cell on the canvas.
		/// </summary>
		override public void move(object child, Rectangle position) {
			if (child is lornevia.imaging.viewer.VirtualViewer) {
				lornevia.imaging.viewer.VirtualViewer viewer = (lornevia.imaging.viewer.VirtualViewer)child;
				viewer.setSize(position.width, position.height);
				viewer.window().setPosition(this.virtualWindow, position);
			}
		}

		override public Rectangle getPosition(object site) {
			return (Rectangle)site;
		}

		override public void setComposite(object site, object[] args) {
			if (site!=null) {
				this.site = site;
				// Regeneration runs before the rebinding loops so that content and indicator names
				// are bound against the new site.
				regenerate();
				// Sync Content
				java.util.Iterator it = contentToCellMap.keySet().iterator();
				while (it.hasNext()) {
					this.setComponent(((System.Object)it.next()).ToString(), args);
				}
				//Sync Indicators
				it = members.iterator();
				while (it.hasNext()) {
					this.setComponent(((System.Object)it.next()).ToString(), args);
				}
			}
		}

		override public object setComponent(string name, object[] args) {
			// A null argument list is replaced with a shared empty array so nameBind never
			// receives null.
			if (args == null) {
				args = emptyArgs;
			}
			object dob;
			// Names that are neither mapped content nor indicator members are not bound and yield
			// null.
			if (contentToCellMap.containsKey(name) || members.contains(name)) {
				dob = binder.nameBind(name, args);
			}
				else {
				dob = null;
			}
			return dob;
		}

		/// <summary>
		/// This call is used only by virual windows.
		/// It positions the single virtual canvas onto which all cells are drawn.
		/// </summary>
		override public void createSurface(DataSet surface) {
			int x = surface.getIntAt(PresentationEngine.Model.Composite.Surface.location, 0, 0);
			int y = surface.getIntAt(PresentationEngine.Model.Composite.Surface.location, 1, 0);
			int width = surface.getIntAt(PresentationEngine.Model.Composite.Surface.size, 0);
			int height = surface.getIntAt(PresentationEngine.Model.Composite.Surface.size, 1);
			// All cells share this one rectangle, so surfaces always has exactly one element and
			// export sizes its picture from it.
			surfaces[0].setRect(x, y, width, height);
			site = surfaces[0];
			this.virtualWindow.setPosition(null, surfaces[0]);
		}

		override public Rectangle[] getSurfaces() {
			return this.surfaces;
		}

		private VirtualWindow virtualWindow;
		readonly static object[] emptyArgs = new object[]{};
		private Rectangle[] surfaces = new Rectangle[1]{new Rectangle()};

		public virtual AsyncResult export() {
			return Picture.capture(this.virtualWindow, this.surfaces[0].getSize());
		}

		public virtual void sendMouseEvent(int type, int button, double rx, double ry, int modifiers) {
			Rectangle pos = (Rectangle)this.site;
			// rx and ry are fractions of the site size, so rx 0.5 on a 800-pixel-wide site gives x
			// 400; this assumes site already holds a Rectangle from createSurface or setComposite.
			int x = (int)java.lang.Math.round(pos.width * rx);
			int y = (int)java.lang.Math.round(pos.height * ry);
			PresentationEngine engine = (PresentationEngine)this.binder;
			
			java.util.Iterator it = this.cellmap.entrySet().iterator();
			while (it.hasNext()) {
				java.util.Map.Entry e = (java.util.Map.Entry)it.next();
				java.awt.Rectangle r = (java.awt.Rectangle)e.getValue();
				// The test uses <= on both edges, so a point on a shared border goes to whichever
				// cell the map iterates first; the viewer gets coordinates relative to that cell's
				// origin.
				if (r.x <= x && x <= r.x + r.width && r.y <= y && y <= r.y + r.height) {
					object o = engine.getComponentControl(((System.Object)e.getKey()).ToString());
					if (o is lornevia.imaging.viewer.VirtualViewer) {
						((lornevia.imaging.viewer.VirtualViewer)o).sendMouseEvent(type, button, x - r.x, y - r.y, modifiers);
						// Only the first matching VirtualViewer receives the event; matching cells
						// that are not viewers are skipped and the search continues.
						break;
					}
				}
			}
		}
	}
}
