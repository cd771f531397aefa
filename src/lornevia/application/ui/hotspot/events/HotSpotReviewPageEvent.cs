/*
 * Hot-spot review event raised with the review as its source.
 */
namespace lornevia.application.ui.hotspot.events
{
	public class HotSpotReviewPageEvent : HotSpotReviewEvent
	{
		public HotSpotReviewPageEvent(HotSpotReview hotspotReview) : base(hotspotReview)
		{
		}
	}
}
