namespace lornevia.c4.utilities
{
	using java.lang;
	using System;
	using System.IO;
	using System.Security.Policy;

	/** C4 entry point when implemented externally.  Handles initialisation, and
	 * registration with the Hub. */
	public class ExternalProduct : MarshalByRefObject
	{
		/** .Net domain data to pass set to the guid */
		public const String GUID = "ExternalProduct_guid";
		/** .Net domain data set to the product identifier */
		public const String PRODUCT_IDENTIFIER = "ExternalProduct_productIdentifier";
		/** .Net domain data set to the parent window address */
		public const String PRODUCT_PARENT = "ExternalProduct_productParent";
		/** .Net domain data set to the exception thrown during creation */
		public const String CREATE_ERROR = "ExternalProduct_createError";
		/** .Net domain data set to the exception thrown during the UI loop */
		public const String RUN_ERROR = "ExternalProduct_runError";

		/** Constructor - retrieves data from the current AppDomain and uses it to
		 * create the product.  The GUID, product identifier, and the parent window
		 * must be available from the current AppDomain's mapping using GUID, 
		 * PRODUCT_IDENTIFIER, and PRODUCT_PARENT respectively (at a minimum). */
		public ExternalProduct()
		{
			AppDomain appDomain = AppDomain.CurrentDomain;
			// A missing entry passes null; an entry of another type makes the cast throw.
			this.runProduct(((String)appDomain.GetData(GUID)), ((String)appDomain.GetData(PRODUCT_IDENTIFIER)), ((Integer)appDomain.GetData(PRODUCT_PARENT)));
		}

		/** Constructor - creates and runs the product using the parameter data */
		public ExternalProduct(String guid, String identifier, Integer parent)
		{
			this.runProduct(guid, identifier, parent);
		}

		/** Creates the product and listens for the server to end to terminate the client */
		private void runProduct(String guid, String identifier, Integer parent)
		{
			AppDomain appDomain = AppDomain.CurrentDomain;
			String productIdentifier = identifier;
			Integer parentWindow = parent;
			String info = appDomain.BaseDirectory;
			// The working directory belongs to the process, so this also changes it for every
			// other domain in the process.
			Directory.SetCurrentDirectory(info);

			String finalGuid = guid;

			// The listener is registered before creation, so an unregistration of finalGuid from
			// here on stops the toolkit loop.
			Hub.getInstance().addListener(new ProductListener(this, finalGuid));

			// Build the product
			AsyncResult result = ProductFactory.getInstance().createProduct(productIdentifier, parentWindow, "internal", finalGuid, false);
			Postmaster postmaster = new Postmaster();
			// Messages are pumped until creation completes. There is no timeout.
			while (!result.isComplete())
			{
				postmaster.yield();
			}
			// A null state means creation failed. The error then goes into CREATE_ERROR and the
			// loop is not started.
			if (result.getState() != null)
			{
				// Now wait for the server to die
				try
				{
					// Blocks until ProductListener stops the toolkit when this product's guid
					// unregisters. A failure in the loop is stored as text under RUN_ERROR.
					Toolkit.getInstance().start();
				}
				catch (global::System.Exception ex)
				{
					appDomain.SetData(RUN_ERROR, ex.ToString());
				}
			}
			else
			{
				appDomain.SetData(CREATE_ERROR, ((ProductFactoryBase.CreateResult) result).getError());
			}
			// Reached both after the loop ends and after a failed creation.
			Hub.getInstance().kill();
		}

		/**
		 * An inner class that is used to listen to the HUB. It implements <code>Hub.Listener</code>
		 * so that <code>entityUnregistered</code> can check that it is the product's own
		 * entity that is unregistering and not just any other entity.
		 */
		public class ProductListener : Hub.Listener
		{
			private ExternalProduct product;
			public readonly String productGuid;

			public virtual void conversationStarted(Hub hub, String name)
			{
			}

			public virtual void conversationEnded(Hub hub, String name)
			{
			}

			public virtual void entityRegistered(Hub hub, String guid)
			{
			}

			public virtual void entityUnregistered(Hub hub, String guid)
			{
				if (guid.Equals(this.productGuid))
				{
					Toolkit.getInstance().stop();
				}
			}

			public ProductListener(ExternalProduct product, String productGuid)
			{
				this.product = product;
				this.productGuid = productGuid;
			}
		}
	}
}
