/*
 * Catalog of products described by Information: product information can be read for all products,
 * for one identifier or for those available, and new products are deployed from an Information.
 */
namespace lornevia.c4.services
{
	using System;
	
	public interface ProductCatalogService : Service
	{
		public const System.String SERVICE_NAME = "ProductCatalogService";

		/// <summary>
		/// Without an identifier; the next overload narrows to one product.
		/// </summary>
		AsyncResult getProductInformation();

		AsyncResult getProductInformation(System.String productIdentifier);

		AsyncResult getAvailableProductInformation();

		AsyncResult deployProduct(Information product);
		
		AsyncResult addListener(Listener listener);
		
		AsyncResult removeListener(Listener listener);

        public interface Listener
        {
            /// <summary>
            /// Both callbacks pass the catalog and the Information of the affected product.
            /// </summary>
            AsyncResult productUninstalled(ProductCatalogService productCatalogService, Information info);
            AsyncResult productInstalled(ProductCatalogService productCatalogService, Information info);
        }
    }
} 
