/*
 * Tracks a list of progress entries held in a DataSet model that is wired to a named port, and
 * exposes the count, total and formatted message of whichever entry is current. Connecting or
 * disconnecting the model, or changing its attributes, reaches ModelPortListener or
 * ModelStateListener, which call reset or refresh. reset picks the next entry whose total is above
 * zero. When the model's interval is above zero and more than one entry is active, reset starts a
 * chain of TimerTick posts through the Postmaster, so the bar cycles between those entries.
 * ProgressBarCLR is a WinForms control that hands its Portal calls to a ProgressBarCore and paints
 * the current entry as a filled bar with centred text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using com.ms.vjsharp;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;
using java.awt;
using java.io;
using java.net;
using java.text;
using java.util;
using lornevia.application.ui;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
namespace lornevia.application.ui.progressbar
{
    /// <summary>
    /// Abstract portal whose subclass supplies refresh; every read goes through the DataSet wired
    /// to the MODEL port, so nothing is cached between calls.
    /// </summary>
    [JavaInterfaces("1;lornevia/core/Actor;")]
    public abstract class ProgressBar : lornevia.core.PortalImpl, Actor
    {
        /// <summary>
        /// The listeners are built first and registered at the end, so a model can only reach
        /// connected or occurred once the sentry, logger and postmaster fields are set.
        /// </summary>
        public ProgressBar(Portal owner) : base(owner, ProgressBar.DEFN)
        {
            this.modelPortSink = new ModelPortListener(this);
            this.model = new lornevia.data.model.DataDomainSentry(new DomainQualifier(this));
            this.modelSink = new ModelStateListener(this);
            this.logger = lornevia.application.core.utilities.Log.getLogger(this);
            this.logger.info("ProgressBar instantiation started.");
            // The cast throws InvalidCastException if the context returns an object of a different
            // type under that key.
            this.postmaster = (Postmaster)((ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
            this.posted = false;
            this.cancelPost = false;
            this.port(ProgressBar.MODEL).addListener(this.modelPortSink);
            this.model.addListener(this.modelSink);
            // Infoset.init has an empty body.
            ProgressBar.Infoset.init();
            this.logger.info("ProgressBar instantiation completed.");
        }
        [JavaFlags(1028)]
        public abstract void refresh();

        /// <summary>
        /// Reads the total attribute of the current entry, defaulting to 0, so it returns 0 both
        /// when no entry matches current and when the total is unset.
        /// </summary>
        public virtual int getTotal()
        {
            DataSet dataSet = this.currentProgress();
            return dataSet != null ? dataSet.getIntAt( ProgressBar.Model.Progress.total, 0, 0) : 0;
        }

        public virtual int getCount()
        {
            DataSet dataSet = this.currentProgress();
            return dataSet != null ? dataSet.getIntAt(ProgressBar.Model.Progress.count, 0, 0) : 0;
        }

        /// <summary>
        /// Returns "" unless a current entry exists with a total above zero; that guard keeps the
        /// percentage step from dividing by zero. Example: message "{c}/{t} {p}%" with count 3 and
        /// total 8 gives "3/8 37%", because 300 / 8 is integer-divided.
        /// </summary>
        public virtual String getMessage()
        {
            String text = "";
            DataSet dataSet = this.currentProgress();
            if (dataSet != null && this.getTotal() > 0)
            {
                text = dataSet.getStringAt( ProgressBar.Model.Progress.message, 0, "");
                text = this.replaceAll(text, "{c}", StringImpl.valueOf(this.getCount()));
                text = this.replaceAll(text, "{t}", StringImpl.valueOf(this.getTotal()));
                text = this.replaceAll(text, "{p}", StringImpl.valueOf(this.getCount() * 100 / this.getTotal()));
            }
            return text;
        }

        /// <summary>
        /// Moves current to the next active entry, then rotates only if interval &gt; 0 and at
        /// least two entries have a total above zero. Example: totals 5, 0, 2 give activeCount 2,
        /// so the timer starts. refresh is always called last, whichever way the timer decision
        /// goes.
        /// </summary>
        private void reset()
        {
            bool rotate = false;
            if (this.getModel() != null)
            {
                this.nextProgress();
                if (this.getModel().getIntAt(ProgressBar.Model.interval, 0, 0) > 0)
                {
                    SequenceAttribute sequenceAttribute = (SequenceAttribute)this.getModel().get(ProgressBar.Model.progress);
                    int activeCount = 0;
                    if (sequenceAttribute != null)
                    {
                        for (int i = 0; i < sequenceAttribute.size(); i++)
                        {
                            if (this.progressActive(sequenceAttribute.get(i)))
                            {
                                activeCount++;
                            }
                        }
                        rotate = (activeCount > 1);
                    }
                }
            }
            if (rotate)
            {
                this.startTimer();
            }
            else
            {
                this.stopTimer();
            }
            this.refresh();
        }

        /// <summary>
        /// The posted flag keeps at most one TimerTick queued, so repeated resets while rotating do
        /// not stack extra ticks; clearing cancelPost revives a tick that stopTimer had marked.
        /// </summary>
        private void startTimer()
        {
            this.cancelPost = false;
            if (!this.posted)
            {
                this.posted = true;
                // The delay is the model's interval, read at posting time, so later interval
                // changes affect only the next post.
                this.postmaster.post(new TimerTick(this), this.getModel().getIntAt(ProgressBar.Model.interval, 0, 0));
            }
        }

        /// <summary>
        /// A tick that is already posted is not withdrawn; the flag makes it skip reset when it
        /// runs, which ends the chain.
        /// </summary>
        private void stopTimer()
        {
            this.cancelPost = true;
        }

        /// <summary>
        /// Searches cyclically from the entry after the current one for an entry with total above
        /// zero and makes its name current. With no current entry the index stays -1, so the search
        /// starts at 0. Example: size 3 with current at index 2 starts at index 0.
        /// </summary>
        private void nextProgress()
        {
            if (this.getModel() != null)
            {
                DataSet dataSet = this.currentProgress();
                SequenceAttribute sequenceAttribute = (SequenceAttribute)this.getModel().get(ProgressBar.Model.progress);
				int currentIndex = -1;
                if (dataSet != null)
                {
                    // sequenceAttribute is non-null here, because currentProgress only returns an
                    // entry it found in this same sequence.
                    for (int i = 0; i < sequenceAttribute.size(); i++)
                    {
                        // Matching is by reference, so an entry is located by identity rather than
                        // by its name.
                        if (dataSet == sequenceAttribute.get(i))
                        {
                            currentIndex = i;
                            break;
                        }
                    }
                }
                if (sequenceAttribute != null && sequenceAttribute.size() > 0)
                {
                    // remaining limits the scan to one pass over the sequence; if no entry is
                    // active, current keeps its old value.
                    int remaining = sequenceAttribute.size();
                    int next = (currentIndex + 1) % sequenceAttribute.size();
                    while (true)
                    {
                        DataSet dataSet2 = sequenceAttribute.get(next);
                        if (this.progressActive(dataSet2))
                        {
                            this.getModel().setAt( ProgressBar.Model.current, 0, dataSet2.getStringAt(ProgressBar.Model.Progress.name, 0, ""));
                            break;
                        }
                        remaining--;
                        if (remaining == 0)
                        {
                            break;
                        }
                        next = (next + 1) % sequenceAttribute.size();
                    }
                }
                else
                {
                    // An empty or absent sequence clears current, so currentProgress then returns
                    // null.
                    this.getModel().setAt( ProgressBar.Model.current, 0, "");
                }
            }
        }

        /// <summary>
        /// Resolves current by name, comparing it with each entry's name in order and returning the
        /// first match, so with duplicate names only the earliest entry is reachable. An entry
        /// whose name is unset reads as "".
        /// </summary>
        private DataSet currentProgress()
        {
            if (this.getModel() != null)
            {
                SequenceAttribute sequenceAttribute = (SequenceAttribute)this.getModel().get(ProgressBar.Model.progress);
                if (sequenceAttribute != null && sequenceAttribute.size() > 0)
                {
                    String b = this.getModel().getStringAt(ProgressBar.Model.current, 0, ".no current.");
                    for (int i = 0; i < sequenceAttribute.size(); i++)
                    {
                        DataSet dataSet = sequenceAttribute.get(i);
                        String b2 = dataSet.getStringAt(ProgressBar.Model.Progress.name, 0, "");
                        if (StringImpl.equals(b, b2))
                        {
                            return dataSet;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// An entry counts as active whenever its total is above zero; count is not consulted, so a
        /// finished entry with count equal to total still takes part in rotation.
        /// </summary>
        private bool progressActive(DataSet progress)
        {
            return progress.getIntAt(ProgressBar.Model.Progress.total, 0, 0) > 0;
        }

        /// <summary>
        /// Plain literal replacement: each pass rebuilds the string around the first occurrence and
        /// then searches again from the start, until no occurrence is left.
        /// </summary>
        private String replaceAll(String s, String f, String r)
        {
            String text = s;
            int i = StringImpl.indexOf(text, f);
            while (i >= 0)
            {
                text = new java.lang.StringBuffer().append(StringImpl.substring(text, 0, i)).append(r).append(StringImpl.substring(text, i + StringImpl.length(f), StringImpl.length(text))).ToString();
                i = StringImpl.indexOf(text, f);
            }
            return text;
        }

        /// <summary>
        /// The model is the wire on the port's first pin, or null when the port has no pins.
        /// </summary>
        public override lornevia.data.model.DataSet getModel()
        {
            Port port = this.port(ProgressBar.MODEL);
            DataSet result = port.count() <= 0 ? null : (DataSet)port.pin(0).wire();
            return result;
        }

        /// <summary>
        /// Setting the same instance does nothing. Otherwise the old model is disconnected before
        /// the new one is connected, so the port listener sees disconnected and then connected;
        /// passing null only disconnects.
        /// </summary>
        public override void setModel(lornevia.data.model.DataSet model)
        {
            DataSet model2 = this.getModel();
            if (model2 == model)
            {
                return;
            }
            if (model2 != null)
            {
                this.port(MODEL).disconnect(model2);
            }
            if (model != null)
            {
                this.port(MODEL).connect(model);
            }
        }

        [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public override Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        /// <summary>
        /// Name of the single port that carries the model; ProgressBarCLR resolves ports by this
        /// name through the core.
        /// </summary>
        public const String MODEL = "#ModelPort";

        /// <summary>
        /// Definition passed to the base constructor, declaring the MODEL port with DataSet as its
        /// accepted class.
        /// </summary>
        private static readonly Port.Definition[] DEFN = { new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }) };

        private Portal.Listener modelPortSink;

        /// <summary>
        /// Sentry that is given the connected DataSet and forwards its state changes to modelSink;
        /// its qualifier answers true for every candidate.
        /// </summary>
        private readonly DataSentry model;

        private readonly StateChangeListener modelSink;

        private Logger logger;

        private readonly Postmaster postmaster;

        /// <summary>
        /// True from the moment a TimerTick is posted until that tick runs.
        /// </summary>
        private bool posted;

        /// <summary>
        /// Set by stopTimer and read by the next TimerTick, which then skips reset and clears the
        /// flag again.
        /// </summary>
        private bool cancelPost;

        /// <summary>
        /// Attribute tags of the model and the template from preferences; the tags are resolved
        /// through Infoset.tag when the class initialises.
        /// </summary>
        [JavaFlags(57)]
		public sealed class Model
		{
			[JavaFlags(25)]
			public static DataSet template()
			{
				// Returns a copy of the shared template on each call; connected passes it to
				// complete on every newly wired model.
				return (DataSet)mq.copy();
			}

			[JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public sealed override String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

			public static readonly int interval = Infoset.tag("interval");

			public static readonly int current = Infoset.tag("current");

			public static readonly int progress = Infoset.tag("progress");

			/// <summary>
			/// Loaded through Preference.getTemplate with the Infoset class and the named template,
			/// graft and XML resource.
			/// </summary>
			private static readonly DataSet mq = lornevia.util.Preference.getTemplate(Infoset.klass(), "ProgressBar.template", "ProgressBar.graft", "progressbar.xml");

	
            /// <summary>
            /// Attribute tags read from each entry in the progress sequence.
            /// </summary>
            [JavaFlags(57)]
			public sealed class Progress
			{
				[JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public object MemberwiseClone()
				{
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				[JavaFlags(4227073)]
				public sealed override String ToString()
				{
					return ObjectImpl.jloToString(this);
				}

				public const String Name = "progressbar:Progress";

				public static readonly int name = Infoset.tag("name");

				public static readonly int count = Infoset.tag("count");

				public static readonly int total = Infoset.tag("total");

				public static readonly int message = Infoset.tag("message");
			}
		}

        /// <summary>
        /// Reacts to the model port: connected prepares a newly wired DataSet and resets, and
        /// disconnected empties the sentry and resets.
        /// </summary>
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [JavaFlags(32)]
        [InnerAttribute()]
        public class ModelPortListener : lornevia.core.Portal.Listener
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private ProgressBar progressBar;

            public virtual void connected(lornevia.core.Pin pin)
            {
                DataSet dataSet = (DataSet)pin.wire();
                // A pin with no DataSet on its wire is ignored.
                if (dataSet == null)
                {
                    return;
                }
                this.progressBar.logger.info("Control model set.");
                // The model is completed from the template before the sentry receives it, and
                // reset runs afterwards so it reads the completed attributes.
                dataSet.complete(ProgressBar.Model.template());
                this.progressBar.model.setDataSet(dataSet);
                this.progressBar.reset();
            }

            public virtual void disconnected(lornevia.core.Pin pin)
            {
                this.progressBar.logger.info("Control model unset.");
                this.progressBar.model.setDataSet(null);
                this.progressBar.reset();
            }

            public ModelPortListener(ProgressBar progressBar)
            {
                this.progressBar = progressBar;
                if (progressBar == null)
                {
                    ObjectImpl.getClass(progressBar);
                }
            }

            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public sealed override String ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Qualifier whose belongs answers true for every candidate and parent.
        /// </summary>
        [JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;"), InnerAttribute(), JavaFlags(32)]
        public class DomainQualifier : lornevia.data.model.DataDomainSentry.Qualifier
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private ProgressBar progressBar;
            
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }

            public DomainQualifier(ProgressBar progressBar)
            {
                this.progressBar = progressBar;
                if (progressBar == null)
                {
                    ObjectImpl.getClass(progressBar);
                }
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public sealed override String ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Routes each attribute change in an event to reset, refresh or a change of current,
        /// according to its tag; one event can trigger several calls.
        /// </summary>
        [InnerAttribute(), JavaFlags(32), JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class ModelStateListener : lornevia.data.model.StateChangeListener
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private ProgressBar progressBar;

            public virtual void occurred(Object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        AttributeStateChange attributeStateChange = (AttributeStateChange)e.get(i);
                        int tag = attributeStateChange.tag();
                        // A change to the interval or the entry list can change how many entries
                        // are active, so the entry and the timer decision are both recomputed.
                        if (tag == ProgressBar.Model.interval || tag == ProgressBar.Model.progress)
                        {
                            this.progressBar.reset();
                        }
                        else if (tag == ProgressBar.Model.current || tag == ProgressBar.Model.Progress.name)
                        {
                            this.progressBar.refresh();
                        }
                        else if (tag == ProgressBar.Model.Progress.count || tag == ProgressBar.Model.Progress.total || tag == ProgressBar.Model.Progress.message)
                        {
                            // The event source is treated as the entry whose count, total or
                            // message changed.
                            DataSet dataSet = (DataSet)e.getSource();
                            // Any active entry that gets updated becomes current at once, so the
                            // entry most recently updated is shown.
                            if (this.progressBar.progressActive(dataSet))
                            {
                                this.progressBar.getModel().setAt(ProgressBar.Model.current, 0, dataSet.getStringAt(ProgressBar.Model.Progress.name, 0, ""));
                                this.progressBar.refresh();
                            }
                            else if (this.progressBar.currentProgress() == dataSet)
                            {
                                this.progressBar.reset();
                            }
                        }
                    }
                }
            }

            public ModelStateListener(ProgressBar progressBar)
            {
                this.progressBar = progressBar;
                if (progressBar == null)
                {
                    ObjectImpl.getClass(progressBar);
                }
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public sealed override String ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// One link in the rotation chain: startTimer posts a tick, run calls reset, and reset
        /// calls startTimer again while two or more entries stay active.
        /// </summary>
        [JavaFlags(32), JavaInterfaces("1;java/lang/Runnable;"), InnerAttribute()]
        public class TimerTick : java.lang.Runnable
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private ProgressBar progressBar;

            public virtual void run()
            {
                // posted is cleared before reset, so the startTimer inside reset can queue the
                // next tick.
                this.progressBar.posted = false;
                if (!this.progressBar.cancelPost)
                {
                    this.progressBar.reset();
                    return;
                }
                // A cancelled tick only clears the flag and posts nothing, so the chain stops
                // here.
                this.progressBar.cancelPost = false;
            }

            public TimerTick(ProgressBar progressBar)
            {
                this.progressBar = progressBar;
                if (progressBar == null)
                {
                    ObjectImpl.getClass(progressBar);
                }
            }

            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public sealed override String ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Holds the attribute definitions loaded from ProgressBarInfoset.xml under the prefix
        /// "progressbar"; tag turns an attribute name into its integer tag.
        /// </summary>
        [JavaFlags(57)]
        public sealed class Infoset
        {
            [JavaFlags(25)]
            public static String prefix()
            {
                return "progressbar";
            }

            [JavaFlags(8)]
            public static java.lang.Class klass()
            {
                return java.lang.Class.FromType(typeof(ProgressBar.Infoset));
            }

            [JavaFlags(8)]
            public static void init()
            {
            }

            public static int tag(String name)
            {
                // Looks the name up in the loaded infoset; the Model and Progress tag fields
                // depend on this lookup.
                return ProgressBar.Infoset.instance.getAttributeDefinition(name).getTag();
            }

            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public sealed override String ToString()
            {
                return ObjectImpl.jloToString(this);
            }

            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "ProgressBarInfoset.xml");
        }

    }

    /// <summary>
    /// WinForms control that forwards its Portal and model members to an inner ProgressBarCore and
    /// draws progress inside a single label.
    /// </summary>
    [JavaInterfaces("3;lornevia/core/Portal;lornevia/core/Actor;lornevia/core/Viewable;")]
    public class ProgressBarCLR : UserControl, Portal, Actor, Viewable
    {
        public ProgressBarCLR()
        {
            this.components = null;
            // The label is created before the core, so progressLabel exists by the time the core
            // can call refresh.
            this.InitializeComponent();
            this.core = new ProgressBarCore(this, this);
            // An empty string means no colour was configured, and painting then falls back to the
            // system Control brush.
            this.backColour = lornevia.util.Preference.getString(ObjectImpl.getClass(this), "BackColour", "");
        }

        [JavaFlags(4)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This member and the others down to setModel only delegate to the core, which was built
        /// with this control as its owner.
        /// </summary>
        public virtual java.util.Iterator ports()
        {
            return this.core.ports();
        }

        public virtual Port port(String name)
        {
            return this.core.port(name);
        }

        public virtual void addPort(Port.Definition defn)
        {
            this.core.addPort(defn);
        }

        public virtual bool containsPort(String role)
        {
            return this.core.containsPort(role);
        }

        public virtual void clear()
        {
            this.core.clear();
        }

        public virtual void addListener(Portal.Listener listener)
        {
            this.core.addListener(listener);
        }

        public virtual void removeListener(Portal.Listener listener)
        {
            this.core.removeListener(listener);
        }

        public virtual DataSet getModel()
        {
            return this.core.getModel();
        }

        public virtual void setModel(DataSet model)
        {
            this.core.setModel(model);
        }

        [JavaFlags(4)]
        public virtual void refresh()
        {
            this.reconfigureProgressBar();
        }

        private void reconfigureProgressBar()
        {
            this.progressLabel.Invalidate();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressBarCLR));
            this.progressLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.progressLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.progressLabel, "progressLabel");
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.progressLabel_Paint);
            this.Controls.Add(this.progressLabel);
            this.Name = "ProgressBarCLR";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Draws the current entry: the filled part, then the unfilled rest in the background
        /// brush, then the message centred on the label. When the total is 0, only the background
        /// is painted.
        /// </summary>
        private void progressLabel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            System.Drawing.Brush brush = !StringImpl.equals(this.backColour, "") ? new System.Drawing.SolidBrush(System.Drawing.Color.FromName(this.backColour)) : System.Drawing.SystemBrushes.Control;
            int count = this.core.getCount();
            int total = this.core.getTotal();
            if (total > 0)
            {
                // The percentage is clamped to 0 to 100, so a count above the total draws a full
                // bar.
                int percent = java.lang.Math.min(java.lang.Math.max(count * 100 / total, 0), 100);
                // The product is integer-divided before the cast, so Floor receives a whole
                // number. Example: width 200 at 37 percent gives 7400 / 100 = 74 pixels filled.
                int filledWidth = com.ms.vjsharp.util.Utilities.doubleToInt(System.Math.Floor((double)(this.progressLabel.ClientRectangle.Width * percent / 100)));
                int height = this.progressLabel.ClientRectangle.Height;
                int x = this.progressLabel.ClientRectangle.X;
                int y = this.progressLabel.ClientRectangle.Y;
                // At zero width nothing is filled, and the area keeps whatever the label painted
                // itself.
                if (filledWidth > 0 && height > 0)
                {
                    System.Drawing.Rectangle rect = new System.Drawing.Rectangle(x, y, filledWidth, height);
                    System.Drawing.Brush brush2 = new System.Drawing.Drawing2D.LinearGradientBrush( rect, System.Drawing.Color.FromArgb(58, 96, 151), System.Drawing.Color.FromArgb(181, 237, 254), System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
                    e.Graphics.FillRectangle(brush, x + filledWidth, y, this.progressLabel.ClientRectangle.Width - filledWidth, height);
                    e.Graphics.FillRectangle(brush2, x, y, filledWidth, height);
                }
                // Text is drawn only above 0 percent and when a message exists; getMessage is
                // computed again for each call.
                if (percent > 0 && !StringImpl.equals(this.core.getMessage(), ""))
                {
                    System.Drawing.Brush brush3 = new System.Drawing.SolidBrush(this.progressLabel.ForeColor);
                    String message = this.core.getMessage();
                    System.Drawing.SizeF sizeF = e.Graphics.MeasureString(message, this.progressLabel.Font);
                    // Centring uses the label's Width and Height rather than its client rectangle.
                    float x2 = (progressLabel.Width - sizeF.Width) / 2f;
                    float y2 = (progressLabel.Height - sizeF.Height) / 2f;
                    System.Drawing.RectangleF layoutRectangle = new System.Drawing.RectangleF( x2, y2, sizeF.Width, sizeF.Height);
                    e.Graphics.DrawString(message, this.progressLabel.Font, brush3, layoutRectangle);
                    return;
                }
            }
            else
            {
                e.Graphics.FillRectangle(brush, this.progressLabel.ClientRectangle);
            }
        }

        [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

		/// <summary>
		/// Concrete ProgressBar whose refresh forwards to the owning control; the control is passed
		/// as the owner of the base portal.
		/// </summary>
		[InnerAttribute(), JavaFlags(32)]
        public class ProgressBarCore : ProgressBar
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private ProgressBarCLR control;
            
            [JavaFlags(4)]
            public sealed override void refresh()
            {
                this.control.refresh();
            }

            public ProgressBarCore(ProgressBarCLR control, Portal owner) : base(owner)
            {
                this.control = control;
                if (control == null)
                {
                    ObjectImpl.getClass(control);
                }
            }
        }

		private System.Windows.Forms.Label progressLabel;

        /// <summary>
        /// The inner portal that owns the model port and its listeners.
        /// </summary>
        private readonly ProgressBar core;

        /// <summary>
        /// Colour name given to Color.FromName when painting, or "" when none is configured.
        /// </summary>
        private readonly String backColour;

        private System.ComponentModel.Container components;
    }
}
