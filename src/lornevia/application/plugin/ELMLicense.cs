using lornevia.util;
using java.io;
using java.lang;
using java.util;

namespace lornevia.application.plugin
{
    /// <summary>
    /// A license whose included features are checked against a license key.
    /// </summary>
    public sealed class ELMLicense : CLicense
    {
        /// <summary>
        /// The raw string as last set. includedFeaturesList holds the parsed entries.
        /// </summary>
        private string includedFeatures;

        private java.util.LinkedList includedFeaturesList;

        /// <summary>
        /// The type of the license.
        /// </summary>
        public const string TYPE = "ELM";

        /// <summary>
        /// Creates a default license object.
        /// </summary>
        public ELMLicense()
        {
            // The "ELM.Invalid" license ID marks a license built without a key.
            setLicenseID(TYPE + ".Invalid");
        }

        /// <summary>
        /// Creates a license from its parts and decodes the key.
        /// </summary>
        public ELMLicense(string connectID, string[] userhostID, string licenseID, string featureID, string startTimeStr, string endTimeStr, string key, string features)
            : base(connectID, userhostID, licenseID, featureID, startTimeStr, endTimeStr, key)
        {
            // Features are parsed before the key is checked.
            buildFeatureList(features);

            decodeKey(key);
        }

        /// <summary>
        /// Returns the type of this licensing object.
        /// </summary>
        public sealed override string getType()
        {
            return TYPE;
        }

        /// <summary>
        /// Returns the included features for this license.
        /// </summary>
        public sealed override string getIncludedFeatures()
        {
            return includedFeatures;
        }

        /// <summary>
        /// Sets the included features for this license.
        /// </summary>
        public sealed override void setIncludedFeatures(string features)
        {
            buildFeatureList(features);
        }

        /// <summary>
        /// Returns whether the license is permitted for the given feature.
        /// </summary>
        public sealed override bool derived_isLicensed(string key)
        {
            // Exact, case-sensitive match. Entries are not trimmed, so "A; B" stores " B".
            return includedFeaturesList.contains(key);
        }

        /// <summary>
        /// Populates the feature list from a ';' separated string.
        /// </summary>
        private void buildFeatureList(string features)
        {
            this.includedFeatures = features;

            if (includedFeaturesList == null)
            {
                includedFeaturesList = new java.util.LinkedList();
            }

            // StringTokenizer skips empty tokens, so "A;;B" yields A and B, and "" yields nothing.
            java.util.StringTokenizer tokenizer = new java.util.StringTokenizer(includedFeatures, ";");

            while (tokenizer.hasMoreTokens())
            {
                string feature = tokenizer.nextToken(";");

                includedFeaturesList.addLast(feature);
            }
        }

        /// <summary>
        /// Converts the included features to an xml string.
        /// </summary>
        public override string derived_ToXMLString()
        {
            java.lang.StringBuffer outStr = new java.lang.StringBuffer();

            // An empty or unset list produces an empty string with no wrapper element.
            if ((includedFeaturesList != null) && (!includedFeaturesList.isEmpty()))
            {
                java.util.Iterator iter;

                outStr.append("<included_features>");

                iter = includedFeaturesList.iterator();
                while (iter.hasNext())
                {
                    // One element per stored entry, in parse order, with duplicates kept.
                    outStr.append("<feature id = \"" + ((string)iter.next()) + "\"/>");
                }

                outStr.append("</included_features>");
            }

            return outStr.ToString();
        }

        /// <summary>
        /// Verifies the encoded license key.
        /// </summary>
        /// <returns>true if the key yields a license handle; false, otherwise.</returns>
        public sealed override bool decodeKey(string key)
        {
            bool output = false;

            // A return value of -1 means the key yields no license.
            int licenseHandle = LicenseElm.instance().getLicenseFromKey(key);

            if (licenseHandle == -1)
            {
                output = false;
            }
            else
            {
                // The read values are discarded. The handle is released once the reads are done.
                LicenseElm.instance().getLicenseFeature(licenseHandle);
                LicenseElm.instance().getLicenseVersion(licenseHandle);
                LicenseElm.instance().getLicensesAllocated(licenseHandle);
                LicenseElm.instance().getLicenseDaysRemaining(licenseHandle);
                LicenseElm.instance().releaseLicenseHandle(licenseHandle);
                output = true;
            }

            return output;
        }
    }
}
