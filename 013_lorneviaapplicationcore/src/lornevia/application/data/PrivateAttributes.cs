using System;

using lornevia.data;
using lornevia.data.model;
namespace lornevia.application.data
{
	/// <summary>
	/// Tag lookup for attributes in the "dicom" infoset.
	/// </summary>
	public sealed class PrivateAttributes
	{
		
		// Declared first: the tags below are read from it as the class is initialized.
		private static readonly lornevia.data.model.Infoset infoset = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix());
		
		// Graphic Annotation Type values
		public static readonly int graphicAnnotationType = tag("graphicAnnotationType");
		
		// ROI number of an RT structure set contour, kept on the graphic it was drawn as
		public static readonly int roiContourROINumber = tag("referencedROINumber");
		
		// Number of a frame within its multi-frame image
		public static readonly int integralNumber = tag("frameNumber");
		
		public static System.String prefix()
		{
			return "dicom";
		}
		
		public static System.Int32 tag(System.String name)
		{
			return infoset.getAttributeDefinition(name).getTag();
		}
	}
}
