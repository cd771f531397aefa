/*
 * Proxy for a server-side raster engine, set up by one initialise message.
 */
using System;

using java.io;

using lornevia.toolkit;
using lornevia.toolkit.imaging.codecs;
using lornevia.util;

using lornevia.toolkit.imaging;

namespace lornevia.toolkit.imaging
{
   /// <summary>
   /// An external instance of the raster engine.
   /// </summary>
   public class BulkRaster : PropertySet, Topology.RasterExporter
   {
      private static readonly String KLASS = java.lang.Class.FromType(typeof(BulkRaster)).getName();
      public static readonly String INIT = "initialise";
      public BulkRaster(Connection connection)
          : base(connection, java.lang.Class.FromType(typeof(BulkRaster)).getName())
      {
      }
      public virtual void initialise(String name, int priority)
      {
        Registrar registrar = Registrar.getInstance(connection);
        // Sends the priority, the registrar handle, then registrar token ids for the BulkCache
        // class and for the given name; the receiver depends on this order.
        new Proxy.Specific(this, this.name(INIT)).pack(priority).pack(registrar.handle).
           pack(registrar.token(java.lang.Class.FromType(typeof(BulkCache))).id()).pack(registrar.token(name).id()).send();
      }
   }
}
