namespace lornevia.data
{
	/// <summary>
	/// This interface is implemented by container classes such as
	/// image protocols or resource relationships. They organize the
	/// members of their sequence into collections. The semantic
	/// meaning of these collections is dependent on the container and
	/// is specified by the rules for valid image protocols.
	/// </summary>
	public interface ImageSequence
	{
		/// <summary>
		/// Returns a collection of members present in the sequence that is the
		/// container.
		/// </summary>
		/// <returns>collection of image sequence nodes</returns>
		java.util.Collection members();
	}
}
