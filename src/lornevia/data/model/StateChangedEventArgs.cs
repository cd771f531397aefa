/*
 * Passes a batch of state changes, together with the entity that produced it, to handlers that
 * take PropertyChangedEventArgs; both values are set once in the constructor and read through
 * getter-only properties.
 */
namespace lornevia.data.model {
    /// <summary>
    /// Event data for a state change; the property name is always null, so it names no single
    /// property.
    /// </summary>
    public class StateChangedEventArgs : System.ComponentModel.PropertyChangedEventArgs
    {
        private readonly DataEntity _source;
        private readonly StateChangeEvent _change;

        #region Constructors
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public StateChangedEventArgs(AbstractDataEntity source, StateChangeEvent change)
            : base(null)
        {
            // The entity is cast to DataEntity, so a source that is not one makes construction
            // throw.
            _source = (DataEntity)(object)source;
            _change = change;
        }
        #endregion

        public virtual DataEntity Source
        {
            get
            {
                return _source;
            }
        }

        public virtual StateChangeEvent Change
        {
            get
            {
                return _change;
            }
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            // The shallow copy shares the same source and change objects with this instance.
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    } // class StateChangedEventArgs
} // namespace lornevia.data.model
