/*
 * Lets .NET code that expects IEnumerable, such as foreach, walk a Java collection. Each
 * GetEnumerator call asks the collection for a new iterator and hands it to an Enumerator, so
 * separate enumerations keep separate positions.
 */
namespace lornevia.util
{
    using System;
    using System.Collections;

    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;

    /// <summary>
    /// Exposes a <see cref="java.util.Collection"/> as an <see cref="IEnumerable"/>.
    /// </summary>
    [JavaInterfaces("1;System/Collections/IEnumerable;")]
    public class JsEnumerable : IEnumerable
    {
        private java.util.Collection inner;

        public JsEnumerable(java.util.Collection inner)
        {
            // A null collection is rejected here, and this constructor is the only place inner is
            // set.
            if (inner == null)
            {
                throw new ArgumentException();
            }
            this.inner = inner;
        }

        public virtual IEnumerator GetEnumerator()
        {
            return new Enumerator(inner.iterator());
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
