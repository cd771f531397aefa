/*
 * Gives a data set its bulk data through a shared image cache where it can, and through the base
 * supplier otherwise. newInstance takes the host's bulk source and passes it to resolve. A file
 * mapping, or an encoded bulk that carries state, becomes a fragment of the host data set naming
 * that data. The fragment is requested from the BulkCache, and a SharedMapping listener imports
 * the delivery into the target. Deferred bulks are wrapped in a DeferredResult, which runs resolve
 * again once the provider hands over the real bulk. The cache connection is kept in ContextBroker
 * under a fixed key.
 */
using System.ComponentModel;
using System.Text;
using com.ms.vjsharp.cor;

namespace lornevia.data
{
public class CacheSupplier : BulkSupplier
{
   private const int PRIORITY = 0;
   /// <summary>
   /// Name under which BulkCache.getInstance looks up the cache on the shared connection.
   /// </summary>
   private static readonly string CACHE_NAME = "BulkCache";
   /// <summary>
   /// ContextBroker key that holds the ImagingConnection, so every cachex call after the first
   /// reuses it.
   /// </summary>
   private const string CACHE_CONNECTION = "BULK.CACHE.CONNECTION";
   /// <summary>
   /// When false, a BulkMapping source is not turned into a file reference; it then yields a
   /// request only if it is also an EncodedBulk with BulkState.
   /// </summary>
   private static readonly bool enableMapping = true;
   /// <summary>
   /// Wait limit handed to Postmaster.wait when a DeferredResult blocks for its provider.
   /// </summary>
   private static readonly int TIMEOUT = 30000;

   /// <summary>
   /// Returns the bound connection when one exists; otherwise opens one to port 7102 on localhost
   /// with the registered Postmaster and binds it under CACHE_CONNECTION.
   /// </summary>
   [JavaFlags(8)]
   public static lornevia.toolkit.imaging.ImagingConnection cachex()
   {
      lornevia.toolkit.imaging.ImagingConnection @default;
      if (lornevia.core.ContextBroker.isBound(CACHE_CONNECTION))
      {
         @default =
         (lornevia.toolkit.imaging.ImagingConnection)
          lornevia.core.ContextBroker.bindToObject(CACHE_CONNECTION);
      }
      else
      {
         lornevia.toolkit.Postmaster pm = (lornevia.toolkit.Postmaster)
         lornevia.core.ContextBroker.bindToObject("#Postmaster");
         @default = new lornevia.toolkit.imaging.ImagingConnection("localhost:" + 7102, pm);
         lornevia.core.ContextBroker.supersede(CACHE_CONNECTION, @default);
      }
      return @default;
   }

   /// <summary>
   /// A null from resolve means the source has no cache form, so the base supplier builds the
   /// instance instead.
   /// </summary>
   [JavaFlags(4)]
   public override object newInstance(lornevia.data.model.DataSet host, MemoryBulk target, lornevia.data.model.DataSet opts)
   {
      lornevia.data.model.Bulk src = AbstractBulkSource.source(host);
      lornevia.util.AsyncResult dv = resolve(src, host, target, opts);
      return dv != null? dv: base.newInstance(host, target, opts);
   }

   /// <summary>
   /// Returns a DeferredResult for deferred bulks and a pending cache request for mapped or
   /// encoded-with-state bulks. Any other bulk gives null, though the cache instance is still
   /// looked up before the type check.
   /// </summary>
   [JavaFlags(8)]
   public static lornevia.util.AsyncResult resolve(lornevia.data.model.Bulk b, lornevia.data.model.DataSet host, MemoryBulk target, lornevia.data.model.DataSet opts)
   {
      if (b is DeferredBulk)
      {
         return new DeferredResult(host, target, opts);
      }
      lornevia.toolkit.imaging.BulkCache bc = lornevia.toolkit.imaging.BulkCache.getInstance(cachex(), CACHE_NAME);
      lornevia.data.model.DataSet frag = null;
      if (enableMapping && b is BulkMapping)
      {
         BulkMapping m = (BulkMapping) b;
         // The fragment starts from host.copy() and carries the referenced bulk as a file URL plus
         // byte offset and length, each set at index 0.
         frag = (lornevia.data.model.DataSet) host.copy();
         frag.setAt(lornevia.data.dicom.Dicom.referencedBulkTransferSyntax, 0, m.getTransferSyntax());
         frag.setAt(lornevia.data.dicom.Dicom.referencedBulkUrl, 0,"file://" + m.getFileName());
         frag.setAt(lornevia.data.dicom.Dicom.referencedBulkOffset, 0, m.getOffset());
         frag.setAt(lornevia.data.dicom.Dicom.referencedBulkLength, 0, m.getLength());
      }
      else if (b is EncodedBulk && b is BulkState)
      {
         EncodedBulk eb = (EncodedBulk) b;
         BulkState st = (BulkState) b;
         frag = (lornevia.data.model.DataSet) host.copy();
         frag.setAt(lornevia.data.dicom.Dicom.referencedBulkTransferSyntax, 0, eb.getTransferSyntax());
         // The state goes in as Base64 text with every CR and LF removed, so it fits in one URL
         // attribute in place of a file URL; no offset or length is set here.
         string chunk =
         lornevia.util.Base64Codec.encode(st.getState())
          ;
         frag.setAt(lornevia.data.dicom.Dicom.referencedBulkUrl, 0, removeCRLF(chunk));
      }
      lornevia.util.AsyncResult dv;
      if (frag != null)
      {
         dv =
         bc.request(0, "talvetro:joe://" + frag.navigator().ToString())
          ;
         // SharedMapping.completed runs when the cache delivers and hands the delivery to target.
         dv.notify(new SharedMapping(target, opts));
      }
      else dv = null;
      return dv;
   }

   /// <summary>
   /// Keeps every character except line feeds and carriage returns, in order: "ab\r\ncd" becomes
   /// "abcd". A null input throws at s.Length.
   /// </summary>
   [JavaFlags(8)]
   public static string removeCRLF(string s)
   {
      StringBuilder sb = new StringBuilder(s.Length);
      for (int i = 0; i < s.Length; i++)
      {
         char c = s[i];
         if (c == '\n' || c == '\r')
            continue;
         sb.Append(c);
      }
      return sb.ToString();
   }

   public static void init()
   {
   }

   /// <summary>
   /// A read-only BulkMapping over a cache Delivery. completed stores the delivery and imports this
   /// object into the target. The file, offset and length getters read that delivery, so they hold
   /// only between completed and dispose.
   /// </summary>
   [JavaFlags(40)]
   public class SharedMapping : lornevia.util.Platform.Disposable, lornevia.util.AsyncResult.Listener, BulkMapping
   {
      private readonly MemoryBulk target;
      private readonly lornevia.data.model.DataSet opts;
      private lornevia.toolkit.imaging.BulkCache.Delivery payload;
      [JavaFlags(0)]
      public lornevia.toolkit.Mapping mapping = null;
      /// <summary>
      /// One-element array that serves both as the lock and as the count of outstanding
      /// obtainAddress calls.
      /// </summary>
      private readonly int[] nref = new int[1];

      public SharedMapping(MemoryBulk target, lornevia.data.model.DataSet opts)
      {
         this.target = target;
         this.opts = opts;
      }

      public virtual void completed(lornevia.util.AsyncResult result)
      {
         payload =
         (lornevia.toolkit.imaging.BulkCache.Delivery) result.state();
         target.importMapping(this, opts, true);
      }

      /// <summary>
      /// Releases the delivery and clears the reference; a getter called after this dereferences
      /// null.
      /// </summary>
      public override void dispose()
      {
         payload.dispose();
         payload = null;
      }

      public virtual bool canRead()
      {
         return true;
      }

      public virtual bool canWrite()
      {
         return false;
      }

      public virtual string getFileName()
      {
         return payload.file;
      }

      public virtual int getOffset()
      {
         return payload.offset;
      }

      public virtual int getLength()
      {
         return payload.length;
      }

      public virtual string getTransferSyntax()
      {
         return "0.0.0.0.0.0.0";
      }

      /// <summary>
      /// The first caller creates the mapping and each call adds one reference. Two calls leave the
      /// count at 2. One releaseAddress drops it to 1 and keeps the mapping; the second disposes
      /// it, so a later call creates a new one.
      /// </summary>
      public virtual long obtainAddress()
      {
         lock (nref)
         {
            if (mapping == null)
            {
               mapping = payload.createMapping();
            }
            nref[0]++;
            return mapping.address();
         }
      }

      /// <summary>
      /// Pairs with an earlier obtainAddress; at a count of zero the mapping is disposed and
      /// forgotten under the same lock.
      /// </summary>
      public virtual void releaseAddress()
      {
         lock (nref)
         {
            if (--nref[0] == 0)
            {
               mapping.dispose();
               mapping = null;
            }
         }
      }
   }
   /// <summary>
   /// Stands in for a result whose bulk is not yet available. g watches the provider's result,
   /// resolves the delivered bulk and stores the outcome in dv, and state and identity forward to
   /// dv.
   /// </summary>
   [JavaFlags(40)]
   public class DeferredResult : lornevia.util.AbstractAsyncResult
   {
      private readonly lornevia.util.AsyncResult outer;
      private lornevia.util.AsyncResult dv = null;
      private readonly lornevia.data.model.DataSet host;
      private readonly MemoryBulk target;
      private readonly lornevia.data.model.DataSet opts;

      private readonly lornevia.util.AsyncResult.Listener available;

      public DeferredResult(lornevia.data.model.DataSet host, MemoryBulk target, lornevia.data.model.DataSet opts)
      {
         available = new g(this);
         this.host = host;
         this.target = target;
         this.opts = opts;
         // The host's source is read again and cast, so this constructor requires that source to
         // be a DeferredBulk.
         DeferredBulk bi = (DeferredBulk) AbstractBulkSource.source(host);
         outer = bi.provide();
         // Registered only after host, target and opts are set, so a listener that fires during
         // notify finds them ready.
         outer.notify(available);
      }

      /// <summary>
      /// Waits through the Postmaster for at most TIMEOUT, and only while dv is unset; it throws if
      /// the provider has not completed by then.
      /// </summary>
      private lornevia.util.AsyncResult inner()
      {
         if (dv == null)
         {
            lornevia.toolkit.Postmaster pm = (lornevia.toolkit.Postmaster)
            lornevia.core.ContextBroker.bindToObject("#Postmaster");
            pm.wait(outer, TIMEOUT, false);
            if (!outer.isCompleted())
            {
               throw new java.lang.IllegalStateException("TIMEOUT expired " + outer);
            }
         }
         // This can still be null when resolve declined the provided bulk, leaving no result to
         // delegate to.
         if (dv == null)
         {
            throw new java.lang.IllegalStateException("Bulk not resolvable " + outer);
         }
         return dv;
      }

      public override object state()
      {
         return inner().state();
      }

      public override object identity()
      {
         return inner().identity();
      }

      /// <summary>
      /// Listener on the provider's result that sends the provided bulk back through resolve with
      /// the host, target and opts the DeferredResult captured.
      /// </summary>
      [JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
      [EditorBrowsable(EditorBrowsableState.Never)]
      [JavaFlags(32)]
      public class g : lornevia.util.AsyncResult.Listener
      {
         private DeferredResult outer_g;

         public virtual void completed(lornevia.util.AsyncResult result)
         {
            outer_g.dv =
            CacheSupplier.resolve((lornevia.data.model.Bulk) result.state(), outer_g.host, outer_g.target, outer_g.opts);
         }
         public g(DeferredResult _parent_r)
         {
            outer_g = _parent_r;
         }
      }
   }
}

}
