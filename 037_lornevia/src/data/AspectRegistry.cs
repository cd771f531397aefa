namespace lornevia.data
{
	/// <summary>
	/// Hands out the aspect tag of an aspect known by name: the same name gives the same tag for
	/// the life of the process, and each new name the next tag of a range that no fixed aspect tag
	/// uses.
	/// </summary>
	public class AspectRegistry
	{
		private const int FIRST = 0x7f000000;
		private static readonly java.util.HashMap ordinals = new java.util.HashMap();

		private AspectRegistry()
		{
		}

		public static int getOrdinalForName(string name)
		{
			lock (ordinals)
			{
				java.lang.Integer ordinal = (java.lang.Integer)ordinals.get(name);
				if (ordinal == null)
				{
					ordinal = new java.lang.Integer(FIRST + ordinals.size());
					ordinals.put(name, ordinal);
				}
				return ordinal.intValue();
			}
		}
	}
}
