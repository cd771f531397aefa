using System;
using com.ms.vjsharp.lang;


namespace lornevia.c4.utilities
{
    public partial class ProductCatalog
    {
        /// <summary>
        /// The shared catalog is for all users of the machine, the user catalog for the current
        /// user only: "Talvetro/C4/Catalog" under the common and the user's application data
        /// folders.
        /// </summary>
        static ProductCatalog()
        {
            xmlFilter = new XmlFilenameFilter();
            sharedCatalog = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(Platform.getCommonApplicationDataPath(), "Talvetro"), "C4"), "Catalog");
            userCatalog = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(Platform.getApplicationDataPath(), "Talvetro"), "C4"), "Catalog");
        }

        /// <summary>
        /// The full paths of every catalog file, shared ones first; a missing folder adds none.
        /// The name is joined with a backslash, as getProductIdentifier cuts it.
        /// </summary>
        String[] getCatalogFiles()
        {
            return concatenateStringArrays(getCatalogFiles(sharedCatalog), getCatalogFiles(userCatalog));
        }

        static String[] getCatalogFiles(String folder)
        {
            java.io.File directory = new java.io.File(folder);
            String[] names = directory.list(xmlFilter);
            String[] files = new String[names == null ? 0 : names.Length];
            for (int i = 0; i < files.Length; i++)
                files[i] = folder + "\\" + names[i];
            return files;
        }
    }
}
