/*
 * Adapts a StateChangeEventHandler delegate to the StateChangeListener interface. The base stores
 * the handler, and occurred passes each source and event to it unchanged.
 */
namespace lornevia.data.model {

    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class StateChangeEventDeputy : lornevia.util.AbstractEventDeputy, StateChangeListener
    {
        #region Constructors
        public StateChangeEventDeputy(StateChangeEventHandler handler)
            : base(handler)
        {
        }
        #endregion


        #region Public Methods
        public virtual void occurred(object source, StateChangeEvent @event)
        {
            ((StateChangeEventHandler)(object)handler)(source, @event);
        }
        #endregion
    } // class StateChangeEventDeputy
} // namespace lornevia.data.model
