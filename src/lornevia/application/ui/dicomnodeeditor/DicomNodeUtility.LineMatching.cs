namespace lornevia.application.ui.dicomnodeeditor
{
	public partial class DicomNodeUtility
	{
		/// <summary>
		/// The lines of a file that the checker accepts, in file order, at most limit of them
		/// (all for a negative limit); none when the file can't be read.
		/// </summary>
		private static System.String[] getMatchingLinesInFile(System.String filePath, LineChecker lineCheck, int limit)
			{
			System.Collections.Generic.List<System.String> result = new System.Collections.Generic.List<System.String>();
			try
				{
				foreach (System.String line in System.IO.File.ReadAllLines(filePath))
					{
					if (limit >= 0 && result.Count >= limit)
						break;
					if (lineCheck.lineMatch(line))
						result.Add(line);
					}
				}
			catch (System.IO.IOException e)
				{
				getLogger().error("Cannot read " + filePath + ": " + e.Message);
				}
			catch (System.UnauthorizedAccessException e)
				{
				getLogger().error("Cannot read " + filePath + ": " + e.Message);
				}
			return result.ToArray();
			}

		private partial class LineStartChecker
			{
			public LineStartChecker(System.String prefix) : this(new System.String[]{prefix})
				{
				}
			}
	}
}
