/*
 * A Windows Forms panel for a fuzzy segmentation step: three sliders (volume percent, maximum
 * segment size, segment size) and a contrast table choice each push their value to a
 * FuzzySegmentationController, which the constructor creates and stores in the inherited
 * controller field. Every handler casts that field back to FuzzySegmentationController.
 * showSegmentGUI loads the controller's settings into the first group of controls.
 * showSegmentSelectionGUI shows the segment size slider, capped at the current maximum segment
 * size. setBusy locks the top-level window behind a small dialog with a cycling progress bar, and
 * a separate modal dialog hosts a DistanceControl that reads from and writes to the controller.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using lornevia.util;
using lornevia.core;
using java.lang;
namespace lornevia.application.ui.volumeprotocol
{
public class FuzzySegmentationControl : SegmentationControl
{
    /// <summary>
    /// Holds the last value passed to setBusy, so a repeated call with the same value does nothing.
    /// </summary>
    private bool isBusy = false; // whether have a busy form displayed 
    private Form busyForm = null; // a modal dialog form of

    // computer is busy computing for you, be patient 
    private Label busyMessage; // a message "busy computing attribute"
    private ProgressBar busyBar; // display progress bar
    private Button busyCancel; // cancel button 
    private Timer busyTimer; // update the display progress bar 

    /// <summary>
    /// A one-element array gives getLrmInstance a fixed object to lock on while the element itself
    /// is filled in.
    /// </summary>
    private static LocaleResourceManager[] lrm = { null }; //could be null

    /// <summary>
    /// Set in the constructor to the runtime class of this, and passed with fileBase to every
    /// string lookup, so a subclass looks up strings under its own class.
    /// </summary>
    private Class klass;
    private string fileBase =
        "lornevia.application.ui.volumeprotocol.VolumeProtocolResource";

    /// <summary>
    /// Double-checked lazy binding: the unlocked test skips the lock once the manager is bound, and
    /// the second test inside the lock stops two threads that both saw null from binding twice.
    /// </summary>
    private static LocaleResourceManager getLrmInstance()
    {
        if (lrm[0] == null)
            lock (lrm)
            {
                if (lrm[0] == null)
                {
                    lrm[0] =
                        (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
                }
            }
        return lrm[0];
    }

    private string getStringResource(string key)
    {
        string retval =
            getLrmInstance().getStringResource(klass, fileBase, key);
        return retval;
    }

	private System.Windows.Forms.Label volumePercentLabel;
	private System.Windows.Forms.Label volumePercentMinLabel;
	private System.Windows.Forms.Label volumePercentMaxLabel;
	private System.Windows.Forms.Label volumePercentCurLabel;
	private System.Windows.Forms.TrackBar volumePercentScale;
	private System.Windows.Forms.Label maxSegmentSizeLabel;
	private System.Windows.Forms.Label maxSegmentSizeMinLabel;
	private System.Windows.Forms.Label maxSegmentSizeMaxLabel;
	private System.Windows.Forms.Label maxSegmentSizeCurLabel;
	private System.Windows.Forms.TrackBar maxSegmentSizeScale;
	private System.Windows.Forms.Label segmentSizeLabel;
	private System.Windows.Forms.Label segmentSizeMinLabel;
	private System.Windows.Forms.Label segmentSizeMaxLabel;
	private System.Windows.Forms.Label segmentSizeCurLabel;
	private System.Windows.Forms.TrackBar segmentSizeScale;
    public System.Windows.Forms.Button nextButton;
	private System.Windows.Forms.Label contrastTableLabel;
    public System.Windows.Forms.ComboBox contrastTableCombo;
    public System.Windows.Forms.Button prevButton;

	/// <summary> 
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;
    public System.Windows.Forms.Button distanceButton;

    private Timer timer = null;
    private Form distanceForm;
    public DistanceControl distanceControl;

    /// <summary>
    /// The order matters: klass is set before anything can look up strings, the designer controls
    /// exist before initGUI, and controller is assigned last, so it is still null while
    /// InitializeComponent and initGUI run.
    /// </summary>
    public FuzzySegmentationControl()
        : base()
	{
		klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
		//This call is required by the Windows.Forms Designer.
		SuspendLayout();
		InitializeComponent();
		initGUI();
		ResumeLayout(false);
		this.controller = initController();
	}
	
	public override System.ComponentModel.ComponentResourceManager getResources()
	{
		return new System.ComponentModel.ComponentResourceManager(typeof(FuzzySegmentationControl));
	}

	/// <summary>
	/// Gives the new controller a reference to this control.
	/// </summary>
	private SegmentationController initController()
	{
		return new FuzzySegmentationController( this );
	}


	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing == true)
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}
	

	#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FuzzySegmentationControl));
		this.volumePercentLabel = new System.Windows.Forms.Label();
		this.volumePercentCurLabel = new System.Windows.Forms.Label();
		this.volumePercentMinLabel = new System.Windows.Forms.Label();
		this.volumePercentMaxLabel = new System.Windows.Forms.Label();
		this.volumePercentScale = new System.Windows.Forms.TrackBar();
		this.maxSegmentSizeLabel = new System.Windows.Forms.Label();
		this.maxSegmentSizeCurLabel = new System.Windows.Forms.Label();
		this.maxSegmentSizeMinLabel = new System.Windows.Forms.Label();
		this.maxSegmentSizeMaxLabel = new System.Windows.Forms.Label();
		this.maxSegmentSizeScale = new System.Windows.Forms.TrackBar();
		this.contrastTableLabel = new System.Windows.Forms.Label();
		this.contrastTableCombo = new System.Windows.Forms.ComboBox();
		this.segmentSizeLabel = new System.Windows.Forms.Label();
		this.segmentSizeCurLabel = new System.Windows.Forms.Label();
		this.segmentSizeMinLabel = new System.Windows.Forms.Label();
		this.segmentSizeMaxLabel = new System.Windows.Forms.Label();
		this.segmentSizeScale = new System.Windows.Forms.TrackBar();
		this.distanceButton = new System.Windows.Forms.Button();
		this.nextButton = new System.Windows.Forms.Button();
		this.prevButton = new System.Windows.Forms.Button();
		this.panel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.volumePercentScale)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.maxSegmentSizeScale)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.segmentSizeScale)).BeginInit();
		this.SuspendLayout();
		this.panel.Controls.Add(this.volumePercentLabel);
		this.panel.Controls.Add(this.volumePercentCurLabel);
		this.panel.Controls.Add(this.volumePercentMinLabel);
		this.panel.Controls.Add(this.volumePercentMaxLabel);
		this.panel.Controls.Add(this.volumePercentScale);
		this.panel.Controls.Add(this.maxSegmentSizeLabel);
		this.panel.Controls.Add(this.maxSegmentSizeCurLabel);
		this.panel.Controls.Add(this.maxSegmentSizeMinLabel);
		this.panel.Controls.Add(this.maxSegmentSizeMaxLabel);
		this.panel.Controls.Add(this.maxSegmentSizeScale);
		this.panel.Controls.Add(this.contrastTableLabel);
		this.panel.Controls.Add(this.contrastTableCombo);
		this.panel.Controls.Add(this.segmentSizeLabel);
		this.panel.Controls.Add(this.segmentSizeCurLabel);
		this.panel.Controls.Add(this.segmentSizeMinLabel);
		this.panel.Controls.Add(this.segmentSizeMaxLabel);
		this.panel.Controls.Add(this.segmentSizeScale);
		this.panel.Controls.Add(this.distanceButton);
		this.panel.Controls.Add(this.nextButton);
		this.panel.Controls.Add(this.prevButton);
		resources.ApplyResources(this.volumePercentLabel, "volumePercentLabel");
		this.volumePercentLabel.Name = "volumePercentLabel";
		resources.ApplyResources(this.volumePercentCurLabel, "volumePercentCurLabel");
		this.volumePercentCurLabel.Name = "volumePercentCurLabel";
		resources.ApplyResources(this.volumePercentMinLabel, "volumePercentMinLabel");
		this.volumePercentMinLabel.Name = "volumePercentMinLabel";
		resources.ApplyResources(this.volumePercentMaxLabel, "volumePercentMaxLabel");
		this.volumePercentMaxLabel.Name = "volumePercentMaxLabel";
		resources.ApplyResources(this.volumePercentScale, "volumePercentScale");
		this.volumePercentScale.Maximum = 100;
		this.volumePercentScale.Minimum = 1;
		this.volumePercentScale.Name = "volumePercentScale";
		this.volumePercentScale.TickFrequency = 10;
		this.volumePercentScale.TickStyle = System.Windows.Forms.TickStyle.Both;
		this.volumePercentScale.Value = 1;
		this.volumePercentScale.ValueChanged += new System.EventHandler(this.volumePercentChanged);
		resources.ApplyResources(this.maxSegmentSizeLabel, "maxSegmentSizeLabel");
		this.maxSegmentSizeLabel.Name = "maxSegmentSizeLabel";
		resources.ApplyResources(this.maxSegmentSizeCurLabel, "maxSegmentSizeCurLabel");
		this.maxSegmentSizeCurLabel.Name = "maxSegmentSizeCurLabel";
		resources.ApplyResources(this.maxSegmentSizeMinLabel, "maxSegmentSizeMinLabel");
		this.maxSegmentSizeMinLabel.Name = "maxSegmentSizeMinLabel";
		resources.ApplyResources(this.maxSegmentSizeMaxLabel, "maxSegmentSizeMaxLabel");
		this.maxSegmentSizeMaxLabel.Name = "maxSegmentSizeMaxLabel";
		resources.ApplyResources(this.maxSegmentSizeScale, "maxSegmentSizeScale");
		this.maxSegmentSizeScale.Maximum = 99;
		this.maxSegmentSizeScale.Minimum = 1;
		this.maxSegmentSizeScale.Name = "maxSegmentSizeScale";
		this.maxSegmentSizeScale.TickFrequency = 10;
		this.maxSegmentSizeScale.TickStyle = System.Windows.Forms.TickStyle.Both;
		this.maxSegmentSizeScale.Value = 1;
		this.maxSegmentSizeScale.ValueChanged += new System.EventHandler(this.maxSegmentSizeChanged);
		resources.ApplyResources(this.contrastTableLabel, "contrastTableLabel");
		this.contrastTableLabel.Name = "contrastTableLabel";
		resources.ApplyResources(this.contrastTableCombo, "contrastTableCombo");
        this.contrastTableCombo.Items.AddRange(new object[] {
				resources.GetString("contrastTableCombo.Items"),
				resources.GetString("contrastTableCombo.Items1")});
		this.contrastTableCombo.Name = "contrastTableCombo";
		this.contrastTableCombo.SelectedIndexChanged += new System.EventHandler(this.contrastTableSelected);
		resources.ApplyResources(this.segmentSizeLabel, "segmentSizeLabel");
		this.segmentSizeLabel.Name = "segmentSizeLabel";
		resources.ApplyResources(this.segmentSizeCurLabel, "segmentSizeCurLabel");
		this.segmentSizeCurLabel.Name = "segmentSizeCurLabel";
		resources.ApplyResources(this.segmentSizeMinLabel, "segmentSizeMinLabel");
		this.segmentSizeMinLabel.Name = "segmentSizeMinLabel";
		resources.ApplyResources(this.segmentSizeMaxLabel, "segmentSizeMaxLabel");
		this.segmentSizeMaxLabel.Name = "segmentSizeMaxLabel";
		resources.ApplyResources(this.segmentSizeScale, "segmentSizeScale");
		this.segmentSizeScale.Maximum = 99;
		this.segmentSizeScale.Minimum = 1;
		this.segmentSizeScale.Name = "segmentSizeScale";
		this.segmentSizeScale.TickFrequency = 10;
		this.segmentSizeScale.TickStyle = System.Windows.Forms.TickStyle.Both;
		this.segmentSizeScale.Value = 1;
		this.segmentSizeScale.ValueChanged += new System.EventHandler(this.segmentSizeChanged);
		resources.ApplyResources(this.distanceButton, "distanceButton");
		this.distanceButton.Name = "distanceButton";
		this.distanceButton.Click += new System.EventHandler(this.distanceSelected);
		resources.ApplyResources(this.nextButton, "nextButton");
		this.nextButton.Name = "nextButton";
		this.nextButton.Click += new System.EventHandler(this.nextSelected);
		resources.ApplyResources(this.prevButton, "prevButton");
		this.prevButton.Name = "prevButton";
		this.prevButton.Click += new System.EventHandler(this.prevSelected);
		this.Name = "FuzzySegmentationControl";
		this.panel.ResumeLayout(false);
		this.panel.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.volumePercentScale)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.maxSegmentSizeScale)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.segmentSizeScale)).EndInit();
		this.ResumeLayout(false);

	}
	#endregion

    /// <summary>
    /// Lays out the busy dialog by hand. The message sits at (10,5), the bar 5 pixels below it at
    /// y=30, and the 72-wide Cancel button is centred under the 180-wide bar at x = 10 + (180-72)/2
    /// = 64, y = 60. The client area is then 200 by 60+24+15 = 99.
    /// </summary>
    public virtual void initGUI()
    {
        // specialized form that uses the controller in this immediate package
        busyForm = new Form();
        busyForm.SuspendLayout();
        busyForm.Text = "Computing";
        busyForm.ControlBox = false;
        busyForm.FormBorderStyle = FormBorderStyle.FixedDialog;
        busyForm.TopMost = true;

        busyMessage = new Label();
        busyMessage.Text = "Computing segmentation";
        Point loc = new Point(10, 5);
        busyMessage.Location = loc;
        busyMessage.Size = new System.Drawing.Size(180, 20);
        busyForm.Controls.Add(busyMessage);

        busyBar = new ProgressBar();
        busyBar.Size = new System.Drawing.Size(180, 20);
        busyBar.Minimum = 0;
        busyBar.Maximum = 100;
        loc = new Point(10, 5 + busyMessage.Height + 5);
        busyBar.Location = loc;
        busyForm.Controls.Add(busyBar);

        busyCancel = new Button();
        busyCancel.Text = "Cancel";
        busyCancel.Size = new System.Drawing.Size(72, 24);
        loc =
            new Point(
                busyBar.Left + (busyBar.Width - busyCancel.Width) / 2,
                busyBar.Top + busyBar.Height + 10);
        busyCancel.Location = loc;
        busyForm.Controls.Add(busyCancel);

        Size size =
            new Size(
                busyBar.Width + 20,
                busyCancel.Top + busyCancel.Height + 15);
        busyForm.ClientSize = size;
        busyCancel.Click += new EventHandler(cancelBusy);
        busyForm.ResumeLayout(false);
        // The dialog is registered as owned only if the top-level control is already a Form when
        // initGUI runs. A control not yet placed in a form skips this step.
        Control parent = TopLevelControl;
        if (parent is Form)
        {
            Form owner = (Form) parent;
            owner.AddOwnedForm(busyForm);
        }
        busyTimer = new Timer();
        // Every 200 ms the bar steps by 10, so one sweep from 0 to 100 takes 11 ticks, about 2.2
        // seconds. It shows activity, not real progress.
        busyTimer.Interval = 200;
        busyTimer.Tick += new EventHandler(advanceProgressBar);
    }

    public virtual void setNextEnabled(bool enable)
    {
        nextButton.Enabled = enable;
    }

    public virtual bool getNextEnabled()
    {
        return nextButton.Enabled;
    }

    private void nextSelected(object sender, EventArgs e)
    {
        ((FuzzySegmentationController) controller).next();
    }

    private void prevSelected(object sender, EventArgs e)
    {
        ((FuzzySegmentationController) controller).previous();
    }

    /// <summary>
    /// Pushes the raw value to the controller but shows a word bucket instead of a number.
    /// </summary>
    private void volumePercentChanged(object sender, EventArgs e)
    {
        int value = volumePercentScale.Value;
        ((FuzzySegmentationController) controller).setVolumePercent(value);
        volumePercentCurLabel.Text = toVolumePercentLabel(value);
    }

    private void maxSegmentSizeChanged(object sender, EventArgs e)
    {
        ((FuzzySegmentationController) controller).setMaxSegmentSize(
            maxSegmentSizeScale.Value);
        // This slider and segmentSizeScale show their raw value as a percent, e.g. 35 becomes
        // "35%".
        maxSegmentSizeCurLabel.Text = maxSegmentSizeScale.Value + "%";
    }

    private void segmentSizeChanged(object sender, EventArgs e)
    {
        ((FuzzySegmentationController) controller).setSegmentSize(
            segmentSizeScale.Value);
        segmentSizeCurLabel.Text = segmentSizeScale.Value + "%";
    }

    /// <summary>
    /// Index 1 means the opacity map is used. Index 0, or -1 with nothing selected, means it is
    /// not. showSegmentGUI uses the same mapping in reverse.
    /// </summary>
    private void contrastTableSelected(object sender, EventArgs e)
    {
        ((FuzzySegmentationController) controller).setOpacityMapUse(
            contrastTableCombo.SelectedIndex == 1);
    }

    /// <summary>
    /// Buckets of 20: 1–19 very small, 20–39 small, 40–59 medium, 60–79 large, 80–100 very large.
    /// For example, 45 fails the tests for 20 and 40 and stops at 60, giving the medium text.
    /// </summary>
    private string toVolumePercentLabel(int volumePercent)
    {
        return volumePercent
            < 20
            ? getStringResource("VerySmallVolumePercent")
            : volumePercent < 40
            ? getStringResource("SmallVolumePercent")
            : volumePercent < 60
            ? getStringResource("MediumVolumePercent")
            : volumePercent < 80
            ? getStringResource("LargeVolumePercent")
            : getStringResource("VeryLargeVolumePercent");
    }

    /// <summary>
    /// The add-another and finish buttons are always hidden here, whatever show is. They appear
    /// only through showSegmentSelectionGUI.
    /// </summary>
    public override void showSegmentGUI(
        bool show)
    {
        base.showSegmentGUI(show);
        nextButton.Visible = show;
        distanceButton.Visible = show;
        addAnotherButton.Visible = false;
        finishButton.Visible = false;
        volumePercentLabel.Visible = show;
        volumePercentScale.Visible = show;
        volumePercentMinLabel.Visible = show;
        volumePercentMaxLabel.Visible = show;
        volumePercentCurLabel.Visible = show;
        if (show)
        {
            int percent = ((FuzzySegmentationController) controller).getVolumePercent();
            // TrackBar throws if the value falls outside 1–100. If the value differs from the
            // slider's, ValueChanged fires and volumePercentChanged sends the same number back to
            // the controller.
            volumePercentScale.Value = percent;
            volumePercentCurLabel.Text = toVolumePercentLabel(percent);
        }
        maxSegmentSizeLabel.Visible = show;
        maxSegmentSizeScale.Visible = show;
        maxSegmentSizeMinLabel.Visible = show;
        maxSegmentSizeMaxLabel.Visible = show;
        maxSegmentSizeCurLabel.Visible = show;
        if (show)
        {
            int percent = ((FuzzySegmentationController) controller).getMaxSegmentSize();
            maxSegmentSizeScale.Value = percent;
            maxSegmentSizeCurLabel.Text = percent + "%";
        }
        contrastTableLabel.Visible = show;
        contrastTableCombo.Visible = show;
        if (show)
        {
            bool opacitymapused =
                ((FuzzySegmentationController) controller).isOpacityMapUsed();
            // Setting SelectedIndex raises SelectedIndexChanged, so contrastTableSelected writes
            // the same choice back to the controller.
            contrastTableCombo.SelectedIndex = opacitymapused ? 1 : 0;
        }
    }


    /// <summary>
    /// True between showSegmentSelectionGUI(true) and showSegmentSelectionGUI(false).
    /// inSegmentSelection reports it.
    /// </summary>
    private bool inSegmentSelectionState = false;

    public virtual bool inSegmentSelection()
    {
        return inSegmentSelectionState;
    }

    /// <summary>
    /// The segment size slider is limited to the maximum segment size chosen on the other slider.
    /// For example, with a maximum of 30 and a controller value of 45, the slider and label show 30
    /// and "30%".
    /// </summary>
    public virtual void showSegmentSelectionGUI(bool show)
    {
        inSegmentSelectionState = show;
        cancelButton.Visible = show;
        addAnotherButton.Visible = show;
        finishButton.Visible = show;
        prevButton.Visible = show;
        segmentSizeLabel.Visible = show;
        segmentSizeScale.Visible = show;
        segmentSizeMinLabel.Visible = show;
        segmentSizeMaxLabel.Visible = show;
        segmentSizeCurLabel.Visible = show;
        if (show)
        {
            int max = maxSegmentSizeScale.Value;
            // Lowering Maximum below the current Value pulls Value down with it, which can raise
            // segmentSizeChanged and push the clamped size to the controller.
            segmentSizeScale.Maximum = max;
            segmentSizeMaxLabel.Text = Integer.toString(max);
            int segmentSize = ((FuzzySegmentationController) controller).getSegmentSize();
            if (segmentSize > max)
            {
                segmentSize = max;
            }
            segmentSizeScale.Value = segmentSize;
            segmentSizeCurLabel.Text = segmentSizeScale.Value + "%";
        }
    }

    /// <summary>
    /// The window is disabled before the dialog appears and re-enabled only after it is hidden, so
    /// the user never has both at once.
    /// </summary>
    public virtual void setBusy(bool busy)
    {
        if (isBusy != busy)
        {
            isBusy = busy;
            if (busy)
            {
                TopLevelControl.Enabled = false;
                busyTimer.Start();
                busyForm.Show();
            }
            else
            {
                busyForm.Hide();
                busyTimer.Stop();
                TopLevelControl.Enabled = true;
            }
        }
    }

    private void advanceProgressBar(object sender, EventArgs e)
    {
        int value = busyBar.Value;
        value += 10;
        // Wraps around: a bar at 100 would step to 110, so it resets to 0 and the sweep starts
        // again.
        if (value > 100)
        {
            value = 0;
        }
        busyBar.Value = value;
    }

    /// <summary>
    /// The handler only changes the display. It makes no call to the controller.
    /// </summary>
    private void cancelBusy(object sender, EventArgs e)
    {
        busyForm.Hide();
        busyTimer.Stop();
        // This re-enables TopLevelControl, the same window that setBusy disables. isBusy
        // stays true here, so a later setBusy(true) does nothing until setBusy(false) is called.
        TopLevelControl.Enabled = true;
    }

    /// <summary>
    /// These resource keys must match the entries in the resource file exactly, spelling included.
    /// </summary>
    public virtual void noValidSeedsMessage()
    {
        genericErrorMessage(getStringResource("NoValidSeedsError"));
    }

    public virtual void outOfMemoryMessage()
    {
        genericErrorMessage(getStringResource("OutOfMmemoryError"));
    }

    /// <summary>
    /// The box text is the localized failure message, a space, and then detail. The caption is a
    /// separate localized string.
    /// </summary>
    public virtual void genericErrorMessage(string detail)
    {
        MessageBox.Show(
            getStringResource("SegmentationFailureMessage") + " " + detail,
            getStringResource("SegmentationFailureCaption"));
    }

    /// <summary>
    /// Each click builds a new modal dialog. The DistanceControl sits at (20,20). OK goes on the
    /// left under it, and Cancel on the same row, right-aligned with the control's right edge. The
    /// client size is 20 + control width + 20 wide, and the bottom of OK plus 20 high. ShowDialog
    /// blocks until one of the buttons closes the form.
    /// </summary>
    private void distanceSelected(object sender, EventArgs e)
    {
        const int margin = 20;
        distanceForm = new Form();
        distanceForm.Text = getStringResource("DistanceFormText");
        distanceForm.Name = "distanceForm";
        distanceForm.FormBorderStyle = FormBorderStyle.FixedDialog;
        distanceForm.MinimizeBox = false;
        distanceForm.MaximizeBox = false;
        distanceForm.ControlBox = false;
        distanceForm.SuspendLayout();
        distanceForm.AutoScaleBaseSize = new System.Drawing.Size(5, 13);

        distanceControl = new DistanceControl();
        distanceControl.readFrom((FuzzySegmentationController) controller);
        Point loc = new Point(margin, margin);
        distanceControl.Location = loc;
        distanceForm.Controls.Add(distanceControl);

        Button okButton = new Button();
        okButton.Text = getStringResource("OK");
        okButton.Size = new System.Drawing.Size(30, 24);
        // Point is a value type, so changing loc here does not move distanceControl, which already
        // holds its own copy.
        loc.Y = distanceControl.Top + distanceControl.Height + margin;
        okButton.Location = loc;
        okButton.Click += new EventHandler(distanceControlOkSelected);
        distanceForm.Controls.Add(okButton);
        distanceForm.AcceptButton = okButton;

        Button distanceCancel = new Button();
        distanceCancel.Text = getStringResource("Cancel");
        distanceCancel.Size = new System.Drawing.Size(48, 24);
        distanceCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        loc.X = distanceControl.Left + distanceControl.Width - distanceCancel.Width;
        distanceCancel.Location = loc;
        distanceCancel.Click += new EventHandler(distanceControlCancelSelected);
        distanceForm.Controls.Add(distanceCancel);
        distanceForm.CancelButton = distanceCancel;

        int width = margin + distanceControl.Width + margin;
        int height = okButton.Top + okButton.Height + margin;
        distanceForm.ClientSize = new System.Drawing.Size(width, height);
        distanceForm.ResumeLayout(false);
        distanceForm.ShowDialog();
    }

    /// <summary>
    /// Only this path writes the edited distance settings back to the controller. Cancel closes the
    /// dialog and drops the edits.
    /// </summary>
    private void distanceControlOkSelected(object sender, EventArgs e)
    {
        distanceControl.writeTo((FuzzySegmentationController) controller);
        distanceControlCancelSelected(sender, e);
        distanceForm.Close();
    }

    private void distanceControlCancelSelected(object sender, EventArgs e)
    {
        distanceForm.Close();
    }
}
}
