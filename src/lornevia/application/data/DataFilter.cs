/*
 * Declares a filter that maps a collection of nodes to a collection and signals changes to
 * listeners through changed.
 */
namespace lornevia.application.data
{
	[com.ms.vjsharp.cor.JavaInterface] public interface DataFilter
	{
		void addListener(DataFilter.Listener listener);
		void removeListener(DataFilter.Listener listener);
		java.util.Collection filter(java.util.Collection nodes);
		[com.ms.vjsharp.cor.JavaInterface, com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface Listener
		{
 void  changed();
 }
		
	}
}
