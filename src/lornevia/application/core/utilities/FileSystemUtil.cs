namespace lornevia.application.core.utilities
{
	using System;
	using File = java.io.File;
	
	/// <summary> Class providing useful filesystem operation support.
	/// 
	/// </summary>
	public sealed class FileSystemUtil
	{
		/// <summary> Method deciding whether the supplied file name denotes an existing file/dir/thing
		/// in the file system.
		/// 
		/// </summary>
		/// <param name="fileName">the name/address of the file to look up
		/// </param>
		/// <returns> true if the file exists - false otherwise
		/// </returns>
		public static bool  fileExists(String fileName)
		{
			File file = new File(fileName);
			return file.exists();
		}
		
		/// <summary> Method deciding whether the supplied file name denotes a file in the file system.
		/// 
		/// </summary>
		/// <param name="fileName">the name/address of the file to look up
		/// </param>
		/// <returns> true if the file exists and is a file - false otherwise
		/// </returns>
		public static bool  isFile(String fileName)
		{
			File file = new File(fileName);
			return file.isFile();
		}
		
		/// <summary> Method deciding whether the supplied file name denotes a directory in the file system.
		/// 
		/// </summary>
		/// <param name="fileName">the name/address of the file to look up
		/// </param>
		/// <returns> true if the file exists and is a directory - false otherwise
		/// </returns>
		public static bool  isDir(String fileName)
		{
			File file = new File(fileName);
			return file.isDirectory();
		}
		
		/// <summary> Method to delete a file on disk. Directories will not be removed!
		/// 
		/// </summary>
		/// <param name="fileName">the file to remove
		/// </param>
		/// <returns> true if the file has been removed - false otherwise!
		/// </returns>
		public static bool  deleteFile(String fileName)
		{
			// A name that exists but is a directory leaves this false, so directories are reported
			// as not deleted.
			bool success = false;
			File file = new File(fileName);
			if (file.exists())
			{
				if (file.isFile())
				{
					success = file.delete();
				}
			}
			else
			{
				// Nothing to delete counts as success, so a missing file returns true.
				success = true;
			}
			return success;
		}
		
		/// <summary> Method to delete a directory on disk. Works recursively deleting all of it's
		/// sub dirs/files as well.<br>
		/// This method uses the <code>File</code> API.
		/// 
		/// </summary>
		/// <param name="dirName">the name/address of the directory to remove
		/// </param>
		/// <returns> true if the directory has been successfully removed - false otherwise!
		/// </returns>
		public static bool  deleteDir(String dirName)
		{
			File dir = new File(dirName);
			return deleteDir(dir);
		}
		
		/// <summary> Method to delete a directory on disk. Works recursively deleting all of it's
		/// sub dirs/files as well.<br>
		/// This method uses the <code>File</code> API.<br>
		/// 
		/// </summary>
		/// <param name="dir">the directory to remove.
		/// </param>
		/// <returns> true if the directory has been successfully removed - false otherwise!
		/// </returns>
		public static bool  deleteDir(File dir)
		{
			bool success = false;
			if (dir.exists())
			{
				if (dir.isDirectory())
				{
					File[] children = dir.listFiles();
					// Children are emptied first because a directory can only be removed once it
					// holds nothing.
					for (int i = 0; i < children.Length; i++)
					{
						if (children[i].isFile())
						{
							// Results of child deletions are ignored; a failed child only shows up
							// through the final dir.delete returning false.
							children[i].delete();
						}
						else if (children[i].isDirectory())
						{
							deleteDir(children[i]);
						}
					}
					// Returns false when the name exists but is a plain file, as nothing is
					// removed then.
					success = dir.delete();
				}
			}
			else
			{
				// A missing directory counts as already deleted and returns true.
				success = true;
			}
			return success;
		}
	}
}
