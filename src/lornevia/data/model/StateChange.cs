/*
 * Base for state changes. It stores the StateTransition given at construction and exposes it
 * through transition() and the Transition property. The property calls the virtual method, so an
 * override affects both.
 */
using lornevia.util;

namespace lornevia.data.model
{
    public abstract class StateChange {
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public StateTransition _transition;
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public StateChange(StateTransition transition) {
            _transition = transition;
        }
        public virtual StateTransition transition() {
            return _transition;
        }
        public StateTransition Transition {
            [com.ms.vjsharp.cor.JavaFlags(20)]
            get{
                return transition();
            }
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            // The result of ObjectImpl.clone is discarded, and the returned object comes from the
            // base MemberwiseClone.
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    } // class StateChange
} // namespace lornevia.data.model
