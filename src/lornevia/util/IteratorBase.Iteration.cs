namespace lornevia.util
{
    public partial class IteratorBase
    {
        /// <summary>
        /// Returns the element at the cursor and moves the cursor past it.
        /// </summary>
        /// <exception cref="java.util.NoSuchElementException">If there are no more elements.</exception>
        public virtual object next()
        {
            if (!hasNext())
            {
                throw new java.util.NoSuchElementException();
            }
            this.last = this.cursor;
            return outerGet(this.cursor++);
        }

        /// <summary>
        /// Removes the element last returned; the cursor stays on the element after it.
        /// </summary>
        /// <exception cref="java.lang.IllegalStateException">If no element has been returned
        /// since the last remove.</exception>
        public virtual void remove()
        {
            if (this.last < 0)
            {
                throw new java.lang.IllegalStateException();
            }
            outerRemove(this.last);
            if (this.last < this.cursor)
            {
                this.cursor--;
            }
            this.last = -1;
        }
    }
}
