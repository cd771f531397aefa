/*
 * Turns an in-memory DICOM data model into C4 XML, and supplies deferred bulk data that loads a
 * node's referenced binary content on demand. C4XmlWriter.write validates the start node and
 * expands an optional include list through parentMap. It then calls writeElement, which writes the
 * ancestors first and then either hands the start node to the traversal visitor or walks included
 * children itself. Each element's attributes pass through isWritable and are written as plain
 * values (T names), as base64 memory references (R names), or as data references. CdmDeferredBulk,
 * its Resolver and Relay share one Relay per frame parent, so a single loader read fills the bulks
 * of every frame.
 */
#pragma warning disable 108
#pragma warning disable 665
#pragma warning disable 162
#pragma warning disable 219
// Disable CLS-compliance warnings since they're totally useless
#pragma warning disable 3021

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;
using java.lang;
using java.util;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using lornevia.xml;
using System;


namespace lornevia.data
{
    /// <summary>
    /// This class reads DICOM model and output XML C4 data,
    /// for the use of loading into a C4 viewer.
    /// 
    /// <b>Example:</b>
    /// 
    /// <code>
    /// C4XmlWriter xWriter;
    /// xWriter = new C4XmlWriter();
    /// xWriter.setLossless(false);
    /// xWriter.write(XMLfileWriter, root);
    /// </code>
    /// 
    /// </summary>
    public partial class C4XmlWriter
    {
        /// <summary>C4 tags writable by default</summary>
        [JavaFlags(28)]
        public readonly static int[] defaultTags = new int[]
        {
            // the keys of the patient, study, series, instance and frame levels, and what a reader
            // needs to place an instance: SOP class, modality, number of frames
            0x00100020, 0x0020000D, 0x0020000E, 0x00080018, 0x2001107C, 0x00080016, 0x00080060, 0x00280008
        };
        /// <summary>DICOM element to parent map. This is used for write out elements' parents
        /// when the said parent is part of element's context and wasn't already written. </summary>
        [JavaFlags(28)]
        public readonly static Map parentMap = newParentMap();
        /// <summary>
        /// When true, isWritable accepts every tag, so the defaultTags and appendix filters are
        /// bypassed.
        /// </summary>
        private bool lossless;
        /// <summary>
        /// Extra writable tags, boxed as Integer; created lazily by append, so null means none were
        /// added.
        /// </summary>
        private Set appendix;
        /// <summary>
        /// Counts the elements opened for the anchor and its ancestors. The include path closes
        /// that many when it finishes the anchor, and write resets it to zero afterwards.
        /// </summary>
        private int offset;
        /// <summary>
        /// Node passed to write; writeElement compares against it by reference to know where the
        /// ancestor chain ends. Cleared when write returns.
        /// </summary>
        private DataNode anchor;
        private DataEntity.TraverseHandler visitor;
        /// <summary>
        /// Tag-to-value record of what was written for the current element, cleared by
        /// writeStartElementChecked at each new element.
        /// </summary>
        private HashMap attributes;
        /// <summary>
        /// Private creator tags already handled in the current element, so each creator name is
        /// emitted at most once per element.
        /// </summary>
        private HashSet privateCreators;
        private Infospace infospace;

        /// <summary>
        /// Given a DICOM node (PATIENTS, PATIENT, STUDY, SERIES, IMAGE), translate
        /// it to C4 node name.
        /// </summary>
        [JavaFlags(4)]
        public virtual String translateNode(DataNode entity)
        {
            // Matching is by the node's DICOM name only; the node's position in the tree plays no
            // part.
            String name = entity.name();
            String name2;

            // A name matching none of these constants yields null. write rejects such a start
            // node, and writeStartElementChecked writes no element for it.
            if (StringImpl.equals(name, Dicom.Frame))
                name2 = "FRAME";
            else if (StringImpl.equals(name, Dicom.Image))
                name2 = "IMAGE";
            else if (StringImpl.equals(name, Dicom.Document))
                name2 = "DOCUMENT";
            else if (StringImpl.equals(name, Dicom.PresentationState))
                name2 = "PRESENTATION";
            else if (StringImpl.equals(name, Dicom.Series))
                name2 = "SERIES";
            else if (StringImpl.equals(name, Dicom.Study))
                name2 = "STUDY";
            else if (StringImpl.equals(name, Dicom.Patient))
                name2 = "PATIENT";
            else if (StringImpl.equals(name, Dicom.Root))
                name2 = "PATIENTS";
            else if (StringImpl.equals(name, Dicom.Waveform))
                name2 = "WAVEFORM";
            else if (StringImpl.equals(name, Dicom.RTStructureSet))
                name2 = "RTSTRUCTURESET";
            else
                name2 = null;

            return name2;
        }

        /// <summary> Given a DICOM tag, translate it to C4 attribute attribute name    
        /// <p>
        /// Example: <i>&quot;T00200010&quot;</i>.
        /// </summary>
        [JavaFlags(4)]
        public virtual String translateTag(int tag)
        {
            // Example: tag 0x00200010 gives hex "200010" (6 characters), so the first 3 characters
            // of "T00000000" are prepended, giving "T00200010". An 8-digit hex tag takes only the
            // "T".
            String t = StringImpl.toUpperCase(Integer.toHexString(tag));
            return new StringBuffer().append(StringImpl.substring("T00000000", 0, 9 - StringImpl.length(t))).append(t).ToString();
        }

        /// <summary> Write a data model starting from specified node, in XML C4 format.</summary>
        /// <param name="wrt">an open writer stream, <code>FileWriter</code> for example.
        /// Do not forget execute <code>java.io.Writer.close()</code> on your own.
        /// 
        /// @throws  IOException if there is a problem translate DICOM to C4, or a problem
        ///          flushing the output buffer
        /// </param>
        /// <param name="node">root node that starts the write op. If root node is the /Patient
        /// node, the actual output XML will start from /Patients node.
        /// <p>
        /// </param>
        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual void write(Writer wrt, DataNode node, String[] include)
        {
            // Holds C4 node names, which writeElement compares with translateNode output. An empty
            // list selects full-subtree output through the visitor, and a non-empty one selects
            // filtered output.
            List useInclude = new ArrayList();

            if (include != null)
            {
                for (int j = 0; j < include.Length; j++)
                {
                    String tryNode = include[j];

                    // Each requested name is followed up its parentMap chain, so every ancestor is
                    // included too. For example, if parentMap mapped IMAGE to SERIES and SERIES to
                    // STUDY, then {"IMAGE"} would become [IMAGE, SERIES, STUDY]. The loop ends
                    // only at a name with no map entry, so chains must terminate.
                    while (tryNode != null)
                    {
                        if (!useInclude.contains(tryNode))
                            useInclude.add(tryNode);
                        tryNode = (!parentMap.containsKey(tryNode)) ? null : (String) parentMap.get(tryNode);
                    }
                }
            }

            // These checks run after the include expansion, so a bad include list is processed
            // before a null writer or node is rejected.
            if (wrt == null || node == null)
                throw new IllegalArgumentException();

            if (translateNode(node) == null)
                throw new IOException("unknown node");

            // A frame passes the translateNode check, but output then starts from its parent node.
            if (StringImpl.equals(node.name(), Dicom.Frame))
                node = node.getParent();

            try
            {
                XmlWriter writer;
                writer = new XmlWriter(wrt);
                writer.writeStartDocument();
                // The anchor field is set inline so that writeElement can recognise this node
                // while recursing through the ancestors above it.
                writeElement(writer, anchor = node, true, useInclude);
                writer.writeEndDocument();
            }
            finally
            {
                // Reset even when writing throws, so the instance can be reused. Calls must not
                // overlap on one instance, because anchor, offset and the per-element maps are
                // fields.
                anchor = null;
                offset = 0;
            }
        }

        /// <summary>
        /// Writes with no include filter, which selects the full-subtree path of writeElement.
        /// </summary>
        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual void write(Writer wrt, DataNode node)
        {
            write(wrt, node, null);
        }


        /// <summary> Recursive write operation starting from node-anchor position 
        /// and going forward to the node specified.
        /// </summary>
        /// <param name="anchorAndAbove">when true, indicate the node passed is
        /// the anchor, the current position, from which recursive write starts.
        /// whem false, recursive write will go forward in the content model
        /// until the node passed in is found and written out.
        /// </param>
        [JavaFlags(4)]
        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual bool writeElement(XmlWriter writer, DataNode node, bool anchorAndAbove, List include)
        {
            // The result tells the caller whether this node produced output. In the filtered path
            // it is false when the node's C4 name is not in the include list.
            bool b = false;
            if (include.isEmpty())
            {
                // The recursion climbs to the root first, so ancestor start elements are opened
                // outermost-first before this node is handled.
                if (node.getParent() != null)
                    writeElement(writer, node.getParent(), true, include);

                // Only the anchor is handed to the traversal visitor with the writer. Each
                // ancestor just gets an open start element with its attributes, counted in offset.
                if (node == anchor)
                {
                    node.traverse(visitor, writer);
                }
                else
                {
                    offset++;
                    writeStartElementChecked(writer, node);

                    Iterator atts = node.iterator();
                    while (atts.hasNext())
                        writeAttributeChecked(writer, (DataAttribute) atts.next());
                }
                b = true;
            }
            else
            {
                // Only on the way up (anchorAndAbove) are ancestors written first. Descendant
                // calls pass false, so they never re-emit parents.
                if (anchorAndAbove)
                {
                    if (node.getParent() != null)
                        writeElement(writer, node.getParent(), true, include);
                }

                // A node whose C4 name is not included writes nothing, and its children are not
                // visited either, so it cuts off its whole subtree.
                if (include.contains(translateNode(node)))
                {
                    writeStartElementChecked(writer, node);

                    Iterator atts = node.iterator();
                    while (atts.hasNext())
                        writeAttributeChecked(writer, (DataAttribute) atts.next());

                    // Children are walked for the anchor and for every descendant, but not for
                    // ancestors above the anchor. This keeps sibling branches of ancestors out of
                    // the output.
                    if ((node == anchor) || (!anchorAndAbove))
                    {
                        Iterator elements = node.children().iterator();
                        while (elements.hasNext())
                        {
                            // An excluded child contributes nothing; the loop moves on either way.
                            if (!writeElement(writer, (DataNode) elements.next(), false, include))
                                continue;
                        }
                    }

                    // Ancestor elements and the anchor stay open and are counted. When the anchor
                    // itself is reached, all counted elements are closed innermost-first, for
                    // example 3 closes for anchor, parent and grandparent.
                    if (anchorAndAbove)
                    {
                        offset++;
                        if (node == anchor)
                        {
                            while (offset > 0)
                            {
                                writer.writeEndElement();
                                offset--;
                            }
                        }
                    }
                    else
                    {
                        // A descendant closes its own element right after its children, giving
                        // properly nested output.
                        writer.writeEndElement();
                    }

                    b = true;
                }
            }

            return b;
        }

        /// <summary>
        /// Constructs a <tt>C4XmlWriter</tt> instance.
        /// </summary>
        public C4XmlWriter()
        {
            // Starts in filtered mode with only the default tags writable. The visitor holds this
            // writer so that traversal output goes through the same checks.
            this.lossless = false;
            visitor = new NodeWritingVisitor(this);
            attributes = new HashMap();
            privateCreators = new HashSet();
            infospace = ContextBroker.infospace();
        }

        /// <summary>
        /// Sets whether or not all known DICOM attributes will be written regardless of 
        /// if they are included with the default set or not.
        /// </summary>
        /// <param name="lossless"> if true, inludes all know DICOM attributes </param>
        public virtual void setLossless(bool lossless)
        {
            // Takes effect on the next write, because isWritable reads the flag for every
            // attribute.
            this.lossless = lossless;
        }

        /// <summary>
        /// Adds a tag to be written in addition to the default set of tags.
        /// </summary>
        public virtual C4XmlWriter append(int tag)
        {
            // Returns this for chaining. A tag that is already writable is not recorded, so tags
            // appended while lossless is on are not kept if lossless is later turned off.
            C4XmlWriter wx;
            if (isWritable(tag))
            {
                wx = this;
                return wx;
            }

            if (appendix == null)
                appendix = new HashSet();
            appendix.add(new java.lang.Integer(tag));
            wx = this;
            return wx;
        }

        /// <summary>
        /// Writes the data reference of a node as a DICOM reference attribute,
        /// unless the node already holds that attribute.
        /// </summary>
        [JavaThrownExceptions("1;java/io/IOException;")]
        [JavaFlags(4)]
        public virtual void writeDataReference(XmlWriter writer, DataNode node)
        {
            // If the node already carries tag 0x20075082, it is left to the normal attribute
            // output instead of being synthesised here.
            if (node.contains(0x20075082))
                return ;

            // The source is the node's string at tag 0x65092002; a node without it gets no
            // reference attribute.
            String reference = node.getStringAt(0x65092002, 0, null);
            if (reference == null)
                return ;

            // Translate file URLs into DICOM DataReference form.
            String query = StringImpl.toLowerCase(reference);
            // The prefix test runs on a lower-cased copy, but the original string is what gets
            // parsed, keeping its case. HTTP(S) references keep their scheme and path and are
            // retyped as APPLICATION_DICOM.
            if (StringImpl.startsWith(query, DataReference.Scheme.HTTP.name) || StringImpl.startsWith(query, DataReference.Scheme.HTTPS.name))
            {
                DataReference webref = DataReference.parse(reference);
                reference = DataReference.build(DataReference.Type.APPLICATION_DICOM, webref.getScheme(), webref.getFilePath());
            }
            else
            {
                // Anything else is treated as a file path. Backslashes become forward slashes, so
                // "a\b\c.dcm" becomes "a/b/c.dcm" before it is built as a FILE reference.
                reference = StringImpl.replace(reference, '\\', '/');
                reference = DataReference.build(DataReference.Type.APPLICATION_DICOM, DataReference.Scheme.FILE, reference);
            }
            // This attribute is written whether or not isWritable allows tag 0x20075082. It is
            // also recorded in the attributes map for the current element.
            int tag = 0x20075082;
            writer.writeAttributeString(translateTag(tag, false), reference);
            attributes.put(new java.lang.Integer(tag), reference);
        }



        /// <summary>
        /// Writes a DICOM attribute to the output if its tag is writable.
        /// Sequences and bulk data are written as references.
        /// </summary>
        [JavaFlags(4)]
        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual void writeAttributeChecked(XmlWriter writer, DataAttribute att)
        {
            // add null -pointer exception check for "att"
            if (att == null)
                return ;

            // Unwritable tags are dropped before any private creator is emitted, so a filtered-out
            // private attribute never pulls in its creator.
            if (!isWritable(att.tag()))
                return ;

            // Runs before the attribute itself, so the private creator's attribute precedes the
            // first private value of its group in the element.
            checkPrivateInfo(writer, att);


            // Only non-empty sequences and bulk attributes become references. An empty one falls
            // through and is written as a text value under its R-prefixed name.
            if (att.size() > 0)
            {
                if (att is SequenceAttribute)
                {
                    // The sequence is encoded into an in-memory DcmIO. writeBinaryReference reads
                    // back the bytes up to its current position, then the buffer is closed.
                    DcmIO io = new DcmIO(null, 0);
                    lornevia.data.dicom.DcmWriter.encodeSequence((SequenceAttribute) att, null, io);
                    writeBinaryReference(writer, att.tag(), io);
                    io.close();
                    return ;
                }
                else if (att is BulkAttribute)
                {
                    // Only the bulk attribute's first value is passed on.
                    writeBulkAttribute(writer, att.tag(), ((BulkAttribute) att).get(0));
                    return ;
                }
            }

            String tag = translateTag(att);
            String value = "";

            // toXmlString supplies the text. For non-string attributes the space separators become
            // backslashes, so a numeric value "1 2 3" is written as "1\2\3".
            if (att.size() >= 0)
            {
                value = att.toXmlString();
                if (!(att is StringAttribute))
                {
                    // Replace space value separator in non-string attribute
                    // with backslash
                    value = StringImpl.replace(value, ' ', '\\');
                }
            }

            writer.writeAttributeString(tag, value);
            attributes.put(new java.lang.Integer(att.tag()), value);
        }


        /// <summary>
        /// Checks whether private information needs to be written for specific attribute.
        /// The private creator name is written once per private group, and 
        /// private creator attributes are added to the attribute map.
        /// </summary>
        /// <param name="att"> the attribute that will be checked for private information
        ///                 that needs to be written.
        /// </param>
        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual void checkPrivateInfo(XmlWriter writer, DataAttribute att)
        {
            // Attributes with no private group definition are standard and need no creator.
            PrivateGroupDefinition pgd = att.definition().getPrivateGroupDefinition();
            if (pgd == null)
                return ;

            int creatorTag = pgd.getCreatorTag();

            // The creator attribute itself is only marked as seen; the caller writes it as an
            // ordinary attribute.
            if (creatorTag == att.tag())
            {
                privateCreators.add(new java.lang.Integer(creatorTag));
                return ;
            }
            // The check covers both a creator already synthesised and one written directly earlier
            // in the same element.
            if (privateCreators.contains(new java.lang.Integer(creatorTag)))
                return ;
            privateCreators.add(new java.lang.Integer(creatorTag));

            String creatorName = pgd.getCreatorName();
            writer.writeAttributeString(translateTag(creatorTag), creatorName);
            attributes.put(new java.lang.Integer(creatorTag), creatorName);
        }


        /// <summary> Writes binary data as a base64 encoded memory reference
        /// attribute for the given tag.
        /// </summary>
        [JavaThrownExceptions("1;java/io/IOException;")]
        private void writeBinaryReference(XmlWriter writer, int tag, Object data)
        {
            // Binary data always uses the R-prefixed name, for example tag 0x00200010 gives
            // "R00200010".
            String key = translateTag(tag, true);

            if (key == null || StringImpl.length(key) == 0)
                return ;

            // A null value still writes the attribute, with an empty string.
            if (data == null)
            {
                writer.writeAttributeString(key, "");
                attributes.put(new java.lang.Integer(tag), "");
                return ;
            }

            sbyte[] bytes = null;

            if (data is DcmIO)
            {
                // The DcmIO position marks how many bytes were encoded, so bytes 0 up to that
                // position form the payload. A negative position raises
                // NegativeArraySizeException.
                int l = ((DcmIO) data).getPosition();
                {
                    if (l < 0)
                        throw new NegativeArraySizeException();
                    else
                        bytes = new sbyte[l];
                }
                ((DcmIO) data).read(0, bytes.Length, bytes);
            }
            else if (data is sbyte[])
            {
                bytes = (sbyte[]) data;
            }
            else
            {
                // Only DcmIO and sbyte[] are accepted; any other type raises IllegalStateException
                // with the value's text.
                throw new IllegalStateException("Unsupported binary value type: " + data);
            }

            // base64 encode the data
            String base64 = lornevia.util.Base64Codec.encode(bytes);

            // build data reference
            String reference = DataReference.buldMemoryReference(DataReference.Type.APPLICATION_DICOM, base64);

            writer.writeAttributeString(key, reference);
            attributes.put(new java.lang.Integer(tag), reference);
        }

        /// <summary> Checks whether the attribute tag is written: always in lossless
        /// mode, otherwise when it is a default tag or an appended tag.
        /// </summary>
        [JavaFlags(4)]
        public virtual bool isWritable(int tag)
        {
            int i;

            // Lossless mode accepts every tag without looking at either list.
            if (lossless)
                return true;

            // defaultTags is short, so a linear scan is used.
            for (i = 0; i < defaultTags.Length; i++)
            {
                if (defaultTags[i] == tag)
                {
                    return true;
                }
            }

            int exp;
            // appendix stays null until the first append of a tag that is not already writable.
            if (appendix != null && appendix.contains(new java.lang.Integer(tag)))
                exp = 1;
            else
                exp = 0;
            return exp != 0;
        }

        /// <summary>
        /// Opens an element for a node with a known C4 name. Only direct children of a SERIES node
        /// also get a synthesised data reference.
        /// </summary>
        [JavaFlags(4)]
        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual void writeStartElementChecked(XmlWriter writer, DataNode node)
        {
            // Both per-element records are cleared even when no element is written, so creator
            // tracking never carries over between nodes.
            privateCreators.clear();
            attributes.clear();
            String name = translateNode(node);
            if (name != null)
            {
                // translateNode returns null if node is not a valid C4 node.
                writer.writeStartElement(name);
                DataNode parent = node.getParent();

                if (parent != null && StringImpl.equals(parent.name(), Dicom.Series))
                    writeDataReference(writer, node);
            }
        }


        /// <summary> Given a DICOM tag, translate it to C4 attribute attribute name    
        /// <p>
        /// Example: <i>&quot;R00200010&quot;</i> OR 
        /// <i>&quot;T00200010&quot;</i>.
        /// </summary>
        private String translateTag(int tag, bool reference)
        {
            // R marks a reference value (sequence or bulk), T a plain value. The hex is padded to
            // 8 digits, for example 0x65092002 with reference false gives "T65092002".
            String fl = (reference) ? "R" : "T";

            String t = StringImpl.toUpperCase(Integer.toHexString(tag));
            return new StringBuffer().append(fl).append(StringImpl.substring("00000000", 0, 8 - StringImpl.length(t))).append(t).ToString();
        }

        /// <summary>
        /// Sequence and bulk attributes get R names and everything else T names, whether or not the
        /// value is actually written as a reference.
        /// </summary>
        [JavaFlags(4)]
        public virtual String translateTag(DataAttribute att)
        {
            int exp;
            if (!(att is SequenceAttribute) && !(att is BulkAttribute))
                exp = 0;
            else
                exp = 1;
            bool sequence_or_reference = exp != 0;

            return translateTag(att.tag(), sequence_or_reference);
        }
        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            Object exp;

            exp = base.MemberwiseClone();
            return exp;
        }

        [JavaFlags(4227073)]
        public override String ToString()
        {
            String exp;

            exp = ObjectImpl.jloToString(this);
            return exp;
        }

        /// <summary>An implementation of <tt>lornevia.data.model.DataEntity.TraverseHandler</tt>.
        /// </summary>
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/DataEntity+TraverseHandler;")]
        public partial class NodeWritingVisitor : DataEntity.TraverseHandler
        {
            public NodeWritingVisitor(C4XmlWriter outer)
            {
                this.outer = outer;
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                Object exp;

                exp = base.MemberwiseClone();
                return exp;
            }

            [JavaFlags(4227073)]
            public override String ToString()
            {
                String exp;

                exp = ObjectImpl.jloToString(this);
                return exp;
            }

            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private readonly C4XmlWriter outer;
        }
    }

    /// <summary> This class automatically loads data referenced by a dataset node.
    /// </summary>
    [JavaInterfaces("4;lornevia/data/DeferredBulk;lornevia/data/UriReferent;lornevia/data/DataLoader+Validator;lornevia/util/AsyncResult+Listener;")]
    public class CdmDeferredBulk : AbstractAsyncResult, DeferredBulk, UriReferent, DataLoader.Validator, AsyncResult.Listener
    {
        /// <summary>
        /// Node whose referenced binary content this object stands for; either a frame or a node
        /// carrying its own reference.
        /// </summary>
        private DataNode host;
        /// <summary>
        /// Shared with the other bulks of the same frame parent, so the underlying read happens
        /// once.
        /// </summary>
        private Relay relay;
        /// <summary>
        /// Written by validate, possibly from another bulk's validate call, and read by state and
        /// getTransferSyntax; volatile so these see the assignment.
        /// </summary>
        [JavaFlags(66)]
        private volatile EncodedBulk inner;

        /// <summary> Constructs a delegate for binary data that resolves itself upon request.
        /// </summary>
        public CdmDeferredBulk(Relay relay, DataNode host)
        {
            {
                this.relay = relay;
                this.host = host;
            }
        }

        /// <summary> Returns the name of the logical file that backs the parent.</summary>
        public virtual String getFileName()
        {
            // Prefers the path inside tag 0x20075082 when it parses as an APPLICATION_DICOM
            // reference. Otherwise it falls back to tag 0x65092002 on the frame's parent, or on
            // the host itself, and to an empty string when both are absent.
            String refer = host.getStringAt(0x20075082, 0, null);
            DataNode frame = Dicom.Frame.Equals(host.name())?host.getParent():host;
            String fpath = frame.getStringAt(0x65092002, 0, "");
            String exp;
            if (refer != null)
            {
                DataReference webref = DataReference.parse(refer);
                if (webref.getType() == DataReference.Type.APPLICATION_DICOM)
                    exp = webref.getFilePath();
                else
                    exp = fpath;
            }
            else
                exp = fpath;
            return exp;
        }

        /// <summary> Returns the transfer syntax of the host attribute.</summary>
        public virtual String getTransferSyntax()
        {
            // Before any data has arrived, a fixed placeholder string is returned instead of a
            // syntax taken from the data.
            return (inner == null)?"0.0.0.0.0.0.0":inner.getTransferSyntax();
        }

        public override Object state()
        {
            // Exposes the loaded bulk only after complete has been called; before that it is null
            // even if inner is already set.
            return (isCompleted())?inner:null;
        }

        public override Object identity()
        {
            return host;
        }

        public virtual AsyncResult provide()
        {
            // Relay.provide starts the loader read only for the first caller on this relay; later
            // callers get this result without a new read.
            relay.provide(this);
            return this;
        }

        /// <summary> Comes from loader, tries to take data from TransferSynchronizer</summary>
        public virtual bool validate(TransferSynchronizer proxy)
        {
            // The taken data is either one EncodedBulk for this host or an array with one bulk per
            // child of the host's parent. Any other value leaves everything unchanged, and true is
            // still returned.
            Object o = proxy.stealBulk();
            if (o is Bulk[])
            {
                Bulk[] bulks = (Bulk[]) o;
                List list = host.getParent().children();
                int size = list.size();
                // On a count mismatch only the first min(bulks, children) pairs are assigned. For
                // example, 3 bulks and 4 frames fill frames 0 to 2, and frame 3 keeps no data.
                if (size != bulks.Length)
                {
                    Logger.getLogger(Class.FromType(typeof(CdmReader))).warn("frame number mismatch");
                    size = java.lang.Math.min(bulks.Length, size);
                }
                for (int i = 0; i < size; i++)
                {
                    DataNode node = (DataNode) list.get(i);
                    // Each sibling's deferred bulk at tag 0x2001107D receives its matching array
                    // entry; siblings without one are skipped.
                    CdmDeferredBulk b = (CdmDeferredBulk)node.getBulkAt(0x2001107D, 0, null);
                    if (b == null)
                        continue;
                    b.inner = (EncodedBulk) bulks[i];
                }
            }
            else if (o is EncodedBulk)
            {
                inner = (EncodedBulk) o;
            }
            return true;
        }

        public virtual void completed(AsyncResult result)
        {
            // A frame's completion is fanned out to every sibling frame's deferred bulk, itself
            // included. This matches validate, which may have filled all of them from one read.
            if(Dicom.Frame.Equals(host.name()))
            { 
                Iterator it = host.getParent().children().iterator();
                while (it.hasNext())
                {
                    
                    DataNode node = (DataNode) it.next();
                    CdmDeferredBulk b = (CdmDeferredBulk)node.getBulkAt(0x2001107D, 0, null);
                    if (b != null)
                        b.complete();
                }
            }
            else
                complete();
        }

        /// <summary>Returns a tag value for the host attribute which can be treated 
        /// as a Uri.
        /// </summary>
        public virtual String getUri()
        {
            // Tag 0x20075082 wins when present. Otherwise the URI is rebuilt from tag 0x65092002
            // on the frame parent, defaulting an unknown or empty type to APPLICATION_DICOM and an
            // unknown or empty scheme to FILE.
            String uri = host.getStringAt(0x20075082, 0, null);
            if (uri == null)
            {
                DataNode frame = Dicom.Frame.Equals(host.name())?host.getParent():host;
                String refer = frame.getStringAt(0x65092002, 0, "");
                DataReference webref = DataReference.parse(refer);
                DataReference.Type type = webref.getType();
                DataReference.Scheme scheme = webref.getScheme();
                String path = webref.getFilePath();
                if ((type == DataReference.Type.UNKNOWN) || (StringImpl.length(type.ToString()) == 0))
                    type = DataReference.Type.APPLICATION_DICOM;
                if ((scheme == DataReference.Scheme.UNKNOWN) || (StringImpl.length(scheme.ToString()) == 0))
                    scheme = DataReference.Scheme.FILE;
                uri = DataReference.build(type, scheme, path);
            }
            return uri;
        }
        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public override Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            Object exp;

            exp = base.MemberwiseClone();
            return exp;
        }

        [JavaFlags(4227073)]
        public override String ToString()
        {
            String exp;

            exp = ObjectImpl.jloToString(this);
            return exp;
        }

        /// <summary>
        /// Installs CdmDeferredBulk objects on nodes whose bulk data is loaded later through the
        /// given DataLoader.
        /// </summary>
        [JavaFlags(41)]
        public class Resolver : CdmReader.Resolver
        {
            private DataLoader dq;

            public Resolver(DataLoader loader)
            {
                dq = loader;
            }

            public virtual DataLoader loader()
            {
                return dq;
            }

            public override void resolveBulk(DataCluster cluster, DataNode node)
            {
                // Bulks that resolveNakedBulk can handle directly are left to it and get no
                // deferred wrapper.
                if (resolveNakedBulk(cluster, node))
                    return ;
                DataNode frame = Dicom.Frame.Equals(node.name())?node.getParent():node;
                // The relay is cached on the frame parent as an aspect at 0x40075003, keyed by
                // this resolver. All frames of one parent therefore share a relay and trigger a
                // single read.
                Relay relay = (Relay)frame.getAspect(this, 0x40075003);
                if (relay == null)
                {
                    relay = new Relay(dq, cluster);
                    frame.setAspect(this, 0x40075003, relay);
                }
                setBulk(node, new CdmDeferredBulk(relay, node));
            }
        }

        /// <summary> The relay serves the delegate the source of its referenced data.  The 
        /// relay makes sure the engine on behalf of the loader gets invoked for the
        /// delegate and does it just once so different public delegates do not 
        /// unnecessarily multiply the work to be done.
        /// </summary>
        [JavaFlags(41)]
        public class Relay
        {
            private DataCluster cluster;
            private DataLoader loader;
            [JavaFlags(66)]
            private volatile bool engaged;
            private readonly Object mutex;

            /// <summary> Public constructor</summary>
            public Relay(DataLoader loader, DataCluster cluster)
            {
                {
                    mutex = new Object();
                    this.loader = loader;
                    this.cluster = cluster;
                }
            }

            /// <summary>Encapsulates the invocation of the engine on the delegate</summary>
            [JavaFlags(2)]
            public virtual void provide(CdmDeferredBulk bulk)
            {
                // The check and the set of engaged happen under the mutex, so concurrent provide
                // calls start at most one read.
                lock(mutex)
                {
                    {
                        if (!engaged)
                        {
                            // The flag is set before the read starts and is never cleared, so this
                            // relay never issues a second read, even if the first one fails.
                            engaged = true;
                            // The read result notifies the bulk that requested it, which calls
                            // completed and, for frames, completes every sibling bulk.
                            loader.read(cluster, bulk.getFileName(), bulk).notify(bulk);
                        }
                    }
                }
            }
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                Object exp;

                exp = base.MemberwiseClone();
                return exp;
            }

            [JavaFlags(4227073)]
            public override String ToString()
            {
                String exp;

                exp = ObjectImpl.jloToString(this);
                return exp;
            }
        }
    }
}
