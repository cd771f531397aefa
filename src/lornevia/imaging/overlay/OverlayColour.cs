/*
 * Holds an overlay colour as three 0..255 red, green and blue parameter datasets and attaches them
 * to a viewer's mixer. setViewer finds or creates the mixer operation named "TissueOverlay" and
 * points its parameters at those datasets. setUserColour and setClassification then write new
 * values into the same datasets, so an attached viewer sees the change. Without a viewer, the
 * values are still stored.
 */
using System;
namespace lornevia.imaging.overlay
{
	/// <summary>A tissue overlay color model </summary>
	
	public class OverlayColour
	{
		/// <summary>returns the dataset used to model this colour </summary>
		private lornevia.data.model.DataSet fusionOp;
		private Parameter red;
		private Parameter green;
		private Parameter blue;
		private lornevia.core.ContextAspectFactory context;
		/// <summary>Create a new OverlayColour </summary>
		public OverlayColour(lornevia.core.ContextAspectFactory context)
		{
			
			fusionOp = null;
			red = null;
			green = null;
			blue = null;
			this.context = null;
			
			this.context = context;
			this.red = new OverlayColour.Parameter(0);
			this.green = new OverlayColour.Parameter(1);
			this.blue = new OverlayColour.Parameter(2);
		}
		
		/// <summary>Sets the Viewer for uiColour calls </summary>
		public virtual void  setViewer(lornevia.imaging.viewer.Viewer viewer)
		{
			//first clear the fusionOp if it has been already set
			this.fusionOp = null;
			if (viewer == null)
			{
				this.fusionOp = null;
				return ;
			}
			
			
			lornevia.data.model.DataSet mv = viewer.getModel();
			
			//Get mixer
			
			lornevia.data.model.DataSet mixer = mv.getDataSetAt(1074221312, 0);
			// A viewer model without a mixer dataset is rejected with IllegalStateException.
			if (mixer == null)
			{
				throw new java.lang.IllegalStateException();
			}
			
			//Get operations
			lornevia.data.model.DataSet operations = mixer.getDataSetAt(1074221572, 0);
			
			//Find fused operations
			lornevia.data.model.DataSet[] oldFusionOps = new lornevia.data.model.DataSet[0];
			// Takes the first existing operation named "TissueOverlay", so repeated setViewer
			// calls reuse one operation instead of adding more.
			if (operations.contains(1074221062))
			{
				oldFusionOps = (lornevia.data.model.DataSet[]) operations.get(1074221062).toArray();
				if (oldFusionOps.Length > 0)
				{
					for (int i = 0; i < oldFusionOps.Length; i++)
					{
						if (string.Equals(oldFusionOps[i].getStringAt(1074221056, 0, ""), "TissueOverlay"))
						{
							this.fusionOp = oldFusionOps[i];
							break;
						}
					}
				}
			}
			
			//construct path to red,green and blue datasets
			lornevia.data.model.DataSet[] parameters = new lornevia.data.model.DataSet[]{this.red.getDataSet(), this.green.getDataSet(), this.blue.getDataSet()};
			
			// A new operation goes at the index equal to the existing count: after three
			// operations, it fills slot 3.
			if (this.fusionOp == null)
			{
				//Operation doesn't exist
				this.fusionOp = lornevia.core.ContextBroker.infospace().createDataSet("viewer:Operation");
				this.fusionOp.beginUpdate();
				try
				{
					this.fusionOp.set(1074221056, "TissueOverlay");
					this.fusionOp.set(1074221587, "PixelMarshaller");
					this.fusionOp.setAt(1074221585, 0, 2);
					this.fusionOp.set(1074221081, parameters);
				}
				finally
				{
					this.fusionOp.endUpdate();
				}
				
				
				//ensure the operation is added to the number of existing operations
				operations.setAt(1074221062, oldFusionOps.Length, this.fusionOp);
			}
			else
			{
				//Already exists set new parameters
				this.fusionOp.set(1074221081, parameters);
			}
		}
		
		
		
		public virtual void  setUserColour(java.awt.Color colour)
		{
			int R = colour.getRed();
			int G = colour.getGreen();
			int B = colour.getBlue();
			setRGB(R, G, B);
		}
		
		public virtual void  setClassification(lornevia.data.model.DataSet classification)
		{
			if (classification != null)
			{
				java.awt.Color c = getClassificationColour(classification);
				setRGB(c.getRed(), c.getGreen(), c.getBlue());
			}
		}
		
		/// <summary>
		/// Prefers the first whitespace-separated token of the RGB string, converted by
		/// ImagingUtility.toColor. If the string is empty or gives no colour, three double
		/// components read at index 1, each defaulting to 1, go to the float Color constructor,
		/// which expects 0..1. A classification with neither attribute therefore yields white.
		/// </summary>
		public virtual java.awt.Color getClassificationColour(lornevia.data.model.DataSet classification)
		{
			
			java.awt.Color c = null;
			
			string overlayRGB = classification.getStringAt(537350788, 0, "");
			if (!overlayRGB.Equals(""))
			{
				java.util.StringTokenizer st = new java.util.StringTokenizer(overlayRGB);
				if (st.hasMoreTokens())
				{
					c = ImagingUtility.toColor(st.nextToken());
				}
			}
			
			if (c == null)
			{
				double R = classification.getDoubleAt(537350784, 1, 1);
				double G = classification.getDoubleAt(537350785, 1, 1);
				double B = classification.getDoubleAt(537350786, 1, 1);
				c = new java.awt.Color((float) R, (float) G, (float) B);
			}
			
			return c;
		}
		
		
		/// <summary>
		/// Writes nothing when the colour is unchanged. With a viewer attached, the three writes
		/// share one begin/end update of the operation, which ends even if a value throws.
		/// </summary>
		private void  setRGB(int R, int G, int B)
		{
			if (R != this.red.getValue() || G != this.green.getValue() || B != this.blue.getValue())
			{
				//only update datamodel if the colour has changed
				
				if (this.fusionOp != null)
				{
					this.fusionOp.beginUpdate();
				}
				try
				{
					this.red.setValue(R);
					this.green.setValue(G);
					this.blue.setValue(B);
				}
				finally
				{
					if (this.fusionOp != null)
					{
						this.fusionOp.endUpdate();
					}
				}
			}
		}
		
		/// <summary>
		/// One colour channel in its own dataset: the name from its index (0 red, 1 green, 2 blue),
		/// the value and default as decimal strings, and the index. The one-argument constructor
		/// starts the value and default at 0.
		/// </summary>
		private sealed class Parameter
		{
			public const int MaxValue = 255;
			public const int MinValue = 0;
			
			private static java.util.Hashtable names;

			static Parameter()
			{
				names = new java.util.Hashtable();
				names.put(new java.lang.Integer(0), "red");
				names.put(new java.lang.Integer(1), "green");
				names.put(new java.lang.Integer(2), "blue");
			}
			private lornevia.data.model.DataSet dataSet;
			
			public lornevia.data.model.DataSet getDataSet()
			{
				return this.dataSet;
			}
			
			public Parameter(int index):this(index, 0, 0)
			{
			}
			
			public Parameter(int index, int value):this(index, value, 0)
			{
			}
			
			public Parameter(int index, int value, int _default)
			{
				this.dataSet = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.imaging.viewer.Renderer.Model.Mixer.Parameter.Name);
				this.dataSet.beginUpdate();
				try
				{
					this.dataSet.set(1074221056, OverlayColour.Parameter.names.get(new java.lang.Integer(index)));
					setValue(value);
					setDefault(_default);
					this.dataSet.setAt(1074221057, 0, index);
				}
				finally
				{
					this.dataSet.endUpdate();
				}
			}
			
			public string getName()
			{
				return (string) this.dataSet.getAt(1074221056, 0);
			}
			
			/// <summary>
			/// Values outside 0..255 throw before anything is written; 128 is stored as the string
			/// "128".
			/// </summary>
			public void  setValue(int value)
			{
				if (value < Parameter.MinValue || value > Parameter.MaxValue)
				{
					throw new java.lang.IllegalArgumentException("Parameter value out of range.");
				}
				
				this.dataSet.setAt(1074221060, 0, (object) ((System.Int32) value).ToString());
			}
			
			public int getValue()
			{
				// Parses with the invariant culture as a double and truncates, so a stored "12.7"
				// would read as 12.
				return (int) System.Double.Parse((string) this.dataSet.getAt(1074221060, 0), System.Globalization.CultureInfo.InvariantCulture);
			}
			
			public void  setDefault(int _default)
			{
				if (_default < Parameter.MinValue || _default > Parameter.MaxValue)
				{
					throw new java.lang.IllegalArgumentException("Parameter value out of range.");
				}
				
				this.dataSet.setAt(1074221080, 0, (object) ((System.Int32) _default).ToString());
			}
			
			public int getDefault()
			{
				return (int) System.Double.Parse((string) this.dataSet.getAt(1074221080, 0), System.Globalization.CultureInfo.InvariantCulture);
			}
			
			public int getIndex()
			{
				return ((java.lang.Integer) this.dataSet.getAt(1074221057, 0)).intValue();
			}
		}
	}
}
