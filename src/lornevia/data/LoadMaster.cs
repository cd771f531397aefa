/*
 * Loads image pixel data on demand for the nodes of a cluster. newBulk gives each node a Bulk
 * bound to this loader, and that Bulk's read fills its encoded content in one of two ways: through
 * a channel decoder, or through a reader that plays the file into the inherited proxy. The way is
 * fixed at construction from a preference. A file with several frames is split across the sibling
 * nodes under the host's parent, so frame i goes to child i. stop clears both queues and keeps a
 * read that is still running from merging.
 */
namespace lornevia.data {
    using System;
    using java.lang;
    using System = global::System;
    using java.util;
    using com.ms.vjsharp.lang;
    using lornevia.data.dicom;
    using lornevia.data.dicom.codec;
    using lornevia.data.model;
    using lornevia.util;
    using lornevia.imaging;
    
    
    public class LoadMaster : AbstractLoadMaster {
        
        /// <summary>
        /// When true, Bulk.read decodes pixel data with dcmDecoder over a file or I/O channel; when
        /// false, it parses the whole file with reader into the proxy. It is read once, from
        /// preferences, in the constructor.
        /// </summary>
        private bool fastP10;
        
        /// <summary>
        /// Set by stop: a read that ends later merges nothing into the cluster.
        /// </summary>
        private volatile bool stopped;
        
        /// <summary>
        /// One reader shared by every Bulk this loader creates; the slow path resets the proxy
        /// before each use so nothing from an earlier read carries over.
        /// </summary>
        private readonly DcmReader reader;
        
        /// <summary>
        /// Shared decoder for the fast path; Bulk.read resets it in a finally block, so a failed
        /// read leaves no state for the next one.
        /// </summary>
        private readonly DcmChannelReader dcmDecoder;
        
        /// <summary>
        /// Deferred pixel data for one node. read fills inner for this node or for its siblings,
        /// and merge passes the result on unless the loader has stopped.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute()]
        [com.ms.vjsharp.cor.JavaFlags(34)]
        private class Bulk : AbstractLoadMaster.AbstractBulk {
            
            /// <summary>
            /// Cached result of isRemote, null until its first call and reused after that, so a
            /// later change to the file name is not seen.
            /// </summary>
            private java.lang.Boolean remoteFile;
            
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private LoadMaster owner;
            
            public Bulk(LoadMaster owner, DataNode host) 
                    : base(owner, host) {
                this.owner = owner;
                if ((owner == null)) {
                    ObjectImpl.getClass(owner);
                }
                this.remoteFile = null;
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
            public override void read() {
                int frameCount;
                int proxyCount;
                if (this.isFastP10()) {
                    lornevia.data.dicom.channels.DcmInputChannel channel;
                    try {
                        // Remote names are read through DcmIO; local ones use a native file
                        // channel.
                        if (this.isRemote()) {
                            channel = new lornevia.data.dicom.channels.DcmInputIOChannel(new DcmIO(this.getFileName(), true, false));
                        }
                        else {
                            channel = new lornevia.data.dicom.channels.DcmInputNativeFileChannel(this.getFileName());
                        }
                        lornevia.data.model.Bulk[] frames = this.owner.dcmDecoder.getPixelData(channel);
                        // Several frames mean a multi-frame file shared by sibling nodes, and each
                        // child of the host's parent, this node included, takes the frame at its
                        // own index. Example: 4 children and 6 frames log a warning and fill
                        // children 0 to 3, and frames 4 and 5 are dropped.
                        if ((frames.Length > 1)) {
                            List nodes = this.getHost().getParent().children();
                            frameCount = nodes.size();
                            if ((frameCount != frames.Length)) {
                                lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(LoadMaster))).warn("frame number mismatch");
                                frameCount = java.lang.Math.min(nodes.size(), frames.Length);
                            }
                            for (int i = 0; (i < frameCount); i = (i + 1)) {
                                DataNode node = ((DataNode)(nodes.get(i)));
                                Bulk target = ((Bulk)(node.getBulkAt(Dicom.framePixelData, 0, null)));
                                // A child with no Bulk at Dicom.framePixelData is skipped, and its
                                // frame goes to no other node.
                                if ((target == null)) {
                                    continue;
                                }
                                target.inner = ((EncodedBulk)(frames[i]));
                            }
                        }
                        else {
                            // A single frame belongs to this node alone.
                            this.inner = ((EncodedBulk)(frames[0]));
                        }
                    }
                    finally {
                        // Runs even when decoding throws, so the shared decoder starts clean for
                        // the next read.
                        this.owner.dcmDecoder.reset(null);
                    }
                }
                else {
                    DcmIO io = new DcmIO(this.getFileName(), true, false);
                    // Clears what the previous read left in the shared proxy before the reader
                    // fills it again.
                    this.owner.proxy.reset();
                    this.owner.reader.read(this.owner.proxy, io);
                    // The result is either an array of per-frame bulks or a single encoded bulk;
                    // anything else leaves inner as it was.
                    System.Object stolen = this.owner.proxy.stealBulk();
                    // Unlike the fast path, any array here is spread over the siblings, even one
                    // with a single element, which then goes to the first child rather than to
                    // this node in particular.
                    if ((stolen is lornevia.data.model.Bulk[])) {
                        lornevia.data.model.Bulk[] bulks = ((lornevia.data.model.Bulk[])(stolen));
                        List nodes = this.getHost().getParent().children();
                        proxyCount = nodes.size();
                        if ((proxyCount != bulks.Length)) {
                            lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(LoadMaster))).warn("frame number mismatch");
                            proxyCount = java.lang.Math.min(nodes.size(), bulks.Length);
                        }
                        for (int i = 0; (i < proxyCount); i = (i + 1)) {
                            DataNode node = ((DataNode)(nodes.get(i)));
                            Bulk target = ((Bulk)(node.getBulkAt(Dicom.framePixelData, 0, null)));
                            if ((target == null)) {
                                continue;
                            }
                            target.inner = ((EncodedBulk)(bulks[i]));
                        }
                    }
                    else {
                        if ((stolen is EncodedBulk)) {
                            this.inner = ((EncodedBulk)(stolen));
                        }
                    }
                }
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual bool isRemote() {
                if ((this.remoteFile == null)) {
                    string fileName = this.getFileName();
                    this.remoteFile = new java.lang.Boolean((((StringImpl.length(fileName) > 7) 
                                        && (StringImpl.startsWith(fileName, "https:") || StringImpl.startsWith(fileName, "http:"))) 
                                        || StringImpl.startsWith(fileName, "\\")));
                }
                return this.remoteFile.booleanValue();
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override bool isFastP10() {
                return this.owner.fastP10;
            }
            
            /// <summary>
            /// A read of a stopped loader, under way when it stopped, plays nothing back into the
            /// cluster.
            /// </summary>
            public override void merge() {
                // Nothing in this class resets stopped, so once stop has run this loader merges
                // nothing again.
                if (!this.owner.stopped) {
                    base.merge();
                }
            }
            
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public override object MemberwiseClone() {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return ObjectImpl.jloToString(this);
            }
        }
        
        /// <summary>
        /// Chains to the main constructor with a null imaging context.
        /// </summary>
        public LoadMaster(DataTransformer cluster) 
                : this(cluster, null) {
        }

        /// <summary>
        /// Drops every queued image, so nothing more is read for the cluster, and keeps a read
        /// under way from merging into it; the loader thread then waits idle.
        /// </summary>
        public virtual void stop() {
            // The flag is raised before the queues are cleared, so a read that finishes while stop
            // waits for the lock already sees it and skips its merge.
            stopped = true;
            lock (mutex) {
                fastQueue.clear();
                slowQueue.clear();
            }
        }

        public override DeferredBulk newBulk(DataNode host) {
            // Each node gets a Bulk tied to this loader, which supplies its read route, the shared
            // reader and decoder, and the stop flag.
            DeferredBulk bulk = new Bulk(this, host);

            return bulk;
        }
        
	
	public LoadMaster(DataTransformer cluster, lornevia.imaging.ImagingContext context)
	: base(cluster, context)
	{
		// The preference is keyed on this class; when it is absent, fastP10 stays false and reads
		// go through the reader and proxy.
		fastP10 = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(lornevia.data.LoadMaster)), "LoadMaster.fast", false);
		reader = new DcmReader();
		dcmDecoder = new DcmChannelReader();
	}
        
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public override object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return ObjectImpl.jloToString(this);
        }
    }
}
