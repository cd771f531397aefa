/*
 * Bridges the StateChanged .NET event to the listener mechanism of DataSentry. One proxy listener
 * is registered with the sentry when the first handler subscribes and removed when the last one
 * leaves. The proxy forwards each notification to the combined delegate. The casts require each
 * subclass to implement DataSentry, otherwise the first subscription throws InvalidCastException.
 */
namespace lornevia.data.model
{
    public abstract class DataSentryBase
   {
      private StateChangeEventHandler _handler;

      class DataSentryBaseChangeListener : StateChangeListener
      {
          private DataSentryBase owner;

          public DataSentryBaseChangeListener(DataSentryBase owner)
          {
              this.owner = owner;
          }

          public virtual void occurred(object source, StateChangeEvent stateEvent)
          {
              if (owner._handler != null)
              {
                  owner._handler(source, stateEvent);
              }
          }
      }
      private StateChangeListener _proxy;

      public DataSentryBase()
      {
          _proxy = new DataSentryBaseChangeListener(this);
      }

      public virtual event StateChangeEventHandler StateChanged
      {
         add
         {
            if (this._handler == null)
            {
               ((DataSentry)this).addListener(this._proxy);
            }
            this._handler += value;
         }
         remove
         {
           this._handler -= value;
            if (this._handler == null)
            {
               ((DataSentry)this).removeListener(this._proxy);
            }
         }
      }
   }

}
