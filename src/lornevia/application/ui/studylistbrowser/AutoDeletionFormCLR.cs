/*
 * Lets the user view and change automatic-deletion settings for a database monitor service: a
 * maximum size shown in GB, start and stop watermark percentages, and a number of last days.
 * setDefaultProperties fills the controls from stored properties when the form is built. OK
 * validates the values, asks for confirmation, stops the service, writes the values to the
 * properties and to the service's XML config file, and then starts the service again. The fields
 * maxDbSize, startInd, stopInd and lastDays hold the last saved values, and Reset puts them back
 * into the controls.
 */
using System;
using java.lang;
using java.text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using lornevia.application.core.utilities;

using lornevia.util;
using lornevia.core;
using lornevia.application.data.utilities;
using lornevia.application.services.iap;

namespace lornevia.application.ui.studylistbrowser
{
	public partial class AutoDeletionFormCLR : System.Windows.Forms.Form
	{
		private readonly lornevia.application.core.interfaces.Logger logger;

    private System.Windows.Forms.Label labelMaxDBSize;
		private System.Windows.Forms.TextBox textBoxMaxDBSize;
		private System.Windows.Forms.Label labelStop;
    private System.Windows.Forms.TextBox textBoxStop;
    private System.Windows.Forms.Label labelStart;
    private System.Windows.Forms.TextBox textBoxStart;
    private System.Windows.Forms.ComboBox comboBoxStart;
    private System.Windows.Forms.ComboBox comboBoxStop;
    private System.Windows.Forms.Label labelDoNotDelete;
    private System.Windows.Forms.TextBox textBoxDays;
    private System.Windows.Forms.Label labelDays;
    private System.Windows.Forms.CheckBox checkBoxLastDays;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonReset;
    private System.Windows.Forms.Label labelStopFull;
    private System.Windows.Forms.Label labelStartFull;

		/// <summary>
		/// One-element array shared by every instance; it holds the lazily created
		/// LocaleResourceManager and is also the lock object in getLrmInstance.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
    private java.lang.Class klass;
    private string fileBase = "lornevia.application.ui.studylistbrowser.StudyListResource";
    /// <summary>
    /// Saved maximum size in GB as a two-decimal string; OK compares the new formatted value
    /// against it, and Reset restores it.
    /// </summary>
    private string maxDbSize;
    /// <summary>
    /// Updated only after a confirmed OK, so Reset returns the combos to the last saved choices.
    /// </summary>
    private int startInd;
    private int stopInd;
    /// <summary>
    /// Remembered across toggles of the check box, so unchecking and rechecking brings back the
    /// last number typed.
    /// </summary>
    private int lastDays;
    private static DecimalFormat dFormatter = new DecimalFormat("0.00");
    /// <summary>
    /// The confirmed OK path calls this whenever the size changed, so it must be set before then.
    /// </summary>
    private DbUsageMonitor dbUsageMonitor;
    private System.ComponentModel.IContainer components = null;

		public AutoDeletionFormCLR()
		{
			klass = java.lang.Class.FromType(this.GetType());

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

      // Runs after InitializeComponent because it writes into the controls that method creates.
      setDefaultProperties();

      logger = lornevia.application.core.utilities.Log.getLogger(this);
		}

		public virtual void setDbUsageMonitor( DbUsageMonitor dbUsageMonitor)
		{
			this.dbUsageMonitor = dbUsageMonitor;
		}

		private string getStringResource(string key)
		{
			string strRes = getLrmInstance().getStringResource(klass,
				fileBase, key);
			return strRes;
		}

		/// <summary>
		/// Double-checked locking: the outer test skips the lock once the manager exists, and the
		/// inner test keeps two threads that both saw null from binding it twice.
		/// </summary>
		private static LocaleResourceManager getLrmInstance()
		{
			if (lrm[0] == null)
				lock (lrm)
					if (lrm[0] == null)
						lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");

			return lrm[0];
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
      if( disposing && ( components != null ) )
        components.Dispose();
			base.Dispose( disposing );
		}

    private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoDeletionFormCLR));
      this.labelMaxDBSize = new System.Windows.Forms.Label();
      this.textBoxMaxDBSize = new System.Windows.Forms.TextBox();
      this.labelStop = new System.Windows.Forms.Label();
      this.textBoxStop = new System.Windows.Forms.TextBox();
      this.labelStart = new System.Windows.Forms.Label();
      this.textBoxStart = new System.Windows.Forms.TextBox();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonReset = new System.Windows.Forms.Button();
      this.labelStopFull = new System.Windows.Forms.Label();
      this.labelStartFull = new System.Windows.Forms.Label();
      this.comboBoxStart = new System.Windows.Forms.ComboBox();
      this.comboBoxStop = new System.Windows.Forms.ComboBox();
      this.labelDoNotDelete = new System.Windows.Forms.Label();
      this.textBoxDays = new System.Windows.Forms.TextBox();
      this.labelDays = new System.Windows.Forms.Label();
      this.checkBoxLastDays = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // labelMaxDBSize
      // 
      resources.ApplyResources(this.labelMaxDBSize, "labelMaxDBSize");
      this.labelMaxDBSize.Name = "labelMaxDBSize";
      // 
      // textBoxMaxDBSize
      // 
      resources.ApplyResources(this.textBoxMaxDBSize, "textBoxMaxDBSize");
      this.textBoxMaxDBSize.Name = "textBoxMaxDBSize";
      // 
      // labelStop
      // 
      resources.ApplyResources(this.labelStop, "labelStop");
      this.labelStop.Name = "labelStop";
      // 
      // textBoxStop
      // 
      resources.ApplyResources(this.textBoxStop, "textBoxStop");
      this.textBoxStop.Name = "textBoxStop";
      // 
      // labelStart
      // 
      resources.ApplyResources(this.labelStart, "labelStart");
      this.labelStart.Name = "labelStart";
      // 
      // textBoxStart
      // 
      resources.ApplyResources(this.textBoxStart, "textBoxStart");
      this.textBoxStart.Name = "textBoxStart";
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonReset
      // 
      resources.ApplyResources(this.buttonReset, "buttonReset");
      this.buttonReset.Name = "buttonReset";
      this.buttonReset.UseVisualStyleBackColor = true;
      this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
      // 
      // labelStopFull
      // 
      resources.ApplyResources(this.labelStopFull, "labelStopFull");
      this.labelStopFull.Name = "labelStopFull";
      // 
      // labelStartFull
      // 
      resources.ApplyResources(this.labelStartFull, "labelStartFull");
      this.labelStartFull.Name = "labelStartFull";
      // 
      // comboBoxStart
      // 
      this.comboBoxStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxStart.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxStart, "comboBoxStart");
      this.comboBoxStart.Name = "comboBoxStart";
      // 
      // comboBoxStop
      // 
      this.comboBoxStop.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxStop.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxStop, "comboBoxStop");
      this.comboBoxStop.Name = "comboBoxStop";
      // 
      // labelDoNotDelete
      // 
      resources.ApplyResources(this.labelDoNotDelete, "labelDoNotDelete");
      this.labelDoNotDelete.Name = "labelDoNotDelete";
      // 
      // textBoxDays
      // 
      resources.ApplyResources(this.textBoxDays, "textBoxDays");
      this.textBoxDays.Name = "textBoxDays";
      // 
      // labelDays
      // 
      resources.ApplyResources(this.labelDays, "labelDays");
      this.labelDays.Name = "labelDays";
      // 
      // checkBoxLastDays
      // 
      resources.ApplyResources(this.checkBoxLastDays, "checkBoxLastDays");
      this.checkBoxLastDays.Name = "checkBoxLastDays";
      this.checkBoxLastDays.CheckedChanged += new System.EventHandler(this.checkBoxLastDays_CheckedChanged);
      // 
      // AutoDeletionFormCLR
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.comboBoxStop);
      this.Controls.Add(this.comboBoxStart);
      this.Controls.Add(this.labelStartFull);
      this.Controls.Add(this.labelStopFull);
      this.Controls.Add(this.labelMaxDBSize);
      this.Controls.Add(this.textBoxMaxDBSize);
      this.Controls.Add(this.labelStop);
      this.Controls.Add(this.labelStart);
      this.Controls.Add(this.labelDoNotDelete);
      this.Controls.Add(this.checkBoxLastDays);
      this.Controls.Add(this.textBoxDays);
      this.Controls.Add(this.labelDays);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.buttonReset);
      this.Controls.Add(this.buttonCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Name = "AutoDeletionFormCLR";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.ResumeLayout(false);
      this.PerformLayout();

		}
    
    /// <summary>
    /// Size is stored in MB with a default of 2000; 2000 / 1024 = 1.953125, which is shown as
    /// "1.95".
    /// </summary>
    private void setDefaultProperties()
    {
      string maxDbSizeStr = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(IAPMgr)),
              "DbMaxSizeInMB", "2000");
      double valueInMB = java.lang.Double.parseDouble(maxDbSizeStr);
      double valueInGB = valueInMB / 1024;
      maxDbSize = dFormatter.format(valueInGB);
      textBoxMaxDBSize.Text = maxDbSize;

      string lastDaysStr = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)), "DbsLastDays", "0");
      lastDays = Integer.parseInt(lastDaysStr);
      textBoxDays.Text = lastDaysStr;
      checkBoxLastDays.Checked = (lastDays > 0);

      string[] watermarks = { "10", "20", "30", "40", "50", "60", "70", "80", "90" };
      comboBoxStart.Items.AddRange(watermarks);
      comboBoxStop.Items.AddRange(watermarks);

      string current = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)), "DbsHighWatermarkPercent");
      // An unmatched high watermark falls back to the last item, "90", and an unmatched low one
      // falls back to the item before it, "80", so stop stays under start.
      startInd = watermarks.Length - 1;
      for (int i = 0; i < watermarks.Length; ++i)
      {
        if (watermarks[i].Equals(current))
        {
          startInd = i; 
          break;
        }
      }
      current = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)), "DbsLowWatermarkPercent");
      stopInd = watermarks.Length - 2;
      for (int i = 0; i < watermarks.Length; ++i)
      {
        if (watermarks[i].Equals(current))
        {
          stopInd = i; 
          break;
        }
      }
      comboBoxStart.SelectedIndex = startInd;
      comboBoxStop.SelectedIndex = stopInd;
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Nothing is saved if the user answers No. After confirmation, the saved-value fields are
    /// updated before restartDbsMonitorService, which reads maxDbSize and lastDays from them.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
      if (!validParameters())
        return;

      // confirmation dialog
      string q = getStringResource("SaveChangesQuestion");
      string t = getStringResource("AutoDeletionConfirmation");
      if (DialogResult.Yes.Equals(MessageBox.Show(this, q, t, MessageBoxButtons.YesNo)))
      {
        double valueInGB = System.Double.Parse(textBoxMaxDBSize.Text.Trim());
        string maxDbSizeG = dFormatter.format(valueInGB);
        // Compares two-decimal strings, so typing 1.951 when 1.95 is saved counts as unchanged;
        // otherwise the monitor gets MB, for example 1.5 GB gives 1536.
        if (!maxDbSize.Equals(maxDbSizeG))
        {
          maxDbSize = maxDbSizeG;
          dbUsageMonitor.updateMaxVolSize(valueInGB * 1024);
        }
        startInd = comboBoxStart.SelectedIndex;
        stopInd = comboBoxStop.SelectedIndex;
        lastDays = Integer.parseInt(textBoxDays.Text.Trim());
        restartDbsMonitorService();
        Close();
      }
    }

    /// <summary>
    /// Short-circuit evaluation shows at most one message, for the first failing check in the order
    /// size, watermarks, days.
    /// </summary>
    private bool validParameters()
    {
      return validDbSize() && validWatermarks() && validLastDays();
    }

    /// <summary>The maximum size must be a positive number of GB.</summary>
    private bool validDbSize()
    {
      double size;
      if (!System.Double.TryParse(textBoxMaxDBSize.Text.Trim(), out size) || size <= 0)
      {
        MessageBox.Show(this, getStringResource("InvalidDbSize"), getStringResource("AutoDeletionTitle"), MessageBoxButtons.OK);
        return false;
      }
      return true;
    }

    /// <summary>With deletion by age on, the number of days must be a positive whole number.</summary>
    private bool validLastDays()
    {
      int days;
      if (checkBoxLastDays.Checked && (!System.Int32.TryParse(textBoxDays.Text.Trim(), out days) || days <= 0))
      {
        MessageBox.Show(this, getStringResource("InvalidLastDays"), getStringResource("AutoDeletionTitle"), MessageBoxButtons.OK);
        return false;
      }
      return true;
    }

    private bool validWatermarks()
    {
      int stopVal = Integer.parseInt(comboBoxStop.SelectedItem.ToString());
      int startVal = Integer.parseInt(comboBoxStart.SelectedItem.ToString());
      // Stop must be strictly below start; start 80 with stop 80 is rejected.
      if (stopVal >= startVal)
      {
        string q = getStringResource("InvalidWatermarks");
        string t = getStringResource("AutoDeletionTitle");
        MessageBox.Show(this, q, t, MessageBoxButtons.OK);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Size and watermarks come from the saved fields, but the day count is read again from the
    /// stored property, where 0 leaves the box unchecked.
    /// </summary>
    private void buttonReset_Click(object sender, EventArgs e)
    {
      textBoxMaxDBSize.Text = maxDbSize;
      comboBoxStart.SelectedIndex = startInd;
      comboBoxStop.SelectedIndex = stopInd;

      string lastDaysStr = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)), "DbsLastDays", "0");
      lastDays = Integer.parseInt(lastDaysStr);
      textBoxDays.Text = lastDaysStr;
      checkBoxLastDays.Checked = (lastDays > 0);
    }

    /// <summary>
    /// A nonzero result from stopping or starting the service is only logged. When the config file
    /// is absent, the method returns after the stop, before updateServiceConfiguration and
    /// startService run.
    /// </summary>
    private void restartDbsMonitorService()
    {
      string serviceName = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)), "DbsServiceName", "DbsMonitorService");
      // stop the service
      int error = DbsMonitorInstallUtil.stopService(serviceName);
      if (error != 0)
      {
        logger.error("Failed to stop DbsMonitor service.");
      }
      // update configuration
      string configFileName = Locator.getApplicationPath() + java.io.File.separator
              + "lornevia.DbsMonitorService.exe.config";
      java.io.File configFile = new java.io.File(configFileName);

      if (!configFile.exists())
      {
        logger.debug("DbsMonitorService is missing configuration file:" + configFileName);
        return;
      }
      updateServiceConfiguration(configFileName);
      // restart the service
      error = DbsMonitorInstallUtil.startService(serviceName);
      if (error != 0)
      {
        logger.error("Failed to start DbsMonitor service.");
      }
      
    }

    /// <summary>
    /// Each value goes through both setProperty and setInstallProperty and then into the config
    /// file. Watermarks are written as byte counts of the maximum size: 1.95 GB at 80% is 1.56 GB,
    /// rounded to 1597 MB, which gives 1597 × 1048576 = 1674575872 bytes.
    /// </summary>
    private void updateServiceConfiguration(string configFileName)
    {
      // Uses the saved two-decimal size rather than the text box: 1.95 × 1024 = 1996.8, which
      // rounds to 1997 MB.
      double valueInGB = System.Double.Parse(maxDbSize);
      string valueInMB = "" + gbToMb(valueInGB);

      DbsMonitorInstallUtil.setProperty(java.lang.Class.FromType(typeof(IAPMgr)),
              "DbMaxSizeInMB", valueInMB);
      DbsMonitorInstallUtil.setInstallProperty(java.lang.Class.FromType(typeof(IAPMgr)),
                   "DbMaxSizeInMB", valueInMB);

      DbsMonitorInstallUtil.setProperty(java.lang.Class.FromType(typeof(Root)), "DbsLastDays", "" + lastDays);
      DbsMonitorInstallUtil.setInstallProperty(java.lang.Class.FromType(typeof(Root)), "DbsLastDays", "" + lastDays);

      // DBS Monitor service stores values in DBSMonitorService.exe.config.
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.Load(configFileName);

      int current = Integer.parseInt(comboBoxStop.SelectedItem.ToString());
      DbsMonitorInstallUtil.setProperty(java.lang.Class.FromType(typeof(Root)), 
        "DbsLowWatermarkPercent", "" + current);
      DbsMonitorInstallUtil.setInstallProperty(java.lang.Class.FromType(typeof(Root)), 
        "DbsLowWatermarkPercent", "" + current);
      long lowWaterMark = gbToBytes(valueInGB * current /100);

      current = Integer.parseInt(comboBoxStart.SelectedItem.ToString());
      DbsMonitorInstallUtil.setProperty(java.lang.Class.FromType(typeof(Root)), 
        "DbsHighWatermarkPercent", "" + current);
      DbsMonitorInstallUtil.setInstallProperty(java.lang.Class.FromType(typeof(Root)), 
        "DbsHighWatermarkPercent", "" + current);
      long highWaterMark = gbToBytes(valueInGB * current /100);

      setConfigParameter(doc, "DbMaxSizeInMB", valueInMB);
      setConfigParameter(doc, "LowWatermark", "" + lowWaterMark);
      setConfigParameter(doc, "HighWatermark", "" + highWaterMark);
      setConfigParameter(doc, "LastDays", "" + lastDays);
      
      doc.Save(configFileName);
    }

    private long gbToMb(double valueInGB)
    {
      return java.lang.Math.round(valueInGB * 1024);
    }

    /// <summary>
    /// Rounds to whole MB first, so every byte count is a multiple of 1048576.
    /// </summary>
    private long gbToBytes(double valueInGB)
    {
      return mbToBytes(gbToMb(valueInGB));
    }

    private long mbToBytes(double valueInMB)
    {
      return java.lang.Math.round(1048576 * valueInMB);
    }

    /// <summary>
    /// Sets the value attribute on the first add element whose key matches; if no element matches,
    /// the document is left unchanged. A null value is written as an empty string.
    /// </summary>
    private void setConfigParameter(XmlDocument doc, string key, string value)
    {
      if (doc == null || string.IsNullOrEmpty(key))
        return;
      if (value == null)
        value = "";

      XmlElement pacsNode = (XmlElement)doc.SelectSingleNode(".//add[@key='" + key + "']");
      if (pacsNode != null)
      {
        pacsNode.SetAttribute("value", value);
      }
    }
    /// <summary>
    /// Checking restores the remembered day count, or 1 if it was not positive. Unchecking keeps
    /// the typed number, or the old one if the text is not numeric, and shows "0", which OK then
    /// saves.
    /// </summary>
    private void checkBoxLastDays_CheckedChanged(object sender, EventArgs e)
    {
      if (checkBoxLastDays.Checked)
      {
        textBoxDays.Enabled = true;
        if (lastDays <= 0)
          lastDays = 1;
        textBoxDays.Text = "" + lastDays;
      }
      else
      {
        textBoxDays.Enabled = false;
        try
        {
          lastDays = Integer.parseInt(textBoxDays.Text.Trim());
        }
        catch (NumberFormatException)
        {
        }
        textBoxDays.Text = "0";
      }
    }
	}
}
