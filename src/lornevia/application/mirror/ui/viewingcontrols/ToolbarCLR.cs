/*
 * Builds the viewing toolbar from ToolStrip items whose string tags name an action type, an
 * action, a group and an image prefix, and keeps their checked, enabled and image state in step
 * with ToolbarCore. After InitializeComponent, convertButtons swaps split and drop-down buttons
 * for self-painting ones, setupToolMaps parses each tag into ButtonData and indexes items by
 * action in toolMap, and setModel fills the menus from the core. Clicks pass through
 * onToolbarClick to command or interaction handlers that call the core. Core events arrive through
 * CoreEventListener at handleViewingControlsEvent, which rebuilds or refreshes the affected menus.
 */
using System;
using System.ComponentModel;
using System.Collections;
using com.ms.vjsharp.lang;

#pragma warning disable 108, 162

namespace lornevia.application.mirror.ui.viewingcontrols
{
	
	
	[global::com.ms.vjsharp.cor.JavaInterfaces("4;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Viewable;lornevia/application/imaging/utilities/CineControl;")]
	public partial class ToolbarCLR : System.Windows.Forms.UserControl, lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Viewable, lornevia.application.imaging.utilities.CineControl
	{
		/// <summary>
		/// Preference key read by updateAppearance. The value, or BUTTON_SIZE_DEFAULT when unset,
		/// becomes both the strip height and the square ImageScalingSize, so 56 gives buttons 56
		/// pixels high with images scaled to 56 by 56.
		/// </summary>
		public const string BUTTON_SIZE_PREFERENCE = "ButtonSize";
		
		public const int BUTTON_SIZE_DEFAULT = 56;
		
		public const string MAX_SMALL_BUTTON_SIZE_PREFERENCE = "MaxSmallButtonSize";
		
		public const int MAX_SMALL_BUTTON_SIZE_DEFAULT = 40;
		
		public const int TOOLBAR_SPACING = 10;
		
		/// <summary>
		/// Preference key for the image folder. configureToolbar and updateAppearance resolve it
		/// through Locator.getAbsolutePath and append '/' when it is missing, falling back to
		/// IMAGES_DIR_DEFAULT.
		/// </summary>
		private const string IMAGES_DIR_PREFERENCE = "ImagesDir";
		
		private const string IMAGES_DIR_DEFAULT = "urn:lornevia.application.mirror.IResponse/resources/images/ToolbarLarge";
		
		/// <summary>
		/// First tag element for commands. ButtonData matches it and INTERACTION_PREFIX ignoring
		/// case, so "CMD/print" parses the same as "cmd/print".
		/// </summary>
		private const string COMMAND_PREFIX = "cmd";
		
		private const string INTERACTION_PREFIX = "int";
		
		/// <summary>
		/// Shared marker for image files that failed to load. setImage caches it under the failing
		/// path and compares by reference, so a missing file is tried once and the item falls back
		/// to text on every later call.
		/// </summary>
		private static readonly System.Drawing.Image NULL_IMAGE = new System.Drawing.Bitmap(1, 1);
		
		/// <summary>
		/// Set only by ViewerConnected when it receives a FormsViewer, and cleared by
		/// ViewerDisconnected. GetInteractorModel reads it and returns null while it is null.
		/// </summary>
		private lornevia.imaging.viewer.FormsViewer m_viewer;
		
		/// <summary>
		/// Created in the constructor after InitializeComponent, convertButtons and setupToolMaps.
		/// Almost every method here dereferences it, and several configure and update methods
		/// return early while it is null.
		/// </summary>
		private ToolbarCore core;
		
		private const string ColourMapPrefix = "ColourMap";
		
		private const string WLPresetPrefix = "WLPreset@";
		
		private const string WLPresetToolKey = "greyscale.wl";
		
		private const string DefaultComparator = "Slice Location";
		
		private const string AscendingSortOrder = "ascending";
		
		/// <summary>
		/// Copy of the scheme's current interaction name. updateInteractions reloads it from the
		/// core and setInteraction writes it. The menu refreshes compare each item's action with it
		/// to set the check marks.
		/// </summary>
		private string currentInteraction;
		
		/// <summary>
		/// Maps an action string, the second tag element such as "displayedarea.zoom" or
		/// "layout@1x1", to its item. put replaces an earlier entry with the same action, so with
		/// duplicates only the last registered item is found. Lookups of unregistered actions
		/// return null.
		/// </summary>
		private java.util.HashMap toolMap;
		
		/// <summary>
		/// Items whose tag type is "int". setupToolMaps and createMenuItem add to it, and
		/// deleteButton removes from it.
		/// </summary>
		private java.util.List interactionTools;
		
		/// <summary>
		/// Preset dialog shared by menu building and preset application. configureGreyScaleMenu and
		/// updateGreyScaleMenu point it at the selected viewer, while changeWLPreset points it at
		/// each matching viewer in turn, so its viewer depends on which of them ran last.
		/// </summary>
		private lornevia.application.imaging.utilities.ManagePresetsDialogCLR wlPresetManager;
		
		/// <summary>
		/// Created on the first patient-info request that finds an image, with a template model,
		/// then reused. handleViewingControlsEvent hides it on code 1002.
		/// </summary>
		private lornevia.application.mirror.ui.tagbrowser.TagBrowserDialogCLR tagBrowserDialog;
		
		/// <summary>
		/// Held true by updateSortOrderMenu while it sets checks. changeSortComparator and
		/// changeSortOrder return at once while it is set.
		/// </summary>
		private bool updatingButtons;
		
		/// <summary>
		/// Held true by update2DLayoutMenu for its whole run. change2DLayout ignores requests while
		/// it is set.
		/// </summary>
		private bool updating2DLayout;
		
		private System.Drawing.Color buttonBackColour;
		
		private System.Drawing.Color buttonTextColour;
		
		/// <summary>
		/// Back colour for checked image buttons. getChecked treats a plain button as checked when
		/// its BackColor equals this colour, and both Ex button classes draw their arrow with it.
		/// Changing it at run time therefore changes how existing button states read.
		/// </summary>
		private System.Drawing.Color buttonPressedBackColour;
		
		/// <summary>
		/// Absolute image folder ending in '/'. It is null until configureToolbar runs, and
		/// updateCineImage skips the image while it is null. updateImage appends the prefix and
		/// suffix to it directly.
		/// </summary>
		private string imagesDir;
		
		/// <summary>
		/// Created with components as its container, so Dispose releases it. Each Tick is forwarded
		/// to the cine core, and the public timer methods below start, stop and pace it.
		/// </summary>
		private System.Windows.Forms.Timer forwardTimer;
		
		/// <summary>
		/// Last play status read by updateCineImage. A value of 1 selects the pressed cine image,
		/// and updateBtnStates turns the cine-blocked tools back on only when it is 0.
		/// </summary>
		private int cineUiStatus;
		
		/// <summary>
		/// Scheme last adopted on event code 8. A different instance from the core makes the
		/// handler run updateInteractions on the core, disableControls and
		/// getPreCineInteractionStates again.
		/// </summary>
		private lornevia.application.imaging.interactors.InteractionScheme interactionScheme;
		
		private lornevia.application.core.interfaces.Logger logger;
		
		/// <summary>
		/// Model the link listener is currently registered on, kept so setupLinkListener can detach
		/// from it before switching.
		/// </summary>
		private lornevia.data.model.DataSet syncScrollerModel;
		
		/// <summary>
		/// Maps an image file path to its loaded Image, or to NULL_IMAGE when loading failed.
		/// Entries are never removed here, so an image file replaced on disk after its first load
		/// is not read again.
		/// </summary>
		private java.util.Map imageCache;
		
		/// <summary>
		/// Layout the layout button re-applies. update2DLayoutMenu seeds it from the core's first
		/// non-empty layout, and change2DLayout overwrites it on each choice. Until then it is
		/// null.
		/// </summary>
		private string previousLayout;
		
		/// <summary>
		/// Last annotation-family interaction chosen through setInteraction. It is restored when
		/// the annotation split button is clicked and is null until one is chosen.
		/// </summary>
		private string previousGraphicAnnotation;
		
		/// <summary>
		/// Last contour-family interaction chosen through setInteraction. It is restored when the
		/// contour split button is clicked and is null until one is chosen.
		/// </summary>
		private string previousContour;
		
		/// <summary>
		/// Localised greyscale label, or "Greyscale" when no resource is found. It is both the text
		/// and the action suffix of the first colour-map item. changeColourMap and
		/// updateColorMapMenu translate between it and the core's empty name.
		/// </summary>
		private string greyscaleColourMap;
		
        /// <summary>
        /// Attached to the preset dialog only while manageWLPresets shows it. On each change it
        /// rebuilds the greyscale menu.
        /// </summary>
        [global::com.ms.vjsharp.cor.JavaFlags(0)]
		public lornevia.application.imaging.utilities.ManagePresetsDialogCore.WLPresetsChangeEventListener  presetsChanged;
		
		private lornevia.util.LocaleResourceManager lrm;
		
		private lornevia.application.ui.utilities.ToolStripClickThrough tsToolbar;
		
		private System.Windows.Forms.ToolStripButton tsbZoom;
		
		private System.Windows.Forms.ToolStripButton tsbPan;
		
		private System.Windows.Forms.ToolStripButton tsbRotate;
		
		private System.Windows.Forms.ToolStripButton tsbPixelValue;
		
		private System.Windows.Forms.ToolStripButton tsbPrint;
		
		private System.Windows.Forms.ToolStripButton tsbSave;
		
		private System.Windows.Forms.ToolStripDropDownButton tsbDemographics;
		
		/// <summary>
		/// Replaced by a ToolStripDropDownButtonEx in convertButtons, as are tsbDemographics,
		/// tsbScope and tsbSortOrder. After that the field names the replacement.
		/// </summary>
		private System.Windows.Forms.ToolStripDropDownButton tsbColorMap;
		
		private System.Windows.Forms.ToolStripButton tsbMagnify;
		
		private System.Windows.Forms.ToolStripButton tsbCine;
		
		private System.Windows.Forms.ToolStripButton tsbPatientInfo;
		
		private System.Windows.Forms.ToolStripDropDownButton tsbScope;
		
		private System.Windows.Forms.ToolStripButton tsbReset;
		
		private System.Windows.Forms.ToolStripButton tsbRecist;
		
		private System.Windows.Forms.ToolStripButton tsbCrosshair;
		
		private System.Windows.Forms.ToolStripButton tsbNonTarget;
		
		private System.Windows.Forms.ToolStripButton tsbRegistrationPoints;
		
		private System.Windows.Forms.ToolStripButton tsbRegistrationPan;
		
		private System.Windows.Forms.ToolStripButton tsbRegistrationRotate;
		
		private System.Windows.Forms.ToolStripDropDownButton tsbSortOrder;
		
		private System.Windows.Forms.ContextMenuStrip cmsCorrelate;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiCorrelate2D;
		
		private System.Windows.Forms.ContextMenuStrip cmsGreyScale;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiWindowLevelEdit;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiWindowLevelAuto;
		
		private System.Windows.Forms.ToolStripSeparator tsmiGreyScaleSep1;
		
		private System.Windows.Forms.ContextMenuStrip cmsLayout;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiLayoutApplyToAll;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiLayoutMaximize;
		
		private System.Windows.Forms.ToolStripSeparator tsmiLayoutSep;
		
		private System.Windows.Forms.ContextMenuStrip cmsDemographics;
		
		/// <summary>
		/// This menu and cmsMeasure are not set as any button's DropDown, so setupToolMaps does not
		/// reach their items. updateAppearance colours them directly.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip cmsAddGraphic;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAddGraphicLine;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAddGraphicArrow;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAddGraphicRectangle;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAddGraphicEllipse;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAddGraphicPolyline;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAddGraphicContour;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAddGraphicContourSegment;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAddGraphicText;
		
		private System.Windows.Forms.ContextMenuStrip cmsColorMap;
		
		private System.Windows.Forms.ContextMenuStrip cmsMeasure;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiMeasureLine;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiMeasureAngle;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiMeasureRectangle;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiMeasureEllipse;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiMeasurePolyline;
		
		private System.Windows.Forms.ContextMenuStrip cmsScope;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiScopeNone;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiScopeSeries;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiScopeAllImagesWL;
		
		private System.Windows.Forms.ContextMenuStrip cmsLinkViewers;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiLinkViewersRegistration;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiLinkViewersImagePosition;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiLinkViewersManual;
		
		private System.Windows.Forms.ContextMenuStrip cmsSortOrder;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiSortOrderAscending;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiSortOrderDescending;
		
		private System.Windows.Forms.ToolStripSeparator tsmiSortOrderSep;
		
		/// <summary>
		/// convertButtons points this field and tsbCorrelate, tsbGreyScale, tsbAddGraphic and
		/// tsbLinkViewers at their ToolStripSplitButtonEx replacements.
		/// </summary>
		private System.Windows.Forms.ToolStripSplitButton tsbLayout;
		
		private System.Windows.Forms.ToolStripSplitButton tsbCorrelate;
		
		private System.Windows.Forms.ToolStripSplitButton tsbGreyScale;
		
		private System.Windows.Forms.ToolStripSplitButton tsbAddGraphic;
		
		private System.Windows.Forms.ToolStripSplitButton tsbLinkViewers;
		
		private System.Windows.Forms.ToolStripSeparator tsmiGreyScaleSep2;
		
		private System.Windows.Forms.ToolStripButton tbsStudyList;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAddGraphicLiveSegment;
		
		private System.Windows.Forms.ContextMenuStrip cmsAnnotations;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAnnotationArrow;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAnnotationsText;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAnnotationsLine;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAnnotationsFreehandline;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAnnotationsEllipseROI;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAnnotationsRectangleROI;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAnnotationsAngle;
		
		private System.Windows.Forms.ContextMenuStrip cmsContours;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiContoursFreehand;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiContoursSegment;
		
		/// <summary>
		/// The button that replaces this one on the strip is reached through toolMap under
		/// "graphicannotation.contour", because setupToolMaps runs on the converted strip.
		/// </summary>
		private System.Windows.Forms.ToolStripSplitButton tsbContours;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiAnnotationsFreehandROI;
		
		private System.Windows.Forms.ToolStripMenuItem tsmiContoursLiveSegment;
		
		private System.Windows.Forms.ToolStripButton tsbPushTool;
		
		private System.Windows.Forms.ToolStripMenuItem tmsiContoursIsocontour;
		
		private System.Windows.Forms.ContextMenuStrip cmsProtocol;
		
		/// <summary>
		/// Owns the context menus and forwardTimer. Dispose disposes it before the base control.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		private ToolbarCore.Listener coreListener;
		
		/// <summary>
		/// Readonly, so setupLinkListener removes the very instance it added.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener syncScrollerModelSink;
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Creates every item, gives each menu its owner button, and stores in each item a tag
		/// string "type/action/group/image" that setupToolMaps later parses. Most items route
		/// Click, or ButtonClick for split buttons, to onToolbarClick. tsbContours gets no handler
		/// here and receives one only when convertButtons replaces it. Layout stays suspended on
		/// every strip until all items are added.
		/// </summary>
		private void  InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolbarCLR));
			this.tsToolbar = new lornevia.application.ui.utilities.ToolStripClickThrough();
			this.tbsStudyList = new System.Windows.Forms.ToolStripButton();
			this.tsbPrint = new System.Windows.Forms.ToolStripButton();
			this.tsbSave = new System.Windows.Forms.ToolStripButton();
			this.tsbLayout = new System.Windows.Forms.ToolStripSplitButton();
			this.cmsLayout = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiLayoutApplyToAll = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiLayoutMaximize = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiLayoutSep = new System.Windows.Forms.ToolStripSeparator();
			this.tsbMagnify = new System.Windows.Forms.ToolStripButton();
			this.tsbZoom = new System.Windows.Forms.ToolStripButton();
			this.tsbPan = new System.Windows.Forms.ToolStripButton();
			this.tsbCorrelate = new System.Windows.Forms.ToolStripSplitButton();
			this.cmsCorrelate = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiCorrelate2D = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbRotate = new System.Windows.Forms.ToolStripButton();
			this.tsbGreyScale = new System.Windows.Forms.ToolStripSplitButton();
			this.cmsGreyScale = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiGreyScaleSep1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiWindowLevelEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiGreyScaleSep2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiWindowLevelAuto = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbReset = new System.Windows.Forms.ToolStripButton();
			this.tsbColorMap = new System.Windows.Forms.ToolStripDropDownButton();
			this.cmsColorMap = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsbDemographics = new System.Windows.Forms.ToolStripDropDownButton();
			this.cmsDemographics = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsbAddGraphic = new System.Windows.Forms.ToolStripSplitButton();
			this.cmsAnnotations = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiAnnotationArrow = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAnnotationsText = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAnnotationsLine = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAnnotationsFreehandline = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAnnotationsFreehandROI = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAnnotationsEllipseROI = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAnnotationsRectangleROI = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAnnotationsAngle = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbContours = new System.Windows.Forms.ToolStripSplitButton();
			this.cmsContours = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiContoursFreehand = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiContoursSegment = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiContoursLiveSegment = new System.Windows.Forms.ToolStripMenuItem();
			this.tmsiContoursIsocontour = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbPushTool = new System.Windows.Forms.ToolStripButton();
			this.tsbRecist = new System.Windows.Forms.ToolStripButton();
			this.tsbCrosshair = new System.Windows.Forms.ToolStripButton();
			this.tsbNonTarget = new System.Windows.Forms.ToolStripButton();
			this.tsbScope = new System.Windows.Forms.ToolStripDropDownButton();
			this.cmsScope = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiScopeNone = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiScopeSeries = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiScopeAllImagesWL = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbLinkViewers = new System.Windows.Forms.ToolStripSplitButton();
			this.cmsLinkViewers = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiLinkViewersRegistration = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiLinkViewersImagePosition = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiLinkViewersManual = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbRegistrationPoints = new System.Windows.Forms.ToolStripButton();
			this.tsbRegistrationPan = new System.Windows.Forms.ToolStripButton();
			this.tsbRegistrationRotate = new System.Windows.Forms.ToolStripButton();
			this.tsbPatientInfo = new System.Windows.Forms.ToolStripButton();
			this.tsbCine = new System.Windows.Forms.ToolStripButton();
			this.tsbPixelValue = new System.Windows.Forms.ToolStripButton();
			this.tsbSortOrder = new System.Windows.Forms.ToolStripDropDownButton();
			this.cmsSortOrder = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiSortOrderAscending = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSortOrderDescending = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSortOrderSep = new System.Windows.Forms.ToolStripSeparator();
			this.cmsProtocol = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmsAddGraphic = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiAddGraphicLine = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddGraphicArrow = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddGraphicRectangle = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddGraphicEllipse = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddGraphicPolyline = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddGraphicContour = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddGraphicContourSegment = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddGraphicLiveSegment = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddGraphicText = new System.Windows.Forms.ToolStripMenuItem();
			this.cmsMeasure = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiMeasureLine = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiMeasureAngle = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiMeasureRectangle = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiMeasureEllipse = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiMeasurePolyline = new System.Windows.Forms.ToolStripMenuItem();
			this.tsToolbar.SuspendLayout();
			this.cmsLayout.SuspendLayout();
			this.cmsCorrelate.SuspendLayout();
			this.cmsGreyScale.SuspendLayout();
			this.cmsAnnotations.SuspendLayout();
			this.cmsContours.SuspendLayout();
			this.cmsScope.SuspendLayout();
			this.cmsLinkViewers.SuspendLayout();
			this.cmsSortOrder.SuspendLayout();
			this.cmsAddGraphic.SuspendLayout();
			this.cmsMeasure.SuspendLayout();
			this.SuspendLayout();
			this.tsToolbar.BackColor = System.Drawing.Color.Black;
			this.tsToolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsToolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.tbsStudyList, this.tsbPrint, this.tsbSave, this.tsbLayout, this.tsbMagnify, this.tsbZoom, this.tsbPan, this.tsbCorrelate, this.tsbRotate, this.tsbGreyScale, this.tsbReset, this.tsbColorMap, this.tsbDemographics, this.tsbAddGraphic, this.tsbContours, this.tsbPushTool, this.tsbRecist, this.tsbCrosshair, this.tsbNonTarget, this.tsbScope, this.tsbLinkViewers, this.tsbRegistrationPoints, this.tsbRegistrationPan, this.tsbRegistrationRotate, this.tsbPatientInfo, this.tsbCine, this.tsbPixelValue, this.tsbSortOrder});
			resources.ApplyResources(this.tsToolbar, "tsToolbar");
			this.tsToolbar.Name = "tsToolbar";
			this.tbsStudyList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tbsStudyList, "tbsStudyList");
			this.tbsStudyList.Name = "tbsStudyList";
			this.tbsStudyList.Tag = "cmd/studylist//StudyList";
			this.tbsStudyList.Click += new System.EventHandler(onToolbarClick);
			this.tsbPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbPrint, "tsbPrint");
			this.tsbPrint.Name = "tsbPrint";
			this.tsbPrint.Tag = "cmd/print//Print";
			this.tsbPrint.Click += new System.EventHandler(onToolbarClick);
			this.tsbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbSave, "tsbSave");
			this.tsbSave.Name = "tsbSave";
			this.tsbSave.Tag = "cmd/save//Save";
			this.tsbSave.Click += new System.EventHandler(onToolbarClick);
			this.tsbLayout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbLayout.DropDown = this.cmsLayout;
			resources.ApplyResources(this.tsbLayout, "tsbLayout");
			this.tsbLayout.Name = "tsbLayout";
			this.tsbLayout.Tag = "cmd/layout//Layout";
			this.tsbLayout.ButtonClick += new System.EventHandler(onToolbarClick);
			this.cmsLayout.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.tsmiLayoutApplyToAll, this.tsmiLayoutMaximize, this.tsmiLayoutSep});
			this.cmsLayout.Name = "cmsLayout";
			this.cmsLayout.OwnerItem = this.tsbLayout;
			resources.ApplyResources(this.cmsLayout, "cmsLayout");
			this.tsmiLayoutApplyToAll.Name = "tsmiLayoutApplyToAll";
			resources.ApplyResources(this.tsmiLayoutApplyToAll, "tsmiLayoutApplyToAll");
			this.tsmiLayoutApplyToAll.Tag = "cmd/layout.applytoall";
			this.tsmiLayoutApplyToAll.Click += new System.EventHandler(onToolbarClick);
			this.tsmiLayoutMaximize.Name = "tsmiLayoutMaximize";
			resources.ApplyResources(this.tsmiLayoutMaximize, "tsmiLayoutMaximize");
			this.tsmiLayoutMaximize.Tag = "cmd/layout.maximize";
			this.tsmiLayoutMaximize.Click += new System.EventHandler(onToolbarClick);
			this.tsmiLayoutSep.Name = "tsmiLayoutSep";
			resources.ApplyResources(this.tsmiLayoutSep, "tsmiLayoutSep");
			this.tsbMagnify.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbMagnify, "tsbMagnify");
			this.tsbMagnify.Name = "tsbMagnify";
			this.tsbMagnify.Tag = "int/magnification.glass/Top/Magnify";
			this.tsbMagnify.Click += new System.EventHandler(onToolbarClick);
			this.tsbZoom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbZoom, "tsbZoom");
			this.tsbZoom.Name = "tsbZoom";
			this.tsbZoom.Tag = "int/displayedarea.zoom/Disp. Area/Zoom";
			this.tsbZoom.Click += new System.EventHandler(onToolbarClick);
			this.tsbPan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbPan, "tsbPan");
			this.tsbPan.Name = "tsbPan";
			this.tsbPan.Tag = "int/displayedarea.pan/Disp. Area/Pan";
			this.tsbPan.Click += new System.EventHandler(onToolbarClick);
			this.tsbCorrelate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbCorrelate.DropDown = this.cmsCorrelate;
			resources.ApplyResources(this.tsbCorrelate, "tsbCorrelate");
			this.tsbCorrelate.Name = "tsbCorrelate";
			this.tsbCorrelate.Tag = "int/coordinateprober.query/Top/CoordinateProbe";
			this.tsbCorrelate.ButtonClick += new System.EventHandler(onToolbarClick);
			this.cmsCorrelate.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.tsmiCorrelate2D});
			this.cmsCorrelate.Name = "cmsCorrelate";
			this.cmsCorrelate.OwnerItem = this.tsbCorrelate;
			resources.ApplyResources(this.cmsCorrelate, "cmsCorrelate");
			this.tsmiCorrelate2D.Name = "tsmiCorrelate2D";
			resources.ApplyResources(this.tsmiCorrelate2D, "tsmiCorrelate2D");
			this.tsmiCorrelate2D.Tag = "cmd/correlate2d";
			this.tsmiCorrelate2D.Click += new System.EventHandler(onToolbarClick);
			this.tsbRotate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbRotate, "tsbRotate");
			this.tsbRotate.Name = "tsbRotate";
			this.tsbRotate.Tag = "int/volume.tilt/Top/Rotate";
			this.tsbRotate.Click += new System.EventHandler(onToolbarClick);
			this.tsbGreyScale.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbGreyScale.DropDown = this.cmsGreyScale;
			this.tsbGreyScale.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.tsbGreyScale, "tsbGreyScale");
			this.tsbGreyScale.Name = "tsbGreyScale";
			this.tsbGreyScale.Tag = "int/greyscale.wl/Top/WL";
			this.tsbGreyScale.ButtonClick += new System.EventHandler(onToolbarClick);
			this.cmsGreyScale.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.tsmiGreyScaleSep1, this.tsmiWindowLevelEdit, this.tsmiGreyScaleSep2, this.tsmiWindowLevelAuto});
			this.cmsGreyScale.Name = "cmsWindowLevel";
			this.cmsGreyScale.OwnerItem = this.tsbGreyScale;
			resources.ApplyResources(this.cmsGreyScale, "cmsGreyScale");
			this.tsmiGreyScaleSep1.Name = "tsmiGreyScaleSep1";
			resources.ApplyResources(this.tsmiGreyScaleSep1, "tsmiGreyScaleSep1");
			this.tsmiWindowLevelEdit.Name = "tsmiWindowLevelEdit";
			resources.ApplyResources(this.tsmiWindowLevelEdit, "tsmiWindowLevelEdit");
			this.tsmiWindowLevelEdit.Tag = "cmd/greyscale.edit";
			this.tsmiWindowLevelEdit.Click += new System.EventHandler(onToolbarClick);
			this.tsmiGreyScaleSep2.Name = "tsmiGreyScaleSep2";
			resources.ApplyResources(this.tsmiGreyScaleSep2, "tsmiGreyScaleSep2");
			this.tsmiWindowLevelAuto.Name = "tsmiWindowLevelAuto";
			resources.ApplyResources(this.tsmiWindowLevelAuto, "tsmiWindowLevelAuto");
			this.tsmiWindowLevelAuto.Tag = "cmd/greyscale.auto";
			this.tsmiWindowLevelAuto.Click += new System.EventHandler(onToolbarClick);
			this.tsbReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbReset, "tsbReset");
			this.tsbReset.Name = "tsbReset";
			this.tsbReset.Tag = "cmd/reset//Reset";
			this.tsbReset.Click += new System.EventHandler(onToolbarClick);
			this.tsbColorMap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbColorMap.DropDown = this.cmsColorMap;
			resources.ApplyResources(this.tsbColorMap, "tsbColorMap");
			this.tsbColorMap.Name = "tsbColorMap";
			this.tsbColorMap.Tag = "cmd/colormap//ColorMap";
			this.tsbColorMap.Click += new System.EventHandler(onToolbarClick);
			this.cmsColorMap.Name = "cmsColorMap";
			this.cmsColorMap.OwnerItem = this.tsbColorMap;
			resources.ApplyResources(this.cmsColorMap, "cmsColorMap");
			this.tsbDemographics.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbDemographics.DropDown = this.cmsDemographics;
			resources.ApplyResources(this.tsbDemographics, "tsbDemographics");
			this.tsbDemographics.Name = "tsbDemographics";
			this.tsbDemographics.Tag = "cmd/demographics//AnnotLevel";
			this.tsbDemographics.Click += new System.EventHandler(onToolbarClick);
			this.cmsDemographics.Name = "cmsDemographics";
			this.cmsDemographics.OwnerItem = this.tsbDemographics;
			resources.ApplyResources(this.cmsDemographics, "cmsDemographics");
			this.tsbAddGraphic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbAddGraphic.DropDown = this.cmsAnnotations;
			resources.ApplyResources(this.tsbAddGraphic, "tsbAddGraphic");
			this.tsbAddGraphic.Name = "tsbAddGraphic";
			this.tsbAddGraphic.Tag = "cmd/graphicannotation.annot/Annotations/GraphAnnot";
			this.tsbAddGraphic.ButtonClick += new System.EventHandler(onToolbarClick);
			this.cmsAnnotations.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.tsmiAnnotationArrow, this.tsmiAnnotationsText, this.tsmiAnnotationsLine, this.tsmiAnnotationsFreehandline, this.tsmiAnnotationsFreehandROI, this.tsmiAnnotationsEllipseROI, this.tsmiAnnotationsRectangleROI, this.tsmiAnnotationsAngle});
			this.cmsAnnotations.Name = "cmsAnnotations";
			this.cmsAnnotations.OwnerItem = this.tsbAddGraphic;
			resources.ApplyResources(this.cmsAnnotations, "cmsAnnotations");
			this.tsmiAnnotationArrow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAnnotationArrow.Name = "tsmiAnnotationArrow";
			resources.ApplyResources(this.tsmiAnnotationArrow, "tsmiAnnotationArrow");
			this.tsmiAnnotationArrow.Tag = "int/graphicannotation.draw.arrow/Annotations";
			this.tsmiAnnotationArrow.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAnnotationsText.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAnnotationsText.Name = "tsmiAnnotationsText";
			resources.ApplyResources(this.tsmiAnnotationsText, "tsmiAnnotationsText");
			this.tsmiAnnotationsText.Tag = "int/textannotation.add/Annotations";
			this.tsmiAnnotationsText.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAnnotationsLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAnnotationsLine.Name = "tsmiAnnotationsLine";
			resources.ApplyResources(this.tsmiAnnotationsLine, "tsmiAnnotationsLine");
			this.tsmiAnnotationsLine.Tag = "int/graphicannotation.measure.line/Annotations";
			this.tsmiAnnotationsLine.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAnnotationsFreehandline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAnnotationsFreehandline.Name = "tsmiAnnotationsFreehandline";
			resources.ApplyResources(this.tsmiAnnotationsFreehandline, "tsmiAnnotationsFreehandline");
			this.tsmiAnnotationsFreehandline.Tag = "int/graphicannotation.measure.polyline/Annotations";
			this.tsmiAnnotationsFreehandline.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAnnotationsFreehandROI.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAnnotationsFreehandROI.Name = "tsmiAnnotationsFreehandROI";
			resources.ApplyResources(this.tsmiAnnotationsFreehandROI, "tsmiAnnotationsFreehandROI");
			this.tsmiAnnotationsFreehandROI.Tag = "int/graphicannotation.measure.polygon/Annotations";
			this.tsmiAnnotationsFreehandROI.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAnnotationsEllipseROI.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAnnotationsEllipseROI.Name = "tsmiAnnotationsEllipseROI";
			resources.ApplyResources(this.tsmiAnnotationsEllipseROI, "tsmiAnnotationsEllipseROI");
			this.tsmiAnnotationsEllipseROI.Tag = "int/graphicannotation.measure.ellipse/Annotations";
			this.tsmiAnnotationsEllipseROI.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAnnotationsRectangleROI.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAnnotationsRectangleROI.Name = "tsmiAnnotationsRectangleROI";
			resources.ApplyResources(this.tsmiAnnotationsRectangleROI, "tsmiAnnotationsRectangleROI");
			this.tsmiAnnotationsRectangleROI.Tag = "int/graphicannotation.measure.rectangle/Annotations";
			this.tsmiAnnotationsRectangleROI.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAnnotationsAngle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAnnotationsAngle.Name = "tsmiAnnotationsAngle";
			resources.ApplyResources(this.tsmiAnnotationsAngle, "tsmiAnnotationsAngle");
			this.tsmiAnnotationsAngle.Tag = "int/graphicannotation.measure.angle/Annotations";
			this.tsmiAnnotationsAngle.Click += new System.EventHandler(onToolbarClick);
			this.tsbContours.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbContours.DropDown = this.cmsContours;
			resources.ApplyResources(this.tsbContours, "tsbContours");
			this.tsbContours.Name = "tsbContours";
			this.tsbContours.Tag = "cmd/graphicannotation.contour/Contours/Contours";
			this.cmsContours.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.tsmiContoursFreehand, this.tsmiContoursSegment, this.tsmiContoursLiveSegment, this.tmsiContoursIsocontour});
			this.cmsContours.Name = "cmsContours";
			this.cmsContours.OwnerItem = this.tsbContours;
			resources.ApplyResources(this.cmsContours, "cmsContours");
			this.tsmiContoursFreehand.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiContoursFreehand.Name = "tsmiContoursFreehand";
			resources.ApplyResources(this.tsmiContoursFreehand, "tsmiContoursFreehand");
			this.tsmiContoursFreehand.Tag = "int/graphicannotation.draw.polygon/Contours";
			this.tsmiContoursFreehand.Click += new System.EventHandler(onToolbarClick);
			this.tsmiContoursSegment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiContoursSegment.Name = "tsmiContoursSegment";
			resources.ApplyResources(this.tsmiContoursSegment, "tsmiContoursSegment");
			this.tsmiContoursSegment.Tag = "int/segment.draw/Contours";
			this.tsmiContoursSegment.Click += new System.EventHandler(onToolbarClick);
			this.tsmiContoursLiveSegment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiContoursLiveSegment.Name = "tsmiContoursLiveSegment";
			resources.ApplyResources(this.tsmiContoursLiveSegment, "tsmiContoursLiveSegment");
			this.tsmiContoursLiveSegment.Tag = "int/segment.live/Contours";
			this.tsmiContoursLiveSegment.Click += new System.EventHandler(onToolbarClick);
			this.tmsiContoursIsocontour.Name = "tmsiContoursIsocontour";
			resources.ApplyResources(this.tmsiContoursIsocontour, "tmsiContoursIsocontour");
			this.tmsiContoursIsocontour.Tag = "int/isocontour.select/Contours";
			this.tmsiContoursIsocontour.Click += new System.EventHandler(onToolbarClick);
			this.tsbPushTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbPushTool, "tsbPushTool");
			this.tsbPushTool.Name = "tsbPushTool";
			this.tsbPushTool.Tag = "int/pushtool/Top/PushTool";
			this.tsbPushTool.Click += new System.EventHandler(onToolbarClick);
			this.tsbRecist.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbRecist, "tsbRecist");
			this.tsbRecist.Name = "tsbRecist";
			this.tsbRecist.Tag = "int/recist.drawtarget/Top/RECIST";
			this.tsbRecist.Click += new System.EventHandler(onToolbarClick);
			this.tsbCrosshair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbCrosshair, "tsbCrosshair");
			this.tsbCrosshair.Name = "tsbCrosshair";
			this.tsbCrosshair.Tag = "int/crosshair.drawtarget/Top/Crosshair";
			this.tsbCrosshair.Click += new System.EventHandler(onToolbarClick);
			this.tsbNonTarget.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbNonTarget, "tsbNonTarget");
			this.tsbNonTarget.Name = "tsbNonTarget";
			this.tsbNonTarget.Tag = "int/lesion.drawnontarget/Top/NonTarget";
			this.tsbNonTarget.Click += new System.EventHandler(onToolbarClick);
			this.tsbScope.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbScope.DropDown = this.cmsScope;
			resources.ApplyResources(this.tsbScope, "tsbScope");
			this.tsbScope.Name = "tsbScope";
			this.tsbScope.Tag = "cmd/scope//Scope";
			this.tsbScope.Click += new System.EventHandler(onToolbarClick);
			this.cmsScope.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.tsmiScopeNone, this.tsmiScopeSeries, this.tsmiScopeAllImagesWL});
			this.cmsScope.Name = "cmsScope";
			this.cmsScope.OwnerItem = this.tsbScope;
			resources.ApplyResources(this.cmsScope, "cmsScope");
			this.tsmiScopeNone.Name = "tsmiScopeNone";
			resources.ApplyResources(this.tsmiScopeNone, "tsmiScopeNone");
			this.tsmiScopeNone.Tag = "cmd/scope.none";
			this.tsmiScopeNone.Click += new System.EventHandler(onToolbarClick);
			this.tsmiScopeSeries.Name = "tsmiScopeSeries";
			resources.ApplyResources(this.tsmiScopeSeries, "tsmiScopeSeries");
			this.tsmiScopeSeries.Tag = "cmd/scope.series";
			this.tsmiScopeSeries.Click += new System.EventHandler(onToolbarClick);
			this.tsmiScopeAllImagesWL.Name = "tsmiScopeAllImagesWL";
			resources.ApplyResources(this.tsmiScopeAllImagesWL, "tsmiScopeAllImagesWL");
			this.tsmiScopeAllImagesWL.Tag = "cmd/scope.allimages";
			this.tsmiScopeAllImagesWL.Click += new System.EventHandler(onToolbarClick);
			this.tsbLinkViewers.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbLinkViewers.DropDown = this.cmsLinkViewers;
			resources.ApplyResources(this.tsbLinkViewers, "tsbLinkViewers");
			this.tsbLinkViewers.Name = "tsbLinkViewers";
			this.tsbLinkViewers.Tag = "cmd/linkviewers//Link";
			this.tsbLinkViewers.ButtonClick += new System.EventHandler(onToolbarClick);
			this.cmsLinkViewers.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.tsmiLinkViewersRegistration, this.tsmiLinkViewersImagePosition, this.tsmiLinkViewersManual});
			this.cmsLinkViewers.Name = "cmsLinkViewers";
			this.cmsLinkViewers.OwnerItem = this.tsbLinkViewers;
			resources.ApplyResources(this.cmsLinkViewers, "cmsLinkViewers");
			this.tsmiLinkViewersRegistration.Name = "tsmiLinkViewersRegistration";
			resources.ApplyResources(this.tsmiLinkViewersRegistration, "tsmiLinkViewersRegistration");
			this.tsmiLinkViewersRegistration.Tag = "cmd/linkviewers.registration";
			this.tsmiLinkViewersRegistration.Click += new System.EventHandler(onToolbarClick);
			this.tsmiLinkViewersImagePosition.Name = "tsmiLinkViewersImagePosition";
			resources.ApplyResources(this.tsmiLinkViewersImagePosition, "tsmiLinkViewersImagePosition");
			this.tsmiLinkViewersImagePosition.Tag = "cmd/linkviewers.imageposition";
			this.tsmiLinkViewersImagePosition.Click += new System.EventHandler(onToolbarClick);
			this.tsmiLinkViewersManual.Name = "tsmiLinkViewersManual";
			resources.ApplyResources(this.tsmiLinkViewersManual, "tsmiLinkViewersManual");
			this.tsmiLinkViewersManual.Tag = "cmd/linkviewers.manual";
			this.tsmiLinkViewersManual.Click += new System.EventHandler(onToolbarClick);
			this.tsbRegistrationPoints.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbRegistrationPoints, "tsbRegistrationPoints");
			this.tsbRegistrationPoints.Name = "tsbRegistrationPoints";
			this.tsbRegistrationPoints.Tag = "int/registration.point/Top/Registration";
			this.tsbRegistrationPoints.Click += new System.EventHandler(onToolbarClick);
			this.tsbRegistrationPan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbRegistrationPan, "tsbRegistrationPan");
			this.tsbRegistrationPan.Name = "tsbRegistrationPan";
			this.tsbRegistrationPan.Tag = "int/registration.pan/Top/RegistrationPan";
			this.tsbRegistrationPan.Click += new System.EventHandler(onToolbarClick);
			this.tsbRegistrationRotate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbRegistrationRotate, "tsbRegistrationRotate");
			this.tsbRegistrationRotate.Name = "tsbRegistrationRotate";
			this.tsbRegistrationRotate.Tag = "int/registration.rotate/Top/RegistrationRotate";
			this.tsbRegistrationRotate.Click += new System.EventHandler(onToolbarClick);
			this.tsbPatientInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbPatientInfo, "tsbPatientInfo");
			this.tsbPatientInfo.Name = "tsbPatientInfo";
			this.tsbPatientInfo.Tag = "cmd/patientinfo//PatientInfo";
			this.tsbPatientInfo.Click += new System.EventHandler(onToolbarClick);
			this.tsbCine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbCine, "tsbCine");
			this.tsbCine.Name = "tsbCine";
			this.tsbCine.Tag = "cmd/cine//Cine";
			this.tsbCine.Click += new System.EventHandler(onToolbarClick);
			this.tsbPixelValue.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbPixelValue, "tsbPixelValue");
			this.tsbPixelValue.Name = "tsbPixelValue";
			this.tsbPixelValue.Tag = "int/pixelvalue.report/Top/PixelValue";
			this.tsbPixelValue.Click += new System.EventHandler(onToolbarClick);
			this.tsbSortOrder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSortOrder.DropDown = this.cmsSortOrder;
			resources.ApplyResources(this.tsbSortOrder, "tsbSortOrder");
			this.tsbSortOrder.Name = "tsbSortOrder";
			this.tsbSortOrder.Tag = "cmd/sortorder//SortOrder";
			this.tsbSortOrder.Click += new System.EventHandler(onToolbarClick);
			this.cmsSortOrder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.tsmiSortOrderAscending, this.tsmiSortOrderDescending, this.tsmiSortOrderSep});
			this.cmsSortOrder.Name = "cmsSortOrder";
			this.cmsSortOrder.OwnerItem = this.tsbSortOrder;
			resources.ApplyResources(this.cmsSortOrder, "cmsSortOrder");
			this.tsmiSortOrderAscending.Name = "tsmiSortOrderAscending";
			resources.ApplyResources(this.tsmiSortOrderAscending, "tsmiSortOrderAscending");
			this.tsmiSortOrderAscending.Tag = "cmd/sortorder.ascending";
			this.tsmiSortOrderAscending.Click += new System.EventHandler(onToolbarClick);
			this.tsmiSortOrderDescending.Name = "tsmiSortOrderDescending";
			resources.ApplyResources(this.tsmiSortOrderDescending, "tsmiSortOrderDescending");
			this.tsmiSortOrderDescending.Tag = "cmd/sortorder.descending";
			this.tsmiSortOrderDescending.Click += new System.EventHandler(onToolbarClick);
			this.tsmiSortOrderSep.Name = "tsmiSortOrderSep";
			resources.ApplyResources(this.tsmiSortOrderSep, "tsmiSortOrderSep");
			this.cmsProtocol.Name = "cmsProtocol";
			resources.ApplyResources(this.cmsProtocol, "cmsProtocol");
			this.cmsAddGraphic.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.tsmiAddGraphicLine, this.tsmiAddGraphicArrow, this.tsmiAddGraphicRectangle, this.tsmiAddGraphicEllipse, this.tsmiAddGraphicPolyline, this.tsmiAddGraphicContour, this.tsmiAddGraphicContourSegment, this.tsmiAddGraphicLiveSegment, this.tsmiAddGraphicText});
			this.cmsAddGraphic.Name = "cmsAddGraphic";
			resources.ApplyResources(this.cmsAddGraphic, "cmsAddGraphic");
			this.tsmiAddGraphicLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAddGraphicLine.Name = "tsmiAddGraphicLine";
			resources.ApplyResources(this.tsmiAddGraphicLine, "tsmiAddGraphicLine");
			this.tsmiAddGraphicLine.Tag = "int/graphicannotation.draw.line/GraphicAnnot";
			this.tsmiAddGraphicLine.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAddGraphicArrow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAddGraphicArrow.Name = "tsmiAddGraphicArrow";
			resources.ApplyResources(this.tsmiAddGraphicArrow, "tsmiAddGraphicArrow");
			this.tsmiAddGraphicArrow.Tag = "int/graphicannotation.draw.arrow/GraphicAnnot";
			this.tsmiAddGraphicArrow.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAddGraphicRectangle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAddGraphicRectangle.Name = "tsmiAddGraphicRectangle";
			resources.ApplyResources(this.tsmiAddGraphicRectangle, "tsmiAddGraphicRectangle");
			this.tsmiAddGraphicRectangle.Tag = "int/graphicannotation.draw.rectangle/GraphicAnnot";
			this.tsmiAddGraphicRectangle.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAddGraphicEllipse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAddGraphicEllipse.Name = "tsmiAddGraphicEllipse";
			resources.ApplyResources(this.tsmiAddGraphicEllipse, "tsmiAddGraphicEllipse");
			this.tsmiAddGraphicEllipse.Tag = "int/graphicannotation.draw.ellipse/GraphicAnnot";
			this.tsmiAddGraphicEllipse.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAddGraphicPolyline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAddGraphicPolyline.Name = "tsmiAddGraphicPolyline";
			resources.ApplyResources(this.tsmiAddGraphicPolyline, "tsmiAddGraphicPolyline");
			this.tsmiAddGraphicPolyline.Tag = "int/graphicannotation.draw.polyline/GraphicAnnot";
			this.tsmiAddGraphicPolyline.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAddGraphicContour.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAddGraphicContour.Name = "tsmiAddGraphicContour";
			resources.ApplyResources(this.tsmiAddGraphicContour, "tsmiAddGraphicContour");
			this.tsmiAddGraphicContour.Tag = "int/graphicannotation.draw.polygon/GraphicAnnot";
			this.tsmiAddGraphicContour.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAddGraphicContourSegment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAddGraphicContourSegment.Name = "tsmiAddGraphicContourSegment";
			resources.ApplyResources(this.tsmiAddGraphicContourSegment, "tsmiAddGraphicContourSegment");
			this.tsmiAddGraphicContourSegment.Tag = "int/segment.draw/GraphicAnnot";
			this.tsmiAddGraphicContourSegment.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAddGraphicLiveSegment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAddGraphicLiveSegment.Name = "tsmiAddGraphicLiveSegment";
			resources.ApplyResources(this.tsmiAddGraphicLiveSegment, "tsmiAddGraphicLiveSegment");
			this.tsmiAddGraphicLiveSegment.Tag = "int/segment.live/GraphicAnnot";
			this.tsmiAddGraphicLiveSegment.Click += new System.EventHandler(onToolbarClick);
			this.tsmiAddGraphicText.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiAddGraphicText.Name = "tsmiAddGraphicText";
			resources.ApplyResources(this.tsmiAddGraphicText, "tsmiAddGraphicText");
			this.tsmiAddGraphicText.Tag = "int/textannotation.add/GraphicAnnot";
			this.tsmiAddGraphicText.Click += new System.EventHandler(onToolbarClick);
			this.cmsMeasure.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.tsmiMeasureLine, this.tsmiMeasureAngle, this.tsmiMeasureRectangle, this.tsmiMeasureEllipse, this.tsmiMeasurePolyline});
			this.cmsMeasure.Name = "cmsMeasure";
			resources.ApplyResources(this.cmsMeasure, "cmsMeasure");
			this.tsmiMeasureLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiMeasureLine.Name = "tsmiMeasureLine";
			resources.ApplyResources(this.tsmiMeasureLine, "tsmiMeasureLine");
			this.tsmiMeasureLine.Tag = "int/graphicannotation.measure.line/Measure";
			this.tsmiMeasureLine.Click += new System.EventHandler(onToolbarClick);
			this.tsmiMeasureAngle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiMeasureAngle.Name = "tsmiMeasureAngle";
			resources.ApplyResources(this.tsmiMeasureAngle, "tsmiMeasureAngle");
			this.tsmiMeasureAngle.Tag = "int/graphicannotation.measure.angle/Measure";
			this.tsmiMeasureAngle.Click += new System.EventHandler(onToolbarClick);
			this.tsmiMeasureRectangle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiMeasureRectangle.Name = "tsmiMeasureRectangle";
			resources.ApplyResources(this.tsmiMeasureRectangle, "tsmiMeasureRectangle");
			this.tsmiMeasureRectangle.Tag = "int/graphicannotation.measure.rectangle/Measure";
			this.tsmiMeasureRectangle.Click += new System.EventHandler(onToolbarClick);
			this.tsmiMeasureEllipse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiMeasureEllipse.Name = "tsmiMeasureEllipse";
			resources.ApplyResources(this.tsmiMeasureEllipse, "tsmiMeasureEllipse");
			this.tsmiMeasureEllipse.Tag = "int/graphicannotation.measure.ellipse/Measure";
			this.tsmiMeasureEllipse.Click += new System.EventHandler(onToolbarClick);
			this.tsmiMeasurePolyline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiMeasurePolyline.Name = "tsmiMeasurePolyline";
			resources.ApplyResources(this.tsmiMeasurePolyline, "tsmiMeasurePolyline");
			this.tsmiMeasurePolyline.Tag = "int/graphicannotation.measure.polyline/Measure";
			this.tsmiMeasurePolyline.Click += new System.EventHandler(onToolbarClick);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tsToolbar);
			this.Name = "ToolbarCLR";
			this.tsToolbar.ResumeLayout(false);
			this.tsToolbar.PerformLayout();
			this.cmsLayout.ResumeLayout(false);
			this.cmsCorrelate.ResumeLayout(false);
			this.cmsGreyScale.ResumeLayout(false);
			this.cmsAnnotations.ResumeLayout(false);
			this.cmsContours.ResumeLayout(false);
			this.cmsScope.ResumeLayout(false);
			this.cmsLinkViewers.ResumeLayout(false);
			this.cmsSortOrder.ResumeLayout(false);
			this.cmsAddGraphic.ResumeLayout(false);
			this.cmsMeasure.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		/// <summary>
		/// The Portal members forward to core, so they can be used only after the constructor has
		/// created it.
		/// </summary>
		public virtual  java.util.Iterator ports()
		{
			return this.core.ports();
		}
		
		public virtual  lornevia.core.Port port(string name)
		{
			return this.core.port(name);
		}
		
		public virtual  void  addPort(lornevia.core.Port.Definition defn)
		{
			this.core.addPort(defn);
		}
		
		public virtual  bool containsPort(string role)
		{
			return this.core.containsPort(role);
		}
		
		public virtual  void  clear()
		{
			this.core.clear();
		}
		
		public virtual  void  addListener(lornevia.core.Portal.Listener listener)
		{
			this.core.addListener(listener);
		}
		
		public virtual  void  removeListener(lornevia.core.Portal.Listener listener)
		{
			this.core.removeListener(listener);
		}
		
		public virtual  lornevia.data.model.DataSet getModel()
		{
			return this.core.getModel();
		}
		
		/// <summary>
		/// The core model must be set first, because configuration and refresh read everything from
		/// the core.
		/// </summary>
		public virtual  void  setModel(lornevia.data.model.DataSet model)
		{
			this.core.setModel(model);
			// configureToolbar must run before setupImages, because it sets imagesDir and builds
			// the menus that updateAll then refreshes.
			this.configureToolbar();
			// Sets each top-level image from that item's current check state, for example
			// Zoom_Up.png for an unchecked zoom button.
			setupImages();
			this.updateAll();
		}
		
		/// <summary>
		/// Returns the model of the actor wired to the named pin of the viewer's "#InteractorPort",
		/// or null while no FormsViewer is connected.
		/// </summary>
		public virtual  lornevia.data.model.DataSet GetInteractorModel(string interactorName)
		{
			lornevia.data.model.DataSet model = null;
			object interactor;
			if (this.m_viewer != null)
			{
				// Assumes the named pin exists and its wire is an Actor. Otherwise this throws.
				interactor = this.m_viewer.port("#InteractorPort").pin(interactorName).wire();
				model = ((lornevia.core.Actor)interactor).getModel();
			}
			return model;
		}
		
		/// <summary>
		/// Empty body. ViewerConnected and ViewerDisconnected call it after changing m_viewer.
		/// </summary>
		public virtual  void  Reset()
		{
		}
		
		/// <summary>
		/// Dispatches a core event code. Codes 7 and 1004 do their own work and then fall through
		/// to the viewer check, where at most one of the remaining codes runs. Example: code 7 with
		/// no selected viewer rewires, stops cine in its own block, then stops cine again. Code
		/// 1002 hides the dialogs only while a viewer is selected. Codes 1 and 1003 both refresh
		/// the layout menu.
		/// </summary>
		private void  handleViewingControlsEvent(int e, string reason)
		{
			// Codes 12 and 13 are handled before the rest and skip all other processing.
			if (e == 12)
			{
				this.disableControls();
			}
			else if (e == 13)
			{
				this.hideControls();
			}
			else
			{
				// Code 7 rewires the toolbar to the product and image context, then refreshes
				// menus that need view-page objects.
				if (e == 7)
				{
					this.core.hookUpProduct();
					this.core.connectImageContext();
					this.core.updateThumbnailBarDataSource();
					if (this.core.getCineCore() != null)
					{
						// Hands this control to the cine core as its UI before stopCine stops any
						// playback, refreshes the cine image and passes the resulting status on
						// through updateBtnStates.
						this.core.getCineCore().setUi(this);
						this.stopCine();
					}
					// Moves the link listener to whatever sync scroller model the core now
					// reports.
					this.setupLinkListener();
					if (this.core.getViewpageObjects() != null)
					{
						this.updateLinkMenu();
						this.updateCorrelationMenu();
						this.updateScopeMenu();
					}
					this.core.updateDataRegistrationUserId();
				}
				else if (e == 1004)
				{
					// Only the comparator items are rebuilt here. Their check marks are set later
					// by updateSortOrderMenu, for example on code 4 or through updateToolbar.
					this.configureSortOrderMenu();
				}
				// With no selected viewer, cine is stopped and none of the per-viewer branches
				// below run.
				if (this.core.getViewer() == null)
				{
					this.stopCine();
				}
				else if (e == 0)
				{
					// A newly selected viewer starts un-maximised. The greyscale presets,
					// demographics and colour maps are rebuilt for it before updateToolbar
					// refreshes every check and enabled state.
					this.core.setViewerMaximized(false);
					this.configureGreyScaleMenu();
					// With all flags false, presets reload only when the modality changed, and the
					// Auto item is unchecked.
					this.updateGreyScaleMenu(false, false, false);
					this.configureDemographicsMenu();
					this.configureColorMapMenu();
					this.updateToolbar();
				}
				else if (e == 8)
				{
					if (this.core.getInteractionScheme() != null)
					{
						// Compares by reference. A new scheme instance is re-adopted and controls
						// are disabled again even if it holds the same content.
						if ((System.Object) this.interactionScheme != (System.Object) this.core.getInteractionScheme())
						{
							this.core.updateInteractions();
							this.interactionScheme = this.core.getInteractionScheme();
							this.disableControls();
							this.core.getPreCineInteractionStates();
						}
						// Runs for every code 8 that comes with a scheme, whether or not the
						// scheme was newly adopted.
						this.updateInteractions();
					}
				}
				else if (e == 10)
				{
					// For this code the reason string is the interaction name to re-check.
					this.updateInteractionEnabled(reason);
				}
				else if (e == 1)
				{
					this.update2DLayoutMenu();
				}
				else if (e == 1003)
				{
					this.update2DLayoutMenu();
				}
				else if (e == 2)
				{
					this.updateColorMapMenu();
				}
				else if (e == 3)
				{
					this.updateInteractions();
				}
				else if (e == 4)
				{
					// Code 4 stops cine, refreshes the greyscale menu with Auto unchecked, then
					// the layout and sort menus, and finally closes the core's dialogs.
					this.stopCine();
					this.updateGreyScaleMenu(false, false, false);
					this.update2DLayoutMenu();
					this.updateSortOrderMenu();
					this.core.closeAllDialogs();
				}
				else if (e == 5)
				{
					this.configureDemographicsMenu();
					this.updateDemographicsMenu();
				}
				else if (e == 6)
				{
					this.updateDemographicsMenu();
				}
				else if (e == 1001)
				{
					handleUserChanged();
				}
				else if (e == 1002)
				{
					if (this.tagBrowserDialog != null)
					{
						// Hides rather than disposes, so both dialogs keep their state for the
						// next showing.
						this.tagBrowserDialog.Hide();
					}
					if (this.wlPresetManager != null)
					{
						this.wlPresetManager.Hide();
					}
				}
				else if (e == 1006)
				{
					this.stopCine();
				}
			}
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual  void  handleUserChanged()
		{
			// The core's interaction state is updated first, so updateInteractions reads the
			// updated state. The registration user id follows last.
			this.core.updateInteractions();
			this.updateInteractions();
			this.core.updateDataRegistrationUserId();
		}
		
		/// <summary>
		/// Stops playback only when the status is 1, but refreshes the cine image and runs
		/// updateBtnStates in every case, so it also works as a plain cine-state resync.
		/// </summary>
		private void  stopCine()
		{
			lornevia.application.imaging.utilities.CineControlCore cineCore = this.core.getCineCore();
			if (cineCore != null && cineCore.getCinePlayStatus() == 1)
			{
				cineCore.stopCine();
			}
			this.updateCineImage();
			updateBtnStates();
		}
		
		/// <summary>
		/// Disables each tool the core lists and skips names that have no toolMap entry. A later
		/// refresh that sets Enabled directly, as updateScopeMenu does for tsbScope, or from core
		/// state, as updateInteractions does, can change it again. updateAll calls this after
		/// updateToolbar, so its disabling survives that pass.
		/// </summary>
		private void  disableControls()
		{
			string[] disabledTools = this.core.getDisabledControls();
			if (disabledTools != null)
			{
				for (int i = 0; i < disabledTools.Length; i++)
				{
					System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) this.toolMap.get(disabledTools[i]);
					if (item != null)
					{
						setEnabled(item, false);
						ButtonData buttonData = (ButtonData) item.Tag;
						// Disabling an interaction button also tells the core it is unavailable,
						// so the interaction scheme stays in step with the toolbar.
						if (buttonData.actionType == ActionType.INTERACTION)
						{
							this.core.setInteractionAvailability(0, disabledTools[i], true);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Hides each listed tool that has a toolMap entry. updateGraphicMenu,
		/// updateCorrelationMenu and updateLinkMenu skip a hidden button. updateScopeMenu sets
		/// Visible on the scope items from the allowed scopes without reading the flag.
		/// </summary>
		private void  hideControls()
		{
			string[] hiddenTools = this.core.getHiddenControls();
			if (hiddenTools != null)
			{
				for (int i = 0; i < hiddenTools.Length; i++)
				{
					System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) this.toolMap.get(hiddenTools[i]);
					if (item != null)
					{
						// Hidden buttons are flagged in ButtonData, so the menu refreshes that
						// check it leave them alone.
						ButtonData buttonData = (ButtonData) item.Tag;
						buttonData.hidden = true;
						item.Visible = false;
					}
				}
			}
		}
		
		/// <summary>
		/// Only FormsViewer instances are accepted. Anything else is refused without changing
		/// m_viewer.
		/// </summary>
		public virtual  bool ViewerConnected(object viewer)
		{
			bool connected;
			if (viewer is lornevia.imaging.viewer.FormsViewer)
			{
				this.m_viewer = (lornevia.imaging.viewer.FormsViewer) viewer;
				Reset();
				connected = true;
			}
			else
			{
				connected = false;
			}
			return connected;
		}
		
		/// <summary>
		/// Clears m_viewer whatever viewer is passed.
		/// </summary>
		public virtual  void  ViewerDisconnected(object viewer)
		{
			this.m_viewer = null;
			Reset();
		}
		
		private void  change2DLayout(string layout)
		{
			// Set while the layout menu is being refreshed. This keeps a refresh from sending a
			// layout change back to the core.
			if (this.updating2DLayout)
			{
				return ;
			}
			// Recorded before the core call, so a later click on the layout button itself (action
			// "layout") repeats this choice.
			this.previousLayout = layout;
			this.core.set2DLayout(layout);
		}
		
		private void  changeSortComparator(string sortComparator)
		{
			// Same guard as for layout, so refreshing the sort menu does not write the sort
			// setting back.
			if (this.updatingButtons)
			{
				return ;
			}
			this.core.setSortComparator(sortComparator);
			// Re-reads the comparator from the core to move the check mark, and that refresh runs
			// with updatingButtons set.
			this.updateSortOrderMenu();
		}
		
		private void  changeSortOrder(string sortOrder)
		{
			if (this.updatingButtons)
			{
				return ;
			}
			// Any value other than "ascending", case ignored, sets a descending sort.
			this.core.setSortOrder(StringImpl.equalsIgnoreCase(AscendingSortOrder, sortOrder));
			this.updateSortOrderMenu();
		}
		
		/// <summary>
		/// Applies a preset by name. Afterwards the preset manager stays set to the last matching
		/// viewer visited, in the order the view-page values iterate, until updateGreyScaleMenu or
		/// configureGreyScaleMenu re-targets it.
		/// </summary>
		private void  changeWLPreset(string preset)
		{
			lornevia.imaging.viewer.Viewer sviewer = this.core.getViewer();
			if (sviewer == null)
			{
				return ;
			}
			if (this.wlPresetManager != null)
			{
				// Applies the preset to every viewer on the page that shows the same data as the
				// selected viewer. The preset manager is re-targeted to each in turn.
				java.util.Map viewpageObjs = this.core.getViewpageObjects();
				java.util.Iterator viewpageIterator = viewpageObjs.values().iterator();
				while (viewpageIterator.hasNext())
				{
					object viewpageObj = viewpageIterator.next();
					if (viewpageObj is lornevia.imaging.viewer.Viewer)
					{
						lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) viewpageObj;
						if (ToolbarCore.isSameData(sviewer, viewer))
						{
							this.wlPresetManager.setViewer(viewer);
							this.wlPresetManager.setWLPreset(preset);
						}
					}
				}
			}
		}
		
		private void  manageWLPresets()
		{
			if (this.wlPresetManager != null)
			{
				// The listener is attached only while the modal dialog is open. ShowDialog blocks
				// until it closes, so changes made in it rebuild the menu right away.
				this.wlPresetManager.addPresetChangeListener(this.presetsChanged);
				this.wlPresetManager.ShowDialog();
				this.wlPresetManager.removePresetChangeListener(this.presetsChanged);
			}
		}
		
		private void  changeDemographicsLevel(string annotLevelName)
		{
			this.core.setTextLevel(annotLevelName);
		}
		
		/// <summary>
		/// Example: with the fallback label, the "Greyscale" item sends "" to setColourMap, while
		/// an item named "Hot" sends "Hot".
		/// </summary>
		private void  changeColourMap(string name)
		{
			// Greyscale is stored as an empty colour-map name.
			if (StringImpl.equals(name, this.greyscaleColourMap))
			{
				name = "";
			}
			this.core.setColourMap(name);
		}
		
		/// <summary>
		/// Toggles cine from the cine button and expects the core to have a cine core.
		/// </summary>
		private void  cine()
		{
			lornevia.application.imaging.utilities.CineControlCore cineControlCore = this.core.getCineCore();
			// A status of 0 means stopped and anything else is treated as playing. stopCine
			// elsewhere stops only on status 1.
			int playStatus = cineControlCore.getCinePlayStatus();
			if (playStatus == 0)
			{
				// The cine model must be set to the current viewer before play starts.
				cineControlCore.setCineModel(this.core.getViewer());
				this.core.updateCineControllerMemberPoint();
				cineControlCore.playCine();
			}
			else
			{
				cineControlCore.stopCine();
			}
			this.updateCineImage();
			// Other tools are turned back on only once cine has stopped.
			this.core.setCineToolsState(!(cineControlCore.getCinePlayStatus() != 0));
		}
		
		private void  setInteraction(string interactionName)
		{
			// Does nothing when the name is null or matches the current interaction, case ignored.
			// The remembered annotation and contour tools stay the same in that case.
			if (interactionName != null && !StringImpl.equalsIgnoreCase(interactionName, this.core.getInteractionScheme().getCurrentInteraction()))
			{
				// Stored before the scheme is changed. updateInteractions later reloads it from
				// the scheme, so the two hold the same name.
				this.currentInteraction = interactionName;
				this.core.getInteractionScheme().setCurrentInteraction(interactionName);
				// Remembers the last tool in each family, so a click on the Annotations or
				// Contours split button brings it back. Arrow and text count as annotations. Other
				// "graphicannotation.draw." and "segment." tools count as contours.
				// "graphicannotation.measure." counts as annotations.
				if (interactionName.Equals("graphicannotation.draw.arrow"))
				{
					this.previousGraphicAnnotation = interactionName;
				}
				else
				{
					if (interactionName.Equals("textannotation.add"))
					{
						this.previousGraphicAnnotation = interactionName;
					}
					else
					{
						// This test comes after the arrow check, so "graphicannotation.draw.arrow"
						// never reaches it. If it were moved earlier, the arrow would be
						// remembered as a contour. Example: "segment.live" becomes
						// previousContour, "graphicannotation.measure.angle" becomes
						// previousGraphicAnnotation, and "displayedarea.zoom" changes neither.
						if (StringImpl.startsWith(interactionName, "graphicannotation.draw.") || StringImpl.startsWith(interactionName, "segment."))
						{
							this.previousContour = interactionName;
						}
						else
						{
							if (StringImpl.startsWith(interactionName, "graphicannotation.measure."))
							{
								this.previousGraphicAnnotation = interactionName;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Shows the tag browser for the selected cell's image. Each failure path shows a localised
		/// message and returns: no viewer, no selected cell, more than one image, no image, or no
		/// tag tree.
		/// </summary>
		private void  showPatientInfo()
		{
			if (this.core.getViewer() == null)
			{
				string message = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.viewingcontrols.resources.UIviewingcontrolsRes", "NoImageMsg");
				System.Windows.Forms.MessageBox.Show(message);
				return ;
			}
			lornevia.imaging.viewer.Viewer.Cell frameInfo = lornevia.application.imaging.utilities.ViewerInfo.getSelectedCell(this.core.getViewer());
			if (frameInfo == null)
			{
				string message = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.viewingcontrols.resources.UIviewingcontrolsRes", "NoViewPortMsg");
				System.Windows.Forms.MessageBox.Show(message);
				return ;
			}
			lornevia.data.model.DataNode image = null;
			// An empty typed array is passed so toArray returns Pin[].
			lornevia.core.Pin[] pins = new lornevia.core.Pin[0];
			int imageCount = 0;
			// Each pin on the viewer's "#DataPort" is wired to a DataView. Pins with no wire are
			// skipped, and each view is asked for the image at the selected cell's data point.
			pins = (lornevia.core.Pin[]) this.core.getViewer().port("#DataPort").pins().toArray(pins);
			if (pins != null)
			{
				for (int i = 0; i < pins.Length; i++)
				{
					lornevia.data.DataView dataView = (lornevia.data.DataView) pins[i].wire();
					if (dataView == null)
					{
						continue;
					}
					lornevia.data.model.DataNode testImage = dataView.image(frameInfo.getDataPoint());
					if (testImage != null && lornevia.application.data.utilities.DataModelUtil.getSourceSeriesFromImage(testImage) != null)
					{
						imageCount++;
						if (image == null)
						{
							// Keeps the first qualifying image. A second one raises the count to
							// 2, and the method stops with the one-image message.
							image = testImage;
						}
					}
				}
			}
			// Counts the data views that resolve the selected cell to an image with a source
			// series. If there is more than one, as in a fused view, the tag browser is not shown
			// because it can show only one image.
			if (imageCount > 1)
			{
				string message = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.viewingcontrols.resources.UIviewingcontrolsRes", "OneImageMsg");
				System.Windows.Forms.MessageBox.Show(message);
				return ;
			}
			if (image != null)
			{
				if (this.tagBrowserDialog == null)
				{
					this.tagBrowserDialog = new lornevia.application.mirror.ui.tagbrowser.TagBrowserDialogCLR();
					this.tagBrowserDialog.setModel(lornevia.application.mirror.ui.tagbrowser.TagBrowser.Model.template());
				}
				// Tag details come from the extracted tree, not the raw image. A null result means
				// the tree could not be built.
				image = lornevia.application.mirror.ui.tagbrowser.TreeBuilder.extractPSSITree(image, false, true);
				if (image == null)
				{
					string message = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.viewingcontrols.resources.UIviewingcontrolsRes", "UnableDialogMsg");
					System.Windows.Forms.MessageBox.Show(message);
					return ;
				}
				this.tagBrowserDialog.port("#SourcePort").connect(image);
				this.tagBrowserDialog.ShowDialog(this);
				// The source is disconnected after the modal dialog closes, so the dialog holds no
				// image between showings.
				this.tagBrowserDialog.port("#SourcePort").clear();
			}
			else
			{
				string message = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.viewingcontrols.resources.UIviewingcontrolsRes", "NoImageMsg");
				System.Windows.Forms.MessageBox.Show(message);
			}
		}
		
		private void  changeLinkPolicy(int policy)
		{
			this.core.setLinkPolicy(policy);
		}
		
		private System.Windows.Forms.ToolStripItem getInteractionTool(string interaction)
		{
			System.Windows.Forms.ToolStripItem tool = (System.Windows.Forms.ToolStripItem) this.toolMap.get(interaction);
			return tool;
		}
		
		/// <summary>
		/// onCommandClick passes 0 for print and 1 for save. Both open the film composer on the
		/// current view page, and a missing view page is only logged.
		/// </summary>
		private void  captureImages(int mode)
		{
			object viewPage = this.core.getViewPage();
			if (viewPage != null)
			{
				lornevia.application.mirror.imaging.utilities.PrintUtils.openFilmComposer(mode, viewPage, this.core.getProduct());
			}
			else
			{
				this.logger.error("ViewPage not connected to the toolbar");
			}
		}
		
		private void  setupLinkListener()
		{
			// Detaches from the old model before attaching to the new one, so the listener is
			// never registered twice.
			if (this.syncScrollerModel != null)
			{
				this.syncScrollerModel.removeListener(this.syncScrollerModelSink);
			}
			// Called from updateAll and on code 7. A null model from the core leaves no listener
			// attached.
			this.syncScrollerModel = this.core.getSyncScrollerModel();
			if (this.syncScrollerModel != null)
			{
				this.syncScrollerModel.addListener(this.syncScrollerModelSink);
			}
		}
		
		/// <summary>
		/// Reapplies colours and sizes from the preferences. Text colour defaults to "red" and
		/// background to "black", both by name. Every context menu, including cmsMeasure and
		/// cmsAddGraphic, which no button owns, is coloured before the strip items are walked.
		/// </summary>
		private void  updateAppearance()
		{
			int buttonSize = lornevia.util.Preference.getInt(java.lang.Class.FromType(typeof(ToolbarCLR)), BUTTON_SIZE_PREFERENCE, BUTTON_SIZE_DEFAULT);
			this.buttonTextColour = System.Drawing.Color.FromName(lornevia.util.Preference.getString(ObjectImpl.getClass(this), "TextColour", "red"));
			this.buttonBackColour = System.Drawing.Color.FromName(lornevia.util.Preference.getString(ObjectImpl.getClass(this), "BackgroundColour", "black"));
			// Computed here as in configureToolbar, so a preference change reaches imagesDir on
			// either path.
			this.imagesDir = lornevia.application.core.utilities.Locator.getAbsolutePath(lornevia.util.Preference.getString(ObjectImpl.getClass(this), IMAGES_DIR_PREFERENCE, IMAGES_DIR_DEFAULT));
			// The path must end in '/' because image file names are appended to it directly.
			if (!StringImpl.endsWith(this.imagesDir, "/"))
			{
				this.imagesDir = this.imagesDir + "/";
			}
			this.tsToolbar.BackColor = this.buttonBackColour;
			this.tsToolbar.ForeColor = this.buttonTextColour;
			this.tsToolbar.Height = buttonSize;
			this.BackColor = this.buttonBackColour;
			this.ForeColor = this.buttonBackColour;
			this.tsToolbar.ImageScalingSize = new System.Drawing.Size(buttonSize, buttonSize);
			this.updateAppearance(this.cmsAddGraphic);
			this.updateAppearance(this.cmsColorMap);
			this.updateAppearance(this.cmsCorrelate);
			this.updateAppearance(this.cmsDemographics);
			this.updateAppearance(this.cmsGreyScale);
			this.updateAppearance(this.cmsLayout);
			this.updateAppearance(this.cmsLinkViewers);
			this.updateAppearance(this.cmsMeasure);
			this.updateAppearance(this.cmsScope);
			this.updateAppearance(this.cmsSortOrder);
			this.updateAppearance(this.cmsAnnotations);
			this.updateAppearance(this.cmsContours);
			IEnumerator tsToolbarItems = this.tsToolbar.Items.GetEnumerator();
			tsToolbarItems.Reset();
			while (tsToolbarItems.MoveNext())
			{
				System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) tsToolbarItems.Current;
				this.updateAppearance(item);
			}
		}
		
		private void  updateAppearance(System.Windows.Forms.ContextMenuStrip strip)
		{
			strip.BackColor = this.buttonBackColour;
			strip.ForeColor = this.buttonTextColour;
		}
		
		/// <summary>
		/// Colours one item and, for drop-down and split buttons, recurses into their drop-down
		/// items, so nested menus at any depth get the same colours. SizeToFit scales images to the
		/// strip's ImageScalingSize.
		/// </summary>
		private void  updateAppearance(System.Windows.Forms.ToolStripItem item)
		{
			item.BackColor = this.buttonBackColour;
			item.ForeColor = this.buttonTextColour;
			item.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.SizeToFit;
			if (item is System.Windows.Forms.ToolStripDropDownButton || item is System.Windows.Forms.ToolStripSplitButton)
			{
				IEnumerator dbItems = null;
				if (item is System.Windows.Forms.ToolStripDropDownButton)
				{
					dbItems = ((System.Windows.Forms.ToolStripDropDownButton) item).DropDownItems.GetEnumerator();
				}
				else
				{
					if (item is System.Windows.Forms.ToolStripSplitButton)
					{
						dbItems = ((System.Windows.Forms.ToolStripSplitButton) item).DropDownItems.GetEnumerator();
					}
				}
				dbItems.Reset();
				while (dbItems.MoveNext())
				{
					System.Windows.Forms.ToolStripItem dbItem = (System.Windows.Forms.ToolStripItem) dbItems.Current;
					this.updateAppearance(dbItem);
				}
			}
		}
		
		/// <summary>
		/// Walks only the top-level strip items. A plain button's check state comes from its back
		/// colour, so a button whose BackColor is buttonPressedBackColour gets its _Down image. The
		/// cine button is drawn from its play status instead.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void  setupImages()
		{
			System.Windows.Forms.ToolStripItemCollection items = this.tsToolbar.Items;
			IEnumerator enumerator = items.GetEnumerator();
			while (enumerator.MoveNext())
			{
				System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) enumerator.Current;
				updateImage(item, this.getChecked(item));
			}
		}
		
		/// <summary>
		/// Replaces every split and drop-down button with an Ex subclass that paints its own arrow
		/// and, for split buttons, its own checked state. Fields that point at the old buttons are
		/// reassigned below, so later code reaches the new ones.
		/// </summary>
		private void  convertButtons()
		{
			this.tsToolbar.SuspendLayout();
			for (int i = 0; i < this.tsToolbar.Items.Count; i++)
			{
				System.Windows.Forms.ToolStripItem item = this.tsToolbar.Items[i];
				if (item is System.Windows.Forms.ToolStripSplitButton)
				{
					System.Windows.Forms.ToolStripSplitButton splitButton = (System.Windows.Forms.ToolStripSplitButton) item;
					// Runs before setupToolMaps, so Tag is still the tag string and is parsed
					// later on the replacement. Image and the check state are not copied.
					// setupImages sets images from the tag's prefix once setModel runs.
					ToolStripSplitButtonEx newSplitButton = new ToolStripSplitButtonEx(this);
					string savedName = splitButton.Name;
					// The old button is renamed before the new one takes its name, so two items
					// never share a name while both exist.
					splitButton.Name = "old" + i;
					newSplitButton.Name = savedName;
					newSplitButton.Tag = splitButton.Tag;
					newSplitButton.Text = splitButton.Text;
					newSplitButton.ToolTipText = splitButton.ToolTipText;
					newSplitButton.ImageScaling = splitButton.ImageScaling;
					newSplitButton.ImageAlign = splitButton.ImageAlign;
					newSplitButton.Font = splitButton.Font;
					newSplitButton.Enabled = splitButton.Enabled;
					newSplitButton.DisplayStyle = splitButton.DisplayStyle;
					newSplitButton.BackColor = splitButton.BackColor;
					newSplitButton.AutoToolTip = splitButton.AutoToolTip;
					newSplitButton.AutoSize = splitButton.AutoSize;
					newSplitButton.Alignment = splitButton.Alignment;
					// Only the replacement's ButtonClick reaches onToolbarClick from here on.
					// Handlers on the removed button stay with that button.
					newSplitButton.ButtonClick += new System.EventHandler(onToolbarClick);
					System.Windows.Forms.ToolStripDropDown splitDD = splitButton.DropDown;
					// The drop-down is detached from the old button and from its owner before it
					// is reattached. Otherwise it would stay tied to the removed button.
					// An empty drop-down rather than none: Mono's ToolStripDropDownItem takes no null.
					splitButton.DropDown = new System.Windows.Forms.ToolStripDropDownMenu();
					splitDD.Parent = null;
					splitDD.OwnerItem = null;
					newSplitButton.DropDown = splitDD;
					// RemoveAt then Insert at the same index keeps Items.Count and the button
					// order the same, so the loop index stays valid.
					this.tsToolbar.Items.RemoveAt(i);
					this.tsToolbar.Items.Insert(i, newSplitButton);
					// Only these five split-button fields are redirected. A split button not
					// listed here, such as tsbContours, keeps its old field reference after
					// replacement.
					if (splitButton == this.tsbAddGraphic)
					{
						this.tsbAddGraphic = newSplitButton;
					}
					else
					{
						if (splitButton == this.tsbLinkViewers)
						{
							this.tsbLinkViewers = newSplitButton;
						}
						else
						{
							if (splitButton == this.tsbGreyScale)
							{
								this.tsbGreyScale = newSplitButton;
							}
							else
							{
								if (splitButton == this.tsbCorrelate)
								{
									this.tsbCorrelate = newSplitButton;
								}
								else
								{
									if (splitButton == this.tsbLayout)
									{
										this.tsbLayout = newSplitButton;
									}
								}
							}
						}
					}
				}
				else
				{
					if (item is System.Windows.Forms.ToolStripDropDownButton)
					{
						System.Windows.Forms.ToolStripDropDownButton ddButton = (System.Windows.Forms.ToolStripDropDownButton) item;
						// The replacement gets no Click handler here. The items inside the moved
						// drop-down keep theirs, so menu choices still reach onToolbarClick.
						ToolStripDropDownButtonEx newDDButton = new ToolStripDropDownButtonEx(this);
						string savedName = ddButton.Name;
						ddButton.Name = "old" + i;
						newDDButton.Name = savedName;
						newDDButton.Tag = ddButton.Tag;
						newDDButton.Text = ddButton.Text;
						newDDButton.ToolTipText = ddButton.ToolTipText;
						newDDButton.ImageScaling = ddButton.ImageScaling;
						newDDButton.ImageAlign = ddButton.ImageAlign;
						newDDButton.Font = ddButton.Font;
						newDDButton.Enabled = ddButton.Enabled;
						newDDButton.DisplayStyle = ddButton.DisplayStyle;
						newDDButton.BackColor = ddButton.BackColor;
						newDDButton.AutoToolTip = ddButton.AutoToolTip;
						newDDButton.AutoSize = ddButton.AutoSize;
						newDDButton.Alignment = ddButton.Alignment;
						System.Windows.Forms.ToolStripDropDown ddDropdown = ddButton.DropDown;
						// An empty drop-down rather than none: Mono's ToolStripDropDownItem takes no null.
						ddButton.DropDown = new System.Windows.Forms.ToolStripDropDownMenu();
						ddDropdown.Parent = null;
						ddDropdown.OwnerItem = null;
						newDDButton.DropDown = ddDropdown;
						this.tsToolbar.Items.RemoveAt(i);
						this.tsToolbar.Items.Insert(i, newDDButton);
						if (ddButton == this.tsbColorMap)
						{
							this.tsbColorMap = newDDButton;
						}
						else
						{
							if (ddButton == this.tsbDemographics)
							{
								this.tsbDemographics = newDDButton;
							}
							else
							{
								if (ddButton == this.tsbScope)
								{
									this.tsbScope = newDDButton;
								}
								else
								{
									if (ddButton == this.tsbSortOrder)
									{
										this.tsbSortOrder = newDDButton;
									}
								}
							}
						}
					}
				}
			}
			this.tsToolbar.ResumeLayout();
		}
		
		/// <summary>
		/// Rebuilds toolMap and interactionTools from the strip. Items already added with
		/// createMenuItem sit in the drop-downs, so a second call registers them again along with
		/// the designer items.
		/// </summary>
		private void  setupToolMaps()
		{
			this.toolMap.clear();
			this.interactionTools.clear();
			IEnumerator toolbarItems = this.tsToolbar.Items.GetEnumerator();
			toolbarItems.Reset();
			while (toolbarItems.MoveNext())
			{
				System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) toolbarItems.Current;
				this.setupToolMaps(item);
			}
		}
		
		/// <summary>
		/// Registers one item and, recursively, its drop-down children. Separators are skipped and
		/// keep a null Tag.
		/// </summary>
		private void  setupToolMaps(System.Windows.Forms.ToolStripItem item)
		{
			if (item is System.Windows.Forms.ToolStripSeparator)
			{
				return ;
			}
			if (item.Tag is System.String)
			{
				// Tags start as the designer's strings and are swapped for parsed ButtonData on
				// the first pass. Later passes find ButtonData already there and do not parse
				// again, so this method can run more than once.
				item.Tag = new ButtonData(this, (string) item.Tag);
			}
			ButtonData buttonData = (ButtonData) item.Tag;
			if (buttonData != null)
			{
				if (buttonData.action != null)
				{
					// A second item with the same action replaces the first in toolMap.
					this.toolMap.put(buttonData.action, item);
				}
				if (buttonData.actionType == ActionType.INTERACTION)
				{
					this.interactionTools.add(item);
				}
			}
			if (item is System.Windows.Forms.ToolStripDropDownButton || item is System.Windows.Forms.ToolStripSplitButton)
			{
				IEnumerator dropDownItems = null;
				if (item is System.Windows.Forms.ToolStripDropDownButton)
				{
					dropDownItems = ((System.Windows.Forms.ToolStripDropDownButton) item).DropDownItems.GetEnumerator();
				}
				else
				{
					if (item is System.Windows.Forms.ToolStripSplitButton)
					{
						dropDownItems = ((System.Windows.Forms.ToolStripSplitButton) item).DropDownItems.GetEnumerator();
					}
				}
				dropDownItems.Reset();
				while (dropDownItems.MoveNext())
				{
					System.Windows.Forms.ToolStripItem ddItem = (System.Windows.Forms.ToolStripItem) dropDownItems.Current;
					this.setupToolMaps(ddItem);
					// Each drop-down child records its owning button. updateInteractionEnabled
					// uses this to re-enable or disable the parent along with its children.
					buttonData = (ButtonData) ddItem.Tag;
					if (buttonData != null)
					{
						// Set after the child's own registration, and only one level up, so a
						// child's parent is its owning button and not the strip.
						buttonData.parent = item;
					}
				}
			}
		}
		
		/// <summary>
		/// Builds the layout, colour-map, demographics and greyscale menus from the core. The
		/// sort-order comparator items are built separately, on event code 1004.
		/// </summary>
		private void  configureToolbar()
		{
			this.imagesDir = lornevia.application.core.utilities.Locator.getAbsolutePath(lornevia.util.Preference.getString(ObjectImpl.getClass(this), IMAGES_DIR_PREFERENCE, IMAGES_DIR_DEFAULT));
			if (!StringImpl.endsWith(this.imagesDir, "/"))
			{
				this.imagesDir = this.imagesDir + "/";
			}
			this.updateAppearance();
			this.configure2DLayoutMenu();
			this.configureColorMapMenu();
			this.configureDemographicsMenu();
			this.configureGreyScaleMenu();
		}
		
		/// <summary>
		/// Menu items built at run time are registered in toolMap and the interaction list at once.
		/// deleteButton must undo both.
		/// </summary>
		private System.Windows.Forms.ToolStripItem createMenuItem(string text, string tag)
		{
			System.Windows.Forms.ToolStripMenuItem menuItem = new System.Windows.Forms.ToolStripMenuItem();
			ButtonData buttonData = new ButtonData(this, tag);
			// Example: tag "cmd/greyscale@Bone" parses to a command with action "greyscale@Bone",
			// no group and no image prefix, and that action becomes both the item name and its
			// toolMap key. A name containing '/' splits further: "cmd/layout@A/B" gives action
			// "layout@A" and group "B".
			menuItem.Name = buttonData.action;
			menuItem.Tag = buttonData;
			menuItem.Text = text;
			menuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			menuItem.BackColor = this.buttonBackColour;
			menuItem.ForeColor = this.buttonTextColour;
			menuItem.Click += new System.EventHandler(onToolbarClick);
			// No parent is recorded for generated items, so updateInteractionEnabled never updates
			// their owning button.
			this.toolMap.put(buttonData.action, menuItem);
			if (buttonData.actionType == ActionType.INTERACTION)
			{
				this.interactionTools.add(menuItem);
			}
			return menuItem;
		}
		
		/// <summary>
		/// Unregisters an item but leaves it in its drop-down, and every caller then removes it
		/// with RemoveAt or Clear. Removal goes by action, so if another item later took the same
		/// key, that entry is removed instead.
		/// </summary>
		private void  deleteButton(System.Windows.Forms.ToolStripItem item)
		{
			// Only the Click handler is removed. The item must still hold a ButtonData tag.
			item.Click -= new System.EventHandler(onToolbarClick);
			ButtonData buttonData = (ButtonData) item.Tag;
			this.toolMap.remove(buttonData.action);
			if (buttonData.actionType == ActionType.INTERACTION)
			{
				this.interactionTools.remove(item);
			}
		}
		
		/// <summary>
		/// Rebuilds the preset items above the fixed entries for the selected viewer and its
		/// modality. Example: presets {"Bone", "Lung"} become items at index 0 and 1 with actions
		/// "greyscale@Bone" and "greyscale@Lung".
		/// </summary>
		private void  configureGreyScaleMenu()
		{
			if (this.core == null || this.wlPresetManager == null)
			{
				return ;
			}
			// Goes backwards so RemoveAt does not shift the items still to be visited. Only
			// generated entries, whose action contains '@', are removed. Fixed entries and
			// separators stay.
			for (int index = this.tsbGreyScale.DropDownItems.Count - 1; index >= 0; index--)
			{
				System.Windows.Forms.ToolStripItem item = this.tsbGreyScale.DropDownItems[index];
				if (item is System.Windows.Forms.ToolStripSeparator)
				{
					continue;
				}
				ButtonData buttonData = (ButtonData) item.Tag;
				if (StringImpl.indexOf(buttonData.action, '@') >= 0)
				{
					this.tsbGreyScale.DropDownItems.RemoveAt(index);
					this.deleteButton(item);
				}
			}
			lornevia.application.imaging.utilities.ViewerInfo viewerInfo = this.core.getViewerInfo();
			string modality = lornevia.application.imaging.utilities.ViewerInfo.getModality(this.core.getViewer());
			this.wlPresetManager.setViewer(this.core.getViewer());
			this.wlPresetManager.setModality(modality);
			this.wlPresetManager.updatePresets();
			string[] presets = this.wlPresetManager.getWLPresets();
			for (int i = 0; i < presets.Length; i++)
			{
				System.Windows.Forms.ToolStripItem presetItem = this.createMenuItem(presets[i], "cmd/greyscale@" + presets[i]);
				// Presets are inserted at the top, at index i, so they come before the fixed
				// Edit/Auto entries and keep the order the preset manager returns.
				this.tsbGreyScale.DropDownItems.Insert(i, presetItem);
			}
		}
		
		private void  configureDemographicsMenu()
		{
			if (this.core == null)
			{
				return ;
			}
			for (int index = this.tsbDemographics.DropDownItems.Count - 1; index >= 0; index--)
			{
				System.Windows.Forms.ToolStripItem item = this.tsbDemographics.DropDownItems[index];
				if (item is System.Windows.Forms.ToolStripSeparator)
				{
					continue;
				}
				ButtonData buttonData = (ButtonData) item.Tag;
				if (StringImpl.indexOf(buttonData.action, '@') >= 0)
				{
					this.tsbDemographics.DropDownItems.RemoveAt(index);
					this.deleteButton(item);
				}
			}
			string[] demographics = this.core.getDemographics();
			// With no demographics the button is disabled, and the stale '@' items removed above
			// are not replaced.
			if (demographics == null || demographics.Length == 0)
			{
				setEnabled(this.tsbDemographics, false);
				return ;
			}
			string[] demographicNames = this.core.getDemographicNames();
			for (int i = 0; i < demographics.Length; i++)
			{
				// Assumes getDemographicNames is the same length and order as getDemographics. The
				// display name and the level key are paired by index.
				System.Windows.Forms.ToolStripItem demographicItem = this.createMenuItem(demographicNames[i], "cmd/demographics@" + demographics[i]);
				// Appended, so the menu follows the order of getDemographics. The key after '@' is
				// what changeDemographicsLevel sends to the core.
				this.tsbDemographics.DropDownItems.Add(demographicItem);
			}
			setEnabled(this.tsbDemographics, true);
		}
		
		/// <summary>
		/// Example: colour maps {"Hot", "Rainbow"} give three items, Greyscale, Hot and Rainbow. No
		/// colour maps leave the menu empty, and updateColorMapMenu then disables the button.
		/// </summary>
		private void  configureColorMapMenu()
		{
			if (this.core == null)
			{
				return ;
			}
			// All colour-map items, fixed ones included, are unregistered from toolMap before the
			// whole drop-down is cleared. This menu is fully rebuilt each time.
			IEnumerator enumerator = this.tsbColorMap.DropDownItems.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				this.deleteButton((System.Windows.Forms.ToolStripItem) enumerator.Current);
			}
			this.tsbColorMap.DropDownItems.Clear();
			string[] colourMaps = this.core.getColourMaps();
			// The greyscale entry is added only when at least one colour map exists. Choosing it
			// sends an empty name, as changeColourMap shows.
			if (colourMaps.Length > 0)
			{
				System.Windows.Forms.ToolStripItem colourMapItem = this.createMenuItem(this.greyscaleColourMap, "cmd/colormap@" + this.greyscaleColourMap);
				this.tsbColorMap.DropDownItems.Add(colourMapItem);
				for (int i = 0; i < colourMaps.Length; i++)
				{
					colourMapItem = this.createMenuItem(colourMaps[i], "cmd/colormap@" + colourMaps[i]);
					this.tsbColorMap.DropDownItems.Add(colourMapItem);
				}
			}
		}
		
		/// <summary>
		/// Keeps Apply to all, Maximise and the separator, and appends one item per core layout
		/// after them. Example: layouts {"1x1", "2x2"} give actions "layout@1x1" and "layout@2x2"
		/// at indexes 3 and 4.
		/// </summary>
		private void  configure2DLayoutMenu()
		{
			for (int index = this.tsbLayout.DropDownItems.Count - 1; index >= 0; index--)
			{
				System.Windows.Forms.ToolStripItem item = this.tsbLayout.DropDownItems[index];
				if (item is System.Windows.Forms.ToolStripSeparator)
				{
					continue;
				}
				ButtonData buttonData = (ButtonData) item.Tag;
				if (StringImpl.indexOf(buttonData.action, '@') >= 0)
				{
					this.tsbLayout.DropDownItems.RemoveAt(index);
					this.deleteButton(item);
				}
			}
			string[] layouts = this.core.getLayouts();
			for (int i = 0; i < layouts.Length; i++)
			{
				System.Windows.Forms.ToolStripItem layoutItem = this.createMenuItem(layouts[i], "cmd/layout@" + layouts[i]);
				this.tsbLayout.DropDownItems.Add(layoutItem);
			}
		}
		
		/// <summary>
		/// Item text comes from getComparatorDescription, while the action keeps the comparator
		/// key, so updateSortOrderMenu can match "sortorder@" plus getCurrentSortComparator.
		/// Example: key "Slice Location" gives action "sortorder@Slice Location".
		/// </summary>
		private void  configureSortOrderMenu()
		{
			if (this.core == null)
			{
				return ;
			}
			for (int index = this.tsbSortOrder.DropDownItems.Count - 1; index >= 0; index--)
			{
				System.Windows.Forms.ToolStripItem item = this.tsbSortOrder.DropDownItems[index];
				if (item is System.Windows.Forms.ToolStripSeparator)
				{
					continue;
				}
				ButtonData buttonData = (ButtonData) item.Tag;
				if (StringImpl.indexOf(buttonData.action, '@') >= 0)
				{
					this.tsbSortOrder.DropDownItems.RemoveAt(index);
					this.deleteButton(item);
				}
			}
			string[] sortComparators = this.core.getSortComparators();
			for (int i = 0; i < sortComparators.Length; i++)
			{
				System.Windows.Forms.ToolStripItem sortComparatorItem = this.createMenuItem(this.core.getComparatorDescription(sortComparators[i]), "cmd/sortorder@" + sortComparators[i]);
				this.tsbSortOrder.DropDownItems.Add(sortComparatorItem);
			}
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void  updateImage(System.Windows.Forms.ToolStripItem item, bool @checked)
		{
			ButtonData buttonData = (ButtonData) item.Tag;
			if (buttonData == null || buttonData.imagePrefix == null)
			{
				return ;
			}
			// The cine image follows the play status through updateCineImage, not the checked flag
			// passed in.
			if (StringImpl.equals(buttonData.action, Command.CINE))
			{
				this.updateCineImage();
				return ;
			}
			// Example: imagesDir ".../ToolbarLarge/" and prefix "Zoom" give
			// ".../ToolbarLarge/Zoom_Down.png" when checked.
			string imageFile = this.imagesDir + buttonData.imagePrefix + (@checked?"_Down.png":"_Up.png");
			setImage(item, imageFile);
		}
		
		/// <summary>
		/// Writes Enabled only when it differs from the current value.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void  setEnabled(System.Windows.Forms.ToolStripItem item, bool enabled)
		{
			if (item.Enabled != enabled)
			{
				item.Enabled = enabled;
			}
		}
		
		/// <summary>
		/// The name must be in toolMap. An unknown name gives a null item, and the item overload
		/// reads item.Tag.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void  setChecked(string name, bool @checked)
		{
			System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) this.toolMap.get(name);
			setChecked(item, @checked);
		}
		
		private bool getChecked(string name)
		{
			System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) this.toolMap.get(name);
			bool isChecked = this.getChecked(item);
			return isChecked;
		}
		
		/// <summary>
		/// Menu items and split buttons keep their own check flag. Plain buttons have none, so for
		/// them the BackColor set below is the only record that getChecked reads. Example: checking
		/// the zoom button loads Zoom_Down.png and paints its back in the pressed colour.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void  setChecked(System.Windows.Forms.ToolStripItem item, bool @checked)
		{
			if (item is System.Windows.Forms.ToolStripMenuItem)
			{
				((System.Windows.Forms.ToolStripMenuItem) item).Checked = @checked;
			}
			else if (item is ToolStripSplitButtonEx)
			{
				((ToolStripSplitButtonEx) item).set_Checked(@checked);
			}
			// Items with no image prefix only get their check flag set. Their colour and image are
			// left alone.
			ButtonData buttonData = (ButtonData) item.Tag;
			if (buttonData.imagePrefix == null)
			{
				return ;
			}
			if (@checked)
			{
				this.updateImage(item, @checked);
				item.BackColor = this.buttonPressedBackColour;
			}
			else
			{
				this.updateImage(item, @checked);
				item.BackColor = this.buttonBackColour;
			}
		}
		
		private bool getChecked(System.Windows.Forms.ToolStripItem item)
		{
			bool isChecked;
			if (item is System.Windows.Forms.ToolStripMenuItem)
			{
				isChecked = ((System.Windows.Forms.ToolStripMenuItem) item).Checked;
			}
			else
			{
				if (item is ToolStripSplitButtonEx)
				{
					isChecked = ((ToolStripSplitButtonEx) item).get_Checked();
				}
				else
				{
					// Plain buttons have no Checked property, so the pressed back colour itself
					// records the checked state. setChecked must keep the two in step.
					isChecked = item.BackColor.Equals(this.buttonPressedBackColour);
				}
			}
			return isChecked;
		}
		
		/// <summary>
		/// Unchecks every item of a context menu through setChecked, so items with an image prefix
		/// also return to their _Up image and normal back colour.
		/// </summary>
		private void  unselectTools(System.Windows.Forms.ContextMenuStrip menu)
		{
			IEnumerator menuItems = menu.Items.GetEnumerator();
			menuItems.Reset();
			while (menuItems.MoveNext())
			{
				System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) menuItems.Current;
				setChecked(item, false);
			}
		}
		
		/// <summary>
		/// Full resync after a new model. Demographics are rebuilt, greyscale presets are reloaded
		/// with reset, every menu is refreshed and the link listener is re-attached.
		/// disableControls then runs after updateToolbar, so its disabling survives that pass.
		/// </summary>
		private void  updateAll()
		{
			this.configureDemographicsMenu();
			this.updateGreyScaleMenu(false, true, true);
			this.updateToolbar();
			this.setupLinkListener();
			this.disableControls();
			this.core.getPreCineInteractionStates();
		}
		
		/// <summary>
		/// Refreshes checks and enabled states only and rebuilds no menu items.
		/// </summary>
		private void  updateToolbar()
		{
			this.update2DLayoutMenu();
			this.updateColorMapMenu();
			this.updateDemographicsMenu();
			this.updateScopeMenu();
			this.updateLinkMenu();
			this.updateSortOrderMenu();
			this.updateInteractions();
			this.updateCineTool();
		}
		
		/// <summary>
		/// auto marks that automatic window/level was just applied, checks allows the Auto check to
		/// be set, and reset forces a preset reload. Example: presets loaded for "CT" with a
		/// selected "MR" viewer reload even when reset is false.
		/// </summary>
		private void  updateGreyScaleMenu(bool auto, bool checks, bool reset)
		{
			if (this.core == null || this.wlPresetManager == null)
			{
				return ;
			}
			string presetModality = this.wlPresetManager.getModality();
			lornevia.application.imaging.utilities.ViewerInfo viewerInfo = this.core.getViewerInfo();
			string currModality = lornevia.application.imaging.utilities.ViewerInfo.getModality(this.core.getViewer());
			// Reloads presets only when the selected viewer's modality differs from the one they
			// were loaded for, or when a reset is asked for.
			if (!StringImpl.equals(presetModality, currModality) || reset)
			{
				this.wlPresetManager.setViewer(this.core.getViewer());
				this.wlPresetManager.setModality(currModality);
				this.wlPresetManager.updatePresets();
				this.configureGreyScaleMenu();
			}
			string currentPreset = this.wlPresetManager.getCurrentPreset();
			System.Windows.Forms.ToolStripItem item = null;
			// The pattern has no "cmd" prefix because ButtonData.action keeps only the part after
			// "cmd/". Example: preset "Lung" gives tagString "greyscale@Lung".
			string tagString = "greyscale@" + currentPreset;
			for (int i = 0; i < this.tsbGreyScale.DropDownItems.Count; i++)
			{
				item = this.tsbGreyScale.DropDownItems[i];
				if (item is System.Windows.Forms.ToolStripSeparator)
				{
					continue;
				}
				ButtonData tag = (ButtonData) item.Tag;
				// Only generated preset items, whose action contains '@', get a check from the
				// current preset. Edit and Auto are left to the code below.
				if (StringImpl.indexOf(tag.action, '@') < 0)
				{
					continue;
				}
				this.setChecked(item, StringImpl.equals(tag.action, tagString));
			}
			// The Auto item is looked up by its action, so it must be registered in toolMap.
			item = (System.Windows.Forms.ToolStripItem) this.toolMap.get("greyscale.auto");
			// Auto is shown checked only when both flags are true, as when applyAutoWL has just
			// been called.
			this.setChecked(item, checks && auto?true:false);
		}
		
		/// <summary>
		/// Re-checks one tool's enabled state by its action and ignores unregistered names.
		/// Example: disabling the contour item "segment.live" makes updateParentEnabled rescan its
		/// siblings, and the split button stays enabled while any sibling is enabled.
		/// </summary>
		private void  updateInteractionEnabled(string name)
		{
			System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) this.toolMap.get(name);
			if (item == null)
			{
				return ;
			}
			ButtonData buttonData = (ButtonData) item.Tag;
			bool enabled = this.core.isInteractionEnabled(name);
			// A parent is re-enabled when any child becomes enabled. It is disabled only when a
			// rescan finds no enabled child.
			if (enabled && buttonData.parent != null)
			{
				setEnabled(buttonData.parent, true);
			}
			setEnabled(item, enabled);
			if (!enabled && buttonData.parent != null)
			{
				this.updateParentEnabled(buttonData.parent);
			}
		}
		
		/// <summary>
		/// Enables the parent as soon as one enabled child is found and disables it only after all
		/// children are checked. Parents that are neither split nor drop-down buttons are left
		/// alone.
		/// </summary>
		private void  updateParentEnabled(System.Windows.Forms.ToolStripItem parent)
		{
			System.Windows.Forms.ToolStripItemCollection items = null;
			if (parent is System.Windows.Forms.ToolStripSplitButton)
			{
				System.Windows.Forms.ToolStripSplitButton button = (System.Windows.Forms.ToolStripSplitButton) parent;
				items = button.DropDownItems;
			}
			else if (parent is System.Windows.Forms.ToolStripDropDownButton)
			{
				System.Windows.Forms.ToolStripDropDownButton button = (System.Windows.Forms.ToolStripDropDownButton) parent;
				items = button.DropDownItems;
			}
			if (items == null)
			{
				return ;
			}
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].Enabled)
				{
					setEnabled(parent, true);
					return ;
				}
			}
			setEnabled(parent, false);
		}
		
		private void  updateInteractions()
		{
			if (this.core == null || this.core.getInteractionScheme() == null)
			{
				return ;
			}
			// Reloaded first, so the menu refreshes below and the list loop compare against the
			// scheme's current interaction.
			this.currentInteraction = this.core.getInteractionScheme().getCurrentInteraction();
			this.updateGraphicMenu();
			this.updateMeasureMenu();
			this.updateCorrelationMenu();
			// Every action listed here must be in toolMap. A missing one makes item null and the
			// Tag access throws.
			string[] cisButtons = new string[]{"magnification.glass", "recist.drawtarget", "crosshair.drawtarget", "lesion.drawnontarget", "displayedarea.pan", "displayedarea.zoom", "pixelvalue.report", "registration.rotate", "registration.pan", "registration.point", "volume.tilt", "greyscale.wl", "pushtool"};
			for (int i = 0; i < cisButtons.Length; i++)
			{
				System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) this.toolMap.get(cisButtons[i]);
				ButtonData buttonData = (ButtonData) item.Tag;
				// Example: "displayedarea.zoom" has group "Disp. Area", so it is enabled only when
				// both the interaction and that group are enabled. "magnification.glass" carries
				// group "Top" and needs group "Top" enabled as well.
				this.setChecked(item, StringImpl.equals(buttonData.action, this.currentInteraction));
				// An item is enabled only when its interaction is enabled and, if it belongs to a
				// group, that group is enabled too.
				bool enabled = this.core.isInteractionEnabled(buttonData.action) && (buttonData.group == null || this.core.isInteractionGroupEnabled(buttonData.group));
				this.setEnabled(item, enabled);
			}
		}
		
		private void  updateGraphicMenu()
		{
			// Looked up through toolMap rather than the tsbAddGraphic field. Because setupToolMaps
			// runs after convertButtons, the key leads to the ToolStripSplitButtonEx on the strip,
			// which this cast accepts. The name must be registered, or itool is null.
			System.Windows.Forms.ToolStripSplitButton itool = (System.Windows.Forms.ToolStripSplitButton) this.toolMap.get("graphicannotation.annot");
			ButtonData buttonData = (ButtonData) itool.Tag;
			if (!buttonData.hidden)
			{
				bool groupEnabled = this.core.isInteractionGroupEnabled("Annotations");
				bool anyChecked = false;
				bool anyEnabled = false;
				IEnumerator menuItems = itool.DropDownItems.GetEnumerator();
				menuItems.Reset();
				while (menuItems.MoveNext())
				{
					System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) menuItems.Current;
					if (item is System.Windows.Forms.ToolStripSeparator)
					{
						continue;
					}
					buttonData = (ButtonData) item.Tag;
					setChecked(item, StringImpl.equals(buttonData.action, this.currentInteraction));
					if (StringImpl.equals(buttonData.action, this.currentInteraction))
					{
						anyChecked = true;
					}
					// Every child uses the "Annotations" group flag read above, whatever group its
					// own tag names.
					setEnabled(item, this.core.isInteractionEnabled(buttonData.action) && groupEnabled);
					// Hidden children do not count towards enabling the parent. In
					// updateMeasureMenu they do count.
					anyEnabled = anyEnabled || (item.Enabled && !buttonData.hidden);
				}
				setChecked(itool, anyChecked);
				setEnabled(itool, anyEnabled);
			}
		}
		
		private void  updateMeasureMenu()
		{
			// Refreshes the split button registered as "graphicannotation.contour" against the
			// "Contours" group. Unlike updateGraphicMenu, it does not read the split button's own
			// hidden flag.
			bool groupEnabled = this.core.isInteractionGroupEnabled("Contours");
			System.Windows.Forms.ToolStripSplitButton itool = (System.Windows.Forms.ToolStripSplitButton) this.toolMap.get("graphicannotation.contour");
			bool anyChecked = false;
			bool anyEnabled = false;
			IEnumerator enumerator = itool.DropDownItems.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) enumerator.Current;
				ButtonData buttonData = (ButtonData) item.Tag;
				setChecked(item, StringImpl.equals(buttonData.action, this.currentInteraction));
				if (StringImpl.equals(buttonData.action, this.currentInteraction))
				{
					anyChecked = true;
				}
				setEnabled(item, this.core.isInteractionEnabled(buttonData.action) && groupEnabled);
				anyEnabled = anyEnabled || item.Enabled;
			}
			setChecked(itool, anyChecked);
			setEnabled(itool, anyEnabled);
		}
		
		private void  updateDemographicsMenu()
		{
			// Example: text level "Basic" checks the item whose action is "demographics@Basic" and
			// unchecks the rest.
			string tagString = "demographics@" + this.core.getTextLevel();
			for (int i = 0; i < this.tsbDemographics.DropDownItems.Count; i++)
			{
				System.Windows.Forms.ToolStripItem item = this.tsbDemographics.DropDownItems[i];
				if (item is System.Windows.Forms.ToolStripSeparator)
				{
					continue;
				}
				ButtonData tag = (ButtonData) item.Tag;
				setChecked(item, StringImpl.equals(tagString, tag.action));
			}
		}
		
		/// <summary>
		/// Enables Maximise from the core and unchecks it on every refresh, so its state is never
		/// shown as a check.
		/// </summary>
		private void  updateMaximizeViewer()
		{
			System.Windows.Forms.ToolStripItem itool = (System.Windows.Forms.ToolStripItem) this.toolMap.get("layout.maximize");
			setEnabled(itool, this.core.getMaximizeViewerAllowed());
			setChecked(itool, false);
		}
		
		/// <summary>
		/// Unlike most refreshes here, it tolerates missing toolMap entries. The probe button's
		/// enabled state follows its interaction and group, and the 2D item's check follows
		/// get2DCorrelation.
		/// </summary>
		private void  updateCorrelationMenu()
		{
			System.Windows.Forms.ToolStripItem itool = (System.Windows.Forms.ToolStripItem) this.toolMap.get("coordinateprober.query");
			if (itool != null)
			{
				ButtonData buttonData = (ButtonData) itool.Tag;
				if (!buttonData.hidden)
				{
					bool enabled = this.core.isInteractionEnabled("coordinateprober.query") && (buttonData.group == null || this.core.isInteractionGroupEnabled(buttonData.group));
					setEnabled(itool, enabled);
					setChecked(itool, StringImpl.equals("coordinateprober.query", this.currentInteraction));
					itool = (System.Windows.Forms.ToolStripItem) this.toolMap.get("correlate2d");
					if (itool != null)
					{
						setChecked(itool, this.core.get2DCorrelation());
					}
				}
			}
		}
		
		private void  updateScopeMenu()
		{
			// Example: allowed scopes ["series", "all"] with scope "Series" hide None, show and
			// check Series, and show All unchecked. Allowed names match case-sensitively, while
			// the current scope matches ignoring case.
			string scope = this.core.getScope();
			java.util.List allowedScopes = this.core.getAllowedScopes();
			bool allowNone = false;
			bool allowSeries = false;
			bool allowAll = false;
			for (int i = 0; i < allowedScopes.size(); i++)
			{
				string allowed_scope = (string) allowedScopes.get(i);
				if (StringImpl.equals(allowed_scope, "none"))
				{
					allowNone = true;
				}
				if (StringImpl.equals(allowed_scope, "series"))
				{
					allowSeries = true;
				}
				if (StringImpl.equals(allowed_scope, "all"))
				{
					allowAll = true;
				}
			}
			System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) this.toolMap.get("scope.none");
			if (item != null)
			{
				item.Visible = allowNone;
				setChecked(item, StringImpl.equalsIgnoreCase(scope, "none"));
			}
			item = (System.Windows.Forms.ToolStripItem) this.toolMap.get("scope.series");
			if (item != null)
			{
				item.Visible = allowSeries;
				setChecked(item, StringImpl.equalsIgnoreCase(scope, "series"));
			}
			item = (System.Windows.Forms.ToolStripItem) this.toolMap.get("scope.allimages");
			if (item != null)
			{
				item.Visible = allowAll;
				setChecked(item, StringImpl.equalsIgnoreCase(scope, "all"));
			}
			// The Scope button is disabled when no scope is allowed.
			this.tsbScope.Enabled = (allowNone || allowSeries || allowAll)?true:false;
		}
		
		private void  updateLinkMenu()
		{
			bool enableLink = this.core.canLink();
			bool linkStatus = false;
			// Without linking, policy 2 means the manual entry is the one shown checked.
			int policy = 2;
			if (enableLink)
			{
				linkStatus = this.core.getLinkViewers();
				policy = this.core.linkPolicy();
			}
			// Example: with linking allowed and policy 1, the image-position item is checked and
			// the others unchecked. Policy 0 checks registration, and any other value checks
			// manual. "linkviewers" must be registered, since its Tag is read.
			System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) this.toolMap.get("linkviewers");
			ButtonData buttonData = (ButtonData) item.Tag;
			if (!buttonData.hidden)
			{
				setChecked(item, linkStatus);
				setEnabled(item, enableLink);
				string policyTag = "link.viewer";
				if (policy == 0)
				{
					policyTag = "link.registration";
				}
				else if (policy == 1)
				{
					policyTag = "link.imagePosition";
				}
				System.Windows.Forms.ToolStripItem policyItem = null;
				if (StringImpl.equalsIgnoreCase(policyTag, "link.viewer"))
				{
					policyItem = (System.Windows.Forms.ToolStripItem) this.toolMap.get("linkviewers.manual");
				}
				else if (StringImpl.equalsIgnoreCase(policyTag, "link.registration"))
				{
					policyItem = (System.Windows.Forms.ToolStripItem) this.toolMap.get("linkviewers.registration");
				}
				else if (StringImpl.equalsIgnoreCase(policyTag, "link.imagePosition"))
				{
					policyItem = (System.Windows.Forms.ToolStripItem) this.toolMap.get("linkviewers.imageposition");
				}
				for (int i = 0; i < this.tsbLinkViewers.DropDownItems.Count; i++)
				{
					System.Windows.Forms.ToolStripItem ddItem = this.tsbLinkViewers.DropDownItems[i];
					if (ddItem is System.Windows.Forms.ToolStripSeparator)
					{
						continue;
					}
					setChecked(ddItem, ddItem == policyItem?true:false);
					setEnabled(ddItem, enableLink);
				}
			}
		}
		
		private void  updateCineTool()
		{
			bool enabled = true;
			lornevia.application.imaging.utilities.CineControlCore cineControlCore = this.core.getCineCore();
			// Leaves tsbCine unchanged when there is no cine core, or in a non-fused view with no
			// selected viewer.
			if (cineControlCore == null)
			{
				return ;
			}
			// Example: in a non-fused view whose viewer has 2 data pins, cine is disabled. A fused
			// view always leaves it enabled.
			bool isFusedView = cineControlCore.getModel().getIntAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.cineFusedView, 0, 1) == 1;
			if (!isFusedView)
			{
				lornevia.imaging.viewer.Viewer selectedViewer = this.core.getViewer();
				if (selectedViewer == null)
				{
					return ;
				}
				if (selectedViewer.port("#DataPort").count() > 1)
				{
					enabled = false;
				}
			}
			this.tsbCine.Enabled = enabled;
		}
		
		/// <summary>
		/// These members expose forwardTimer as the cine timer. Each Tick is handed to the cine
		/// core's handleForwardTimerTick.
		/// </summary>
		public virtual void  stopTimer()
		{
			this.forwardTimer.Stop();
		}
		
		public virtual void  startTimer()
		{
			this.forwardTimer.Start();
		}
		
		public virtual void  setTimerInterval(int interval)
		{
			this.forwardTimer.Interval = interval;
		}
		
		public virtual bool getTimerEnabled()
		{
			bool timerEnabled = this.forwardTimer.Enabled;
			return timerEnabled;
		}
		
		private void  forwardTimer_Tick(object sender, System.EventArgs e)
		{
			// Expects the cine core to exist whenever the timer runs.
			this.core.getCineCore().handleForwardTimerTick();
		}
		
		/// <summary>
		/// Public, and also run by stopCine after each stop request, so the enabled states follow
		/// the latest cineUiStatus.
		/// </summary>
		public virtual void  updateBtnStates()
		{
			// cineUiStatus 0 enables the cine-blocked tools again.
			bool enableCineTools = this.cineUiStatus == 0?true:false;
			this.core.setCineToolsState(enableCineTools);
			this.updateInteractions();
		}
		
		private void  onToolbarClick(object sender, System.EventArgs e)
		{
			// The sender is the clicked item itself, including a split button raising ButtonClick,
			// so its Tag is the parsed ButtonData.
			System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem) sender;
			ButtonData buttonData = (ButtonData) item.Tag;
			if (buttonData.actionType == ActionType.COMMAND)
			{
				this.onCommandClick(item);
			}
			else if (buttonData.actionType == ActionType.INTERACTION)
			{
				this.onInteractionClick(item);
			}
		}
		
		/// <summary>
		/// Order matters. The exact annotation and contour split-button actions are tested before
		/// any prefix, and the "layout" prefix also catches "layout.maximize", "layout.applytoall"
		/// and every "layout@" item. Example: "sortorder@Slice Location" falls through to
		/// onSortOrderClick.
		/// </summary>
		private void  onCommandClick(System.Windows.Forms.ToolStripItem item)
		{
			bool toggle = true;
			ButtonData buttonData = (ButtonData) item.Tag;
			if (StringImpl.equals("graphicannotation.annot", buttonData.action))
			{
				// previousGraphicAnnotation may still be null if no annotation tool has been
				// chosen. setInteraction then does nothing.
				this.setInteraction(this.previousGraphicAnnotation);
			}
			else
			{
				if (StringImpl.equals("graphicannotation.contour", buttonData.action))
				{
					this.setInteraction(this.previousContour);
				}
				else
				{
					if (StringImpl.equals("print", buttonData.action))
					{
						this.captureImages(0);
					}
					else if (StringImpl.equals("save", buttonData.action))
					{
						this.captureImages(1);
					}
					else if (StringImpl.equals("reset", buttonData.action))
					{
						this.core.resetCurrentImage();
					}
					else if (StringImpl.equals("studylist", buttonData.action))
					{
						this.core.returnToStudyList();
					}
					else if (StringImpl.startsWith(buttonData.action, "layout"))
					{
						this.onLayoutClick(item);
					}
					else if (StringImpl.startsWith(buttonData.action, "scope"))
					{
						this.onScopeClick(item);
					}
					else if (StringImpl.startsWith(buttonData.action, "greyscale"))
					{
						this.onGreyScaleClick(item);
					}
					else if (StringImpl.startsWith(buttonData.action, "colormap"))
					{
						this.onColorMapClick(item);
					}
					else if (StringImpl.startsWith(buttonData.action, "sortorder"))
					{
						this.onSortOrderClick(item);
					}
					else if (StringImpl.startsWith(buttonData.action, "demographics"))
					{
						this.onDemographicsClick(item);
					}
					else if (StringImpl.startsWith(buttonData.action, "patientinfo"))
					{
						this.showPatientInfo();
					}
					else if (StringImpl.startsWith(buttonData.action, "correlate2d"))
					{
						// XOR with true flips the flag: true becomes false and false becomes true.
						this.core.set2DCorrelation(this.core.get2DCorrelation() ^ toggle);
						this.updateCorrelationMenu();
					}
					else if (StringImpl.startsWith(buttonData.action, Command.LINK_VIEWERS))
					{
						this.onLinkViewersClick(item);
					}
					else if (StringImpl.startsWith(buttonData.action, Command.CINE))
					{
						this.cine();
					}
				}
			}
		}
		
		private void  onInteractionClick(System.Windows.Forms.ToolStripItem item)
		{
			ButtonData buttonData = (ButtonData) item.Tag;
			// Example: clicking the zoom button sets interaction "displayedarea.zoom". Clicking it
			// again while zoom is current does nothing.
			this.setInteraction(buttonData.action);
		}
		
		private void  onLayoutClick(System.Windows.Forms.ToolStripItem item)
		{
			bool toggle = true;
			ButtonData buttonData = (ButtonData) item.Tag;
			if (StringImpl.equals("layout", buttonData.action))
			{
				// Repeats previousLayout. If no layout has been seen yet, it passes null to
				// change2DLayout.
				this.change2DLayout(this.previousLayout);
			}
			else if (StringImpl.equals("layout.maximize", buttonData.action))
			{
				this.core.setViewerMaximized(this.core.getViewerMaximized() ^ toggle);
			}
			else if (StringImpl.equals("layout.applytoall", buttonData.action))
			{
				// Toggles apply-to-all. The button click then re-applies the remembered layout,
				// and the menu is shown again so it stays open after the toggle.
				this.core.setLayoutAll(this.core.getLayoutAll() ^ toggle);
				// PerformButtonClick raises ButtonClick on the layout button, which goes through
				// onToolbarClick to the "layout" branch and re-applies previousLayout.
				this.tsbLayout.PerformButtonClick();
				this.cmsLayout.Show();
			}
			else if (StringImpl.startsWith(buttonData.action, "layout@"))
			{
				// Example: action "layout@2x2" minus its 7-character prefix gives "2x2".
				this.change2DLayout(StringImpl.substring(buttonData.action, StringImpl.length("layout@")));
			}
			this.update2DLayoutMenu();
		}
		
		private void  onScopeClick(System.Windows.Forms.ToolStripItem item)
		{
			ButtonData buttonData = (ButtonData) item.Tag;
			// Menu actions map to the core's scope names: "scope.none" to "none", "scope.series"
			// to "series" and "scope.allimages" to "all". The button's own action "scope" changes
			// nothing but still refreshes the menu.
			if (StringImpl.equals("scope", buttonData.action))
			{
				// nothing to do
			}
			else if (StringImpl.equals("scope.none", buttonData.action))
			{
				this.core.setScope("none");
			}
			else if (StringImpl.equals("scope.series", buttonData.action))
			{
				this.core.setScope("series");
			}
			else if (StringImpl.equals("scope.allimages", buttonData.action))
			{
				this.core.setScope("all");
			}
			this.updateScopeMenu();
		}
		
		private void  onGreyScaleClick(System.Windows.Forms.ToolStripItem item)
		{
			ButtonData buttonData = (ButtonData) item.Tag;
			if (StringImpl.equals("greyscale", buttonData.action))
			{
				// nothing to do
				return ;
			}
			else if (StringImpl.equals("greyscale.edit", buttonData.action))
			{
				this.manageWLPresets();
			}
			else if (StringImpl.equals("greyscale.auto", buttonData.action))
			{
				// Automatic window/level is applied first. The menu then marks Auto as checked,
				// because auto and checks are both true.
				this.core.applyAutoWL();
				this.updateGreyScaleMenu(true, true, false);
			}
			else if (StringImpl.startsWith(buttonData.action, "greyscale@"))
			{
				// Example: "greyscale@Bone" minus its 10-character prefix gives preset "Bone".
				// Auto is then unchecked because auto is false.
				this.changeWLPreset(StringImpl.substring(buttonData.action, StringImpl.length("greyscale@")));
				this.updateGreyScaleMenu(false, true, false);
			}
		}
		
		private void  onColorMapClick(System.Windows.Forms.ToolStripItem item)
		{
			ButtonData buttonData = (ButtonData) item.Tag;
			if (StringImpl.equals("colormap", buttonData.action))
			{
				// nothing to do
				return ;
			}
			else if (StringImpl.startsWith(buttonData.action, "colormap@"))
			{
				// Colour-map and demographics choices change only the core here. Their check marks
				// are set by updateColorMapMenu and updateDemographicsMenu, which run on later
				// events rather than here.
				this.changeColourMap(StringImpl.substring(buttonData.action, StringImpl.length("colormap@")));
			}
		}
		
		private void  onDemographicsClick(System.Windows.Forms.ToolStripItem item)
		{
			ButtonData buttonData = (ButtonData) item.Tag;
			if (StringImpl.equals("demographics", buttonData.action))
			{
				// nothing to do
				return ;
			}
			else if (StringImpl.startsWith(buttonData.action, "demographics@"))
			{
				this.changeDemographicsLevel(StringImpl.substring(buttonData.action, StringImpl.length("demographics@")));
			}
		}
		
		private void  onSortOrderClick(System.Windows.Forms.ToolStripItem item)
		{
			ButtonData buttonData = (ButtonData) item.Tag;
			if (StringImpl.equals("sortorder", buttonData.action))
			{
				// nothing to do
				return ;
			}
			else if (StringImpl.equals("sortorder.ascending", buttonData.action))
			{
				// Both order items go through changeSortOrder, which turns the name back into a
				// boolean for the core.
				this.changeSortOrder(ToolbarCLR.AscendingSortOrder);
			}
			else if (StringImpl.equals("sortorder.descending", buttonData.action))
			{
				this.changeSortOrder("descending");
			}
			else if (StringImpl.startsWith(buttonData.action, "sortorder@"))
			{
				this.changeSortComparator(StringImpl.substring(buttonData.action, StringImpl.length("sortorder@")));
			}
		}
		
		private void  onLinkViewersClick(System.Windows.Forms.ToolStripItem item)
		{
			bool toggle = true;
			ButtonData buttonData = (ButtonData) item.Tag;
			if (StringImpl.equals("linkviewers", buttonData.action))
			{
				// The button toggles linking and refreshes the menu at once. The policy items
				// below all link with true and leave the refresh to SyncScrollerListener events
				// and updateToolbar.
				this.core.linkViewers(this.core.getLinkViewers() ^ toggle);
				this.updateLinkMenu();
			}
			else if (StringImpl.startsWith(buttonData.action, "linkviewers."))
			{
				if (StringImpl.equals("linkviewers.registration", buttonData.action))
				{
					this.core.linkViewers(0, true);
				}
				else if (StringImpl.equals("linkviewers.imageposition", buttonData.action))
				{
					this.core.linkViewers(1, true);
				}
				else if (StringImpl.equals("linkviewers.manual", buttonData.action))
				{
					this.core.linkViewers(2, true);
				}
			}
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(34)]
		[global::com.ms.vjsharp.cor.InnerAttribute]
		private class ToolStripDropDownButtonEx : System.Windows.Forms.ToolStripDropDownButton
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[global::com.ms.vjsharp.cor.JavaFlags(32770)]
			private ToolbarCLR outer;
			public ToolStripDropDownButtonEx(ToolbarCLR outer) : base()
			{
				this.outer = outer;
				if (outer == null)
				{
					ObjectImpl.getClass(outer);
				}
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4)]
			protected  override void  OnPaint(System.Windows.Forms.PaintEventArgs e)
			{
				System.Drawing.Point clientPoint = this.outer.PointToClient(System.Windows.Forms.Cursor.Position);
				System.Drawing.Rectangle bounds = this.Bounds;
				bool mouseOverButton = bounds.Contains(clientPoint);
				System.Drawing.Color arrowColor = this.outer.buttonPressedBackColour;
				// Base painting runs first, so the arrow is drawn on top of the button.
				base.OnPaint(e);
				// The arrow is painted only when the mouse is away from the button. Bounds is
				// compared against the cursor converted to toolbar coordinates.
				if (!mouseOverButton)
				{
					System.Drawing.Pen arrowPen = new System.Drawing.Pen(arrowColor);
					// The arrow is drawn 8 pixels in from the right edge as three shrinking lines,
					// 5, 3 and 1 pixels long.
					int x = this.Width - 8;
					// Example: with Width 56 and Height 56, the lines sit at rows 27, 28 and 28 to
					// 29, starting at x 48, 49 and 50.
					int y = this.Height / 2 - 1;
					e.Graphics.DrawLine(arrowPen, new System.Drawing.Point(x, y), new System.Drawing.Point(x + 4, y));
					x++;
					y++;
					e.Graphics.DrawLine(arrowPen, new System.Drawing.Point(x, y), new System.Drawing.Point(x + 2, y));
					x++;
					y++;
					e.Graphics.DrawLine(arrowPen, new System.Drawing.Point(x, y - 1), new System.Drawing.Point(x, y));
				}
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
			[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual  object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}
		
		[global::com.ms.vjsharp.cor.InnerAttribute]
		[global::com.ms.vjsharp.cor.JavaFlags(34)]
		private class ToolStripSplitButtonEx : System.Windows.Forms.ToolStripSplitButton
		{
			private bool isChecked;
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[global::com.ms.vjsharp.cor.JavaFlags(32770)]
			private ToolbarCLR outer;
			public ToolStripSplitButtonEx(ToolbarCLR outer) : base()
			{
				this.outer = outer;
				if (outer == null)
				{
					ObjectImpl.getClass(outer);
				}
				this.isChecked = false;
			}
			
			public virtual bool get_Checked()
			{
				return this.isChecked;
			}
			
			public virtual void  set_Checked(bool @checked)
			{
				this.isChecked = @checked;
				// Invalidate makes the button repaint, so OnPaint redraws the pressed fill and the
				// inverted arrow colour.
				this.Invalidate();
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4)]
			protected  override void  OnPaint(System.Windows.Forms.PaintEventArgs e)
			{
				System.Drawing.Point clientPoint = this.outer.PointToClient(System.Windows.Forms.Cursor.Position);
				System.Drawing.Rectangle bounds = this.Bounds;
				bool mouseOverButton = bounds.Contains(clientPoint);
				System.Drawing.Color arrowColor = this.outer.buttonPressedBackColour;
				if (this.isChecked)
				{
					System.Drawing.Brush pressedBrush = new System.Drawing.SolidBrush(this.outer.buttonPressedBackColour);
					// The pressed fill is painted before the base, so text and image are drawn
					// over it.
					e.Graphics.FillRectangle(pressedBrush, 0, 0, this.Width, this.Height);
					base.OnPaint(e);
					// Each RGB channel is inverted against the pressed colour so the arrow stays
					// visible. Example: pressed colour (0, 128, 255) gives arrow (255, 127, 0).
					arrowColor = System.Drawing.Color.FromArgb(255, (255 ^ this.outer.buttonPressedBackColour.R), (255 ^ this.outer.buttonPressedBackColour.G), (255 ^ this.outer.buttonPressedBackColour.B));
				}
				else
				{
					base.OnPaint(e);
				}
				if (!mouseOverButton)
				{
					System.Drawing.Pen arrowPen = new System.Drawing.Pen(arrowColor);
					// The arrow is centred in the drop-down part. Example: width 60 and drop-down
					// width 12 give x = 60 - 6 - 3 = 51.
					int x = this.Width - this.DropDownButtonWidth / 2 - 3;
					int y = this.Height / 2 - 1;
					e.Graphics.DrawLine(arrowPen, new System.Drawing.Point(x, y), new System.Drawing.Point(x + 4, y));
					x++;
					y++;
					e.Graphics.DrawLine(arrowPen, new System.Drawing.Point(x, y), new System.Drawing.Point(x + 2, y));
					x++;
					y++;
					e.Graphics.DrawLine(arrowPen, new System.Drawing.Point(x, y - 1), new System.Drawing.Point(x, y));
				}
			}
			
			[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual  object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(58)]
		private sealed class ActionType
		{
			public const int COMMAND = 0;
			
			public const int INTERACTION = 1;
			
			private ActionType()
			{
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
			[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public  object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227073)]
			public  override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(58)]
		private sealed class Command
		{
			public const string CINE = "cine";
			
			public const string LAYOUT = "layout";
			
			public const string SCOPE = "scope";
			
			public const string PRINT = "print";
			
			public const string SAVE = "save";
			
			public const string LINK_VIEWERS = "linkviewers";
			
			public const string CONTOUR = "graphicannotation.contour";
			
			public const string ANNOTATION = "graphicannotation.annot";
			
			public const string STUDYLIST = "studylist";
			
			private Command()
			{
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
			[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public  object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227073)]
			public  override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(58)]
		private sealed class Interaction
		{
			public const string GREYSCALE = "greyscale.wl";
			
			public const string PAN = "displayedarea.pan";
			
			public const string ZOOM = "displayedarea.zoom";
			
			public const string MAGNIFY = "magnification.glass";
			
			public const string PIXEL_VALUE = "pixelvalue.report";
			
			public const string REGISTRATION_ROTATE = "registration.rotate";
			
			public const string REGISTRATION_PAN = "registration.pan";
			
			public const string REGISTRATION_POINT = "registration.point";
			
			public const string DRAW_NON_TARGET = "lesion.drawnontarget";
			
			public const string DRAW_CROSSHAIR = "crosshair.drawtarget";
			
			public const string DRAW_RECIST = "recist.drawtarget";
			
			public const string COORDINATE_PROBE = "coordinateprober.query";
			
			public const string VOLUME_TILT = "volume.tilt";
			
			public const string PUSH_TOOL = "pushtool";
			
			private Interaction()
			{
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
			[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public  object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227073)]
			public  override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(58)]
		private sealed class Group
		{
			public const string CONTOURS = "Contours";
			
			public const string DISPLAYED_AREA = "Disp. Area";
			
			public const string ANNOTATIONS = "Annotations";
			
			private Group()
			{
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
			[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public  object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227073)]
			public  override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(58)]
		private sealed class LinkPolicy
		{
			public const string linkRegistration = "link.registration";
			
			public const string linkImagePosition = "link.imagePosition";
			
			public const string linkViewer = "link.viewer";
			
			private LinkPolicy()
			{
			}
			
			[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
			public  object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227073)]
			public  override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(50)]
		[global::com.ms.vjsharp.cor.InnerAttribute]
		private sealed class ButtonData
		{
			/// <summary>
			/// COMMAND, INTERACTION, or -1 when the first element matched neither.
			/// </summary>
			public int actionType;
			
			public string action;
			
			public string group;
			
			/// <summary>
			/// Stem of the image file names. Items whose tag has fewer than four elements, such as
			/// "cmd/layout.applytoall", keep it null, and setChecked then changes only their check
			/// flag.
			/// </summary>
			public string imagePrefix;
			
			/// <summary>
			/// Owning split or drop-down button, set by setupToolMaps for designer menu children
			/// and read by updateInteractionEnabled.
			/// </summary>
			public System.Windows.Forms.ToolStripItem parent;
			
			/// <summary>
			/// Set by hideControls. Refreshes that read it leave the button's state alone.
			/// </summary>
			public bool hidden;
			
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[global::com.ms.vjsharp.cor.JavaFlags(32770)]
			private ToolbarCLR outer;
			
			public ButtonData(ToolbarCLR outer, string tag)
			{
				this.outer = outer;
				if (outer == null)
				{
					ObjectImpl.getClass(outer);
				}
				// Defaults, so elements that are blank or absent stay null.
				this.actionType = - 1;
				this.action = null;
				this.group = null;
				this.imagePrefix = null;
				this.parent = null;
				this.hidden = false;
				// Splits the tag on '/' one element at a time: 0 is "cmd" or "int", 1 the action,
				// 2 the group, 3 the image prefix. Extra elements are read and dropped. Example:
				// "int/displayedarea.zoom/Disp. Area/Zoom" gives an interaction with action
				// "displayedarea.zoom", group "Disp. Area" and image prefix "Zoom".
				for (int elementIndex = 0; ; elementIndex++)
				{
					string element = null;
					int pos = StringImpl.indexOf(tag, '/');
					// The last element has no trailing slash, so the rest of the tag is taken
					// whole and emptied, which ends the loop. A blank last element is kept as an
					// empty string rather than null.
					if (pos < 0)
					{
						element = tag;
						tag = "";
					}
					else
					{
						element = StringImpl.substring(tag, 0, pos);
						// A blank element between two slashes becomes null. So "cmd/print//Print"
						// has no group, and updateInteractions then skips the group check for that
						// button.
						if (StringImpl.length(StringImpl.trim(element)) == 0)
						{
							element = null;
						}
						tag = StringImpl.substring(tag, pos + 1);
					}
					if (elementIndex == 0)
					{
						// A blank first element is null here and matches neither prefix, so it is
						// logged as an unknown type.
						if (StringImpl.equalsIgnoreCase(ToolbarCLR.COMMAND_PREFIX, element))
						{
							actionType = ActionType.COMMAND;
						}
						else if (StringImpl.equalsIgnoreCase(ToolbarCLR.INTERACTION_PREFIX, element))
						{
							actionType = ActionType.INTERACTION;
						}
						else
						{
							// An unknown prefix leaves actionType at -1. onToolbarClick then
							// ignores clicks on that item, because it matches neither COMMAND nor
							// INTERACTION.
							outer.logger.error("unknown action type: " + element);
						}
					}
					else if (elementIndex == 1)
					{
						action = element;
					}
					else if (elementIndex == 2)
					{
						group = element;
					}
					else if (elementIndex == 3)
					{
						imagePrefix = element;
					}
					// A trailing slash ends the loop without an empty element: "cmd/x/" stops
					// after "x" with the tag empty, which leaves group null. Example:
					// "cmd/layout.applytoall" takes two passes and sets only the type and action.
					if (StringImpl.length(tag) == 0)
					{
						break;
					}
				}
			}
			
			[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
			public  object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227073)]
			public  override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(32)]
		[global::com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/imaging/utilities/ManagePresetsDialogCore+WLPresetsChangeEventListener;")]
		[global::com.ms.vjsharp.cor.InnerAttribute]
		public  class PresetsChangeListener : lornevia.application.imaging.utilities.ManagePresetsDialogCore.WLPresetsChangeEventListener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[global::com.ms.vjsharp.cor.JavaFlags(32770)]
			private ToolbarCLR outer;
			
			public virtual  void  presetsChanged(lornevia.application.imaging.utilities.ManagePresetsDialogCore.WLPresetsChangeEvent e)
			{
				// Rebuilds the preset items. With reset true, updateGreyScaleMenu then reloads the
				// presets and rebuilds them once more before checking the current preset.
				this.outer.configureGreyScaleMenu();
				this.outer.updateGreyScaleMenu(false, true, true);
			}
			
			public PresetsChangeListener(ToolbarCLR outer) : base()
			{
				this.outer = outer;
				if (outer == null)
				{
					ObjectImpl.getClass(outer);
				}
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
			[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual  object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227073)]
			public  override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(32)]
		[global::com.ms.vjsharp.cor.InnerAttribute]
		[global::com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/mirror/ui/viewingcontrols/ToolbarCore+Listener;")]
		public  class CoreEventListener : ToolbarCore.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[global::com.ms.vjsharp.cor.JavaFlags(32770)]
			private ToolbarCLR outer;
			
			public virtual  void  occurred(int e, string reason)
			{
				this.outer.handleViewingControlsEvent(e, reason);
			}
			
			public CoreEventListener(ToolbarCLR outer) : base()
			{
				this.outer = outer;
				if (outer == null)
				{
					ObjectImpl.getClass(outer);
				}
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
			[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual  object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227073)]
			public  override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[global::com.ms.vjsharp.cor.InnerAttribute]
		[global::com.ms.vjsharp.cor.JavaFlags(32)]
		[global::com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public  class SyncScrollerListener : lornevia.data.model.StateChangeListener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[global::com.ms.vjsharp.cor.JavaFlags(32770)]
			private ToolbarCLR outer;
			
			public virtual  void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				this.outer.updateLinkMenu();
			}
			
			public SyncScrollerListener(ToolbarCLR outer) : base()
			{
				this.outer = outer;
				if (outer == null)
				{
					ObjectImpl.getClass(outer);
				}
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
			[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual  object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227073)]
			public  override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
	}
}
