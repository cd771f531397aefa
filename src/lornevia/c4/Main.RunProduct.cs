namespace lornevia.c4 {
    using System;
    using System.IO;
    
    
    public partial class Main {
        
        /// <summary>
        /// Runs the product "guid identifier parent" in this process, as ExternalProduct does
        /// inside a protected domain. The parent process reads why the product could not be
        /// created or ended abnormally from the first line of the c4-guid file in the temp folder.
        /// </summary>
        private static void  runProduct(String[] args) {
            String guid = args[0];
            String error = null;
            try {
                java.lang.Integer parent = new java.lang.Integer((args.Length > 2) ? java.lang.Integer.parseInt(args[2]) : 0);
                new lornevia.c4.utilities.ExternalProduct(guid, args[1], parent);
                error = (String) AppDomain.CurrentDomain.GetData(lornevia.c4.utilities.ExternalProduct.CREATE_ERROR);
                if (error == null) {
                    error = (String) AppDomain.CurrentDomain.GetData(lornevia.c4.utilities.ExternalProduct.RUN_ERROR);
                }
            }
            catch (Exception exception) {
                error = exception.ToString();
            }
            if (error != null) {
                // Named as ProductFactory's External reads it.
                File.WriteAllText(Path.GetTempPath() + "\\c4-" + guid, error);
            }
        }
    }
}
