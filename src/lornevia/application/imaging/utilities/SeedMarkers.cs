/*
 * A resource bundle whose keys are three fixed marker image names. Getting an object by one of
 * those keys opens a new stream on the resource of that name located beside the class, and any
 * other key gives null. KeyEnumeration walks the owner's stock array in order.
 */
using System;
using System.ComponentModel;
using java.lang;
using java.util;
using com.ms.vjsharp.cor;

namespace lornevia.application.imaging.utilities
{
	public partial class SeedMarkers : java.util.ResourceBundle
	{
		[JavaInterfaces("1;java/util/Enumeration;")]
		[JavaFlags(32)]// /* synthetic */
		[InnerAttribute]
		public class KeyEnumeration : java.util.Enumeration
		{
			/// <summary>
			/// Index of the next name to return; nextElement does no bounds check, so callers must
			/// check hasMoreElements first.
			/// </summary>
			private int posn;
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private SeedMarkers owner;
			public virtual bool hasMoreElements()
			{
				return this.posn < owner.stock.Length?true:false;
			}
			public virtual object nextElement()
			{
				return owner.stock[this.posn++];
			}
			public KeyEnumeration(SeedMarkers owner) 
			{
				this.owner = owner;
				if (owner == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
				this.posn = 0;
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public new virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		/// <summary>
		/// The bundle's keys, which are also the resource file names; fixed in the constructor.
		/// </summary>
		private readonly System.String[] stock;
		public SeedMarkers() 
		{
			System.String[] names = new System.String[3];
			names[0] = "seedMarker.png";
			names[1] = "seedMarkerIn.png";
			names[2] = "seedMarkerOut.png";
			stock = names;
		}
		[JavaFlags(4)]// protected
		public override System.Object handleGetObject(System.String key)
		{
			System.Object seedMarker = null;
			int n;
			for (n = 0; n < stock.Length; n++)
				if (stock[n].Equals(key))
				{
					seedMarker = toStream(stock[n]);
					break;
				}
			return seedMarker;
		}
		/// <summary>
		/// A new stream on the resource of that name beside this class (null when there is none).
		/// </summary>
		private java.io.InputStream toStream(System.String name)
		{
			return lornevia.util.Platform.getResourceStream(com.ms.vjsharp.lang.ObjectImpl.getClass(this), name);
		}
		/// <summary>
		/// Each call returns a new enumeration starting at position 0 over stock.
		/// </summary>
		public override Enumeration getKeys()
		{
			java.util.Enumeration enumResult = new SeedMarkers.KeyEnumeration(this);
			return enumResult;
		}
		public static void init()
		{
		}
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public override System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		[JavaFlags(4227073)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
