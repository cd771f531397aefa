/*
 * Declares a class that no outside code can create, because its only constructor is private.
 */
namespace lornevia.application
{
	public class Root
	{
		#region Constructor(s)
		
		private Root()
		{
		}

		#endregion
	}
}
