namespace lornevia.application.ui.spy
{
	public partial class SpyControlsCLR
	{
		/// <summary>Asks the spy to dump what it shows to the file named in the text box.</summary>
		private void btnDumpToFile_Click(object sender, System.EventArgs e)
		{
			string file = this.txtDumpFile.Text.Trim();
			if (file.Length > 0)
			{
				this.core.dump(file);
			}
		}
	}
}
