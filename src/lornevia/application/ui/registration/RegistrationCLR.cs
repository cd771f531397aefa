/*
 * A Windows Forms control that shows and drives a registration workflow, while all registration
 * state and logic live in a RegistrationCore built in the constructor. The Registration interface
 * members forward unchanged to that core. Checkbox, button and combo handlers turn user actions
 * into core calls that change mode, the active flag or the registration pairs. The core reports
 * changes back through the nested RegistrationEventSink, which refreshes control state or rebuilds
 * the pair list. Localized texts come from a LocaleResourceManager shared by all instances and
 * bound on first use.
 */
using java.lang;
using java.util;
using java.text;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.application.ui;
using lornevia.application.ui.registration;
using lornevia.application.ui.registration.events;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace lornevia.application.ui.registration{
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/ui/registration/Registration;")]
	public class RegistrationCLR : System.Windows.Forms.UserControl,Registration
	{
		/// <summary>
		/// Both the first combo entry and the marker for "no pair selected": the remove handler and
		/// updateRemoveButton compare the combo text with it.
		/// </summary>
		private readonly  string NONE;
		private readonly  string RMS_TOTAL_UNDEFINED;
		private readonly  string RMS_TOTAL_PREFIX;
		private readonly  string RMS_PAIRS_UNDEFINED;
		private readonly  string TOGGLE_LABEL_REG_ON;
		private readonly  string TOGGLE_LABEL_REG_OFF;
		private System.Windows.Forms.Panel controlPanel;
		private System.Windows.Forms.Button toggleRegButton;
		private System.Windows.Forms.Label rmsLabel;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.ComboBox ppregCombo;
		private System.Windows.Forms.Label ppregLabel;
		private System.Windows.Forms.Button previousButton;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox checkBoxManual;
		private System.ComponentModel.Container components = null;
		private readonly lornevia.application.core.interfaces.Logger logger;
		private System.Windows.Forms.Label labelManualRegistration;
		private System.Windows.Forms.Button resetButton;

		/// <summary>
		/// Owns all registration state; every query made by the update methods below reads from it.
		/// </summary>
		private readonly RegistrationCore core;
		/**
		 * An LocaleResourceManager object for internationalized resources.
		 */
		private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];


		/// <summary>
		/// Passed with fileBase to the resource manager so that keys are looked up in this
		/// control's resource bundle.
		/// </summary>
		private java.lang.Class klass= java.lang.Class.FromType(typeof(lornevia.application.ui.registration.RegistrationCLR));
		private System.String fileBase = "lornevia.application.ui.registration.RegistrationResource";

		/// <summary>
		/// The core's listener for this control; registered in the constructor, so core events
		/// reach the control from then on.
		/// </summary>
		private readonly lornevia.application.ui.registration.events.RegistrationListener registrationSink;
		public RegistrationCLR()
		{
			InitializeComponent();
			
			// Readonly, so these texts are read once per instance here and do not follow a later
			// locale change.
			NONE = getStringResource("None");
			RMS_TOTAL_UNDEFINED = getStringResource("RMSTotalUndefined");
			RMS_TOTAL_PREFIX = getStringResource("RMSTotalPrefix");
			RMS_PAIRS_UNDEFINED = getStringResource("RMSPairsUndefined");
			TOGGLE_LABEL_REG_ON = getStringResource("ToggleLabelRegOn");
			TOGGLE_LABEL_REG_OFF = getStringResource("ToggleLabelRegOff");

            // Colors are preference strings keyed by this class, falling back to "black" and
            // "gainsboro", and are turned into colors by name.
            string bgColor = lornevia.util.Preference.getString(ObjectImpl.getClass(this), "BackColor", "black");
			string fgColor = lornevia.util.Preference.getString(ObjectImpl.getClass(this), "ForeColor", "gainsboro");
            // Load color configuration.
			BackColor = System.Drawing.Color.FromName(bgColor);
			ForeColor = System.Drawing.Color.FromName(fgColor);

			this.logger = lornevia.application.core.utilities.Log.getLogger(this);
			logger.info("RegistrationCLR instantiation started.");
		
			this.core = new RegistrationCore(this);
			// The sink is added right after the core is created, so the control receives every
			// event the core raises afterwards.
			this.core.addListener(this.registrationSink = new RegistrationEventSink(this));
			logger.info("RegistrationCLR instantiation completed.");
		}
		private  static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			// Double-checked locking on the shared one-element array: the unlocked test skips the
			// lock once it is bound, and the test inside the lock stops two threads binding it
			// twice.
			if (lrm[0] == null) {
				lock(lrm){
					if (lrm[0] == null) {
						// Bound by name through ContextBroker; the cast fails if the object bound
						// there has another type.
						lrm[0] = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual string getStringResource(string key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		protected override  void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(lornevia.application.ui.registration.RegistrationCLR));
			this.controlPanel = new System.Windows.Forms.Panel();
			this.checkBoxManual = new System.Windows.Forms.CheckBox();
			this.toggleRegButton = new System.Windows.Forms.Button();
			this.rmsLabel = new System.Windows.Forms.Label();
			this.resetButton = new System.Windows.Forms.Button();
			this.removeButton = new System.Windows.Forms.Button();
			this.addButton = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.ppregCombo = new System.Windows.Forms.ComboBox();
			this.ppregLabel = new System.Windows.Forms.Label();
			this.previousButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelManualRegistration = new System.Windows.Forms.Label();
			this.controlPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// controlPanel
			// 
			this.controlPanel.Controls.Add(this.checkBoxManual);
			this.controlPanel.Controls.Add(this.toggleRegButton);
			this.controlPanel.Controls.Add(this.rmsLabel);
			this.controlPanel.Controls.Add(this.resetButton);
			this.controlPanel.Controls.Add(this.removeButton);
			this.controlPanel.Controls.Add(this.addButton);
			this.controlPanel.Controls.Add(this.nextButton);
			this.controlPanel.Controls.Add(this.ppregCombo);
			this.controlPanel.Controls.Add(this.ppregLabel);
			this.controlPanel.Controls.Add(this.previousButton);
			this.controlPanel.Controls.Add(this.panel1);
			this.controlPanel.Controls.Add(this.labelManualRegistration);
			resources.ApplyResources(this.controlPanel, "controlPanel");
			this.controlPanel.Name = "controlPanel";
			// 
			// checkBoxManual
			// 
			resources.ApplyResources(this.checkBoxManual, "checkBoxManual");
			this.checkBoxManual.Name = "checkBoxManual";
			this.checkBoxManual.CheckedChanged += new System.EventHandler(this.checkBoxManual_CheckedChanged);
			// 
			// toggleRegButton
			// 
			resources.ApplyResources(this.toggleRegButton, "toggleRegButton");
			this.toggleRegButton.Name = "toggleRegButton";
			this.toggleRegButton.Click += new System.EventHandler(this.toggleRegButton_Click);
			// 
			// rmsLabel
			// 
			this.rmsLabel.CausesValidation = false;
			resources.ApplyResources(this.rmsLabel, "rmsLabel");
			this.rmsLabel.Name = "rmsLabel";
			// 
			// resetButton
			// 
			resources.ApplyResources(this.resetButton, "resetButton");
			this.resetButton.Name = "resetButton";
			this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
			// 
			// removeButton
			// 
			resources.ApplyResources(this.removeButton, "removeButton");
			this.removeButton.Name = "removeButton";
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.Name = "addButton";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// nextButton
			// 
			resources.ApplyResources(this.nextButton, "nextButton");
			this.nextButton.Name = "nextButton";
			this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
			// 
			// ppregCombo
			// 
			this.ppregCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.ppregCombo, "ppregCombo");
			this.ppregCombo.Name = "ppregCombo";
			this.ppregCombo.SelectedIndexChanged += new System.EventHandler(this.ppregCombo_SelectedIndexChanged);
			// 
			// ppregLabel
			// 
			resources.ApplyResources(this.ppregLabel, "ppregLabel");
			this.ppregLabel.Name = "ppregLabel";
			// 
			// previousButton
			// 
			resources.ApplyResources(this.previousButton, "previousButton");
			this.previousButton.Name = "previousButton";
			this.previousButton.Click += new System.EventHandler(this.previousButton_Click);
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// labelManualRegistration
			// 
			resources.ApplyResources(this.labelManualRegistration, "labelManualRegistration");
			this.labelManualRegistration.Name = "labelManualRegistration";
			// 
			// RegistrationCLR
			// 
			this.Controls.Add(this.controlPanel);
			this.Name = "RegistrationCLR";
			resources.ApplyResources(this, "$this");
			this.controlPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		//@ override
		public virtual  void addListener(lornevia.application.ui.registration.events.RegistrationListener listener){
			// Listeners added from outside share the core with the internal sink and receive the
			// same events.
			this.core.addListener(listener);
		}
		//@ override
		public virtual  void removeListener(lornevia.application.ui.registration.events.RegistrationListener listener){
			this.core.removeListener(listener);
		}
		//@ override
		public virtual  java.util.Iterator ports(){
			return this.core.ports();
		}
		//@ override
		public virtual lornevia.core.Port port(string name){
			return this.core.port(name);
		}
		//@ override
		public virtual  void addPort(lornevia.core.Port.Definition defn){
			this.core.addPort(defn);
		}
		//@ override
		public virtual  bool containsPort(string role){
			return this.core.containsPort(role);
		}
		//@ override
		public virtual  void clear(){
			this.core.clear();
		}
		//@ override
		public virtual  void addListener(lornevia.core.Portal.Listener listener){
            core.addListener(listener);
		}
		//@ override
		public virtual  void removeListener(lornevia.core.Portal.Listener listener){
            core.removeListener(listener);
		}
		//@ override
		public virtual lornevia.data.model.DataSet getModel(){
			return this.core.getModel();
		}
		//@ override
		public virtual  void setModel(lornevia.data.model.DataSet model){
			this.core.setModel(model);
		}
		//@ override
		public virtual  void attached(lornevia.core.Pin pin){
			this.core.attached(pin);
		}
		//@ override
		public virtual  void detached(lornevia.core.Pin pin){
			this.core.detached(pin);
		}
		private  void checkBoxManual_CheckedChanged(object sender, System.EventArgs e){
			bool manual = ((System.Windows.Forms.CheckBox)sender).Checked;
			// The checkbox maps onto the two mode strings; elsewhere mode() is compared without
			// regard to case.
			core.setMode(manual ? "manual" : "point-to-point");
		}

		private  void toggleRegButton_Click(object sender, System.EventArgs e){
			// Flips the core's current flag; the control redraws only when the core reports the
			// change as an event.
			bool active = !this.core.isActive();
			this.core.setActive(active);
		}

		private  void resetButton_Click(object sender, System.EventArgs e){
			// Manual mode clears the whole registration; point-to-point removes every pair and
			// then recalculates.
			if (StringImpl.equalsIgnoreCase(this.core.mode(), "manual")) {
				this.core.clearRegistration();
			}
			else {
				this.core.removePPRegistrationsAll();
				this.core.updateRegistration();
			}
		}

		private  void ppregCombo_SelectedIndexChanged(object sender, System.EventArgs e){
			string str = ppregCombo.Text;
			// Entries have the form "name [rms]". For "P3 [1.25]" the '[' is at 3, so "P3"
			// (characters 0–1) is passed on. Text with no '[' after its first character passes "",
			// meaning no current pair.
			int i = str.IndexOf('[');
			this.core.setCurrentRegistrationPair((i >= 1) ? StringImpl.substring(str, 0, i - 1) : "");
		}

		private  void previousButton_Click(object sender, System.EventArgs e){
			int i = ppregCombo.Items.IndexOf(ppregCombo.Text);
			// Index 0 holds NONE, so stepping back stops at the first real pair (index 1). A text
			// not found in the list gives -1 and changes nothing.
			if (i > 1) {
				string str = (string)ppregCombo.Items[i - 1];
				int j = str.IndexOf('[');
				this.core.setCurrentRegistrationPair((j >= 1) ? StringImpl.substring(str, 0, j - 1) : "");
			}
		}

		private  void nextButton_Click(object sender, System.EventArgs e){
			int i = ppregCombo.Items.IndexOf(ppregCombo.Text);
			// When the text is not in the list, IndexOf gives -1 and item 0 (NONE) is taken.
			if (i < ppregCombo.Items.Count - 1) {
				string str = (string)ppregCombo.Items[i + 1];
				int j = str.IndexOf('[');
				this.core.setCurrentRegistrationPair((j >= 1) ? StringImpl.substring(str, 0, j - 1) : "");
			}
		}

		private  void addButton_Click(object sender, System.EventArgs e){
			// The core names the new pair, and that name becomes the current pair at once.
			string str = this.core.addRegistrationPair();
			this.core.setCurrentRegistrationPair(str);
		}

		private  void removeButton_Click(object sender, System.EventArgs e){
			// Only a named pair with an "[rms]" part is removed; the registration is then
			// recalculated without it.
			if (!StringImpl.equals(ppregCombo.Text, NONE)) {
				string str = ppregCombo.Text;
				int i = str.IndexOf('[');
				if (i >= 1) {
					this.core.removePPRegistration(StringImpl.substring(str, 0, i - 1));
					this.core.updateRegistration();
				}
			}
		}

		/// <summary>
		/// Order matters: updateRegistrationCombo sets ppregCombo.Enabled before updateRemoveButton
		/// reads it.
		/// </summary>
		private  void updateControls(){
			updateVisibleState();
			updateRegistrationText();
			updateRegistrationLabel();
			updateRegistrationCombo();
			updatePreviousButton();
			updateNextButton();
			updateAddButton();
			updateRemoveButton();
			updateResetButton();
			updateToggleRegButton();
			updateManualCheckBox();
			updateRMSLabel();
		}

		private  void updateRegistrationLabel(){
			bool enabled = this.core.isReady();
			ppregLabel.Enabled = enabled;
		}

		private  void updateManualCheckBox(){
			if (StringImpl.equalsIgnoreCase(this.core.mode(), "manual")) {
				if (!checkBoxManual.Checked) {
					checkBoxManual.Checked = true;
				}
			}
			else if (checkBoxManual.Checked) {
				checkBoxManual.Checked = false;
			}
		}

		private  void updateRegistrationCombo(){
			// Disabled in manual mode or when the list holds only the NONE entry.
			bool enabled = !(StringImpl.equalsIgnoreCase(this.core.mode(), "manual") || ppregCombo.Items.Count <= 1);
			ppregCombo.Enabled = enabled;
		}

		private  void updatePreviousButton(){
			// Matches the guard in previousButton_Click: disabled on NONE (0), on the first pair
			// (1) or when the text is not found (-1).
			bool enabled = !(StringImpl.equalsIgnoreCase(this.core.mode(), "manual") || ppregCombo.Items.IndexOf(ppregCombo.Text) <= 1);
			previousButton.Enabled = enabled;
		}

		private  void updateNextButton(){
			bool enabled = !(StringImpl.equalsIgnoreCase(this.core.mode(), "manual") || ppregCombo.Items.IndexOf(ppregCombo.Text) >= ppregCombo.Items.Count - 1);
			nextButton.Enabled = enabled;
		}

		private  void updateAddButton(){
			// Adding needs point-to-point mode, an active registration and a ready core.
			bool enabled = !(StringImpl.equalsIgnoreCase(this.core.mode(), "manual") || !this.core.isActive() || !this.core.isReady());
			addButton.Enabled = enabled;
		}

		private  void updateRemoveButton(){
			bool enabled = !(StringImpl.equalsIgnoreCase(this.core.mode(), "manual") || !this.core.isActive() || !ppregCombo.Enabled || StringImpl.equals(ppregCombo.Text, NONE));
			removeButton.Enabled = enabled;
		}

		private  void updateResetButton(){
			bool enabled = !(StringImpl.equalsIgnoreCase(this.core.mode(), "manual") || !this.core.isActive());
			resetButton.Enabled = enabled;
		}

		/// <summary>
		/// Rebuilds the list with NONE at index 0 and then one entry per pair, each paired with the
		/// RMS value at the same index. For example 3.14159 gives "A [3.14]", 12345 gives "A
		/// [&gt;10000]", and a negative or missing value gives "A " followed by
		/// RMS_PAIRS_UNDEFINED. With recalculate true the core recomputes first.
		/// </summary>
		private  void updatePPRegistrationList(bool recalculate){
			if (recalculate) {
				this.core.updateRegistration();
			}
			ppregCombo.Items.Clear();
			ppregCombo.Items.Add(NONE);
			DecimalFormat decimalformat = new DecimalFormat("###0.00");
			string[] pairs = this.core.getPPRegistrations();
			for (int i = 0; i < pairs.Length; i++) {
				string str = new StringBuffer().append(pairs[i]).append(" ").ToString();
				// The RMS list may be shorter than the pair list; pairs past its end count as
				// undefined.
				if (this.core.currentRMSErrorList().size() > i) {
					double d = ((java.lang.Double)this.core.currentRMSErrorList().get(i)).doubleValue();
					if (d < 0.0) {
						str = new StringBuffer().append(str).append(RMS_PAIRS_UNDEFINED).ToString();
					}
					else if (d < 10000.0) {
						str = new StringBuffer().append(str).append("[").append(decimalformat.format(d)).append("]").ToString();
					}
					else {
						str = new StringBuffer().append(str).append("[>10000]").ToString();
					}
				}
				else {
					str = new StringBuffer().append(str).append(RMS_PAIRS_UNDEFINED).ToString();
				}
				ppregCombo.Items.Add(str);
			}
			// This call ends in updateControls, so each rebuild also refreshes every control.
			this.updateCurrentPPRegistration();
		}

		private  void updateToggleRegButton(){
			// Hidden unless the core allows it; when shown, its label follows the active flag and
			// it can be clicked only when the core is ready.
			bool flag = this.core.isStartButtonVisible();
			toggleRegButton.Visible = flag;
			if (flag) {
				flag = this.core.isActive();
				toggleRegButton.Text = (flag) ? TOGGLE_LABEL_REG_ON : TOGGLE_LABEL_REG_OFF;
				flag = this.core.isReady();
				toggleRegButton.Enabled = flag;
			}
		}

		private  void updateRegistrationText(){
			string str = this.core.getManualRegistrationText();
			labelManualRegistration.Text = str;
			bool enabled = this.core.isActive() && StringImpl.equalsIgnoreCase(this.core.mode(), "manual");
            labelManualRegistration.Enabled = enabled;
		}

		private  void updateVisibleState(){
			bool flag = this.core.isManualCheckBoxVisible();
			checkBoxManual.Visible = flag;
			// The point-to-point controls and the manual label have separate tests, so for any
			// other mode value both groups are hidden.
			flag = StringImpl.equalsIgnoreCase(this.core.mode(), "point-to-point");
			labelManualRegistration.Visible = StringImpl.equalsIgnoreCase(this.core.mode(), "manual");
			rmsLabel.Visible = flag;
			ppregCombo.Visible = flag;
			previousButton.Visible = flag;
			nextButton.Visible = flag;
			addButton.Visible = flag;
			removeButton.Visible = flag;
			resetButton.Visible = flag;
			rmsLabel.Visible = flag;
			panel1.Visible = flag;
		}

		private  void updateRMSLabel(){
			if (StringImpl.equalsIgnoreCase(this.core.mode(), "manual")) {
				rmsLabel.Text = RMS_TOTAL_UNDEFINED;
				rmsLabel.Enabled = false;
			}
			else {
				// A negative total means it is undefined; 10000 and above is shown as ">10000",
				// and lower values use the same two-decimal format as the pair list.
				double d = this.core.currentTotalRMSError();
				if (d < 0.0) {
					rmsLabel.Text = RMS_TOTAL_UNDEFINED;
					rmsLabel.Enabled = false;
				}
				else {
					string str;
					if (d < 10000.0) {
						DecimalFormat decimalformat = new DecimalFormat("###0.00");
						str = new StringBuffer().append(RMS_TOTAL_PREFIX).append(" ").append(decimalformat.format(d)).ToString();
					}
					else {
						str = new StringBuffer().append(RMS_TOTAL_PREFIX).append(" ").append(">10000").ToString();
					}
					rmsLabel.Text = str;
					rmsLabel.Enabled = true;
				}
			}
		}

		private  void updateCurrentPPRegistration(){
			string str = this.core.getCurrentPPRegistration();
			// An empty name, or a name no entry starts with, shows NONE. FindString matches the
			// first entry that begins with the name, without regard to case.
			if (StringImpl.equals(str, "")) {
				ppregCombo.Text = NONE;
			}
			else {
				int i = ppregCombo.FindString(str);
				if (i < 0) {
					ppregCombo.Text = NONE;
				}
				else {
					ppregCombo.SelectedIndex = i;
				}
			}
			updateControls();
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/ui/registration/events/RegistrationListener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class RegistrationEventSink : lornevia.application.ui.registration.events.RegistrationListener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private RegistrationCLR owner;

			//@ override
			public virtual  void occurred(lornevia.application.ui.registration.events.RegistrationEvent e){
					// Mode and status changes only refresh controls; a changed pair list is
					// rebuilt with recalculation; selection changes and finished calculations
					// rebuild without it. Any other event type is ignored.
					if (e is lornevia.application.ui.registration.events.RegistrationModeChangedEvent) {
						owner.updateControls();
					}
					else if (e is lornevia.application.ui.registration.events.RegistrationStatusChangedEvent) {
						owner.updateControls();
					}
					else if (e is lornevia.application.ui.registration.events.RegistrationPairsListChangedEvent) {
						owner.updatePPRegistrationList(true);
					}
					else if (e is lornevia.application.ui.registration.events.RegistrationPairsSelectedChangedEvent) {
						owner.updatePPRegistrationList(false);
						// Runs again after the rebuild, whose updateCurrentPPRegistration has
						// already called updateControls once.
						owner.updateControls();
					}
					else if (e is lornevia.application.ui.registration.events.RegistrationCalcCompletedEvent) {
						owner.updatePPRegistrationList(false);
						owner.updateRMSLabel();
					}
				}
			/// <summary>
			/// Keeps the owning control so that events can call its private update methods.
			/// </summary>
			public RegistrationEventSink(RegistrationCLR owner){
				this.owner = owner;
			}
		}
	}

}
