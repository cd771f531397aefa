using System.Windows.Forms;
using StringImpl = com.ms.vjsharp.lang.StringImpl;

namespace lornevia.application.mirror.ui.viewingcontrols
{
	public partial class ToolbarCLR
	{
		private const string RESOURCES = "lornevia.application.mirror.ui.viewingcontrols.resources.UIviewingcontrolsRes";

		/// <summary>
		/// The host makes the toolbar by class name: the designer's items, split and drop-down
		/// buttons swapped for the Ex ones that paint themselves, the tool maps parsed from the
		/// item tags, then the core (this is its owner portal) with this toolbar as its listener,
		/// and the window/level preset manager. setModel configures and fills the menus.
		/// </summary>
		public ToolbarCLR()
		{
			this.logger = lornevia.application.core.utilities.Log.getLogger(this);
			this.toolMap = new java.util.HashMap();
			this.interactionTools = new java.util.ArrayList();
			this.imageCache = new java.util.HashMap();
			this.lrm = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
			this.greyscaleColourMap = this.getResourceString("Greyscale", "Greyscale");
			this.buttonBackColour = System.Drawing.Color.Black;
			this.buttonTextColour = System.Drawing.Color.Red;
			this.buttonPressedBackColour = System.Drawing.Color.FromName(lornevia.util.Preference.getString(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "PressedBackgroundColour", "DimGray"));
			this.presetsChanged = new PresetsChangeListener(this);
			this.coreListener = new CoreEventListener(this);
			this.syncScrollerModelSink = new SyncScrollerListener(this);
			this.InitializeComponent();
			this.forwardTimer = new Timer(this.components);
			this.forwardTimer.Tick += new System.EventHandler(this.forwardTimer_Tick);
			this.convertButtons();
			this.setupToolMaps();
			this.core = new ToolbarCore(this);
			this.core.setListener(this.coreListener);
			this.wlPresetManager = new lornevia.application.imaging.utilities.ManagePresetsDialogCLR();
		}

		private string getResourceString(string key, string fallback)
		{
			string text = (this.lrm == null) ? null : this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), RESOURCES, key);
			return (text == null || text.Length == 0) ? fallback : text;
		}

		/// <summary>
		/// Checks the current viewer's layout in the layout menu ("layout@RxC"), "apply to all"
		/// and maximise; the menu is enabled only while the layout may change. The layout button
		/// re-applies the last layout chosen, the current one until a choice is made.
		/// </summary>
		private void update2DLayoutMenu()
		{
			if (this.core == null)
				return;
			this.updating2DLayout = true;
			try
			{
				string layout = this.core.getLayout();
				if (this.previousLayout == null && layout.Length > 0)
					this.previousLayout = layout;
				for (int i = 0; i < this.tsbLayout.DropDownItems.Count; i++)
				{
					ToolStripItem item = this.tsbLayout.DropDownItems[i];
					ButtonData buttonData = item.Tag as ButtonData;
					if (buttonData != null && StringImpl.indexOf(buttonData.action, '@') >= 0)
						this.setChecked(item, StringImpl.equalsIgnoreCase(buttonData.action, "layout@" + layout));
				}
				this.setChecked("layout.applytoall", this.core.getLayoutAll());
				this.updateMaximizeViewer();
				this.setEnabled(this.tsbLayout, this.core.getViewer() != null && this.core.layoutChangeAllowed());
			}
			finally
			{
				this.updating2DLayout = false;
			}
		}

		/// <summary>
		/// Checks the active colour map (greyscale when none) and enables the menu only while the
		/// map may change and there is a choice.
		/// </summary>
		private void updateColorMapMenu()
		{
			if (this.core == null)
				return;
			string current = this.core.getColourMap();
			if (current == null || current.Length == 0)
				current = this.greyscaleColourMap;
			for (int i = 0; i < this.tsbColorMap.DropDownItems.Count; i++)
			{
				ToolStripItem item = this.tsbColorMap.DropDownItems[i];
				ButtonData buttonData = item.Tag as ButtonData;
				if (buttonData != null)
					this.setChecked(item, StringImpl.equals(buttonData.action, "colormap@" + current));
			}
			this.setEnabled(this.tsbColorMap, this.core.colourMapChangeAllowed() && this.tsbColorMap.DropDownItems.Count > 0);
		}

		/// <summary>
		/// Checks ascending or descending and the current sort comparator; the handlers are held
		/// off while the checks are set.
		/// </summary>
		private void updateSortOrderMenu()
		{
			if (this.core == null)
				return;
			this.updatingButtons = true;
			try
			{
				bool ascending = this.core.getSortOrder();
				this.setChecked("sortorder.ascending", ascending);
				this.setChecked("sortorder.descending", !ascending);
				string compare = "sortorder@" + this.core.getCurrentSortComparator();
				for (int i = 0; i < this.tsbSortOrder.DropDownItems.Count; i++)
				{
					ToolStripItem item = this.tsbSortOrder.DropDownItems[i];
					ButtonData buttonData = item.Tag as ButtonData;
					if (buttonData != null && StringImpl.indexOf(buttonData.action, '@') >= 0)
						this.setChecked(item, StringImpl.equals(compare, buttonData.action));
				}
			}
			finally
			{
				this.updatingButtons = false;
			}
		}

		/// <summary>
		/// The cine button shows its pressed image while cine plays; the status is kept for
		/// updateBtnStates (0 turns the tools blocked during cine back on).
		/// </summary>
		private void updateCineImage()
		{
			lornevia.application.imaging.utilities.CineControlCore cineCore = (this.core == null) ? null : this.core.getCineCore();
			this.cineUiStatus = (cineCore == null) ? 0 : cineCore.getCinePlayStatus();
			ButtonData buttonData = this.tsbCine.Tag as ButtonData;
			if (buttonData != null && buttonData.imagePrefix != null && this.imagesDir != null)
				this.setImage(this.tsbCine, this.imagesDir + buttonData.imagePrefix + (this.cineUiStatus == 1 ? "_Down.png" : "_Up.png"));
		}

		/// <summary>
		/// Shows an image file on a tool, read once and kept; a file that can't be read is
		/// remembered as missing (NULL_IMAGE) and the tool shows its text instead (the art did not
		/// come with the code).
		/// </summary>
		private void setImage(ToolStripItem item, string imageFile)
		{
			System.Drawing.Image image = (System.Drawing.Image) this.imageCache.get(imageFile);
			if (image == null)
			{
				try
				{
					image = System.Drawing.Image.FromFile(imageFile);
				}
				catch (System.Exception)
				{
					image = NULL_IMAGE;
				}
				this.imageCache.put(imageFile, image);
			}
			if (image == NULL_IMAGE)
				item.DisplayStyle = ToolStripItemDisplayStyle.Text;
			else if (item.Image != image)
				item.Image = image;
		}
	}
}
