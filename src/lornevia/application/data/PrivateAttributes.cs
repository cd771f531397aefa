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
		
		// Contour tags under the names ContourUtils reads them by
		public const int rows = lornevia.data.dicom.Dicom.rows, columns = lornevia.data.dicom.Dicom.columns, pixelPaddingValue = lornevia.data.dicom.Dicom.pixelPaddingValue, windowCenter = lornevia.data.dicom.Dicom.windowCenter, windowWidth = lornevia.data.dicom.Dicom.windowWidth,
			modalityLUTSequence = lornevia.data.dicom.Dicom.modalityGlTrafoSequence, voiLUTSequence = lornevia.data.dicom.Dicom.softcopyVoiLutSequence, graphicSequence = lornevia.data.dicom.Dicom.graphicObjectSequence, textObjectSequence = lornevia.data.dicom.Dicom.textObjectSequence,
			graphicType = lornevia.data.dicom.Dicom.graphicType, graphicSubType = lornevia.data.dicom.Dicom.graphicConstraint, graphicData = lornevia.data.dicom.Dicom.graphicData, numberOfGraphicPoints = lornevia.data.dicom.Dicom.numberOfGraphicPoints, contourNumber = lornevia.data.dicom.Dicom.contourNumber,
			unformattedTextValue = lornevia.data.dicom.Dicom.unformattedTextValue, anchorPointAnnotationUnits = lornevia.data.dicom.Dicom.anchorPointAnnotationUnits, attachmentIndex = lornevia.data.dicom.Dicom.textAttachmentIndex,
			displayedAreaSelectionSequence = lornevia.data.dicom.Dicom.displayedAreaSelectionSequence, displayedAreaTLHCoordinates = lornevia.data.dicom.Dicom.displayedAreaTopLeftHandCorner, displayedAreaBRHCoordinates = lornevia.data.dicom.Dicom.displayedAreaBottomRightHandCorner;
		
		// The product's own, in its private group 6509 (block 18): element type ("contour", "lesion", ...), measurement
		// number and include flag of a graphic annotation; type, points and step of an ROI
		public const int graphicElementType = 0x65091800, measurementNumber = 0x65091801, roiType = 0x65091802, roiData = 0x65091803, layerDisplayFlag = 0x65091804, roiCoordinatesStep = 0x65091807;
		
		// Aspect keys (as GraphicUtils.Aspect) under which a graphic keeps its annotation, image and presentation
		public const int privateAttribsSeq = 800, domainSequence = 806, relatedSopSequence = 807;
		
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
