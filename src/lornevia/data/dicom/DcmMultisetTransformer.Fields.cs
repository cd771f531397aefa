namespace lornevia.data.dicom
{
	using lornevia.data.model;
	using ArrayList = java.util.ArrayList;

	public partial class DcmMultisetTransformer
	{
		/// <summary>Data sets opened by beginSequence and not yet ended, outermost first.</summary>
		private readonly ArrayList stack;

		private readonly lornevia.data.DataTransformer outer;

		/// <summary>The data set being filled (expanding), or the series whose keys are added.</summary>
		private DataSet context;

		private readonly bool expand;
	}
}
