/*
 * Formats a field-of-view line for a demographic overlay from the image data set passed as the
 * first argument. It reads a width, a height and a pair of spacing values, multiplies each
 * dimension by its spacing and rounds, then prefixes the "FOVLine" text from the resource manager.
 * When only the alternative spacing attribute can be used, that pair is divided by a factor if
 * present and the text is marked estimated. Any missing or zero input yields an empty string.
 */
namespace lornevia.application.imaging.utilities
{
	using System;
	using lornevia.imaging.activator;
	using lornevia.util;
	using lornevia.data;
	using lornevia.core;
	
	public class FieldOfViewEvaluator : lornevia.imaging.activator.Demographic.BaseEvaluator
	{
		
		/// <summary> Map Research Domain:<br>
		/// field-of-view<br>
		/// to format type:<br>
		/// text.<br>
		/// <br>
		/// [formatted field-of-view value]
		/// </summary>
		/// <param name="args">provides current dicom:Image
		/// </param>
		override public System.String format(lornevia.data.model.DataSet line, lornevia.data.ArgumentResolver[] args, lornevia.imaging.viewer.Viewer.Activation activation)
		{
			System.String s = "";
			// Without an argument, or when it is not a "dicom:Image" set, the result stays empty.
			if (args.Length >= 1)
			{
				lornevia.data.model.DataSet image = args[0].getDataSet();
				if (image != null && image.name().Equals("dicom:Image"))
				{
					int width = image.getIntAt(2621457, 0, 0);
					if (width == 0)
					{
						return s;
					}
					int height = image.getIntAt(2621456, 0, 0);
					if (height == 0)
					{
						return s;
					}
					double dX = 0, dY = 0;
					bool  estimated = false;
					// When 1577316 is present, 2621488 is used only if 2624002 and 2624004 exist
					// too; otherwise the 1577316 pair, divided by 1577236 when present, is used
					// and the text is marked estimated.
					if (image.contains(1577316))
					{
						if (image.contains(2621488) && image.contains(2624002) && image.contains(2624004))
						{
							dX = image.getDoubleAt(2621488, 0, 0d);
							dY = image.getDoubleAt(2621488, 1, 0d);
						}
						else
						{
							estimated = true;
							dX = image.getDoubleAt(1577316, 0, 0d);
							dY = image.getDoubleAt(1577316, 1, 0d);
							if (image.contains(1577236))
							{
								double m = image.getDoubleAt(1577236, 0, 0d);
								// A near-zero divisor returns empty rather than dividing.
								if (System.Math.Abs(m) < 0.000001)
								{
									return s;
								}
								dX /= m;
								dY /= m;
							} // no magnification
						}
					}
					else
					{
						// Without 1577316 the 2621488 pair is used if present; otherwise both
						// spacings stay 0 and the check below returns empty.
						if (image.contains(2621488))
						{
							dX = image.getDoubleAt(2621488, 0, 0d);
							dY = image.getDoubleAt(2621488, 1, 0d);
						}
					}
					
					if (System.Math.Abs(dX) < 0.000001 || System.Math.Abs(dY) < 0.000001)
					{
						return s;
					}
					
					// Example: spacings 0.5 and 0.4 with width 512 and height 400 give 256 and
					// 160, printed as "256 x 160"; equal values are printed once.
					long nX = java.lang.Math.round(dX * width), nY = java.lang.Math.round(dY * height);
					
					s = s + getStringResource("FOVLine") + " ";
					if (nX == nY)
					{
						s = s + nX;
					}
					else
					{
						s = s + nX + " x " + nY;
					}
					if (estimated)
					{
						s = s + " " + getStringResource("Estimated");
					}
				} // not an image
			}
			return s;
		}
		
		private java.lang.Class klass;
		private System.String fileBase;
		
		public FieldOfViewEvaluator()
		{
			// Runtime class of this instance and the resource base name, both passed on every
			// string lookup.
			klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			fileBase = "lornevia.application.imaging.utilities.ImagingUtilitiesResource";
		}
		
		private static lornevia.util.LocaleResourceManager[] lrm;
		
		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			if (lrm[0] == null)
			{
				lock (lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}
		
		/// <summary> Convenience method</summary>
		private System.String getStringResource(System.String key)
		{
			// Fetches the text for key from the shared locale resource manager.
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}
	}
}
