namespace lornevia.application.data.utilities {
    using System;
    public sealed partial class C4XmlUtil {
        /// <summary>
        /// Tag of the attribute that refers a node to its DICOM file.
        /// </summary>
        private const int DICOM_REFERENCE_TAG = 0x20075082;

        /// <summary>
        /// Tag of the pixel data, to which a non-DICOM image file is referred.
        /// </summary>
        private const int PIXEL_DATA_TAG = 0x7FE00010;

        /// <summary>
        /// Builds a C4 XML document with one IMAGE per file, each referring to its pixel data as a
        /// file of the type it maps to.
        /// </summary>
        public static System.String createNonDicomFilesXml(java.util.Hashtable file2TypeTable) {
            java.util.List references = new java.util.ArrayList();
            for (java.util.Iterator it = file2TypeTable.entrySet().iterator(); it.hasNext(); ) {
                java.util.Map.Entry entry = (java.util.Map.Entry) it.next();
                System.String file = com.ms.vjsharp.lang.StringImpl.replace((System.String) entry.getKey(), '\\', '/');
                references.add(lornevia.data.DataReference.build((lornevia.data.DataReference.Type) entry.getValue(), lornevia.data.DataReference.Scheme.FILE, file));
            }
            return C4XmlUtil.createXml(references, "IMAGE", "R", PIXEL_DATA_TAG);
        } //method createNonDicomFilesXml

        /// <summary>
        /// Builds a C4 XML document with one IMAGE per bulk, each referring to its pixel data as a
        /// memory object of the type it maps to, the bulk's text being the data.
        /// </summary>
        public static System.String createNonDicomBulksXml(java.util.Hashtable bulk2TypeTable) {
            java.util.List references = new java.util.ArrayList();
            for (java.util.Iterator it = bulk2TypeTable.entrySet().iterator(); it.hasNext(); ) {
                java.util.Map.Entry entry = (java.util.Map.Entry) it.next();
                references.add(lornevia.data.DataReference.buldMemoryReference((lornevia.data.DataReference.Type) entry.getValue(), entry.getKey().ToString()));
            }
            return C4XmlUtil.createXml(references, "IMAGE", "R", PIXEL_DATA_TAG);
        } //method createNonDicomBulksXml

        /// <summary>
        /// Builds a C4 XML document with one element of the given level (IMAGE, SERIES, ...) per
        /// file, each referring to its DICOM file.
        /// </summary>
        public static System.String createDicomXmlString(System.String[] files, System.String level) {
            java.util.List references = new java.util.ArrayList();
            for (int i = 0; i < files.Length; ++i) {
                System.String file = com.ms.vjsharp.lang.StringImpl.replace(files[i], '\\', '/');
                references.add(lornevia.data.DataReference.build(lornevia.data.DataReference.Type.APPLICATION_DICOM, lornevia.data.DataReference.Scheme.FILE, file));
            }
            return C4XmlUtil.createXml(references, level, "T", DICOM_REFERENCE_TAG);
        } //method createDicomXmlString

        /// <summary>
        /// Returns the data references of the C4 XML document read from the given character
        /// offset on: the values of the reference attributes (named "R" and a tag) and of the
        /// DICOM file reference attribute, in document order.
        /// </summary>
        public static lornevia.data.DataReference[] getURIs(System.String xml, int offset) {
            java.util.List uris = new java.util.ArrayList();
            System.String fileReference = C4XmlUtil.translateTag(DICOM_REFERENCE_TAG);
            lornevia.xml.XmlReader reader = new lornevia.xml.XmlReader(new java.io.StringReader(com.ms.vjsharp.lang.StringImpl.substring(xml, offset)));
            try {
                while (reader.read()) {
                    if (reader.nodeType() != lornevia.xml.XmlNodeType.Element) {
                        continue;
                    }
                    for (bool more = reader.moveToFirstAttribute(); more; more = reader.moveToNextAttribute()) {
                        System.String name = reader.name();
                        if ((com.ms.vjsharp.lang.StringImpl.length(name) == 9 && name[0] == 'R') || name.Equals(fileReference)) {
                            uris.add(lornevia.data.DataReference.parse(reader.value()));
                        }
                    }
                    reader.moveToElement();
                }
            }
            finally {
                reader.close();
            }
            return (lornevia.data.DataReference[]) uris.toArray(new lornevia.data.DataReference[0]);
        } //method getURIs

        private static System.String createXml(java.util.List references, System.String level, System.String prefix, int tag) {
            java.io.StringWriter text = new java.io.StringWriter();
            lornevia.xml.XmlWriter writer = new lornevia.xml.XmlWriter(text);
            System.String attribute = prefix + com.ms.vjsharp.lang.StringImpl.substring(C4XmlUtil.translateTag(tag), 1);
            writer.writeStartDocument();
            writer.writeStartElement(lornevia.data.C4XmlReader.Root);
            for (java.util.Iterator it = references.iterator(); it.hasNext(); ) {
                writer.writeStartElement(level);
                writer.writeAttributeString(attribute, (System.String) it.next());
                writer.writeEndElement();
            }
            writer.writeEndElement();
            writer.writeEndDocument();
            return text.ToString();
        } //method createXml
    } //type lornevia.application.data.utilities.C4XmlUtil
} //namespace lornevia.application.data.utilities
