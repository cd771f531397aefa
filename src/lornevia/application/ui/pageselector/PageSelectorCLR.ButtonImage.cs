using System.Drawing;
using System.Windows.Forms;

namespace lornevia.application.ui.pageselector
{
	public partial class PageSelectorCLR
	{
		/// <summary>
		/// Shows an image file (relative to the program) on a page button, or none for null. A file
		/// that is missing or not an image leaves the button without one.
		/// </summary>
		private void ButtonSetImage(CheckBox button, string file)
		{
			Image old = button.Image;
			button.Image = null;
			if (file != null)
			{
				string path = lornevia.application.core.utilities.Locator.getAbsolutePath(file);
				if (System.IO.File.Exists(path))
				{
					try
					{
						button.Image = Image.FromFile(path);
					}
					catch (System.OutOfMemoryException)
					{
					}
				}
			}
			if (old != null && old != button.Image)
				old.Dispose();
		}
	}
}
