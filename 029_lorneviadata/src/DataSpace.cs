namespace lornevia.data
{
	using ContextBroker = lornevia.core.ContextBroker;
	using Infospace = lornevia.data.model.Infospace;

	/// <summary>
	/// Hands out the shared Infospace held in a static field, both directly and through the broker
	/// reference.
	/// </summary>
	public class DataSpace : ContextBroker.Reference
	{
		/// <summary>
		/// The infosets of the program's data models, by prefix and namespace. Each namespace names
		/// the infoset document beside the class that holds its tags, which Infospace.loadInfoset
		/// reads; they are read when the infospace is made, so that those classes find them
		/// whichever is used first.
		/// </summary>
		private static readonly string[] infosets = {
			"config", "urn:lornevia.data.Config/config.xml",
		};

		private static readonly Infospace infospace = create();

		/// <summary>The infospace of the data model, with the DICOM data dictionary and the
		/// program's infosets loaded.</summary>
		private static Infospace create()
		{
			Infospace space = new Infospace();
			lornevia.data.dicom.DcmInfoset.load(space);
			for (int i = 0; i < infosets.Length; i += 2)
			{
				// An infoset that an earlier one referred to is loaded already.
				if (space.getInfosetByPrefix(infosets[i]) == null)
					space.loadInfoset(infosets[i], infosets[i + 1]);
			}
			return space;
		}

		public DataSpace()
		{
		}

		public static Infospace instance()
		{
			return infospace;
		}

		public virtual object getReference()
		{
			return infospace;
		}
	}
}
