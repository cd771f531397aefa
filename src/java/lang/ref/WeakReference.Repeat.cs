/*
 * Gives Java code a weak reference built on the .NET weak reference: the constructor hands its
 * target to the base class, and cloning and string conversion go through the ObjectImpl helpers.
 */
using java.lang;
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace java.lang.@ref
{
    using System = global::System;
	
	public class WeakReference:System.WeakReference
	{
		public WeakReference(System.Object object_Renamed):base(object_Renamed)
        {
		}
		
		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone()
		{
            // ObjectImpl.clone runs before the base copy, so an exception it throws stops the
            // clone.
            ObjectImpl.clone(this);
			System.Object tempObject;
			tempObject = base.MemberwiseClone();
			return tempObject;
		}
		
		[JavaFlags(4227073)]
		public override System.String ToString()
		{
            System.String tempString = ObjectImpl.jloToString(this);
			return tempString;
		}
	}
}
