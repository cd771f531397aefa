/*
 * Reads an XML document of nested patient, study, series, image and frame elements into a
 * DataCluster. read hands the text to a Parser, which walks the elements depth first. For each
 * element, the Parser maps its name to a data set name through the Schema, gathers its attributes
 * into a tag-keyed map, and passes it to add after its children are read. Resolver afterwards
 * follows the payload references left on the resulting nodes and reads the referenced files with
 * DcmReader. CdmTransformer forwards data set events to another cluster and appends the key
 * attributes of a seed node and its ancestors to each data set.
 */
using lornevia.data.model;

namespace lornevia.data
{

public partial
class CdmReader
{
public CdmReader.Schema schema;

/// <summary>
/// May be null, in which case resolve does nothing.
/// </summary>
private CdmReader.Resolver resolver;

public CdmReader()
    : this(new lornevia.data.CdmReader.CdmSchema(), new lornevia.data.CdmReader.Resolver())
{
}

public CdmReader(lornevia.data.CdmReader.Schema schema)
    : this(schema, new lornevia.data.CdmReader.Resolver())
{
}

public CdmReader(lornevia.data.CdmReader.Schema schema, lornevia.data.CdmReader.Resolver resolver)
{
    // The schema is never null after construction, because a null argument is replaced by a
    // CdmSchema.
    this.schema = schema == null 
                  ? new lornevia.data.CdmReader.CdmSchema()
                  : schema;
    this.resolver = resolver;
}

/// <summary>
/// Parses the whole document into the cluster; an XmlException surfaces as an IOException that
/// keeps only the message.
/// </summary>
public virtual void read(lornevia.data.DataCluster cluster, java.io.Reader reader)
{
    try {
        new lornevia.data.CdmReader.Parser(this, cluster, reader).parse();
    }
    catch (lornevia.xml.XmlException tempException) {
        throw new java.io.IOException(tempException.getMessage());
    }
}

public virtual lornevia.data.CdmReader.Resolver builder()
{
    return resolver;
}

/// <summary>
/// Replaces the resolver that resolve delegates to; passing null turns resolution off.
/// </summary>
public virtual void builder(lornevia.data.CdmReader.Resolver builder)
{
    resolver = builder;
}

public virtual void resolve(DataCluster cluster, DataNode node)
{
    if (resolver != null) {
        resolver.resolve(cluster, node);
    }
}

/// <summary>
/// The parser consults this for every element name, every attribute name and every attribute value
/// it keeps.
/// </summary>
public
interface Schema
{
    /// <summary>
    /// Returning null makes the parser skip the element together with its whole subtree.
    /// </summary>
    System.String translateNode(System.String node, java.util.Iterator attributes);

    /// <summary>
    /// A tag of zero makes the parser drop that attribute.
    /// </summary>
    int translateTag(System.String node, System.String name);

    System.String translateValue(System.String name, int tag, System.String value);

}

public partial
class CdmSchema : object, lornevia.data.CdmReader.Schema
{
/// <summary>
/// Exact uppercase names map to the matching Dicom data set names, so FRAME gives Dicom.Frame. Any
/// other name, including REFERENCES, REFERENCE or a lowercase name, gives null and the element is
/// skipped. The attributes iterator is never read.
/// </summary>
public virtual string translateNode(string node, java.util.Iterator attributes)
{
    string translated;
    if (com.ms.vjsharp.lang.StringImpl.equals(node, Frame)) {
        translated = lornevia.data.dicom.Dicom.Frame;
    }
    else if (com.ms.vjsharp.lang.StringImpl.equals(node, Image)) {
        translated = lornevia.data.dicom.Dicom.Image;
    }
    else if (com.ms.vjsharp.lang.StringImpl.equals(node, Presentation)) {
        translated = lornevia.data.dicom.Dicom.PresentationState;
    }
    else if (com.ms.vjsharp.lang.StringImpl.equals(node, Document)) {
        translated = lornevia.data.dicom.Dicom.Document;
    }
    else if (com.ms.vjsharp.lang.StringImpl.equals(node, Series)) {
        translated = lornevia.data.dicom.Dicom.Series;
    }
    else if (com.ms.vjsharp.lang.StringImpl.equals(node, Study)) {
        translated = lornevia.data.dicom.Dicom.Study;
    }
    else if (com.ms.vjsharp.lang.StringImpl.equals(node, Patient)) {
        translated = lornevia.data.dicom.Dicom.Patient;
    }
    else if (com.ms.vjsharp.lang.StringImpl.equals(node, Root)) {
        translated = lornevia.data.dicom.Dicom.Root;
    }
    else {
        translated = null;
    }
    return translated;
}

/// <summary>
/// Only surrounding whitespace is removed; name and tag play no part.
/// </summary>
public virtual string translateValue(string name, int tag, string value)
{
    return com.ms.vjsharp.lang.StringImpl.trim(value);
}

////////////////////////////////////////////////////////////////////////////////
public const System.String Root = "PATIENTS";

public const System.String Patient = "PATIENT";

public const System.String Study = "STUDY";

public const System.String Series = "SERIES";

public const System.String Image = "IMAGE";

public const System.String Frame = "FRAME";

public const System.String Presentation = "PRESENTATION";

public const System.String Document = "DOCUMENT";

public const System.String References = "REFERENCES";

public const System.String Reference = "REFERENCE";

}

private partial class Parser : lornevia.xml.XmlReader
{
private lornevia.data.DataCluster cluster;
private lornevia.data.model.DataEntity.TraverseHandler matcher;
private CdmReader.Parser.Translator translator;
/// <summary>
/// Base64-decoded bytes from the last accepted attribute with tag 0x20075084; cleared when parsing
/// ends.
/// </summary>
private sbyte[] fullFidelityHeader;
private lornevia.data.CdmReader owner;

public  Parser(lornevia.data.CdmReader owner, lornevia.data.DataCluster cluster, java.io.Reader reader) 
: base(reader)
{
    this.owner = owner;
    if (owner == null) {
        com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
    }
    fullFidelityHeader = null;
    matcher = 
        new CdmReader.Parser.NodeMatcher(this);
    translator = new CdmReader.Parser.Translator(this);
    this.cluster = cluster;
}

/// <summary>
/// Skips whatever precedes the first element, then reads from there with no parent. The cluster
/// update brackets the whole read, and endUpdate runs even when parsing throws.
/// </summary>
public virtual void parse()
{
    cluster.beginUpdate();
    try {
        while (nodeType() != lornevia.xml.XmlNodeType.Element) {
            read();
        }
        readElement(null);  
    }
    finally {
        cluster.endUpdate();
        fullFidelityHeader = null;
    }
}

/// <summary>
/// Reads every sibling element at the current depth and stops once the reader rises above it. A
/// sibling the schema rejects is skipped with its subtree. Otherwise the previous sibling, if not
/// yet added, is added first; then the new element is built and its attributes are read. Deeper
/// elements recurse with the latest accepted sibling as parent, or are skipped when none was
/// accepted yet. The last sibling is added on exit.
/// </summary>
private void readElement(CdmReader.Parser.Element parent)
{
    int nodeDepth = depth();
    CdmReader.Parser.Element element = null;
    while (!isEof()) {
        if (nodeType() != lornevia.xml.XmlNodeType.Element) {
            read();
            if (depth() < nodeDepth) {
                break;
            }
        }
        else {
            if (depth() < nodeDepth) {
                break;
            }
            if (depth() == nodeDepth) {
                string alias = this.name();
                string name = translator.translate(alias);
                if (name == null) {
                    skip();
                }
                else {
                    // Adding the previous sibling only at this point lets its children be read
                    // into it first; the done flag keeps an element from being added twice.
                    if (element != null && !element.done) {
                        add(element);
                    }
                    // Images get an ImageElement so that frames can be collected under them.
                    if (com.ms.vjsharp.lang.StringImpl.equals(name, lornevia.data.dicom.Dicom.Image)) {
                        element 
                            = new CdmReader.Parser.ImageElement(this, name, parent);
                    }
                    else {
                        element = new CdmReader.Parser.Element(this, name, parent);
                    }
                    readAttributes(element, alias);
                    // An element with no content has no children to wait for, so it is added at
                    // once.
                    if (isEmptyElement()) {
                        add(element);
                    }
                    read();
                }
            }
            else if (element == null) {
                skip();
            }
            else {
                readElement(element);
            }
        }
    }
    if (element != null && !element.done) {
        add(element);
    }
}

/// <summary>
/// Fills the element's map by tag. Attributes with tag zero are dropped, and tag 0x00041500 is
/// stored as 0x65092002. A repeated tag is joined with a backslash, so values A then B give A\B,
/// except for 0x20075082, where the later value replaces the earlier one. Tag 0x20075084 is not
/// stored in the map but decoded into the parser's header buffer.
/// </summary>
private void readAttributes(CdmReader.Parser.Element element, string @alias)
{
    for (bool more = moveToFirstAttribute(); more; more = moveToNextAttribute()) {
        string name = this.name();
        int tag = owner.schema.translateTag(alias, name);
        if (tag == 0) {
            continue;
        }
        if (tag == 0x00041500) {
            tag = 0x65092002;
        }
        string value 
            = owner.schema.translateValue(name, tag, this.value());
        java.lang.Integer key 
            = new java.lang.Integer(tag);
        if (tag == 0x20075084) {
            // A value starting with the MEM scheme name is parsed as a reference, and its DATA
            // parameter is decoded instead; without a DATA parameter the attribute is ignored and
            // the buffer is left as it was.
            if (com.ms.vjsharp.lang.StringImpl.startsWith(value, DataReference.Scheme.MEM.ToString())) {
                lornevia.data.DataReference reference 
                    = lornevia.data.DataReference.parse(value);
                string embedded 
                    = reference.getParameterValue(DataReference.Parameter.DATA);
                if (embedded != null) {
                    value = embedded;
                }
                else {
                    continue;
                }
            }
            fullFidelityHeader = lornevia.util.Base64Codec.decode(value);
        }
        else {
            if (tag != 0x20075082) {
                string oldValue = (string)element.map.get(key);
                if (oldValue != null) {
                    value = new System.Text.StringBuilder(oldValue).Append('\\').Append(value).ToString();
                }
            }
            element.map.put(key, value);
        }
    }
    // Returns the reader to the element so that isEmptyElement and read act on the element, not on
    // its last attribute.
    moveToElement();
}

/// <summary>
/// Walks up from the element itself to the nearest Series and returns that element's modality value
/// (tag 0x00080060) with a leading backslash. With no Series, or no modality on it, the result is
/// \OT.
/// </summary>
private string getSopClass(CdmReader.Parser.Element element)
{
    java.lang.Integer tag 
        = new java.lang.Integer(0x00080060);
    string modality = null;
    for ( /**/; element != null; element = element.parent) {
        if (com.ms.vjsharp.lang.StringImpl.equals(element.name, lornevia.data.dicom.Dicom.Series)) {
            modality = (string)element.map.get(tag);
            break;
        }
    }
    return new System.Text.StringBuilder().Append("\\").Append(
                     modality == null 
                     ? "OT"
                     : modality).ToString();
}

////////////////////////////////////////////////////////////////////////////////
private class Element : object
{
/// <summary>
/// The origin of the definition named by the element; it must be the child of the parent element's
/// definition origin, or construction throws.
/// </summary>
public readonly lornevia.data.model.DataSetDefinition definition;
/// <summary>
/// Attribute values as strings keyed by Integer tag; repeated tags hold backslash-joined values.
/// </summary>
public readonly java.util.Map map;
public CdmReader.Parser.Element parent;
/// <summary>
/// Checked by readElement before adding, so the element is not added twice.
/// </summary>
public bool done;
/// <summary>
/// Primary key tags from the cluster schema; only the root element may have none.
/// </summary>
public readonly int[] keys;
public readonly string name;
private CdmReader.Parser parser;

/// <summary>
/// Throws IOException when the infospace has no definition for the name, when the definition's
/// parent differs from the parent element's, or when a non-root definition has no primary keys.
/// </summary>
public Element(CdmReader.Parser parser, string name, CdmReader.Parser.Element parent) 
: base()
{
    this.parser = parser;
    if (parser == null) {
        com.ms.vjsharp.lang.ObjectImpl.getClass(parser);
    }
    map = new java.util.HashMap();
    done = false;
    this.name = name;
    this.parent = parent;
    lornevia.data.model.DataSetDefinition definition 
        = parser.cluster.infospace().getDataSetDefinition(name);
    if (definition == null) {
        throw new java.io.IOException(new System.Text.StringBuilder().Append("no DataSet definition found for ").Append(name).ToString());
    }
    this.definition = definition.getOrigin();
    if (parent != null && parent.definition != this.definition.getParent().getOrigin()) {
        throw new java.io.IOException(name + " isn't the child of " + parent.name);
    }
    keys = 
        parser.cluster.getSchema().getKeys(this.definition);
    if (keys == null || keys.Length == 0) {
        if (!com.ms.vjsharp.lang.StringImpl.equals(name, lornevia.data.dicom.Dicom.Root)) {
            throw new java.io.IOException(new System.Text.StringBuilder().Append("no primary keys defined for ").Append(name).ToString());
        }
    }
}

/// <summary>
/// Keys missing from the map act as wildcards, and each present key must equal the node's attribute
/// as XML text. If every key is missing, nothing matches. With keys A and B and only A=1 set, any
/// node with A=1 matches whatever its B; with neither set, no node matches.
/// </summary>
public virtual bool match(lornevia.data.model.DataNode node)
{
    int wildcards = 0;
    for (int i = 0; i < keys.Length; i++) {
        string value 
            = (string)map.get(new java.lang.Integer(keys[i]));
        if (value == null) {
            ++ wildcards;
        }
        else {
            lornevia.data.model.DataAttribute attribute 
                = node.get(keys[i]);
            if (attribute == null) {
                return false;
            }
            if (!com.ms.vjsharp.lang.StringImpl.equals(value, attribute.toXmlString())) {
                return false;
            }
        }
    }
    return wildcards == keys.Length ? false : true;
}

}

private class ImageElement : CdmReader.Parser.Element
{
/// <summary>
/// Frame elements collected under this image; null until the first addFrame.
/// </summary>
public java.util.ArrayList frames;
private CdmReader.Parser parser;

public ImageElement(CdmReader.Parser parser, string name, CdmReader.Parser.Element parent) 
: base(parser, name, parent)
{
    this.parser = parser;
    if (parser == null) {
        com.ms.vjsharp.lang.ObjectImpl.getClass(parser);
    }
    frames = null;
}

public virtual void addFrame(CdmReader.Parser.Element frame)
{
    if (frames == null) {
        frames = new java.util.ArrayList();
    }
    frames.add(frame);
}

public virtual java.util.ArrayList getFrames()
{
    return frames;
}

/// <summary>
/// True when frames were collected or, failing that, when the frame count attribute 0x00280008 is
/// present at all, whatever its value.
/// </summary>
public virtual bool isMultiframe()
{
    string count;
    bool multiframe;
    if (frames != null && !frames.isEmpty()) {
        multiframe = true;
    }
    else {
        count = (string)map.get(new java.lang.Integer(0x00280008));
        multiframe = count == null ? false : true;
    }
    return multiframe;
}

}

private class Translator : object, java.util.Map.Entry, java.util.Iterator
{
private string name;
private string value;
private bool phase;
private CdmReader.Parser parser;

/// <summary>
/// Passes itself to the schema as an iterator over the current element's attributes. Each next
/// moves the reader on and returns this same object as the entry, so an entry's key and value must
/// be read before the following call. phase is cleared afterwards, so the iterator is empty outside
/// translate.
/// </summary>
public virtual string translate(string @alias)
{
    phase = parser.moveToFirstAttribute();
    string translated = parser.owner.schema.translateNode(alias, this);
    phase = false;
    return translated;
}

public virtual bool hasNext()
{
    return phase;
}

public virtual object next()
{
    if (!phase) {
        throw new java.util.NoSuchElementException();
    }
    name = parser.name();
    value = parser.value();
    phase = parser.moveToNextAttribute();
    return this;
}

public virtual object getKey()
{
    return name;
}

public virtual object getValue()
{
    return value;
}

/// <summary>
/// Entries and the iterator are read-only.
/// </summary>
public virtual object setValue(object value)
{
    throw new java.lang.UnsupportedOperationException();
}

public virtual void remove()
{
    throw new java.lang.UnsupportedOperationException();
}

public  Translator(CdmReader.Parser parser) 
: base()
{
    this.parser = parser;
    if (parser == null) {
        com.ms.vjsharp.lang.ObjectImpl.getClass(parser);
    }
}

}

private class RejectDetector : object, lornevia.data.DataCluster.Validator
{
public bool rejected;
private lornevia.data.DataCluster.Validator peer;
private CdmReader.Parser parser;

public  RejectDetector(CdmReader.Parser parser) 
: base()
{
    this.parser = parser;
    if (parser == null) {
        com.ms.vjsharp.lang.ObjectImpl.getClass(parser);
    }
    rejected = false;
    peer = null;
    // Installs itself as the cluster's validator and keeps the previous one as peer; detach puts
    // the peer back.
    peer = parser.cluster.getValidator();
    parser.cluster.setValidator(this);
}

public virtual void detach()
{
    parser.cluster.setValidator(peer);
}

/// <summary>
/// Forwards to the previous validator and records whether it rejected the node. With no peer,
/// nothing is ever rejected, and rejected reflects only the latest call.
/// </summary>
public virtual bool validate(lornevia.data.model.DataNode data)
{
    if (peer != null) {
        rejected = !peer.validate(data);
    }
    return !rejected;
}

}

/////////////////////////////////////////////////////////////////////////

public class NodeMatcher : object, lornevia.data.model.DataEntity.TraverseHandler
{
private CdmReader.Parser parser;
/// <summary>
/// Traversal callback whose relay is the Element being placed. A node of the element's parent
/// definition gives Backtrack, a node of any other definition gives null, and a node of the
/// element's own definition is returned when the element's keys match it. Non-node entities give
/// Backtrack.
/// </summary>
public virtual object handle(lornevia.data.model.DataEntity entity, object relay, java.util.List path)
{
    object result;
    if (entity is lornevia.data.model.DataNode) {
        lornevia.data.model.DataNode node 
            = (lornevia.data.model.DataNode)(object)entity;
        CdmReader.Parser.Element element 
            = (CdmReader.Parser.Element)relay;
        if (element.definition == node.definition().getParent()) {
            result = lornevia.data.model.DataEntity.Backtrack;
        }
        else if (element.definition != node.definition()) {
            result = null;
        }
        else {
            result = element.match(node) ? entity : null;
        }
    }
    else {
        result = lornevia.data.model.DataEntity.Backtrack;
    }
    return result;
}

public NodeMatcher(CdmReader.Parser parser) 
    : base()
{
    this.parser = parser;
    if (parser == null) {
        com.ms.vjsharp.lang.ObjectImpl.getClass(parser);
    }
}

}

} // end of class CdmReader.Parser

public partial
class Resolver : object, lornevia.data.model.Context
{
/// <summary>
/// Nodes without tag 0x00080018 are only descended into, each child resolved in turn. Image nodes
/// load bulk data. With existing children, every frame lacking 0x2001107D is resolved. Without
/// children, frames are created for a frame count above one, and the image itself is resolved when
/// it lacks 0x7FE00010. Other nodes carrying either reference tag have the referenced file read.
/// </summary>
public virtual void resolve(DataCluster cluster, DataNode node)
{
    if (node.contains(0x00080018)) {
        System.String payload 
            = node.getStringAt(0x65092002, 0, null);
        System.String embedded 
            = node.getStringAt(0x20075082, 0, null);
        if (com.ms.vjsharp.lang.StringImpl.equals(lornevia.data.dicom.Dicom.Image, node.name())) {
            if (!(node.children().isEmpty())) {
                for (int i = 0; i < node.children().size(); i++) {
                    DataNode frame 
                        = (DataNode)node.children().get(i);
                    if (!frame.contains(0x2001107D)) {
                        resolveBulk(cluster, frame);
                    }
                }
            }
            else {
                // Frame count defaults to 0. For a count of 3, frames numbered 1, 2 and 3 are
                // created, added as children, and recorded as Added whenever addSopReference
                // accepts them.
                int frames = node.getIntAt(0x00280008, 0, 0);
                if (frames > 1) {
                    lornevia.data.model.DataSetDefinition frameDef 
                        = node.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Frame);
                    for (int i = 0; i < frames; i++) {
                        DataNode frame;
                        if (i == node.children().size()) {
                            frame = new DataNode(frameDef); // empty Frame
                            frame.setAt(0x2001107C, 0, i + 1);
                            node.children().add(frame);
                            if (cluster.addSopReference(frame)) {
                                cluster.recordChange(StateTransition.Added, frame);
                            }
                        }
                        else {
                            frame = (DataNode)node.children().get(i);
                            frame.setAt(0x2001107C, 0, i + 1);
                        }
                        if (!frame.contains(0x2001107D)) {
                            // Frame-specific payload
                            resolveBulk(cluster, frame);
                        }
                    }
                }
                if (!node.contains(0x7FE00010)) {
                    // Global payload
                    resolveBulk(cluster, node);
                }
            }
        }
        else if (payload != null || embedded != null) {
            // When only the embedded reference exists, a DICOM-type reference supplies the file
            // path; any other type leaves payload null, so readReference reads nothing.
            if (payload == null) {
                DataReference reference
                    = DataReference.parse(embedded);
                if (reference.getType() == DataReference.Type.APPLICATION_DICOM) {
                    payload = reference.getFilePath();
                }
            }
            readReference(cluster, payload);
        }
    }
    else {
        java.util.Iterator iter 
            = node.children().iterator();
        while (iter.hasNext()) {
            resolve(cluster, (DataNode)iter.next());
        }
    }
}

/// <summary>
/// Tries resolveNakedBulk first. Failing that, a DICOM-type embedded reference on the node is read.
/// Without one, the path in tag 0x65092002 is read from the node, or from its parent image when the
/// node is a frame.
/// </summary>
public virtual void resolveBulk(DataCluster cluster, DataNode node)
{
    if (!resolveNakedBulk(cluster, node)) {
        System.String embedded
            = node.getStringAt(0x20075082, 0, null);
        if (embedded != null) {
            DataReference reference
                = DataReference.parse(embedded);
            if (reference.getType() == DataReference.Type.APPLICATION_DICOM) {
                readReference(cluster, reference.getFilePath());
            }
        }
        else {
            DataNode frameOrImage 
                = com.ms.vjsharp.lang.StringImpl.equals(lornevia.data.dicom.Dicom.Frame, node.name()) 
                  ? node.getParent() : node;
            readReference(cluster, frameOrImage.getStringAt(0x65092002, 0, null)); 
        }
    }
}

/// <summary>
/// Frames keep their bulk under 0x2001107D and other nodes under 0x7FE00010, the same tags resolve
/// checks before loading. A DeferredBulk also gets a content refiner on the node.
/// </summary>
public void setBulk(DataNode node, lornevia.data.model.Bulk bulk)
{
    node.set(com.ms.vjsharp.lang.StringImpl.equals(lornevia.data.dicom.Dicom.Frame, node.name()) 
             ? 0x2001107D 
             : 0x7FE00010, bulk);

    if (bulk is DeferredBulk) {
        lornevia.data.dicom.SoftcopyPresentation.enableContentRefiner(node);
    }
}

/// <summary>
/// Reads the file through DcmReader when a path is given. The cluster is reset afterwards in every
/// case, including a null path or a failed read.
/// </summary>
public virtual void readReference(DataCluster cluster, string file)
{
    try {
        if (file != null) {
            lornevia.data.dicom.DcmReader reader
                = new lornevia.data.dicom.DcmReader();
            reader.read(cluster, file);
        }
    }
    finally {
        cluster.reset();
    }
}

public partial
class SharedMemoryBulk : BulkMapping
{
private java.io.File file;
private java.nio.channels.FileChannel channel;
private java.nio.MappedByteBuffer mapping;
private string transferSyntax;
private long position;
private long size;
private readonly System.Object mutex;
private int refcnt;

/// <summary>
/// Only records the file, transfer syntax and byte range; nothing is opened here.
/// </summary>
public  SharedMemoryBulk(string fileName, string transferSyntax, long position, long size) 
: base()
{
    mutex = new System.Object();
    file = new java.io.File(fileName);
    this.transferSyntax = transferSyntax;
    this.position = position;
    this.size = size;
}

public virtual bool canRead()
{
    return true;
}

public virtual string getTransferSyntax()
{
    return transferSyntax;
}

public virtual int getLength()
{
    return (int)size;
}

public virtual int getOffset()
{
    return (int)position;
}

public virtual string getFileName()
{
    return file.getAbsolutePath();
}

/// <summary>
/// This bulk is reported as readable but never writable.
/// </summary>
public virtual bool canWrite()
{
    return false;
}

}

}

}

public 
class CdmTransformer : object, DataTransformer
{
private readonly DataCluster relay;
private readonly lornevia.data.model.DataNode seed;

/// <summary>
/// relay must not be null; seed may be null, in which case endDataset adds no keys.
/// </summary>
public CdmTransformer(DataCluster relay, lornevia.data.model.DataNode seed)
{
    if (relay == null) {
        throw new java.lang.IllegalArgumentException();
    }
    this.relay = relay;
    this.seed = seed;
}

public virtual void beginDataset(string type)
{
    relay.beginDataset(type);
}

/// <summary>
/// Walks from seed up through its parents, adding every key value present, and stops at the first
/// node whose definition has no keys. For an image under a series under a study, the image, series
/// and study keys are all appended before the relay closes the data set.
/// </summary>
public virtual void endDataset()
{
    for (lornevia.data.model.DataNode node = seed; node != null; node = node.getParent()) {
        int[] keys = relay.getSchema().getKeys(node.definition());
        if (keys == null) {
            break;
        }
        for (int i = 0; i < keys.Length; i++) {
            object value = node.getAt(keys[i], 0, null);
            if (value != null) {
                relay.addAttribute(keys[i], value);
            }
        }
    }
    relay.endDataset();
}

public virtual bool beginSequence(int tag)
{
    return relay.beginSequence(tag);
}

public virtual void endSequence()
{
    relay.endSequence();
}

public virtual void addAttribute(int tag, object value)
{
    relay.addAttribute(tag, value);
}

public virtual void reset()
{
    relay.reset();
}

public virtual void beginUpdate()
{
    relay.beginUpdate();
}

public virtual void endUpdate()
{
    relay.endUpdate();
}

} // end of class CdmTransformer

} // end of package lornevia.data
