/*
 * Completion callback for product validation inside ProductFactory. When the validator's
 * AsyncResult completes, its Result decides the outcome: on success the product is registered with
 * the Hub singleton under its identifier and guid. On failure the factory is told, by guid, that
 * the product ended, together with the validator's error.
 */
namespace lornevia.c4.utilities
{
	using java.lang;
	using System = global::System;
	using java.net;
	using java.util;
	using lornevia.c4;
	
	using System;
	
    public partial class ProductFactory : ProductFactoryBase
    {
        private class RegisteringValidatorListener : ProductFactory.ValidatorListener
        {
            /// <summary>
            /// Also passed to the base constructor; this copy is what complete uses to call
            /// productEnded.
            /// </summary>
            private ProductFactory factory;
            public override void complete(AsyncResult result)
            {
                // Result.getResult reads the completed AsyncResult, and getStateBoolean yields
                // pass or fail.
                Result validationResult = Result.getResult(result);
                if (validationResult.getStateBoolean())
                {
                    Hub.getInstance().register(product, identifier, guid);
                }
                else
                {
                    // The guid tells the factory which product ended, and the validator supplies
                    // the reason.
                    this.factory.productEnded(guid, validator.getError());
                }
            }
            public RegisteringValidatorListener(ProductFactory factory, ProductValidator validator, Product product, string identifier, string guid)
                : base(factory, validator, product, identifier, guid)
            {
                // The remaining arguments go only to the base constructor.
                this.factory = factory;
            }
        }
    }
} 
