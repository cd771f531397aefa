/*
 * Named rule tied to a product identifier; configure sets all three values and each getter returns
 * one of them asynchronously.
 */
namespace lornevia.c4
{
	using System;
	
	public interface CustomRule
	{
		AsyncResult configure(System.String name, System.String rule, System.String productIdentifier);
		
		AsyncResult getName();
		
		AsyncResult getRule();
		
		AsyncResult getProductIdentifier();
	}
} 
