/*
 * Defines the abstract base for license objects. It holds feature, license, connection, user and
 * host identifiers, a license key, and a start/expiry window with a timeout. Subclasses supply key
 * decoding, extra feature matching and extra XML through abstract hooks. setLicenseKey calls
 * decodeKey, isLicensed falls back to derived_isLicensed, and ToXMLString appends
 * derived_ToXMLString. Validity comes from a chain: isLicensed needs isValid, and isValid needs
 * hasExpired to be false. A negative timeout turns off expiry and reset.
 */
using System;
using System.ComponentModel;

using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;

using lornevia;
using lornevia.data;
using lornevia.core;
using lornevia.application;
using lornevia.application.services;
using lornevia.application.plugin;
using lornevia.application.installer;

namespace lornevia.application.plugin
{
	// Base License Class
	/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense"]/*'/>
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/plugin/License;")]
	public abstract class CLicense : License
	{
		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.CLicense"]/*'/>
		public CLicense()
			: base()
		{
			// Every identifier starts empty, so isValid on a fresh instance returns false until
			// the feature, connection and license IDs are set.
			topLevelID = "";
			license_identifier = "";
			connect_identifier = "";
			user_identifier = "";
			host_identifier = "";
			timeout = DEFAULT_TIMEOUT;
			start_timestamp = new java.util.Date();
			expiry_timestamp = new java.util.Date();
			// Sets the expiry hour one past the start's hour. For example, a start at 10:15 gives
			// an expiry near 11:15; minutes and seconds come from the expiry Date's own creation
			// time.
			expiry_timestamp.setHours(start_timestamp.getHours() + 1);
			license_key = "";
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.CLicense1"]/*'/>
		public CLicense(String connectID, String[] userhostID, String licenseID, String featureID, String startTimeStr, String endTimeStr, String key)
			: base()
		{
			connect_identifier = connectID;
			// userhostID needs at least two elements: index 0 is the user and index 1 is the host.
			user_identifier = userhostID[0];
			host_identifier = userhostID[1];
			license_identifier = licenseID;
			topLevelID = featureID;

			// A non-empty string goes to the java.util.Date string constructor, so it must be in a
			// format that Date can parse.
			if (!StringImpl.equals(startTimeStr, ""))
			{
				start_timestamp = new
				java.util.Date(startTimeStr);
			}
			else
			{
				start_timestamp = new
				java.util.Date();
			}

			if (!StringImpl.equals(endTimeStr, ""))
			{
				expiry_timestamp = new
				java.util.Date(endTimeStr);
			}
			else
			{
				// With no end string, the expiry falls back to one hour past the start's hour, as
				// in the default constructor.
				expiry_timestamp = new
				java.util.Date();

				expiry_timestamp.setHours(start_timestamp.getHours() + 1);
			}
			// If both strings are empty, timeout is -1, so hasExpired always returns false and
			// reset does nothing. If only one is given, the other takes its fallback and timeout
			// is the difference of the two getTime values.
			if (StringImpl.equals(startTimeStr, "") && StringImpl.equals(endTimeStr, ""))
			{
				timeout = -1;
			}
			else
			{
				timeout = expiry_timestamp.getTime() - start_timestamp.getTime();
			}

			license_key = key;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.getFeatureID"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public System.String getFeatureID()
		{
			return topLevelID;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.setFeatureID"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public void setFeatureID(System.String id)
		{
			topLevelID = id;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.getLicenseID"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public System.String getLicenseID()
		{
			return license_identifier;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.setLicenseID"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public void setLicenseID(System.String id)
		{
			license_identifier = id;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.getConnectionID"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public System.String getConnectionID()
		{
			return connect_identifier;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.setConnectionID"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public void setConnectionID(System.String id)
		{
			connect_identifier = id;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.getUserID"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public System.String getUserID()
		{
			return user_identifier;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.setUserID"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public void setUserID(System.String id)
		{
			user_identifier = id;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.getHostID"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public System.String getHostID()
		{
			return host_identifier;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.setHostID"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public void setHostID(System.String id)
		{
			host_identifier = id;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.getLicenseKey"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public System.String getLicenseKey()
		{
			return license_key;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.setLicenseKey"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public bool setLicenseKey(System.String key)
		{
			// Returns true for a null or empty key; only a non-empty key is checked by the
			// subclass decoder.
			bool retval = true;

			if (key != null)
			{
				// The key is stored before decoding, so it stays set even when decodeKey returns
				// false.
				license_key = key;
				
				if (!StringImpl.equals(key, ""))
				{
					retval = decodeKey(key);
				}
			}
			else
			{
				// A null key is normalised to "", which also keeps ToXMLString from writing a key
				// element.
				license_key = "";
			}
			
			return retval;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.getTimeoutSeconds"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public double getTimeoutSeconds()
		{
			return timeout;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.setTimeoutSeconds"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public void setTimeoutSeconds(double timeout_in)
		{
			timeout = timeout_in;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.getStartTimestamp"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public java.util.Date getStartTimestamp()
		{
			return start_timestamp;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.setStartTimestamp"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public void setStartTimestamp(java.util.Date time)
		{
			start_timestamp = time;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.getExpiryTimestamp"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public java.util.Date getExpiryTimestamp()
		{
			return expiry_timestamp;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.setExpiryTimestamp"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public void setExpiryTimestamp(java.util.Date time)
		{
			expiry_timestamp = time;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.hasExpired"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public bool hasExpired()
		{
			// A negative timeout marks a license with no time limit, so it never reports expiry.
			if (timeout < 0)
				return false;

			java.util.Date now_time = new java.util.Date();

			// Expiry only begins once now is strictly after the expiry timestamp; at the exact
			// instant the license is still live.
			return (now_time.after(expiry_timestamp));
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.reset"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public void reset()
		{
			if (timeout < 0)
				return;

			// Restarts the window from now. The expiry is the start plus timeout × 1000 in getTime
			// units; for example, timeout 3600 puts the expiry 3,600,000 later, one hour.
			start_timestamp = new java.util.Date();
			
            expiry_timestamp = new
									java.util.Date();
			
            expiry_timestamp.setTime(start_timestamp.getTime() +
									 Utilities.doubleToLong(timeout * 1000));
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.isValid"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public bool isValid()
		{
			// The checks run in order, and any failure gives false. The substring test for
			// "Invalid" is case-sensitive and matches the suffix that invalidate adds.
			if (hasExpired())
				return false;

			if (topLevelID == null || StringImpl.equals(topLevelID, ""))
				return false;

			if (connect_identifier == null ||
				StringImpl.equals(connect_identifier, ""))
				return false;

			if (license_identifier == null ||
				StringImpl.equals(license_identifier, "") ||
				StringImpl.indexOf(license_identifier, "Invalid") >= 0)
				return false;

			return true;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.isLicensed"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		public bool isLicensed(System.String key)
		{
			if (!isValid())
				return false;
			
			bool retval = false;

			// Only the lowered copy is used for the feature comparison; the original key goes to
			// derived_isLicensed.
			System.String tmp_key = StringImpl.toLowerCase(key);
			
			// The comparison ignores case. For example, a feature ID "Suite" with key "SUITE"
			// gives "suite", compareToIgnoreCase returns 0, and the result is true without
			// consulting the subclass.
			if (StringImpl.compareToIgnoreCase(topLevelID, tmp_key) == 0)
			{
				retval = true;
			}
			else
			{
				retval = derived_isLicensed(key);
			}

			return retval;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.isLicensed1"]/*'/>
		public virtual bool isLicensed(String name_in, String version_in)
		{
			// Joins the name and version with one space; for example, "Editor" and "2.0" become
			// the key "Editor 2.0".
			System.String key = name_in + " " + version_in;
			bool retval = isLicensed(key);

			return retval;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.invalidate"]/*'/>
		public virtual void invalidate()
		{
			// Clearing the feature and connection IDs and marking the license ID means three
			// separate isValid checks now fail. Expiry data and the key are kept.
			topLevelID = "";
			connect_identifier = "";
			license_identifier = getType() + ".Invalid";
			return;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.ToXMLString"]/*'/>
		public virtual System.String ToXMLString()
		{
			// Builds the XML by concatenation in a fixed order: connection, user, host, feature,
			// start, expiry and timeout, then an optional key, then the subclass fragment, then
			// the closing license tag.
			System.String xmlString = "<license id = \"";
			xmlString += license_identifier;
			xmlString += "\">";
			xmlString += "<connection id = \"";
			xmlString += connect_identifier + "\"/>";
			xmlString += "<user id = \"";
			xmlString += user_identifier;
			xmlString += "\"/>";
			xmlString += "<host id = \"";
			xmlString += host_identifier;
			xmlString += "\"/>";
			xmlString += "<feature id = \"";
			xmlString += topLevelID;
			xmlString += "\"/>";
			xmlString += "<start value = \"";
			// Both timestamps are written with toGMTString, so they appear in GMT, not local time.
			xmlString += start_timestamp.toGMTString();
			xmlString += "\"/>";
			xmlString += "<expiry value = \"";
			xmlString += expiry_timestamp.toGMTString();
			xmlString += "\"/>";
			xmlString += "<timeout value = \"";
			xmlString += new java.lang.Double(timeout).ToString();
			xmlString += "\"/>";
     		
			// The key element is written only when a key is stored; a null or empty key leaves it
			// out.
			if (!StringImpl.equals(license_key, ""))
			{
				xmlString += "<key> + <![CDATA[";
				xmlString += license_key;
				xmlString += "]]> + </key>";
			}

			// The subclass fragment goes after the key and before the closing tag, so it ends up
			// inside the license element.
			xmlString = xmlString + derived_ToXMLString();
     
			xmlString = xmlString + "</license>";

			return xmlString;
		}

		[com.ms.vjsharp.cor.JavaFlags(0x408005)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			object z = null;

			z = base.MemberwiseClone();
			
			return z;
		}

		[com.ms.vjsharp.cor.JavaFlags(0x408001)]
		public override System.String ToString()
		{
			System.String z = null;

			z = ObjectImpl.jloToString(this);
			
			return z;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.LICENSE_NULL"]/*'/>
		public const System.String LICENSE_NULL = "License.Null";
		private System.String topLevelID;
		private System.String license_identifier;
		private System.String connect_identifier;
		private System.String user_identifier;
		private System.String host_identifier;
		private double timeout;
		/// <summary>
		/// Used only by the parameterless constructor. It is kept in seconds, so it matches the
		/// seconds multiplier that reset applies.
		/// </summary>
		private static double DEFAULT_TIMEOUT = 3600;
		private System.String license_key;
		private java.util.Date start_timestamp;
		private java.util.Date expiry_timestamp;

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.setIncludedFeatures"]/*'/>
		public abstract void setIncludedFeatures(System.String features);

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.derived_decodeKey"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x404)]
		public abstract bool derived_isLicensed(System.String key);

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.derived_ToXMLString"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x404)]
		public abstract System.String derived_ToXMLString();

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.decodeKey"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x404)]
		public abstract bool decodeKey(System.String key);

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.getIncludedFeatures"]/*'/>
		public abstract System.String getIncludedFeatures();

		/// <include file='xmldoc.uex' path='docs/doc[@for="CLicense.getType"]/*'/>
		public abstract System.String getType();
	}
}
