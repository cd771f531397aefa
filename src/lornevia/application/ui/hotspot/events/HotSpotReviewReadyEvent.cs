/*
 * Hot-spot review event raised with the review as its source.
 */
namespace lornevia.application.ui.hotspot.events
{
	public class HotSpotReviewReadyEvent : HotSpotReviewEvent
	{
		public HotSpotReviewReadyEvent(HotSpotReview hotspotReview) : base(hotspotReview)
		{
		}
	}
}
