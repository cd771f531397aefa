/*
 * Reduces a collection of data nodes to one level of the root, patient, study, series, image tree
 * and keeps the nodes that a Filter callback accepts. getLevel ranks each node by the name of its
 * entity definition. The protected filter compares that rank with the wanted level and then walks
 * up through parents, walks down through children, or checks the node as it is. Subclasses supply
 * the public one-argument filter. A listener list kept free of duplicates is told of changes
 * through raiseChangedEvent.
 */
using System;
using System.Collections.Generic;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using java.util;
using lornevia.data.model;

namespace lornevia.application.data.matchers
{
    /// <summary>
    /// Base for filters that map nodes to a chosen level of the root, patient, study, series or
    /// image tree and keep those that pass a check.
    /// </summary>
    [JavaInterfaces("1;lornevia/application/data/DataFilter;")]
    public abstract class DataFilterBase : DataFilter
    {
        /// <summary>
        /// Holds listeners in the order they were added, which is also the order raiseChangedEvent
        /// calls them.
        /// </summary>
        private List listeners;
        public abstract Collection filter(Collection nodes);
        public DataFilterBase()
        {
            this.listeners = new ArrayList();
        }
        [JavaFlags(4)]
        public virtual void raiseChangedEvent()
        {
            // Each registered listener gets one changed() call per raise, with no argument, so
            // listeners must query the filter again to learn what changed.
            Iterator iterator = this.listeners.iterator();
            while (iterator.hasNext())
            {
                DataFilter.Listener listener = (DataFilter.Listener)iterator.next();
                listener.changed();
            }
        }
        [JavaFlags(4)]
        public virtual Collection filter(Collection nodes, int level, DataFilterBase.Filter filter)
        {
            // Results are added in input order with no duplicate check. Two images of the same
            // study, filtered at study level, both walk up to that study, so the study appears
            // twice in the result.
            Collection arrayList = new ArrayList();
            Iterator iterator = nodes.iterator();
            while (iterator.hasNext())
            {
                DataNode dataNode = (DataNode)iterator.next();
                // Positive means the node lies deeper than the wanted level. An image (4) asked
                // for at study (2) walks up 2 parents.
                int num = this.getLevel(dataNode) - level;
                if (num > 0)
                {
                    for (int i = 0; i < num; i++)
                    {
                        dataNode = dataNode.getParent();
                    }
                    // Only the ancestor at the wanted level is checked; the original deeper node
                    // is not kept.
                    if (filter.check(dataNode))
                    {
                        arrayList.add(dataNode);
                    }
                }
                else
                {
                    if (num < 0)
                    {
                      	// Walks down depth first with a stack of child iterators. When the stack
                      	// depth equals the missing levels, the iterator on top yields nodes at the
                      	// wanted level, which are checked rather than expanded.
                      	List list = new ArrayList();
                        list.add(dataNode.children().iterator());
                        while (list.size() > 0)
                        {
                            Iterator iterator2 = (Iterator)list.get(list.size() - 1);
                            // -num is the count of missing levels. A study (2) filtered at image
                            // level (4) gives num = -2, so the iterator on top at stack depth 2
                            // runs over the study's grandchildren, the images.
                            if (list.size() == -num)
                            {
                                while (iterator2.hasNext())
                                {
                                    dataNode = (DataNode)iterator2.next();
                                    if (filter.check(dataNode))
                                    {
                                        arrayList.add(dataNode);
                                    }
                                }
                                // Iterators are removed by identity. The one removed is always the
                                // top, since only the top is ever used.
                                list.remove(iterator2);
                            }
                            else
                            {
                                // Taking one child and pushing its children's iterator before
                                // finishing its siblings makes the walk depth first. A child with
                                // no children pushes an empty iterator, which is popped on a later
                                // pass.
                                if (iterator2.hasNext())
                                {
                                    dataNode = (DataNode)iterator2.next();
                                    list.add(dataNode.children().iterator());
                                }
                                else
                                {
                                    list.remove(iterator2);
                                }
                            }
                        }
                    }
                    else
                    {
                        // num is 0, so the node is already at the wanted level and is checked as
                        // it is.
                        if (filter.check(dataNode))
                        {
                            arrayList.add(dataNode);
                        }
                    }
                }
            }
            Collection result = arrayList;
            return result;
        }
        [JavaFlags(4)]
        public virtual int getLevel(DataNode node)
        {
            // A name not matched below leaves 0, the Root rank. Filtering such a node at a deeper
            // level walks down its children as if it were the root.
            int result = 0;
            string text = node.entityDefinition().getName();
            // Names are compared case-sensitively. Image, Presentation and Document all rank 4,
            // the same as Level.SopInstance.
            if (text.Equals("Image"))
            {
                result = 4;
            }
            else 
            {
                if(text.Equals("Presentation"))
                {
                    result = 4;
                }
                    else 
                    {
                        if (text.Equals("Series"))
                        { 
                            result = 3;
                        }
                        else 
                        {
                            if (text.Equals("Study"))
                            {
                                result = 2;
                            }
                            else
                            {
                                if (text.Equals("Patient"))
                                {
                                    result = 1;
                                }
                                else
                                {
                                    if (text.Equals("Root"))
                                    {
                                        result = 0;
                                    }
                                    else
                                    {
                                        if (text.Equals("Document"))
                                            result = 4;
                                    }
                                }
                            }
                        }
                    }                
            }
            return result;
        }
        public virtual void addListener(DataFilter.Listener listener)
        {
            // Adding the same listener twice does nothing, so each listener is told once per
            // change.
            if (!this.listeners.contains(listener))
            {
                this.listeners.add(listener);
            }
        }
        public virtual void removeListener(DataFilter.Listener listener)
        {
            // Removing a listener that is not registered does nothing.
            if (this.listeners.contains(listener))
            {
                this.listeners.remove(listener);
            }
        }
        [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        [JavaFlags(4227073)]
        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }
        [JavaInterface, JavaFlags(1548)]
        public interface Filter
        {
            /// <summary>
            /// Returns true to keep the node. It is called only for nodes already at the wanted
            /// level, once for each time that node is reached.
            /// </summary>
            bool check(DataNode node);
        }
        /// <summary>
        /// Level numbers for filter. Frame (5) is above Maximum (4), and getLevel never returns it.
        /// </summary>
        [JavaFlags(57)]
        public sealed class Level
        {
            public const int Root = 0;
            public const int Patient = 1;
            public const int Study = 2;
            public const int Series = 3;
            public const int SopInstance = 4;
            [JavaFlags(28)]
            public const int Frame = 5;
            [JavaFlags(28)]
            public const int Minimum = 0;
            [JavaFlags(28)]
            public const int Maximum = 4;
            public Level()
            {
            }
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
            public object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
    }
}
