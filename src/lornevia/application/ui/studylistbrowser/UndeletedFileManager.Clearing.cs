using System;
using System.Collections;
using System.IO;
using lornevia.application.core.utilities;

namespace lornevia.application.ui.studylistbrowser
{
	public partial class UndeletedFileManager
	{
		/// <summary>
		/// Reads the files that could not be deleted before (one path a line of the delete log,
		/// data/log/UndeletedFiles.log) so that they are tried again.
		/// </summary>
		private void ReadUndeletedErrorLog()
		{
			m_strDeleteLog = Locator.getAbsolutePath("data/log/UndeletedFiles.log");
			if (!File.Exists(m_strDeleteLog))
				return;
			foreach (String line in File.ReadAllLines(m_strDeleteLog))
			{
				String path = line.Trim();
				if (path.Length > 0 && !m_listUndeletedFiles.ContainsValue(path.ToUpper()))
					AddUndeletedFile(path);
			}
		}

		/// <summary>
		/// Deletes the files still waiting. Those that stay (still in use) are written back to the
		/// delete log and, unless bShutdown, tried again a timer period later.
		/// </summary>
		public virtual void ClearUndeletedFiles(bool bShutdown)
		{
			ArrayList remaining = new ArrayList();
			foreach (DictionaryEntry entry in new Hashtable(m_listUndeletedFiles))
			{
				String path = (String)entry.Value;
				try
				{
					if (File.Exists(path))
						File.Delete(path);
					m_listUndeletedFiles.Remove(entry.Key);
				}
				catch (Exception e)
				{
					logger.warning("UndeletedFileManager: could not delete " + path + " (" + e.Message + ")");
					remaining.Add(path);
				}
			}
			Directory.CreateDirectory(Path.GetDirectoryName(m_strDeleteLog));
			File.WriteAllLines(m_strDeleteLog, (String[])remaining.ToArray(typeof(String)));
			if (remaining.Count > 0 && !bShutdown && m_Timer == null)
				m_Timer = new System.Threading.Timer(m_timerDelegate, null, m_nTimerWaitInMS, System.Threading.Timeout.Infinite);
		}

		public virtual void Shutdown()
		{
			if (m_Timer != null)
			{
				m_Timer.Dispose();
				m_Timer = null;
			}
		}
	}
}
