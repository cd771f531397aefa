/*
 * Shows a volume rendering's opacity curve as a small Windows Forms inset over a forms viewer.
 * displayOpacityCurve creates a paint-only control, stores it on the viewer model's volume inset
 * and switches that inset to volume draw mode for the event's cell. hideOpacityCurve turns draw
 * mode off, removes the inset and disposes the control. onPaint maps the actor's lookup-table
 * control points into the control and fills the area under the curve. The fields control and inset
 * are shared by these methods, so reDrawControl depends on a control created by
 * displayOpacityCurve.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.util;
using Preference = lornevia.util.Preference;
using lornevia.imaging.volume;
using Point2D = java.awt.geom.Point2D;
using Class = java.lang.Class;
using System.Drawing;
using System.Windows.Forms;
using Pin = lornevia.core.Pin;
using Actor = lornevia.core.Actor;
using ContextBroker = lornevia.core.ContextBroker;
using lornevia.data.model;
using Utilities = com.ms.vjsharp.util.Utilities;




namespace lornevia.application.imaging.interactors
{
  [JavaInterfaces( "1;lornevia/imaging/volume/VolumeCurrencyAttachable;")]
  public class FormsVolume : BaseVolume, VolumeCurrencyAttachable
  {

    /// <summary>
    /// These are integer tags addressing attributes in the viewer, inset, series and actor data
    /// sets.
    /// </summary>
    private const int viewerTag = 1074221985;
    private const int volumeInsetTag = 1074221857;
    private const int surfaceImpl2DTag = 1074221424;
    private const int viewerStateTag = 1074221314;
    private const int viewerActiveCellTag = 1074221068;
    private const int volumeActiveViewerIndexTag = 1074221441;
    private const int volumeDrawModeTag = 1074221428;
    private const int seriesRangeLowTag = 12;
    private const int seriesRangeHighTag = 13;
    private const int lookupTableControlReferenceTag = 537350787;

    /// <summary>
    /// This single-slot array serves both as the lazily filled cache and as the lock object.
    /// </summary>
    private static  LocaleResourceManager[] lrm = new LocaleResourceManager[1];

    private Class klass;

    private String fileBase;

    private System.Windows.Forms.Control control;

	public FormsVolume() : base()
	{
		klass = ObjectImpl.getClass(this);
		fileBase = "lornevia.application.imaging.interactors.InteractorsResource";
	}

    private static LocaleResourceManager getLrmInstance()
    {
    // The lock ensures concurrent first calls bind the resource manager once and all callers see
    // the same instance.
    System.Threading.Monitor.Enter(lrm);
    try
    {
    if (lrm[0] == null)
    {
    lrm[0] = (LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
    }
    }
    finally
    {
    System.Threading.Monitor.Exit(lrm);
    }
    return lrm[0];

    }

    private string getStringResource(String key)
    {
    // Strings are looked up by this object's runtime class and the resource bundle named in
    // fileBase.
    String str = getLrmInstance().getStringResource(klass, fileBase, key);
    return str;
    }


		/** Add observers to the <code>eventsource</code> actor. */
    public override void attached(Pin pin)
    {
    base.attached(pin);
    }

		/** Remove observers to the <code>eventsource</code> actor. */
    public override void detached(Pin pin)
    {
		base.detached(pin);
    }

	/** @java.overrides VolumeCurrencyAttachable#occurred(Object, VolumeCurrencyChangeEvent) */
    public virtual  void occurred(Object sender, VolumeCurrencyChangeEvent e)
    {
    }

	/** @java.overrides BaseVolume#getActiveTissue() */
    [JavaFlags( 4)]

    public override DataSet getActiveTissue()
    {
		DataSet rv = null;

		return rv;
    }

    [JavaFlags( 4)]

    public override  void displayOpacityCurve()
    {
      // Only a forms viewer can host the inset.
      lornevia.imaging.viewer.Viewer viewer = getViewer();


      // Only a forms viewer gets the inset. For any other viewer, nothing is created.
      if (viewer != null && viewer is lornevia.imaging.viewer.FormsViewer)
      {
	// create the inset
	control = new System.Windows.Forms.Control();
	control.Paint += new PaintEventHandler(onPaint);

	// Takes the first volume inset under the first viewer entry of this interactor's model.
	inset = getModel().getDataSetAt(viewerTag,0).
	    getDataSetAt(volumeInsetTag,0);
	if (inset != null)
	{
	  inset.beginUpdate();
	  // The control is attached as an aspect of the inset under this context, and the inset is
	  // then set on the viewer's own model.
	  inset.aspects(context).set(surfaceImpl2DTag, control);
	  getViewer().getModel().set(
	    volumeInsetTag, inset);
	  // ensure volume is on and we update it if the active cell changes
	  int cix_old = getViewer().getModel().getDataSetAt(viewerStateTag,0).
	    getIntAt(viewerActiveCellTag,0,0);
	  // Makes the event's cell the viewer's active cell when it differs, and records the same
	  // index on the inset.
	  int cix_new = getEvent().cell().getIndex();
	  if (cix_old != cix_new)
	    getViewer().getModel().getDataSetAt(viewerStateTag,0).
	      setAt(viewerActiveCellTag, 0, cix_new);
	  inset.setAt(volumeActiveViewerIndexTag, 0, cix_new);
	  inset.setAt(volumeDrawModeTag, 0, 1); // draw mode 'volume'
	  inset.endUpdate();
	}
      }
    }

    private void onPaint(System.Object sender,PaintEventArgs e)
    {
		FormsVolume io = this;
		if (actor == null)
			return;
		// Painting stops early when there is no actor or no series to read the range from.
		VolumeContext volumecontext = (VolumeContext) lornevia.core.ContextBroker.bindToObject("#VolumeContext");
		// the series takes precedence
		DataSet series = Renderer3D.series(actor, volumecontext);
		if (series == null)
			return;
		// The first elements of the low and high range arrays normalise control-point intensities
		// to the 0..1 range.
		int low = ((int[])series.aspects(volumecontext).get(seriesRangeLowTag))[0];
		int high = ((int[])series.aspects(volumecontext).get(seriesRangeHighTag))[0];
		// Control points come from the actor when it has them, otherwise from the renderer
		// default. They are flat (intensity, opacity) pairs.
		double[] controlPoints = !actor.contains(lookupTableControlReferenceTag) ? (double[])Renderer3D.defaultValue(actor, lookupTableControlReferenceTag, volumecontext) : (double[])actor.get(lookupTableControlReferenceTag).toArray();

		int i,j;
		// There is one slot per pair plus a start and an end point, so 3 pairs give 5 points. With
		// low 0 and high 1000, the pair (250, 0.6) becomes X 0.25, Y 0.6.
		PointF[] curve = new PointF[controlPoints.Length / 2 + 2];
		for (i = 0; i < controlPoints.Length; i += 2)
		{
			curve[i / 2 + 1].X = (float)((controlPoints[i] - low) / (high - low));
			curve[i / 2 + 1].Y = (float)controlPoints[i + 1];
		}
		// The endpoints extend the first and last opacity flat to X 0 and X 1, so the curve spans
		// the full width.
		curve[0].X = 0.0F;
		curve[0].Y = curve[1].Y;
		curve[curve.Length - 1].X = 1.0F;
		curve[curve.Length - 1].Y = curve[curve.Length - 2].Y;

		Size size = control.Size;
		float width = size.Width - 1;
		float height = size.Height - 1;
		float left = 0.0F;
		float top = 0.0F;
		float right = left + width;
		float bottom = top + height;
		// Scales to pixels with Y flipped. In a 101-pixel-high control, height and bottom are both
		// 100, so opacity 0.6 lands at Y 40 and opacity 0 on the bottom edge.
		for (j = 0; j < curve.Length; j++)
		{
			curve[j].X = curve[j].X * width + left;
			curve[j].Y = -curve[j].Y * height + bottom;
		}

		// Interior points left of the control are clipped. A point moves onto the left edge along
		// the segment to its right neighbour when that neighbour is inside. Otherwise it and its
		// neighbour are pinned to the edge. The last interior point is simply moved to the edge.
		for (int k = 1; k < curve.Length - 1; k++)
		{
			if (curve[k].X < left)
			{
				if (k < curve.Length - 2)
				{
					if (curve[k].X != curve[k + 1].X && curve[k + 1].X > left)
					{
						float slope = (curve[k + 1].Y - curve[k].Y) / (curve[k + 1].X - curve[k].X);
						float intercept = curve[k].Y - slope * curve[k].X;
						curve[k].Y = slope * left + intercept;
						curve[k].X = left;
					} else
					{
						curve[k + 1].X = left;
						curve[k].X = left;
					}
				} else
				{
					curve[k].X = left;
				}
			}
			// A point right of the control slides onto the right edge along the segment from its
			// left neighbour, or copies that neighbour when the neighbour is not inside. The first
			// interior point instead goes to the bottom-right corner.
			if (curve[k].X > right)
				if (k > 1)
				{
					if (curve[k].X != curve[k - 1].X && curve[k - 1].X < right)
					{
						float slope = (curve[k].Y - curve[k - 1].Y) / (curve[k].X - curve[k - 1].X);
						float intercept = curve[k].Y - slope * curve[k].X;
						curve[k].Y = slope * right + intercept;
						curve[k].X = right;
					} else
					{
						curve[k].X = curve[k - 1].X;
						curve[k].Y = curve[k - 1].Y;
					}
				} else
				{
					curve[k].X = right;
					curve[k].Y = bottom;
				}
		}

		// The polygon is the curve closed by the bottom-left and bottom-right corners, so the area
		// under the curve can be filled.
		PointF[] polygon = new PointF[curve.Length + 2];
		for (int n = 1; n < polygon.Length - 1; n++)
		{
			polygon[n].X = curve[n - 1].X;
			polygon[n].Y = curve[n - 1].Y;
		}

		polygon[0].X = left;
		polygon[0].Y = bottom;
		polygon[polygon.Length - 1].X = right;
		polygon[polygon.Length - 1].Y = bottom;
		Graphics graphics = e.Graphics;
		Brush fillBrush = new System.Drawing.SolidBrush(Color.Aqua);
		Brush textBrush = new System.Drawing.SolidBrush(Color.WhiteSmoke);
		// The area is filled first, so the curve line is drawn on top of it.
		graphics.FillPolygon(fillBrush, polygon);

	    
		Pen pen = new Pen(System.Drawing.Color.Gray);
		pen.Width = 1.0F;
		graphics.DrawLines(pen, curve);

		pen.Width = 1.0F;
		pen.Color = System.Drawing.Color.LightGray;	
		graphics.DrawRectangle(pen, 0, 0, control.Width - 1, control.Height - 1);
	    
		pen.Color = System.Drawing.Color.DarkGray;

		// The grey centre line marks half opacity.
		graphics.DrawLine(pen, new Point(0, control.Height / 2), new Point(control.Width - 1, control.Height / 2));

		// Draws vertical grid lines at 25, 50 and 75 percent of the width. A 200-pixel control
		// gets lines at 50, 100 and 150.
		for (int line = 1; line < 4; line++)
		{
			int gridX = Utilities.doubleToInt(0.25D * (double)control.Width * (double)line);
			graphics.DrawLine(pen, new Point(gridX, 0), new Point(gridX, control.Height - 1));
		}
		// Both the label text and its font family name come from localized resources.
		graphics.DrawString(io.getStringResource("OpacityString"), new Font(io.getStringResource("TahomaFontFamily"), 8F), textBrush, 1.0F, 1.0F);
    }

    [JavaFlags( 4)]

    public override  void hideOpacityCurve()
    {
      // Without an actor, nothing is turned off or released.
      if (actor == null)
	return;
      if (inset != null)
      {
	// Draw mode is turned off before the inset is removed from the viewer model.
	inset.setAt(volumeDrawModeTag, 0, 0); // draw mode off
	getViewer().getModel().remove(volumeInsetTag, inset);
      }
      if (control != null)
      {
	// The control is disposed and cleared, so a later display builds a new one.
	control.Dispose();
	control = null;
      }
    }

		
    [JavaFlags( 4)]

    public override  void reDrawControl()
    {
      // This relies on control having been created by displayOpacityCurve.
      control.BringToFront();
      control.Invalidate();
    }
  }

}
