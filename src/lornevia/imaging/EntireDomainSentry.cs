using System.Runtime.InteropServices;
using System.Windows.Forms;

using lornevia.toolkit;
using lornevia.data;
using lornevia.data.model;
namespace lornevia.imaging
{
	/// <summary>
	/// Class: EntireDomainSentry -  used in estimating a new attribute given a dataset.  In particular guards areas where
	/// new values will be estimated.  This guard accepts all elements.
	/// </summary>
	/// 
	public class EntireDomainSentry : lornevia.data.model.DataDomainSentry
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host"> the DataSet where to estimate data </param>
		/// 
		public EntireDomainSentry(lornevia.data.model.DataSet host):base(host, null)
		{
		}
		/// <summary>
		/// Accepts all DataSet objects.
		/// </summary>
		/// <returns>   true, always
		/// </returns>
		/// <param name="candidate">  candidate to be evaluated </param>
		/// <param name="parent">  the parent of the candidate </param>
		public override bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
		{
			// Every candidate is accepted regardless of its parent, so the whole host is treated
			// as the estimation area.
			return true;
		}
	}
}
