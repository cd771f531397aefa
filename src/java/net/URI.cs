/*
 * Gives Java-style URI accessors on top of the .NET Uri, which parses the text given to the
 * constructor. Each getter reads the matching Uri property. Equality is decided from hash codes
 * alone.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace java.net
{
	using java.lang;
	using System = global::System;
	/// <summary> jdk 1.4 class not available in .net
	/// </summary>
	public class URI:System.Uri
	{
		public URI(System.String uri):base(uri)
		{
		}
		
		public virtual int hashCode(System.Object ob)
		{
			return this.GetHashCode();
		}
		
		/// <summary>
		/// Two URI objects count as equal when their GetHashCode values match; any object that is
		/// not a URI is unequal.
		/// </summary>
		public override bool Equals(System.Object ob)
		{
			bool equal;
			if (ob is URI)
			{
				int hash = this.GetHashCode();
				int otherHash = (ob is System.String)?StringImpl.hashCode((System.String) ob):ObjectImpl.hashCode(ob);
				equal = (hash == otherHash?true:false) != false;
			}
			else
			{
				equal = false;
			}
			return equal;
		}
		
		public virtual System.String getAuthority()
		{
			System.Uri thisObj = this;
			return thisObj.Authority;
		}
		
		public virtual System.String getFragment()
		{
			System.Uri thisObj = this;
			return thisObj.Fragment;
		}
		
		public virtual System.String getHost()
		{
			System.Uri thisUri = this;
			return thisUri.Host;
		}
		
		public virtual System.String getPath()
		{
			System.Uri thisUri = this;
			// AbsolutePath is the path alone, with no query or fragment.
			return thisUri.AbsolutePath;
		}
		
		public virtual int getPort()
		{
			System.Uri thisUri = this;
			return thisUri.Port;
		}
		
		public virtual System.String getQuery()
		{
			System.Uri thisUri = this;
			return thisUri.Query;
		}
		
		public virtual System.String getScheme()
		{
			System.Uri thisUri = this;
			return thisUri.Scheme;
		}
		
		public virtual System.String getSchemeSpecificPart()
		{
			System.Uri thisUri = this;
			return thisUri.Authority + thisUri.PathAndQuery;
		}
		
		public virtual System.String getUserInfo()
		{
			System.Uri thisUri = this;
			return thisUri.UserInfo;
		}
		
		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone()
		{
            // ObjectImpl.clone runs first, so an exception it throws stops the member-wise copy.
            ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
	}
}
