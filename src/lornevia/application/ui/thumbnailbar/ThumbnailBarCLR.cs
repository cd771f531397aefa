/*
 * Shows a scrolling strip of thumbnail controls that mirrors the groups and thumbnails held by a
 * ThumbnailBarCore. The strip runs horizontally when the control is wider than tall and vertically
 * otherwise. When the core raises a contents event, reconfigure walks the core's groups and edits
 * barControls in place so that it holds, per group, a title, one viewer per thumbnail and a
 * separator before the next group, taking spare controls from the unusedControls pool and
 * returning them to it. redraw then sizes and places the controls from barIndex onward, hides what
 * does not fit and shows scroll buttons when the whole strip is longer than the control. Clicks on
 * titles, viewers and scroll buttons feed back into the core or into barIndex, and while blocked
 * the control reports PROGRESS and REDRAWN transitions into the model's displayState.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using java.util;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.ui.thumbnailbar.events;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.ui.thumbnailbar
{
    public partial class ThumbnailBarCLR : UserControl, ThumbnailBar
    {
        #region Variables

        // UI members
        private System.Windows.Forms.Button scrollUpButton;
        private System.Windows.Forms.Button scrollDownButton;
        private System.Windows.Forms.Button scrollLeftButton;
        private System.Windows.Forms.Button scrollRightButton;
        private IContainer components;

        // Sinks.
        private ThumbnailBarListener thumbnailBarSink;
        /// <summary>
        /// Handed to each title in reconfigure, so a click on a title reaches TitleClickedListener
        /// and selects that title's group in the core.
        /// </summary>
        public ThumbnailTitle.ThumbnailTitleListener titleSink;
        private ThumbnailViewer.ThumbnailViewerListener viewerSink;

        // Fields
        private static int SEPARATOR_SIZE = 4;
        private static int SCROLLER_SIZE = 16;
        private static int GROUP_TITLE_SIZE = 20;

        // State
        private readonly lornevia.application.core.interfaces.Logger logger;
        private readonly ThumbnailBarCore core;
        /// <summary>
        /// Pool of detached titles, viewers and separators. removeControl adds to it, and the add
        /// methods take the first control of the needed type from it before creating a new one.
        /// </summary>
        private List unusedControls;
        private List barControls;          // Controls in current bar.
        private int barIndex;              // What viewer is at the top / left of thumbnail bar.

        /// <summary>
        /// blocked is read only by setDisplayState, so it switches displayState reporting on or
        /// off. redrawn holds the last reported state, so each transition is written once.
        /// </summary>
        private bool blocked;
        private bool redrawn;

        /// <summary>
        /// String values written to the model's displayState: PROGRESS when a reconfigure starts,
        /// REDRAWN on the paint that follows.
        /// </summary>
        public class State
        {
            public const string PROGRESS = "PROGRESS";
            public const string REDRAWN = "REDRAWN";
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Order matters here. BackColor is chosen before initializeScrollers so the arrow images
        /// match it, and the core exists before the listeners and reconfigure use it. The contents
        /// listener is registered before the first reconfigure builds the bar from the core's
        /// current contents.
        /// </summary>
        public ThumbnailBarCLR()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Set background.
            if (Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "ThumbnailBlackBackground", false))
            {
                BackColor = Color.Black;
            }

            // Create core.
            core = new ThumbnailBarCore(this);

            // Initialize members.
            thumbnailBarSink = new ThumbnailBarContentsListener(this);
            titleSink = new TitleClickedListener(this);
            viewerSink = new ViewerClickedListener(this);
            unusedControls = new ArrayList();
            barControls = new ArrayList();
            barIndex = 0;
            blocked = false;
            redrawn = false;

            logger = Log.getLogger(this);

            // Add listeners.
            core.addListener(thumbnailBarSink);

            // Setup ui
            initializeScrollers();
            reconfigure();
        }

        #endregion

        #region UserControl Members

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A size change can flip the orientation and change every viewer size, so the whole layout
        /// is recomputed; the set of bar controls is left as it is.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            redraw();
        }

        /// <summary>
        /// Painting closes the displayState cycle that reconfigure opens: reconfigure reports
        /// PROGRESS, and the next paint reports REDRAWN, both only while blocked.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            setDisplayState(true);
        }

        #endregion

        /// <summary>
        /// Fixes each scroll button's thickness to SCROLLER_SIZE and picks white arrows on a black
        /// background, otherwise the plain arrows. After this, redraw only toggles the buttons'
        /// visibility and enabled state.
        /// </summary>
        private void initializeScrollers()
        {
            // Scrollers size.
            scrollLeftButton.Width = SCROLLER_SIZE;
            scrollRightButton.Width = SCROLLER_SIZE;
            scrollUpButton.Height = SCROLLER_SIZE;
            scrollDownButton.Height = SCROLLER_SIZE;

            // Scroller text.
            scrollLeftButton.Text = "";
            scrollRightButton.Text = "";
            scrollUpButton.Text = "";
            scrollDownButton.Text = "";

            // Scroller images.
            if (BackColor.Equals(Color.Black))
            {
                scrollLeftButton.Image = createImage("arrow_left_white");
                scrollRightButton.Image = createImage("arrow_right_white");
                scrollUpButton.Image = createImage("arrow_up_white");
                scrollDownButton.Image = createImage("arrow_down_white");
            }
            else
            {
                scrollLeftButton.Image = createImage("arrow_left");
                scrollRightButton.Image = createImage("arrow_right");
                scrollUpButton.Image = createImage("arrow_up");
                scrollDownButton.Image = createImage("arrow_down");
            }
        }

        // Update control set to match core.
        private void reconfigure()
        {
            if (core == null)
            {
                logger.error("reconfigure should never be called with null core.");
            }

            // Freeze updates while working.
            SuspendLayout();
            setDisplayState(false);

            // Match core.
            int barPosition = 0;    // Position in barControls.
            // Walks the core in order and makes barControls match it position by position, keeping
            // a control when the one already there has the right type. Example: groups of 2 and 1
            // thumbnails give title, viewer, viewer, separator, title, viewer, six controls.
            for (int group = 0; group < core.groupCount(); group++)
            {
                // Add title if needed.
                if (barPosition >= barControls.size() || !(barControls.get(barPosition) is ThumbnailTitle))
                {
                    // A wrongly typed control at this spot is not removed here. The new title is
                    // inserted in front of it, and the later steps either reuse it or remove it.
                    addTitle(barPosition);
                }
                ThumbnailTitle title = (ThumbnailTitle) barControls.get(barPosition);
                // Rebinding happens on reused titles too, so each one carries its current group
                // index and the shared click sink.
                title.set(titleSink, group);
                barPosition++;

                for (int thumbnail = 0; thumbnail < core.thumbnailCount(group); thumbnail++)
                {
                    // Remove any non viewer controls.
                    while (barPosition < barControls.size() && !(barControls.get(barPosition) is ThumbnailViewer))
                    {
                        // Leftover titles or separators sitting where a viewer belongs go to the
                        // pool, so the existing viewers further along shift back into place.
                        removeControl(barPosition);
                    }
                    // Add viewer if needed.
                    if (barPosition >= barControls.size())
                    {
                        addViewer(barPosition);
                    }
                    ThumbnailViewer viewer = (ThumbnailViewer) barControls.get(barPosition);
                    viewer.set(viewerSink, group, thumbnail);
                    barPosition++;
                }

                // Add separator if needed.
                if (group + 1 < core.groupCount())
                {
                    // Separators go only between groups, so the last group gets none.
                    if (barPosition >= barControls.size() || !(barControls.get(barPosition) is ThumbnailSeparator))
                    {
                        addSeparator(barPosition);
                    }
                    ThumbnailSeparator separator = (ThumbnailSeparator) barControls.get(barPosition);
                    separator.set(group);
                    barPosition++;
                }
            }

            // Clear any trailing controls.
            while (barPosition < barControls.size())
            {
                // Each removal shifts the list left, so the same position is removed again until
                // the list ends at barPosition.
                removeControl(barPosition);
            }

            ResumeLayout();
            // barIndex is clamped after the control count may have shrunk, and before redraw uses
            // it as the first shown position.
            adjustBarIndex();
            redraw();
        }

        // Arrange and size controls.
        private void redraw()
        {
            // Covers OnResize calls that can arrive before the constructor has created
            // barControls, such as while resources are applied, because core is not set yet at
            // that point either.
            if (barControls == null)
            {
                return;
            }
            // Size and position based on orientation.
            bool isHorizontal = this.Width > this.Height;
            // viewerSize is the strip's thickness less the title band, and separators span the
            // full thickness. Example: a 300 by 100 bar with titles visible is horizontal and
            // gives titleSize 20, viewerSize 80 and separators of 4 by 100. A square control
            // counts as vertical.
            int titleSize = core.areThumbnailGroupTitlesVisible() ? GROUP_TITLE_SIZE : 0;
            int viewerSize = isHorizontal ? this.Height - titleSize : this.Width - titleSize;
            int separatorWidth = isHorizontal ? SEPARATOR_SIZE : this.Width;
            int separatorHeight = isHorizontal ? this.Height : SEPARATOR_SIZE;
            bool displayingFirst = false;
            bool displayingLast = false;

            // Calculate bar size.
            int barSize = 0;
            // Titles add no length; only viewers and separators count. In the example, title,
            // three viewers, separator, title, two viewers give 5 × 80 + 4 = 404.
            for (Iterator i = barControls.iterator(); i.hasNext();) {
                object control = i.next();
                if (control is ThumbnailViewer) {
                    barSize += viewerSize;
                } else if (control is ThumbnailSeparator) {
                    barSize += isHorizontal ? separatorWidth : separatorHeight;
                }
            }

            // Determine if scroller arrows will be required.
            int toolSize = isHorizontal ? this.Width : this.Height;
            // Since 404 exceeds the 300 available, scroll buttons appear, and layout starts at
            // barIndex after a 16-pixel leading button. Without scrollers, layout starts at
            // control 0 and barIndex is ignored.
            bool addScrollers = barSize > toolSize;
            int barPosition = addScrollers ? SCROLLER_SIZE : 0;
            int barStart = addScrollers ? barIndex : 0; // Position in barControls.

            // Prevent updates while working.
            this.SuspendLayout();

            // Room for scrollers.
            if (addScrollers)
            {
                // Both buttons take room: 300 − 32 leaves 268 for controls.
                toolSize -= SCROLLER_SIZE * 2;
            }

            // Make sure viewer is same dimension as tool bar.
            if (viewerSize > toolSize)
            {
                // Caps viewers so that one can still fit between the scroll buttons. Example: a
                // 100 by 90 bar with titles gives 70, but with scrollers only 68 remains, so
                // viewers shrink to 68.
                viewerSize = toolSize;
            }

            // Arrange controls.
            ThumbnailTitle currentTitle = null;
            // Records whether the current group has shown anything yet, so a group that is cut off
            // before any of its controls fits has its title hidden.
            bool titleVisible = false;
            int i2;
            // Controls scrolled off the start are hidden, but the last title among them is still
            // placed at the leading edge with zero length. When the shown part begins mid-group,
            // the following viewers then lengthen and show that group's title. Any hidden viewer
            // here means there is content before, which enables the back buttons.
            for (i2 = 0; i2 < barStart; i2++)
            {
                Control control = (Control)barControls.get(i2);
                control.Visible = false;
                if (control is ThumbnailViewer)
                {
                    displayingFirst = true;
                }
                else if (control is ThumbnailTitle)
                {
                    currentTitle = (ThumbnailTitle)control;
                    currentTitle.Width = isHorizontal ? 0 : titleSize;
                    currentTitle.Height = isHorizontal ? titleSize : 0;
                    currentTitle.Top = isHorizontal ? (this.Height - titleSize) : barPosition;
                    currentTitle.Left = isHorizontal ? barPosition : (this.Width - titleSize);
                }
            }
            // Places controls one after another from barPosition, taking each placed length off
            // toolSize, until one no longer fits.
            for (; i2 < barControls.size(); i2++)
            {
                int newSize = 0;
                Control control = (Control)barControls.get(i2);
                if (control is ThumbnailTitle)
                {
                    currentTitle = (ThumbnailTitle)control;
                    // A title starts at zero length at the current position, and each following
                    // viewer in its group lengthens it, so the title stretches along its group's
                    // viewers.
                    currentTitle.Width = isHorizontal ? 0 : titleSize;
                    currentTitle.Height = isHorizontal ? titleSize : 0;
                    currentTitle.Top = isHorizontal ? this.Height - titleSize : barPosition;
                    currentTitle.Left = isHorizontal ? barPosition : this.Width - titleSize;
                    titleVisible = false;
                    // Resize only at time of next viewer.
                }
                else if (control is ThumbnailViewer)
                {
                    ThumbnailViewer viewer = (ThumbnailViewer)control;
                    viewer.setViewerSize(viewerSize);
                    // Viewers sit at barPosition along the strip and are centred across it in the
                    // space left after the title band.
                    viewer.Left = isHorizontal ? barPosition : (this.Width - titleSize - viewerSize) / 2;
                    viewer.Top = isHorizontal ? (this.Height - titleSize - viewerSize) / 2 : barPosition;
                    newSize = viewerSize;
                    // Update title size (adjusted for max allowed size in case viewer does not fit).
                    if (isHorizontal)
                    {
                        currentTitle.Width += newSize > toolSize ? toolSize : newSize;
                    }
                    else
                    {
                        currentTitle.Height += newSize > toolSize ? toolSize : newSize;
                    }
                }
                else if (control is ThumbnailSeparator)
                {
                    ThumbnailSeparator separator = (ThumbnailSeparator)control;
                    separator.Width = separatorWidth;
                    separator.Height = separatorHeight;
                    separator.Left = isHorizontal ? barPosition : 0;
                    separator.Top = isHorizontal ? 0 : barPosition;
                    newSize = isHorizontal ? separatorWidth : separatorHeight;
                }
                // Titles leave newSize at 0, so they take no length and never end the loop.
                if (newSize > 0)
                {
                    // In the example, toolSize drops 268, 188, 108, 28 over the three viewers and
                    // to 24 after the separator. The next viewer needs 80, so it is hidden and the
                    // loop stops.
                    if (newSize <= toolSize)
                    {
                        control.Visible = true;
                        // A title is shown only once something of its group fits, and only if the
                        // core has titles visible.
                        currentTitle.Visible = core.areThumbnailGroupTitlesVisible();
                        titleVisible = true;
                        barPosition += newSize;
                        toolSize -= newSize;
                    }
                    else
                    {
                        control.Visible = false;
                        // A title already shown for earlier controls of its group stays; a title
                        // with nothing shown beside it is hidden.
                        if (!titleVisible)
                        {
                            currentTitle.Visible = false;
                        }
                        break;
                    }
                }
            }
            // Continues from the control that did not fit, hiding it and the rest; any viewer
            // among them means more content lies ahead, which enables the forward buttons.
            for (; i2 < barControls.size(); i2++)
            {
                Control control = (Control)barControls.get(i2);
                control.Visible = false;
                if (control is ThumbnailViewer)
                {
                    displayingLast = true;
                }
            }
            // Set scroller visibility and state.
            scrollLeftButton.Visible = addScrollers && isHorizontal;
            scrollRightButton.Visible = addScrollers && isHorizontal;
            scrollUpButton.Visible = addScrollers && !isHorizontal;
            scrollDownButton.Visible = addScrollers && !isHorizontal;
            scrollLeftButton.Enabled = displayingFirst;
            scrollRightButton.Enabled = displayingLast;
            scrollUpButton.Enabled = displayingFirst;
            scrollDownButton.Enabled = displayingLast;

            // Update display.
            this.ResumeLayout();
        }

        // Create and add title to bar.
        private void addTitle(int position)
        {
            // Check for matching control in unused.
            ThumbnailTitle title = null;
            // Reuses the first pooled title if there is one. Titles, viewers and separators share
            // one pool, so each add method filters by type.
            for (Iterator i = unusedControls.iterator(); i.hasNext();)
            {
                Control control = (Control)i.next();
                if (control is ThumbnailTitle)
                {
                    title = (ThumbnailTitle)control;
                    break;
                }
            }

            // Remove control from pool if found.
            if (title != null)
            {
                unusedControls.remove(title);
            }
            else
            {
                title = new ThumbnailTitle(core);
            }

            // Add to tool bar.
            title.Visible = false;
            // Added hidden and unplaced: reconfigure binds the control, and redraw decides its
            // visibility and position.
            this.Controls.Add(title);
            barControls.add(position, title);
        }


        // Create and add viewer to bar.
        private void addViewer(int position)
        {
            // Check for matching control in unused.
            ThumbnailViewer viewer = null;

            for (Iterator i = unusedControls.iterator(); i.hasNext();)
            {
                Control control = (Control)i.next();
                if (control is ThumbnailViewer)
                {
                    viewer = (ThumbnailViewer)control;
                    break;
                }
            }

            // Remove control from pool if found.
            if (viewer != null)
            {
                unusedControls.remove(viewer);
            }
            else
            {

                // Size.
                bool isHorizontal = this.Width > this.Height;
                // Only new viewers get an initial size, from the same formula as redraw. Pooled
                // viewers keep their old size until redraw calls setViewerSize.
                int titleSize = core.areThumbnailGroupTitlesVisible() ? GROUP_TITLE_SIZE : 0;
                int viewerSize = isHorizontal ? this.Height - titleSize : this.Width - titleSize;

                // Create object.
                viewer = new ThumbnailViewer(core, viewerSize);
            }

            // Add to bar.
            viewer.Visible = false;
            this.Controls.Add(viewer);
            barControls.add(position, viewer);
        }


        // Create and add separator to bar.
        private void addSeparator(int position)
        {
            // Check for matching control in unused.
            ThumbnailSeparator separator = null;
            for (Iterator i = unusedControls.iterator(); i.hasNext();)
            {
                Control control = (Control)i.next();
                if (control is ThumbnailSeparator)
                {
                    separator = (ThumbnailSeparator)control;
                    break;
                }
            }

            // Remove control from pool if found.
            if (separator != null)
            {
                unusedControls.remove(separator);
            }
            else
            {
                separator = new ThumbnailSeparator(core);
            }

            // Add to tool bar.
            separator.Visible = false;
            this.Controls.Add(separator);
            barControls.add(position, separator);
        }

        // Get control at position.
        public virtual Control getControl(int position)
        {
            // Check range.
            Control control;
            // Returns null outside 0 to size − 1 instead of failing, so callers must check the
            // result.
            if (position < 0 || position >= barControls.size())
            {
                control = null;
            }
            else
            {
                control = (Control)barControls.get(position);
            }

            return control;
        }

        // Size of barControls.
        public virtual int getControlsSize()
        {
            return barControls.size();
        }

        // Stop showing control and move to unused list.
        private void removeControl(int position)
        {
            // Check range.
            if (position < 0 || position >= barControls.size())
            {
                logger.error("Invalid position [" + position + "] specified.");
                return;
            }

            // Remove from  children.
            Control control = (Control)barControls.get(position);
            // The control leaves barControls before the check below, so it is pooled even when it
            // was not a child.
            barControls.remove(position);
            if (this.Controls.Contains(control))
            {
                this.Controls.Remove(control);
            }
            else
            {
                logger.error("Control to remove not found in children.");
            }

            // Unset and store in unused list for future reuse.
            if (control is ThumbnailTitle)
            {
                ((ThumbnailTitle)control).unset();
            }
            else if (control is ThumbnailViewer)
            {
                ((ThumbnailViewer)control).unset();
            }
            else if (control is ThumbnailSeparator)
            {
                ((ThumbnailSeparator)control).unset();
            }
            // Each type is unset before pooling, and reconfigure calls set on any reused control
            // before it is shown again.
            unusedControls.add(control);
        }


        // Move forward or backwards one viewer.
        private void scroll(bool forward)
        {
            // Steps barIndex one place, then keeps stepping past titles and separators to the next
            // viewer. Example: in title, viewer, viewer, separator, title, viewer, moving forward
            // from 2 lands on 5. Moving back from 1 runs off to −1, and adjustBarIndex puts it at
            // 0.
            int increment = forward ? 1 : -1;
            barIndex += increment;
            while (barIndex >= 0 && barIndex < barControls.size() && !(barControls.get(barIndex) is ThumbnailViewer))
            {
                barIndex += increment;
            }
            adjustBarIndex();
            redraw();
        }


        // Keep barIndex in range.
        private void adjustBarIndex()
        {
            // With an empty bar, size − 1 is −1, which the next check raises to 0.
            if (barIndex >= barControls.size())
            {
                barIndex = barControls.size() - 1;
            }
            if (barIndex < 0)
            {
                barIndex = 0;
            }
        }

        #region Imaging Control

        public virtual void setBlocked(bool blocked)
        {
            this.blocked = blocked;
        }

        public virtual bool getBlocked()
        {
            return this.blocked;
        }

        private void setDisplayState(bool state)
        {
            // Writes only on a change while blocked, so repeated paints after one reconfigure
            // report REDRAWN once. With no model, the state still flips but nothing is written.
            if (getBlocked() && redrawn != state)
            {
                redrawn = state;
                DataSet model = getModel();
                if (model != null)
                {
                    string output = State.PROGRESS;
                    if (redrawn)
                    {
                        output = State.REDRAWN;
                    }
                    model.set(ThumbnailBar.Model.displayState, output);
                }
            }
        }

        #endregion

        #region ThumbnailBar Members

        /// <summary>
        /// ThumbnailBar members delegate to the core. Listeners added here share the core's list
        /// with the internal contents listener, which rebuilds the bar.
        /// </summary>
        public virtual void addListener(ThumbnailBarListener listener)
        {
            core.addListener(listener);
        }


        public virtual void removeListener(ThumbnailBarListener listener)
        {
            core.removeListener(listener);
        }


        public virtual List getThumbnailGroups()
        {
            return core.getThumbnailGroups();
        }


        public virtual List getThumbnailsFromOutput(DataSet outputModel)
        {
            return core.getThumbnailsFromOutput(outputModel);
        }


        public virtual Comparator getComparator()
        {
            return core.getComparator();
        }


        public virtual void selectThumbnailGroup(ThumbnailGroup thumbnailGroup)
        {
            core.selectThumbnailGroup(thumbnailGroup);
        }


        public virtual void selectThumbnail(Thumbnail thumbnail)
        {
            core.selectThumbnail(thumbnail);
        }


        public virtual DataSet getOutputModelForPin(string pin)
        {
            return core.getOutputModelForPin(pin);
        }

        #endregion

        #region Portal Members

        /// <summary>
        /// Port queries and changes go straight to the core; this control adds no port handling of
        /// its own.
        /// </summary>
        public virtual Iterator ports()
        {
            var port = core.ports();
            return port;
        }


        public virtual lornevia.core.Port port(string name)
        {
            return core.port(name);
        }


        public virtual void addPort(Port.Definition defn)
        {
            core.addPort(defn);
        }


        public virtual bool containsPort(string role)
        {
            var port = core.containsPort(role);
            return port;
        }


        public virtual void clear()
        {
            core.clear();
        }


        public virtual void addListener(Portal.Listener listener)
        {
            core.addListener(listener);
        }


        public virtual void removeListener(Portal.Listener listener)
        {
            core.removeListener(listener);
        }


        /// <summary>
        /// setDisplayState reads the model through here, so a model must be set on the core before
        /// displayState can be reported.
        /// </summary>
        public virtual DataSet getModel()
        {
            return core.getModel();
        }


        public virtual void setModel(DataSet model)
        {
            core.setModel(model);
        }

        #endregion

        #region UI Events

        /// <summary>
        /// Up and left both scroll back, and down and right scroll forward; the orientation only
        /// decides which pair is visible.
        /// </summary>
        private void scrollUpButton_Click(object sender, EventArgs e)
        {
            scroll(false);
        }

        private void scrollDownButton_Click(object sender, EventArgs e)
        {
            scroll(true);
        }

        private void scrollLeftButton_Click(object sender, EventArgs e)
        {
            scroll(false);
        }

        private void scrollRightButton_Click(object sender, EventArgs e)
        {
            scroll(true);
        }

        #endregion

        #region UI Management

        /// <summary>
        /// Creates the four scroll buttons, applies their resources and wires their Click handlers.
        /// They are added as children first, and the add methods later append bar controls after
        /// them.
        /// </summary>
        private void InitializeComponent()
        {
            // Initialization.
            ComponentResourceManager manager = 
                new ComponentResourceManager(typeof(ThumbnailBarCLR));
            scrollUpButton = new Button();
            scrollDownButton = new Button();
            scrollLeftButton = new Button();
            scrollRightButton = new Button();
            this.SuspendLayout();

            // Specify properties for up scroller.
            manager.ApplyResources(scrollUpButton, "scrollUpButton");
            scrollUpButton.Name = "scrollUpButton";
            scrollUpButton.Click += scrollUpButton_Click;

            // Specify properties for down scroller.
            manager.ApplyResources(scrollDownButton, "scrollDownButton");
            scrollDownButton.Name = "scrollDownButton";
            scrollDownButton.Click += scrollDownButton_Click;

            // Specify properties for left scroller.
            manager.ApplyResources(scrollLeftButton, "scrollLeftButton");
            scrollLeftButton.Name = "scrollLeftButton";
            scrollLeftButton.Click += scrollLeftButton_Click;

            // Specify properties for right scroller.
            manager.ApplyResources(scrollRightButton, "scrollRightButton");
            scrollRightButton.Name = "scrollRightButton";
            scrollRightButton.Click += scrollRightButton_Click;

            // Setup tool bar.
            this.Controls.Add(scrollRightButton);
            this.Controls.Add(scrollLeftButton);
            this.Controls.Add(scrollDownButton);
            this.Controls.Add(scrollUpButton);
            this.Name = "ThumbnailBarCLR";
            manager.ApplyResources(this, "$this");

            this.ResumeLayout(false);
        }

        #endregion

        #region Listeners

        // Rebuilds the bar when the thumbnail contents change.
        public class ThumbnailBarContentsListener : ThumbnailBarListener
        {
            private ThumbnailBarCLR owner;

            public ThumbnailBarContentsListener(ThumbnailBarCLR owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Only contents events rebuild the bar; other ThumbnailBarEvent types are ignored
            /// here.
            /// </summary>
            public virtual void occurred(ThumbnailBarEvent e)
            {
                if (e is ThumbnailBarContentsEvent)
                {
                    owner.reconfigure();
                }
            }
        }

        // Selects the group of a clicked title.
        public class TitleClickedListener : ThumbnailTitle.ThumbnailTitleListener
        {
            private ThumbnailBarCLR owner;

            public TitleClickedListener(ThumbnailBarCLR owner)
            {
                this.owner = owner;
            }

            public virtual void clicked(ThumbnailTitle sender)
            {
                // The group index comes from the title, where reconfigure set it through set.
                owner.core.selectThumbnailGroup(sender.getGroup());
            }
        }

        // Passes viewer clicks on to the core.
        public class ViewerClickedListener : ThumbnailViewer.ThumbnailViewerListener
        {
            private ThumbnailBarCLR owner;

            public ViewerClickedListener(ThumbnailBarCLR owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Left and right clicks go to the core as "left" or "right" actions, with the viewer's
            /// group and thumbnail. Any other button, such as the middle one, selects the group
            /// only when the core allows it.
            /// </summary>
            public virtual void clicked(ThumbnailViewer sender, MouseButtons button)
            {
                if (button == MouseButtons.Left)
                {
                    owner.core.mouseAction("left", sender.getGroup(), sender.getThumbnail());
                }
                else if (button == MouseButtons.Right)
                {
                    owner.core.mouseAction("right", sender.getGroup(), sender.getThumbnail());
                }
                else if (owner.core.allowGroupButton())
                {
                    owner.core.selectThumbnailGroup(sender.getGroup());
                }
            }
        }

        #endregion
    }
}
