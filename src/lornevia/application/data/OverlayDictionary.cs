namespace lornevia.application.data
{
	/// <summary>
	/// Tags of the overlays held in a presentation state.
	/// </summary>
	public sealed class OverlayDictionary
	{
		public sealed class Attributes
		{
			/// <summary> Graphic Annotation Sequence (0070,0001).</summary>
			public const int graphicAnnotation = 7340033;
		}
	}

	/// <summary>
	/// Values of PrivateAttributes.graphicAnnotationType for drawn contours: types 0 and 1 are the
	/// contours (freehand and polyline); lesions, crosshairs and non-targets have 5, 7 and 9.
	/// </summary>
	public sealed class GraphicAnnotationTypes
	{
		public const int freehand = 0;
		public const int OriginalPolyline = 1;
	}

	/// <summary>
	/// Aspect tags of the imaging context on overlays: an overlay open for editing carries its
	/// edit graphic (GraphicUtils.AspectTypes.editGraphic).
	/// </summary>
	public sealed class GenericContexts
	{
		public const int Open = 819;
	}
}
