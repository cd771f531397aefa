namespace lornevia.util
{
   using System;
   using System.Globalization;

   /// <summary>
   /// Interface describing a resource handles
   /// an internal resource handling system with support of a
   /// hot-plug system by means of registered resources.
   /// </summary>
   public interface ResourceBundler  
   {
      // Managill Culture changes
      CultureInfo getCulture();
      /// <summary>
      /// Changing the culture notifies CultureChangeListener instances.
      /// </summary>
      void        setCulture(CultureInfo culture);

      /// <summary>
      /// With no arguments, releases everything; otherwise only the given base in the given
      /// assembly.
      /// </summary>
      void        releaseResources();
      void        releaseResources(System.String @base, System.Reflection.Assembly assembly);

      /// <summary>
      /// Resources can be registered by base name, by assembly, by names and a type, or from
      /// streams.
      /// </summary>
      void        registerResources(System.String @base);
      void        registerResources(System.String @base, System.Reflection.Assembly assembly);
      void        registerResources(String[] names, String type);
      /// <summary>
      /// The names and streams arrays are matched by index.
      /// </summary>
      void        registerResources(System.String[] names, java.io.InputStream[] streams);

      /// <summary>
      /// Checks by base name and assembly, or by name alone.
      /// </summary>
      bool        isRegistered(System.String @base, System.Reflection.Assembly assembly);
      bool        isRegistered(System.String name);

      java.util.List  getResources();

      // Managing culture change listeners
      void        addCultureListener(CultureChangeListener listener);
      /// <summary>
      /// Culture listeners are told about each culture change.
      /// </summary>
      void        removeCultureListener(CultureChangeListener listener);

      // Managing registration listeners
      void        addRegisteredListener(RegisteredListener listener);
      /// <summary>
      /// Registration listeners receive the resource name and its assembly.
      /// </summary>
      void        removeRegisteredListener(RegisteredListener listener);

      // Managing revokation listeners
      void        addRevokedListener(RevokedListener listener);
      /// <summary>
      /// Revocation listeners receive the name and assembly of revoked resources.
      /// </summary>
      void        removeRevokedListener(RevokedListener listener);

      /// <summary>
      /// Listener interface. Notified when current culture has changed.
      /// </summary>
      public interface CultureChangeListener : java.util.EventListener
      {
         /// <summary>
         /// Receives the new culture.
         /// </summary>
         void occured(CultureInfo culture);
      }

      /// <summary>
      /// Notified when resources have been registered.
      /// </summary>
      public interface RegisteredListener : java.util.EventListener
      {
         /// <summary>
         /// Assembly identifies where the registered resources live.
         /// </summary>
         void occured(System.String name, System.Reflection.Assembly assembly);
      }

      /// <summary>
      /// Notified when resources have been revoked.
      /// </summary>
      public interface RevokedListener : java.util.EventListener
      {
         /// <summary>
         /// Assembly identifies where the revoked resources came from.
         /// </summary>
         void occured(System.String name, System.Reflection.Assembly assembly);
      }
   }
}
