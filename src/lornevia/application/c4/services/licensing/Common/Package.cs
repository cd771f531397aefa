using System;
using System.Collections.Generic;
using lornevia.application.c4.services.licensing.Common;

namespace lornevia.application.c4.services.licensing.Common
{
    /// <summary>
    /// A Feature whose seats also cover a list of included feature keys in "name version" form.
    /// </summary>
    public sealed class Package : Feature
    {
        /**
         * Internal ordered list of features by ref. It is up to the user to
         * maintain a referencing list of actual features in a separate hashtabe.
         */
        private List<string> featureList;

        /**
         * Static definition of splitter tokens.
         * 
         */
        private static readonly string[] FEATURE_LIST_TOKENS = { ";" };

        /**
         * Encoded key of the features collected by this package.
         */
        private String feature_key;


        public Package(String name_in,
            String version_in,
            DateTime date_in,
            int licenses_in) :
            base(name_in, version_in, date_in, licenses_in)
        {
            featureList = new List<string>();
            feature_key = "";

            return;
        }

        public Package(String name_in,
            String version_in,
            String encoded_key_in,
            DateTime date_in,
            int licenses_in) :
            base(name_in, version_in, encoded_key_in, date_in, licenses_in)
        {
            featureList = new List<string>();
            feature_key = "";

            return;
        }

        public Package(String name_in,
            String version_in,
            DateTime date_in,
            int licenses_in,
            int licenses_used,
            String includedFeatures_in) :
            base(name_in, version_in, date_in, licenses_in, licenses_used)
        {
            featureList = new List<string>();
            // The list keeps the order of the string and also keeps duplicates, unlike
            // includeFeature.
            buildFeatureList(includedFeatures_in);
            feature_key = "";

            return;
        }

        public Package(String name_in,
            String version_in,
            String encoded_key_in,
            DateTime date_in,
            int licenses_in,
            int licenses_used,
            String includedFeatures_in) :
            base(name_in, version_in, encoded_key_in, date_in, licenses_in, licenses_used)
        {
            featureList = new List<string>();
            buildFeatureList(includedFeatures_in);
            feature_key = "";

            return;
        }


        public Package(String name_in,
            String version_in,
            String encoded_key_in,
            DateTime date_in,
            int licenses_in,
            int licenses_used,
            String includedFeatures_in,
            String featureKey_in) :
            base(name_in, version_in, encoded_key_in, date_in, licenses_in, licenses_used)
        {
            featureList = new List<string>();
            buildFeatureList(includedFeatures_in);
            // Only this constructor sets the collected feature key; all the others leave it empty.
            feature_key = featureKey_in;

            return;
        }


        /**
         * @param name_in
         * @param version_in
         * @param encodedKey
         * @param licenses_used
         * @throws Exception
         */
        public Package(String name_in,
            String version_in,
            String encodedKey,
            String licenses_used,
            String includedFeatures_in) :
            base(name_in, version_in, encodedKey, licenses_used)
        {
            featureList = new List<string>();
            buildFeatureList(includedFeatures_in);
            feature_key = "";

            return;
        }

        public bool includeFeature(String key)
        {
            bool retval = false;

            // Duplicate keys are refused, and the method returns false if the key is already
            // present.
            if (!featureList.Contains(key))
            {
                featureList.Add(key);
                retval = true;
            }

            return retval;
        }

        public bool includeFeature(Feature feature)
        {
            // Keys added this way have a lower-cased name, which is the form hasFeature looks up.
            String key = feature.ToString();      // Convert to string in the form "name version"
            bool retval = includeFeature(key);
            return retval;
        }


        public void removeFeature(String feature_id)
        {
            // List.Remove deletes only the first occurrence of the key.
            if (featureList.Contains(feature_id))
                featureList.Remove(feature_id);
        }

        public void removeFeature(Feature feature)
        {
            String feature_id = feature.ToString();
            removeFeature(feature_id);
        }


        /**
         * This method provides support for invalid requested versions.  If the version
         * requested by the client is valid with respect to the host, then call the base
         * Feature method.  If not, continue by 'making' a key from the invalid name/version
         * pair.  After the key is constructed, see if it is a subsumable member of this package.
         * 
         * The benefit of this call is to discover features that are requested by their individual
         * name/version pairs but are subsumed by a package.
         */
        public override bool hasFeature(String name_in, String version_in)
        {
            bool retval;

            if (base.hasFeature(name_in, version_in))
                retval = true;

            else
            {
                // The lookup key has a lower-cased name and is compared exactly, so list entries
                // only match when stored in that form.
                String key = Feature.make_key(name_in, version_in);
                retval = featureList.Contains(key);
            }

            return retval;
        }


        // Accessors --

        public List<string> getFeatureList()
        {
            // This returns the live list, so changes made by the caller change the package.
            return featureList;
        }

        public String getIncludedFeaturesString()
        {
            String retval = "";

            foreach (String str in featureList)
            {
                // Each key gets a trailing ";"; for example, "a 1;b 2;". buildFeatureList drops
                // the empty last part, so the string round-trips.
                retval += str + ";";
            }

            return retval;
        }

        public String getFeatureKey()
        {
            return feature_key;
        }

        public void setFeatureKey(String key)
        {
            feature_key = key;
        }


        /////
        private void buildFeatureList(String featureSetString)
        {
            if (!String.IsNullOrEmpty(featureSetString))
            {
                String[] features = featureSetString.Split(FEATURE_LIST_TOKENS,
                    StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < features.Length; i++)
                    featureList.Add(features[i]);
            }
        }
    }
}
