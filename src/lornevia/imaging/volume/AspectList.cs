/*
 * Keeps an ArrayList of ContextAspect wrappers, one per DataSet that the Qualifier accepts, and
 * tells listeners about each addition and removal. update reconciles the list with a new
 * collection. It drops aspects whose host is gone and binds new ones through the factory, then
 * sends one updated notice if anything changed. Listeners share a multicaster that is created
 * lazily and dropped again when the last listener leaves.
 */
using System;
using java.util;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.imaging.volume
{
    public class AspectList : ArrayList
    {
        private readonly ContextAspectFactory factory;
        /// <summary>
        /// Null while no listener is registered; the raise methods check for null instead of
        /// keeping an empty multicaster.
        /// </summary>
        private EventMulticaster multicaster;
        private readonly Qualifier qualifier;

        public AspectList(Qualifier qualifier, ContextAspectFactory factory)
        {
            this.multicaster = null;
            this.qualifier = qualifier;
            this.factory = factory;
        }

        /// <summary>
        /// Accepts only data sets whose name equals dataSetName, through DefaultQualifier.
        /// </summary>
        public AspectList(string dataSetName, ContextAspectFactory factory)
            : this(new DefaultQualifier(dataSetName), factory)
        {
        }

        /// <summary>
        /// Example: the list holds aspects for A and B, and newSet is [B, C] with C accepted. A is
        /// removed (removed event), C is bound and added (added event), then one updated event
        /// fires and true is returned. With newSet [A, B], nothing happens and false is returned.
        /// An aspect whose host is still in newSet stays, whatever the qualifier says.
        /// </summary>
        public virtual bool update(ArrayList newSet)
        {
            bool changed = false;
            // Stale aspects are collected first and removed afterwards, so the list does not
            // shrink while the index loop walks it.
            ArrayList stale = new ArrayList();

            int i;
            for(i = 0; i < this.size(); ++i)
            {
                if(!newSet.contains(((ContextAspect)this.get(i)).host()))
                {
                    stale.add(this.get(i));
                }
            }

            changed = stale.size() > 0;

            for(i = 0; i < stale.size(); ++i)
            {
                this.remove((ContextAspect)stale.get(i));
            }

            for(i = 0; i < newSet.size(); ++i)
            {
                DataSet dataSet = (DataSet)newSet.get(i);
                if(this.qualifier.belongs(dataSet))
                {
                    ContextAspect existing = null;

                    int j;
                    // Compares by reference, so a data set that already has an aspect is not bound
                    // a second time.
                    for(j = 0; j < this.size(); ++j)
                    {
                        if(((ContextAspect)this.get(j)).host() == dataSet)
                        {
                            existing = (ContextAspect)this.get(j);
                            break;
                        }
                    }

                    if(existing == null)
                    {
                        // Goes through add(ContextAspect), so each new aspect raises an added
                        // event before the single updated event.
                        this.add(this.factory.bind(dataSet));
                        changed = true;
                    }
                }
            }

            if(changed)
            {
                this.raiseUpdated();
            }

            return changed;
        }

        public virtual void remove(ContextAspect aspect)
        {
            base.remove(aspect);
            this.raiseRemove(aspect);
        }

        public virtual void add(ContextAspect aspect)
        {
            base.add(aspect);
            this.raiseAdd(aspect);
        }

        /// <summary>
        /// Unlike update, this makes no duplicate check: a data set passed twice is bound and added
        /// twice.
        /// </summary>
        public virtual bool add(DataSet dataSet)
        {
            bool result;
            if(!this.qualifier.belongs(dataSet))
            {
                result = false;
            }
            else
            {
                ContextAspect aspect = this.factory.bind(dataSet);
                this.add(aspect);
                result = true;
            }

            return result;
        }

        public virtual bool remove(DataSet dataSet)
        {
            bool result;
            if(!this.qualifier.belongs(dataSet))
            {
                result = false;
            }
            else
            {
                // Binds a fresh aspect and removes by ArrayList equality, so an entry goes only if
                // the bound aspect matches one in the list.
                ContextAspect aspect = this.factory.bind(dataSet);
                this.remove(aspect);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Null listeners are ignored; the first real listener creates the multicaster.
        /// </summary>
        public virtual void addListener(Listener listener)
        {
            if(listener != null)
            {
                if(this.multicaster == null)
                {
                    this.multicaster = new EventMulticaster();
                }

                this.multicaster.add(listener);
            }
        }

        public virtual void removeListener(Listener listener)
        {
            if(listener != null && this.multicaster != null)
            {
                this.multicaster.remove(listener);
                // Returns the list to the no-listener state that the raise methods test for.
                if(this.multicaster.isEmpty())
                {
                    this.multicaster = null;
                }
            }
        }

        private void raiseAdd(ContextAspect addition)
        {
            if(this.multicaster != null)
            {
                foreach(EventListener listener in this.multicaster.invocations())
                {
                    ((Listener)listener).added(this, addition);
                }
            }
        }

        private void raiseRemove(ContextAspect removal)
        {
            if(this.multicaster != null)
            {
                foreach(EventListener listener in this.multicaster.invocations())
                {
                    ((Listener)listener).removed(this, removal);
                }
            }
        }

        /// <summary>
        /// Public so callers can announce a bulk change; update calls it at most once per call.
        /// </summary>
        public virtual void raiseUpdated()
        {
            if(this.multicaster != null)
            {
                foreach(EventListener listener in this.multicaster.invocations())
                {
                    ((Listener)listener).updated(this);
                }
            }
        }

        private sealed class DefaultQualifier : Qualifier
        {
            public readonly string name;

            public DefaultQualifier(string name)
            {
                this.name = name;
            }

            public bool belongs(DataSet candidate)
            {
                return candidate.name().Equals(this.name);
            }
        }

        public interface Listener : EventListener
        {
            void added(AspectList sender, ContextAspect aspect);

            void removed(AspectList sender, ContextAspect aspect);

            void updated(AspectList sender);
        }

        public interface Qualifier
        {
            bool belongs(DataSet candidate);
        }
    }
}
