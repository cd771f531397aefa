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
		private static readonly Infospace infospace;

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
