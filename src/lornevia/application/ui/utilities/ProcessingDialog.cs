/*
 * A thin wrapper that hands the job, title and cancel flag to a ProcessingDialogCLR and forwards
 * start and status updates to it.
 */
using System;

namespace lornevia.application.ui.utilities
{
    public class ProcessingDialog
    {
        private ProcessingDialogCLR clrDlg;

        public ProcessingDialog(ProcessingDialog.ProcessingJob job, String title, bool canCancel)
        {
            clrDlg = new ProcessingDialogCLR(job, title, canCancel);
        }

        public virtual void start()
        {
            clrDlg.start();
        }

        public virtual void setStatusText(String status)
        {
            clrDlg.setStatusText(status);
        }

        /// <summary>
        /// run executes on a worker thread, and the dialog's cancel button calls cancel.
        /// </summary>
        public interface ProcessingJob : java.lang.Runnable
        {
            void cancel();
        }
    }
}
