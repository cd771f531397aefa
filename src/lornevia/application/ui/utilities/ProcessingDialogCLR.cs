/*
 * Runs a job on a background thread and shows a modal progress dialog only if the job outlasts a
 * short wait. The worker runs the job, records any exception and then calls endDialog. start
 * launches the worker, polls, shows the dialog if it is still needed, and afterwards rethrows the
 * recorded failure on the caller's thread. The cancelled flag is set by the worker's endDialog or
 * by the cancel button and is shared by both threads. It suppresses status updates, stops start
 * from showing the dialog, and closes the dialog at Shown if the job ended just before display.
 */
using lornevia.core;
using lornevia.util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace lornevia.application.ui.utilities
{
    public class ProcessingDialogCLR : Form
    {
        private delegate void FormCallback();
        
        private class Worker : java.lang.Runnable
        {
            public Worker(ProcessingDialogCLR dialog)
            {
                this.dialog = dialog;
            }

            public virtual void run()
            {
                // Any failure is wrapped as a Java throwable and kept for start to rethrow.
                // endDialog still runs whether or not the job succeeded.
                try
                {
                    dialog.job.run();
                }
                catch (Exception e)
                {
                    java.lang.Throwable exception;
                    exception = com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e);
                    dialog.exception = exception;
                }
                // Exceptions from endDialog are caught and dropped, so the worker thread ends
                // quietly.
                try
                {
                    dialog.endDialog();
                }
                catch (Exception e)
                {
                    java.lang.Throwable exception;
                    exception = com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e);
                }
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            private ProcessingDialogCLR dialog;
        }
        
        private delegate void StatUpdateCallback(String stat);

        /// <summary>
        /// closeIfEnded is attached to Shown, so a job that finishes between start's last check and
        /// ShowDialog still closes the dialog.
        /// </summary>
        public ProcessingDialogCLR(ProcessingDialog.ProcessingJob job, String title, bool canCancel)
        {
            statusMsg = null;
            cancelled = false;
            exception = null;
            this.InitializeComponent();
            this.Shown += closeIfEnded;
            this.job = job;
            cancelBtn.Visible = canCancel;
            this.Text = title;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IContainer container = components;
                if (container != null)
                {
                    container.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ProcessingDialogCLR));
            statusTxt = new System.Windows.Forms.Label();
            cancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            System.Windows.Forms.Label label = statusTxt;
            resources.ApplyResources(label, "statusTxt");
            statusTxt.Name = "statusTxt";
            System.Windows.Forms.Button button = cancelBtn;
            resources.ApplyResources(button, "cancelBtn");
            cancelBtn.DialogResult = DialogResult.Cancel;
            cancelBtn.Name = "cancelBtn";
            cancelBtn.UseVisualStyleBackColor = true;
            System.EventHandler value = cancelBtn_Click;
            cancelBtn.Click += value;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelBtn;
            ControlBox = false;
            Controls.Add(cancelBtn);
            Controls.Add(statusTxt);
            FormBorderStyle = FormBorderStyle.Fixed3D;
            Name = "ProcessingDialogCLR";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns only after the job ends or the dialog closes, and throws if the job recorded an
        /// exception.
        /// </summary>
        public virtual void start()
        {
            Worker worker = new Worker(this);
            java.lang.Thread thread = new java.lang.Thread(worker);
            thread.start();
            Postable postmaster = (Postable)ContextBroker.bindToObject("#Postmaster");
            // Polls at most ten times and stops early on cancellation or when the thread dies. A
            // job that ends within the wait never shows the dialog.
            int i = 0;
            for (;
                (!cancelled && thread.isAlive() && i < 10);
                i++)
            {
                postmaster.wait(100, true);
            }
            // A status set before the window handle existed was buffered in statusMsg and is
            // applied here before the dialog is shown.
            if (!cancelled && thread.isAlive())
            {
                String statusMsg = this.statusMsg;
                if (statusMsg != null)
                {
                    updateStatus(statusMsg);
                }
                this.ShowDialog();
            }
            // For example, a NullPointerException from the job is rethrown unchanged, while an
            // IOException becomes the cause of an IllegalStateException.
            java.lang.Throwable exception = this.exception;
            if (exception != null)
            {
                java.lang.RuntimeException runtimeException = exception as java.lang.RuntimeException;
                if (runtimeException != null)
                {
                    throw runtimeException;
                }
                throw new java.lang.IllegalStateException("Job failed.", exception);
            }
        }

        /// <summary>
        /// On the UI thread the label is updated directly. From another thread with a handle, the
        /// call waits for the UI thread through Invoke. Without a handle the text is buffered, and
        /// the last value wins.
        /// </summary>
        public virtual void setStatusText(String status)
        {
            if (cancelled)
            {
                return;
            }
            if (!InvokeRequired)
            {
                updateStatus(status);
            }
            else if (IsHandleCreated)
            {
                StatUpdateCallback callback = updateStatus;
                Object[] parameters = new Object[1];
                parameters[0] = status;
                Invoke(callback, parameters);
            }
            else
            {
                statusMsg = status;
            }
        }

        /// <summary>
        /// The cancelled check makes repeated calls harmless. Only the first call does anything.
        /// </summary>
        public virtual void endDialog()
        {
            if (!cancelled)
            {
                cancelled = true;
                if (InvokeRequired || !IsHandleCreated)
                {
                    // With no handle yet the form was never shown, so there is nothing to close.
                    // Setting cancelled keeps start from showing it, or closes it once shown.
                    if (IsHandleCreated)
                    {
                        FormCallback formCallback = Close;
                        Invoke(formCallback);
                    }
                }
                else
                {
                    Close();
                }
            }
        }

        private void updateStatus(String stat)
        {
            statusTxt.Text = stat;
        }

        private void closeIfEnded(Object sender, EventArgs e)
        {
            if (cancelled)
            {
                Close();
            }
        }

        /// <summary>
        /// cancelled is set before the job is told to stop. cancelBtn carries DialogResult.Cancel,
        /// so the click also closes the modal dialog, and start can return while the job is still
        /// stopping.
        /// </summary>
        private void cancelBtn_Click(Object sender, EventArgs e)
        {
            cancelled = true;
            job.cancel();
        }

        private System.Windows.Forms.Label statusTxt;
        private System.Windows.Forms.Button cancelBtn;
        private String statusMsg;
        private ProcessingDialog.ProcessingJob job;
        private bool cancelled;
        /// <summary>
        /// Written by the worker thread and read by start once the polling or the modal dialog has
        /// ended.
        /// </summary>
        private java.lang.Throwable exception;
        
        private System.ComponentModel.IContainer components;
    }
}
