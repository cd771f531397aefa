/*
 * Adjusts a viewer renderer's fusion blend value from mouse events. On a start phase it finds the
 * alpha parameter of the renderer's fusion operation and reads its value. It then steps that value
 * by the configured increment for event types 8 and 9, or records the press point for type 5.
 * While continuing, a vertical drag of type 1 changes the value in proportion to cell height. The
 * value is written back as a string, and the interactor holds exclusive control from start until
 * stop.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using Double = java.lang.Double;
using Math = java.lang.Math;
using Float = java.awt.geom.Point2D.Float;
using Event = lornevia.imaging.viewer.events.Event;
using MouseEvent = lornevia.imaging.viewer.events.MouseEvent;
using ContextBroker = lornevia.core.ContextBroker;
using lornevia.data.model;
using lornevia.imaging.viewer;


namespace lornevia.application.imaging.interactors
{





  /// Defines a fusion control interactor.

  public class Fusion :  KernelInteractor
  {
    private const double maxFusionValue = 1.0;
    private const double minFusionValue = 0.0;
    private const int colorBlendAlphaTag = 1074221060;
    private const int rendererFusionTypeTag = 1074221569;
	// Fusion parameter value
    public DataSet alphaParameter = null;

    private DoubleAttribute fusionIncrement;

    /// <summary>
    /// This is the number of steps per cell height. A 300-pixel cell gives a 100-pixel step, so a
    /// 50-pixel drag changes the value by 0.5.
    /// </summary>
    private int mouseSensitivity = 3;
    // Current fusion value [0.0,1.0] for all actors
    private double fusionValue;

    private Float lastMousePoint;
    private static readonly DataSet graft = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(Fusion)), "Fusion.model", "Fusion.graft", "fusion.xml");

    /* KernelInteractor methods */

	/// Override {@link KernelInteractor#complete(DataSet)} method.
    [JavaFlags( 4)]

    public override DataSet complete(DataSet model)
    {

      // The completed model is bound to fields before it is returned.
      DataSet dset = this.sync(KernelInteractorExt.complete(model, graft));
      return dset;
    }

    private DataSet sync(DataSet model)
    {
      // The attribute itself is kept rather than its value, so get(0) is read at each step.
      fusionIncrement =
	(DoubleAttribute)model.select(
	".//config:Property[config:name='#fusionIncrement']/config:double")[0];
      DataSet dset = model;
      return dset;
    }

	/// Override {@link KernelInteractor#solicit(string[])} method.
    [JavaFlags( 4)]

    public override string solicit(String[] candidates)
    {
		String result;
		Event evt;
		java.awt.geom.Point2D imagePoint;
		Viewer.Cell cell;
		
		// Empty candidates return null. Otherwise the first candidate is chosen, unless a mouse
		// event's cell point has no image point.
		if (candidates.Length <= 0)
			return null;
		result = candidates[0];
		evt = getEvent();
		imagePoint = null;
		
		if( evt != null )
	    {
			cell = evt.cell();
			if( cell != null && evt is MouseEvent )
			{
				imagePoint = cell.cellToImage(new java.awt.Point(((MouseEvent) evt).getCellX(), ((MouseEvent) evt).getCellY()));
				if (imagePoint == null)
					return null;
			}
		}
		return result;
    }

    /** Override {@link KernelInteractor#action(String, String)} method. */
    [JavaFlags( 4)]

    public override bool action(String mode, String phase)
    {
		Event evt = getEvent();
		if (evt == null)
			return false;
		if (evt is MouseEvent)
		{
			Viewer.Cell cell = evt.cell();
			if (cell == null)
			{
				// An event outside any cell releases exclusivity.
				setExclusive(false);
				return false;
			}
			java.awt.Point point = cell.cellToScreen(new java.awt.Point(((MouseEvent) evt).getCellX(), ((MouseEvent) evt).getCellY()));
			Float screenPoint = new Float(point.x, point.y);
			double cellHeight = (double) cell.getSize().height;
			double step = cellHeight / (double) mouseSensitivity;
			if (StringImpl.equalsIgnoreCase(phase, "#start"))
			{
				// The alpha parameter is looked up at each start, so it follows the renderer's
				// current fusion type.
				this.getAlphaParameter();
				fusionValue = this.getFusionValue();
				// getFusionValue returns -1 when no alpha parameter is known, which fails this
				// range check and gives up the event.
				if (fusionValue < 0.0 || fusionValue > 1.0)
				{
					setExclusive(false);
					return false;
				}
				// Type 9 lowers and type 8 raises the value by one increment, but only if the
				// result stays within 0..1. With increment 0.1 and value 0.05, type 9 leaves it
				// unchanged.
				if (((MouseEvent) evt).getType() == 9 || ((MouseEvent) evt).getType() == 8)
				{
					double newValue = fusionValue;
					if (((MouseEvent) evt).getType() == 9)
					{
						if (fusionValue >= 0.0 + fusionIncrement.get(0))
							newValue -= fusionIncrement.get(0);
					} else
					if (((MouseEvent) evt).getType() == 8 && fusionValue <= 1.0 - fusionIncrement.get(0))
						newValue += fusionIncrement.get(0);
					if (newValue != fusionValue)
					{
						fusionValue = newValue;
						this.setFusionValue(newValue);
					}
				} else
				if (((MouseEvent) evt).getType() == 5)
					lastMousePoint = new Float(point.x, point.y);
				setExclusive(true);
				return true;
			}
			if (StringImpl.equalsIgnoreCase(phase, "#continue"))
			{
				if (((MouseEvent) evt).getType() == 1)
				{
					// dy is measured from the previous event, and moving down raises the value.
					// With a step of 100, a 20-pixel move turns 0.5 into 0.7. A jump of a whole
					// step or more is ignored, and the result is clamped to 0..1.
					double dy = screenPoint.getY() - lastMousePoint.getY();
					if (Math.abs(dy) < step)
					{
						double newValue = fusionValue;
						if (newValue + dy / step > 1.0)
							newValue = 1.0;
						else
						if (newValue + dy / step < 0.0)
							newValue = 0.0;
						else
							newValue += dy / step;
						if (newValue != fusionValue)
						{
							fusionValue = newValue;
							this.setFusionValue(newValue);
						}
					}
				}
				// The reference point is updated on every continue event, including events that
				// are not drags.
				lastMousePoint = screenPoint;
				setExclusive(true);
				return true;
			}
			if (StringImpl.equalsIgnoreCase(phase, "#stop"))
			{
				setExclusive(false);
				return false;
			}
		}
		return false;
    }

    private void setFusionValue(double value)
    {
		// The value is stored as a string because getFusionValue parses it back with parseDouble.
		if( (value >= minFusionValue || value <= maxFusionValue) )
		{
	    	if( alphaParameter != null )
				alphaParameter.setAt(colorBlendAlphaTag, 0, StringImpl.valueOf(value));
		}
    }

    private double getFusionValue()
    {
      double rv = -1.0;

      if (alphaParameter != null)
	rv = Double.parseDouble(
	  alphaParameter.getStringAt(colorBlendAlphaTag, 0));

      return rv;
    }

    private void getAlphaParameter()
    {
		DataSet model = getViewer().getModel();
		// The fusion type defaults to "ColorBlend". The path selects the "alpha" parameter of the
		// operation with that name.
		DataSet renderer = (DataSet) model.select(".//viewer:Renderer")[0];
		String fusionType = renderer.getStringAt(rendererFusionTypeTag, 0,
			"ColorBlend");
		String path =	(new System.Text.StringBuilder()).Append("//viewer:Renderer/viewer:fusion/viewer:Fusion/config:element/viewer:Operation[config:name='").Append(fusionType).Append("']/config:parameter/config:Parameter[config:name='").Append("alpha").Append("']").ToString();
		
		DataEntity[] matches = model.select(path);
		// Only a unique match is taken. Otherwise the earlier alphaParameter stays in place.
		if( matches.Length == 1 )
			alphaParameter = (DataSet) matches[0];
    }

  /* Constructors */
  public Fusion():base(){}
  /** @see java.lang.reflect.Array#Clone() */
  [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
  [JavaFlags( 4227077)]
    public override Object MemberwiseClone()
    {
        ObjectImpl.clone(this);
   return base.MemberwiseClone();
    }
  /** @see java.lang.Object#toString() */
  [JavaFlags( 4227073)]
    public override String ToString() {
    return ObjectImpl.jloToString(this);
    }
}
}
