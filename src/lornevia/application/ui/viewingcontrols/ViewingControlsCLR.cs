/*
 * A Windows Forms user control that shows viewing options: layout, colour map, input channel,
 * window/level presets, cine playback, patient information, demographics level and worklist
 * navigation. It wraps a ViewingControls controller held in core, and every Portal call is
 * forwarded to that controller. The controller reports state changes through the inner
 * ViewingControlsImpl. Those calls arrive at handleViewingControlsEvent, which runs the update
 * methods matching each Change kind. The update methods read state from core and rewrite a control
 * only when its value differs. The UI event handlers send the user's choices back to core. The
 * cine dialog, the preset dialog and the interactor button maps are kept across events.
 */
namespace lornevia.application.ui.viewingcontrols
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

    [com.ms.vjsharp.cor.JavaInterfaces("5;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Viewable;lornevia/application/imaging/utilities/CineControlCore+CineModelChangeListener;lornevia/application/imaging/utilities/ManagePresetsDialogCore+WLPresetsChangeEventListener;")]
    public partial class ViewingControlsCLR : System.Windows.Forms.UserControl, lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Viewable, lornevia.application.imaging.utilities.CineControlCore.CineModelChangeListener, lornevia.application.imaging.utilities.ManagePresetsDialogCore.WLPresetsChangeEventListener
	{
		/// <summary>
		/// Controller behind this control. Portal calls delegate to it, and its refresh callbacks
		/// return here through ViewingControlsImpl.
		/// </summary>
		private  ViewingControls core;
		/// <summary>
		/// A one-element array used as a lazily filled holder shared by all instances. The array
		/// itself is the lock object in getLrmInstance.
		/// </summary>
		private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
		private  string current;
		
		/// <summary>
		/// Calls ObjectImpl.clone on this before returning a shallow copy from the base. The
		/// attribute declares that CloneNotSupportedException may be thrown.
		/// </summary>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		new public virtual object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		/// <summary>
		/// Compares two GroupItem or Group objects for sorting purposes.
		/// </summary>
		[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Comparator;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		private class ItemComparator : java.util.Comparator
		{
			private ViewingControlsCLR outer;
			
			/// <summary>
			/// Compares two GroupItem or Group objects for sorting purposes.
			/// </summary>
			public virtual  int compare(Object o1, Object o2)
			{
				// An object that is neither a Group nor a GroupItem keeps index -1, so it sorts
				// before every indexed entry.
				int index1 = - 1;
				if (o1 is lornevia.application.imaging.interactors.InteractionScheme.Group)
				{
					index1 = ((lornevia.application.imaging.interactors.InteractionScheme.Group) o1).getGroupIndex();
				}
				else if (o1 is lornevia.application.imaging.interactors.InteractionScheme.GroupItem)
				{
					index1 = ((lornevia.application.imaging.interactors.InteractionScheme.GroupItem) o1).getIndex();
				}
				int index2 = - 1;
				if (o2 is lornevia.application.imaging.interactors.InteractionScheme.Group)
				{
					index2 = ((lornevia.application.imaging.interactors.InteractionScheme.Group) o2).getGroupIndex();
				}
				else if (o2 is lornevia.application.imaging.interactors.InteractionScheme.GroupItem)
				{
					index2 = ((lornevia.application.imaging.interactors.InteractionScheme.GroupItem) o2).getIndex();
				}
				// Orders ascending by index. For example, a Group with index 2 against a GroupItem
				// with index 5 gives -1, and two entries with index 3 give 0.
				return (index1 < index2)?- 1:((index1 == index2)?0:1);
			}
			
			/// <summary>
			/// Constructs a ItemComparator.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(2)]
			public ItemComparator(ViewingControlsCLR owner)
			{
				outer = owner;
                if (owner == null)
				    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
			}
			
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			new public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			override public String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Controller subclass whose two refresh overloads forward the change kind, and the
		/// optional name, to the owning control's handleViewingControlsEvent.
		/// </summary>
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class ViewingControlsImpl : ViewingControls
		{
			private ViewingControlsCLR outer;
			
			[com.ms.vjsharp.cor.JavaFlags(4)]
			override public  void  refresh(ViewingControls.Change content)
			{
				outer.handleViewingControlsEvent(content, null);
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4)]
			override public  void  refresh(ViewingControls.Change content, String name)
			{
				outer.handleViewingControlsEvent(content, name);
			}
			public ViewingControlsImpl(ViewingControlsCLR owner, lornevia.core.Portal portal) : base(portal)
			{
				outer = owner;
                if (owner == null)
				    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
			}
		}
		
		/// <summary>
		/// Disposes the designer components container only when called with disposing true, then
		/// lets the base release the child controls.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		override protected  void  Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private  void  InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resourceaccess = new System.ComponentModel.ComponentResourceManager(typeof(ViewingControlsCLR));
			pnlControls = new System.Windows.Forms.Panel();
			prevPatient = new System.Windows.Forms.Button();
			nextPatient = new System.Windows.Forms.Button();
			demographicsLevelLabel = new System.Windows.Forms.Label();
			demographicsLevelComboBox = new System.Windows.Forms.ComboBox();
			presetsGroup = new System.Windows.Forms.GroupBox();
			label1 = new System.Windows.Forms.Label();
			presetsCombo = new System.Windows.Forms.ComboBox();
			editPresetsBtn = new System.Windows.Forms.Button();
			applyPresetBtn = new System.Windows.Forms.Button();
			cineButton = new System.Windows.Forms.Button();
			patientInfoButton = new System.Windows.Forms.Button();
			colourGroup = new System.Windows.Forms.GroupBox();
			colourLabel = new System.Windows.Forms.Label();
			colourCombo = new System.Windows.Forms.ComboBox();
			LayoutGroup = new System.Windows.Forms.GroupBox();
			layoutLabel = new System.Windows.Forms.Label();
			layoutCombo = new System.Windows.Forms.ComboBox();
			interactorGroup = new System.Windows.Forms.GroupBox();
			inputGroup = new System.Windows.Forms.GroupBox();
			rbFusedColorBlend = new System.Windows.Forms.RadioButton();
			rbFusedRG = new System.Windows.Forms.RadioButton();
			rbSecondary = new System.Windows.Forms.RadioButton();
			rbPrimary = new System.Windows.Forms.RadioButton();
			pnlControls.SuspendLayout();
			presetsGroup.SuspendLayout();
			colourGroup.SuspendLayout();
			LayoutGroup.SuspendLayout();
			inputGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlControls
			// 
			resourceaccess.ApplyResources(pnlControls, "pnlControls");
			pnlControls.Controls.Add(prevPatient);
			pnlControls.Controls.Add(nextPatient);
			pnlControls.Controls.Add(demographicsLevelLabel);
			pnlControls.Controls.Add(demographicsLevelComboBox);
			pnlControls.Controls.Add(presetsGroup);
			pnlControls.Controls.Add(cineButton);
			pnlControls.Controls.Add(patientInfoButton);
			pnlControls.Controls.Add(colourGroup);
			pnlControls.Controls.Add(LayoutGroup);
			pnlControls.Controls.Add(interactorGroup);
			pnlControls.Controls.Add(inputGroup);
			pnlControls.Name = "pnlControls";
			// 
			// prevPatient
			// 
			resourceaccess.ApplyResources(prevPatient, "prevPatient");
			prevPatient.Name = "prevPatient";
			prevPatient.Click += new System.EventHandler(prevPatient_Click);
			// 
			// nextPatient
			// 
			resourceaccess.ApplyResources(nextPatient, "nextPatient");
			nextPatient.Name = "nextPatient";
			nextPatient.Click += new System.EventHandler(nextPatient_Click);
			// 
			// demographicsLevelLabel
			// 
			resourceaccess.ApplyResources(demographicsLevelLabel, "demographicsLevelLabel");
			demographicsLevelLabel.Name = "demographicsLevelLabel";
			// 
			// demographicsLevelComboBox
			// 
			resourceaccess.ApplyResources(demographicsLevelComboBox, "demographicsLevelComboBox");
			System.Windows.Forms.ComboBox.ObjectCollection objectCollection1 = demographicsLevelComboBox.Items;
			Object[] objectArray1 = new Object[3]{resourceaccess.GetString("demographicsLevelComboBox.Items"), resourceaccess.GetString("demographicsLevelComboBox.Items1"), resourceaccess.GetString("demographicsLevelComboBox.Items2")};
			objectCollection1.AddRange(objectArray1);
			demographicsLevelComboBox.Name = "demographicsLevelComboBox";
			demographicsLevelComboBox.SelectedIndexChanged += new System.EventHandler(demographicsLevelComboBox_SelectedIndexChanged);
			// 
			// presetsGroup
			// 
			resourceaccess.ApplyResources(presetsGroup, "presetsGroup");
			presetsGroup.Controls.Add(label1);
			presetsGroup.Controls.Add(presetsCombo);
			presetsGroup.Controls.Add(editPresetsBtn);
			presetsGroup.Controls.Add(applyPresetBtn);
			presetsGroup.Name = "presetsGroup";
			presetsGroup.TabStop = false;
			// 
			// label1
			// 
			resourceaccess.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// presetsCombo
			// 
			resourceaccess.ApplyResources(presetsCombo, "presetsCombo");
			presetsCombo.Name = "presetsCombo";
			// 
			// editPresetsBtn
			// 
			resourceaccess.ApplyResources(editPresetsBtn, "editPresetsBtn");
			editPresetsBtn.Name = "editPresetsBtn";
			editPresetsBtn.Click += new System.EventHandler(editPresetsBtn_Click);
			// 
			// applyPresetBtn
			// 
			resourceaccess.ApplyResources(applyPresetBtn, "applyPresetBtn");
			applyPresetBtn.Name = "applyPresetBtn";
			applyPresetBtn.Click += new System.EventHandler(applyPresetBtn_Click);
			// 
			// cineButton
			// 
			resourceaccess.ApplyResources(cineButton, "cineButton");
			cineButton.Name = "cineButton";
			cineButton.Click += new System.EventHandler(cineButton_Click);
			// 
			// patientInfoButton
			// 
			resourceaccess.ApplyResources(patientInfoButton, "patientInfoButton");
			patientInfoButton.Name = "patientInfoButton";
			patientInfoButton.Click += new System.EventHandler(patientInfoButton_Click);
			// 
			// colourGroup
			// 
			resourceaccess.ApplyResources(colourGroup, "colourGroup");
			colourGroup.Controls.Add(colourLabel);
			colourGroup.Controls.Add(colourCombo);
			colourGroup.Name = "colourGroup";
			colourGroup.TabStop = false;
			// 
			// colourLabel
			// 
			resourceaccess.ApplyResources(colourLabel, "colourLabel");
			colourLabel.Name = "colourLabel";
			// 
			// colourCombo
			// 
			resourceaccess.ApplyResources(colourCombo, "colourCombo");
			colourCombo.Name = "colourCombo";
			colourCombo.SelectedIndexChanged += new System.EventHandler(colourCombo_SelectedIndexChanged);
			// 
			// LayoutGroup
			// 
			resourceaccess.ApplyResources(LayoutGroup, "LayoutGroup");
			LayoutGroup.Controls.Add(layoutLabel);
			LayoutGroup.Controls.Add(layoutCombo);
			LayoutGroup.Name = "LayoutGroup";
			LayoutGroup.TabStop = false;
			// 
			// layoutLabel
			// 
			resourceaccess.ApplyResources(layoutLabel, "layoutLabel");
			layoutLabel.Name = "layoutLabel";
			// 
			// layoutCombo
			// 
			resourceaccess.ApplyResources(layoutCombo, "layoutCombo");
			layoutCombo.Name = "layoutCombo";
			layoutCombo.SelectedIndexChanged += new System.EventHandler(layoutCombo_SelectedIndexChanged);
			// 
			// interactorGroup
			// 
			resourceaccess.ApplyResources(interactorGroup, "interactorGroup");
			interactorGroup.Name = "interactorGroup";
			interactorGroup.TabStop = false;
			// 
			// inputGroup
			// 
			resourceaccess.ApplyResources(inputGroup, "inputGroup");
			inputGroup.Controls.Add(rbFusedColorBlend);
			inputGroup.Controls.Add(rbFusedRG);
			inputGroup.Controls.Add(rbSecondary);
			inputGroup.Controls.Add(rbPrimary);
			inputGroup.Name = "inputGroup";
			inputGroup.TabStop = false;
			// 
			// rbFusedColorBlend
			// 
			resourceaccess.ApplyResources(rbFusedColorBlend, "rbFusedColorBlend");
			rbFusedColorBlend.Name = "rbFusedColorBlend";
			rbFusedColorBlend.CheckedChanged += new System.EventHandler(rbFusedColorBlend_CheckedChanged);
			// 
			// rbFusedRG
			// 
			resourceaccess.ApplyResources(rbFusedRG, "rbFusedRG");
			rbFusedRG.Name = "rbFusedRG";
			rbFusedRG.CheckedChanged += new System.EventHandler(rbFusedRG_CheckedChanged);
			// 
			// rbSecondary
			// 
			resourceaccess.ApplyResources(rbSecondary, "rbSecondary");
			rbSecondary.Name = "rbSecondary";
			rbSecondary.CheckedChanged += new System.EventHandler(rbSecondary_CheckedChanged);
			// 
			// rbPrimary
			// 
			resourceaccess.ApplyResources(rbPrimary, "rbPrimary");
			rbPrimary.Name = "rbPrimary";
			rbPrimary.CheckedChanged += new System.EventHandler(rbPrimary_CheckedChanged);
			// 
			// ViewingControlsCLR
			// 
			this.Controls.Add(pnlControls);
			this.Name = "ViewingControlsCLR";
			resourceaccess.ApplyResources(this, "$this");
			pnlControls.ResumeLayout(false);
			presetsGroup.ResumeLayout(false);
			colourGroup.ResumeLayout(false);
			LayoutGroup.ResumeLayout(false);
			inputGroup.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// klass and fileBase are the lookup keys passed with each key to the locale resource
		/// manager in getStringResource.
		/// </summary>
		private  java.lang.Class klass;
		private  String fileBase;
		/// <summary>
		/// Radio buttons searched by findInteractorRadio. A button's Tag, or the HashMap in the Tag
		/// of its linked combo, holds the interactor names it matches.
		/// </summary>
		private  java.util.ArrayList interactorRadioButtons;
		/// <summary>
		/// Maps a radio button to its combo box. findInteractorRadio uses this map to reach the
		/// combo's Tag map.
		/// </summary>
		private  java.util.HashMap interactorRadioToCombo;
		private  java.util.HashMap interactorComboToRadio;
		
		///*
		// * This is the imaging viewing controls
		// */
		public ViewingControlsCLR()
		{
			current = null;
			
			components = null;
			klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			fileBase = "lornevia.application.ui.viewingcontrols.ViewingControlsCLRResource";
			
			interactorRadioButtons = new java.util.ArrayList();
			interactorRadioToCombo = new java.util.HashMap();
			interactorComboToRadio = new java.util.HashMap();
			// The handler is stored once so the same delegate instance is attached to the cine
			// dialog's FormClosing event.
			cineClosingListener = new System.Windows.Forms.FormClosingEventHandler(cineDialogIsClosing);
			
			// Required for Windows Form Designer support
			InitializeComponent();
			
			// The control passes itself both as the owner that receives refresh callbacks and as
			// the Portal the controller is built on.
			core = new ViewingControlsCLR.ViewingControlsImpl(this, this);

            // This first updateAll runs before wlPresetManager is assigned, so updateWLPresets
            // skips the presets. The second updateAll after the assignment fills them.
            if (core.getInteractionScheme () != null)
            {
                createInteractorUI(core.getGroupScheme());
                updateAll();
            }
			wlPresetManager = new lornevia.application.imaging.utilities.ManagePresetsDialogCLR();
			updateAll();
		}
		
	    private static lornevia.util.LocaleResourceManager getLrmInstance()
	    {
		    // Double-checked lazy lookup. The unlocked test avoids taking the lock once the
		    // manager is bound, and the test inside the lock stops two threads from both binding
		    // it.
		    if (lrm[0] == null)
		    {
			    lock (lrm)
			    {
				    if (lrm[0] == null)
				    {
					    // Binds the manager from ContextBroker under the name
					    // "#LocaleResourceManager".
					    lrm[0] = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
				    }
			    }
		    }
		    return lrm[0];
	    }
		
		virtual public  String getStringResource(String key)
		{
			// Looks up a localized string by key, scoped to this class and the fileBase resource
			// name.
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}
		
		virtual public  java.util.Iterator ports()
		{
			return core.ports();
		}
		virtual public  lornevia.core.Port port(String name)
		{
			return core.port(name);
		}
		virtual public  void  addPort(lornevia.core.Port.Definition defn)
		{
			core.addPort(defn);
		}
		virtual public  bool containsPort(String role)
		{
			return core.containsPort(role);
		}
		virtual public  void  clear()
		{
			core.clear();
		}
		virtual public  void  addListener(lornevia.core.Portal.Listener listener)
		{
			core.addListener(listener);
		}
		virtual public  void  removeListener(lornevia.core.Portal.Listener listener)
		{
			core.removeListener(listener);
		}
		virtual public  lornevia.data.model.DataSet getModel()
		{
			return core.getModel();
		}
		virtual public  void  setModel(lornevia.data.model.DataSet model)
		{
			core.setModel(model);
		}
		
		/// <summary>
		/// Handles viewing control events from the controller.
		/// </summary>
		private  void  handleViewingControlsEvent(ViewingControls.Change e, String name)
		{

            // The interactor UI is rebuilt only for an InteractionScheme change, and only when
            // both a viewer and a scheme exist. Change.All does not trigger this branch.
            if ((e == ViewingControls.Change.InteractionScheme) && core.getViewer() != null && core.getInteractionScheme() != null)
            {
                createInteractorUI (core.getGroupScheme ());
                updateAll ();
            }

            // Change.All refreshes layout, colour, input, presets, demographics, demographics
            // level and worklist. It does not refresh the interactor, viewing-object, disable or
            // hide branches.
            if (e == ViewingControls.Change.All || e == ViewingControls.Change.Layout)
            {
                updateLayout();
            }
            
            if (e == ViewingControls.Change.All || e == ViewingControls.Change.ColourScheme)
            {
                updateColour();
            }
            
            if (e == ViewingControls.Change.CurrentInteractor)
            {
                updateCurrentInteractor();
            }
            
            if (e == ViewingControls.Change.InteractorAvailability)
            {
                updateInteractorAvailability (name);
            }
			
            if (e == ViewingControls.Change.All || e == ViewingControls.Change.Input)
            {
                updateInput();
            }
            
            if (e == ViewingControls.Change.All || e == ViewingControls.Change.Data)
            {
                updateWLPresets();
            }
            
            if (e == ViewingControls.Change.All || e == ViewingControls.Change.DemographicsScheme)
            {
                updateDemographics();
            }
            if (e == ViewingControls.Change.All || e == ViewingControls.Change.DemographicsLevel)
            {
                // A name supplied with the event takes priority over the controller's current
                // demographics context.
                String context = name != null ?  name : core.getDemographicsContext();
                updateDemographicsLevel(context);
            }
            if (e == ViewingControls.Change.All || e == ViewingControls.Change.WorklistGranularity)
            {
                updateWorklistUI();
            }
	 
            // The set of viewing objects changed, so the cine dialog must follow the new viewer's
            // cine core. Playback stops, and the dialog is hidden if the new viewer has none. The
            // change listener moves from the old core to the new one, so events from a stale core
            // no longer reach cineModelChanged. While no dialog is shown, the button's enabled state
            // tracks whether a cine core exists.
            if (e == ViewingControls.Change.ViewingObjects)
            {
            	lornevia.application.imaging.utilities.CineControlCore viewerCineCore = core.getCineCore();
            	if (cineDialog == null)
            	{
            		// With no cine dialog created yet, the button is enabled exactly when the new
            		// viewer has a cine core.
            		cineButton.Enabled = (viewerCineCore != null) ? true : false;
            	}
            	else
            	{
            		if (cineDialog.Visible == true)
            		{
            			cineDialog.stopCine();
            			if (viewerCineCore == null)
            				cineDialog.Visible = false;
            		}
            		// This check runs after the dialog may have just been hidden, so the button
            		// state reflects the new viewer's cine core in that case too.
            		if (cineDialog.Visible == false)
            			cineButton.Enabled = (viewerCineCore != null) ? true : false;
            		
            		if (cineDialog.getCineCore() != null)
            			cineDialog.getCineCore().removeCineControlChangeListener(this);
            		if (viewerCineCore != null)
            			viewerCineCore.addCineControlChangeListener(this);
            		cineDialog.setCineCore(viewerCineCore);
            	}
            	// Passes the context selected in the combo back to the controller after the
            	// viewing objects change. The second argument is true here, while the user's combo
            	// handler passes false.
            	core.changeDemographicsLevel(getSelectedContext(), true);
            }
            	
            if (e == ViewingControls.Change.Disable)
            {
				disableControls();
			}
			if (e == ViewingControls.Change.Hide)
			{
				hideControls();
			}
		}

        /// <summary>
        /// Refreshes every control group except the interactor UI and the cine state. It is called
        /// on construction and after the interaction scheme is rebuilt.
        /// </summary>
        private void updateAll ()
        {
            updateLayout();
            updateColour();
            updateCurrentInteractor();
            updateInput();
            updateWLPresets();
            updateDemographics();
            updateWorklistUI();
        }
		
		/// <summary>
		/// Updates the layout controls to agree with the current controller state.
		/// </summary>
		virtual public  void  updateLayout()
        {
            // The combo is enabled only when the controller allows layout changes and the current
            // layout is non-empty. An empty layout disables it even if changes are allowed.
            updateEnabled(layoutCombo, (core.layoutChangeAllowed () && !com.ms.vjsharp.lang.StringImpl.equals(core.getLayout(), "")));
            updateComboContents(layoutCombo, core.getLayouts());
            updateComboText(layoutCombo, core.getLayout());
        }
		
		/// <summary>
		/// Updates the colour controls to agree with the current controller state.
		/// </summary>
		virtual public  void  updateColour()
		{
			String[] maps = core.getColourMaps();
			String map = core.getColourMap();
			// Builds a list one longer than the maps, with the localized "none" entry first. For
			// example, maps {"Hot","Bone"} become {none, "Hot", "Bone"}.
			String[] mapStrings = new String[maps.Length + 1];
			String noneText = getStringResource("NONEColour");
			mapStrings[0] = noneText;
			for (int i = 1; i <= maps.Length; i++)
			{
				mapStrings[i] = com.ms.vjsharp.lang.StringImpl.createString(maps[i - 1]);
			}
			
			// An empty current map is shown as the "none" entry. colourCombo_SelectedIndexChanged
			// turns that entry back into an empty string.
			if (com.ms.vjsharp.lang.StringImpl.equals(map, ""))
				map = noneText;
			
			updateEnabled(colourCombo, core.colourMapChangeAllowed());
			updateComboContents(colourCombo, mapStrings);
			updateComboText(colourCombo, map);
		}


        virtual public  void  updateDemographics()
        {
            String[] levels = core.getDemographics();
            String context = core.getDemographicsContext();
            // A null level list clears and disables the combo. Otherwise the combo holds display
            // names from getDemographicNames, not the level values.
            if (levels != null)
            {
                String[] levelnames = core.getDemographicNames();
                demographicsLevelComboBox.Enabled = true;
                updateComboContents(demographicsLevelComboBox, levelnames);
            }
            else
            {
                demographicsLevelComboBox.Items.Clear();
                demographicsLevelComboBox.Enabled = false;
            }
            // The displayed name is set from the context even when the combo has just been
            // disabled.
            if (context != null)
	        {
	            String levelName = core.getDemographicName(context);
	            updateComboText(demographicsLevelComboBox, levelName);
	        }

        }

        private void updateWorklistUI()
        {
            // A granularity of "all", in any letter case, hides both navigation buttons. Any other
            // value, including null, shows them.
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(core.getWorklistGranularity(), "all"))
            {
                nextPatient.Visible = false;
                prevPatient.Visible = false;
            }
            else
            {
                nextPatient.Visible = true;
                prevPatient.Visible = true;
            }
        }

        /// <summary>
        /// The parameter hides the field of the same name. A button matches when its Tag text
        /// equals the name ignoring case, or when its linked combo's Tag map holds the name as a
        /// value, which is a case-sensitive test.
        /// </summary>
        private RadioButton findInteractorRadio(String current)
        {
            RadioButton rb = null;
            for (java.util.Iterator i = interactorRadioButtons.iterator(); i.hasNext(); )
            {
                rb = (RadioButton) i.next();
                if (rb.Tag != null &&
                    com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(com.ms.vjsharp.lang.ObjectImpl.toStr(rb.Tag), current))
                    return rb;
                else if (interactorRadioToCombo.containsKey(rb))
                {
                    ComboBox cb = (ComboBox) interactorRadioToCombo.get(rb);
                    java.util.HashMap map = (java.util.HashMap) cb.Tag;
                    if (map.containsValue(current))
                        return rb;
                }
            }
            // With no match, this returns the last button iterated, or null when the list is
            // empty.
            return rb;
        }
		
		/// <summary>
		/// Updates the input controls to agree with the current controller state.
		/// </summary>
		private  void  updateInput()
		{
			// Primary is always available. The other three choices need more than one input.
			updateEnabled(rbPrimary, true);
			updateEnabled(rbSecondary, core.inputCount () > 1);
			updateEnabled(rbFusedRG, core.inputCount () > 1);
			updateEnabled(rbFusedColorBlend, core.inputCount () > 1);
			// Input 0 to 3 maps to primary, secondary, fused red/green and fused colour blend.
			// Assigning Checked raises CheckedChanged, whose handler calls setInput with the same
			// index.
			rbPrimary.Checked = core.getInput () == 0;
			rbSecondary.Checked = core.getInput () == 1;
			rbFusedRG.Checked = core.getInput () == 2;
			rbFusedColorBlend.Checked = core.getInput () == 3;
		}

        private void updateEnabled(Control control, bool enabled)
		{
			// Writes Enabled only when it differs, so controls that are already in the right state
			// are not touched.
			if (enabled != control.Enabled)
				control.Enabled = enabled;
		}

        /// <summary>
        /// Merges the combo with items while keeping the existing order and appending new entries.
        /// Duplicates are not added twice.
        /// </summary>
        private void updateComboContents(ComboBox combo, String[] items)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (!combo.Items.Contains(items[i]))
                    combo.Items.Add(items[i]);
            }
            int count = combo.Items.Count;
            // Removes stale entries from the end, so removal does not shift indices still to be
            // visited. For example, combo {B,C} with items {A,B} becomes {B,C,A} after the first
            // pass and {B,A} after this one.
            for (int i = count - 1; i >= 0; i--)
            {
                bool found = false;
                String test = com.ms.vjsharp.lang.ObjectImpl.toStr(combo.Items[i]);
                for (int j = 0; j < items.Length; j++)
                {
                    if (com.ms.vjsharp.lang.StringImpl.equals(test, items[j]))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // Clears the text first when the entry being removed is the one displayed.
                    if (com.ms.vjsharp.lang.StringImpl.equals(combo.Text, combo.Items[i]))
                        combo.Text = null;
                    combo.Items.RemoveAt(i);
                }
            }
        }

        private void updateComboText(ComboBox combo, String text)
        {
            // Setting Text on a combo can select a matching item and raise SelectedIndexChanged,
            // so the write is skipped when the text already matches.
            if (!com.ms.vjsharp.lang.StringImpl.equals(text, combo.Text))
                combo.Text = text;
        }
		
		private  void  disableControls()
		{
			// Each name from the controller is passed to the overridable disableControl hook. A
			// null array does nothing.
			String[] disabled = core.getDisabledControls();
			if (disabled != null)
			{
				for (int i = 0; i < disabled.Length; i++)
				{
					disableControl(disabled[i]);
				}
			}
		}
		
		private  void  hideControls()
		{
			// Each name from the controller is passed to the overridable hideControl hook. A null
			// array does nothing.
			String[] hidden = core.getHiddenControls();
			if (hidden != null)
			{
				for (int i = 0; i < hidden.Length; i++)
				{
					hideControl(hidden[i]);
				}
			}
		}
		
		/// <summary>
		/// Overridden subclasses of this panel can disable controls when instructed,
		/// according to ViewingControlsCLR's interpretation of those instructions.
		/// Nothing is done by default.
		/// </summary>
		/// <param name="control">The control to disable.
		/// </param>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		virtual public  void  disableControl(String control)
		{
		}
		
		/// <summary>
		/// Overridden subclasses of this panel can hide controls when instructed,
		/// according to ViewingControlsCLR's interpretation of those instructions.
		/// Nothing is done by default.
		/// </summary>
		/// <param name="control">The control to hide.
		/// </param>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		virtual public  void  hideControl(String control)
		{
		}
		
		private System.Windows.Forms.Panel pnlControls;
        private System.Windows.Forms.GroupBox inputGroup;
        private System.Windows.Forms.RadioButton rbPrimary;
        private System.Windows.Forms.RadioButton rbSecondary;
        private System.Windows.Forms.Label layoutLabel;
        private System.Windows.Forms.ComboBox layoutCombo;
        private System.Windows.Forms.GroupBox interactorGroup;
        private System.Windows.Forms.GroupBox LayoutGroup;
        private System.Windows.Forms.GroupBox colourGroup;
        private System.Windows.Forms.Label colourLabel;
        private System.Windows.Forms.ComboBox colourCombo;
        private System.Windows.Forms.RadioButton rbFusedRG;
        private System.Windows.Forms.RadioButton rbFusedColorBlend;
		private System.Windows.Forms.Button patientInfoButton;
		private System.Windows.Forms.Button cineButton;
		private System.Windows.Forms.GroupBox presetsGroup;
		private System.Windows.Forms.Button editPresetsBtn;
		private System.Windows.Forms.ComboBox presetsCombo;
        private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button applyPresetBtn;
        private System.Windows.Forms.ComboBox demographicsLevelComboBox;
        private System.Windows.Forms.Label demographicsLevelLabel;
        private System.Windows.Forms.Button prevPatient;
        private System.Windows.Forms.Button nextPatient;
        private  System.ComponentModel.Container components;
        private System.Windows.Forms.FormClosingEventHandler cineClosingListener;
        /// <summary>
        /// A single preset dialog, reused for every preset change and for each edit session.
        /// </summary>
        private readonly lornevia.application.imaging.utilities.ManagePresetsDialogCLR wlPresetManager;

        private void rbPrimary_CheckedChanged(Object sender, System.EventArgs e)
        {
            // CheckedChanged fires for the button being unchecked as well as the one being
            // checked, so only the checked button sets the input.
            if (rbPrimary.Checked)
                core.setInput (0);
        }

        private void rbSecondary_CheckedChanged(Object sender, System.EventArgs e)
        {
            if (rbSecondary.Checked)
                core.setInput (1);
        }

        private void rbFusedRG_CheckedChanged(Object sender, System.EventArgs e)
        {
            if (rbFusedRG.Checked)
                core.setInput (2);
        }

        /// <summary>
        /// Sends the displayed text, not the index, to the controller as the layout name.
        /// </summary>
        private void layoutCombo_SelectedIndexChanged(Object sender, System.EventArgs e)
        {
            String layout = layoutCombo.Text;
            core.setLayout (layout);
        }

        private void colourCombo_SelectedIndexChanged(Object sender, System.EventArgs e)
        {
            String colour = colourCombo.Text;
            // Maps the localized "none" entry back to the empty string the controller uses for no
            // colour map.
            if (com.ms.vjsharp.lang.StringImpl.equals(colour, getStringResource("NONEColour")))
                colour = "";
            core.setColourMap (colour);
        }

        private void rbFusedColorBlend_CheckedChanged(Object sender, System.EventArgs e)
        {
            if (rbFusedColorBlend.Checked)
                core.setInput (3);
        }
		
		private void patientInfoButton_Click(Object sender, System.EventArgs e)
		{
			// The dialog is constructed before the empty-viewport check, even when only a message
			// is shown.
			lornevia.application.ui.patientinformation.PatientInformationDialogCLR patientInfoDialog = new lornevia.application.ui.patientinformation.PatientInformationDialogCLR();
            if (lornevia.application.ui.patientinformation.PatientInformationDialogCore.isViewportEmpty(core.getViewer())) {
               MessageBox.Show(getStringResource("NoImageInTheViewport"));
            } else {
				if (patientInfoDialog != null)
				{
					patientInfoDialog.updatePatientInfo(core.getViewer());
					// Shown modally, with this control as its owner.
					patientInfoDialog.ShowDialog(this);
				}
			}
		}
		
		
		/// <summary>
		/// Created on the first click of the cine button and kept afterwards. It is hidden rather
		/// than closed when the user closes it.
		/// </summary>
		private lornevia.application.imaging.utilities.CineDialogCLR cineDialog;
		
		private void cineButton_Click(Object sender, System.EventArgs e)
		{
			// On the first click only, this subscribes to the cine core and creates the dialog.
			// The main window is preferred as parent, then the main form, and otherwise the dialog
			// has no parent.
			if (core.getCineCore() != null && cineDialog == null)
			{
				core.getCineCore().addCineControlChangeListener(this);
				System.Windows.Forms.Form parent = null;
				if (lornevia.core.ContextBroker.isBound("@Application.MainWindow"))
					parent = (System.Windows.Forms.Form) ((lornevia.application.core.interfaces.MainWindow) (lornevia.core.ContextBroker.bindToObject("@Application.MainWindow"))).window();
				else if (lornevia.core.ContextBroker.isBound("@Application.MainForm"))
					parent = (System.Windows.Forms.Form) lornevia.core.ContextBroker.bindToObject("@Application.MainForm");
				cineDialog = new lornevia.application.imaging.utilities.CineDialogCLR(parent, core.getCineCore());
				cineDialog.FormClosing += cineClosingListener;
			}
			// While the dialog is open the button stays disabled. cineDialogIsClosing re-enables
			// it.
			if (core.getCineCore() != null && cineDialog != null)
			{
				cineDialog.Visible = true;
				cineButton.Enabled = false;
			}
		}
		
		/// <summary>
		/// Hides the dialog and cancels a user close, so the same instance can be shown again.
		/// Closes for other reasons go ahead. The button is re-enabled in both cases.
		/// </summary>
		private void cineDialogIsClosing(Object o, System.Windows.Forms.FormClosingEventArgs args)
		{
			cineDialog.Visible = false;
			if (args.CloseReason.Equals(CloseReason.UserClosing))
			{
				args.Cancel = true;
			}
			cineButton.Enabled = true;
		}
		
		/// <summary>
		/// Refreshes the dialog's buttons whenever the cine model it is subscribed to changes.
		/// </summary>
		virtual public  void  cineModelChanged(lornevia.application.imaging.utilities.CineControlCore.CineModelChangeEvent e)
		{
			cineDialog.updateBtnStates();
		}

        private void editPresetsBtn_Click(Object sender, System.EventArgs e)
        {
			manageWLPresets();
        }

        private void applyPresetBtn_Click(Object sender, System.EventArgs e)
        {
			// An empty selection gives null or an empty string and produces the invalid-preset
			// message instead of a change.
			String selectedWLPreset = com.ms.vjsharp.lang.ObjectImpl.toStr(presetsCombo.SelectedItem);
			if (selectedWLPreset != null && com.ms.vjsharp.lang.StringImpl.length(selectedWLPreset) > 0)
			{
				changeWLPreset(selectedWLPreset);
			}
			else
				MessageBox.Show(getStringResource("InvalidPresetSelection"));
        }

        /// <summary>
        /// Applies the preset to every viewer on the page that isSameData matches to the current
        /// viewer. Afterwards the preset manager is left pointing at the last matching viewer, and
        /// updateWLPresets compares against that viewer.
        /// </summary>
        private void changeWLPreset(String wlPresetName)
        {
            lornevia.imaging.viewer.Viewer currentViewer = core.getViewer();
            if (currentViewer == null)
                return;
            else if (wlPresetManager != null)
            {
               java.util.Map viewpageObjects = core.getViewpageObjects();
               for (java.util.Iterator i = viewpageObjects.values().iterator(); i.hasNext();)
               {
                  Object o = i.next();
                  if (o is lornevia.imaging.viewer.Viewer)
                  {
                      lornevia.imaging.viewer.Viewer v = (lornevia.imaging.viewer.Viewer)o;
                      if (isSameData(currentViewer, v))
                      {
                          wlPresetManager.setViewer(v);
                          wlPresetManager.setWLPreset(wlPresetName);
                      }
                   }
               }
            }
        }

        /// <summary>
        /// Listens for preset changes only while the modal dialog is open, so edits made there
        /// refresh the preset combo through presetsChanged.
        /// </summary>
        private void manageWLPresets()
        {
            if (wlPresetManager != null)
            {
                wlPresetManager.addPresetChangeListener(this);
                wlPresetManager.ShowDialog();
                wlPresetManager.removePresetChangeListener(this);
            }
        }

        private void updateWLPresets()
        {
            if (core != null && wlPresetManager != null)
            {
                lornevia.application.imaging.utilities.ViewerInfo currentViewerInfo = core.getViewerInfo();
                lornevia.imaging.viewer.Viewer currentViewer = currentViewerInfo.getViewer();
                String currentModality = currentViewerInfo.getModality();
                // Skips the rebuild when the viewer, the modality and the number of presets all
                // match what the combo already shows.
                if (currentViewer == wlPresetManager.getViewer() &&
                     com.ms.vjsharp.lang.StringImpl.equals (currentModality, wlPresetManager.getModality()) &&
                     wlPresetManager.getWLPresets().Length == presetsCombo.Items.Count)
                    return;

                // Points the manager at the current viewer and modality, then reloads its presets
                // before reading them.
                wlPresetManager.setViewer(core.getViewer());
                wlPresetManager.setModality(core.getViewerInfo().getModality());
                wlPresetManager.updatePresets();
                String[] tempWlPresets = wlPresetManager.getWLPresets();
                String tempCurrentPreset = wlPresetManager.getCurrentPreset();
                if (presetsCombo.Items.Count > 0)
                    presetsCombo.Items.Clear();
                // Clears the list and the text, then refills the list and selects the entry equal
                // to the manager's current preset.
                presetsCombo.ResetText();
                for (int i = 0; i < tempWlPresets.Length; i++)
                {
                    presetsCombo.Items.Add(tempWlPresets[i]);
                    if (com.ms.vjsharp.lang.StringImpl.equals(tempWlPresets[i], tempCurrentPreset))
                        presetsCombo.SelectedItem = tempWlPresets[i];

                }
            }
        }

        virtual public  void  presetsChanged(lornevia.application.imaging.utilities.ManagePresetsDialogCore.WLPresetsChangeEvent e)
        {
            updateWLPresets();
        }


        /// <summary>
        /// seems to be the only way to compare wether two objects of type DataView are the same
        /// </summary>
        /// <param name="dv1"></param>
        /// <param name="dv2"></param>
        /// <returns></returns>        
        public static bool isSameData(lornevia.data.DataView dv1, lornevia.data.DataView dv2)
        {
            // A null view on either side never matches.
            if (dv1 == null || dv2 == null)
                return false;
            lornevia.data.DataView dvv1 = null;
            lornevia.data.DataView dvv2 = null;
            // A ContextDataView is compared directly. For any other view, the image at point 0
            // leads to its series, and element 1 of the series aspects under the volume context is
            // used instead.
            if (dv1 is lornevia.application.data.ContextDataView) // is 2d
            {
                dvv1 = dv1;
            }
            else // is 3d
            {
                lornevia.data.model.DataNode node3d = dv1.image(new lornevia.data.DataPoint(0));
                lornevia.data.model.DataSet series3d = lornevia.application.data.utilities.Render3dModel.getSeries(node3d);
                if (series3d != null)
                    dvv1 = (lornevia.data.DataView) series3d.aspects(lornevia.application.core.utilities.Singletons.getVolumeContext()).get(1);
            }
            if (dv2 is lornevia.application.data.ContextDataView) // is 2d
            {
                dvv2 = dv2;
            }
            else // is 3d
            {
                lornevia.data.model.DataNode node3d = dv2.image(new lornevia.data.DataPoint(0));
                lornevia.data.model.DataSet series3d = lornevia.application.data.utilities.Render3dModel.getSeries(node3d);
                if (series3d != null)
                    dvv2 = (lornevia.data.DataView) series3d.aspects(lornevia.application.core.utilities.Singletons.getVolumeContext()).get(1);
            }
            // The derived views must both exist and be the same reference. Otherwise the two
            // original views are compared by reference.
            if (dvv1 != null && dvv2 != null && dvv1 == dvv2)
                return true;
            else
                return (dv1 == dv2);
        }

        public static bool isSameData(lornevia.imaging.viewer.Viewer v1, lornevia.imaging.viewer.Viewer v2)
        {
            // Compares the primary data views of the two viewers through the DataView overload.
            lornevia.data.DataView dv1 = lornevia.application.imaging.utilities.ViewerInfo.getPrimaryDataView(v1);
            lornevia.data.DataView dv2 = lornevia.application.imaging.utilities.ViewerInfo.getPrimaryDataView(v2);
            return isSameData (dv1, dv2);
        }

        private void demographicsLevelComboBox_SelectedIndexChanged(Object sender, System.EventArgs e)
        {
             String context = getSelectedContext();
             // A user selection is sent with false as the second argument, while the
             // viewing-objects branch sends true.
             core.changeDemographicsLevel(context, false);
        }

        private String getSelectedContext()
        {
            // Turns the selected display name back into the controller's context key.
            String levelName = com.ms.vjsharp.lang.ObjectImpl.toStr(demographicsLevelComboBox.SelectedItem);
            return core.getDemographicContext(levelName);
        }

        private void updateDemographicsLevel(String context)
        {

            String selectedContext = getSelectedContext();
            String levelName = core.getDemographicName(context);
            // Changes the selection only when the new context differs, ignoring case, from the
            // selected one and its name is already listed. Setting SelectedItem to a different
            // item raises SelectedIndexChanged, which reports the level back to core.
            if (context != null && !com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(context, selectedContext))
            {
                if (demographicsLevelComboBox.Items.Contains(levelName))
                {
                    demographicsLevelComboBox.SelectedItem = levelName;
                }
              }
        }

        private void prevPatient_Click(Object sender, System.EventArgs e)
        {
            // Both navigation buttons only forward to the controller. Their visibility is managed
            // by updateWorklistUI.
            core.previousWorkItem();
        }

        private void nextPatient_Click(Object sender, System.EventArgs e)
        {
            core.nextWorkItem();
        }

	}
}
