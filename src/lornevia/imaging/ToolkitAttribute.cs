/*
 * Integer tags name imaging components, and an abstract hub holds one shared set of them (raster
 * input, optional filter, geometric and grey-level transformers, geometry, text and shutter
 * overlays) for any number of viewports. Each viewport is created on demand for a caller-supplied
 * cookie and wrapped in a Socket that wires the shared components into it. When a shared component
 * is created or replaced, the hub runs connect for that tag on every socket while holding the
 * socket map's lock. It then calls the subclass's changed hook with the same tag. Sockets live in
 * a weak map keyed by cookie, so an entry can vanish once its cookie is no longer strongly
 * referenced elsewhere.
 */
using System;
using System.ComponentModel;
using global::com.ms.vjsharp.cor;
using global::com.ms.vjsharp.@lang;

#pragma warning disable 108

namespace lornevia.imaging {
	
	
	/// <summary>
	/// Holds only tag constants and cannot be instantiated; the tags are compared by value in the
	/// switches below, so each value must stay distinct.
	/// </summary>
	public sealed class ToolkitAttribute {
		
		[JavaFlags(24)]
		public const int ScreenWindow = 1074598144;
		
		[JavaFlags(24)]
		public const int Fusion = 1074598146;
		
		public const int Viewport = 1074598147;
		
		public const int Raster = 1074598148;
		
		public const int Filter2 = 1074598149;
		
		public const int GeometricTransformation = 1074598150;
		
		public const int GreyLevelTransformation = 1074598151;
		
		public const int Bitplane = 1074598152;
		
		public const int Geometry = 1074598153;
		
		public const int Text = 1074598154;
		
		public const int Multiplexor = 1074598155;
		
		[JavaFlags(24)]
		public const int EdgeEnhancement = 1074598156;
		
		[JavaFlags(24)]
		public const int Transformer3D = 1074598157;
		
		[JavaFlags(24)]
		public const int SliceStack = 1074598162;
		
		[JavaFlags(24)]
		public const int WheresetLink = 1074598164;
		
		[JavaFlags(24)]
		public const int Bitvolume = 1074598165;
		
		[JavaFlags(24)]
		public const int DisplayShutter = 1074598166;
		
		[JavaFlags(24)]
		public const int CompositeProjection = 1074598167;
		
		[JavaFlags(24)]
		public const int Reformat = 1074598168;
		
		[JavaFlags(24)]
		public const int PerspectiveProjection = 1074598169;
		
		[JavaFlags(24)]
		public const int CurrentProjection = 1074598170;
		
		[JavaFlags(24)]
		public const int Limit3D = 1074598171;
		
		[JavaFlags(24)]
		public const int Limit3DAgile = 1074598172;
		
		[JavaFlags(24)]
		public const int BitvolumeAgile = 1074598173;
		
		[JavaFlags(24)]
		public const int Spline = 1074598174;
		
		[JavaFlags(24)]
		public const int Light = 1074598175;
		
		[JavaFlags(24)]
		public const int UnknownExtension = 1074599168;
		
		private ToolkitAttribute() {
		}
		
		[JavaFlags(4227077)]
[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public object MemberwiseClone() {
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override string ToString() {
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
	
	[JavaFlags(1056)]
	public abstract class ToolkitHub {
		
		/// <summary>
		/// Binds the hub's shared components to one viewport; its own Text and Geometry objects are
		/// created lazily and gather the hub's overlays as inputs.
		/// </summary>
		[JavaFlags(33)]
		[Inner]
		public class Socket {
			
			[JavaFlags(2)]
			public lornevia.toolkit.imaging.Viewport view;
			
			private lornevia.toolkit.imaging.Text _text;
			
			private lornevia.toolkit.imaging.Geometry _geom;
			
			/// <summary>
			/// Kept at 1x1 or larger by setWindowSize, and replayed to the transformer whenever one
			/// is attached.
			/// </summary>
			private java.awt.Dimension windowSize;
			
			/// <summary>
			/// Null until setDeviceSpacing is called; connect replays it to a new transformer only
			/// when it is non-null.
			/// </summary>
			[JavaFlags(0)]
			public java.awt.geom.Point2D spacing;
			
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private lornevia.imaging.ToolkitHub hub;
			
			[JavaFlags(0)]
			public Socket(lornevia.imaging.ToolkitHub a) {
				Socket b = this;
				this.hub = a;
				if (a == null) {
					ObjectImpl.getClass(a);
				}
				this.windowSize = new java.awt.Dimension(1, 1);
				this.spacing = null;
				this.view = lornevia.toolkit.imaging.Viewport.newInstance(a.connection);
				this.view.setOverlayPolicy(lornevia.toolkit.imaging.Viewport.OverlayPolicy.Interact);
				this.view.setInteractivity(0f);
				b.connect();
			}
			
			/// <summary>
			/// The first call creates a Text and installs it as the view's text input; later calls
			/// return that same object.
			/// </summary>
			public virtual lornevia.toolkit.imaging.Text getText() {
				if (( this._text == null )) {
					this._text = lornevia.toolkit.imaging.Text.newInstance((lornevia.toolkit.imaging.ImagingConnection) this.view.connection);
					this.view.setTextInput(this._text);
				}
				return this._text;
			}
			
			/// <summary>
			/// The first call creates a Geometry and installs it as the view's geometry input; both
			/// overlays and the shutter are added to it.
			/// </summary>
			public virtual lornevia.toolkit.imaging.Geometry getGeometry() {
				if (( this._geom == null )) {
					this._geom = lornevia.toolkit.imaging.Geometry.newInstance((lornevia.toolkit.imaging.ImagingConnection) this.view.connection);
					this.view.setGeometryInput(this._geom);
				}
				return this._geom;
			}
			
			/// <summary>
			/// Viewport, Geometry and Text resolve to this socket's own objects, and a set
			/// transformer is returned directly. Other tags, and a missing transformer, fall
			/// through to the hub's get. For GeometricTransformation that call returns the same
			/// null.
			/// </summary>
			public virtual lornevia.toolkit.Proxy @get(int tag) {
				switch (tag) {
					
					case ToolkitAttribute.Viewport:
						return this.view;
					
					case ToolkitAttribute.Geometry:
						return this.getGeometry();
					
					case ToolkitAttribute.Text:
						return this.getText();
					
					case ToolkitAttribute.GeometricTransformation:
						if (( this.hub.gt == null )) {
							break;
						}
						else {
							return this.hub.gt;
						}
					
					default:
						break;
					
				}
				return ((lornevia.toolkit.Proxy) this.hub.@get(tag));
			}
			
			/// <summary>
			/// Sizes are clamped, so 0x300 becomes 1x1 while 640x480 is kept. The value is copied
			/// into the existing Dimension, so the caller's object is not retained.
			/// </summary>
			public virtual void setWindowSize(java.awt.Dimension size) {
				if (size.width < 1 || size.height < 1) {
					this.windowSize.setSize(1, 1);
				}
				else {
					this.windowSize.setSize(size);
				}
				if (( this.hub.gt != null )) {
					this.hub.gt.setWindowSize(this.view, this.windowSize);
				}
			}
			
			/// <summary>
			/// Returns a copy so callers cannot alter the stored size.
			/// </summary>
			public virtual java.awt.Dimension getWindowSize() {
				return new java.awt.Dimension(this.windowSize);
			}
			
			/// <summary>
			/// The spacing is stored even without a transformer, so
			/// connect(GeometricTransformation) can apply it later.
			/// </summary>
			public virtual void setDeviceSpacing(java.awt.geom.Point2D spacing) {
				this.spacing = spacing;
				if (( this.hub.gt != null )) {
					this.hub.gt.setDevicePixelSpacing(this.view, spacing);
				}
			}
			
			public virtual void setRasterSize(java.awt.Dimension size) {
				if (( this.hub.gt != null )) {
					this.hub.gt.setRasterSize(size);
				}
			}
			
			/// <summary>
			/// Wires one shared component into this view. A raster goes straight to the view when
			/// there is no filter; otherwise it feeds the filter, and the Filter2 case points the
			/// view at the filter.
			/// </summary>
			public virtual void connect(int type) {
				switch (type) {
					
					case ToolkitAttribute.Raster:
						if (( this.hub.filt == null )) {
							this.view.setRasterInput(this.hub.getRasterInput());
						}
						else {
							this.hub.filt.setInput(this.hub.getRasterInput());
						}
						
						return ;
					
					case ToolkitAttribute.Filter2:
						this.view.setRasterInput(this.hub.filt);
						return ;
					
					// A new transformer gets this view's window size, any stored spacing, and the
					// raster size. The raster size is sent only once both sides are positive,
					// because the hub starts at 0x0.
					case ToolkitAttribute.GeometricTransformation:
						this.view.setTransformer(this.hub.gt);
						this.setWindowSize(this.windowSize);
						if (( this.spacing != null )) {
							this.setDeviceSpacing(this.spacing);
						}
						if (( this.hub.rasterSize.width > 0 ) && ( this.hub.rasterSize.height > 0 )) {
							this.setRasterSize(this.hub.rasterSize);
						}
						return ;
					
					case ToolkitAttribute.GreyLevelTransformation:
						this.view.setPixelTransformer(this.hub.gl);
						return ;
					
					// Geometry and text overlays are attached only while overlays are visible; the
					// shutter below is attached regardless of that flag.
					case ToolkitAttribute.Geometry:
						if (( this.hub.visibleOverlay && ( this.hub.geom != null ) )) {
							this.getGeometry().addInput(this.hub.geom);
						}
						return ;
					
					case ToolkitAttribute.Text:
						if (( this.hub.visibleOverlay && ( this.hub.text != null ) )) {
							this.getText().addInput(this.hub.text);
						}
						return ;
					
					case ToolkitAttribute.DisplayShutter:
						if (( this.hub.shutter != null )) {
							this.getGeometry().addInput(this.hub.shutter);
						}
						return ;
					
					default:
						return ;
					
				}
			}
			
			/// <summary>
			/// Filter2 must run before Raster. Without a filter, Filter2 sets the view's input to
			/// null and Raster then supplies the raw raster. The reverse order would leave the view
			/// reading null.
			/// </summary>
			private void connect() {
				this.connect(ToolkitAttribute.Filter2);
				this.connect(ToolkitAttribute.Raster);
				this.connect(ToolkitAttribute.Geometry);
				this.connect(ToolkitAttribute.Text);
				this.connect(ToolkitAttribute.GeometricTransformation);
				this.connect(ToolkitAttribute.GreyLevelTransformation);
				this.connect(ToolkitAttribute.DisplayShutter);
			}
			
			/// <summary>
			/// Undoes every connection this socket made, so the view no longer reads from or draws
			/// the hub's shared components.
			/// </summary>
			public virtual void clean() {
				this.view.setRasterInput(null);
				// The shared filter's input is cleared only when no other viewport still reads
				// from that filter.
				if (( this.hub.filt != null ) && ( this.hub.sockets.size() <= 1 )) {
					this.hub.filt.setInput(null);
				}
				if (( this.hub.text != null )) {
					this.getText().removeInput(this.hub.text);
				}
				if (( this.hub.geom != null )) {
					this.getGeometry().removeInput(this.hub.geom);
				}
				if (( this.hub.shutter != null )) {
					this.getGeometry().removeInput(this.hub.shutter);
				}
				if (( this.hub.gl != null )) {
					this.view.setPixelTransformer(null);
				}
				this.view.setTransformer(null);
				this.view.setTextInput(null);
				this.view.setGeometryInput(null);
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual object MemberwiseClone() {
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override string ToString() {
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// The shared components and every viewport are created on this connection.
		/// </summary>
		private readonly lornevia.toolkit.imaging.ImagingConnection connection;
		
		/// <summary>
		/// Negative infinity means no background; the current value is applied to each socket when
		/// it is created.
		/// </summary>
		private double backgroundColor;
		
		/// <summary>
		/// Maps cookie to Socket; every loop over its values locks on the map itself.
		/// </summary>
		private java.util.WeakHashMap sockets;
		
		/// <summary>
		/// Handle of the current raster exporter, 0 when there is none; getRasterInput resolves it
		/// through the connection on each call.
		/// </summary>
		private int ras;
		
		private lornevia.toolkit.imaging.Filter filt;
		
		private lornevia.toolkit.imaging.GreyLevelTransformer gl;
		
		private lornevia.toolkit.imaging.Geometry geom;
		
		private lornevia.toolkit.imaging.Geometry shutter;
		
		private lornevia.toolkit.imaging.Text text;
		
		private lornevia.toolkit.imaging.GeometricTransformer gt;
		
		/// <summary>
		/// Stays 0x0 until setRasterInput is called with a size; stored as width = cols and height
		/// = rows.
		/// </summary>
		private java.awt.Dimension rasterSize;
		
		/// <summary>
		/// A single flag for the whole hub: the last connectOverlay call decides whether later
		/// connects attach geometry and text overlays.
		/// </summary>
		private bool visibleOverlay;
		
		/// <summary>
		/// Called with a tag after that shared component is created or replaced, after the raster
		/// input changes, and when a viewport is added or cleared.
		/// </summary>
		[JavaFlags(1024)]
		public abstract void changed(int tag);
		
		[JavaFlags(0)]
		public ToolkitHub(lornevia.toolkit.imaging.ImagingConnection connection) {
			this.backgroundColor = double.NegativeInfinity;
			this.sockets = new java.util.WeakHashMap(1);
			this.rasterSize = new java.awt.Dimension(0, 0);
			this.visibleOverlay = true;
			this.connection = connection;
		}
		
		public virtual bool containsViewport(lornevia.toolkit.Proxy cookie) {
			return this.sockets.containsKey(cookie);
		}
		
		/// <summary>
		/// Reports whether the tagged component currently exists; Viewport checks for at least one
		/// socket, and unlisted tags give false.
		/// </summary>
		public virtual bool contains(int tag) {
			lornevia.toolkit.Proxy a = null;
			switch (tag) {
				
				case ToolkitAttribute.Raster:
					a = (lornevia.toolkit.Proxy) this.getRasterInput();
					break;
				
				case ToolkitAttribute.Text:
					a = this.text;
					break;
				
				case ToolkitAttribute.Geometry:
					a = this.geom;
					break;
				
				case ToolkitAttribute.Filter2:
					a = this.filt;
					break;
				
				case ToolkitAttribute.GreyLevelTransformation:
					a = this.gl;
					break;
				
				case ToolkitAttribute.DisplayShutter:
					a = this.shutter;
					break;
				
				case ToolkitAttribute.GeometricTransformation:
					a = this.gt;
					break;
				
				case ToolkitAttribute.Viewport:
					return this.sockets.size() > 0;
				
			}
			return a != null;
		}
		
		/// <summary>
		/// Viewport returns a fresh list. Text, Geometry, DisplayShutter and Filter2 are created on
		/// first request, wired into every socket and announced through changed; later calls return
		/// the same object. The transformers are only read here, never created, and any other tag
		/// gives null.
		/// </summary>
		public virtual object @get(int tag) {
			 lornevia.imaging.ToolkitHub d = this;
			lornevia.toolkit.Proxy a = null;
			switch (tag) {
				
				case ToolkitAttribute.Viewport:
					return this.getViewports();
				
				case ToolkitAttribute.Raster:
					a = (lornevia.toolkit.Proxy) this.getRasterInput();
					break;
				
				case ToolkitAttribute.Text:
					if (( this.text == null )) {
						this.text = lornevia.toolkit.imaging.Text.newInstance(this.connection);
						d.connect(tag);
						this.changed(tag);
					}
					a = this.text;
					break;
				
				default:
					switch (tag) {
						
						case ToolkitAttribute.Geometry:
							if (( this.geom == null )) {
								this.geom = lornevia.toolkit.imaging.Geometry.newInstance(this.connection);
								d.connect(tag);
								this.changed(tag);
							}
							a = this.geom;
							break;
						
						case ToolkitAttribute.DisplayShutter:
							if (( this.shutter == null )) {
								this.shutter = lornevia.toolkit.imaging.Geometry.newInstance(this.connection);
								d.connect(tag);
								this.changed(tag);
							}
							a = this.shutter;
							break;
						
						default:
							switch (tag) {
								
								case ToolkitAttribute.Filter2:
									// The new filter takes the current raster before connect, so
									// once the sockets switch to the filter's output they keep
									// showing the same image.
									if (( this.filt == null )) {
										this.filt = lornevia.toolkit.imaging.Filter.newInstance(this.connection);
										if (( this.getRasterInput() != null )) {
											this.filt.setInput(this.getRasterInput());
										}
										d.connect(tag);
										this.changed(tag);
									}
									a = this.filt;
									break;
								
								case ToolkitAttribute.GeometricTransformation:
									a = this.gt;
									break;
								
								case ToolkitAttribute.GreyLevelTransformation:
									a = this.gl;
									break;
								
							}
							break;
						
					}
					break;
				
			}
			return a;
		}
		
		/// <summary>
		/// Only the two transformer tags are accepted. The value is cast, so an object of the wrong
		/// type throws an InvalidCastException. Any other tag returns false and changes nothing.
		/// </summary>
		public virtual bool @set(int tag, object value) {
			 lornevia.imaging.ToolkitHub c = this;
			switch (tag) {
				
				case ToolkitAttribute.GeometricTransformation:
					this.gt = ((lornevia.toolkit.imaging.GeometricTransformer) value);
					c.connect(tag);
					this.changed(tag);
					return true;
				
				case ToolkitAttribute.GreyLevelTransformation:
					this.gl = ((lornevia.toolkit.imaging.GreyLevelTransformer) value);
					c.connect(tag);
					this.changed(tag);
					return true;
				
				default:
					return false;
				
			}
		}
		
		/// <summary>
		/// A snapshot taken under the lock; its order follows the map's iteration and carries no
		/// meaning.
		/// </summary>
		public virtual java.util.List getViewports() {
			java.util.ArrayList a = new java.util.ArrayList();

            java.util.Iterator b;
			lock (this.sockets) {

                b = this.sockets.values().iterator();
				while (b.hasNext()) {
					a.@add(((lornevia.imaging.ToolkitHub.Socket) b.next()).view);
				}
			}
			return a;
		}
		
		/// <summary>
		/// Returns the socket for the cookie, creating one if needed. A new socket gets the current
		/// background, and changed(Viewport) fires only when raise is true.
		/// </summary>
		private lornevia.imaging.ToolkitHub.Socket socket(lornevia.toolkit.Proxy cookie, bool raise) {
			lornevia.imaging.ToolkitHub.Socket a;

            if (this.sockets.containsKey(cookie)) {
				a = (lornevia.imaging.ToolkitHub.Socket) this.sockets.@get(cookie);
			}
			else {
				a = new lornevia.imaging.ToolkitHub.Socket(this);
				lock (this.sockets) {
					this.sockets.put(cookie, a);
				}
				a.view.setRasterBackground(this.backgroundColor);
				if (raise) {
					this.changed(ToolkitAttribute.Viewport);
				}
			}
			return a;
		}
		
		/// <summary>
		/// A lookup that never announces a new viewport; getWindowSize, get(cookie, tag) and
		/// onViewportSize create sockets this way.
		/// </summary>
		private lornevia.imaging.ToolkitHub.Socket socket(lornevia.toolkit.Proxy cookie) {
			 lornevia.imaging.ToolkitHub b = this;
			return b.socket(cookie, false);
		}
		
		/// <summary>
		/// The public way to obtain a viewport; creating one here fires changed(Viewport).
		/// </summary>
		public virtual lornevia.toolkit.imaging.Viewport viewport(lornevia.toolkit.Proxy cookie) {
			 lornevia.imaging.ToolkitHub b = this;
			return b.socket(cookie, true).view;
		}
		
		/// <summary>
		/// Never creates a transformer; the result stays null until set stores one.
		/// </summary>
		public virtual lornevia.toolkit.imaging.GeometricTransformer transformer() {
			return ((lornevia.toolkit.imaging.GeometricTransformer) this.@get(ToolkitAttribute.GeometricTransformation));
		}
		
		/// <summary>
		/// Sets the raster background of every viewport, now and later: a number is taken as it
		/// stands, a colour name or "#rrggbb" as its RGB value, and null as no background.
		/// </summary>
		public virtual void setViewportBackgroundColor(string color) {
			// "255" parses as 255.0. A named colour keeps only its low 24 bits, so an RGB of
			// 0xFFFF0000 becomes 0xFF0000, which is 16711680. An unknown name counts as no
			// background.
			double value;
			if (color == null) {
				value = double.NegativeInfinity;
			}
			else if (!double.TryParse(color, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) {
				java.awt.Color c = lornevia.toolkit.utility.Color.fromName(color);
				value = (c == null) ? double.NegativeInfinity : (double) (c.getRGB() & 0xffffff);
			}
			// The value is stored even when no viewport exists yet, so sockets created later pick
			// it up.
			this.backgroundColor = value;
			lock (this.sockets) {
				java.util.Iterator b = this.sockets.values().iterator();
				while (b.hasNext()) {
					((lornevia.imaging.ToolkitHub.Socket) b.next()).view.setRasterBackground(value);
				}
			}
		}
		
		/// <summary>
		/// An unknown cookie gets a new socket created without notice, so the answer is its initial
		/// 1x1.
		/// </summary>
		public virtual java.awt.Dimension getWindowSize(lornevia.toolkit.Proxy cookie) {
			 lornevia.imaging.ToolkitHub b = this;
			return b.socket(cookie).getWindowSize();
		}
		
		/// <summary>
		/// Applies one tag's wiring to every socket while the map is locked, so no socket is added
		/// or removed mid-loop.
		/// </summary>
		private void connect(int type) {
            java.util.Iterator a;
			lock (this.sockets) {

                a = this.sockets.values().iterator();
				while (a.hasNext()) {
					lornevia.imaging.ToolkitHub.Socket b = ((lornevia.imaging.ToolkitHub.Socket) a.next());
					b.connect(type);
				}
			}
		}
		
		[JavaFlags(0)]
		public virtual void connectOverlay(lornevia.toolkit.Proxy cookie, bool bVisible) {
			this.visibleOverlay = bVisible;
			if (this.sockets.containsKey(cookie)) {
				lornevia.imaging.ToolkitHub.Socket a = ((lornevia.imaging.ToolkitHub.Socket) this.sockets.@get(cookie));
				if (( this.geom != null )) {
					if (bVisible) {
						a.getGeometry().addInput(this.geom);
					}
					else {
						a.getGeometry().removeInput(this.geom);
					}
				}
				if (( this.text != null )) {
					if (bVisible) {
						a.getText().addInput(this.text);
					}
					else {
						a.getText().removeInput(this.text);
					}
				}
			}
		}
		
		/// <summary>
		/// An unknown cookie gets a new socket created without notice before the tag is resolved.
		/// </summary>
		public virtual lornevia.toolkit.Proxy @get(lornevia.toolkit.Proxy cookie, int tag) {
			 lornevia.imaging.ToolkitHub b = this;
			lornevia.toolkit.Proxy a = b.socket(cookie).@get(tag);
			return a;
		}
		
		/// <summary>
		/// The size is pushed to sockets only when it changes. With 512 rows and 256 columns it
		/// becomes 256x512.
		/// </summary>
		public virtual void setRasterInput(lornevia.toolkit.imaging.Topology.RasterExporter ras, int rows, int cols) {
			java.awt.Dimension a = new java.awt.Dimension(cols, rows);
			if (!this.rasterSize.Equals(a)) {
				this.rasterSize.setSize(a);
				lock (this.sockets) {

                    java.util.Iterator b = this.sockets.values().iterator();
					while (b.hasNext()) {
						lornevia.imaging.ToolkitHub.Socket c = ((lornevia.imaging.ToolkitHub.Socket) b.next());
						c.setRasterSize(a);
					}
				}
			}
			// True when the exporter is null or its handle differs from the stored one, so passing
			// the current exporter again rewires nothing and fires no changed.
			bool d = ((( ras != null ) && ( this.ras == ((lornevia.toolkit.Proxy) ras).handle ))?0:1) != 0;
			if (d) {
				this.ras = (( ras == null )?0:((lornevia.toolkit.Proxy) ras).handle);
				// With a filter, the new raster feeds the filter and the views keep reading the
				// filter's output; otherwise each view is given the raster directly.
				if (( this.filt != null )) {
					this.filt.setInput(this.getRasterInput());
				}
				else {
					lock (this.sockets) {

                        java.util.Iterator e = this.sockets.values().iterator();
						while (e.hasNext()) {
							lornevia.imaging.ToolkitHub.Socket f = ((lornevia.imaging.ToolkitHub.Socket) e.next());
							f.view.setRasterInput(ras);
						}
					}
				}
				this.changed(ToolkitAttribute.Raster);
			}
		}
		
		public virtual lornevia.toolkit.imaging.Topology.RasterExporter getRasterInput() {
			return ((lornevia.toolkit.imaging.Topology.RasterExporter) this.connection.getProxyInstance(this.ras));
		}
		
		/// <summary>
		/// An unknown cookie gets a socket created without notice, and sizes below 1 are clamped to
		/// 1x1.
		/// </summary>
		public virtual void onViewportSize(lornevia.toolkit.Proxy cookie, java.awt.Dimension dim) {
			 lornevia.imaging.ToolkitHub a = this;
			a.socket(cookie).setWindowSize(dim);
		}
		
		/// <summary>
		/// clean runs while the socket is still in the map, so a size of 1 inside clean means this
		/// was the last viewport. changed(Viewport) fires even when the cookie was unknown.
		/// </summary>
		public virtual void clear(lornevia.toolkit.Proxy cookie) {
			lornevia.imaging.ToolkitHub.Socket a;
			lock (this.sockets) {
				if (this.sockets.containsKey(cookie)) {
					a = ((lornevia.imaging.ToolkitHub.Socket) this.sockets.@get(cookie));
					a.clean();
					this.sockets.@remove(cookie);
				}
			}
			this.changed(ToolkitAttribute.Viewport);
		}
		
		public virtual void setDevicePixelSpacing(lornevia.toolkit.Proxy cookie, java.awt.geom.Point2D devicePixelSpacing) {
			// Null spacing, or a spacing with a zero or negative component, is ignored. Unlike
			// onViewportSize, an unknown cookie creates no socket here.
			if (( devicePixelSpacing == null ) || ( devicePixelSpacing.getX() <= 0 ) || ( devicePixelSpacing.getY() <= 0 )) return ;
			if (this.sockets.containsKey(cookie)) {
				lornevia.imaging.ToolkitHub.Socket a = ((lornevia.imaging.ToolkitHub.Socket) this.sockets.@get(cookie));
				a.setDeviceSpacing(devicePixelSpacing);
			}
		}
		
		private static bool close(double x, double y) {
			return ((java.lang.Math.abs(x - y) <= 9.999999974752427E-07)?1:0) != 0;
		}
		
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public virtual object MemberwiseClone() {
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override string ToString() {
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
