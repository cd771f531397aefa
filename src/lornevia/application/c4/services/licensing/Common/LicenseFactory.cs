using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using lornevia.application.c4.services;
using lornevia.application.c4.services.licensing.Data;
using System.Xml;

namespace lornevia.application.c4.services.licensing.Common
{
    /**
     * This class maintains a list of known licensee generation utilities
     * which it offers.
     */
    public sealed partial class LicenseFactory : Object
    {
/** 
  * Identifies the license type as an ExpressLM
  * standard.
  */
        public const string ELM = "ELM";

        /**
         * Identifies the license type as an SLM standard.
         */
        public const string SLM = "SLM";

        /**
         * Identifies the license type as a SLM standard.
         */
        public const string T54LIC = "54.LIC";

        /**
         * Contains known license generators bound to license type.
         */
        private SortedDictionary<String, LicenseGenerators.LicenseGenerator> generators;


        /**
         * Provides a static definition of the token used to split names/versions
         * input from the command line.
         */
        private static readonly char[] NAMES_SPLIT_DELIMITERS = { ';' };

        /**
         * Provides a static singleton instance for use with the
         * lornevia server.
         */
        static LicenseFactory singleton = null;

        /**
         * Allows for the dynamic addition of license generators to the
         * internal hash.
         * @param key	Reference key to access license generator.
         * @param generator	Portable license generator.
         * @return	True on success; false otherwise.
         */
        public bool add(String key, LicenseGenerators.LicenseGenerator generator)
        {
            // An existing key is never replaced. The first registration wins, and a later add
            // returns false.
            bool retval = false;

            if (!generators.ContainsKey(key))
            {
                generators.Add(key, generator);
                retval = true;
            }

            return retval;
        }

        /**
         * Allows for the removal of a license generator from the
         * internal hash.
         * @param key	Reference key for lookup.
         * @return	True on success; false otherwise.
         */
        public bool remove(String key)
        {
            bool retval = false;

            if (generators.ContainsKey(key))
            {
                generators.Remove(key);
                retval = true;
            }

            return retval;
        }

        // ------
        private LicenseFactory()
        {
            generators = new SortedDictionary<String, LicenseGenerators.LicenseGenerator>();

            addDefaultGenerators();
        }

        private void addDefaultGenerators()
        {
            add(ELM, new LicenseGenerators.ELMLicenseGenerator());
            add(SLM, new LicenseGenerators.SLMLicenseGenerator());
            // T54LIC shares the SLM generator instance. This line must run after SLM is added;
            // otherwise selectGenerator returns null and null is stored under T54LIC.
            add(T54LIC, selectGenerator(SLM));
            return;
        }

       
        public static LicenseFactory instance()
        {
            // Lazily created without locking, so concurrent first calls may each construct an
            // instance.
            if (singleton == null)
                singleton = new LicenseFactory();

           return singleton;
        }

        /**
         * Performs all the duties inherent in returning a portable license
         * suitable for use by the lornevia server. Parses XML input string.
         * 
         * @param xmlString	XML license structure.
         * @return			Portable license object.
         * @throws Exception
         */
        public LicenseGenerators.ILicense createLicense(String xmlString)
        {
            LicenseGenerators.ILicense retval = null;
            LicenseGenerators.LicenseGenerator generator = null;

            String type = selectType(xmlString);

            // When no type is found in the XML, the ELM generator is used.
            if (!String.IsNullOrEmpty(type))
                generator = selectGenerator(type);
            else
                generator = selectGenerator(ELM);

            if (generator != null)
                retval = generator.generate(xmlString);

            return retval;
        }

        /**
         * Performs all the duties inherent in returning a portable license.
         * 
         * Accepts command line arguments.
         * 
         * @param args
         * @return
         * @throws Exception
         */
        public LicenseGenerators.ILicense createLicense(String[] args)
        {
            LicenseGenerators.ILicense retval = null;
            LicenseGenerators.LicenseGenerator generator = null;

            if (args.Length > 0)
                generator = selectGenerator(args[0]);

            if (generator != null)
                retval = generator.generate("License.Null");

            return retval;
        }


        public LicenseGenerators.ILicense createLicense(Feature feature,
            String[] args,
            String[] userData)
        {
            LicenseGenerators.ILicense retval = null;
            LicenseGenerators.LicenseGenerator generator = null;

            if (userData.Length > 0)
                generator = selectGenerator(userData[0]);

            if (generator != null)
            {
                // Slot layout: 0 type, 1 ID, 2 connect ID, 3 "name version", 4 user, 5 host, 6
                // start, 7 end, 9 included features, 10 feature key, 11 encoded key.
                // convert(DbLicense) fills the same slots.
                String[] license_data = convert(feature);

                license_data[0] = userData[0];
                license_data[2] = args[0];          // Connect id (for this acquisition)
                // The ID is the type, a dot, then args[1]; for example, "SLM.42".
                // convert(DbLicense) recovers the type as the text before the first dot.
                license_data[1] = string.Format("{0}.{1}", userData[0], args[1]);          // ID
                license_data[4] = args[2];          // User id (for this acquisition)
                license_data[5] = args[3];          // Host id (for this acquisition)
                DateTime now = DateTime.Now;
                // args[4] is parsed as a TimeSpan, for example "1.00:00:00" for one day; other
                // text throws FormatException. args needs at least 5 entries and userData at least
                // 5.
                TimeSpan time = TimeSpan.Parse(args[4]);
                DateTime expire = now.Add(time);                   // End timestamp
                license_data[6] = now.ToString();      // Start timestamp
                license_data[7] = expire.ToString();


                // userData is written in place, so the caller sees these changes.
                userData[2] = feature.ToString();
                userData[3] = feature.getEncodedKey();
                // A plain feature has no feature key, so this slot is empty.
                userData[4] = "";

                retval = generator.generate(license_data, userData);
            }

            return retval;
        }

        /**
         * Generates a license for an assembled Package of features
         * as opposed to a feature by itself.
         * 
         * @param pkg	Feature package.
         * @param args	Collected reference args
         * @param userData	Collected user data.
         * @return	Portable license.
         */
        public LicenseGenerators.ILicense createLicense(Package pkg, String[] args, String[] userData)
        {
            LicenseGenerators.ILicense retval = null;
            LicenseGenerators.LicenseGenerator generator = null;

            if (userData.Length > 0)
                generator = selectGenerator(userData[0]);

            if (generator != null)
            {
                String[] license_data = convert(pkg);

                license_data[0] = userData[0];
                license_data[2] = args[0];          // Connect id (for this acquisition)
                license_data[1] = string.Format("{0}.{1}", userData[0], args[1]);          // ID
                license_data[4] = args[2];          // User id (for this acquisition)
                license_data[5] = args[3];          // Host id (for this acquisition)
                DateTime now = DateTime.Now;
                TimeSpan time = TimeSpan.Parse(args[4]);
                DateTime expire = now.Add(time);                   // End timestamp
                license_data[6] = now.ToString();      // Start timestamp
                license_data[7] = expire.ToString();


                userData[2] = pkg.ToString();
                userData[3] = pkg.getEncodedKey();
                // A package supplies its collected feature key in the slot a plain feature leaves
                // empty.
                userData[4] = pkg.getFeatureKey();

                retval = generator.generate(license_data, userData);
            }

            return retval;
        }


        /**
         * Re-issues a license given an existing license contained in the database.
         * 
         * @param dbLicense	Existing license in database.
         * @param args	User arguments typically the license generator ID.
         * @return	A new license.
         */
        public LicenseGenerators.ILicense createLicense(DbLicense dbLicense, String[] args)
        {
            LicenseGenerators.ILicense retval = null;
            LicenseGenerators.LicenseGenerator generator = null;

            if (args.Length > 0)
                generator = selectGenerator(args[0]);
            if (generator != null)
            {
                String[] license_data = convert(dbLicense);

                retval = generator.generate(license_data);
            }

            return retval;
        }


        /**
         * Replaces ID with new ID. This is used for duplicate instances in the database.
         * 
         * @param license	Existing license.
         * @param newID	New ID.
         * @param connectID	New connect ID.
         * @return	A license with a new key that is based on the premise that it has been
         * modified by the licensing server.
         * @throws Exception	Thrown if generator type not found or key generation fails.
         */
        public LicenseGenerators.ILicense duplicateLicense(LicenseGenerators.ILicense license,
            String newID,
            String connectID)
        {
            LicenseGenerators.ILicense retval = null;
            LicenseGenerators.LicenseGenerator generator;

            if (license != null)
            {
                // The generator is chosen by the license's own type, so a duplicate is produced by
                // the same kind of generator as the original.
                generator = selectGenerator(license.getType());
                if (generator != null)
                    retval = generator.duplicateLicense(license, newID, connectID);
            }

            return retval;
        }


        /**
         * Parses user data from XML string.
         * 
         * @param xmlString	XML license (SLM or ELM).
         * @return	A bacially combed array of strings.
         * @throws Exception
         */
        public String[] parseXMLUserData(String xmlString)
        {
            String[] retval = null;
            LicenseGenerators.LicenseGenerator generator = null;

            String type = selectType(xmlString);

            if (!String.IsNullOrEmpty(type))
                generator = selectGenerator(type);
            else
                generator = selectGenerator(ELM);

            if (generator != null)
                retval = generator.parseUserData(xmlString);

            return retval;
        }


        ////////
        private LicenseGenerators.LicenseGenerator selectGenerator(String type)
        {
            // An unknown type yields null. The createLicense methods then return null rather than
            // throwing.
            if (generators.ContainsKey(type) == false)
                return null;
            else
                return generators[type];

        }

        static String extract_attribute(String name, XmlElement element)
        {
            XmlAttributeCollection attributes = element.Attributes;

            XmlAttribute attr = attributes[name];
            // A missing attribute throws instead of returning null.
            if (attr == null)
                throw new Exception("missing attribute");
            String key = attr.Value;
            return key;
        }


        private String[] convert(Feature feature)
        {
            String[] retval = new String[16];

            // Set null defaults
            for (int i = 0; i < retval.Length; i++)
                retval[i] = "";

            // Set elements
            retval[3] = feature.ToString();
            retval[11] = feature.getEncodedKey();

            return retval;
        }
        private String[] convert(Package pkg)
        {
            String[] retval = new String[16];

            // Set null defaults
            for (int i = 0; i < retval.Length; i++)
                retval[i] = "";

            // Set elements
            retval[3] = ((Feature)pkg).ToString();
            retval[11] = pkg.getEncodedKey();
            retval[9] = pkg.getIncludedFeaturesString();
            retval[10] = pkg.getFeatureKey();

            return retval;
        }
        private String[] convert(DbLicense dbLicense)
        {
            String[] retval = new String[16];

            // Set null defaults
            for (int i = 0; i < retval.Length; i++)
                retval[i] = "";

            // Set elements
            int index = dbLicense.id.IndexOf('.');
            // When the ID contains no dot, IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException.
            retval[0] = dbLicense.id.Substring(0, index);
            retval[1] = dbLicense.id;
            retval[2] = dbLicense.connectID;
            retval[3] = dbLicense.featureID;

            char[] split_delim = { '+' };
            // userhostID has the form "user+host". Empty parts are dropped, so "+host" puts the
            // host into slot 4.
            String[] inst_user_host = dbLicense.userhostID.Split(split_delim,
                StringSplitOptions.RemoveEmptyEntries);
            if (inst_user_host.Length > 0)
                retval[4] = inst_user_host[0];
            if (inst_user_host.Length > 1)
                retval[5] = inst_user_host[1];

            retval[6] = dbLicense.start_timestamp;
            retval[7] = dbLicense.end_timestamp;
            retval[9] = dbLicense.includedFeatures;
            retval[10] = dbLicense.key;

            return retval;
        }



        // ---------------------------------------------------------------------
        // From Java Object base
        // 
        public object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }

        public override string ToString()
        {
            return GetType().FullName + "@" + GetHashCode().ToString("x");
        }
    }
}
