/*
 * Loads a set of image series from an HTTP server described by a query string, tracks each series'
 * loading progress, and reports overall status, readiness, errors and clearing to a Keeper
 * callback. The constructor reads preferences, starts an HttpBulkProvider wired to a
 * PublicAppender, builds the cache and looks up the Postmaster. request(string) parses a query
 * into a Request, and request(Request) asks the keeper to confirm, aborts the current Requestor,
 * points the reader and provider at the new host and starts a new Requestor. The Requestor keeps
 * one Series per uid and guards its shared state by locking uid2series. Each Series posts itself
 * and a QueryStarter to the postmaster and feeds status back to the Requestor.
 */
using System;
using System.Runtime.CompilerServices;

using java.io;
using java.lang;
using java.util;
using java.lang.reflect;
using java.rmi;
using java.net;
using java.nio;
using java.nio.channels;
using java.util.concurrent;

using com.ms.vjsharp.lang;

using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.net.util;
using lornevia.net.util.codecs;
using lornevia.toolkit;
using lornevia.util;

namespace lornevia.net.client
{
    public partial class HttpGateway
    {
        /// <summary>
        /// Callbacks the gateway drives for the active request; it also serves as the Master passed
        /// to the TransientBulkCache.
        /// </summary>
        public interface Keeper : TransientBulkCache.Master
        {
            void clear();

            /// <summary>
            /// Called at most once per Requestor, once every remaining series is ready; the isready
            /// and cleared flags guard it.
            /// </summary>
            void ready(DataCluster cluster);

            /// <summary>
            /// Receives the aggregate from Requestor.status(), with count already halved.
            /// </summary>
            void status(DataStatus status, int count, int total);

            /// <summary>
            /// Each failing series reports here before it is removed from its Requestor.
            /// </summary>
            void error(java.lang.Exception e);

            /// <summary>
            /// Returning false makes request(Request) return and keep the current request running.
            /// </summary>
            bool confirm();
        }

        public readonly TransientBulkCache cache;

        public readonly HttpBulkProvider provider;

        public readonly Postmaster postmaster;

        public readonly Keeper keeper;

        /// <summary>
        /// One-element selector passed to DataCluster.select to pick series nodes out of a
        /// requestor's cluster.
        /// </summary>
        private DataSetDefinition[] dsdSeries = { ContextBroker.infospace().getDataSetDefinition(
            Dicom.Series) };

        private HttpReader reader;

        /// <summary>
        /// Aspect key under which a series node's issue string is stored; Requestor.issue reads it
        /// back.
        /// </summary>
        private const int _issue = 0x10000001;

        /// <summary>
        /// Delay returned by Requestor.timeout while loading has not settled (default 500).
        /// </summary>
        private int pollTimeout;

        /// <summary>
        /// Delay returned by Requestor.timeout once loading has settled (default 3000).
        /// </summary>
        private int pingTimeout;

        /// <summary>
        /// When true, timeout() judges each series' own status; when false, it judges whether the
        /// whole request has fired ready.
        /// </summary>
        private bool enforce;

        /// <summary>
        /// Null means no active request; only request(Request) replaces it.
        /// </summary>
        private Requestor requestor;

        private readonly HttpBulkProvider.Appender appender;

        public HttpGateway(Keeper keeper)
        {
            // Assigned first so the appender exists before the provider that receives it is built
            // below.
            appender = new PublicAppender(this);
            if (keeper == null)
            {
                throw new IllegalArgumentException();
            }
            this.keeper = keeper;
            URL host = new URL(Preference.getString(
                   java.lang.Class.FromType(this.GetType()), "http.context", "http://localhost"));
            // Cache, socket, timeout and enforce preferences all share the TransientBulk.Cache
            // key.
            java.lang.Class cls = java.lang.Class.FromType(typeof(TransientBulk.Cache));
            int capacity = Preference.getInt(cls, "cache.capacity", 256);
            int sockets = Preference.getInt(cls, "http.sockets", 4);

            pollTimeout = Preference.getInt(cls, "poll.timeout", 500);
            pingTimeout = Preference.getInt(cls, "ping.timeout", 3000);
            enforce = Preference.getBoolean(cls, "enforce.loading", true);

            // The provider fetches from /render on the configured host and starts at once;
            // request(Request) later repoints it.
            provider = new HttpBulkProvider(
                new URL(host, "/render"), sockets, appender);
            provider.start();

            cache = new TransientBulkCache(keeper, provider, capacity);
            // Registers the new cache under the cache class name, replacing any earlier binding.
            ContextBroker.supersede(cls.getName(), cache);
            postmaster = (Postmaster)ContextBroker.bindToObject("#Postmaster");

            reader = new HttpReader(provider, postmaster);
            reader.capacity(5);
        }

        public virtual void request(string query)
        {
            // A null query drops the current request, subject to keeper confirmation.
            if (query == null)
            {
                request((Request)null);
            }
            else
            {
                // Decoded first so encoded separators become real ones before splitting.
                query = UriQueryCodec.decode(query);
                URL host = null;
                URL archive = null;
                List uids = new ArrayList();
                StringBuffer addendum = new StringBuffer(query.Length);
                // Splitting on both '?' and '&' treats any leading path segment and every
                // parameter as separate parts; a part without '=' becomes a key with an empty
                // value.
                string[] parts = Platform.split(query, new char[] { '?', '&' }, true);
                for (int i = 0; i < parts.Length; i++)
                {
                    string[] pair = Platform.split(parts[i], new char[] { '=' }, true);
                    string key = pair[0].Trim();
                    if (key.Length == 0)
                    {
                        continue;
                    }
                    else
                    {
                        string value = (pair.Length > 1) ? pair[1].Trim() : "";
                        if (key.Equals("uid"))
                        {
                            // Empty uid values are skipped, so "uid=" adds nothing.
                            if (value.Length == 0)
                            {
                                continue;
                            }
                            else
                            {
                                uids.add(value);
                            }
                        }
                        else
                        {
                            if (key.Equals("host"))
                            {
                                // A malformed host or archive throws here, before request(Request)
                                // runs, so the current request stays in place.
                                host = new URL(value);
                            }
                            else
                            {
                                if (key.Equals("archive"))
                                {
                                    archive = new URL(value);
                                }
                                else
                                {
                                    // Every other parameter is kept whole, prefixed with '~' and
                                    // followed by '&'; for example "foo=bar" becomes "~foo=bar&".
                                    addendum.append('~').append(parts[i]).append('&');
                                }
                            }
                        }
                    }
                }
                // Drops the last '&', so "~a=1&~b=2&" becomes "~a=1&~b=2"; the Request constructor
                // then prefixes "&".
                if (addendum.length() > 0)
                {
                    addendum.setLength(addendum.length() - 1);
                }
                request(new Request(host, archive, addendum.ToString(), uids));
            }
        }

        public virtual void request(Request request)
        {
            // The previous request is aborted only after the keeper confirms, so a refusal leaves
            // everything unchanged.
            if (requestor != null)
            {
                if (!requestor.confirmNewRequest())
                {
                    return;
                }
                // abort() stops every series and calls keeper.clear() before the replacement
                // starts.
                requestor.abort();
            }
            if (request == null)
            {
                requestor = null;
            }
            else
            {
                // The provider's base is built from reader.context() as read back, so the reader
                // and provider point at the same host.
                reader.context(request.host());
                provider.context(new URL(reader.context(), "/render"));
                // Constructing the Requestor creates and starts every series immediately.
                requestor = new Requestor(this, request);
            }
        }

        public virtual Request request()
        {
            return (requestor == null) ? null : requestor.request;
        }

        public virtual List series()
        {
            // Returns an empty list when no request is active, never null.
            return (requestor == null) ? Collections.EMPTY_LIST :
            requestor.cluster.select(dsdSeries);
        }

        public virtual DataNode series(string uid)
        {
            return (requestor == null) ? null : requestor.series(uid);
        }

        public virtual lornevia.net.client.HttpGateway.Markup getMarkup(string uid)
        {
            return (requestor == null) ? null : requestor.markup(uid);
        }

        public virtual bool is3D(DataNode series)
        {
            // False when nothing is active; otherwise a series with no issue string counts as 3D,
            // and a node not tagged by the active requestor throws IllegalStateException.
            return (requestor != null && requestor.issue(series) == null);
        }

        public virtual string issue(DataNode series)
        {
            return (requestor == null) ? null : requestor.issue(series);
        }

        /// <summary>
        /// Parsed form of a request: host, archive, extra query text and the uids to load.
        /// </summary>
        public class Request
        {
            public java.net.URL hostUrl;

            public java.net.URL archiveUrl;

            public string addendumText;

            public java.util.List uids = new java.util.ArrayList();

            /// <summary>
            /// Leaves host, archive and addendum null and uids empty.
            /// </summary>
            public Request()
            {
            }

            public Request(java.net.URL host, java.net.URL archive, string addendum, java.util.List uids)
            {
                this.hostUrl = host;
                this.archiveUrl = archive;
                // A null uid list becomes empty; any other list is stored as given and shared with
                // the caller.
                this.uids = uids == null ? new java.util.ArrayList() : uids;
                // The stored addendum always starts with "&" so Series.query can append it
                // directly; for example "~foo=bar" is stored as "&~foo=bar". A null addendum
                // becomes "".
                this.addendumText = addendum == null ? "" : new StringBuffer().append("&").append(addendum)
                    .ToString();
            }

            public virtual java.net.URL host()
            {
                return hostUrl;
            }

            public virtual java.net.URL archive()
            {
                return archiveUrl;
            }

            public virtual string addendum()
            {
                return addendumText;
            }

            public virtual int size()
            {
                return uids.size();
            }

            public virtual string get(int index)
            {
                // Casts each entry to string, so the uid list must hold only strings.
                return (string)uids.get(index);
            }

            public virtual Iterator iterator()
            {
                return uids.iterator();
            }
        }  // End of Request

        /// <summary>
        /// Runs one request; being a Context lets it tag series nodes with aspects that issue()
        /// reads back.
        /// </summary>
        internal class Requestor : Context
        {
            private readonly HttpGateway gateway;

            public readonly Request request;

            public readonly DataCluster cluster;

            /// <summary>
            /// Holds one Series per uid and is also the monitor for cleared, isready and every
            /// state change; a repeated uid in the request maps to a single Series.
            /// </summary>
            private readonly HashMap uid2series;

            private bool cleared;

            private bool isready;

            internal Requestor(HttpGateway gateway, Request request)
            {
                this.gateway = gateway;
                this.request = request;
                cluster = new DataCluster();
                uid2series = new HashMap();
                // Every Series is created before any is started.
                for (int i = 0; i < request.size(); i++)
                {
                    string uid = request.get(i);
                    uid2series.put(uid, new Series(this, uid));
                }
                // Starting under the lock means status, ready and error calls from other threads
                // wait until every series has been started.
                lock (uid2series)
                {
                    Iterator i = uid2series.values().iterator();
                    while (i.hasNext())
                    {
                        ((Series)i.next()).start();
                    }
                }
            }

            /// <summary>
            /// Combines all series into one report: the lowest status by intValue (starting from
            /// Ready), total as the sum of totals, and count as the sum of counts plus each total
            /// whose status is above Reading. Example: series A (Reading, count 10, total 20) and B
            /// (above Reading, count 20, total 20) give total 40, count 10+20+20=50, and the keeper
            /// receives 25.
            /// </summary>
            internal virtual void status()
            {
                DataStatus status;
                int count;
                int total;
                lock (uid2series)
                {
                    // Once cleared, no further status reaches the keeper.
                    if (cleared)
                    {
                        return;
                    }
                    status = DataStatus.Ready;
                    total = 0;
                    count = 0;
                    Iterator i = uid2series.values().iterator();
                    while (i.hasNext())
                    {
                        Series serial = (Series)i.next();
                        total += serial.total;
                        if (status.intValue() > serial.status.intValue())
                        {
                            status = serial.status;
                        }
                        count += serial.count;
                        if (serial.status.intValue() > DataStatus.Reading.intValue())
                        {
                            count += serial.total;
                        }
                    }
                    gateway.keeper.status(status, (count / 2), total);
                }
            }

            internal virtual void ready()
            {
                // Fires keeper.ready only when every remaining series has ready set; an empty map
                // counts as ready.
                lock (uid2series)
                {
                    if (isready || cleared)
                    {
                        return;
                    }
                    Iterator i = uid2series.values().iterator();
                    while (i.hasNext())
                    {
                        if (!((Series)i.next()).ready)
                        {
                            return;
                        }
                    }
                    isready = true;
                    gateway.keeper.ready(cluster);
                }
            }

            internal virtual bool confirmNewRequest()
            {
                return gateway.keeper.confirm();
            }

            internal virtual void abort()
            {
                // Aborts and removes every series, then calls keeper.clear once; later calls do
                // nothing.
                lock (uid2series)
                {
                    if (cleared)
                    {
                        return;
                    }
                    Iterator i = uid2series.values().iterator();
                    while (i.hasNext())
                    {
                        ((Series)i.next()).abort();
                        i.remove();
                    }
                    cleared = true;
                    gateway.keeper.clear();
                }
            }

            internal virtual void error(Series series, java.lang.Exception e)
            {
                // The failing series is dropped. If it was the last one, the request clears;
                // otherwise readiness is checked again, because the remaining series may all be
                // ready already. Example: three series, two ready, the third fails, and ready
                // fires.
                lock (uid2series)
                {
                    if (cleared)
                    {
                        return;
                    }
                    gateway.keeper.error(e);
                    uid2series.remove(series.uid);
                    cleared = (uid2series.size() == 0);
                    if (cleared)
                    {
                        gateway.keeper.clear();
                    }
                    else
                    {
                        ready();
                    }
                }
            }

            internal virtual List series()
            {
                lock (uid2series)
                {
                    // Read under the lock so selection does not overlap state changes made by
                    // series threads.
                    return cluster.select(gateway.dsdSeries);
                }
            }

            internal virtual DataNode series(string uid)
            {
                List list = series();
                if (list == null)
                    return null;
                else
                {
                    Iterator iter = list.iterator();
                    while (iter.hasNext())
                    {
                        DataNode next = (DataNode)iter.next();
                        // Linear scan: matches uid against the string form of element 0x0020000E
                        // on each series node.
                        if (StringImpl.equals(uid, next.get(0x0020000E).toDcmString()))
                            return next;
                    }
                    return null;
                }
            }

            internal virtual bool is3D(DataNode series)
            {
                return (issue(series) == null);
            }

            internal virtual string issue(DataNode series)
            {
                // A node without this requestor's aspect throws, so nodes from an earlier request
                // are rejected. A null issue string means the series is treated as 3D.
                if (series.contains(this))
                    return ((string)series.getAspect(this, _issue));
                else
                    throw new IllegalStateException();
            }

            internal virtual Series get(string uid)
            {
                return (Series)uid2series.get(uid);
            }

            internal virtual void post(Runnable job)
            {
                gateway.postmaster.post(job);
            }

            internal virtual void post(Runnable job, int msec)
            {
                gateway.postmaster.post(job, msec);
            }

            internal virtual AsyncResult read(string query)
            {
                return gateway.reader.get(query);
            }

            internal virtual int timeout(DataStatus status)
            {
                // Example: with enforce true and status Reading, the test is false and the default
                // 500 ms poll timeout is returned; with enforce false, the 3000 ms ping timeout
                // applies only after ready() has fired.
                bool test
                    = (gateway.enforce)
                        ? status == DataStatus.Ready
                        : this.isready;
                return (!test) ? gateway.pollTimeout
                    : gateway.pingTimeout;
            }

            internal bool enforce()
            {
                return gateway.enforce;
            }

            internal HttpGateway gatetway()
            {
                return gateway;
            }

            internal virtual Markup markup(string uid)
            {
                // Returns null for a uid this request does not hold, or one already removed after
                // an error.
                lock (uid2series)
                {
                    var series = (Series)uid2series.get(uid);
                    if (series == null)
                        return null;
                    return series.markup();
                }
            }
        }  // End of Requestor

        internal partial class Series : Runnable, AsyncResult.Listener
        {
            /// <summary>
            /// Loads one series for a Requestor and holds its progress fields, which the Requestor
            /// reads under its lock.
            /// </summary>
            internal readonly HttpGateway.Requestor requestor;

            internal readonly string uid;

            private readonly Markup seriesMarkup;

            /// <summary>
            /// Starts as Reading; set to Error by abort or error; otherwise taken from each status
            /// response.
            /// </summary>
            internal DataStatus status;

            internal int count;

            internal int total;

            internal DataNode node;

            /// <summary>
            /// Read by Requestor.ready(); every series must have it set before the keeper is told
            /// the request is ready.
            /// </summary>
            internal bool ready;

            /// <summary>
            /// Listeners are created once per series and reused for every request it issues.
            /// </summary>
            private readonly AsyncResult.Listener stackListener;

            private readonly AsyncResult.Listener commitListener;

            internal Series(Requestor relay, string uid)
            {
                stackListener = new StackHandler(this);
                commitListener = new CommitHandler(this);
                this.requestor = relay;
                this.uid = uid;
                this.status = DataStatus.Reading;
                this.seriesMarkup = new HttpGateway.Markup(this);
            }

            public virtual void start()
            {
                // Posts this series and, separately, the markup query, so both run as postmaster
                // jobs.
                requestor.post(this);
                requestor.post(new QueryStarter(this));
            }

            public virtual void abort()
            {
                // Marks this series failed and flags its markup so pending markup work can see the
                // abort.
                this.status = DataStatus.Error;
                this.seriesMarkup.abort();
            }

            private string query(string action)
            {
                // Example: action "status", addendum "&~foo=bar", uid "1.2" give "/stack?.tk=" +
                // Xid + "&get=status&~foo=bar&id=1.2".
                StringBuffer sb = new StringBuffer("/stack?.tk=")
                    .append(HttpReader.Xid).append("&get=")
                    .append(action);
                string addendum = request().addendum();
                string query = sb.append(addendum).append("&id=")
                    .append(uid)
                    .ToString();
                return query;
            }

            internal HttpGateway.Markup markup()
            {
                return this.seriesMarkup;
            }

            internal HttpGateway.Request request()
            {
                return this.requestor.request;
            }

            private string statusQuery()
            {
                return this.query("status");
            }

            private string slicesQuery()
            {
                return this.query("slices");
            }

            private string readyQuery()
            {
                return this.query("ready");
            }

            internal virtual void error(java.lang.Exception e)
            {
                // Set before notifying the requestor, which then reports the error and removes
                // this series.
                this.status = DataStatus.Error;
                this.requestor.error(this, e);
            }

            private ByteBuffer processStatus(AsyncResult result,
                bool skip)
            {
                // The result state is either the failure, which is rethrown, or the response
                // channel.
                if (result.state() is java.lang.Exception)
                {
                    throw (java.lang.Exception)result.state();
                }
                ReadableByteChannel input = (ReadableByteChannel)result.state();
                // The header holds up to four ints: status code, count, total, then a length. If
                // fewer than needed arrive, getInt throws BufferUnderflowException.
                ByteBuffer buffer = ChannelMaster.allocate(16);
                // Reads until 16 bytes are in or a read returns zero or less.
                while (buffer.hasRemaining() && input.read(buffer) > 0)
                {
                }
                buffer.flip();
                this.status = DataStatus.fromCode(buffer.getInt());
                this.count = buffer.getInt();
                this.total = buffer.getInt();
                // On Error, the fourth int is the length of a message that is read and thrown as a
                // RemoteException.
                if (this.status == DataStatus.Error)
                {
                    int i = buffer.getInt();
                    sbyte[] bytes = readBytes(input, i);
                    throw new RemoteException(StringImpl.createString(bytes));
                }
                // With skip set, the header buffer is returned positioned after the first three
                // ints.
                if (skip)
                {
                    return buffer;
                }
                int length = buffer.getInt();
                // A positive length replaces the header with a flipped buffer holding just the
                // payload; with zero, the header buffer comes back with nothing remaining.
                if (length > 0)
                {
                    sbyte[] data = readBytes(input, length);
                    buffer = ChannelMaster.allocate(data.Length);
                    buffer.put(data);
                    buffer.flip();
                }
                return buffer;
            }

            private static sbyte[] readBytes(ReadableByteChannel input, int length)
            {
                // A negative length is rejected with an IOException before any allocation.
                if (length < 0)
                {
                    throw new java.io.IOException("Invalid length in response: " + length);
                }
                ByteArrayOutputStream received = new ByteArrayOutputStream();
                // Reads in chunks of at most 8192 bytes; length 0 yields an empty array without
                // reading.
                ByteBuffer chunk = ByteBuffer.allocate(length < 8192 ? length : 8192);
                while (received.size() < length)
                {
                    chunk.clear();
                    int remaining = length - received.size();
                    // The last chunk is limited so no bytes past length are consumed. Example:
                    // length 10000 reads 8192, then limits the chunk to 1808.
                    if (remaining < chunk.capacity())
                    {
                        chunk.limit(remaining);
                    }
                    int n = input.read(chunk);
                    // Stops early at end of stream or on a zero read, so the result can be shorter
                    // than length.
                    if (n <= 0)
                    {
                        break;
                    }
                    received.write(chunk.array(), 0, n);
                }
                return received.toByteArray();
            }

            private partial class StackHandler : AsyncResult.Listener
            {
                /// <summary>
                /// Back reference used to act on the owning series when a stack result completes.
                /// </summary>
                readonly Series series;

                public StackHandler(Series series)
                {
                    this.series = series;
                }
            }

            private partial class CommitHandler : AsyncResult.Listener
            {
                /// <summary>
                /// Back reference used to act on the owning series when a commit result completes.
                /// </summary>
                readonly Series series;

                public CommitHandler(Series series)
                {
                    this.series = series;
                }
            }

            private class QueryStarter : Runnable
            {
                readonly Series series;
                public virtual void run()
                {
                    // Starts the markup query on the postmaster thread that runs this job.
                    series.seriesMarkup.query();
                }
                public QueryStarter(Series series)
                {
                    this.series = series;
                }
            }
        }  // End of Series

        public partial class Markup
        {
            /// <summary>
            /// Markup state for one series, including user, write flag, permissions and read/write
            /// URLs, with its own reader and listeners.
            /// </summary>
            private string user;

            private bool canWrite;

            /// <summary>
            /// Copied by permissions(), so callers never hold the internal map.
            /// </summary>
            private java.util.HashMap permissionMap = new java.util.HashMap(5);

            /// <summary>
            /// Stays null until a markup location is known; exists() tests only this.
            /// </summary>
            private string readURL;

            private string writeURL;

            private bool isReady;

            /// <summary>
            /// Volatile because abort() and the handlers running on other threads both touch it.
            /// </summary>
            private volatile bool aborted;

            private HttpReader httpReader;

            private AsyncResult.Listener queryListener;

            private AsyncResult.Listener readListener;

            private AsyncResult.Listener saveListener;

            internal Markup(Series series)
            {
                queryListener = new QueryHandler(this);
                readListener = new ReadHandler(this);
                saveListener = new SaveHandler(this);
                this.series = series;
                var gateway = series.requestor.gatetway();
                // A separate reader from the gateway's, on the same provider and postmaster, with
                // capacity 1 instead of 5.
                httpReader = new HttpReader(gateway.provider, gateway.postmaster);
                httpReader.capacity(1);
                this.isReady = false;
                aborted = false;
            }

            public virtual bool ready()
            {
                return isReady;
            }

            public virtual bool exists()
            {
                return (readURL != null);
            }

            public virtual string username()
            {
                return this.user;
            }

            public virtual bool writable()
            {
                return this.canWrite;
            }

            public virtual java.util.HashMap permissions()
            {
                // Returns a shallow copy, so changes by the caller do not reach this markup.
                return new java.util.HashMap(this.permissionMap);
            }

            public virtual void abort()
            {
                aborted = true;
            }

            /// <summary>
            /// Result object whose state is set through currentState and read back by listeners.
            /// </summary>
            private class ReadResponse : AbstractAsyncResult
            {
                public object currentState = null;

                public object identityObject;

                public Markup markup;

                public ReadResponse(Markup markup, object identity)
                {
                    this.markup = markup;
                    this.identityObject = identity;
                }

                public override object state()
                {
                    return this.currentState;
                }

                public override object identity()
                {
                    return this.identityObject;
                }

                public override void complete()
                {
                    // Drops the markup reference before completing so the result no longer holds
                    // it.
                    markup = null;
                    base.complete();
                }
            }

            private partial class QueryHandler : AsyncResult.Listener
            {
                readonly Markup markup;

                public QueryHandler(Markup markup)
                {
                    this.markup = markup;
                }
            }

            private partial class ReadHandler : AsyncResult.Listener
            {
                readonly Markup markup;

                public ReadHandler(Markup markup)
                {
                    this.markup = markup;
                }
            }

            private class SaveHandler : AsyncResult.Listener
            {
                readonly Markup markup;
                public virtual void completed(AsyncResult result)
                {
                    // Only failures are acted on: they go to Series.error, which marks the series
                    // Error and has the Requestor remove it; a successful save is ignored.
                    if (result.state() is java.lang.Exception)
                    {
                        markup.series.error((java.lang.Exception)result.state());
                    }
                }
                public SaveHandler(Markup markup)
                {
                    this.markup = markup;
                }
            }
        }

        /// <summary>
        /// Adds the active request's addendum to provider queries whose id belongs to that request.
        /// </summary>
        public class PublicAppender : HttpBulkProvider.Appender
        {
            HttpGateway gateway;

            public PublicAppender(HttpGateway gateway)
            {
                this.gateway = gateway;
            }

            public virtual string append(string query)
            {
                // Read once into a local so the null check and the uid lookup use the same
                // Requestor.
                HttpGateway.Requestor relay = this.gateway.requestor;
                if (relay == null)
                    return query;
                else
                {
                    UriQuery uriquery = new UriQuery(query);
                    string id = uriquery.get("id");
                    // Example: with active uid "1.2" and addendum "&~foo=bar", "/x?id=1.2" becomes
                    // "/x?id=1.2&~foo=bar"; any other id passes through unchanged.
                    if (relay.get(id) == null)
                        return query;
                    else
                        return new StringBuffer().append(query).append(relay.request.addendum()).ToString();
                }
            }
        }
    }
}
