/*
 * Defines the abstract contract that each license kind implements: accessors for its identity,
 * owner, host, validity times, timeout and key; feature checks; two reset forms; and two XML
 * renderings. A nested class holds integer positions, one per license field.
 */
using System;
namespace lornevia.application.c4.services.LicenseGenerators {
	public abstract class ILicense {
		public abstract string getType();
		public abstract string getFeatureID();
		public const string LICENSE_NULL = "License.Null";
		/// <summary>
		/// Written in TimeSpan's hours:minutes:seconds form, this reads as one hour.
		/// </summary>
		public const string DEFAULT_TIMEOUT = "01:00:00";
		public abstract string getID();
		public abstract string getConnectionID();
		public abstract string getUserID();
		public abstract string getHostID();
		public abstract bool hasExpired();
		public abstract bool isValid();
		public abstract System.DateTime getStartTimestamp();
		public abstract System.DateTime getExpiryTimestamp();
		public abstract double getTimeoutSeconds();
		public abstract string getLicenseKey();
		public abstract string getIncludedFeatures();
		/// <summary>
		/// The feature check comes in two forms: this one takes name and version as a single
		/// string, and the next takes them separately. Each subclass decides how they are matched.
		/// </summary>
		public abstract bool isLicensed(string name_version_in);
		public abstract bool isLicensed(string name_in, string version_in);
		public abstract void reset();
		public abstract void reset(System.TimeSpan ts);
		public abstract System.String ToXMLString();
		public abstract System.String ToXMLSummaryString();
		
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone() {
			com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
			object clone = base.MemberwiseClone();
			return clone;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override string ToString() {
			string text = com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
			return text;
		}
		
[com.ms.vjsharp.cor.JavaFlags(57)]
public sealed class Index {
public const int Type = 0x00000000;
public const int Id = 0x00000001;
public const int ConnectID = 0x00000002;
public const int FeatureID = 0x00000003;
public const int UserID = 0x00000004;
public const int HostID = 0x00000005;
public const int StartTimestamp = 0x00000006;
public const int ExpiryTimestamp = 0x00000007;
public const int Timeout = 0x00000008;
public const int IncludedFeatures = 0x00000009;
public const int Key = 0x0000000a;
public const int MasterKey = 0x0000000b;
			
			
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public object MemberwiseClone() {
				com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
				object clone = base.MemberwiseClone();
				return clone;
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString() {
				string text = com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
				return text;
			}
}}
}
