/*
 * Changes the display window width and level of the shown images by mouse drag or by fixed steps.
 * On a #start phase, setupPresentationAspects gathers the VOI transform entries of each
 * presentation and image pair, fills in any missing width and level, and stores a scale for each
 * entry. setWindowLevel then adds the scaled delta to every gathered entry, and #stop empties the
 * list again. A horizontal delta changes the width and a vertical delta changes the level. The
 * step sizes come from the interactor model through complete and sync, and they stay at 5 until
 * complete runs.
 */
using System;
using Point = java.awt.Point;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;

namespace lornevia.application.imaging.interactors
{
public class GreyScale : KernelInteractor
{
    /// <summary>
    /// VOI transform entries that the current gesture edits. They are filled on #start and cleared
    /// on #stop, so between those phases setWindowLevel has nothing to change.
    /// </summary>
    java.util.ArrayList m_aspectVOIGL = new java.util.ArrayList();
    /// <summary>
    /// Last cell position seen, so each #continue applies only the movement since the previous
    /// event and not since the start.
    /// </summary>
    Point m_ptLast = new Point();


	DoubleAttribute percentIncrement;
	/// <summary>
	/// Step sizes for the increment and decrement modes, in cell pixels before scaling; sync
	/// overwrites them from the model.
	/// </summary>
	int widthIncrWheelStep=5;
	int widthDecrWheelStep=5; 
	int levelIncrWheelStep=5;
	int levelDecrWheelStep=5; 

    /// <summary>
    /// Maps each VOI entry to its change per cell pixel. setWindowLevel uses 1.0 for an entry that
    /// is missing here.
    /// </summary>
    java.util.Map relativeChange = new java.util.HashMap();

	public sealed class Mode
	{
		public const String WL = "wl";
        public const String WLCONSTRAINT = "wlConstraint";
		public const String WIDTH_INCREMENT = "widthIncrement";
        public const String WIDTH_DECREMENT = "widthDecrement";
        public const String LEVEL_INCREMENT = "levelIncrement";
        public const String LEVEL_DECREMENT = "levelDecrement";
	}

	/// <summary>
	/// State for the constrained mode: C_BEGIN after #start, then C_HOR or C_VER from the first
	/// non-zero move until #stop sets C_NONE.
	/// </summary>
	private const int C_BEGIN = 0;
	private const int C_HOR = 1;
	private const int C_VER = 2;
	private const int C_NONE = 3;
	private int conStatus = C_NONE;

	private const double SLOPEPS = 1e-10;

	private const int VOILUT_TRAFO_UID = 2634000;
	private const int VOILUT_LEVEL_UID = 2625616;
	private const int VOILUT_WIDTH_UID = 2625617;
	private const int BITS_ALLOCATED_UID = 2621696;
	private const int BITS_STORED_UID = 2621697;
	private const int PIXEL_REPRESENTATION_UID = 2621699;
	private const int SMALLEST_PIXEL_VALUE_UID = 2621702;
	private const int LARGEST_PIXEL_VALUE_UID = 2621703;

	private static Measurer measurer;

	/// <summary>
	/// Template that complete merges into each model, loaded once for the class.
	/// </summary>
	private static readonly DataSet graft = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(GreyScale)), "GreyScale.model", "GreyScale.graft", "greyscale.xml");
	
    public GreyScale()
    {
		measurer = new Measurer();
		measurer.setBlocking(true);
    }

    /// <summary>
    /// Mouse phases for the WL and WLCONSTRAINT modes are handled only for MouseEvent. The four
    /// step modes run for any event type. The method returns false in every case.
    /// </summary>
    public override bool action(String mode, String phase)
	{
		GreyScale interactor = this;

		Event osEvent = base.getEvent();

		if(osEvent != null)
		{
			if (osEvent is MouseEvent)
			{
				MouseEvent mouse = (MouseEvent) osEvent;
				int x = mouse.getCellX();
				int y = mouse.getCellY();

				if(phase.Equals("#start", StringComparison.OrdinalIgnoreCase))
				{
					// Without a presentation the gesture is not set up, so later #continue events
					// find an empty list and change nothing.
					if(presentation() == null)
						return false;

					setupPresentationAspects();

					m_ptLast = new Point(x,y);
				}

				else if(phase.Equals("#stop", StringComparison.OrdinalIgnoreCase))
				{
                    // Clearing here comes before the mode checks, so a #stop in every mouse mode
                    // drops the gathered entries.
                    m_aspectVOIGL.clear();
				}

				if(mode.Equals(Mode.WL, StringComparison.OrdinalIgnoreCase))
				{
					if(phase.Equals("#continue", StringComparison.OrdinalIgnoreCase))
					{
						Point dev = new Point(x - m_ptLast.x, y - m_ptLast.y);

						// A zero move is skipped, which also keeps m_ptLast unchanged.
						if((dev.x != 0) || (dev.y != 0))
						{
							interactor.setWindowLevel(dev);
						
							m_ptLast = new Point(x, y);
						}
					}
				}

                else if (mode.Equals(Mode.WLCONSTRAINT, StringComparison.OrdinalIgnoreCase))
                {
                    if (phase.Equals("#start", StringComparison.OrdinalIgnoreCase))
                    {
						conStatus = C_BEGIN;
                    }

                    if (phase.Equals("#continue", StringComparison.OrdinalIgnoreCase))
                    {
						Point dev = new Point(x - m_ptLast.x, y - m_ptLast.y);

						if(dev.x != 0 || dev.y != 0) {
							// The axis is fixed by the first non-zero move only. For example, dev
							// (3,-2) picks C_HOR because 3 > 2, and every later move then has its
							// y set to 0. A tie such as (2,2) picks C_VER.
							if(conStatus == C_BEGIN) {
								if(Math.Abs(dev.x) > Math.Abs(dev.y)) conStatus = C_HOR;
								else conStatus = C_VER;
							} 
							if(conStatus == C_HOR) {
								dev.y = 0;
							} else if(conStatus == C_VER) {
								dev.x = 0;
							}
							
							interactor.setWindowLevel(dev);
						
							m_ptLast = new Point(x, y);
						}
					} else if (phase.Equals("#stop", StringComparison.OrdinalIgnoreCase))
					{
						conStatus = C_NONE;
                    }
                }
			}

			if (mode.Equals(Mode.WIDTH_INCREMENT, StringComparison.OrdinalIgnoreCase)||mode.Equals(Mode.WIDTH_DECREMENT, StringComparison.OrdinalIgnoreCase)||
				mode.Equals(Mode.LEVEL_INCREMENT, StringComparison.OrdinalIgnoreCase)||mode.Equals(Mode.LEVEL_DECREMENT, StringComparison.OrdinalIgnoreCase))
			{
				// Each step mode moves only one axis, the x axis for width and the y axis for
				// level. Decrement modes negate their step.
				Point delta=null;
				if(mode.Equals(Mode.WIDTH_INCREMENT, StringComparison.OrdinalIgnoreCase)) 
				{
					delta=new Point(widthIncrWheelStep,0);
				}
				else if(mode.Equals(Mode.WIDTH_DECREMENT, StringComparison.OrdinalIgnoreCase))
				{
					delta=new Point(-widthDecrWheelStep,0);
				}
				else if(mode.Equals(Mode.LEVEL_INCREMENT, StringComparison.OrdinalIgnoreCase))
				{
					delta=new Point(0,levelIncrWheelStep);
				}
				else if(mode.Equals(Mode.LEVEL_DECREMENT, StringComparison.OrdinalIgnoreCase))
				{
					delta=new Point(0,-levelDecrWheelStep);
				}
				

                if(phase.Equals("#start"))
                {
                    DataNode current = presentation();

                    if(current == null)
						return false;

                    setupPresentationAspects();

                    // The first step is applied on #start itself, so a single start-stop pair
                    // already changes the window once.
                    interactor.setWindowLevel(delta);

                }

                else if(phase.Equals("#continue"))
                {
                    interactor.setWindowLevel(delta);
                }

                else if(phase.Equals("#stop"))
                {
                    m_aspectVOIGL.clear();
                }

			}
		}
		return false;
	}

	public override DataSet complete(DataSet model) 
	{
		// The template is merged first, then sync reads the configured values out of the merged
		// model.
		return sync(KernelInteractorExt.complete(model, graft));
	}
	private DataSet sync(DataSet model) 
	{
		// Takes the first match without a length check, unlike the mode lookups below.
		percentIncrement = (DoubleAttribute) model.select(".//config:Property[config:name='#percentIncrement']/config:double")[0];
		
		DataEntity[] modeInstance = model.select(".//interactor:Mode[config:name='" + Mode.LEVEL_INCREMENT + "']");
		if(modeInstance.Length>0)
		{
			DataSet tempSet=(DataSet)modeInstance[0];
			// Reads the wheelStep of the named mode, passing 5 as the fallback. When no such mode
			// exists, the field keeps its current value.
			levelIncrWheelStep=tempSet.getIntAt(Model.Mode.wheelStep,0,5);
		}

		modeInstance = model.select(".//interactor:Mode[config:name='" + Mode.LEVEL_DECREMENT + "']");
		if(modeInstance.Length>0)
		{
			DataSet tempSet=(DataSet)modeInstance[0];
			levelDecrWheelStep=tempSet.getIntAt(Model.Mode.wheelStep,0,5);
		}

		modeInstance = model.select(".//interactor:Mode[config:name='" + Mode.WIDTH_INCREMENT + "']");
		if(modeInstance.Length>0)
		{
			DataSet tempSet=(DataSet)modeInstance[0];
			widthIncrWheelStep=tempSet.getIntAt(Model.Mode.wheelStep,0,5);
		}

		modeInstance = model.select(".//interactor:Mode[config:name='" + Mode.WIDTH_DECREMENT + "']");
		if(modeInstance.Length>0)
		{
			DataSet tempSet=(DataSet)modeInstance[0];
			widthDecrWheelStep=tempSet.getIntAt(Model.Mode.wheelStep,0,5);
		}
		
		return model;
	}

    public virtual void setupPresentationAspects()
	{
		GreyScale interactor = this;

        // Presentations and images are paired by index, and only up to the shorter array; any pair
        // with a null member is skipped.
        DataSet[] presentationStates = presentations();

        DataSet[] imageSets = images();

        // Both collections are rebuilt from scratch on each call, so entries from an earlier
        // gesture are not carried over.
        relativeChange.clear();

        m_aspectVOIGL.clear();

        for (int i = 0;
             i < presentationStates.Length && i < imageSets.Length;
             i++)
        {
	    DataSet presentation = presentationStates[i];
            DataSet image = imageSets[i];

	    if(image == null || presentation == null) continue;
            // getting or creating the pres-state VOIGL Aspect
            if (!presentation.contains(VOILUT_TRAFO_UID))
            {
                // A presentation with no VOI transform gets a new one here, so the cast and the
                // defaulting below always have a sequence to work on.
                presentation.set(VOILUT_TRAFO_UID,
                                 ContextBroker.infospace().
                                 createDataSet(Dicom.VOIGLTrafo));
            }

            SequenceAttribute voiglASeq =
                (SequenceAttribute) presentation.get(VOILUT_TRAFO_UID);

            // ---
            // Cell-Pixel-Conversion
            // ---
            double cPC;

            // The scale depends on the image's bit depth, so pairs with different depths move at
            // different speeds under the same drag.
            cPC = interactor.getRelativeChange(image);
            // checking availability and creating default VOILUTs
            interactor.setWindowLevelDefaults(image, voiglASeq);

            // forwarding information to single instances
            for (int j = 0; j < voiglASeq.size(); j++)
            {
                DataSet w = voiglASeq.get(j);

                if (null == w)
                {
                    continue;
                }

                // An entry shared by several presentations is listed once. Its scale comes from
                // the last pair that put it, because put overwrites.
                if (!m_aspectVOIGL.contains(w))
                {
                    m_aspectVOIGL.add(w);
                }
                relativeChange.put(w, new java.lang.Double(cPC));
            }
        }
    }

    /// <summary>
    /// The width or level change per cell pixel of drag: a 512th of the stored pixel range, so a
    /// 12-bit image moves by 8 and an 8-bit one by 0.5.
    /// </summary>
    private double getRelativeChange(DataSet img)
    {
        // Uses the stored bits if present, otherwise the allocated bits, otherwise 8.
        int bs = img.getIntAt(BITS_STORED_UID, 0, img.getIntAt(BITS_ALLOCATED_UID, 0, 8));
        return (double) (1L << bs) / 512.0;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="img"></param>
    /// <param name="seq"></param>
    private void setWindowLevelDefaults(DataSet img, SequenceAttribute seq)
    {
        double w = 0;
        double l = 0;

        bool defaulted = false;

        // The defaults are worked out once, at the first entry that lacks width or level. They are
        // then written to every such entry, while entries that have both keep their values.
        for (int i = 0; i < seq.size(); i++)
        {
            DataSet voiglut = seq.get(i);

            // skip null element
            if (null == voiglut)
            {
                continue;
            }

            // already defaulted? skip
            if (voiglut.contains(VOILUT_WIDTH_UID) &&
                voiglut.contains(VOILUT_LEVEL_UID))
            {
                continue;
            }

            // setup defaults
            if (!defaulted)
            {
                // bits allocated - bits stored are available?
                int bs = 8;
                if (img.contains(BITS_ALLOCATED_UID))
                {
                    bs = img.getIntAt(BITS_ALLOCATED_UID, 0);
                }
				if (img.contains(BITS_STORED_UID))
				{
					// The stored bits take precedence over the allocated bits when both are
					// present.
					bs = img.getIntAt(BITS_STORED_UID, 0);
				}

                bool bipolar = false;
					if (img.contains(PIXEL_REPRESENTATION_UID))
                {
                    bipolar = (0 == img.getIntAt(PIXEL_REPRESENTATION_UID, 0)) ?
						(false) : (true);
                }

                // Full range for the bit depth. An unsigned 12-bit image gives 0..4095, so width
                // 4095 and level 2047.5. A signed one gives -2048..2047, so width 4095 and level
                // -0.5.
                int minMapped = (!bipolar) ? (0) : (-(1 << (bs - 1)));
                int maxMapped = (!bipolar) ? ((1 << bs) - 1) : ((1 << (bs - 1)) - 1);

                // Explicit smallest and largest pixel values replace the range derived from the
                // bit depth.
                if (img.contains(SMALLEST_PIXEL_VALUE_UID))
                {
                    minMapped = img.getIntAt(SMALLEST_PIXEL_VALUE_UID, 0);
                }
                if (img.contains(LARGEST_PIXEL_VALUE_UID))
                {
                    maxMapped = img.getIntAt(LARGEST_PIXEL_VALUE_UID, 0);
                }

                w = maxMapped - minMapped;
                l = (maxMapped + minMapped) * 0.5;

                defaulted = true;
            }
            voiglut.setAt(VOILUT_LEVEL_UID, 0, l);
            voiglut.setAt(VOILUT_WIDTH_UID, 0, w);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="delta"></param>
	private void setWindowLevel(Point delta)
	{
		DataSet ds = null;

        // The same delta is applied to every gathered entry, each scaled by its own factor.
        for(int i = 0; i < m_aspectVOIGL.size(); ++i)
		{
			ds = (DataSet)m_aspectVOIGL.get(i);
            int minW = 1;
            double f_diff_w = ds.getDoubleAt(VOILUT_WIDTH_UID, 0);

            double f_diff_l = ds.getDoubleAt(VOILUT_LEVEL_UID, 0);

            java.lang.Double cPC = new java.lang.Double(1.0);
            if (relativeChange.containsKey(ds))
            {
                cPC = (java.lang.Double) (relativeChange.get(ds));
            }
            f_diff_w = f_diff_w + delta.x * cPC.doubleValue();
            f_diff_l = f_diff_l + delta.y * cPC.doubleValue();
            // The width is kept at 1 or more. For example, width 400 with scale 8 and delta.x -60
            // gives -80, which becomes 1. The level has no bound.
            if(f_diff_w < minW)
			{
				f_diff_w = minW;
			}

            // Both writes are made inside one update bracket on the entry.
            ds.beginUpdate();

            ds.setAt(VOILUT_WIDTH_UID, 0, f_diff_w);

            ds.setAt(VOILUT_LEVEL_UID, 0, f_diff_l);
   
            ds.endUpdate();
        }
    }
}
}
