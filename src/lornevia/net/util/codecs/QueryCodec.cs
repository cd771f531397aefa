namespace lornevia.net.util.codecs
{
	using JavaInterface = com.ms.vjsharp.cor.JavaInterfaceAttribute;
    using java.util;
	
	/// <summary> Common interface for all query codecs.
	/// A query codec translates a (possibly client specific) parameter object
	/// into a generic <code>Map</code> object.
	/// </summary>
	[JavaInterface()]
	public interface QueryCodec
	{
		
		/// <summary> Translates a client specific parameter object into a generic query object.</summary>
		/// <param name="state">client state</param>
		/// <returns>query object</returns>
		object encode(System.Object state);
		
		/// <summary> Translates a generic query object into a client specific parameter object.</summary>
		/// <param name="query">query object</param>
		/// <returns>client specific parameter object</returns>
		object decode(System.Object query);

	}
}
