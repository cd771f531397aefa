/*
 * Client side of a named server cache that resolves resources and hands back exported file
 * regions. One instance per name comes from the connection's association, built on demand by
 * InstanceFactory. Incoming messages become Notify replies, whose cookie and URI a subscribed
 * resolver answers through resolve, or Delivery replies describing an exported file. A Delivery
 * counts its open mappings and sends a release for its lock once the last one is disposed.
 */
using System;

using java.io;

using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;

using lornevia.util;

namespace lornevia.toolkit.imaging
{
   /// <summary>
   /// A named cache on the server that resolves resources and delivers their
   /// data as exported files.
   /// </summary>
   public class BulkCache : PropertySet
   {
      public sealed class Notify : Proxy.Reply
      {
         public readonly int    cookie;
         public readonly String    uri;
         public Notify(Proxy proxy, ReadBuffer message):
            base(proxy, message)
         {
            // Reads in message order: a skipped leading int, then the cookie that is later passed
            // back to resolve, then the URI.
            message.skipInt();
            cookie = message.getInt();
            uri  = message.getString();
         }
         /**
          * Override so this is transient.
          */
         public override Object removeToken(int key)
         {
            // Looks the token up without removing it, so the same key still resolves for later
            // replies.
            return getToken(key);
         }
         public override void dispatch()
         {
            invoke();
         }
      }
      public sealed class Delivery : lornevia.toolkit.Proxy.Reply
      {
         /// <summary>
         /// The lock held on the exported file.
         /// </summary>
         private int    @lock;
         public readonly String    meta;
         public readonly String    @file;
         public readonly int    status;
         public readonly int    offset;
         public readonly int    length;
         public int    users = 0;
         public Delivery(Proxy source, ReadBuffer message):
            base(source, message)
         {
            // Wire order is skipped int, lock, status, offset, length, file path, metadata;
            // reordering these reads would misread every later field.
            message.skipInt();
            @lock = message.getInt();
            status = message.getInt();
            offset = message.getInt();
            length = message.getInt();
            @file = message.getString();
            meta = message.getString();
         }

      public Mapping createMapping()
      {
         // A non-zero status marks a failed export, so no mapping is made and the code goes into
         // the exception message.
         if (status != 0)
            throw new java.lang.IllegalStateException("failed export: " + status);
         return new ExportFile(this);
      }
      /**
       * Closeable file class for an exported file.  The close method tells the
       * read cache machine that the file is released and can be later recycled.
       */
      private class ExportFile:MappedFile
      {
         private readonly Delivery mydelivery;
         public ExportFile(Delivery outerclass):base(outerclass.@file, outerclass.offset, outerclass.length)
         {
            mydelivery = outerclass;
            // Each mapping takes one share, so the lock is released only after every mapping is
            // disposed.
            outerclass.acquire();
         }
         /**
          * This releases the lock on the file so it can be recycled by the
          * read cache.  The close() method just releases the handles immediately.
          */
         public override void dispose()
         {
            // The finally block frees the base handles even if sending the release throws.
            try
            {
               mydelivery.dispose();
            }
            finally
            {
               base.dispose();
            }
         }
      }
      /**
       * Acquire a share in the mapped file.
       */
      private void acquire()
      {
         users++;
      }
      /**
       * Release the resource when no clients are accessing it.
       */
         public void dispose()
         {
            BulkCache outer = (BulkCache) proxy;
            // Example: two mappings give users 2; the first dispose drops it to 1 and sends
            // nothing, the second drops it to 0 and sends RELEASE with the lock. Zeroing the lock
            // stops later calls from sending it again.
            if (--users <= 0 && @lock != 0)
            {
               new Specific(outer, outer.name(RELEASE)).pack(@lock).send();
               @lock =  0;
            }
         }
      }

      public class InstanceFactory : Association.Factory
      {
         public virtual Object newInstance(String key, Object arg)
         {
             // Strips the key prefix to get the cache name back, e.g. INSTANCE + "x" yields "x",
             // then wraps the registrar's singleton handle for that name in a new proxy.
             String name = key.Substring(INSTANCE.Length);
             Connection connection = (Connection)arg;
             Registrar registrar= Registrar.getInstance(connection);
             int ext = registrar.singleton(java.lang.Class.FromType(typeof(BulkCache)), name, true);
             return new BulkCache(connection, ext);
         }
      }
      private BulkCache(Connection connection, int ext)
          : base(connection, java.lang.Class.FromType(typeof(BulkCache)).getName(), ext)
       {      }
      private static readonly String KLASS = java.lang.Class.FromType(typeof(BulkCache)).getName();
      private const string INSTANCE = "..oereserved.lornevia.toolkit.BulkCache@named.instance=";
      private static readonly Association.Factory FACTORY = new InstanceFactory();
      public static BulkCache getInstance(Connection connection, String name)
       {
           // The association gets the prefixed key along with the factory it uses to build a
           // missing instance.
           return (BulkCache)connection.getAssociation().get(INSTANCE + name, FACTORY, connection);
       }
      public static readonly String SUBSCRIBE = "subscribe";
      public static readonly String NOTIFY = "notify";
      public static readonly String RESOLVE = "resolve";
      public static readonly String REQUEST = "request";
      public static readonly String DELIVERY = "delivery";
      public static readonly String RELEASE = "release";
      public override Proxy.Reply constructReply(int type, ReadBuffer message)
      {
         // name() maps message names to numeric ids, so the incoming type is compared with those
         // ids; any other type yields null.
         if (type == name(DELIVERY))
         {
            return new Delivery(this, message);
         }
         if (type == name(NOTIFY))
         {
            return new Notify(this, message);
         }
         return null;
      }
      /**
       * Subscribe or unsubscribe a resolver under the given identity.
       */
      public virtual void subscribe(Proxy.Listener resolver, string identity, bool add)
      {
         // When adding, the resolver is registered as a listener and its token is sent; when
         // removing, 0 is sent in its place.
         new Proxy.Specific(this, name(SUBSCRIBE)).pack(add).pack(!add ? 0 : addListener(resolver, null)).pack(identity).send();
      }
      public virtual void resolve(int cookie, String url, String meta)
      {
         new Proxy.Specific(this, name(RESOLVE)).pack(cookie).pack(url).pack(meta).send();
      }

      public virtual AsyncResult request(int priority, String uri)
      {
         AsyncReply reply = new AsyncReply(this);
         // The reply is registered as a listener first so its token travels in the request, and
         // that same object is returned.
         new Proxy.Specific(this, name(REQUEST)).pack(addListener(reply, null)).pack(priority).pack(uri).send();
         return reply;
      }
   }
}
