/*
 * Base for events raised by a Viewer; viewer() casts the event source back to it, and subclasses
 * report the activations and whether they are a reset.
 */
using java.util;
using lornevia.imaging.viewer;

namespace lornevia.imaging.viewer.events
{
    public abstract class ActivationEvent : EventObject
    {
        public ActivationEvent(Viewer source) : base(source)
        {
        }
        
        public virtual Viewer viewer()
        {
            return (Viewer) source;
        }

        public abstract bool isReset();
        
        public abstract Collection activations();
    }
}
