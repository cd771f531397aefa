/*
 * Drives the toolkit filter proxies of the parent imaging aspects from the preprocessing
 * attributes of the host data set, and exposes the filtered pixels as a read-only bulk mapping.
 * Change notifications only raise a pending counter and post one Updater to the first parent's
 * connection postmaster. When that Updater runs, it resolves the operation, kernel, parameters and
 * exception policies and pushes them onto the filter of every parent. Operation names the toolkit
 * does not know are given a generated code, which is written with its library into the
 * configuration. For the relay operation, native callbacks reach relay through CallbackListener,
 * which hands the native pixel planes to the bound Worker, or to a zero-filling fallback, and
 * releases the native peer through Completer once the work completes.
 */
namespace lornevia.imaging
{
    using System;
    using java.lang;
    using System = global::System;
    using java.nio;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.dicom;
    using lornevia.data.model;
    using lornevia.toolkit;
    using lornevia.toolkit.imaging;
    using lornevia.toolkit.utility;
    using lornevia.util;
    
    
    /// <summary> Aspect for applying image preprocessing filters described by the host
    /// data set to the filters of its parent <see cref="ImagingAspect">image aspects</see>.
    /// <para> Operations that are not known to the toolkit are registered under a generated
    /// code together with the library that implements them. </para>
    /// 
    /// <para> The <c> PreprocessingRelay </c> operation hands the input and output pixel
    /// planes to an in-process <see cref="Worker">Worker</see> that is bound under
    /// <see cref="WORKER">WORKER</see>. When no worker is available the output plane is cleared. </para>
    /// 
    /// <para> The processed pixels can be obtained read-only as a bulk mapping. </para>
    /// </summary>
    public class PreprocessingTrafo : ReflectionTrafo, lornevia.data.MemoryBulk
    {
        /// <summary>
        /// The preprocessing tags are consecutive values; m_tags lists all of them after one
        /// further leading tag, and attributeTags reports that array so the aspect reacts to each.
        /// </summary>
        private const int PREPROCESSING = 537350656;
        private const int PREPROCESSING_X = 537350657;
        private const int PREPROCESSING_Y = 537350658;
        private const int PREPROCESSING_LIBRARY = 537350659;
        private const int PREPROCESSING_PARAMETER = 537350660;
        private const int PREPROCESSING_VALUE_TYPE = 537350661;
        private const int PREPROCESSING_EXCEPTION = 537350662;
        private const int PREPROCESSING_EXCEPTION_NAME = 537350663;
        private const int PREPROCESSING_POLICY = 537350664;
        private const int PREPROCESSING_SL_VALUE = 537350665;
        private const int PREPROCESSING_SL_VALUES = 537350666;
        private const int PREPROCESSING_FL_VALUE = 537350667;
        private const int PREPROCESSING_FL_VALUES = 537350668;
        private const int PREPROCESSING_FD_VALUE = 537350669;
        private const int PREPROCESSING_FD_VALUES = 537350670;
        
        /// <summary>
        /// This array is public and mutable, and attributeTags returns this same array, not a copy.
        /// </summary>
        public static readonly int[] m_tags = new int[] {537338375, PREPROCESSING, PREPROCESSING_X, PREPROCESSING_Y, PREPROCESSING_LIBRARY, PREPROCESSING_PARAMETER, PREPROCESSING_VALUE_TYPE, PREPROCESSING_EXCEPTION, PREPROCESSING_EXCEPTION_NAME, PREPROCESSING_POLICY, PREPROCESSING_SL_VALUE, PREPROCESSING_SL_VALUES, PREPROCESSING_FL_VALUE, PREPROCESSING_FL_VALUES, PREPROCESSING_FD_VALUE, PREPROCESSING_FD_VALUES};
        /// <summary>
        /// Prefix of the connection-association keys under which generated operations are cached,
        /// so each unknown name is registered only once per connection.
        /// </summary>
        private const string key = "..oereserved.preprocessing.";
        /// <summary>
        /// A single handler instance, so that the remove-then-add in filters() always refers to the
        /// same object.
        /// </summary>
        private readonly Proxy.ErrorHandler ignore;
        /// <summary>
        /// Number of update requests since the last Updater run. A nonzero value means an Updater
        /// is already posted, and BulkAsyncResult defers its capture while it is nonzero.
        /// </summary>
        private int pending = 0;
        private readonly Runnable updater;
        
        /// <summary> Default constructor which performs normal aspect setup for the
        /// <see cref="lornevia.data.model.DataSet">data set</see> being supported. </summary>
        public PreprocessingTrafo(lornevia.data.model.DataSet host, lornevia.core.ContextAspectFactory factory) : 
                base(host, factory)
        {
            this.ignore = new PreprocessingTrafo.IgnoreHandler(this);
            this.updater = new PreprocessingTrafo.Updater(this);
            // One-slot holder that worker() fills lazily; the array also serves as the lock object
            // for that fill.
            this._worker = new PreprocessingTrafo.Worker[1];
        }
        
        /// <summary>
        /// Key under which each parent imaging aspect holds this trafo's filter proxy; filters(),
        /// postUpdate and obtain all look the filter up with this value.
        /// </summary>
        public override int self()
        {
            return 1074598149;
        }
        
        /// <summary> Return the class of the toolkit filter proxy driven by this trafo. </summary>
        public override java.lang.Class transformer()
        {
            return java.lang.Class.FromType(typeof(Filter));
        }
        
        /// <summary> Return the array of attribute tags the aspect reacts to. </summary>
        /// <returns> Array of attribute tags. </returns>
        public override int[] attributeTags()
        {
            return m_tags;
        }
        
        /// <summary> Create the <see cref="lornevia.data.model.DataSentry">data sentry</see>
        /// which accepts the preprocessing, parameter and exception data sets. </summary>
        /// <returns> The initialised <c> DataSentry </c> instance. </returns>
        public override DataSentry initSentry()
        {
            return new DataDomainSentry(this.host(), new PreprocessingTrafo.DomainQualifier(this));
        }
        
        /// <summary>
        /// Configuration keys for a generated operation code. For example, code 2147483640 gives
        /// "Filter2.2147483640.Path" and "Filter2.2147483640.Name".
        /// </summary>
        private string exPath(int type)
        {
            return "Filter2." + type + ".Path";
        }
        
        private string exName(int type)
        {
            return "Filter2." + type + ".Name";
        }
        
        /// <summary>
        /// Resolves the operation from the first PREPROCESSING value and falls back to the spatial
        /// identity when the attribute is absent.
        /// </summary>
        private Filter.Operation operation()
        {
            Filter.Operation operation = Filter.Operation.Spatial.Identity;
            string name;
            int type;
            string _mangled;
            lornevia.toolkit.Association assoc;
            Atoms atoms;
            Configurator c;
            
            if ((this.host().contains(PREPROCESSING)))
            {
                name = this.host().getStringAt(PREPROCESSING, 0, "");
                // The full name is tried first, then the part after the last dot, so "a.b.Median"
                // can still match "Median". A name with no dot gives LastIndexOf -1, so the whole
                // name is tried a second time.
                type = Filter.Operation.lookup(name);
                if (type == Filter.Operation.Unknown.value)
                {
                    type = Filter.Operation.lookup(name.Substring(name.LastIndexOf('.') + 1));
                }
                
                // Only a name that is still unresolved and has a library attribute gets a
                // generated operation. An unresolved name without a library goes to the else
                // branch and is looked up with the Unknown code.
                if (type == Filter.Operation.Unknown.value && this.host().contains(PREPROCESSING_LIBRARY))
                {
                    // The trailing segment is used both for the cache key and for the atom.
                    name = name.Substring(name.LastIndexOf('.') + 1);
                    _mangled = key + name;
                    assoc = this.connection().getAssociation();
                    if (assoc.containsKey(_mangled))
                    {
                        operation = (Filter.Operation)assoc.get(_mangled);
                    }
                    else
                    {
                        atoms = new Atoms(this.connection());
                        // Generated codes count down from int.MaxValue by the connection's atom
                        // for the name; for example, atom 7 gives 2147483640.
                        type = int.MaxValue - atoms.get(name);
                        operation = new Filter.Operation(name, type);
                        // Caching happens before the configuration write, so later calls on this
                        // connection reuse the same operation object and skip writing the
                        // configuration again.
                        assoc.put(_mangled, operation);
                        c = Configurator.getInstance(this.connection());
                        c.putItem(this.exName(type), name);
                        // The library path is taken from the first PREPROCESSING_LIBRARY value,
                        // stored under the generated code, and persisted by flush.
                        c.putItem(this.exPath(type), this.host().getStringAt(PREPROCESSING_LIBRARY, 0));
                        c.flush();
                    }
                }
                else
                {
                    operation = Filter.Operation.lookup(type);
                }
            }
            
            return operation;
        }
        
        private Filter.HalfSize kernel()
        {
            // A missing half size defaults to 1. For example, if only PREPROCESSING_X = 3 is
            // present, the kernel is (3, 1).
            return new Filter.HalfSize(this.host().getIntAt(PREPROCESSING_X, 0, 1), this.host().getIntAt(PREPROCESSING_Y, 0, 1));
        }
        
        /// <summary>
        /// Fetches each parent's filter in parent order, so result[i] belongs to pss[i]. Removing
        /// the handler before adding it keeps the ignore handler registered once across repeated
        /// calls. The array then passes through bind, which may set relay parameters 0 and 1.
        /// </summary>
        private Filter[] filters(ImagingAspect[] pss)
        {
            Filter[] result = new Filter[pss.Length];
            for (int index = 0; index < pss.Length; index++)
            {
                result[index] = (Filter)pss[index].get(this.self());
                result[index].removeErrorHandler(this.ignore);
                result[index].addErrorHandler(this.ignore);
            }
            
            return this.bind(result);
        }
        
        /// <summary> Reset the filters of the given images to the identity operation. </summary>
        /// <param name="pss"> All the affected image aspects. </param>
        public override void resetAll(ImagingAspect[] pss)
        {
            // Because this goes through filters(), the reset also refreshes the error handler and
            // the relay binding before the operation is set to identity.
            Filter[] fs = this.filters(pss);
            for (int index = 0; index < pss.Length; index++)
            {
                fs[index].setOperation(Filter.Operation.Spatial.Identity);
            }
        }
        
        /// <summary>
        /// Work is applied in a fixed order, each step to every filter: operation and kernel, then
        /// parameters, then exception policies. Parameter data sets are applied after bind, so an
        /// entry whose index is 0 or 1 replaces the subscription or handle value that bind set.
        /// </summary>
        private void updateAll(ImagingAspect[] pss)
        {
            Filter[] fs = this.filters(pss);
            Filter.Operation operation = this.operation();
            Filter.HalfSize half = this.kernel();
            for (int index = 0; index < fs.Length; index++)
            {
                fs[index].setOperation(operation);
                fs[index].setKernel(half);
            }
            
            // Each PREPROCESSING_PARAMETER item is a nested data set that is applied
            // independently; an empty sequence leaves the parameters untouched.
            for (int index = 0; index < this.host().sizeOf(PREPROCESSING_PARAMETER, 0); index++)
            {
                this.updateParameter(fs, this.host().getDataSetAt(PREPROCESSING_PARAMETER, index));
            }
            
            // Exception items are handled the same way; each one sets one exception/policy pair on
            // every filter.
            for (int index = 0; index < this.host().sizeOf(PREPROCESSING_EXCEPTION, 0); index++)
            {
                this.updateException(fs, this.host().getDataSetAt(PREPROCESSING_EXCEPTION, index));
            }
        }
        
        /// <summary>
        /// PREPROCESSING_VALUE_TYPE holds the parameter index. The first value attribute present,
        /// in the order tested below, wins and the rest are ignored. A data set without a type or
        /// without any value changes nothing.
        /// </summary>
        private void updateParameter(Filter[] f, lornevia.data.model.DataSet param)
        {
            if (param.contains(PREPROCESSING_VALUE_TYPE))
            {
                int index = param.getIntAt(PREPROCESSING_VALUE_TYPE, 0);
                if (param.contains(PREPROCESSING_SL_VALUE))
                {
                    // A single integer is widened to double, so SL 5 is set as 5.0.
                    int value = param.getIntAt(PREPROCESSING_SL_VALUE, 0);
                    for (int i = 0; i < f.Length; i++)
                    {
                        f[i].setParameter(index, (double)value);
                    }
                }
                else if (param.contains(PREPROCESSING_SL_VALUES))
                {
                    // Integer arrays are passed on as int[], without conversion.
                    int[] values = ((int[])param.get(PREPROCESSING_SL_VALUES).toArray());
                    for (int i = 0; i < f.Length; i++)
                    {
                        f[i].setParameter(index, values);
                    }
                }
                else if (param.contains(PREPROCESSING_FL_VALUE))
                {
                    double value = param.getDoubleAt(PREPROCESSING_FL_VALUE, 0);
                    for (int i = 0; i < f.Length; i++)
                    {
                        f[i].setParameter(index, value);
                    }
                }
                else if (param.contains(PREPROCESSING_FL_VALUES))
                {
                    // Float arrays are copied into a new double[] before being set; for example,
                    // {0.5f, 2f} becomes {0.5, 2.0}.
                    float[] values = ((float[])param.get(PREPROCESSING_FL_VALUES).toArray());
                    double[] _fl = new double[values.Length];
                    for (int i = 0; (i < values.Length); i++)
                    {
                        _fl[i] = values[i];
                    }
                    
                    for (int i = 0; i < f.Length; i++)
                    {
                        f[i].setParameter(index, _fl);
                    }
                }
                else if (param.contains(PREPROCESSING_FD_VALUE))
                {
                    double value = param.getDoubleAt(PREPROCESSING_FD_VALUE, 0);
                    for (int i = 0; i < f.Length; i++)
                    {
                        f[i].setParameter(index, value);
                    }
                }
                else if (param.contains(PREPROCESSING_FD_VALUES))
                {
                    // Double arrays are passed on as they are.
                    double[] values = ((double[])param.get(PREPROCESSING_FD_VALUES).toArray());
                    for (int i = 0; i < f.Length; i++)
                    {
                        f[i].setParameter(index, values);
                    }
                }
            }
        }
        
        /// <summary>
        /// Needs both the exception name and the policy; a data set with only one of them is
        /// skipped.
        /// </summary>
        private void updateException(Filter[] f, lornevia.data.model.DataSet ds)
        {
            if (ds.contains(PREPROCESSING_EXCEPTION_NAME) && ds.contains(PREPROCESSING_POLICY))
            {
                string name = ds.getStringAt(PREPROCESSING_EXCEPTION_NAME, 0);
                // Same full-name-then-suffix lookup as operation(); an unresolved name keeps the
                // Unknown code.
                int lookup = Filter.Policy.Exception.lookup(name);
                if (lookup == Filter.Policy.Unknown.value)
                {
                    lookup = lornevia.toolkit.imaging.Filter.Policy.Exception.lookup(name.Substring(name.LastIndexOf('.') + 1));
                }
                
                Filter.Policy.Exception e = new Filter.Policy.Exception(name, lookup);
                string policy = ds.getStringAt(PREPROCESSING_POLICY, 0);
                // The policy is looked up in the scope of exception e, again retrying with the
                // part after the last dot.
                int business = e.lookup(e, policy);
                if (business == Filter.Policy.Unknown.value)
                {
                    business = e.lookup(e, policy.Substring(policy.LastIndexOf('.') + 1));
                }
                
                Filter.Policy p = new Filter.Policy(policy, business);
                for (int i = 0; i < f.Length; i++)
                {
                    f[i].setExceptionPolicy(e, p);
                }
            }
        }
        
        /// <summary> React to changes in the aspect parameters by scheduling an update. </summary>
        /// <param name="origin"> data set which gave rise to the change. </param>
        /// <param name="tag"> parameter tag value. </param>
        /// <param name="pxs"> Parent proxies which are to be updated with this association's values. </param>
        public override void updateAspect(DataSet origin, int tag, lornevia.toolkit.Proxy[] pxs)
        {
            // Every notification funnels into postUpdate, so a burst of changes causes a single
            // updateAll.
            this.postUpdate();
        }
        
        public override void update(StateChangeEvent event_Renamed, lornevia.toolkit.Proxy[] pxs)
        {
            this.postUpdate();
        }
        
        /// <summary> React to a newly added parent by scheduling an update. </summary>
        /// <param name="parent"> Newly arrived parent. </param>
        public override void parentAdded(ImagingAspect parent)
        {
            this.postUpdate();
        }
        
        /// <summary>
        /// With no parents, nothing is counted or posted. Only the first request after a run posts
        /// the Updater, to the first parent's filter connection; later requests only raise pending.
        /// For example, three changes give one post and pending 3, which the Updater resets to 0.
        /// </summary>
        public virtual void postUpdate()
        {
            if (!this.hasParents())
            {
                return ;
            }
            
            if (this.pending == 0)
            {
                Filter filter = (Filter)getParents()[0].get(this.self());
                filter.connection.postmaster.post(this.updater);
            }
            
            this.pending++;
        }
        
        public virtual lornevia.data.model.Context context()
        {
            return this.factory();
        }
        
        /// <summary>
        /// The bulk side is read-only: reads are allowed, while writes and imports are refused.
        /// </summary>
        public virtual bool canRead()
        {
            return true;
        }
        
        public virtual bool canWrite()
        {
            return false;
        }
        
        public virtual bool canImport()
        {
            return false;
        }
        
        /// <summary>
        /// The load lifecycle is not supported, and each of these calls throws
        /// UnsupportedOperationException.
        /// </summary>
        public virtual void unload()
        {
            throw new java.lang.UnsupportedOperationException();
        }
        
        public virtual void load()
        {
            throw new java.lang.UnsupportedOperationException();
        }
        
        public virtual void stale(bool state)
        {
            throw new java.lang.UnsupportedOperationException();
        }
        
        public virtual bool isLoaded()
        {
            throw new java.lang.UnsupportedOperationException();
        }
        
        /// <summary>
        /// Importing a mapping and setting a supplier are refused in the same way.
        /// </summary>
        public virtual AsyncResult importMapping(BulkMapping m, lornevia.data.model.DataSet o, bool ro)
        {
            throw new java.lang.UnsupportedOperationException();
        }
        
        /// <summary>
        /// Only read-only requests are accepted, and a parent is required. The capture source is
        /// the first parent's filter and the identity is this trafo. BulkAsyncResult starts itself
        /// in its constructor, so the returned result is already running.
        /// </summary>
        public virtual AsyncResult obtain(lornevia.data.model.DataSet o, bool @readonly)
        {
            if ((@readonly != true))
            {
                throw new java.lang.IllegalArgumentException("mapping is not available for writing");
            }
            
            if (!this.hasParents())
            {
                throw new java.lang.IllegalArgumentException("aspect is not bound to a presentation state");
            }
            
            Filter f = (Filter)getParents()[0].get(this.self());
            return new BulkAsyncResult(this, this, f, null);
        }
        
        public virtual void setSupplier(lornevia.data.MemoryBulk.Supplier s)
        {
            throw new java.lang.UnsupportedOperationException();
        }
        
        /// <summary> Processes the pixels of a relayed preprocessing operation. </summary>
        public interface Worker
        {
            /// <summary> Process the input pixels into the output buffer asynchronously. </summary>
            /// <param name="image">   dataset which contains the image in question </param>
            /// <param name="pp">      dataset which contains the preprocessing parameters </param>
            /// <param name="input">  read-only input pixel buffer </param>
            /// <param name="output"> output pixel buffer </param>
            /// <returns> asynchronous result which completes when the output is written. </returns>
            AsyncResult perform(lornevia.data.model.DataSet image, lornevia.data.model.DataSet pp, ByteBuffer input, ByteBuffer output);
        }
        
        
        /// <summary>
        /// The relay needs an in-process peer connection. The static warn flag limits the error log
        /// to at most one entry, shared by all instances.
        /// </summary>
        private static bool isConfigured(ImagingConnection connection)
        {
            bool result = connection.isPeer();
            if ((result == false) && (PreprocessingTrafo.warn == true))
            {
                PreprocessingTrafo.warn = false;
                Logger.getLogger(java.lang.Class.FromType(typeof(PreprocessingTrafo))).error("\'PreprocessingRelay\' operation requires in-process configuration");
            }
            
            return result;
        }
        
        /// <summary>
        /// The unlocked outer test skips locking when a worker is cached, when the operation is not
        /// the relay, or when nothing is bound under WORKER. The inner test repeats the null check
        /// under the lock so only one thread binds. Once bound, the worker stays cached even if the
        /// operation later changes.
        /// </summary>
        private Worker worker()
        {
            if (this._worker[0] == null && System.String.Equals((this.operation()).name, PreprocessingTrafo.WORKER_OPCODE) && lornevia.core.ContextBroker.isBound(PreprocessingTrafo.WORKER))
            {
                lock (this._worker)
                {
                    if (this._worker[0] == null && isConfigured(connection()))
                    {
                        this._worker[0] = (Worker)lornevia.core.ContextBroker.bindToObject(WORKER);
                        // After binding, the host's library attribute is set to LIBRARY unless it
                        // already holds that value.
                        if ((System.String.Equals(this.host().getStringAt(PREPROCESSING_LIBRARY, 0, ""), PreprocessingTrafo.LIBRARY) == false))
                        {
                            this.host().setAt(PREPROCESSING_LIBRARY, 0, PreprocessingTrafo.LIBRARY);
                        }
                    }
                }
            }
            
            return this._worker[0];
        }
        
        /// <summary>
        /// When a worker is available, each filter gets parameter 0 set to the connection's
        /// subscription handle and parameter 1 set to its own handle, both as doubles; for example,
        /// handles 12 and 40 become 12.0 and 40.0. Without a worker, the filters are returned
        /// unchanged.
        /// </summary>
        private Filter[] bind(Filter[] fs)
        {
            if (this.worker() != null)
            {
                for (int index = 0; index < fs.Length; index++)
                {
                    fs[index].setParameter(0, (double)this.subscribe(fs[index]));
                    fs[index].setParameter(1, (double)(fs[index]).handle);
                }
                
            }
            
            return fs;
        }
        
        /// <summary>
        /// Runs for every filter in each filters() call while a worker is bound.
        /// </summary>
        private int subscribe(Filter filter)
        {
            // Reading HOST with the subscriber factory stores this trafo for the callback
            // listener. Only the side effect is needed.
            filter.getAssociation().get(HOST, _subscriber, this);
            // The subscription is one per connection. The binder factory creates the relay
            // transformer on first access, and its handle is returned.
            Proxy subscription = (Proxy)filter.connection.getAssociation().get(SUBSCRIPTION, _binder, filter.connection);
            return subscription.handle;
        }
        
        /// <summary>
        /// CallbackListener calls this after acquiring the peer; the Completer releases the peer
        /// once the worker's result completes. Without a worker, the shared ClearWorker zeroes the
        /// output.
        /// </summary>
        private void relay(Filter f, long peer)
        {
            Worker w = this.worker();
            if (w == null)
            {
                w = PreprocessingTrafo._CLEAR;
            }
            
            // The image data set comes from the association of the filter's input proxy, not from
            // this trafo's host.
            lornevia.data.model.DataSet image = (lornevia.data.model.DataSet)((Proxy)f.getInput()).getAssociation().get(ImageFrame.HOST);
            // Both buffers map native memory reported for the peer. The input view is read-only,
            // so writes to it throw; the output view is writable.
            ByteBuffer input = Platform.Nio.wrap(PreprocessingTrafo.niaddress(peer, true), PreprocessingTrafo.nilength(peer, true)).asReadOnlyBuffer();
            ByteBuffer output = Platform.Nio.wrap(PreprocessingTrafo.niaddress(peer, false), PreprocessingTrafo.nilength(peer, false));
            // Completion is observed only through the Completer, which raises and releases the
            // peer.
            AsyncResult perform = w.perform(image, this.host(), input, output);
            perform.notify(new Completer(peer));
        }
        
        /// <summary> Factory which loads the relay library and creates the transformer
        /// that receives the relay callbacks. </summary>
        public class BinderFactory : lornevia.toolkit.Association.Factory
        {
            /// <summary>
            /// Runs on the first SUBSCRIPTION lookup for a connection. It loads LIBRARY, creates a
            /// Transformer2D proxy on that connection, and attaches the shared callback listener to
            /// the event whose atom is CALLBACK.
            /// </summary>
            public virtual object newInstance(string key, object arg)
            {
                lornevia.util.Platform.loadLibrary(PreprocessingTrafo.LIBRARY);
                Proxy csp = lornevia.toolkit.imaging.Transformer2D.newInstance((lornevia.toolkit.imaging.ImagingConnection)arg);
                // Bind the relay in position
                csp.addEventListener(new Atoms(((lornevia.toolkit.Connection)arg)).get(CALLBACK), PreprocessingTrafo._callback);
                return csp;
            }
        }
        
        
        /// <summary> Local factory for storing subscription for preprocessing. </summary>
        public class SubscriberFactory : lornevia.toolkit.Association.Factory
        {
            /// <summary>
            /// Returns its argument, so the association stores the given trafo under HOST as it is.
            /// </summary>
            public virtual object newInstance(string key, object arg)
            {
                return arg;
            }
        }
        
        
        /// <summary> Event listener which dispatches relay callbacks to the owning trafo. </summary>
        public class CallbackListener : lornevia.toolkit.Proxy.Listener
        {
            /// <summary>
            /// The message carries a native peer as a long, which is acquired first. If the filter
            /// instance it names is gone from the connection, the peer is released at once.
            /// Otherwise relay takes over, and the release comes through Completer.
            /// </summary>
            public virtual void occurred(Proxy.Message message)
            {
                Proxy.EventMessage e = (Proxy.EventMessage)message;
                long data = e.message.getLong();
                PreprocessingTrafo.niacquire(data);
                int refid = PreprocessingTrafo.niinstance(data);
                Filter f = (Filter)e.proxy.connection.getProxyInstance(refid);
                if (f == null)
                {
                    PreprocessingTrafo.nirelease(data);
                    return ;
                }
                
                // subscribe stored the trafo under HOST in the filter's association, which maps
                // the filter back to its trafo.
                PreprocessingTrafo t = (PreprocessingTrafo)f.getAssociation().get(PreprocessingTrafo.HOST);
                t.relay(f, data);
            }
        }
        
        
        /// <summary> Error handler which ignores error 1805.0 of the filters. </summary>
        public class IgnoreHandler : Proxy.ErrorHandler
        {
            private PreprocessingTrafo owner;
            
            public IgnoreHandler(PreprocessingTrafo owner)
            {
                this.owner = owner;
            }
            
            /// <summary>
            /// Reports only the error with major 1805 and minor 0 as handled and returns false for
            /// any other.
            /// </summary>
            public virtual bool handled(Proxy.Error e)
            {
                bool result;
                if (e.getMajor() == 1805 && e.getMinor() == 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                
                return result;
            }
        }
        
        
        /// <summary> Runnable which applies the pending updates to the parents. </summary>
        public class Updater : Runnable
        {
            private PreprocessingTrafo owner;
            
            public Updater(PreprocessingTrafo owner)
            {
                this.owner = owner;
            }
            
            /// <summary>
            /// Runs on the postmaster and applies all requests counted since posting in one pass.
            /// pending is reset to 0 even when the parents are gone, so the next postUpdate posts
            /// again.
            /// </summary>
            public virtual void run()
            {
                if (this.owner.pending > 0 && this.owner.hasParents())
                {
                    this.owner.updateAll(this.owner.getParents());
                }
                
                this.owner.pending = 0;
            }
        }
        
        
        public class DomainQualifier : lornevia.data.model.DataDomainSentry.Qualifier
        {
            private PreprocessingTrafo owner;
            
            public DomainQualifier(PreprocessingTrafo owner)
            {
                this.owner = owner;
            }
            
            /// <summary>
            /// Accepts a candidate by its name alone, namely the preprocessing, parameter or
            /// exception data sets; the parent is not consulted.
            /// </summary>
            public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
            {
                int a;
                if (!((candidate.name() == Dicom.Preprocessing) || (candidate.name() == Dicom.PreprocessingParameter) || (candidate.name() == Dicom.PreprocessingException)))
                {
                    a = 0;
                }
                else
                {
                    a = 1;
                }
                
                return a != 0;
            }
        }
        
        
        public class ClearWorker : Worker
        {
            public ClearWorker()
            {
            }
            
            /// <summary>
            /// Each call starts a new thread that zeroes the output and returns that task as the
            /// async result; the input and both data sets are ignored.
            /// </summary>
            public virtual AsyncResult perform(lornevia.data.model.DataSet image, lornevia.data.model.DataSet pp, ByteBuffer input, ByteBuffer output)
            {
                Cleaner task = new Cleaner(this, output);
                new Thread(task).start();
                return task;
            }
            
            public class Cleaner : AbstractAsyncResult, Runnable
            {
                public readonly ByteBuffer _out;
                private PreprocessingTrafo.ClearWorker owner;
                
                public Cleaner(PreprocessingTrafo.ClearWorker owner, ByteBuffer output)
                {
                    this.owner = owner;
                    this._out = output;
                }
                
                public override object state()
                {
                    return null;
                }
                
                public override object identity()
                {
                    return null;
                }
                
                public virtual void run()
                {
                    // Fills the full capacity of the output buffer with zero bytes at its native
                    // address, then completes the result.
                    lornevia.toolkit.utility.LocalMarshal.setMemory(Platform.Nio.address(_out), ((sbyte)(0)), ((long)(_out.capacity())));
                    this.complete();
                }
            }
        }
        
        /// <summary>
        /// Shared fallback that relay uses when no worker is bound.
        /// </summary>
        private static readonly PreprocessingTrafo.Worker _CLEAR = new PreprocessingTrafo.ClearWorker();
        /// <summary>
        /// Static, so the configuration warning is logged at most once for all trafos together.
        /// </summary>
        private static bool warn = true;
        /// <summary>
        /// ContextBroker name under which an in-process worker is looked up; worker() also compares
        /// the operation name with WORKER_OPCODE.
        /// </summary>
        public const string WORKER = "lornevia.imaging.PreprocessingTrafo.Worker";
        public const string WORKER_OPCODE = "PreprocessingRelay";
        private const string LIBRARY = "PixelMarshaller";
        private readonly Worker[] _worker;
        /// <summary>
        /// Name whose connection atom identifies the relay callback event that BinderFactory
        /// listens for.
        /// </summary>
        private const string CALLBACK = WORKER_OPCODE + ".Callback";
        /// <summary>
        /// Key in the connection's association that holds the single relay transformer for that
        /// connection.
        /// </summary>
        private const string SUBSCRIPTION = "..oereserved.lornevia.imaging.Preprocessing.SUBSCRIPTION";
        private static readonly Proxy.Listener _callback = new PreprocessingTrafo.CallbackListener();
        private static readonly lornevia.toolkit.Association.Factory _subscriber = new PreprocessingTrafo.SubscriberFactory();
        /// <summary>
        /// Key in each filter's association that maps the filter back to its trafo for the
        /// callbacks.
        /// </summary>
        private const string HOST = "..oereserved.lornevia.imaging.Preprocessing.HOST";
        private static readonly lornevia.toolkit.Association.Factory _binder = new PreprocessingTrafo.BinderFactory();
        
        /// <summary>
        /// Native entry points that act on a peer value. Acquire and release bracket its use, and
        /// Completer calls raise before release. Address and length give the input or output plane,
        /// and instance gives the filter's proxy id.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint="Preprocessing_acquire")]
        private static extern  int niacquire(long peer);
        
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint="Preprocessing_raise")]
        private static extern  int niraise(long peer);
        
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint="Preprocessing_release")]
        private static extern  int nirelease(long peer);
        
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint="Preprocessing_address")]
        private static extern  long niaddress(long peer, bool input);
        
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint="Preprocessing_length")]
        private static extern  int nilength(long peer, bool input);
        
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint="Preprocessing_instance")]
        private static extern  int niinstance(long peer);
        
        /// <summary>
        /// Carries a capture-then-export sequence on the first parent's filter. Its state is the
        /// resulting mapping, or null if the capture fails.
        /// </summary>
        private class BulkAsyncResult : AbstractAsyncResult, Proxy.Listener, Runnable
        {
            private readonly object ident;
            private readonly string syntax;
            private readonly Proxy source;
            private BulkMapping result = null;
            private Interposer interposer;
            private Raster sink;
            private PreprocessingTrafo owner;
            public BulkAsyncResult(PreprocessingTrafo owner, object identity, Proxy source, string syntax) : 
                    base()
            {
                this.owner = owner;
                this.ident = identity;
                // Without a syntax, the default value leads run() to choose little-endian output.
                this.syntax = syntax != null?syntax:"0.0.0.0.0.0.0";
                this.source = source;
                this.interposer = Interposer.newInstance((ImagingConnection)source.connection);
                this.sink = Raster.newInstance((ImagingConnection)source.connection);
                // Now run the lot
                this.run();
            }
            
            /// <summary>
            /// While updates are pending, the capture is re-posted to the postmaster behind the
            /// posted Updater and retried until pending is 0. This way it captures the filter only
            /// after the latest settings are applied.
            /// </summary>
            public virtual void run()
            {
                if (owner.pending > 0)
                {
                    source.connection.postmaster.post(this);
                    return ;
                }
                
                RasterOptions opts = new RasterOptions();
                // Only this transfer syntax UID selects big-endian output; any other value,
                // including the default, gets little-endian.
                if (this.syntax.Equals("1.2.840.10008.1.2.2"))
                {
                    opts.setBigEndian();
                }
                else
                {
                    opts.setLittleEndian();
                }
                
                // The capture reply comes back to occurred with the options as its token.
                interposer.capture(this, opts, source, sink);
            }
            
            public override object identity()
            {
                return ident;
            }
            
            public override object state()
            {
                return result;
            }
            
            /// <summary>
            /// Works in two steps. A capture reply starts the read-only export, or completes the
            /// result with a null state on failure. The export reply becomes the result mapping.
            /// The interposer and the sink are dropped once their step is done.
            /// </summary>
            public virtual void occurred(Proxy.Message m)
            {
                if (m is Interposer.CaptureReply)
                {
                    Interposer.CaptureReply cap = (Interposer.CaptureReply)m;
                    if ((cap.status == Interposer.CaptureReply.Status.Okay))
                    {
                        RasterOptions opts = (RasterOptions)cap.token;
                        // Use null as a local request identifier
                        sink.export(this, null, opts, Memory.Access.ReadOnly);
                    }
                    else
                    {
                        complete();
                    }
                    
                    interposer = null;
                }
                else if (m is Raster.ExportReply)
                {
                    result = new ReadExport((Raster.ExportReply)m);
                    sink = null;
                    complete();
                }
            }
        }
        
        
        /// <summary>
        /// Holds the native peer until the worker's result completes.
        /// </summary>
        private class Completer : AsyncResult.Listener, System.IDisposable
        {
            private long _peer;
            public Completer(long peer)
            {
                this._peer = peer;
            }
            
            public virtual void completed(AsyncResult result)
            {
                this.Dispose();
            }
            
            /// <summary>
            /// Dispose raises and then releases the peer and zeroes the field, so a second Dispose
            /// or completed call does nothing.
            /// </summary>
            public virtual void Dispose()
            {
                if (this._peer == 0)
                {
                    return ;
                }
                
                PreprocessingTrafo.niraise(this._peer);
                PreprocessingTrafo.nirelease(this._peer);
                this._peer = 0;
            }
        }
    }
}
