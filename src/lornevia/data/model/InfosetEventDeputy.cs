/*
 * Adapts an InfosetEventHandler delegate to Infoset.Listener, calling it with the reconfigured
 * Infoset as sender.
 */
namespace lornevia.data.model
{
    public class InfosetEventDeputy : lornevia.util.AbstractEventDeputy, Infoset.Listener
   {
      public InfosetEventDeputy(InfosetEventHandler _delegate) : base(_delegate)
      {
      }

      public virtual void reconfigured(Infoset sender)
      {
         ((InfosetEventHandler)handler)(sender);
      }
   }

}
