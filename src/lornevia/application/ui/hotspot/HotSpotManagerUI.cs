namespace lornevia.application.ui.hotspot
{
	/// <summary>
	/// The view of a hot spot manager: a portal whose ports are its core's, an actor over the
	/// core's model, attached to the hot spots of its review.
	/// </summary>
	public interface HotSpotManagerUI : lornevia.core.Portal, lornevia.core.Actor, lornevia.core.Attachable
	{
	}
}
