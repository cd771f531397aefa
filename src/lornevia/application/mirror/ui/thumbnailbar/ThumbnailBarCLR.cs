/*
 * Lays out a bar of group titles, thumbnail viewers and separators built from a ThumbnailBarCore,
 * and scrolls it with arrow buttons. When the core reports a contents change, ThumbnailBarSink
 * calls reconfigure, which rebuilds barControls in group order and reuses controls parked in
 * unusedControls. Then redraw places the controls along the longer side of the control, hides
 * those before barIndex and those past the space left, and sets which scroll buttons show and
 * work. Title and viewer clicks go back to the core through the sink classes, and the ThumbnailBar
 * interface members pass straight to the core.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using StringBuffer = java.lang.StringBuffer;
using javaio = java.io;
using javalang = java.lang;
using javautil = java.util;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.mirror.ui.thumbnailbar.events;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
namespace lornevia.application.mirror.ui.thumbnailbar
{
	[JavaInterfaces("1;lornevia/application/mirror/ui/thumbnailbar/ThumbnailBar;")]
	public partial class ThumbnailBarCLR : System.Windows.Forms.UserControl, ThumbnailBar
	{
		/// <summary>
		/// Thickness in pixels of a separator along the bar; redraw uses the same value as a
		/// literal 4.
		/// </summary>
		private const int SEPARATOR_SIZE = 4;
		/// <summary>
		/// Thickness of a scroll button along the bar; redraw reserves 16 at each end, 32 in all,
		/// when scrolling.
		/// </summary>
		private const int SCROLLER_SIZE = 16;
		/// <summary>
		/// Thickness of the title strip across the bar when group titles are visible, matching the
		/// literal 20 in redraw.
		/// </summary>
		private const int GROUP_TITLE_SIZE = 20;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Listens to the core for contents events; it is registered on the core in the
		/// constructor.
		/// </summary>
		private readonly ThumbnailBarListener thumbnailBarSink;
		private System.Windows.Forms.Button scrollUpButton;
		private System.Windows.Forms.Button scrollDownButton;
		private System.Windows.Forms.Button scrollLeftButton;
		private System.Windows.Forms.Button scrollRightButton;
		private readonly lornevia.application.core.interfaces.Logger logger;
		private readonly ThumbnailBarCore core;
		/// <summary>
		/// Pool of controls taken out of the bar by removeControl, which addTitle, addViewer and
		/// addSeparator reuse before they create new ones.
		/// </summary>
		private javautil.List unusedControls;
		/// <summary>
		/// Ordered bar content: for each group a title, then its viewers, then a separator if
		/// another group follows. barIndex and getControl index into this list, and the scroll
		/// buttons are not in it.
		/// </summary>
		private javautil.List barControls;
		/// <summary>
		/// Index in barControls of the first control drawn while scrolling. adjustBarIndex keeps it
		/// between 0 and size - 1, and at 0 when the list is empty.
		/// </summary>
		private int barIndex;
		[JavaFlags(0)]
		public ThumbnailTitle.ThumbnailTitleListener titleSink;
		/// <summary>
		/// Passed to every viewer in reconfigure, so viewer clicks reach the core.
		/// </summary>
		private ThumbnailViewer.ThumbnailViewerListener viewerSink;
		public ThumbnailBarCLR()
		{
			this.components = null;
			// The sinks are built first, so they exist before any child control or core event can
			// use them.
			this.thumbnailBarSink = new ThumbnailBarCLR.ThumbnailBarSink(this);
			this.titleSink = new ThumbnailBarCLR.TitleSink(this);
			this.viewerSink = new ThumbnailBarCLR.ViewerSink(this);
			this.logger = lornevia.application.core.utilities.Log.getLogger(this);
			this.logger.debug("ThumbnailBarCLR instantiation started.");
			this.InitializeComponent();
			// The background is set before initializeScrollers, which picks white arrows only when
			// BackColor is already black.
			if (lornevia.util.Preference.getBoolean(ObjectImpl.getClass(this), "ThumbnailBlackBackground", false))
			{
				base.BackColor = System.Drawing.Color.Black;
			}
			// The core is built after InitializeComponent, so any resize raised while resources
			// are applied finds no bar yet.
			this.core = new ThumbnailBarCore(this);
			// The lists must exist before reconfigure runs; until they do, redraw returns early.
			this.unusedControls = new javautil.ArrayList();
			this.barControls = new javautil.ArrayList();
			this.barIndex = 0;
			// From here on, each contents event from the core rebuilds the bar.
			this.core.addListener(this.thumbnailBarSink);
			this.initializeScrollers();
			// Builds the first set of controls from whatever the core already holds, then lays
			// them out.
			this.reconfigure();
			this.logger.debug("ThumbnailBarCLR instantiation completed.");
		}
		[JavaFlags(4)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		[JavaFlags(4)]
		protected override void OnResize(System.EventArgs e)
		{
			this.logger.debug("OnResize Entered.");
			base.OnResize(e);
			// Orientation and sizes depend on the current width and height, so each resize lays
			// the bar out again.
			this.redraw();
			this.logger.debug("OnResize Complete.");
		}
		private void initializeScrollers()
		{
			this.logger.debug("initializeScrollers Entered.");
			// Only the size along the bar is set here; the other size stays as set before.
			this.scrollLeftButton.Width = 16;
			this.scrollRightButton.Width = 16;
			this.scrollUpButton.Height = 16;
			this.scrollDownButton.Height = 16;
			// The text is cleared so that only the arrow image shows.
			this.scrollLeftButton.Text = "";
			this.scrollRightButton.Text = "";
			this.scrollUpButton.Text = "";
			this.scrollDownButton.Text = "";
			// White arrows are used on a black background so they stay visible.
			if (base.BackColor.Equals(System.Drawing.Color.Black))
			{
				this.scrollLeftButton.Image = this.createImage("arrow_left_white");
				this.scrollRightButton.Image = this.createImage("arrow_right_white");
				this.scrollUpButton.Image = this.createImage("arrow_up_white");
				this.scrollDownButton.Image = this.createImage("arrow_down_white");
			}
			else
			{
				this.scrollLeftButton.Image = this.createImage("arrow_left");
				this.scrollRightButton.Image = this.createImage("arrow_right");
				this.scrollUpButton.Image = this.createImage("arrow_up");
				this.scrollDownButton.Image = this.createImage("arrow_down");
			}
			this.logger.debug("initializeScrollers Complete.");
		}
		private void reconfigure()
		{
			this.logger.debug("reconfigure Entered.");
			if (this.core == null)
			{
				this.logger.error("reconfigure should never be called with null core.");
			}
			this.logger.debug("reconfigure has core, starting listPos at [0].");
			// Layout is suspended so that the many inserts and removals below are applied as one
			// batch.
			this.SuspendLayout();
			int listPos = 0;
			// Each group reuses a control at listPos when its type matches and inserts one when it
			// does not. For example, groups of 2 and 1 thumbnails give [Title, Viewer, Viewer,
			// Separator, Title, Viewer].
			for (int groupIndex = 0; groupIndex < this.core.groupCount(); groupIndex++)
			{
				this.logger.debug(new StringBuffer().append("reconfigure adding group [").append(StringImpl.valueOf(groupIndex)).append("].").ToString());
				// A missing title is inserted, not swapped in. Any control of the wrong type then
				// sits after it and is removed later by the viewer loop or the final trim.
				if (listPos >= this.barControls.size() || !(this.barControls.@get(listPos) is ThumbnailTitle))
				{
					this.logger.debug("reconfigure did not find an existing title to use, creating one.");
					this.addTitle(listPos);
				}
				ThumbnailTitle thumbnailTitle = (ThumbnailTitle)this.barControls.@get(listPos);
				thumbnailTitle.set(this.titleSink, groupIndex);
				listPos++;
				this.logger.debug(new StringBuffer().append("reconfigure has configured title at position [").append(StringImpl.valueOf(listPos - 1)).append("].").ToString());
				for (int thumbnailIndex = 0; thumbnailIndex < this.core.thumbnailCount(groupIndex); thumbnailIndex++)
				{
					this.logger.debug(new StringBuffer().append("reconfigure adding thumbnail [").append(StringImpl.valueOf(thumbnailIndex)).append("].").ToString());
					// Leftovers from an earlier layout, such as a title or separator where a
					// viewer now belongs, go back to the pool until a viewer or the end of the
					// list is reached.
					while (listPos < this.barControls.size() && !(this.barControls.@get(listPos) is ThumbnailViewer))
					{
						this.logger.debug(new StringBuffer().append("reconfigure found a non-viewer at listPos [").append(StringImpl.valueOf(listPos)).append("], removing.").ToString());
						this.removeControl(listPos);
					}
					if (listPos >= this.barControls.size())
					{
						this.logger.debug("reconfigure did not find an existing viewer to use, creating one.");
						this.addViewer(listPos);
					}
					ThumbnailViewer thumbnailViewer = (ThumbnailViewer)this.barControls.@get(listPos);
					thumbnailViewer.set(this.viewerSink, groupIndex, thumbnailIndex);
					listPos++;
					this.logger.debug(new StringBuffer().append("reconfigure has configured viewer at position [").append(StringImpl.valueOf(listPos - 1)).append("].").ToString());
					this.logger.debug(new StringBuffer().append("reconfigure finished processing thumbnail [").append(StringImpl.valueOf(thumbnailIndex)).append("].").ToString());
				}
				// Separators go only between groups, so none follows the last group.
				if (groupIndex + 1 < this.core.groupCount())
				{
					this.logger.debug("reconfigure needs to add a separator.");
					if (listPos >= this.barControls.size() || !(this.barControls.@get(listPos) is ThumbnailSeparator))
					{
						this.logger.debug(new StringBuffer().append("reconfigure did not find a separator at listPos [").append(StringImpl.valueOf(listPos)).append("], creating.").ToString());
						this.addSeparator(listPos);
					}
					ThumbnailSeparator thumbnailSeparator = (ThumbnailSeparator)this.barControls.@get(listPos);
					thumbnailSeparator.set(groupIndex);
					listPos++;
					this.logger.debug(new StringBuffer().append("reconfigure has configured separator at position [").append(StringImpl.valueOf(listPos - 1)).append("].").ToString());
				}
				this.logger.debug(new StringBuffer().append("reconfigure finished processing group [").append(StringImpl.valueOf(groupIndex)).append("].").ToString());
			}
			// Anything past the rebuilt content came from a larger earlier layout and goes back to
			// the pool.
			while (listPos < this.barControls.size())
			{
				this.logger.debug(new StringBuffer().append("reconfigure found an extra control at listPos [").append(StringImpl.valueOf(listPos)).append("], removing.").ToString());
				this.removeControl(listPos);
			}
			this.ResumeLayout();
			this.logger.debug(new StringBuffer().append("reconfigure finished reconfigure with listPos [").append(StringImpl.valueOf(listPos)).append("].").ToString());
			// The list may have shrunk, so barIndex is clamped before it is used to draw.
			this.adjustBarIndex();
			this.redraw();
			this.logger.debug("reconfigure complete.");
		}
		private void redraw()
		{
			this.logger.debug("redraw called.");
			// OnResize can fire inside InitializeComponent, before the constructor has created the
			// lists.
			if (this.barControls == null)
			{
				this.logger.debug("redraw called before initialization complete, returning.");
			}
			else
			{
				// A bar wider than it is tall runs left to right, otherwise top to bottom, so a
				// square bar is vertical.
				bool horizontal = this.Width > this.Height;
				int titleSize = !this.core.areThumbnailGroupTitlesVisible() ? 0 : 20;
				// Viewers are square and fill the cross side less the title strip; for example, a
				// horizontal 600x100 bar with titles gives 80.
				int thumbnailSize = !horizontal ? this.Width - titleSize : this.Height - titleSize;
				// Separators span the whole cross side and are 4 pixels thick along the bar.
				int separatorWidth = !horizontal ? this.Width : 4;
				int separatorHeight = !horizontal ? 4 : this.Height;
				bool hiddenBefore = false;
				bool hiddenAfter = false;
				int totalLength = 0;
				// Only viewers and separators add length; titles run beside them, across the bar.
				javautil.Iterator iterator = this.barControls.iterator();
				while (iterator.hasNext())
				{
					object next = iterator.next();
					if (next is ThumbnailViewer)
					{
						totalLength = totalLength + thumbnailSize;
					}
					else if (next is ThumbnailSeparator)
					{
						totalLength = totalLength + (!horizontal ? separatorHeight : separatorWidth);
					}
				}
				int available = !horizontal ? this.Height : this.Width;
				// The bar scrolls only when its content is longer than the space. For example,
				// eight 80-pixel viewers and one separator make 644, which is more than 600.
				bool scrolling = totalLength > available;
				// When scrolling, placing starts after the leading 16-pixel scroll button.
				int offset = !scrolling ? 0 : 16;
				int position = 0;
				int firstIndex = !scrolling ? 0 : this.barIndex;
				this.SuspendLayout();
				if (scrolling)
				{
					// Both scroll buttons take space, so in the example 600 becomes 568.
					available = available - 32;
				}
				// Clamping keeps one viewer from being longer than the whole space.
				if (thumbnailSize > available)
				{
					thumbnailSize = available;
				}
				ThumbnailTitle thumbnailTitle = null;
				bool groupShown = false;
				// Controls before barIndex are hidden, and hiddenBefore records whether a viewer
				// was among them. A title skipped here is still placed at offset with zero length,
				// so the viewers of its group that follow can grow it.
				for (; position < firstIndex; position++)
				{
					Control control = (Control)this.barControls.@get(position);
					control.Visible = false;
					if (control is ThumbnailViewer)
					{
						hiddenBefore = true;
					}
					else if (control is ThumbnailTitle)
					{
						thumbnailTitle = (ThumbnailTitle)control;
						thumbnailTitle.Width = !horizontal ? titleSize : 0;
						thumbnailTitle.Height = !horizontal ? 0 : titleSize;
						thumbnailTitle.Top = !horizontal ? offset : this.Height - titleSize;
						thumbnailTitle.Left = !horizontal ? this.Width - titleSize : offset;
					}
				}
				// Places controls in order until one does not fit in the space that is left.
				for (; position < this.barControls.size(); position++)
				{
					int length = 0;
					Control barControl = (Control)this.barControls.@get(position);
					if (barControl is ThumbnailTitle)
					{
						thumbnailTitle = (ThumbnailTitle)barControl;
						thumbnailTitle.Width = !horizontal ? titleSize : 0;
						thumbnailTitle.Height = !horizontal ? 0 : titleSize;
						thumbnailTitle.Top = !horizontal ? offset : this.Height - titleSize;
						thumbnailTitle.Left = !horizontal ? this.Width - titleSize : offset;
						// Tracks whether anything of this group has been shown yet, so its title
						// can be hidden if nothing fits.
						groupShown = false;
					}
					else if (barControl is ThumbnailViewer)
					{
						ThumbnailViewer thumbnailViewer = (ThumbnailViewer)barControl;
						thumbnailViewer.Width = thumbnailSize;
						thumbnailViewer.Height = thumbnailSize;
						// The viewer is centred across the bar in the space beside the title
						// strip; with a vertical width of 100, titles of 20 and size 80, Left is
						// 0.
						thumbnailViewer.Left = !horizontal ? (this.Width - titleSize - thumbnailSize) / 2 : offset;
						thumbnailViewer.Top = !horizontal ? offset : (this.Height - titleSize - thumbnailSize) / 2;
						length = thumbnailSize;
						if (horizontal)
						{
							// The group title grows along the bar by each viewer's length, so it
							// spans its group's visible viewers.
							thumbnailTitle.Width = thumbnailTitle.Width + (length > available ? available : length);
						}
						else
						{
							thumbnailTitle.Height = thumbnailTitle.Height + (length > available ? available : length);
						}
					}
					else if (barControl is ThumbnailSeparator)
					{
						ThumbnailSeparator thumbnailSeparator = (ThumbnailSeparator)barControl;
						thumbnailSeparator.Width = separatorWidth;
						thumbnailSeparator.Height = separatorHeight;
						thumbnailSeparator.Left = !horizontal ? 0 : offset;
						thumbnailSeparator.Top = !horizontal ? offset : 0;
						length = !horizontal ? separatorHeight : separatorWidth;
					}
					// Titles have length 0, so they never stop the loop; they are shown or hidden
					// with the controls that follow them.
					if (length > 0)
					{
						if (length <= available)
						{
							barControl.Visible = true;
							// A title shows, when titles are turned on, once any control after it
							// fits.
							thumbnailTitle.Visible = this.core.areThumbnailGroupTitlesVisible();
							groupShown = true;
							offset = offset + length;
							available = available - length;
						}
						else
						{
							barControl.Visible = false;
							// If no control of the current group fit, its title is hidden as well.
							// The break leaves position at the control that did not fit, so the
							// next loop hides it and everything after.
							if (!groupShown)
							{
								thumbnailTitle.Visible = false;
							}
							break;
						}
					}
				}
				// hiddenAfter records whether any viewer lies past the visible part.
				for (; position < this.barControls.size(); position++)
				{
					Control hiddenControl = (Control)this.barControls.@get(position);
					hiddenControl.Visible = false;
					if (hiddenControl is ThumbnailViewer)
					{
						hiddenAfter = true;
					}
				}
				System.Windows.Forms.Button leftButton = this.scrollLeftButton;
				int leftVisible;
				// Left and right buttons show only for a horizontal bar that scrolls; up and down
				// show only for a vertical one.
				if (!scrolling || !horizontal)
				{
					leftVisible = 0;
				}
				else
				{
					leftVisible = 1;
				}
				leftButton.Visible = leftVisible != 0;
				System.Windows.Forms.Button rightButton = this.scrollRightButton;
				int rightVisible;
				if (!scrolling || !horizontal)
				{
					rightVisible = 0;
				}
				else
				{
					rightVisible = 1;
				}
				rightButton.Visible = rightVisible != 0;
				System.Windows.Forms.Button upButton = this.scrollUpButton;
				int upVisible;
				if (!scrolling || horizontal)
				{
					upVisible = 0;
				}
				else
				{
					upVisible = 1;
				}
				upButton.Visible = upVisible != 0;
				System.Windows.Forms.Button downButton = this.scrollDownButton;
				int downVisible;
				if (!scrolling || horizontal)
				{
					downVisible = 0;
				}
				else
				{
					downVisible = 1;
				}
				downButton.Visible = downVisible != 0;
				// Each direction is enabled only when viewers are hidden that way.
				this.scrollLeftButton.Enabled = hiddenBefore;
				this.scrollRightButton.Enabled = hiddenAfter;
				this.scrollUpButton.Enabled = hiddenBefore;
				this.scrollDownButton.Enabled = hiddenAfter;
				this.ResumeLayout();
				this.logger.debug("redraw complete.");
			}
		}
		private void addTitle(int position)
		{
			this.logger.debug("Creating title.");
			ThumbnailTitle thumbnailTitle = null;
			// The first pooled title is reused if there is one; otherwise a new one is built on
			// the core.
			javautil.Iterator iterator = this.unusedControls.iterator();
			while (iterator.hasNext())
			{
				Control control = (Control)iterator.next();
				if (control is ThumbnailTitle)
				{
					thumbnailTitle = (ThumbnailTitle)control;
					break;
				}
			}
			if (thumbnailTitle != null)
			{
				this.logger.debug("Reusing unused title.");
				this.unusedControls.remove(thumbnailTitle);
			}
			else
			{
				this.logger.debug("Creating a new title.");
				thumbnailTitle = new ThumbnailTitle(this.core);
			}
			// The control stays hidden until redraw decides it fits.
			thumbnailTitle.Visible = false;
			this.Controls.Add(thumbnailTitle);
			// Inserting at position moves the later controls up by one, which reconfigure's
			// listPos walk relies on.
			this.barControls.add(position, thumbnailTitle);
			this.logger.debug("Title created.");
		}
		private void addViewer(int position)
		{
			this.logger.debug("Creating viewer.");
			ThumbnailViewer thumbnailViewer = null;
			// Same reuse as addTitle, for viewers.
			javautil.Iterator iterator = this.unusedControls.iterator();
			while (iterator.hasNext())
			{
				Control control = (Control)iterator.next();
				if (control is ThumbnailViewer)
				{
					thumbnailViewer = (ThumbnailViewer)control;
					break;
				}
			}
			if (thumbnailViewer != null)
			{
				this.logger.debug("Reusing unused viewer.");
				this.unusedControls.remove(thumbnailViewer);
			}
			else
			{
				this.logger.debug("Creating a new viewer.");
				thumbnailViewer = new ThumbnailViewer(this.core);
			}
			thumbnailViewer.Visible = false;
			this.Controls.Add(thumbnailViewer);
			this.barControls.add(position, thumbnailViewer);
			this.logger.debug("Viewer created.");
		}
		private void addSeparator(int position)
		{
			this.logger.debug("Creating separator.");
			ThumbnailSeparator thumbnailSeparator = null;
			// Same reuse as addTitle, for separators.
			javautil.Iterator iterator = this.unusedControls.iterator();
			while (iterator.hasNext())
			{
				Control control = (Control)iterator.next();
				if (control is ThumbnailSeparator)
				{
					thumbnailSeparator = (ThumbnailSeparator)control;
					break;
				}
			}
			if (thumbnailSeparator != null)
			{
				this.logger.debug("Reusing unused separator.");
				this.unusedControls.remove(thumbnailSeparator);
			}
			else
			{
				this.logger.debug("Creating a new separator.");
				thumbnailSeparator = new ThumbnailSeparator(this.core);
			}
			thumbnailSeparator.Visible = false;
			this.Controls.Add(thumbnailSeparator);
			this.barControls.add(position, thumbnailSeparator);
			this.logger.debug("Separator created.");
		}
		[JavaFlags(4)]
		public virtual Control getControl(int position)
		{
			Control control;
			// Positions out of range give null.
			if (position < 0 || position >= this.barControls.size())
			{
				control = null;
			}
			else
			{
				control = (Control)this.barControls.@get(position);
			}
			return control;
		}
		[JavaFlags(4)]
		public virtual int getControlsSize()
		{
			// Counts titles, viewers and separators only, not the scroll buttons.
			int size = this.barControls.size();
			return size;
		}
		private void removeControl(int position)
		{
			// A position outside the list is logged as an error, and nothing changes.
			if (position >= 0 && position < this.barControls.size())
			{
				Control control = (Control)this.barControls.@get(position);
				this.barControls.remove(position);
				if (this.Controls.Contains(control))
				{
					this.Controls.Remove(control);
				}
				else
				{
					this.logger.error("Control to remove not found in children.");
				}
				// unset is called on the control before it is parked in the pool for later reuse.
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
				this.unusedControls.add(control);
			}
			else
			{
				this.logger.error(new StringBuffer().append("Invalid position [").append(StringImpl.valueOf(position)).append("] specified.").ToString());
			}
		}
		private void scroll(bool forward)
		{
			// Moves barIndex one step, then keeps stepping past titles and separators so the first
			// drawn control is a viewer. With [T,V,V,S,T,V], forward from 2 goes 3, 4, 5 and stops
			// at 5; forward from 5 reaches 6, and adjustBarIndex clamps it back to 5.
			int step = !forward ? -1 : 1;
			this.barIndex = this.barIndex + step;
			while (this.barIndex >= 0 && (this.barIndex < this.barControls.size() && !(this.barControls.@get(this.barIndex) is ThumbnailViewer)))
			{
				this.barIndex = this.barIndex + step;
			}
			this.adjustBarIndex();
			this.redraw();
		}
		private void adjustBarIndex()
		{
			// For an empty list this first gives -1, and the next check raises it to 0.
			if (this.barIndex >= this.barControls.size())
			{
				this.barIndex = this.barControls.size() - 1;
			}
			if (this.barIndex < 0)
			{
				this.barIndex = 0;
			}
		}
		/// <summary>
		/// This and the interface members below all pass the call on to core.
		/// </summary>
		public virtual void addListener(ThumbnailBarListener listener)
		{
			this.core.addListener(listener);
		}
		public virtual void removeListener(ThumbnailBarListener listener)
		{
			this.core.removeListener(listener);
		}
		public virtual javautil.List getThumbnailGroups()
		{
			javautil.List list = this.core.getThumbnailGroups();
			return list;
		}
		public virtual javautil.List getThumbnailsFromOutput(DataSet outputModel)
		{
			javautil.List list = this.core.getThumbnailsFromOutput(outputModel);
			return list;
		}
		public virtual javautil.Comparator getComparator()
		{
			javautil.Comparator comparator = this.core.getComparator();
			return comparator;
		}
		public virtual void selectThumbnailGroup(ThumbnailGroup thumbnailGroup)
		{
			this.core.selectThumbnailGroup(thumbnailGroup);
		}
		public virtual void selectThumbnail(Thumbnail thumbnail)
		{
			this.core.selectThumbnail(thumbnail);
		}
		public virtual DataSet getOutputModelForPin(string pin)
		{
			DataSet dataSet = this.core.getOutputModelForPin(pin);
			return dataSet;
		}
		public virtual javautil.Iterator ports()
		{
			javautil.Iterator iterator = this.core.ports();
			return iterator;
		}
		public virtual lornevia.core.Port port(string name)
		{
			lornevia.core.Port port = this.core.port(name);
			return port;
		}
		public virtual void addPort(lornevia.core.Port.Definition defn)
		{
			this.core.addPort(defn);
		}
		public virtual bool containsPort(string role)
		{
			bool contains = this.core.containsPort(role);
			return contains;
		}
		public virtual void clear()
		{
			this.core.clear();
		}
		public virtual void addListener(lornevia.core.Portal.Listener listener)
		{
			this.core.addListener(listener);
		}
		public virtual void removeListener(lornevia.core.Portal.Listener listener)
		{
			this.core.removeListener(listener);
		}
		public virtual DataSet getModel()
		{
			DataSet dataSet = this.core.getModel();
			return dataSet;
		}
		public virtual void setModel(DataSet model)
		{
			this.core.setModel(model);
		}
		private void scrollUpButton_Click(object sender, System.EventArgs e)
		{
			// Up and left move backward; down and right move forward.
			this.scroll(false);
		}
		private void scrollDownButton_Click(object sender, System.EventArgs e)
		{
			this.scroll(true);
		}
		private void scrollLeftButton_Click(object sender, System.EventArgs e)
		{
			this.scroll(false);
		}
		private void scrollRightButton_Click(object sender, System.EventArgs e)
		{
			this.scroll(true);
		}
		/// <summary>
		/// Creates the four scroll buttons, applies their resources, wires their click handlers and
		/// adds them as children before the bar controls exist.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ThumbnailBarCLR));
			this.scrollUpButton = new System.Windows.Forms.Button();
			this.scrollDownButton = new System.Windows.Forms.Button();
			this.scrollLeftButton = new System.Windows.Forms.Button();
			this.scrollRightButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			componentResourceManager.ApplyResources(this.scrollUpButton, "scrollUpButton");
			this.scrollUpButton.Name = "scrollUpButton";
			this.scrollUpButton.Click += new System.EventHandler(this.scrollUpButton_Click);
			componentResourceManager.ApplyResources(this.scrollDownButton, "scrollDownButton");
			this.scrollDownButton.Name = "scrollDownButton";
			this.scrollDownButton.Click += new System.EventHandler(this.scrollDownButton_Click);
			componentResourceManager.ApplyResources(this.scrollLeftButton, "scrollLeftButton");
			this.scrollLeftButton.Name = "scrollLeftButton";
			this.scrollLeftButton.Click += new System.EventHandler(this.scrollLeftButton_Click);
			componentResourceManager.ApplyResources(this.scrollRightButton, "scrollRightButton");
			this.scrollRightButton.Name = "scrollRightButton";
			this.scrollRightButton.Click += new System.EventHandler(this.scrollRightButton_Click);
			this.Controls.Add(this.scrollRightButton);
			this.Controls.Add(this.scrollLeftButton);
			this.Controls.Add(this.scrollDownButton);
			this.Controls.Add(this.scrollUpButton);
			this.Name = "ThumbnailBarCLR";
			componentResourceManager.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		[InnerAttribute]
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/application/mirror/ui/thumbnailbar/events/ThumbnailBarListener;")]
		public class ThumbnailBarSink : ThumbnailBarListener
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ThumbnailBarCLR owner;
			/// <summary>
			/// Only contents events rebuild the bar; all other events are ignored here.
			/// </summary>
			public virtual void occurred(ThumbnailBarEvent e)
			{
				if (e is ThumbnailBarContentsEvent)
				{
					this.owner.reconfigure();
				}
			}
			public ThumbnailBarSink(ThumbnailBarCLR owner)
			{
				this.owner = owner;
				if (owner == null)
				{
					ObjectImpl.getClass(owner);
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
		[InnerAttribute]
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/application/mirror/ui/thumbnailbar/ThumbnailTitle+ThumbnailTitleListener;")]
		public class TitleSink : ThumbnailTitle.ThumbnailTitleListener
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ThumbnailBarCLR owner;
			/// <summary>
			/// Clicking a title selects that title's group in the core.
			/// </summary>
			public virtual void clicked(ThumbnailTitle sender)
			{
				this.owner.core.selectThumbnailGroup(sender.getGroup());
			}
			public TitleSink(ThumbnailBarCLR owner)
			{
				this.owner = owner;
				if (owner == null)
				{
					ObjectImpl.getClass(owner);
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
		[InnerAttribute]
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/application/mirror/ui/thumbnailbar/ThumbnailViewer+ThumbnailViewerListener;")]
		public class ViewerSink : ThumbnailViewer.ThumbnailViewerListener
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ThumbnailBarCLR owner;
			/// <summary>
			/// Left and right clicks go to the core as "left" or "right" with the viewer's group
			/// and thumbnail. Any other button, such as the middle one, selects the group only when
			/// the core allows it. Equals matches the exact button value, so a combined value takes
			/// the last branch.
			/// </summary>
			public virtual void clicked(ThumbnailViewer sender, System.Windows.Forms.MouseButtons button)
			{
				if (button.Equals(System.Windows.Forms.MouseButtons.Left))
				{
					this.owner.core.mouseAction("left", sender.getGroup(), sender.getThumbnail());
				}
				else if (button.Equals(System.Windows.Forms.MouseButtons.Right))
				{
					this.owner.core.mouseAction("right", sender.getGroup(), sender.getThumbnail());
				}
				else if (this.owner.core.allowGroupButton())
				{
					this.owner.core.selectThumbnailGroup(sender.getGroup());
				}
			}
			public ViewerSink(ThumbnailBarCLR owner)
			{
				this.owner = owner;
				if (owner == null)
				{
					ObjectImpl.getClass(owner);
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
	}
}
