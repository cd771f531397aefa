namespace lornevia.data
{
	/// <summary>
	/// Gives each aspect name one ordinal for the life of the process, to key the aspects that
	/// carry that name on data sets.
	/// </summary>
	public sealed class AspectRegistry
	{
		private static readonly java.util.Map ordinals = new java.util.HashMap();

		private AspectRegistry()
		{
		}

		/// <summary>
		/// The ordinal of the name: the one given before, or the next free one.
		/// </summary>
		public static int getOrdinalForName(System.String name)
		{
			lock (ordinals)
			{
				java.lang.Integer ordinal = (java.lang.Integer) ordinals.get(name);
				if (ordinal == null)
				{
					ordinal = new java.lang.Integer(ordinals.size() + 1);
					ordinals.put(name, ordinal);
				}
				return ordinal.intValue();
			}
		}
	}
}
