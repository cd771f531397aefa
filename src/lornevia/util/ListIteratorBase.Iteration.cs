namespace lornevia.util
{
    public partial class ListIteratorBase
    {
        /// <summary>
        /// Moves the cursor back and returns the element it passes.
        /// </summary>
        /// <exception cref="java.util.NoSuchElementException">If the cursor is at the beginning.</exception>
        public virtual object previous()
        {
            if (!hasPrevious())
            {
                throw new java.util.NoSuchElementException();
            }
            this.last = --this.cursor;
            return outerGet(this.cursor);
        }

        /// <summary>
        /// Replaces the element last returned by next or previous.
        /// </summary>
        public virtual void set(object o)
        {
            if (this.last < 0)
            {
                throw new java.lang.IllegalStateException();
            }
            outerSet(this.last, o);
        }

        /// <summary>
        /// Inserts the element at the cursor; a following next is not affected by it.
        /// </summary>
        public virtual void add(object o)
        {
            outerAdd(this.cursor++, o);
            this.last = -1;
        }
    }
}
