namespace lornevia.c4
{

	using System;

	/// <summary>	Provides control of the LorneVia C4 clc and associated plugins. </summary>

	public interface Manager {

		/// <summary>	Set the system default product policy.
		/// 			See ProductPolicy for policy value constants. </summary>
		///
		/// <param name="productPolicy">	The product policy. Can be any string but well-known
		/// 								strings are defined in lornevia.c4.Manager (.ProductPolicy).
		/// 								</param>
		AsyncResult setProductPolicy(string productPolicy
			
		);

		/// <summary>	Provides access to the system default product policy. </summary>
		AsyncResult getProductPolicy();
		
		//overrides default

		/// <summary>	Set a product specific policy (overrides system default product policy). </summary>
		///
		/// <param name="product">		  The product. </param>
		/// <param name="productPolicy">  The product policy. </param>

		AsyncResult setProductPolicy(Product product, string productPolicy
			
		);

		/// <summary>	Gets the product policy. </summary>
		///
		/// <param name="product">	The product. </param>
		AsyncResult getProductPolicy(Product product
			
		);

		/// <summary>	Sets select policy (who can select products). </summary>
		///
		/// <param name="selectPolicy">	The select policy. </param>

		AsyncResult setSelectPolicy(string selectPolicy
			
		);

		/// <summary>	Gets the select policy. </summary>
		AsyncResult getSelectPolicy();

		/// <summary>	Sets the rating policy (how rating is applied).
		/// 			See RatingPolicy for policy definitions. </summary>
		///
		/// <param name="ratingPolicy">	The rating policy. </param>

		AsyncResult setRatingPolicy(string ratingPolicy
			
		);

		/// <summary>	Gets the rating policy. </summary>
		AsyncResult getRatingPolicy();
		
		// provides API for specifying custom priority rules

		/// <summary>	Creates a priority clause and adds it to current clause list.
		/// 			The clause will be added to the end of the list (i.e. it is lowest
		/// 			in the order of precedence). </summary>
		///
		/// <param name="customRule">	The custom rule. </param>

		AsyncResult addCustomRule(CustomRule customRule
			
		);

		/// <summary>	Creates a priority rule and adds it to the current list of clauses. The
		/// 			index is the exact position in the collection of clauses in order of
		/// 			precedence
		/// 			
		/// 			where 0 means first. </summary>
		///
		/// <param name="index">		  Zero-based index of the. </param>
		/// <param name="customRule">	  The custom rule. </param>

		AsyncResult addCustomRule(int index, CustomRule customRule
			
		);

		/// <summary>	Removes the current rule from the current list of rules. Rules not
		/// 			currently part of the priority algorithm will be ignored. </summary>
		///
		/// <param name="customRule">	The custom rule. </param>

		AsyncResult removeCustomRule(CustomRule customRule
			
		);

		/// <summary>	Removes the rule at the specified index. If index is out of range no
		/// 			exception will be thrown.
		/// 			
		/// 			Use getCustomRules to get list.
		/// 			
		/// 			where 0 means first. </summary>
		///
		/// <param name="index">	Zero-based index of the. </param>

		AsyncResult removeCustomRule(int index
			
		);

		/// <summary>	Gets the custom rules. Clauses are returned in the order they
		/// 			are used in determining priority (i.e. first clause first). </summary>

		AsyncResult getCustomRules();
		
		/// <summary>	Sets the active product (product actually used in the compositor).
		/// 			Product can be identified by URI, name or LorneVia identifier.
		/// 			
		/// 			operations do not matter - bad identifiers will be ignored.
		/// 			
		/// 			This does not add the products to the clc - use factory for this. </summary>
		///
		/// <param name="productIdentifiers">	Identifier for the products. </param>

		AsyncResult setActive(string[] productIdentifiers
			
		);

		/// <summary>	Gets the active products. </summary>
		AsyncResult getActive();

		/// <summary>	Queries if a product is active. </summary>
		///
		/// <param name="productIdentifier">	Identifier for the product. </param>

		AsyncResult isActive(string productIdentifier
			
		);

		/// <summary>	Adds an active product. This method will add the specified product to the
		/// 			current list of products used by the base clc.
		/// 			
		/// 			This has been expanded to provide fine control over the product type
		/// 			(e.g. processing or reporting).
		/// 			
		/// 			Comma-separated type list
		/// 			{processing, reporting} = processing and reporting. </summary>
		///
		/// <param name="productIdentifier">	Identifier for the product. </param>

		AsyncResult addActive(string productIdentifier
			
		);

		/// <summary>	Removes the active described by productIdentifier. </summary>
		///
		/// <param name="productIdentifier">	Identifier for the product. </param>

		AsyncResult removeActive(string productIdentifier
			
		);

		/// <summary>	<p>Registers a Manager listener and gets events when things interesting
		/// 			happen via the Manager interface</p>
		/// 			
		/// 			<p>The add/removeActive methods are not well supported in LorneVia
		/// 			at this time. If a product is not in use it will be automatically
		/// 			unloaded.</p></summary>
		///
		/// <param name="listener">	The listener. </param>

		AsyncResult addListener(Manager.Listener listener
			
		);

		/// <summary>	Removes the listener described by listener. </summary>
		///
		/// <param name="listener">	The listener. </param>

		AsyncResult removeListener(Manager.Listener listener
			
		);

		/// <summary>	Product Policy. </summary>
		public sealed class ProductPolicy {

			/// <summary>	Only use internal products. </summary>
			public const string Internal
				
				 = "internal";
			
			/// <summary>	Only use protected (trusted) external products. </summary>
			public const string Protected
				 = "protected";
			
			/// <summary>	Only use external products. </summary>
			public const string External
				 = "external";

			/// <summary>	Initializes a new instance of the ProductPolicy class. </summary>
			public ProductPolicy() {
			}
		}
		
		/// <summary>	Select Policy. </summary>
		public sealed class SelectPolicy {
			
			/// <summary>	Automatic Selection: selection is made automatically based on defined system policy. </summary>
			public const string Automatic
				
				 = "automatic";
			
			/// <summary>	Manual Selection: user can select product from a list of allowable products. </summary>
			public const string Manual
				 = "manual";
			
			/// <summary>	Workflow Selection: User can select product from products supporting
			/// 			workflow(?). </summary>
			public const string Workflow
				 = "workflow";
			
			/// <summary>	No Selection: Only use product set by the LorneVia framework. </summary>
			public const string None
				 = "none";
			
			/// <summary>	Initializes a new instance of the SelectPolicy class. </summary>
			public SelectPolicy() {
			}
		}

		/// <summary>	Rating policy. </summary>
		public sealed class RatingPolicy {

			/// <summary>	No Rating: Use all active products (or that allowed by Policy and Select polices) equally. </summary>
			public const string None
				
				 = "none";
			
			/// <summary>	Decoupled Rating: Rate products separately from what information they produce. </summary>
			public const string Decoupled
				 = "decoupled";
			
			/// <summary>	Coupled Rating: Rate products according to what information they produce. The products are rated as a whole, unless turned off (see above) all the parts are implied to be correct. </summary>
			public const string Coupled
				 = "coupled";

			/// <summary>	Initializes a new instance of the RatingPolicy class. </summary>
			public RatingPolicy() {
			}
		}

		/// <summary>	Receives notifications of changes made through the Manager. </summary>
		public interface Listener {
			/// <summary>
			/// The specified product policy has changed.
			/// </summary>
			/// <param name="manager">Manager instance that raised the event</param>
			/// <param name="policy">product policy identifier.  Will be a non-null string but not necessarily restricted to ProductPolicy constant definitions.</param>
			/// <seealso cref="ProductPolicy"/>
			AsyncResult productPolicyChanged(Manager manager, String policy
				
			);

			/// <summary>
			/// The specified product policy has changed.
			/// </summary>
			/// <param name="manager">Manager instance that raised the event</param>
			/// <param name="policy">product policy identifier.  Will be a non-null string but not necessarily restricted to ProductPolicy constant definitions.</param>
			/// <seealso cref="ProductPolicy"/>
			AsyncResult productPolicyChanged(Manager manager, Product product, String policy
				
			);

			/// <summary>
			/// The select policy has changed.
			/// </summary>
			/// <param name="manager">Manager instance that raised this event</param>
			/// <param name="policy">SelectPolicy identifier.  Will be a non-null string but not necessarily restricted to SelectPolicy constant definitions.</param>
			AsyncResult selectPolicyChanged(Manager manager, String policy
				
			);

			/// <summary>
			/// The rating policy has changed.
			/// </summary>
			/// <param name="manager">Manager instance that raised this event.</param>
			/// <param name="policy">Rating policy identifier.  Will be a non-null string, but with not necessarily restricted to RatingPolicy constant definitions.</param>
			AsyncResult ratingPolicyChanged(Manager manager, String policy
				
			);

			/// <summary>
			/// A new rule has been added to the existing list of rules.  The rule will be added to the bottom of the list.
			/// </summary>
			/// <param name="manager">Manager instance that raised this event.</param>
			/// <param name="rule">The new rule</param>
			AsyncResult customRuleAdded(Manager manager, CustomRule rule
				
			);

			/// <summary>
			/// A rule has been removed from the existing list of rules.
			/// </summary>
			/// <param name="manager">Manager instance that raised this event.</param>
			/// <param name="rule">The rule being removed.</param>
			AsyncResult customRuleRemoved(Manager manager, CustomRule rule
				
			);

			/// <summary>
			/// The number of active modules changed.
			/// </summary>
			/// <param name="manager">Manager that raised this event.</param>
			/// <param name="active">The new list of active products.</param>
			AsyncResult activeChanged(Manager manager, String[] active
				
			);
		}
	}
}
