/*
 * Embeds a product's window in a Windows Forms user control. It reads the window and owner handles
 * from the controller data set and reparents the window under that owner. The constructor starts a
 * work procedure whose listener calls checkGracePeriod. On the second counted call, that procedure
 * is stopped and discarded and updateWindows runs, so the fallback container Form can only be
 * created after that point. updateWindows attaches the window in one of two ways: through Controls
 * membership when both handles map to Forms controls, or through native reparenting watched by two
 * WindowPlacement objects. It then replays the useable, decorations, state, shown, position and
 * z-order settings through updateWindow. Position and state changes from either route reach
 * subclasses through windowPositionChanged and windowStateChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using lornevia.application.core.utilities;
using lornevia.c4.utilities;
using lornevia.application.interop;
using System.IO;

namespace lornevia.application.plugin
{
	/// <summary>
	/// ProductBasePlatform: Product
	/// </summary>
	public abstract class ProductBasePlatform : System.Windows.Forms.UserControl, lornevia.application.core.interfaces.Product, lornevia.application.core.interfaces.Host
	{
		/// <summary>
		/// Expert Platform: static Methods & Fields
		/// </summary>
		public static readonly System.Int32[] EMPTY_INT_LIST = new System.Int32[]{};
		/// <summary>
		/// EMPTY_STRING_LIST is the default decoration list in controllerDecorationsChanged and the
		/// value getDecorations returns.
		/// </summary>
		public static readonly System.String[] EMPTY_STRING_LIST = new System.String[]{};
		public static readonly System.Object[] EMPTY_OBJECT_LIST = new System.Object[]{};
		public static readonly java.lang.Class[] EMPTY_CLASS_LIST = new java.lang.Class[]{};

		/// <summary>
		/// Windows Base Platform: abstract Methods
		/// </summary>
		public abstract lornevia.data.model.DataSet getControllerDataSet();
		/// <summary>
		/// Receives x, y, width and height from the Forms event handlers and the placement handlers
		/// below; which of them reports depends on parentHasControl and windowShouldFill.
		/// </summary>
		public abstract void windowPositionChanged(int x, int y, int w, int h);
		/// <summary>
		/// Receives "normal", "minimized" or "maximized" from parent_PositionChanged or from the
		/// placement handlers.
		/// </summary>
		public abstract void windowStateChanged(System.String state);

		/// <summary>
		/// Product and Host: abstract Methods
		/// </summary>
		public abstract lornevia.c4.AsyncResult addDecoration(System.String decoration);
		public abstract lornevia.c4.AsyncResult addListener(lornevia.c4.Product.Listener listener);
		public abstract lornevia.c4.AsyncResult addListener(lornevia.c4.services.Controller.Listener listener);
		public abstract lornevia.c4.AsyncResult addListener(lornevia.c4.Session.Listener listener);
		public abstract void addListener(lornevia.core.Portal.Listener listener);
		public abstract lornevia.c4.AsyncResult addListener(lornevia.c4.Host.Listener listener);
		public abstract void addPort(lornevia.core.Port.Definition definition);
		public abstract lornevia.c4.AsyncResult bringToFront();
		public abstract void clear();
		public abstract lornevia.c4.AsyncResult closeSession(System.String sessionId);
		public abstract System.Boolean containsPort(System.String name);
		public abstract lornevia.c4.AsyncResult getCompanyName();
		public abstract lornevia.c4.AsyncResult getCompanyPhone();
		public abstract lornevia.c4.AsyncResult getCompanyURL();
		public abstract lornevia.c4.AsyncResult getContext();
		public abstract lornevia.c4.AsyncResult getController();
		public abstract lornevia.c4.AsyncResult getDescription();
		public abstract lornevia.c4.AsyncResult getHost();
		public abstract lornevia.c4.AsyncResult getInformation();
		public abstract lornevia.data.model.DataSet getModel();
		public abstract lornevia.c4.AsyncResult getPlatformVersions();
		public abstract lornevia.c4.AsyncResult getPrimarySession();
		public abstract lornevia.c4.AsyncResult getProduct(System.String identifier);
		public abstract lornevia.c4.AsyncResult getProductArguments();
		public abstract lornevia.c4.AsyncResult getProductClass();
		public abstract lornevia.c4.AsyncResult getProductContainer();
		public abstract lornevia.c4.AsyncResult getProductDescription();
		public abstract lornevia.c4.AsyncResult getProductFamily();
		public abstract lornevia.c4.AsyncResult getProductIcon();
		public abstract lornevia.c4.AsyncResult getProductIdentifier();
		public abstract lornevia.c4.AsyncResult getProductLocation();
		public abstract lornevia.c4.AsyncResult getProductName();
		public abstract lornevia.c4.AsyncResult getProductRemote();
		public abstract lornevia.c4.AsyncResult getProductVersion();
		public abstract lornevia.c4.AsyncResult getProducts();
		public abstract lornevia.c4.AsyncResult getProgress();
		public abstract lornevia.c4.AsyncResult getProperties();
		public abstract lornevia.c4.AsyncResult getProperty(System.String name);
		public abstract lornevia.c4.AsyncResult getPropertyChoices(System.String name);
		public abstract lornevia.c4.AsyncResult getRatedData(System.String identifier);
		public abstract lornevia.c4.AsyncResult getRatedDataIdentifiers();
		public abstract lornevia.c4.AsyncResult getRating(System.String identifier);
		public abstract lornevia.c4.AsyncResult getService(System.String name, lornevia.c4.Context context);
		public abstract lornevia.c4.AsyncResult getServices();
		public abstract lornevia.c4.AsyncResult getSession(System.String sessionId);
		public abstract lornevia.c4.AsyncResult getSessionId();
		public abstract lornevia.c4.AsyncResult getSessionIds();
		public abstract lornevia.c4.AsyncResult getStatus();
		public abstract lornevia.c4.AsyncResult getUsedData(System.String identifier);
		public abstract lornevia.c4.AsyncResult getUsedDataIdentifiers();
		public abstract lornevia.c4.AsyncResult hasDecoration(System.String decoration);
		public abstract lornevia.c4.AsyncResult initialize();
		public abstract lornevia.c4.AsyncResult openSession(System.String identifier, System.String arguments);
		public abstract lornevia.core.Port port(System.String name);
		public abstract java.util.Iterator ports();
		public abstract lornevia.c4.AsyncResult rateData(System.String identifier, System.String data);
		public abstract lornevia.c4.AsyncResult removeDecoration(System.String decoration);
		public abstract lornevia.c4.AsyncResult removeListener(lornevia.c4.Product.Listener listener);
		public abstract lornevia.c4.AsyncResult removeListener(lornevia.c4.services.Controller.Listener listener);
		public abstract lornevia.c4.AsyncResult removeListener(lornevia.c4.Session.Listener listener);
		public abstract void removeListener(lornevia.core.Portal.Listener listener);
		public abstract lornevia.c4.AsyncResult removeListener(lornevia.c4.Host.Listener listener);
		public abstract lornevia.c4.AsyncResult sendToBack();
		public abstract lornevia.c4.AsyncResult setDecorations(System.String[] decorations);
		public abstract lornevia.c4.AsyncResult setHost(lornevia.c4.Host host);
		public abstract void setModel(lornevia.data.model.DataSet model);
		public abstract lornevia.c4.AsyncResult setOwner(System.String owner);
		/// <summary>
		/// updateWindows calls this with four zeros when a nonzero owner handle replaces the
		/// fallback container.
		/// </summary>
		public abstract lornevia.c4.AsyncResult setPosition(System.Int32[] position);
		public abstract lornevia.c4.AsyncResult setProperty(System.String name, System.String value);
		public abstract lornevia.c4.AsyncResult setShown(System.Boolean shown);
		public abstract lornevia.c4.AsyncResult setState(System.String state);
		public abstract lornevia.c4.AsyncResult setUseable(System.Boolean useable);
		public abstract lornevia.c4.AsyncResult uninitialize();
		public abstract lornevia.c4.AsyncResult useData(System.String identifier, System.String data);
		public abstract lornevia.c4.AsyncResult validate(System.String unused);

		public virtual System.String getTempDir()
		{
			System.String path = System.IO.Path.GetTempPath();

			return path;
		}

		public static System.String[] getCommandLineArguments()
		{
			System.String[] args = System.Environment.GetCommandLineArgs();

			return args;
		}

		public static System.String getInstallPropertiesFile()
		{
			System.String path = "install.properties";

			// Gets the assembly that defines this class by round-tripping the type through the
			// java.lang.Class bridge; a null assembly or location leaves the path relative.
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetAssembly(java.lang.Class.ToType(java.lang.Class.FromType(typeof(lornevia.application.plugin.ProductBasePlatform))));
			System.String location = (assembly == null ? (System.String)null : assembly.Location);

			// Example: an assembly located in folder D yields D\install.properties; otherwise the
			// bare name is returned and is resolved against the current directory by whoever opens
			// it.
			if (location != null)
			{
				path = new java.lang.StringBuffer().append(System.IO.Path.GetDirectoryName(location)).append("\\").append(path).ToString();
			}

			return path;
		}

		/// <summary>
		/// Windows Base Platform: Constructor Methods
		/// </summary>
		public ProductBasePlatform() : this((object)null)
		{
		}

		/// <summary>
		/// parent is kept as originalParent; when it is a Form, it is what the Host getters below
		/// report on, and its handle is one of the two that parentHasControl accepts.
		/// </summary>
		public ProductBasePlatform(System.Object parent)
		{
			
			this.logger = Log.getLogger(((object)this));
			logger.info((object)"ProductBasePlatform instantiation started.");
			this.windowHandle = System.IntPtr.Zero;
			this.windowControl = null;
			this.parentHandle = System.IntPtr.Zero;
			this.parentControl = null;
			this.originalParent = parent;
			this.container = null;
			// The delegates are created once so that updateWindows can detach the same instances
			// with -= that it attached with +=.
			this.windowPositionChangedListener = new System.EventHandler(this.window_PositionChanged);
			this.parentPositionChangedListener = new System.EventHandler(this.parent_PositionChanged);
			this.gracePeriodWorkProc = null;
			this.gracePeriodComplete = false;
			this.windowPlacement = null;
			this.parentPlacement = null;
			// Each handler keeps a back-reference to this instance so it can call the private
			// helpers and the abstract callbacks.
			this.gracePeriodWorkProcListener = new ProductBasePlatform.GracePeriodHandler(this);
			this.windowPlacementListener = new ProductBasePlatform.WindowPlacementHandler(this);
			this.parentPlacementListener = new ProductBasePlatform.ParentPlacementHandler(this);
			this.isConstructed = false;
			this.InitializeComponent();
			// The procedure calls checkGracePeriod through GracePeriodHandler, with 500 passed as
			// given. While it is non-null, updateWindows creates no fallback container and
			// controllerShownChanged hides a hosted window.
			this.gracePeriodWorkProc = new WorkProcedure(this.gracePeriodWorkProcListener, 500);
			// isConstructed is set only after activation, and checkGracePeriod ignores calls while
			// constructed() is false, so a run before this point is not counted toward the grace
			// period.
			this.gracePeriodWorkProc.active(true);
			(this.isConstructed) = true;
			logger.info((object)"ProductBasePlatform instantiation completed.");
		}

		public virtual System.Boolean constructed()
		{
			return (this.isConstructed);
		}

		/// <summary>
		/// A change of owner handle reruns the whole detach and attach logic in updateWindows.
		/// </summary>
		public virtual void controllerOwnerChanged()
		{
			this.updateWindows();
		}

		/// <summary>
		/// A change of window handle is handled the same way as an owner change.
		/// </summary>
		public virtual void controllerWindowChanged()
		{
			this.updateWindows();
		}

		public virtual void controllerUseableChanged()
		{
			// getHandle returns the hosting parent when this platform owns it, so enabling and
			// disabling act on that Form rather than on the child.
			System.IntPtr windowHandle = this.getHandle();
			// Defaults to enabled when the controller data set holds no useable value.
			bool useable = lornevia.application.data.utilities.DataSetUtil.getBoolean(this.getControllerDataSet(), lornevia.application.core.interfaces.Product.Model.Controller.useable, true);

			lornevia.c4.utilities.WindowingUtil.enableWindow(((object)windowHandle), useable);
		}

		public virtual void controllerDecorationsChanged()
		{
			System.IntPtr windowHandle = this.getHandle();
			System.String[] decorations = EMPTY_STRING_LIST;

			// Without a decorations entry, the empty list is passed on to the window.
			if (this.getControllerDataSet().contains(lornevia.application.core.interfaces.Product.Model.Controller.decorations))
			{
				decorations = (System.String[])this.getControllerDataSet().get(lornevia.application.core.interfaces.Product.Model.Controller.decorations).toArray(((object)decorations));
			}
			lornevia.c4.utilities.WindowingUtil.setDecorations(((object)windowHandle), decorations);
		}

		public virtual void controllerStateChanged()
		{
			System.IntPtr windowHandle = this.getHandle();
			// Defaults are "normal" for state and false for shown. Example: a hidden, normal
			// window whose parent is not a non-normal Form skips setState entirely.
			System.String state = this.getControllerDataSet().getStringAt(lornevia.application.core.interfaces.Product.Model.Controller.state, 0, "normal");
			bool shown = lornevia.application.data.utilities.DataSetUtil.getBoolean(this.getControllerDataSet(), lornevia.application.core.interfaces.Product.Model.Controller.shown, false);
			// setState runs when the window is shown, or a non-normal state is requested, or a
			// hosting Form is itself minimized or maximized.
			if ((shown || !state.Equals((object)"normal")) || (this.parentHasControl() && (this.parentControl is System.Windows.Forms.Form) && !((System.Windows.Forms.Form)this.parentControl).WindowState.Equals((object)System.Windows.Forms.FormWindowState.Normal)))
			{
				lornevia.c4.utilities.WindowingUtil.setState(((object)windowHandle), state);
			}
		}

		public virtual void controllerPositionChanged()
		{
			// A window that fills an unhosted parent is sized by updateWindows and
			// ParentPlacementHandler, so controller positions are ignored here.
			if (!this.parentHasControl() && this.windowShouldFill())
			{
				return;
			}

			System.IntPtr windowHandle = this.getHandle();
			int[] position = {0, 0, 0, 0};

			// Only a four-value position is applied; a three-value entry, for example, falls back
			// to {0, 0, 0, 0}.
			if (this.getControllerDataSet().sizeOf(lornevia.application.core.interfaces.Product.Model.Controller.position, 0) == 4)
			{
				position = (int[])this.getControllerDataSet().get(lornevia.application.core.interfaces.Product.Model.Controller.position).toArray(((object)position));
			}
			lornevia.c4.utilities.WindowingUtil.setPosition(((object)windowHandle), position);
		}

		public virtual void controllerShownChanged()
		{
			// The first line is true only for a hosted window during the grace period. The second
			// line turns that into hidden; otherwise visibility follows shown, defaulting to true.
			System.Boolean visible = this.parentHasControl() && (!Equals(this.gracePeriodWorkProc, null));
			// Trace: hosted with the grace procedure still alive gives visible = !true && ...,
			// which is false; after the grace period it gives !false && shown.
			visible = !visible && lornevia.application.data.utilities.DataSetUtil.getBoolean(this.getControllerDataSet(), lornevia.application.core.interfaces.Product.Model.Controller.shown, true);

			lornevia.c4.utilities.WindowingUtil.setVisible(((object)this.getHandle()), visible);
		}

		public virtual void controllerZOrderChanged(System.Boolean front)
		{
			System.IntPtr windowHandle = this.getHandle();

			if (front)
			{
				lornevia.c4.utilities.WindowingUtil.bringToFront(((object)windowHandle));
			}
			else
			{
				lornevia.c4.utilities.WindowingUtil.sendToBack(((object)windowHandle));
			}
		}

		/// <summary>
		/// Dynamic Windows Platform: Methods
		/// </summary>
		private void updateWindows()
		{
			// Both handles default to zero when absent, and zero means no window or no owner.
			System.Int32 windowHandleData = this.getControllerDataSet().getIntAt(lornevia.application.core.interfaces.Product.Model.Controller.window, 0, 0);
			System.Int32 parentHandleData = this.getControllerDataSet().getIntAt(lornevia.application.core.interfaces.Product.Model.Controller.owner, 0, 0);

			System.IntPtr windowHandle = new System.IntPtr(windowHandleData);
			System.IntPtr parentHandle = new System.IntPtr(parentHandleData);

			// Control.FromHandle yields null for handles with no Forms control in this process,
			// which later selects the native reparenting branch.
			System.Windows.Forms.Control windowControl = System.Windows.Forms.Control.FromHandle(windowHandle);
			System.Windows.Forms.Control parentControl = System.Windows.Forms.Control.FromHandle(parentHandle);
			
			// With no owner, the platform supplies its own Form as parent, but only once the grace
			// procedure has been discarded.
			if (parentHandle.Equals(System.IntPtr.Zero))
			{
				if (Equals(this.gracePeriodWorkProc, null))
				{
					if(this.container == null)
					{
						this.container = new System.Windows.Forms.Form();
						logger.debug((object)"ProductBasePlatform: container gets new Form.");
					}
					// Reading Handle forces the container's native window to exist so it can serve
					// as the parent handle.
					parentHandle = this.container.Handle;
					parentControl = this.container;
				}
			}
			else if(this.container != null)
			{
				// A nonzero owner replaces the fallback container: the container is hidden and
				// released, and the reported position is reset to zeros.
				this.container.Visible = false;
				logger.debug((object)"ProductBasePlatform: container is set to NULL.");
				this.container = null;
				System.Int32[] position = {0, 0, 0, 0};

				this.setPosition(position);
			}

			// Nothing is re-parented unless the window or parent handle differs from the stored
			// pair.
			if (!windowHandle.Equals(this.windowHandle) || !parentHandle.Equals(this.parentHandle))
			{
				// The old pair is detached only if both of its handles were nonzero, because only
				// such pairs were ever attached.
				if (!this.windowHandle.Equals(System.IntPtr.Zero) && !this.parentHandle.Equals(System.IntPtr.Zero))
				{
					// Managed detach reverses the managed attach below: it removes membership,
					// unsubscribes all four handlers and resets docking.
					if (this.windowControl != null && this.parentControl != null)
					{
						this.parentControl.Controls.Remove(this.windowControl);
						this.windowControl.Parent = ((System.Windows.Forms.Control)null);
						this.windowControl.LocationChanged -= this.windowPositionChangedListener;
						this.parentControl.LocationChanged -= this.parentPositionChangedListener;
						this.windowControl.SizeChanged -= this.windowPositionChangedListener;
						this.parentControl.SizeChanged -= this.parentPositionChangedListener;
						this.windowControl.Dock = System.Windows.Forms.DockStyle.None;
					}
					else
					{
						// Native detach assumes the previous attach took the native branch, which
						// is where both placement watchers were created.
						lornevia.c4.utilities.WindowingUtil.setParent(((object)this.windowHandle), ((object)System.IntPtr.Zero));
						this.windowPlacement.stop();
						this.windowPlacement.removeListener(this.windowPlacementListener);
						this.windowPlacement = null;
						this.parentPlacement.stop();
						this.parentPlacement.removeListener(this.parentPlacementListener);
						this.parentPlacement = null;
					}
				}
				// The new pair is stored before attaching, because parentHasControl,
				// windowShouldFill and getHandle all read these fields.
				this.windowHandle = windowHandle;
				this.windowControl = windowControl;
				this.parentHandle = parentHandle;
				this.parentControl = parentControl;
				if (!this.windowHandle.Equals(System.IntPtr.Zero) && !this.parentHandle.Equals(System.IntPtr.Zero))
				{
					if (this.windowControl != null && this.parentControl != null)
					{
						// Adding the child to the parent's Controls makes Forms position it; the
						// handlers then forward Location and Size changes.
						this.parentControl.Controls.Add(this.windowControl);
						this.windowControl.LocationChanged += this.windowPositionChangedListener;
						this.parentControl.LocationChanged += this.parentPositionChangedListener;
						this.windowControl.SizeChanged += this.windowPositionChangedListener;
						this.parentControl.SizeChanged += this.parentPositionChangedListener;
						// Docking to Fill keeps the child covering the parent without further
						// position calls.
						this.windowControl.Dock = (this.windowShouldFill() ? DockStyle.Fill : DockStyle.None);
					}
					else
					{
						// Native branch: the window is reparented through WindowingUtil, and one
						// watcher is kept on each handle for moves and state changes.
						lornevia.c4.utilities.WindowingUtil.setParent(((object)this.windowHandle), ((object)this.parentHandle));
						this.windowPlacement = new WindowPlacement(this.windowHandle);
						this.windowPlacement.addListener(this.windowPlacementListener);
						this.windowPlacement.start();
						this.parentPlacement = new WindowPlacement(this.parentHandle);
						this.parentPlacement.addListener(this.parentPlacementListener);
						this.parentPlacement.start();
						if(this.windowShouldFill())
						{
							// Fill sizes the child to the parent with its origin at zero; for
							// example, a parent at {100, 50, 800, 600} gives the child {0, 0, 800,
							// 600}.
							System.Int32[] position = this.parentPlacement.getPosition();

							position[0] = 0;
							position[1] = 0;
							this.windowPlacement.setPosition(position);
						}
					}
				
					// A newly attached pair gets the full set of controller settings reapplied.
					this.updateWindow();
				}
			}
		}

		private void updateWindow()
		{
			// When hosting, the child is forced to the front, enabled and visible, and the
			// controller settings then act on the hosting parent through getHandle.
			if (this.parentHasControl())
			{
				lornevia.c4.utilities.WindowingUtil.bringToFront(((object)this.windowHandle));
				lornevia.c4.utilities.WindowingUtil.enableWindow(((object)this.windowHandle), true);
				lornevia.c4.utilities.WindowingUtil.setVisible(((object)this.windowHandle), true);
			}
			// Replays each controller setting in a fixed order and finishes by bringing the target
			// window to the front.
			this.controllerUseableChanged();
			this.controllerDecorationsChanged();
			this.controllerStateChanged();
			this.controllerShownChanged();
			this.controllerPositionChanged();
			this.controllerZOrderChanged(true);
		}

		/// <summary>
		/// Dynamic Windows Platform: Utility Methods
		/// </summary>
		private System.Boolean parentHasControl()
		{
			System.Boolean result = false;

			// Only two parents count as hosted by this platform: the lazily created fallback
			// container and the Form passed to the constructor.
			if(this.container != null && this.container.Handle.Equals(this.parentHandle))
			{
				result = true;
			}
			else if(this.originalParent != null && this.originalParent is System.Windows.Forms.Form)
			{
				if(((System.Windows.Forms.Form)this.originalParent).Handle.Equals(this.parentHandle))
				{
					result = true;
				}
			}

			return result;
		}

		private System.Boolean windowShouldFill()
		{
			// Fill applies when hosting, or when getPosition gives fewer than four values or four
			// zeros. Because getPosition returns zeros unless originalParent is a Form, a platform
			// without a Form parent always fills.
			int[] position = (int[])lornevia.c4.utilities.Result.resolve(this.getPosition());
			return this.parentHasControl() || position.Length < 4 || position[0] == 0 && position[1] == 0 && position[2] == 0 && position[3] == 0;
		}

		private System.IntPtr getHandle()
		{
			System.IntPtr result = System.IntPtr.Zero;

			// Window-level commands target the hosting parent when this platform owns it, and the
			// product window otherwise.
			if (this.parentHasControl())
			{
				result = this.parentHandle;
			}
			else
			{
				result = this.windowHandle;
			}

			return result;
		}

		public virtual void window_PositionChanged(System.Object o, System.EventArgs e)
		{
			// Child moves are reported only when the child is not filling its parent; a filling
			// child's geometry is reported through the parent instead.
			if(!this.windowShouldFill())
			{
				this.windowPositionChanged(this.windowControl.Location.X, this.windowControl.Location.Y, this.windowControl.Size.Width, this.windowControl.Size.Height);
			}
		}

		public virtual void parent_PositionChanged(System.Object o, System.EventArgs e)
		{
			// Only a hosted parent reports its bounds and maps FormWindowState to the same strings
			// that the placement handlers use.
			if (this.parentHasControl())
			{
				this.windowPositionChanged(this.parentControl.Location.X, this.parentControl.Location.Y, this.parentControl.Size.Width, this.parentControl.Size.Height);

				if(this.parentControl is Form)
				{
					System.String state = "normal";
					System.Windows.Forms.FormWindowState result = ((System.Windows.Forms.Form)this.parentControl).WindowState;

					if (result.Equals(System.Windows.Forms.FormWindowState.Minimized))
					{
						state = "minimized";
					}
					else if (result.Equals(System.Windows.Forms.FormWindowState.Maximized))
					{
						state = "maximized";
					}
					this.windowStateChanged(state);
				}
			}
		}

		public virtual void checkGracePeriod()
		{
			logger.debug((object)"ProductBasePlatform: gracePeriod Start.");
			// Calls made before construction finishes are ignored and do not count.
			if(this.constructed())
			{
				logger.debug((object)"ProductBasePlatform: gracePeriod Constructed is true.");
				// Two counted calls are needed: the first only sets the flag, and the second ends
				// the grace period.
				if(this.gracePeriodComplete)
				{
					// Nulling the procedure is the signal that updateWindows and
					// controllerShownChanged test to leave the grace period.
					gracePeriodWorkProc.active(false);
					gracePeriodWorkProc = null;
					this.updateWindows();
					logger.debug((object)"ProductBasePlatform: gracePeriod Completed.");
				}
				else
				{
					this.gracePeriodComplete = true;
					logger.debug((object)"ProductBasePlatform: gracePeriod: next call.");
				}
			}
		}

		/// <summary>
		/// Windows Base Platform: Host Methods
		/// </summary>
		public virtual lornevia.c4.AsyncResult getOwner()
		{
			// Reports the constructor's parent object converted through
			// WindowingUtil.windowToString, which may be null.
			return new CompletedResult(this, lornevia.c4.utilities.WindowingUtil.windowToString(this.originalParent));
		}

		public virtual lornevia.c4.AsyncResult getWindow()
		{
			// Reports this user control itself as the window.
			return new CompletedResult(this, lornevia.c4.utilities.WindowingUtil.windowToString(this));
		}

		public virtual lornevia.c4.AsyncResult getUseable()
		{
			System.Boolean result = true;

			// Useable mirrors the parent Form's Enabled, and is true when there is no Form parent.
			if (this.originalParent != null && this.originalParent is System.Windows.Forms.Form)
			{
				result = ((System.Windows.Forms.Form)this.originalParent).Enabled;
			}
			lornevia.c4.AsyncResult asyncResult = new CompletedResult(this, result);

			return asyncResult;
		}

		public virtual lornevia.c4.AsyncResult getDecorations()
		{
			// Decorations are never read back from a window; the empty list is always returned.
			return new CompletedResult(this, EMPTY_STRING_LIST);
		}

		public virtual lornevia.c4.AsyncResult getState()
		{
			System.String result = "normal";

			// Maps the parent Form's WindowState to "minimized" or "maximized"; every other case,
			// including no Form parent, gives "normal".
			if (this.originalParent != null && this.originalParent is System.Windows.Forms.Form)
			{
				System.Windows.Forms.FormWindowState formState = ((System.Windows.Forms.Form)this.originalParent).WindowState;

				if (formState.Equals(System.Windows.Forms.FormWindowState.Minimized))
				{
					result = "minimized";
				}
				else if (formState.Equals(System.Windows.Forms.FormWindowState.Maximized))
				{
					result = "maximized";
				}
			}
			lornevia.c4.AsyncResult asyncResult = new CompletedResult(this, result);

			return asyncResult;
		}

		public virtual lornevia.c4.AsyncResult getShown()
		{
			System.Boolean result = true;

			if (this.originalParent != null && this.originalParent is System.Windows.Forms.Form)
			{
				result = ((System.Windows.Forms.Form)this.originalParent).Visible;
			}
			lornevia.c4.AsyncResult asyncResult = new CompletedResult(this, result);

			return asyncResult;
		}

		public virtual lornevia.c4.AsyncResult getPosition()
		{
			System.Int32[] result = {0, 0, 0, 0};

			// Returns the parent Form's left, top, width and height, or four zeros, which
			// windowShouldFill treats as a request to fill.
			if(this.originalParent != null && this.originalParent is System.Windows.Forms.Form)
			{
				System.Windows.Forms.Form form = ((System.Windows.Forms.Form)this.originalParent);
				int[] position = {form.Left, form.Top, form.Width, form.Height};

				result = position;
			}
			lornevia.c4.AsyncResult asyncResult = new CompletedResult(this, result);

			return asyncResult;
		}

		/// <summary>
		/// Windows Base Platform: Component Designer generated method
		/// </summary>
		private void InitializeComponent()
		{
			//
			// ProductBasePlatform
			//
			this.SuspendLayout();
			this.Name = "ProductBasePlatform";
			this.Size = new System.Drawing.Size(704, 456);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Listens to the watcher on the product window, which exists only after a native attach.
		/// </summary>
		public class WindowPlacementHandler : lornevia.application.interop.WindowPlacement.Listener
		{
			public virtual void positionChanged(int[] position)
			{
				
				// Position changes from the child watcher are forwarded only when the child is not
				// filling, mirroring window_PositionChanged.
				if (!platform.windowShouldFill())
				{
					
					platform.windowPositionChanged(position[0], position[1], position[2], position[3]);
				}
				
			}

			public virtual void minimized()
			{
				
				// Child state changes are reported only when the parent is not hosted by this
				// platform; otherwise ParentPlacementHandler reports state.
				if (!platform.parentHasControl())
				{
					
					platform.windowStateChanged("minimized");
				}
				
			}

			public virtual void maximized()
			{
				
				if (!platform.parentHasControl())
				{
					
					platform.windowStateChanged("maximized");
				}
				
			}

			public virtual void restored()
			{
				
				if (!platform.parentHasControl())
				{
					
					platform.windowStateChanged("normal");
				}
				
			}

			public virtual void closed()
			{
				
				platform.logger.debug((object)"ProductBasePlatform: windowPlacementListener: closed");
			}

			public WindowPlacementHandler(ProductBasePlatform enclosingInstance)
			{
				
				platform = enclosingInstance;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			private lornevia.application.plugin.ProductBasePlatform platform;
		}

		/// <summary>
		/// Listens to the watcher on the parent handle, which exists only after a native attach.
		/// </summary>
		public class ParentPlacementHandler : lornevia.application.interop.WindowPlacement.Listener
		{
			public virtual void positionChanged(int[] position)
			{
				
				// Resizes a filling child to follow the parent; for example, a parent moving to
				// {200, 100, 640, 480} gives the child {0, 0, 640, 480}.
				if (platform.windowShouldFill())
				{
					
					// Writes into a copy of the array received from the watcher, so
					// windowPositionChanged below receives the parent's real origin.
					System.Int32[] childPosition = (System.Int32[])position.Clone();

					childPosition[0] = 0;
					childPosition[1] = 0;
					platform.windowPlacement.setPosition(childPosition);
				}
				
				// A hosted parent's geometry is what gets reported, whether or not the child was
				// resized above.
				if (platform.parentHasControl())
				{
					
					platform.windowPositionChanged(position[0], position[1], position[2], position[3]);
				}
				
			}

			public virtual void minimized()
			{
				
				// This is the inverse of WindowPlacementHandler's test, so for a given
				// parentHasControl value only one of the two handlers reports state changes.
				if (platform.parentHasControl())
				{
					
					platform.windowStateChanged("minimized");
				}
				
			}

			public virtual void maximized()
			{
				
				if (platform.parentHasControl())
				{
					
					platform.windowStateChanged("maximized");
				}
				
			}

			public virtual void restored()
			{
				
				if (platform.parentHasControl())
				{
					
					platform.windowStateChanged("normal");
				}
				
			}

			public virtual void closed()
			{
				
				platform.logger.debug((object)"ProductBasePlatform: parentPlacementListener: closed");
			}

			public ParentPlacementHandler(ProductBasePlatform enclosingInstance)
			{
				
				platform = enclosingInstance;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			private lornevia.application.plugin.ProductBasePlatform platform;
		}

		/// <summary>
		/// Bridges the work procedure's periodic callback to checkGracePeriod.
		/// </summary>
		public class GracePeriodHandler : lornevia.application.core.utilities.WorkProcedure.Listener
		{
			public virtual void run(lornevia.application.core.utilities.WorkProcedure sender)
			{
				
				platform.checkGracePeriod();
				
			}

			public GracePeriodHandler(ProductBasePlatform enclosingInstance)
			{
				
				platform = enclosingInstance;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			private lornevia.application.plugin.ProductBasePlatform platform;
		}

		/// <summary>
		/// Windows Base Platform: Windowing Fields
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private lornevia.application.interop.WindowPlacement.Listener windowPlacementListener;

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private lornevia.application.interop.WindowPlacement.Listener parentPlacementListener;

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private lornevia.application.core.utilities.WorkProcedure.Listener gracePeriodWorkProcListener;
		/// <summary>
		/// Public so that the nested handler classes can log through it.
		/// </summary>
		public lornevia.application.core.interfaces.Logger logger;
		/// <summary>
		/// Stored window and parent handles from the last attach; zero means nothing is attached on
		/// that side.
		/// </summary>
		private System.IntPtr windowHandle;
		/// <summary>
		/// Null when the window handle has no Forms control, which is the case that selects native
		/// reparenting.
		/// </summary>
		private System.Windows.Forms.Control windowControl;
		private System.IntPtr parentHandle;
		private System.Windows.Forms.Control parentControl;
		/// <summary>
		/// The constructor argument; it is consulted only when it is a Form.
		/// </summary>
		private System.Object originalParent;
		/// <summary>
		/// The fallback parent Form, created only when the owner handle is zero and the grace
		/// period is over, and released when a real owner appears.
		/// </summary>
		private System.Windows.Forms.Form container;
		/// <summary>
		/// Non-null during the grace period and null afterwards; several methods test this instead
		/// of a separate flag.
		/// </summary>
		private lornevia.application.core.utilities.WorkProcedure gracePeriodWorkProc;
		/// <summary>
		/// Set on the first counted grace call; the second counted call ends the grace period.
		/// </summary>
		private System.Boolean gracePeriodComplete;
		private System.Boolean isConstructed;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Both watchers are non-null only while a native attach is in place.
		/// </summary>
		private WindowPlacement windowPlacement;
		private WindowPlacement parentPlacement;
		private System.EventHandler windowPositionChangedListener;
		private System.EventHandler parentPositionChangedListener;
	}

	/// <summary>
	/// ProductContainer: Product
	/// </summary>
	public abstract class ProductContainer : ProductContainerBase
	{
		/// <summary>
		/// Passes the class and name unchanged to ProductContainerBase and adds no behaviour of its
		/// own.
		/// </summary>
		public ProductContainer(java.lang.Class klass, System.String name) : base(klass, name)
		{
		}
	}
}
