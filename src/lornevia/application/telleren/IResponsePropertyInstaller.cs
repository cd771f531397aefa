/*
 * Sets up a product's configuration when it is installed, by storing a fixed list of named
 * settings. Each setting is keyed by the Java Class of the component it configures. install first
 * resolves the product's identifier, which is used only in the start and end debug messages. All
 * values are stored as strings, so numbers and booleans are converted with java.lang helpers
 * first. repair and uninstall do nothing. One shared instance is created at class load and
 * returned by getInstance, but the public constructor still lets callers create others.
 */
using System;
using System.Windows.Forms;

using lornevia.application.core.utilities;
using lornevia.application.plugin;
using lornevia.application.plugin.installer;
using lornevia.application.ui.studylistbrowser;

using lornevia.application.mirror.ui.layercontrols;
using lornevia.application.mirror.ui.contourcontrols;
using lornevia.application.mirror.ui.measurecontrols;
using lornevia.application.mirror.imaging.interactors;
using lornevia.application.mirror.imaging.utilities;
using com.ms.vjsharp.lang;
using lornevia.application.imaging;
using lornevia.application.imaging.utilities;
using lornevia.application.imaging.viewpage;

namespace lornevia.application.telleren {
public class IResponsePropertyInstaller : BaseInstaller
{
	private static IResponsePropertyInstaller instance = new IResponsePropertyInstaller();

	public IResponsePropertyInstaller() :
		base()
	{
	}

	public static IResponsePropertyInstaller getInstance()
	{
		return instance;
	}

	public override void install(lornevia.c4.Product product)
	{
		// The product information is passed through Result.resolve before the cast, and its
		// identifier through resolveAsString to get a plain String.
		lornevia.c4.Information info = (lornevia.c4.Information)lornevia.c4.utilities.Result.resolve(product.getInformation());
		String productID = lornevia.c4.utilities.Result.resolveAsString(info.getProductIdentifier());
		logger.debug("IResponseInstaller.install() called with [" + productID + "].");
		// All layer names go into one slash-separated string rather than one setting per layer.
		setInstallProperty(java.lang.Class.FromType(typeof(LayerControls)), "Layers", "Tumor/NecroticCyst/Edema/Brain/WhiteMatter/GreyMatter/CSF");
		setInstallProperty(java.lang.Class.FromType(typeof(LayerControls)), "NonTargetLayer", "NT");
		// Java's Double.toString(1.0) stores "1.0", which is the same form used for the lesion
		// line width below.
		setInstallProperty(java.lang.Class.FromType(typeof(CrossInteractor)), "CrosshairLineWidth", java.lang.Double.toString(1.0));
		setInstallProperty(java.lang.Class.FromType(typeof(Lesion)), "LesionLineWidth", java.lang.Double.toString(1.0));
		setInstallProperty(java.lang.Class.FromType(typeof(MeasureUtils)), "AllowMeasurementsOnSC", "false");
		setInstallProperty(java.lang.Class.FromType(typeof(GraphicAnnotationExt)), "PromptMeasurementID", "false");
		// Both the key and the default value come from MainWorkflow constants, and the default is
		// resolved to an absolute path at install time.
		setInstallProperty(java.lang.Class.FromType(typeof(MainWorkflow)), MainWorkflow.DATADIRECTORY_PREFERENCE, Locator.getAbsolutePath(MainWorkflow.DATADIRECTORY_DEFAULT));
		setInstallProperty(java.lang.Class.FromType(typeof(StudyListBrowser)), "NavigatorClass", "lornevia.data.dicom.DbsNavigator");
		setInstallProperty(java.lang.Class.FromType(typeof(StudyListBrowser)), "DisplayPresentationSeries", "false");
		// The help file path starts with a ${ProductDataPath} placeholder, which is handed to
		// Locator.getAbsolutePath before it is stored.
		setInstallProperty(java.lang.Class.FromType(typeof(MainUI)), "HelpFile", Locator.getAbsolutePath("${ProductDataPath}/config/lornevia.application.mirror.telleren.chm"));

		setInstallProperty(java.lang.Class.FromType(typeof(ViewPage)), "AllowBackgroundCreation", "true");
		setInstallProperty(java.lang.Class.FromType(typeof(ScopeManager)), "Scope", "series");
		setInstallProperty(java.lang.Class.FromType(typeof(ContourControls)), "PropagateAdjustPanAndZoom", "true");
		// Integer.toString(2) stores the smoothing factor as the string "2".
		setInstallProperty(java.lang.Class.FromType(typeof(ContourUtils)), "PropagationSmoothingFactor", java.lang.Integer.toString(2));
		setInstallProperty(java.lang.Class.FromType(typeof(VolumeRECISTMeasure)), "ShowRECISTLine", (new java.lang.Boolean(true)).ToString());
		setInstallProperty(java.lang.Class.FromType(typeof(MeasureControls)), "MeasureControlsLayout", "position");
		setInstallProperty(java.lang.Class.FromType(typeof(CrossInteractor)), "CrosshairDisplayMeasurement", "true");
		setInstallProperty(java.lang.Class.FromType(typeof(Lesion)), "LesionDisplayMeasurement", "true");
		setInstallProperty(java.lang.Class.FromType(typeof(VolumeRECISTMeasure)), "RecistColor", "#FF0000");
		// The active and inactive colours are set on the same layer-controls class under separate
		// keys.
		setInstallProperty(java.lang.Class.FromType(typeof(net.ui.layercontrols.NetLayerControlsCLR)), "ActiveColor", "#00FF00");
		setInstallProperty(java.lang.Class.FromType(typeof(net.ui.layercontrols.NetLayerControlsCLR)), "InactiveColor", "#FFFF00");
		setInstallProperty(java.lang.Class.FromType(typeof(ImageUtils)), "MarkerColor", "#00FF00");
		setInstallProperty(java.lang.Class.FromType(typeof(net.NetMarkupManager)), "OutputAIM", (new java.lang.Boolean(false)).ToString());
        logger.debug("IResponseInstaller.install() for [" + productID + "] complete.");
	}

	/// <summary>
	/// This override is empty and does not call the base implementation, so a repair changes no
	/// settings.
	/// </summary>
	public override void repair(lornevia.c4.Product product)
	{
	}

	/// <summary>
	/// This override is also empty, so an uninstall leaves the stored settings as they are.
	/// </summary>
	public override void uninstall(lornevia.c4.Product product)
	{
	}
}
}
