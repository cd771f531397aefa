/*
 * Lists the studies selected in a CStudyListForm controller and exports them through a
 * DicomExportControlsCore. They go either as queued part 10 jobs to a folder or optical drive, or
 * as a transfer of each study's navigator to a chosen node. The core is built after the controls
 * and is handed this view. reconfigure rebuilds the destination list, or only the status while the
 * core is updating results. Folder exports run in the core's disk queue, and a one-second timer
 * polls their status and progress. Node transfers run in a loop inside the click handler, and
 * IsExporting, which combines both kinds, decides which controls are enabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using java.lang;
using java.util;
using lornevia.application.ui.studylistbrowser;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.ui.dicomcontrols {
	/// <summary>
	/// The export view over DicomExportControlsCore: the studies selected in the study list go
	/// to a folder or medium as part 10 files (with DICOMDIR), or to a DICOM node (moved there
	/// by the local node). The status bar shows the exporter's status and progress.
	/// </summary>
	public class DicomExportControlsCLR : UserControl, DicomControls, DicomControlsUI {
		/// <summary>
		/// One shared slot, filled lazily by getLrmInstance and also used as its lock object, so
		/// every instance shares a single resource manager.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		/// <summary>
		/// The runtime type, and its name plus "Resource" in fileBase, form the key pair under
		/// which getStringResource looks up texts, so a subclass looks in its own resource file.
		/// </summary>
		private Class klass;
		private string fileBase;

		private readonly DicomExportControlsCore core;
		private readonly lornevia.application.core.interfaces.Logger logger;
		private object controller = null;
		/// <summary>
		/// True only while exportBtn_Click runs its node transfer loop; IsExporting combines it
		/// with the core's disk queue count.
		/// </summary>
		private bool transferring = false;

		private ListView m_StudyListView;
		private Label destinationLabel;
		private ComboBox m_destinationComboBox;
		private TextBox m_pathText;
		private Button browseBtn;
		private Button exportBtn;
		private Button stopExportBtn;
		private Label sizeLabel;
		private StatusBar m_statusBar;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Timer progressTimer;
		private FolderBrowserDialog m_folderBrowserDlg;

		private static LocaleResourceManager getLrmInstance()
		{
			// Double-checked: the unlocked test skips the lock once the slot is set, and the
			// second test inside the lock keeps two threads from both binding.
			if (lrm[0] == null) {
				lock (lrm) {
					if (lrm[0] == null)
						lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
				}
			}
			return lrm[0];
		}

		private string getStringResource(string key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		public DicomExportControlsCLR()
		{
			// klass and fileBase must be set before createUserControls, because every caption
			// comes from getStringResource.
			klass = Class.FromType(GetType());
			fileBase = klass.getName() + "Resource";
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			createUserControls();
			// reconfigure returns early while core is still null, so calls made before this
			// assignment do nothing; the explicit reconfigure below fills the destinations once
			// the data source is connected.
			core = new DicomExportControlsCore(this);
			// The exporter reads the local database of the DbPort and DbRoot preferences, the
			// root made absolute, as the import does.
			Class iap = Class.FromType(typeof(lornevia.application.services.iap.IAPMgr));
			String dbPort = Preference.getString(iap, "DbPort", "3225");
			String dbRoot = lornevia.application.core.utilities.Locator.getAbsolutePath(Preference.getString(iap, "DbRoot", "data/dbase/p10dbase"));
			core.connectDataSource(dbRoot, dbPort);
			reconfigure();
		}

		private void createUserControls()
		{
			SuspendLayout();
			Size = new Size(520, 360);
			m_StudyListView = new ListView();
			m_StudyListView.View = View.Details;
			m_StudyListView.FullRowSelect = true;
			m_StudyListView.Location = new Point(8, 8);
			m_StudyListView.Size = new Size(504, 200);
			m_StudyListView.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
			m_StudyListView.Columns.Add(getStringResource("PatientName"), 140, HorizontalAlignment.Left);
			m_StudyListView.Columns.Add(getStringResource("PatientID"), 90, HorizontalAlignment.Left);
			m_StudyListView.Columns.Add(getStringResource("StudyDate"), 90, HorizontalAlignment.Left);
			m_StudyListView.Columns.Add(getStringResource("StudyID"), 90, HorizontalAlignment.Left);
			m_StudyListView.Columns.Add(getStringResource("Series"), 60, HorizontalAlignment.Left);

			destinationLabel = new Label();
			destinationLabel.Text = getStringResource("Destination");
			destinationLabel.Location = new Point(8, 218);
			destinationLabel.Size = new Size(90, 20);
			destinationLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			m_destinationComboBox = new ComboBox();
			m_destinationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			m_destinationComboBox.Location = new Point(100, 216);
			m_destinationComboBox.Size = new Size(160, 21);
			m_destinationComboBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			m_destinationComboBox.SelectedIndexChanged += new EventHandler(destination_SelectedIndexChanged);
			m_pathText = new TextBox();
			m_pathText.Location = new Point(100, 244);
			m_pathText.Size = new Size(320, 20);
			m_pathText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			browseBtn = new Button();
			browseBtn.Text = getStringResource("Browse");
			browseBtn.Location = new Point(428, 242);
			browseBtn.Size = new Size(84, 24);
			browseBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			browseBtn.Click += new EventHandler(browseBtn_Click);
			sizeLabel = new Label();
			sizeLabel.Location = new Point(8, 276);
			sizeLabel.Size = new Size(300, 20);
			sizeLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			exportBtn = new Button();
			exportBtn.Text = getStringResource("Export");
			exportBtn.Location = new Point(336, 272);
			exportBtn.Size = new Size(84, 24);
			exportBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			exportBtn.Click += new EventHandler(exportBtn_Click);
			stopExportBtn = new Button();
			stopExportBtn.Text = getStringResource("Stop");
			stopExportBtn.Location = new Point(428, 272);
			stopExportBtn.Size = new Size(84, 24);
			stopExportBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			stopExportBtn.Enabled = false;
			stopExportBtn.Click += new EventHandler(stopExportBtn_Click);
			m_statusBar = new StatusBar();
			m_statusBar.Dock = DockStyle.Bottom;
			progressBar = new System.Windows.Forms.ProgressBar();
			progressBar.Width = 200;
			progressBar.Dock = DockStyle.Right;
			m_statusBar.Controls.Add(progressBar);
			m_folderBrowserDlg = new FolderBrowserDialog();
			progressTimer = new System.Windows.Forms.Timer();
			// Polls once per second; it is started only for folder exports and is stopped by
			// progressTimer_Tick when the disk queue empties, or by abort.
			progressTimer.Interval = 1000;
			progressTimer.Tick += new EventHandler(progressTimer_Tick);

			// progressBar is not in this list because it is already a child of m_statusBar.
			Controls.AddRange(new Control[] { m_StudyListView, destinationLabel, m_destinationComboBox, m_pathText, browseBtn, sizeLabel, exportBtn, stopExportBtn, m_statusBar });
			ResumeLayout(false);
		}

		/// <summary>The study list whose selection is exported; its selection is shown at once.</summary>
		public virtual void setController(object controller)
		{
			this.controller = controller;
			updateStudyList();
		}

		public virtual bool IsExporting()
		{
			// Exporting means either a node transfer in progress or part 10 jobs still waiting in
			// the core's disk queue.
			return transferring || core.getNumDiskQueueItems() > 0;
		}

		/// <summary>Stops the running export: the queued part 10 jobs, and with force the transfer as well.</summary>
		public virtual void abort(bool force)
		{
			// core.abort is always called; cancelOperation(null) is called only with force, which
			// stopExportBtn_Click passes.
			core.abort();
			if (force)
				core.cancelOperation(null);
			progressTimer.Stop();
			updateControls();
		}

		// Portal and Actor: the core's ports and model.
		public virtual Iterator ports() { return core.ports(); }
		public virtual Port port(String name) { return core.port(name); }
		public virtual void addPort(Port.Definition defn) { core.addPort(defn); }
		public virtual bool containsPort(String role) { return core.containsPort(role); }
		public virtual void clear() { core.clear(); }
		public virtual void addListener(Portal.Listener listener) { core.addListener(listener); }
		public virtual void removeListener(Portal.Listener listener) { core.removeListener(listener); }
		public virtual DataSet getModel() { return core.getModel(); }
		public virtual void setModel(DataSet model) { core.setModel(model); }

		/// <summary>
		/// The destinations: a folder or medium, then every DICOM node of the context but the
		/// local one. Progress results only refresh the status.
		/// </summary>
		public virtual void reconfigure()
		{
			if (core == null)
				return;
			// While the core is updating results, only the status text and progress bar refresh
			// and the destination list is left as it is.
			if (core.updatingResults()) {
				updateStatus();
				return;
			}
			// The previous choice is kept as the item itself, so it can be found again by value
			// after the list is rebuilt.
			object selected = m_destinationComboBox.SelectedItem;
			m_destinationComboBox.Items.Clear();
			m_destinationComboBox.Items.Add(getFolderText());
			DicomContext context = core.getDicomContext();
			if (context != null) {
				for (Iterator aes = context.getAEs().iterator(); aes.hasNext(); ) {
					DicomContext.AEInfo info = (DicomContext.AEInfo) aes.next();
					if (!info.aeTitle.Equals(core.getLocalAETitle()))
						m_destinationComboBox.Items.Add(info.aeTitle);
				}
			}
			// Example: with "B" selected and the rebuilt list [folder, "A", "B"], IndexOf gives 2
			// and "B" stays selected; if "B" is gone or nothing was selected, the index falls to
			// 0, the folder entry.
			int index = selected == null ? -1 : m_destinationComboBox.Items.IndexOf(selected);
			m_destinationComboBox.SelectedIndex = index < 0 ? 0 : index;
			updateControls();
		}

		public virtual void nodeAdded(DataNode node)
		{
		}

		private string getFolderText()
		{
			string text = getStringResource("FolderOrMedia");
			// A null resource becomes an empty string, so the folder entry, always at index 0, is
			// never a null item.
			return text == null ? "" : text;
		}

		private bool isFolderDestination()
		{
			// Index 0 is the folder entry, and -1 (no selection) also counts as the folder.
			return m_destinationComboBox.SelectedIndex <= 0;
		}

		/// <summary>The selected studies of the study list, each with its series.</summary>
		private java.util.List getStudies(java.util.List navigators)
		{
			// Returns an empty list when the controller is not a CStudyListForm, so
			// exportBtn_Click then does nothing.
			java.util.List infos = new ArrayList();
			CStudyListForm form = controller as CStudyListForm;
			if (form == null)
				return infos;
			for (Iterator it = form.getSelectedStudies().iterator(); it.hasNext(); ) {
				XmlElement study = (XmlElement) it.next();
				java.util.List series = new ArrayList();
				// Series UIDs are gathered from all four series element kinds; a node without the
				// T0020000E attribute is skipped rather than added as null.
				foreach (XmlNode node in study.SelectNodes("Series | PR_Series | SR_Series | KO_Series")) {
					XmlAttribute uid = node.Attributes["T0020000E"];
					if (uid != null)
						series.add(uid.Value);
				}
				infos.add(new DicomExportControlsCore.ExportStudyInfo(core, study.GetAttribute("T00100010"), study.GetAttribute("T0020000D"), series));
				// When navigators is given, it gets one entry per study in the same order as the
				// infos, possibly null; exportBtn_Click skips the null ones.
				if (navigators != null)
					navigators.add(form.getStudyNavigator(study));
			}
			return infos;
		}

		/// <summary>Shows the studies to export and has their size calculated.</summary>
		private void updateStudyList()
		{
			m_StudyListView.Items.Clear();
			CStudyListForm form = controller as CStudyListForm;
			if (form == null)
				return;
			for (Iterator it = form.getSelectedStudies().iterator(); it.hasNext(); ) {
				XmlElement study = (XmlElement) it.next();
				ListViewItem item = new ListViewItem(FormatUtil.PNameFormat(study.GetAttribute("T00100010")));
				item.SubItems.Add(study.GetAttribute("T00100020"));
				item.SubItems.Add(FormatUtil.DateFormat(study.GetAttribute("T00080020")));
				item.SubItems.Add(study.GetAttribute("T00200010"));
				// The series column counts all four series element kinds, including nodes without
				// a UID that getStudies leaves out.
				item.SubItems.Add(Integer.toString(study.SelectNodes("Series | PR_Series | SR_Series | KO_Series").Count));
				m_StudyListView.Items.Add(item);
			}
			// The old size is cleared first; the new one arrives later through SizeListener,
			// possibly from another thread, and nothing is shown if calcDataSize returns null.
			sizeLabel.Text = "";
			AsyncResult size = core.calcDataSize(getStudies(null));
			if (size != null)
				size.notify(new SizeListener(this));
			updateControls();
		}

		private void updateControls()
		{
			bool exporting = IsExporting();
			// Export needs at least one listed study and no running export; the path box and
			// browse button apply only to the folder destination.
			exportBtn.Enabled = !exporting && m_StudyListView.Items.Count > 0;
			stopExportBtn.Enabled = exporting;
			m_destinationComboBox.Enabled = !exporting;
			m_pathText.Enabled = !exporting && isFolderDestination();
			browseBtn.Enabled = !exporting && isFolderDestination();
		}

		private void updateStatus()
		{
			string status = core.getStatusText();
			// A null or empty status keeps the previous text, so messages such as
			// TransferSuccessful stay visible.
			if (status != null && status.Length > 0)
				m_statusBar.Text = status;
			progressBar.Value = core.get_progressPercent();
		}

		private void destination_SelectedIndexChanged(object sender, EventArgs e)
		{
			updateControls();
		}

		private void browseBtn_Click(object sender, EventArgs e)
		{
			if (m_folderBrowserDlg.ShowDialog(this) == DialogResult.OK)
				m_pathText.Text = m_folderBrowserDlg.SelectedPath;
		}

		/// <summary>
		/// Exports the selected studies: to a folder (a medium in an optical drive is written
		/// from the burn folder), or to the chosen node, study by study.
		/// </summary>
		private void exportBtn_Click(object sender, EventArgs e)
		{
			// Refreshing first makes the export use the study list's current selection and starts
			// a new size calculation.
			updateStudyList();
			java.util.List navigators = new ArrayList();
			java.util.List studies = getStudies(navigators);
			if (studies.isEmpty())
				return;
			if (isFolderDestination()) {
				String path = m_pathText.Text;
				if (path.Length == 0) {
					MessageBox.Show(this, getStringResource("NoDestination"), getStringResource("Export"));
					return;
				}
				// Optical drives are written through a burn folder: the BurnFolder preference, or
				// DicomBurn under the system temp path.
				if (core.isOpticalDrive(path)) {
					String tempFolder = Preference.getString(klass, "BurnFolder", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DicomBurn"));
					core.burnP10(studies, tempFolder, path);
				}
				else {
					core.exportP10(studies, path);
				}
				// Folder and burn jobs go to the core's disk queue, so this method returns at once
				// and the timer reports their progress.
				progressTimer.Start();
				updateControls();
				return;
			}
			String destAE = m_destinationComboBox.SelectedItem.ToString();
			// The node transfer is synchronous: transferring stays true only for the loop, which
			// stops at the first failed study and then shows core.getTransferError.
			transferring = true;
			updateControls();
			m_statusBar.Text = getStringResource("Exporting");
			bool succeeded = true;
			for (Iterator it = navigators.iterator(); it.hasNext(); ) {
				DataSourceNavigator nav = (DataSourceNavigator) it.next();
				if (nav != null && !core.transferToAE(nav, destAE)) {
					succeeded = false;
					break;
				}
			}
			transferring = false;
			m_statusBar.Text = succeeded ? getStringResource("TransferSuccessful") : core.getTransferError();
			progressBar.Value = 0;
			updateControls();
		}

		private void stopExportBtn_Click(object sender, EventArgs e)
		{
			abort(true);
			// Set after abort, which stops the timer and leaves the status text alone, so this
			// message is the one that stays shown.
			m_statusBar.Text = getStringResource("AbortedByUser");
		}

		private void progressTimer_Tick(object sender, EventArgs e)
		{
			updateStatus();
			// The timer stops itself once the disk queue is empty and resets the bar;
			// updateControls then re-enables the controls.
			if (core.getNumDiskQueueItems() == 0) {
				progressTimer.Stop();
				progressBar.Value = 0;
			}
			updateControls();
		}

		/// <summary>Shows the size of the studies once it is calculated.</summary>
		private class SizeListener : AsyncResult.Listener {
			private readonly DicomExportControlsCLR owner;

			public SizeListener(DicomExportControlsCLR owner)
			{
				this.owner = owner;
			}

			public virtual void completed(AsyncResult result)
			{
				long size = ((DicomExportControlsCore.DbSizeCalculator.Result) result).getSize();
				// The byte count is integer-divided by 1048576, so 5,767,168 bytes shows as 5 MB
				// and anything under 1 MB shows as 0 MB; the DataSize prefix is dropped if that
				// resource is null.
				string text = (owner.getStringResource("DataSize") == null ? "" : owner.getStringResource("DataSize") + " ") + (size / (1024 * 1024)) + " MB";
				// completed may run off the UI thread, so there the label is set through
				// BeginInvoke; otherwise it is set directly.
				if (owner.InvokeRequired)
					owner.BeginInvoke(new SetText(owner.setSizeText), new object[] { text });
				else
					owner.setSizeText(text);
			}
		}

		/// <summary>
		/// Matches setSizeText, so BeginInvoke can carry the text to the UI thread.
		/// </summary>
		private delegate void SetText(string text);

		private void setSizeText(string text)
		{
			sizeLabel.Text = text;
		}
	}
}
