/*
 * Writes the application's default preferences at install time. install logs the product
 * identifier, then calls the inherited setInstallProperty once per component class with a key name
 * and a text value. Numbers and booleans are turned into strings first, and paths under
 * ${ProductDataPath} are resolved through Locator.getAbsolutePath. Two values depend on runtime
 * state: the license path depends on excludeLicenses, and the burner plugin name depends on the
 * Windows major version. One shared instance is built by a static field initializer and handed out
 * by getInstance.
 */
using System;
using System.Windows.Forms;

namespace lornevia.application.mirror
{
	using BaseLicense = lornevia.toolkit.licensing.BaseLicense;
		
	using BaseInstaller = lornevia.application.plugin.installer.BaseInstaller;
		
	using Locator = lornevia.application.core.utilities.Locator;

	using SegmentControls = lornevia.application.mirror.ui.segmentcontrols.SegmentControls;
		
	using DiffusionControls = lornevia.application.mirror.ui.diffusioncontrols.DiffusionControls;

	using LayerControls = lornevia.application.mirror.ui.layercontrols.LayerControls;
	
	using RegistrationManager = lornevia.application.imaging.utilities.RegistrationManager;
		
	using CrossInteractor = lornevia.application.mirror.imaging.interactors.CrossInteractor;
		
	using Lesion = lornevia.application.mirror.imaging.interactors.Lesion;
		
	using MeasureUtils = lornevia.application.imaging.utilities.MeasureUtils;
		
	using GraphicAnnotationExt = lornevia.application.mirror.imaging.interactors.GraphicAnnotationExt;
		
	using StudyListBrowser = lornevia.application.ui.studylistbrowser.StudyListBrowser;
		
	using ViewPage = lornevia.application.imaging.viewpage.ViewPage;
		
	using ScopeManager = lornevia.application.mirror.imaging.utilities.ScopeManager;
		
	using ContourControls = lornevia.application.mirror.ui.contourcontrols.ContourControls;
		
	using ContourUtils = lornevia.application.mirror.imaging.utilities.ContourUtils;
		
	using VolumeRECISTMeasure = lornevia.application.mirror.imaging.utilities.VolumeRECISTMeasure;
		
	using OverlayData = lornevia.application.mirror.imaging.utilities.OverlayData;
		
	using LoadMaster = lornevia.data.LoadMaster;
		
	using Preference = lornevia.util.Preference;

	using Information = lornevia.c4.Information;
		
	using Product = lornevia.c4.Product;
		
	using Result = lornevia.c4.utilities.Result;

    /// <summary>
    /// Writes the default preferences for each component when the product is installed; repair and
    /// uninstall do nothing.
    /// </summary>
    public class IResponsePropertyInstaller : BaseInstaller
    {
        /// <summary>
        /// Every call returns the same object, the one the static field initializer built when the
        /// type was first used.
        /// </summary>
        public static IResponsePropertyInstaller getInstance()
        {
            return IResponsePropertyInstaller.instance;
        }

        /// <summary>
        /// The values are written in the order they appear, one setInstallProperty call per class
        /// and key pair.
        /// </summary>
        public override void install(Product product)
        {

            // The product identifier is used only in the log messages.
            Information productInformation = (Information)Result.resolve(product.getInformation());
            // getInformation's result is unwrapped with Result.resolve and cast to Information,
            // and the identifier is then unwrapped to a string.
            System.String productIdentifier = Result.resolveAsString(productInformation.getProductIdentifier());
            // The start and completion log lines both carry the same identifier, so the pair can
            // be matched in the log.
            logger.debug("IResponseInstaller.install() called with [" + productIdentifier + "].");
            
            //
            // SegmentControls

            setInstallProperty(java.lang.Class.FromType(typeof(SegmentControls)), "DiffusionThreshold", java.lang.Integer.toString(55));
            // Double.toString(2d) gives "2.0", so this value is stored with a decimal point, while
            // Integer values such as 55 are stored as plain "55".
            setInstallProperty(java.lang.Class.FromType(typeof(SegmentControls)), "SuvChangeThreshold", java.lang.Double.toString(2d));
            // Boolean preferences here are written as the lowercase literals "true" and "false".
            setInstallProperty(java.lang.Class.FromType(typeof(SegmentControls)), "OutputPixelData", "true");
            // Directory paths are resolved to absolute paths at install time, so they do not
            // follow later changes to the product data path.
            setInstallProperty(java.lang.Class.FromType(typeof(SegmentControls)), "PixelDataDirectory", Locator.getAbsolutePath("${ProductDataPath}/PixelDataRoot"));

            //
            // DiffusionControls

            setInstallProperty(java.lang.Class.FromType(typeof(DiffusionControls)), "HighBValue", java.lang.Integer.toString(1000));
            // A low value of 0 is stored as the text "0", not as an empty string.
            setInstallProperty(java.lang.Class.FromType(typeof(DiffusionControls)), "LowBValue", java.lang.Integer.toString(0));
            // Integer.toString writes plain decimal digits with no grouping, so 100000 is stored
            // as "100000".
            setInstallProperty(java.lang.Class.FromType(typeof(DiffusionControls)), "ADCScaleFactor", java.lang.Integer.toString(100000));
            setInstallProperty(java.lang.Class.FromType(typeof(DiffusionControls)), "ADCThreshold", java.lang.Integer.toString(10));

            //
            // LayerControls

            setInstallProperty(java.lang.Class.FromType(typeof(LayerControls)), "Layers", "Tumor/NecroticCyst/Edema/Brain/WhiteMatter/GreyMatter/CSF");
            // "NT" is a separate key and is not one of the seven slash-separated names in the
            // Layers value written just above.
            setInstallProperty(java.lang.Class.FromType(typeof(LayerControls)), "NonTargetLayer", "NT");

            //
            // Registration

            setInstallProperty(java.lang.Class.FromType(typeof(RegistrationManager)), "RegistrationDirectory", Locator.getAbsolutePath("${ProductDataPath}/registration"));
            // The points and schedules directories sit under the registration directory above, but
            // each is resolved and stored as its own absolute path.
            setInstallProperty(java.lang.Class.FromType(typeof(RegistrationManager)), "RegistrationPointsDir", Locator.getAbsolutePath("${ProductDataPath}/registration/points"));
            setInstallProperty(java.lang.Class.FromType(typeof(RegistrationManager)), "RegistrationSchedulesDir", Locator.getAbsolutePath("${ProductDataPath}/registration/schedules"));

            //
            // CrossInteractor (Crosshair)

            setInstallProperty(java.lang.Class.FromType(typeof(CrossInteractor)), "CrosshairLineWidth", java.lang.Double.toString(1d));

            // Lesion

            setInstallProperty(java.lang.Class.FromType(typeof(Lesion)), "LesionLineWidth", java.lang.Double.toString(1d));


            // Stored as the literal text "false".
            setInstallProperty(java.lang.Class.FromType(typeof(MeasureUtils)), "AllowMeasurementsOnSC", "false");

            setInstallProperty(java.lang.Class.FromType(typeof(GraphicAnnotationExt)), "PromptMeasurementID", "false");

            // MainWorkflow
            {
                // The key and the default both come from constants on MainWorkflow, and the
                // default goes through Locator.getAbsolutePath like the other paths.
                setInstallProperty(java.lang.Class.FromType(typeof(MainWorkflow)),
                                   MainWorkflow.DATADIRECTORY_PREFERENCE,
                                   Locator.getAbsolutePath(MainWorkflow.DATADIRECTORY_DEFAULT));
            }

            // StudyListBrowser
            {

                // The value is a fully qualified class name stored as plain text.
                setInstallProperty(java.lang.Class.FromType(typeof(StudyListBrowser)),
                                   "NavigatorClass",
                                   "lornevia.data.dicom.DbsNavigator");
                // Stored as the literal text "false".
                setInstallProperty(java.lang.Class.FromType(typeof(StudyListBrowser)),
                                   "DisplayPresentationSeries",
                                   "false");
            }

            // MainUI
            {
                // MainUI.displayHelpContents reads this HelpFile key under its runtime type and
                // falls back to lornevia.application.chm when the key is unset, so this value
                // points it at the mirror help file instead.
                setInstallProperty(java.lang.Class.FromType(typeof(MainUI)),
                                   "HelpFile",
                                   Locator.getAbsolutePath("${ProductDataPath}/config/lornevia.application.mirror.chm"));
            }

            // The license path is written only when the Install_EXCLUDE_LICENSE preference on Root
            // is "true", in any letter case.
            if (!excludeLicenses())
            {
                // BaseLicense
                {
                    // Reached only when excludeLicenses returns false, which happens when the
                    // preference is unset or holds anything other than "true" in some letter case.
                    setInstallProperty(java.lang.Class.FromType(typeof(BaseLicense)),
                                       "Lic.LicensePath",
                                       Locator.getAbsolutePath("${ProductDataPath}/license/i-responseLicense.xml"));
                }
            }

            // ViewPage
            {

                // Stored as the literal text "true".
                setInstallProperty(java.lang.Class.FromType(typeof(ViewPage)),
                                   "AllowBackgroundCreation", "true");
            }

            // ScopeManager
            {
                // This matches the "series" granularity that IResponseCriteria reports.
                setInstallProperty(java.lang.Class.FromType(typeof(ScopeManager)),
                                   "Scope", "series");
            }

            // ContourControls
            {

                // Stored as the literal text "true".
                setInstallProperty(java.lang.Class.FromType(typeof(ContourControls)),
                                    "PropagateAdjustPanAndZoom", "true");
            }

            // ContourUtils
            {

                // Integer.toString(2) stores "2", with no decimal point.
                setInstallProperty(java.lang.Class.FromType(typeof(ContourUtils)),
                                   "PropagationSmoothingFactor", java.lang.Integer.toString(2));
            }
            //  IResponse
            {
                // Both locale keys get the literal text "SystemDefault", not a locale code.
                setInstallProperty(java.lang.Class.FromType(typeof(IResponse)),
                                    "FormatLocale", "SystemDefault");
                setInstallProperty(java.lang.Class.FromType(typeof(IResponse)),
                                    "UILanguageLocale", "SystemDefault");
            }

            // VolumeRECISTMeasure
            //
            setInstallProperty(java.lang.Class.FromType(typeof(VolumeRECISTMeasure)), "ShowRECISTLine", new java.lang.Boolean(true).ToString());

            // OverlayData
            setInstallProperty(java.lang.Class.FromType(typeof(OverlayData)), "OverlayColor", "#800088");

            // LoadMaster
            setInstallProperty(java.lang.Class.FromType(typeof(LoadMaster)), "LoadMaster.enabled", "false");

            // Only major version 6 gets the DVD burner; every other Windows version, older or
            // newer, gets the CD burner.
            if (System.Environment.OSVersion.Version.Major == 6)
            {
                //VISTA needs the Microsoft burner plugin
                setInstallProperty(java.lang.Class.FromType(typeof(StudyListBrowser)), "burningDll", "MsDVDBurner");
            }
            else
            {
                //CD burner plugin otherwise
                setInstallProperty(java.lang.Class.FromType(typeof(StudyListBrowser)), "burningDll", "MsCDBurner");
            }

            // This line is reached only when none of the calls above throws, so a missing
            // completion message means install stopped part way.
            logger.debug("IResponseInstaller.install() for [" + productIdentifier + "] complete.");
        }

        public override void repair(Product product)
        {
        }

        public override void uninstall(Product product)
        {
        }

        /// <summary>
        /// Joins the two literals into the key Install_EXCLUDE_LICENSE and reads it on Root. "TRUE"
        /// and "True" both give true, while " true" with a leading space or "yes" give false.
        /// Because the method is virtual, a subclass can change whether install writes the license
        /// path.
        /// </summary>
        public virtual bool excludeLicenses()
        {
            // A missing preference defaults to an empty string, so licenses are included unless
            // the value is exactly "true", in any letter case.
            return System.String.Equals(Preference.getString(java.lang.Class.FromType(typeof(Root)), "Install_" + "EXCLUDE_LICENSE", ""), "true", StringComparison.OrdinalIgnoreCase);
        }

		/// <summary>
		/// Static initializers run before any static member is first used, so getInstance never
		/// returns null even though this field is declared below it.
		/// </summary>
		private static IResponsePropertyInstaller instance = new IResponsePropertyInstaller();
    }

}
