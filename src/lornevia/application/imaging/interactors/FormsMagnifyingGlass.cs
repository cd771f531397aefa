/*
 * Hosts a magnifying glass as a Windows Forms control. The constructor fills the control with its
 * own viewer and hands both to an inner MagnifyingGlass subclass, which holds the magnifying
 * logic. That core calls back into the control to show, move, resize and reshape it. When the
 * source viewer changes, the core moves the control into that viewer's parent so the glass sits
 * over it. parentControl records that parent and is also the frame used to convert screen points
 * when recentring.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.imaging.viewer;
using Dimension = java.awt.Dimension;
using Point = java.awt.Point;
using Class = java.lang.Class;




namespace lornevia.application.imaging.interactors
{
  [JavaInterfaces( "1;lornevia/application/imaging/interactors/MagnifyingGlass+Container;")]
  public partial class FormsMagnifyingGlass : System.Windows.Forms.Control, MagnifyingGlass.Container
  {
    /// <summary>
    /// Returns the core built in the constructor.
    /// </summary>
    public virtual MagnifyingGlass magnifier()
    {
    return this.core;
    }


		/// Create the magnifying glass UI.
    public FormsMagnifyingGlass() : this("#ImagingContext")
    {
    }

		/// Create the magnifying glass UI within a specified viewer context.
    public FormsMagnifyingGlass(String context)
    {
    // This preference is read once at construction. When it is false, setRegion leaves the control
    // rectangular.
    this.applyRegion = lornevia.util.Preference.getBoolean(Class.FromType(typeof(FormsMagnifyingGlass)), "MagnifyingGlass.applyRegion", true);
    this.parentControl = null;
    this.components = null;
    // First create a viewer the glass will use.
    lornevia.imaging.viewer.FormsViewer viewer  = new FormsViewer(context);
    viewer.Dock = System.Windows.Forms.DockStyle.Fill;
    this.Controls.Add(viewer);
    // Then create the UI.
    InitializeComponent();
    this.Name = "Magnifying Glass";
    this.core = new MagnifyingGlassCore(this, context, viewer);
    }


		/// Recentre the viewer on a screen point (<code>x,y</code>).
    private void recentreGlass(Point screenPt)
    {
		System.Drawing.Size size = this.Size;
		// Offsetting by half the control size puts the point at the glass centre. A 200x100 glass
		// at screen point (500, 300) gets a corner at (400, 250) in screen terms, which is then
		// converted to client coordinates.
		Point delta = new Point(screenPt.x - (size.Width / 2), screenPt.y - (size.Height / 2));
		System.Drawing.Point corner;
        // Without a parent, the corner is converted relative to the glass itself.
        if (parentControl != null)
        {
            corner = parentControl.PointToClient(
                new System.Drawing.Point(delta.x, delta.y));
        }
        else
        {
            corner = this.PointToClient(
                new System.Drawing.Point(delta.x, delta.y));
        }
            this.Location = corner;
    }

		/** Resize the viewer to a client (<code>width,height</code>). */
    private void resizeGlass(Dimension dimension)
    {
		// Sets the client size, so borders are not counted in the requested dimension.
		System.Drawing.Size size = new System.Drawing.Size(dimension.width, dimension.height);
		this.ClientSize = size;
    }

	#region Windows UI code

	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();	
	}

	/** Clean up any resources being used.
	 */
	[JavaFlags( 4)]

    protected override void Dispose(bool disposing)
    {
      // Managed components are released only on an explicit dispose, not from a finalizer call.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

	#endregion // Windows UI code

	/// (@java.overrides Container#setRegion()).
    [JavaFlags( 4)]

    public virtual void setRegion()
    {
		
	        if (!applyRegion)
	            return;

		System.Drawing.Drawing2D.GraphicsPath gPath = 
			new System.Drawing.Drawing2D.GraphicsPath();
		// When the glass is hidden, an empty rectangle yields an empty ellipse, so the whole
		// control is clipped away. Otherwise the ellipse fills the client rectangle, and it is
		// rebuilt on each call.
		System.Drawing.Rectangle rect = this.ClientRectangle;
	        if (!core.getGlassVisible())
	        {
	            rect.Width = 0;
	            rect.Height = 0;
	        }
	        gPath.AddEllipse(rect);
		System.Drawing.Region activeregion = new System.Drawing.Region(gPath);
		this.Region = activeregion;
    }

	

    /* Adaptor class */

	/// Adaptor class for the magnifying glass.

    [InnerAttribute]
	[JavaFlags( 34)]
    class MagnifyingGlassCore : MagnifyingGlass
    {
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[JavaFlags( 32770)]
		private FormsMagnifyingGlass owner;

		public MagnifyingGlassCore(FormsMagnifyingGlass container, String context, lornevia.imaging.viewer.Viewer glass):base(context, glass)
		{
			owner = container;
			if (container == null) {
				ObjectImpl.getClass(container);
			}

		}
        [JavaFlags( 4)]
        public override void showGlass(bool visible)
        {
			// Showing the glass also raises it above its siblings and gives it focus. Hiding it
			// only changes visibility.
			owner.Visible =  visible;
            if (visible)
            {
                owner.BringToFront();
                owner.Select();
                owner.Focus();
            }
        }

        public override bool setSourceViewer(lornevia.imaging.viewer.Viewer sourceViewer)
        {
			// The glass is taken out of its old parent before it is added to a new one, and
			// parentControl is cleared at that point.
			System.Windows.Forms.Control fmg = owner;
			System.Windows.Forms.Control.ControlCollection controls;
		if (owner.parentControl != null)
		{
			controls = owner.parentControl.Controls;
			if (controls.Contains(fmg))
			{
				controls.Remove(fmg);
				owner.parentControl = null;
			}
		}
		if (sourceViewer != null)
		{
			// The source viewer is cast to FormsViewer. The glass is added to that viewer's
			// parent, not to the viewer itself.
			owner.parentControl = ((lornevia.imaging.viewer.FormsViewer) (object) sourceViewer).Parent;
			if (owner.parentControl != null &&
				owner.parentControl.Controls != null)
			{
				owner.parentControl.Controls.Add(fmg);
			}
        }
		// The base class finishes the switch, and its result is returned.
		return base.initNewSourceViewer(sourceViewer);
    }

        public override bool isCandidateSourceViewer(lornevia.imaging.viewer.Viewer candidateViewer)
        {
            // A viewer qualifies only when it already sits in a parent control, which
            // setSourceViewer needs in order to host the glass.
            return ((lornevia.imaging.viewer.FormsViewer)candidateViewer).Parent != null;
    }

        public override bool sourceViewerIsHit(int x, int y)
        {
		FormsViewer viewer = (FormsViewer) owner.core.getSourceViewer();
		// The hit test works in screen coordinates: the source viewer's client rectangle is
		// converted to screen before the point is checked.
		System.Drawing.Rectangle rect = viewer.RectangleToScreen(viewer.ClientRectangle);
		return rect.Contains(x, y);
	}

        [JavaFlags( 4)]
        public override void adjustGlass(Point screenPt)
        {
		    	// After each move, the region is rebuilt so it follows the current visibility of
		    	// the glass.
		    	owner.recentreGlass(screenPt);
			owner.setRegion();
		}

        [JavaFlags( 4)]
        public override void setGlassSize(Dimension dimension)
        {
		     owner.resizeGlass(dimension);
		}
	}


   private MagnifyingGlassCore core;
   private bool applyRegion;
   private System.Windows.Forms.Control parentControl;
	private System.ComponentModel.Container components;
  }


}
