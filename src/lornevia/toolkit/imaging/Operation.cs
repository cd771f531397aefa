/*
 * A three-value Ordinal enumeration of New, Replace and Cut. Its ordinals list is declared first
 * so it exists before the instances are constructed.
 */
namespace lornevia.toolkit.imaging
{
	using Ordinal = lornevia.toolkit.utility.Ordinal;
	using Vector = java.util.Vector;

	public class Operation : Ordinal
	{
		private static readonly Vector ordinals = new java.util.Vector();
		
		#region Declarations
		public static readonly Operation New = new Operation("New");
		public static readonly Operation Replace = new Operation("Replace");
		public static readonly Operation Cut = new Operation("Cut");
		#endregion // Declarations
		
		#region Constructors
		private Operation(string name) : base(name, ordinals)
		{
		}		
		#endregion // Constructors
	}
}
