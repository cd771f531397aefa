namespace lornevia.application.imaging.utilities {
    using System;
    using com.ms.vjsharp.lang;
    using java.lang;
    using lornevia.core;
    using lornevia.util;
    using lornevia.application;
    using lornevia.application.core;
    using lornevia.application.core.interfaces;
    using lornevia.application.data.utilities;
    using lornevia.application.services;
    using lornevia.application.services.suvmgr;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.imaging.viewer;
    using lornevia.toolkit;
    using lornevia.toolkit.imaging;
    using System.Windows;

    using r = System.Resources.ResourceManager;

    ///<summary>
    ///<para>provide utils for add pos in imaging for PET imaging</para>
    ///</summary>
    public class SuvUtils {
        /// <summary>
        /// Only written to by the debug calls below; every manager-absent branch logs through it.
        /// </summary>
        private static lornevia.application.core.interfaces.Logger bpLogger = lornevia.application.core.utilities.Log.getLogger(typeof(SuvUtils));

        public static String SUV_BW_MODE = "BW";

        public static String SUV_LBM_MODE = "LBM";

        public static String SUV_BSA_MODE = "BSA";

        public static String SUV_UNKNOWN_MODE = "??";

        /// <summary>
        /// One-element array used as a lock target and holder so the lazy lookup below can lock on
        /// a fixed object.
        /// </summary>
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        private static Class klass;
        private static String fileBase;

        /// <summary>
        /// Double-checked lazy binding: the outer test skips the lock once bound, the inner test
        /// stops a second thread binding again after waiting on the lock.
        /// </summary>
        private static LocaleResourceManager getLrmInstance()
        {
            if (lrm[0] == null)
            {
                lock (lrm)
                {
                    if (lrm[0] == null)
                    {
                        lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                    }
                }
            }
            return lrm[0];
        }

        /// <summary>
        /// Looks the key up under klass and fileBase, so both must be set before this is called.
        /// </summary>
        private static String getStringResource(String key) {
            return getLrmInstance().getStringResource(klass, fileBase, key);
        }

        /**
         * request SUV information for the specified series
         * @param ui a suvui used to send back info
         * @param seriesUid the series for which information is sought
         */
        public static void requestSuvInfo(SuvUI ui, String seriesUid, lornevia.data.model.DataNode currentImage) {
            // Every wrapper below checks for the manager first, because it may be absent from the
            // configuration; then the call becomes a logged no-op.
            if ((lornevia.application.services.suvmgr.SuvMgr.getInstance() != null)) {
                SuvMgr.getInstance().requestSuvInfo(ui, seriesUid, currentImage);
            }else {
                bpLogger.debug("SUV Manager is not present in the current configuration; requestSuvInfo() failed");
            }
        }

        /**
         * set the current SUV mode to a new type
         * @param newSuvType the new type
         */
        public static void setCurrentSuvType(String newSuvType) {
            if ((lornevia.application.services.suvmgr.SuvMgr.getInstance() != null)) {
                lornevia.application.services.suvmgr.SuvMgr.getInstance().setSuvType(newSuvType);
            }else {
                bpLogger.debug("SUV Manager is not present in the current configuration; setCurrentSuvType() failed");
            }
        }

        /**
         * gets the current SUV Type
         * @return the current SUV type or null if none is set
         */
        public static String getCurrentSuvType() {
            // Starts as the unknown mode so callers get "??" rather than null when no manager is
            // configured, whatever the doc comment above says.
            String returnValue = SUV_UNKNOWN_MODE;

            if ((lornevia.application.services.suvmgr.SuvMgr.getInstance() != null)) {
                returnValue = lornevia.application.services.suvmgr.SuvMgr.getInstance().getSuvType();
            }else {
                bpLogger.debug("SUV Manager is not present in the current configuration; getCurrentSuvType() failed");
            }
            return returnValue;
        }

        /**
         * returns the SUV scaling factor for the corresponding DICOM image
         * @param image the image for which the scaling factor is required
         * @return the pixelvalue scaling factor (maps pixel values into SUVs)
         */
        public static double getCurrentPixelScaleValue(lornevia.data.model.DataSet image) {
            // -1 marks "no manager"; a real scale factor would be positive, so callers can test
            // for a negative value.
            double returnValue = -1;

            if ((lornevia.application.services.suvmgr.SuvMgr.getInstance() != null)) {
                returnValue = lornevia.application.services.suvmgr.SuvMgr.getInstance().getSuvScaleValue(image);
            }else {
                bpLogger.debug("SUV Manager is not present in the current configuration; getCurrentPixelScaleValue() failed");
            }
            return returnValue;
        }

        /**
         * adds a listener which will be notified whenever new SUV data is available
         * @param suvChangeSink the class to be notified (interface SuvChangeSink)
         */
        public static void addListenerForSuvUpdates(SuvManager.Listener suvChangeSink) {
            if ((lornevia.application.services.suvmgr.SuvMgr.getInstance() != null)) {
                SuvMgr.getInstance().addListener(suvChangeSink);
            }else {
                bpLogger.debug("SUV Manager is not present in the current configuration; addListenerForSuvUpdates() failed");
            }
        }

        /**
         * removes a listener which will no longer be notified whenever new SUV data is available
         * @param suvChangeSink the class which was previously registered as being notified
         */
        public static void removeListenerForSuvUpdates(SuvManager.Listener suvChangeSink) {
            if ((lornevia.application.services.suvmgr.SuvMgr.getInstance() != null)) {
                SuvMgr.getInstance().removeListener(suvChangeSink);
            }else {
                bpLogger.debug("SUV Manager is not present in the current configuration; removeListenerForSuvUpdates() failed");
            }
        }

        /**
         * adds a persistence object that will be notified whenever a new setting for the SUVMode is requested
         * @param persistence an instance of an Object implementing the Persistence interface
         */
        public static void addPersistence(Persistence persistence) {
            if ((lornevia.application.services.suvmgr.SuvMgr.getInstance() != null)) {
                SuvMgr.getInstance().addPersistence(persistence);
            }else {
                bpLogger.debug("SUV Manager is not present in the current configuration; addPersistence() failed");
            }
        }

        /**
         * removes a persistence object from the list
         * @param persistence an instance of an Object implementing the Persistence interface
         */
        public static void removePersistence(Persistence persistence) {
            if ((lornevia.application.services.suvmgr.SuvMgr.getInstance() != null)) {
                SuvMgr.getInstance().removePersistence(persistence);
            }else {
                bpLogger.debug("SUV Manager is not present in the current configuration; removePersistence() failed");
            }
        }

        /**
         * replaces the list of persistence objects with a new list
         * @param persistenceList the new list of persistence objects
         */
        public static void setPersistenceList(java.util.List persistenceList) {
            if ((lornevia.application.services.suvmgr.SuvMgr.getInstance() != null)) {
                SuvMgr.getInstance().setPersistenceList(persistenceList);
            }else {
                bpLogger.debug("SUV Manager is not present in the current configuration; setPersistenceList() failed");
            }
        }

        /**
         * gets the complete list of current persistence objects
         * @return a list of objects implementing the Persistence interface
         */
        public static java.util.List getPersistenceList() {
            // Stays null when no manager is configured, so callers must handle a null list.
            java.util.List returnValue = null;

            if ((lornevia.application.services.suvmgr.SuvMgr.getInstance() != null)) {
                returnValue = SuvMgr.getInstance().getPersistenceList();
            }else {
                bpLogger.debug("SUV Manager is not present in the current configuration; getPersistenceList() failed");
            }
            return returnValue;
        }

        /*
         * utility methods
         */

        ///<summary>
        ///<para>shortens the SUV mode text for the panels</para>
        ///</summary>
        ///<param name="mode">the current SUV mode</param>
        public static String suvModeShortLabel(String mode) {
            // Matching is exact and case-sensitive; any other text, including null, maps to
            // SUV_UNKNOWN_MODE.
            String returnValue = null;
            if (StringImpl.equals(mode, "Body Weight")) {
                returnValue = SUV_BW_MODE;
            }else if (StringImpl.equals(mode, "Lean Body Mass")) {
                returnValue = SUV_LBM_MODE;
            }else if (StringImpl.equals(mode, "Body Surface Area")) {
                returnValue = SUV_BSA_MODE;
            }else {
                returnValue = SUV_UNKNOWN_MODE;
            }

            return returnValue;
        }

        ///<summary>
        ///<para>accepts a double as its argument and converts to 2 decimal places for return</para>
        ///</summary>
        ///<param name="suv">SUV value to convert to string</param>
        public static String suvToString(double suv) {
            // At least one integer digit and exactly two decimals, e.g. 3.14159 gives "3.14" and
            // 0.5 gives "0.50".
            java.text.DecimalFormat decFormat = new java.text.DecimalFormat("#####0.00");
            String str = decFormat.format(suv);
            return str;
        }

        ///<summary>
        ///<para>returns true if it seems the image is already in BQML</para>
        ///</summary>
        ///<param name="image">the image to check</param>
        public static bool pixelValuesInBQML(lornevia.data.model.DataNode image) {
            bool returnValue = false;

            if ((image != null)) {
                // 0x00541001 is the DICOM Units attribute (0054,1001), looked up in the image or
                // its P10 source.
                DataAttribute attr = DataModelUtil.getAttributeFromImageOrP10(image, 0x00541001);
                if (((attr != null)
                            && (attr.size() > 0))) {
                    // Assumes the Units attribute is a StringAttribute; a different attribute type
                    // would throw here.
                    String checkForValue = ((StringAttribute)attr).get(0);
                    // a test of the 'determination' method is done by checking the value of the Attribute for 0054,1001 Units
                    if (StringImpl.equalsIgnoreCase(checkForValue, "BQML")) {
                        returnValue = true;
                    }
                }
            }

            // The model check runs even when the image is null or has no Units, and
            // supportedPhilipsModels returns false for a null image.
            if (!returnValue && SuvUtils.supportedPhilipsModels(image)) {
                // if it's a supported Philips model, we're going to assume that it's already in BQ/ML and continue.
                return true;
            }

            return returnValue;
        }

        ///<summary>
        ///<para>returns true if this is a Philips file, regardless of if it has the modules we need to do the
        ///SUV calculation</para>
        ///</summary>
        ///<param name="image">the image to check</param>
        public static bool philipsData(lornevia.data.model.DataNode image) {
            bool returnValue = false;

            if ((image != null)) {
                // Manufacturer is read from the source series, not from the image itself; with no
                // series found the result is false.
                DataNode series = DataModelUtil.getSourceSeriesFromImage(image);
                if ((series != null)) {
                    /** check the Manufacturer */
                    String checkForManuf = series.getStringAt(0x00080070, 0, "");
                    // Substring and case-sensitive, so "Philips Medical Systems" matches but
                    // "PHILIPS" does not.
                    if (StringImpl.indexOf(checkForManuf, "Philips") >= 0) {
                        returnValue = true;
                    }
                }
            }

            return returnValue;
        }

        ///<summary>
        ///<para>returns true if this seems to be a Philips GEMINI or Allegro file</para>
        ///</summary>
        ///<param name="image">the image to check</param>
        public static bool supportedPhilipsModels(lornevia.data.model.DataNode image) {
            bool returnValue = false;

            if ((image != null)) {
                DataNode series = DataModelUtil.getSourceSeriesFromImage(image);
                if ((series != null)) {
                    /** check the Manufacturer */
                    String checkForManuf = series.getStringAt(0x00080070, 0, "");
                    if (StringImpl.indexOf(checkForManuf, "Philips") >= 0) {
                        // 0x00081090 is the DICOM Manufacturer's Model Name; the match is a
                        // case-sensitive substring, so "Gemini TF" matches.
                        String checkForModel = series.getStringAt(0x00081090, 0, "");
                        if (StringImpl.indexOf(checkForModel, "Allegro") >= 0 || StringImpl.indexOf(checkForModel, "Gemini") >= 0) {
                            returnValue = true;
                        }
                    }
                }//if (series != null)
            }//if (image != null)
            return returnValue;
        }
    }
}
