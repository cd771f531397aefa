/*
 * Shows one thumbnail of a thumbnail bar as an embedded imaging viewer bound to a group and
 * thumbnail index held by a ThumbnailBarCore. Calling set binds the indices, which load a single
 * image from the thumbnail's data source into the viewer. If the series changes, set also rebuilds
 * the phase context menu and the icon inset buttons and subscribes a listener to the series. That
 * listener re-runs the source update when the view or its adjustment changes, and refreshes icon
 * images when icon state changes. Mouse handlers on the control and its children do three things:
 * report clicks to a listener, open the phase menu on right-click, and start a drag carrying the
 * data source.
 */
namespace lornevia.application.mirror.ui.thumbnailbar
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using java.lang;
    using System = global::System;
    using java.util;
    using lornevia.application.core.exceptions;
    using lornevia.application.core.interfaces;
    using lornevia.application.core.utilities;
    using lornevia.application.data.utilities;
    using lornevia.application.mirror.data;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.dicom;
    using lornevia.data.model;
    using lornevia.imaging.viewer;
    using lornevia.util;
    using com.ms.vjsharp.cor;
    using Class = java.lang.Class;
    using Color = System.Drawing.Color;
    using DragEventArgs = System.Windows.Forms.DragEventArgs;
    using ObjectImpl = com.ms.vjsharp.lang.ObjectImpl;
    using StringImpl = com.ms.vjsharp.lang.StringImpl;
    using Utilities = com.ms.vjsharp.util.Utilities;
    using Integer = java.lang.Integer;
    using Button = System.Windows.Forms.Button;

    public partial class ThumbnailViewer : UserControl
    {
        public const string DATASOURCE_PORT = "ThumbnailDataSource";

        private const int MARGIN = 4;

        /// <summary>
        /// Tag constants used to read and build data sets; the values are passed through to the
        /// data layer as they stand.
        /// </summary>
        private const int CLINICAL_DATE_TIME = 2097202;

        private const int SERIES_DESCRIPTION = 528446;

        private const int INSET_VISUAL = 1074221424;

        private const int INSET_ORIGIN = 1074221426;

        private const int INSET_SIZE = 1074221427;

        private const int INSET_FRONT = 1074221428;

        private const int INSET_VISIBLE = 1074221441;

        private const int VIEWER_INSETS = 1074221857;

        /// <summary>
        /// Change codes compared against AspectStateChange tags in SeriesChangeListener.occurred.
        /// </summary>
        private const int VIEW_CHANGE = 5;

        private const int ADJUST_CHANGE = 1;

        private const int ICON_CHANGE = 7;

        private const int ICON_STATE_CHANGE = 0;

        protected override void Dispose(bool disposing)
        {
            // Only managed resources registered with the designer container are disposed here;
            // viewer and tooltip are not part of that container.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private IContainer            components;        // required by designer

        private readonly lornevia.application.core.interfaces.Logger logger;

        private readonly ThumbnailBarCore core;

        private readonly ContextAspectFactory contextAspect;

        private FormsViewer viewer;

        private ToolTip tooltip;

        private ThumbnailViewerListener listener;

        /// <summary>
        /// Group and thumbnail indices; -1 in either means the control is unbound, and most methods
        /// check both for zero or above before using the core.
        /// </summary>
        private int group;

        private int thumbnail;

        /// <summary>
        /// Pin string resolved from the core for the bound thumbnail, or empty when no thumbnail
        /// exists; handed back to the core when the view is reconciled.
        /// </summary>
        private string thumbnailPin;

        /// <summary>
        /// Position of the image last loaded into the viewer, used as a percentage along the sorted
        /// source content; updateSource compares it with the core's current value to decide whether
        /// to reload.
        /// </summary>
        private int locationInSource;

        /// <summary>
        /// Series currently subscribed to with seriesSink; null when nothing is bound, and it must
        /// be unsubscribed before it is replaced.
        /// </summary>
        private DataNode series;

        private ContextMenuStrip phaseContextMenu;

        private readonly MirrorContext mirrorContext;

        private readonly StateChangeListener seriesSink;

        /// <summary>
        /// One-element array that is both the lock object and the lazily filled cache for
        /// template().
        /// </summary>
        private static readonly DataSet[] _template = new DataSet[1];

        /// <summary>
        /// Area around the last left-button press that the pointer must leave before a drag starts;
        /// Rectangle.Empty means no drag is pending.
        /// </summary>
        private Rectangle dragBoxFromMouseDown = Rectangle.Empty;

        [JavaInterfaces("1;java/util/Comparator;")]
        [Inner]
        public class PositionComparator : Comparator
        {
            /// <summary>
            /// Sorts by the double at index 2 of the date-time tag, largest first, and puts nulls
            /// last. For example, values 5, 9 and 7 come out as 9, 7, 5; equal values compare as 0.
            /// java.lang.Double.MIN_VALUE is passed as the default for data sets that lack the
            /// value.
            /// </summary>
            public virtual int compare(object o1, object o2)
            {
                if (o1 == o2)
                {
                    return 0;
                }
                else if (o1 == null)
                {
                    return 1;
                }
                else if (o2 == null)
                {
                    return -1;
                }
                else
                {
                    double d1 = ((DataSet) o1).getDoubleAt(CLINICAL_DATE_TIME, 2, java.lang.Double.MIN_VALUE);

                    double d2 = ((DataSet) o2).getDoubleAt(CLINICAL_DATE_TIME, 2, java.lang.Double.MIN_VALUE);

                    return d1 > d2 ? -1 : d1 < d2 ? 1 : 0;
                }
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);

                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        private static readonly Comparator positionComparator = new PositionComparator();

        public ThumbnailViewer(ThumbnailBarCore core)
        {
            // The series listener is created first so it exists before set() below can subscribe
            // it.
            this.seriesSink = new SeriesChangeListener(this);

            this.logger = Log.getLogger(this);

            this.logger.debug("ThumbnailViewer instantiation started.");

            this.InitializeComponent();

            // A null core is rejected with a localized message before any field that depends on it
            // is assigned.
            if (core == null)
            {
                LocaleResourceManager localeManager = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");

                string err = localeManager.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.thumbnailbar.resources.UIthumbnailbarRes", "ErrorMsg");

                throw new AppIllegalArgumentException(err);
            }

            this.mirrorContext = core.getMirrorContext();

            this.core = core;

            this.viewer = new FormsViewer();

            this.tooltip = new ToolTip();

            this.contextAspect = (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");

            // Mouse and drag handlers are attached after the viewer is initialized, so they reach
            // the child controls present at this point; controls added later are not hooked.
            this.initializeViewer();

            this.addMouseUp(this);

            this.addMouseDown(this);

            this.addMouseMove(this);

            this.addQueryContinueDrag(this);

            // Starts unbound, which clears the data port and sets the default background.
            this.set(null, -1, -1);

            this.tooltip.InitialDelay = 50;

            this.logger.debug("ThumbnailViewer instantiation completed.");
        }

        /// <summary>
        /// Binds the listener and indices, then reconciles the series subscription. setThumbnail
        /// runs first because getSeries reads the newly stored indices. The menu and insets are
        /// rebuilt only when the resolved series differs from the current one and is not null. A
        /// null series leaves the previous series and its insets in place. Negative indices unbind
        /// everything.
        /// </summary>
        public virtual void set(ThumbnailViewerListener listener, int group, int thumbnail)
        {
            this.setListener(listener);

            this.setThumbnail(group, thumbnail);

            if (group >= 0 && thumbnail >= 0)
            {
                DataNode newSeries = this.getSeries();

                if (newSeries != this.series && newSeries != null)
                {
                    // Unsubscribing and removing the old insets before switching stops events and
                    // buttons of the old series from acting on the new binding.
                    if (this.series != null)
                    {
                        this.series.removeListener(this.seriesSink);

                        this.removeInsets();

                        this.phaseContextMenu.Items.Clear();

                        this.series = null;
                    }

                    this.series = newSeries;

                    if (this.core.allowPhaseChange())
                    {
                        Thumbnail thumbnail2 = this.core.getThumbnail(group, thumbnail);

                        Partition p = thumbnail2.getPartition();

                        EventHandler handler = this.phaseMenuItem_Clicked;

                        // One checkable item per view of the partition, labelled with its index
                        // and tagged with a java Integer; the current view starts checked.
                        for (int n = 0; n < p.getViewCount(); n++)
                        {
                            ToolStripMenuItem mi = new ToolStripMenuItem(n.ToString(), null, handler);

                            mi.CheckOnClick = true;

                            mi.Tag = new Integer(n);

                            mi.Checked = (p.getCurrentView() == n);

                            this.phaseContextMenu.Items.Add(mi);
                        }
                    }

                    if (this.core.getModel().contains(ThumbnailBar.Model.icon))
                    {
                        // Each icon entry in the core model becomes a flat button hosted as a
                        // viewer inset. The button's Tag keeps the icon entry so click and update
                        // handlers can read its tag and image names back.
                        for (int i = 0; i < this.core.getModel().sizeOf(ThumbnailBar.Model.icon); i++)
                        {
                            DataSet iconInfo = this.core.getModel().getDataSetAt(ThumbnailBar.Model.icon, i);

                            int tag = iconInfo.getIntAt(ThumbnailBar.Model.Icon.tag, 0, 0);

                            Button iconButton = new Button();

                            iconButton.FlatStyle = FlatStyle.Flat;

                            iconButton.Click += this.iconButton_Clicked;

                            iconButton.Tag = iconInfo;

                            DataSet insetSite = ContextBroker.infospace().createDataSet("viewer:InsetSite");

                            // All inset properties are written inside one begin/end update block.
                            // The inset starts not visible and in front, and carries the icon's
                            // tag for later lookup by updateIcon.
                            insetSite.beginUpdate();

                            insetSite.setAspect(this.contextAspect, INSET_VISUAL, iconButton);

                            insetSite.setAt(INSET_VISIBLE, 0, false);

                            insetSite.set(INSET_ORIGIN, iconInfo.get(ThumbnailBar.Model.Icon.origin).toArray());

                            double[] size = (double[]) iconInfo.get(ThumbnailBar.Model.Icon.size).toArray();

                            insetSite.set(INSET_SIZE, size);

                            // A width above 1.0 is taken as a pixel size and given to the button
                            // directly; otherwise the button keeps its default size.
                            if (size[0] > 1.0)
                            {
                                iconButton.Size = new Size(Utilities.doubleToInt(size[0]), Utilities.doubleToInt(size[1]));
                            }

                            insetSite.setAt(INSET_FRONT, 0, true);

                            insetSite.setAt(ThumbnailBar.Model.Icon.tag, 0, tag);

                            insetSite.endUpdate();

                            this.viewer.getModel().add(VIEWER_INSETS, insetSite);

                            // Sets the button's starting image from the core's current checked
                            // state for this series and tag.
                            this.updateIcon(tag, this.core.isIconChecked(this.series, tag));
                        }
                    }

                    this.series.addListener(this.seriesSink);
                }
            }
            else
            {
                if (this.series != null)
                {
                    this.series.removeListener(this.seriesSink);

                    this.removeInsets();

                    this.phaseContextMenu.Items.Clear();

                    this.series = null;
                }
            }
        }

        /// <summary>
        /// Same as binding to -1, -1 with no listener: clears the source and drops any series
        /// subscription.
        /// </summary>
        public virtual void unset()
        {
            this.set(null, -1, -1);
        }

        private void setListener(ThumbnailViewerListener listener)
        {
            this.listener = listener;
        }

        private ThumbnailViewerListener getListener()
        {
            return this.listener;
        }

        public virtual int getGroup()
        {
            return this.group;
        }

        /// <summary>
        /// Stores the indices, resolves the pin, then reloads the source and recolors the
        /// background; it does not touch the series subscription, which only set() manages.
        /// </summary>
        public virtual void setThumbnail(int group, int thumbnail)
        {
            this.group = group;

            this.thumbnail = thumbnail;

            Thumbnail th2 = this.core.getThumbnail(group, thumbnail);

            if (th2 != null)
            {
                this.thumbnailPin = this.core.getThumbnailPin(th2);
            }
            else
            {
                this.thumbnailPin = "";
            }

            this.updateSource();

            this.updateSelected();
        }

        public virtual int getThumbnail()
        {
            return this.thumbnail;
        }

        /// <summary>
        /// Returns the wire of the first pin on the data-source port, or null when the port has no
        /// connections.
        /// </summary>
        private DataSource getSource()
        {
            DataSource source;

            if (this.viewer.port(DATASOURCE_PORT).count() > 0)
            {
                source = (DataSource) this.viewer.port(DATASOURCE_PORT).pin(0).wire();
            }
            else
            {
                source = null;
            }

            return source;
        }

        /// <summary>
        /// Reloads the viewer only when the source or the core's location has changed since the
        /// last load. It sorts the source content with positionComparator and picks one image by
        /// percentage. For example, with 11 items and location 50, the index is 10*50/100 = 5;
        /// location 0 picks the first item (largest date value) and 100 the last. Integer division
        /// rounds down.
        /// </summary>
        private void updateSource()
        {
            DataSource src = null;

            if (this.group >= 0 && this.thumbnail >= 0)
            {
                src = this.core.getThumbnailSource(this.group, this.thumbnail);
            }

            if (src != this.getSource() || this.core.getLocationInSource() != this.locationInSource)
            {
                DataViewlet dataPort = (DataViewlet) this.viewer.port("#DataPort").pin(0).wire();

                // The port is cleared even when the new source is empty, so an empty or missing
                // source leaves the viewer showing nothing.
                dataPort.beginUpdate();

                dataPort.clear();

                if (src != null && src.content().size() > 0)
                {
                    java.util.List l = new java.util.ArrayList(src.content());

                    java.util.Collections.sort(l, positionComparator);

                    this.locationInSource = this.core.getLocationInSource();

                    DataNode original = (DataNode) l.get((l.size() - 1) * this.locationInSource / 100);

                    // The viewer gets both the original and a derived presentation, with automatic
                    // window/level applied by the core between them.
                    DataNode derived = SoftcopyPresentation.derive(original);

                    this.core.applyAutoWL(original, derived);

                    dataPort.put(original, derived);

                    string tooltipStr = this.getThumbnailTooltip(original);

                    this.setToolTip(this, tooltipStr);
                }

                dataPort.endUpdate();

                // The data-source port is reconnected to the new source, or left empty, so
                // getSource and drag-and-drop see the same source the image came from.
                this.viewer.port(DATASOURCE_PORT).clear();

                if (src != null)
                {
                    this.viewer.port(DATASOURCE_PORT).connect(src);
                }
            }
        }

        /// <summary>
        /// Builds the tooltip from the attribute names listed in the model's tooltip attribute,
        /// joined by a backslash. For example, values A and B give A\B once the trailing backslash
        /// is stripped. Unknown names are logged and skipped. When nothing is collected, the series
        /// description of the image is used, or an empty string.
        /// </summary>
        public virtual string getThumbnailTooltip(DataNode image)
        {
            string tooltip = "";

            if (this.core.getModel().contains(ThumbnailBar.Model.tooltip))
            {
                DataAttribute tooltipAttrib = this.core.getModel().get(ThumbnailBar.Model.tooltip);

                string[] toolTips = (string[]) tooltipAttrib.toArray(new string[0]);

                if (toolTips != null)
                {
                    Infospace infospace = ContextBroker.infospace();

                    for (int i = 0; i < toolTips.Length; i++)
                    {
                        AttributeDefinition attribDef = infospace.getAttributeDefinition(toolTips[i]);

                        if (attribDef == null)
                        {
                            this.logger.error("Invalid item in the 'tooltip' attribute: " + toolTips[i]);
                        }
                        else
                        {
                            DataAttribute tooltipVal = DataModelUtil.getAttributeFromImage(image, attribDef.getTag());

                            if (tooltipVal != null && tooltipVal.size() > 0)
                            {
                                tooltip += tooltipVal.toXmlString() + '\\';
                            }
                        }
                    }

                    if (tooltip != null && StringImpl.endsWith(tooltip, "\\"))
                    {
                        tooltip = StringImpl.substring(tooltip, 0, StringImpl.length(tooltip) - 1);
                    }
                }
            }

            return tooltip == null || StringImpl.length(tooltip) <= 0 ? DataModelUtil.getSeriesFromImage(image).getStringAt(SERIES_DESCRIPTION, 0, "") : tooltip;
        }

        [JavaFlags(4)]
        public virtual void updateSelected()
        {
            Color bg = SystemColors.Control;

            if (this.group >= 0 && this.thumbnail >= 0 && this.core.isThumbnailSelected(this.group, this.thumbnail))
            {
                if (this.core.thumbnailHasActiveOutput(this.group, this.thumbnail))
                {
                    if (!this.core.getModel().contains(ThumbnailBar.Model.highlightColor))
                    {
                        bg = Color.Green;
                    }
                    else
                    {
                        DataAttribute highlightColor = this.core.getModel().get(ThumbnailBar.Model.highlightColor);

                        int[] rgb = (int[]) highlightColor.toArray(new int[0]);

                        if (rgb.Length != 3)
                        {
                            this.logger.warning("Invalid value for 'highlightColor' attribute. Expected format is: 'r g b'.");

                            bg = Color.Green;
                        }
                        else
                        {
                            bg = Color.FromArgb(rgb[0], rgb[1], rgb[2]);
                        }
                    }
                }
                else
                {
                    if (!this.core.getModel().contains(ThumbnailBar.Model.selectedColor))
                    {
                        bg = Color.DarkGreen;
                    }
                    else
                    {
                        DataAttribute selectedColor = this.core.getModel().get(ThumbnailBar.Model.selectedColor);

                        int[] rgb = (int[]) selectedColor.toArray(new int[0]);

                        if (rgb.Length != 3)
                        {
                            this.logger.warning("Invalid value for 'selectedColor' attribute. Expected format is: 'r g b'.");

                            bg = Color.DarkGreen;
                        }
                        else
                        {
                            bg = Color.FromArgb(rgb[0], rgb[1], rgb[2]);
                        }
                    }
                }
            }

            // The background is assigned only when it differs, so repeated calls do not reassign
            // an unchanged colour.
            if (!bg.Equals(this.BackColor))
            {
                this.BackColor = bg;
            }
        }

        [JavaFlags(26)]
        private static DataSet template()
        {
            lock (_template)
            {
                if (_template[0] == null)
                {
                    _template[0] = Preference.getTemplate(Class.FromType(typeof (ThumbnailViewer)), "ThumbnailViewer.template", "ThumbnailViewer.graft", "ThumbnailViewer.xml");
                }
            }

            return (DataSet) _template[0].copy();
        }

        /// <summary>
        /// These hookup methods recurse through child controls before hooking the control itself,
        /// so events raised over any nested control reach the same handlers.
        /// </summary>
        private void addMouseUp(Control c)
        {
            foreach (Control control in c.Controls)
            {
                this.addMouseUp(control);
            }

            c.MouseUp += this.mouseUp;
        }

        private void addMouseDown(Control c)
        {
            foreach (Control control in c.Controls)
            {
                this.addMouseDown(control);
            }

            c.MouseDown += this.mouseDown;
        }

        private void addMouseMove(Control c)
        {
            foreach (Control control in c.Controls)
            {
                this.addMouseMove(control);
            }

            c.MouseMove += this.mouseMove;
        }

        private void addQueryContinueDrag(Control c)
        {
            foreach (Control control in c.Controls)
            {
                this.addMouseDown(control);
            }

            c.QueryContinueDrag += this.queryContinueDrag;
        }

        /// <summary>
        /// Applies the same tooltip text to the control and every nested child, so the tip shows
        /// wherever the pointer rests inside the thumbnail.
        /// </summary>
        private void setToolTip(Control c, string text)
        {
            foreach (Control control in c.Controls)
            {
                this.setToolTip(control, text);
            }

            this.tooltip.SetToolTip(c, text);
        }

        /// <summary>
        /// Any mouse up cancels a pending drag and is reported to the listener with the button. A
        /// right click with phase changes allowed also opens the phase menu, with checks first
        /// synced to the partition's current view, since the view can change elsewhere after the
        /// menu was built.
        /// </summary>
        private void mouseUp(object sender, MouseEventArgs e)
        {
            this.dragBoxFromMouseDown = Rectangle.Empty;

            if (this.listener != null)
            {
                this.listener.clicked(this, e.Button);
            }

            if (e.Button.Equals(MouseButtons.Right) && this.core.allowPhaseChange())
            {
                java.awt.Point loc = new java.awt.Point(e.X, e.Y);

                // The click point is mapped through the viewer's first cell to screen coordinates,
                // where the menu is shown.
                java.awt.Point mapped = this.viewer.cell(0).cellToScreen(loc);

                Thumbnail thumbnail2 = this.core.getThumbnail(this.group, this.thumbnail);

                Partition p = thumbnail2.getPartition();

                int curr = p.getCurrentView();

                for (int i = 0; i < this.phaseContextMenu.Items.Count; i++)
                {
                    ToolStripMenuItem mi = (ToolStripMenuItem) this.phaseContextMenu.Items[i];

                    Integer tag = (Integer) mi.Tag;

                    if (tag.intValue() != curr && mi.Checked)
                    {
                        mi.Checked = false;
                    }
                    else if (tag.intValue() == curr && !mi.Checked)
                    {
                        mi.Checked = true;
                    }
                }

                this.phaseContextMenu.Show(mapped.x, mapped.y);
            }
        }

        /// <summary>
        /// A left press records a drag box of the system drag size centred on the press point; any
        /// other button clears it.
        /// </summary>
        private void mouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button.Equals(MouseButtons.Left))
            {
                Size dragSize = SystemInformation.DragSize;

                this.dragBoxFromMouseDown = new Rectangle(new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
            }
            else
            {
                this.dragBoxFromMouseDown = Rectangle.Empty;
            }
        }

        /// <summary>
        /// Starts a copy drag carrying the current data source under the "DataSource" format once
        /// the left button is held and the pointer leaves the drag box.
        /// </summary>
        private void mouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left).Equals(MouseButtons.Left) && !this.dragBoxFromMouseDown.Equals(Rectangle.Empty) && !this.dragBoxFromMouseDown.Contains(e.X, e.Y))
            {
                DataObject dataObj = new DataObject("DataSource", this.getSource());

                this.DoDragDrop(dataObj, DragDropEffects.Copy);
            }
        }

        private void queryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            ComponentResourceManager resources = new ComponentResourceManager(typeof (ThumbnailViewer));

            this.phaseContextMenu = new ContextMenuStrip(this.components);

            this.SuspendLayout();

            this.phaseContextMenu.Name = "phaseContextMenu";

            resources.ApplyResources(this.phaseContextMenu, "phaseContextMenu");

            this.BackColor = SystemColors.Control;

            this.Name = "ThumbnailViewer";

            resources.ApplyResources(this, "$this");

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Sends the core the inverse of the stored state (old XOR true); the button image is not
        /// changed here but by updateIcon.
        /// </summary>
        private void iconButton_Clicked(object source, EventArgs e)
        {
            bool newVal = true;

            DataSet iconInfo = (DataSet) ((Button) source).Tag;

            int tag = iconInfo.getIntAt(ThumbnailBar.Model.Icon.tag, 0, 0);

            bool old = this.core.isIconChecked(this.series, tag);

            this.core.checkIcon(this.series, tag, old ^ newVal);
        }

        /// <summary>
        /// Finds the first inset whose stored tag matches and sets its button image to the checked
        /// or unchecked image named in the icon entry; tags with no inset are ignored.
        /// </summary>
        private void updateIcon(int tag, bool newVal)
        {
            SequenceAttribute insets = (SequenceAttribute) this.viewer.getModel().get(VIEWER_INSETS);

            if (insets != null)
            {
                Iterator it = insets.iterator();

                while (it.hasNext())
                {
                    DataSet inset = (DataSet) it.next();

                    if (tag == inset.getIntAt(ThumbnailBar.Model.Icon.tag, 0, 0))
                    {
                        Button iconButton = (Button) inset.aspects(this.contextAspect).get(INSET_VISUAL);

                        int imageTag = !newVal ? ThumbnailBar.Model.Icon.imageUnchecked : ThumbnailBar.Model.Icon.imageChecked;

                        DataSet iconInfo = (DataSet) iconButton.Tag;

                        string image = iconInfo.getStringAt(imageTag, 0, null);

                        System.Drawing.Image img = (System.Drawing.Image) this.core.getIconImage(image);

                        iconButton.Image = img;

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the insets to an array first, so removing them from the model does not disturb
        /// the loop. Each button's click handler is detached as its inset is removed.
        /// </summary>
        private void removeInsets()
        {
            DataSet model = this.viewer.getModel();

            if (model.contains(VIEWER_INSETS) && model.sizeOf(VIEWER_INSETS) > 0)
            {
                DataSet[] insets = (DataSet[]) model.get(VIEWER_INSETS).toArray();

                for (int i = 0; i < insets.Length; i++)
                {
                    Button iconButton = (Button) insets[i].getAspect(this.contextAspect, INSET_VISUAL);

                    if (iconButton != null)
                    {
                        iconButton.Click -= this.iconButton_Clicked;
                    }

                    this.viewer.getModel().remove(VIEWER_INSETS, insets[i]);
                }
            }
        }

        /// <summary>
        /// Acts only when the clicked item ends up checked. It switches the partition's view if it
        /// differs, so clicking the already-current phase changes nothing.
        /// </summary>
        private void phaseMenuItem_Clicked(object source, EventArgs e)
        {
            ToolStripMenuItem mi = (ToolStripMenuItem) source;

            if (mi.Checked)
            {
                Integer tag = (Integer) mi.Tag;

                Thumbnail thumbnail2 = this.core.getThumbnail(this.group, this.thumbnail);

                Partition p = thumbnail2.getPartition();

                if (p.getCurrentView() != tag.intValue())
                {
                    p.setCurrentView(tag.intValue());
                }
            }
        }

        /// <summary>
        /// Returns the partition node for the stored indices, so setThumbnail must run before this.
        /// </summary>
        private DataNode getSeries()
        {
            Thumbnail thumbnail2 = this.core.getThumbnail(this.group, this.thumbnail);

            Partition p = thumbnail2.getPartition();

            // the node representing the loaded series

            DataNode newSeries = p.node();

            return newSeries;
        }

        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [Inner]
        public class SeriesChangeListener : StateChangeListener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private ThumbnailViewer outer;

            /// <summary>
            /// Handles only aspect changes whose context is this viewer's mirror context, compared
            /// by reference. A view or adjust change makes the core reconcile the thumbnail and
            /// then reloads the source. The icon codes refresh the icon, using the change tag
            /// itself as the icon tag.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AspectStateChange)
                    {
                        AspectStateChange aspChg = (AspectStateChange) e.get(i);

                        int changeTag = aspChg.tag();

                        if ((object) aspChg.context() == this.outer.mirrorContext)
                        {
                            if (changeTag == VIEW_CHANGE || changeTag == ADJUST_CHANGE)
                            {
                                this.outer.core.reconcileThumbnail(this.outer.group, this.outer.thumbnail, this.outer.thumbnailPin);

                                this.outer.updateSource();
                            }
                            else if (changeTag == ICON_CHANGE || changeTag == ICON_STATE_CHANGE)
                            {
                                DataNode image = (DataNode) source;

                                bool status = this.outer.core.isIconChecked(image, changeTag);

                                this.outer.updateIcon(changeTag, status);
                            }
                        }
                    }
                }
            }

            public SeriesChangeListener(ThumbnailViewer outer)
            {
                this.outer = outer;

                if (outer == null)
                {
                    ObjectImpl.getClass(outer);
                }
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);

                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone(this);

            return base.MemberwiseClone();
        }

        [JavaFlags(1545)]
        [JavaInterface]
        public interface ThumbnailViewerListener
        {
            /// <summary>
            /// Called on every mouse up over the thumbnail or its children, with the button that
            /// was released.
            /// </summary>
            void clicked(ThumbnailViewer sender, MouseButtons button);
        }
    }
}
