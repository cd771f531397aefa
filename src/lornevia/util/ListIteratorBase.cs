namespace lornevia.util
{
    using System;

    using com.ms.vjsharp.cor;

    using java.lang;
    using java.util;

    using Collection = java.util.Collection;
    using Iterator = java.util.Iterator;
    using List = java.util.List;
    using Map = java.util.Map;
    using Set = java.util.Set;
    using SortedMap = java.util.SortedMap;

    /// <summary>
    /// A base implementation of <see cref="java.util.ListIterator"/> for use with <see cref="AbstractList"/>.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/util/ListIterator;")]
    public partial class ListIteratorBase : IteratorBase, ListIterator
    {
        /// <summary>
        /// Surface ctor from IteratorBase.
        /// </summary>
        /// <param name="outer">The list backing this <see cref="Iterator"/>.</param>
        /// <param name="index">The index to start looking in outer.</param>
        /// <exception cref="IllegalArgumentException">If index is not in the range [0, outer.size()].</exception>
        public ListIteratorBase(List outer, int index)
            : base(outer)
        {
            // Checked against the size taken at construction; index == size is accepted,
            // including 0 for an empty list.
            if (index < 0 || index > this.count)
            {
                throw new IllegalArgumentException();
            }
            // The cursor starts at index, so the first next returns that element.
            this.cursor = index;
        }

        [JavaFlags(4)]
        public ListIteratorBase()
        {
        }

        /// <summary>
        /// Tests if there is a previous element.
        /// </summary>
        /// <returns>True if there are more elements before the cursor position.</returns>
        public virtual bool hasPrevious()
        {
            int num;
            if (this.cursor == 0)
            {
                num = 0;
            }
            else
            {
                num = 1;
            }
            var rval = num != 0;
            return rval;
        }

        /// <summary>
        /// Gets the index of the element that a call to next()
        /// would return.
        /// </summary>
        /// <returns>Index of the element that would be returned by a call to-next,
        /// or the size of the list if the iterator is at the end of list.</returns>
        public virtual int nextIndex()
        {
            return this.cursor;
        }

        /// <summary>
        /// Gets the index of the element that a call to previous()
        /// would return.
        /// </summary>
        /// <returns>Index of the element that would be returned by a call to-previous,
        /// or -1 if the iterator is at the beginning of list.</returns>
        public virtual int previousIndex()
        {
            // At the start of the list the cursor is 0, giving -1.
            return this.cursor - 1;
        }

        /// <summary>
        /// Convenience function.
        /// </summary>
        /// <param name="index">The index to replace.</param>
        /// <param name="element">New value.</param>
        /// <returns>Value of replaced element.</returns>
        [JavaFlags(4)]
        public virtual object outerSet(int index, object element)
        {
            // Writes through to the backing list; cursor and count are left unchanged.
            return this.outer.set(index, element);
        }

        /// <summary>
        /// Convenience function.
        /// </summary>
        /// <param name="index">The index at which to insert the element.</param>
        /// <param name="element">The element to place in the list.</param>
        [JavaFlags(4)]
        public virtual void outerAdd(int index, object element)
        {
            // Inserting shifts later elements, but count and cursor are not adjusted here.
            this.outer.add(index, element);
        }
    }
}
