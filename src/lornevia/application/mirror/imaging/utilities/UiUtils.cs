/*
 * Shows modal message boxes that share one caption, and loads images from file paths. The warning,
 * error and info helpers offer only an OK button, while the yes/no and confirmation helpers turn
 * the button the user pressed into a bool.
 */
using System;

using lornevia.application.mirror.data;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using static lornevia.imaging.activator.Demographic;
using lornevia.util;
using Microsoft.Win32;

namespace lornevia.application.mirror.imaging.utilities
{
	 public  class UiUtils
	{
		/// <summary>
		/// This caption is shared by every message box in the class.
		/// </summary>
		private static String caption = "Lornevia";
		 public static void  displayWarning(String message)
		{
			System.Windows.Forms.MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
		}

		 /// <summary>
		 /// No is the default button, so pressing Enter returns false; only Yes returns true.
		 /// </summary>
		 public static bool displayWarningYesNo(String message)
		{
			return System.Windows.Forms.MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button2).Equals(System.Windows.Forms.DialogResult.Yes);
		}
		
		 public static void  displayError(String message)
		{
			System.Windows.Forms.MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
		}
		
		 public static void  displayInfo(String message)
		{
			System.Windows.Forms.MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
		}
		
		 /// <summary>
		 /// The image stored in the file at the given path, read into memory so the file stays
		 /// free; null when there is no such file.
		 /// </summary>
		 public static object getImageFromResource(String path)
		{
			if (!System.IO.File.Exists(path))
				return null;
			return new System.Drawing.Bitmap(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(path)));
		}

		 /// <summary>
		 /// Only OK returns true; Cancel, or closing the box, which WinForms reports as Cancel,
		 /// returns false.
		 /// </summary>
		 public static bool displayConfirmation(String message)
		{
			if (System.Windows.Forms.MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question).Equals(System.Windows.Forms.DialogResult.OK))
				return true;
			else
				return false;
		}
	}
}
