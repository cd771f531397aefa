namespace lornevia.c4.utilities
{
	/// <summary>	Catalog update notifications. </summary>
	public interface CatalogUpdate {

		/// <summary>
		/// Registers a listener that then receives catalogChanged calls with one of the ChangeType
		/// codes.
		/// </summary>
		AsyncResult addListener(CatalogUpdate.Listener listener
			
		);

		/// <summary>	Removes the listener described by listener. </summary>
		///
		/// <param name="listener">	The listener. </param>
		AsyncResult removeListener(CatalogUpdate.Listener listener
			
		);
		/// <summary>	Receives catalog change notifications. </summary>
		public interface Listener {
			// type of catalog update.  

			/// <summary>   Catalog changed. </summary>
			///
			/// <param name="catalogUpdate">   The catalog update service. </param>
			/// <param name="type">			   The type. </param>
			/// <param name="path">			   The path. </param>
			AsyncResult catalogChanged(CatalogUpdate catalogUpdate, int type, string path
				
			);

			/// <summary>	A type enum constants. </summary>
			public sealed class ChangeType {
				/// <summary>
				/// The codes run 0 to 2; listeners compare the int type argument against these
				/// values.
				/// </summary>
				public const int Created
					
					 = 0;
				public const int Changed
					 = 1;
				public const int Deleted
					 = 2;

				/// <summary>	Initializes a new instance of the ChangeType class. </summary>
				public ChangeType() {
				}
			}
		}
	}
}
