/*
 * Hook that may filter or replace the images queued for loading.
 */
namespace lornevia.application.data
{
	public partial class ContextDataView
	{
		public interface Validator
		{
			java.util.List validate(java.util.List images);
		}
	}
}
