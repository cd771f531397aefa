/*
 * Drives an unsharp edge enhancement from viewer actions. On a "#start" phase it finds or creates
 * the preprocessing item in the presentation state, then either cycles the kernel size through the
 * sizes table or steps the gain, writing the results into that item. A "#stop" phase removes the
 * gain parameter and the preprocessing item again. The fields m_ps, m_pp and m_param carry state
 * between calls, so setup must run before the update methods, which do nothing while m_pp is null.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.core;
using lornevia.imaging.viewer;
using lornevia.application.core.utilities;
using Event = lornevia.imaging.viewer.events.Event;




namespace lornevia.application.imaging.interactors
{

  /// Defines a kernel that implements an unsharp enhancement filter, with control inputs.

  public class EdgeEnhancement : KernelInteractor
  {





    /* KernelInteractor methods */

	/// Override {@link KernelInteractor#complete(DataSet)} method.
    [JavaFlags(4)]

    public override DataSet complete(DataSet model)
    {
      // Merges the incoming model with the static graft template loaded from this class's
      // resources.
      DataSet dset = KernelInteractorExt.complete(model, graft);
      return dset;
    }

	/// Override {@link KernelInteractor#action(string, string)} method.
    [JavaFlags(4)]

    public override bool action(string mode, string phase)
    {
		// Every path through this method returns false, so the interactor acts on the presentation
		// state but never claims the event.
		Event e = getEvent();
		if (e == null)
			return false;
		if (StringImpl.equalsIgnoreCase(phase, "#start"))
		{
			// Setup runs on every start, so m_pp reflects the current presentation state before
			// either update method writes to it.
			setup();
			if (StringImpl.equalsIgnoreCase(mode, KERNEL_INC))
			{
				// Cycles forward through the four entries of sizes. Index 3 wraps to 0, so a
				// kernel of 8 is followed by a kernel of 1.
				kernelSizeIndex++;
				if (kernelSizeIndex > 3)
					kernelSizeIndex = 0;
				updateKernelSize(sizes[kernelSizeIndex],
					sizes[kernelSizeIndex]);
			}
			else if (StringImpl.equalsIgnoreCase(mode, KERNEL_DEC))
			{
				// Index 0 wraps to 3, so stepping down from a kernel of 1 gives a kernel of 8.
				kernelSizeIndex--;
				if (kernelSizeIndex < 0)
					kernelSizeIndex = 3;
				updateKernelSize(sizes[kernelSizeIndex],
					sizes[kernelSizeIndex]);
			}
			else if (StringImpl.equalsIgnoreCase(mode, GAIN_INC))
				updateGainFactor(gainFactorIncrement);
			else if (StringImpl.equalsIgnoreCase(mode, GAIN_DEC))
				updateGainFactor(-gainFactorIncrement);
		}
		else if (StringImpl.equalsIgnoreCase(phase, "#continue"))
			return false;
		else if (StringImpl.equalsIgnoreCase(phase, "#stop") && m_ps != null && m_pp != null)
		{
			// The gain parameter is removed only when this interactor built one. Clearing m_param
			// makes the next gain change create a fresh parameter set.
			if (m_param != null &&
				m_pp.includes(PREPROCESSING_PARAMETER))
			{
				m_pp.remove(PREPROCESSING_PARAMETER);
				m_param = null;
			}
			// The item found or created by setup is passed to remove. m_pp is then cleared, so the
			// next start searches the presentation state again.
			if (m_ps.includes(PREPROCESSING))
				m_ps.remove(PREPROCESSING, m_pp);
			m_pp = null;
		}
		return false;
    }

	private void setup()
	{
		// The presentation state is fetched again on each start. If there is none, setup returns
		// early and m_pp keeps whatever it already held.
		m_ps = presentation();
		if (m_ps == null)
			return;
		// If no "preprocessing" data, create it and add it to
		// the presentation state data set.
		DataSet[] items = null;
		if (m_ps.contains(PREPROCESSING))
		{
			// Reuses the first existing preprocessing entry named Dicom.Preprocessing, if there is
			// one.
			items = (DataSet[])m_ps.get(PREPROCESSING).toArray();
			for (int i = 0; i < items.Length; i++)
			{
				if (StringImpl.equals(items[i].name(), Dicom.Preprocessing))
				{
					m_pp = items[i];
					break;
				}
			}
		}
		if (m_pp == null)
		{
			// A new item is created and attached only when no match was found and none is held
			// from an earlier start.
			m_pp = ContextBroker.infospace().createDataSet(Dicom.Preprocessing);
			m_ps.set(PREPROCESSING, m_pp);
		}
	}

	private void updateKernelSize(int x, int y)
	{
		if (m_pp == null)
			return;
		// The two sizes and the function name are written between beginUpdate and endUpdate.
		// Writing the function name each time marks a newly created item as "enhancedunsharp".
		m_pp.beginUpdate();
		m_pp.setAt(PREPROCESSING_KERNEL_SIZE_X, 0, x);
		m_pp.setAt(PREPROCESSING_KERNEL_SIZE_Y, 0, y);
		m_pp.setAt(PREPROCESSING_FUNCTION, 0, "enhancedunsharp");
		m_pp.endUpdate();
	}

	/** Adjust the gain factor by a Value delta.  If g: = g + delta.
		If g becomes negative, it is cleamped to 0.
	*/
	private void updateGainFactor(double delta)
	{
		if (m_pp == null)
			return;
		// A zero delta returns early and leaves the stored parameter untouched.
		if (NumericUtil.closeEnough(delta, 0.0))
			return;
		// With 0.5 per step, raising the gain from 15.5 gives 16, and one more raise gives 16.5,
		// which is clamped back to 16.
		gainFactor += delta;
		if (NumericUtil.lessEnough(gainFactor, 0.0))
			gainFactor = 0.0;
    else if (NumericUtil.greatEnough(gainFactor, 16.0))
      gainFactor = 16.0;
		if (m_param == null)
		{
			m_param =
				ContextBroker.infospace().createDataSet(
				Dicom.PreprocessingParameter);
		}
		// The parameter function is fixed at 0 and its value is the clamped gain.
		m_param.setAt(PREPROCESSING_PARAMETER_FUNCTION, 0, 0);
		m_param.setAt(PREPROCESSING_PARAMETER_VALUE, 0, gainFactor);
		m_pp.beginUpdate();
		m_pp.setAt(PREPROCESSING_PARAMETER, 0, (DataSet)m_param.copy());
		// Kernel size and function are rewritten along with the gain, so the item is complete even
		// if the gain changes before any kernel change.
		m_pp.setAt(PREPROCESSING_KERNEL_SIZE_X, 0, sizes[kernelSizeIndex]);
		m_pp.setAt(PREPROCESSING_KERNEL_SIZE_Y, 0, sizes[kernelSizeIndex]);
		m_pp.setAt(PREPROCESSING_FUNCTION, 0, "enhancedunsharp");
		m_pp.endUpdate();
		// The preprocessing item keeps its own copy of the parameter; the value is taken out of
		// m_param once it has been pushed, so m_param only carries it during the update.
		m_param.remove(PREPROCESSING_PARAMETER_VALUE);
	}

	/// <summary>
	/// The mode names are matched case-insensitively in action.
	/// </summary>
	private const string KERNEL_INC = "kernelinc";
	private const string KERNEL_DEC = "kerneldec";
	private const string GAIN_INC = "gaininc";
	private const string GAIN_DEC = "gaindec";
	private const double gainFactorIncrement = 0.5;

	/// <summary>
	/// These are the integer tags used to address attributes in the presentation and preprocessing
	/// data sets.
	/// </summary>
	private const int PREPROCESSING = 536940651;
	private const int PREPROCESSING_FUNCTION = 537350656;
	private const int PREPROCESSING_KERNEL_SIZE_X = 537350657;
	private const int PREPROCESSING_KERNEL_SIZE_Y = 537350658;
	private const int PREPROCESSING_PARAMETER = 537350660;
	private const int PREPROCESSING_PARAMETER_FUNCTION = 537350661;
	private const int PREPROCESSING_PARAMETER_VALUE = 537350669;

  private static readonly DataSet graft = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(EdgeEnhancement)), "EdgeEnhancement.model", "EdgeEnhancement.graft", "edgeenhancement.xml");

	public DataSet m_ps;
	public DataSet m_param;
	public DataSet m_pp;

	/// <summary>
	/// This is the index into sizes. action keeps it within 0..3, and it starts at kernel size 1.
	/// </summary>
	public int kernelSizeIndex = 0;
	public int[] sizes =
	{
		1, 2, 4, 8
	};

	/// <summary>
	/// The gain persists for the life of this instance and starts at 0, so the first gain increase
	/// gives 0.5.
	/// </summary>
	public double gainFactor = 0.0;
  public EdgeEnhancement() {}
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
