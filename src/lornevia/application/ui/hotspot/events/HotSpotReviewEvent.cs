/*
 * Abstract base for hot-spot review events, with the review as source.
 */
using java.util;

namespace lornevia.application.ui.hotspot.events
{
	public abstract class HotSpotReviewEvent : EventObject
	{
		public HotSpotReviewEvent(HotSpotReview hotspotReview) : base(hotspotReview)
		{
		}
	}
}
