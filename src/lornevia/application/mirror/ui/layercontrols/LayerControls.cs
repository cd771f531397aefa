/*
 * Declares the LayerControls contract and implements it as a Windows Forms control. The interface
 * holds preference keys with their defaults, port role names, and model attribute tags resolved
 * through an XML infoset that is loaded when Infoset is first used; Model.template loads a
 * preference template once and then hands out copies. LayerControlsCLR forwards every Portal and
 * LayerManager call to a LayerControlsCore built from itself and shows the core's state on two
 * tabs: active layer and user lists with save, clear and RT export buttons, and a per-user
 * visibility checklist. Reconfigure rebuilds the lists, Reset re-syncs them with the core, and UI
 * events write back through core setters.
 */
using System;
using com.ms.vjsharp.cor;
using java.lang;
using java.util;
using lornevia.application.mirror.imaging;
using lornevia.application.mirror.imaging.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;
using Exception=java.lang.Exception;

namespace lornevia.application.mirror.ui.layercontrols
{

	[JavaInterfaces("3;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Viewable;")]
	[JavaInterface]
	public interface LayerControls : Actor, Portal, Viewable
	{
		const String LAYERS_PREFERENCE = "Layers";
		/// <summary>
		/// A slash-separated list of layer names used as the default for LAYERS_PREFERENCE.
		/// </summary>
		const String LAYERS_DEFAULT = "Tumor/NecroticCyst/Edema/Brain/WhiteMatter/GreyMatter/CSF";
		const String LAYERS_DEFAULT_LANRATIX = "Nw/H/W1/W2/Part/APd/LTd";
		const String ACTIVECOLOR_PREFERENCE = "ActiveColor";
		const String ACTIVECOLOR_DEFAULT = "#00FF00";
		const String INACTIVECOLOR_PREFERENCE = "InactiveColor";
		const String INACTIVECOLOR_DEFAULT = "#FFFF00";
		const String MEAS_XML_SAVE_DIR_PREFERENCE = "SaveMeasurementsAsXmlDir";
		const String MEAS_XML_SAVE_DIR_DEFAULT = "${ProductDataPath}" + "/measurements";
		const String CUSTOMTABLE_PREFERENCE = "CustomMeasurementsTable";
		const String MODEL = "#ModelPort";
		const String INPUT = "#InputPort";
		const String INTERACTOR = "#InteractorPort";
		const String VIEWER = "#ViewerPort";
		const String MEASURE = "#MeasurePort";
		const String LESIONMANAGER = "#LesionManagerPort";
		const String MPRDATA = "#MprDataPort";
		const String THUMBNAILBAR = "#ThumbnailBarPort";
		const String SHOWVIEWABLE_PREFERENCE = "ShowViewableLayers";
		const String SHOWVIEWABLE_DEFAULT = "false";
		const String SHOWSAVERT_PREFERENCE = "ShowSaveRTButton";
		const bool SHOWSAVERT_DEFAULT = true;

		sealed class Model
		{
			/// <summary>
			/// Attribute tags of the model.
			/// </summary>
			public static readonly int manageInput = LayerControls.Infoset.tag("manageInput");
			public static readonly int unselectAllGraphics = LayerControls.Infoset.tag("unselectAllGraphics");
			public static readonly int activeGraphicsDeleted = LayerControls.Infoset.tag("activeGraphicsDeleted");
			public static readonly int activeLayer = LayerControls.Infoset.tag("activeLayer");
			public static readonly int activeUser = LayerControls.Infoset.tag("activeUser");
			public static readonly int userVisibility = LayerControls.Infoset.tag("userVisibility");

			/// <summary>
			/// A one-element array, so that the array object can serve as the lock while the slot
			/// holds the template.
			/// </summary>
			private static lornevia.data.model.DataSet[] _template = new lornevia.data.model.DataSet[1];

			// singleton pattern
			public static lornevia.data.model.DataSet template()
			{
				// Only the first caller loads the template; later callers find the slot filled and
				// skip the load.
				lock (_template)
				{
					if (_template[0] == null)
					{
						_template[0] = Preference.getTemplate(LayerControls.Infoset.klass(), "LayerControls.template",
						                                      "LayerControls.graft", "layercontrols.xml");
					}
				}
				// Callers receive the result of copy() rather than the shared template, so changes
				// they make stay out of the cached instance.
				return (lornevia.data.model.DataSet)_template[0].copy();
			}
		}

		sealed class Infoset
		{
			public Infoset()
			{
			}

			/// <summary>
			/// Loaded in the static initialiser from LayerControlsInfoset.xml under the
			/// "layercontrols" prefix; tag() reads its attribute definitions.
			/// </summary>
			private static lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "LayerControlsInfoset.xml");

			public static String prefix()
			{
				return "layercontrols";
			}

			public static int tag(String name)
			{
				// Throws if the name is unknown to the infoset.
				return instance.getAttributeDefinition(name).getTag();
			}

			public static Class klass()
			{
				return Class.FromType(typeof (LayerControls.Infoset));
			}
		}
	}

	[JavaInterfaces("3;lornevia/application/mirror/ui/layercontrols/LayerControls;lornevia/application/mirror/ui/layercontrols/LayerControlsUI;lornevia/application/mirror/imaging/utilities/LayerManager;")]
	public class LayerControlsCLR : System.Windows.Forms.UserControl, LayerControls, LayerControlsUI, LayerManager
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Button saveRTButton;
		private LayerControlsCore core;
		private System.Windows.Forms.TabControl LayerTabControl;
		private System.Windows.Forms.TabPage ActiveLayerTabPage;
		private System.Windows.Forms.TabPage LayerVisibilityTabPage;
		private System.Windows.Forms.ComboBox userComboBox;
		private System.Windows.Forms.Button clearButton;
		private System.Windows.Forms.Label activeLayerLabel;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.ComboBox layersComboBox;
		private System.Windows.Forms.Label userLabel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox graphicLayersGroupBox;
		private System.Windows.Forms.ListView visibilityListView;
		private ArrayList visibilityListBoxExtras = new ArrayList();

		public LayerControlsCLR()
		{
			InitializeComponent();
			// A virtual call made from the constructor: a subclass override runs before that
			// subclass's own constructor body. InitializeComponent runs first, so the controls
			// exist when the core is built.
			core = initializeLayerControlsCore();

			// The preference is read under the LayerControls class; the button is hidden only when
			// the value is false, and the default is true.
			bool showSaveRTButton = Preference.getBoolean(Class.FromType(typeof(LayerControls)), LayerControls.SHOWSAVERT_PREFERENCE, LayerControls.SHOWSAVERT_DEFAULT);
			if(!showSaveRTButton)
			{
				this.saveRTButton.Visible = false;
			}
		}

		public virtual LayerControlsCore initializeLayerControlsCore()
		{
			return new LayerControlsCore(this);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerControlsCLR));
			this.LayerTabControl = new System.Windows.Forms.TabControl();
			this.ActiveLayerTabPage = new System.Windows.Forms.TabPage();
			this.userComboBox = new System.Windows.Forms.ComboBox();
			this.saveRTButton = new System.Windows.Forms.Button();
			this.clearButton = new System.Windows.Forms.Button();
			this.activeLayerLabel = new System.Windows.Forms.Label();
			this.saveButton = new System.Windows.Forms.Button();
			this.layersComboBox = new System.Windows.Forms.ComboBox();
			this.userLabel = new System.Windows.Forms.Label();
			this.LayerVisibilityTabPage = new System.Windows.Forms.TabPage();
			this.visibilityListView = new System.Windows.Forms.ListView();
			this.label2 = new System.Windows.Forms.Label();
			this.graphicLayersGroupBox = new System.Windows.Forms.GroupBox();
			this.LayerTabControl.SuspendLayout();
			this.ActiveLayerTabPage.SuspendLayout();
			this.LayerVisibilityTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// LayerTabControl
			// 
			this.LayerTabControl.Controls.Add(this.ActiveLayerTabPage);
			this.LayerTabControl.Controls.Add(this.LayerVisibilityTabPage);
			resources.ApplyResources(this.LayerTabControl, "LayerTabControl");
			this.LayerTabControl.Name = "LayerTabControl";
			this.LayerTabControl.SelectedIndex = 0;
			// 
			// ActiveLayerTabPage
			// 
			this.ActiveLayerTabPage.BackColor = System.Drawing.Color.Black;
			this.ActiveLayerTabPage.Controls.Add(this.saveRTButton);
			this.ActiveLayerTabPage.Controls.Add(this.userComboBox);
			this.ActiveLayerTabPage.Controls.Add(this.clearButton);
			this.ActiveLayerTabPage.Controls.Add(this.activeLayerLabel);
			this.ActiveLayerTabPage.Controls.Add(this.saveButton);
			this.ActiveLayerTabPage.Controls.Add(this.layersComboBox);
			this.ActiveLayerTabPage.Controls.Add(this.userLabel);
			this.ActiveLayerTabPage.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.ActiveLayerTabPage, "ActiveLayerTabPage");
			this.ActiveLayerTabPage.Name = "ActiveLayerTabPage";
			// 
			// userComboBox
			// 
			this.userComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.userComboBox, "userComboBox");
			this.userComboBox.Name = "userComboBox";
			this.userComboBox.SelectedIndexChanged += new System.EventHandler(this.userComboBox_SelectedIndexChanged);
			// 
			// saveRTButton
			// 
			this.saveRTButton.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.saveRTButton, "saveRTButton");
			this.saveRTButton.ForeColor = System.Drawing.Color.White;
			this.saveRTButton.Name = "saveRTButton";
			this.saveRTButton.UseVisualStyleBackColor = false;
			this.saveRTButton.Click += new System.EventHandler(this.saveRTButton_Click);
			// 
			// clearButton
			// 
			this.clearButton.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.clearButton, "clearButton");
			this.clearButton.ForeColor = System.Drawing.Color.White;
			this.clearButton.Name = "clearButton";
			this.clearButton.UseVisualStyleBackColor = false;
			this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
			// 
			// activeLayerLabel
			// 
			resources.ApplyResources(this.activeLayerLabel, "activeLayerLabel");
			this.activeLayerLabel.Name = "activeLayerLabel";
			// 
			// saveButton
			// 
			this.saveButton.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.saveButton, "saveButton");
			this.saveButton.ForeColor = System.Drawing.Color.White;
			this.saveButton.Name = "saveButton";
			this.saveButton.UseVisualStyleBackColor = false;
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// layersComboBox
			// 
			this.layersComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.layersComboBox, "layersComboBox");
			this.layersComboBox.Name = "layersComboBox";
			this.layersComboBox.SelectedIndexChanged += new System.EventHandler(this.layersComboBox_SelectedIndexChanged);
			// 
			// userLabel
			// 
			resources.ApplyResources(this.userLabel, "userLabel");
			this.userLabel.Name = "userLabel";
			// 
			// LayerVisibilityTabPage
			// 
			this.LayerVisibilityTabPage.BackColor = System.Drawing.Color.Black;
			this.LayerVisibilityTabPage.Controls.Add(this.visibilityListView);
			this.LayerVisibilityTabPage.Controls.Add(this.label2);
			this.LayerVisibilityTabPage.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.LayerVisibilityTabPage, "LayerVisibilityTabPage");
			this.LayerVisibilityTabPage.Name = "LayerVisibilityTabPage";
			// 
			// visibilityListView
			// 
			this.visibilityListView.CheckBoxes = true;
			resources.ApplyResources(this.visibilityListView, "visibilityListView");
			this.visibilityListView.Name = "visibilityListView";
			this.visibilityListView.UseCompatibleStateImageBehavior = false;
			this.visibilityListView.View = System.Windows.Forms.View.List;
			this.visibilityListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.visibilityListView_ItemCheck);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// graphicLayersGroupBox
			// 
			this.graphicLayersGroupBox.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.graphicLayersGroupBox, "graphicLayersGroupBox");
			this.graphicLayersGroupBox.Name = "graphicLayersGroupBox";
			this.graphicLayersGroupBox.TabStop = false;
			// 
			// LayerControlsCLR
			// 
			this.BackColor = System.Drawing.Color.Black;
			this.Controls.Add(this.LayerTabControl);
			this.Controls.Add(this.graphicLayersGroupBox);
			this.Name = "LayerControlsCLR";
			resources.ApplyResources(this, "$this");
			this.LayerTabControl.ResumeLayout(false);
			this.ActiveLayerTabPage.ResumeLayout(false);
			this.ActiveLayerTabPage.PerformLayout();
			this.LayerVisibilityTabPage.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		public virtual Iterator ports()
		{
			return core.ports();
		}

		public virtual Port port(String name)
		{
			return core.port(name);
		}

		public virtual void addPort(Port.Definition defn)
		{
			core.addPort(defn);
		}

		public virtual bool containsPort(String role)
		{
			return core.containsPort(role);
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

		public virtual DataSet getModel()
		{
			return core.getModel();
		}

		public virtual void setModel(DataSet model)
		{
			core.setModel(model);
		}

		/// <summary>
		/// Rebuilds the layer list as the target layer names followed by the no-layer entry, then
		/// restores the active layer and user. Setting SelectedItem raises the SelectedIndexChanged
		/// handlers, which write the selection back to the core.
		/// </summary>
		public virtual void Reconfigure()
		{
			layersComboBox.Items.Clear();
			ArrayList targetLayerNames = core.getTargetLayerNames();
			Iterator layerNames = targetLayerNames.iterator();
			while (layerNames.hasNext())
			{
				layersComboBox.Items.Add(layerNames.next());
			}
			layersComboBox.Items.Add(core.getNoLayerText());
			layersComboBox.SelectedItem = core.getActiveLayerName();
			updateUserComboBox();
			userComboBox.SelectedItem = core.getActiveUserName();
		}

		public virtual void Reset()
		{
			// A reference comparison between the selected item and the core's string, so equal
			// text held in a different string object still goes through the update.
			if (layersComboBox.SelectedItem != (Object) core.getActiveLayerName())
			{
				// An empty active layer name means no layer, which the list shows as the no-layer
				// entry.
				if (core.getActiveLayerName().Equals(""))
				{
					layersComboBox.Text = core.getNoLayerText();
				} else
				{
					layersComboBox.SelectedItem = core.getActiveLayerName();
				}
			}
			String userTitle = core.userTitle(core.getActiveUserName());
			// Compared case-insensitively, so a title that differs only in case leaves the combo
			// text as it is.
			if (!userComboBox.Text.Equals(userTitle, StringComparison.OrdinalIgnoreCase))
			{
				userComboBox.Text = userTitle;
			}
			updateUserVisibilityList();
			// Save and RT export both need a presentation that can be saved and permission to edit
			// the user's own measurements; clear needs a viewer and edit rights on the active
			// layer.
			saveButton.Enabled = core.canSavePresentation() && core.ableToEditOwnMeasurements();
			saveRTButton.Enabled = core.canSavePresentation() && core.ableToEditOwnMeasurements();
			clearButton.Enabled = core.getCurrentViewer() != null && core.ableToEditActiveLayer();
		}

		public virtual String getActiveLayerId()
		{
			return core.getActiveLayerId();
		}

		public virtual String getActiveNonTargetLayerId()
		{
			return core.getActiveNonTargetLayerId();
		}

		public virtual String getActiveLayerName()
		{
			return core.getActiveLayerName();
		}

		public virtual String getActiveUserName()
		{
			return core.getActiveUserName();
		}
		public virtual String getNonTargetLayerName()
		{
			return core.getNonTargetLayerName();
		}

		public virtual bool getEditable(String layerName, String userName)
		{
			return core.getEditable(layerName, userName);
		}

		public virtual String getLayerName(String layerId)
		{
			return core.getLayerName(layerId);
		}

		public virtual String getUserInfo(String layerId)
		{
			return core.getUserInfo(layerId);
		}

		public virtual String getLayerId(String layerName, String userName)
		{
			return core.getLayerId(layerName, userName);
		}

		public virtual int getActiveColor()
		{
			return core.getActiveColor();
		}

		private void layersComboBox_SelectedIndexChanged(Object sender, EventArgs e)
		{
			String layerName = (String) layersComboBox.SelectedItem;
			if (layerName != null)
			{
				// Maps the no-layer entry back to the empty name the core uses; a null selection,
				// as when the list is cleared, is ignored.
				if (layerName.Equals(core.getNoLayerText()))
				{
					core.setActiveLayerName("");
				} else
				{
					core.setActiveLayerName(layerName);
				}
			}
		}

		private void userComboBox_SelectedIndexChanged(Object sender, EventArgs e)
		{
			// A null selection, as when Items.Clear runs in updateUserComboBox, is not passed to
			// the core.
			String userName = (String) userComboBox.SelectedItem;
			if (userName != null)
			{
				core.setActiveUserName(userName);
			}
		}

		private void saveButton_Click(Object sender, EventArgs e)
		{
			core.savePresentationStates(false);
		}

		private void clearButton_Click(Object sender, EventArgs e)
		{
			core.clearGraphics(false);
		}

		private void saveRTButton_Click(Object sender, EventArgs e)
		{
			core.exportToRTStructure();
		}

		/// <summary>
		/// Public counterparts of the button handlers, which pass false for silentMode.
		/// </summary>
		public virtual void clearGraphics(bool silentMode)
		{
			core.clearGraphics(silentMode);
		}

		public virtual void saveGraphics(bool silentMode)
		{
			core.savePresentationStates(silentMode);
		}

		/// <summary>
		/// Lists only users with edit permission, in the core's order, then reselects the active
		/// user.
		/// </summary>
		private void updateUserComboBox()
		{
			userComboBox.Items.Clear();
			List allUsers = core.getAllUsers();
			for (int i = 0; i < allUsers.size(); i++)
			{
				LayerControlsCore.UserData userData = (LayerControlsCore.UserData) allUsers.get(i);
				if (userData.getEditPermission())
				{
					userComboBox.Items.Add(userData.getUserName());
				}
			}
			userComboBox.SelectedItem = core.getActiveUserName();
		}

		/// <summary>
		/// Lists only users with visible permission; the active user is shown in dark green, all
		/// others in gold.
		/// </summary>
		private void updateUserVisibilityList()
		{
			visibilityListView.Items.Clear();
			// visibilityListBoxExtras is cleared and filled together with the list view, so index
			// n in it names the user of list item n.
			visibilityListBoxExtras.clear();
			List allUsers = core.getAllUsers();
			for (int i = 0; i < allUsers.size(); i++)
			{
				LayerControlsCore.UserData userData = (LayerControlsCore.UserData) allUsers.get(i);
				if (userData.getVisiblePermission())
				{
					String userName = userData.getUserName();
					visibilityListBoxExtras.add(userName);
					System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(userName);
					item.Checked = userData.getVisible();
					if (userName.Equals(core.getActiveUserName(), StringComparison.OrdinalIgnoreCase))
					{
						item.ForeColor = System.Drawing.Color.DarkGreen;
					}
					else
					{
						item.ForeColor = System.Drawing.Color.Gold;
					}
					visibilityListView.Items.Add(item);
				}
			}
		}

		/// <summary>
		/// e.NewValue is the state about to be applied. Unchecking the active user's own entry
		/// first clears the active layer, then the user's layer visibility is set to whether the
		/// item ends up checked.
		/// </summary>
		private void visibilityListView_ItemCheck(Object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			int index = e.Index;
			String userName = (String) visibilityListBoxExtras.get(index);
			System.Windows.Forms.CheckState newValue = e.NewValue;
			if (userName.Equals(core.getActiveUserName()) && newValue.Equals(System.Windows.Forms.CheckState.Unchecked))
			{
				core.setActiveLayerName("");
			}
			core.setLayersVisibility(userName, newValue.Equals(System.Windows.Forms.CheckState.Checked));
		}

	    public virtual void setSaveButtonText(String saveButtonText)
		{
			saveButton.Text = saveButtonText;
		}
	}
}
