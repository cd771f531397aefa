/*
 * Builds XML strings from lists of files or bulk objects and inspects arrays of DataReference
 * objects. The array overloads of the non-DICOM builders place every entry in a Hashtable with the
 * UNKNOWN type and pass that table to the Hashtable overload of the same name.
 * createDicomXmlString and getURIs fill in a default second argument. getMimeType sorts a file
 * name by its extension, and file2type applies it to each file. The class holds no state, so its
 * static methods can be called in any order.
 */
namespace lornevia.application.data.utilities {
    using System;
    public sealed partial class C4XmlUtil {
        /// <summary>
        /// Every file is typed UNKNOWN whatever its extension, unlike file2type. A name that
        /// appears twice ends up as one Hashtable entry. A null array throws, and so does a null
        /// element, because java.util.Hashtable rejects null keys.
        /// </summary>
        public static System.String createNonDicomFilesXml(System.String[] files) {
            int i;
            java.util.Hashtable file2TypeTable;
            System.String encodedXml;
            file2TypeTable = new java.util.Hashtable();
            {
                int i0;
                for (i = 0, i0 = files.Length; i < i0; ++i) {
                    file2TypeTable.put(files[i], lornevia.data.DataReference.Type.UNKNOWN);
                }
            }
            encodedXml = C4XmlUtil.createNonDicomFilesXml(file2TypeTable);
            return encodedXml;
        } //method createNonDicomFilesXml
        
        /// <summary>
        /// Works like createNonDicomFilesXml, but the keys are the bulk objects themselves, so the
        /// objects' own equality decides which entries count as duplicates.
        /// </summary>
        public static System.String createNonDicomBulksXml(System.Object[] bulks) {
            int i;
            java.util.Hashtable file2TypeTable;
            System.String encodedXml;
            file2TypeTable = new java.util.Hashtable();
            {
                int i0;
                for (i = 0, i0 = bulks.Length; i < i0; ++i) {
                    file2TypeTable.put(bulks[i], lornevia.data.DataReference.Type.UNKNOWN);
                }
            }
            encodedXml = C4XmlUtil.createNonDicomBulksXml(file2TypeTable);
            return encodedXml;
        } //method createNonDicomBulksXml
        
        /// <summary>
        /// Passes "IMAGE" as the second argument of the two-argument overload.
        /// </summary>
        public static System.String createDicomXmlString(System.String[] files) {
            return C4XmlUtil.createDicomXmlString(files, "IMAGE");
        } //method createDicomXmlString
        
        /// <summary>
        /// Gives a 'T' followed by the tag in uppercase hex, zero-padded to eight digits, so the
        /// result is always nine characters. For example, 0x80018 gives "80018", which has length
        /// 5; substring(0, 4) of the template is "T000", giving "T00080018". 0x2001107C already has
        /// eight digits, so only "T" is taken, giving "T2001107C".
        /// </summary>
        public static System.String translateTag(int tag) {
            System.String tagVal;
            System.String unknownTag;
            tagVal = com.ms.vjsharp.lang.StringImpl.toUpperCase(java.lang.Integer.toHexString(tag));
            unknownTag = new java.lang.StringBuffer().append(com.ms.vjsharp.lang.StringImpl.substring("T00000000", 0, 9 - com.ms.vjsharp.lang.StringImpl.length(tagVal))).append(tagVal).ToString();
            return unknownTag;
        } //method translateTag
        
        /// <summary>
        /// Passes 0 as the second argument of the two-argument overload.
        /// </summary>
        public static lornevia.data.DataReference[] getURIs(System.String xml) {
            return C4XmlUtil.getURIs(xml, 0);
        } //method getURIs
        
        /// <summary>
        /// Returns true only for a non-empty array in which every reference has type
        /// APPLICATION_DICOM and scheme FILE. It returns false at the first reference that fails. A
        /// null or empty array gives false, and a null element throws.
        /// </summary>
        public static bool dicomFiles(lornevia.data.DataReference[] refs) {
            int i;
            lornevia.data.DataReference reference;
            if (refs == null || refs.Length == 0) {
                return false;
            }
            {
                int i0;
                for (i = 0, i0 = refs.Length; i < i0; ++i) {
                    reference = refs[i];
                    if (reference.getType() != lornevia.data.DataReference.Type.APPLICATION_DICOM || reference.getScheme() != lornevia.data.DataReference.Scheme.FILE) {
                        return false;
                    }
                }
            }
            return true;
        } //method dicomFiles
        
        /// <summary>
        /// Returns true only if the array is non-empty and every reference uses the MEM scheme.
        /// Null or empty input gives false.
        /// </summary>
        public static bool memReferencesOnly(lornevia.data.DataReference[] refs) {
            bool result;
            int i;
            lornevia.data.DataReference reference;
            result = true;
            if (refs == null || refs.Length == 0) {
                result = false;
            }
            else {
                {
                    int i0;
                    // The "result != false" condition ends the loop at the first reference that is
                    // not MEM, so later elements are never examined.
                    for (i = 0, i0 = refs.Length; i < i0 && result != false; ++i) {
                        reference = refs[i];
                        if (reference.getScheme() != lornevia.data.DataReference.Scheme.MEM) {
                            result = false;
                        }
                    }
                }
            }
            return result;
        } //method memReferencesOnly
        
        /// <summary>
        /// Returns null, not an empty array, for null or empty input. Otherwise it returns one path
        /// per reference, in array order, including any null paths.
        /// </summary>
        public static System.String[] getFileNames(lornevia.data.DataReference[] refs) {
            System.String[] refFiles;
            java.util.ArrayList filesList;
            int ind;
            lornevia.data.DataReference reference;
            if (refs == null || refs.Length == 0) {
                return null;
            }
            filesList = new java.util.ArrayList();
            {
                int ind0;
                for (ind = 0, ind0 = refs.Length; ind < ind0; ++ind) {
                    reference = refs[ind];
                    filesList.add(reference.getFilePath());
                }
            }
            // The zero-length String array tells toArray which element type to use, so the cast to
            // System.String[] succeeds.
            refFiles = (System.String[])filesList.toArray(new System.String[0]);
            return refFiles;
        } //method getFileNames
        
        /// <summary>
        /// Collects the file paths, not the data, of MEM-scheme references that carry a DATA
        /// parameter. All other references are skipped. Null or empty input gives null. Input in
        /// which no reference qualifies gives an empty array.
        /// </summary>
        public static System.String[] getMemoryObjects(lornevia.data.DataReference[] refs) {
            System.String[] refFiles;
            java.util.ArrayList memToContentMap;
            int ind;
            lornevia.data.DataReference reference;
            System.String data;
            if (refs == null || refs.Length == 0) {
                return null;
            }
            memToContentMap = new java.util.ArrayList();
            {
                int ind0;
                for (ind = 0, ind0 = refs.Length; ind < ind0; ++ind) {
                    reference = refs[ind];
                    if (reference.getScheme() != lornevia.data.DataReference.Scheme.MEM) {
                        continue;
                    }
                    data = reference.getParameterValue(lornevia.data.DataReference.Parameter.DATA);
                    if (data != null) {
                        memToContentMap.add(reference.getFilePath());
                    }
                }
            }
            refFiles = (System.String[])memToContentMap.toArray(new System.String[0]);
            return refFiles;
        } //method getMemoryObjects
        
        /// <summary>
        /// Takes the text after the last dot and compares it, ignoring case, with the MimeType
        /// constants. "scan.DCM" gives APPLICATION_DICOM, "photo.jpg" gives IMAGE_JPEG, and
        /// "a.tar.gz" gives "gz", which is UNKNOWN. A name with no dot gives UNKNOWN. A dot inside
        /// a directory name, as in "dir.v2/file", yields "v2/file", which is also UNKNOWN.
        /// </summary>
        public static lornevia.data.DataReference.Type getMimeType(System.String fileName) {
            int mimeTypeStart;
            System.String mimeTypeToken;
            lornevia.data.DataReference.Type mimeType;
            mimeTypeStart = com.ms.vjsharp.lang.StringImpl.lastIndexOf(fileName, ".");
            if (mimeTypeStart < 0) {
                return lornevia.data.DataReference.Type.UNKNOWN;
            }
            mimeTypeToken = com.ms.vjsharp.lang.StringImpl.substring(fileName, mimeTypeStart + 1);
            mimeType = lornevia.data.DataReference.Type.UNKNOWN;
            // A name that ends in a dot leaves an empty token and is reported as UNKNOWN.
            if (mimeTypeToken == null || com.ms.vjsharp.lang.StringImpl.length(mimeTypeToken) == 0) {
                return mimeType;
            }
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mimeTypeToken, C4XmlUtil.MimeType.DICOM)) {
                mimeType = lornevia.data.DataReference.Type.APPLICATION_DICOM;
            }
            else {
                if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mimeTypeToken, C4XmlUtil.MimeType.JPEG) || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mimeTypeToken, C4XmlUtil.MimeType.JPG)) {
                    mimeType = lornevia.data.DataReference.Type.IMAGE_JPEG;
                }
                else {
                    if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mimeTypeToken, C4XmlUtil.MimeType.BMP)) {
                        mimeType = lornevia.data.DataReference.Type.IMAGE_BMP;
                    }
                }
            }
            return mimeType;
        } //method getMimeType
        
        /// <summary>
        /// Maps each file to its getMimeType result. Duplicate names collapse into one entry, and a
        /// null name throws when it is used as a Hashtable key.
        /// </summary>
        public static java.util.Hashtable file2type(System.String[] files) {
            System.String file;
            int i;
            java.util.Hashtable file2TypeTable;
            lornevia.data.DataReference.Type mimeType;
            file2TypeTable = new java.util.Hashtable();
            {
                int i0;
                for (i = 0, i0 = files.Length; i < i0; ++i) {
                    file = files[i];
                    mimeType = C4XmlUtil.getMimeType(file);
                    file2TypeTable.put(file, mimeType);
                }
            }
            return file2TypeTable;
        } //method file2type
        
        public C4XmlUtil() {
        } //method .ctor
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public new System.Object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone((System.Object)this);
            return base.MemberwiseClone();
        } //method MemberwiseClone
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override System.String ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        } //method ToString
        
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class MimeType {
            public const System.String DICOM = "dcm";
            public const System.String JPEG = "jpeg";
            public const System.String JPG = "jpg";
            public const System.String BMP = "bmp";
            public MimeType() {
            } //method .ctor
            
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new System.Object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone((System.Object)this);
                return base.MemberwiseClone();
            } //method MemberwiseClone
            
            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            } //method ToString
        } //type lornevia.application.data.utilities.C4XmlUtil.MimeType
    } //type lornevia.application.data.utilities.C4XmlUtil
} //namespace lornevia.application.data.utilities
