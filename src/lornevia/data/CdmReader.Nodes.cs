using lornevia.data.model;

namespace lornevia.data
{
public partial
class CdmReader
{
public partial
class CdmSchema
{
    /// <summary>
    /// Attribute names are "T" followed by the tag as eight hex digits, e.g. "T00200010"; any
    /// other name gives 0 and is skipped.
    /// </summary>
    public virtual int translateTag(string node, string name)
    {
        if (name.Length != 9 || name[0] != 'T') {
            return 0;
        }
        try {
            return (int)System.Convert.ToUInt32(name.Substring(1), 16);
        }
        catch (System.FormatException) {
            return 0;
        }
    }
}

private partial class Parser
{
    /// <summary>
    /// Adds the data set of an element, with the attributes of its ancestors, to the cluster
    /// (after the full-fidelity header read with it, if any) and links the bulk data of the node
    /// it became. A frame waits for its image, which adds one data set per frame. Ancestors count
    /// as added with it, since their attributes went in with its data set.
    /// </summary>
    private void add(CdmReader.Parser.Element element)
    {
        element.done = true;
        if (element.parent is ImageElement) {
            ((ImageElement)element.parent).addFrame(element);
            return;
        }
        java.util.ArrayList frames = element is ImageElement ? ((ImageElement)element).getFrames() : null;
        CdmReader.Parser.RejectDetector detector = new CdmReader.Parser.RejectDetector(this);
        try {
            if (fullFidelityHeader != null) {
                new lornevia.data.dicom.DcmReader().read(cluster, new java.io.ByteArrayInputStream(fullFidelityHeader));
                fullFidelityHeader = null;
            }
            for (int i = 0; i < (frames == null ? 1 : frames.size()); i++) {
                cluster.beginDataset(getSopClass(element));
                for (CdmReader.Parser.Element e = element; e != null; e = e.parent) {
                    addAttributes(e);
                }
                if (frames != null) {
                    addAttributes((CdmReader.Parser.Element)frames.get(i));
                }
                cluster.endDataset();
            }
        }
        finally {
            detector.detach();
        }
        for (CdmReader.Parser.Element e = element.parent; e != null; e = e.parent) {
            e.done = true;
        }
        if (!detector.rejected) {
            DataNode node = cluster.getRoot().traverse(matcher, element) as DataNode;
            if (node != null) {
                owner.resolve(cluster, node);
            }
        }
    }

    private void addAttributes(CdmReader.Parser.Element element)
    {
        java.util.Iterator i = element.map.entrySet().iterator();
        while (i.hasNext()) {
            java.util.Map.Entry entry = (java.util.Map.Entry)i.next();
            cluster.addAttribute(((java.lang.Integer)entry.getKey()).intValue(), entry.getValue());
        }
    }
}

public partial
class Resolver
{
    /// <summary>
    /// Links bulk data the node references directly as a raw region of a file (a data reference
    /// of type application/octet-stream with its offset, length and transfer syntax); false when
    /// it has none.
    /// </summary>
    public virtual bool resolveNakedBulk(DataCluster cluster, DataNode node)
    {
        System.String uri = node.getStringAt(0x20075082, 0, null);
        if (uri == null) {
            return false;
        }
        DataReference reference = DataReference.parse(uri);
        if (reference.getType() != DataReference.Type.APPLICATION_RAW) {
            return false;
        }
        setBulk(node, new SharedMemoryBulk(reference.getFilePath(), reference.getTransferSyntax(), reference.getOffset(), reference.getLength()));
        return true;
    }

    public partial
    class SharedMemoryBulk
    {
        /// <summary>
        /// Maps the region read-only on the first call; each call must be paired with
        /// releaseAddress, and the last release unmaps it.
        /// </summary>
        public virtual long obtainAddress()
        {
            lock (mutex) {
                if (mapping == null) {
                    try {
                        channel = lornevia.util.Platform.Nio.Channels.getChannel(new java.io.RandomAccessFile(file, "r"));
                        mapping = channel.map(java.nio.channels.FileChannel.MapMode.READ_ONLY, position, size);
                    }
                    catch (java.io.IOException e) {
                        lornevia.util.Logger.getLogger(java.lang.Class.FromType(GetType())).error(e.ToString());
                        throw new java.lang.IllegalStateException();
                    }
                }
                refcnt++;
                return lornevia.util.Platform.Nio.address(mapping);
            }
        }

        public virtual void releaseAddress()
        {
            lock (mutex) {
                if (mapping == null) {
                    throw new java.lang.IllegalStateException();
                }
                if (--refcnt > 0) {
                    return;
                }
                lornevia.util.Platform.Nio.dispose(mapping);
                mapping = null;
                channel.close();
                channel = null;
            }
        }
    }
}
}
}
