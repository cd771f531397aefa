using System;
namespace lornevia.data
{
	
	/// <summary>  Interface specifiying a method that returns a uri. </summary>
	
	public interface UriReferent
	{
		/// <summary>
		/// Returns the URI identifying the implementing object as a string.
		/// </summary>
		System.String getUri();
	}
}
