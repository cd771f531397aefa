/*
 * Dialog that lets the user start and stop cine playback, choose what happens at the end of the
 * frames (loop, yoyo or stick) and set the frame rate with a track bar. Each user action is
 * forwarded to the CineControlCore, and the dialog registers itself with that core through setUi.
 * The core's state is read back into the controls on Load and in updateBtnStates. The dialog owns
 * a WinForms timer whose ticks go straight to the core, and the public timer methods let other
 * code start, stop and retime it.
 */
using System ;
using System.ComponentModel ;
using System.Windows.Forms ;

namespace lornevia.application.imaging.utilities
{
  public class CineDialogCLR : System.Windows.Forms.Form, CineControl
  {
    public CineDialogCLR(System.Windows.Forms.Form parent, CineControlCore cineCore)
    {
      this.Owner = parent;
      this.componentsModel = new System.ComponentModel.Container();
      //
      // forwardTimer
      //
      this.forwardTimer = new System.Windows.Forms.Timer(this.componentsModel);
      double cineFps = 14.5;
      // Three ticks per frame at 14.5 frames per second: 1000 / 43.5 is about 22.99, which the
      // cast truncates to 22 ms.
      this.forwardTimer.Interval = (int)(1.0 / (cineFps * 3) * 1000);
      forwardTimer.Tick += new System.EventHandler(forwardTimer_Tick);

      core = cineCore;
      core.setUi(this);
      InitializeComponent();
    }

    public virtual CineControlCore getCineCore()
    {
      return core;
    }

    public virtual void setCineCore(CineControlCore newCore)
    {
      this.core = newCore;
      core.setUi(this);
    }

    protected override void Dispose(bool disposing)
    {
      stopCine();
      base.Dispose(disposing);
    }

    private System.Windows.Forms.Timer forwardTimer;
    private System.ComponentModel.IContainer componentsModel;
    private CineControlCore core = null;
    private System.Windows.Forms.RadioButton cineStop;
    private System.Windows.Forms.RadioButton cinePlay;
    private System.Windows.Forms.RadioButton cineStick;
    private System.Windows.Forms.RadioButton cineYoyo;
    private System.Windows.Forms.TrackBar cineTrackBar;
    private System.Windows.Forms.RadioButton cineLoop;
    private System.Windows.Forms.Panel playStatusPanel;
    private System.Windows.Forms.Panel endPolicyPanel;
    private System.ComponentModel.Container components = null;

    public virtual void stopTimer()
    {
      forwardTimer.Stop();
    }

    public virtual void set_Visible(bool show)
    {
      // Only hiding a visible dialog stops playback; showing it never touches the core.
      if (show == false && this.Visible) stopCine();
      base.Visible = show;
    }

    public virtual void startTimer()
    {
      forwardTimer.Start();
    }

    public virtual void setTimerInterval(int interval)
    {
      forwardTimer.Interval = interval;
    }

    public virtual bool getTimerEnabled()
    {
      return forwardTimer.Enabled;
    }

    private void forwardTimer_Tick(object sender, System.EventArgs e)
    {
      core.handleForwardTimerTick();
    }
    /// <summary>
    /// Stop and Play share one panel and Loop, Yoyo and Stick another, so each panel is its own
    /// radio group. Stop and Loop are checked before their handlers are attached, so these defaults
    /// send nothing to the core.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = 
        new System.ComponentModel.ComponentResourceManager(typeof(CineDialogCLR));
      this.cineTrackBar = new System.Windows.Forms.TrackBar();
      this.cineStop = new System.Windows.Forms.RadioButton();
      this.cinePlay = new System.Windows.Forms.RadioButton();
      this.cineYoyo = new System.Windows.Forms.RadioButton();
      this.cineStick = new System.Windows.Forms.RadioButton();
      this.cineLoop = new System.Windows.Forms.RadioButton();
      this.playStatusPanel = new System.Windows.Forms.Panel();
      this.endPolicyPanel = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.cineTrackBar)).BeginInit();
      this.playStatusPanel.SuspendLayout();
      this.endPolicyPanel.SuspendLayout();
      this.SuspendLayout();
      //
      // cineTrackBar
      //
      resources.ApplyResources(this.cineTrackBar, "cineTrackBar");
      this.cineTrackBar.Name = "cineTrackBar";
      this.cineTrackBar.Scroll += new System.EventHandler(this.cineTrackBar_Scroll);
      //
      // cineStop
      //
      resources.ApplyResources(this.cineStop, "cineStop");
      this.cineStop.Checked = true;
      this.cineStop.Name = "cineStop";
      this.cineStop.TabStop = true;
      this.cineStop.CheckedChanged += new System.EventHandler(this.cineStop_CheckedChanged);
      //
      // cinePlay
      //
      resources.ApplyResources(this.cinePlay, "cinePlay");
      this.cinePlay.Name = "cinePlay";
      this.cinePlay.CheckedChanged += new System.EventHandler(this.cinePlay_CheckedChanged);
      //
      // cineYoyo
      //
      resources.ApplyResources(this.cineYoyo, "cineYoyo");
      this.cineYoyo.Name = "cineYoyo";
      this.cineYoyo.CheckedChanged += new System.EventHandler(this.cineYoYo_CheckedChanged);
      //
      // cineStick
      //
      resources.ApplyResources(this.cineStick, "cineStick");
      this.cineStick.Name = "cineStick";
      this.cineStick.CheckedChanged += new System.EventHandler(this.cineStick_CheckedChanged);
      //
      // cineLoop
      //
      resources.ApplyResources(this.cineLoop, "cineLoop");
      this.cineLoop.Checked = true;
      this.cineLoop.Name = "cineLoop";
      this.cineLoop.TabStop = true;
      this.cineLoop.CheckedChanged += new System.EventHandler(this.cineLoop_CheckedChanged);
      //
      // playStatusPanel
      //
      this.playStatusPanel.Controls.Add(this.cineStop);
      this.playStatusPanel.Controls.Add(this.cinePlay);
      resources.ApplyResources(this.playStatusPanel, "playStatusPanel");
      this.playStatusPanel.Name = "playStatusPanel";
      //
      // endPolicyPanel
      //
      this.endPolicyPanel.Controls.Add(this.cineLoop);
      this.endPolicyPanel.Controls.Add(this.cineYoyo);
      this.endPolicyPanel.Controls.Add(this.cineStick);
      resources.ApplyResources(this.endPolicyPanel, "endPolicyPanel");
      this.endPolicyPanel.Name = "endPolicyPanel";
      //
      // this
      //  
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.endPolicyPanel);
      this.Controls.Add(this.playStatusPanel);
      this.Controls.Add(this.cineTrackBar);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CineDialogCLR";
      this.Load += new System.EventHandler(this.CineDialogCLR_Load);
      ((System.ComponentModel.ISupportInitialize)(this.cineTrackBar)).EndInit();
      this.playStatusPanel.ResumeLayout(false);
      this.endPolicyPanel.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    /// <summary>
    /// Plays only when the button becomes checked and the core is not already at status 1, so
    /// updateBtnStates checking Play does not restart the cine. If the core then has no current
    /// viewer, checking Stop runs cineStop_CheckedChanged, which stops the core again, and a
    /// message tells the user why.
    /// </summary>
    private void cinePlay_CheckedChanged(object sender, System.EventArgs e)
    {
      if (core != null)
        if(cinePlay.Checked)
          if (core.getCinePlayStatus() != 1)
          {
            core.playCine();
            if (core.hasCurrentViewer() == false)
            {
              cineStop.Checked = true;
              System.Windows.Forms.MessageBox.Show("Cine cannot play (no viewer selected).", 
                "Information",
                System.Windows.Forms.MessageBoxButtons.OK,
                System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
          }
    }

    private void cineStop_CheckedChanged(object sender, System.EventArgs e)
    {
      if (cineStop.Checked)
        stopCine();
    }

    /// <summary>
    /// Each end-policy handler writes its policy only when its button becomes checked and the core
    /// holds a different value, so updateBtnStates syncing the buttons causes no write-back.
    /// </summary>
    private void cineLoop_CheckedChanged(object sender, System.EventArgs e)
    {
      if (core != null && cineLoop.Checked && 
        core.getCineEnd().Equals("loop") == false)
        core.setCineEnd("loop");
    }

    private void cineYoYo_CheckedChanged(object sender, System.EventArgs e)
    {
      if (core != null && cineYoyo.Checked && 
        core.getCineEnd().Equals("yoyo") == false)
        core.setCineEnd("yoyo");
    }

    private void cineStick_CheckedChanged(object sender, System.EventArgs e)
    {
      if (core != null && cineStick.Checked && 
        core.getCineEnd().Equals("stick") == false)
        core.setCineEnd("stick");
    }

    private void cineTrackBar_Scroll(object sender, System.EventArgs e)
    {
      if (core != null)
        core.setCineFrameRate(
          convertedTrackBarPosition(((TrackBar)sender).Value, (TrackBar)sender));
    }

    private void CineDialogCLR_Load(object sender, System.EventArgs e)
    {
      updateBtnStates();
    }

    /// <summary>
    /// Clamps the position to the bar's limits and maps it linearly onto the core's frame-rate
    /// range. For example, a bar of 0 to 10 with rates 0 to 30 turns position 5 into 15. Returns -1
    /// when there is no core.
    /// </summary>
    private double convertedTrackBarPosition(int position, TrackBar trackbar)
    {
      double result;
      if (core == null)
        result = - 1;
      else
      {
        if (position < trackbar.Minimum)
          position = trackbar.Minimum;
        if (position > trackbar.Maximum)
          position = trackbar.Maximum;
        
        result = core.getMinimalFrameRate() + 
          (position - trackbar.Minimum) 
          * (core.getMaximalFrameRate() - core.getMinimalFrameRate())
          / (trackbar.Maximum - trackbar.Minimum);
      }
      return result;
    }

    /// <summary>
    /// Inverse of convertedTrackBarPosition: it clamps the rate to the core's range and maps it
    /// onto the bar, truncating the result. On the same ranges, rate 15 gives position 5.
    /// </summary>
    private int convertedCineRate(double rate, TrackBar trackbar)
    {int result;
      if (core == null)
        result = - 1;
      else
      {
        if (rate < core.getMinimalFrameRate())
          rate = core.getMinimalFrameRate();
        if (rate > core.getMaximalFrameRate())
          rate = core.getMaximalFrameRate();
        
        result = (int)(trackbar.Minimum 
          + (rate - core.getMinimalFrameRate())
          * (trackbar.Maximum - trackbar.Minimum)
          / (core.getMaximalFrameRate() - core.getMinimalFrameRate()));
      }
      return result;
    }

    /// <summary>
    /// Copies play status, end policy and frame rate from the core into the controls. A status
    /// other than 0 or 1, or an unknown policy name, leaves those buttons as they are. Needs a
    /// core, since core is read without a null check.
    /// </summary>
    public virtual void updateBtnStates()
    {
      int cinePlayStatus = core.getCinePlayStatus();
      switch (cinePlayStatus)
      {
        case (0) :
          cineStop.Checked = true; 
          break;
        case (1) :
          cinePlay.Checked = true;
          break;
      }
      string cineEnd = core.getCineEnd();
      if (cineEnd.Equals("loop"))
        cineLoop.Checked = true;
      else if (cineEnd.Equals("yoyo"))
        cineYoyo.Checked = true;
      else if (cineEnd.Equals("stick"))
        cineStick.Checked = true;
      cineTrackBar.Value = convertedCineRate(core.getCineFrameRate(), cineTrackBar);
    }

    public virtual void stopCine()
    {
      if (core != null)
        if (core.getCinePlayStatus() != 0)
          core.stopCine();
    }
  }
}
