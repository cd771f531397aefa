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
		private static readonly Infospace infospace = create();

		/// <summary>The infospace of the data model, with the DICOM data dictionary loaded.</summary>
		private static Infospace create()
		{
			Infospace space = new Infospace();
			lornevia.data.dicom.DcmInfoset.load(space);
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
