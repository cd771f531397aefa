using System;
using lornevia.core;
using lornevia.util;

namespace lornevia.application.mirror
{
public partial class PerformanceTest
{
    /// <summary>
    /// Watches the progress bar and reads the number of runs ("Runs", 1 by default) and the delay
    /// between studies ("InterloadDelay", ms) from the preferences; with files to load the test
    /// leaves Inactive for Idle, so the first advance starts it.
    /// </summary>
    private void initialize(Actor progressBar)
    {
        java.lang.Class klass = java.lang.Class.FromType(typeof(PerformanceTest));
        this.runCount = Preference.getInt(klass, "Runs", 1);
        this.interloadDelay = Preference.getInt(klass, "InterloadDelay", PerformanceTest.DEFAULT_INTERLOAD_DELAY);
        this.setProgressBar(progressBar);
        if (PerformanceTest.files.Length > 0 && this.runCount > 0)
        {
            this.state = States.Idle;
        }
    }

    private void loadNextStudy()
    {
        this.getDataBackbone().loadData(new String[]{PerformanceTest.files[this.currentFile]});
    }

    private static void writeToLog(String line, bool append)
    {
        System.IO.StreamWriter writer = new System.IO.StreamWriter(PerformanceTest.logFile, append);
        try
        {
            writer.WriteLine(line);
        }
        finally
        {
            writer.Close();
        }
    }
}
}
