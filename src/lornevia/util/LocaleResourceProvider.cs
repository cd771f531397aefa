/*
 * Declares a provider that keeps separate format and UI locales and loads resources by assembly,
 * file base name and resource name, either as objects or as strings. It holds a resource cache
 * that can be cleared as a whole or for one locale. It also tells registered listeners when either
 * locale changes.
 */
namespace lornevia.util
{
   using System;

   public interface LocaleResourceProvider
   {
      void       setFormatLocale(System.String locale);
      System.String  getFormatLocale();

      void       setUILocale(System.String locale);
      System.String  getUILocale();

      Object     getResource(Object baseAssembly,
                             System.String fileBaseName,
                             System.String resourceName);
      /// <summary>
      /// Same object lookup, but with an explicit locale argument.
      /// </summary>
      Object     getResource(Object baseAssembly,
                             System.String fileBaseName,
                             System.String resourceName,
                             System.String Locale);

      System.String  getStringResource(Object baseAssembly,
                                System.String fileBaseName,
                                System.String resourceName);
      /// <summary>
      /// Same string lookup, but with an explicit locale argument.
      /// </summary>
      System.String  getStringResource(Object baseAssembly,
                                System.String fileBaseName,
                                System.String resourceName,
                                System.String Locale);

      void       clearResourceCache();
      void       clearResourceCache(System.String locale);

      void       addLocaleListener(LocaleChangeListener listener);
      void       removeLocaleListener(LocaleChangeListener listener);

      /// <summary>
      /// Gets one callback per kind of change: uiOccured for the UI locale and formatOccured for
      /// the format locale, each passed a locale string.
      /// </summary>
      public interface LocaleChangeListener : java.util.EventListener
      {
         void uiOccured(System.String locale);
         void formatOccured(System.String locale);
      }
    }
}
