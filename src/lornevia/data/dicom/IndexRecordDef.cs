/*
 * Holds a tree of DICOM directory record definitions loaded from XML. readIndexModel reads the
 * whole text, parses it, and builds the root from the top element. readRecord then recurses
 * through nested record elements, collecting each element's attribute tags, types and keys into
 * setTags. Callers walk the tree through the getters. They can find a node by record name, or by a
 * SOP class or modality listed in its iods, with a depth-first search that returns the first
 * match.
 */
using System;
using System.Collections;
//------------------------------------------------------------------------------
using com.ms.vjsharp.cor;
//------------------------------------------------------------------------------
namespace lornevia.data.dicom {
public class IndexRecordDef
{
    public const int ATTRIB_TYPE_1 = 1;
    public const int ATTRIB_TYPE_2 = 2;
    public const int ATTRIB_TYPE_3 = 3;
    private static lornevia.data.dicom.IndexRecordDef rootIndexDef = null;
    public readonly System.String recordName;
    
    private System.String datasetName;
    private lornevia.data.dicom.IndexRecordDef parent;
    private java.util.ArrayList children = new java.util.ArrayList();
    private int[] recordTags;
    private int[] recordTagTypes;
    private int[] keyTags;
    /// <summary >
    /// List of supported DICOM "(sop)Class UIDs"
    /// </summary>
    private System.String[] iods;
    
    /// <summary>
    /// Cache of keyTags and recordTags as a set of Integer. It is built on the first getAllTags
    /// call and cleared by setTags.
    /// </summary>
    private java.util.HashSet allTags = null;
    
    private IndexRecordDef(System.String name) : base()
    {
        recordName = name;
    }
    
    //---------------------------------------------------
    public virtual lornevia.data.dicom.IndexRecordDef addChild(System.String name)
    {
        // Creates the child, appends it to children and links it back to this node as its parent.
        lornevia.data.dicom.IndexRecordDef def = new lornevia.data.dicom.IndexRecordDef(name);
        children.add(def);
        def.parent = this;
        return def;
    }
    
    //---------------------------------------------------
    public virtual System.String getDatasetName() {
        return datasetName;
    }

    //---------------------------------------------------
    public virtual int[] getKeys() {
        // Returns the internal array itself, so changes made by a caller affect this definition.
        return keyTags;
    }

    //---------------------------------------------------
    public virtual int[] getTags() {
        return recordTags;
    }

    //---------------------------------------------------
    public virtual lornevia.data.dicom.IndexRecordDef getParent() {
        return parent;
    }

    //---------------------------------------------------
    public virtual java.util.ArrayList getChildRecords() {
        return children;
    }

    //---------------------------------------------------
    public virtual java.util.Set getAllTags() {
        // Needs setTags to have run, since keyTags and recordTags are null before that. Key tags
        // are also added to recordTags by readRecord, so the set holds each tag once.
        if (allTags == null) {
            allTags = new java.util.HashSet(keyTags.Length + recordTags.Length);
            for (int i = 0; i < keyTags.Length; i++) {
                allTags.add(new java.lang.Integer(keyTags[i]));
            }
            for (int i = 0; i < recordTags.Length; i++) {
                allTags.add(new java.lang.Integer(recordTags[i]));
            }
        }
        return allTags;
    }

    /// <summary >
    /// Sets the SOP classes supported by the datasets
    /// </summary>
    //---------------------------------------------------
    public virtual void  setIODs(System.String iodList)
    {
        // Splits the list on '/'. For example, "a/b" gives iods of {"a", "b"}. The array is sized
        // from countTokens before filling.
        lornevia.util.Tokenizer tk = new lornevia.util.Tokenizer(iodList, "/");
        int cnt = tk.countTokens();
        iods = new System.String[cnt];
        for (int i = 0; tk.hasMoreTokens(); i++) {
            iods[i] = tk.nextToken();
        }
    }

    //---------------------------------------------------
    public virtual void  setTags(java.util.ArrayList tags, java.util.ArrayList types, 
                                 java.util.ArrayList keys)
    {
        // Each list must hold java.lang.Integer values. Resetting allTags makes the next
        // getAllTags rebuild from the new arrays.
        recordTags = new int[tags.size()];
        for (int i = 0; i < recordTags.Length; i++) {
            recordTags[i] = ((java.lang.Integer)tags.get(i)).intValue();
        }
        recordTagTypes = new int[types.size()];
        for (int i = 0; i < recordTagTypes.Length; i++) {
            recordTagTypes[i] = ((java.lang.Integer)types.get(i)).intValue();
        }
        keyTags = new int[keys.size()];
        for (int i = 0; i < keyTags.Length; i++) {
            keyTags[i] = ((java.lang.Integer)keys.get(i)).intValue();
        }
        allTags = null;
    }
    
    /// <summary >
    /// Reads a directory index model: nested record elements, each with a name, the data set
    /// definition its records are read into, the SOP classes or modalities it stands for
    /// ("uid/uid") and its attributes, each with a hexadecimal tag, a type (1, 2 or 3) and
    /// whether it is a key of the record. The root element is the file-set root.
    /// </summary>
    //---------------------------------------------------
    public static lornevia.data.dicom.IndexRecordDef readIndexModel(java.io.Reader input)
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        // The reader is drained character by character into a string, and it is closed before the
        // XML is parsed.
        for (int c = input.read(); c >= 0; c = input.read()) {
            text.Append((char) c);
        }
        input.close();
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        document.LoadXml(text.ToString());
        System.Xml.XmlElement top = document.DocumentElement;
        lornevia.data.dicom.IndexRecordDef root = new lornevia.data.dicom.IndexRecordDef(top.GetAttribute("name"));
        readRecord(root, top);
        // The root of the most recently read model is kept in a static field.
        rootIndexDef = root;
        return root;
    }
    
    private static void  readRecord(lornevia.data.dicom.IndexRecordDef def, System.Xml.XmlElement element)
    {
        // A missing dataset attribute gives an empty dataset name. When iods is absent, iods stays
        // null.
        def.datasetName = element.GetAttribute("dataset");
        if (element.HasAttribute("iods")) {
            def.setIODs(element.GetAttribute("iods"));
        }
        java.util.ArrayList tags = new java.util.ArrayList();
        java.util.ArrayList types = new java.util.ArrayList();
        java.util.ArrayList keys = new java.util.ArrayList();
        foreach (System.Xml.XmlNode node in element.ChildNodes) {
            System.Xml.XmlElement child = node as System.Xml.XmlElement;
            if (child == null) {
                continue;
            }
            if (child.Name == "attribute") {
                // Tags are parsed as hexadecimal, so "1A" gives 26. Types are parsed as decimal.
                // Only the exact value "true" marks a key.
                java.lang.Integer tag = new java.lang.Integer(System.Convert.ToInt32(child.GetAttribute("tag"), 16));
                tags.add(tag);
                types.add(new java.lang.Integer(System.Convert.ToInt32(child.GetAttribute("type"))));
                if (child.GetAttribute("key") == "true") {
                    keys.add(tag);
                }
            } else if (child.Name == "record") {
                // Child records are read and attached before setTags runs for this element, so
                // children end up in document order.
                readRecord(def.addChild(child.GetAttribute("name")), child);
            }
        }
        def.setTags(tags, types, keys);
    }
    
    //---------------------------------------------------
    public virtual int[] getTagTypes() {
        return recordTagTypes;
    }
    
    //---------------------------------------------------
    public virtual lornevia.data.dicom.IndexRecordDef getDefinition(System.String name) {
        // Depth-first search in document order using ordinal comparison. This node is tested
        // first, then each child subtree, and the loop stops at the first match.
        if (System.String.CompareOrdinal(recordName, name) == 0) {
            return this;
        } else {
            lornevia.data.dicom.IndexRecordDef def = null;
            for (int i = 0; def == null && i < children.size(); def = ((lornevia.data.dicom.IndexRecordDef)
                         children.get(i)).getDefinition(name), i++) ;
            return def;
        }
    }
    
    /// <summary >
    /// Lookup up this and all child IndexRecordDef for a given sopClass given by its uid
    /// </summary>
    /// <param name="sopClass">SOP class UID which will match any (sop)ClassUID iod found 
    //                        in IndexRecordDef iod list</param>
    /// <returns>IndexRecordDef for a given sopClass</returns>
    //---------------------------------------------------
    public virtual lornevia.data.dicom.IndexRecordDef getDefinition(System.String sopClass, System.String
         modality) {
        lornevia.data.dicom.IndexRecordDef def = null;
        // A node matches when either the SOP class or the modality equals one of its iods entries.
        // A null argument is ignored, and a node without iods only passes the search on to its
        // children.
        for (int i = 0; iods != null && i < iods.Length; i++) {
            if ((sopClass != null && System.String.CompareOrdinal(sopClass, iods[i]) == 0)
                    || (modality != null && System.String.CompareOrdinal(modality, iods[i]) == 0)) {
                return this;
            }
        }
        for (int i = 0; def == null && i < children.size(); def = ((lornevia.data.dicom.IndexRecordDef)
                     children.get(i)).getDefinition(sopClass, modality), i++) ;
        return def;
    }
}

}
