/*
 * Combines two bus listeners into one immutable node so that a whole chain of listeners fits in
 * one field. Nodes nest into a binary tree, and pending forwards each event to the first branch
 * and then the second, so listeners run in the order they were added. Adding and removing never
 * change an existing node; they return the listener to keep, which may be null, a single listener
 * or a new node.
 */
namespace lornevia.services.messaging
{
    using System;
    using com.ms.vjsharp.cor;
    using java.util;

    [JavaInterfaces("1;lornevia/services/messaging/Bus+Listener;")]
    [JavaFlags(48)]
    public sealed class Multicaster : Bus.Listener
    {
        readonly EventListener first;
        readonly EventListener second;
        public void pending(Object e)
        {
            ((Bus.Listener)first).pending(e);
            ((Bus.Listener)second).pending(e);
        }
        public static Bus.Listener add(Bus.Listener a, Bus.Listener b)
        {
            return (Bus.Listener)addInternal(a, b);
        }
        public static Bus.Listener remove(Bus.Listener l, Bus.Listener oldl)
        {
            return (Bus.Listener)removeInternal(l, oldl);
        }
        Multicaster(EventListener first, EventListener second)
        {
            this.first = first;
            this.second = second;
        }
        /// <summary>
        /// Returns the sibling when a direct child matches, otherwise rebuilds only the path down
        /// to the match, e.g. removing b from ((a,b),c) yields (a,c); when nothing matches the same
        /// node is returned, which the parent's identity check relies on.
        /// </summary>
        EventListener remove(EventListener oldl)
        {
            if (first == oldl) return second;
            if (second == oldl) return first;
            if (first is Multicaster)
            {
                EventListener c = ((Multicaster)first).remove(oldl);
                if (c != first) return new Multicaster(c, second);
            }
            if (second is Multicaster)
            {
                EventListener c = ((Multicaster)second).remove(oldl);
                if (c != second) return new Multicaster(first, c);
            }
            return this;
        }
        static EventListener addInternal(EventListener first, EventListener second)
        {
            EventListener result;
            // A null on either side returns the other argument, so adding to an empty chain
            // creates no node.
            if (first == null) result = second;
            else if (second == null) result = first;
            else result = new Multicaster(first, second);
            return result;
        }
        static EventListener removeInternal(EventListener l, EventListener oldl)
        {
            EventListener result;
            // Removing the whole chain yields null; a plain listener that does not match is kept
            // as it is.
            if (l == oldl) result = null;
            else if (l is Multicaster) result = ((Multicaster)l).remove(oldl);
            else result = l;
            return result;
        }
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this); Object result = base.MemberwiseClone();
            return result;
        }
        [JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
