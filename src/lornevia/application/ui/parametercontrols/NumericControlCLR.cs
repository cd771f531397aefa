/*
 * Connects a Windows Forms spinner to a NumericControl core. Model changes reach updateTag, which
 * copies decimal places, increment and scaled bounds into the spinner; the base class calls
 * updateValue when the bound attribute changes. User edits go through commitChange to the core's
 * setValue, which clamps the value and writes it to the model. The spinner always works in scaled
 * units, while the core and model hold unscaled values.
 */
using System;

namespace lornevia.application.ui.parametercontrols
{
	
	public class NumericControlCLR:ParameterControlCLR
	{
		
		private System.Windows.Forms.Label label;
		
		private System.ComponentModel.Container components;
		private System.Windows.Forms.NumericUpDown numericUpDown;
		/// <summary>
		/// Created in a field initializer because the base constructor calls core() before this
		/// class's constructor body runs.
		/// </summary>
		private readonly NumericControl control = new NumericControl();
		
		public NumericControlCLR()
		{
			components = null;
		}
		
		public override ParameterControl core()
		{
			return control;
		}
		
		protected override void  Dispose(bool disposing)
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
		
		public override void  updateTag(lornevia.data.model.DataSet model, int tag)
		{
			// The base call refreshes the spinner value when the tag is the bound attribute, at
			// most once per event.
			base.updateTag(model, tag);
			if (tag == ParameterControl.NameTag)
			{
				this.Name = model.getStringAt(ParameterControl.NameTag, 0, "");
			}
			else if (tag == ParameterControl.LabelTag)
			{
				this.label.Text = model.getStringAt(ParameterControl.LabelTag, 0, "");
			}
			else if (tag == NumericControl.Model.decimalPositions)
			{
				// Each model setting is copied into the spinner as it changes; the spinner itself
				// shows scaled values.
				this.numericUpDown.DecimalPlaces = getDecimalPositions();
			}
			else if (tag == NumericControl.Model.incrementStep)
			{
				// Converting to decimal throws for NaN or values outside the decimal range.
				this.numericUpDown.Increment = new decimal(getIncrementStep());
			}
			else if (tag == NumericControl.Model.minimumValue)
			{
				// Bounds are scaled like the value: minimum 0.5 with scale 100 becomes 50.
				numericUpDown.Minimum = new decimal(getMinimum() * getScaleFactor());
			}
			else if (tag == NumericControl.Model.maximumValue)
			{
				numericUpDown.Maximum = new decimal(getMaximum() * getScaleFactor());
			}
		}
		
		public virtual double[] getRange()
		{
			return control.getRange();
		}
		
		public virtual double getMinimum()
		{
			return control.getMinimum();
		}
		
		public virtual double getMaximum()
		{
			return control.getMaximum();
		}
		
		public virtual double getValue()
		{
			return control.getValue();
		}
		
		public virtual void  setValue(double value)
		{
			// The core clamps to the model range, so with range 0 to 10, passing 12 stores 10.
			control.setValue(value);
		}
		
		public virtual int getDecimalPositions()
		{
			return control.getDecimalPositions();
		}
		
		public virtual double getIncrementStep()
		{
			return control.getIncrementStep();
		}
		
		public virtual double getScaleFactor()
		{
			return control.getScaleFactor();
		}
		
		/// <summary>
		/// Runs inside the base constructor, before Init, so the child controls exist when handlers
		/// are attached.
		/// </summary>
		public override void  InitializeComponent()
		{
			base.InitializeComponent();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NumericControlCLR));
			this.label = new System.Windows.Forms.Label();
			this.numericUpDown = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize) (this.numericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// label
			// 
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			// 
			// numericUpDown
			// 
			resources.ApplyResources(this.numericUpDown, "numericUpDown");
			this.numericUpDown.Name = "numericUpDown";
			// 
			// NumericControlCLR
			// 
			this.Controls.Add(this.numericUpDown);
			this.Controls.Add(this.label);
			this.Name = "NumericControlCLR";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize) (this.numericUpDown)).EndInit();
			this.ResumeLayout(false);
		}
		
		public override void  Init()
		{
			// Committing on Leave as well as on ValueChanged catches typed text that the spinner
			// has not yet accepted.
			this.numericUpDown.Leave += new System.EventHandler(this.leaveEventHandler);
			this.numericUpDown.ValueChanged += new System.EventHandler(this.valueChangedEventHandler);
		}
		
		private void  valueChangedEventHandler(System.Object sender, System.EventArgs e)
		{
			commitChange();
		}
		
		private void  leaveEventHandler(System.Object sender, System.EventArgs e)
		{
			commitChange();
		}
		
		public override void  updateValue()
		{
			// The spinner shows value times scale; with scale 100, a stored 0.25 shows as 25.
			this.numericUpDown.Value = new decimal(getValue() * getScaleFactor());
		}
		
		// private functions
		
		private void  commitChange()
		{
			// Divides out the scale so the model holds unscaled values; 25 on screen with scale
			// 100 stores 0.25.
			setValue(System.Decimal.ToDouble(numericUpDown.Value) / getScaleFactor());
		}
	}
}
