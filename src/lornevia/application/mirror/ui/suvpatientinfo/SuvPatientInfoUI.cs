/*
 * A modal dialog that collects the inputs for an SUV computation: the SUV type, patient sex,
 * weight, height and injected dose, with the dose shown in two linked boxes. A caller fills it
 * with setInfo, opens it with showUI and reads the edited values back with getInfo. setInfo clamps
 * against the ranges the constructor sets. Leaving any numeric box pulls its value back into
 * range, and leaving either dose box rewrites the other with a factor of 37. Which inputs are
 * enabled depends on the type string kept in suvType.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.application.core.interfaces;
using lornevia.core;
using lornevia.imaging;
using lornevia.data.model;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using java.lang;
using java.util;
using java.io;
using lornevia.util;



namespace lornevia.application.mirror.ui.suvpatientinfo
{
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/core/interfaces/SuvUI;")]
	public class SuvPatientInfoUI : System.Windows.Forms.Form
			  , SuvUI
	{
		private DataSet SUVmodel;
		
		private System.Windows.Forms.Label PatientInfoLabel;
		private System.Windows.Forms.Label sexLabel;
		private System.Windows.Forms.Label weightLabel;
		private System.Windows.Forms.Label heightLabel;
		private System.Windows.Forms.ComboBox sexComboBox;
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public const int patSexTag = 1074221904;
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public const int patWeightTag = 1074221905;
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public const int patHeightTag = 1074221906;
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public const int doseTag = 1074221907;
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public const int SUVtypeTag = 1074221908;
		/// <summary>
		/// These are the type strings DisableUnnecessaryInfo compares against, and setInfo takes
		/// the type from the caller unchanged, so the caller must pass exactly these spellings for
		/// the boxes to be enabled as intended.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public const System.String BODY_WEIGHT = "Body Weight";
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public const System.String LEAN_BODY_MASS = "Lean Body Mass";
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public const System.String BODY_SURFACE_AREA = "Body Surface Area";
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.NumericUpDown weightUpDown;
		private System.Windows.Forms.NumericUpDown heightUpDown;
		private System.Windows.Forms.NumericUpDown doseUpDown;
		private System.Windows.Forms.Label megaBqLabel;
		private System.Windows.Forms.NumericUpDown doseCurieUpDown;
		private System.Windows.Forms.Label milliCurieLabel;
		private System.Windows.Forms.Button saveButton;
		/// <summary>
		/// Never null: it starts empty and setInfo maps a null mode to an empty string, so the
		/// Equals calls in DisableUnnecessaryInfo cannot throw.
		/// </summary>
		private System.String suvType = "";
		private LocaleResourceManager lrm;
		
		private System.ComponentModel.Container components = null;
		
		public SuvPatientInfoUI()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// InitializeComponent has to run before this because it creates sexComboBox, and lrm
			// has to be bound before initalizeSexComboBox because that method reads the localized
			// labels through it.
			lrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
			initalizeSexComboBox();
			
			// This runs after InitializeComponent, so these ranges replace anything the designer
			// resources applied, and it runs before any setInfo call, which clamps against them.
			SUVInitializeComponent();
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		protected override void Dispose(bool disposing)
		{
			// Managed components are released only when Dispose is called explicitly, not when the
			// object is finalized.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		private void  initalizeSexComboBox()
		{
			// Both labels come from the same resource base name and are listed Male then Female.
			// getInfo returns the displayed text, so the caller gets a localized label rather than
			// a code.
			System.String male = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.suvpatientinfo.resources.UIsuvPatientInfoRes", "Male");
			System.String female = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.suvpatientinfo.resources.UIsuvPatientInfoRes", "Female");
			sexComboBox.Items.AddRange(new System.Object[]{male, female});
		}

		/// <summary>
		/// Sets the limits: dose 0–100000 in both boxes, weight 0–500 and height 0–300, all with
		/// two decimal places.
		/// </summary>
		private void  SUVInitializeComponent()
		{
			doseUpDown.Maximum = new decimal(100000);
			doseCurieUpDown.Maximum = new decimal(100000);
			weightUpDown.Maximum = 500;
			heightUpDown.Maximum = 300;
			doseUpDown.Minimum = 0;
			doseCurieUpDown.Minimum = 0;
			weightUpDown.Minimum = 0;
			heightUpDown.Minimum = 0;
			doseUpDown.DecimalPlaces = 2;
			doseCurieUpDown.DecimalPlaces = 2;
			weightUpDown.DecimalPlaces = 2;
			heightUpDown.DecimalPlaces = 2;
		}
		
		private void  DisableUnnecessaryInfo()
		{
			
			bool isInfoNeeded = true;
			System.String type = suvType;
			System.Object temp_object = type;
			if (((System.Object) temp_object == (System.Object) ""))
			{
				sexLabel.Enabled = true;
				sexComboBox.Enabled = true;
				heightLabel.Enabled = true;
				heightUpDown.Enabled = true;
			}
			// Sex is enabled only for Lean Body Mass. Height is enabled for every type except Body
			// Weight, because XOR with true negates the match. So Lean Body Mass enables both,
			// Body Surface Area or an empty type enables height only, and Body Weight disables
			// both.
			bool isSexNeeded = type.Equals(LEAN_BODY_MASS);
			bool isHeightNeeded = (type.Equals(BODY_WEIGHT) ^ isInfoNeeded);
			sexLabel.Enabled = isSexNeeded;
			sexComboBox.Enabled = isSexNeeded;
			heightLabel.Enabled = isHeightNeeded;
			heightUpDown.Enabled = isHeightNeeded;
		}
		
		/// <summary>
		/// Every Leave handler calls this, so a box's value is back within its Minimum and Maximum
		/// once focus moves on. A value already in range is left as it is.
		/// </summary>
		private void  ValidateNumericUpDown(NumericUpDown upDownControl)
		{
			decimal val = upDownControl.Value;
			if (decimal.Compare(val, upDownControl.Maximum) > 0)
			{
				upDownControl.Value = upDownControl.Maximum;
			}
			else if (decimal.Compare(val, upDownControl.Minimum) < 0)
			{
				upDownControl.Value = upDownControl.Minimum;
			}
		}
		
		private void  InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SuvPatientInfoUI));
			this.PatientInfoLabel = new System.Windows.Forms.Label();
			this.sexLabel = new System.Windows.Forms.Label();
			this.weightLabel = new System.Windows.Forms.Label();
			this.heightLabel = new System.Windows.Forms.Label();
			this.megaBqLabel = new System.Windows.Forms.Label();
			this.sexComboBox = new System.Windows.Forms.ComboBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.OkButton = new System.Windows.Forms.Button();
			this.weightUpDown = new System.Windows.Forms.NumericUpDown();
			this.heightUpDown = new System.Windows.Forms.NumericUpDown();
			this.doseUpDown = new System.Windows.Forms.NumericUpDown();
			this.doseCurieUpDown = new System.Windows.Forms.NumericUpDown();
			this.milliCurieLabel = new System.Windows.Forms.Label();
			this.saveButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize) (this.weightUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.heightUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.doseUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.doseCurieUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// PatientInfoLabel
			// 
			resources.ApplyResources(this.PatientInfoLabel, "PatientInfoLabel");
			this.PatientInfoLabel.ForeColor = System.Drawing.Color.White;
			this.PatientInfoLabel.Name = "PatientInfoLabel";
			// 
			// sexLabel
			// 
			resources.ApplyResources(this.sexLabel, "sexLabel");
			this.sexLabel.ForeColor = System.Drawing.Color.White;
			this.sexLabel.Name = "sexLabel";
			// 
			// weightLabel
			// 
			resources.ApplyResources(this.weightLabel, "weightLabel");
			this.weightLabel.ForeColor = System.Drawing.Color.White;
			this.weightLabel.Name = "weightLabel";
			// 
			// heightLabel
			// 
			resources.ApplyResources(this.heightLabel, "heightLabel");
			this.heightLabel.ForeColor = System.Drawing.Color.White;
			this.heightLabel.Name = "heightLabel";
			// 
			// megaBqLabel
			// 
			resources.ApplyResources(this.megaBqLabel, "megaBqLabel");
			this.megaBqLabel.ForeColor = System.Drawing.Color.White;
			this.megaBqLabel.Name = "megaBqLabel";
			// 
			// sexComboBox
			// 
			resources.ApplyResources(this.sexComboBox, "sexComboBox");
			this.sexComboBox.Name = "sexComboBox";
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.ForeColor = System.Drawing.Color.White;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = false;
			// 
			// OkButton
			// 
			this.OkButton.BackColor = System.Drawing.Color.Transparent;
			this.OkButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.OkButton, "OkButton");
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.ForeColor = System.Drawing.Color.White;
			this.OkButton.Name = "OkButton";
			this.OkButton.UseVisualStyleBackColor = false;
			// 
			// weightUpDown
			// 
			resources.ApplyResources(this.weightUpDown, "weightUpDown");
			this.weightUpDown.Name = "weightUpDown";
			this.weightUpDown.Leave += new System.EventHandler(this.weightUpDown_Leave);
			// 
			// heightUpDown
			// 
			resources.ApplyResources(this.heightUpDown, "heightUpDown");
			this.heightUpDown.Name = "heightUpDown";
			this.heightUpDown.Leave += new System.EventHandler(this.heightUpDown_Leave);
			// 
			// doseUpDown
			// 
			resources.ApplyResources(this.doseUpDown, "doseUpDown");
			this.doseUpDown.Name = "doseUpDown";
			this.doseUpDown.Leave += new System.EventHandler(this.doseUpDown_Leave);
			// 
			// doseCurieUpDown
			// 
			resources.ApplyResources(this.doseCurieUpDown, "doseCurieUpDown");
			this.doseCurieUpDown.Name = "doseCurieUpDown";
			this.doseCurieUpDown.Leave += new System.EventHandler(this.doseCurieUpDown_Leave);
			// 
			// milliCurieLabel
			// 
			resources.ApplyResources(this.milliCurieLabel, "milliCurieLabel");
			this.milliCurieLabel.ForeColor = System.Drawing.Color.White;
			this.milliCurieLabel.Name = "milliCurieLabel";
			// 
			// saveButton
			// 
			this.saveButton.BackColor = System.Drawing.Color.Transparent;
			this.saveButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.saveButton, "saveButton");
			this.saveButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.saveButton.ForeColor = System.Drawing.Color.White;
			this.saveButton.Name = "saveButton";
			this.saveButton.UseVisualStyleBackColor = false;
			// 
			// SuvPatientInfoUI
			// 
			this.AcceptButton = this.OkButton;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.Black;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.milliCurieLabel);
			this.Controls.Add(this.doseCurieUpDown);
			this.Controls.Add(this.doseUpDown);
			this.Controls.Add(this.heightUpDown);
			this.Controls.Add(this.weightUpDown);
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.sexComboBox);
			this.Controls.Add(this.megaBqLabel);
			this.Controls.Add(this.heightLabel);
			this.Controls.Add(this.weightLabel);
			this.Controls.Add(this.sexLabel);
			this.Controls.Add(this.PatientInfoLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.Name = "SuvPatientInfoUI";
			((System.ComponentModel.ISupportInitialize) (this.weightUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.heightUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.doseUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.doseCurieUpDown)).EndInit();
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Dose is always reported in MBq, from doseUpDown. The mCi box only feeds it through the
		/// Leave handlers.
		/// </summary>
		/// <summary>
		/// Shows the given SUV type and patient values (each kept within its box's range, the dose
		/// also in mCi) and enables the boxes that type needs.
		/// </summary>
		public virtual void setInfo(SuvUI.SUVdata info)
		{
			suvType = info.mode == null ? "" : info.mode;
			sexComboBox.Text = info.patientSex;
			// Each incoming double is clamped with Min and then Max before it is assigned, so a
			// dose of 150000 becomes 100000 and a weight of -3 becomes 0.
			doseUpDown.Value = System.Math.Max(doseUpDown.Minimum, System.Math.Min(doseUpDown.Maximum, new decimal(info.dose)));
			weightUpDown.Value = System.Math.Max(weightUpDown.Minimum, System.Math.Min(weightUpDown.Maximum, new decimal(info.patientWeight)));
			heightUpDown.Value = System.Math.Max(heightUpDown.Minimum, System.Math.Min(heightUpDown.Maximum, new decimal(info.patientHeight)));
			// The mCi value is derived from the clamped MBq value, e.g. 370 gives 10. Since the
			// MBq value is at most 100000, the result stays at or below about 2702.7.
			doseCurieUpDown.Value = System.Math.Min(doseCurieUpDown.Maximum, doseUpDown.Value / 37);
			DisableUnnecessaryInfo();
		}
		
		public virtual SuvUI.SUVdata getInfo()
		{
			SuvUI.SUVdata suvData = new SuvUI.SUVdata();
			suvData.mode = suvType;
			// Sex is read back as the combo box's current text, not as an item index.
			suvData.patientSex = StringImpl.createString(sexComboBox.Text);
			suvData.dose = System.Decimal.ToDouble(doseUpDown.Value);
			suvData.patientWeight = System.Decimal.ToDouble(weightUpDown.Value);
			suvData.patientHeight = System.Decimal.ToDouble(heightUpDown.Value);
			return suvData;
		}
		
		public virtual int showUI()
		{
			
			System.Windows.Forms.DialogResult result = this.ShowDialog();
			// ShowDialog blocks until the dialog closes. The DialogResult values set in
			// InitializeComponent map OK to 1 and Save (Yes) to 2. Cancel, or closing the window,
			// leaves 0.
			int selection = 0;
			if (result.Equals(System.Windows.Forms.DialogResult.OK))
			{
				selection = 1;
			}
			else if (result.Equals(System.Windows.Forms.DialogResult.Yes))
			{
				selection = 2;
			}
			return selection;
		}
		
		private void  weightUpDown_Leave(System.Object sender, System.EventArgs e)
		{
			ValidateNumericUpDown(weightUpDown);
		}
		
		private void  heightUpDown_Leave(System.Object sender, System.EventArgs e)
		{
			ValidateNumericUpDown(heightUpDown);
		}
		
		private void  doseUpDown_Leave(System.Object sender, System.EventArgs e)
		{
			ValidateNumericUpDown(doseUpDown);
			double doseInMBq = System.Decimal.ToDouble(doseUpDown.Value);
			// Example: 740 in the MBq box gives 20 in the mCi box. The MBq value was just clamped
			// to 0–100000, so the result fits the mCi box.
			double doseInCurie = (doseInMBq / 37);
			decimal curie = new decimal(doseInCurie);
			doseCurieUpDown.Value = curie;
		}
		

		private void  doseCurieUpDown_Leave(System.Object sender, System.EventArgs e)
		{
			ValidateNumericUpDown(doseCurieUpDown);
			double doseInCurie = System.Decimal.ToDouble(doseCurieUpDown.Value);
			double doseInMBq = (doseInCurie * 37);
			decimal mBq = new decimal(doseInMBq);
			// The product can exceed the MBq range, e.g. 5000 × 37 = 185000, so it is capped at
			// doseUpDown.Maximum (100000). It cannot be negative, because the mCi box was just
			// clamped at 0.
			doseUpDown.Value = System.Math.Min(doseUpDown.Maximum, mBq);
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
	}
}
