/*
 * Copies a registry key tree to XML and writes such XML back into the registry. registryToXml
 * splits a full key path into a hive name and a path. It writes one nested key element for each
 * path segment, then adds the key's values and, through addSubKeys, every subkey recursively.
 * xmlToRegistry reads the hive from the root attribute with getBaseKey and creates or opens that
 * hive. It then hands the first key element to readKey, which recreates keys and calls readValue
 * for each val element. Binary data goes through Base64 and multi-string data is joined with
 * newlines; both are converted back when read.
 */
using System;
using System.IO;

using Microsoft.Win32;

using com.ms.vjsharp.lang;

using lornevia.c4.utilities;
using lornevia.xml;

namespace lornevia.application.core.utilities
{
    ///
    /// Convenience class for Registry Util.
    /// XML-Registry Methods for converting
    /// Registry to XML and vice versa
    ///
    public sealed partial class RegistryUtil
    {
        public RegistryUtil()
        {
        }

        #region Registry XML methods
        /// <summary>
        /// These names set the XML layout. readKey and readValue match the literal strings "key",
        /// "val", "name", "value" and "type", so any change here has to be made there too.
        /// </summary>
        public static System.String XML_MAIN_TAG = "registry";
        public static System.String XML_ROOT = "root";
        public static System.String XML_KEY = "key";
        public static System.String XML_NAME = "name";
        public static System.String XML_VALUE = "val";
        public static System.String XML_VALUE2 = "value";
        public static System.String XML_TYPE = "type";

        ///
        /// Converts registry to xml string.
        ///
        public static System.String registryToXml(System.String rootKey)
        {
            java.io.StringWriter writer = new java.io.StringWriter();
            XmlWriter xmlWriter = new XmlWriter(writer);
            registryToXml(xmlWriter, rootKey);
            System.String xml = writer.ToString();
            return xml;
        }

        ///
        /// Converts registry to xml.
        ///
        //IOException
        public static void registryToXml(XmlWriter writer, System.String rootKey)
        {
            // The hive is the text before the first directory separator. With no separator, or
            // with one at position 0, there is no hive and the method throws. For example,
            // "HKEY_CURRENT_USER\Software\X" gives the hive "HKEY_CURRENT_USER" and the path
            // "Software\X".
            int index = StringImpl.indexOf(rootKey, System.IO.Path.DirectorySeparatorChar.ToString());
            if (index <= 0)
            {
                throw new java.lang.IllegalStateException("The Main key for the registry node is not specified");
            }
            System.String baseKey = StringImpl.substring(rootKey, 0, index);
            System.String path = StringImpl.substring(rootKey, index + 1);
            registryToXml(writer, baseKey, path);
        }

        ///
        /// Converts registry to xml.
        ///
        //IOException
        public static void registryToXml(XmlWriter writer, System.String baseKey, System.String path)
        {
            System.String keyPath = baseKey + System.IO.Path.DirectorySeparatorChar + path;
            if (keyPath == null || StringImpl.length(keyPath) == 0)
            {
                return ;
            }
            writer.writeStartDocument();
            writer.writeStartElement(XML_MAIN_TAG);
            // The hive is stored as the root attribute, and getBaseKey reads it back from there.
            writer.writeAttributeString(XML_ROOT, baseKey);
            
			int opts = 0;
            int n = 0;
            System.String tempPath = path;
			// The loop runs at least once and opens one key element per segment, so "Software\X"
			// opens two, and an empty path opens one with name "". opts counts the open elements
			// so they can be closed later.
			do
			{
				System.String keyname;

				//extract first key name
				n = tempPath.IndexOf(System.IO.Path.DirectorySeparatorChar);
				if (n > -1)
				{
					keyname = tempPath.Substring(0, n);
					tempPath = tempPath.Substring(n + 1);
				} 
				else 
				{
					keyname = tempPath;
				}

				// and add it in xml
				writer.writeStartElement(XML_KEY);
				writer.writeAttributeString(XML_NAME, keyname);
				opts++;
			}
			while (n > -1);
              
            // now add key and values
            Microsoft.Win32.RegistryKey reg = null;
            // The values and subkeys go inside the innermost segment element. If openKey returns
            // null, the segment elements are closed without any content.
            reg = openKey(baseKey, path);
            if (reg != null)
            {
                System.String[] values = reg.GetValueNames();
                System.String[] subKeys = reg.GetSubKeyNames();
                addValues(writer, reg, values);
                addSubKeys(writer, subKeys, baseKey, path);
            }

            // done with the xml; done with the key;
            // all open elements need to be closed
            for (int i = 0; i < opts; i++)
            {
                // This closes one key element for each path segment opened above, so the innermost
                // content stays nested under the full path.
                writer.writeEndElement(); //endElement
            }
			// document end element
			writer.writeEndElement();
            writer.writeEndDocument();
        }

        ///
        /// Creates the registry from xml.
        ///
        //ParseException, IOException,XmlException
        public static void xmlToRegistry(System.String xml)
        {

            // The XML is parsed twice: this pass only finds the hive name in the root attribute,
            // and the reading pass below starts over from the beginning.
            System.String baseKey = getBaseKey(xml);
            if (baseKey == null || !validBaseKey(baseKey))
            {
                // If the root attribute is missing or not a valid hive, the data is written under
                // the current user's hive. RegistryKey.ToString gives its name, HKEY_CURRENT_USER.
                baseKey = Microsoft.Win32.Registry.CurrentUser.ToString();
            }
            Microsoft.Win32.RegistryKey reg = createBaseKey(baseKey);

            java.io.StringReader reader = new java.io.StringReader(xml);
            XmlReader xmlReader = new XmlReader(reader);

            while (xmlReader.read())
            {
                if (xmlReader.nodeType() == XmlNodeType.Element
                    && StringImpl.equalsIgnoreCase(xmlReader.name(), "key"))
                {
                    // The first key element holds all of the content, since registryToXml nests
                    // every path segment, value and subkey inside it. Stopping after it means
                    // later top-level key elements are ignored.
                    readKey(xmlReader, reg);
					
					/* end reading as first key found will have all 
					 * keys and values in it recursively
					 */
					break;
                }
            }
        }

        ///
        /// Convert string to valuekind type.
        ///
        private static Microsoft.Win32.RegistryValueKind convertType(System.String type)
        {
            // Names are matched without regard to case against the enum names that addValues
            // writes. For example, "dword" maps to DWord, while null or an unlisted name such as
            // "None" maps to Unknown.
            RegistryValueKind rvk;
            if (type == null)
            {
                rvk = Microsoft.Win32.RegistryValueKind.Unknown;
            }
            else if (StringImpl.equalsIgnoreCase(type, RegistryValueKind.Binary.ToString()))
            {
                rvk = Microsoft.Win32.RegistryValueKind.Binary;
            }
            else if (StringImpl.equalsIgnoreCase(type, RegistryValueKind.DWord.ToString()))
            {
                rvk = Microsoft.Win32.RegistryValueKind.DWord;
            }
            else if (StringImpl.equalsIgnoreCase(type, RegistryValueKind.ExpandString.ToString()))
            {
                rvk = Microsoft.Win32.RegistryValueKind.ExpandString;
            }
            else if (StringImpl.equalsIgnoreCase(type, RegistryValueKind.MultiString.ToString()))
            {
                rvk = Microsoft.Win32.RegistryValueKind.MultiString;
            }
            else if (StringImpl.equalsIgnoreCase(type, RegistryValueKind.QWord.ToString()))
            {
                rvk = Microsoft.Win32.RegistryValueKind.QWord;
            }
            else if (StringImpl.equalsIgnoreCase(type, RegistryValueKind.String.ToString()))
            {
                rvk = Microsoft.Win32.RegistryValueKind.String;
            }
            else
            {
                rvk = Microsoft.Win32.RegistryValueKind.Unknown;
            }
            return rvk;
        }

        ///
        /// Adds values of registry key to xml writer object.
        ///
        //IOException
        private static void addValues(
            XmlWriter writer, RegistryKey reg, System.String[] values)
        {

            if (values == null)
            {
                return ;
            }
            for (int i = 0; i < values.Length; i++)
            {
                System.String name = values[i];

                // DoNotExpandEnvironmentNames keeps %VAR% references in ExpandString values as
                // they are stored, so writing them back does not freeze the current environment
                // into them.
                Object objValue = reg.GetValue(name, null, Microsoft.Win32.RegistryValueOptions.DoNotExpandEnvironmentNames);
                Microsoft.Win32.RegistryValueKind type = reg.GetValueKind(name);
                if(type.Equals(Microsoft.Win32.RegistryValueKind.Binary))
                {
                    // Binary data cannot be held in an XML attribute as raw bytes, so it is Base64
                    // encoded, and readValue decodes it again.
                    objValue = Base64Coder.encode((sbyte[])objValue);
                }
                else if (type.Equals(Microsoft.Win32.RegistryValueKind.MultiString))
                {
                    objValue = System.String.Join("\n", (System.String[])objValue);
                }

                writer.writeStartElement(XML_VALUE);
                writer.writeAttributeString(XML_NAME, name);
                // Multi-string values are written one string a line, as the registry editor shows
                // them; readValue splits them again.
                writer.writeAttributeString(XML_VALUE2, objValue.ToString());
                // The type attribute holds the enum name, such as "DWord" or "MultiString", which
                // convertType maps back when the XML is read.
                writer.writeAttributeString(XML_TYPE, type.ToString());
                writer.writeEndElement();
            }

        }

        ///
        /// Adds subkeys to xml writer object.
        ///
        //IOException
        private static void addSubKeys(
            XmlWriter writer, System.String[] subKeys,
            System.String baseKey, System.String path)
        {
            if (subKeys == null)
            {
                return ;
            }

            for (int i = 0; i < subKeys.Length; i++)
            {
                System.String keyName = subKeys[i];
                // Each subkey becomes its own key element holding its values first and then its
                // own subkeys. This is the same nesting readKey walks.
                writer.writeStartElement(XML_KEY);
                writer.writeAttributeString(XML_NAME, keyName);
                Microsoft.Win32.RegistryKey reg = openKey(
                    baseKey,
                    path + System.IO.Path.DirectorySeparatorChar + keyName);
                if (reg != null)
                {
                    System.String[] nval = reg.GetValueNames();
                    addValues(writer, reg, nval);
                    System.String[] subKeyNames = reg.GetSubKeyNames();
                    // The recursion carries the full path from the hive, so openKey can reach keys
                    // at any depth.
                    addSubKeys(
                        writer, subKeyNames, baseKey,
                        path + System.IO.Path.DirectorySeparatorChar + keyName);
                }
                writer.writeEndElement();
            }
        }


        ///
        /// Gets the BaseKey of xml registry.
        ///
        //ParseException, IOException
        private static System.String getBaseKey(System.String xml)
        {

            java.io.StringReader reader = new java.io.StringReader(xml);
            XmlReader xmlReader = new XmlReader(reader);
            while (xmlReader.read())
            {
                if (xmlReader.nodeType() == XmlNodeType.Element
                        && StringImpl.equalsIgnoreCase(xmlReader.name(), XML_MAIN_TAG))
                {
                    // A registry element without a root attribute is a parse error. If there is no
                    // registry element at all, the method returns null and the caller falls back
                    // to the current user's hive.
                    if (!xmlReader.moveToAttribute(XML_ROOT))
                    {
                        throw new java.text.ParseException(System.String.Concat("'" , System.String.Concat(XML_ROOT , "' attribute is missing")), 0);
                    }
                    return xmlReader.value();
                }
            }
            return null;
        }

        ///
        /// Reads xml and creates registry key.
        ///
        //ParseException, XmlException, IOException
        private static void readKey(
            XmlReader reader, Microsoft.Win32.RegistryKey reg)
        {

            if (reg == null)
            {
                throw new java.lang.IllegalStateException("Invalid registry");
            }

            if (reader.nodeType() != XmlNodeType.Element 
                || !StringImpl.equalsIgnoreCase(reader.name(), "key"))
            {
					throw new java.text.ParseException("Can't parse key:" + reader.name(), 0);
            }

            // This is read before moving to the name attribute, while the reader is still on the
            // element node itself.
            System.Boolean isEmptyElement = reader.isEmptyElement();

            if (!reader.moveToAttribute("name"))
            {
                    throw new java.text.ParseException("'name' attribute is missing:" + reader.name(), 0);
            }

            System.String newKeyName = reader.value();
            // CreateSubKey creates the key, or opens it if it already exists, under the parent
            // passed in. Existing keys are merged into, not replaced.
            Microsoft.Win32.RegistryKey newKey = reg.CreateSubKey(newKeyName);

            // A self-closing key element has no children and no end tag, so there is nothing more
            // to read.
            if (isEmptyElement)
            {
                return ;
            }

            while (reader.read())
            {
                if (reader.nodeType() == XmlNodeType.Element)
                {
                    if (StringImpl.equalsIgnoreCase(reader.name(), "key"))
                    {
                        // The nested call consumes everything up to its own end key tag, so the
                        // loop here continues with the next sibling.
                        readKey(reader, newKey);
                    }

                    if (StringImpl.equalsIgnoreCase(reader.name(), "val"))
                    {
                        readValue(reader, newKey);
                    }
                }
                else
                {
                    // The first end key tag reached here belongs to this element, because nested
                    // keys consume their own end tags.
                    if (reader.nodeType() == XmlNodeType.EndElement
                        && StringImpl.equalsIgnoreCase(reader.name(), "key"))
                    {
                        // terminate reading at </key> element
                        break;
                    }
                }
            }
        }


        ///
        /// Reads the values of registry key from xml.
        ///
        //Parse Exception,Xml Exception,IOException
        private static void readValue(
            XmlReader reader, Microsoft.Win32.RegistryKey reg)
        {
            if (reader.nodeType() != XmlNodeType.Element
                || !StringImpl.equalsIgnoreCase(reader.name(), "val"))
            {
                    throw new java.text.ParseException("Can't parse value:" + reader.name(), 0);
            }
            // All three attributes are required; each missing one raises a ParseException that
            // includes the value name where it is known.
            if (!reader.moveToAttribute("name"))
            {
                    throw new java.text.ParseException("'name' attribute is missing", 0);
            }
            System.String name = reader.value();
            if (!reader.moveToAttribute("value"))
            {
                    throw new java.text.ParseException("'value' attribute is missing:" + name, 0);
            }
            Object value = reader.value();
            if (!reader.moveToAttribute("type"))
            {
                    throw new java.text.ParseException("'type' attribute is missing:" + name, 0);
            }

            System.String type = reader.value();
            Microsoft.Win32.RegistryValueKind valType = convertType(type);
            if (valType.Equals(Microsoft.Win32.RegistryValueKind.Binary))
            {
                // Only Binary and MultiString need conversion; other kinds are passed to SetValue
                // as the attribute string.
                value = Base64Coder.decode(value as System.String);
            }
            else if (valType.Equals(Microsoft.Win32.RegistryValueKind.MultiString))
            {
                // This reverses the join in addValues: "a\nb" becomes the two strings "a" and "b".
                value = ((System.String)value).Split('\n');
            }

            // The value is written with the kind from the type attribute, so an Unknown kind from
            // an unlisted type name is passed on as Unknown.
            reg.SetValue(name, value, valType);
        }
        #endregion

        ///
        /// Checks if keyName exists.
        ///
        public static System.Boolean keyExists(
            System.String baseKey, System.String path)
        {
            // openKey returns null when the key cannot be opened. An opened key is closed at once
            // because only its existence is being checked.
            Microsoft.Win32.RegistryKey reg = openKey(baseKey, path);
            if (reg != null)
            {
                reg.Close();
                return true;
            }
            return false;
        }

        ///
        /// Checks if keyName exists.
        ///
        public static System.Boolean keyExists(System.String path)
        {
            System.String keyName = path;
            // An empty path is treated as a key that does not exist.
            if (StringImpl.length(keyName) == 0)
            {
                return false;
            }

            System.String baseKeyName = keyName;
            // The path is split at the first separator. "HKEY_USERS" alone gives the hive
            // "HKEY_USERS" and an empty path, and "HKEY_USERS\S-1\X" gives the hive "HKEY_USERS"
            // and the path "S-1\X".
            int delimPos = StringImpl.indexOf(keyName, System.IO.Path.DirectorySeparatorChar.ToString());
            if (delimPos > -1)
            {
                baseKeyName = StringImpl.substring(keyName, 0, delimPos);
                keyName = StringImpl.substring(keyName, delimPos + 1);
            }
            else
            {
                keyName = "";
            }
            return keyExists(baseKeyName, keyName);
        }

        ///
        /// Checks if baseKey is valid name.
        ///
        public static System.Boolean validBaseKey(System.String baseKey)
        {
            // Convert baseKey to UPPERCASE
            baseKey = baseKey.ToUpper();
            // Only the five full hive names are accepted, in any letter case. "hkey_local_machine"
            // passes, while a short form such as "HKLM" does not.
            return baseKey.CompareTo("HKEY_CLASSES_ROOT") == 0
                || baseKey.CompareTo("HKEY_CURRENT_USER") == 0
                || baseKey.CompareTo("HKEY_LOCAL_MACHINE") == 0
                || baseKey.CompareTo("HKEY_USERS") == 0
                || baseKey.CompareTo("HKEY_CURRENT_CONFIG") == 0;
        }
    }

}
