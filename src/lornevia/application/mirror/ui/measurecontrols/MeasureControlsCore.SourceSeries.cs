namespace lornevia.application.mirror.ui.measurecontrols
{
	public partial class MeasureControlsCore
	{
		/// <summary> The source series of the data view's images (taken from its first image).</summary>
		private lornevia.data.model.DataNode getSourceSeries(lornevia.data.DataView dataView)
		{
			return lornevia.application.data.utilities.DataModelUtil.getSourceSeriesFromImage(dataView.image(new lornevia.data.DataPoint(0)));
		}
	}
}
