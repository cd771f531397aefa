namespace lornevia.data
{
	/// <summary>
	/// Tags and aspect indexes the measurement workers read on images, graphics and measurement
	/// texts (the aspects in the imaging context, as GraphicUtils.AspectTypes numbers them).
	/// </summary>
	public sealed class DataModelAspectListModel
	{
		public sealed class DataSet
		{
			/// <summary> Modality (0008,0060).</summary>
			public const int DICOMMODALITY = 524384;
		}

		public sealed class Volume
		{
			/// <summary> The image's SOP Instance UID (0008,0018), which names it in the log.</summary>
			public const int PATH = 524312;
		}

		public sealed class Graphic
		{
			/// <summary> Graphic Type (0070,0023): the shape deciding the measurements.</summary>
			public const int Style = 7340067;
			/// <summary> Aspect: the measurement display type ("full" or "basic").</summary>
			public const int Metrics = 9000;
			/// <summary> Aspect: the frame an image graphic measures instead of the image.</summary>
			public const int Frame = 823;
			/// <summary> Aspect: a result text that is the second line (fused viewport).</summary>
			public const int Substitution = 814;
			/// <summary> Aspect: the "id:" label leading a result text.</summary>
			public const int InOutText = 824;
			/// <summary> Aspect: the newest measurement sequence posted to a result text.</summary>
			public const int XML = 825;
			/// <summary> Unformatted Text Value (0070,0006).</summary>
			public const int Text = 7340038;
		}
	}
}
