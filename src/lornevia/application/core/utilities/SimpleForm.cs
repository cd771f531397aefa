/*
 * Provides a Windows Forms window that callers drive through static methods taking plain object
 * handles: create or createModal, then addControl, setPosition, show and close. Each handle-taking
 * method except the box setters checks the handle's type with verify first. The title is the
 * product name of a bound application, if one exists. Each time the window is shown, it is made
 * topmost. The message methods wrap MessageBox, turning bit flags into buttons and an icon, and
 * turning the result back into a single flag.
 */
namespace lornevia.application.core.utilities
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing;
    using java.lang;
    using System = global::System;
    using java.util;
    using lornevia.application.core.exceptions;
    using lornevia.core;
    using lornevia.toolkit;
    using lornevia.c4;
    using lornevia.c4.utilities;

    public class SimpleForm : Form
    {
        private System.ComponentModel.Container components = null;

        private readonly lornevia.toolkit.Postmaster postmaster;
        private bool modal;

        /// <summary>
        /// Only reachable through create and createModal. The modal flag decides how show(object)
        /// displays the window. The title stays empty when no application is bound or the bound
        /// object is not a Product.
        /// </summary>
        private SimpleForm(bool modal)
        {
            components = null;
            InitializeComponent();
            postmaster = ( lornevia.toolkit.Postmaster ) ( ( ContextAspectFactory ) ContextBroker.bindToObject( "#ImagingContext" ) ).get( "#Postmaster" );
            this.modal = modal;

            System.String appName = "";
            if ( ContextBroker.isBound( "@Application.Application" ) )
            {
                System.Object obj = ContextBroker.bindToObject( "@Application.Application" );
                if ( obj is Product )
                {
                    Product app = ( Product ) obj;
                    Information info = ( Information ) Result.resolve( app.getInformation() );
                    appName = Result.resolveAsString( info.getProductName() );
                }
            }
            this.Text = appName;
        }

        public new virtual System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Always shows non-modally, whatever the modal flag says.
        /// </summary>
        public static void show(SimpleForm simpleForm)
        {
            simpleForm.Show();
        }

        /// <summary>
        /// Returns true only for OK; a Yes result counts as false here, unlike in show(object).
        /// </summary>
        public static bool showModal(SimpleForm simpleForm)
        {
            return (!simpleForm.ShowDialog().Equals(DialogResult.OK)) ? false : true;
        }

        /// <summary>
        /// Turns the control box off by default (setControlBox can turn it back on) and hooks the
        /// Shown handler that makes the window topmost.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(lornevia.application.core.utilities.SimpleForm));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            Name = "SimpleForm";
            Shown += new System.EventHandler(SimpleForm_Shown);
            ResumeLayout(false);
        }

        public static System.Object create()
        {
            return new SimpleForm(false);
        }

        public static System.Object createModal()
        {
            return new SimpleForm(true);
        }

        /// <summary>
        /// The form's outer size is set to the control's size before the control is docked to fill.
        /// The client area, and with it the control, therefore ends up smaller by the frame and
        /// title bar.
        /// </summary>
        public static void addControl(System.Object form, System.Object control)
        {
            verify("addControl", "form", form, Class.FromType(typeof( SimpleForm )));
            verify("addControl", "control", control, Class.FromType(typeof( Control)));

            SimpleForm simpleForm = (SimpleForm) form;
            Control cc = (Control)control;
            simpleForm.SuspendLayout();
            simpleForm.Size = cc.Size;
            cc.Dock = DockStyle.Fill;
            simpleForm.Controls.Add(cc);
            simpleForm.ResumeLayout();
        }

        /// <summary>
        /// A negative argument keeps the current value. For example, setPosition(f, -1, 50, 400,
        /// -1) keeps X and the height, moves Y to 50 and sets the width to 400.
        /// </summary>
        public static void setPosition(System.Object form, int x, int y, int w, int h)
        {
            verify("setPosition", "form", form, Class.FromType(typeof( SimpleForm )));

            SimpleForm simpleForm = (SimpleForm) form;
            int xx = (x >= 0) ? x : simpleForm.Location.X;
            int yy = (y >= 0) ? y : simpleForm.Location.Y;
            int ww = (w >= 0) ? w : simpleForm.Size.Width;
            int hh = (h >= 0) ? h : simpleForm.Size.Height;
            simpleForm.Location = new Point(xx, yy);
            simpleForm.Size = new System.Drawing.Size(ww, hh);
        }

        /// <summary>
        /// A non-modal show returns true at once, because ret keeps its OK default. A modal show
        /// returns true only when the dialog ends with OK or Yes.
        /// </summary>
        public static bool show(object form)
        {
            verify( "show", "form", form, Class.FromType( typeof( SimpleForm ) ) );

            DialogResult ret = DialogResult.OK;
            SimpleForm simpleForm = ( SimpleForm ) form;
            if ( simpleForm.modal )
            {
                ret = simpleForm.ShowDialog();
            }
            else
            {
                simpleForm.Show();
            }

            bool show = ( !ret.Equals( DialogResult.OK ) && !ret.Equals( DialogResult.Yes ) ) ? false : true;
            return show;
        }

        public static void close(System.Object form)
        {
            verify("close", "form", form, Class.FromType(typeof( SimpleForm )));

            ( ( SimpleForm ) form ).Close();
        }

        /// <summary>
        /// Shows a single OK button with no icon and an empty title.
        /// </summary>
        public static int message( System.String text )
        {
            return message( text, "" );
        }

        public static int message( System.String text, System.String title)
        {
            return message(text, title, MessageFlags.OK);
        }
        
        /// <summary>
        /// The five low bits choose the icon and the higher bits choose buttons; callers combine
        /// them with |, for example ICON_QUESTION | YES | CANCEL.
        /// </summary>
        public sealed class MessageFlags : System.Object
        {
            public const int ICON_ERROR = 0x01;
            public const int ICON_INFORMATION = 0x02;
            public const int ICON_QUESTION = 0x04;
            public const int ICON_WARNING = 0x08;
            public const int ICON_WORKING = 0x10;
            // buttons
            public const int OK = 0x20;
            public const int CANCEL = 0x40;
            public const int YES = 0x80;
            public const int NO = 0x100;
            public const int RETRY = 0x200;
            public const int ABORT = 0x400;
            public const int IGNORE = 0x800;

            public MessageFlags()
            {
            }

            public new System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
        
        /// <summary>
        /// Results not listed below, such as OK or None, are reported as MessageFlags.OK.
        /// </summary>
        public static int message( System.String text, System.String title, int style )
        {
            DialogResult result = MessageBox.Show(text, title, getMessageBoxButtons(style), getMessageBoxIcon(style) );
            
            int ret;
            if ( result.Equals( DialogResult.Abort ) )
            {
                ret = MessageFlags.ABORT;
            }
            else if ( result.Equals( DialogResult.Cancel ) )
            {
                ret = MessageFlags.CANCEL;
            }
            else if ( result.Equals( DialogResult.Ignore ) )
            {
                ret = MessageFlags.IGNORE;
            }
            else if ( result.Equals( DialogResult.No ) )
            {
                ret = MessageFlags.NO;
            }
            else if ( result.Equals( DialogResult.Retry ) )
            {
                ret = MessageFlags.RETRY;
            }
            else if ( result.Equals( DialogResult.Yes ) )
            {
                ret = MessageFlags.YES;
            }
            else
            {
                ret = MessageFlags.OK;
            }

            return ret;
        }

        /// <summary>
        /// Tests run in the order OK, YES, RETRY, so OK|YES gives a plain OK button. RETRY alone
        /// gives RetryCancel, while CANCEL, NO, ABORT or IGNORE on their own fall through to OK.
        /// </summary>
        private static MessageBoxButtons getMessageBoxButtons( int style  )
        {
            MessageBoxButtons buttons;
            if ( ( style & MessageFlags.OK ) == MessageFlags.OK )
            {
                if ( ( style & MessageFlags.CANCEL ) == MessageFlags.CANCEL )
                {
                    buttons = MessageBoxButtons.OKCancel;
                }
                else
                {
                    buttons = MessageBoxButtons.OK;
                }
            }
            else if ( ( style & MessageFlags.YES ) == MessageFlags.YES )
            {
                if ( ( style & MessageFlags.CANCEL ) == MessageFlags.CANCEL )
                {
                    buttons = MessageBoxButtons.YesNoCancel;
                }
                else
                {
                    buttons = MessageBoxButtons.YesNo;
                }
            }
            else if ( ( style & MessageFlags.RETRY ) == MessageFlags.RETRY )
            {
                if ( ( style & MessageFlags.ABORT ) == MessageFlags.ABORT )
                {
                    buttons = MessageBoxButtons.AbortRetryIgnore;
                }
                else
                {
                    buttons = MessageBoxButtons.RetryCancel;
                }
            }
            else
            {
                buttons = MessageBoxButtons.OK;
            }

            return buttons;
        }
        
        /// <summary>
        /// The first matching flag wins, so ICON_ERROR|ICON_WARNING shows Stop; ICON_WORKING maps
        /// to Hand.
        /// </summary>
        private static MessageBoxIcon getMessageBoxIcon( int style  )
        {
            MessageBoxIcon buttons;
            if ( ( style & MessageFlags.ICON_ERROR ) == MessageFlags.ICON_ERROR )
            {
                buttons = MessageBoxIcon.Stop;
            }
            else if ( ( style & MessageFlags.ICON_INFORMATION ) == MessageFlags.ICON_INFORMATION )
            {
                buttons = MessageBoxIcon.Information;
            }
            else if ( ( style & MessageFlags.ICON_QUESTION ) == MessageFlags.ICON_QUESTION )
            {
                buttons = MessageBoxIcon.Question;
            }
            else if ( ( style & MessageFlags.ICON_WARNING ) == MessageFlags.ICON_WARNING )
            {
                buttons = MessageBoxIcon.Warning;
            }
            else if ( ( style & MessageFlags.ICON_WORKING ) == MessageFlags.ICON_WORKING )
            {
                buttons = MessageBoxIcon.Hand;
            }
            else
            {
                buttons = MessageBoxIcon.None;
            }

            return buttons;
        }
        
        /// <summary>
        /// The null test runs first so that it gets its own message; isInstance also accepts
        /// subclasses of c.
        /// </summary>
        private static void verify(System.String fn, System.String arg, System.Object obj, Class c)
        {
            if (obj == null)
                throw new AppIllegalArgumentException(fn + "(): " + arg + " must not be null.");
            if (!(c.isInstance(obj)))
                throw new AppIllegalArgumentException(fn + "(): " + arg + " must be a " + c.getName() + ".");
        }

        /// <summary>
        /// Runs on each Shown event.
        /// </summary>
        private void SimpleForm_Shown(System.Object sender, System.EventArgs e)
        {
            WindowingUtil.setTopMost(this.Handle);
        }

        /// <summary>
        /// This setter and the three below cast without verify, so a wrong type throws
        /// InvalidCastException and a null form throws NullReferenceException.
        /// </summary>
        public static void setControlBox(System.Object form, bool property)
        {
            SimpleForm simpleForm = (SimpleForm) form;
            simpleForm.ControlBox = property;
        }

        public static void setMaximizeBox(System.Object form, bool property)
        {
            SimpleForm simpleForm = (SimpleForm) form;
            simpleForm.MaximizeBox = property;
        }

        public static void setMinimizeBox(System.Object form, bool property)
        {
            SimpleForm simpleForm = (SimpleForm) form;
            simpleForm.MinimizeBox = property;
        }
        
        public static void setText(System.Object form, System.String text)
        {
            SimpleForm simpleForm = (SimpleForm) form;
            simpleForm.Text = text;
        }
    }
}
