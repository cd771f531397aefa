/*
 * Navigates a database-backed DICOM data cluster and fills its node tree on demand from
 * asynchronous select and retrieve commands. DbsNavigator is a thin front end: nearly every call
 * is delegated to its Relay, which holds the cluster, the schema, the settings and one shared
 * TransferImpl that turns retrieved rows into child nodes. expandNode queries the child table
 * using the node's key values and blocks in sync on each result. It then marks the node expanded
 * through aspects stored under the relay's context, so later calls return at once. readTo primes a
 * subtree and adopts it into another cluster, while replicate rebuilds the ancestor chain and
 * streams each series through the Expando callback chain into a ReplicaTransfer.
 */
namespace lornevia.data.dbs {

using System;
using lornevia.data.model;
using lornevia.toolkit.database;
using lornevia.data.dicom;
using lornevia.util;

/// <summary>
/// Timeout, blockUI, expand and resolver are stored in the relay rather than the navigator, so a
/// setter here affects every navigator built over the same Relay instance, such as those made with
/// the (entity, relay) constructor.
/// </summary>
public class DbsNavigator : DataSourceNavigator {

    /// <summary>
    /// Default wait in milliseconds used by Relay.sync. Each new Relay copies it into its timeout
    /// field, and setTimeout refuses values below 500.
    /// </summary>
    private static int TIMEOUT = 30000;
    /// <summary>
    /// Batch size for Expando.advance: at most this many retrieve commands are issued before
    /// waiting for all of them to report back.
    /// </summary>
    private static int BUNCHSZ = 64;
    /// <summary>
    /// Default for Relay.blockUI, which is passed to the connection's wait on every sync.
    /// </summary>
    private static bool BLOCKUI = false;

    // @java.lang.Override
    public  override System.Object MemberwiseClone() {
        // Builds the copy through the copy constructor. reset and Relay.readTo use such a copy to
        // climb the tree to a DataNode without moving this navigator.
        return new lornevia.data.dbs.DbsNavigator(this);
    }

    /// <summary>
    /// Creates a fresh Relay for the cluster, connection and error handler and starts at the
    /// cluster root. A null handler is allowed, and Relay.error then only logs.
    /// </summary>
    public DbsNavigator(DataCluster cluster, DataSourceNavigator.ErrorHandler errhan, lornevia.toolkit.database.DatabaseConnection source)
             : base(cluster.getRoot(), 
                    new DbsNavigator.Relay(cluster, errhan, source)) {
        DbsNavigator.DbsInfoset.init();
    }

    public
    DbsNavigator(lornevia.data.model.DataNavigator other) : base(other) {
        DbsNavigator.DbsInfoset.init();
    }

    public DbsTransfer.ColumnSet columns() {
        return relay().columns;
    }

    /// <summary>
    /// Clears expansion state from the nearest DataNode at or above the current position and from
    /// everything below it. That state is the EXPANDED marker and pending job that expandNode keeps
    /// as aspects under the relay's context.
    /// </summary>
    public virtual void reset() {
        if (this.dataEntity() is DataNode) {
            reset((DataNode) this.dataEntity());
        } else {
            // The loop stops at the first DataNode or when there is no parent left, and the cast
            // below assumes a DataNode was reached.
            DbsNavigator copy = (DbsNavigator) this.MemberwiseClone();
            while (copy.moveToParent() && !(copy.dataEntity() is DataNode));
            reset((DataNode) copy.dataEntity());
        }
    }

    private void reset(DataNode node) {
        // Calls remove with the relay's context on this node, then recurses through every child,
        // so the whole subtree is handled the same way.
        node.remove(relay().context);
        java.util.Iterator it = node.children().iterator();
        while (it.hasNext()) {
            reset((DataNode) it.next());
        }
    }

    public virtual void setTimeout(int msec) {
        // Sync waits use this value. Anything below 500 ms is rejected with
        // IllegalArgumentException, and the old value is kept.
        if (msec < 500) {
            throw new java.lang.IllegalArgumentException();
        }
        relay().timeout = msec;
    }

    public virtual int getTimeout() {
        return relay().timeout;
    }
    
    public virtual void setBlockUI(bool block) {
        relay().blockUI = block;
    }
    
    public virtual bool getBlockUI() {
        return relay().blockUI;
    }
    
    public virtual void setExpand(bool expand) {
        relay().expand = expand;
    }

    public virtual bool getExpand() {
        return relay().expand;
    }

    public virtual void setResolver(DbsNavigator.Resolver resolver) {
        relay().resolver = resolver;
    }

    public virtual DbsNavigator.Resolver getResolver() {
        return relay().resolver;
    }
    
    public override bool hasChildren() {
        // The root is expanded explicitly before the base answers. expandNode returns immediately
        // on later calls once the root carries the EXPANDED marker.
        if (this.dataEntity() == cluster().getRoot()) {
            relay().expandNode(cluster().getRoot());
        }
        return base.hasChildren();
    }
    
    public override bool moveToFirstChild() {
        // Same eager root expansion as in hasChildren, so moving to the first child of the root
        // sees the loaded rows.
        if (this.dataEntity() == cluster().getRoot()) {
            relay().expandNode(cluster().getRoot());
        }
        return base.moveToFirstChild();
    }

    new public virtual DbsNavigator.Relay relay() {
        // Every constructor in this class hands a Relay to the base, which is why this cast is
        // expected to hold.
        return (DbsNavigator.Relay) base.relay;
    }

    public  override void readTo(DataCluster destination) {
        // @throws IOException
    
        relay().readTo(this, destination);
    }

    public virtual void readTo(DataCluster destination, bool replicate) {
        // @throws IOException
    
        if (replicate) {
            relay().replicate(this, destination);
        } else {
            relay().readTo(this, destination);
        }
    }

    public  override void read() {
        // @throws IOException
    
        relay().readTo(this, cluster());
    }

    public sealed class Model {

        public const int rawPatientName = 0x65091703;
    }

    public sealed class DbsInfoset {

        public const string prefix = "dicom";
        public static readonly lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix);
        private const string infosetFile = "infoset.xml";
        public static void init() {
        }
    }

    public override DataCluster cluster() {
        return relay().cluster;
    }

    public override string source() {
        // The navigator's source is reported as the string form of the relay schema's database
        // connection.
        return getConnection().ToString();
    }

    public virtual DatabaseConnection getConnection() {
        return relay().schema.connection;
    }

    public
    DbsNavigator(DataEntity entity, DbsNavigator.Relay relay) : base(entity, relay) {
        DbsNavigator.DbsInfoset.init();
    }

    /// <summary>
    /// Shared engine behind one or more navigators. It owns the cluster, schema, error handler and
    /// settings, and carries out every query, transfer and copy.
    /// </summary>
    public class Relay : lornevia.data.model.ActiveNavigator.Relay {

        /// <summary>
        /// sopLoader, transferor and context only keep a reference to this relay here. columns
        /// needs schema, so schema is assigned before it. The base receives null, and expander is
        /// set last. dsdSopInstances holds the four child definitions of a series, in the order
        /// image, presentation state, document, waveform.
        /// </summary>
        public Relay(DataCluster cluster, DataSourceNavigator.ErrorHandler errhan, DatabaseConnection source)
            : base(cluster.getRoot(), null) {
            this.sopLoader = new SopLoader(this);
            this.transferor = new TransferImpl(this);
            this.cluster = cluster;
            this.errhan = errhan;
            this.schema = source.schema;
            this.context = new ContextImpl(this);
            this.dsdSeries = cluster.infospace().getDataSetDefinition(Dicom.Series);
            this.dsdImage = cluster.infospace().getDataSetDefinition(Dicom.Image);
            this.dsdFrame = cluster.infospace().getDataSetDefinition(Dicom.Frame);
            this.dsdSopInstances = new java.util.ArrayList(4);
            this.dsdSopInstances.add(dsdImage);
            this.dsdSopInstances.add(cluster.infospace().getDataSetDefinition(Dicom.PresentationState));
            this.dsdSopInstances.add(cluster.infospace().getDataSetDefinition(Dicom.Document));
            this.dsdSopInstances.add(cluster.infospace().getDataSetDefinition(Dicom.Waveform));
            this.columns = new DbsTransfer.ColumnSet(schema);
            this.expander = new ExpanderImpl(this);
        }

        private
        class ExpandJob : AbstractAsyncResult {
            // @java.lang.Override
            public  override System.Object state() {
                return null;
            }

            // @java.lang.Override
            public  override System.Object identity() {
                return null;
            }

            // hack to make this method visible to 'Relay'
            public virtual void done() {
                complete();
            }
        }

        public readonly DataCluster cluster;
        public readonly DataSourceNavigator.ErrorHandler errhan;
        public readonly Context context;
        public readonly Schema schema;
        public readonly DataSetDefinition dsdSeries;
        public readonly DataSetDefinition dsdImage;
        public readonly DataSetDefinition dsdFrame;
        public readonly DbsTransfer.ColumnSet columns;
        public readonly java.util.Collection dsdSopInstances;
        /// <summary>
        /// When true, prime does no frame or resolver work, and readTo skips the resolver.
        /// TransferImpl.expand() also reports this value to the transfer stage.
        /// </summary>
        public bool expand = false;
        public DbsNavigator.Resolver resolver = null;
        /// <summary>
        /// Both values start from the outer defaults and are passed to the connection's wait in
        /// sync.
        /// </summary>
        public bool blockUI = DbsNavigator.BLOCKUI;
        public int timeout = DbsNavigator.TIMEOUT;
        /// <summary>
        /// Keys of the two per-node aspects under context. EXP_TAG holds EXPANDED ("y") once a
        /// node's children are loaded. EXP_JOB holds the ExpandJob of an expansion still running.
        /// </summary>
        private const  int EXP_TAG = unchecked((int) 0xF0F90001);
        private const  int EXP_JOB = unchecked((int) 0xF0F90002);
        private const string EXPANDED = "y";
        public readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(DbsNavigator)));

        /// <summary>
        /// Loads the children of one node from the database, once. A node already marked EXPANDED
        /// returns at once. A node with a running job makes the caller wait for that job. Otherwise
        /// this call claims the node by registering a new job and does the queries. On every exit
        /// after claiming, including errors and terminal nodes, the node is marked EXPANDED and the
        /// job is completed and removed.
        /// </summary>
        public virtual
        void expandNode(DataNode node) {
            lornevia.data.model.DataSet.ContextAspects cxt;
            bool exists = false;
            ExpandJob job = null;
            
            // Checking and claiming happen under the node's aspect lock, so two threads cannot
            // both start querying the same node.
            lock (cxt = node.aspects(context)) {
                if (cxt.contains(EXP_TAG) && EXPANDED.Equals(cxt.get(EXP_TAG))) {
                    return;
                }
                
                if (cxt.contains(EXP_JOB)) {
                    job = (ExpandJob)cxt.get(EXP_JOB);
                    exists = true;
                } else {
                    job = new ExpandJob();
                    node.setAspect(context, EXP_JOB, job);
                }
            }
            
            // Another thread owns the expansion, so only its completion is awaited, bounded by
            // timeout.
            if (exists) {
                sync(job);
                return;
            }

            // The node's own key values become the filter that picks its children out of the child
            // table.
            int[] keyTags = cluster.getSchema().getKeys(node.definition());
            
            // no 'series' at the top, so handle it specially.
            Schema.Table parentTable = schema.table(node.definition());
            
            // 'igi' = 'iod group instance'
            java.util.Collection igiSet;
            
            // A series has four possible child kinds, one per SOP instance definition. Every other
            // level has at most one child definition, taken from DbsTransfer.iod2child.
            if (node.definition() == dsdSeries) {
                igiSet = dsdSopInstances;
            }
            else {
                DataSetDefinition child = (DataSetDefinition)DbsTransfer.iod2child.get(node.definition());
                // No child definition means a leaf level. The node is marked and released at once,
                // without touching the database.
                if (child == null) {
                    // terminal, so do nothing
                    lock (cxt) {
                        node.setAspect(context, EXP_TAG, EXPANDED);
                        cxt.remove(EXP_JOB);
                    }
                    job.done();
                    return;
                }
                igiSet = new java.util.ArrayList(1);
                igiSet.add(child);
            }

            // The transferor is a single shared object that holds per-call node and result state,
            // so expansions that transfer rows are serialised on it. beginUpdate and endUpdate
            // bracket all changes to the cluster.
            lock (transferor) {
            cluster.beginUpdate();
            try {
                java.util.Iterator igiIterator = igiSet.iterator();
                while (igiIterator.hasNext()) {
                    Schema.Table childTable = schema.table((DataSetDefinition)igiIterator.next());
    
                    // A child definition with no table in this schema is skipped. For a series
                    // that can drop some of the four SOP kinds.
                    if (childTable == null) {
                        continue;
                    }
    
                    // patient name keys are not part of the query, so they are matched here
                    java.util.ArrayList pKeys = new java.util.ArrayList();
    
                    // the subquery to use to fetch children
                    SelectCommand.Result selectSOP;
    
                    // A parent with no table of its own selects every row of the child table, with
                    // no key filter.
                    if (parentTable == null) {
                        // TOP: mostly series
                        selectSOP = new SelectCommand(childTable).select();
                    } else {
                        java.util.ArrayList sKeys = new java.util.ArrayList();
                        for (int i = 0; i < keyTags.Length; i++) {
                            // Patient's name values are kept out of the database filter and
                            // matched in memory below. For keys {patient's name, patient ID}, only
                            // the ID goes to selectChildren and the name goes to pKeys.
                            if (keyTags[i] == 0x00100010 /* patient's name */) {
                                pKeys.add(node.get(keyTags[i]));
                            } else {
                                sKeys.add(node.get(keyTags[i]));
                            }
                        }
    
                        selectSOP = new SelectCommand(parentTable).selectChildren((DataAttribute[])sKeys.toArray(new DataAttribute[0]), childTable);
                    }
                    
                    // Blocks until the select finishes or the timeout passes. A failure shows up
                    // as an Exception in state().
                    sync(selectSOP);
                    
                    if (selectSOP.state() is java.lang.Exception) {
                        // On error the method returns, but the finally block still marks the node
                        // EXPANDED and completes the job, so waiters are released.
                        error((java.lang.Exception)selectSOP.state());
                        return;
                    }
                    
                    // if this is a series-level expand query,
                    // we need to do it differently.
                    if (node.definition() == dsdSeries) {
                        // Series children are fetched by transferSOPnodes, which issues all
                        // retrieves without waiting on each one. The loop then moves to the next
                        // SOP kind.
                        transferSOPnodes(node, selectSOP);
                        continue;
                    }
                
                    bool addData = (pKeys.size() > 0);
                    
                    java.util.Iterator records = selectSOP.iterator();
                    while (records.hasNext()) {
                        // Each matching record is retrieved with the table's full column set and
                        // waited on one at a time before it is compared.
                        RetrieveCommand.Result attributes = new RetrieveCommand(selectSOP.table).add(columns.hive(selectSOP.table)).retrieve((Record)records.next());
                        sync(attributes);
    
                        if ((attributes.state() is java.lang.Exception)) {
                            error((java.lang.Exception)attributes.state());
                            return;
                        }
                        
                        bool match = true;
                        
                        // A row is kept only if every patient's name key compares equal (compareTo
                        // == 0) to the retrieved value with the same definition. One mismatch
                        // rejects it.
                        if (addData) {
                            java.util.ListIterator it = pKeys.listIterator();
                            while (it.hasNext()) {
                                DataAttribute keyQuery = (DataAttribute)it.next();
                                DataAttribute keyResult = (DataAttribute)attributes.values().get(keyQuery.entityDefinition());
                                if (keyQuery.compareTo(keyResult) != 0) {
                                    match = false;
                                    break;
                                }
                            }
                        }
                        
                        if (match) {
                            // The transferor appends the row as a new child of node in the
                            // cluster.
                            transferor.transfer(node, attributes);
                        }
                    }
                }
            } finally {
                cluster.endUpdate();
                // transferor.reset clears its node, result and skipped attributes, so the next
                // transfer starts clean.
                transferor.reset();

                lock (cxt) {
                    node.setAspect(context, EXP_TAG, EXPANDED);
                    cxt.remove(EXP_JOB);
                }
    
                job.done();
            }
            }
        }

        public lornevia.data.dbs.DbsNavigator.Relay.TransferImpl transferor;

        public virtual
        void transferSOPnodes(DataNode node, SelectCommand.Result selectSOP) {
            transferor.setNode(node);

            java.util.ArrayList results = new java.util.ArrayList();
            RetrieveCommand.Result result = null;

            java.util.Iterator records = selectSOP.iterator();
            while (records.hasNext()) {
                Record record = (Record)records.next();
                RetrieveCommand query = new RetrieveCommand(selectSOP.table);
                query.add(columns.hive(selectSOP.table));
                result = query.retrieve(record);
                results.add(result);
                result.notify(sopLoader);
            }

            // Only the last retrieve is waited on. With no rows, result stays null and nothing is
            // waited on.
            if (result != null) {
                sync(result);
            }
        }

        private lornevia.util.AsyncResult.Listener sopLoader;

        public 
        void sync(AsyncResult result) {
            schema.connection.wait(result, timeout, blockUI);
        }

        public
        void error(java.lang.Exception e) {
            if (errhan == null || !errhan.handle(e)) {
                logger.error(e);
            }
        }

        /// <summary>
        /// Copies the subtree around the navigator's node into target. Nothing happens when target
        /// is null or is this relay's own cluster. The node is primed inside one cluster update,
        /// then adopted into target. The resolver runs on the adopted copy only while expand is
        /// off.
        /// </summary>
        public virtual
        void readTo(DbsNavigator navy, DataCluster target) {
            if (cluster == target || target == null) {
                return;
            }
            
            // The position is climbed on a copy, so the caller's navigator stays where it is.
            if (!(navy.dataEntity() is DataNode)) {
                navy = (DbsNavigator) navy.MemberwiseClone();
                while (navy.moveToParent() && !(navy.dataEntity() is DataNode));
            }
            cluster.beginUpdate();
            DataNode node = (DataNode) navy.dataEntity();
            try {
                prime(node);
            } finally {
                cluster.endUpdate();
            }
            
            DataNode copy = target.adoptDataNode(node);
            if (! expand && resolver != null) {
                resolver.resolve(target, copy);
            }
        }

        /// <summary>
        /// Recursively loads a subtree. Each node is expanded first. Nodes without a SOP instance
        /// UID recurse into their children. SOP instance nodes stop there, except that images with
        /// a resolver present and expand off get frame child nodes added.
        /// </summary>
        public virtual
        void prime(DataNode node) {
            expandNode(node);

            if (node.contains(0x00080018 /* SOP instance UID */)) {
                // Frame nodes exist only for the resolver, so they are skipped when expand is on
                // or no resolver is set.
                if (expand || resolver == null) {
                    return;
                }
                 
                if (node.definition().isDerivedFrom(dsdImage)) {
                    // A missing number of frames defaults to -1, so a value of zero or less
                    // creates no frames.
                    int numFrames = node.getIntAt(0x00280008 /* number of frames */, 0, -1);
                    if (numFrames <= 0) {
                        return;
                    }

                    if (numFrames == 1) {
                        string sopClass = node.getStringAt(0x00080016 /* SOP class UID */, 0, "");
                        string modality = node.getParent().getStringAt(0x00080060 /* modality */, 0, "");
                        // The modality definition is looked up by SOP class UID, a backslash, and
                        // the parent's modality. A single frame goes on only if the SOP class
                        // equals that one UID or the terminal definition derives from Frame.
                        ModalityDefinition iod = cluster.getSchema().getModalityDefintion(sopClass + "\\" + modality);
                        if ((iod.getSOPClass() != "1.2.840.10008.5.1.4.1.1.7") && (!iod.getTerminal().isDerivedFrom(iod.getInfoset().getDataSetDefinition(Dicom.Frame)))) {
                            return;
                        }
                    }
                    
                    java.util.List children = node.children();
                    // A frame is created only when i equals the current child count, so children
                    // already present are kept and only the missing tail is added. For three
                    // frames and no children, frames numbered 1, 2 and 3 are added, provided each
                    // cluster.add puts the frame under node.
                    for (int i = 0; i < numFrames; i++) {
                        if (i == children.size()) {
                            DataNode frame = new DataNode(dsdFrame);
                            frame.setAt(0x2001107C, 0, i + 1);
                            cluster.add(frame, node);
                        }
                    }
                }
            } else {
                java.util.Iterator it = node.children().iterator();
                while (it.hasNext()) {
                    prime((DataNode)it.next());
                }
            }
        }
    
        /// <summary>
        /// Copies the subtree at the navigator into target inside one target update. Nothing
        /// happens when target is null or is this relay's own cluster.
        /// </summary>
        public virtual
        void replicate(DbsNavigator navy, DataCluster target) {
            if (cluster == target || target == null) {
                return;
            }
            
            navy = (DbsNavigator) navy.MemberwiseClone();
            // The climb runs on a copy. It throws IllegalStateException if no DataNode lies at or
            // above the position.
            while (!(navy.dataEntity() is DataNode)) {
                if (! navy.moveToParent()) {
                    throw new java.lang.IllegalStateException();
                }
            }
            target.beginUpdate();
            try {
                // The node is copied along with copies of all its ancestors, so the copy keeps its
                // path to the root.
                DataNode parent = replicate((DataNode) navy.dataEntity());
                // A node below a series, such as an image, is adopted as it is. A series is
                // streamed through Expando. Any higher level walks its children through the
                // navigator.
                if (parent.getParent() != null && parent.getParent().name().Equals(Dicom.Series)) {
                    // first node was series
                    target.adoptDataNode(parent);
                } else if (parent.name().Equals(Dicom.Series)) {
                    replicate(parent, target);
                } else {
                    replicate(navy, parent, target);
                }
            } finally {
                target.endUpdate();
            }
        }

        private
        void replicate(DbsNavigator navy, DataNode parent, DataCluster target) {

            if (! navy.hasChildren()) {
                return;
            }
            
            // hasChildren and moveToFirstChild can trigger expansion of the root before children
            // are listed.
            for (bool b = navy.moveToFirstChild(); b; b = navy.moveToNext()) {
                if (navy.dataEntity() is DataNode) {
                    DataNode child = copy((DataNode)navy.dataEntity());
                    child.setParent(parent);
                    if (child.name().Equals(Dicom.Series)) {
                        replicate(child, target);
                    } else {
                        replicate(navy, child, target);
                    }
                }
            }
            
            // After the loop the navigator rests on the last child. Moving to the parent returns
            // it to the node it started on, which the caller's own loop relies on.
            navy.moveToParent();
        }

        private
        void replicate(DataNode series, DataCluster target) {
            DbsNavigator.Relay.TransferImpl replica = new ReplicaTransfer(this, target);
            target.adoptDataNode(series);
            sync(new Expando(this, replica, series));
        }

        /// <summary>
        /// Recursion copies the node and then each ancestor in turn, linking every copy to the copy
        /// of its parent. A three-level path gives three fresh copies.
        /// </summary>
        private DataNode replicate(DataNode node) {
            DataNode copy = this.copy(node);
            DataNode parent = node.getParent();
            if (parent != null) {
                copy.setParent(replicate(parent));
            }
            return copy;
        }

        private DataNode copy(DataNode node) {
            return (DataNode)node.copy();
        }

        /// <summary>
        /// Single-stage transferor that moves one retrieved row into a node of a sink. It registers
        /// itself as the only stage passed to the base transfer. It collects attributes the base
        /// chooses to skip and stores them on the newly created child.
        /// </summary>
        public
        class TransferImpl : DbsTransfer.Transferor, DbsTransfer.Stage {
            
            public TransferImpl(DbsNavigator.Relay relay) {
                this.relay = relay;
                
                DbsTransfer.Stage[] transferors = new DbsTransfer.Stage[1];
                transferors[0] = this;
                this.stages = transferors;
                skipArray = new java.util.ArrayList();
            }

            private DbsTransfer.Stage[] stages;
            private DataNode node;
            private RetrieveCommand.Result result;
            private bool verboseFlag; // diagnostic flag
            private java.util.ArrayList skipArray;
            private DbsNavigator.Relay relay;

            /// <summary>
            /// Sets both target node and row, then runs the transfer. Used by expandNode and
            /// Expando.
            /// </summary>
            public virtual
            void transfer(DataNode node, RetrieveCommand.Result result) {
                this.node = node;
                this.result = result;
                verboseFlag = true;
                doTransfer();
            }

            /// <summary>
            /// Row-only form for callbacks such as SopLoader. It relies on setNode having run first
            /// and throws IllegalStateException when no node is set.
            /// </summary>
            public  virtual void transfer(RetrieveCommand.Result result) {
                if (node == null) {
                    throw new java.lang.IllegalStateException();
                }
                this.result = result;
                verboseFlag = true;
                doTransfer();
            }
            
            public  virtual void setNode(DataNode node) {
                this.node = node;
            }

            public  virtual void reset() {
                node = null;
                result = null;
                verboseFlag = true;
                skipArray.clear();
            }

            private
            void doTransfer() {
                skipArray.clear();
                // The child count is recorded first, so a child added by the base transfer can be
                // told apart from existing ones.
                int size = node.children().size();
                base.transfer(stages, verboseFlag);
                // When a child was added and attributes were skipped, the last child receives each
                // skipped attribute as an aspect under the relay's context, keyed by tag. For 5
                // children before, 6 after and 2 skipped attributes, child index 5 gets both.
                if (node.children().size() > size && !skipArray.isEmpty()) {
                    DataNode newLeaf = (DataNode) node.children().get(node.children().size() - 1);
                    newLeaf.beginUpdate();
                    for (int i = 0; i < skipArray.size(); i++) {
                        DataAttribute att = (DataAttribute)skipArray.get(i);
                        newLeaf.setAspect(relay.context, att.tag(), att);
                    }
                    newLeaf.endUpdate();
                }
            }

            // @java.lang.Override
            public override DcmSchema dcmSchema() {
                return relay.cluster.getSchema();
            }

            // @java.lang.Override
            public override Schema dbsSchema() {
                return relay.schema;
            }

            // @java.lang.Override
            public override DataTransformer sink() {
                return relay.cluster;
            }

            // @java.lang.Override
            public override DbsTransfer.ColumnSet columns() {
                return relay.columns;
            }

            // @java.lang.Override
            public override bool skip(DataAttribute att) {
                // Every attribute offered here is recorded and declined, and doTransfer then
                // attaches it to the new child.
                skipArray.add(att);
                return true;
            }

            // @java.lang.Override
            public override void complete(java.lang.Exception e) {
                // A failed transfer is reported through the relay's error path, and all per-call
                // state is cleared.
                relay.error(e);
                reset();
            }

            // @java.lang.Override
            public override void complete(string sopins, int frame) {
                // Walks from node through its ancestors and pushes each level's key attributes
                // into the sink. A node with no parent gets no walk. The first level whose schema
                // keys are null or empty ends the walk.
                for (DataNode parent = node; parent != null && node.getParent() != null; parent = parent.getParent()) {
                    int[] keys = dcmSchema().getKeys(parent.definition());
                    if (keys == null || keys.Length == 0) {
                        break; // quits quick for Study 
                    }
                    for (int i = 0; i < keys.Length; i++) {
                        DataAttribute key = parent.get(keys[i]);
                        if (key != null) {
                            sink().addAttribute(key.tag(), key);
                        }
                    }

                    //special handling
                    if (node.definition() == relay.dsdSeries && sopins != null) {
                        // Attributes that doTransfer earlier kept as aspects on this level, and
                        // that the level does not hold itself, are also sent to the sink.
                        lornevia.data.model.DataSet.ContextAspects cxt = parent.aspects(relay.context);
                        
                        int[] keySet = cxt.tags();
                        for (int i = 0; i < keySet.Length; i++) {
                            if (!parent.contains(keySet[i])) {
                                object o = cxt.get(keySet[i]);
                                if (o is DataAttribute) {
                                    DataAttribute att = (DataAttribute)o;
                                    sink().addAttribute(att.tag(), att);
                                }
                            }
                        }
                    }
                }
            }

            // @java.lang.Override
            public override bool @override() {
                // This stage never overrides, and its expand flag follows the relay's setting.
                return false;
            }

            // @java.lang.Override
            public override bool expand() {
                return relay.expand;
            }

            public  virtual java.util.Map data() {
                java.util.Map dict;
                // Returns the result's state when it is a Map. Otherwise, including when no result
                // is set, a new empty HashMap is returned, so callers never get null.
                if (result == null || !(result.state() is java.util.Map)) {
                    dict = new java.util.HashMap();
                } else {
                    dict = (java.util.Map) result.state();
                }
                return dict;
            }

            public  virtual Schema.Table table() {
                // Table of the current result, or null before any transfer or after reset.
                return result == null ? null : result.table;
            }

            public  virtual bool verbose() {
                return verboseFlag;
            }

            public  virtual void verbose(bool value) {
                verboseFlag = value;
            }
        }

        /// <summary>
        /// Asynchronous loader for one series, used by replication. The constructor selects the
        /// series row by UID. OnSelect retrieves its primary relation column. OnQuery selects the
        /// matching rows of the modality's table, and OnRetrieve starts batching. OnComplete
        /// transfers each row and fetches the next batch until none remain, then completes, which
        /// ends the wait in replicate.
        /// </summary>
        private
        class Expando : AbstractAsyncResult {
            public Expando(Relay relay, TransferImpl transferor, DataNode node) {
                this.relay = relay;
                
                // The anchor list is cleared and refilled on every batch, so it holds at most one
                // batch of pending results plus the setup queries.
                this.anchor = new java.util.ArrayList(DbsNavigator.BUNCHSZ);
                this.selector = new OnSelect(this);
                this.querior = new OnQuery(this);
                this.retriever = new OnRetrieve(this);
                this.completer = new OnComplete(this);
                this.transferor = transferor;
                
                this.node = node;
                // The series table comes from the node's definition and the row table from its
                // modality. The relation between them supplies the primary and foreign columns
                // used to link the two.
                this.series = relay.schema.table(node.definition());
                this.table = relay.schema.tableByModality(node.getStringAt(0x00080060 /* modality */, 0, ""));
                this.relation = table.relation(series);
                
                string seriesUid = node.getStringAt(0x0020000E /* series instance UID */, 0, "");
                // Single quotes in the UID are doubled, so the value stays one quoted literal in
                // the select text.
                SelectCommand.Result result = new SelectCommand(series).select("dicom:seriesInstanceUid='" + (seriesUid == null ? null : seriesUid.Replace("'", "''")) + "'");
                anchor.add(result);
                result.notify(selector);
                // Commands are queued on the connection, so each step flushes to send what it has
                // just added.
                relay.schema.connection.flush();
            }

            private DataNode node;
            private DbsNavigator.Relay.TransferImpl transferor;
            private Schema.Table series;
            private Schema.Table table;
            private Schema.Relation relation;
            private java.util.Iterator iterator;
            private int count = 0;
            private java.util.ArrayList anchor; // for keepAlive reference
            private AsyncResult.Listener/*<"async/SelectCommand.Result">*/ selector;
            private AsyncResult.Listener/*<"async/RetrieveCommand.Result">*/ querior;
            private AsyncResult.Listener/*<"async/SelectCommand.Result">*/ retriever;
            private AsyncResult.Listener/*<"async/RetrieveCommand.Result">*/ completer;
            private DbsNavigator.Relay relay;

            /// <summary>
            /// Issues the next batch of up to BUNCHSZ retrieves and returns false. Returns true
            /// only when no records remain. For 130 rows the batches are 64, 64 and 2, and the call
            /// after the last batch reports true.
            /// </summary>
            public virtual bool advance() {
                if (iterator.hasNext()) {
                    anchor.clear();
                    for (int i = 0; iterator.hasNext() && i < DbsNavigator.BUNCHSZ; i++) {
                        // count tracks retrieves still outstanding. OnComplete counts it down and
                        // asks for the next batch when it reaches zero.
                        ++count;
                        Record record = (Record)iterator.next();
                        RetrieveCommand.Result result = new RetrieveCommand(table).add(relay.columns.hive(table)).retrieve(record);
                        anchor.add(result);
                        result.notify(completer);
                    }
                    relay.schema.connection.flush();
                    return false;
                }
                return true;
            }

            // @java.lang.Override
            public override void complete() {
                base.complete();
            }

            // @java.lang.Override
            public override System.Object state() {
                // Both state and identity report the series node being loaded.
                return node;
            }
            
            // @java.lang.Override
            public override System.Object identity() {
                return node;
            }

            /// <summary>
            /// First callback in the chain. It turns the single series row into a retrieve of the
            /// relation's primary column and hands the result to querior.
            /// </summary>
            public
            class OnSelect : AsyncResult.Listener {
                public OnSelect(DbsNavigator.Relay.Expando expando) {
                    this.expando = expando;
                }

                private DbsNavigator.Relay.Expando expando;

                public virtual
                void completed(AsyncResult result) {
                    SelectCommand.Result res = (SelectCommand.Result)result;
                    if (res.state() is java.lang.Exception) {
                        expando.relay.error((java.lang.Exception)res.state());
                        expando.complete();
                        return;
                    }

                    // An error is reported here and the Expando completes, so an empty result
                    // never reaches get(0).
                    if (res.size() != 1) {
                        // impossible
                        expando.relay.error(new java.lang.IllegalStateException("series not found."));
                        expando.complete();
                        return;
                    }

                    RetrieveCommand.Result r = new RetrieveCommand(expando.series).add(expando.relation.primary).retrieve(res.get(0));
                    expando.anchor.add(r);
                    r.notify(expando.querior);
                    expando.relay.schema.connection.flush();
                }
            }

            /// <summary>
            /// Builds a select of the form "@" plus the foreign column tag, "=" and the primary
            /// value in DICOM string form, run against the modality table. The rows it returns go
            /// to the retriever.
            /// </summary>
            public
            class OnQuery : AsyncResult.Listener {
                // by: selector
                public virtual
                void completed(AsyncResult result) {
                    RetrieveCommand.Result res = (RetrieveCommand.Result)result;
                    if (res.state() is java.lang.Exception) {
                        expando.relay.error((java.lang.Exception)res.state());
                        expando.complete();
                        return;
                    }
                    
                    // find the link, construct query
                    DataAttribute uids = res.get(expando.relation.primary.definition);
                    
                    System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
                    sb.Append("@").Append(expando.relation.foreign.tag).Append('=').Append(uids.toDcmString());
                    SelectCommand.Result uidList = new SelectCommand(expando.table).select(sb.ToString());
                    
                    expando.anchor.add(uidList);
                    uidList.notify(expando.retriever);
                    expando.relay.schema.connection.flush();
                }

                public OnQuery(DbsNavigator.Relay.Expando expando) {
                    this.expando = expando;
                }

                private DbsNavigator.Relay.Expando expando;
            }

            public
            class OnRetrieve : AsyncResult.Listener {
                // by: querior
                public virtual
                void completed(AsyncResult result) {
                    SelectCommand.Result resultSet = (SelectCommand.Result)result;
                    if (resultSet.state() is java.lang.Exception) {
                        expando.relay.error((java.lang.Exception)resultSet.state());
                        expando.complete();
                        return;
                    }
                    // A series with no matching rows completes without any retrieves.
                    if (resultSet.size() == 0) {
                        expando.complete();
                        return;
                    }
                    // The iterator must be set before advance, which reads it. With at least one
                    // row, the first call always issues a batch.
                    expando.iterator = resultSet.iterator();
                    expando.advance();
                }

                public OnRetrieve(DbsNavigator.Relay.Expando expando) {
                    this.expando = expando;
                }

                private DbsNavigator.Relay.Expando expando;
            }

            public
            class OnComplete : AsyncResult.Listener {
                /// <summary>
                /// Runs once per retrieved row. A failed row is reported but still counted down, so
                /// one bad row cannot stall the batch.
                /// </summary>
                public virtual
                void completed(AsyncResult result) {
                    RetrieveCommand.Result att = (RetrieveCommand.Result)result;
                    if (att.state() is java.lang.Exception) {
                        expando.relay.error((java.lang.Exception)att.state());
                    } else {
                        expando.transferor.transfer(expando.node, att);
                    }
                    // The last callback of a batch requests the next one, and the Expando
                    // completes only when advance finds nothing left.
                    if ((--expando.count) == 0) {
                        if (expando.advance()) {
                            expando.complete();
                        }
                    }
                }

                public OnComplete(DbsNavigator.Relay.Expando expando) {
                    this.expando = expando;
                }

                private DbsNavigator.Relay.Expando expando;
            }
        }

        /// <summary>
        /// Callback for the retrieves issued by transferSOPnodes. Each row is passed to the shared
        /// transferor's row-only transfer, using the node set by setNode. Errors go to the relay's
        /// error path.
        /// </summary>
        public
        class SopLoader : AsyncResult.Listener {
            public SopLoader(DbsNavigator.Relay relay) {
                this.relay = relay;
            }

            private DbsNavigator.Relay relay;

            public virtual
            void completed(AsyncResult result) {
                RetrieveCommand.Result res = (RetrieveCommand.Result)result;
                    if (res.state() is java.lang.Exception) {
                        relay.error((java.lang.Exception)res.state());
                    } else {
                        relay.transferor.transfer(res);
                    }
            }
        }

        /// <summary>
        /// Key object for this relay's per-node aspects. It holds the expansion marker, the pending
        /// job and the attributes kept from skipped transfers.
        /// </summary>
        public class ContextImpl : lornevia.data.model.Context {
            public ContextImpl(DbsNavigator.Relay relay) {
                this.relay = relay;
            }

            private DbsNavigator.Relay relay;
        }

        /// <summary>
        /// Expansion hook given to the navigator base. DataNodes are expanded through the relay one
        /// at a time under this object's mutex, and any other entity is ignored.
        /// </summary>
        public class ExpanderImpl : lornevia.data.model.ActiveNavigator.Expander {
            public ExpanderImpl(DbsNavigator.Relay relay) {
                this.relay = relay;
            }

            private DbsNavigator.Relay relay;

            public  virtual void expand(DataEntity entity, ActiveNavigator source) {
                if (!(entity is DataNode)) {
                    return; // terminal
                }
                lock (mutex) {
                        relay.expandNode((DataNode)entity);
                    }
            }

            private readonly System.Object mutex = new Object();
        }

        /// <summary>
        /// Transferor used by replication. Rows go into the target cluster instead of the relay's
        /// own cluster, and expand is always reported as false.
        /// </summary>
        public class ReplicaTransfer : DbsNavigator.Relay.TransferImpl {
            public ReplicaTransfer(DbsNavigator.Relay relay, DataCluster target) : base(relay) {
                this.target = target;
            }

            // The 'cluster' in which transferred nodes are put
            public readonly DataCluster target;

            // @java.lang.Override
            public  override bool expand() {
                return false;
            }

            // @java.lang.Override
            public  override DataTransformer sink() {
                return target;
            }
        }
    }

    /// <summary>
    /// Callback that readTo runs on the copy adopted into the target cluster, only while expand is
    /// off. Its presence also makes prime add frame nodes to multi-frame images.
    /// </summary>
    public interface Resolver {
        void resolve(DataCluster cluster, DataNode node);
    }
}
}
