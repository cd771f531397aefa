/*
 * Builds the zoom overlay text from the line's pattern, "{0}:{1} x" by default, filling in a
 * localized "Zoom" label and the zoom factor, limited to the current culture's decimal digit
 * count. The factor is the stored magnification in MAGNIFY mode, 0 when there is no cell, and
 * otherwise the fit ratio of the viewport size to the image span between two corner positions.
 * TRUE SIZE mode returns the sizing string itself.
 */
using System;
using System.Reflection;

using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using static lornevia.imaging.activator.Demographic;
using lornevia.imaging.viewer;
using lornevia.util;

namespace lornevia.application.mirror.imaging.utilities
{
	public class ZoomEvaluator:BaseEvaluator
	{
		public override String format(DataSet line, ArgumentResolver[] args, Viewer.Activation activation)
		{
			java.text.MessageFormat formatter = getFormatter(line, "{0}:{1} x");
			
			// When the line yields no formatter, noFormat() is returned.
			if (formatter == null)
				return noFormat();
			String zoomText = "";
			if (args.Length > 0)
			{
				DataSet sentryData = args[0].getDataSet();
				// args[1] is read whenever args is non-empty, so callers pass both the sentry and
				// the volume arguments.
				DataSet volumeData = args[1].getDataSet();
				// A missing sizing value counts as "SCALE TO FIT", which goes to the fit branch.
				String sizing = sentryData.getStringAt(7340288, 0, "SCALE TO FIT");
				bool isRotated = false;
				if  (volumeData != null)
				{
					int rotation = volumeData.getIntAt(7340098, 0);
					// A rotation of 90 or 270 swaps which coordinate difference counts as height
					// and which counts as width.
					isRotated = rotation == 90 || rotation == 270;
				}
				double  zoom = 1;
				if (String.Equals(sizing, "MAGNIFY", StringComparison.OrdinalIgnoreCase))
					zoom = sentryData.getDoubleAt(7340291, 0, 1.0);
				else if (String.Equals(sizing, "TRUE SIZE", StringComparison.OrdinalIgnoreCase))
					return sizing;
				else if (activation.cell() == null)
					zoom = 0.0;
				else
				{				

					DataView dataView = (DataView) activation.primaryPin().wire(); 
					DataPoint dataPoint = activation.point();
					DataNode imageNode = dataView.image(dataPoint);
					int vieportHeight = imageNode.getIntAt(2621457, 0, 256);
					int vieportWidth = imageNode.getIntAt(2621456, 0, 256);
					int[] imagePosition = (int[])sentryData.@get(7340114).toArray();
					int[] imagePosition2 = (int[])sentryData.@get(7340115).toArray();
					int imageHeight = !isRotated?Math.Abs(imagePosition[0] - imagePosition2[0]) : Math.Abs(imagePosition[1] - imagePosition2[1]);
					int imageWidth = !isRotated?Math.Abs(imagePosition[1] - imagePosition2[1]) : Math.Abs(imagePosition[0] - imagePosition2[0]);
					// Example with the default 256 by 256 viewport: positions (0,0) and (512,256),
					// unrotated, give a height of 512 and a width of 256, so zoom = min(256/512,
					// 256/256) = 0.5.
					zoom = Math.Min(vieportHeight / (double) imageHeight, vieportWidth / (double) imageWidth);
				}
				LocaleResourceManager resources = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
				System.Object[] messageArgs = new System.Object[2];
				messageArgs[0] = resources.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "Zoom");
				
				// The fraction digits follow the culture's NumberDecimalDigits; with 2, 1.3333 is
				// shown as 1.33.
				int maxDigits = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits;
				
				java.text.NumberFormat format = java.text.NumberFormat.getInstance();
				format.setMaximumFractionDigits(maxDigits);
				
				// Replaces the format of element 1, which in the default pattern is {1}, the zoom
				// value.
				formatter.setFormat(1, format);
				
				messageArgs[1] = new java.lang.Double(zoom);
				zoomText = formatter.format(messageArgs);
			}
			// Stays empty when there are no arguments.
			return zoomText;
		}
	}
}
