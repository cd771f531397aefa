/*
 * Description of a product as getters only: vendor details, product identity and descriptive
 * fields, and platform versions. Each getter returns an AsyncResult whose state carries the value.
 */
namespace lornevia.c4
{
	public interface Information
	{
		AsyncResult getCompanyName();
		
		AsyncResult getCompanyURL();
		
		AsyncResult getCompanyPhone();
		
		AsyncResult getProductFamily();
		
		AsyncResult getProductIdentifier();
		
		AsyncResult getProductName();
		
		AsyncResult getProductDescription();
		
		AsyncResult getProductVersion();
		
		AsyncResult getProductLocation();
		
		AsyncResult getProductClass();
		
		AsyncResult getProductIcon();
		
		AsyncResult getProductContainer();
		
		AsyncResult getProductArguments();
		
		AsyncResult getProductRemote();
		
		AsyncResult getPlatformVersions();
	}
} 
