using System;
using System.IO;

namespace lornevia.c4.utilities {
    /**
     * Produces events when file related changes occur in the shared and user catalogs.
     * @see ProductCatalog
     */
    public class ProductCatalogUpdate : ProductCatalogUpdateBase {
        private static ProductCatalogUpdate instance;
        private FileSystemWatcher commonCatalogWatcher;
        private FileSystemWatcher userCatalogWatcher;

        /**
         * Constructor for a ProductCatalogUpdate
         */
        private ProductCatalogUpdate() {
            commonCatalogWatcher = new FileSystemWatcher();
            userCatalogWatcher = new FileSystemWatcher();
            String catalogLocation = ProductCatalog.getUserCatalogLocation();
            String commonLocation = ProductCatalog.getSharedCatalogLocation();
            // This could happen if they cleaned out their MSC folders...
            bool catalogExists = Directory.Exists(catalogLocation);
            bool commonExists = Directory.Exists(commonLocation);

            if (commonExists) {
                try {
                    // Setting Path throws ArgumentException for a path it cannot use. That folder
                    // is then treated as absent.
                    commonCatalogWatcher.Path = commonLocation;
                }
                catch (System.ArgumentException) {
                    commonExists = false;
                }
            }
            if (catalogExists) {
                try {
                    userCatalogWatcher.Path = catalogLocation;
                }
                catch (System.ArgumentException) {
                    catalogExists = false;
                }
            }
            if (commonExists) {
                commonCatalogWatcher.Created += new FileSystemEventHandler(OnFileCreated);
                commonCatalogWatcher.Deleted += new FileSystemEventHandler(OnFileDeleted);
                // Only .xml files raise events. Renames and changes are not subscribed, so
                // OnFileChanged is never wired up.
                commonCatalogWatcher.Filter = "*.xml";
                commonCatalogWatcher.EnableRaisingEvents = true;
            }
            if (catalogExists) {
                userCatalogWatcher.Created += new FileSystemEventHandler(OnFileCreated);
                userCatalogWatcher.Deleted += new FileSystemEventHandler(OnFileDeleted);
                userCatalogWatcher.Filter = "*.xml";
                userCatalogWatcher.EnableRaisingEvents = true;
            }
            // If Both commonExists and catalogExist are false then... 
            // they cleaned out their MSC folders and something is wrong...
            if (!commonExists && !catalogExists) {
                // Construction fails only when neither folder can be watched. One usable folder is
                // enough.
                throw new java.lang.InstantiationException("No acceptable Catalog folders exist");
            }
        }

        /**
         * Static accessor to create or get the singleton instance of a
         * ProductCatalogUpdate.
         *
         * @return singleton instance.
         */
        public static ProductCatalogUpdate getInstance() {
            // This is lazy creation with no locking, so two threads calling it at the same time
            // could each build a watcher set. If the constructor throws, instance stays null and
            // the next call tries again.
            if (instance == null) {
                instance = new ProductCatalogUpdate();
            }
            return instance;
        }

        /**
         * Dispatches a file change (modified) event when one of the watched files is changed.
         * @param source The object that is the source of the event, ie. the FileSystemWatcher
         * @param e arguments of the event
         */
        private void OnFileChanged(System.Object source, FileSystemEventArgs e) {
            this.dispatchEvent(FILE_MODIFIED, e.Name);
        }

        /**
         * Dispatches a file change (created) event when one of the watched files is added.
         * @param source The object that is the source of the event, ie. the FileSystemWatcher
         * @param e arguments of the event
         */
        private void OnFileCreated(System.Object source, FileSystemEventArgs e) {
            // Only the file name is passed on, so listeners cannot tell which catalog the file
            // came from.
            this.dispatchEvent(FILE_ADDED, e.Name);
        }

        /**
         * Dispatches a file change (deleted) event when one of the watched files is deleted.
         * @param source The object that is the source of the event, ie. the FileSystemWatcher
         * @param e arguments of the event
         */
        private void OnFileDeleted(System.Object source, FileSystemEventArgs e) {
            this.dispatchEvent(FILE_DELETED, e.Name);
        }
    }
}
