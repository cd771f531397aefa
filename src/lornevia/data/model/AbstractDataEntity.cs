using System.Collections;
using System.ComponentModel;

using java.util;

namespace lornevia.data.model
{
    /**
     * Abstract base implementation of a data entity.
     */
    public abstract class AbstractDataEntity : IEnumerable, java.lang.Iterable, INotifyPropertyChanged
    {

        /**
         * Occurs when the value of an attribute in this node has changed.
         */
        public virtual event PropertyChangedEventHandler PropertyChanged
        { // compatibility to INotifyPropertyChanged
            // The accessors forward to a private delegate field so that raisePropertyChangedEvent
            // can invoke it directly.
            add { @event += value; }
            remove { @event -= value; }
        }

        public abstract System.Collections.IEnumerator GetEnumerator();
        /** Returns an iterator over this data entity. */
        public abstract Iterator iterator();

        private static readonly PropertyChangedEventArgs nullArgs =
            new PropertyChangedEventArgs(null);

        private PropertyChangedEventHandler @event;

        /*JCS.Protected*/public void raisePropertyChangedEvent(StateChangeEvent change)
        {
            // With no subscribers the delegate is null, and no event args object is allocated.
            if (@event != null)
                @event(this, new StateChangedEventArgs(this, change)); // INotifyPropertyChanged
        }
    }
}
