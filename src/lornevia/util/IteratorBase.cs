namespace lornevia.util
{
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;

    /// <summary>
    /// A base implementation of <see cref="java.util.Iterator"/> over a <see cref="java.util.List"/>.
    /// </summary>
    [JavaInterfaces("1;java/util/Iterator;")]
    public partial class IteratorBase : java.util.Iterator
    {
        /// <summary>
        /// Index of the next element that next would return.
        /// </summary>
        [JavaFlags(4)]
        public int cursor = 0;

        /// <summary>
        /// Index of the element last returned, or -1 if there is none.
        /// </summary>
        [JavaFlags(4)]
        public int last = -1;

        /// <summary>
        /// Size of the list taken at construction; later changes to the list do not update it.
        /// </summary>
        [JavaFlags(4)]
        public int count;

        [JavaFlags(20)]
        public readonly java.util.List outer;

        /// <summary>
        /// Creates an iterator over the given list.
        /// </summary>
        /// <param name="outer">The list backing this iterator.</param>
        /// <exception cref="java.lang.IllegalArgumentException">If outer is null.</exception>
        public IteratorBase(java.util.List outer)
        {
            // Throws at construction so later outer calls cannot fail on a null list.
            if (outer == null)
            {
                throw new java.lang.IllegalArgumentException();
            }
            this.outer = outer;
            this.count = outerSize();
        }

        [JavaFlags(4)]
        public IteratorBase()
        {
            // Leaves outer null; hasNext, peek and the outer helpers then fail until a subclass
            // supplies a list.
            this.outer = null;
        }

        /// <summary>
        /// Tests if there are more elements.
        /// </summary>
        /// <returns>True if the cursor is before the end of the list.</returns>
        public virtual bool hasNext()
        {
            // Reads the live size each call, not count, so it follows changes to the list.
            var rval = this.cursor < outerSize();
            return rval;
        }

        /// <summary>
        /// Gets the element at the cursor without moving it.
        /// </summary>
        [JavaFlags(4)]
        public virtual object peek()
        {
            // Raises whatever outer.get raises when the cursor is at or past the end.
            return outerGet(this.cursor);
        }

        /// <summary>
        /// Convenience function.
        /// </summary>
        /// <param name="index">The index of the element to get.</param>
        /// <returns>The element at index.</returns>
        [JavaFlags(4)]
        public virtual object outerGet(int index)
        {
            return this.outer.get(index);
        }

        /// <summary>
        /// Convenience function.
        /// </summary>
        /// <returns>The size of the backing list.</returns>
        [JavaFlags(4)]
        public virtual int outerSize()
        {
            return this.outer.size();
        }

        /// <summary>
        /// Convenience function.
        /// </summary>
        /// <param name="index">The index of the element to remove.</param>
        [JavaFlags(4)]
        public virtual void outerRemove(int index)
        {
            this.outer.remove(index);
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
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
    }
}
