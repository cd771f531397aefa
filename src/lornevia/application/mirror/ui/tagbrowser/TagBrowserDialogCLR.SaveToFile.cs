namespace lornevia.application.mirror.ui.tagbrowser
{
	public partial class TagBrowserDialogCLR
	{
		/// <summary>Saves the tags on show to a text file that the user picks.</summary>
		private void tsbSaveToFile_Click(object sender, System.EventArgs e)
		{
			if (saveDialog == null)
			{
				saveDialog = new System.Windows.Forms.SaveFileDialog();
				saveDialog.Filter = "Text (*.txt)|*.txt|All (*.*)|*.*";
			}
			if (saveDialog.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
				return;
			java.io.OutputStream os = new java.io.FileOutputStream(saveDialog.FileName);
			try
			{
				this.tagBrowser.saveToStream(os);
			}
			finally
			{
				os.close();
			}
		}
	}
}
