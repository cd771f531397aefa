/*
 * Represents one licensed feature: its lowercased name, its version, an expiry time, allocated and
 * used license counts, and an encoded key. Values come either straight from a constructor or from
 * decodeKey. decodeKey asks the LicenseElm singleton to resolve the key and then overwrites the
 * name, version, expiry and allocation. getLicense and releaseLicense change the used count under
 * lock(this), and hasAvailableLicense reads it under the same lock. ToString builds the "name
 * version" key that is used for XML output and for matching by name.
 */
using System;
using lornevia.util;

namespace lornevia.application.c4.services.licensing.Common
{
    public class Feature : Object
    {
        /**
    * Static definition of splitter tokens.
    * 
    */
        private static readonly String[] separators = { ";" };


        /**
         * Feature name
         */
        private String name;
        /**
         * Feature version
         */
        private String version;
        /**
         * Expiration date for this feature
         */
        private DateTime expiryDate;
        /**
         * Number of licenses granted for this feature on this host/user
         */
        private int nLicensesAllocated;
        /**
         * Number of licenses in use for this feature
         */
        private int nLicensesUsed;
        /**
         * Key format of this license
         */
        private String encodedKey;



        public Feature(String name_in,
            String version_in,
            DateTime expiry_date_in,
            int licenses_in)
        {
            // The name is lowercased so that hasFeature and make_key match it without regard to
            // case. The version is kept as given and is compared exactly. A null name throws here.
            name = name_in.ToLower();
            version = version_in;
            expiryDate = expiry_date_in;
            nLicensesAllocated = licenses_in;
            nLicensesUsed = 0;
            encodedKey = "";
            return;
        }

        public Feature(String name_in,
            String version_in,
            String encoded_key_in,
            DateTime expiry_date_in,
            int licenses_in)
        {
            name = name_in.ToLower();
            version = version_in;
            expiryDate = expiry_date_in;
            nLicensesAllocated = licenses_in;
            nLicensesUsed = 0;

            // parseKey only strips spaces and tabs. This constructor does not decode or validate
            // the key, so the name, version, expiry and count passed in are kept.
            encodedKey = parseKey(encoded_key_in);
        }

        public Feature(String name_in,
            String version_in,
            DateTime expiry_date_in,
            int licenses_in,
            int licenses_used)
        {
            name = name_in.ToLower();
            version = version_in;
            expiryDate = expiry_date_in;
            nLicensesAllocated = licenses_in;
            nLicensesUsed = licenses_used;
            encodedKey = "";
        }

        public Feature(String name_in,
            String version_in,
            String encoded_key_in,
            DateTime expiry_date_in,
            int licenses_in,
            int licenses_used)
        {
            name = name_in.ToLower();
            version = version_in;
            expiryDate = expiry_date_in;
            nLicensesAllocated = licenses_in;
            nLicensesUsed = licenses_used;

            encodedKey = parseKey(encoded_key_in);
        }


        /**
         * @param name_in
         * @param version_in
         * @param encoded_key
         * @param licenses_used
         * @throws Exception
         */
        public Feature(String name_in,
            String version_in,
            String encoded_key,
            String licenses_used)
        {
            name = name_in.ToLower();
            version = version_in;
            // int.Parse throws FormatException for non-numeric text. The name and version set
            // above are then replaced by whatever decodeKey gets from the license manager, and an
            // exception there makes the constructor fail.
            nLicensesUsed = int.Parse(licenses_used);

            decodeKey(encoded_key);

            return;
        }


        public String getName()
        {
            return name;
        }

        public String getVersion()
        {
            return version;
        }

        /// <summary>
        /// Yields the lookup key, for example "solver 2.1". With an empty version it yields just
        /// "solver".
        /// </summary>
        public override String ToString()
        {
            return make_key(name, version);
        }

        public String getEncodedKey()
        {
            return encodedKey;
        }

        /// <summary>
        /// The reference test skips decoding only when the very same string object as the stored
        /// key is passed. An equal string that is a different object is decoded again.
        /// </summary>
        public virtual void setEncodedKey(String encodedKey_in)
        {
            // can't dupe the lic id
            if (!Object.ReferenceEquals(encodedKey, encodedKey_in))
                decodeKey(encodedKey_in);
        }


        public virtual bool hasFeature(String name_in, String version_in)
        {
            // name_in is lowercased before the comparison and version_in is not, so "Solver"/"2.1"
            // matches but "solver"/"2.1A" does not match "2.1a".
            return (name.Equals(name_in.ToLower()) && version.Equals(version_in));
        }

        public DateTime getExpiryDate()
        {
            return expiryDate;
        }

        public virtual int getLicensesAllocated()
        {
            lock (this)
            {
                return nLicensesAllocated;
            }
        }

        public virtual int getLicensesUsed()
        {
            lock (this)
            {
                return nLicensesUsed;
            }
        }

        public virtual bool hasAvailableLicense()
        {
            lock (this)
            {
                // With 3 used of 5 this is true. With 5 of 5 it is false.
                return (nLicensesUsed < nLicensesAllocated);
            }
        }

        public virtual bool hasExpired()
        {
            // A feature counts as expired only strictly after expiryDate, measured in local time.
            return (DateTime.Compare(DateTime.Now, expiryDate) > 0);
        }

        /// <summary>
        /// The check and the increment share one lock, so two callers cannot both take the last
        /// free license. When the pool is full the method returns false and nothing changes.
        /// </summary>
        public virtual bool getLicense()
        {
            lock (this)
            {
                if (nLicensesUsed < nLicensesAllocated)
                {
                    nLicensesUsed++;
                    return true;
                }
            }
            return false;
        }


        public virtual int releaseLicense()
        {
            lock (this)
            {
                if (nLicensesUsed > 0)
                    nLicensesUsed--;
            }

            // Returns the count after the decrement. The count never drops below zero.
            return nLicensesUsed;
        }


        public virtual int releaseLicense(int nToRelease)
        {
            lock (this)
            {
                // A zero or negative nToRelease is ignored. With 3 used, releasing 5 gives -2,
                // which is clamped to 0.
                if (nLicensesUsed > 0 && nToRelease > 0)
                {
                    nLicensesUsed -= nToRelease;
                    if (nLicensesUsed < 0)
                        nLicensesUsed = 0;
                }
            }

            return nLicensesUsed;
        }


        /**
         * Creates an XML representation of this feature.
         * 
         * @return	XML as a string object.
         */
        public virtual String ToXMLString()
        {
            String xmlString = "<feature>";

            // The <name> element holds the full ToString key, name plus version, not the name
            // alone. The expiry is written with DateTime.ToString in the current culture format.
            xmlString += string.Format("<name>{0}</name>", ToString());
            xmlString += string.Format("<expires>{0}</expires>", getExpiryDate().ToString());
            xmlString += string.Format("<licenses>{0}</licenses>",
                Convert.ToString(getLicensesAllocated()));
            xmlString += string.Format("<inuse>{0}</inuse>",
                Convert.ToString(getLicensesUsed()));
            xmlString += "</feature>";

            return xmlString;
        }


        // ---------------------------------------------------------------------
        // For backward compatibility
        // 

        public virtual bool Equals(Feature op2)
        {
            // Only name and version are compared, so counts, expiry and key are ignored. This
            // overload does not override Equals(object).
            return (name == op2.name && version == op2.version);
        }

        public static int Compare(Feature op1, Feature op2)
        {
            // Orders by name first and then by version, using culture-sensitive String.Compare.
            // For example, "cad"/"1.0" sorts before "cad"/"2.0".
            int result = String.Compare(op1.getName(), op2.getName());

            if (result == 0)
                result = String.Compare(op1.getVersion(), op2.getVersion());

            return result;
        }

        public static string make_key(String name_in, String version_in)
        {
            String key = name_in.ToLower();
            // A null or empty version is left out, so no trailing space is added.
            if (!String.IsNullOrEmpty(version_in))
                key += " " + version_in;

            return key;
        }


        /**
         * Tears a delimited set of features into its constituents.
         * 
         * @param name_version_str	delimited features
         * @return	Set of features.
         */
        public static String[] Split(String name_version_str)
        {
            // Empty entries are dropped: "a 1;;b 2;" gives ["a 1", "b 2"].
            string[] strings = name_version_str.Split(separators,
                StringSplitOptions.RemoveEmptyEntries);
            return strings;
        }


        /**
         * Removes delimiters and/or whitespace to reduce the key to a single encoded string.
         * 
         * @param key_in	Possibly defective license key.
         * @return	A single string representing a license key.
         */
        public static String parseKey(String key_in)
        {
            // Example: "  AB CD\tEF " is trimmed, split into AB, CD and EF, and joined back as
            // "ABCDEF". Adjacent delimiters produce empty pieces that add nothing.
            char[] delims = {' ', '\t'};
            String key = key_in.Trim();
            String[] keystrs = key.Split(delims);

            String new_key = "";

            for (int i = 0; i < keystrs.Length; i++)
                new_key += keystrs[i];

            return new_key;
        }


        /**
         * Decodes a feature key through the license manager and takes over its
         * name, version, expiration date and number of allocated licenses.
         * 
         * @param encodedKey	Encoded feature key
         */
        private void decodeKey(String encodedKey)
        {
            this.encodedKey = parseKey(encodedKey);

            // lic_id starts at -1 so the finally block has a value to pass even if the lookup
            // throws.
            int lic_id = -1;

            try
            {
                String feat_name;
                String feat_vers;
                double nDaysLeft;

                lic_id = LicenseElm.instance().getLicenseFromKey(encodedKey);
                // The license manager reports an unknown key as -1.
                if (lic_id == -1)
                    throw new Exception("Feature.decodeKey: invalid key");

                if (!LicenseElm.instance().getLicenseValid(lic_id))
                    throw new Exception("Feature.decodeKey: invalid license");

                feat_name = LicenseElm.instance().getLicenseFeature(lic_id);
                feat_vers = LicenseElm.instance().getLicenseVersion(lic_id);
                nDaysLeft = LicenseElm.instance().getLicenseDaysRemaining(lic_id);

                // Compute date of expiration
                DateTime expire_date = DateTime.Now.AddDays(nDaysLeft);

                // Allocated license tokens
                int nLics = LicenseElm.instance().getLicensesAllocated(lic_id);

                // These fields are assigned only after every lookup has succeeded, so a failure
                // leaves the name, version, expiry and allocation unchanged. encodedKey has
                // already been replaced above.
                name = feat_name;
                version = feat_vers;
                expiryDate = expire_date;
                nLicensesAllocated = nLics;

            }
            catch (Exception)
            {
                throw;
            }

            finally
            {
                // The handle is released on both success and failure, including when the key
                // lookup returned -1.
                LicenseElm.instance().releaseLicenseHandle(lic_id);
            }
        }

        // ---------------------------------------------------------------------
        // From Java Object base
        // 
        public virtual object MemberwiseClone()
        {
            // Shallow copy: the counts are value fields, so a clone's used count changes
            // independently of the original.
            return base.MemberwiseClone();
        }
    }
}
