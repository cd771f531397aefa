/*
 * A borderless splash form that fades in, shows a message line with an optional gradient progress
 * bar, and fades out again. The constructor reads its settings from preferences keyed on the
 * SplashScreen class, falling back to built-in defaults, and applies them through the public
 * setters. open() starts the timer and runs the form's message loop on the calling thread. Each
 * timer tick adds opacityDelta to Opacity, so the sign of that delta decides whether the form is
 * fading in, holding or fading out. close() makes the delta negative, while close(object) waits
 * for a watched form's Shown event before doing so, and the form closes once opacity would drop
 * below zero.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.util;

namespace lornevia.application.ui.splashscreen
{
   
    public partial class SplashScreenImpl : System.Windows.Forms.Form
    {
        private string image;
        private string message;
        private double opacityInitial;
        private double opacityIncrement;
        private double opacityDecrement;
        /// <summary>
        /// Per-tick change in Opacity: positive while fading in, zero while holding, negative while
        /// fading out; the setters below only change it while it already has the matching sign.
        /// </summary>
        private double opacityDelta;
        private int updateInterval;
        /// <summary>
        /// Percentage that setProgress clamps to 0..100.
        /// </summary>
        private int progress;
        /// <summary>
        /// Part of lblMessage that the gradient bar fills; it stays zero-sized when no bar should
        /// be drawn.
        /// </summary>
        private Rectangle progressRect;
        /// <summary>
        /// Form whose Shown event triggers close(); it is null when no form is watched.
        /// </summary>
        private Form watchForm;
        /// <summary>
        /// One delegate instance is kept so the same handler can be both added to and removed from
        /// watchForm.Shown.
        /// </summary>
        private EventHandler watchShown;
        private Label lblMessage;
        private Timer timerTick;
        private IContainer components;
        /// <summary>
        /// One-element array holding the lazily bound shared resource manager; getLrmInstance also
        /// locks on the array itself.
        /// </summary>
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        private java.lang.Class klass;
        /// <summary>
        /// Resource base name that getStringResource passes, together with klass, to the resource
        /// manager.
        /// </summary>
        private string fileBase;

        public SplashScreenImpl()
        {
            this.image = null;
            this.klass = ObjectImpl.getClass(this);
            this.fileBase = "lornevia.application.ui.splashscreen.SplashScreenResource";
            this.InitializeComponent();
            // A model string from preferences, if present, is applied before anything else; image
            // is null-checked afterwards, so the default image lookup runs only when it is still
            // unset.
            string str = this.getString("model", null);
            if (str != null)
                this.setupFromXml(str);
            if (this.image == null)
                this.setImage(Locator.getAbsolutePath(this.getString("image", "images/splashscreen.png")));
            // The default {0,0,300,20} holds inclusive corner coordinates, which gives a 301 by 21
            // message label at (0,0).
            this.setMessageLocation(this.getIntArray("messageLocation", new int[4]
            {
                0,
                0,
                300,
                20
            }));
            this.setMessage(this.getString("message", this.getStringResource("Loading")));
            // At this point opacityIncrement still holds its default of zero, so setInitialOpacity
            // also sets Opacity right away.
            this.setInitialOpacity(this.getDouble("opacity", 1.0));
            this.setOpacityIncrement(this.getDouble("opacityIncrement", 0.05));
            this.setOpacityDecrement(this.getDouble("opacityDecrement", 0.08));
            // The delta starts at zero, so no fade happens until open() sets it to the increment.
            this.setOpacityDelta(0.0);
            this.setUpdateInterval(this.getInt("updateInterval", 50));
            this.setProgress(this.getInt("progressPercent", 0));
            this.watchForm = null;
            this.watchShown = new EventHandler(this.watch_Shown);
            // Opacity is set again because setInitialOpacity applies it only while the increment
            // is zero, which no longer holds after a non-zero increment is set.
            this.Opacity = this.opacityInitial;
        }

        private static LocaleResourceManager getLrmInstance()
        {
            // Double-checked lazy binding: the unlocked test skips the lock once the manager
            // exists, and the locked test stops two threads from both binding it.
            if (SplashScreenImpl.lrm[0] == null)
            {
                object classHandle = lrm;
                lock (classHandle)
                {
                    if (SplashScreenImpl.lrm[0] == null)
                        SplashScreenImpl.lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                }
            }
            return SplashScreenImpl.lrm[0];
        }

        private string getStringResource(string key)
        {
            return SplashScreenImpl.getLrmInstance().getStringResource(klass, this.fileBase, key);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        public virtual void setMessageLocation(int[] messageLocation)
        {
            // Anything other than exactly four values hides the message label instead of moving
            // it.
            if (messageLocation == null || messageLocation.Length != 4)
                this.lblMessage.Visible = false;
            else
                this.setMessageLocation(lblMessage, messageLocation);
        }

        /// <summary>
        /// Treats the array as inclusive corners {left, top, right, bottom}, so the width is right
        /// - left + 1; for example {10,5,209,24} gives a 200 by 20 control at (10,5). A null array
        /// or one of the wrong length hides the control.
        /// </summary>
        public virtual void setMessageLocation(Control control, int[] messageLocation)
        {
            if (messageLocation == null || messageLocation.Length != 4)
            {
                control.Visible = false;
            }
            else
            {
                Rectangle rectangle = new Rectangle();
                rectangle.X = messageLocation[0];
                rectangle.Y = messageLocation[1];
                rectangle.Width = messageLocation[2] - messageLocation[0] + 1;
                rectangle.Height = messageLocation[3] - messageLocation[1] + 1;
                control.Visible = true;
                control.Location = rectangle.Location;
                control.Size = rectangle.Size;
            }
        }

        public virtual void setMessage(string message)
        {
            this.message = message;
            // The label's text is drawn by lblMessage_Paint instead of through Label.Text, so
            // invalidating the label is what shows the new message.
            this.lblMessage.Invalidate();
        }

        public virtual void setInitialOpacity(double opacityInitial)
        {
            // Stores the absolute value and applies it at once only while no increment is set;
            // otherwise open() applies it when the fade-in starts.
            this.opacityInitial = System.Math.Abs(opacityInitial);
            if (this.opacityIncrement != 0.0)
                return;
            this.Opacity = this.opacityInitial;
        }

        public virtual void setOpacityIncrement(double opacityIncrement)
        {
            this.opacityIncrement = System.Math.Abs(opacityIncrement);
            // A fade-in already in progress (delta > 0) picks up the new speed at once; in any
            // other state only the stored value changes.
            if (this.opacityDelta <= 0.0)
                return;
            this.opacityDelta = this.opacityIncrement;
        }

        public virtual void setOpacityDecrement(double opacityDecrement)
        {
            this.opacityDecrement = System.Math.Abs(opacityDecrement);
            // Only a fade-out already in progress (delta < 0) is switched to the new speed.
            if (this.opacityDelta >= 0.0)
                return;
            this.opacityDelta = -this.opacityDecrement;
        }

        public virtual void setOpacityDelta(double opacityDelta)
        {
            // Values outside -1..1 are ignored without notice.
            if (opacityDelta >= -1.0 && opacityDelta <= 1.0)
                this.opacityDelta = opacityDelta;
        }

        public virtual void setUpdateInterval(int updateInterval)
        {
            this.updateInterval = updateInterval;
            // The interval is in milliseconds and controls how often timerTick_Tick steps the
            // opacity.
            this.timerTick.Interval = this.updateInterval;
        }

        public virtual void setProgress(int progress)
        {
            // Clamps the value, so -5 becomes 0 and 150 becomes 100.
            this.progress = System.Math.Min(System.Math.Max(progress, 0), 100);
            // The product is divided as integers before Floor, so a 301-pixel label at 50 percent
            // gives 15050 / 100 = 150 pixels.
            int width = com.ms.vjsharp.util.Utilities.doubleToInt(System.Math.Floor((double)(this.lblMessage.ClientRectangle.Width * this.progress / 100)));
            int height = this.lblMessage.ClientRectangle.Height;
            int x = this.lblMessage.ClientRectangle.X;
            int y = this.lblMessage.ClientRectangle.Y;
            // A zero width, from 0 percent or an empty label, leaves an empty rectangle, which
            // makes lblMessage_Paint skip the bar.
            if (width > 0 && height > 0)
            {
                this.progressRect = new Rectangle(x, y, width, height);
                this.lblMessage.Invalidate();
            }
            else
                this.progressRect = new Rectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// Creates the message label and the timer and wires the Paint, Tick and DoubleClick
        /// handlers. The timer is registered in components, so Dispose releases it, and
        /// ApplyResources takes layout values from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SplashScreenImpl));
            this.lblMessage = new Label();
            this.timerTick = new Timer(this.components);
            this.SuspendLayout();
            this.lblMessage.BackColor = Color.Transparent;
            resources.ApplyResources(lblMessage, "lblMessage");
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Paint += new PaintEventHandler(this.lblMessage_Paint);
            this.timerTick.Tick += new EventHandler(this.timerTick_Tick);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(lblMessage);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = nameof(SplashScreenImpl);
            this.DoubleClick += new EventHandler(this.SplashScreenImpl_DoubleClick);
            this.ResumeLayout(false);
        }

        private void timerTick_Tick(object sender, EventArgs e)
        {
            // Example: at 0.97 with a delta of 0.05 the sum is 1.02, so opacity is clamped to 1.0
            // and the delta is set to zero. The form then holds at full opacity while the timer
            // keeps running, so a later close() can still start the fade-out.
            double opacity = this.Opacity + this.opacityDelta;
            if (opacity > 1.0)
            {
                this.Opacity = 1.0;
                this.opacityDelta = 0.0;
            }
            else if (opacity < 0.0)
            {
                // Going below zero ends the fade-out: the form closes, which ends the
                // Application.Run loop started in open(), and the timer stops.
                this.Close();
                this.Opacity = 0.0;
                this.opacityDelta = 0.0;
                this.timerTick.Stop();
            }
            else
                this.Opacity = opacity;
        }

        private void SplashScreenImpl_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking lets the user dismiss the splash, which starts the same fade-out as
            // any other close().
            this.close();
        }

        private void lblMessage_Paint(object sender, PaintEventArgs e)
        {
            // The bar is filled before the text is drawn so that the message stays on top of it.
            if (this.progressRect.Width > 0 && this.progressRect.Height > 0)
            {
                LinearGradientBrush brush = new LinearGradientBrush(this.progressRect, Color.FromArgb(58, 96, 151), Color.FromArgb(181, 237, 254), LinearGradientMode.Horizontal);
                e.Graphics.FillRectangle(brush, this.progressRect);
            }
            SolidBrush solidBrush = new SolidBrush(this.lblMessage.ForeColor);
            // Centres the text vertically using integer halves; for example, a label 21 high and a
            // font 13 high give y = 10 - 6 = 4.
            RectangleF layoutRectangle = new RectangleF(0.0f, this.lblMessage.Height / 2 - this.lblMessage.Font.Height / 2, lblMessage.Width, lblMessage.Height);
            e.Graphics.DrawString(this.message, this.lblMessage.Font, solidBrush, layoutRectangle);
        }

        private void watch_Shown(object sender, EventArgs e)
        {
            // Runs when the watched form raises Shown, which starts the fade-out.
            this.close();
        }

        private string getString(string property, string defValue)
        {
            // Preferences are looked up under the SplashScreen type, not under this implementation
            // class.
            return Preference.getString(java.lang.Class.FromType(typeof(SplashScreen)), property, defValue);
        }

        public virtual void addText(SplashScreenImpl.Text text)
        {
            // Bold and italic are combined as flags on top of Regular.
            FontStyle regular = FontStyle.Regular;
            if (text.bold)
                regular |= FontStyle.Bold;
            if (text.italic)
                regular |= FontStyle.Italic;
            Font font = new Font(text.fontName, text.fontSize, regular, GraphicsUnit.Point);
            Label label = new Label();
            label.Text = text.message;
            label.ForeColor = Color.FromArgb(text.fontColor);
            label.BackColor = Color.Transparent;
            label.Font = font;
            // Each horizontal keyword is matched ignoring case, together with a vertical one; an
            // unknown value on either axis leaves the label's default alignment.
            if (StringImpl.equalsIgnoreCase(text.hAlign, "left"))
            {
                if (StringImpl.equalsIgnoreCase(text.vAlign, "top"))
                    label.TextAlign = ContentAlignment.TopLeft;
                else if (StringImpl.equalsIgnoreCase(text.vAlign, "middle"))
                    label.TextAlign = ContentAlignment.MiddleLeft;
                else if (StringImpl.equalsIgnoreCase(text.vAlign, "bottom"))
                    label.TextAlign = ContentAlignment.BottomLeft;
            }
            else if (StringImpl.equalsIgnoreCase(text.hAlign, "center"))
            {
                if (StringImpl.equalsIgnoreCase(text.vAlign, "top"))
                    label.TextAlign = ContentAlignment.TopCenter;
                else if (StringImpl.equalsIgnoreCase(text.vAlign, "middle"))
                    label.TextAlign = ContentAlignment.MiddleCenter;
                else if (StringImpl.equalsIgnoreCase(text.vAlign, "bottom"))
                    label.TextAlign = ContentAlignment.BottomCenter;
            }
            else if (StringImpl.equalsIgnoreCase(text.hAlign, "right"))
            {
                if (StringImpl.equalsIgnoreCase(text.vAlign, "top"))
                    label.TextAlign = ContentAlignment.TopRight;
                else if (StringImpl.equalsIgnoreCase(text.vAlign, "middle"))
                    label.TextAlign = ContentAlignment.MiddleRight;
                else if (StringImpl.equalsIgnoreCase(text.vAlign, "bottom"))
                    label.TextAlign = ContentAlignment.BottomRight;
            }
            // Positions the label with the same inclusive-corner rule as the message, and hides it
            // if text.location does not hold four values.
            this.setMessageLocation(label, text.location);
            this.Controls.Add(label);
        }

        public virtual SplashScreenImpl.Text[] readTextSequence(XmlNode node)
        {
            java.util.ArrayList arrayList = new java.util.ArrayList();
            IEnumerator enumerator = node.ChildNodes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                XmlNode node1 = (XmlNode)enumerator.Current;
                // Only direct children named exactly "splashscreen:Text" are read, and the name
                // test is case-sensitive; when there are none, the result is an empty array.
                if (StringImpl.equals(node1.Name, "splashscreen:Text"))
                    arrayList.add(this.readTextNode(node1));
            }
            java.util.ArrayList arrayList1 = arrayList;
            int length = arrayList.size();
            return (SplashScreenImpl.Text[])arrayList1.toArray(new SplashScreenImpl.Text[length]);
        }

        public virtual SplashScreenImpl.Text readTextNode(XmlNode node)
        {
            // Starts from the defaults set in Text's constructor and overwrites only the fields
            // whose child elements are present.
            SplashScreenImpl.Text text = new SplashScreenImpl.Text(this);
            IEnumerator enumerator = node.ChildNodes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                XmlNode xmlNode = (XmlNode)enumerator.Current;
                if (StringImpl.equals(xmlNode.Name, "splashscreen:message"))
                {
                    text.message = xmlNode.InnerText;
                }
                else
                {
                    if (StringImpl.equals(xmlNode.Name, "splashscreen:location"))
                    {
                        int index = 0;
                        java.util.StringTokenizer stringTokenizer = new java.util.StringTokenizer(xmlNode.InnerText);
                        // Reads at most four whitespace-separated integers, and positions that are
                        // not given keep their defaults; for example, "10 20" gives
                        // {10,20,200,20}.
                        while (stringTokenizer.hasMoreTokens() && index < 4)
                        {
                            string str = stringTokenizer.nextToken();
                            if (StringImpl.length(StringImpl.trim(str)) > 0)
                            {
                                text.location[index] = Integer.valueOf(str).intValue();
                                ++index;
                            }
                        }
                    }
                    else if (StringImpl.equals(xmlNode.Name, "splashscreen:fontName"))
                        text.fontName = xmlNode.InnerText;
                    else if (StringImpl.equals(xmlNode.Name, "splashscreen:fontSize"))
                        text.fontSize = Integer.valueOf(xmlNode.InnerText).intValue();
                    else if (StringImpl.equals(xmlNode.Name, "splashscreen:fontBold"))
                        text.bold = Integer.valueOf(xmlNode.InnerText).intValue() != 0;
                    else if (StringImpl.equals(xmlNode.Name, "splashscreen:fontItalic"))
                        text.italic = Integer.valueOf(xmlNode.InnerText).intValue() != 0;
                    else if (StringImpl.equals(xmlNode.Name, "splashscreen:hAlign"))
                        text.hAlign = xmlNode.InnerText;
                    else if (StringImpl.equals(xmlNode.Name, "splashscreen:vAlign"))
                    {
                        text.vAlign = xmlNode.InnerText;
                    }
                    else
                    {
                        // Child elements with any other name are skipped.
                        if (!StringImpl.equals(xmlNode.Name, "splashscreen:fontColor"))
                            continue;
                        int[] numArray = new int[3];
                        // Each missing component defaults to 255, so "0 0" gives (0,0,255).
                        numArray[0] = byte.MaxValue;
                        numArray[1] = byte.MaxValue;
                        numArray[2] = byte.MaxValue;
                        int index = 0;
                        java.util.StringTokenizer stringTokenizer = new java.util.StringTokenizer(xmlNode.InnerText);
                        while (stringTokenizer.hasMoreTokens() && index < numArray.Length)
                        {
                            string str = stringTokenizer.nextToken();
                            if (StringImpl.length(StringImpl.trim(str)) > 0)
                            {
                                numArray[index] = Integer.valueOf(str).intValue();
                                ++index;
                            }
                        }
                        // Alpha is always 255, and the colour is stored as a packed ARGB int that
                        // addText unpacks again; Color.FromArgb throws if a component is outside
                        // 0..255.
                        text.fontColor = Color.FromArgb(byte.MaxValue, numArray[0], numArray[1], numArray[2]).ToArgb();
                    }
                }
            }
            return text;
        }

        public virtual void open()
        {
            // Resets to the initial opacity and starts the fade-in.
            this.Opacity = this.opacityInitial;
            this.opacityDelta = this.opacityIncrement;
            this.timerTick.Start();
            // Application.Run blocks the calling thread until the form closes.
            Application.Run(this);
        }

        public virtual void close()
        {
            // Only starts the fade-out; the timer performs the actual Close once opacity falls
            // below zero. It also stops watching any form.
            this.opacityDelta = -this.opacityDecrement;
            if (this.watchForm != null)
                this.watchForm.Shown -= this.watchShown;
            this.watchForm = null;
        }

        /// <summary>
        /// Accepts a Form, or a MainWindow whose window() is a Form; any other value counts as null
        /// and just clears the current watch.
        /// </summary>
        public virtual void close(object watch)
        {
            Form form = null;
            if (watch is Form)
                form = (Form)watch;
            else if (watch is MainWindow)
            {
                watch = ((MainWindow)watch).window();
                if (watch is Form)
                    form = (Form)watch;
            }
            // Watching the same form again does nothing, which avoids subscribing the handler
            // twice.
            if (form == this.watchForm)
                return;
            if (this.watchForm != null)
                this.watchForm.Shown -= this.watchShown;
            this.watchForm = form;
            if (this.watchForm == null)
                return;
            this.watchForm.Shown += this.watchShown;
            // Shown is raised only the first time a form is displayed, so a form that is already
            // visible triggers the fade-out immediately instead.
            if (!this.watchForm.Visible)
                return;
            this.close();
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

       
        /// <summary>
        /// Settings for one extra text label: readTextNode fills them in and addText turns them
        /// into a Label.
        /// </summary>
        public class Text
        {
            public string message;
            public string fontName;
            public int fontSize;
            /// <summary>
            /// A packed ARGB value, read by Color.FromArgb(int) in addText.
            /// </summary>
            public int fontColor;
            /// <summary>
            /// Inclusive corners {left, top, right, bottom}, as used by setMessageLocation.
            /// </summary>
            public int[] location;
            public bool bold;
            public bool italic;
            public string hAlign;
            public string vAlign;
            private SplashScreenImpl owner;

            public Text(SplashScreenImpl splashScreenImpl)
            {
                this.owner = splashScreenImpl;
                if (splashScreenImpl == null)
                    ObjectImpl.getClass(splashScreenImpl);
                // Defaults: an empty message, Tahoma at 12 points, a colour value of 0 (alpha 0
                // once unpacked), the box {0,0,200,20}, and left/top alignment.
                this.message = "";
                this.fontName = "Tahoma";
                this.fontSize = 12;
                this.fontColor = 0;
                int[] numArray = new int[4];
                numArray[0] = 0;
                numArray[1] = 0;
                numArray[2] = 200;
                numArray[3] = 20;
                this.location = numArray;
                this.bold = false;
                this.italic = false;
                this.hAlign = "left";
                this.vAlign = "top";
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
    }
}
