using System;
using System.Drawing;
using System.Windows.Forms;
using java.util;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror.ui.viewingcontrols;

namespace lornevia.application.telleren.ui.viewingcontrols
{
	public partial class ToolbarCLR
	{
		/// <summary>
		/// Tool images read so far, by file name.
		/// </summary>
		private readonly HashMap toolImages = new HashMap();

		/// <summary>
		/// The host makes the toolbar by class name: the designer's items, split and drop-down
		/// buttons swapped for the Ex ones that paint themselves, the tool maps parsed from the
		/// item tags, then the core (this toolbar is its owner portal) reporting to this toolbar,
		/// and the window/level preset manager. setModel configures and fills the menus.
		/// </summary>
		public ToolbarCLR()
		{
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			toolMap = new HashMap();
			interactionTools = new ArrayList();
			buttonPressedBackColour = Color.FromName(lornevia.util.Preference.getString(java.lang.Class.FromType(GetType()), "PressedBackgroundColour", "DimGray"));
			presetsChanged = new PresetsChangeListener(this);
			coreListener = new CoreEventListener(this);
			syncScrollerModelSink = new SyncScrollerListener(this);
			InitializeComponent();
			forwardTimer = new System.Windows.Forms.Timer(components);
			forwardTimer.Tick += new EventHandler(forwardTimer_Tick);
			convertButtons();
			setupToolMaps();
			core = new ToolbarCore(this);
			core.setListener(coreListener);
			wlPresetManager = new ManagePresetsDialogCLR();
		}

		/// <summary>
		/// Checks the current layout ("layout@RxC"), "apply to all" and maximise; the menu is
		/// enabled only while the viewer's layout may change.
		/// </summary>
		private void update2DLayoutMenu()
		{
			if (core == null)
			{
				return;
			}
			updating2DLayout = true;
			try
			{
				string compare = "layout@" + core.getLayout();
				for (int i = 0; i < tsbLayout.DropDownItems.Count; i++)
				{
					ToolStripItem item = tsbLayout.DropDownItems[i];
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
				setChecked("layout.applytoall", core.getLayoutAll());
				updateMaximizeViewer();
				setEnabled(tsbLayout, core.layoutChangeAllowed());
			}
			finally
			{
				updating2DLayout = false;
			}
		}

		/// <summary>
		/// Checks the active colour map, the menu's own "Greyscale" entry when there is none, and
		/// enables the menu only while the map may change and there is a choice.
		/// </summary>
		private void updateColorMapMenu()
		{
			if (core == null)
			{
				return;
			}
			string colourMap = core.getColourMap();
			string compare = "colormap@" + (colourMap.Length == 0 ? "Greyscale" : colourMap);
			for (int i = 0; i < tsbColorMap.DropDownItems.Count; i++)
			{
				ToolStripItem item = tsbColorMap.DropDownItems[i];
				ButtonData id = (ButtonData)item.Tag;
				setChecked(item, compare.Equals(id.action));
			}
			setEnabled(tsbColorMap, core.colourMapChangeAllowed() && tsbColorMap.DropDownItems.Count > 0);
		}

		/// <summary>
		/// Records the cine core's play state (updateBtnStates reads it) and shows the cine
		/// button down while cine plays.
		/// </summary>
		private void updateCineImage()
		{
			CineControlCore cineCore = core == null ? null : core.getCineCore();
			cineUiStatus = cineCore == null ? lornevia.data.media.Constants.CINE_PLAY_OFF : cineCore.getCinePlayStatus();
			ButtonData id = tsbCine.Tag as ButtonData;
			if (id != null && id.imagePrefix != null)
			{
				setImage(tsbCine, imagesDir + id.imagePrefix + (cineUiStatus == lornevia.data.media.Constants.CINE_PLAY_ON ? "_Down.png" : "_Up.png"));
			}
		}

		/// <summary>
		/// Shows an image file on a tool; each file is read once. A file that is not there leaves
		/// the tool's image as it is.
		/// </summary>
		private void setImage(ToolStripItem item, string fileName)
		{
			Image image = (Image)toolImages.get(fileName);
			if (image == null && System.IO.File.Exists(fileName))
			{
				image = Image.FromFile(fileName);
				toolImages.put(fileName, image);
			}
			if (image != null && item.Image != image)
			{
				item.Image = image;
			}
		}
	}
}
