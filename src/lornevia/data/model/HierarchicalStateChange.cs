/*
 * Abstract StateChange subtype that only passes its StateTransition to the base constructor and
 * adds no members of its own.
 */
using com.ms.vjsharp.cor;
using java.lang;
using lornevia.util;

namespace lornevia.data.model {
    public abstract class HierarchicalStateChange : StateChange {
        [JavaFlags(4)]
        public HierarchicalStateChange(StateTransition transition)
            : base(transition) {
        }
    }
}
