/*
 * Holds one package record: an id, a key, a licences-used count kept as text, a second key for its
 * features, and a list of included features. Equality compares only the id.
 */
namespace lornevia.application.c4.services.licensing.Data

{
	using System;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;
	
	public sealed class DbPackage
	{
		public System.String id = null;
		public System.String key = null;
		public System.String licensesUsed = null;
		public System.String featureKey = null;
		public System.String includedFeatures = null;
		
		/// <summary>
		/// Empty-string defaults keep Equals from reaching a null id on default-built records.
		/// </summary>
		public DbPackage()
		{
			//Empty constructor
			this.id = "";
			this.key = "";
			this.licensesUsed = "";
			this.featureKey = "";
			this.includedFeatures = "";
		}
		
		/// <summary>
		/// The last two parameters are features_in and then feature_key_in, the reverse of the
		/// field order; both are strings, so a swap compiles unnoticed.
		/// </summary>
		public DbPackage(System.String id_in, System.String key_in, System.String nLicenses_in, System.String features_in, System.String feature_key_in)
		{
			this.id = id_in;
			this.key = key_in;
			this.licensesUsed = nLicenses_in;
			this.featureKey = feature_key_in;
			this.includedFeatures = features_in;
		}
		
		/// <summary>
		/// This is an overload, not an Object.Equals override, and it throws NullReferenceException
		/// on a null argument or a null id.
		/// </summary>
		public bool Equals(DbPackage dbPackage)
		{
			return id.Equals(dbPackage.id);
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
