/*
 * Holds one licence record as eight public strings: an id, a connect id, a user host id, a feature
 * id, start and end timestamps kept as text, a key, and a list of included features. Equality
 * compares only the id, so two records with the same id but different timestamps or keys count as
 * equal.
 */
namespace lornevia.application.c4.services.licensing.Data

{
	using System;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;
	
	public sealed class DbLicense
	{
		public System.String id = null;
		public System.String connectID = null;
		public System.String userhostID = null;
		public System.String featureID = null;
		public System.String start_timestamp = null;
		public System.String end_timestamp = null;
		public System.String key = null;
		public System.String includedFeatures = null;
		
		/// <summary>
		/// Empty strings rather than null keep Equals from hitting a null id on default-built
		/// records.
		/// </summary>
		public DbLicense()
		{
			//Empty constructor
			this.id = "";
			this.connectID = "";
			this.userhostID = "";
			this.featureID = "";
			this.start_timestamp = "";
			this.end_timestamp = "";
			this.key = "";
			this.includedFeatures = "";
		}
		
		/// <summary>
		/// The argument order differs from the field order: features_in comes before key_in.
		/// Swapping them at a call site compiles silently, because both are strings.
		/// </summary>
		public DbLicense(System.String id_in, System.String connectID_in, System.String userhostID_in, System.String featureID_in, System.String start_in, System.String end_in, System.String features_in, System.String key_in)
		{
			this.id = id_in;
			this.connectID = connectID_in;
			this.userhostID = userhostID_in;
			this.featureID = featureID_in;
			this.start_timestamp = start_in;
			this.end_timestamp = end_in;
			this.key = key_in;
			this.includedFeatures = features_in;
		}
		
		/// <summary>
		/// This overloads rather than overrides Object.Equals, so it only applies when the static
		/// type is DbLicense; a null argument or null id throws NullReferenceException.
		/// </summary>
		public bool Equals(DbLicense dbLicense)
		{
			return id.Equals(dbLicense.id);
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
