namespace lornevia.data.imageio
{
	public partial class TiffReader
	{
		/// <summary>
		/// The instance number of the file's first page: the number that ends the file's name
		/// ("scan0012.tif" gives 12), or 1 when the name ends in no number.
		/// </summary>
		private static int deduce(System.String file)
		{
			System.String name = new java.io.File(file).getName();
			int dot = name.LastIndexOf('.');
			if (dot > 0)
				name = name.Substring(0, dot);
			int end = name.Length;
			int start = end;
			while (start > 0 && System.Char.IsDigit(name[start - 1]))
				start--;
			if (start == end || end - start > 9)
				return 1;
			return System.Int32.Parse(name.Substring(start, end - start));
		}
	}
}
