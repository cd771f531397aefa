/*
 * Maps a Java-style preferences tree onto two XML documents, a system one and a user one, each
 * loaded once when the class is first used. Every preference node wraps one XML element: child
 * nodes sit inside an "element" container as "Element" elements, and keys sit inside a "property"
 * container as "Property" elements. Each of those carries a "name" child with one text node, and
 * each property also carries a "value" child with one text node. The overridden SPI methods each
 * resolve their target through the static helpers, which find, create or delete elements under the
 * node's root. Creating a child node or writing a key changes the in-memory document at once.
 */
using System;
using System.Collections;
using System.ComponentModel;
using java.util;
using java.util.prefs;
using java.io;

using lornevia.xml;
using lornevia.xml.xpath;

namespace lornevia.application.services.configuration
{
   public partial class PreferencesXML : AbstractPreferences
   {


        // <summary> Namespace information for config.xml. </summary>
        private const string CONFIG_NS_PREFIX = "config";
        /// <summary>
        /// Namespace given to every element this class creates, including containers, children,
        /// names and values.
        /// </summary>
        private const string CONFIG_NS = "urn:lornevia.data.Config/config.xml";

        // <summary> Types of nodes that XMLPrefeneces can have. </summary>
        private const string PREFERENCE_NODE_TYPE = "Element";
        /// <summary>
        /// Child elements are matched by exact tag. Each container's tag is the lowercased type
        /// name, so preference nodes live in "element" and settings live in "property".
        /// </summary>
        private const string SETTING_NODE_TYPE = "Property";

        /*
            Used to construct blank value nodes.
        */
        private static readonly XPath.Text BLANK = new XPath.Text("");

      // <summary> Used to setup name spaces in property files </summary>
      private static lornevia.xml.XmlNamespaceManager xmlNSMan = buildNamespaceManager();

      // <summary> Build the namespace manager </summary>
      private static XmlNamespaceManager buildNamespaceManager()
      {
         // Only namespaces whose prefix equals "config" are copied from the loaded list. Every
         // other entry is skipped.
         XmlNamespaceManager nsMan = new XmlNamespaceManager(); // this one holds namespace info for config only

         for (int i = 0; i < XmlNSMan.LOADED_NAME_SPACES.size(); i++)
         {
            NameSpaceInfo nsInfo = ((NameSpaceInfo)XmlNSMan.LOADED_NAME_SPACES.get(i));

            // <summary> only store the config prefix </summary>
            if (nsInfo.NS_PREFIX.Equals(CONFIG_NS_PREFIX))
            {
               nsMan.addNamespace(nsInfo.NAME_SPACE, CONFIG_NS_PREFIX);
            }
         }

         return nsMan;
      }

      // <summary> Get the preferences directory </summary>
      private static string preferencesDir = getPreferencesDir();
      /// <summary>
      /// Static fields initialize in the order they are written. Because of that, preferencesDir is
      /// set before either file path is built from it.
      /// </summary>
      private static string preferencesPrefix = STORAGE_DIR + preferencesDir + "/";

      // <summary> Get the system prefrences.</summary>
      private static string systemFile
        = STORAGE_DIR + preferencesDir + "/systemPreferences.xml";
      /// <summary>
      /// systemDoc has to be loaded before systemRootNode on the next line, because the root
      /// constructor reads it. When the document fails to load, no root node is built and the field
      /// stays null.
      /// </summary>
      private static XPath.Root systemDoc
        = lornevia.xml.XmlHandler.loadXmlDocument(systemFile);
      public static PreferencesXML systemRootNode = systemDoc != null ? new PreferencesXML(false) : null;

      // <summary> Get the user preferences.</summary>
      private static string userFile
        = STORAGE_DIR + preferencesDir  + "/userPreferences.xml";
      private static XPath.Root userDoc
        = lornevia.xml.XmlHandler.loadXmlDocument(userFile);

      /// <summary>
      /// userRootNode depends on userDoc in the same way and stays null when the user file does not
      /// load.
      /// </summary>
      public static PreferencesXML userRootNode 
        = userDoc != null ? new PreferencesXML(true) : null;

        /// <summary>
        /// XML element that backs this preference node. All key and child lookups for the node are
        /// scoped to its containers.
        /// </summary>
        private readonly XPath.Element root;

        /// <summary>
        /// Builds a root node with a null parent and an empty name. Which document it wraps depends
        /// on the flag.
        /// </summary>
        private PreferencesXML(bool user)
            : base(null, "")
        {
            // The root is the first top-level "Element" element in the document. It is null when
            // no such element exists.
            root = getPreferenceRoot(user ? userDoc : systemDoc);
        }

        private PreferencesXML(PreferencesXML parent, string name)
            : base(parent, name)
        {
            // Reuses an existing child element with this name. Only when none exists is a new one
            // appended, so asking twice for the same name yields a single element.
            XPath.Element r = getChildPreference(parent.root, name);
            if (r == null)
            {
                r = createChildPreference(parent.root, name);
            }

            root = r;
        }

        /// <summary>
        /// Returns null both when the key has no setting element and when the setting has no
        /// "value" element.
        /// </summary>
        public override string getSpi(string key)
        {
            string value = null;

            XPath.Element s = getChildSetting(root, key);

            if (s != null)
            {
                value = getSettingValue(s);
            }

            return value;
        }

        /// <summary>
        /// A missing key is created first with a blank value, then overwritten. Writing the same
        /// key again replaces the text and does not add a second setting.
        /// </summary>
        public override void putSpi(string key, string value)
        {
            XPath.Element s = getChildSetting(root, key);

            if (s == null)
            {
                s = createChildSetting(root, key);
            }

            setSettingValue(s, value);
        }

        /// <summary>
        /// Does nothing when the key is absent. When the last key is removed, the now-empty
        /// "property" container is deleted as well.
        /// </summary>
        public override void removeSpi(string key)
        {
            destroyChildSetting(root, key);
        }

        /// <summary>
        /// Building the child node also adds its element to this node's document when the element
        /// is not already there.
        /// </summary>
        public override AbstractPreferences childSpi(string name)
        {
            return new PreferencesXML(this, name);
        }

        public override void removeNodeSpi()
            //throws java.util.prefs.BackingStoreException
        {
            // The node's element is removed from its parent's "element" container, together with
            // all of its contents.
            destroyChildPreference(((PreferencesXML)parent()).root, name());
        }

        /// <summary>
        /// Key names come back in document order. Settings without a name are skipped.
        /// </summary>
        public override string[] keysSpi()
        {
            return getChildSettingNames(root);
        }

        public override string[] childrenNamesSpi()
        {
            return getChildPreferenceNames(root);
        }

        public override void syncSpi()
            //throws java.util.prefs.BackingStoreException
        {
            // Nothing to do
        }

        public override void flushSpi()
            //throws java.util.prefs.BackingStoreException
        {
        }

      /*
         Helpers begin here.
      */

        private static XPath.Element getChildContainer(XPath.Element parent, string tag)
        {
            XPath.Element container = null;

            Iterator it = parent.children();
            while (it.hasNext())
            {
                XPath.Node n = (XPath.Node)it.next();

                // Scans only direct children. More than one match is treated as a corrupt
                // structure rather than picking the first, and no match returns null.
                if (n is XPath.Element && n.name().Equals(tag))
                {
                    if (container != null)
                    {
                        throw new java.lang.IllegalStateException("More than one container of type [" + tag + "] found.");
                    }
                    else
                    {
                        container = (XPath.Element)n;
                    }
                }
            }

            return container;
        }

        private static XPath.Element createChildContainer(XPath.Element parent, string tag)
        {
            // Refuses to create a second container with the same tag. This keeps the
            // single-container rule that getChildContainer enforces.
            XPath.Element container = getChildContainer(parent, tag);
            if (container != null)
            {
                throw new java.lang.IllegalStateException("Child container [" + tag + "] already exists.");
            }
            container = new XPath.Element(tag, CONFIG_NS);

            parent.add(container);

            return container;
        }

        private static void destroyChildContainer(XPath.Element parent, string tag)
        {
            // A container may only be removed once it is empty. destroyChild calls this only after
            // taking out its last child.
            XPath.Element container = getChildContainer(parent, tag);
            if (container == null)
            {
                throw new java.lang.IllegalStateException("Parent does not contain container of type [" + tag + "].");
            }
            if (container.parent() != parent)
            {
                throw new java.lang.IllegalStateException("Container parent does not match parent passed in.");
            }
            if (container.childCount() != 0)
            {
                throw new java.lang.IllegalStateException("Container to be destroyed isn't empty.");
            }
            parent.remove(container);
        }

        private static string getChildName(XPath.Element child)
        {

            // Returns null when the element has no "name" child. A name node must hold exactly one
            // text node, and a second name node throws.
            string name = null;

            Iterator it = child.children();
            while (it.hasNext())
            {
                XPath.Node n = (XPath.Node)it.next();

                if (n is XPath.Element && n.name().Equals("name"))
                {
                    XPath.Element nameNode = (XPath.Element)n;
                    if (nameNode.childCount() != 1)
                    {
                        throw new java.lang.IllegalStateException("The name node does not have a single child.");
                    }
                    if (!(nameNode.child(0) is XPath.Text))
                    {
                        throw new java.lang.IllegalStateException("The name node does not have a text child");
                    }
                    if (name != null)
                    {
                        throw new java.lang.IllegalStateException("Child has more than one name.");
                    }
                    else
                    {
                        XPath.Text textNode = (XPath.Text)nameNode.child(0);
                        name = textNode.value();
                    }
                }
            }

            return name;
        }

        private static XPath.Element getPreferenceRoot(XPath.Root doc)
        {
            XPath.Element root = null;

            Iterator it = doc.children();
            while (it.hasNext())
            {
                XPath.Node n = (XPath.Node)it.next();

                // Takes the first match and ignores any later top-level "Element" elements.
                if (n.name().Equals(PREFERENCE_NODE_TYPE) && n is XPath.Element)
                {
                    root = (XPath.Element)n;
                    break;
                }
            }
            return root;
        }

        private static XPath.Element getChildPreference(XPath.Element parent, string name)
        {
            return getChild(parent, name, PREFERENCE_NODE_TYPE);
        }

        private static XPath.Element getChildSetting(XPath.Element parent, string name)
        {
            return getChild(parent, name, SETTING_NODE_TYPE);
        }

        private static XPath.Element getChild(XPath.Element parent, string name, string tag)
        {
            XPath.Element preference = null;

            // For example, a setting named "theme" is looked up as a Property element inside the
            // "property" container whose name text is "theme".
            XPath.Element childContainer = getChildContainer(parent, tag.ToLower());
            if (childContainer != null)
            {
                Iterator it = childContainer.children();
                while (it.hasNext())
                {
                    XPath.Node n = (XPath.Node)it.next();

                    if (n is XPath.Element && n.name().Equals(tag))
                    {
                        XPath.Element child = (XPath.Element)n;
                        string childName = getChildName(child);
                        // Unnamed children never match. If two children share a name, the lookup
                        // throws instead of choosing one.
                        if (childName != null && childName.Equals(name))
                        {
                            if (preference != null)
                            {
                                throw new java.lang.IllegalStateException("More than one child with name [" + name + "] found.");
                            }
                            else
                            {
                                preference = (XPath.Element)n;
                            }
                        }
                    }
                }
            }
            return preference;
        }

        private static XPath.Element createChildPreference(XPath.Element parent, string name)
        {
            return createChild(parent, name, PREFERENCE_NODE_TYPE);
        }

        private static XPath.Element createChildSetting(XPath.Element parent, string name)
        {
            XPath.Element setting;
            setting = createChild(parent, name, SETTING_NODE_TYPE);

            // Add Value container and blank text child to setting node.
            XPath.Element value = new XPath.Element("value", CONFIG_NS);
            XPath.Text blank = new XPath.Text("");
            value.add(blank);

            setting.add(value);

            return setting;
        }

        private static XPath.Element createChild(XPath.Element parent, string name, string tag)
        {
            // Checking for an existing child first keeps names unique within a container, which
            // the lookups above depend on.
            if (getChild(parent, name, tag) != null)
            {
                throw new java.lang.IllegalStateException("Child [" + name + "] already exists.");
            }

            // The container is created lazily the first time a child of this type is added.
            XPath.Element container = getChildContainer(parent, tag.ToLower());
            if (container == null)
            {
                container = createChildContainer(parent, tag.ToLower());
            }

            // The new element gets only its name child here. createChildSetting adds the value
            // part afterwards.
            XPath.Element child = new XPath.Element(tag, CONFIG_NS);

            // Add name child to this node
            XPath.Element nameNode = new XPath.Element("name", CONFIG_NS);
            XPath.Text nameText = new XPath.Text(name);
            nameNode.add(nameText);

            child.add(nameNode);

            // Add new child to container.
            container.add(child);

            return child;
        }

        private static void destroyChildPreference(XPath.Element parent, string name)
        {
            destroyChild(parent, name, PREFERENCE_NODE_TYPE);
        }

        private static void destroyChildSetting(XPath.Element parent, string name)
        {
            destroyChild(parent, name, SETTING_NODE_TYPE);
        }

        private static void destroyChild(XPath.Element parent, string name, string tag)
        {
            // Get the element.
            XPath.Element child = getChild(parent, name, tag);

            // Delete the element.
            if (child != null)
            {
                // Checks that the element found still sits directly in this parent's container
                // before detaching it.
                if (!(child.parent() is XPath.Element))
                {
                    throw new java.lang.IllegalStateException("The parent of child is not an Element.");
                }
                if (child.parent() != getChildContainer(parent, tag.ToLower()))
                {
                    throw new java.lang.IllegalStateException("The parent of the child is not the container.");
                }
                XPath.Element childParent = (XPath.Element)child.parent();
                // Once the container has no children left it is removed. A container therefore
                // exists only while it holds at least one child.
                childParent.remove(child);

                // See if the container is now empty, if so delete it.
                if (childParent.childCount() == 0)
                {
                    destroyChildContainer(parent, tag.ToLower());
                }
            }
        }

        private static string getSettingValue(XPath.Element setting)
        {
            string value = null;

            // Get the text node that is the child of the value node of the setting.
            XPath.Text t = getSettingValueText(setting);
            if (t != null)
            {
                value = t.value();
            }

            return value;
        }

        private static void setSettingValue(XPath.Element setting, string value)
        {
            // Get the text node that is the child of the value node of the setting.
            XPath.Text t = getSettingValueText(setting);

            if (t != null)
            {
                t.value(value);
            }
        }

        private static XPath.Text getSettingValueText(XPath.Element setting)
        {
            XPath.Text text = null;

            Iterator it = setting.children();
            while (it.hasNext())
            {
                XPath.Node n = (XPath.Node)it.next();

                if (n is XPath.Element && n.name().Equals("value"))
                {
                    XPath.Element valueNode = (XPath.Element)n;
                    // Reading can change the document: a value element with no children gets an
                    // empty text node, so the value reads as "" rather than null.
                    if (valueNode.childCount() > 1)
                    {
                        throw new java.lang.IllegalStateException("Value does not have a single child.");
                    }
                    else if (valueNode.childCount() == 0)
                    {
                        valueNode.add(new XPath.Text(""));
                    }

                    if (valueNode.childCount() == 1)
                    {
                        if (!(valueNode.child(0) is XPath.Text))
                        {
                            throw new java.lang.IllegalStateException("Value does not have a Text child.");
                        }
                        // A setting with two value elements is rejected. When there is no value
                        // element at all, the method returns null and setSettingValue writes
                        // nothing.
                        if (text != null)
                        {
                            throw new java.lang.IllegalStateException("Setting has more than one value.");
                        }
                        else
                        {
                            text = (XPath.Text)valueNode.child(0);
                        }
                    }
                }
            }
            return text;
        }

        private static string[] getChildPreferenceNames(XPath.Element parent)
        {
            return getChildNames(parent, PREFERENCE_NODE_TYPE);
        }

        private static string[] getChildSettingNames(XPath.Element parent)
        {
            return getChildNames(parent, SETTING_NODE_TYPE);
        }

        private static string[] getChildNames(XPath.Element parent, string tag)
        {
            // Unnamed children are left out. When there is no container, the result is an empty
            // array.
            java.util.List childrenList = new java.util.ArrayList();

            XPath.Element preferenceContainer = getChildContainer(parent, tag.ToLower());
            if (preferenceContainer != null)
            {
                Iterator it = preferenceContainer.children();
                while (it.hasNext())
                {
                    XPath.Node n = (XPath.Node)it.next();

                    if (n is XPath.Element && n.name().Equals(tag))
                    {
                        string name = getChildName((XPath.Element)n);
                        if (name != null)
                        {
                            childrenList.add(name);
                        }
                    }
                }
            }

            string[] children = new string[childrenList.size()];
            children = (string[])childrenList.toArray(children);

            return children;
        }
    }
}
