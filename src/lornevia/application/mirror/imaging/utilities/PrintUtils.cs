/*
 * Static helpers that run at most one film-composer dialog at a time, with their state shared
 * through static fields. openFilmComposer builds the dialog, attaches three listeners, hands the
 * view page and the composer to OEPrintManager, and shows it. Printing, cancelling, or finishing
 * output all call closePrintDialog, which disposes the dialog and resets the guard. When a print
 * output finishes, one audit entry is written per distinct series, and saved secondary captures
 * are connected to the product's output port.
 */
using System;
using System.Runtime.InteropServices;
using lornevia.imaging.hardcopy;
using lornevia.data.model;
using lornevia.core;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data.utilities;
using lornevia.application.imaging.hardcopy;

namespace lornevia.application.mirror.imaging.utilities
{
	public class PrintUtils
	{
		private static FilmComposerDlg filmComposer;
		private static int filmComposerMode;
		private static FilmComposerController controller;
		/// <summary>
		/// Set when a composer is opened and cleared only in closePrintDialog, so it stays true for
		/// as long as a dialog is shown.
		/// </summary>
		private static bool constructingComposer = false;
		private static IResponseProduct product;
		private static FilmComposerListener filmComposerListener;
		private static FilmComposerController.SecCaptureSavedListener secCaptureSavedListener;
		private static FilmComposerController.OutputListener outputListener;

		#region class methods

		public static void closePrintDialog()
		{
			// Does nothing when no dialog exists, and the guard is left unchanged in that case.
			if (filmComposer != null)
			{
				filmComposer.Close();
				filmComposer.Dispose();
				filmComposer = null;

				constructingComposer = false;
			}
		}

		/// <summary>
		/// Opens the film composer on the view page's current protocol, composite and viewers, which
		/// the print manager hands it as the page changes: mode 0
		/// (FilmComposerMode.print) prints, 1 (save) saves secondary captures. While one composer is
		/// open (or being built) further requests are ignored; closePrintDialog ends it. The
		/// composer is owned by the form holding the view page (or the product), through WinForms.
		/// </summary>
		public static void openFilmComposer(int mode, Object viewPage, IResponseProduct product)
		{
			if (constructingComposer)
				return;
			constructingComposer = true;
			PrintUtils.product = product;
			filmComposerMode = mode;
			// The busy indicator covers only construction, because Show returns without waiting;
			// finally pops it even if construction throws.
			ApplicationBusy busy = product != null ? product.getApplicationBusy() : null;
			if (busy != null)
				busy.push();
			try
			{
				// The owner is the view page if it is a Control, otherwise the product if it is a
				// Control, otherwise null.
				System.Windows.Forms.Control owner = viewPage as System.Windows.Forms.Control ?? product as System.Windows.Forms.Control;
				filmComposer = new FilmComposer(owner != null ? owner.FindForm() : null);
				controller = filmComposer.getController();
				filmComposerListener = new ComposerClosedListener();
				filmComposer.addListener(filmComposerListener);
				secCaptureSavedListener = new SecondaryCaptureSavedListener();
				controller.addSecCaptureSavedListener(secCaptureSavedListener);
				outputListener = new OutputCompleteListener();
				controller.addOutputListener(outputListener);
				filmComposer.setMode(filmComposerMode);
				OEPrintManager.setViewPage(viewPage);
				OEPrintManager.setProtocol(filmComposer);
				filmComposer.Show();
			}
			finally
			{
				if (busy != null)
					busy.pop();
			}
		}

		[DllImport("user32.dll")]
		private static extern IntPtr SetParent(System.IntPtr child, System.IntPtr parent);

		[DllImport("user32.dll")]
		private static extern IntPtr GetParent(System.IntPtr child);
		#endregion

		public class OutputCompleteListener : FilmComposerController.OutputListener
		{
			/// <summary>
			/// These tags are used to read the series id, patient name and study id from the data
			/// nodes.
			/// </summary>
			private const int SERIES_UID_TAG = 2097166;
			private const int PATIENT_NAME_TAG = 1048592;
			private const int STUDY_ID_TAG = 2097165;

			public virtual void beginOutputCreation(FilmComposerController.OutputEvent e)
			{
			}

			public virtual void endOutputCreation(FilmComposerController.OutputEvent e)
			{
				// The handler removes the registered listener first, so each composer handles only
				// one end of output.
				PrintUtils.controller.removeOutputListener(outputListener);
				// Only events of type 0 are audited; every type still reaches closePrintDialog.
				if (e.getType() == 0)
				{
					int outputCount = e.getNumOutputs();
					Logger log = lornevia.application.core.utilities.Log.getLogger("lornevia.application.HIPAA");
					String action = LogMessage.AuditActions.Print;
					for (int outputIndex = 0; outputIndex < outputCount; outputIndex++)
					{
						// Duplicates are tracked per output: an output with images from series A,
						// A and B logs two entries, while the same series in two outputs logs once
						// in each.
						java.util.List loggedSeries = new java.util.ArrayList();
						java.util.List imgList = e.getImageListAt(outputIndex);
						for (int imageIndex = 0; imageIndex < imgList.size(); imageIndex++)
						{
							DataNode image = (DataNode)imgList.@get(imageIndex);
							DataNode series = DataModelUtil.getSourceSeriesFromImage(image);
							String seriesId = series.getStringAt(SERIES_UID_TAG, 0);
							if (!loggedSeries.contains(seriesId))
							{
								// The series' parent is treated as the study, and the study's
								// parent as the patient.
								DataNode study = series.getParent();
								DataNode patient = study.getParent();
								String patientName = patient.getStringAt(PATIENT_NAME_TAG, 0);
								String studyId = study.getStringAt(STUDY_ID_TAG, 0);
								String seriesId2 = series.getStringAt(SERIES_UID_TAG, 0);
								LogMessage message=new LogMessage("",LogMessage.ID.SomeAudit, new String[]{"#Action", action, "#PatientName", patientName, 
										"#StudyUid", studyId, "#SeriesId", seriesId2});
								log.audit(message);
								loggedSeries.@add(seriesId2);
							}
						}
					}
				}
				PrintUtils.closePrintDialog();
			}
		}

		public class SecondaryCaptureSavedListener : FilmComposerController.SecCaptureSavedListener
		{
			/// <summary>
			/// The folder of the saved secondary captures goes to the product's output port, whose
			/// workflow writes them out through its DICOM output service (and audits them once written).
			/// </summary>
			public virtual void saved(FilmComposerController.SecCaptureSavedEvent e)
			{
				((lornevia.core.Portal) PrintUtils.product).port("#OutputPort").connect(e.getPath());
			}
		}

		public class ComposerClosedListener : FilmComposerListener
		{
			/// <summary>
			/// Printing and cancelling both close and dispose the dialog.
			/// </summary>
			public virtual void printed(FilmComposerDlg source)
			{
				PrintUtils.closePrintDialog();
			}
			public virtual void cancelled(FilmComposerDlg source)
			{
				PrintUtils.closePrintDialog();
			}
		}
	}
}
