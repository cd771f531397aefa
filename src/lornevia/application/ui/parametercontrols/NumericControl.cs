/*
 * Holds a number clamped between a minimum and a maximum read from the control's data set, and
 * writes it to the bound attribute. The value is rounded to a whole number when that attribute has
 * an integer type. Reads and writes switch on the attribute's type code, and values closer than
 * EPSILON count as equal, so repeated updates write nothing. A change of either limit is checked
 * at once, and a change of the binding or of the bound value reloads the held value through the
 * same clamp.
 */
using System;

namespace lornevia.application.ui.parametercontrols
{
	
	public class NumericControl:ParameterControl
	{
		private const double EPSILON = 0.000001;
		
		private double value;
		
		private static int[] supportTags;
		
		public NumericControl():base(supportTags)
		{
			
		}
		
		public virtual double[] getRange()
		{
			return new double[]{getMinimum(), getMaximum()};
		}
		
		public virtual double getMinimum() 
		{
			return modelSentry.getDataSet().getDoubleAt(Model.minimumValue, 0);
		}

		public virtual double getMaximum()
		{
			return modelSentry.getDataSet().getDoubleAt(Model.maximumValue, 0);
		}

		public virtual double getValue() 
		{
			return value;
		}

		public virtual void  setValue(double newValue)
		{
			double min = getMinimum();
			double max = getMaximum();
			
			// With minimum 0 and maximum 10, setValue(12) keeps 10 and setValue(-3) keeps 0.
			if (newValue < min)
			{
				newValue = min;
			}
			else if (newValue > max)
			{
				newValue = max;
			}
			
			// If 5.0 is held, a new value of 5.0000005 differs by less than EPSILON, so neither
			// the field nor the model changes.
			if (!equals(this.value, newValue))
			{
				this.value = newValue;
				setActiveTagValue(value);
			}
		}
		
		public override void  updateActiveTag()
		{
			setValue(getActiveTagValue());
		}
		
		public virtual int getDecimalPositions()
		{
			return modelSentry.getDataSet().getIntAt(Model.decimalPositions, 0, 0);
		}

		public virtual double getIncrementStep()
		{
			return modelSentry.getDataSet().getDoubleAt(Model.incrementStep, 0, 1.0);
		}

		public virtual double getScaleFactor()
		{
			return modelSentry.getDataSet().getDoubleAt(Model.scaleFactor, 0, 1.0);
		}
		
		public override void  updateTag(int tag)
		{
			if (tag == Model.minimumValue || tag == Model.maximumValue)
			{
				// This runs before the value is reloaded, so a minimum above the maximum throws
				// and stops the rest of this update.
				checkRange();
			}
			
			if (tag == ParameterControl.Model.activeTag)
			{
				updateActiveTag();
			}
			else if (tag == activeTag && tag != Model.incrementStep && tag != Model.scaleFactor)
			{
				// A stored value outside the range is clamped here; it is written back only if the
				// clamped value differs from the one already held.
				setValue(getActiveTagValue());
			}
		}
		
		public override lornevia.data.model.DataSet getModelTemplate()
		{
			return Model.template;
		}
		
		private void  checkRange()
		{
			if (getMinimum() > getMaximum())
			{
				throw new java.lang.RuntimeException("Invalid control range.");
			}
		}
		
		private void  setActiveTagValue(double newValue)
		{
			if (activeTag == 0)
			{
				return ;
			}
			
			lornevia.data.model.AttributeDefinition definition = lornevia.core.ContextBroker.infospace().getAttributeDefinition(activeTag);
			
			int typeCode = definition.getTypeCode();
			
			switch (typeCode)
			{
				// integer attribute types
				case 2: 
				case 4: 
				case 8: 
				case 16: 
					// java.lang.Math.round rounds halves upward, so 2.5 stores 3 and -2.5 stores
					// -2.
					int roundedValue = (int) java.lang.Math.round(newValue);
					int storedInt = modelSentry.getDataSet().getIntAt(activeTag, 0, 0);
					// Comparing with the stored integer first skips a write, and so a change
					// event, when rounding gives the same number: holding 3.2 with 3 stored writes
					// nothing, though the field keeps 3.2.
					if (storedInt != roundedValue)
					{
						modelSentry.getDataSet().setAt(activeTag, 0, roundedValue);
					}
					break;
				
				// floating-point attribute types
				case 64: 
				case 128: 
					double storedDouble = modelSentry.getDataSet().getDoubleAt(activeTag, 0, 0.0);
					if (!equals(storedDouble, newValue))
					{
						modelSentry.getDataSet().setAt(activeTag, 0, newValue);
					}
					break;
				
				// For other type codes the value is kept only in this object.
				default: 
					break;
				
			}
		}
		
		private double getActiveTagValue()
		{
			double tagValue;
			
			if (activeTag == 0)
			{
				tagValue = 0.0;
			}
			else
			{
				lornevia.data.model.AttributeDefinition definition = lornevia.core.ContextBroker.infospace().getAttributeDefinition(activeTag);
				
				int typeCode = definition.getTypeCode();
				
				switch (typeCode)
				{
					// integer attribute types
					case 2: 
					case 4: 
					case 8: 
					case 16: 
						tagValue = modelSentry.getDataSet().getIntAt(activeTag, 0, 0);
						break;
					
					// floating-point attribute types
					case 64: 
					case 128: 
						tagValue = modelSentry.getDataSet().getDoubleAt(activeTag, 0, 0.0);
						break;
					
					default: 
						// Unlike the write path, reading a bound attribute of any other type code
						// throws, so updateActiveTag and updateTag fail for such bindings.
						throw new java.lang.IllegalArgumentException();
					
				}
			}
			
			return tagValue;
		}
		
		public static bool equals(double a, double b)
		{
			// The tolerance is absolute, so it is the same for large and small values.
			return System.Math.Abs(a - b) < EPSILON;
		}
		
		
		public sealed class Model
		{
			public static readonly int minimumValue;
			
			public static readonly int maximumValue;
			
			public static readonly int decimalPositions;
			
			public static readonly int incrementStep;
			
			public static readonly int scaleFactor;
			
			public static readonly lornevia.data.model.DataSet template;
		}
		
		
		public sealed class Infoset
		{
			public static readonly lornevia.data.model.Infoset instance;
			
			public static System.String prefix()
			{
				return "numericcontrol";
			}

			public static void  init()
			{
				
			}
			
			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(Infoset));
			}
		}
	}
}
