/*
 * Builds the set of licensed features and packages from a license_set XML document. loadXML reads
 * every feature_set child first, then every package_set child. Each entry's key text goes through
 * Feature.parseKey and the LicenseElm singleton, and only entries whose key resolves and checks
 * out are stored. Packages link to already-loaded features through their include elements, so
 * features must be loaded before packages. The getters then look entries up by name and version,
 * or hand back the whole sorted dictionaries.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using lornevia.util;

namespace lornevia.application.c4.services.licensing.Data
{
	public class FeatureSet
	{
		/// <summary>
		/// loadXML adds entries under each object's ToString, while the getters look them up with
		/// Feature.make_key(name, version). A lookup therefore only hits when those two strings
		/// agree.
		/// </summary>
		private System.Collections.Generic.SortedDictionary<string, lornevia.application.c4.services.licensing.Common.Feature> features = null;
		private System.Collections.Generic.SortedDictionary<string, lornevia.application.c4.services.licensing.Common.Package> packages = null;
		/// <summary>
		/// A single shared instance from LicenseElm.instance(); each create method takes a licence
		/// handle from it and releases that handle once it has finished querying it.
		/// </summary>
		private lornevia.util.LicenseElm license_key_manager = null;
		
		public FeatureSet()
		{
			features = new System.Collections.Generic.SortedDictionary<string, lornevia.application.c4.services.licensing.Common.Feature>();
			packages = new System.Collections.Generic.SortedDictionary<string, lornevia.application.c4.services.licensing.Common.Package>();
			license_key_manager = LicenseElm.instance();
		}
		
		public virtual lornevia.application.c4.services.licensing.Common.Feature getFeature(System.String name, System.String version)
		{
			string fkey = lornevia.application.c4.services.licensing.Common.Feature.make_key(name, version);

            lornevia.application.c4.services.licensing.Common.Feature feature = null;

			try
			{
                // The indexer throws KeyNotFoundException on a miss, which is turned into a null
                // return, so callers must check for null.
                feature = features[fkey];
                return feature;
			}
            catch (System.Collections.Generic.KeyNotFoundException _) { 
                return null;        
            }
		}
		
		public virtual lornevia.application.c4.services.licensing.Common.Package getPackage(System.String name, System.String version)
		{
			// Package lookups build their key with Feature.make_key too, matching the key format
			// used for features.
			System.String pkey = lornevia.application.c4.services.licensing.Common.Feature.make_key(name, version);
			
            lornevia.application.c4.services.licensing.Common.Package _package = null;
			
			try
			{
                _package = packages[pkey];
                return _package;
			}
            catch (System.Collections.Generic.KeyNotFoundException _)
            {
                return null;
            }
		}
		
		public virtual System.Collections.Generic.SortedDictionary<string, lornevia.application.c4.services.licensing.Common.Feature> getFeatures()
		{
			// Returns the live dictionary, not a copy, so a caller that adds or removes entries
			// changes this set.
			System.Collections.Generic.SortedDictionary<string, lornevia.application.c4.services.licensing.Common.Feature> featsClone = features;
			return featsClone;
		}
		
		public virtual System.Collections.Generic.SortedDictionary<string, lornevia.application.c4.services.licensing.Common.Package> getPackages()
		{
            System.Collections.Generic.SortedDictionary<string, lornevia.application.c4.services.licensing.Common.Package> packsClone = packages;
			return packsClone;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;System/Exception;")]
		public virtual void  loadXML(System.String xmlData)
		{
			FeatureSet _this = this;
			System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
			xmldoc.LoadXml(xmlData);
			
			// load the features
			System.Xml.XmlElement rootnode = xmldoc["license_set"];
			// If the document's root element is not license_set, rootnode is null and this line
			// throws NullReferenceException.
			System.Xml.XmlElement featureset = (System.Xml.XmlElement) rootnode["feature_set"];
			if (featureset != null && featureset.HasChildNodes)
			{
				System.Xml.XmlNodeList features = featureset.ChildNodes;
				// Every child node is passed to createFeature, whatever its element name.
				for (int i = 0; i < features.Count; i++)
				{
					System.Xml.XmlNode feaItem = features.Item(i);
					lornevia.application.c4.services.licensing.Common.Feature feature = _this.createFeature(feaItem);
					// A null result (unknown, invalid or expired key) is skipped. A second entry
					// with an existing key makes Add throw ArgumentException, which stops loading
					// but keeps the entries added so far.
					if (feature != null)
						this.features.Add(feature.ToString(), feature);
				}
			}
			
			// now load the packages
			System.Xml.XmlElement packageset = (System.Xml.XmlElement) rootnode["package_set"];
			// Packages load only after all features, because createPackage resolves each include
			// against this.features; loading packages first would leave them with no included
			// features.
			if (packageset != null && packageset.HasChildNodes)
			{
				System.Xml.XmlNodeList packages = packageset.ChildNodes;
				for (int i = 0; i < packages.Count; i++)
				{
					System.Xml.XmlNode pkgItem = packages.Item(i);
					lornevia.application.c4.services.licensing.Common.Package pkg = _this.createPackage(pkgItem);
					if (pkg != null)
                        this.packages.Add(pkg.ToString(), pkg);
				}
			}
		}


		/// <summary>
		/// Creates a feature from supplied node data </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;System/Exception;")]
        private lornevia.application.c4.services.licensing.Common.Feature createFeature(System.Xml.XmlNode node)
        {
            FeatureSet _this = this;
            lornevia.application.c4.services.licensing.Common.Feature feature = null;
            
            System.Xml.XmlAttributeCollection attrs = node.Attributes;
            string name = _this.extract("name", attrs);
            System.String version = _this.extract("version", attrs);
            System.String key = _this.extract_key("key", node);

            // Returns -1 when the key is not recognised; the feature then stays null and loadXML
            // drops it.
            int ailic = license_key_manager.getLicenseFromKey(key);
            if (ailic != -1)
            {
                string ailic_feature = license_key_manager.getLicenseFeature(ailic);
                string ailic_version = license_key_manager.getLicenseVersion(ailic);

                // obtain the remaining license validity time

                double ailic_days_remaining = license_key_manager.getLicenseDaysRemaining(ailic);
                // The expiry moment is now plus the remaining days, so 30.5 days remaining at
                // 12:00 gives 00:00 thirty-one days later.
                DateTime ailic_timestamp = DateTime.Now.AddDays(ailic_days_remaining);

                // obtain the allocated number of licenses

                int n_licenses = license_key_manager.getLicensesAllocated(ailic);

                // validate the license key

                _this.validate(name, ailic_feature);
                // The name and version attributes in the XML must equal the values held in the key
                // exactly; otherwise validate throws, and that exception leaves loadXML.
                _this.validate(version, ailic_version);

                // The feature is built from the key's own feature name and version, and only when
                // the key is both unexpired and valid.
                if (!license_key_manager.getLicenseExpired(ailic) && license_key_manager.getLicenseValid(ailic))
                    feature = new lornevia.application.c4.services.licensing.Common.Feature(ailic_feature, ailic_version, key, ailic_timestamp, n_licenses);

                // Released here, after every query on the handle, whether or not a feature was
                // built.
                license_key_manager.releaseLicenseHandle(ailic);
            }

            return feature;
        }

		/// <summary>
		/// Creates a Package from supplied node data </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;System/Exception;")]
        private lornevia.application.c4.services.licensing.Common.Package createPackage(XmlNode node)
        {
            FeatureSet _this = this;
            lornevia.application.c4.services.licensing.Common.Package _package = null;
            XmlAttributeCollection attrs = node.Attributes;
            string name = _this.extract("name", attrs);
            string version = _this.extract("version", attrs);
            string key = _this.extract_key("key", node);
            // Packages carry a second key element, feature_key, which goes through parseKey and is
            // stored on the package without any further checks.
            System.String feature_key = _this.extract_key("feature_key", node);

            int ailic = license_key_manager.getLicenseFromKey(key);
            if (ailic != -1)
            {
                // obtain the license parameters

                string ailic_feature = license_key_manager.getLicenseFeature(ailic);
                string ailic_version = license_key_manager.getLicenseVersion(ailic);

                // obtain the remaining license validity time

                double ailic_days_remaining = license_key_manager.getLicenseDaysRemaining(ailic);
                DateTime ailic_timestamp = DateTime.Now.AddDays(ailic_days_remaining);


                // obtain the allocated number of licenses

                int n_licenses = license_key_manager.getLicensesAllocated(ailic);

                // validate the license key

                _this.validate(name, ailic_feature);
                _this.validate(version, ailic_version);

                // Only validity is checked here; unlike createFeature, the expiry flag is not
                // consulted.
                if (license_key_manager.getLicenseValid(ailic))
                {
                    // now need to grab the feature info from the packages seletcted
                    _package = new lornevia.application.c4.services.licensing.Common.Package(ailic_feature, ailic_version, key, ailic_timestamp, n_licenses);
                    _package.setFeatureKey(feature_key);

                    // SelectNodes("include") matches only the direct child elements named include.
                    XmlNodeList includes = node.SelectNodes("include");
                    for (int i = 0; i < includes.Count; i++)
                    {
                        System.Xml.XmlNode incnode = includes[i];
                        System.Xml.XmlAttributeCollection incattrs = incnode.Attributes;
                        System.String feat_name = _this.extract("feature", incattrs);
                        System.String feat_version = _this.extract("version", incattrs);
                        System.String fkey = lornevia.application.c4.services.licensing.Common.Feature.make_key(feat_name, feat_version);
                        // Includes naming a feature that was not loaded, because it was missing,
                        // unknown, invalid or expired, are skipped without error.
                        if (features.ContainsKey(fkey) == true)
                        {
                            lornevia.application.c4.services.licensing.Common.Feature finc = features[fkey];
                            _package.includeFeature(finc);
                        }
                    }
                }

                license_key_manager.releaseLicenseHandle(ailic);
            }
            return _package;
        }

		/// <summary>
		/// Returns the value of the named attribute or empty string on failure </summary>
		private String extract(System.String attr_name, XmlAttributeCollection attrs)
		{
			// A missing attribute yields an empty string, which then has to match the key's value
			// in validate.
			System.String value = "";
			XmlAttribute attr = attrs[attr_name];
			if (attr != null)
			{
				value = attr.Value;
			}
			return value;
		}
		
		/// <summary>
		/// Returns the value of the named node or empty string on failure </summary>
		private System.String extract_key(System.String name, XmlNode node)
		{
			System.String value = "";
			// node[name] returns the first child element with that name, or null if there is none.
			XmlElement elem = (XmlElement) node[name];
			if (elem != null)
			{
				XmlNode text_node = elem.FirstChild;
				if (text_node != null)
				{
					// Only the first child's Value is used, which is the text when the element
					// holds plain text.
					value = text_node.Value;
				}
			}
            // Even an empty or missing key is passed through Feature.parseKey, and callers receive
            // its result, not the raw text.
            String feat_key = lornevia.application.c4.services.licensing.Common.Feature.parseKey(value);
			return feat_key;
		}
		
		/// <summary>
		/// Wrapper around throwing out exceptions on failing to validate
		/// if first arg != second arg </summary>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;System/Exception;")]
		private void  validate(System.String str1, System.String str2)
		{
			// The comparison is ordinal and case-sensitive; str1 always comes from extract, which
			// returns an empty string for missing attributes.
			if (!str1.Equals(str2))
			{
				throw new System.Exception(System.String.Format("FeatureSet.validate error {0}, {1}",new System.Object[]{ str1, str2 }));
			}
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual System.Object MemberwiseClone()
		{
			System.Object MemberwiseCloneRetValue = com.ms.vjsharp.lang.ObjectImpl.clone(this);
			MemberwiseCloneRetValue = base.MemberwiseClone();
			return MemberwiseCloneRetValue;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			System.String ToStringRetValue = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			return ToStringRetValue;
		}
	}
}
