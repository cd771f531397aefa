/*
 * Provides two ways to receive state changes, a delegate and an EventListener interface, both
 * given the source and the event.
 */
namespace lornevia.data.model
{
   /// <summary>
   /// Event-driven interface for state-machines.
   /// </summary>
   public delegate void StateChangeEventHandler(
      object source, StateChangeEvent @event);

   public interface StateChangeListener : java.util.EventListener
   {
      void occurred(object source, StateChangeEvent @event);
   }
}
