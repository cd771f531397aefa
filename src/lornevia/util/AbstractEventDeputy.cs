using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.util
{
	/// <summary>
	/// Base type for an entry in an <see cref="EventMulticaster"/>.  Subclasses of this type should be private to the implementation of
	/// the plugin type.
	/// </summary>
	public class AbstractEventDeputy
	{
		public readonly Delegate handler;
        
		public AbstractEventDeputy(Delegate handler)
        {
            this.handler = handler; 
        }

		public override bool Equals(System.Object other)
		{
            // Deputies are equal when their handlers are equal, whatever the deputy subclass. This
            // lets EventMulticaster.remove match a new deputy built around the same delegate. A
            // null handler makes this method throw.
            return other is AbstractEventDeputy && handler.Equals(((AbstractEventDeputy)other).handler);
		}

		public override int GetHashCode()
		{
            // Consistent with Equals, since both use only the handler.
            return handler.GetHashCode();
		}

		public virtual System.Object MemberwiseClone()
		{
			object o = this;
            com.ms.vjsharp.lang.ObjectImpl.clone(o);
			return base.MemberwiseClone();
		}

		public override System.String ToString()
		{
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
