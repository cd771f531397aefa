using System;

namespace lornevia.application.c4.services.licensing.Common
{
    public class FeatureXMLConverter : Object
    {
        /**
         * Name of the objecct to convert to XML.
         */
        private String name;

        /**
         * Version number/name of the desired object to convert to XML.
         */
        private String version;

        /**
         * Constructor
         */
        public FeatureXMLConverter()
        {
            // An empty version makes ToXMLString leave out the version attribute.
            name = "";
            version = "";
        }

        /**
         * Constructor
         * @param name_in	Name of the desired feature/package.
         * @param version_in	Version of the desired feature/package.
         */
        public FeatureXMLConverter(String name_in, String version_in)
        {
            name = name_in.ToLower();
            // Unlike Feature, the version is lower-cased here as well as the name.
            version = version_in.ToLower();
        }


        public virtual String getName()
        {
            return name;
        }

        public virtual void setName(String name_in)
        {
            name = name_in.ToLower();
        }

        public virtual String getVersion()
        {
            return version;
        }

        public virtual void setVersion(String version_in)
        {
            version = version_in.ToLower();
        }

        /**
         * Creates an XML representation of this feature.
         * 
         * @return	XML as a string object.
         */
        public virtual String ToXMLString()
        {
            string xmlString;

            // The version attribute is left out when the version is empty; for example, <feature
            // name = "editor" />. Values are inserted unescaped.
            if (String.IsNullOrEmpty(version))
                xmlString = string.Format("<feature name = \"{0}\" />", name);
            else
                xmlString = string.Format("<feature name = \"{0}\" version = \"{1}\" />", name, version);

            return xmlString;

        }

        // ---------------------------------------------------------------------
        // From Java Object base
        // 
        public override string ToString()
        {
            return GetType().FullName + "@" + GetHashCode().ToString("x");
        }

        public virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }

    }
}
