namespace lornevia.imaging.viewer {
	using System;
	using System.Runtime.CompilerServices;

	using Runtime = com.ms.vjsharp.lang;

	using java.awt;
	using java.util;

	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.imaging.viewer.events;

	/**
	 * Viewer is a black box that contains a set of cells. 
	 * Viewer works as a data terminal and relays input
	 * events and generate output to the cells it holds.
	 **/
	[com.ms.vjsharp.cor.JavaInterface]
	public interface Viewer : Actor, Portal, Viewable, Context {

		/*
		 * ports names
		 */
		new public const string MODEL = "#ModelPort";
		/// <summary>
		/// Both MODEL and DATA are declared with new because they hide same-named constants that
		/// the inherited interfaces already define.
		/// </summary>
		new public const string DATA = "#DataPort";
		public const string INTERACTOR = "#InteractorPort";
		public const string INTERACTORMANAGER = "#InteractorManagerPort";
		public const string INTERACTORARBITRATOR = "#InteractorArbitratorPort";
		public const string CURSORPROVIDER = "#CursorProviderPort";
		public const string ACTIVATOR = "#ActivatorPort";

		/**
		 * gets the viewer's dataspace content.
		 **/
		new Context context();

		/**
		 * gets visual size of the viewer itself.
		 **/
		Dimension getViewerSize();

		/**
		 * gets the number of the cells.
		 **/
		int cellCount();

		/**
		 * gets a cell object specified by its name.
		 **/
		Cell cell(string name);

		/**
		 * gets a cell object specified by its index.
		 **/
		Cell cell(int index);

		/**
		 * gets a cell object containing the given screen coordinate.
		 * if the point is on non-empty portion of the viewer and
		 * there is no cell, <code>null</code> is returned.
		 **/
		Cell cell(Point screenp);

		/**
		 * probes the data point being pin specified
		 * with the given coordinate in some cell
		 * @param dt a data point actual data
		 * only the coordinate is important, while other data are all discarded
		 * @param strPin name of pin which should be employed as primary pin
		 * @return the index of the cell where the given point hits first,
		 * -1 if there's no cell there.
		 **/
		int pointToCell(DataPoint dt, string strPin);

		/**
		 * @param dt a data point actual data
		 *     only the coordinate is important, while other data are all discarded.
		 *     primary pin is employed as a pin to probe
		 * @return the index of the cell where the given point hits first,
		 * -1 if there's no cell there.
		 **/
		int pointToCell(DataPoint dt);

		/**
		 * @return an object representing the focused cell.
		 * returns null if no cell is focused.
		 **/
		Cell focusedCell();

		/**
		 * @param inset if null, bind or unbind all insets this
		 * 	viewer potentially contains
		 * @param bind true if the cell should manipurate (= bind)
		 *     the inset, false otherwise (= unbind)
		 **/
		void bind(DataSet inset, bool bind);

		/**
		 * Deprecated. Use activations().
		 * gathering the information about the data sets that
		 * are depicted in this viewer.
		 *
		 * @param all true for all the given dataset,
		 *   including those that belong to the cell has no active annotation
		 *   false for only the dataset having active annotation
		 * @return Collection of <code>Activation</code>, with the flag
		 *   broadcastOnFocused reset to false (meaning focus event should not be
		 *   automatically broadcasted at the destination)
		 **/
		Iterator activations(bool passall);

		/**
		 * gathering the information about the data sets that
		 * are depicted in this viewer. focus flag of each activation is inherited 
		 * from viewer.
		 *
		 * @return Collection of <code>Activation</code>
		 **/
		Iterator activations();

		/**
		 * receives key events through this viewer.
		 **/
		void addListener(KeyListener listener);

		/**
		 * stops receiving key events through this viewer.
		 **/
		void removeListener(KeyListener listener);

		/**
		 * receives mouse events through this viewer.
		 **/
		void addListener(MouseListener listener);

		/**
		 * stops receiving mouse events through this viewer.
		 **/
		void removeListener(MouseListener listener);

		/**
		 * receives action events through this viewer.
		 **/
		void addListener(ActionListener listener);

		/**
		 * stops receiving action events through this viewer.
		 **/
		void removeListener(ActionListener listener);

		/**
		 * receives border events through this viewer.
		 **/
		void addListener(BorderListener listener);

		/**
		 * stops receiving border events through this viewer.
		 **/
		void removeListener(BorderListener listener);

		/**
		 * receives cell activation and deactivation events through this viewer.
		 **/
		void addListener(ActivationListener listener);

		/**
		 * stops receiving activation and deactivation events through this viewer.
		 **/
		void removeListener(ActivationListener listener);

		/**
		 * setup the cursor given.
		 * immediately chagnes the cursor associated with all the cells
		 * constituting this viewer.
		 **/
		object getCursor(string cursor);

		/**
		 * draw area must circumscribe the area for drawing
		 * that safely contains the drawing.
		 * drawing outside of this circumscribed range will be
		 * abond by the viewer.
		 * handlers must be registered to the viewer as draw events
		 * are targetted on viewer and virtually dipatched to cells
		 **/
		[com.ms.vjsharp.cor.JavaInterface]
		public interface Cell {

			/// <summary>
			/// This matches the value getIndex() returns for a cell that has been removed or was
			/// never initialized, and the -1 that pointToCell returns when no cell is hit.
			/// </summary>
			public const int INVALID_INDEX = -1;

			/**
			 * gets name label of this cell.
			 * if no name set, null is returned.
			 **/
			string getName();

			/**
			 * gets the cell index in a viewer
			 * @return the index range from 0 to cellCount() - 1
			 * -1 if removed or not initialized
			 **/
			int getIndex();

			/**
			 * gets the viewer containing this cell.
			 **/
			Viewer getViewer();

			/**
			 * if this cell is empty (no drawable AND no image data),
			 * (hence invisible), returns false, true otherwise.
			 **/
			bool isShown();

			/**
			 * gets location of the cell (coordinate of the origin of the cell).
			 * with the auto-cropping option being turned on, this may not
			 * coincide with the position of the viewer's origin.
			 **/
			Point getLocation();

			/**
			 * gets size of the cell.
			 * with the auto-cropping option being turned off, this may exceeds
			 * the size of the viewer. in this case, the viewer provides the
			 * scrollbars to allow users to scroll around.
			 */
			Dimension getSize();

			/**
			 * gets the viewing area in the cell local coordination.
			 * returns a rectangle filled with the size of the cell,
			 * originating from (0,0).
			 **/
			Rectangle getBounds();

			/**
			 * displays the given cursor in the cell.
			 * request to set null cursor resets the cursor given
			 * for the viewer.
			 **/
			object setCursor(string cursor);

			/// <summary>
			/// This overload takes the cursor as an object, whereas the string overload above names
			/// the cursor.
			/// </summary>
			object setCursor(object cursor);

			object getCursor();

			/**
			 * grabs the mouse event within the cell.
			 * the mouse event is ungrabbed after when the mouse
			 * button released.
			 * or, if when release() is called while the button
			 * remains grabbed.
			 **/
			void grabMouse();

			void releaseMouse();

			/**
			 * select the cell to make this cell being drawn in
			 * the selection color.
			 **/
			void select();

			/**
			 * unselect the cell to make this cell being drawn in
			 * the border color.
			 **/
			void unselect();

			bool isSelected();

			/**
			 * give the keyboard focus to the cell.
			 **/
			void focus();

			bool hasFocus();

			/**
			 * @param p point location in screen coordination to clip
			 * @return true if p is within (including borders) of viewer
			 **/
			bool isHit(Point screenp);

			Point cellToScreen(Point p);

			Point screenToCell(Point p);

			java.awt.geom.Point2D cellToImage(Point p);

			/**
			 * @param pin pin's name to be employed
			 * @return the size of the image in current zoom ratio(=resolution)
			 * -2. -1 if this cell has no value measures (NULL measures).
			 * -1. null if this cell has no thumbnail image
			 *     presented in this cell.
			 **/
			java.awt.geom.Dimension2D getVirtualSize(Pin pin);

			/**
			 * @param pin pin's name to be employed
			 * @return null if the cell has no thumbnail image presented in this cell.
			 **/
			java.awt.geom.Point2D cellToImage(Point p, Pin pin);

			/**
			 * should be careful with the indeterminabilty
			 * of 'inverse-ness' of this coordinate transformation
			 * this is not a well-defined transformation!
			 *
			 * what currently implemented is:
			 * for point p such that image(p) != p, imageToCell(p) transformation
			 * *always yields an image coordinate of viewing the spot where size
			 * of the image is smallest among the set of all the possible spot
			 * where it is appears. % stable
			 *
			 * @return null if this cell has no DataImage
			 **/
			Point imageToCell(java.awt.geom.Point2D p);

			Point imageToCell(java.awt.geom.Point2D p, Pin pin);

			/**
			 * gets data point element.
			 **/
			DataPoint getDataPoint();

			/**
			 * gets data point element.
			 **/
			DataPoint getDataPoint(Pin pin);

			/**
			 * gets target window on which this cell lies.
			 **/
			object getWindow();

			java.awt.geom.Point2D getDevicePixelSpacing();

			/**
			 * @param point a point in **device coordinate** (=screen coordinate)
			 * where you wish to probe
			 **/
			DataSet[] probe(DataSet scope, java.awt.Point point, ProbePolicy policy, int tolerance);

			/**
			 * Policy number 1, 4, and 8 are supported as
			 * valid policy constants.
			 * Using any other policy constant result in undefined behaviour.
			 **/
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class ProbePolicy : lornevia.util.IntEnum {

				/// <summary>
				/// Values 1, 2, 4 and 8 are distinct single bits, so policies can be combined with
				/// bitwise OR as Tolerant does.
				/// </summary>
				public static readonly ProbePolicy Nearest = new ProbePolicy("Nearest", 1);
				public static readonly ProbePolicy Inside = new ProbePolicy("Inside", 2);
				public static readonly ProbePolicy Innermost = new ProbePolicy("Innermost", 4);
				public static readonly ProbePolicy Within = new ProbePolicy("Within", 8);
				/// <summary>
				/// Tolerant is the bitwise union of Innermost (4) and Within (8), so its value is
				/// 12; it is a named combination rather than a distinct bit, and it is kept out of
				/// the policies table below.
				/// </summary>
				public static readonly ProbePolicy Tolerant = new ProbePolicy("Tolerant", 4 | 8);
				/// <summary>
				/// Only these four entries can be found by name through lookup(); Tolerant is
				/// reachable only through its static field, so lookup("Tolerant") does not find it.
				/// </summary>
				private static ProbePolicy[] policies = {Nearest, Inside, Innermost, Within};

				/// <summary>
				/// The constructor is private, so the five static fields are the only ProbePolicy
				/// instances and identity comparison between policies is meaningful.
				/// </summary>
				private ProbePolicy(string name, int value) : base(name, value) {}

				public static ProbePolicy lookup(string name) {
					// The parsing is delegated to the IntEnum base against the fixed policies
					// table, and the result is cast back to ProbePolicy; every entry in that table
					// is a ProbePolicy, so the cast holds for any match.
					return (ProbePolicy)parse(policies, name);
				}

				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public override object MemberwiseClone() {
					// The call to ObjectImpl.clone comes first so the Java clone check runs before
					// the memberwise copy; its return value is discarded and the base copy is
					// returned.
					Runtime.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
			}

			[com.ms.vjsharp.cor.JavaInterface]
			[com.ms.vjsharp.cor.JavaFlags(1545)]
			public interface Decorator {

				void decorate();
			}

			[com.ms.vjsharp.cor.JavaInterface]
			[com.ms.vjsharp.cor.JavaFlags(1545)]
			public interface DrawableArea {

				Windowing windowing();

				bool isSelected();

				bool hasFocus();

				bool hasMouse();
			}
		}

		/*
		 * basis of five constants in subclasses means subclasses mimic
		 * the structure of upper infoset level.
		 */

		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Model {
			public const int index = 0x40075001;
			/// <summary>
			/// The three-digit suffixes group keys by level: 0xx for the basic fields, 1xx for
			/// viewer-level parts and 3xx for inset parts, following the structure of the upper
			/// infoset.
			/// </summary>
			public const int renderer = 0x40075100;
			public const int layout = 0x40075101;
			public const int currency = 0x40075102;
			public const int insetSite = 0x40075321;
			public const int property = 0x40075007;
			/// <summary>
			/// The displays of the viewer (each with its size and the data port it shows) and how cells are
			/// arranged on them (a matrix such as "1x1/0"), and its headers (a name and the protocol of the
			/// component that fills them). name is the name key shared by the viewer's parts.
			/// </summary>
			public const int name = 0x40075000;
			public const int displays = 0x40075140;
			public const int displayWidth = 0x40075141;
			public const int displayHeight = 0x40075142;
			public const int dataPort = 0x40075143;
			public const int arrangements = 0x40075144;
			public const int matrix = 0x40075145;
			public const int headers = 0x40075146;
			public const int protocol = 0x40075147;
			/// <summary>
			/// This key is allocated at run time instead of being a fixed hexadecimal constant, so
			/// its value may differ between runs and must not be persisted or compared against
			/// stored numbers.
			/// </summary>
			public static readonly int probePolicy = lornevia.core.Reference.alloc();

			[com.ms.vjsharp.cor.JavaFlags(24)]
			public static readonly DataSet viewerTemplate = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(Viewer)), "Viewer.model", "Viewer.graft", "viewer.xml");

			[com.ms.vjsharp.cor.JavaFlags(25)]
			public static DataSet template() {
				// A copy is handed out so callers can modify their template without altering the
				// shared viewerTemplate; a null template yields null rather than an exception.
				return (viewerTemplate == null) ? null : (DataSet)viewerTemplate.copy();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public Object MemberwiseClone() {
				Runtime.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString() {
				return Runtime.ObjectImpl.jloToString(this);
			}

			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Layout {
				public const string Name = "viewer:Layout";
				public const int klass = 0x40075002;
				public const int description = 0x40075011;

				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public Object MemberwiseClone() {
					Runtime.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override string ToString() {
					return Runtime.ObjectImpl.jloToString(this);
				}
			}

			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Currency {
				public const string Name = "viewer:Currency";
				public const int index = 0x40075001;
				public const int currentIndex = 0x40075106;
				/// <summary>
				/// This value is the same as InsetAnnotation.cell, so the two names refer to one
				/// key.
				/// </summary>
				public const int cell = 0x4007500C;
				public const int currentCell = 0x40075105;
				public const int focused = 0x40075104;
				public const int port = 0x40075009;
				public const int grabbed = 0x40075103;
				/// <summary>
				/// The viewer's currency value, the key the page watches (the same key as cell): 0 or
				/// more makes the viewer the page's current one, -1 gives currency up.
				/// </summary>
				public const int purpose = 0x4007500C;
				/// <summary>
				/// The flag ("Y") that a tool sets beside purpose when it makes the viewer current (the
				/// same key as focused, as the thumbnail selectors set it beside the currency value).
				/// </summary>
				public const int dirty = 0x40075104;

				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public Object MemberwiseClone() {
					Runtime.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override string ToString() {
					return Runtime.ObjectImpl.jloToString(this);
				}
			}

			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Property {
				public static readonly string Name = "viewer:Property";
				public const int name = 0x40075000;
				public const int value = 0x40075004;
				public const string FOCUS_COLOR = "#focusColor";
				public const string SELECT_COLOR = "#selectColor";
				public const string BORDER_COLOR = "#borderColor";
				public const string BORDER_WIDTH = "#borderWidth";
				public const string RESIZE_DELAY = "#resizeDelay";
				public const string RESIZE_MODE = "#resizeMode";
				public const string AUTO_FOCUS_HIGHLIGHT = "#autoFocusHighlight";
				public const string AUTO_FOCUS_HIGHLIGHT_FRACTION = "#autoFocusHighlightFraction";
				public const string DECORATOR = "#decorator";
				/**
				 * cursor provider property.
				 * provider object should implement CursorProviderPort
				 * interface.
				 **/
				public const string CURSOR = "#cursor";

				/// <summary>
				/// The value is kept as a string name rather than a type so that it can be resolved
				/// by name.
				/// </summary>
				public const string VIRTUAL_SIZE = "#virtualSize"; // actually, reader can't refer to class

				public const string VIRTUAL_FORMAT = "#virtualFormat";
				public const string PIXEL_SPACING = "#pixelSpacing";
				public const string PIXEL_SPACING_VALUE = "#pixelSpacingValue";

				/**
				 * source url indicates the cell to update locally affixed
				 * property values about the pixel spacing.
				 **/
				public const string PIXEL_SPACING_UPDATE = "#pixelSpacingUpdate";

				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public Object MemberwiseClone() {
					Runtime.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override string ToString() {
					return Runtime.ObjectImpl.jloToString(this);
				}
			}

			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class InsetAnnotation {
				public static readonly string Name = "viewer:InsetAnnotation";
				public const int pin = 0x4007500A;
				public const int point = 0x4007500B;
				public const int cell = 0x4007500C;
				public const int probeable = 0x40075180;

				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public Object MemberwiseClone() {
					Runtime.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override string ToString() {
					return Runtime.ObjectImpl.jloToString(this);
				}
			}

			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class InsetSite {
				public const string Name = "viewer:InsetSite";
				public const int cell = 0x40075181;
				public const int origin = 0x40075172;
				public const int size = 0x40075173;
				/// <summary>
				/// The three alias keys are allocated at run time like probePolicy, so each gets a
				/// distinct value only within the current process.
				/// </summary>
				public static readonly int coordinateAlias = Reference.alloc();
				public static readonly int originCoordinateAlias = Reference.alloc();
				public static readonly int sizeCoordinateAlias = Reference.alloc();
				public const int visible = 0x40075174;
				public const int pin = 0x4007500A;
				public const int point = 0x4007500B;

				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public Object MemberwiseClone() {
					Runtime.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override string ToString() {
					return Runtime.ObjectImpl.jloToString(this);
				}

				[com.ms.vjsharp.cor.JavaFlags(57)]
				public sealed class Context {
					public const int control = 0x40075170;

					[com.ms.vjsharp.cor.JavaFlags(4227077)]
					[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
					public Object MemberwiseClone() {
						Runtime.ObjectImpl.clone(this);
						return base.MemberwiseClone();
					}

					[com.ms.vjsharp.cor.JavaFlags(4227073)]
					public override string ToString() {
						return Runtime.ObjectImpl.jloToString(this);
					}
				}

				[com.ms.vjsharp.cor.JavaFlags(57)]
				public sealed class CoordinateAlias {
					public const string FRACTIONAL = "fractional";
					public const string ABSOLUTE = "absolute";
					public const string IMPLICIT = "implicit";

					[com.ms.vjsharp.cor.JavaFlags(4227077)]
					[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
					public Object MemberwiseClone() {
						Runtime.ObjectImpl.clone(this);
						return base.MemberwiseClone();
					}

					[com.ms.vjsharp.cor.JavaFlags(4227073)]
					public override string ToString() {
						return Runtime.ObjectImpl.jloToString(this);
					}
				}
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Infoset {
			public const string prefix = "viewer";
			public static readonly lornevia.data.model.Infoset instance;

			static Infoset() {
				// The instance is created with the "viewer" prefix, and every bindData call below
				// binds a numeric key to a local name under that prefix; a key that is not bound
				// here has no name in this infoset.
				instance = new lornevia.data.model.Infoset(Infoset.prefix);

				// Model.index and Model.Currency.index share the value 0x40075001, so this one
				// binding serves both.
				instance.bindData(Model.index, "index");
				instance.bindData(Model.renderer, "renderer");
				instance.bindData(Model.layout, "layout");
				instance.bindData(Model.currency, "currency");
				instance.bindData(Model.property, "property");

				// InsetSite.pin and InsetSite.point reuse these same two values, so they resolve
				// to "insetPin" and "insetPoint" through these bindings.
				instance.bindData(Model.InsetAnnotation.pin, "insetPin");
				instance.bindData(Model.InsetAnnotation.point, "insetPoint");
				// InsetAnnotation.cell is bound as "insetAnchor" and shares 0x4007500C with
				// Currency.cell, so both resolve to this name.
				instance.bindData(Model.InsetAnnotation.cell, "insetAnchor");
				instance.bindData(Model.InsetAnnotation.probeable, "insetProbeable");

				// InsetSite.cell uses a value distinct from InsetAnnotation.cell, so the site's
				// cell and the annotation's anchor are separate keys.
				instance.bindData(Model.InsetSite.cell, "insetCell");
				instance.bindData(Model.InsetSite.Context.control, "insetControl");
				instance.bindData(Model.InsetSite.origin, "insetOrigin");
				instance.bindData(Model.InsetSite.size, "insetSize");
				instance.bindData(Model.InsetSite.visible, "insetVisible");
			}

			[com.ms.vjsharp.cor.JavaFlags(8)]
			public static java.lang.Class klass() {
				// This returns the Java class object for the nested Infoset type, not for
				// lornevia.data.model.Infoset.
				return java.lang.Class.FromType(typeof(lornevia.imaging.viewer.Viewer.Infoset));
			}

			/// <summary>
			/// The body is empty; calling it only forces the static constructor to run, so every
			/// binding is in place before the infoset is used.
			/// </summary>
			public static void init() {
			}

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public Object MemberwiseClone() {
				Runtime.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString() {
				return Runtime.ObjectImpl.jloToString(this);
			}
		}

		/**
		 * Activation contains all the information about one viewer object
		 * instances, provided by Viewer.activations() method.
		 * Cell indicates the cell in which this Activation is contained,
		 * pin indicates the primary pin. 
		 **/
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		[com.ms.vjsharp.cor.JavaInterface]
		public interface Activation {

			Cell cell();

			lornevia.core.Pin pin();

			/**
			 * point that's pickable from designated pin.
			 **/
			DataPoint point();

			/**
			 * pin that is mostly related with the insets.
			 * point is alywas positioned based on this pin.
			 * does not mean availability of the value.
			 * e.g.
			 * pin1: known to be existing
			 * pin2: known to be missing
			 * pin3: unknown
			 * primaryPin() : pin3
			 *   - by convention of the viewer, when focus is achieved,
			 *     viewer issues synchronize event (of editor level refference
			 *     exchange).
			 *   - annotation with reverence in pin3.
			 *   - translation performed with pin3.  
			 **/
			lornevia.core.Pin primaryPin();

			java.awt.geom.Dimension2D getVirtualSize();

			void attach(DataSet inset, bool update);

			void detach(DataSet inset, bool clear);

			DataSet[] getInsets();
		}
	}
}
