/*
 * Sends subscription changes for property sets to the server object behind this proxy, naming each
 * subscriber by its handle.
 */
using System;

using lornevia.toolkit;

using lornevia.toolkit.imaging;

namespace lornevia.toolkit.imaging
{
   /// <summary>
   /// The top level series for a coordinated hierarchy of property sets.
   /// </summary>
   public class ActiveSet : PropertySet
   {
      private static readonly String KLASS = java.lang.Class.FromType(typeof(ActiveSet)).getName();
      public static readonly String SUBSCRIBE = "subscribe";
      /// <summary>
      /// Uses this class's own runtime name as the class identifier given to the base.
      /// </summary>
      public ActiveSet(Connection connection):
         this(connection, KLASS)
      {
      }
      public ActiveSet(Connection connection, String klass):
         base(connection, klass)
      {
      }
      public virtual void subscribe(PropertySet subscriber, bool add)
      {
         // A null subscriber is ignored and nothing is sent.
         if (subscriber == null)
            return;
         new Proxy.Specific(this, name(SUBSCRIBE)).pack(subscriber.handle).pack(add).send();
      }
   }
}
