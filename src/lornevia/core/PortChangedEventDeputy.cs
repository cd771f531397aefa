using lornevia.util;
namespace lornevia.core
{
	/// <summary>
	/// Adapts the portal listener callbacks to a single delegate, passing true for a connect and
	/// false for a disconnect.
	/// </summary>
	public class PortChangedEventDeputy:AbstractEventDeputy, Portal.Listener
	{
		/// <summary> creates an event deputy which is raised, when a portchanged event occures. </summary>
		/// <param name="handler">  a delegate to be raised from this deputy</param>
		public PortChangedEventDeputy(PortChangedEventHandler handler):base(handler)
		{
		}
		
		/// <seealso cref="Portal.Listener#connected">
		///
		/// </seealso>
		public virtual void  connected(Pin pin)
		{
			((PortChangedEventHandler) handler).Invoke(pin, true);
		}
		
		/// <seealso cref="Portal.Listener#disconnected">
		///
		/// </seealso>
		public virtual void  disconnected(Pin pin)
		{
			((PortChangedEventHandler) handler).Invoke(pin, false);
		}
	}
}
