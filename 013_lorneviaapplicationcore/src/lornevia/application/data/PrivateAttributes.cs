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
		
		// Graphic Annotation Type values
		public static readonly int graphicAnnotationType;
		private static readonly lornevia.data.model.Infoset infoset;
		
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
