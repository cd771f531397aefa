/*
 * Product contract with a lifecycle (initialize, uninitialize), a validation step, a tree of child
 * products, and two keyed string stores, rated data and used data. Every call returns an
 * AsyncResult, and a Listener hears about child, data and host changes.
 */
namespace lornevia.c4
{
	using System;
	
	public interface Product
	{
        /// <summary>
        /// String constants kept with the interface; each value equals its constant's name.
        /// </summary>
        public const string FromUsed = "FromUsed";
		public const string FromRated = "FromRated";
		
		AsyncResult validate(System.String unused);
		
		AsyncResult getInformation();
		
		AsyncResult getController();
		
		AsyncResult initialize();
		
		AsyncResult uninitialize();
		
		AsyncResult getProducts();
		
		AsyncResult getProduct(System.String productIdentifier);
		
		/// <summary>
		/// Rated data is stored by id, read back by id, and listed through getRatedDataIdentifiers.
		/// </summary>
		AsyncResult rateData(System.String id, System.String data);
		
		AsyncResult getRatedData(System.String id);
		
		AsyncResult getRatedDataIdentifiers();

		/// <summary>
		/// Used data mirrors rated data: store by id, read by id, list the identifiers.
		/// </summary>
		AsyncResult useData(System.String id, System.String data);
		
		AsyncResult getUsedData(System.String id);
		
		AsyncResult getUsedDataIdentifiers();

        AsyncResult getRating(System.String type);
		
		AsyncResult setHost(Host host);
		
		AsyncResult getHost();
		
		AsyncResult addListener(Listener listener);
		
		AsyncResult removeListener(Listener listener);

        public interface Listener
        {
            /// <summary>
            /// The added flag tells whether the child product joined or left the parent.
            /// </summary>
            AsyncResult productsChanged(Product product, Product child, bool added);
            AsyncResult usedDataChanged(Product product, System.String id, System.String data);
            AsyncResult ratedDataChanged(Product product, System.String id, System.String data);
            AsyncResult hostChanged(Product product, Host host);
        }
    }
}
