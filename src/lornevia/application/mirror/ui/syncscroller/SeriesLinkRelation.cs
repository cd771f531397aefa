namespace lornevia.application.mirror.ui.syncscroller
{
	/// <summary>
	/// Values of a series' link aspect (MirrorContext.IS_SERIES_LINKED) as the sync scroller writes
	/// it (updateSeriesLinkIcon): 1 while the series is linked to the others.
	/// </summary>
	public sealed class SeriesLinkRelation
	{
		public const int OBJECT_LINKED = 1;
	}
}
