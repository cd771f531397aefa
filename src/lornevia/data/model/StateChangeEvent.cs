/*
 * Carries the StateChange entries raised from a DataSet together with a recurrent flag. Callers
 * can read entries by index or iterate them as a Java Iterable or a .NET IEnumerable; both views
 * walk the same array in order.
 */
using System.Collections;

namespace lornevia.data.model
{
    [com.ms.vjsharp.cor.JavaInterfaces("2;System/Collections/IEnumerable;java/lang/Iterable;")]
    public class StateChangeEvent : java.util.EventObject, IEnumerable, java.lang.Iterable
    {
        /// <summary>
        /// Kept as the reference passed to the constructor rather than a copy, so later writes to
        /// that array by the caller are visible here.
        /// </summary>
        private StateChange[] entries;
        private bool recurrent;

        #region Constructors
        public StateChangeEvent(DataSet source, bool recurrent, StateChange[] entries) : base(source)
        {
            this.recurrent = recurrent;
            this.entries = entries;
        }
        #endregion


        #region Public Methods
        public virtual bool isRecurrent()
        {
            return recurrent;
        }

        public virtual bool IsRecurrent
        {
            [com.ms.vjsharp.cor.JavaFlags(4)]
            get
            {
                return isRecurrent();
            }
        }

        public virtual int size()
        {
            return entries.Length;
        }

        public virtual StateChange get(int index)
        {
            return entries[index];
        }

        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            // The .NET enumeration wraps the Java iterator, so both views yield entries in array
            // order.
            return new lornevia.util.Enumerator(iterator());
        }

        public virtual java.util.Iterator iterator()
        {
            // Arrays.asList gives a fixed-size view over the array, and its iterator cannot remove
            // entries.
            return java.util.Arrays.asList(entries).iterator();
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public override object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        #endregion
    } // class StateChangeEvent
} // namespace lornevia.data.model
