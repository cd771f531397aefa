/*
 * Runs an interactive editor for volume classifications. Each classification is a piecewise-linear
 * opacity curve over density, with its colour held either as packed node strings or as separate
 * red, green and blue maps that are index-aligned with the opacity map. The controller watches two
 * DataSets, a configuration model and a volume model, through DataDomainSentry listeners that make
 * the ClassificationEditor widget reload its configuration or repaint. Mouse events go to
 * MouseHandler, which hit-tests through UIManager and the selection routines, stores the hit in
 * the shared SelectionArgs, and sets the Action that later moves act on. Drag edits are batched by
 * a ModelUpdater, and histogram results come in through HistogramListener, which fills the
 * histogram arrays and then recomputes the scale.
 */
using System;
using com.ms.vjsharp.lang;
using java.awt;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit.utility;
using lornevia.util;
using Color = java.awt.Color;
using Math = java.lang.Math;
using Utilities = com.ms.vjsharp.util.Utilities;


namespace lornevia.imaging.volume
{
    /// This is the Classification Editor controller.
    public partial class ClassificationEditorController
    {
        // Data model attribute identifiers
        private const int VOLUME_SCALE = 537350752;
        /// <summary>
        /// These values serve only as keys for DataSet contains, get, set and insert calls on
        /// volume, classification and series data, and are used as opaque identifiers.
        /// </summary>
        private const int VOLUME_CLASSIFICATION = 537350757;
        private const int CLASSIFICATION_RED = 537350784;
        private const int CLASSIFICATION_GREEN = 537350785;
        private const int CLASSIFICATION_BLUE = 537350786;
        private const int CLASSIFICATION_OPACITY = 537350787;
        private const int CLASSIFICATION_NODES = 537350788;
        private const int CLASSIFICATION_OPACITY_MODULATION_THRESHOLD = 537350792;
        private const int CLASSIFICATION_OPACITY_MODULATION = 537350793;
        /// <summary>
        /// Element positions within the opacity-modulation attribute. setOpacityModulation writes
        /// the same amount at both positions, while getOpacityModulation reads only the
        /// above-threshold one.
        /// </summary>
        private const int OPACITY_MODULATION_ABOVE_THRESHOLD = 2;
        private const int OPACITY_MODULATION_BELOW_THRESHOLD = 4;
        /// <summary>
        /// Keys read at element 0 of the series DataSet in setScale, so the scale also covers the
        /// series' lower and upper bounds.
        /// </summary>
        private const int SERIES_LOWER = 12;
        private const int SERIES_UPPER = 13;

        // Configuration attribute identifiers
        private const int CONFIG_PROPERTY_NAME = 1074221056;
        /// <summary>
        /// CONFIG_PROPERTY is the attribute that holds Property children of a config set, and
        /// CONFIG_PROPERTY_NAME is the name that PropertySeeker compares. The two value keys hold
        /// natural-number and int arrays, such as the update interval and the scale/zoom pairs.
        /// </summary>
        private const int CONFIG_PROPERTY = 1074221063;
        private const int CONFIG_NATURAL_VALUE = 1074221074;
        private const int CONFIG_INT_VALUE = 1074221075;

        /// <summary>
        /// A single-slot array gives the lazily bound instance a fixed object to lock on.
        /// getLrmInstance fills slot 0.
        /// </summary>
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        /// <summary>
        /// Double-checked lazy binding. The unlocked test skips the lock once the slot is filled,
        /// and the test inside the lock stops two threads that both saw null from binding twice. If
        /// the broker yields null, the slot stays empty and a later call tries again.
        /// </summary>
        static LocaleResourceManager getLrmInstance()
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
        /// Shared by deleteOpacityNode and insertOpacityNode to report node indices that are out of
        /// range.
        /// </summary>
        private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(ClassificationEditorController)));

        // The Volume model that we are observing for user events; initialized later.
        private DataSet volumeModel = null;
        /// <summary>
        /// Null whenever no volume is bound. dispose and setVolumeModel test it before detaching
        /// volumeListener.
        /// </summary>
        private DataDomainSentry volumeSentry = null;
        /// <summary>
        /// The view this controller repaints with updateUI, reconfigures with updateConfig, and
        /// reads and writes config properties through, such as scale, zoom and update interval.
        /// </summary>
        private ClassificationEditor widget = null;

        // Mouse handling
        private Action action = Action.None;
        /// <summary>
        /// Configuration DataSet given to setModel. Its Property entries supply the histogram flag
        /// and the scale property that setScale selects directly.
        /// </summary>
        private DataSet configModel = null;
        private DataDomainSentry configSentry = null;
        /// <summary>
        /// The current hit and drag state, shared by hit testing, dragging and tooltips.
        /// onGraphMouseDown replaces it outright, the other press handlers edit it in place, and
        /// onMouseUp clears all of it except the selected classification.
        /// </summary>
        private SelectionArgs selectionArgs = new SelectionArgs();
        /// <summary>
        /// Coordinate conversion and region hit testing. It reads uiParams and zoom back through
        /// this controller.
        /// </summary>
        private UIManager uiManager;
        /// <summary>
        /// Holds the press state and turns mouse input into actions. The public on* methods only
        /// forward to it.
        /// </summary>
        private MouseHandler mouseHandler;

        // Selection currency flow
        private CurrencySelection currencySelection = null;

        // UI parameters
        private sealed class Action : Ordinal
        {
            /// <summary>
            /// Kind of drag in progress. A mouse-down handler sets it, each onMouseMove uses it to
            /// pick the drag routine, and onMouseUp sets it back to None.
            /// </summary>
            public static readonly Action None = new Action("None", 0);
            public static readonly Action Node = new Action("Node", 1);
            public static readonly Action Segment = new Action("Segment", 2);
            public static readonly Action Level = new Action("Level", 3);
            public static readonly Action Width = new Action("Width", 4);
            public static readonly Action LowerDRC = new Action("LowerDRC", 5);
            public static readonly Action UpperDRC = new Action("UpperDRC", 6);
            public static readonly Action OpacityModulation = new Action("OpacityModulation", 7);

            private Action(string name, int value) : base(name, value)
            {
            }
        }

        /// <summary>
        /// Hit-test result kinds. The value of each kind is also its index into
        /// WidgetUIParams.tooltipFormats when a tooltip is built.
        /// </summary>
        public sealed class ItemType : Ordinal
        {
            public static readonly ItemType None = new ItemType("None", 0);
            public static readonly ItemType DensityScale = new ItemType("DensityScale", 1);
            public static readonly ItemType OpacityScale = new ItemType("OpacityScale", 2);
            public static readonly ItemType ClassificationHandle = new ItemType("ClassificationHandle", 3);
            public static readonly ItemType LowerDRC = new ItemType("LowerDRC", 4);
            public static readonly ItemType UpperDRC = new ItemType("UpperDRC", 5);
            public static readonly ItemType ZoomInButton = new ItemType("ZoomInButton", 6);
            public static readonly ItemType ZoomOutButton = new ItemType("ZoomOutButton", 7);
            public static readonly ItemType Segment = new ItemType("Segment", 8);
            public static readonly ItemType Node = new ItemType("Node", 9);
            public static readonly ItemType Graph = new ItemType("Graph", 10);
            public static readonly ItemType OpacityModulation = new ItemType("OpacityModulation", 11);
            public static readonly ItemType ClassificationArea = new ItemType("ClassificationArea", 12);
            /// <summary>
            /// Holds the highest member value, 12. With None there are thirteen members, which is
            /// why tooltipFormats is sized count + 1.
            /// </summary>
            public const int count = 12;

            private ItemType(string name, int value) : base(name, value)
            {
            }
        }

        /// <summary>
        /// Three-state mode. getOpacityModulationMode works out which state applies from a
        /// classification's stored modulation attributes, so the mode itself is never written to
        /// the model.
        /// </summary>
        public sealed class OpacityModulationMode : Ordinal
        {
            public static readonly OpacityModulationMode Disabled = new OpacityModulationMode("Disabled", 0);
            public static readonly OpacityModulationMode ReduceRinging =
                new OpacityModulationMode("ReduceRinging", 1);
            public static readonly OpacityModulationMode EnhanceTransparency =
                new OpacityModulationMode("EnhanceTransparency", 2);

            private OpacityModulationMode(string name, int value) : base(name, value)
            {
            }

            /// <summary>
            /// Cycles Disabled to ReduceRinging to EnhanceTransparency and back to Disabled. Any
            /// value not listed also gives Disabled.
            /// </summary>
            public OpacityModulationMode next()
            {
                if (value == Disabled.value)
                {
                    return ReduceRinging;
                }
                if (value == ReduceRinging.value)
                {
                    return EnhanceTransparency;
                }
                if (value == EnhanceTransparency.value)
                {
                    return Disabled;
                }

                return Disabled;
            }
        }

        // Default values for UI params
        public const string defaultFontName = "Tahoma";
        public const int defaultFontSize = 10;

        public const double defaultGridMajorOpacity = 0.0;
        public const double defaultGridMinorOpacity = 0.0;
        public const double defaultZoomButtonOpacity = 0.5;

        /// <summary>
        /// White (1, 1, 1), assigned in the constructor. insertOpacityNode falls back to it when a
        /// classification has no nodes yet.
        /// </summary>
        public readonly NormalizedColor defaultNodeColor;

        /// <summary>
        /// Layout, colours and press state, supplied by setWidgetUIParams. UIManager's helpers
        /// return neutral values while it or its classifArea is null. Mouse handling and tooltips
        /// read it directly, so it has to be set before any events arrive.
        /// </summary>
        private WidgetUIParams uiParams = null;

        // Infospace
        private ContextAspectFactory context = null;

        // Responsive editing
        private ModelUpdater updater = null;

        private Measurer3D m3D = new Measurer3D();

        private ConfigListener configListener;

        // Histogram
        private int[] histRange = null;
        /// <summary>
        /// Density of each histogram bin, index-aligned with origHistogram. The field above it
        /// holds the densities of the first and last non-empty bins and feeds setScale.
        /// </summary>
        private int[] histDensity = null;
        private double[] origHistogram = null;
        /// <summary>
        /// Log-scaled copy of origHistogram in [0, 1], produced by prepareUIHistogram.
        /// VolumeListener recolours from it whenever it is non-null.
        /// </summary>
        private double[] uiHistogram = null;

        /// <summary>
        /// Colours generated from uiHistogram. They are rebuilt by HistogramListener and after
        /// every volume or classification change.
        /// </summary>
        private NormalizedColor[] histColours = null;

        /// <summary>
        /// The HistogramListener that receives measured histogram results for this controller.
        /// </summary>
        private AsyncResult.Listener measurer3DListener;

        private VolumeListener volumeListener;

        /// <summary>
        /// One stateless traverse handler shared by the static config property accessors, which use
        /// it to find a Property by name anywhere in a config set.
        /// </summary>
        private static readonly DataEntity.TraverseHandler propseeker = new PropertySeeker();

        private static string[] toolTipFlags = {"%d", "%o", "%n", "%i"};

        /// <summary>
        /// Mutable parameters shared by the widget and this controller: layout rectangles, scale
        /// and zoom, handle sizes, margins, tick settings, tooltip formats, and the current press
        /// and highlight state. Colour storage is left to subclasses through setColor and getColor,
        /// keyed by Model.Property names.
        /// </summary>
        public abstract class WidgetUIParams
        {
            // UI Parameter values
            public Rectangle clientArea = null;
            /// <summary>
            /// Pixel rectangle of the plotting area. UIManager's conversions between scaled and
            /// pixel coordinates all measure from it, and its bottom edge is the top boundary of
            /// the density scale.
            /// </summary>
            public Rectangle classifArea = null;
            public Rectangle zoomButtonArea = null;

            public int[] scale = null;
            public int[] zoom = null;

            // Colors
            public java.util.HashMap colors = new java.util.HashMap();

            /// <summary>
            /// Static, so every instance shares the same custom colour array.
            /// </summary>
            public static Color[] customColors;

            // Handle sizes
            public int nodeRadius = 4;
            public int drcHandleRadius = 5;
            public int classHandleRadius = 8;
            /// <summary>
            /// Pixel distance within which a click counts as hitting a segment, the opacity
            /// modulation line, or the graph border.
            /// </summary>
            public int clickTolerance = 4;

            // Widget margins
            public int leftMargin = 0;
            public int bottomMargin = 0;
            public int topMargin = 0;
            public int rightMargin = 0;
            // Desired margins
            public int desiredTopMargin = 0;
            public int desiredRightMargin = 0;
            public int desiredLeftMargin = 0;
            public int desiredBottomMargin = 0;
            public bool colorHistogram = false;

            // number of pixels to extend for tick mark
            public int minorTickLength = 4;
            // number of pixels to extend for tick mark
            public int majorTickLength = 8;
            // Approximate width in characters for the scale labels
            public int approximateScaleLabelWidth = 0;

            // Set value to zero to have it calculate optimal values automatically
            public int majorTickFrequency = 0;
            // Set value to zero to have it calculate optimal values automatically
            public int minorTickFrequency = 0;

            public string strOpacityLabel = null;

            public string strDensityLabel = null;

            public double gridMajorOpacity = 0.0;

            public double gridMinorOpacity = 0.0;

            public double zoomButtonOpacity = 0.5;

            public bool showTooltipsWhenEditing = false;
            /// <summary>
            /// Passed along with every tooltip that getToolTipText and onMouseMove build.
            /// </summary>
            public int tooltipDecimalPlaces = 2;

            public MouseConfig mouseConfig = new MouseConfig();

            /// <summary>
            /// Sized count + 1 so that every ItemType value, 0 through 12, is a valid index.
            /// </summary>
            public string[] tooltipFormats = new string[ItemType.count + 1];

            /// <summary>
            /// When true, each move made without a pressed button hit-tests again and repaints so
            /// that the item under the pointer is highlighted.
            /// </summary>
            public bool hoverHighlightingEnabled = false;
            // Highlighting parameters
            public ItemType highlightItem = ItemType.None;

            public DataSet highlightClassification = null;

            // Mouse down state
            public int buttonDown = -1;
            /// <summary>
            /// Set once a press is accepted. While it is true, further presses are ignored, hover
            /// tooltips are suppressed, and onMouseMove treats movement as a drag.
            /// </summary>
            public bool mouseDown = false;

            // Default colors
            public virtual void init()
            {
                // Default colours. Each (int)(n & 0xffL) cast keeps the component in 0..255. The
                // result is a black background, red shades for axis, grid, scale, label and zoom
                // button, a white DRC colour and a grey histogram outline.
                setColor(Model.Property.BACKGROUND_COLOR, new Color(0, 0, 0));
                setColor(Model.Property.AXIS_COLOR, new Color((int) (255 & 0xffL), 0, 0));
                setColor(Model.Property.GRID_MAJOR_COLOR, new Color((int) (127 & 0xffL), 0, 0));
                setColor(Model.Property.GRID_MINOR_COLOR, new Color((int) (63 & 0xffL), 0, 0));
                setColor(Model.Property.HISTOGRAM_OUTLINE_COLOR, new Color(128, 128, 128));
                setColor(Model.Property.DRC_COLOR, new Color((int) (255 & 0xffL), (int) (255 & 0xffL),
                        (int) (255 & 0xffL)));
                setColor(Model.Property.SCALE_COLOR, new Color((int) (255 & 0xffL), 0, 0));
                setColor(Model.Property.LABEL_COLOR, new Color((int) (255 & 0xffL), 0, 0));
                setColor(Model.Property.ZOOM_BUTTON_COLOR, new Color((int) (255 & 0xffL), 0, 0));
                setColor(Model.Property.ZOOM_BUTTON_DIM_COLOR, new Color((int) (127 & 0xffL), 0, 0));
            }

            /// <summary>
            /// Passes null for each key that init sets. What a null colour means is decided by the
            /// subclass.
            /// </summary>
            public virtual void dispose()
            {
                setColor(Model.Property.BACKGROUND_COLOR, null);
                setColor(Model.Property.AXIS_COLOR, null);
                setColor(Model.Property.GRID_MAJOR_COLOR, null);
                setColor(Model.Property.GRID_MINOR_COLOR, null);
                setColor(Model.Property.HISTOGRAM_OUTLINE_COLOR, null);
                setColor(Model.Property.DRC_COLOR, null);
                setColor(Model.Property.SCALE_COLOR, null);
                setColor(Model.Property.LABEL_COLOR, null);
                setColor(Model.Property.ZOOM_BUTTON_COLOR, null);
                setColor(Model.Property.ZOOM_BUTTON_DIM_COLOR, null);
            }

            public abstract void setColor(string property, Color color);

            public abstract Color getColor(string property);
        }

        /// <summary>
        /// Button number assigned to each gesture, using stringToMouseButton's encoding: 1 left, 2
        /// middle, 3 right, -1 none. Every field starts at -1, and onMouseDown compares them with
        /// the pressed button using ==.
        /// </summary>
        public class MouseConfig
        {
            public int dragMouseButton;
            public int addRemoveNodeMouseButton;
            public int widthMouseButton;
            public int levelMouseButton;
            public int drcMouseButton;
            public int opacityModulationThresholdMouseButton;
            public int opacityModulationToggleMouseButton;
            public int contextMenuMouseButton;

            public MouseConfig()
            {
                dragMouseButton = -1;
                addRemoveNodeMouseButton = -1;
                widthMouseButton = -1;
                levelMouseButton = -1;
                drcMouseButton = -1;
                opacityModulationThresholdMouseButton = -1;
                opacityModulationToggleMouseButton = -1;
                contextMenuMouseButton = -1;
            }
        }

        /// <summary>
        /// Holds the configuration template and the names of the properties kept in a config model.
        /// </summary>
        public class Model
        {
            /// <summary>
            /// Loaded once per process from the named preference resources. template() returns the
            /// result of copy() on each call rather than handing out this shared instance.
            /// </summary>
            private static readonly DataSet _template = Preference.getTemplate(
                java.lang.Class.FromType(typeof(ClassificationEditorController)), "ClassificationEditor.model",
                "ClassificationEditor.graft", "ClassificationEditor.xml");

            /// <summary>
            /// Names of config Property entries, matched against each Property's name attribute by
            /// PropertySeeker and by the query strings used in this controller.
            /// </summary>
            public sealed class Property
            {
                public const string BACKGROUND_COLOR = "#BackgroundColor";

                public const string AXIS_COLOR = "#AxisColor";

                public const string SCALE_COLOR = "#ScaleColor";

                public const string LABEL_COLOR = "#LabelColor";

                public const string ZOOM_BUTTON_COLOR = "#ZoomButtonColor";

                public const string HISTOGRAM_OUTLINE_COLOR = "#HistogramOutlineColor";

                public const string DRC_COLOR = "#DRCColor";

                public const string GRID_MINOR_COLOR = "#GridMinorColor";

                public const string GRID_MAJOR_COLOR = "#GridMajorColor";

                public const string ZOOM_BUTTON_DIM_COLOR = "#ZoomButtonDimColor";

                public const string CUSTOM_COLORS = "#CustomColors";

                public const string SCALE_FONT = "#ScaleFont";

                public const string LABEL_FONT = "#LabelFont";

                public const string NODE_RADIUS = "#NodeRadius";

                public const string CLICK_TOLEANCE = "#ClickTolerance";

                public const string TOP_MARGIN = "#TopMargin";

                public const string BOTTOM_MARGIN = "#BottomMargin";

                public const string LEFT_MARGIN = "#LeftMargin";

                public const string RIGHT_MARGIN = "#RightMargin";

                public const string SCALE = "#Scale";

                public const string ZOOM = "#Zoom";

                public const string COLOR_HISTOGRAM = "#ColorHistogram";

                public const string GRID_MAJOR_OPACITY = "#GridMajorOpacity";

                public const string GRID_MINOR_OPACITY = "#GridMinorOpacity";

                public const string ZOOM_BUTTON_OPACITY = "#ZoomButtonOpacity";

                public const string ADDREMOVE_NODE_MOUSE_BUTTON = "#AddRemoveNodeMouseButton";

                public const string DRAG_MOUSE_BUTTON = "#DragMouseButton";

                public const string WIDTH_MOUSE_BUTTON = "#WidthMouseButton";

                public const string LEVEL_MOUSE_BUTTON = "#LevelMouseButton";

                public const string DRC_MOUSE_BUTTON = "#DRCMouseButton";

                public const string OPACITY_MODULATION_THRESHOLD_MOUSE_BUTTON =
                    "#OpacityModulationThresholdMouseButton";

                public const string OPACITY_MODULATION_TOGGLE_MOUSE_BUTTON =
                    "#OpacityModulationToggleMouseButton";

                public const string CONTEXT_MENU_MOUSE_BUTTON = "#ContextMenuMouseButton";

                public const string DENSITY_LABEL = "#DensityLabel";

                public const string OPACITY_LABEL = "#OpacityLabel";

                public const string NODE_TOOLTIP_FORMAT = "#NodeTooltipFormat";

                public const string SEGMENT_TOOLTIP_FORMAT = "#SegmentTooltipFormat";

                public const string ZOOM_IN_BUTTON_TOOLTIP_FORMAT = "#ZoomInButtonTooltipFormat";

                public const string ZOOM_OUT_BUTTON_TOOLTIP_FORMAT = "#ZoomOutButtonTooltipFormat";

                public const string CLASSIFICATION_HANDLE_TOOLTIP_FORMAT = "#ClassificationHandleTooltipFormat";

                public const string CLASSIFICATION_AREA_TOOLTIP_FORMAT = "#ClassificationAreaTooltipFormat";

                public const string GRAPH_TOOLTIP_FORMAT = "#GraphTooltipFormat";

                public const string OPACITY_SCALE_TOOLTIP_FORMAT = "#OpacityScaleTooltipFormat";

                public const string DENSITY_SCALE_TOOLTIP_FORMAT = "#DensityScaleTooltipFormat";

                public const string LOWER_DRC_TOOLTIP_FORMAT = "#LowerDRCTooltipFormat";

                public const string UPPER_DRC_TOOLTIP_FORMAT = "#UpperDRCTooltipFormat";

                public const string OPACITY_MODULATION_TOOLTIP_FORMAT = "#OpacityModulationTooltipFormat";

                public const string TOOLTIP_DECIMAL_PLACES = "#TooltipDecimalPlaces";

                public const string SHOW_TOOLTIPS_WHEN_EDITING = "#ShowTooltipsWhenEditing";

                public const string UPDATE_INTERVAL = "#UpdateInterval";

                public const string HOVER_HIGHLIGHTING_ENABLED = "#HoverHighlightingEnabled";

                /// <summary>
                /// Accepted spellings for button settings. stringToMouseButton compares them
                /// case-insensitively, and None, like any unrecognised text, becomes -1.
                /// </summary>
                public class MouseButton
                {
                    public const string Left = "Left";
                    public const string Middle = "Middle";
                    public const string Right = "Right";
                    public const string None = "None";
                }
            }

            public static DataSet template()
            {
                return (DataSet) _template.copy();
            }
        }

        /// <summary>
        /// Detaches both listeners and closes any open updater, so that a beginUpdate still pending
        /// on a model is ended. The config check tests configModel, but the listener is removed
        /// from configSentry, which setModel always assigns together with it.
        /// </summary>
        public virtual void dispose()
        {
            if (configModel != null)
            {
                configSentry.removeListener(configListener);
            }
            if (volumeSentry != null)
            {
                volumeSentry.removeListener(volumeListener);
            }
            if (updater != null)
            {
                updater.dispose();
            }
        }

        /// <summary>
        /// The old sentry loses its listener first so that events from the previous model stop
        /// arriving. A new sentry then watches every data set in the new model, because
        /// ConfigQualifier accepts all of them, and the widget is told to reload its configuration
        /// with no path list.
        /// </summary>
        public virtual void setModel(DataSet model)
        {
            if (configModel != null)
            {
                configSentry.removeListener(configListener);
            }
            configModel = model;
            configSentry = new DataDomainSentry(configModel, new ConfigQualifier(this));
            configSentry.addListener(configListener);
            widget.updateConfig(null);
        }

        public virtual DataSet getModel()
        {
            return configModel;
        }

        /// <summary>
        /// Mouse handling, focus loss and getToolTipText dereference uiParams directly, so this has
        /// to be called before input arrives.
        /// </summary>
        public virtual void setWidgetUIParams(WidgetUIParams layout)
        {
            uiParams = layout;
        }

        /// This is an internal utility method.
        private void setScale()
        {
            // Computes the density range of the scale axis as the union of the current DRC, every
            // density in every classification's opacity map, the series bounds, and the occupied
            // histogram range when the histogram is shown. For example, DRC 0..400, a node at
            // -100, series 0..1000 and histogram -50..900 give -100..1000. The result goes into
            // #Scale, the zoom is reset to it, and the widget reloads both properties.
            ClassificationEditorController delegate_this = this;

            // Properties to derive scale from:
            //  - Classification opacity level
            //  - Volume scale
            //  - Histogram range
            int[] drc = getDRC();
            int drcLower = drc[0];
            int drcUpper = drc[1];
            // Determine an automatic scale for all the classifications
            int lower = drcLower;
            int upper = drcUpper;

            if (volumeModel != null && volumeModel.contains(VOLUME_CLASSIFICATION))
            {
                DataSet[] classifications =
                    (DataSet[]) volumeModel.get(VOLUME_CLASSIFICATION).toArray();
                for (int i = 0; i < classifications.Length; i++)
                {
                    double[] opacityMap = delegate_this.getOpacityMap(classifications[i]);

                    // Opacity maps are flat density/opacity pairs, so stepping by 2 visits only
                    // the densities.
                    for (int j = 0; j < opacityMap.Length; j += 2)
                    {
                        // Running minimum and maximum, with each density truncated to int before
                        // comparing.
                        lower = Utilities.doubleToInt(opacityMap[j]) >= lower
                            ? lower
                            : Utilities.doubleToInt(opacityMap[j]);
                        upper = Utilities.doubleToInt(opacityMap[j]) <= upper
                            ? upper
                            : Utilities.doubleToInt(opacityMap[j]);
                    }
                }
            }
            int minScale = lower;
            int maxScale = upper;
            if (volumeModel != null)
            {
                // A series that lacks either bound returns the running lower or upper as the
                // default, which leaves that end unchanged by the comparisons below.
                DataSet series = Renderer3D.series(volumeModel);
                if (series != null)
                {
                    maxScale = series.getIntAt(SERIES_UPPER, 0, upper);
                    minScale = series.getIntAt(SERIES_LOWER, 0, lower);
                }
            }
            lower = minScale >= lower ? lower : minScale;
            upper = maxScale <= upper ? upper : maxScale;
            // The histogram widens the range only if the histogram is shown and HistogramListener
            // has already recorded a two-element range.
            if (delegate_this.showHistogram())
            {
                if (histRange != null && histRange.Length == 2)
                {
                    lower = histRange[0] >= lower ? lower : histRange[0];
                    upper = histRange[1] <= upper ? upper : histRange[1];
                }
            }
            // Selects the first #Scale Property with a query string on the config model rather
            // than through PropertySeeker.
            DataSet scaleProperty = (DataSet) configModel.select(
                ".//config:Property[config:name='#Scale'][1]")[0];
            // A range of a single value, where all sources agree and lower equals upper, writes
            // nothing, so scale and zoom keep their previous values.
            if (scaleProperty != null && lower < upper)
            {
                scaleProperty.set(CONFIG_INT_VALUE, new int[] {lower, upper});
                // After the zoom is reset to the full scale, determineZoomInOrOut returns true
                // until the zoom changes again.
                delegate_this.setZoom(lower, upper);
                java.util.Vector propertyPaths = new java.util.Vector();
                propertyPaths.add(Model.Property.SCALE);
                propertyPaths.add(Model.Property.ZOOM);
                widget.updateConfig(propertyPaths);
            }
        }

        /// <summary>
        /// Rebinds the editor to a new volume. The old listener is removed and the sentry cleared,
        /// and a null model only triggers a repaint. Otherwise a sentry is attached, the histogram
        /// is requested if #ShowHistogram is set, the scale is recomputed and the widget repaints.
        /// HistogramListener.completed also ends by calling setScale, so the scale is recomputed
        /// again once histogram data arrives.
        /// </summary>
        public virtual void setVolumeModel(DataSet model)
        {
            ClassificationEditorController delegate_this = this;
            if (volumeSentry != null)
            {
                volumeSentry.removeListener(volumeListener);
            }
            volumeSentry = null;
            volumeModel = model;
            if (volumeModel == null)
            {
                widget.updateUI();
            }
            else
            {
                volumeSentry = new DataDomainSentry(volumeModel, new VolumeQualifier(this));
                volumeSentry.addListener(volumeListener);

                if (delegate_this.showHistogram())
                {
                    delegate_this.setHistogram();
                }
                delegate_this.setScale();
                widget.updateUI();
            }
        }

        /// <summary>
        /// True only when a config model exists and its first #ShowHistogram Property has a natural
        /// value above zero at element 0. A missing property or value gives false.
        /// </summary>
        private bool showHistogram()
        {
            if (configModel != null)
            {
                DataSet property =
                    (DataSet)
                        configModel.select(".//config:Property[config:name='#ShowHistogram'][1]")[0];
                if (property != null && property.getIntAt(CONFIG_NATURAL_VALUE, 0, 0) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each of these getters returns the field itself rather than a copy, so changes a caller
        /// makes to the array are seen by this controller.
        /// </summary>
        public virtual int[] getHistogramRange()
        {
            return histRange;
        }

        public virtual int[] getHistogramDensity()
        {
            return histDensity;
        }

        public virtual double[] getHistogram()
        {
            return origHistogram;
        }

        public virtual double[] getUIHistogram()
        {
            return uiHistogram;
        }

        public virtual NormalizedColor[] getHistogramColors()
        {
            return histColours;
        }

        public virtual DataSet getVolumeModel()
        {
            return volumeModel;
        }

        // Determine if the point in widget pixel coordinates lies over a classification.
        // Returns a Selection with class member null if a classification isn't found.
        private SelectionArgs checkForClassifSelection(Point ptPixels)
        {
            // Hit-tests in two passes: first the segments, by distance to each line, then the
            // filled areas under the curves. In each pass the selected classification is tried
            // first so that it wins overlaps, and the others follow in model order with the
            // selected one skipped. Returns a None selection with indices -1 when there is no
            // volume, no classification list, or no hit.
            ClassificationEditorController delegate_this = this;

            DataAttribute classifications = volumeModel == null
                ? null
                : volumeModel.get(VOLUME_CLASSIFICATION);
            if (volumeModel == null)
            {
                return new SelectionArgs(ItemType.None, ptPixels, null,
                    null, null, null, -1, -1);
            }

            if (classifications == null)
            {
                return new SelectionArgs(ItemType.None, ptPixels, null,
                    null, null, null, -1, -1);
            }

            if (delegate_this.selections().cl != null)
            {
                SelectionArgs selection = delegate_this.checkForClassifSelection(delegate_this.selections().cl,
                    ptPixels);
                if (selection.cl != null)
                {
                    return selection;
                }
            }
            for (int i = 0; i < classifications.size(); i++)
            {
                DataSet cl = (DataSet) classifications.getAt(i);
                // The selected classification was already tested above, so Equals is used to skip
                // it here.
                if (delegate_this.selections().cl != null && (cl).Equals(delegate_this.selections().cl))
                {
                    continue;
                }
                {
                    SelectionArgs selection = delegate_this.checkForClassifSelection(cl, ptPixels);
                    if (selection.cl != null)
                    {
                        return selection;
                    }
                }
            }
            // Segments not found, check areas starting from the back
            if (delegate_this.selections().cl != null)
            {
                SelectionArgs selection = delegate_this.checkForClassifAreaSelection(delegate_this.selections().cl,
                    ptPixels);
                if (selection.cl != null)
                {
                    return selection;
                }
            }
            for (int i = 0; i < classifications.size(); i++)
            {
                DataSet cl = (DataSet) classifications.getAt(i);
                if (delegate_this.selections().cl != null && (cl).Equals(delegate_this.selections().cl))
                {
                    continue;
                }
                {
                    SelectionArgs selection = delegate_this.checkForClassifAreaSelection(cl, ptPixels);
                    if (selection.cl != null)
                    {
                        return selection;
                    }
                }
            }
            return new SelectionArgs(ItemType.None, ptPixels, null,
                null, null, null, -1, -1);
        }

        // Determine if the point in widget pixel coordinates lies over a classification.
        // Returns a Selection.
        private SelectionArgs checkForClassifSelection(DataSet cl, Point ptPixels)
        {
            // Treats each consecutive pair of nodes as a segment in pixel space and returns a
            // Segment selection for the first segment within clickTolerance of the point. The
            // selection carries the scaled click, both scaled endpoints and the segment index i.
            // Shallow segments (|slope| <= 1) measure vertical distance at the click's x, steep
            // ones measure horizontal distance at the click's y, so the tolerance is taken along
            // the axis in which the line changes least. A miss returns a None selection with cl
            // null.
            ClassificationEditorController delegate_this = this;

            double[] map = delegate_this.getOpacityMap(cl);
            // n nodes give n - 1 segments, so a map holding one node or none never enters the
            // loop.
            for (int i = 0; i < map.Length/2 - 1; i++)
            {
                Vector scaledSegmentStart = new Vector(map[2*i], map[2*i + 1]);
                Vector scaledSegmentEnd = new Vector(map[2*(i + 1)], map[2*(i + 1) + 1]);
                Point segmentStart = delegate_this.scaledToClassifArea(scaledSegmentStart);
                Point segmentEnd = delegate_this.scaledToClassifArea(scaledSegmentEnd);
                double m = 0;
                // A vertical segment gets slope double.MaxValue so that it takes the steep branch
                // below.
                if (segmentEnd.x == segmentStart.x)
                {
                    m = double.MaxValue;
                }
                else
                {
                    // Slope of the line
                    m = (segmentEnd.y - segmentStart.y)/((double) (segmentEnd.x - segmentStart.x));
                }
                // Example: start (10,50) and end (30,40) give m = -0.5 and intercept 55. A click
                // at (20,47) meets the line at y 45, and |47 - 45| = 2 is a hit with tolerance 4.
                if (m >= -1 && m <= 1)
                {
                    // The x-range test accepts the click only when segmentStart lies left of or at
                    // segmentEnd in pixels.
                    if (ptPixels.x >= segmentStart.x && ptPixels.x <= segmentEnd.x)
                    {
                        double yInt = segmentStart.y - m*segmentStart.x;
                        int y = Utilities.doubleToInt(m*ptPixels.x + yInt);
                        if (Math.abs(ptPixels.y - y) <= uiParams.clickTolerance)
                        {
                            return new SelectionArgs(ItemType.Segment, ptPixels, cl,
                                delegate_this.classifAreaToScaled(ptPixels), scaledSegmentStart, scaledSegmentEnd, i, -1);
                        }
                    }
                }
                else
                {
                    // Named xInt but computed as the y-intercept, which the steep branch below
                    // solves for x at the click's y. When m is double.MaxValue and the product
                    // overflows to infinity, the band test around segmentStart.x is used instead.
                    double xInt = segmentStart.y - m*segmentStart.x;
                    if (double.IsInfinity(xInt))
                    {
                        if (ptPixels.x >= segmentStart.x - uiParams.clickTolerance &&
                            ptPixels.x <= segmentStart.x + uiParams.clickTolerance)
                        {
                            // Accepts either vertical direction, so which endpoint is higher on
                            // screen does not matter.
                            if (ptPixels.y <= segmentStart.y && ptPixels.y >= segmentEnd.y ||
                                ptPixels.y >= segmentStart.y && ptPixels.y <= segmentEnd.y)
                            {
                                return new SelectionArgs(ItemType.Segment, ptPixels, cl,
                                    delegate_this.classifAreaToScaled(ptPixels), scaledSegmentStart, scaledSegmentEnd, i, -1);
                            }
                        }
                    }
                    else if ((m > 1 && ptPixels.y >= segmentStart.y && ptPixels.y <= segmentEnd.y) ||
                             (m < -1 && ptPixels.y >= segmentEnd.y && ptPixels.y <= segmentStart.y))
                    {
                        // Example: m = 2 through (10,10) gives intercept -10. A click at y 30
                        // gives xThres (30 + 10) / 2 = 20, compared with the click's x.
                        int xThres = Utilities.doubleToInt((ptPixels.y - xInt)/m);
                        if (Math.abs(ptPixels.x - xThres) <= uiParams.clickTolerance)
                        {
                            return new SelectionArgs(ItemType.Segment, ptPixels, cl,
                                delegate_this.classifAreaToScaled(ptPixels), scaledSegmentStart, scaledSegmentEnd, i, -1);
                        }
                    }
                }
            }
            return new SelectionArgs(ptPixels);
        }

        // Determine if the point in widget pixel coordinates lies over a classification.
        // Returns a Selection with class member null if a classification isn't found.
        private SelectionArgs checkForClassifAreaSelection(DataSet cl, Point ptPixels)
        {
            // Tests whether the click lies in the filled region under the opacity curve, working
            // in scaled (density, opacity) units. For a segment whose density span contains the
            // click, flat and vertical segments count as hit below their top. Sloped segments
            // count as hit below the lower endpoint's height, or inside the right triangle formed
            // by the two endpoints and the corner at the higher endpoint's density and the lower
            // endpoint's opacity.
            ClassificationEditorController delegate_this = this;

            Vector scaled = delegate_this.classifAreaToScaled(ptPixels);
            double[] map = delegate_this.getOpacityMap(cl);
            for (int i = 0; i < map.Length/2 - 1; i++)
            {
                Vector segmentStart = new Vector(map[2*i], map[2*i + 1]);
                Vector segmentEnd = new Vector(map[2*(i + 1)], map[2*(i + 1) + 1]);
                // Segments whose density span excludes the click are skipped. A click exactly at a
                // shared node's density is tested against both neighbouring segments.
                if (scaled.x() < segmentStart.x() || scaled.x() > segmentEnd.x())
                {
                    // Out of x bounds, go back around
                    continue;
                }
                // Flat segment: everything from the segment's opacity down to zero is filled.
                if (segmentStart.y() == segmentEnd.y())
                {
                    if (scaled.y() <= segmentStart.y())
                    {
                        return new SelectionArgs(ItemType.ClassificationArea, new Point(ptPixels), cl, null, null, null,
                            -1, -1);
                    }
                }
                else if (segmentStart.x() == segmentEnd.x())
                {
                    if (scaled.y() <= Math.max(segmentStart.y(), segmentEnd.y()))
                    {
                        return new SelectionArgs(ItemType.ClassificationArea, new Point(ptPixels), cl, null, null, null,
                            -1, -1);
                    }
                }
                else
                {
                    // Find the extremity
                    Vector zero = null;
                    // The corner sits under the higher endpoint, at the lower endpoint's opacity,
                    // so the triangle covers the sloped part above the flat band tested next.
                    if (segmentStart.y() > segmentEnd.y())
                    {
                        zero = new Vector(segmentStart.x(), segmentEnd.y());
                    }
                    else
                    {
                        zero = new Vector(segmentEnd.x(), segmentStart.y());
                    }

                    // Check if it is below the extremity
                    if (scaled.y() <= zero.y())
                    {
                        return new SelectionArgs(ItemType.ClassificationArea, new Point(ptPixels), cl, null, null, null,
                            -1, -1);
                    }

                    // Create the triangle using these points
                    double[] bcs = barycentricCoords(scaled, segmentStart, segmentEnd, zero);
                    // For a point inside the triangle the three normalised sub-areas sum to
                    // exactly 1, and outside they sum to more. Example: triangle (0,0), (2,0),
                    // (0,2) with point (0.5,0.5) gives 0.25, 0.25 and 0.5.
                    double total = bcs[0] + bcs[1] + bcs[2];

                    // Check if it is inside the triangle using the barycentric coordinates
                    if (equalEpsilon(total, 1))
                    {
                        return new SelectionArgs(ItemType.ClassificationArea, new Point(ptPixels), cl, null, null, null,
                            -1, -1);
                    }
                }
            }
            return new SelectionArgs(ptPixels);
        }

        /// <summary>
        /// Inclusive comparison with a tolerance of 1e-9, which absorbs rounding in the area
        /// ratios.
        /// </summary>
        private static bool equalEpsilon(double val, double expected)
        {
            const double EPSILON = 0.0000000010;
            return (val + EPSILON) >= expected && (val - EPSILON) <= expected;
        }

        /// <summary>
        /// Half the magnitude of the cross product of edges AB and AC, which is the triangle's
        /// area. For (0,0), (2,0), (0,2) this is 2.
        /// </summary>
        public static double calcTriangleArea(Vector A, Vector B, Vector C)
        {
            Vector v0 = B.subtract(A);
            Vector v1 = C.subtract(A);
            Vector N = v0.vectorproduct(v1);
            return 0.5*Math.abs(N.magnitude());
        }

        /// <summary>
        /// Each of the three sub-triangle areas, (A,B,pt), (B,C,pt) and (A,C,pt), is multiplied by
        /// the reciprocal of the area of ABC. The only caller here passes triangles whose legs
        /// differ in both x and y, so that area is never zero.
        /// </summary>
        public static double[] barycentricCoords(Vector pt, Vector A, Vector B, Vector C)
        {
            double area = 1/calcTriangleArea(A, B, C);
            double[] bcs =
                {
                    calcTriangleArea(A, B, pt)*area,
                    calcTriangleArea(B, C, pt)*area,
                    calcTriangleArea(A, C, pt)*area
                };
            return bcs;
        }

        /// <summary>
        /// Reads the flat density/opacity pairs through a ClassificationProxy and falls back to the
        /// renderer's default value for the opacity attribute when the proxy gives null. A null
        /// classification gives null.
        /// </summary>
        private double[] getOpacityMap(DataSet cl)
        {
            if (cl == null)
                return null;
            double[] ret = new ClassificationProxy(cl).getOpacityMap();
            return ret != null ? ret : (double[]) Renderer3D.defaultValue(cl, CLASSIFICATION_OPACITY, context);
        }


        /// <summary>
        /// Unlike the DataSet overload, returns whatever the proxy gives, with no default fallback.
        /// insertOpacityNode uses this form.
        /// </summary>
        public virtual double[] getOpacityMap(ClassificationProxy proxy)
        {
            if (proxy == null)
                return null;
            return proxy.getOpacityMap();
        }


        /// <summary>
        /// Same lookup as the DataSet getOpacityMap, for the red channel, with the renderer default
        /// as fallback. The green and blue versions below follow the same pattern.
        /// </summary>
        private double[] getRedMap(DataSet cl)
        {
            if (cl == null)
                return null;
            double[] ret = new ClassificationProxy(cl).getRedMap();
            return ret != null ? ret : (double[]) Renderer3D.defaultValue(cl, CLASSIFICATION_RED, context);
        }

        public virtual double[] getRedMap(ClassificationProxy proxy)
        {
            if (proxy == null)
                return null;
            return proxy.getRedMap();
        }

        /// <summary>
        /// Green channel, with the same proxy-then-default lookup as the red map.
        /// </summary>
        private double[] getGreenMap(DataSet cl)
        {
            if (cl == null)
                return null;
            double[] ret = new ClassificationProxy(cl).getGreenMap();
            return ret != null ? ret : (double[]) Renderer3D.defaultValue(cl, CLASSIFICATION_GREEN, context);
        }

        public virtual double[] getGreenMap(ClassificationProxy proxy)
        {
            if (proxy == null)
                return null;
            return proxy.getGreenMap();
        }

        /// <summary>
        /// Blue channel, with the same proxy-then-default lookup as the red map.
        /// </summary>
        private double[] getBlueMap(DataSet cl)
        {
            if (cl == null)
                return null;
            double[] ret = new ClassificationProxy(cl).getBlueMap();
            return ret != null ? ret : (double[]) Renderer3D.defaultValue(cl, CLASSIFICATION_BLUE, context);
        }

        public virtual double[] getBlueMap(ClassificationProxy proxy)
        {
            if (proxy == null)
                return null;
            return proxy.getBlueMap();
        }

        /// <summary>
        /// Does nothing when the classification has fewer than two nodes, so its last remaining
        /// node is never removed. An index at or past the node count is logged and ignored.
        /// Node-string storage loses one entry. Separate-map storage is edited at the same pair
        /// position in all four maps inside one beginUpdate/endUpdate bracket, with endUpdate in
        /// finally so an exception cannot leave the batch open.
        /// </summary>
        public virtual void deleteOpacityNode(DataSet cl, int node)
        {
            int numNodes = new ClassificationProxy(cl).numNodes();
            if (numNodes < 2)
                return;
            if (numNodes <= node)
            {
                logger.error("deleteOpacityNode: invalid node index");
                return;
            }
            DataAttribute opacityMap = null;
            if (cl.contains(CLASSIFICATION_NODES))
            {
                opacityMap = cl.get(CLASSIFICATION_NODES);
                opacityMap.remove(node);
            }
            else if (cl.contains(CLASSIFICATION_OPACITY))
            {
                cl.beginUpdate();
                try
                {
                    opacityMap = cl.get(CLASSIFICATION_OPACITY);
                    opacityMap.remove(2*node, 2*node + 2);
                    opacityMap = cl.get(CLASSIFICATION_RED);
                    opacityMap.remove(2*node, 2*node + 2);
                    opacityMap = cl.get(CLASSIFICATION_GREEN);
                    opacityMap.remove(2*node, 2*node + 2);
                    opacityMap = cl.get(CLASSIFICATION_BLUE);
                    opacityMap.remove(2*node, 2*node + 2);
                }
                finally
                {
                    cl.endUpdate();
                }
            }
        }

        /// <summary>
        /// Inserts a node at a scaled point and chooses its colour from the existing maps. Before
        /// the first node it copies the first colour and inserts at position 0. At or after the
        /// last density it copies the last colour and appends. Otherwise it interpolates linearly
        /// between the bracketing nodes and inserts in front of the first node with a greater
        /// density. Example: nodes at 100 and 300 with red 0.2 and 0.6 give red 0.4 at flat index 2
        /// for density 200.
        /// </summary>
        public virtual void insertOpacityNode(DataSet cl, Vector scaled)
        {
            ClassificationProxy proxy = new ClassificationProxy(cl);
            double[] om = getOpacityMap(proxy);
            double[] red = getRedMap(proxy);
            double[] green = getGreenMap(proxy);
            double[] blue = getBlueMap(proxy);
            // index is a position in the flat pair array, twice the node number, and -1 means
            // append.
            int index = -1;
            // Generate default red, green and blue values by interpolation
            double r = 0;
            double g = 0;
            double b = 0;
            // An empty map has no colours to copy, so the default node colour is used and the node
            // is appended.
            if (om.Length == 0)
            {
                r = defaultNodeColor.r;
                g = defaultNodeColor.r;
                b = defaultNodeColor.r;
            }
            else if (scaled.x() < om[0])
            {
                index = 0;
                r = red[0 + 1];
                g = green[0 + 1];
                b = blue[0 + 1];
            }
            else if (scaled.x() >= om[om.Length - 2])
            {
                r = red[om.Length - 2 + 1];
                g = green[om.Length - 2 + 1];
                b = blue[om.Length - 2 + 1];
            }
            else
            {
                for (int i = 2; i < om.Length; i += 2)
                {
                    if (om[i] > scaled.x())
                    {
                        double t = (scaled.x() - om[i - 2])/(om[i] - om[i - 2]);
                        r = red[i - 1] + (red[i + 1] - red[i - 1])*t;
                        g = green[i - 1] + (green[i + 1] - green[i - 1])*t;
                        b = blue[i - 1] + (blue[i + 1] - blue[i - 1])*t;
                        index = i;
                        break;
                    }
                }
            }
            // Add new node(s)
            DataAttribute opacityMap = null;
            if (cl.contains(CLASSIFICATION_NODES))
            {
                opacityMap = cl.get(CLASSIFICATION_NODES);
                // index/2 turns the flat position into a node position. For the append case, -1/2
                // is 0 in integer division, which passes this check and reaches the add below.
                if (opacityMap.size() < index/2)
                {
                    logger.error("insertOpacityNode: invalid node index");
                    return;
                }

                // Create new node string
                String node = ClassificationProxy.createNode(r, g, b, scaled.x(), scaled.y());
                if (index >= 0)
                {
                    opacityMap.insert(index/2, node);
                }
                else
                {
                    opacityMap.add(node);
                }
            }
            else if (cl.contains(CLASSIFICATION_OPACITY))
            {
                // Insert new vertex in opacity map
                opacityMap = cl.get(CLASSIFICATION_OPACITY);

                // Insert a new red, green and blue value at the corresponding indices in the respective maps.
                DataAttribute redMap = cl.get(CLASSIFICATION_RED);
                DataAttribute greenMap = cl.get(CLASSIFICATION_GREEN);
                DataAttribute blueMap = cl.get(CLASSIFICATION_BLUE);

                // Each colour map gets the new density in its even slot and its own component in
                // the odd slot, so all four maps stay index-aligned. The whole edit is one update
                // bracket.
                cl.beginUpdate();
                try
                {
                    if (index >= 0)
                    {
                        opacityMap.insert(index, new java.lang.Double(scaled.x()));
                        opacityMap.insert(index + 1, new java.lang.Double(scaled.y()));
                        redMap.insert(index, new java.lang.Double(scaled.x()));
                        redMap.insert(index + 1, new java.lang.Double(r));
                        greenMap.insert(index, new java.lang.Double(scaled.x()));
                        greenMap.insert(index + 1, new java.lang.Double(g));
                        blueMap.insert(index, new java.lang.Double(scaled.x()));
                        blueMap.insert(index + 1, new java.lang.Double(b));
                    }
                    else
                    {
                        opacityMap.add(new java.lang.Double(scaled.x()));
                        opacityMap.add(new java.lang.Double(scaled.y()));
                        redMap.add(new java.lang.Double(scaled.x()));
                        redMap.add(new java.lang.Double(r));
                        greenMap.add(new java.lang.Double(scaled.x()));
                        greenMap.add(new java.lang.Double(g));
                        blueMap.add(new java.lang.Double(scaled.x()));
                        blueMap.add(new java.lang.Double(b));
                    }
                }
                finally
                {
                    cl.endUpdate();
                }
            }
        }

        /// <summary>
        /// Recreates the holder if it is ever null, so callers can use selections() without
        /// checking for null.
        /// </summary>
        private SelectionArgs selections()
        {
            if (selectionArgs == null)
            {
                selectionArgs = new SelectionArgs();
            }
            return selectionArgs;
        }

        /// <summary>
        /// Clears the selection, then selects cl only if it is found in the volume's classification
        /// list, repainting and publishing the change to any attached CurrencySelection. Null, or a
        /// classification not in the volume, leaves nothing selected and notifies no one. The loop
        /// does not stop at a match, so a classification listed twice repaints and notifies twice.
        /// </summary>
        public virtual void setSelectedClassification(DataSet cl)
        {
            ClassificationEditorController delegate_this = this;

            delegate_this.selections().cl = null;
            if (volumeModel == null)
            {
                return;
            }
            DataAttribute classifications = volumeModel.get(VOLUME_CLASSIFICATION);
            if (classifications == null)
            {
                return;
            }
            for (int i = 0; i < classifications.size(); i++)
            {
                DataSet hcl = (DataSet) classifications.getAt(i);
                if ((hcl).Equals(cl))
                {
                    delegate_this.selections().cl = cl;
                    widget.updateUI();
                    delegate_this.notifyCurrencyChange(cl);
                }
            }
        }

        private void notifyCurrencyChange(DataSet cl)
        {
            if (currencySelection != null)
            {
                currencySelection.setSelection(cl);
            }
        }


        /// <summary>
        /// Matches the same way as setSelectedClassification, but stops at the first match and
        /// publishes nothing to currencySelection. It runs in response to an incoming tissue
        /// currency change.
        /// </summary>
        private void setSelectedTissue(DataSet cl)
        {
            ClassificationEditorController delegate_this = this;

            delegate_this.selections().cl = null;
            if (volumeModel == null)
            {
                return;
            }
            DataAttribute classifications = volumeModel.get(VOLUME_CLASSIFICATION);
            if (classifications == null)
            {
                return;
            }
            for (int i = 0; i < classifications.size(); i++)
            {
                DataSet hcl = (DataSet) classifications.getAt(i);
                if ((hcl).Equals(cl))
                {
                    delegate_this.selections().cl = cl;
                    widget.updateUI();
                    break;
                }
            }
        }

        public virtual DataSet getSelectedClassification()
        {
            ClassificationEditorController delegate_this = this;

            return delegate_this.selections().cl;
        }

        /// This is an internal utility method.
        private bool ptInRect(Point pt, double rx, double ry, double rw, double rh)
        {
            // Inclusive on all four edges, so a point exactly on the right or bottom border still
            // counts as inside.
            if (pt.x < rx || pt.x > rx + rw)
            {
                return false;
            }
            if (pt.y < ry || pt.y > ry + rh)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Searches the whole config set for a Property with the given name and returns its
        /// configType attribute as an array, or null when no such Property exists.
        /// </summary>
        public static Object getConfigProperty(DataSet dataSet, int configType, string name)
        {
            DataSet property = (DataSet) dataSet.traverse(propseeker, name);
            return property == null ? null : property.get(configType).toArray();
        }

        /// <summary>
        /// When no Property has the name, a new one is created, named and appended under
        /// CONFIG_PROPERTY, so setting works for names not yet present. The value is then stored
        /// under configType.
        /// </summary>
        public static void setConfigProperty(DataSet dataSet, int configType, string name, Object value)
        {
            DataSet property = (DataSet) dataSet.traverse(propseeker, name);
            if (property == null)
            {
                property = ContextBroker.infospace().createDataSet(lornevia.data.Config.Property);
                property.set(CONFIG_PROPERTY_NAME, name);
                dataSet.add(CONFIG_PROPERTY, property);
            }
            property.set(configType, value);
        }

        /// <summary>
        /// The instance overloads take their arguments in different orders, (name, type) for get
        /// and (type, name, value) for set, and both act on the current config model.
        /// </summary>
        public virtual object getConfigProperty(string name, int configType)
        {
            return getConfigProperty(getModel(), configType, name);
        }

        public virtual void setConfigProperty(int configType, string name, Object value)
        {
            setConfigProperty(getModel(), configType, name, value);
        }

        /// <summary>
        /// The #Scale pair {lower, upper}, read through the widget. Callers index [0] and [1]
        /// directly, so the property has to exist.
        /// </summary>
        private int[] getScale()
        {
            return (int[]) widget.getConfigProperty(Model.Property.SCALE, CONFIG_INT_VALUE);
        }

        /// <summary>
        /// The visible density range {lower, upper}. UIManager maps densities through it, and
        /// setScale resets it to the full scale.
        /// </summary>
        private int[] getZoom()
        {
            return (int[]) widget.getConfigProperty(Model.Property.ZOOM, CONFIG_INT_VALUE);
        }

        private void setZoom(int lower, int upper)
        {
            widget.setConfigProperty(CONFIG_INT_VALUE, Model.Property.ZOOM, new int[] {lower, upper});
        }

        /// <summary>
        /// Number of drag moves between model update flushes, passed to ModelUpdater. It is 1 with
        /// no volume loaded, otherwise element 0 of #UpdateInterval.
        /// </summary>
        private int getUpdateInterval()
        {
            if (volumeModel == null)
            {
                return 1;
            }
            return
                ((int[]) widget.getConfigProperty(Model.Property.UPDATE_INTERVAL, CONFIG_NATURAL_VALUE))
                    [0];
        }

        /// <summary>
        /// True only while setDRC is writing VOLUME_SCALE, so a nested call during that write
        /// returns at once.
        /// </summary>
        bool settingDRC = false;

        /// <summary>
        /// Stores the display range on the volume. A range equal to the full scale removes the
        /// attribute instead, so the volume holds no explicit range for the default. Example: with
        /// scale -1000..3000, a request for -1000..3000 removes it and -200..800 stores {-200,
        /// 800}.
        /// </summary>
        public virtual void setDRC(int lower, int upper)
        {
            ClassificationEditorController delegate_this = this;
            if (settingDRC) return; // Prevent recursive stack overflow
            if (volumeModel == null)
            {
                return;
            }
            settingDRC = true;
            int[] scale = delegate_this.getScale();
            // if default scale
            if (scale[0] == lower && scale[1] == upper)
                // remove the volume DRC to reset it back to default
                volumeModel.remove(VOLUME_SCALE);
            else
                volumeModel.set(VOLUME_SCALE, new int[] {lower, upper});
            settingDRC = false;
        }

        /// <summary>
        /// Writes one amount at both the above- and below-threshold positions of the selected
        /// classification's modulation attribute, inside one update bracket. With nothing selected
        /// it does nothing.
        /// </summary>
        private void setOpacityModulation(double om)
        {
            ClassificationEditorController delegate_this = this;
            if (delegate_this.selections().cl != null)
            {
                delegate_this.selections().cl.beginUpdate();
                try
                {
                    delegate_this.selections().cl.setAt(
                        CLASSIFICATION_OPACITY_MODULATION,
                        OPACITY_MODULATION_ABOVE_THRESHOLD,
                        om);
                    delegate_this.selections().cl.setAt(
                        CLASSIFICATION_OPACITY_MODULATION,
                        OPACITY_MODULATION_BELOW_THRESHOLD,
                        om);
                }
                finally
                {
                    delegate_this.selections().cl.endUpdate();
                }
            }
        }

        /// <summary>
        /// Disabled unless both the threshold and modulation attributes exist. Otherwise the sign
        /// of the last modulation element decides: positive gives EnhanceTransparency, zero or
        /// negative gives ReduceRinging.
        /// </summary>
        public virtual OpacityModulationMode getOpacityModulationMode(DataSet cl)
        {
            OpacityModulationMode mode = OpacityModulationMode.Disabled;
            if (cl != null &&
                cl.contains(CLASSIFICATION_OPACITY_MODULATION_THRESHOLD) &&
                cl.contains(CLASSIFICATION_OPACITY_MODULATION))
            {
                double ring = cl.getDoubleAt(CLASSIFICATION_OPACITY_MODULATION,
                    cl.sizeOf(CLASSIFICATION_OPACITY_MODULATION) - 1);
                if (ring > 0)
                {
                    mode = OpacityModulationMode.EnhanceTransparency;
                }
                else
                {
                    mode = OpacityModulationMode.ReduceRinging;
                }
            }
            return mode;
        }

        /// <summary>
        /// The public mouse entry points only forward to MouseHandler, which owns the press state
        /// and the drag dispatch.
        /// </summary>
        public virtual void onMouseHover(Point ptPixels)
        {
            mouseHandler.onMouseHover(ptPixels);
        }

        public virtual void onMouseDown(Point ptPixels, int button)
        {
            mouseHandler.onMouseDown(ptPixels, button);
        }

        public virtual void onMouseUp(Point ptPixels, int button)
        {
            mouseHandler.onMouseUp(ptPixels, button);
        }

        public virtual void onMouseMove(Point ptPixels)
        {
            mouseHandler.onMouseMove(ptPixels);
        }

        public virtual void onFocusGained()
        {
        }

        /// <summary>
        /// Losing focus is treated as a release at the last recorded move position with the held
        /// button. This ends any drag, closes the updater and clears mouseDown.
        /// </summary>
        public virtual void onFocusLost()
        {
            onMouseUp(mouseHandler.ptMouseMove, uiParams.buttonDown);
        }

        /// <summary>
        /// No tooltip while a button is held. Otherwise the point is hit-tested and the format for
        /// that item type is filled in, with null returned over empty space.
        /// </summary>
        public virtual String getToolTipText(Point ptPixels)
        {
            if (!uiParams.mouseDown)
            {
                String txt = null;
                SelectionArgs selection = uiManager.determineSelection(ptPixels);
                if (selection != null && selection.type != ItemType.None)
                {
                    txt = ClassificationEditorController.generateTooltip(uiParams.tooltipFormats[selection.type.value],
                        selection,
                        uiParams.tooltipDecimalPlaces);
                }
                return txt;
            }
            return null;
        }

        /// <summary>
        /// Clamps in place, density to the #Scale range and opacity to [0, 1]. Example: with scale
        /// 0..1000, (1200, -0.1) becomes (1000, 0).
        /// </summary>
        public virtual void clipScaledPoint(Vector scaled)
        {
            ClassificationEditorController delegate_this = this;

            int[] scale = delegate_this.getScale();
            if (scaled.x() < scale[0])
            {
                scaled.set(0, scale[0]);
            }
            else if (scaled.x() > scale[1])
            {
                scaled.set(0, scale[1]);
            }
            if (scaled.y() < 0)
            {
                scaled.set(1, 0);
            }
            else if (scaled.y() > 1)
            {
                scaled.set(1, 1);
            }
        }

        /// <summary>
        /// Rounds the density component to the nearest whole number, in place, and leaves opacity
        /// unchanged.
        /// </summary>
        private static void snapScaledPoint(Vector scaled)
        {
            scaled.set(0, Math.round(scaled.x()));
        }

        /// <summary>
        /// Sets the modulation threshold to the density span where the opacity curve is non-zero,
        /// widened outward to the neighbouring node at each end when its density differs. The
        /// forward scan finds the first node with non-zero opacity, and the backward scan mirrors
        /// it with the following node. Example: densities 0, 100, 200, 300 with opacities 0, 0.5,
        /// 0.5, 0 give {0, 300}.
        /// </summary>
        public virtual void updateModulationDensityRange(DataSet tissue)
        {
            ClassificationEditorController delegate_this = this;
            if (tissue == null)
                return;
            // Update Opacity modulation threshold
            int lower = int.MaxValue;
            int upper = int.MinValue;
            double[] om = delegate_this.getOpacityMap(tissue);
            if (om != null)
            {
                for (int i = 1; i < om.Length; i += 2)
                {
                    if (om[i] != 0)
                    {
                        if (i >= 2 && Utilities.doubleToInt(om[i - 3]) != Utilities.doubleToInt(om[i - 1]))
                            lower = Utilities.doubleToInt(om[i - 3]);
                        else
                            lower = Utilities.doubleToInt(om[i - 1]);
                        break;
                    }
                }
                for (int i = om.Length - 1; i > 0; i -= 2)
                {
                    if (om[i] != 0)
                    {
                        if (i <= om.Length - 3 && Utilities.doubleToInt(om[i - 1]) != Utilities.doubleToInt(om[i + 1]))
                            upper = Utilities.doubleToInt(om[i + 1]);
                        else
                            upper = Utilities.doubleToInt(om[i - 1]);
                        break;
                    }
                }
                // An all-zero curve leaves lower at int.MaxValue and upper at int.MinValue, so
                // nothing is written and the old threshold stays.
                if (upper >= lower)
                {
                    tissue.set(CLASSIFICATION_OPACITY_MODULATION_THRESHOLD,
                        new int[] {lower, upper});
                }
            }
        }

        /// <summary>
        /// A node of the already selected classification is preferred, so a press near it keeps
        /// that classification even where curves overlap. Otherwise all curves are hit-tested, and
        /// a curve hit is upgraded to a Node hit when a node of that curve is under the point.
        /// Empty space gives a Graph selection that carries the scaled point and no classification.
        /// </summary>
        public virtual SelectionArgs determineGraphSelection(Point ptPixels)
        {
            ClassificationEditorController delegate_this = this;
            SelectionArgs result = null;
            if (delegate_this.selections().cl != null)
            {
                // was already selected from mouse down, check if still within tolerance
                result = delegate_this.checkForNodeSelection(delegate_this.selections().cl, ptPixels);
                if (result.type == ItemType.Node)
                {
                    return result;
                }
            }
            // was not already selected from mouse down or now moved out of tolerance, search for selection again
            result = delegate_this.checkForClassifSelection(ptPixels);
            if (result.cl != null)
            {
                SelectionArgs sa = delegate_this.checkForNodeSelection(result.cl, ptPixels);
                if (sa.type == ItemType.Node)
                {
                    return sa;
                }
                else
                {
                    return result;
                }
            }
            else
            {
                return new SelectionArgs(ItemType.Graph, ptPixels, null,
                    delegate_this.classifAreaToScaled(ptPixels), null, null, -1, -1);
            }
        }

        /// <summary>
        /// Starts a node drag by opening a ModelUpdater on the selected classification and
        /// recording the press point.
        /// </summary>
        private void startMoveNode(Point ptPixels)
        {
            ClassificationEditorController delegate_this = this;
            updater = new ModelUpdater(this, delegate_this.selections().cl, delegate_this.getUpdateInterval());
            delegate_this.selections().ptPixels = new Point(ptPixels);
            action = Action.Node;
            // Find the bounds that the node can move in
            int[] scale = delegate_this.getScale();
            maxLeft = scale[0];
            maxRight = scale[1];
            ClassificationProxy proxy = new ClassificationProxy(delegate_this.selections().cl);
            // The node may move only between its neighbours' densities, or to the scale ends for
            // the first and last nodes, so dragging can never reorder nodes. Example: neighbours
            // at 100 and 300 confine the node to 100..300.
            if (delegate_this.selections().nodeIndex > 0)
            {
                maxLeft = proxy.getOpacityNode(delegate_this.selections().nodeIndex - 1).x();
            }
            if (delegate_this.selections().nodeIndex < proxy.numNodes() - 1)
            {
                maxRight = proxy.getOpacityNode(delegate_this.selections().nodeIndex + 1).x();
            }
        }

        /// <summary>
        /// Converts the pointer to scaled units, clamps density to the bounds set by startMoveNode
        /// and opacity to [0, 1], records the result as the selection's node and writes it to the
        /// model.
        /// </summary>
        private void doMoveNode(Point ptPixels)
        {
            ClassificationEditorController delegate_this = this;
            delegate_this.selections().ptPixels = new Point(ptPixels);
            Vector scaled = delegate_this.classifAreaToScaled(ptPixels);
            if (scaled.x() < maxLeft)
            {
                scaled.set(0, maxLeft);
            }
            if (scaled.x() > maxRight)
            {
                scaled.set(0, maxRight);
            }
            if (scaled.y() < 0)
            {
                scaled.set(1, 0);
            }

            if (scaled.y() > 1)
            {
                scaled.set(1, 1);
            }

            delegate_this.selections().node = scaled;
            setOpacityNode(delegate_this.selections().cl, delegate_this.selections().nodeIndex, scaled);
        }

        /// <summary>
        /// Density limits for the node drag in progress, set by startMoveNode and enforced by
        /// doMoveNode.
        /// </summary>
        private double maxLeft = 0;
        private double maxRight = 0;
        private Vector maxScaledDeltaTopLeft = null;
        private Vector maxScaledDeltaBottomRight = null;
        private Vector segLeft = null;
        private Vector segRight = null;
        private DataSet moveClass = null;

        /// Converts from scaled coordinates to widget coordinates
        /// @return The position of the scaled coordinate
        public virtual Point scaledToClassifArea(Vector scaled)
        {
            return uiManager.scaledToClassifArea(scaled);
        }

        /// Converts from widget coordinates to scaled coordinates
        /// @return The position of the widget coordinate
        public virtual Vector classifAreaToScaled(Point pt)
        {
            return uiManager.classifAreaToScaled(pt);
        }

        public virtual Vector classifAreaToNormalized(Point pt)
        {
            return uiManager.classifAreaToNormalized(pt);
        }

        /**
         * Retrieves the opacity modulation amount of a classification.
         *
         * @param cl The classification that the value will be retrieved from.
         * @return The opacity modulation amount, or -1 if cl does not define an opacity modulation value.
         */

        public static double getOpacityModulation(DataSet cl)
        {
            // Only the above-threshold element is read. setOpacityModulation keeps both elements
            // equal.
            return cl != null && cl.contains(CLASSIFICATION_OPACITY_MODULATION) ? cl.getDoubleAt(CLASSIFICATION_OPACITY_MODULATION, OPACITY_MODULATION_ABOVE_THRESHOLD) : -1;
        }

        /// <summary>
        /// True only when the zoom range is exactly the #Scale range, which holds right after
        /// setScale.
        /// </summary>
        public virtual bool determineZoomInOrOut()
        {
            ClassificationEditorController delegate_this = this;
            int[] zoom = delegate_this.getZoom();
            int[] scale = delegate_this.getScale();
            return zoom[0] == scale[0] && zoom[1] == scale[1];
        }

        /// <summary>
        /// Clamps each of the first three elements to 0..255 in the caller's own array before
        /// building the colour. Example: {300, -5, 128} becomes {255, 0, 128}.
        /// </summary>
        private Color intArrayToColor(int[] arr)
        {
            arr[0] = Math.max(0, arr[0]);
            arr[0] = Math.min(255, arr[0]);

            arr[1] = Math.max(0, arr[1]);
            arr[1] = Math.min(255, arr[1]);

            arr[2] = Math.max(0, arr[2]);
            arr[2] = Math.min(255, arr[2]);

            return new Color(arr[0], arr[1], arr[2]);
        }

        /// <summary>
        /// Maps LEFT, MIDDLE and RIGHT in any letter case to 1, 2 and 3. Null, None and any other
        /// text give -1, the value that leaves a MouseConfig gesture unassigned.
        /// </summary>
        internal static int stringToMouseButton(String button)
        {
            if (button == null)
                return -1;
            else if (StringImpl.equalsIgnoreCase(button, "LEFT"))
                return 1;
            else if (StringImpl.equalsIgnoreCase(button, "MIDDLE"))
                return 2;
            else if (StringImpl.equalsIgnoreCase(button, "RIGHT"))
                return 3;
            else return -1;
        }

        public virtual Rectangle calcClassificationHandle(DataSet cl)
        {
            return uiManager.calcClassificationHandle(cl);
        }

        /// <summary>
        /// Inclusive on all edges, like the coordinate overload, so a point on the right or bottom
        /// border of a rectangle counts as inside.
        /// </summary>
        private bool ptInRect(Point pt, Rectangle rect)
        {
            if (pt.x < rect.x || pt.x > rect.x + rect.width)
            {
                return false;
            }
            if (pt.y < rect.y || pt.y > rect.y + rect.height)
            {
                return false;
            }
            return true;
        }

        /**
         * Rounds a number to a given maximum number of decimal places.
         *
         * @param v The value to be rounded.
         * @param maxDecimalPlaces The maximum number of decimal places to round.
         * @return The rounded value.
         */

        public static double roundToDecimalPlace(double v, int maxDecimalPlaces)
        {
            // A negative count returns v unchanged. Otherwise v is scaled by 10^places, rounded
            // and scaled back: 3.14159 with 2 places gives 314.159, then 314, then 3.14.
            if (maxDecimalPlaces < 0)
                return v;
            double pow = Math.pow(10, maxDecimalPlaces);

            v = v*pow;
            v = (int) Math.round(v);
            return v/pow;
        }

        /**
         * Converts a signed byte into an unsigned byte representation.
         *
         * @param b Any byte value between 0-255.
         * @return An integer.
         */

        public static int signedToUnsigned(sbyte b)
        {
            // Adds 256 to negative values, so -1 becomes 255 and -128 becomes 128, while 0..127
            // pass through.
            return (b < 0) ? 256 + b : (int) b;
        }

        // Prepare the histogram data for display
        public static double[] prepareUIHistogram(double[] hist)
        {
            //initial max value in case the matched modality yields no
            //negative values (which it shouldn't)
            double max = 0;
            // max starts at 0, so for an all-zero histogram it stays 0 and each ratio below is
            // 0/0, which is NaN.
            for (int i = 0; i < hist.Length; i++)
            {
                if (hist[i] > max)
                {
                    max = hist[i];
                }
            }
            double[] retVal = new double[hist.Length];
            // Each count is divided by the maximum, stretched to 1..10000, and turned into a
            // base-10000 log, so an empty bin gives 0 and the tallest bin gives 1. Example: a bin
            // at 1% of the maximum gives log(100.99)/log(10000), about 0.50.
            double log1e5 = Math.log(10000);
            for (int i = 0; i < hist.Length; i++)
            {
                double val = hist[i]/max;

                val = 9999*val + 1;

                //get the log of the result (base10000)
                val = Math.log(val)/log1e5;

                retVal[i] = val;
            }

            return retVal;
        }

        /// <summary>
        /// Builds a node-string classification from flat density/opacity pairs, with every node
        /// given the colour (r, g, b), and appends it to the volume's classification list. With no
        /// volume it returns null and changes nothing. An odd-length opMap loses its last value,
        /// because Length/2 truncates.
        /// </summary>
        public virtual DataSet addClassification(double[] opMap, double r, double g, double b)
        {
            if (volumeModel == null)
            {
                //No Volume.
                return null;
            }

            //create the opacity nodes
            String[] arrNodes = new String[(opMap.Length/2)];

            for (int i = 0; i < arrNodes.Length; i++)
            {
                arrNodes[i] = ClassificationProxy.createNode(r, g, b, opMap[2*i], opMap[2*i + 1]);
            }

            DataSet newClassification = ContextBroker.infospace().createDataSet("volume:Classification");
            newClassification.set(CLASSIFICATION_NODES, arrNodes);

            DataAttribute classifications = volumeModel.get(VOLUME_CLASSIFICATION);
            // Both branches append. Inserting at 0 is used when the volume has no classification
            // list yet.
            if (classifications == null)
            {
                volumeModel.insert(VOLUME_CLASSIFICATION, 0, newClassification);
            }
            else
            {
                volumeModel.insert(VOLUME_CLASSIFICATION, classifications.size(), newClassification);
            }

            return newClassification;
        }

        /// <summary>
        /// Removes only the first classification that Equals cl and reports whether one was found.
        /// A null classification, no volume, or no list gives false.
        /// </summary>
        public virtual bool removeClassification(DataSet cl)
        {
            if (cl == null || volumeModel == null || !volumeModel.contains(VOLUME_CLASSIFICATION))
            {
                return false;
            }

            bool found = false;
            DataAttribute dataAttribute = volumeModel.get(VOLUME_CLASSIFICATION);
            for (int i = 0; i < dataAttribute.size(); i++)
            {
                if (((DataSet) dataAttribute.getAt(i)).Equals(cl))
                {
                    volumeModel.remove(VOLUME_CLASSIFICATION, i);
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Returns null for any index outside 0..count-1 or when no volume is loaded, instead of
        /// letting the model lookup fail.
        /// </summary>
        public virtual DataSet getClassification(int i)
        {
            if (volumeModel == null || i < 0 || i >= getNumClassifications())
            {
                return null;
            }
            else
                return volumeModel.getDataSetAt(VOLUME_CLASSIFICATION, i);
        }

        public virtual int getNumClassifications()
        {
            if (volumeModel == null || !volumeModel.contains(VOLUME_CLASSIFICATION))
            {
                return 0;
            }
            else
                return volumeModel.get(VOLUME_CLASSIFICATION).size();
        }

        /// <summary>
        /// Recolours every node with one colour and keeps densities and opacities. Node strings are
        /// rebuilt from their parsed density and opacity. Separate colour maps get r, g and b
        /// written into every odd slot inside one update bracket. The opacity map itself is never
        /// touched.
        /// </summary>
        public virtual void setClassificationColor(DataSet cl, double r, double g, double b)
        {
            if (cl.contains(CLASSIFICATION_NODES))
            {
                String[] nodes = (String[]) cl.get(CLASSIFICATION_NODES).toArray();
                for (int i = 0; i < nodes.Length; i++)
                {
                    nodes[i] = ClassificationProxy.createNode(r, g, b,
                        ClassificationProxy.getNodeDensity(nodes[i]), ClassificationProxy.getNodeOpacity(nodes[i]));
                }
                cl.set(CLASSIFICATION_NODES, nodes);
            }
            else if (cl.contains(CLASSIFICATION_RED))
            {
                cl.beginUpdate();
                try
                {
                    double[] marr = null;
                    double[] narr = null;
                    double[] oarr = null;
                    marr = (double[]) cl.get(CLASSIFICATION_RED).toArray();
                    narr = (double[]) cl.get(CLASSIFICATION_GREEN).toArray();
                    oarr = (double[]) cl.get(CLASSIFICATION_BLUE).toArray();

                    for (int n = 0; n < marr.Length; n += 2)
                    {
                        marr[n + 1] = r;
                        narr[n + 1] = g;
                        oarr[n + 1] = b;
                    }

                    cl.set(CLASSIFICATION_RED, marr);
                    cl.set(CLASSIFICATION_GREEN, narr);
                    cl.set(CLASSIFICATION_BLUE, oarr);
                }
                finally
                {
                    cl.endUpdate();
                }
            }
        }

        /// <summary>
        /// Applies one colour per node, only when nodeColours matches the node count for node
        /// strings or half the opacity map's length for separate maps. A mismatch changes nothing.
        /// For separate maps the colour maps are rebuilt from the opacity map's densities with each
        /// component divided by 255, so red 51 becomes 0.2.
        /// </summary>
        public virtual void setClassificationColor(DataSet cl, Color[] nodeColours)
        {
            if (cl.contains(CLASSIFICATION_NODES))
            {
                String[] nodes = (String[]) cl.get(CLASSIFICATION_NODES).toArray();
                if (nodes.Length == nodeColours.Length)
                {
                    for (int i = 0; i < nodes.Length; i++)
                    {
                        nodes[i] = ClassificationProxy.replaceNodeColour(nodes[i], nodeColours[i]);
                    }

                    cl.set(CLASSIFICATION_NODES, nodes);
                }
            }
            else if (cl.contains(CLASSIFICATION_OPACITY))
            {
                double[] om = (double[]) cl.get(CLASSIFICATION_OPACITY).toArray();
                if (om.Length == nodeColours.Length*2)
                {
                    double[] rm = new double[om.Length];
                    double[] gm = new double[om.Length];
                    double[] bm = new double[om.Length];
                    for (int i = 0; i < nodeColours.Length; i++)
                    {
                        rm[2*i] = gm[2*i] = bm[2*i] = om[2*i];
                        rm[2*i + 1] = nodeColours[i].getRed()/255.0;
                        gm[2*i + 1] = nodeColours[i].getGreen()/255.0;
                        bm[2*i + 1] = nodeColours[i].getBlue()/255.0;
                    }

                    cl.beginUpdate();
                    try
                    {
                        cl.set(CLASSIFICATION_RED, rm);
                        cl.set(CLASSIFICATION_GREEN, gm);
                        cl.set(CLASSIFICATION_BLUE, bm);
                    }
                    finally
                    {
                        cl.endUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Ignores null and creates the multicaster on first use.
        /// </summary>
        public virtual void addListener(ClassificationEditor.Listener listener)
        {
            if (listener == null)
            {
                return;
            }
            if (multicaster == null)
            {
                multicaster = new EventMulticaster();
            }
            multicaster.add(listener);
        }

        /// <summary>
        /// Drops the multicaster once it is empty, so a null multicaster means there are no
        /// listeners.
        /// </summary>
        public virtual void removeListener(ClassificationEditor.Listener listener)
        {
            if (listener == null || multicaster == null)
            {
                return;
            }
            multicaster.remove(listener);
            if (multicaster.isEmpty())
            {
                multicaster = null;
            }
        }

        /// <summary>
        /// Keeps the actor when it is a CurrencySelection, so that notifyCurrencyChange can publish
        /// selections to it.
        /// </summary>
        public virtual void attached(Pin pin)
        {
            if (pin.port().actor is CurrencySelection)
                currencySelection = (CurrencySelection) pin.port().actor;
        }

        /// <summary>
        /// Clears the stored reference whenever the detached actor is a CurrencySelection.
        /// </summary>
        public virtual void detached(Pin pin)
        {
            if (pin.port().actor is CurrencySelection)
                currencySelection = null;
        }

        /// <summary>
        /// Applies each change in order. A Volume change rebinds the whole editor, and a Tissue
        /// change selects that classification without publishing it back. Other kinds of change are
        /// ignored.
        /// </summary>
        public virtual void occurred(object sender, VolumeCurrencyChangeEvent e)
        {
            for (int i = 0; i < e.size(); i++)
            {
                VolumeCurrencyChange vcc = e.get(i);
                CurrencyChange change = vcc.change();
                if (change == CurrencyChange.Volume)
                {
                    // this is ineffecient if the currency is being passed up the
                    // container chain
                    setVolumeModel(vcc.getDataSet());
                }
                else if (change == CurrencyChange.Tissue)
                {
                    setSelectedTissue(vcc.getDataSet());
                }
            }
        }

        /// <summary>
        /// Each helper constructor called here only stores the controller reference, so creating
        /// them before widget and context are assigned does no harm. configListener has to exist
        /// before setModel attaches it.
        /// </summary>
        public ClassificationEditorController(ClassificationEditor widget, ContextAspectFactory context)
        {
            uiManager = new UIManager(this);
            mouseHandler = new MouseHandler(this);
            defaultNodeColor = new NormalizedColor(this, 1.0, 1.0, 1.0);
            measurer3DListener = new HistogramListener(this);
            volumeListener = new VolumeListener(this);
            this.widget = widget;
            this.context = context;
            Renderer3D.Infoset.init();
            configListener = new ConfigListener(this);
        }

        /// <summary>
        /// Null whenever no listener is registered, as kept by addListener and removeListener.
        /// </summary>
        private EventMulticaster multicaster;

        private double scaledLevel = 0;

        /// <summary>
        /// Mutable RGB triple, nominally in 0..1. The arithmetic methods change this instance and
        /// return it for chaining, and truncate clamps it back into range. The controller argument
        /// to each constructor is accepted but not stored.
        /// </summary>
        public class NormalizedColor
        {
            public double r;
            public double b;
            public double g;

            public NormalizedColor(ClassificationEditorController delegate_this)
            {
                r = 0;
                g = 0;
                b = 0;
            }

            public NormalizedColor(ClassificationEditorController delegate_this, double r, double g, double b)
            {
                this.r = r;
                this.g = g;
                this.b = b;
            }

            public NormalizedColor(ClassificationEditorController delegate_this, NormalizedColor NormCLR)
            {
                r = NormCLR.r;
                g = NormCLR.g;
                b = NormCLR.b;
            }

            /// <summary>
            /// Takes r, g and b from the first three elements of clr.
            /// </summary>
            public NormalizedColor(ClassificationEditorController delegate_this, double[] clr)
                : this(delegate_this, clr[0], clr[1], clr[2])
            {
            }

            public virtual void assignColor(NormalizedColor NormCLR)
            {
                r = NormCLR.r;
                g = NormCLR.g;
                b = NormCLR.b;
            }

            public virtual void assignColor(double r, double g, double b)
            {
                this.r = r;
                this.g = g;
                this.b = b;
            }

            public virtual NormalizedColor add(NormalizedColor NormCLR)
            {
                r += NormCLR.r;
                g += NormCLR.g;
                b += NormCLR.b;
                return this;
            }

            public virtual NormalizedColor add(double value)
            {
                r += value;
                g += value;
                b += value;
                return this;
            }

            public virtual NormalizedColor subtract(NormalizedColor NormCLR)
            {
                r -= NormCLR.r;
                g -= NormCLR.g;
                b -= NormCLR.b;
                return this;
            }

            public virtual NormalizedColor subtract(double value)
            {
                r -= value;
                g -= value;
                b -= value;
                return this;
            }

            public virtual NormalizedColor MultiplyBy(double value)
            {
                r *= value;
                g *= value;
                b *= value;
                return this;
            }

            /// <summary>
            /// Clamps each component to [0, 1] in place. Example: (1.2, -0.1, 0.5) becomes (1, 0,
            /// 0.5).
            /// </summary>
            public virtual NormalizedColor truncate()
            {
                if (r < 0)
                {
                    r = 0;
                }
                if (g < 0)
                {
                    g = 0;
                }
                if (b < 0)
                {
                    b = 0;
                }
                if (r > 1)
                {
                    r = 1;
                }
                if (g > 1)
                {
                    g = 1;
                }
                if (b > 1)
                {
                    b = 1;
                }
                return this;
            }

            /// <summary>
            /// Zero components are kept at 0 without dividing, so dividing black by 0 gives black
            /// rather than NaN. Non-zero components divided by 0 become infinite.
            /// </summary>
            public virtual NormalizedColor divideBy(double value)
            {
                if (r != 0)
                {
                    r /= value;
                }
                else
                {
                    r = 0;
                }
                if (g != 0)
                {
                    g /= value;
                }
                else
                {
                    g = 0;
                }
                if (b != 0)
                {
                    b /= value;
                }
                else
                {
                    b = 0;
                }
                return this;
            }
        }

        /// <summary>
        /// A hit-test result that also serves as the state of the current drag: item type, pixel
        /// point, classification, scaled node or segment endpoints, and indices where -1 means
        /// none. Each constructor first resets every field to empty and then applies its arguments.
        /// </summary>
        public class SelectionArgs
        {
            public ItemType type;
            public Point ptPixels;
            public DataSet cl;
            public Vector node;
            public Vector segmentStart;
            public Vector segmentEnd;
            public int segmentIndex;
            public int nodeIndex;

            public SelectionArgs(ItemType type, Point ptPixels, DataSet cl, Vector node, Vector segmentStart,
                Vector segmentEnd, int segmentIndex, int nodeIndex)
            {
                this.type = ItemType.None;
                this.ptPixels = null;
                this.cl = null;
                this.node = null;
                this.segmentStart = null;
                this.segmentEnd = null;
                this.segmentIndex = -1;
                this.nodeIndex = -1;
                this.type = type;
                this.ptPixels = ptPixels;
                this.cl = cl;
                this.node = node;
                this.segmentStart = segmentStart;
                this.segmentEnd = segmentEnd;
                this.segmentIndex = segmentIndex;
                this.nodeIndex = nodeIndex;
            }

            public SelectionArgs(ItemType type, Point ptPixels)
            {
                this.type = ItemType.None;
                this.ptPixels = null;
                cl = null;
                node = null;
                segmentStart = null;
                segmentEnd = null;
                segmentIndex = -1;
                nodeIndex = -1;
                this.type = type;
                this.ptPixels = ptPixels;
            }

            /// <summary>
            /// A miss at a point, with type None and cl null. Callers test cl or type to detect it.
            /// </summary>
            public SelectionArgs(Point ptPixels)
            {
                type = ItemType.None;
                this.ptPixels = null;
                cl = null;
                node = null;
                segmentStart = null;
                segmentEnd = null;
                segmentIndex = -1;
                nodeIndex = -1;
                this.ptPixels = ptPixels;
            }

            public SelectionArgs()
            {
                type = ItemType.None;
                ptPixels = null;
                cl = null;
                node = null;
                segmentStart = null;
                segmentEnd = null;
                segmentIndex = -1;
                nodeIndex = -1;
            }

            // Selection clearing
            public virtual void clearAllButCl()
            {
                // Clears everything except cl and ptPixels, so the selected classification
                // survives the end of a drag.
                nodeIndex = -1;
                segmentIndex = -1;
                node = null;
                segmentStart = null;
                segmentEnd = null;
                type = ItemType.None;
            }
        }

        /// <summary>
        /// For each change in the event, adds the first element of the event source's first
        /// attribute to a list, then passes that list to updateConfig. Every iteration reads the
        /// same event source.
        /// </summary>
        private class ConfigListener : StateChangeListener
        {
            private ClassificationEditorController delegate_this;

            public ConfigListener(ClassificationEditorController delegate_this)
            {
                this.delegate_this = delegate_this;
            }

            public virtual void occurred(object source, StateChangeEvent @event)
            {
                java.util.Vector propertyPaths = new java.util.Vector();
                for (int i = 0; i < @event.size(); i++)
                {
                    DataSet configProperty = (DataSet) @event.getSource();
                    propertyPaths.add(configProperty.getAt(0).getAt(0));
                }
                delegate_this.widget.updateConfig(propertyPaths);
            }
        }

        /// <summary>
        /// Branches on the definition name of the changed data set. For the Volume itself, the
        /// first attribute change re-checks the selection, recolours the histogram and repaints,
        /// once per event. Re-checking drops the selection if that classification is gone and
        /// republishes it otherwise. For a Classification it recolours and repaints, and other
        /// definitions are ignored.
        /// </summary>
        private class VolumeListener : StateChangeListener
        {
            private ClassificationEditorController delegate_this;

            public VolumeListener(ClassificationEditorController delegate_this)
            {
                this.delegate_this = delegate_this;
            }

            public virtual void occurred(object source, StateChangeEvent @event)
            {
                string name = ((EntityDefinition) (((DataSet) @event.getSource()).definition())).getName();
                if (StringImpl.equals(name, "Volume"))
                {
                    for (int i = 0; i < @event.size(); i++)
                    {
                        if (@event.get(i) is AttributeStateChange)
                        {
                            if (delegate_this.selections().cl != null)
                            {
                                delegate_this.setSelectedClassification(delegate_this.selections().cl);
                            }
                            if (delegate_this.uiHistogram != null)
                                delegate_this.histColours = delegate_this.generateHistogramColors(delegate_this.uiHistogram);
                            delegate_this.widget.updateUI();
                            // The work does not depend on which attribute changed, so one
                            // attribute change per event is enough.
                            break;
                        }
                    }
                }
                else if (StringImpl.equals(name, "Classification"))
                {
                    if (delegate_this.uiHistogram != null)
                        delegate_this.histColours = delegate_this.generateHistogramColors(delegate_this.uiHistogram);
                    delegate_this.widget.updateUI();
                }
            }
        }

        private partial class MouseHandler
        {
            /// <summary>
            /// Set by the press handlers in this class. onFocusLost passes ptMouseMove to
            /// onMouseUp.
            /// </summary>
            public Point ptMouseDown = null;
            public Point ptMouseMove = null;

            private ClassificationEditorController delegate_this;

            /// <summary>
            /// Ignores presses while one is already active and hit-tests once. A press of the
            /// context-menu button for which fireShowContextMenu returns true only hides the
            /// tooltip. Otherwise mouseDown is set and the first matching rule runs: zoom buttons,
            /// DRC handles, the modulation line, width or level on an area or handle, the
            /// modulation toggle on a handle, add/remove node, then drag. Each rule tests both
            /// button and item, so the order decides which gesture wins when one button serves
            /// several.
            /// </summary>
            public void onMouseDown(Point ptPixels, int button)
            {
                if (delegate_this.uiParams.mouseDown)
                {
                    return;
                }
                // The button is recorded even when the press ends up ignored below.
                delegate_this.uiParams.buttonDown = button;
                delegate_this.uiParams.highlightClassification = null; // Clear highlighting
                SelectionArgs selection = delegate_this.uiManager.determineSelection(ptPixels);
                // A null hit leaves mouseDown false, so no drag starts from this press.
                if (selection == null)
                {
                    delegate_this.widget.hideToolTip();
                    return;
                }
                DataSet cl;
                if (delegate_this.uiParams.mouseConfig.contextMenuMouseButton == button && delegate_this.fireShowContextMenu(selection))
                {
                    delegate_this.widget.hideToolTip();
                    return;
                }
                // Set before dispatch so that the start routines and the following moves see a
                // press in progress.
                delegate_this.uiParams.mouseDown = true;
                if (selection.type == ItemType.ZoomInButton || selection.type == ItemType.ZoomOutButton)
                {
                    delegate_this.doDRCZooming();
                }
                else if (delegate_this.uiParams.mouseConfig.drcMouseButton == button && (selection.type == ItemType.LowerDRC || selection.type == ItemType.UpperDRC))
                {
                    onDRCMouseDown(selection.type == ItemType.LowerDRC, ptPixels);
                }
                else if (delegate_this.uiParams.mouseConfig.opacityModulationThresholdMouseButton == button &&
                         selection.type == ItemType.OpacityModulation)
                {
                    onOMMouseDown(selection.cl, ptPixels);
                }
                else if (delegate_this.uiParams.mouseConfig.widthMouseButton == button &&
                         selection.type == ItemType.ClassificationArea)
                {
                    onWidthMouseDown(selection.cl, ptPixels);
                }
                else if (delegate_this.uiParams.mouseConfig.widthMouseButton == button &&
                         selection.type == ItemType.ClassificationHandle)
                {
                    onWidthMouseDown(selection.cl, ptPixels);
                }
                else if (delegate_this.uiParams.mouseConfig.levelMouseButton == button &&
                         selection.type == ItemType.ClassificationArea)
                {
                    onLevelMouseDown(selection.cl, ptPixels);
                }
                else if (delegate_this.uiParams.mouseConfig.levelMouseButton == button &&
                         selection.type == ItemType.ClassificationHandle)
                {
                    onLevelMouseDown(selection.cl, ptPixels);
                }
                else if (delegate_this.uiParams.mouseConfig.opacityModulationToggleMouseButton == button &&
                         (cl = delegate_this.uiManager.checkInsideWidthLevelHandle(ptPixels)) != null)
                {
                    delegate_this.toggleOpacityModulationMode(cl);
                    delegate_this.widget.updateUI();
                }
                else if (delegate_this.uiParams.mouseConfig.addRemoveNodeMouseButton == button)
                {
                    onAddRemoveNodeMouseDown(ptPixels);
                    // Adding or removing a node takes a single click, so mouseDown is cleared at
                    // once and later moves do not drag.
                    delegate_this.uiParams.mouseDown = false;
                }
                else if (delegate_this.uiParams.mouseConfig.dragMouseButton == button)
                {
                    onGraphMouseDown(ptPixels);
                }
                else
                {
                    delegate_this.widget.hideToolTip();
                }
            }

            /// <summary>
            /// Ends any gesture whatever the button or position. It resets action, highlight and
            /// press state, closes the updater so the last batch gets its endUpdate, and clears the
            /// selection except its classification.
            /// </summary>
            public void onMouseUp(Point ptPixels, int button)
            {
                delegate_this.widget.hideToolTip();
                delegate_this.action = Action.None;
                delegate_this.uiParams.highlightItem = ItemType.None;
                delegate_this.uiParams.mouseDown = false;
                delegate_this.uiParams.buttonDown = -1;
                if (delegate_this.updater != null)
                {
                    delegate_this.updater.done();
                }
                delegate_this.updater = null;
                delegate_this.selectionArgs.clearAllButCl();
                delegate_this.widget.updateUI();
            }

            /// <summary>
            /// With no button held and hover highlighting on, hit-tests again and highlights what
            /// is under the pointer. During a press it dispatches on action to the drag routine.
            /// Drags that reshape a curve (level, width, node, segment) also refresh the modulation
            /// threshold when modulation is active. Each move advances the updater and may show an
            /// editing tooltip.
            /// </summary>
            public void onMouseMove(Point ptPixels)
            {
                if (!delegate_this.uiParams.mouseDown && delegate_this.uiParams.hoverHighlightingEnabled)
                {
                    // highlight
                    SelectionArgs selectArg = delegate_this.uiManager.determineSelection(ptPixels);
                    delegate_this.uiParams.highlightItem = ItemType.None;
                    delegate_this.uiParams.highlightClassification = null;
                    if (selectArg != null)
                    {
                        delegate_this.uiParams.highlightClassification = selectArg.cl;
                        delegate_this.uiParams.highlightItem = selectArg.type;
                    }
                    delegate_this.widget.updateUI();
                }
                if (delegate_this.uiParams.mouseDown)
                {
                    // During a drag the highlight follows the selection rather than whatever is
                    // under the pointer.
                    delegate_this.uiParams.highlightItem = delegate_this.selections().type;
                    delegate_this.uiParams.highlightClassification = delegate_this.selections().cl;
                    bool mouseConfStatus = false;
                    if (delegate_this.action == Action.LowerDRC || delegate_this.action == Action.UpperDRC)
                    {
                        delegate_this.doMoveDRC(ptPixels);
                    }
                    else if (delegate_this.action == Action.OpacityModulation)
                    {
                        delegate_this.doMoveOM(ptPixels);
                    }
                    else if (delegate_this.action == Action.Level)
                    {
                        mouseConfStatus = true;
                        delegate_this.doLevelClassification(ptPixels);
                    }
                    else if (delegate_this.action == Action.Width)
                    {
                        mouseConfStatus = true;
                        delegate_this.doWidthClassification(ptPixels);
                    }
                    else if (delegate_this.action == Action.Node)
                    {
                        mouseConfStatus = true;
                        delegate_this.doMoveNode(ptPixels);
                    }
                    else if (delegate_this.action == Action.Segment)
                    {
                        mouseConfStatus = true;
                        delegate_this.doMoveSegment(ptPixels);
                    }
                    if (mouseConfStatus)
                    {
                        if (delegate_this.selections().cl != null &&
                            delegate_this.getOpacityModulationMode(delegate_this.selections().cl) !=
                            OpacityModulationMode.Disabled)
                        {
                            delegate_this.updateModulationDensityRange(delegate_this.selections().cl);
                        }
                    }
                    if (delegate_this.updater != null)
                    {
                        // next() counts down and ends and restarts the update batch once every
                        // interval calls. With interval 3 that happens on moves 3, 6, 9 and so on,
                        // and each move repaints.
                        delegate_this.updater.next();
                        delegate_this.widget.updateUI();
                    }
                    if (delegate_this.uiParams.showTooltipsWhenEditing && delegate_this.action != Action.None)
                    {
                        string txt = ClassificationEditorController.generateTooltip(
                            delegate_this.uiParams.tooltipFormats[delegate_this.selections().type.value], delegate_this.selections(),
                            delegate_this.uiParams.tooltipDecimalPlaces);
                        if (txt != null)
                        {
                            delegate_this.widget.showToolTip(ptPixels, txt);
                        }
                    }
                }
            }

            /// <summary>
            /// Replaces the shared selection with the graph hit, then selects its classification or
            /// clears the selection, because a Graph hit on empty space carries a null cl. A node
            /// or segment hit starts the matching drag, and empty space starts none.
            /// </summary>
            public SelectionArgs onGraphMouseDown(Point ptPixels)
            {
                ptMouseDown = ptPixels;
                ptMouseMove = ptPixels;
                SelectionArgs selection = delegate_this.determineGraphSelection(ptPixels);
                if (selection == null)
                {
                    delegate_this.setSelectedClassification(null);
                    return null;
                }
                delegate_this.selectionArgs = selection;
                delegate_this.setSelectedClassification(selection.cl);
                if (selection.type == ItemType.Node)
                {
                    delegate_this.startMoveNode(ptPixels);
                    delegate_this.action = Action.Node;
                }
                else if (selection.type == ItemType.Segment)
                {
                    delegate_this.startMoveSegment(ptPixels);
                    delegate_this.action = Action.Segment;
                }
                delegate_this.widget.updateUI();
                return selection;
            }

            /// <summary>
            /// Acts only on the selected classification. A click on one of its nodes deletes that
            /// node, and a click anywhere else inserts a node at the clamped scaled point. With
            /// nothing selected the click does nothing.
            /// </summary>
            public void onAddRemoveNodeMouseDown(Point ptPixels)
            {
                if (delegate_this.selections().cl == null)
                {
                    return;
                }
                // Delete node if it is a node, add if otherwise
                SelectionArgs node = delegate_this.checkForNodeSelection(
                    delegate_this.selections().cl, ptPixels);
                if (node.type == ItemType.Node)
                {
                    delegate_this.deleteOpacityNode(delegate_this.selections().cl, node.nodeIndex);
                }
                else
                {
                    Vector scaled = delegate_this.classifAreaToScaled(ptPixels);
                    delegate_this.clipScaledPoint(scaled);
                    delegate_this.insertOpacityNode(delegate_this.selections().cl, scaled);
                }
            }

            /// <summary>
            /// Resets the selection to a ClassificationHandle on cl and selects cl before starting
            /// the level drag, so the start routine sees the new classification.
            /// </summary>
            public void onLevelMouseDown(DataSet cl, Point ptPixels)
            {
                ptMouseDown = ptPixels;
                ptMouseMove = ptPixels;
                delegate_this.selections().clearAllButCl();
                delegate_this.selections().ptPixels = new Point(ptPixels);
                delegate_this.selections().type = ItemType.ClassificationHandle;
                delegate_this.action = Action.Level;
                delegate_this.setSelectedClassification(cl);
                delegate_this.startLevelClassification(ptPixels);
            }

            /// <summary>
            /// Same setup as onLevelMouseDown, but with the Width action and the width start
            /// routine.
            /// </summary>
            public void onWidthMouseDown(DataSet cl, Point ptPixels)
            {
                ptMouseDown = ptPixels;
                ptMouseMove = ptPixels;
                delegate_this.selections().clearAllButCl();
                delegate_this.selections().ptPixels = new Point(ptPixels);
                delegate_this.selections().type = ItemType.ClassificationHandle;
                delegate_this.action = Action.Width;
                delegate_this.setSelectedClassification(cl);
                delegate_this.startWidthClassification(ptPixels);
            }

            /// <summary>
            /// Opens the updater on the volume model, so moves of the DRC handle are batched on the
            /// volume.
            /// </summary>
            public void onDRCMouseDown(bool lower, Point ptPixels)
            {
                ptMouseDown = ptPixels;
                ptMouseMove = ptPixels;
                delegate_this.selections().clearAllButCl();
                delegate_this.selections().ptPixels = new Point(ptPixels);
                delegate_this.selections().type = lower ? ItemType.LowerDRC : ItemType.UpperDRC;
                delegate_this.action = lower ? Action.LowerDRC : Action.UpperDRC;
                delegate_this.updater = new ModelUpdater(delegate_this, delegate_this.volumeModel,
                    delegate_this.getUpdateInterval());
            }

            /// <summary>
            /// Starts a modulation drag from the classification's current amount, stored as the
            /// node's y with x 0. A classification without modulation starts from -1.
            /// </summary>
            public void onOMMouseDown(DataSet cl, Point ptPixels)
            {
                ptMouseDown = ptPixels;
                ptMouseMove = ptPixels;
                delegate_this.selections().clearAllButCl();
                delegate_this.selections().ptPixels = new Point(ptPixels);
                delegate_this.selections().type = ItemType.OpacityModulation;
                delegate_this.selections().node =
                    new Vector(0, ClassificationEditorController.getOpacityModulation(cl));
                delegate_this.action = Action.OpacityModulation;
                delegate_this.updater = new ModelUpdater(delegate_this, delegate_this.volumeModel,
                    delegate_this.getUpdateInterval());
            }

            public MouseHandler(ClassificationEditorController delegate_this)
            {
                this.delegate_this = delegate_this;
                ptMouseDown = null;
                ptMouseMove = null;
            }
        }

        /// <summary>
        /// Batches model notifications during a drag. The constructor opens beginUpdate, next()
        /// closes and reopens the batch every interval calls, and done() closes it for good. done()
        /// nulls the model, so a second call, for example through dispose, does not end the update
        /// twice. A null model makes every call do nothing.
        /// </summary>
        private class ModelUpdater
        {
            public DataSet model;
            public int interval;
            public int current;

            public ModelUpdater(ClassificationEditorController delegate_this, DataSet model, int interval)
            {
                this.model = null;
                this.interval = 1;
                current = this.interval;
                this.model = model;
                this.interval = interval;
                current = interval;
                if (model != null)
                {
                    model.beginUpdate();
                }
            }

            public void dispose()
            {
                done();
            }

            public bool next()
            {
                // After done() current is -1 and keeps falling, and an interval of 0 or less
                // starts at or below zero as well. Neither ever reaches 0, so edits are then
                // flushed only by done().
                current += -1;
                if (current == 0)
                {
                    if (model != null)
                    {
                        model.endUpdate();
                    }
                    current = interval;
                    if (model != null)
                    {
                        model.beginUpdate();
                    }
                    return true;
                }
                return false;
            }

            public void done()
            {
                if (model != null)
                {
                    model.endUpdate();
                }
                model = null;
                interval = 0;
                current = -1;
            }
        }

        /// UI Manager Class
        public partial class UIManager
        {
            /// <summary>
            /// Converts between scaled (density, opacity) and pixel coordinates of classifArea and
            /// tests which screen region a point falls in. Layout comes from uiParams and the zoom
            /// from the controller.
            /// </summary>
            private ClassificationEditorController delegate_this;

            public UIManager(ClassificationEditorController delegate_this)
            {
                this.delegate_this = delegate_this;
            }

            /// Convenience method around scaledToClassif
            /// @return The x-position of the scaled point
            public virtual int scaledToClassifArea_x(double scaledX)
            {
                // Maps density linearly across the zoom range onto the area's width. Example: zoom
                // 0..1000 on an area at x 50 and 400 wide puts density 250 at 50 + 100 = 150.
                // Returns Int32.MinValue before layout exists.
                if (delegate_this.uiParams == null || delegate_this.uiParams.classifArea == null)
                {
                    return Int32.MinValue;
                }
                int[] zoom = delegate_this.getZoom();
                int delta = zoom[1] - zoom[0];
                double decimal_x = (scaledX - zoom[0])/delta;
                return delegate_this.uiParams.classifArea.x +
                       Utilities.doubleToInt(delegate_this.uiParams.classifArea.width*decimal_x);
            }

            /// Convenience method around scaledToClassif
            /// @return The y-position of the scaled point
            public virtual int scaledToClassifArea_y(double scaledY)
            {
                // Opacity 1 maps to the top edge and 0 to the bottom edge, because pixel y grows
                // downward. Example: an area at y 20 and 200 high puts 0.25 at 20 + 150 = 170.
                if (delegate_this.uiParams == null || delegate_this.uiParams.classifArea == null)
                {
                    return Int32.MinValue;
                }
                return delegate_this.uiParams.classifArea.y +
                       Utilities.doubleToInt((delegate_this.uiParams.classifArea.height*(1 - scaledY)));
            }

            /// <summary>
            /// Inclusive rectangle test against the zoom button area, and false before layout
            /// exists.
            /// </summary>
            private bool checkInsideZoomButton(Point ptPixels)
            {
                if (delegate_this.uiParams == null || delegate_this.uiParams.zoomButtonArea == null)
                {
                    return false;
                }
                return delegate_this.ptInRect(ptPixels, delegate_this.uiParams.zoomButtonArea);
            }

            /// <summary>
            /// The modulation line is hit anywhere from two DRC handle radii left of the area
            /// rightwards, within clickTolerance of the selected classification's modulation level
            /// in pixels. With nothing selected the level is -1, which maps below the area.
            /// </summary>
            private bool checkInsideOM(Point ptPixels)
            {
                if (delegate_this.uiParams == null || delegate_this.uiParams.classifArea == null)
                {
                    return false;
                }
                if (ptPixels.x < delegate_this.uiParams.classifArea.x - 2*delegate_this.uiParams.drcHandleRadius)
                {
                    return false;
                }
                Point point = scaledToClassifArea(new Vector(0,
                    ClassificationEditorController.getOpacityModulation(delegate_this.selections().cl), 0));
                if (ptPixels.y >= point.y - delegate_this.uiParams.clickTolerance &&
                    ptPixels.y <= point.y + delegate_this.uiParams.clickTolerance)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The graph area is grown by clickTolerance on every side, so presses just outside its
            /// edge still reach curves drawn on the border.
            /// </summary>
            private bool checkInsideGraph(Point ptPixels)
            {
                if (delegate_this.uiParams == null || delegate_this.uiParams.classifArea == null)
                {
                    return false;
                }
                Rectangle rect = new Rectangle(
                    delegate_this.uiParams.classifArea.x - delegate_this.uiParams.clickTolerance,
                    delegate_this.uiParams.classifArea.y - delegate_this.uiParams.clickTolerance,
                    delegate_this.uiParams.classifArea.width + 2*delegate_this.uiParams.clickTolerance,
                    delegate_this.uiParams.classifArea.height + 2*delegate_this.uiParams.clickTolerance);
                return delegate_this.ptInRect(ptPixels, rect);
            }

            /// <summary>
            /// Anything left of the area and not below its bottom edge counts, including space
            /// above the area.
            /// </summary>
            private bool checkInsideOpacityScale(Point ptPixels)
            {
                if (delegate_this.uiParams == null || delegate_this.uiParams.classifArea == null)
                {
                    return false;
                }
                if (ptPixels.x >= delegate_this.uiParams.classifArea.x)
                {
                    return false;
                }
                if (ptPixels.y >= delegate_this.uiParams.classifArea.y + delegate_this.uiParams.classifArea.height)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Anything strictly below the area's bottom edge and right of its left edge counts.
            /// </summary>
            private bool checkInsideDensityScale(Point ptPixels)
            {
                if (delegate_this.uiParams == null || delegate_this.uiParams.classifArea == null)
                {
                    return false;
                }
                if (ptPixels.y <= delegate_this.uiParams.classifArea.y + delegate_this.uiParams.classifArea.height)
                {
                    return false;
                }
                if (ptPixels.x <= delegate_this.uiParams.classifArea.x)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Centres a square handle, with sides of 2 * classHandleRadius, under the midpoint of
            /// the curve's first and last nodes, 2 pixels below the area's bottom. Example: ends at
            /// pixel x 100 and 300 with radius 8 give a rectangle at x 192 and 16 wide.
            /// </summary>
            public virtual Rectangle calcClassificationHandle(DataSet cl)
            {
                double[] map = delegate_this.getOpacityMap(cl);
                Vector left = new Vector(map[0], map[1]);
                Vector right = new Vector(map[map.Length - 2], map[map.Length - 1]);
                Point mid = scaledToClassifArea((left.add(right)).scale(0.5));
                Rectangle rect = new Rectangle(mid.x - delegate_this.uiParams.classHandleRadius,
                    delegate_this.uiParams.classifArea.y + delegate_this.uiParams.classifArea.height + 2,
                    2*delegate_this.uiParams.classHandleRadius, 2*delegate_this.uiParams.classHandleRadius);
                return rect;
            }
        }

        /// Finds the configuration property whose name equals the relay value.
        public class PropertySeeker : DataEntity.TraverseHandler
        {
            /// <summary>
            /// Returns the visited entity when it is a config Property whose name attribute equals
            /// relay, and null otherwise. A Property without a name compares as the empty string.
            /// </summary>
            public virtual object handle(DataEntity candidate, object relay, java.util.List path)
            {
                if (StringImpl.equals(candidate.name(), lornevia.data.Config.Property))
                {
                    string name = ((DataSet) candidate).getStringAt(CONFIG_PROPERTY_NAME, 0, "");
                    if (StringImpl.equals(name, relay))
                    {
                        return candidate;
                    }
                }
                return null;
            }
        }

        /// Receives the measured histogram and prepares it for display.
        public class HistogramListener : AsyncResult.Listener
        {
            private ClassificationEditorController delegate_this;

            public HistogramListener(ClassificationEditorController delegate_this)
            {
                this.delegate_this = delegate_this;
            }

            /// <summary>
            /// Converts bin counts to doubles and maps each bin, offset from start, to a density
            /// through the series' modality transform. The densities of the first and last
            /// non-empty bins become histRange. The display histogram and its colours are rebuilt,
            /// and setScale then widens the scale. A null reply changes nothing. Without a series
            /// or modality the histogram fields keep their old values, but setScale still runs.
            /// </summary>
            public virtual void completed(AsyncResult result)
            {
                Measurer3D.Reply.Histogram histogram = delegate_this.m3D.histogram(result);
                if (histogram == null)
                {
                    return;
                }
                int start = Utilities.floatToInt(histogram.getStart());
                int[] bins = histogram.getBins();
                double[] counts = new double[bins.Length];
                for (int i = 0; i < bins.Length; i++)
                {
                    counts[i] = bins[i];
                }
                DataSet series = Renderer3D.series(delegate_this.volumeModel);
                if (series != null)
                {
                    DataSet modality = Renderer3D.modalityGLFromSeries(series);
                    if (modality != null)
                    {
                        int lower = int.MinValue;
                        int upper = int.MaxValue;
                        delegate_this.histDensity = new int[counts.Length];
                        delegate_this.origHistogram = new double[counts.Length];
                        for (int i = 0; i < counts.Length; i++)
                        {
                            double density = ModalityTransform.toModalityValue(modality, start + i);
                            // The int.MinValue sentinel means no non-empty bin has been seen yet,
                            // so lower comes from the first non-empty bin.
                            if (counts[i] != 0 && lower == int.MinValue)
                            {
                                lower = Utilities.doubleToInt(density);
                            }
                            delegate_this.histDensity[i] = Utilities.doubleToInt(density);
                            delegate_this.origHistogram[i] = counts[i];
                        }
                        for (int i = delegate_this.origHistogram.Length - 1; i >= 0; i--)
                        {
                            if (delegate_this.origHistogram[i] > 0)
                            {
                                upper = delegate_this.histDensity[i];
                                break;
                            }
                        }
                        // An all-empty histogram leaves both sentinels unchanged, so histRange
                        // keeps its previous value.
                        if (lower != int.MinValue && upper != int.MaxValue)
                        {
                            delegate_this.histRange = new int[] {lower, upper};
                        }
                        delegate_this.uiHistogram = prepareUIHistogram(delegate_this.origHistogram);
                        delegate_this.histColours = delegate_this.generateHistogramColors(delegate_this.uiHistogram);
                    }
                }
                delegate_this.setScale();
            }
        }

        /// Accepts every data set of the configuration model.
        public class ConfigQualifier : DataDomainSentry.Qualifier
        {
            public ConfigQualifier(ClassificationEditorController delegate_this)
            {
            }

            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
        }

        /// Accepts every data set of the volume model.
        public class VolumeQualifier : DataDomainSentry.Qualifier
        {
            public VolumeQualifier(ClassificationEditorController delegate_this)
            {
            }

            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
        }
    }
}
