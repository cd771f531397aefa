/*
 * Holds one feature record as three public strings: an id, a key, and the count of licences used,
 * kept as text rather than a number. Two records are considered equal when only their ids match.
 */
namespace lornevia.application.c4.services.licensing.Data

{
	using System;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;
	
	public sealed class DbFeature
	{
		public System.String id = null;
		public System.String key = null;
		public System.String licensesUsed = null;
		
		/// <summary>
		/// Starting every field at an empty string means Equals on a default-built record never
		/// meets a null id.
		/// </summary>
		public DbFeature()
		{
			//Empty constructor
			this.id = "";
			this.key = "";
			this.licensesUsed = "";
		}
		
		public DbFeature(System.String id_in, System.String key_in, System.String nLicenses_in)
		{
			this.id = id_in;
			this.key = key_in;
			this.licensesUsed = nLicenses_in;
		}
		
		/// <summary>
		/// This is an overload taking a DbFeature, not an override of Object.Equals, so hashing
		/// collections and calls through object still use reference equality; a null argument or a
		/// null id throws NullReferenceException.
		/// </summary>
		public bool Equals(DbFeature dbFeature)
		{
			return id.Equals(dbFeature.id);
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public System.Object MemberwiseClone()
		{
			System.Object MemberwiseCloneRetValue = ObjectImpl.clone(this);
			MemberwiseCloneRetValue = base.MemberwiseClone();
			return MemberwiseCloneRetValue;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			System.String ToStringRetValue = ObjectImpl.jloToString(this);
			return ToStringRetValue;
		}
	}
}
