    /*
     * Declares activate, deactivate and an is-activated query for a strategy.
     */
    namespace lornevia.application.imaging.utilities.mprimagegenerator
{
	
	[com.ms.vjsharp.cor.JavaInterface]
	public interface ActivationStrategy
	{
		void  activate();
		
		bool  isActivated();
		
		void  deactivate();
	}
}
