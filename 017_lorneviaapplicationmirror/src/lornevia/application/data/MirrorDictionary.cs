namespace lornevia.application.data
{
	/// <summary>
	/// The DICOM attributes of the loaded patients, studies and series that the product's
	/// workflow reads when it saves, exports and audits them.
	/// </summary>
	public sealed class MirrorDictionary
	{
		private MirrorDictionary()
		{
		}

		public sealed class Attributes
		{
			/// <summary>(0010,0010) Patient's Name</summary>
			public const int patientName = 0x00100010;
			/// <summary>(0008,0020) Study Date</summary>
			public const int studyDate = 0x00080020;
			/// <summary>(0020,000D) Study Instance UID</summary>
			public const int studyUID = 0x0020000D;
			/// <summary>(0020,000E) Series Instance UID</summary>
			public const int seriesUID = 0x0020000E;
			/// <summary>(0008,103E) Series Description</summary>
			public const int seriesDescription = 0x0008103E;
			/// <summary>(0008,0060) Modality</summary>
			public const int modality = 0x00080060;
		}
	}
}
