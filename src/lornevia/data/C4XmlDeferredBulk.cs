/*
 * Loads pixel bulk data for nodes of a parsed data tree on demand, and lets frames that point at
 * the same file share a single read. Resolver gives each bulk node it cannot resolve directly a
 * C4XmlDeferredBulk. That bulk reuses the Relay of a sibling frame whose file name matches, or
 * gets a new Relay. provide hands the bulk to its Relay, which starts loader.read once and passes
 * the bulk as both validator and listener. validate stores the loaded data in this node or in
 * every sibling frame, and completed marks this node or all sibling frames complete.
 */
using System;
using java.lang;
using java.util;

using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.util;

namespace lornevia.data
{
    public class C4XmlDeferredBulk : AbstractAsyncResult, DeferredBulk, UriReferent, DataLoader.Validator, AsyncResult.Listener
    {
        private const int AnchorFilePathTag = 537350274;
        private const int FilePathTag = 1695096834;
        private const int PixelDataTag = 536940669;

        /// <summary>
        /// Node this bulk belongs to; identity returns it and all path lookups start from it.
        /// </summary>
        DataNode host;
        /// <summary>
        /// Several frame bulks can hold the same Relay, so they share one read.
        /// </summary>
        Relay relay;
        /// <summary>
        /// Volatile because validate on one frame's bulk can write another frame's inner value,
        /// which other threads may then read.
        /// </summary>
        private volatile EncodedBulk inner;
        
        public C4XmlDeferredBulk(Relay relay, DataNode host)
        {
            this.relay = relay;
            this.host = host;
        }
        
        public virtual string getFileName() { return getFileName(host); }
        
        /// <summary>
        /// Uses the anchor string only when it parses as an APPLICATION_DICOM reference, taking its
        /// file path. Otherwise it falls back to the FilePathTag string, which is empty when
        /// absent.
        /// </summary>
        public static string getFileName(DataNode node)
        {
            string fn = node.getStringAt(AnchorFilePathTag, 0, null);
            // A Frame node reads its file path from its parent, and any other node reads its own.
            DataNode parent = !String.Equals(Dicom.Frame, node.name()) ? node : node.getParent();
            
            string fp2 = parent.getStringAt(FilePathTag, 0, "");
            string fn2;
            
            if (fn != null)
            {
                DataReference r2 = DataReference.parse(fn);
                if (r2.getType() == DataReference.Type.APPLICATION_DICOM)
                {
                    fn2 = r2.getFilePath();
                }
                else
                {
                    fn2 = fp2;
                }
                
            }
            else 
            {
                fn2 = fp2;
            }

            return fn2;
        }

        /// <summary>
        /// Returns a fixed default string until validate has stored the encoded bulk.
        /// </summary>
        public virtual string getTransferSyntax() { return inner == null ? "0.0.0.0.0.0.0" : inner.getTransferSyntax(); }
        
        /// <summary>
        /// Stays null until complete() has run, even if inner is already set.
        /// </summary>
        public override object state() { return !isCompleted() ? null : inner; }
        
        public override object identity() { return host; }
        
        /// <summary>
        /// Returns this as the async handle; a Relay that already started its read ignores later
        /// calls.
        /// </summary>
        public virtual AsyncResult provide()
        { relay.provide(this); return this; }
        
        public virtual bool validate(TransferSynchronizer proxy)
        {
            object o = proxy.stealBulk();

            if (o is Bulk[])
            {
                // multi-frame set
                Bulk[] ba = (Bulk[])o;
                
                // Frames are matched to loaded bulks by position among the host parent's children.
                List nl = host.getParent().children();
                int i, n = nl.size();
                
                // On a count mismatch only the shorter range is linked: with 3 bulks and 5 frames,
                // frames 0 to 2 get data and frames 3 and 4 keep a null inner.
                if (n != ba.Length)
                {
                    Logger.getLogger(Class.FromType(typeof(CdmReader))).warn("frame number mismatch");
                    n = java.lang.Math.min(ba.Length, n);
                }
                
                // no matter actual and theoretical, link-up in available scope
                for (i = 0; i < n; i++)
                {
                    DataNode frame = (DataNode)nl.get(i);
                    C4XmlDeferredBulk b
                        = (C4XmlDeferredBulk)frame.getBulkAt(PixelDataTag, 0, null);
                    // A frame without a deferred bulk is skipped, but its index still uses up the
                    // bulk at that position.
                    if (b == null)
                        continue;
                    b.inner = (EncodedBulk)ba[i];
                }
            }
            else if (o is EncodedBulk)
            {
                // single-frame
                inner = (EncodedBulk)o;
            }
            
            // Returns true whatever type the stolen object has.
            return true;
        }
        
        public virtual void completed(AsyncResult result)
        {
            // One read serves all sibling frames, so a frame completes every sibling that has a
            // deferred bulk.
            if (String.Equals(Dicom.Frame, host.name()))
            {
                Iterator iter = host.getParent().children().iterator();
                while (iter.hasNext())
                {
                    DataNode node = (DataNode)iter.next();
                    C4XmlDeferredBulk cdb
                        = (C4XmlDeferredBulk)node.getBulkAt(PixelDataTag, 0, null);
                    if (cdb != null)
                        cdb.complete();
                }
            }
            else
            {
                // according to the hook-on usages, this event need to happen when finish
                complete();
            }
        }
        
        public virtual string getUri()
        {
            // Returns a non-null anchor string unchanged; only when it is absent is a reference
            // built from the file path.
            string fn = host.getStringAt(AnchorFilePathTag, 0, null);

            if (fn == null)
            {
                DataNode parent = !String.Equals(Dicom.Frame, host.name()) ? host : host.getParent();

                string fp = parent.getStringAt(FilePathTag, 0, "");
                DataReference r = DataReference.parse(fp);

                DataReference.Type type = r.getType();
                DataReference.Scheme scheme = r.getScheme();
                string path = r.getFilePath();
                
                // Missing parts get defaults: a bare path with no type or scheme becomes an
                // APPLICATION_DICOM reference with the FILE scheme.
                if (type == DataReference.Type.UNKNOWN || type.ToString().Length == 0)
                    type = DataReference.Type.APPLICATION_DICOM;
                
                if (scheme == DataReference.Scheme.UNKNOWN || scheme.ToString().Length == 0)
                    scheme = DataReference.Scheme.FILE;
                
                fn = DataReference.build(type, scheme, path);
            }
            
            return fn;
        }
        
        public class Resolver : C4XmlReader.Resolver
        {
            DataLoader dg;
            
            public Resolver(DataLoader loader) { dg = loader; }
            
            public virtual DataLoader loader() { return dg; }
            
            /// <summary>
            /// Only nodes that resolveNakedBulk does not handle get a deferred bulk.
            /// </summary>
            public override void resolveBulk(DataCluster cluster, DataNode node)
            {
                // bulk node itself maybe not hooked. For example Bulk node or multi-valued item
                if (!resolveNakedBulk(cluster, node))
                {
                    if (String.Equals(Dicom.Frame, node.name()))
                    {
                        // if other frames refer to the same file, share one object by different node
                        string file = getFileName(node);
                        DataNode parent = node.getParent();
                        List frames = parent.children();
                        int i, n = frames.size();
                        for (i = 0; i < n; i++)
                        {
                            DataNode frame = (DataNode)frames.get(i);
                            C4XmlDeferredBulk cdb
                                = (C4XmlDeferredBulk)frame.getBulkAt(PixelDataTag, 0, null);
                            
                            // The first sibling with an equal file name gives its Relay to the new
                            // bulk, so no second read is started.
                            if (cdb != null && String.Equals(file, cdb.getFileName()))
                            {
                                setBulk(node, new C4XmlDeferredBulk(cdb.relay, node));
                                return;
                            }
                        }
                    }
                    
                    // If the node is not a frame, or no sibling matches, it gets its own Relay and
                    // so its own read.
                    Relay relay = new Relay(dg, cluster);
                    setBulk(node, new C4XmlDeferredBulk(relay, node));
                }
            }
        }

        /// <summary>
        /// Starts one loader read for a cluster, however many bulks ask for it.
        /// </summary>
        public class Relay
        {
            DataCluster cluster;
            DataLoader loader;
            private volatile bool engaged;
            private readonly object mutex = new object();
            
            public Relay(DataLoader loader, DataCluster cluster)
            {
                this.loader = loader;
                this.cluster = cluster;
            }
            
            public virtual void provide(C4XmlDeferredBulk bulk)
            {
                lock (mutex)
                {
                    // The lock together with the flag lets only the first caller start the read;
                    // every later call returns without effect.
                    if (!engaged)
                    {
                        engaged = true;
                        // The bulk that triggers the read is registered as the listener on its
                        // result.
                        loader.read(cluster, bulk.getFileName(), bulk)
                             .notify(bulk);
                    }
                }
            }
        }
    }
}
