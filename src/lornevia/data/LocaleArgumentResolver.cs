/*
 * Translates attribute values and, for attributes written as "@{anchor, baseName,
 * name[key=value;...]}", localizes them. The constructor parses the attribute string once into a
 * localizable flag, a resource location and an optional enum map. translate then takes the base
 * translation and looks up a resource keyed by family, name and value through a
 * LocaleResourceManager shared by all instances. When no resource is found it falls back to the
 * enum map. Attribute strings that, once trimmed, lack the "@{...}" wrapper are returned exactly
 * as the base translates them.
 */
namespace lornevia.data
{
    using System;
    using com.ms.vjsharp.lang;
    using Map = java.util.Map;
    using Hashtable = java.util.Hashtable;
    using DataSet = lornevia.data.model.DataSet;
    using EntityDefinitionImpl = lornevia.data.model.EntityDefinitionImpl;
    using LocaleResourceManager = lornevia.util.LocaleResourceManager;
    using ContextBroker = lornevia.core.ContextBroker;
    using Platform = lornevia.util.Platform;
    using java.io;
    using java.lang;
    using System = global::System;
    using java.util;
    
    public partial class LocaleArgumentResolver : ArgumentResolver
    {
        /// <summary>
        /// These four fields are filled once by the constructor from the attribute string.
        /// </summary>
        public System.String anchorClass;
        public System.String resourceBaseName;
        public Map enumMap;
        public bool isLocalizable;
        /// <summary>
        /// The default anchor is this class's own name. It is used together with
        /// DEFAULTRESOURCEBASENAME when the attribute is not wrapped or does not split into exactly
        /// three parts.
        /// </summary>
        public static readonly System.String DEFAULTANCHORCLASS = Class.FromType(typeof(LocaleArgumentResolver)).getName();
        public const System.String DEFAULTRESOURCEBASENAME = "lornevia.data.ArgumentResolverResource";
        /// <summary>
        /// A one-element array, so the lazily bound resource manager is shared by every instance
        /// and the array itself serves as the lock.
        /// </summary>
        public static readonly LocaleResourceManager[] _lrm = new LocaleResourceManager[1];
        private const System.String PREFIX = "@{";
        private const System.String SUFFIX = "}";
        private const System.String ENUMPREFIX = "[";
        private const System.String ENUMSUFFIX = "]";
        private const char ENUMDELIMETER = ';';
        static private readonly int ENUMPREFIXLENGTH = ENUMPREFIX.Length;
        static private readonly int ENUMSUFFIXLENGTH = ENUMSUFFIX.Length;
        static private readonly int PREFIXLENGTH = PREFIX.Length;
        static private readonly int SUFFIXLENGTH = SUFFIX.Length;
        private const char DELIMETER = ',';
        private const char ASSIGMENT = '=';
        private const int ANCHORINDEX = 0;
        private const int BASENAMEINDEX = 1;
        public LocaleArgumentResolver(DataSet[] candidates, System.String attr) : base(candidates, attr)
        {
            this.anchorClass = null;
            this.resourceBaseName = null;
            this.enumMap = null;
            this.isLocalizable = false;
            // The attribute is localizable only when its trimmed form starts with "@{" and ends
            // with "}".
            this.isLocalizable = (StringImpl.startsWith(StringImpl.trim(attr), PREFIX) && StringImpl.endsWith(StringImpl.trim(attr), SUFFIX));
            System.String[] location = getResourceLocation(attr);
            this.anchorClass = location[0];
            this.resourceBaseName = location[1];
            this.enumMap = getEnumMap(attr);
        }
        private System.String getEnumString(System.String attr)
        {
            System.String attrName = getAttributeName(attr);
            System.String name = getAttributeNameString(attr);
            System.String result;
            // Equal lengths mean the attribute has no wrapper and no bracket part, so there is no
            // enum list.
            if (StringImpl.length(attrName) == StringImpl.length(attr))
            {
                result = "";
            }
            else
            {
                // The name begins with the attribute name, so the remainder is the enum part.
                // "color [r=Red;g=Green]" leaves "[r=Red;g=Green]", which is stripped to
                // "r=Red;g=Green". A remainder not wrapped in "[" and "]" gives the empty string.
                System.String partresult = StringImpl.trim(StringImpl.substring(name, StringImpl.length(attrName)));
                if (!StringImpl.startsWith(partresult, ENUMPREFIX) || !StringImpl.endsWith(partresult, ENUMSUFFIX))
                {
                    result = "";
                }
                else
                {
                    partresult = StringImpl.substring(partresult, ENUMPREFIXLENGTH, StringImpl.length(partresult) - ENUMSUFFIXLENGTH);
                    result = partresult;
                }
            }
            return result;
        }
        virtual public Map getEnumMap(System.String attr)
        {
            System.String enumString = getEnumString(attr);
            Map result;
            // No enum list gives a null map, which translate treats as having no fallback.
            if (StringImpl.equals(enumString, ""))
            {
                result = null;
            }
            else
            {
                // Entries are separated by ';' and split on '='. A value is taken only when an
                // entry splits into exactly two parts; otherwise it is the empty string. Keys and
                // values are trimmed, and a repeated key keeps its last value, so "r=Red;r=Rose"
                // maps r to Rose.
                System.String[] enumarr = Platform.split(enumString, new char[]{ ENUMDELIMETER }, true);
                Map enums = new Hashtable(enumarr.Length);
                for (int i = 0; i < enumarr.Length; i++)
                {
                    System.String item = enumarr[i];
                    System.String[] itemarr = Platform.split(item, new char[]{ ASSIGMENT }, true);
                    System.String key = itemarr[0];
                    System.String val = "";
                    if (itemarr.Length == 2)
                    {
                        val = itemarr[1];
                    }
                    enums.put(StringImpl.trim(key), StringImpl.trim(val));
                }

                result = enums;
            }
            return result;
        }
        override public object translate(object raw)
        {
            object v = base.translate(raw);
            if (this.isLocalizable)
            {
                // The resource key joins dad's family, dad's name and the translated value with
                // underscores. Family "Shape", name "color" and value "r" give "Shape_color_r".
                System.String key = new StringBuffer().append(this.dad.getFamily()).append("_").append(this.dad.getName()).append("_").append(v).ToString();
                object localized = lrm().getResource(this.anchorClass, this.resourceBaseName, key);
                if (localized != null)
                {
                    v = localized;
                }
                else
                {
                    // The enum map is consulted only when the resource is missing, and an empty
                    // mapped value leaves the translated value unchanged.
                    if (this.enumMap != null)
                    {
                        System.String enumed = (string) this.enumMap.get(v);
                        if (enumed != null && !StringImpl.equals(enumed, ""))
                        {
                            v = enumed;
                        }
                    }

                }
            }
            return v;
        }
        virtual public System.String[] getResourceLocation(System.String attr)
        {
            System.String[] trackingIDLocation = new System.String[]{ DEFAULTANCHORCLASS, DEFAULTRESOURCEBASENAME };
            System.String[] result;
            // The attribute counts as wrapped only if "@{" is at index 0 and the first "}" is its
            // last character. This check runs on the attribute as passed in, without trimming.
            if ((StringImpl.indexOf(attr, PREFIX) != 0) || (StringImpl.indexOf(attr, SUFFIX) != (StringImpl.length(attr) - SUFFIXLENGTH)))
            {
                result = trackingIDLocation;
            }
            else
            {
                attr = StringImpl.substring(attr, PREFIXLENGTH, StringImpl.length(attr) - SUFFIXLENGTH);
                System.String[] tmp = Platform.split(attr, new char[]{ DELIMETER }, true);
                // Exactly three comma-separated parts are required. "@{a.Anchor, a.Res, color}"
                // yields anchor "a.Anchor" and base name "a.Res", while any other count keeps both
                // defaults.
                if (tmp.Length != 3)
                {
                    result = trackingIDLocation;
                }
                else
                {
                    trackingIDLocation[0] = tmp[0] != null ? (StringImpl.trim(tmp[0])) : trackingIDLocation[0];
                    trackingIDLocation[1] = tmp[1] != null ? (StringImpl.trim(tmp[1])) : trackingIDLocation[1];
                    result = trackingIDLocation;
                }
            }
            return result;
        }
        override public System.String getAttributeName(System.String attr)
        {
            attr = getAttributeNameString(attr);
            int attrBegin = StringImpl.indexOf(attr, ENUMPREFIX);
            int attrEnd = StringImpl.indexOf(attr, ENUMSUFFIX);
            // The name is cut before "[" only when "[" comes before the first "]", so
            // "color[r=Red]" gives "color". A string with no brackets is returned trimmed.
            attr = attrBegin > -1 && attrBegin < attrEnd ? StringImpl.substring(attr, 0, attrBegin) : attr;
            return StringImpl.trim(attr);
        }
        private System.String getAttributeNameString(System.String attr)
        {
            attr = StringImpl.trim(attr);
            System.String result;
            if ((StringImpl.indexOf(attr, PREFIX) != 0) || (StringImpl.indexOf(attr, SUFFIX) != (StringImpl.length(attr) - SUFFIXLENGTH)))
            {
                result = attr;
            }
            else
            {
                attr = StringImpl.substring(attr, PREFIXLENGTH, StringImpl.length(attr) - SUFFIXLENGTH);
                // For a wrapped string the name is the text after the last comma: "@{a.Anchor,
                // a.Res, color[r=Red]}" gives "color[r=Red]". With no comma, lastIndexOf gives -1
                // and the whole inner text is used.
                int sep = StringImpl.lastIndexOf(attr, DELIMETER) + 1;
                result = StringImpl.trim(StringImpl.substring(attr, sep));
            }

            return result;
        }
        private LocaleResourceManager lrm()
        {
            // The manager is bound lazily by name through ContextBroker. The check is repeated
            // inside the lock, so threads that pass the first check together bind it only once.
            if (_lrm[0] == null)
            {
                lock (_lrm)
                {
                    if (_lrm[0] == null)
                    {
                        _lrm[0] = ((LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager"));
                    }
                }
            }
            return _lrm[0];
        }
    }
}
