/*
 * Returns the view name from ImageUtils.viewName for the first argument's data set when that set's
 * showMPRViewName attribute equals "true" ignoring case, and an empty string otherwise, including
 * when there are no arguments or the data set is null.
 */
using System;

using lornevia.application.mirror.data;
using lornevia.data;
using lornevia.data.model;
using static lornevia.imaging.activator.Demographic;
using lornevia.imaging.viewer;

namespace lornevia.application.mirror.imaging.utilities
{
	public class ViewNameEvaluator:BaseEvaluator
	{
		public override String format(DataSet line, ArgumentResolver[] args, Viewer.Activation activation)
		{
			String viewName = "";
			if (args.Length > 0)
			{
				DataSet sentryData = args[0].getDataSet();
				if (sentryData != null)
				{
					if (String.Equals(sentryData.getStringAt(MirrorDictionary.Attributes.showMPRViewName,0,""), "true", StringComparison.OrdinalIgnoreCase))
					{
						viewName = ImageUtils.viewName(sentryData);
						
					}
				}
			}
			return viewName;
		}
	}
}
