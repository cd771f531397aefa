/*
 * Hot-spot review event raised with the review as its source.
 */
namespace lornevia.application.ui.hotspot.events
{
	public class HotSpotReviewSUVEvent : HotSpotReviewEvent
	{
		public HotSpotReviewSUVEvent(HotSpotReview hotspotReview) : base(hotspotReview)
		{
		}
	}
}
