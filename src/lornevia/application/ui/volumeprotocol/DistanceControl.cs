/*
 * Lets the user pick a distance weight type (none, Euclidean or path length) and set its weights
 * with track bars, and copies these settings to and from a FuzzySegmentationController. readFrom
 * and writeTo convert between controller doubles and integer track bar positions by the factor
 * scale, and both map the radio buttons to the strings PATH_LENGTH, EUCLIDEAN and NONE. Radio
 * changes enable only the bars of the selected metric, and scrolling shows the current weight in
 * each bar's tooltip.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using java.lang;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;

namespace lornevia.application.ui.volumeprotocol
{
	/// <summary>
	/// GUI for the fuzzy segmantation settings
	/// </summary>
	public class DistanceControl: System.Windows.Forms.UserControl
	{
		
		#region GUI variables
		private System.Windows.Forms.RadioButton euclideanRadio;
		private System.Windows.Forms.Label l;
		private System.Windows.Forms.Label lMin;
		private System.Windows.Forms.Label lMax;
		private System.Windows.Forms.TrackBar lScale;
		private System.Windows.Forms.Label p;
		private System.Windows.Forms.TrackBar pScale;
		private System.Windows.Forms.Label pMax;
		private System.Windows.Forms.Label pMin;
		private System.Windows.Forms.TrackBar hScale;
		private System.Windows.Forms.Label hMax;
		private System.Windows.Forms.Label hMin;
		private System.Windows.Forms.Label h;
		private System.Windows.Forms.RadioButton pathRadio;
		private System.Windows.Forms.TrackBar pathScale;
		private System.Windows.Forms.Label pathMax;
		private System.Windows.Forms.Label pathMin;
		private System.Windows.Forms.RadioButton noneRadio;
		public ToolTip toolTip;
		#endregion
		
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// Scaling coeficient used to transfer between GUI values and actual values
		/// </summary>
		private const double scale = 100;
		
		public DistanceControl()
		{
			this.InitializeComponent();
			this.initGUI();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if(components != null)
                    components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
        /// <summary>
        /// Each track bar has a maximum of 100 and reports Scroll to scaleChanged, each radio
        /// button reports CheckedChanged to weightTypeSelected, and noneRadio starts checked.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DistanceControl));
			this.euclideanRadio = new System.Windows.Forms.RadioButton();
			this.l = new System.Windows.Forms.Label();
			this.lMin = new System.Windows.Forms.Label();
			this.lMax = new System.Windows.Forms.Label();
			this.lScale = new System.Windows.Forms.TrackBar();
			this.p = new System.Windows.Forms.Label();
			this.pScale = new System.Windows.Forms.TrackBar();
			this.pMax = new System.Windows.Forms.Label();
			this.pMin = new System.Windows.Forms.Label();
			this.hScale = new System.Windows.Forms.TrackBar();
			this.hMax = new System.Windows.Forms.Label();
			this.hMin = new System.Windows.Forms.Label();
			this.h = new System.Windows.Forms.Label();
			this.pathRadio = new System.Windows.Forms.RadioButton();
			this.pathScale = new System.Windows.Forms.TrackBar();
			this.pathMax = new System.Windows.Forms.Label();
			this.pathMin = new System.Windows.Forms.Label();
			this.noneRadio = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.lScale)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pScale)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.hScale)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pathScale)).BeginInit();
			this.SuspendLayout();
			// 
			// euclideanRadio
			// 
			resources.ApplyResources(this.euclideanRadio, "euclideanRadio");
			this.euclideanRadio.Name = "euclideanRadio";
			this.euclideanRadio.CheckedChanged += new System.EventHandler(this.weightTypeSelected);
			// 
			// l
			// 
			resources.ApplyResources(this.l, "l");
			this.l.Name = "l";
			// 
			// lMin
			// 
			resources.ApplyResources(this.lMin, "lMin");
			this.lMin.Name = "lMin";
			// 
			// lMax
			// 
			resources.ApplyResources(this.lMax, "lMax");
			this.lMax.Name = "lMax";
			// 
			// lScale
			// 
			resources.ApplyResources(this.lScale, "lScale");
			this.lScale.Maximum = 100;
			this.lScale.Name = "lScale";
			this.lScale.TickFrequency = 10;
			this.lScale.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.lScale.Scroll += new System.EventHandler(this.scaleChanged);
			// 
			// p
			// 
			resources.ApplyResources(this.p, "p");
			this.p.Name = "p";
			// 
			// pScale
			// 
			resources.ApplyResources(this.pScale, "pScale");
			this.pScale.Maximum = 100;
			this.pScale.Name = "pScale";
			this.pScale.TickFrequency = 10;
			this.pScale.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.pScale.Scroll += new System.EventHandler(this.scaleChanged);
			// 
			// pMax
			// 
			resources.ApplyResources(this.pMax, "pMax");
			this.pMax.Name = "pMax";
			// 
			// pMin
			// 
			resources.ApplyResources(this.pMin, "pMin");
			this.pMin.Name = "pMin";
			// 
			// hScale
			// 
			resources.ApplyResources(this.hScale, "hScale");
			this.hScale.Maximum = 100;
			this.hScale.Name = "hScale";
			this.hScale.TickFrequency = 10;
			this.hScale.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.hScale.Scroll += new System.EventHandler(this.scaleChanged);
			// 
			// hMax
			// 
			resources.ApplyResources(this.hMax, "hMax");
			this.hMax.Name = "hMax";
			// 
			// hMin
			// 
			resources.ApplyResources(this.hMin, "hMin");
			this.hMin.Name = "hMin";
			// 
			// h
			// 
			resources.ApplyResources(this.h, "h");
			this.h.Name = "h";
			// 
			// pathRadio
			// 
			resources.ApplyResources(this.pathRadio, "pathRadio");
			this.pathRadio.Name = "pathRadio";
			this.pathRadio.CheckedChanged += new System.EventHandler(this.weightTypeSelected);
			// 
			// pathScale
			// 
			resources.ApplyResources(this.pathScale, "pathScale");
			this.pathScale.Maximum = 100;
			this.pathScale.Name = "pathScale";
			this.pathScale.TickFrequency = 10;
			this.pathScale.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.pathScale.Scroll += new System.EventHandler(this.scaleChanged);
			// 
			// pathMax
			// 
			resources.ApplyResources(this.pathMax, "pathMax");
			this.pathMax.Name = "pathMax";
			// 
			// pathMin
			// 
			resources.ApplyResources(this.pathMin, "pathMin");
			this.pathMin.Name = "pathMin";
			// 
			// noneRadio
			// 
			this.noneRadio.Checked = true;
			resources.ApplyResources(this.noneRadio, "noneRadio");
			this.noneRadio.Name = "noneRadio";
			this.noneRadio.TabStop = true;
			this.noneRadio.CheckedChanged += new System.EventHandler(this.weightTypeSelected);
			// 
			// DistanceControl
			// 
			this.Controls.Add(this.noneRadio);
			this.Controls.Add(this.pathScale);
			this.Controls.Add(this.pathMax);
			this.Controls.Add(this.pathMin);
			this.Controls.Add(this.pathRadio);
			this.Controls.Add(this.hScale);
			this.Controls.Add(this.hMax);
			this.Controls.Add(this.hMin);
			this.Controls.Add(this.h);
			this.Controls.Add(this.pScale);
			this.Controls.Add(this.pMax);
			this.Controls.Add(this.pMin);
			this.Controls.Add(this.p);
			this.Controls.Add(this.lScale);
			this.Controls.Add(this.lMax);
			this.Controls.Add(this.lMin);
			this.Controls.Add(this.l);
			this.Controls.Add(this.euclideanRadio);
			this.Name = "DistanceControl";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.lScale)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pScale)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.hScale)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pathScale)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion

		/// <summary>
		/// Adds tooltips with text-interpretation of track bars
		/// </summary>
		private void initGUI()
		{
			// The initial text 0 matches the bars' starting positions; scaleChanged and readFrom
			// replace it later.
			this.toolTip = new ToolTip();
			this.toolTip.SetToolTip(this.lScale, "0");
			this.toolTip.SetToolTip(this.pScale, "0");
			this.toolTip.SetToolTip(this.hScale, "0");
			this.toolTip.SetToolTip(this.pathScale, "0");
		}

		/// <summary>
		/// Enables/disables the track bars if their distance metric is not used.
		/// </summary>
		private void enableScales()
		{
			// The three Euclidean bars follow euclideanRadio and the path bar follows pathRadio,
			// so with noneRadio checked all four are disabled.
			this.lScale.Enabled = euclideanRadio.Checked;
			this.pScale.Enabled = euclideanRadio.Checked;
			this.hScale.Enabled = euclideanRadio.Checked;
			this.pathScale.Enabled = pathRadio.Checked;
		}

		/// <summary>
		/// Disables all unchecked track bars
		/// </summary>
		private void weightTypeSelected(object sender, System.EventArgs e)
		{
			// Runs for both the radio being checked and the one being unchecked; enableScales
			// reads the current states each time.
			this.enableScales();
		}

		/// <summary>
		/// Updates the mouse hints for the track bars
		/// </summary>
		private void scaleChanged(object sender, System.EventArgs e)
		{
			// The position is divided by scale, so a bar at 25 shows 0.25.
			double value = ((TrackBar)sender).Value;
			this.toolTip.SetToolTip((Control)sender, java.lang.Double.toString(value / scale));
		}

		/// <summary>
		/// Dumps the setting from the controller into this GUI.
		/// </summary>
		public virtual void  readFrom(FuzzySegmentationController controller)
		{
			// Any value other than PATH_LENGTH or EUCLIDEAN, compared case-insensitively, selects
			// noneRadio.
			string weightType = controller.getDistanceWeightType();
			if (StringImpl.equalsIgnoreCase(weightType, "PATH_LENGTH"))
			{
				pathRadio.Checked = true;
			}
			else if (StringImpl.equalsIgnoreCase(weightType, "EUCLIDEAN"))
			{
				euclideanRadio.Checked = true;
			}
			else
			{
				noneRadio.Checked = true;
			}

			double[] euclideanWeight = controller.getEuclideanWeight();
			// Weights are multiplied by scale to become positions, so 0.5 gives 50; the array must
			// hold at least three entries, and a position outside the bar's range makes the
			// TrackBar throw.
			this.lScale.Value = Utilities.doubleToInt(euclideanWeight[0] * scale);
			this.pScale.Value = Utilities.doubleToInt(euclideanWeight[1] * scale);
			this.hScale.Value = Utilities.doubleToInt(euclideanWeight[2] * scale);

			// Tooltips are built from the stored positions, so they show the weight as converted
			// to the bar, which is what writeTo sends back.
			this.toolTip.SetToolTip(this.lScale, java.lang.Double.toString(this.lScale.Value / scale));
			this.toolTip.SetToolTip(this.pScale, java.lang.Double.toString(this.pScale.Value / scale));
			this.toolTip.SetToolTip(this.hScale, java.lang.Double.toString(this.hScale.Value / scale));

			double pathLengthWeight = controller.getPathLengthWeight();
			this.pathScale.Value = Utilities.doubleToInt(pathLengthWeight * scale);
			this.toolTip.SetToolTip(this.pathScale, java.lang.Double.toString(this.pathScale.Value / scale));

			// Setting Checked above fires weightTypeSelected only if the radio's state changes;
			// this call also covers an unchanged radio.
			this.enableScales();
		}

		/// <summary>
		/// Dumps the setting of this GUI to the controller
		/// </summary>
		public virtual void  writeTo(FuzzySegmentationController controller)
		{
			// Checks in the same order as readFrom, so the radio state maps to exactly one type
			// string.
			if (pathRadio.Checked)
			{
				controller.setDistanceWeightType("PATH_LENGTH");
			}
			else if (euclideanRadio.Checked)
			{
				controller.setDistanceWeightType("EUCLIDEAN");
			}
			else
			{
				controller.setDistanceWeightType("NONE");
			}
			double[] euclideanWeight = new double[3];
			// Because scale is a double, the int positions are divided without truncation:
			// position 40 gives 0.4.
			euclideanWeight[0] = this.lScale.Value / scale;
			euclideanWeight[1] = this.pScale.Value / scale;
			euclideanWeight[2] = this.hScale.Value / scale;
			controller.setEuclideanWeight(euclideanWeight);

			double pathLengthWeight = this.pathScale.Value / scale;
			// All weights are written whatever type is selected, so the values of disabled bars
			// are kept too.
			controller.setPathLengthWeight(pathLengthWeight);
		}

		private void pathScale_Scroll(object sender, System.EventArgs e)
		{

		}
	}
}
