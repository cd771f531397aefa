using System;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.application.data
{
	/// <summary> This interface represents a criteria interface that is used to satisfy
	/// the criteria request for getting back a data set of a specific granularity.
	/// This interface has one method that validates the object data against
	/// the criteria and returns an int that represents the level of validation.
	/// </summary>
	public interface DataCriteria
	{
		/// <summary> This method returns the granularity that this criteria matches.</summary>
		/// <returns> the granularity that this criteria matches.
		/// </returns>
		System.String granularity();
		
		/// <summary> This method validates whether the object data matches the criteria.
		/// If true, it also places the object in a list that reflects it's
		/// validation type.
		/// </summary>
		/// <param name="data">the object to compare to the criteria.
		/// </param>
		/// <param name="accepted">list of relevant items fully accepted
		/// </param>
		/// <param name="validated">the list of items that partially meet the criteria.
		/// </param>
		/// <param name="rejected">the list of items to reject from the main set.
		/// </param>
		/// <returns> the validation level.
		/// </returns>
		int match(System.Object data, java.util.List accepted, java.util.List validated, java.util.List rejected);
	}
}
