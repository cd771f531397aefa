/*
 * Times how long studies take to load and render by stepping a small state machine once for each
 * file named in the Files preference. advance is the single transition function: it stamps the
 * current time for the state being left, then moves on. A Postmaster-posted AdvanceRunnable ends
 * each wait, loadNextStudy starts each load, and ProgressModelListener ends the load and render
 * phases based on changes to the LoadProgress count. Each return to Idle logs both durations and
 * moves to the next file; at the end of the list the test either stops or starts the next run.
 */
using System;
using lornevia.application.data;
using lornevia.application.ui.progressbar;
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit;

namespace lornevia.application.mirror
{
// This class is a crude attempt to perform some performance measurements on the Mirror
// load times. It implements the state machine described below and will attempt to load the
// specified files in sequence. All activity is performed on the window thread, so do not move
// your mouse while the load process is taking place.
// Every time the test goes from RENDER back to IDLE it writes a record to the log, so that
// you can later calculate:
//    Run:   which run of the test this was.
//    File:  The name of the file.
//    Load:  Number of ms from the start of loading until loading was reported complete.
//    Render:Number of ms from the end of loading until rendering was reported complete.

public partial class PerformanceTest
{
    /// <summary>
    /// Semicolon-separated list from the Files preference with empty entries dropped;
    /// "a.xml;;b.xml" yields two files and an empty preference yields none.
    /// </summary>
    private static readonly String[] files = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(PerformanceTest)), "Files", "").Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);

    private static String[] xmls;

    /// <summary>
    /// Delay before the first load of the test, and the starting value of interloadDelay.
    /// </summary>
    private  const int DEFAULT_INTERLOAD_DELAY = 30000;   // ms

    /// <summary>
    /// Listener that setProgressBar moves between progress models; created once per test.
    /// </summary>
    private readonly StateChangeListener progressModelSink;

    private  const String logFile = "C:\\performance.txt";

    private readonly Postmaster postmaster;

    private Actor progressBar;

    private int currentFile;

    /*
	 * State transition diagram is:
	 *							 --------<---------<-------
	 *							|                          |
	 * INACTIVE ----> IDLE ----> WAITING ----> LOAD ----> RENDER (LOAD is complete)
	 * 
	 * No state transitions to the same state (we don't detect self-loops)
	 */
    private sealed class States
    {
        public  const int Inactive = 0;

        public  const int Idle = 1;

        public  const int Waiting = 2;

        public  const int Loading = 3;

        public  const int Rendering = 4;

        public  const int Count = 5;

        private States()
        {
        }
    }

    /// <summary>
    /// Serves both as the current state and as the index into times; it takes only the values
    /// defined in States.
    /// </summary>
    private int state;

    /// <summary>
    /// Timestamp in ms for each state, written by advance when that state is left and reset after
    /// each logged record.
    /// </summary>
    private long[] times;

    private int runCount;

    private int runCurrent;

    /// <summary>
    /// Delay used between loads after the first one.
    /// </summary>
    private int interloadDelay;

    private bool firstStudy;

    public class ProgressModelListener : StateChangeListener
    {
        private PerformanceTest test;

        /// <summary>
        /// Acts only when one of the event's changes is an attribute change on the progress count;
        /// it then reads the count, defaulting to -1 when absent, so a missing value never advances
        /// the state.
        /// </summary>
        public virtual void occurred(Object source, StateChangeEvent e)
        {
            bool has_count = false;
            for (int i = 0; i < e.size(); ++i)
            {
                StateChange change = e.get(i);
                if (change is AttributeStateChange)
                {
                    AttributeStateChange cc = (AttributeStateChange)
                                              change;
                    if (cc.tag() == ProgressBar.Model.Progress.count)
                    {
                        has_count = true;
                    }
                }
            }

            if (has_count)
            {
                DataSet model = this.test.getProgressModel();
                int count = model.getIntAt(ProgressBar.Model.Progress.
                                count, 0, -1);
                // A nonzero count while Loading moves to Rendering, and a count back at zero while
                // Rendering moves to Idle; every other combination leaves the state alone.
                if (count >= 0)
                {
                    // Advance only if processing is complete
                    if (((count == 0) && (this.test.state == 
                                       PerformanceTest.States.Rendering))
                            || ((count != 0) && (this.test.state == 
                                         PerformanceTest.States.Loading)))
                    {
                        this.test.advance();
                    }
                }
            }
        }

        public ProgressModelListener(PerformanceTest test)
        {
            this.test = test;
        }
    }

    public class AdvanceRunnable : java.lang.Runnable
    {
        private PerformanceTest test;

        public virtual void run()
        {
            this.test.advance();
        }

        public AdvanceRunnable(PerformanceTest test)
        {
            this.test = test;
        }
    }

    /// <summary>
    /// Runs start at 1 with runCount 0 and a delay of 30000 ms. After initialize, advance is called
    /// once; from Inactive it only stamps times[0] without making a transition.
    /// </summary>
    public PerformanceTest(Actor progressBar)
    {
        this.progressModelSink = new PerformanceTest.ProgressModelListener(this);
        // Postmaster is taken from the #ImagingContext factory; advance posts its delayed wake-ups
        // to it.
        this.postmaster = (Postmaster)
                          ((ContextAspectFactory)(ContextBroker.bindToObject(
                                                          "#ImagingContext"))).get(
                              "#Postmaster");
        this.progressBar = null;
        this.currentFile = 0;
        this.state = States.Inactive;
        this.times = new long[States.Count];
        this.runCount = 0;
        this.runCurrent = 1;
        this.interloadDelay = PerformanceTest.DEFAULT_INTERLOAD_DELAY;
        this.firstStudy = true;
        this.initialize(progressBar);
        this.advance();
    }

    /// <summary>
    /// Detaches the sink from the previous bar's LoadProgress model before switching, so only the
    /// new bar's model drives advance.
    /// </summary>
    public virtual void setProgressBar(Actor progressBar)
    {
        DataSet progressModel = null;
        progressModel = this.getProgressModel();
        if (progressModel != null)
        {
            progressModel.removeListener(this.progressModelSink);
        }

        this.progressBar = progressBar;
        progressModel = this.getProgressModel();
        if (progressModel != null)
        {
            progressModel.addListener(this.progressModelSink);
        }
    }

    public virtual bool active()
    {
        return this.state != States.Inactive;
    }

    /// <summary>
    /// The stamp comes before the switch, so times[Waiting] marks the start of loading and
    /// times[Loading] marks the moment loading is reported.
    /// </summary>
    private void advance()
    {
        this.times[this.state] = new java.util.Date().getTime();
        switch (this.state)
        {
            case States.Idle:
            {
                this.state = States.Waiting;
                // The first wait always uses the 30000 ms default; later waits use interloadDelay.
                this.postmaster.post(new PerformanceTest.AdvanceRunnable(this), 
                                  !this.firstStudy ? this.interloadDelay : 
                                  PerformanceTest.DEFAULT_INTERLOAD_DELAY);
                this.firstStudy = false;
                break;
            }

            case States.Waiting:
            {
                this.state = States.Loading;
                this.loadNextStudy();
                break;
            }

            case States.Loading:
            {
                this.state = States.Rendering;
                break;
            }

            // After logging, the file index moves on. Past the last file, the test becomes
            // Inactive if this was run runCount; otherwise the next run restarts at file 0.
            case States.Rendering:
            {
                this.state = States.Idle;
                this.logResults();
                ++this.currentFile;
                if (this.currentFile >= PerformanceTest.files.Length)
                {
                    if (this.runCurrent == this.runCount)
                    {
                        this.state = States.Inactive;
                    }
                    else
                    {
                        ++this.runCurrent;
                        this.currentFile = 0;
                    }
                }

                // This recursive call moves from Idle straight on to Waiting and schedules the
                // next load; from Inactive it only stamps times[0].
                this.advance();
                break;
            }
        }
    }

    /// <summary>
    /// Returns the entry of the bar's progress sequence whose name equals LoadProgress ignoring
    /// case, or null if the bar, its model or that entry is missing.
    /// </summary>
    private DataSet getProgressModel()
    {
        if ((this.progressBar != null) && (this.progressBar.getModel() != 
                                               null) && this.progressBar.
                                               getModel().contains(
                                ProgressBar.Model.progress))
        {
            SequenceAttribute progressModelList = 
                (SequenceAttribute)
                this.progressBar.getModel().get(ProgressBar.Model.progress);
            for (java.util.Iterator it = progressModelList.iterator(); it.hasNext(); )
            {
                DataSet m = (DataSet)it.next();
                if (String.Equals(m.getStringAt(ProgressBar.Model.Progress.name, 0, ""),
                        "LoadProgress", StringComparison.OrdinalIgnoreCase))
                {
                    return m;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// For example, times[Waiting]=1000, times[Loading]=4500 and times[Rendering]=6000 give load
    /// 3500 and render 1500, recorded as "mirror, 1, a.xml, 3500, 1500" in run 1. currentFile must
    /// still point at the finished file, which is why advance increments it only afterwards.
    /// </summary>
    private void logResults()
    {
        long load = this.times[States.Loading] - this.times[States.Waiting];
        long render = this.times[States.Rendering] - this.times[States.Loading];
        String s = "mirror, " + this.runCurrent + ", " + PerformanceTest.files[
                       this.currentFile] + ", " + load + ", " + render;
        writeToLog(s, true);
        this.times = new long[States.Count];
    }

    /// <summary>
    /// Looks up the application data backbone through ContextBroker and casts it.
    /// </summary>
    private DataBackbone getDataBackbone()
    {
        return (DataBackbone)ContextBroker.bindToObject(
            "@Application.DataBackbone");
    }
}
}
