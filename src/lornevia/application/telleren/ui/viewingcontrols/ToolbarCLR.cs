/*
 * Hosts a strip of viewing tools. Each tool's designer Tag string is parsed into a ButtonData
 * record holding its type, action, group and image prefix, and toolMap indexes the tools by
 * action, with interaction tools also kept in interactionTools. A click goes through
 * onToolbarClick to a command or interaction handler, and these call the ToolbarCore held in a
 * static field shared by every instance. The core reports back through CoreEventListener into
 * handleViewingControlsEvent, which rebuilds or refreshes the menus and sets checks, enabled
 * states and Up or Down images from the core's state. The constructor must convert the buttons and
 * build the tool maps before setModel runs; setModel hands the model to the core, configures the
 * menus, loads the images and runs updateAll, while Portal members forward to the core and a forms
 * timer passes cine ticks to the cine core.
 */
using System;
using System.Collections;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using lornevia.core;
using java.util;
using lornevia.data.model;
using lornevia.application.core;
using lornevia.application.core.interfaces;
using lornevia.application.ui;
using lornevia.application.imaging;
using lornevia.application.imaging.interactors;
using lornevia.application.imaging.utilities;
using lornevia.application.ui.viewingcontrols;
using lornevia.application.mirror.ui.viewingcontrols;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.ui.tagbrowser;
using lornevia.application.ui.utilities;
using lornevia.data;
using lornevia.imaging.viewer;
using lornevia.util;

namespace lornevia.application.telleren.ui.viewingcontrols
{
	/// <summary>
	///	ToolbarCLR is a window of tools to control data viewing session
	/// in a data viewing product.  ToolbarCLR is seen as a row of
	/// buttons in LorneVia.  The user moves the mouse cursor over
	/// each button to find what the button does.
	/// </summary>
	public partial class ToolbarCLR : System.Windows.Forms.UserControl
		, lornevia.core.Actor
		, lornevia.core.Portal
		, lornevia.core.Viewable
		, lornevia.application.imaging.utilities.CineControl
	{
		/// <summary>
		/// Preference key and default for the button size in pixels. updateAppearance uses the
		/// value for both the strip height and the image scaling size, so 56 gives 56 by 56 images.
		/// </summary>
		public const string BUTTON_SIZE_PREFERENCE = "ButtonSize";
		public const int BUTTON_SIZE_DEFAULT = 56;
		public const string MAX_SMALL_BUTTON_SIZE_PREFERENCE = "MaxSmallButtonSize";
		public const int MAX_SMALL_BUTTON_SIZE_DEFAULT = 40;
		/// <summary>
		/// Preference key and default for the folder of tool images. configureToolbar and
		/// updateAppearance both resolve it through Locator.getAbsolutePath and end it with a
		/// slash.
		/// </summary>
		private const string IMAGES_DIR_PREFERENCE = "ImagesDir";
		private const string IMAGES_DIR_DEFAULT = "urn:lornevia.application.mirror.IResponse/resources/images/ToolbarLarge";
		/// <summary>
		/// Markers for the first segment of a tag string, compared ignoring case, so "CMD/print" is
		/// read as a command just as "cmd/print" is.
		/// </summary>
		private const string COMMAND_PREFIX = "cmd";
		private const string INTERACTION_PREFIX = "int";

		/// <summary>
		/// Integer codes stored in ButtonData.actionType; a tag with any other first segment leaves
		/// the value at -1. The private constructor means the class only carries these constants.
		/// </summary>
		private sealed class ActionType
		{
			public const int COMMAND = 0;
			public const int INTERACTION = 1;

			private ActionType()
			{
			}
		}

		/// <summary>
		/// Command action names as they appear in the second segment of command tags; the click
		/// handlers compare against string literals of the same values.
		/// </summary>
		private sealed class Command
		{
			public const string CINE = "cine";
			public const string LAYOUT = "layout";
			public const string SCOPE = "scope";
			public const string PRINT = "print";
			public const string SAVE = "save";
			public const string LINK_VIEWERS = "linkviewers";
			public const string MEASURE = "graphicannotation.measure";
			public const string GRAPHIC = "graphicannotation.draw";
			public const string STUDYLIST = "studylist";
			public const string TELLEREN_GRAPHIC = "telleren.graphicannotation.draw";
			public const string TELLEREN_LINK_VIEWERS = "telleren.linkviewers";

			private Command()
			{
			}
		}

		/// <summary>
		/// Interaction action names as they appear in interaction tags. The Telleren one carries
		/// the prefix that onInteractionClick strips before use.
		/// </summary>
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
			public const string TELLEREN_COORDINATE_PROBE = "telleren.coordinateprober.query";

			private Interaction()
			{
			}
		}

		/// <summary>
		/// Group names as they appear in the third tag segment; updateGraphicMenu and
		/// updateMeasureMenu pass the same strings to core.isInteractionGroupEnabled.
		/// </summary>
		private sealed class Group
		{
			public const string MEASURE = "Measure";
			public const string DISPLAYED_AREA = "Disp. Area";
			public const string GRAPHIC_ANNOTATION = "GraphicAnnot";
			public const string TELLEREN_CONTOURS = "Contours";

			private Group()
			{
			}
		}

		/// <summary>
		/// Link policy names; updateLinkMenu turns the core's integer policy into one of these
		/// strings before choosing the menu entry to check.
		/// </summary>
		private sealed class LinkPolicy
		{
			public const string linkRegistration = "link.registration";
			public const string linkImagePosition = "link.imagePosition";
			public const string linkViewer = "link.viewer";

			private LinkPolicy()
			{
			}
		}

		/// <summary>
		/// Per-item record kept in each tool's Tag once setupToolMaps or createMenuItem has parsed
		/// the designer string. The click and update code casts the Tag back to this type.
		/// </summary>
		private sealed class ButtonData
		{
			public int actionType;
			public string action;
			public string group;
			public string imagePrefix;
			/// <summary>
			/// Set by setupToolMaps to the owning drop-down or split button for each entry it
			/// visits. Items added later by createMenuItem keep null, so updateInteractionEnabled
			/// leaves their button alone.
			/// </summary>
			public ToolStripItem parent;
			/// <summary>
			/// Set by hideControls; the graphic, correlation and link updates skip any tool with
			/// this flag.
			/// </summary>
			public bool hidden;
			private ToolbarCLR outerInstance;

			/// <summary>
			/// Parses a tag of the form "type/action/group/imagePrefix", for example
			/// "int/displayedarea.zoom/Disp. Area/Zoom" gives an interaction with action
			/// "displayedarea.zoom", group "Disp. Area" and image prefix "Zoom". Fields past the
			/// end of the tag stay null, so "cmd/greyscale.edit" has no group and no image.
			/// </summary>
			public ButtonData(ToolbarCLR outerInstance, string tag)
			{
				this.outerInstance = outerInstance;
				actionType = -1;
				action = null;
				group = null;
				imagePrefix = null;
				parent = null;
				hidden = false;
				// Index of the segment being read: 0 is the type, 1 the action, 2 the group and 3
				// the image prefix.
				int n = 0;
				for (; ; )
				{
					string s;
					// Only segments followed by a slash are trimmed-and-nulled when blank; the
					// final segment is kept as it is, even if empty. In "cmd/print//Print" the
					// empty third segment becomes a null group.
					int i = tag.IndexOf('/');
					if (i < 0)
					{
						// With no slash left, the rest of the tag is the last segment, and
						// emptying the tag makes the end test below return once it is stored.
						s = tag;
						tag = "";
					}
					else
					{
						s = tag.Substring(0, i);
						if (s.Trim().Length == 0)
						{
							s = null;
						}
						// The remainder after the slash is kept for the next pass. For
						// "int/pushtool/Top/PushTool" the passes see "pushtool/Top/PushTool", then
						// "Top/PushTool", then "PushTool".
						tag = tag.Substring(i + 1);
					}
					// Segments after the fourth are read but ignored, since no case handles n of 4
					// or more.
					switch (n)
					{

						// A blank first segment arrives as null, fails both comparisons and is
						// logged as an unknown type.
						case 0:
							if (string.Equals(COMMAND_PREFIX, s, StringComparison.OrdinalIgnoreCase))
							{
								actionType = ActionType.COMMAND;
							}
							else if (string.Equals(INTERACTION_PREFIX, s, StringComparison.OrdinalIgnoreCase))
							{
								actionType = ActionType.INTERACTION;
							}
							else
							{
								// An unknown prefix leaves actionType at -1, so onToolbarClick
								// treats the item as neither command nor interaction and does
								// nothing.
								outerInstance.logger.error("unknown action type: " + s);
							}
							break;

						// A blank action segment leaves action null, and setupToolMaps then puts
						// nothing in the tool map for the item.
						case 1:
							action = s;
							break;

						case 2:
							group = s;
							break;

						// The image prefix names the image pair read by updateImage; for example
						// "Zoom" gives "Zoom_Up.png" and "Zoom_Down.png" under imagesDir.
						case 3:
							imagePrefix = s;
							break;

					}
					// The loop ends only once the remaining tag is empty, so a tag ending in a
					// slash stops there and never sees an empty trailing segment.
					if (tag.Length == 0)
					{
						return;
					}
					// A tag with only two segments, such as "cmd/layout.applytoall", returns once
					// n reaches 1, so group and imagePrefix stay null.
					n++;
				}
			}

		}

		/// <summary>
		/// Drop-down button that convertButtons puts in place of each designer drop-down button. It
		/// keeps the toolbar so that painting can read the pressed colour and map the cursor
		/// position.
		/// </summary>
		private class ToolStripDropDownButtonEx : System.Windows.Forms.ToolStripDropDownButton
		{
			private ToolbarCLR outerInstance;

			public ToolStripDropDownButtonEx(ToolbarCLR outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// Draws a small downward arrow near the right edge when the cursor is not over the
			/// button, using the pressed colour; when hovered, the base painting alone is shown.
			/// </summary>
			protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
			{
				ToolbarCLR toolbarCLR = outerInstance;
				// Bounds are relative to the toolstrip, so the cursor is mapped into toolbar
				// client coordinates before the hit test; the toolstrip is assumed to sit at the
				// control's origin.
				Point p = toolbarCLR.PointToClient(Cursor.Position);
				Rectangle r = this.Bounds;
				bool mouseContains = r.Contains(p);
				// This button has no checked fill, unlike the split button, so the arrow is drawn
				// in the pressed colour on the normal background.
				Color backgroundColor = outerInstance.buttonPressedBackColour;
				// The base paints first, so the arrow lands on top of the button's own drawing.
				base.OnPaint(e);
				if (!mouseContains)
				{
					Pen pen = new Pen(backgroundColor);
					// Three rows of widths 5, 3 and 1 pixels form the arrow; for a 56 by 56 button
					// the top row runs from x 48 to 52 at y 27.
					int x = this.Width - 8;
					int y = this.Height / 2 - 1;
					e.Graphics.DrawLine(pen, new Point(x, y), new Point(x + 4, y));
					++x;
					++y;
					e.Graphics.DrawLine(pen, new Point(x, y), new Point(x + 2, y));
					++x;
					++y;
					// This call runs from y-1 to y, so its upper pixel repeats the middle of the
					// second row and its lower pixel is the tip; in the 56-pixel example the tip
					// is at (50, 29).
					e.Graphics.DrawLine(pen, new Point(x, y - 1), new Point(x, y));
				}
			}

		}

		/// <summary>
		/// Split button that convertButtons puts in place of each designer split button. It adds a
		/// checked state that setChecked and getChecked use.
		/// </summary>
		private class ToolStripSplitButtonEx : System.Windows.Forms.ToolStripSplitButton
		{
			private bool @checked;
			private ToolbarCLR outerInstance;

			public ToolStripSplitButtonEx(ToolbarCLR outerInstance)
			{
				this.outerInstance = outerInstance;
				@checked = false;
			}

			/// <summary>
			/// The stock split button has no checked state, so this one is kept here and the setter
			/// repaints to show it.
			/// </summary>
			public virtual bool Checked
			{
				get
				{
					return this.@checked;
				}
				set
				{
					this.@checked = value;
					this.Invalidate();
				}
			}
			/// <summary>
			/// Paints in up to three layers: the checked fill when checked, then the base drawing,
			/// then the arrow while the cursor is away.
			/// </summary>
			protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
			{
				ToolbarCLR toolbarCLR = outerInstance;
				// The cursor is mapped into toolbar client coordinates and tested against Bounds,
				// as in the drop-down button.
				Point p = toolbarCLR.PointToClient(Cursor.Position);
				Rectangle r = this.Bounds;
				bool mouseContains = r.Contains(p);
				Color backgroundColor = outerInstance.buttonPressedBackColour;
				// When checked, the whole button is filled with the pressed colour before the base
				// paints over it, and the arrow is drawn in the inverse colour so it stays visible
				// on that fill. For a pressed colour of (40, 80, 200) the arrow is (215, 175, 55).
				if (@checked)
				{
					Brush brush = new SolidBrush(outerInstance.buttonPressedBackColour);
					e.Graphics.FillRectangle(brush, 0, 0, this.Width, this.Height);
					base.OnPaint(e);
					backgroundColor = Color.FromArgb(255, 255 - outerInstance.buttonPressedBackColour.R, 255 - outerInstance.buttonPressedBackColour.G, 255 - outerInstance.buttonPressedBackColour.B);
				}
				else
				{
					base.OnPaint(e);
				}
				if (!mouseContains)
				{
					Pen pen = new Pen(backgroundColor);
					// Centres the arrow in the drop-down part rather than at a fixed offset from
					// the edge as the drop-down button does.
					int x = this.Width - this.DropDownButtonWidth / 2 - 3;
					int y = this.Height / 2 - 1;
					// With a width of 70 and a drop-down width of 11, x starts at 70 - 5 - 3 = 62,
					// because the integer half of 11 is 5.
					e.Graphics.DrawLine(pen, new Point(x, y), new Point(x + 4, y));
					++x;
					++y;
					e.Graphics.DrawLine(pen, new Point(x, y), new Point(x + 2, y));
					++x;
					++y;
					e.Graphics.DrawLine(pen, new Point(x, y - 1), new Point(x, y));
				}
			}

		}

		/// <summary>
		/// Registered with the preset manager through the public presetsChanged field, which the
		/// constructor fills with an instance of this class.
		/// </summary>
		public class PresetsChangeListener : lornevia.application.imaging.utilities.ManagePresetsDialogCore.WLPresetsChangeEventListener
		{
			private ToolbarCLR outerInstance;

			public PresetsChangeListener(ToolbarCLR outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// Rebuilds the preset items and then resets their checks, because the set of presets
			/// may have changed.
			/// </summary>
			public virtual void presetsChanged(lornevia.application.imaging.utilities.ManagePresetsDialogCore.WLPresetsChangeEvent evt)
			{
				outerInstance.configureGreyScaleMenu();
				outerInstance.updateGreyScaleMenu(false, true, true);
			}
		}

		/// <summary>
		/// Given to the core by core.setListener in the constructor; each core event reaches
		/// handleViewingControlsEvent with its id and reason.
		/// </summary>
		public class CoreEventListener : lornevia.application.mirror.ui.viewingcontrols.ToolbarCore.Listener
		{
			private ToolbarCLR outerInstance;

			public CoreEventListener(ToolbarCLR outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public virtual void occurred(int eventID, string reason)
			{
				outerInstance.handleViewingControlsEvent(eventID, reason);
			}
		}

		/// <summary>
		/// Attached by setupLinkListener to the model returned by core.getSyncScrollerModel, and
		/// removed from it when that model is replaced.
		/// </summary>
		public class SyncScrollerListener : lornevia.data.model.StateChangeListener
		{
			private ToolbarCLR outerInstance;

			public SyncScrollerListener(ToolbarCLR outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// Any change in the sync scroller model may change whether viewers are linked, so the
			/// link menu is refreshed.
			/// </summary>
			public virtual void occurred(Object source, lornevia.data.model.StateChangeEvent e)
			{
				outerInstance.updateLinkMenu();
			}
		}

		/// <summary>
		/// Viewer set by ViewerConnected and cleared by ViewerDisconnected. Only GetInteractorModel
		/// reads it; the other methods use the core's viewer.
		/// </summary>
		private lornevia.imaging.viewer.FormsViewer m_viewer = null;

		/// <summary>
		/// Static, so every toolbar instance in the process shares one core; all the Portal methods
		/// below forward to it.
		/// </summary>
		private static lornevia.application.mirror.ui.viewingcontrols.ToolbarCore core;
		/// <summary>
		/// Name of the scheme's current interaction, refreshed by updateInteractions and
		/// setInteraction; the menu updates compare item actions with it to decide checks.
		/// </summary>
		private string currentInteraction;
		/// <summary>
		/// Maps each action string to its tool item. setupToolMaps and createMenuItem fill it and
		/// deleteButton prunes it.
		/// </summary>
		private HashMap toolMap;
		/// <summary>
		/// Tool items whose tag type is interaction, kept in step with toolMap by the same three
		/// methods.
		/// </summary>
		private List interactionTools;
		private const string ColourMapPrefix = "ColourMap";
		private const string WLPresetPrefix = "WLPreset@";
		private const string WLPresetToolKey = "greyscale.wl";
		private const string DefaultComparator = "Slice Location";
		/// <summary>
		/// Sort order string that changeSortOrder maps to true; onSortOrderClick passes it for the
		/// ascending entry and "descending" for the other.
		/// </summary>
		private const string AscendingSortOrder = "ascending";

		/// <summary>
		/// One preset dialog made in the constructor and reused. Besides being a dialog, it
		/// supplies the preset names, the current preset and the modality for the window/level
		/// menu.
		/// </summary>
		private ManagePresetsDialogCLR wlPresetManager;
		/// <summary>
		/// Created on the first patient info request that finds an image, and reused afterwards.
		/// </summary>
		private TagBrowserDialogCLR tagBrowserDialog;
		/// <summary>
		/// Guards the sort-order change handlers while updateSortOrderMenu sets checks, so that
		/// programmatic check changes are not taken as user clicks.
		/// </summary>
		private bool updatingButtons;
		/// <summary>
		/// When set, change2DLayout ignores calls; update2DLayoutMenu sets it while it sets checks.
		/// </summary>
		private bool updating2DLayout;

		private Color buttonBackColour = default(Color);
		private Color buttonTextColour = default(Color);
		/// <summary>
		/// Colour of a pressed tool, read from the preference in the constructor. setChecked paints
		/// it, getChecked reads it back and both Ex buttons draw with it.
		/// </summary>
		private Color buttonPressedBackColour = default(Color);

		/// <summary>
		/// Folder prefix for tool images, ending in a slash once configureToolbar or
		/// updateAppearance has run. Image paths are this value plus the prefix plus "_Up.png" or
		/// "_Down.png".
		/// </summary>
		private string imagesDir;

		/// <summary>
		/// Created in the constructor inside the designer's components container, so it is disposed
		/// with them; each tick is passed to the cine core.
		/// </summary>
		private System.Windows.Forms.Timer forwardTimer;

		/// <summary>
		/// Cine play status recorded by updateCineImage; updateBtnStates reads this copy.
		/// </summary>
		private int cineUiStatus;

		/// <summary>
		/// Scheme seen at the last scheme change. It is compared by reference, so the core
		/// interactions are rebuilt only for a new scheme object.
		/// </summary>
		private InteractionScheme interactionScheme;
		private lornevia.application.core.interfaces.Logger logger;

		/// <summary>
		/// Sync scroller model currently listened to, kept so setupLinkListener can detach from it
		/// later.
		/// </summary>
		private DataSet syncScrollerModel;
		private readonly StateChangeListener syncScrollerModelSink;
		private lornevia.application.mirror.ui.viewingcontrols.ToolbarCore.Listener coreListener;

		/// <summary>
		/// Last layout, draw tool and measure tool chosen; the main layout, graphic and measure
		/// buttons replay them. Each stays null until a first choice is made.
		/// </summary>
		private string previousLayout;
		private string previousGraphicAnnotation;
		private string previousMeasure;
		/// <summary>
		/// Listener handed to the preset manager while the manage dialog is open.
		/// </summary>
		public lornevia.application.imaging.utilities.ManagePresetsDialogCore.WLPresetsChangeEventListener presetsChanged;
		private ToolStripClickThrough tsToolbar;
		private ToolStripButton tsbZoom;
		private ToolStripButton tsbPan;
		private ToolStripButton tsbRotate;
		private ToolStripButton tsbPixelValue;
		private ToolStripButton tsbPrint;
		private ToolStripButton tsbSave;
		/// <summary>
		/// After convertButtons, the demographics, colour map, scope and sort order fields hold
		/// ToolStripDropDownButtonEx instances.
		/// </summary>
		private ToolStripDropDownButton tsbDemographics;
		private ToolStripDropDownButton tsbColorMap;
		private ToolStripButton tsbMagnify;
		private ToolStripButton tsbCine;
		private ToolStripButton tsbPatientInfo;
		private ToolStripDropDownButton tsbScope;
		private ToolStripButton tsbReset;
		private ToolStripButton tsbRecist;
		private ToolStripButton tsbCrosshair;
		private ToolStripButton tsbNonTarget;
		private ToolStripButton tsbRegistrationPoints;
		private ToolStripButton tsbRegistrationPan;
		private ToolStripButton tsbRegistrationRotate;
		private ToolStripDropDownButton tsbSortOrder;
		private ContextMenuStrip cmsCorrelate;
		private ToolStripMenuItem tsmiCorrelate2D;
		private ContextMenuStrip cmsGreyScale;
		private ToolStripMenuItem tsmiWindowLevelEdit;
		private ToolStripMenuItem tsmiWindowLevelAuto;
		private ToolStripSeparator tsmiGreyScaleSep1;
		private ContextMenuStrip cmsLayout;
		private ToolStripMenuItem tsmiLayoutApplyToAll;
		private ToolStripMenuItem tsmiLayoutMaximize;
		private ToolStripSeparator tsmiLayoutSep;
		private ContextMenuStrip cmsDemographics;
		private ContextMenuStrip cmsAddGraphic;
		private ToolStripMenuItem tsmiAddGraphicLine;
		private ToolStripMenuItem tsmiAddGraphicArrow;
		private ToolStripMenuItem tsmiAddGraphicRectangle;
		private ToolStripMenuItem tsmiAddGraphicEllipse;
		private ToolStripMenuItem tsmiAddGraphicPolyline;
		private ToolStripMenuItem tsmiAddGraphicContour;
		private ToolStripMenuItem tsmiAddGraphicContourSegment;
		private ToolStripMenuItem tsmiAddGraphicText;
		private ContextMenuStrip cmsColorMap;
		private ContextMenuStrip cmsMeasure;
		private ToolStripMenuItem tsmiMeasureLine;
		private ToolStripMenuItem tsmiMeasureAngle;
		private ToolStripMenuItem tsmiMeasureRectangle;
		private ToolStripMenuItem tsmiMeasureEllipse;
		private ToolStripMenuItem tsmiMeasurePolyline;
		private ContextMenuStrip cmsScope;
		private ToolStripMenuItem tsmiScopeNone;
		private ToolStripMenuItem tsmiScopeSeries;
		private ToolStripMenuItem tsmiScopeAllImagesWL;
		private ContextMenuStrip cmsLinkViewers;
		private ToolStripMenuItem tsmiLinkViewersRegistration;
		private ToolStripMenuItem tsmiLinkViewersImagePosition;
		private ToolStripMenuItem tsmiLinkViewersManual;
		private ContextMenuStrip cmsSortOrder;
		private ToolStripMenuItem tsmiSortOrderAscending;
		private ToolStripMenuItem tsmiSortOrderDescending;
		private ToolStripSeparator tsmiSortOrderSep;
		/// <summary>
		/// After convertButtons, these split button fields and tsbTellerenContours hold
		/// ToolStripSplitButtonEx instances, which is the type setChecked and getChecked test for.
		/// </summary>
		private ToolStripSplitButton tsbLayout;
		private ToolStripSplitButton tsbCorrelate;
		private ToolStripSplitButton tsbGreyScale;
		private ToolStripSplitButton tsbAddGraphic;
		private ToolStripSplitButton tsbMeasure;
		private ToolStripSplitButton tsbLinkViewers;
		private ToolStripSeparator tsmiGreyScaleSep2;
		private ToolStripButton tsbTellerenLinkViewers;
		private ToolStripButton tsbTellerenCoordinateProbe;
		private ToolStripSplitButton tsbTellerenContours;
		private ContextMenuStrip cmsTellerenContours;
		private ToolStripMenuItem tsmiTellerenContours;
		private ToolStripMenuItem tsmiTellerenContourSegment;
		private ToolStripButton tbsStudyList;
		private ToolStripMenuItem tsmiTellerenContoursLiveSegment;
		private ToolStripButton tsbPushTool;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Because core is static, ports added through one toolbar instance are seen through any
		/// other.
		/// </summary>
		public virtual java.util.Iterator ports()
		{
			return ((lornevia.core.PortalImpl)core).ports();
		}

		public virtual lornevia.core.Port port(string name)
		{
			return ((lornevia.core.PortalImpl)core).port(name);
		}

		public virtual void addPort(lornevia.core.Port.Definition defn)
		{
			((lornevia.core.PortalImpl)core).addPort(defn);
		}

		public virtual bool containsPort(string role)
		{
			return ((lornevia.core.PortalImpl)core).containsPort(role);
		}

		public virtual void clear()
		{
			((lornevia.core.PortalImpl)core).clear();
		}

		public virtual void addListener(lornevia.core.Portal.Listener listener)
		{
			((lornevia.core.PortalImpl)core).addListener(listener);
		}

		public virtual void removeListener(lornevia.core.Portal.Listener listener)
		{
			((lornevia.core.PortalImpl)core).removeListener(listener);
		}

		/// <summary>
		/// Model reads and writes go to the core's ViewingControls side.
		/// </summary>
		public virtual lornevia.data.model.DataSet getModel()
		{
			return ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getModel();
		}

		/// <summary>
		/// The order matters: the core must hold the model before the menus are configured from it,
		/// images need the tags parsed into ButtonData, and updateAll reads the state those steps
		/// produce.
		/// </summary>
		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			((lornevia.application.ui.viewingcontrols.ViewingControls)core).setModel(model);
			this.configureToolbar();
			setupImages();
			this.updateAll();
		}

		/// <summary>
		/// Returns null when no viewer is connected.
		/// </summary>
		public virtual lornevia.data.model.DataSet GetInteractorModel(string interactorName)
		{
			lornevia.data.model.DataSet interactorModel = null;
			if (m_viewer != null)
			{
				// Assumes a connected viewer exposes this interactor pin with a wired Actor; a
				// missing pin or wire raises here rather than returning null.
				object interactor = m_viewer.port("#InteractorPort").pin(interactorName).wire();
				interactorModel = ((lornevia.core.Actor)interactor).getModel();
			}
			return interactorModel;
		}

		/// <summary>
		/// Called from ViewerConnected and ViewerDisconnected after m_viewer changes.
		/// </summary>
		public virtual void Reset()
		{
		}

		/// <summary>
		/// Only the exact text "true" counts, so "True" or "yes" in the preference selects the
		/// lesion controls path.
		/// </summary>
		private bool useThumbnail()
		{
			string useThumbnail = lornevia.util.Preference.getString(java.lang.Class.FromType(GetType()), "UseThumbnail", "true");
			return useThumbnail.Equals("true");
		}

		/// <summary>
		/// Disable and hide events return early so nothing else is refreshed. A sort-comparator
		/// update still falls through to the checks below. With no viewer, cine is stopped and
		/// every other event is ignored.
		/// </summary>
		private void handleViewingControlsEvent(int eventID, string reason)
		{
			// The sets of disabled and hidden controls come from lists held by the core, and their
			// names are matched against toolMap keys.
			if (eventID == ToolbarCore.ViewingControlEvent.DisableChanged)
			{
				this.disableControls();
				return;
			}
			if (eventID == ToolbarCore.ViewingControlEvent.HideChanged)
			{
				this.hideControls();
				return;
			}
			// The sort menu is rebuilt from core.getSortComparators here, ahead of the viewer
			// test, so it is rebuilt even when no viewer is present.
			if (eventID == ToolbarCore.ViewingControlEvent.MirrorContextSet)
			{
				this.configureSortOrderMenu();
			}
			// The view page hands on a page's objects before its viewer, so the objects map is
			// taken (the product hooked up) with no viewer yet; every other change needs one.
			if (((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewer() == null && eventID != ToolbarCore.ViewingControlEvent.ObjectMapChanged)
			{
				this.stopCine();
				return;
			}
			// A full change unmaximises the viewer, rebuilds the preset, demographics and colour
			// map menus from the core, and then updateToolbar refreshes the other menus and tools.
			if (eventID == ToolbarCore.ViewingControlEvent.AllChanged)
			{
				core.setViewerMaximized(false);
				this.configureGreyScaleMenu();
				this.updateGreyScaleMenu(false, false, false);
				this.configureDemographicsMenu();
				this.configureColorMapMenu();
				this.updateToolbar();
			}
			else if (eventID == ToolbarCore.ViewingControlEvent.InteractionSchemeChanged)
			{
				if (((lornevia.application.ui.viewingcontrols.ViewingControls)core).getInteractionScheme() != null)
				{
					// The core interactions and pre-cine states are rebuilt only when the scheme
					// object itself has changed, but the buttons are refreshed on every such
					// event.
					if (interactionScheme != ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getInteractionScheme())
					{
						core.updateInteractions();
						interactionScheme = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getInteractionScheme();
						core.getPreCineInteractionStates();
					}
					this.updateInteractions();
				}
			}
			else if (eventID == ToolbarCore.ViewingControlEvent.InteractorAvailabilityChanged)
			{
				// The reason string carries the name of the interaction whose availability
				// changed; it is used as a toolMap key.
				this.updateInteractionEnabled(reason);
			}
			else if (eventID == ToolbarCore.ViewingControlEvent.LayoutChanged)
			{
				this.update2DLayoutMenu();
			}
			else if (eventID == ToolbarCore.ViewingControlEvent.ColourMapChanged)
			{
				this.updateColorMapMenu();
			}
			else if (eventID == ToolbarCore.ViewingControlEvent.CurrentInteractorChanged)
			{
				this.updateInteractions();
			}
			else if (eventID == ToolbarCore.ViewingControlEvent.DataChanged)
			{
				// New data stops cine, rechecks the current preset, unmaximises the viewer and
				// refreshes the layout and sort menus, in that order.
				this.stopCine();
				this.updateGreyScaleMenu(false, false, false);
				core.setViewerMaximized(false);
				this.update2DLayoutMenu();
				this.updateSortOrderMenu();
			}
			else if (eventID == ToolbarCore.ViewingControlEvent.DemographicsSchemeChanged)
			{
				this.configureDemographicsMenu();
				this.updateDemographicsMenu();
			}
			else if (eventID == ToolbarCore.ViewingControlEvent.DemographicsLevelChanged)
			{
				this.updateDemographicsMenu();
			}
			else if (eventID == ToolbarCore.ViewingControlEvent.ObjectMapChanged)
			{
				// The product is hooked up and the image context connected before the data sources
				// and cine are touched.
				core.hookUpProduct();
				core.connectImageContext();
				// The thumbnail preference chooses which of the two data-source updates runs; the
				// other is never run.
				if (this.useThumbnail())
				{
					core.updateThumbnailBarDataSource();
				}
				else
				{
					core.updateLesionControls();
				}
				// Cine is attached to this control as its UI before stopping, so the stop updates
				// this toolbar's cine image.
				if (((lornevia.application.ui.viewingcontrols.ViewingControls)core).getCineCore() != null)
				{
					((lornevia.application.ui.viewingcontrols.ViewingControls)core).getCineCore().setUi(this);
					this.stopCine();
				}
				this.setupLinkListener();
				this.updateLinkMenu();
				// The correlation and scope menus depend on the viewpage objects, so they are
				// refreshed only once those exist.
				if (((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewpageObjects() != null)
				{
					this.updateCorrelationMenu();
					this.updateScopeMenu();
				}
			}
			else if (eventID == ToolbarCore.ViewingControlEvent.UserChanged)
			{
				// Same as handleUserChanged, but without the registration user id update.
				core.updateInteractions();
				this.updateInteractions();
			}
			else if (eventID == ToolbarCore.ViewingControlEvent.CloseAllDialogs)
			{
				// The dialogs are hidden rather than restyled; they keep their old colours until
				// shown again.
				if (tagBrowserDialog != null)
				{
					tagBrowserDialog.Hide();
				}
				if (wlPresetManager != null)
				{
					wlPresetManager.Hide();
				}
			}
		}

		/// <summary>
		/// Public path for a user change: the core rebuilds its interactions, the buttons are
		/// refreshed, and the registration user id is updated last.
		/// </summary>
		public virtual void handleUserChanged()
		{
			core.updateInteractions();
			this.updateInteractions();
			core.updateDataRegistrationUserId();
		}

		private void stopCine()
		{
			lornevia.application.imaging.utilities.CineControlCore cineCore = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getCineCore();
			// Stops only while playing, but the cine image is refreshed in every case so the
			// button matches the real state.
			if (cineCore != null && cineCore.getCinePlayStatus() == lornevia.data.media.Constants.CINE_PLAY_ON)
			{
				cineCore.stopCine();
			}
			this.updateCineImage();
		}

		/// <summary>
		/// Only sets Enabled to false. Later interaction and menu updates set Enabled from the
		/// core's state again for the tools they handle.
		/// </summary>
		private void disableControls()
		{
			string[] disabledControls = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getDisabledControls();
			if (disabledControls != null)
			{
				for (int i = 0; i < disabledControls.Length; i++)
				{
					// Names that have no button on this toolbar are skipped without error.
					ToolStripItem item = (ToolStripItem)toolMap.get(disabledControls[i]);
					if (item != null)
					{
						setEnabled(item, false);
					}
				}
			}
		}

		private void hideControls()
		{
			string[] hiddenControls = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getHiddenControls();
			if (hiddenControls != null)
			{
				for (int i = 0; i < hiddenControls.Length; i++)
				{
					ToolStripItem item = (ToolStripItem)toolMap.get(hiddenControls[i]);
					if (item != null)
					{
						// The hidden flag is kept alongside Visible because the menu updates check
						// it and skip hidden tools, so they are never re-enabled or re-checked.
						ButtonData buttonData = (ButtonData)item.Tag;
						buttonData.hidden = true;
						item.Visible = false;
					}
				}
			}
		}

		public virtual bool ViewerConnected(object viewer)
		{
			// Only FormsViewer instances are accepted; others are refused and the current viewer
			// is left as it was.
			if (viewer is FormsViewer)
			{
				m_viewer = (FormsViewer)viewer;
				Reset();
				return true;
			}
			return false;
		}

		public virtual void ViewerDisconnected(object viewer)
		{
			m_viewer = null;
			Reset();
		}

		private static string getResourceString(string key)
		{
			// Resources are loaded from the assembly of the mirror UI's toolbar, found by type name
			// (one assembly with this toolbar here).
			System.Type c = System.Type.GetType("lornevia.application.mirror.ui.viewingcontrols.ToolbarCLR");
			System.Reflection.Assembly assembly = Assembly.GetAssembly(c);
			// The locale manager is bound by name through ContextBroker on each call rather than
			// kept in a field.
			LocaleResourceManager localeResourceManager = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
			return localeResourceManager.getStringResource(assembly, "lornevia.application.mirror.ui.viewingcontrols.resources.UIviewingcontrolsRes", key);
		}

		private void change2DLayout(string layout)
		{
			if (updating2DLayout)
			{
				return;
			}
			// Stores the choice so that clicking the main layout button later reapplies it.
			previousLayout = layout;
			// The core applies the layout, and update2DLayoutMenu, run by onLayoutClick
			// afterwards, shows the new check.
			core.set2DLayout(layout);
		}

		private void changeSortComparator(string sortComparator)
		{
			if (updatingButtons)
			{
				return;
			}
			// The menu is refreshed at once so that the new comparator shows as checked.
			core.setSortComparator(sortComparator);
			this.updateSortOrderMenu();
		}

		private void changeSortOrder(string sortOrder)
		{
			if (updatingButtons)
			{
				return;
			}
			// Any string other than the ascending one, compared ignoring case, sets descending;
			// "ASCENDING" still counts as ascending.
			core.setSortOrder(string.Equals(AscendingSortOrder, sortOrder, StringComparison.OrdinalIgnoreCase));
			this.updateSortOrderMenu();
		}

		/// <summary>
		/// Applies the preset to every viewpage viewer showing the same data as the current one,
		/// not only the current viewer. The preset manager is left pointing at the last matching
		/// viewer.
		/// </summary>
		private void changeWLPreset(string preset)
		{
			lornevia.imaging.viewer.Viewer viewer = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewer();
			if (viewer == null)
			{
				return;
			}
			if (wlPresetManager != null)
			{
				// Assumes the viewpage objects map exists whenever a viewer does.
				java.util.Map viewpageObjects = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewpageObjects();
				java.util.Iterator it = viewpageObjects.values().iterator();
				while (it.hasNext())
				{
					object viewable = it.next();
					if (viewable is lornevia.imaging.viewer.Viewer)
					{
						lornevia.imaging.viewer.Viewer otherViewer = (lornevia.imaging.viewer.Viewer)viewable;
						if (lornevia.application.mirror.ui.viewingcontrols.ToolbarCore.isSameData(viewer, otherViewer))
						{
							wlPresetManager.setViewer(otherViewer);
							wlPresetManager.setWLPreset(preset);
						}
					}
				}
			}
		}

		private void manageWLPresets()
		{
			if (wlPresetManager != null)
			{
				// The listener is attached only while the modal dialog is open, so preset edits
				// rebuild the menu live and no listener remains afterwards.
				wlPresetManager.addPresetChangeListener(presetsChanged);
				wlPresetManager.ShowDialog();
				wlPresetManager.removePresetChangeListener(presetsChanged);
			}
		}

		private void changeDemographicsLevel(string annotLevelName)
		{
			core.setTextLevel(annotLevelName);
		}

		private void changeColourMap(string name)
		{
			// "Greyscale" is the menu's own entry added in configureColorMapMenu; it maps to an
			// empty colour map name rather than being passed on.
			if (name.Equals("Greyscale"))
			{
				name = "";
			}
			((lornevia.application.ui.viewingcontrols.ViewingControls)core).setColourMap(name);
		}

		private void cine()
		{
			CineControlCore cineCore = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getCineCore();
			// Assumes a cine core exists; unlike stopCine there is no null check here.
			int cinePlayStatus = cineCore.getCinePlayStatus();
			if (cinePlayStatus == lornevia.data.media.Constants.CINE_PLAY_OFF)
			{
				// Each start takes the current viewer as the cine model and updates the controller
				// point before play, so cine follows whichever viewer is current at that moment.
				cineCore.setCineModel(((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewer());
				core.updateCineControllerMemberPoint();
				cineCore.playCine();
			}
			else
			{
				cineCore.stopCine();
			}
			this.updateCineImage();
			// Tools are enabled again only once cine is off, read after the toggle so that it
			// reflects the new state.
			core.setCineToolsState(cineCore.getCinePlayStatus() == lornevia.data.media.Constants.CINE_PLAY_OFF);
		}

		private void setInteraction(string interactionName)
		{
			// The comparison ignores case, so choosing the current interaction again in another
			// case does nothing. A null name, as before any graphic or measure tool is picked, is
			// ignored.
			if (interactionName != null && !string.Equals(interactionName, ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getInteractionScheme().getCurrentInteraction(), StringComparison.OrdinalIgnoreCase))
			{
				currentInteraction = interactionName;
				((lornevia.application.ui.viewingcontrols.ViewingControls)core).getInteractionScheme().setCurrentInteraction(interactionName);
				// Remembers the last concrete draw or measure sub-tool so the parent split button
				// can resume it on a plain click.
				if (interactionName.StartsWith("graphicannotation.draw."))
				{
					previousGraphicAnnotation = interactionName;
				}
				else if (interactionName.StartsWith("graphicannotation.measure."))
				{
					previousMeasure = interactionName;
				}
			}
		}

		private void showPatientInfo()
		{
			// Each failure path shows a localised message, looked up by key, instead of opening
			// the tag browser.
			if (((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewer() == null)
			{
				MessageBox.Show(getResourceString("NoImageMsg"));
			}
			else
			{
				lornevia.imaging.viewer.Viewer.Cell currentCell = lornevia.application.imaging.utilities.ViewerInfo.getSelectedCell(((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewer());
				if (currentCell == null)
				{
					MessageBox.Show(getResourceString("NoViewPortMsg"));
				}
				else
				{
					lornevia.data.model.DataNode image = null;
					// The empty array gives toArray its element type, and the array it returns
					// replaces this one.
					lornevia.core.Pin[] pins = new lornevia.core.Pin[0];
					int count = 0;
					// Each data pin may supply an image at the selected cell; the first one found
					// is shown and the total is counted.
					pins = (lornevia.core.Pin[])((lornevia.core.Portal)((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewer()).port("#DataPort").pins().toArray(pins);
					if (pins != null)
					{
						for (int i = 0; i < pins.Length; i++)
						{
							// Pins with no wire are skipped, so an unconnected data pin adds
							// nothing to the count.
							lornevia.data.DataView data = (lornevia.data.DataView)pins[i].wire();
							if (data == null)
							{
								continue;
							}
							lornevia.data.model.DataNode node = data.image(currentCell.getDataPoint());
							if (node != null)
							{
								// The count and the first image are tracked separately, so two
								// matches can be refused below even though the first has been
								// kept.
								++count;
								if (image == null)
								{
									image = node;
								}
							}
						}
					}
					// More than one image at the cell is refused rather than picking one.
					if (count > 1)
					{
						MessageBox.Show(getResourceString("OneImageMsg"));
					}
					else if (image != null)
					{
						// The tag browser is created once and reused, its template model set only
						// on creation.
						if (tagBrowserDialog == null)
						{
							tagBrowserDialog = new TagBrowserDialogCLR();
							tagBrowserDialog.setModel(TagBrowser.Model.template());
						}
						// The tree is extracted before the null check, because extraction can
						// itself yield null.
						image = TreeBuilder.extractPSSITree(image, false);
						if (image == null)
						{
							MessageBox.Show(getResourceString("UnableDialogMsg"));
						}
						else
						{
							tagBrowserDialog.setSource((lornevia.data.model.DataSet)image);
							tagBrowserDialog.ShowDialog((IWin32Window)this);
						}
					}
					else
					{
						MessageBox.Show(getResourceString("NoImageMsg"));
					}
				}
			}
		}

		private void changeLinkPolicy(int policy)
		{
			core.setLinkPolicy(policy);
		}

		private ToolStripItem getInteractionTool(string interaction)
		{
			return (ToolStripItem)toolMap.get(interaction);
		}

		/// <summary>
		/// mode is the media PRINT_MODE or SAVE_MODE value passed in from onCommandClick; without a
		/// view page, only an error is logged.
		/// </summary>
		private void captureImages(int mode)
		{
			object vp = core.getViewPage();
			if (vp != null)
			{
				PrintUtils.openFilmComposer(mode, vp, core.getProduct());
			}
			else
			{
				logger.error("ViewPage not connected to the toolbar");
			}
		}

		private void setupLinkListener()
		{
			// Detaches from the old model before taking the new one so that a replaced model does
			// not keep notifying this toolbar.
			if (syncScrollerModel != null)
			{
				syncScrollerModel.removeListener(syncScrollerModelSink);
			}
			syncScrollerModel = core.getSyncScrollerModel();
			if (syncScrollerModel != null)
			{
				syncScrollerModel.addListener(syncScrollerModelSink);
			}
		}

		/// <summary>
		/// Reads the size, colours and image folder from preferences and pushes the colours down to
		/// the strip and the context menus, and through the item overload to each top-level tool
		/// and its nested entries.
		/// </summary>
		private void updateAppearance()
		{
			// The size is read against ToolbarCLR itself, while the colours and folder use
			// GetType(), so a subclass keeps the base size preference but may have its own
			// colours.
			int buttonSize = lornevia.util.Preference.getInt(java.lang.Class.FromType(typeof(ToolbarCLR)), BUTTON_SIZE_PREFERENCE, BUTTON_SIZE_DEFAULT);

			// Colour names come from preferences and go through Color.FromName; an unknown name
			// gives a colour with zero components rather than an error.
			buttonTextColour = System.Drawing.Color.FromName(lornevia.util.Preference.getString(java.lang.Class.FromType(GetType()), "TextColour", "red"));
			buttonBackColour = System.Drawing.Color.FromName(lornevia.util.Preference.getString(java.lang.Class.FromType(GetType()), "BackgroundColour", "black"));

			imagesDir = lornevia.application.core.utilities.Locator.getAbsolutePath(lornevia.util.Preference.getString(java.lang.Class.FromType(GetType()), IMAGES_DIR_PREFERENCE, IMAGES_DIR_DEFAULT));

			// A trailing slash is ensured because image paths are formed by plain string
			// concatenation with the prefix.
			if (!imagesDir.EndsWith("/"))
			{
				imagesDir = imagesDir + "/";
			}

			// The strip takes the background and text colours and is sized to one button high.
			tsToolbar.BackColor = buttonBackColour;
			tsToolbar.ForeColor = buttonTextColour;
			tsToolbar.Height = buttonSize;
			this.BackColor = buttonBackColour;
			// The control's ForeColor is set to the background colour, not the text colour; only
			// the strip and items use the text colour.
			this.ForeColor = buttonBackColour;
			// Images are scaled to the square button size, and the SizeToFit set on each item in
			// the overload below works from this.
			tsToolbar.ImageScalingSize = new Size(buttonSize, buttonSize);

			this.updateAppearance(cmsAddGraphic);
			this.updateAppearance(cmsColorMap);
			this.updateAppearance(cmsCorrelate);
			this.updateAppearance(cmsDemographics);
			this.updateAppearance(cmsGreyScale);
			this.updateAppearance(cmsLayout);
			this.updateAppearance(cmsLinkViewers);
			this.updateAppearance(cmsMeasure);
			this.updateAppearance(cmsTellerenContours);
			this.updateAppearance(cmsScope);
			this.updateAppearance(cmsSortOrder);
			IEnumerator items = tsToolbar.Items.GetEnumerator();
			items.Reset();
			while (items.MoveNext())
			{
				ToolStripItem item = (ToolStripItem)items.Current;
				this.updateAppearance(item);
			}
		}

		private void updateAppearance(ContextMenuStrip strip)
		{
			// Context menus take only the colours here; their entries get colours through the
			// recursion over the toolbar's split and drop-down buttons.
			strip.BackColor = buttonBackColour;
			strip.ForeColor = buttonTextColour;
		}

		private void updateAppearance(ToolStripItem item)
		{
			item.BackColor = buttonBackColour;
			item.ForeColor = buttonTextColour;
			item.ImageScaling = ToolStripItemImageScaling.SizeToFit;
			// Recurses into drop-down items so that nested menu entries get the same colours.
			if (item is ToolStripDropDownButton || item is ToolStripSplitButton)
			{
				IEnumerator items = null;
				if (item is ToolStripDropDownButton)
				{
					items = ((ToolStripDropDownButton)item).DropDownItems.GetEnumerator();
				}
				else if (item is ToolStripSplitButton)
				{
					items = ((ToolStripSplitButton)item).DropDownItems.GetEnumerator();
				}
				items.Reset();
				while (items.MoveNext())
				{
					ToolStripItem subItem = (ToolStripItem)items.Current;
					this.updateAppearance(subItem);
				}
			}
		}

		/// <summary>
		/// Sets each top-level tool's Up or Down image from its current checked state; entries
		/// inside drop-downs are not visited here.
		/// </summary>
		public virtual void setupImages()
		{
			ToolStripItemCollection items = tsToolbar.Items;
			IEnumerator enumerator = items.GetEnumerator();
			while (enumerator.MoveNext())
			{
				ToolStripItem item = (ToolStripItem)enumerator.Current;
				updateImage(item, getChecked(item));
			}
		}

		/// <summary>
		/// Replaces each stock split and drop-down button with the custom subclass that draws the
		/// arrow and checked state, in place at the same index.
		/// </summary>
		private void convertButtons()
		{
			// Layout is suspended for the whole swap and resumed once at the end.
			tsToolbar.SuspendLayout();
			// RemoveAt followed by Insert at the same index keeps the count and positions, so the
			// loop moves on to the next original item.
			for (int i = 0; i < tsToolbar.Items.Count; i++)
			{
				ToolStripItem item = tsToolbar.Items[i];
				if (item is ToolStripSplitButton)
				{
					ToolStripSplitButton origItem = (ToolStripSplitButton)item;
					ToolStripSplitButtonEx convertItem = new ToolStripSplitButtonEx(this);

					string name = origItem.Name;
					// The original is renamed first so that the name can move to the new item
					// without two items sharing it.
					origItem.Name = "old" + i;
					convertItem.Name = name;

					// The Tag is still the designer string at this point, because the constructor
					// runs setupToolMaps after this conversion.
					convertItem.Tag = origItem.Tag;
					convertItem.Text = origItem.Text;
					convertItem.ToolTipText = origItem.ToolTipText;
					convertItem.ImageScaling = origItem.ImageScaling;
					convertItem.ImageAlign = origItem.ImageAlign;
					convertItem.Font = origItem.Font;
					convertItem.Enabled = origItem.Enabled;
					convertItem.DisplayStyle = origItem.DisplayStyle;
					convertItem.BackColor = origItem.BackColor;
					convertItem.AutoToolTip = origItem.AutoToolTip;
					convertItem.AutoSize = origItem.AutoSize;
					convertItem.Alignment = origItem.Alignment;
					// Only the split button gets a handler here; the drop-down replacement loses
					// its Click handler, so clicking the button face does nothing.
					convertItem.ButtonClick += new System.EventHandler(onToolbarClick);

					// The drop-down is detached from the old item and its owner links are cleared
					// before it is given to the new one, so it is not still tied to the removed
					// item.
					ToolStripDropDown oldDropDown = origItem.DropDown;
					// An empty drop-down rather than none: Mono's ToolStripDropDownItem takes no null.
					origItem.DropDown = new ToolStripDropDownMenu();
					oldDropDown.Parent = null;
					oldDropDown.OwnerItem = null;
					convertItem.DropDown = oldDropDown;

					tsToolbar.Items.RemoveAt(i);
					tsToolbar.Items.Insert(i, convertItem);
					// The fields must point at the replacement, or later updates would act on the
					// removed items; anything not matched here keeps its old reference.
					if (origItem == tsbAddGraphic)
					{
						tsbAddGraphic = convertItem;
					}
					else if (origItem == tsbMeasure)
					{
						tsbMeasure = convertItem;
					}
					else if (origItem == tsbLinkViewers)
					{
						tsbLinkViewers = convertItem;
					}
					else if (origItem == tsbGreyScale)
					{
						tsbGreyScale = convertItem;
					}
					else if (origItem == tsbCorrelate)
					{
						tsbCorrelate = convertItem;
					}
					else if (origItem == tsbLayout)
					{
						tsbLayout = convertItem;
					}
					else if (origItem == tsbTellerenContours)
					{
						tsbTellerenContours = convertItem;
					}
				}
				else if (item is ToolStripDropDownButton)
				{
					ToolStripDropDownButton origItem = (ToolStripDropDownButton)item;
					ToolStripDropDownButtonEx convertItem = new ToolStripDropDownButtonEx(this);

					string name = origItem.Name;
					origItem.Name = "old" + i;
					convertItem.Name = name;

					convertItem.Tag = origItem.Tag;
					convertItem.Text = origItem.Text;
					convertItem.ToolTipText = origItem.ToolTipText;
					convertItem.ImageScaling = origItem.ImageScaling;
					convertItem.ImageAlign = origItem.ImageAlign;
					convertItem.Font = origItem.Font;
					convertItem.Enabled = origItem.Enabled;
					convertItem.DisplayStyle = origItem.DisplayStyle;
					convertItem.BackColor = origItem.BackColor;
					convertItem.AutoToolTip = origItem.AutoToolTip;
					convertItem.AutoSize = origItem.AutoSize;
					convertItem.Alignment = origItem.Alignment;
					ToolStripDropDown oldDropDown = origItem.DropDown;
					// An empty drop-down rather than none: Mono's ToolStripDropDownItem takes no null.
					origItem.DropDown = new ToolStripDropDownMenu();
					oldDropDown.Parent = null;
					oldDropDown.OwnerItem = null;
					convertItem.DropDown = oldDropDown;

					tsToolbar.Items.RemoveAt(i);
					tsToolbar.Items.Insert(i, convertItem);
					// Matches the old item by reference to retarget the field, as in the split
					// button branch.
					if (origItem == tsbColorMap)
					{
						tsbColorMap = convertItem;
					}
					else if (origItem == tsbDemographics)
					{
						tsbDemographics = convertItem;
					}
					else if (origItem == tsbScope)
					{
						tsbScope = convertItem;
					}
					else if (origItem == tsbSortOrder)
					{
						tsbSortOrder = convertItem;
					}
				}
			}
			tsToolbar.ResumeLayout();
		}

		private void setupToolMaps()
		{
			// Both maps are rebuilt from scratch, so calling this twice does not duplicate
			// entries.
			toolMap.clear();
			interactionTools.clear();
			IEnumerator items = tsToolbar.Items.GetEnumerator();
			items.Reset();
			while (items.MoveNext())
			{
				ToolStripItem item = (ToolStripItem)items.Current;
				// Each top-level item is visited together with its drop-down entries, depth first.
				this.setupToolMaps(item);
			}
		}

		private void setupToolMaps(ToolStripItem item)
		{
			if (item is ToolStripSeparator)
			{
				return;
			}
			// Tags start as strings from the designer and become ButtonData on first pass; later
			// passes see ButtonData and keep it.
			if (item.Tag is string)
			{
				item.Tag = new ButtonData(this, (string)item.Tag);
			}
			ButtonData id = (ButtonData)item.Tag;
			// A null Tag, as on an item without a tag string, adds nothing to the maps.
			if (id != null)
			{
				if (id.action != null)
				{
					// Keyed by action, so two items with the same action keep only the last one
					// visited.
					toolMap.put(id.action, item);
				}
				if (id.actionType == ActionType.INTERACTION)
				{
					interactionTools.add(item);
				}
			}
			if (item is ToolStripDropDownButton || item is ToolStripSplitButton)
			{
				IEnumerator dropDup = null;
				if (item is ToolStripDropDownButton)
				{
					dropDup = ((ToolStripDropDownButton)item).DropDownItems.GetEnumerator();
				}
				else if (item is ToolStripSplitButton)
				{
					dropDup = ((ToolStripSplitButton)item).DropDownItems.GetEnumerator();
				}
				dropDup.Reset();
				while (dropDup.MoveNext())
				{
					ToolStripItem subItem = (ToolStripItem)dropDup.Current;
					this.setupToolMaps(subItem);
					// The Tag is read after the recursive call, which has by then turned a string
					// tag into ButtonData.
					id = (ButtonData)subItem.Tag;
					if (id != null)
					{
						// Each sub-item records its button so that enabling a sub-item can update
						// the parent.
						id.parent = item;
					}
				}
			}
		}

		/// <summary>
		/// Runs from setModel after the core holds the model. Appearance comes before the menus so
		/// that items built by createMenuItem take the new colours.
		/// </summary>
		private void configureToolbar()
		{
			// The folder is worked out here and again in updateAppearance in the same way, so both
			// reach the same value.
			imagesDir = lornevia.application.core.utilities.Locator.getAbsolutePath(lornevia.util.Preference.getString(java.lang.Class.FromType(GetType()), IMAGES_DIR_PREFERENCE, IMAGES_DIR_DEFAULT));
			if (!imagesDir.EndsWith("/"))
			{
				imagesDir = imagesDir + "/";
			}
			this.updateAppearance();
			this.configure2DLayoutMenu();
			this.configureColorMapMenu();
			this.configureDemographicsMenu();
			this.configureGreyScaleMenu();
			this.configureSortOrderMenu();
		}

		/// <summary>
		/// Items made here are registered in the tool maps at once, so they need no setupToolMaps
		/// pass; the name is the action so it matches map keys.
		/// </summary>
		private ToolStripItem createMenuItem(string text, string tag)
		{
			// For text "Bone" and tag "cmd/greyscale@Bone", the item is a command named
			// "greyscale@Bone" and is keyed so in toolMap. A name holding a slash would split, and
			// the part after the slash would become the group.
			ToolStripMenuItem item = new ToolStripMenuItem();
			ButtonData id = new ButtonData(this, tag);
			item.Name = id.action;
			item.Tag = id;
			item.Text = text;
			item.DisplayStyle = ToolStripItemDisplayStyle.Text;
			item.BackColor = buttonBackColour;
			item.ForeColor = buttonTextColour;
			item.Click += new System.EventHandler(onToolbarClick);
			toolMap.put(id.action, item);
			if (id.actionType == ActionType.INTERACTION)
			{
				interactionTools.add(item);
			}
			return item;
		}

		/// <summary>
		/// Removes the item from the lookups only; removing it from its menu is left to the caller.
		/// </summary>
		private void deleteButton(ToolStripItem item)
		{
			// Assumes the item carries a ButtonData Tag.
			ButtonData id = (ButtonData)item.Tag;
			toolMap.remove(id.action);
			if (id.actionType == ActionType.INTERACTION)
			{
				interactionTools.remove(item);
			}
		}

		private void configureGreyScaleMenu()
		{
			if (core == null || wlPresetManager == null)
			{
				return;
			}
			{
				// Iterates backwards so that removals do not shift the items still to be visited.
				// Only generated items, whose action contains "@", are removed; fixed entries and
				// separators stay.
				for (int n = tsbGreyScale.DropDownItems.Count - 1; n >= 0; --n)
				{
					ToolStripItem item = tsbGreyScale.DropDownItems[n];
					if (item is ToolStripSeparator)
					{
						continue;
					}
					ButtonData id = (ButtonData)item.Tag;
					if (id.action.IndexOf("@") >= 0)
					{
						// The item is taken out of the menu and then out of toolMap and
						// interactionTools.
						tsbGreyScale.DropDownItems.RemoveAt(n);
						this.deleteButton(item);
					}
				}
			}
			ViewerInfo viewerInfo = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewerInfo();
			string modality = lornevia.application.imaging.utilities.ViewerInfo.getModality(((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewer());
			// The manager is pointed at the viewer and modality before updatePresets, so
			// updatePresets works from them.
			wlPresetManager.setViewer(((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewer());
			wlPresetManager.setModality(modality);
			wlPresetManager.updatePresets();
			string[] wlPresets = wlPresetManager.getWLPresets();
			for (int i = 0; i < wlPresets.Length; i++)
			{
				ToolStripItem item = this.createMenuItem(wlPresets[i], "cmd/greyscale@" + wlPresets[i]);
				// Presets are inserted at the top, ahead of the fixed separator and edit and auto
				// entries, keeping the order of the returned array.
				tsbGreyScale.DropDownItems.Insert(i, item);
			}
		}

		private void configureDemographicsMenu()
		{
			if (core == null)
			{
				return;
			}
			{
				// Same backward removal as the window/level menu: only entries whose action
				// contains "@" are removed.
				for (int n = tsbDemographics.DropDownItems.Count - 1; n >= 0; --n)
				{
					ToolStripItem item = tsbDemographics.DropDownItems[n];
					if (item is ToolStripSeparator)
					{
						continue;
					}
					ButtonData id = (ButtonData)item.Tag;
					if (id.action.IndexOf("@") >= 0)
					{
						tsbDemographics.DropDownItems.RemoveAt(n);
						this.deleteButton(item);
					}
				}
			}
			string[] demographics = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getDemographics();
			// An empty or missing list disables the button and leaves its menu empty.
			if (demographics == null || demographics.Length == 0)
			{
				this.setEnabled(tsbDemographics, false);
				return;
			}
			// Each level becomes a "demographics@name" entry, appended after any fixed entries.
			for (int i = 0; i < demographics.Length; i++)
			{
				ToolStripItem item = this.createMenuItem(demographics[i], "cmd/demographics@" + demographics[i]);
				tsbDemographics.DropDownItems.Add(item);
			}
			this.setEnabled(tsbDemographics, true);
		}

		private void configureColorMapMenu()
		{
			if (core == null)
			{
				return;
			}
			// Each entry is removed from the maps and then the menu is cleared, so fixed entries
			// do not survive here as they do in the other menus.
			IEnumerator items = tsbColorMap.DropDownItems.GetEnumerator();
			items.Reset();
			while (items.MoveNext())
			{
				this.deleteButton((ToolStripItem)items.Current);
			}
			tsbColorMap.DropDownItems.Clear();
			// Assumes the core returns an array, possibly empty, rather than null.
			string[] colourMaps = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getColourMaps();
			// The Greyscale entry is added only when at least one colour map exists, so with none
			// the menu is left empty.
			if (colourMaps.Length > 0)
			{
				ToolStripItem item = this.createMenuItem("Greyscale", "cmd/colormap@Greyscale");
				tsbColorMap.DropDownItems.Add(item);
				for (int i = 0; i < colourMaps.Length; i++)
				{
					item = this.createMenuItem(colourMaps[i], "cmd/colormap@" + colourMaps[i]);
					tsbColorMap.DropDownItems.Add(item);
				}
			}
		}

		private void configure2DLayoutMenu()
		{
			{
				for (int n = tsbLayout.DropDownItems.Count - 1; n >= 0; --n)
				{
					ToolStripItem item = tsbLayout.DropDownItems[n];
					if (item is ToolStripSeparator)
					{
						continue;
					}
					ButtonData id = (ButtonData)item.Tag;
					if (id.action.IndexOf("@") >= 0)
					{
						tsbLayout.DropDownItems.RemoveAt(n);
						this.deleteButton(item);
					}
				}
			}

			// Unlike the other configure methods, this one does not check for a null core.
			string[] layouts = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getLayouts();
			// Each layout name becomes a "layout@name" entry, placed after the fixed apply-to-all,
			// maximise and separator entries.
			for (int i = 0; i < layouts.Length; i++)
			{
				ToolStripItem item = this.createMenuItem(layouts[i], "cmd/layout@" + layouts[i]);
				tsbLayout.DropDownItems.Add(item);
			}
		}

		private void configureSortOrderMenu()
		{
			if (core == null)
			{
				return;
			}
			{
				for (int n = tsbSortOrder.DropDownItems.Count - 1; n >= 0; --n)
				{
					ToolStripItem item = tsbSortOrder.DropDownItems[n];
					if (item is ToolStripSeparator)
					{
						continue;
					}
					ButtonData id = (ButtonData)item.Tag;
					if (id.action.IndexOf("@") >= 0)
					{
						tsbSortOrder.DropDownItems.RemoveAt(n);
						this.deleteButton(item);
					}
				}
			}
			// Each comparator is shown by its description but keeps the raw comparator in its
			// action, so changeSortComparator receives the raw value.
			string[] sortComparators = core.getSortComparators();
			for (int i = 0; i < sortComparators.Length; i++)
			{
				ToolStripItem item = this.createMenuItem(core.getComparatorDescription(sortComparators[i]), "cmd/sortorder@" + sortComparators[i]);
				tsbSortOrder.DropDownItems.Add(item);
			}
		}

		public virtual void updateImage(ToolStripItem item, bool @checked)
		{
			ButtonData id = (ButtonData)item.Tag;
			if (id == null || id.imagePrefix == null)
			{
				return;
			}

			// The cine button's image depends on the play state rather than the checked flag, so
			// it has its own path.
			if (id.action.Equals("cine"))
			{
				this.updateCineImage();
			}
			else
			{
				// Image files are named by prefix and state, for example "WL_Down.png" when
				// checked and "WL_Up.png" otherwise.
				string fileName = imagesDir + id.imagePrefix + (@checked? "_Down.png": "_Up.png");
				setImage(item, fileName);
			}
		}

		public virtual void setEnabled(ToolStripItem item, bool enabled)
		{
			// Writing only on a change avoids needless repaints.
			if (item.Enabled != enabled)
			{
				item.Enabled = enabled;
			}
		}

		/// <summary>
		/// A name missing from toolMap passes null on, and the Tag read in the overload below then
		/// raises.
		/// </summary>
		public virtual void setChecked(string name, bool @checked)
		{
			ToolStripItem item = (ToolStripItem)toolMap.get(name);
			setChecked(item, @checked);
		}

		private bool getChecked(string name)
		{
			ToolStripItem item = (ToolStripItem)toolMap.get(name);
			return this.getChecked(item);
		}

		/// <summary>
		/// Sets the Checked flag where the item type has one; for tools with images it then swaps
		/// the image and the back colour.
		/// </summary>
		public virtual void setChecked(ToolStripItem item, bool @checked)
		{
			if (item is ToolStripMenuItem)
			{
				((ToolStripMenuItem)item).Checked = @checked;
			}
			else if (item is ToolStripSplitButtonEx)
			{
				((ToolStripSplitButtonEx)item).Checked = @checked;
			}
			// Items without an image prefix, such as text menu entries, carry their state only in
			// the Checked flag.
			ButtonData id = (ButtonData)item.Tag;
			if (id.imagePrefix == null)
			{
				return;
			}
			if (@checked)
			{
				// Both states update the image; unchecking also restores the back colour.
				updateImage(item, @checked);
				item.BackColor = buttonPressedBackColour;
			}
			else
			{
				updateImage(item, @checked);
				item.BackColor = buttonBackColour;
			}
		}

		private bool getChecked(ToolStripItem item)
		{
			if (item is ToolStripMenuItem)
			{
				return ((ToolStripMenuItem)item).Checked;
			}
			if (item is ToolStripSplitButtonEx)
			{
				return ((ToolStripSplitButtonEx)item).Checked;
			}
			// Plain buttons have no Checked property, so the pressed back colour stands in for it;
			// a theme whose pressed colour equals the normal one would report every button as
			// checked.
			return item.BackColor.Equals(buttonPressedBackColour);
		}

		/// <summary>
		/// Clears each entry of a context menu through setChecked.
		/// </summary>
		private void unselectTools(ContextMenuStrip menu)
		{
			IEnumerator items = menu.Items.GetEnumerator();
			items.Reset();
			while (items.MoveNext())
			{
				ToolStripItem item = (ToolStripItem)items.Current;
				setChecked(item, false);
			}
		}

		/// <summary>
		/// Rebuilds the demographics menu, rechecks the presets with a forced reload, refreshes the
		/// rest of the toolbar, attaches the sync scroller listener and lets the core record
		/// pre-cine states. setModel runs it last.
		/// </summary>
		private void updateAll()
		{
			this.configureDemographicsMenu();
			this.updateGreyScaleMenu(false, true, true);
			this.updateToolbar();
			this.setupLinkListener();
			core.getPreCineInteractionStates();
		}

		/// <summary>
		/// Refreshes each menu and then the interaction tools; it changes checks and enabled states
		/// but rebuilds no menu.
		/// </summary>
		private void updateToolbar()
		{
			this.update2DLayoutMenu();
			this.updateColorMapMenu();
			this.updateDemographicsMenu();
			this.updateScopeMenu();
			this.updateLinkMenu();
			this.updateSortOrderMenu();
			this.updateInteractions();
		}

		/// <summary>
		/// auto marks that an auto window/level was just applied, checks lets the auto entry be
		/// checked, and reset forces the presets and menu to be reloaded even when the modality is
		/// unchanged.
		/// </summary>
		private void updateGreyScaleMenu(bool auto, bool checks, bool reset)
		{
			if (core == null || wlPresetManager == null)
			{
				return;
			}
			string modality = wlPresetManager.getModality();
			ViewerInfo viewerInfo = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewerInfo();
			string newModality = lornevia.application.imaging.utilities.ViewerInfo.getModality(((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewer());
			if (!modality.Equals(newModality) || reset)
			{
				wlPresetManager.setViewer(((lornevia.application.ui.viewingcontrols.ViewingControls)core).getViewer());
				wlPresetManager.setModality(newModality);
				wlPresetManager.updatePresets();
				this.configureGreyScaleMenu();
			}
			string currentPreset = wlPresetManager.getCurrentPreset();
			ToolStripItem item;
			// For a current preset "Bone", the entry made from "cmd/greyscale@Bone" is checked and
			// each other generated entry is cleared.
			string compare = "greyscale@" + currentPreset;
			for (int i = 0; i < tsbGreyScale.DropDownItems.Count; i++)
			{
				item = tsbGreyScale.DropDownItems[i];
				if (item is ToolStripSeparator)
				{
					continue;
				}
				ButtonData id = (ButtonData)item.Tag;
				if (id.action.IndexOf("@") < 0)
				{
					continue;
				}
				setChecked(item, id.action.Equals(compare));
			}
			// The auto entry stays checked only right after an auto window/level was applied; any
			// other update clears it.
			item = (ToolStripItem)toolMap.get("greyscale.auto");
			this.setChecked(item, checks && auto);
		}

		private void updateInteractionEnabled(string name)
		{
			ToolStripItem item = (ToolStripItem)toolMap.get(name);
			if (item == null)
			{
				return;
			}
			ButtonData id = (ButtonData)item.Tag;
			bool enabled = core.isInteractionEnabled(name);
			// The parent is enabled before the child so that an enabled child is never shown under
			// a disabled parent; on disabling, the parent stays enabled only if some sibling still
			// is.
			if (enabled && id.parent != null)
			{
				setEnabled(id.parent, true);
			}
			setEnabled(item, enabled);
			if (!enabled && id.parent != null)
			{
				this.updateParentEnabled(id.parent);
			}
		}

		/// <summary>
		/// Enables the parent as soon as one of its entries is enabled; when none is, the parent is
		/// disabled.
		/// </summary>
		private void updateParentEnabled(ToolStripItem parent)
		{
			ToolStripItemCollection items = null;
			if (parent is ToolStripSplitButton)
			{
				ToolStripSplitButton splitButton = (ToolStripSplitButton)parent;
				items = splitButton.DropDownItems;
			}
			else if (parent is ToolStripDropDownButton)
			{
				ToolStripDropDownButton dropDownButton = (ToolStripDropDownButton)parent;
				items = dropDownButton.DropDownItems;
			}
			if (items == null)
			{
				return;
			}
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].Enabled == true)
				{
					setEnabled(parent, true);
					return;
				}
			}
			setEnabled(parent, false);
		}

		private void updateInteractions()
		{
			if (core == null || ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getInteractionScheme() == null)
			{
				return;
			}
			// The current interaction is read from the scheme first, because the three menu
			// updates below compare against it.
			currentInteraction = ((lornevia.application.ui.viewingcontrols.ViewingControls)core).getInteractionScheme().getCurrentInteraction();
			this.updateGraphicMenu();
			this.updateMeasureMenu();
			this.updateCorrelationMenu();
			// Every name in this list must be in the tool map; a missing one raises on the Tag
			// access.
			string[] tools = new string[]{"magnification.glass", "recist.drawtarget", "crosshair.drawtarget", "lesion.drawnontarget", "displayedarea.pan", "displayedarea.zoom", "pixelvalue.report", "registration.rotate", "registration.pan", "registration.point", "volume.tilt", "greyscale.wl", "pushtool"};
			for (int i = 0; i < tools.Length; i++)
			{
				ToolStripItem item = (ToolStripItem)toolMap.get(tools[i]);
				ButtonData id = (ButtonData)item.Tag;
				setChecked(item, id.action.Equals(currentInteraction));
				// A tool is enabled when the core allows its interaction and, if the tool has a
				// group, allows that group too; the magnifier, in group "Top", needs both checks
				// to pass.
				bool enabled = core.isInteractionEnabled(id.action) && ((id.group == null) || core.isInteractionGroupEnabled(id.group));
				setEnabled(item, enabled);
			}
		}

		private void updateGraphicMenu()
		{
			// Both graphic menus are looked up by action and cast to ToolStripSplitButton; a
			// hidden menu is left untouched.
			ToolStripSplitButton tool = (ToolStripSplitButton)toolMap.get("telleren.graphicannotation.draw");
			ButtonData id = (ButtonData)tool.Tag;
			if (!id.hidden)
			{
				bool groupEnabled = core.isInteractionGroupEnabled("Contours");
				bool isChecked = false;
				bool enabled = false;
				IEnumerator items = tool.DropDownItems.GetEnumerator();
				items.Reset();
				while (items.MoveNext())
				{
					ToolStripItem item = (ToolStripItem)items.Current;
					if (item is ToolStripSeparator)
					{
						continue;
					}
					id = (ButtonData)item.Tag;
					// Telleren sub-items are named with a "telleren." prefix but drive the base
					// interaction, so the prefix is dropped before comparing and checking.
					string interact = id.action.Substring("telleren.".Length);
					setChecked(item, interact.Equals(currentInteraction));
					if (interact.Equals(currentInteraction))
					{
						isChecked = true;
					}
					setEnabled(item, core.isInteractionEnabled(interact) && groupEnabled);
					enabled = enabled || item.Enabled;
				}
				// The parent is checked when any entry matches the current interaction, and
				// enabled when any entry is enabled.
				setChecked(tool, isChecked);
				setEnabled(tool, enabled);
			}

			tool = (ToolStripSplitButton)toolMap.get("graphicannotation.draw");
			id = (ButtonData)tool.Tag;
			if (!id.hidden)
			{
				bool groupEnabled = core.isInteractionGroupEnabled("GraphicAnnot");
				bool isChecked = false;
				bool enabled = false;
				IEnumerator items = tool.DropDownItems.GetEnumerator();
				items.Reset();
				while (items.MoveNext())
				{
					ToolStripItem item = (ToolStripItem)items.Current;
					if (item is ToolStripSeparator)
					{
						continue;
					}
					id = (ButtonData)item.Tag;
					setChecked(item, id.action.Equals(currentInteraction));
					if (id.action.Equals(currentInteraction))
					{
						isChecked = true;
					}
					setEnabled(item, core.isInteractionEnabled(id.action) && groupEnabled);
					// Hidden sub-items do not count towards enabling the parent, unlike the
					// Telleren menu above.
					enabled = enabled || (item.Enabled && !id.hidden);
				}
				setChecked(tool, isChecked);
				setEnabled(tool, enabled);
			}
		}

		private void updateMeasureMenu()
		{
			// Unlike the graphic menus, this menu has no hidden test.
			bool groupEnabled = core.isInteractionGroupEnabled("Measure");
			ToolStripSplitButton tool = (ToolStripSplitButton)toolMap.get("graphicannotation.measure");
			bool isChecked = false;
			bool enabled = false;
			IEnumerator items = tool.DropDownItems.GetEnumerator();
			items.Reset();
			while (items.MoveNext())
			{
				// This menu has no separators, so each item's Tag is cast without a check.
				ToolStripItem item = (ToolStripItem)items.Current;
				ButtonData id = (ButtonData)item.Tag;
				setChecked(item, id.action.Equals(currentInteraction));
				if (id.action.Equals(currentInteraction))
				{
					isChecked = true;
				}
				setEnabled(item, core.isInteractionEnabled(id.action) && groupEnabled);
				enabled = enabled || item.Enabled;
			}
			setChecked(tool, isChecked);
			setEnabled(tool, enabled);
		}

		private void updateDemographicsMenu()
		{
			// For a text level "Full", the entry with action "demographics@Full" is checked and
			// the others are cleared.
			string compare = "demographics@" + core.getTextLevel();
			for (int i = 0; i < tsbDemographics.DropDownItems.Count; i++)
			{
				ToolStripItem item = tsbDemographics.DropDownItems[i];
				if (item is ToolStripSeparator)
				{
					continue;
				}
				ButtonData id = (ButtonData)item.Tag;
				setChecked(item, compare.Equals(id.action));
			}
		}

		/// <summary>
		/// Enables maximise from the core but shows it unchecked in every case.
		/// </summary>
		private void updateMaximizeViewer()
		{
			ToolStripItem tool = (ToolStripItem)toolMap.get("layout.maximize");
			setEnabled(tool, core.getMaximizeViewerAllowed());
			setChecked(tool, false);
		}

		private void updateCorrelationMenu()
		{
			ToolStripItem tool = (ToolStripItem)toolMap.get("telleren.coordinateprober.query");
			if (tool != null)
			{
				ButtonData id = (ButtonData)tool.Tag;
				if (!id.hidden)
				{
					// Both probe buttons follow the same base interaction, so the Telleren one is
					// enabled and checked by "coordinateprober.query" rather than by its own
					// action.
					bool enabled = core.isInteractionEnabled("coordinateprober.query") && (id.group == null || core.isInteractionGroupEnabled(id.group));
					setEnabled(tool, enabled);
					setChecked(tool, "coordinateprober.query".Equals(currentInteraction));
				}
			}
			tool = (ToolStripItem)toolMap.get("coordinateprober.query");
			if (tool != null)
			{
				ButtonData id = (ButtonData)tool.Tag;
				if (!id.hidden)
				{
					bool enabled = core.isInteractionEnabled("coordinateprober.query") && (id.group == null || core.isInteractionGroupEnabled(id.group));
					setEnabled(tool, enabled);
					setChecked(tool, "coordinateprober.query".Equals(currentInteraction));
					// The 2D correlation entry is checked from the core flag, but only while the
					// standard probe tool is shown.
					tool = (ToolStripItem)toolMap.get("correlate2d");
					if (tool != null)
					{
						setChecked(tool, core.get2DCorrelation());
					}
				}
			}
		}

		/// <summary>
		/// The "scope.allimages" entry stands for the core scope "all". The comparison ignores
		/// case, and tools missing from the map are skipped.
		/// </summary>
		private void updateScopeMenu()
		{
			string scope = core.getScope();
			ToolStripItem tool = (ToolStripItem)toolMap.get("scope.none");
			if (tool != null)
			{
				setChecked(tool, string.Equals(scope, "none", StringComparison.OrdinalIgnoreCase));
			}
			tool = (ToolStripItem)toolMap.get("scope.series");
			if (tool != null)
			{
				setChecked(tool, string.Equals(scope, "series", StringComparison.OrdinalIgnoreCase));
			}
			tool = (ToolStripItem)toolMap.get("scope.allimages");
			if (tool != null)
			{
				setChecked(tool, string.Equals(scope, "all", StringComparison.OrdinalIgnoreCase));
			}
		}

		private void updateSortOrderMenu()
		{
			if (core == null)
			{
				return;
			}
			// The flag is cleared in finally so that an exception cannot leave the sort handlers
			// blocked.
			updatingButtons = true;
			try
			{
				bool sortOrder = core.getSortOrder();
				ToolStripItem tool = (ToolStripItem)toolMap.get("sortorder.ascending");
				this.setChecked(tool, sortOrder);
				tool = (ToolStripItem)toolMap.get("sortorder.descending");
				// Exactly one of the ascending and descending entries ends up checked.
				this.setChecked(tool, sortOrder != true);
				string compare = "sortorder@" + core.getCurrentSortComparator();
				ToolStripItem item;
				for (int i = 0; i < tsbSortOrder.DropDownItems.Count; i++)
				{
					item = tsbSortOrder.DropDownItems[i];
					if (item is ToolStripSeparator)
					{
						continue;
					}
					ButtonData id = (ButtonData)item.Tag;
					if (id.action.IndexOf("@") < 0)
					{
						continue;
					}
					setChecked(item, compare.Equals(id.action));
				}
			}
			finally
			{
				updatingButtons = false;
			}
		}

		private void updateLinkMenu()
		{
			bool linkable = core.canLink();
			bool link = false;
			// When viewers cannot be linked, the manual link entry is shown as current and linking
			// as off.
			int linkPolicy = lornevia.application.ui.viewingcontrols.ViewingControls.LINK_VIEWER;
			if (linkable)
			{
				link = core.getLinkViewers();
				linkPolicy = core.linkPolicy();
			}
			{
				ToolStripItem tool = (ToolStripItem)toolMap.get("telleren.linkviewers");
				ButtonData id = (ButtonData)tool.Tag;
				if (!id.hidden)
				{
					setChecked(tool, link);
					setEnabled(tool, linkable);
				}
			}

			{
				ToolStripItem tool = (ToolStripItem)toolMap.get("linkviewers");
				ButtonData id = (ButtonData)tool.Tag;
				if (!id.hidden)
				{
					setChecked(tool, link);
					setEnabled(tool, linkable);
					// The integer policy is turned into a policy name and then into the menu entry
					// to check; an unknown policy falls to the manual entry.
					string compare = "link.viewer";
					if (linkPolicy == lornevia.application.ui.viewingcontrols.ViewingControls.LINK_REGISTRATION)
					{
						compare = "link.registration";
					}
					else if (linkPolicy == lornevia.application.ui.viewingcontrols.ViewingControls.LINK_IMAGE_POSITION)
					{
						compare = "link.imagePosition";
					}
					ToolStripItem check = null;
					if (string.Equals(compare, "link.viewer", StringComparison.OrdinalIgnoreCase))
					{
						check = (ToolStripItem)toolMap.get("linkviewers.manual");
					}
					else if (string.Equals(compare, "link.registration", StringComparison.OrdinalIgnoreCase))
					{
						check = (ToolStripItem)toolMap.get("linkviewers.registration");
					}
					else if (string.Equals(compare, "link.imagePosition", StringComparison.OrdinalIgnoreCase))
					{
						check = (ToolStripItem)toolMap.get("linkviewers.imageposition");
					}
					for (int i = 0; i < tsbLinkViewers.DropDownItems.Count; i++)
					{
						ToolStripItem item = tsbLinkViewers.DropDownItems[i];
						if (item is ToolStripSeparator)
						{
							continue;
						}
						// The chosen entry is checked and the others are cleared; all of them are
						// enabled only while linking is possible.
						setChecked(item, item == check);
						setEnabled(item, linkable);
					}
				}
			}
		}

		/// <summary>
		/// Controls for the cine timer. A forms timer raises Tick on the UI thread, and each tick
		/// goes to the cine core.
		/// </summary>
		public virtual void stopTimer()
		{
			forwardTimer.Stop();
		}

		public virtual void startTimer()
		{
			forwardTimer.Start();
		}

		public virtual void setTimerInterval(int interval)
		{
			// The interval is in milliseconds, as for any forms timer.
			forwardTimer.Interval = interval;
		}

		public virtual bool getTimerEnabled()
		{
			return this.forwardTimer.Enabled;
		}

		private void forwardTimer_Tick(object sender, System.EventArgs e)
		{
			((lornevia.application.ui.viewingcontrols.ViewingControls)core).getCineCore().handleForwardTimerTick();
		}

		/// <summary>
		/// Re-enables the core's tools only when the recorded status is off, then refreshes the
		/// interaction buttons.
		/// </summary>
		public virtual void updateBtnStates()
		{
			// Reads the status that updateCineImage recorded on this control, rather than asking
			// the cine core.
			bool newUIStatus = cineUiStatus == lornevia.data.media.Constants.CINE_PLAY_OFF;
			core.setCineToolsState(newUIStatus);
			this.updateInteractions();
		}

		/// <summary>
		/// Wired to Click on buttons and menu entries, to ButtonClick on split buttons, and to
		/// Click on each item from createMenuItem; an item of unknown type does nothing.
		/// </summary>
		private void onToolbarClick(object sender, System.EventArgs e)
		{
			ToolStripItem item = (ToolStripItem)sender;
			ButtonData id = (ButtonData)item.Tag;
			if (id.actionType == ActionType.COMMAND)
			{
				this.onCommandClick(item);
			}
			else if (id.actionType == ActionType.INTERACTION)
			{
				this.onInteractionClick(item);
			}
		}

		/// <summary>
		/// Exact action matches are tested before the prefix tests, and the prefix tests run in a
		/// fixed order; the "layout" test catches "layout", "layout.maximize", "layout.applytoall"
		/// and each "layout@" entry.
		/// </summary>
		private void onCommandClick(ToolStripItem item)
		{
			// XOR with this flag flips a boolean.
			bool toggle = true;
			ButtonData id = (ButtonData)item.Tag;
			if ("graphicannotation.draw".Equals(id.action) || "telleren.graphicannotation.draw".Equals(id.action))
			{
				this.setInteraction(previousGraphicAnnotation);
			}
			else if ("graphicannotation.measure".Equals(id.action))
			{
				this.setInteraction(previousMeasure);
			}
			else if ("print".Equals(id.action))
			{
				this.captureImages(lornevia.data.media.Constants.PRINT_MODE);
			}
			else if ("save".Equals(id.action))
			{
				this.captureImages(lornevia.data.media.Constants.SAVE_MODE);
			}
			else if ("reset".Equals(id.action))
			{
				core.resetCurrentImage();
			}
			else if ("studylist".Equals(id.action))
			{
				core.returnToStudyList();
			}
			else if (id.action.StartsWith("layout"))
			{
				this.onLayoutClick(item);
			}
			else if (id.action.StartsWith("scope"))
			{
				this.onScopeClick(item);
			}
			else if (id.action.StartsWith("greyscale"))
			{
				this.onGreyScaleClick(item);
			}
			else if (id.action.StartsWith("colormap"))
			{
				this.onColorMapClick(item);
			}
			else if (id.action.StartsWith("sortorder"))
			{
				this.onSortOrderClick(item);
			}
			else if (id.action.StartsWith("demographics"))
			{
				this.onDemographicsClick(item);
			}
			else if (id.action.StartsWith("patientinfo"))
			{
				this.showPatientInfo();
			}
			else if (id.action.StartsWith("correlate2d"))
			{
				// XOR with true flips the flag.
				core.set2DCorrelation(core.get2DCorrelation() ^ toggle);
				this.updateCorrelationMenu();
			}
			else if (id.action.StartsWith("linkviewers") || id.action.StartsWith("telleren.linkviewers"))
			{
				this.onLinkViewersClick(item);
			}
			else if (id.action.StartsWith("cine"))
			{
				this.cine();
			}
		}

		/// <summary>
		/// The Telleren probe "telleren.coordinateprober.query" therefore sets
		/// "coordinateprober.query".
		/// </summary>
		private void onInteractionClick(ToolStripItem item)
		{
			ButtonData id = (ButtonData)item.Tag;
			// Telleren interaction tools forward to the base interaction without their prefix.
			if (id.action.StartsWith("telleren."))
			{
				this.setInteraction(id.action.Substring("telleren.".Length));
			}
			else
			{
				this.setInteraction(id.action);
			}
		}

		private void onLayoutClick(ToolStripItem item)
		{
			bool toggle = true;
			ButtonData id = (ButtonData)item.Tag;
			if ("layout".Equals(id.action))
			{
				// The main layout button reapplies the last chosen layout; before any choice,
				// previousLayout is null.
				this.change2DLayout(previousLayout);
			}
			else if ("layout.maximize".Equals(id.action))
			{
				// Toggles maximise; update2DLayoutMenu below then shows the entry unchecked
				// through updateMaximizeViewer.
				core.setViewerMaximized(core.getViewerMaximized() ^ toggle);
			}
			else if ("layout.applytoall".Equals(id.action))
			{
				core.setLayoutAll(core.getLayoutAll() ^ toggle);
				// Applying to all reopens the layout menu so that the user can then pick a layout
				// without clicking the button again.
				tsbLayout.PerformButtonClick();
				// The PerformButtonClick above re-enters onToolbarClick for the main layout
				// button, so previousLayout is reapplied under the new apply-to-all setting before
				// the menu opens.
				cmsLayout.Show();
			}
			else if (id.action.StartsWith("layout@"))
			{
				this.change2DLayout(id.action.Substring("layout@".Length));
			}
			// The layout menu is refreshed after each branch, including a plain layout choice.
			this.update2DLayoutMenu();
		}

		/// <summary>
		/// The main scope button does nothing by itself; each entry sets a core scope name, and the
		/// checks are then refreshed.
		/// </summary>
		private void onScopeClick(ToolStripItem item)
		{
			ButtonData id = (ButtonData)item.Tag;
			if ("scope".Equals(id.action))
			{
				// no op
			}
			else if ("scope.none".Equals(id.action))
			{
				core.setScope("none");
			}
			else if ("scope.series".Equals(id.action))
			{
				core.setScope("series");
			}
			else if ("scope.allimages".Equals(id.action))
			{
				core.setScope("all");
			}
			this.updateScopeMenu();
		}

		/// <summary>
		/// Only the auto entry passes auto as true, so its check survives the refresh that follows.
		/// </summary>
		private void onGreyScaleClick(ToolStripItem item)
		{
			ButtonData id = (ButtonData)item.Tag;
			if ("greyscale".Equals(id.action))
			{
				// no op
			}
			else if ("greyscale.edit".Equals(id.action))
			{
				this.manageWLPresets();
			}
			else if ("greyscale.auto".Equals(id.action))
			{
				core.applyAutoWL();
				this.updateGreyScaleMenu(true, true, false);
			}
			else if (id.action.StartsWith("greyscale@"))
			{
				// The preset is applied first, then the menu checks are refreshed with auto off.
				this.changeWLPreset(id.action.Substring("greyscale@".Length));
				this.updateGreyScaleMenu(false, true, false);
			}
		}

		/// <summary>
		/// For the Greyscale entry, "colormap@Greyscale" yields "Greyscale", which changeColourMap
		/// turns into an empty name.
		/// </summary>
		private void onColorMapClick(ToolStripItem item)
		{
			ButtonData id = (ButtonData)item.Tag;
			if ("colormap".Equals(id.action))
			{
				// no op
			}
			else if (id.action.StartsWith("colormap@"))
			{
				this.changeColourMap(id.action.Substring("colormap@".Length));
			}
		}

		private void onDemographicsClick(ToolStripItem item)
		{
			ButtonData id = (ButtonData)item.Tag;
			if ("demographics".Equals(id.action))
			{
				// no op
			}
			else if (id.action.StartsWith("demographics@"))
			{
				this.changeDemographicsLevel(id.action.Substring("demographics@".Length));
			}
		}

		/// <summary>
		/// The ascending and descending entries change the order, and the "sortorder@" entries
		/// change the comparator.
		/// </summary>
		private void onSortOrderClick(ToolStripItem item)
		{
			ButtonData id = (ButtonData)item.Tag;
			if ("sortorder".Equals(id.action))
			{
				// no op
			}
			else if ("sortorder.ascending".Equals(id.action))
			{
				this.changeSortOrder(AscendingSortOrder);
			}
			else if ("sortorder.descending".Equals(id.action))
			{
				this.changeSortOrder("descending");
			}
			else if (id.action.StartsWith("sortorder@"))
			{
				this.changeSortComparator(id.action.Substring("sortorder@".Length));
			}
		}

		private void onLinkViewersClick(ToolStripItem item)
		{
			bool toggle = true;
			ButtonData id = (ButtonData)item.Tag;
			if ("linkviewers".Equals(id.action) || "telleren.linkviewers".Equals(id.action))
			{
				// Toggles linking. The Telleren button also forces image-position linking whenever
				// it turns linking on, while the standard button keeps the current policy.
				core.linkViewers(core.getLinkViewers() ^ toggle);
				if ("telleren.linkviewers".Equals(id.action) && core.getLinkViewers())
				{
					this.changeLinkPolicy(lornevia.application.ui.viewingcontrols.ViewingControls.LINK_IMAGE_POSITION);
				}
				this.updateLinkMenu();
			}
			else if (id.action.StartsWith("linkviewers."))
			{
				// Choosing a specific entry sets linking and the policy together; the manual entry
				// turns linking off.
				if ("linkviewers.registration".Equals(id.action))
				{
					core.linkViewers(true);
					this.changeLinkPolicy(lornevia.application.ui.viewingcontrols.ViewingControls.LINK_REGISTRATION);
				}
				else if ("linkviewers.imageposition".Equals(id.action))
				{
					core.linkViewers(true);
					this.changeLinkPolicy(lornevia.application.ui.viewingcontrols.ViewingControls.LINK_IMAGE_POSITION);
				}
				else if ("linkviewers.manual".Equals(id.action))
				{
					core.linkViewers(false);
					this.changeLinkPolicy(lornevia.application.ui.viewingcontrols.ViewingControls.LINK_VIEWER);
				}
			}
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposing components also disposes the context menus and the cine timer that were
			// created with it.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolbarCLR));
			tsToolbar = new ToolStripClickThrough();
			tbsStudyList = new System.Windows.Forms.ToolStripButton();
			tsbPrint = new System.Windows.Forms.ToolStripButton();
			tsbSave = new System.Windows.Forms.ToolStripButton();
			tsbLayout = new System.Windows.Forms.ToolStripSplitButton();
			cmsLayout = new System.Windows.Forms.ContextMenuStrip(components);
			tsmiLayoutApplyToAll = new System.Windows.Forms.ToolStripMenuItem();
			tsmiLayoutMaximize = new System.Windows.Forms.ToolStripMenuItem();
			tsmiLayoutSep = new System.Windows.Forms.ToolStripSeparator();
			tsbMagnify = new System.Windows.Forms.ToolStripButton();
			tsbZoom = new System.Windows.Forms.ToolStripButton();
			tsbPan = new System.Windows.Forms.ToolStripButton();
			tsbCorrelate = new System.Windows.Forms.ToolStripSplitButton();
			cmsCorrelate = new System.Windows.Forms.ContextMenuStrip(components);
			tsmiCorrelate2D = new System.Windows.Forms.ToolStripMenuItem();
			tsbTellerenCoordinateProbe = new System.Windows.Forms.ToolStripButton();
			tsbRotate = new System.Windows.Forms.ToolStripButton();
			tsbGreyScale = new System.Windows.Forms.ToolStripSplitButton();
			cmsGreyScale = new System.Windows.Forms.ContextMenuStrip(components);
			tsmiGreyScaleSep1 = new System.Windows.Forms.ToolStripSeparator();
			tsmiWindowLevelEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiGreyScaleSep2 = new System.Windows.Forms.ToolStripSeparator();
			tsmiWindowLevelAuto = new System.Windows.Forms.ToolStripMenuItem();
			tsbReset = new System.Windows.Forms.ToolStripButton();
			tsbColorMap = new System.Windows.Forms.ToolStripDropDownButton();
			cmsColorMap = new System.Windows.Forms.ContextMenuStrip(components);
			tsbDemographics = new System.Windows.Forms.ToolStripDropDownButton();
			cmsDemographics = new System.Windows.Forms.ContextMenuStrip(components);
			tsbAddGraphic = new System.Windows.Forms.ToolStripSplitButton();
			cmsAddGraphic = new System.Windows.Forms.ContextMenuStrip(components);
			tsmiAddGraphicLine = new System.Windows.Forms.ToolStripMenuItem();
			tsmiAddGraphicArrow = new System.Windows.Forms.ToolStripMenuItem();
			tsmiAddGraphicRectangle = new System.Windows.Forms.ToolStripMenuItem();
			tsmiAddGraphicEllipse = new System.Windows.Forms.ToolStripMenuItem();
			tsmiAddGraphicPolyline = new System.Windows.Forms.ToolStripMenuItem();
			tsmiAddGraphicContour = new System.Windows.Forms.ToolStripMenuItem();
			tsmiAddGraphicContourSegment = new System.Windows.Forms.ToolStripMenuItem();
			tsmiAddGraphicText = new System.Windows.Forms.ToolStripMenuItem();
			tsbTellerenContours = new System.Windows.Forms.ToolStripSplitButton();
			cmsTellerenContours = new System.Windows.Forms.ContextMenuStrip(components);
			tsmiTellerenContours = new System.Windows.Forms.ToolStripMenuItem();
			tsmiTellerenContourSegment = new System.Windows.Forms.ToolStripMenuItem();
			tsmiTellerenContoursLiveSegment = new System.Windows.Forms.ToolStripMenuItem();
			tsbMeasure = new System.Windows.Forms.ToolStripSplitButton();
			cmsMeasure = new System.Windows.Forms.ContextMenuStrip(components);
			tsmiMeasureLine = new System.Windows.Forms.ToolStripMenuItem();
			tsmiMeasureAngle = new System.Windows.Forms.ToolStripMenuItem();
			tsmiMeasureRectangle = new System.Windows.Forms.ToolStripMenuItem();
			tsmiMeasureEllipse = new System.Windows.Forms.ToolStripMenuItem();
			tsmiMeasurePolyline = new System.Windows.Forms.ToolStripMenuItem();
			tsbRecist = new System.Windows.Forms.ToolStripButton();
			tsbCrosshair = new System.Windows.Forms.ToolStripButton();
			tsbNonTarget = new System.Windows.Forms.ToolStripButton();
			tsbScope = new System.Windows.Forms.ToolStripDropDownButton();
			cmsScope = new System.Windows.Forms.ContextMenuStrip(components);
			tsmiScopeNone = new System.Windows.Forms.ToolStripMenuItem();
			tsmiScopeSeries = new System.Windows.Forms.ToolStripMenuItem();
			tsmiScopeAllImagesWL = new System.Windows.Forms.ToolStripMenuItem();
			tsbRegistrationPoints = new System.Windows.Forms.ToolStripButton();
			tsbLinkViewers = new System.Windows.Forms.ToolStripSplitButton();
			cmsLinkViewers = new System.Windows.Forms.ContextMenuStrip(components);
			tsmiLinkViewersRegistration = new System.Windows.Forms.ToolStripMenuItem();
			tsmiLinkViewersImagePosition = new System.Windows.Forms.ToolStripMenuItem();
			tsmiLinkViewersManual = new System.Windows.Forms.ToolStripMenuItem();
			tsbTellerenLinkViewers = new System.Windows.Forms.ToolStripButton();
			tsbRegistrationPan = new System.Windows.Forms.ToolStripButton();
			tsbRegistrationRotate = new System.Windows.Forms.ToolStripButton();
			tsbPatientInfo = new System.Windows.Forms.ToolStripButton();
			tsbCine = new System.Windows.Forms.ToolStripButton();
			tsbPixelValue = new System.Windows.Forms.ToolStripButton();
			tsbSortOrder = new System.Windows.Forms.ToolStripDropDownButton();
			cmsSortOrder = new System.Windows.Forms.ContextMenuStrip(components);
			tsmiSortOrderAscending = new System.Windows.Forms.ToolStripMenuItem();
			tsmiSortOrderDescending = new System.Windows.Forms.ToolStripMenuItem();
			tsmiSortOrderSep = new System.Windows.Forms.ToolStripSeparator();
			tsbPushTool = new System.Windows.Forms.ToolStripButton();
			tsToolbar.SuspendLayout();
			cmsLayout.SuspendLayout();
			cmsCorrelate.SuspendLayout();
			cmsGreyScale.SuspendLayout();
			cmsAddGraphic.SuspendLayout();
			cmsTellerenContours.SuspendLayout();
			cmsMeasure.SuspendLayout();
			cmsScope.SuspendLayout();
			cmsLinkViewers.SuspendLayout();
			cmsSortOrder.SuspendLayout();
			SuspendLayout();
			// 
			// tsToolbar
			// 
			tsToolbar.BackColor = System.Drawing.Color.Black;
			tsToolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			tsToolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            tbsStudyList,
            tsbPrint,
            tsbSave,
            tsbLayout,
            tsbMagnify,
            tsbZoom,
            tsbPan,
            tsbCorrelate,
            tsbTellerenCoordinateProbe,
            tsbRotate,
            tsbGreyScale,
            tsbReset,
            tsbColorMap,
            tsbDemographics,
            tsbAddGraphic,
            tsbTellerenContours,
            tsbMeasure,
            tsbPushTool,
            tsbRecist,
            tsbCrosshair,
            tsbNonTarget,
            tsbScope,
            tsbRegistrationPoints,
            tsbLinkViewers,
            tsbTellerenLinkViewers,
            tsbRegistrationPan,
            tsbRegistrationRotate,
            tsbPatientInfo,
            tsbCine,
            tsbPixelValue,
            tsbSortOrder});
			resources.ApplyResources(tsToolbar, "tsToolbar");
			tsToolbar.Name = "tsToolbar";
			// 
			// tbsStudyList
			// 
			tbsStudyList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tbsStudyList, "tbsStudyList");
			tbsStudyList.Name = "tbsStudyList";
			tbsStudyList.Tag = "cmd/studylist//StudyList";
			tbsStudyList.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbPrint
			// 
			tsbPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbPrint, "tsbPrint");
			tsbPrint.Name = "tsbPrint";
			tsbPrint.Tag = "cmd/print//Print";
			tsbPrint.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbSave
			// 
			tsbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbSave, "tsbSave");
			tsbSave.Name = "tsbSave";
			tsbSave.Tag = "cmd/save//Save";
			tsbSave.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbLayout
			// 
			tsbLayout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbLayout.DropDown = cmsLayout;
			resources.ApplyResources(tsbLayout, "tsbLayout");
			tsbLayout.Name = "tsbLayout";
			tsbLayout.Tag = "cmd/layout//Layout";
			tsbLayout.ButtonClick += new System.EventHandler(onToolbarClick);
			// 
			// cmsLayout
			// 
			cmsLayout.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            tsmiLayoutApplyToAll,
            tsmiLayoutMaximize,
            tsmiLayoutSep});
			cmsLayout.Name = "cmsLayout";
			cmsLayout.OwnerItem = tsbLayout;
			resources.ApplyResources(cmsLayout, "cmsLayout");
			// 
			// tsmiLayoutApplyToAll
			// 
			tsmiLayoutApplyToAll.Name = "tsmiLayoutApplyToAll";
			resources.ApplyResources(tsmiLayoutApplyToAll, "tsmiLayoutApplyToAll");
			tsmiLayoutApplyToAll.Tag = "cmd/layout.applytoall";
			tsmiLayoutApplyToAll.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiLayoutMaximize
			// 
			tsmiLayoutMaximize.Name = "tsmiLayoutMaximize";
			resources.ApplyResources(tsmiLayoutMaximize, "tsmiLayoutMaximize");
			tsmiLayoutMaximize.Tag = "cmd/layout.maximize";
			tsmiLayoutMaximize.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiLayoutSep
			// 
			tsmiLayoutSep.Name = "tsmiLayoutSep";
			resources.ApplyResources(tsmiLayoutSep, "tsmiLayoutSep");
			// 
			// tsbMagnify
			// 
			tsbMagnify.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbMagnify, "tsbMagnify");
			tsbMagnify.Name = "tsbMagnify";
			tsbMagnify.Tag = "int/magnification.glass/Top/Magnify";
			tsbMagnify.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbZoom
			// 
			tsbZoom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbZoom, "tsbZoom");
			tsbZoom.Name = "tsbZoom";
			tsbZoom.Tag = "int/displayedarea.zoom/Disp. Area/Zoom";
			tsbZoom.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbPan
			// 
			tsbPan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbPan, "tsbPan");
			tsbPan.Name = "tsbPan";
			tsbPan.Tag = "int/displayedarea.pan/Disp. Area/Pan";
			tsbPan.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbCorrelate
			// 
			tsbCorrelate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbCorrelate.DropDown = cmsCorrelate;
			resources.ApplyResources(tsbCorrelate, "tsbCorrelate");
			tsbCorrelate.Name = "tsbCorrelate";
			tsbCorrelate.Tag = "int/coordinateprober.query/Top/CoordinateProbe";
			tsbCorrelate.ButtonClick += new System.EventHandler(onToolbarClick);
			// 
			// cmsCorrelate
			// 
			cmsCorrelate.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            tsmiCorrelate2D});
			cmsCorrelate.Name = "cmsCorrelate";
			cmsCorrelate.OwnerItem = tsbCorrelate;
			resources.ApplyResources(cmsCorrelate, "cmsCorrelate");
			// 
			// tsmiCorrelate2D
			// 
			tsmiCorrelate2D.Name = "tsmiCorrelate2D";
			resources.ApplyResources(tsmiCorrelate2D, "tsmiCorrelate2D");
			tsmiCorrelate2D.Tag = "cmd/correlate2d";
			tsmiCorrelate2D.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbTellerenCoordinateProbe
			// 
			tsbTellerenCoordinateProbe.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbTellerenCoordinateProbe, "tsbTellerenCoordinateProbe");
			tsbTellerenCoordinateProbe.Name = "tsbTellerenCoordinateProbe";
			tsbTellerenCoordinateProbe.Tag = "int/telleren.coordinateprober.query/Top/CoordinateProbe";
			tsbTellerenCoordinateProbe.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbRotate
			// 
			tsbRotate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbRotate, "tsbRotate");
			tsbRotate.Name = "tsbRotate";
			tsbRotate.Tag = "int/volume.tilt/Top/Rotate";
			tsbRotate.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbGreyScale
			// 
			tsbGreyScale.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbGreyScale.DropDown = cmsGreyScale;
			tsbGreyScale.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(tsbGreyScale, "tsbGreyScale");
			tsbGreyScale.Name = "tsbGreyScale";
			tsbGreyScale.Tag = "int/greyscale.wl/Top/WL";
			tsbGreyScale.ButtonClick += new System.EventHandler(onToolbarClick);
			// 
			// cmsGreyScale
			// 
			cmsGreyScale.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            tsmiGreyScaleSep1,
            tsmiWindowLevelEdit,
            this.tsmiGreyScaleSep2,
            tsmiWindowLevelAuto});
			cmsGreyScale.Name = "cmsWindowLevel";
			cmsGreyScale.OwnerItem = tsbGreyScale;
			resources.ApplyResources(cmsGreyScale, "cmsGreyScale");
			// 
			// tsmiGreyScaleSep1
			// 
			tsmiGreyScaleSep1.Name = "tsmiGreyScaleSep1";
			resources.ApplyResources(tsmiGreyScaleSep1, "tsmiGreyScaleSep1");
			// 
			// tsmiWindowLevelEdit
			// 
			tsmiWindowLevelEdit.Name = "tsmiWindowLevelEdit";
			resources.ApplyResources(tsmiWindowLevelEdit, "tsmiWindowLevelEdit");
			tsmiWindowLevelEdit.Tag = "cmd/greyscale.edit";
			tsmiWindowLevelEdit.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiGreyScaleSep2
			// 
			this.tsmiGreyScaleSep2.Name = "tsmiGreyScaleSep2";
			resources.ApplyResources(this.tsmiGreyScaleSep2, "tsmiGreyScaleSep2");
			// 
			// tsmiWindowLevelAuto
			// 
			tsmiWindowLevelAuto.Name = "tsmiWindowLevelAuto";
			resources.ApplyResources(tsmiWindowLevelAuto, "tsmiWindowLevelAuto");
			tsmiWindowLevelAuto.Tag = "cmd/greyscale.auto";
			tsmiWindowLevelAuto.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbReset
			// 
			tsbReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbReset, "tsbReset");
			tsbReset.Name = "tsbReset";
			tsbReset.Tag = "cmd/reset//Reset";
			tsbReset.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbColorMap
			// 
			tsbColorMap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbColorMap.DropDown = cmsColorMap;
			resources.ApplyResources(tsbColorMap, "tsbColorMap");
			tsbColorMap.Name = "tsbColorMap";
			tsbColorMap.Tag = "cmd/colormap//ColorMap";
			tsbColorMap.Click += new System.EventHandler(onToolbarClick);
			// 
			// cmsColorMap
			// 
			cmsColorMap.Name = "cmsColorMap";
			resources.ApplyResources(cmsColorMap, "cmsColorMap");
			// 
			// tsbDemographics
			// 
			tsbDemographics.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbDemographics.DropDown = cmsDemographics;
			resources.ApplyResources(tsbDemographics, "tsbDemographics");
			tsbDemographics.Name = "tsbDemographics";
			tsbDemographics.Tag = "cmd/demographics//AnnotLevel";
			tsbDemographics.Click += new System.EventHandler(onToolbarClick);
			// 
			// cmsDemographics
			// 
			cmsDemographics.Name = "cmsDemographics";
			cmsDemographics.OwnerItem = tsbDemographics;
			resources.ApplyResources(cmsDemographics, "cmsDemographics");
			// 
			// tsbAddGraphic
			// 
			tsbAddGraphic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbAddGraphic.DropDown = cmsAddGraphic;
			resources.ApplyResources(tsbAddGraphic, "tsbAddGraphic");
			tsbAddGraphic.Name = "tsbAddGraphic";
			tsbAddGraphic.Tag = "cmd/graphicannotation.draw/GraphicAnnot/GraphAnnot";
			tsbAddGraphic.ButtonClick += new System.EventHandler(onToolbarClick);
			// 
			// cmsAddGraphic
			// 
			cmsAddGraphic.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            tsmiAddGraphicLine,
            tsmiAddGraphicArrow,
            tsmiAddGraphicRectangle,
            tsmiAddGraphicEllipse,
            tsmiAddGraphicPolyline,
            tsmiAddGraphicContour,
            tsmiAddGraphicContourSegment,
            tsmiAddGraphicText});
			cmsAddGraphic.Name = "cmsAddGraphic";
			resources.ApplyResources(cmsAddGraphic, "cmsAddGraphic");
			// 
			// tsmiAddGraphicLine
			// 
			tsmiAddGraphicLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiAddGraphicLine.Name = "tsmiAddGraphicLine";
			resources.ApplyResources(tsmiAddGraphicLine, "tsmiAddGraphicLine");
			tsmiAddGraphicLine.Tag = "int/graphicannotation.draw.line/GraphicAnnot";
			tsmiAddGraphicLine.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiAddGraphicArrow
			// 
			tsmiAddGraphicArrow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiAddGraphicArrow.Name = "tsmiAddGraphicArrow";
			resources.ApplyResources(tsmiAddGraphicArrow, "tsmiAddGraphicArrow");
			tsmiAddGraphicArrow.Tag = "int/graphicannotation.draw.arrow/GraphicAnnot";
			tsmiAddGraphicArrow.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiAddGraphicRectangle
			// 
			tsmiAddGraphicRectangle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiAddGraphicRectangle.Name = "tsmiAddGraphicRectangle";
			resources.ApplyResources(tsmiAddGraphicRectangle, "tsmiAddGraphicRectangle");
			tsmiAddGraphicRectangle.Tag = "int/graphicannotation.draw.rectangle/GraphicAnnot";
			tsmiAddGraphicRectangle.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiAddGraphicEllipse
			// 
			tsmiAddGraphicEllipse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiAddGraphicEllipse.Name = "tsmiAddGraphicEllipse";
			resources.ApplyResources(tsmiAddGraphicEllipse, "tsmiAddGraphicEllipse");
			tsmiAddGraphicEllipse.Tag = "int/graphicannotation.draw.ellipse/GraphicAnnot";
			tsmiAddGraphicEllipse.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiAddGraphicPolyline
			// 
			tsmiAddGraphicPolyline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiAddGraphicPolyline.Name = "tsmiAddGraphicPolyline";
			resources.ApplyResources(tsmiAddGraphicPolyline, "tsmiAddGraphicPolyline");
			tsmiAddGraphicPolyline.Tag = "int/graphicannotation.draw.polyline/GraphicAnnot";
			tsmiAddGraphicPolyline.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiAddGraphicContour
			// 
			tsmiAddGraphicContour.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiAddGraphicContour.Name = "tsmiAddGraphicContour";
			resources.ApplyResources(tsmiAddGraphicContour, "tsmiAddGraphicContour");
			tsmiAddGraphicContour.Tag = "int/graphicannotation.draw.polygon/GraphicAnnot";
			tsmiAddGraphicContour.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiAddGraphicContourSegment
			// 
			tsmiAddGraphicContourSegment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiAddGraphicContourSegment.Name = "tsmiAddGraphicContourSegment";
			resources.ApplyResources(tsmiAddGraphicContourSegment, "tsmiAddGraphicContourSegment");
			tsmiAddGraphicContourSegment.Tag = "int/segment.draw/GraphicAnnot";
			tsmiAddGraphicContourSegment.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiAddGraphicText
			// 
			tsmiAddGraphicText.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiAddGraphicText.Name = "tsmiAddGraphicText";
			resources.ApplyResources(tsmiAddGraphicText, "tsmiAddGraphicText");
			tsmiAddGraphicText.Tag = "int/textannotation.add/GraphicAnnot";
			tsmiAddGraphicText.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbTellerenContours
			// 
			tsbTellerenContours.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbTellerenContours.DropDown = cmsTellerenContours;
			resources.ApplyResources(tsbTellerenContours, "tsbTellerenContours");
			tsbTellerenContours.Name = "tsbTellerenContours";
			tsbTellerenContours.Tag = "cmd/telleren.graphicannotation.draw/Contours/GraphAnnot";
			// 
			// cmsTellerenContours
			// 
			cmsTellerenContours.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            tsmiTellerenContours,
            tsmiTellerenContourSegment,
            tsmiTellerenContoursLiveSegment});
			cmsTellerenContours.Name = "cmsScope";
			cmsTellerenContours.OwnerItem = tsbTellerenContours;
			resources.ApplyResources(cmsTellerenContours, "cmsTellerenContours");
			// 
			// tsmiTellerenContours
			// 
			tsmiTellerenContours.Name = "tsmiTellerenContours";
			resources.ApplyResources(tsmiTellerenContours, "tsmiTellerenContours");
			tsmiTellerenContours.Tag = "int/telleren.graphicannotation.draw.polygon/Contours";
			tsmiTellerenContours.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiTellerenContourSegment
			// 
			tsmiTellerenContourSegment.Name = "tsmiTellerenContourSegment";
			resources.ApplyResources(tsmiTellerenContourSegment, "tsmiTellerenContourSegment");
			tsmiTellerenContourSegment.Tag = "int/telleren.segment.draw/Contours";
			tsmiTellerenContourSegment.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiTellerenContoursLiveSegment
			// 
			tsmiTellerenContoursLiveSegment.Name = "tsmiTellerenContoursLiveSegment";
			resources.ApplyResources(tsmiTellerenContoursLiveSegment, "tsmiTellerenContoursLiveSegment");
			tsmiTellerenContoursLiveSegment.Tag = "int/telleren.segment.live/Contours";
			tsmiTellerenContoursLiveSegment.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbMeasure
			// 
			tsbMeasure.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbMeasure.DropDown = cmsMeasure;
			resources.ApplyResources(tsbMeasure, "tsbMeasure");
			tsbMeasure.Name = "tsbMeasure";
			tsbMeasure.Tag = "cmd/graphicannotation.measure/Measure/Measure";
			tsbMeasure.ButtonClick += new System.EventHandler(onToolbarClick);
			// 
			// cmsMeasure
			// 
			cmsMeasure.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            tsmiMeasureLine,
            tsmiMeasureAngle,
            tsmiMeasureRectangle,
            tsmiMeasureEllipse,
            tsmiMeasurePolyline});
			cmsMeasure.Name = "cmsMeasure";
			resources.ApplyResources(cmsMeasure, "cmsMeasure");
			// 
			// tsmiMeasureLine
			// 
			tsmiMeasureLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiMeasureLine.Name = "tsmiMeasureLine";
			resources.ApplyResources(tsmiMeasureLine, "tsmiMeasureLine");
			tsmiMeasureLine.Tag = "int/graphicannotation.measure.line/Measure";
			tsmiMeasureLine.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiMeasureAngle
			// 
			tsmiMeasureAngle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiMeasureAngle.Name = "tsmiMeasureAngle";
			resources.ApplyResources(tsmiMeasureAngle, "tsmiMeasureAngle");
			tsmiMeasureAngle.Tag = "int/graphicannotation.measure.angle/Measure";
			tsmiMeasureAngle.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiMeasureRectangle
			// 
			tsmiMeasureRectangle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiMeasureRectangle.Name = "tsmiMeasureRectangle";
			resources.ApplyResources(tsmiMeasureRectangle, "tsmiMeasureRectangle");
			tsmiMeasureRectangle.Tag = "int/graphicannotation.measure.rectangle/Measure";
			tsmiMeasureRectangle.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiMeasureEllipse
			// 
			tsmiMeasureEllipse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiMeasureEllipse.Name = "tsmiMeasureEllipse";
			resources.ApplyResources(tsmiMeasureEllipse, "tsmiMeasureEllipse");
			tsmiMeasureEllipse.Tag = "int/graphicannotation.measure.ellipse/Measure";
			tsmiMeasureEllipse.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiMeasurePolyline
			// 
			tsmiMeasurePolyline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsmiMeasurePolyline.Name = "tsmiMeasurePolyline";
			resources.ApplyResources(tsmiMeasurePolyline, "tsmiMeasurePolyline");
			tsmiMeasurePolyline.Tag = "int/graphicannotation.measure.polyline/Measure";
			tsmiMeasurePolyline.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbRecist
			// 
			tsbRecist.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbRecist, "tsbRecist");
			tsbRecist.Name = "tsbRecist";
			tsbRecist.Tag = "int/recist.drawtarget/Top/RECIST";
			tsbRecist.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbCrosshair
			// 
			tsbCrosshair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbCrosshair, "tsbCrosshair");
			tsbCrosshair.Name = "tsbCrosshair";
			tsbCrosshair.Tag = "int/crosshair.drawtarget/Top/Crosshair";
			tsbCrosshair.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbNonTarget
			// 
			tsbNonTarget.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbNonTarget, "tsbNonTarget");
			tsbNonTarget.Name = "tsbNonTarget";
			tsbNonTarget.Tag = "int/lesion.drawnontarget/Top/NonTarget";
			tsbNonTarget.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbScope
			// 
			tsbScope.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbScope.DropDown = cmsScope;
			resources.ApplyResources(tsbScope, "tsbScope");
			tsbScope.Name = "tsbScope";
			tsbScope.Tag = "cmd/scope//Scope";
			tsbScope.Click += new System.EventHandler(onToolbarClick);
			// 
			// cmsScope
			// 
			cmsScope.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            tsmiScopeNone,
            tsmiScopeSeries,
            tsmiScopeAllImagesWL});
			cmsScope.Name = "cmsScope";
			cmsScope.OwnerItem = tsbScope;
			resources.ApplyResources(cmsScope, "cmsScope");
			// 
			// tsmiScopeNone
			// 
			tsmiScopeNone.Name = "tsmiScopeNone";
			resources.ApplyResources(tsmiScopeNone, "tsmiScopeNone");
			tsmiScopeNone.Tag = "cmd/scope.none";
			tsmiScopeNone.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiScopeSeries
			// 
			tsmiScopeSeries.Name = "tsmiScopeSeries";
			resources.ApplyResources(tsmiScopeSeries, "tsmiScopeSeries");
			tsmiScopeSeries.Tag = "cmd/scope.series";
			tsmiScopeSeries.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiScopeAllImagesWL
			// 
			tsmiScopeAllImagesWL.Name = "tsmiScopeAllImagesWL";
			resources.ApplyResources(tsmiScopeAllImagesWL, "tsmiScopeAllImagesWL");
			tsmiScopeAllImagesWL.Tag = "cmd/scope.allimages";
			tsmiScopeAllImagesWL.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbRegistrationPoints
			// 
			tsbRegistrationPoints.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbRegistrationPoints, "tsbRegistrationPoints");
			tsbRegistrationPoints.Name = "tsbRegistrationPoints";
			tsbRegistrationPoints.Tag = "int/registration.point/Top/Registration";
			tsbRegistrationPoints.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbLinkViewers
			// 
			tsbLinkViewers.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbLinkViewers.DropDown = cmsLinkViewers;
			resources.ApplyResources(tsbLinkViewers, "tsbLinkViewers");
			tsbLinkViewers.Name = "tsbLinkViewers";
			tsbLinkViewers.Tag = "cmd/linkviewers//Link";
			tsbLinkViewers.ButtonClick += new System.EventHandler(onToolbarClick);
			// 
			// cmsLinkViewers
			// 
			cmsLinkViewers.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            tsmiLinkViewersRegistration,
            tsmiLinkViewersImagePosition,
            tsmiLinkViewersManual});
			cmsLinkViewers.Name = "cmsLinkViewers";
			cmsLinkViewers.OwnerItem = tsbLinkViewers;
			resources.ApplyResources(cmsLinkViewers, "cmsLinkViewers");
			// 
			// tsmiLinkViewersRegistration
			// 
			tsmiLinkViewersRegistration.Name = "tsmiLinkViewersRegistration";
			resources.ApplyResources(tsmiLinkViewersRegistration, "tsmiLinkViewersRegistration");
			tsmiLinkViewersRegistration.Tag = "cmd/linkviewers.registration";
			tsmiLinkViewersRegistration.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiLinkViewersImagePosition
			// 
			tsmiLinkViewersImagePosition.Name = "tsmiLinkViewersImagePosition";
			resources.ApplyResources(tsmiLinkViewersImagePosition, "tsmiLinkViewersImagePosition");
			tsmiLinkViewersImagePosition.Tag = "cmd/linkviewers.imageposition";
			tsmiLinkViewersImagePosition.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiLinkViewersManual
			// 
			tsmiLinkViewersManual.Name = "tsmiLinkViewersManual";
			resources.ApplyResources(tsmiLinkViewersManual, "tsmiLinkViewersManual");
			tsmiLinkViewersManual.Tag = "cmd/linkviewers.manual";
			tsmiLinkViewersManual.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbTellerenLinkViewers
			// 
			tsbTellerenLinkViewers.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbTellerenLinkViewers, "tsbTellerenLinkViewers");
			tsbTellerenLinkViewers.Name = "tsbTellerenLinkViewers";
			tsbTellerenLinkViewers.Tag = "cmd/telleren.linkviewers//Link";
			tsbTellerenLinkViewers.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbRegistrationPan
			// 
			tsbRegistrationPan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbRegistrationPan, "tsbRegistrationPan");
			tsbRegistrationPan.Name = "tsbRegistrationPan";
			tsbRegistrationPan.Tag = "int/registration.pan/Top/RegistrationPan";
			tsbRegistrationPan.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbRegistrationRotate
			// 
			tsbRegistrationRotate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbRegistrationRotate, "tsbRegistrationRotate");
			tsbRegistrationRotate.Name = "tsbRegistrationRotate";
			tsbRegistrationRotate.Tag = "int/registration.rotate/Top/RegistrationRotate";
			tsbRegistrationRotate.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbPatientInfo
			// 
			tsbPatientInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbPatientInfo, "tsbPatientInfo");
			tsbPatientInfo.Name = "tsbPatientInfo";
			tsbPatientInfo.Tag = "cmd/patientinfo//PatientInfo";
			tsbPatientInfo.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbCine
			// 
			tsbCine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbCine, "tsbCine");
			tsbCine.Name = "tsbCine";
			tsbCine.Tag = "cmd/cine//Cine";
			tsbCine.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbPixelValue
			// 
			tsbPixelValue.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbPixelValue, "tsbPixelValue");
			tsbPixelValue.Name = "tsbPixelValue";
			tsbPixelValue.Tag = "int/pixelvalue.report/Top/PixelValue";
			tsbPixelValue.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsbSortOrder
			// 
			tsbSortOrder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbSortOrder.DropDown = cmsSortOrder;
			resources.ApplyResources(tsbSortOrder, "tsbSortOrder");
			tsbSortOrder.Name = "tsbSortOrder";
			tsbSortOrder.Tag = "cmd/sortorder//SortOrder";
			tsbSortOrder.Click += new System.EventHandler(onToolbarClick);
			// 
			// cmsSortOrder
			// 
			cmsSortOrder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            tsmiSortOrderAscending,
            tsmiSortOrderDescending,
            tsmiSortOrderSep});
			cmsSortOrder.Name = "cmsSortOrder";
			resources.ApplyResources(cmsSortOrder, "cmsSortOrder");
			// 
			// tsmiSortOrderAscending
			// 
			tsmiSortOrderAscending.Name = "tsmiSortOrderAscending";
			resources.ApplyResources(tsmiSortOrderAscending, "tsmiSortOrderAscending");
			tsmiSortOrderAscending.Tag = "cmd/sortorder.ascending";
			tsmiSortOrderAscending.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiSortOrderDescending
			// 
			tsmiSortOrderDescending.Name = "tsmiSortOrderDescending";
			resources.ApplyResources(tsmiSortOrderDescending, "tsmiSortOrderDescending");
			tsmiSortOrderDescending.Tag = "cmd/sortorder.descending";
			tsmiSortOrderDescending.Click += new System.EventHandler(onToolbarClick);
			// 
			// tsmiSortOrderSep
			// 
			tsmiSortOrderSep.Name = "tsmiSortOrderSep";
			resources.ApplyResources(tsmiSortOrderSep, "tsmiSortOrderSep");
			// 
			// tsbPushTool
			// 
			tsbPushTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(tsbPushTool, "tsbPushTool");
			tsbPushTool.Name = "tsbPushTool";
			tsbPushTool.Tag = "int/pushtool/Top/PushTool";
			tsbPushTool.Click += new System.EventHandler(onToolbarClick);
			// 
			// ToolbarCLR
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(tsToolbar);
			Name = "ToolbarCLR";
			tsToolbar.ResumeLayout(false);
			tsToolbar.PerformLayout();
			cmsLayout.ResumeLayout(false);
			cmsCorrelate.ResumeLayout(false);
			cmsGreyScale.ResumeLayout(false);
			cmsAddGraphic.ResumeLayout(false);
			cmsTellerenContours.ResumeLayout(false);
			cmsMeasure.ResumeLayout(false);
			cmsScope.ResumeLayout(false);
			cmsLinkViewers.ResumeLayout(false);
			cmsSortOrder.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

	}
}
