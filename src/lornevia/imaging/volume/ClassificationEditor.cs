/*
 * A WinForms control that forwards mouse, focus, resize and data calls to a
 * ClassificationEditorController, converting points, rectangles and colours between System.Drawing
 * and java.awt at that boundary. On each resize it recomputes the client, classification and
 * zoom-button rectangles and picks scale tick spacing. It writes these into one WidgetUIParamsCLR
 * object, which it hands to the controller again after each layout. A WinForms timer produces
 * hover events that pause while the mouse moves. Colour editing goes through a dialog created on
 * first use, whose predefined palette lives in a static field shared by every editor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using lornevia.util;
namespace lornevia.imaging.volume
{
	
	/// <summary>	Interactive widget allowing the classification of regions in a volume.
	///				Classes of regions all with the same value, colour and opacity are defined. </summary>
	/// <seealso cref="lornevia.core.Actor"/>
	/// <seealso cref="VolumeCurrencyAttachable"/>
	
	[com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/core/Actor;lornevia/imaging/volume/VolumeCurrencyAttachable;")] 
	public partial class ClassificationEditor : UserControl, lornevia.core.Actor, VolumeCurrencyAttachable
	{
		private System.ComponentModel.IContainer components;
		private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(ClassificationEditor)));
		//--------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Construct a new ClassificationEditor, indicate
		/// which VolumeContext this object is to work with.
		/// </summary>
		public ClassificationEditor(Object parent):this("#VolumeContext") //$NON-NLS-1$
		{
		}
		//--------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Construct a new ClassificationEditor, indicate
		/// which VolumeContext this object is to work with.
		/// </summary>
		public ClassificationEditor():this("#VolumeContext") //$NON-NLS-1$
		{
		}
		//-----------------------------------------------------------------------------------------
		/// <summary>
		/// Constructs a new ClassificationEditor, using the specified context
		/// </summary>
		/// <param name="context"></param>
		public ClassificationEditor(String context):
			this((lornevia.core.ContextAspectFactory) lornevia.core.ContextBroker.bindToObject(context))
		{		
		}
		//-----------------------------------------------------------------------------------------
		/// <summary>
		/// Construct a new ClassificationEditor, indicate
		/// which ContextAspectFactory this object is to work with.
		/// </summary> 
	
		public ClassificationEditor(lornevia.core.ContextAspectFactory context)
		{
			
			// Every field gets a definite value before InitializeComponent wires the mouse, paint
			// and resize handlers.
			this.controller = null;
			this.clientArea = new Rectangle(0,0,0,0);
			this.classifArea = new Rectangle(0, 0, 0, 0);
			this.zoomButtonArea = new Rectangle(0, 0, 0, 0);
			this.imgOffscreen = null;
			this.opacityLabelImage = null;
			this.scaleFont = null;
			this.labelFont = null;

			tip = null; //tooltip
			uiParams = new WidgetUIParamsCLR();
			hoverTimer = new System.Windows.Forms.Timer();
			multiColorTool = null;
			disposed = false;
			
			InitializeComponent();

			uiParams = new WidgetUIParamsCLR();
			// The controller must exist before the calls below, because updateControllerUIParams
			// and setModel both forward to it.
			this.controller = new ClassificationEditorController(this, context);
			// At this point all three rectangles are still zero-sized; real layout arrives with
			// the first Resize.
			updateControllerUIParams();
			setModel(ClassificationEditorController.Model.template());
			// Timer ticks go to the same handler as the MouseHover event, so hover handling
			// repeats every 500 ms while the timer runs.
			this.hoverTimer.Tick += new EventHandler(this.onMouseHover); 
			this.hoverTimer.Interval = 500; 
			this.hoverTimer.Start();
		}
		//--------------------------------------------------------------------------------------------------------
		/// <summary>  Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	
		protected override void Dispose(bool disposing)
		{
			// Only the designer's component container is released here; fonts, bitmaps and the
			// controller are released by the lower-case dispose method.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		//--------------------------------------------------------------------------------------------------------
		/// <summary>  Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClassificationEditor));
			this.SuspendLayout();
			// 
			// ClassificationEditor
			// 
			this.Name = "ClassificationEditor";
			resources.ApplyResources(this, "$this");
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.onMouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.onMouseMove);
			this.Leave += new System.EventHandler(this.focusLost);
			this.Resize += new System.EventHandler(this.onResize);
			this.MouseEnter += new System.EventHandler(this.mouseEnter);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.paint);
			this.MouseLeave += new System.EventHandler(this.mouseExit);
			this.MouseHover += new System.EventHandler(this.onMouseHover);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.onMouseUp);
			this.ResumeLayout(false);
		}
		//--------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Indicate which model is shown when this value is shown.
		/// </summary>
	
		public virtual void setVolumeModel(lornevia.data.model.DataSet model)
		{
			controller.setVolumeModel(model);
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual lornevia.data.model.DataSet getVolumeModel()
		{
			return controller.getVolumeModel();
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual Object getConfigProperty(String name, int configType)
		{
			// The controller's static helper takes the model first and the type before the name,
			// so the arguments are reordered here.
			return ClassificationEditorController.getConfigProperty(this.getModel(), configType, name);
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual void setConfigProperty(int configType, String name, Object value)
		{
			ClassificationEditorController.setConfigProperty(this.getModel(), configType, name, value);
		}
		//--------------------------------------------------------------------------------------------------------
		//methods and private data for cross platform refactor
		private System.Drawing.Rectangle clientArea;
		/// <summary>
		/// The client area minus the margins in uiParams, recomputed in onResize.
		/// </summary>
		private System.Drawing.Rectangle classifArea;
		/// <summary>
		/// Computed by calcZoomButton from classifArea; it is always zero-sized until the first
		/// resize.
		/// </summary>
		private System.Drawing.Rectangle zoomButtonArea;
		private ClassificationEditorController controller;

		private System.Drawing.Bitmap imgOffscreen;
		private System.Drawing.Bitmap opacityLabelImage; //no vector grahpics in Java cdc!
		private System.Drawing.Font scaleFont;
		private System.Drawing.Font labelFont;

		private ClassificationEditor.Tooltip tip; //tooltip
		/// <summary>
		/// A single instance, filled with layout values and passed to the controller again after
		/// every layout change.
		/// </summary>
		private ClassificationEditor.WidgetUIParamsCLR uiParams;
		private System.Windows.Forms.Timer hoverTimer;
		private MultiColorTool multiColorTool;
		const int subSegmentLength = 3;

		/// <summary>
		/// Creates the Tooltip on first use, passing this editor as both owner and target control,
		/// so each editor has at most one ToolTip component.
		/// </summary>
		private Tooltip tooltip()
		{
			if (tip==null)
			{
				tip = new Tooltip(this, this);
			}
			return tip;
		}
		//--------------------------------------------------------------------------------------------------------
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// Do nothing to the background
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual void showToolTip(java.awt.Point ptWidget, String text)
		{
			// A null text is ignored, so any tip already showing stays as it is.
			if (text!=null)
			{
				// The controller works in widget coordinates; they become a GDI point and then
				// screen coordinates.
				tooltip().show(this.PointToScreen(awtToGdi(ptWidget)), text);
			}
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual void hideToolTip()
		{
			tooltip().hide();	
		}
		//--------------------------------------------------------------------------------------------------------
		private int mouseButtonToInt(System.Windows.Forms.MouseButtons buttons)
		{
			// Only an exact single button matches: Left gives 1, Middle 2, Right 3, and None or
			// any combination such as Left plus Right gives -1.
			int result;
			if (buttons.Equals(MouseButtons.Left))
			{
				result = 1;
			}
			else if (buttons.Equals(MouseButtons.Middle))
			{
				result = 2;
			}
			else if (buttons.Equals(MouseButtons.Right))
			{
				result = 3;
			}
			else
			{
				result = -1;
			}
			return result;
		}
		//--------------------------------------------------------------------------------------------------------
		private void onMouseDown(object sender, MouseEventArgs e)
		{
			// Event coordinates are already client-relative, so they are passed on unchanged.
			controller.onMouseDown(new java.awt.Point(e.X, e.Y), this.mouseButtonToInt(e.Button));
		}
		//--------------------------------------------------------------------------------------------------------
		private void onMouseMove(object sender, MouseEventArgs e)
		{
			// Stopping on every move and restarting when no button is down means a hover tick
			// fires only 500 ms after the pointer comes to rest.
			hoverTimer.Stop();
			controller.onMouseMove(new java.awt.Point(e.X, e.Y));
			if (!uiParams.mouseDown)
			{
				hoverTimer.Start();
			}
		}
		//--------------------------------------------------------------------------------------------------------
		private void onMouseUp(object sender, MouseEventArgs e)
		{
			controller.onMouseUp(new java.awt.Point(e.X, e.Y), this.mouseButtonToInt(e.Button));
			// The timer restarts after release whatever the button, so hover detection resumes at
			// the release point.
			hoverTimer.Start();
		}
		//--------------------------------------------------------------------------------------------------------
		private void onMouseHover(Object myObject, EventArgs myEventArgs)
		{
			// While a button is held the timer keeps running, so hover repeats every interval
			// during a drag; otherwise it fires once and waits for the next move.
			if (!uiParams.mouseDown)
			{
				hoverTimer.Stop();
			}
			// Timer ticks carry no position, so the current cursor position is read and converted
			// to client coordinates.
			controller.onMouseHover(gdiToAwt(PointToClient(Control.MousePosition)));
		}
		//--------------------------------------------------------------------------------------------------------
		private void onResize(object sender, EventArgs e)
		{
			// Bounds is in parent coordinates; zeroing X and Y keeps only the size as a local
			// rectangle.
			clientArea = this.Bounds;
			clientArea.X = 0;
			clientArea.Y = 0;
			// For example, a 400 by 200 control with margins left 30, right 10, top 10 and bottom
			// 20 gives a classification area of (30, 10, 360, 170).
			classifArea = new System.Drawing.Rectangle(clientArea.X + uiParams.leftMargin,
				clientArea.Y + uiParams.topMargin,
				clientArea.Width - uiParams.leftMargin - uiParams.rightMargin,
				clientArea.Height - uiParams.topMargin - uiParams.bottomMargin);
			// The tick interval and zoom button both depend on the new classifArea, and
			// updateControllerUIParams must run last so the controller sees all the fresh
			// rectangles.
			prepareOffscreenImage();
			determineOptimalTickInterval();
			calcZoomButton();
			updateControllerUIParams();
			this.Refresh();
		}
		//--------------------------------------------------------------------------------------------------------
		private void mouseExit(object sender, EventArgs e)
		{
			// Setting Enabled to false is the same as Stop; no hover ticks arrive while the
			// pointer is outside.
			hoverTimer.Enabled = false;
		}
		//--------------------------------------------------------------------------------------------------------
		private void mouseEnter(object sender, EventArgs e)
		{
			if (!uiParams.mouseDown)
			{
				hoverTimer.Enabled = true;
			}
		}
		//--------------------------------------------------------------------------------------------------------
		private void updateControllerUIParams()
		{
			// Each rectangle is copied into an AWT rectangle before the shared params object goes
			// back to the controller.
			uiParams.clientArea = gdiToAwt(clientArea);
			uiParams.classifArea = gdiToAwt(classifArea);
			uiParams.zoomButtonArea = gdiToAwt(zoomButtonArea);
			controller.setWidgetUIParams(uiParams);
		}
		//--------------------------------------------------------------------------------------------------------
		private void focusLost(object sender, EventArgs e)
		{
			controller.onFocusLost();
		}
		//--------------------------------------------------------------------------------------------------------
		private class WidgetUIParamsCLR : ClassificationEditorController.WidgetUIParams
		{
			/// <summary>
			/// Keeps colours in the colors map as System.Drawing colours so painting can use them
			/// directly, and converts them to AWT only when the controller asks.
			/// </summary>
			public WidgetUIParamsCLR()
			{
				init();
			}
	
			public override void setColor(String property, java.awt.Color color)
			{
				// A null colour is ignored, so the previous value for that property stays.
				if (color != null)
				{
					this.colors.put(property, awtToGdi(color));
				}
			}

			public override java.awt.Color getColor(String property)
			{
				// The conversion keeps only red, green and blue.
				return gdiToAwt((System.Drawing.Color) this.colors.get(property));
			}

			public virtual Color getGdiColor(String property)
			{
				return (System.Drawing.Color) this.colors.get(property);
			}
		}
		//--------------------------------------------------------------------------------------------------------
		private void calcZoomButton()
		{
			int minSize = 20; //was MIN_ZOOM_BUTTON_SIZE, no equivalent in CDC!
			int maxSize = 40;// was MAX_ZOOM_BUTTON_SIZE, no equivalent in CDC!
			// The button size is a tenth of the classification height, clamped to 20..40: a height
			// of 170 gives 17, raised to 20; a height of 600 gives 60, cut to 40.
			int sz = classifArea.Height / 10;
			sz = java.lang.Math.min(maxSize, sz);
			sz = java.lang.Math.max(minSize, sz);
			int szHorz = sz;
			int szVert = sz;
			zoomButtonArea = new System.Drawing.Rectangle(0,0,0,0);
			// The button sits 6 pixels in from the right edge and 3 pixels down from the top of
			// the classification area.
			zoomButtonArea.X = classifArea.X + classifArea.Width - sz - 6;
			zoomButtonArea.Y = classifArea.Y + 3;
			zoomButtonArea.Width = szHorz;
			zoomButtonArea.Height = szVert;
			
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual void dispose()
		{
			// The disposed flag makes repeated calls do nothing.
			if (disposed)
			{
				return;
			}
			disposed = true;
			if (scaleFont != null) {
				scaleFont.Dispose();
			}
			if (labelFont != null) {
				labelFont.Dispose();
			}
			if (imgOffscreen != null)
			{
				imgOffscreen.Dispose();
			}
			if (opacityLabelImage != null)
			{
				opacityLabelImage.Dispose();
			}
			if (controller != null)
			{
				// The controller is released after this widget's own drawing resources.
				controller.dispose();
			}
		}
		//--------------------------------------------------------------------------------------------------------
		private class Tooltip
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private ClassificationEditor outer;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public ToolTip tooltip;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public System.Windows.Forms.Control control;

			public Tooltip(ClassificationEditor owner, UserControl target)
			{
				outer = owner;
				if (owner==null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass((Object) owner);
				}
				tooltip = null;
				control = null;
				tooltip = new ToolTip();
				// The text appears as soon as it is set (no initial or reshow delay), and it stays until
				// hide clears it: Mono's timer takes no zero, so the pop-down waits the longest it can.
				// ShowAlways lets it appear even when the form is not active.
				tooltip.AutoPopDelay = int.MaxValue;
				tooltip.InitialDelay = 0;
				tooltip.ReshowDelay = 0;
				tooltip.ShowAlways = true;
				control = target;
				// Placeholder text registers the control with the ToolTip from the start; show and
				// hide later only change its text.
				tooltip.SetToolTip(target, "tooltip"); 
			}
	
			public virtual void show(Point ptDisplay, String text)
			{
				// The tip is shown by replacing the text attached to the control.
				tooltip.SetToolTip(control, text); 
			}
	
			public virtual void hide()
			{
				if (tooltip.GetToolTip(control) == null)
					return ;
				// Setting the text to null removes the tip from the control.
				tooltip.SetToolTip(control, null); 
			}
	
			public virtual void dispose()
			{
				tooltip.Dispose();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual Object MemberwiseClone()
			{
				Object result;
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				result = base.MemberwiseClone();
				return result;
			}
	
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual lornevia.data.model.DataSet addClassification(double r, double g, double b, double[] opacityMap)
		{
			// The controller takes the opacity map first, so the arguments are reordered here.
			return controller.addClassification(opacityMap, r, g, b);
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual bool removeClassification(lornevia.data.model.DataSet cl)
		{
			return controller.removeClassification(cl);
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual lornevia.data.model.DataSet getClassification(int i)
		{
			return controller.getClassification(i);
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual void changeClassificationColor(lornevia.data.model.DataSet cl)
		{
			java.awt.Color[] tmp;
			java.awt.Color[] nodeColours;
			java.awt.Color[] predefinedColors;

			// The palette is static, so changes made in one editor's dialog show in every other
			// editor.
			predefinedColors = ClassificationEditorController.WidgetUIParams.customColors;
			tmp = getClassificationColor(cl);
			if (multiColorTool == null)
			{
				// The dialog is created once with the top-level control as parent; later calls
				// reuse it, refilling its palette and node colours.
				multiColorTool = new MultiColorDialog(predefinedColors, tmp);
				multiColorTool.setParent(this.TopLevelControl);
			}
			else
			{
				multiColorTool.setPredefinedColors(predefinedColors);
				multiColorTool.setNodeColors(tmp);
			}
			// A cancelled dialog changes nothing, neither the palette nor the classification.
			if (!multiColorTool.activate()) {
				return ; //cancelled
			}
			predefinedColors = multiColorTool.getPredefinedColors();
			// Palette edits are stored before the node colours are applied.
			ClassificationEditorController.WidgetUIParams.customColors = predefinedColors;
			nodeColours = multiColorTool.getNodeColors();
			setClassificationColor(cl, nodeColours);
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual void setClassificationColor(lornevia.data.model.DataSet cl, double r, double g, double b)
		{
			controller.setClassificationColor(cl, r, g, b);
		}

		//--------------------------------------------------------------------------------------------------------
		public virtual void setClassificationColor(lornevia.data.model.DataSet cl, java.awt.Color[] nodeColours)
		{
			controller.setClassificationColor(cl, nodeColours);
		}

		//--------------------------------------------------------------------------------------------------------
		public virtual java.awt.Color[] getClassificationColor(lornevia.data.model.DataSet cl)
		{
			return controller.getClassificationColor(cl);
		}
		//--------------------------------------------------------------------------------------------------------
		private void determineOptimalTickInterval()
		{
			int optimalIdealMajorTicks;
			int i;
			int[] rule;

			// Before the first real layout the width is zero, so both tick frequencies become 0.
			if (classifArea.Width <= 0)
			{
				uiParams.majorTickFrequency = 0;
				uiParams.minorTickFrequency = 0;
				return ;
			}
			// This is the number of scale labels that fit, each taking its approximate width plus
			// 20 pixels of spacing.
			optimalIdealMajorTicks = classifArea.Width / (uiParams.approximateScaleLabelWidth + 20);
			// The range counts both zoom ends, so a zoom of 0..255 covers 256 values.
			int range = uiParams.zoom[1] - uiParams.zoom[0] + 1;
			if (optimalIdealMajorTicks <= 0)
			{
				// When not even one label fits, the largest frequency is used, and the table below
				// keeps it.
				uiParams.majorTickFrequency = java.lang.Integer.MAX_VALUE;
			}
			else
			{
				uiParams.majorTickFrequency = range / optimalIdealMajorTicks;
			}
			if (uiParams.majorTickFrequency < 1)
			{
				uiParams.majorTickFrequency = 1;
			}
			// Rounded step sizes, with the smallest and largest int values at the ends so the
			// search below always finds an entry.
			int[] idealMajTickRules = new int[] 
											{
												java.lang.Integer.MIN_VALUE,
												1,
												5,
												10,
												20,
												40,
												50,
												100,
												150,
												200,
												250,
												1000,
												1500,
												2000,
												3000,
												5000,
												10000,
												java.lang.Integer.MAX_VALUE
											};
			rule = idealMajTickRules;
			uiParams.minorTickFrequency = 0;
			// Scanning from the top finds the largest entry strictly below the raw frequency and
			// takes the next one up, rounding up to a table step. Width 360 with label width 40
			// fits 360/60 = 6 labels; range 256 / 6 = 42; the first entry below 42 is 40, so the
			// step becomes 50.
			for (i = rule.Length - 1; i >= 0; i += -1)
			{
				if (uiParams.majorTickFrequency > rule[i])
				{
					if (i == rule.Length - 1)
					{
						uiParams.majorTickFrequency = rule[rule.Length - 1];
					}
					else
					{
						uiParams.majorTickFrequency = rule[i + 1];
					}
					break;
				}
			}

			// Minor ticks are a fifth of the major step: 50 gives 10, while steps below 5, such as
			// 1, give 0, meaning no minor ticks.
			uiParams.minorTickFrequency = uiParams.majorTickFrequency / 5;
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual void setDRC(int lower, int upper)
		{
			// The display range bounds go to the controller unchanged.
			controller.setDRC(lower, upper);
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual int[] getDRC()
		{
			int[] result = controller.getDRC();
			if (result == null)
			{
				return null;
			}
			return result;
		}
		//--------------------------------------------------------------------------------------------------------
		private static java.awt.Point gdiToAwt(System.Drawing.Point gdiPoint)
		{
			java.awt.Point result;

			result = new java.awt.Point(gdiPoint.X, gdiPoint.Y);
			return result;
		}
		private static java.awt.Rectangle gdiToAwt(System.Drawing.Rectangle gdiRect)
		{
			java.awt.Rectangle result;

			result = new java.awt.Rectangle(gdiRect.X, gdiRect.Y, gdiRect.Width, gdiRect.Height);
			return result;
		}

		private static java.awt.Color gdiToAwt(System.Drawing.Color color)
		{
			java.awt.Color result;

			// Alpha is dropped, so the AWT colour is always opaque.
			result = new java.awt.Color(color.R, color.G, color.B);
			return result;
		}

		private static System.Drawing.Point awtToGdi(java.awt.Point awtPt)
		{
			System.Drawing.Point result;

			result = new System.Drawing.Point(awtPt.x, awtPt.y);
			return result;
		}
		private static System.Drawing.Rectangle awtToGdi(java.awt.Rectangle awtRect)
		{
			return new System.Drawing.Rectangle(awtRect.x, awtRect.y, awtRect.width, awtRect.height);
		}

		private static System.Drawing.Color awtToGdi(java.awt.Color color)
		{
			System.Drawing.Color result;
			// Null becomes Color.Empty; setColor filters nulls out before it gets here.
			if (color == null)
			{
				result = System.Drawing.Color.Empty;
			}
			else
			{
				// FromArgb with three components always gives an opaque colour.
				result = System.Drawing.Color.FromArgb(color.getRed(), color.getGreen(), color.getBlue());
			}
			return result;
		}

		

		//--------------------------------------------------------------------------------------------------------
		public virtual void updateUI()
		{
			// Refresh invalidates the control and repaints it at once.
			this.Refresh();
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual lornevia.data.model.DataSet getModel()
		{
			return controller.getModel();
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			// Also used by the constructor with the template model.
			controller.setModel(model);
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual void addListener(Listener listener)
		{
			// The controller keeps the listeners and calls them, for example to ask whether a
			// context menu may be shown.
			controller.addListener(listener);
		}
		//--------------------------------------------------------------------------------------------------------
		public virtual void removeListener(Listener listener)
		{
			controller.removeListener(listener);
		}
		//--------------------------------------------------------------------------------------------------------
		[com.ms.vjsharp.cor.JavaInterface]
		[com.ms.vjsharp.cor.JavaFlags(1545)] 
		[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")] 
		public interface Listener : java.util.EventListener
		{
			/// <returns>   Returns true if the menu is to be shown false  otherwise </returns>
			bool showContextMenu(ClassificationEditor source, ClassificationEditorController.SelectionArgs details);
		}

		//------------------------------------------------------------------------------------------
		public virtual void attached(lornevia.core.Pin pin)
		{
			// Pin attachment and detachment, and volume currency events below, go straight to the
			// controller.
			controller.attached(pin);
		}
		//----------------------------------------------------------------------------------------
		public virtual void detached(lornevia.core.Pin pin)
		{
			controller.detached(pin);
		}
		//-----------------------------------------------------------------------------------------
		public virtual void occurred(Object sender, VolumeCurrencyChangeEvent e)
		{
			controller.occurred(sender, e);
		}
		//----------------------------------------------------------------------
		public virtual void setVisible(bool value)
		{
			// Visibility is set on the control itself.
			Visible = value;
		}
		//----------------------------------------------------------------------
		public virtual Object getControl()
		{
			// The widget itself is the toolkit control that callers embed.
			return this;
		}
		//-----------------------------------------------------------------------------------------
		bool disposed;
		//--------------------------------------------------------------------------------------------------------
	}
}
