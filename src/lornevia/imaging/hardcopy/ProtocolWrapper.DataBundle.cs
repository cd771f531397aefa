using String = System.String;
using lornevia.data.model;
using lornevia.imaging.protocol;

namespace lornevia.imaging.hardcopy
{
	public sealed partial class ProtocolWrapper
	{
		/// <summary>
		/// The protocol's default data bundle, added under its default name when the protocol
		/// has none.
		/// </summary>
		public DataSet getDataBundle()
		{
			if (dataBundle == null)
			{
				dataBundle = findDataSet(defaultDataBundleName);
				if (dataBundle == null)
					addDataBundle(defaultDataBundleName);
			}
			return dataBundle;
		}

		/// <summary>
		/// Gives every cell of the active composite's layout an empty content slot; without a
		/// layout (or with the empty one a new composite is given) there is no table.
		/// </summary>
		private void generateContentTable()
		{
			if (getAbsoluteLayout() == null || getAbsoluteLayout().Trim().Length == 0)
				return;
			String[] cells = getCellNames();
			String[] content = new String[cells.Length * 2];
			for (int i = 0; i < cells.Length; i++)
			{
				content[2 * i] = cells[i];
				content[2 * i + 1] = "";
			}
			getActiveComposite().set(PresentationEngine.Model.Composite.content, content);
		}
	}
}
