/*
 * Windows Forms control that collects four whole-number settings (high and low b values, a scale
 * factor and a threshold) and hands ADC image creation and saving to a DiffusionControlsCore built
 * around it. Port, listener and model calls go straight through to that core. Each text box takes
 * only digits and backspace, and pressing Enter or leaving the box calls that value's set method.
 * Four flags track which values count as set, and the create button acts only when all four are
 * set and the high b value exceeds the low one. A connected FormsViewer supplies interactor models
 * on request.
 */
using System.Runtime;
using com.ms.vjsharp.lang;
using System.Drawing;
using java.lang;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.viewer;
using java.util;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.util;
using Portal = lornevia.core.Portal;
using Port = lornevia.core.Port;
using System.Windows.Forms;
namespace lornevia.application.mirror.ui.diffusioncontrols
{
    /// <summary>
    /// This wrapper delegates to the [DiffusionControlsCore] class.
    /// </summary>
   [com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/application/mirror/ui/diffusioncontrols/DiffusionControls;lornevia/application/mirror/ui/diffusioncontrols/DiffusionControlsUI;")]
    public partial class DiffusionControlsCLR
        : System.Windows.Forms.UserControl, DiffusionControls, DiffusionControlsUI
    {
        /// <summary>
        /// The order matters: the four flags start false so create is refused until values arrive,
        /// controls exist before Reset reads saveADCButton, and the core is built with this control
        /// before Reset queries it.
        /// </summary>
        public DiffusionControlsCLR()
            
        {
        m_viewer = null;
        components = null;
        isHighBValueSet = false;
        isLowBValueSet = false;
        isScaleFactorSet = false;
        isThresholdSet = false;
        this.InitializeComponent();

            // Construction and initialisation of the 'core' class
            this.core = new DiffusionControlsCore(this);
            this.logger = Log.getLogger(this);
            this.Reset();
        }


        /// <summary>
        /// Standard designer disposal; components is null unless the designer created it, so the
        /// check avoids a null dereference.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        protected override void  Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The empty body does not call base.OnResize, so this control raises no Resize event of
        /// its own when resized.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        protected override void  OnResize(System.EventArgs e)
        {
        }

         /// <summary>
         /// This and the port, listener and model methods below hold no state here; each result
         /// comes unchanged from the core.
         /// </summary>
         public virtual Iterator ports()
        {
            Iterator ports = this.core.ports();
            return ports;
        }

         public virtual Port port(System.String name)
        {
            Port port = this.core.port(name);
            return port;
        }

         public virtual void  addPort(Port.Definition defn)
        {
            this.core.addPort(defn);
        }

         public virtual bool containsPort(System.String role)
        {
            bool b = this.core.containsPort(role);
            return b;
        }

         public virtual void  clear()
        {
            this.core.clear();
        }

         public virtual void  addListener(Portal.Listener listener)
        {
            this.core.addListener(listener);
        }

         public virtual void  removeListener(Portal.Listener listener)
        {
            this.core.removeListener(listener);
        }

         public virtual DataSet getModel()
        {
            DataSet dataSet = this.core.getModel();
            return dataSet;
        }

         public virtual void  setModel(DataSet model)
        {
            this.core.setModel(model);
        }

        /// <summary>
        /// Pulls the four current values from the core into their text boxes as decimal strings and
        /// marks all four as set, so a later create click skips every missing-value prompt. Reset
        /// then refreshes the save button.
        /// </summary>
        public virtual void  Reconfigure()
        {
            highBValueTextBox.Text = Integer.toString(this.core.getHighBValue());
            lowBValueTextBox.Text = Integer.toString(this.core.getLowBValue());
            scaleFactorTextBox.Text = Integer.toString(this.core.getScaleFactor());
            thresholdTextBox.Text = Integer.toString(this.core.getThreshold());
            isHighBValueSet = true;
            isLowBValueSet = true;
            isScaleFactorSet = true;
            isThresholdSet = true;
            this.Reset();
        }

        /// <summary>
        /// Only a FormsViewer is accepted and stored for GetInteractorModel; any other object
        /// leaves m_viewer unchanged and reports false.
        /// </summary>
        public virtual bool ViewerConnected(System.Object viewer)
        {
            bool connected;

            if (viewer is FormsViewer)
            {
                m_viewer = (FormsViewer)viewer;
                connected = true;
            }
            else
            {
                connected = false;
            }

            return connected;
        }

        /// <summary>
        /// Clears the stored viewer whatever object is passed, so GetInteractorModel returns null
        /// until another viewer connects.
        /// </summary>
        public virtual void  ViewerDisconnected(System.Object viewer)
        {
            m_viewer = null;
        }

        /// <summary>
        /// With no viewer connected the result is null. Otherwise the named pin on the viewer's
        /// "#InteractorPort" is followed to its wire, which is cast to Actor, and that actor's
        /// model is returned.
        /// </summary>
        public virtual DataSet GetInteractorModel(System.String interactorName)
        {
            DataSet model = null;

            if (m_viewer != null)
            {
                Actor actor = (Actor)m_viewer.port("#InteractorPort").pin(interactorName).wire();
                model = actor.getModel();
            }

            return model;
        }

        // A function to reset the UI when the core has been changed
        public virtual void  Reset()
        {
            if (this.core != null)
            {
                // The core decides whether saving is possible; the button only mirrors it, so
                // Reset must be called again whenever the core's state changes.
                saveADCButton.Enabled = this.core.saveADCEnabled(); 
            }
        }

        /// <summary>
        /// Designer layout: positions and texts come from resources keyed by each control's name.
        /// It wires Click on both buttons and both Leave and KeyPress on each of the four text
        /// boxes. Layout is suspended until every control is added.
        /// </summary>
        private void  InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiffusionControlsCLR));
            this.saveADCButton = new System.Windows.Forms.Button();
            this.createADCButton = new System.Windows.Forms.Button();
            this.ADCLabel = new System.Windows.Forms.Label();
            this.pnlControls = new System.Windows.Forms.Panel();
            this.bValuesGroupBox = new System.Windows.Forms.GroupBox();
            this.lowBValueLabel = new System.Windows.Forms.Label();
            this.highBValueLabel = new System.Windows.Forms.Label();
            this.lowBValueTextBox = new System.Windows.Forms.TextBox();
            this.highBValueTextBox = new System.Windows.Forms.TextBox();
            this.scaleFactorTextBox = new System.Windows.Forms.TextBox();
            this.scaleFactorLabel = new System.Windows.Forms.Label();
            this.thresholdLabel = new System.Windows.Forms.Label();
            this.thresholdTextBox = new System.Windows.Forms.TextBox();
            this.pnlControls.SuspendLayout();
            this.bValuesGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // saveADCButton
            // 
            this.saveADCButton.BackColor = System.Drawing.Color.Transparent;
            this.saveADCButton.BackgroundImage = Properties.Resources.blackButton;
            resources.ApplyResources(this.saveADCButton, "saveADCButton");
            this.saveADCButton.ForeColor = System.Drawing.Color.White;
            this.saveADCButton.Name = "saveADCButton";
            this.saveADCButton.UseVisualStyleBackColor = false;
            this.saveADCButton.Click += saveADCButton_Click;
            // 
            // createADCButton
            // 
            this.createADCButton.BackColor = System.Drawing.Color.Transparent;
            this.createADCButton.BackgroundImage = Properties.Resources.blackButton;
            resources.ApplyResources(this.createADCButton, "createADCButton");
            this.createADCButton.ForeColor = System.Drawing.Color.White;
            this.createADCButton.Name = "createADCButton";
            this.createADCButton.UseVisualStyleBackColor = false;
            this.createADCButton.Click += createADCButton_Click;
            // 
            // ADCLabel
            // 
            this.ADCLabel.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.ADCLabel, "ADCLabel");
            this.ADCLabel.Name = "ADCLabel";
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.saveADCButton);
            this.pnlControls.Controls.Add(this.createADCButton);
            this.pnlControls.Controls.Add(this.ADCLabel);
            resources.ApplyResources(this.pnlControls, "pnlControls");
            this.pnlControls.Name = "pnlControls";
            // 
            // bValuesGroupBox
            // 
            this.bValuesGroupBox.Controls.Add(this.lowBValueLabel);
            this.bValuesGroupBox.Controls.Add(this.highBValueLabel);
            this.bValuesGroupBox.Controls.Add(this.lowBValueTextBox);
            this.bValuesGroupBox.Controls.Add(this.highBValueTextBox);
            this.bValuesGroupBox.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.bValuesGroupBox, "bValuesGroupBox");
            this.bValuesGroupBox.Name = "bValuesGroupBox";
            this.bValuesGroupBox.TabStop = false;
            // 
            // lowBValueLabel
            // 
            resources.ApplyResources(this.lowBValueLabel, "lowBValueLabel");
            this.lowBValueLabel.Name = "lowBValueLabel";
            // 
            // highBValueLabel
            // 
            resources.ApplyResources(this.highBValueLabel, "highBValueLabel");
            this.highBValueLabel.Name = "highBValueLabel";
            // 
            // lowBValueTextBox
            // 
            resources.ApplyResources(this.lowBValueTextBox, "lowBValueTextBox");
            this.lowBValueTextBox.Name = "lowBValueTextBox";
            this.lowBValueTextBox.Leave += lowBValueTextBox_Leave;
            this.lowBValueTextBox.KeyPress += lowBValueTextBox_KeyPress;
            // 
            // highBValueTextBox
            // 
            resources.ApplyResources(this.highBValueTextBox, "highBValueTextBox");
            this.highBValueTextBox.Name = "highBValueTextBox";
            this.highBValueTextBox.Leave += highBValueTextBox_Leave;
            this.highBValueTextBox.KeyPress += highBValueTextBox_KeyPress;
            // 
            // scaleFactorTextBox
            // 
            resources.ApplyResources(this.scaleFactorTextBox, "scaleFactorTextBox");
            this.scaleFactorTextBox.Name = "scaleFactorTextBox";
            this.scaleFactorTextBox.Leave += scaleFactorTextBox_Leave;
            this.scaleFactorTextBox.KeyPress += scaleFactorTextBox_KeyPress;
            // 
            // scaleFactorLabel
            // 
            this.scaleFactorLabel.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.scaleFactorLabel, "scaleFactorLabel");
            this.scaleFactorLabel.Name = "scaleFactorLabel";
            // 
            // thresholdLabel
            // 
            this.thresholdLabel.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.thresholdLabel, "thresholdLabel");
            this.thresholdLabel.Name = "thresholdLabel";
            // 
            // thresholdTextBox
            // 
            resources.ApplyResources(this.thresholdTextBox, "thresholdTextBox");
            this.thresholdTextBox.Name = "thresholdTextBox";
            this.thresholdTextBox.Leave += thresholdTextBox_Leave;
            this.thresholdTextBox.KeyPress += thresholdTextBox_KeyPress;
            // 
            // DiffusionControlsCLR
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.thresholdTextBox);
            this.Controls.Add(this.thresholdLabel);
            this.Controls.Add(this.scaleFactorLabel);
            this.Controls.Add(this.scaleFactorTextBox);
            this.Controls.Add(this.bValuesGroupBox);
            this.Controls.Add(this.pnlControls);
            this.Name = "DiffusionControlsCLR";
            resources.ApplyResources(this, "$this");
            this.pnlControls.ResumeLayout(false);
            this.bValuesGroupBox.ResumeLayout(false);
            this.bValuesGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Checks run in a fixed order and only the first failure is shown, one localized message
        /// at a time. With all four set, a high b value of 1000 and a low of 0 proceeds, while 500
        /// and 500 gives the b value message, because equal values are refused too.
        /// </summary>
        private void  createADCButton_Click(System.Object sender, System.EventArgs e)
        {
            if (!isHighBValueSet)
            {
                LocaleResourceManager llrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                System.String message = llrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.diffusioncontrols.resources.UIdiffusioncontrolsRes", "HighBvalueMsg");
                System.Windows.Forms.MessageBox.Show(message);
            }
            else if (!isLowBValueSet)
            {
                LocaleResourceManager llrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                System.String message = llrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.diffusioncontrols.resources.UIdiffusioncontrolsRes", "LowBvalueMsg");
                System.Windows.Forms.MessageBox.Show(message);
            }
            else if (!isScaleFactorSet)
            {
                LocaleResourceManager llrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                System.String message = llrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.diffusioncontrols.resources.UIdiffusioncontrolsRes", "PromptScaleMsg");
                System.Windows.Forms.MessageBox.Show(message);
            }
            else if (!isThresholdSet)
            {
                LocaleResourceManager llrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                System.String message = llrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.diffusioncontrols.resources.UIdiffusioncontrolsRes", "PromptThresholdMsg");
                System.Windows.Forms.MessageBox.Show(message);
            }
            else if (this.core.getHighBValue() <= this.core.getLowBValue())
            {
                LocaleResourceManager llrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                System.String message = llrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.diffusioncontrols.resources.UIdiffusioncontrolsRes", "CheckBvalueMsg");
                System.Windows.Forms.MessageBox.Show(message);
            }
            else
            {
                // Every precondition holds, so the core carries out ADC creation.
                this.core.dataviewsConnected();
            }
        }

        /// <summary>
        /// No check here: the button is enabled or disabled by Reset.
        /// </summary>
        private void  saveADCButton_Click(System.Object sender, System.EventArgs e)
        {
                 this.core.saveADCImages();
            }

        /// <summary>
        /// Leaving the box commits its text through the same call Enter makes in the KeyPress
        /// handler.
        /// </summary>
        private void  highBValueTextBox_Leave(System.Object sender, System.EventArgs e)
        {
            this.setHighBValue();
        }

        private void  lowBValueTextBox_Leave(System.Object sender, System.EventArgs e)
        {
            this.setLowBValue();
        }


        private void  scaleFactorTextBox_Leave(System.Object sender, System.EventArgs e)
        {
            this.setScaleFactor();
            }

        /// <summary>
        /// Enter commits the value and is swallowed so the box does not beep or insert it. Every
        /// other key is filtered by handleKeyPress.
        /// </summary>
        private void  highBValueTextBox_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == VK_RETURN)
            {
                this.setHighBValue();
                e.Handled = true;
            }
            else if (this.handleKeyPress((System.Windows.Forms.TextBox)sender, e))
            {
                e.Handled = true;
            }
        }

        private void  lowBValueTextBox_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == VK_RETURN)
            {
                this.setLowBValue();
                e.Handled = true;
            }
            else if (this.handleKeyPress((System.Windows.Forms.TextBox)sender, e))
            {
                e.Handled = true;
            }
        }

        private void  scaleFactorTextBox_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == VK_RETURN)
            {
                this.setScaleFactor();
                e.Handled = true;
            }
            else if (this.handleKeyPress((System.Windows.Forms.TextBox)sender, e))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Exposes the same core instance this control created; it is readonly, so callers always
        /// get that one object.
        /// </summary>
        public virtual DiffusionControlsCore getCore()
        {
            DiffusionControlsCore core = this.core;
            return core;
        }
        /// <summary>
        /// A true result means the caller marks the key handled and the TextBox's own input is
        /// suppressed. Backspace returns false, so the box deletes as usual. A digit is inserted
        /// here by replacing the selection, and every other character is dropped. For example,
        /// typing 7 with "12" selected in "1234" gives "734". Minus signs and decimal points are
        /// rejected, so only non-negative whole numbers can be typed.
        /// </summary>
        private bool handleKeyPress(System.Windows.Forms.TextBox textBox, System.Windows.Forms.KeyPressEventArgs e)
        {
            bool not_handled;
            if (e.KeyChar == VK_BACK)
            {
                not_handled = false;
            }
            else if (('0' <= e.KeyChar) && (e.KeyChar <= '9'))
            {
                textBox.SelectedText = new System.String(e.KeyChar, 1);
                not_handled = true;
            }
            else
            {
                not_handled = true;
            }

            return not_handled;
        }

        private void  thresholdTextBox_Leave(System.Object sender, System.EventArgs e)
        {
            this.setThreshold();
            }

        private void  thresholdTextBox_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == VK_RETURN)
            {
                this.setThreshold();
                e.Handled = true;
            }
            else if (this.handleKeyPress((System.Windows.Forms.TextBox)sender, e))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Calls ObjectImpl.clone(this) and ignores its result, then returns a shallow
        /// field-by-field copy made by the base MemberwiseClone.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual System.Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            System.Object newObject = base.MemberwiseClone();
            return newObject;
        }
        /// <summary>
        /// Created once in the constructor and shared by every delegating method; null only before
        /// construction reaches that line, which is what Reset guards against.
        /// </summary>
        private readonly DiffusionControlsCore core;
        /// <summary>
        /// Set by ViewerConnected, cleared by ViewerDisconnected, and null when no viewer is
        /// attached.
        /// </summary>
        private FormsViewer m_viewer;
        private System.Windows.Forms.Button saveADCButton;
        private System.Windows.Forms.Button createADCButton;
        private System.Windows.Forms.Label ADCLabel;
        private System.Windows.Forms.Panel pnlControls;
        private System.Windows.Forms.GroupBox bValuesGroupBox;
        private System.Windows.Forms.TextBox highBValueTextBox;
        private System.Windows.Forms.TextBox lowBValueTextBox;
        private System.Windows.Forms.Label highBValueLabel;
        private System.Windows.Forms.Label lowBValueLabel;
        private System.Windows.Forms.TextBox scaleFactorTextBox;
        private System.Windows.Forms.Label scaleFactorLabel;
            /// <summary> 
            /// Required designer variable.
            /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Carriage return is the KeyChar Windows Forms reports for the Enter key.
        /// </summary>
        private const char VK_RETURN = '\r';
        private const char VK_BACK = '\u0008';
        /// <summary>
        /// Each flag gates one missing-value prompt in createADCButton_Click, checked in
        /// declaration order from high b value to threshold.
        /// </summary>
        private bool isHighBValueSet;
        private bool isLowBValueSet;
        private bool isScaleFactorSet;
        private bool isThresholdSet;
        private lornevia.application.core.interfaces.Logger logger;
        private System.String patientName;
        private System.String studyId;
        private System.Windows.Forms.Label thresholdLabel;
        private System.Windows.Forms.TextBox thresholdTextBox;
        private System.String seriesUid;

      
    }
}
