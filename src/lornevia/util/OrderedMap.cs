namespace lornevia.util
{
	/// <summary>
	/// A map that keeps its entries ordered by key (the keys must be mutually comparable).
	/// </summary>
	public class OrderedMap : java.util.TreeMap
	{
	}
}
