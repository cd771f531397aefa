/*
 * Acts as the registry that ties prefixes, namespace URIs and infosets together and resolves
 * qualified names and numeric tags to their definitions. Each infoset is recorded three ways under
 * one lock: in the prefix map, in an insertion-ordered list, and as a prefix binding in the
 * namespace manager. Lookups by URI go through that binding to a prefix and then to the map.
 * Attribute definitions from all infosets are merged into one tag-keyed map by reconfigure. The
 * constructor builds a base infoset, then the null data set and node from its "Null" definition,
 * and the static Current property caches one shared instance.
 */
using System;
using java.lang;
using java.util;
using lornevia.xml;
using lornevia.xml.xpath;
namespace lornevia.data.model
{
    
    
    public class Infospace
    {
        
        /// <summary>
        /// Guards the namespace manager and the list so that the three registrations made by
        /// createInfoset and addInfoset appear together; the two maps are concurrent maps, and some
        /// reads use them without this lock.
        /// </summary>
        private readonly object @lock;
        
        /// <summary>
        /// Prefix to Infoset; the only route from a resolved prefix to its infoset.
        /// </summary>
        private readonly Map infosets;
        
        private readonly XmlNameTable nameTable;
        
        private readonly XmlNamespaceManager nsman;
        
        private readonly string baseUri;
        
        /// <summary>
        /// Shared instances built from the base infoset's "Null" data set definition.
        /// </summary>
        public readonly DataSet nullDataSet;
        
        public readonly DataNode nullDataNode;
        
        /// <summary>
        /// Same infosets in registration order, backing get(int) and iterator(); the base infoset
        /// is registered first and so sits at index 0.
        /// </summary>
        private readonly List infolist;
        
        /// <summary>
        /// Tag to AttributeDefinition across every infoset; it is filled only by reconfigure.
        /// </summary>
        private readonly Map attributes;
        
        private readonly PrivateGroupManager privateDictionary;
        
        /// <summary>
        /// Cache behind Current; volatile so a value written by one thread is seen by others.
        /// </summary>
        private static volatile Infospace _current;
        
        public Infospace()
        {
            this.@lock = new object();
            // Map of {String prefix -> Infoset}
            this.infosets = new java.util.concurrent.ConcurrentHashMap();
            this.infolist = new ArrayList();
            // Map of {Integer tag -> AttributeDefinition}
            this.attributes = new java.util.concurrent.ConcurrentHashMap();
            this.nameTable = new XmlNameTable();
            this.nsman = new XmlNamespaceManager(this.nameTable);
            // The base URI is kept as the instance returned by the name table.
            this.baseUri = this.nameTable.add("http://www.modelvendor.example/lornevia/2003/datamodel");
            // Reserve some common text strings
            this.nameTable.add("xml");
            this.nameTable.add("http://www.w3.org/XML/1998/namespace");
            this.nameTable.add("base");
            this.nameTable.add("http://www.modelvendor.example/lornevia/2003/datamodel");
            this.nameTable.add("Nodes");
            this.nameTable.add("infoset");
            this.nameTable.add("name");
            this.nameTable.add("module");
            this.nameTable.add("mandatoriness");
            this.nameTable.add("queriable");
            this.nameTable.add("set");
            this.nameTable.add("rank");
            this.nameTable.add("node");
            this.nameTable.add("parent");
            this.nameTable.add("attribute");
            this.nameTable.add("tag");
            this.nameTable.add("family");
            this.nameTable.add("occurs");
            this.nameTable.add("type");
            this.nameTable.add("vr");
            // Enumerated DataEntity properties
            int i;
            // Adds the names of the nine DataEntity.Property values 0 through 8 to the name table.
            for (i = 0; (i <= 8); i++)
            {
                DataEntity.Property property = DataEntity.Property.fromIntValue(i);
                this.nameTable.add(property.ToString());
            }
            // Create base infoset and null instances
            Infoset baseInfoset = this.createInfoset("base", this.baseUri);
            baseInfoset.reconfigure();
            this.nullDataSet = new DataSet(baseInfoset.getDataSetDefinition("Null"));
            this.nullDataNode = new DataNode(baseInfoset.getDataSetDefinition("Null"));
            // Create on-demand private-tag resolver
            this.privateDictionary = new PrivateGroupManager(this);
        }
        
        public virtual XmlNameTable getNameTable()
        {
            return this.nameTable;
        }
        
        public virtual XmlNamespaceManager getNamespaceManager()
        {
            return this.nsman;
        }
        
        public virtual string getBaseURI()
        {
            return this.baseUri;
        }
        
        public virtual string getNamespace(string prefix)
        {
            lock (this.@lock)
            {
                // The prefix is looked up through the name table before the namespace manager is
                // asked.
                return this.nsman.lookupNamespace(this.nameTable.get(prefix));
            }
        }
        
        public virtual string getPrefix(string uri)
        {
            // The URI is normalized the same way it was when registered, so a URN with a
            // comma-separated part finds the same prefix as its stripped form.
            string urn = this.stripAssemblyFromUrn(uri);
            lock (this.@lock)
            {
                return this.nsman.lookupPrefix(this.nameTable.get(urn));
            }
        }
        
        public virtual int size()
        {
            // Counts the prefix map without taking the lock.
            return this.infosets.size();
        }
        
        public virtual Infoset get(int index)
        {
            lock (this.@lock)
            {
                return ((Infoset)(this.infolist.get(index)));
            }
        }
        
        public virtual Infoset get(string uri)
        {
            // Resolves URI to prefix through the namespace manager, then prefix to infoset; null
            // when the URI has no binding.
            string prefix = this.getPrefix(uri);
            return ((prefix == null) 
                        ? null
                        : ((Infoset)(this.infosets.get(prefix))));
        }
        
        public virtual bool contains(Infoset infoset)
        {
            lock (this.@lock)
            {
                return this.infolist.contains(infoset);
            }
        }
        
        public virtual Iterator iterator()
        {
            // Returns a read-only view of the live list, taken without the lock, so it reflects
            // later registrations rather than a snapshot.
            return Collections.unmodifiableList(this.infolist).iterator();
        }
        
        public virtual Infoset createInfoset(string prefix, string urn)
        {
            lock (this.@lock)
            {
                // Checks run in order: null prefix, reserved prefix, bound prefix, then the URN
                // fallback and the namespace collision test; every failure throws before any of
                // the three registrations, so a rejected call leaves nothing behind.
                if ((prefix == null))
                {
                    throw new IllegalArgumentException();
                }
                else if (prefix.ToLower().StartsWith("xml", StringComparison.Ordinal) 
                            || prefix.Equals(""))
                {
                    throw new IllegalArgumentException("Reserved prefix.");
                }
                else if ((this.nsman.lookupNamespace(this.nameTable.get(prefix)) != null))
                {
                    throw new IllegalArgumentException("Prefix collision.");
                }
                else if ((urn == null) 
                            || urn.Equals(""))
                {
                    // We need to use *something* as "the URN".
                    urn = ("@@@anonymous@@@" + this.infosets.size());
                }
                string uri = this.stripAssemblyFromUrn(urn);
                // The collision test uses the stripped URI, after the prefix checks; a generated
                // URN equal to one already bound also lands here.
                if ((this.getInfosetByNamespace(uri) != null))
                {
                    // We don't allow creation of an anonymous namespace collision.
                    throw new IllegalStateException("Anonymous namespace collision.");
                }
                // Assert. The prefix does not exist in the namespace and the urn
                // does not match a namespace. This is all we need to know to add 
                // a new infoset.
                Infoset infoset = this.newInfoset(uri);
                // Map, list and namespace binding are updated together under the lock; lookups by
                // URI depend on the binding and lookups by prefix on the map.
                this.infosets.put(prefix, infoset);
                this.infolist.add(infoset);
                this.nsman.addNamespace(prefix, uri);
                return infoset;
            }
        }
        
        /// <summary>
        /// Binds a prefix to an infoset of this infospace that was made by its own constructor (an
        /// infoset read from a resource), so that documents of its namespace resolve to it. The
        /// prefix and the namespace must both be free.
        /// </summary>
        public virtual void addInfoset(string prefix, Infoset infoset)
        {
            lock (this.@lock)
            {
                // Only infosets whose infospace is this one are accepted.
                if ((prefix == null) || (infoset.getInfospace() != this))
                {
                    throw new IllegalArgumentException();
                }
                else if ((this.nsman.lookupNamespace(this.nameTable.get(prefix)) != null))
                {
                    throw new IllegalArgumentException("Prefix collision.");
                }
                else if ((this.getInfosetByNamespace(infoset.getNamespace()) != null))
                {
                    throw new IllegalStateException("Namespace collision.");
                }
                this.infosets.put(prefix, infoset);
                this.infolist.add(infoset);
                this.nsman.addNamespace(prefix, infoset.getNamespace());
            }
        }
        
        private string stripAssemblyFromUrn(string urn)
        {
            // Cuts from the first comma up to the first slash: "urn:a.b.C, X/doc.xml" becomes
            // "urn:a.b.C/doc.xml"; a URN without a comma is returned unchanged.
            int i = urn.IndexOf(',');
            return ((i >= 0) 
                        ? (urn.Substring(0, i) 
                                + urn.Substring(urn.IndexOf('/')))
                        : urn);
        }
        
        /// <summary>
        /// Creates the infoset of a namespace that a document refers to, read from its infoset
        /// document: the location set by the preference "Infospace@" + urn (a file: or http: URL
        /// or a resource name), by default the URN itself, which names the document as the
        /// resource beside a class ("urn:lornevia.data.Config/config.xml" is the resource
        /// config.xml beside lornevia.data.Config). Returns null when there is no such document.
        /// </summary>
        public virtual Infoset loadInfoset(string prefix, string urn)
        {
            // A missing prefix or URN yields null rather than an exception.
            if ((prefix == null) || (urn == null))
            {
                return null;
            }
            string uri = this.stripAssemblyFromUrn(urn);
            // The preference key uses the stripped URI, so both forms of a URN share one setting.
            string location = lornevia.util.Preference.getString(Class.FromType(typeof(Infospace)), ("Infospace@" + uri), null);
            if ((location == null))
            {
                location = uri;
            }
            java.io.Reader reader;
            try
            {
                reader = lornevia.util.Preference.getReader(Class.FromType(typeof(Infospace)), location);
            }
            catch (java.lang.Exception)
            {
                return null;
            }
            try
            {
                // createInfoset applies all its prefix and namespace checks here, so a taken
                // prefix or bound namespace throws rather than returning null.
                Infoset infoset = this.createInfoset(prefix, uri);
                InfosetReader.read(infoset, reader);
                return infoset;
            }
            finally
            {
                // The reader is closed whether reading succeeds or throws.
                reader.close();
            }
        }
        
        /// <summary>
        /// Makes an infoset bound to this infospace without registering it; it is found by lookups
        /// only after createInfoset or addInfoset records it.
        /// </summary>
        public virtual Infoset newInfoset(string urn)
        {
            return new Infoset(this, urn);
        }
        
        public virtual Infoset getInfosetByNamespace(string uri)
        {
            string prefix = this.getPrefix(uri);
            return ((prefix == null) 
                        ? null
                        : ((Infoset)(this.infosets.get(prefix))));
        }
        
        public virtual Infoset getInfosetByPrefix(string prefix)
        {
            // Reads the concurrent map without the lock; a null prefix gives null.
            return ((prefix == null) 
                        ? null
                        : ((Infoset)(this.infosets.get(prefix))));
        }
        
        public virtual string getPrefix(Infoset infoset)
        {
            lock (this.@lock)
            {
                // Rejects infosets that belong to another infospace before looking up the prefix
                // of the infoset's namespace.
                if (!((infoset.getInfospace() == this)))
                {
                    throw new IllegalArgumentException("Foreign infoset.");
                }
                return this.nsman.lookupPrefix(infoset.getNamespace());
            }
        }
        
        public virtual void updateNamespace(Infoset infoset, string newUri)
        {
            // Assert.
            lock (this.@lock)
            {
                if (!((infoset.getInfospace() == this)))
                {
                    throw new IllegalArgumentException("Unknown infoset.");
                }
                
                // getPrefix takes the same lock again while it is held; C# locks are reentrant, so
                // this does not block.
                string prefix = this.getPrefix(infoset);
                string uri = this.stripAssemblyFromUrn(newUri);
                Infoset collided = this.getInfosetByNamespace(uri);
                // If the new URI already maps to this same infoset nothing changes; if it maps to
                // another one the call throws and the old binding stays.
                if ((collided == infoset))
                {
                    // Nothing to do. Update is an identity function.
                    return;
                }
                else if ((collided != null))
                {
                    // Disallow namespace collisions because this has the same impact
                    // on defined attributes.
                    throw new IllegalArgumentException("Namespace collision.");
                }
                // Assert. This infoset was originally anonymous and is still the 
                // only infoset in the context with this namespace.
                this.nsman.removeNamespace(prefix, infoset.getNamespace());
                // The old binding is removed before the new one is added; the prefix map is
                // untouched, so prefix lookups still return the same infoset.
                this.nsman.addNamespace(prefix, uri);
            }
        }
        
        public virtual void reconfigure(Map additions)
        {
            lock (this.@lock)
            {
                // Each entry maps an Integer tag to an AttributeDefinition. An unused tag is
                // taken; the same instance again is a no-op; a different instance replaces the
                // current one only under the rule below, otherwise the existing definition is kept
                // and an error is logged.
                Iterator it = additions.entrySet().iterator();
                while (it.hasNext())
                {
                    // Binding ID => AttributeDefinition
                    Map.Entry entry = ((Map.Entry)(it.next()));
                    Integer key = ((Integer)(entry.getKey()));
                    AttributeDefinition value = ((AttributeDefinition)(entry.getValue()));
                    AttributeDefinition replace = ((AttributeDefinition)(this.attributes.get(key)));
                    if ((replace == null))
                    {
                        this.attributes.put(key, value);
                    }
                    else if ((value != replace))
                    {
                        // A private attribute will replace a public place-holder.
                        if ((value.getName().Equals(replace.getName()) 
                                    && (value.isPrivate() 
                                    && (replace.isPrivate() 
                                    && ((value.getTypeCode() == 512) 
                                    && (replace.getTypeCode() == 1))))))
                        {
                            this.attributes.put(key, value);
                        }
                        else
                        {
                            // The logged message names both definitions as prefix:name around the
                            // formatted tag, in the form "'p:A' tag [...] is already defined by
                            // 'q:B'.".
                            StringBuffer messageText = new StringBuffer("'");
                            messageText.append(this.getPrefix(value.getInfoset().getNamespace()));
                            messageText.append(':');
                            messageText.append(value.getName());
                            messageText.append("' tag [");
                            messageText.append(InfosetWriter.formatTag(value));
                            messageText.append("] is already defined by '");
                            messageText.append(this.getPrefix(replace.getInfoset().getNamespace()));
                            messageText.append(':');
                            messageText.append(replace.getName());
                            messageText.append("'.");
                            lornevia.util.Logger.getLogger("lornevia.data.model").error(messageText);
                        }
                    }
                }
            }
        }
        
        public virtual AttributeDefinition getAttributeDefinition(int tag)
        {
            // The int is boxed to Integer to match the map's keys.
            return ((AttributeDefinition)(this.attributes.get(new Integer(tag))));
        }
        
        public virtual AttributeDefinition getAttributeDefinition(string qname)
        {
            int colon;
            Infoset infoset;
            if ((qname == null))
            {
                return null;
            }
            // Splits at the first colon; no colon (-1) or a leading colon (0) gives null, and
            // "p:Name" looks up "Name" in the infoset registered under "p".
            colon = qname.IndexOf(':');
            if ((colon <= 0))
            {
                return null;
            }
            infoset = this.getInfosetByPrefix(qname.Substring(0, colon));
            return ((infoset == null) 
                        ? null
                        : infoset.getAttributeDefinition(qname.Substring((colon + 1))));
        }
        
        public virtual ModuleDefinition getModuleDefinition(string qname)
        {
            int colon;
            Infoset infoset;
            if ((qname == null))
            {
                return null;
            }
            // Same split and null cases as getAttributeDefinition(string).
            colon = qname.IndexOf(':');
            if ((colon <= 0))
            {
                return null;
            }
            infoset = this.getInfosetByPrefix(qname.Substring(0, colon));
            return ((infoset == null) 
                        ? null
                        : infoset.getModuleDefinition(qname.Substring((colon + 1))));
        }
        
        public virtual DataSetDefinition getDataSetDefinition(string qname)
        {
            int colon;
            Infoset infoset;
            if ((qname == null))
            {
                return null;
            }
            // Same split and null cases as getAttributeDefinition(string).
            colon = qname.IndexOf(':');
            if ((colon <= 0))
            {
                return null;
            }
            infoset = this.getInfosetByPrefix(qname.Substring(0, colon));
            return ((infoset == null) 
                        ? null
                        : infoset.getDataSetDefinition(qname.Substring((colon + 1))));
        }
        
        public virtual EntityDefinition getEntityDefinition(string qname)
        {
            int colon;
            Infoset infoset;
            string name;
            EntityDefinition dad;
            if ((qname == null))
            {
                return null;
            }
            colon = qname.IndexOf(':');
            if ((colon <= 0))
            {
                return null;
            }
            infoset = this.getInfosetByPrefix(qname.Substring(0, colon));
            if ((infoset == null))
            {
                return null;
            }
            name = qname.Substring((colon + 1));
            // An attribute definition takes precedence; the data set definition of the same local
            // name is returned only when no attribute has it.
            dad = infoset.getAttributeDefinition(name);
            return ((dad == null) 
                        ? infoset.getDataSetDefinition(name)
                        : dad);
        }
        
        public virtual DataAttribute createDataAttribute(string qname)
        {
            // Type code 0 is passed when none is given; the infoset decides what it means.
            return this.createDataAttribute(qname, 0);
        }
        
        public virtual DataAttribute createDataAttribute(string qname, int typeCode)
        {
            AttributeDefinition dad = this.getAttributeDefinition(qname);
            if ((dad == null))
            {
                // An unresolved name throws NoSuchElementException, whereas an unknown tag in
                // createDataAttribute(int, int) throws IllegalArgumentException.
                throw new NoSuchElementException("Unresolved qualified name.");
            }
            return this.createDataAttribute(dad, typeCode);
        }
        
        public virtual DataAttribute createDataAttribute(int tag)
        {
            return this.createDataAttribute(tag, 0);
        }
        
        public virtual DataAttribute createDataAttribute(int tag, int typeCode)
        {
            // Assert.
            AttributeDefinition definition = this.getAttributeDefinition(tag);
            if ((definition == null))
            {
                throw new IllegalArgumentException("Unknown attribute definition.");
            }
            return this.createDataAttribute(definition, typeCode);
        }
        
        public virtual DataAttribute createDataAttribute(AttributeDefinition definition)
        {
            return this.createDataAttribute(definition, 0);
        }
        
        public virtual DataAttribute createDataAttribute(AttributeDefinition definition, int typeCode)
        {
            if ((definition == null))
            {
                throw new NullPointerException("Definition can not be null.");
            }
            // Assert.
            Infoset infoset = definition.getInfoset();
            // A definition from another infospace is refused; creation is then delegated to the
            // definition's own infoset.
            if (!((infoset.getInfospace() == this)))
            {
                throw new IllegalArgumentException("Unknown attribute definition.");
            }
            return infoset.createDataAttribute(definition, typeCode);
        }
        
        public virtual DataSet createDataSet(string qname)
        {
            DataSetDefinition definition = this.getDataSetDefinition(qname);
            if ((definition == null))
            {
                throw new NoSuchElementException("Unresolved qualified name.");
            }
            return this.createDataSet(definition);
        }
        
        public virtual DataSet createDataSet(DataSetDefinition definition)
        {
            if ((definition == null))
            {
                throw new NullPointerException("Definition can not be null.");
            }
            // Assert.
            Infoset infoset = definition.getInfoset();
            // Same ownership check as for attribute definitions.
            if (!((infoset.getInfospace() == this)))
            {
                throw new IllegalArgumentException("Unknown data set definition.");
            }
            return infoset.createDataSet(definition);
        }
        
        public virtual XPathContext createXPathContext()
        {
            // Built on this infospace's namespace manager, so XPath prefixes resolve through the
            // registered bindings.
            return new XPathContext(this.getNamespaceManager());
        }
        
        public PrivateGroupManager getPrivateGroupDictionary()
        {
            return this.privateDictionary;
        }
        
        public static Infospace Current
        {
            get
            {
                // Create our "current" infospace
                if ((_current != null))
                {
                    return _current;
                }
                Infospace dataModel = lornevia.core.ContextBroker.infospace();
                _current = dataModel;
                return dataModel;
            }
        }
    }
}
