/*
 * Base for types that supply a Java iterator: subclasses implement iterator, and the shared code
 * turns it into a .NET enumerator for foreach.
 */
using System;
using System.Collections;
using java.lang;
using java.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.util
{
	public abstract class EnumerableIterable : Iterable, IEnumerable
	{
		public virtual IEnumerator GetEnumerator()
		{
			// Each call requests a new iterator, so every enumeration starts from the first
			// element.
			return new Enumerator(iterator());
		}

		public abstract java.util.Iterator iterator();

		public virtual System.Object MemberwiseClone()
		{
			object o = this;
			com.ms.vjsharp.lang.ObjectImpl.clone( o );
			return base.MemberwiseClone();
		}


		public override System.String ToString()
		{
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
