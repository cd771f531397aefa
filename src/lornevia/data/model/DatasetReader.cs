/*
 * Builds a DataSet tree from XML. doRead skips to the first element, and readEntity then walks the
 * tree recursively, switching level at each step: dataset elements hold attribute elements, and
 * attribute elements that hold elements hold datasets. Each element's namespace selects an Infoset
 * from the Infospace, and a name with no definition gets one added while parsing. Every Infoset
 * changed this way is recorded in touched and reconfigured once, after parsing ends or fails.
 */
namespace lornevia.data.model {
    using java.io;
    using java.lang;
    using System = global::System;
    using java.text;
    using java.util;
    using com.ms.vjsharp.lang;
    using lornevia.xml;

    public partial class DatasetReader {
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public XmlReader reader;
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public Infospace infospace;
        
        /// <summary>
        /// Infosets that gained definitions during this parse; as a set it holds each one once,
        /// however many names that infoset gained.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public Set touched;
        
        /// <summary>
        /// Used when the stream ends inside an element; unlike Error, this message carries no line
        /// or position.
        /// </summary>
        private const string eofError = "unexpected end of stream.";
        
        /// <summary>
        /// Parse failure whose message ends with the reader's line and position at the moment it is
        /// created, e.g. "unexpected end of stream. (12,5)".
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(34)]
        [com.ms.vjsharp.cor.InnerAttribute()]
        private class Error : IOException {
            
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private DatasetReader owner;
            
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public Error(DatasetReader owner, string text) 
                    : base(((new StringBuffer()).append(text).append(" (").append(owner.reader.line()).append(",").append(owner.reader.position()).append(")")).ToString()) {
                this.owner = owner;
                if ((owner == null)) {
                    ObjectImpl.getClass(owner);
                }
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone() {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public static DataSet read(Reader reader, Infospace infospace) {
            DataSet set = read(new XmlReader(reader), infospace);

            return set;
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public static DataSet read(XmlReader reader, Infospace infospace) {
            DataSet set = ((DataSet)(new DatasetReader(reader, infospace)).doRead());
            
            return set;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public DatasetReader(XmlReader reader, Infospace infospace) {
            this.touched = new HashSet();
            this.reader = reader;
            this.infospace = infospace;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public virtual DataEntity doRead() {
            try {
                // Skips the prolog, comments and other non-element nodes until the first element
                // or the end of input.
                do {
                } 
                while ((this.reader.read() && (this.reader.nodeType() != XmlNodeType.Element)));
                if (this.reader.isEof()) {
                    throw new Error(this, "unexpected end of stream.");
                }
                return this.readEntity(true);
            }
            finally {
                // Runs whether the parse succeeded or threw, so definitions added up to that point
                // are applied to their infosets even on failure.
                Iterator it = this.touched.iterator();
                for (; it.hasNext(); ) {
                    ((Infoset)(it.next())).reconfigure();
                }
            }
        }
        
        private DataEntity createDataEntity(EntityDefinition def) {
            // Null when no definition exists, which is the case for an unknown attribute name
            // until its content shows what kind it is.
            if ((def == null)) {
                return null;
            }
            Infoset infoset = def.getInfoset();
            if ((def is AttributeDefinition)) {
                return infoset.createDataAttribute(((AttributeDefinition)(def)), 0);
            }
            return infoset.createDataSet(((DataSetDefinition)(def)));
        }
        
        private void addChild(DataEntity parent, DataEntity child) {
            // A sequence collects its child datasets in order; any other parent is taken as a
            // dataset, and the child is stored in it as one of its attributes.
            if ((parent is SequenceAttribute)) {
                ((DataAttribute)(parent)).add(child);
            }
            else {
                ((DataSet)(parent)).set(((DataAttribute)(child)));
            }
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        private DataEntity readEntity(bool isDataset) {
            // Always true, so each child is read at the level opposite its parent's: isDataset ^
            // true flips the flag.
            bool unnamedGroups = true;
            string ns = this.reader.@namespace();
            Infoset infoset = this.infospace.getInfosetByNamespace(ns);
            if ((infoset == null)) {
                // No infoset is registered for this namespace, so one is resolved from the
                // element's prefix and namespace.
                infoset = this.resolveInfoset(this.reader.prefix(), ns);
            }
            string name = this.reader.localName();
            EntityDefinition entityDef;
            if (isDataset) {
                entityDef = infoset.getDataSetDefinition(name);
            }
            else {
                entityDef = infoset.getAttributeDefinition(name);
            }
            // Unknown dataset names are defined at once; unknown attribute names wait until their
            // content is seen.
            if (((entityDef == null) 
                        && isDataset)) {
                entityDef = infoset.addDataSetDefinition(name, null);
                this.touched.add(infoset);
            }
            DataEntity entity = this.createDataEntity(entityDef);
            string value = null;
            // An empty element has no content; for an unknown attribute this returns null, and the
            // parent drops it without adding a definition.
            if (this.reader.isEmptyElement()) {
				return entity;
            }
            while (true) {
                if ((this.reader.read() == false)) {
                    throw new IOException(eofError);
                }
                XmlNodeType type = this.reader.nodeType();
                if ((type == XmlNodeType.Element)) {
                    // An unknown attribute that has element children is defined here as one that
                    // holds children, then built so that those children can be added to it.
                    if ((entityDef == null)) {
                        entityDef = infoset.addAttributeDefinition(name, 0, 512, 0, 2147483647);
                        this.touched.add(infoset);
                        entity = this.createDataEntity(entityDef);
                    }
                    DataEntity child = this.readEntity((isDataset ^ unnamedGroups));
                    // Null children come from empty unknown attributes and are dropped.
                    if ((child == null)) {
                        continue;
                    }
                    this.addChild(entity, child);
                }
                else {
                    if ((type == XmlNodeType.EndElement)) {
                        if ((isDataset == false)) {
                            // An unknown text-only attribute is defined at its end tag and given
                            // the raw text, which is null if there was none; a known attribute has
                            // its value parsed through DataReader.
                            if ((entityDef == null)) {
                                entityDef = infoset.addAttributeDefinition(name, 0, 256, 0, 1);
                                entity = this.createDataEntity(entityDef);
                                this.touched.add(infoset);
                                ((DataAttribute)(entity)).add(value);
                            }
                            else {
                                try {
                                    DataReader.readAttributeValue(((DataAttribute)(entity)), value);
                                }
                                catch (ParseException e) {
                                    // Parse errors are rethrown as Error, carrying the reader's
                                    // line and position.
                                    throw new Error(this, (e).ToString());
                                }
                            }
                        }
                        break;
                    }
                    // Text inside a dataset is ignored; inside an attribute, each text or CDATA
                    // node replaces value, so only the last one before the end tag is kept.
                    if ((isDataset == false)) {
                        if (((type == XmlNodeType.CDATA) 
                                    || (type == XmlNodeType.Text))) {
                            value = this.reader.value();
                        }
                    }
                }
            }
            return entity;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return ObjectImpl.jloToString(this);
        }
    }
}
