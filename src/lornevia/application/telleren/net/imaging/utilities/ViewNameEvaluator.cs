/*
 * Formats a demographic line as the orientation name of the data set behind its first argument,
 * via NetUtils.viewName, or as an empty string when there are no arguments.
 */
using System;

namespace lornevia.application.telleren.net.imaging.utilities
{
	/// <summary>Returns the type of view: axial, coronal, sagittal, oblique</summary>
	
	public class ViewNameEvaluator : lornevia.imaging.activator.Demographic.BaseEvaluator
	{
		public override System.String format(lornevia.data.model.DataSet line, lornevia.data.ArgumentResolver[] args, lornevia.imaging.viewer.Viewer.Activation activation)
		{
			System.String aString = "";
			if (args.Length > 0)
			{
				aString = NetUtils.viewName(((lornevia.data.model.DataSentry) args[0]).getDataSet());
			}
			return aString;
		}
	}
}
