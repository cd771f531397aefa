using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.c4.utilities
{
	public abstract partial class ProductFactoryBase
	{
		static ProductFactoryBase()
		{
			xmlFilter = new XmlFileFilter();
		}

		/// <summary> 
		/// Creates the product that the catalog describes under the identifier, under the given
		/// policy (protected when null). The result completes with the product once it has
		/// registered with the hub (and, when asked, got its host and initialized), or with a null
		/// state and getError() when creation fails.
		/// </summary>
		public virtual AsyncResult createProduct(System.String identifier, System.Object parent, System.String policy, System.String guid, bool initialize, Host host)
		{
			if (guid == null)
			{
				guid = Guid.generate();
			}
			CreateResult result = new CreateResult(this, guid, parent, initialize, host);
			lock (creating)
			{
				creating.put(guid, result);
			}
			try
			{
				ProductInformation information = (ProductInformation) ProductInformation.getInformation(identifier);
				if (information == null)
				{
					throw new java.lang.IllegalArgumentException("Product (" + identifier + ") is not in the catalog.");
				}
				// The productClass names where the assembly is; without it, the product location.
				System.String location = information.getAssemblyLocation();
				if (location == null || location.Trim().Length == 0)
				{
					location = ProductInformation.getProductLocation(information);
				}
				System.String assemblyName = information.getAssemblyName();
				System.String className = information.getClassName();
				System.String arguments = ProductInformation.getProductArguments(information);
				logger.log("debug", "createProduct(): [" + identifier + "] as [" + className + "] from [" + location + ", " + assemblyName + "] under policy [" + policy + "].");
				if (policy == null || policy.Equals(CreatePolicy.Protected))
				{
					createProductProtected(identifier, location, assemblyName, className, parent, guid, arguments);
				}
				else if (policy.Equals(CreatePolicy.Internal))
				{
					createProductInternal(identifier, location, assemblyName, className, parent, guid, arguments);
				}
				else if (policy.Equals(CreatePolicy.External))
				{
					// The container is what runs the product; without one, the product's assembly.
					System.String container = ProductInformation.getProductContainer(information);
					createProductExternal(identifier, location, container.Trim().Length > 0 ? container : assemblyName, className, parent, guid, arguments);
				}
				else
				{
					throw new java.lang.IllegalArgumentException("Unknown create policy (" + policy + ").");
				}
			}
			catch (System.Exception exception)
			{
				productEnded(guid, exception.ToString());
			}
			return result;
		}

		/// <summary> 
		/// Uninitializes the product and unregisters it from the hub; one product is destroyed at
		/// a time, the next when the one before has unregistered. A timeout above zero completes
		/// the result with an error when the product takes longer.
		/// </summary>
		public virtual AsyncResult destroyProduct(Product product, int timeout)
		{
			System.String guid = getGuid(product);
			if (guid == null)
			{
				throw new java.lang.IllegalArgumentException("Product is not registered with the hub.");
			}
			DestroyResult result = new DestroyResult(this, guid, product, timeout);
			bool first;
			lock (destroying)
			{
				first = destroying.size() == 0;
				destroying.put(guid, result);
			}
			if (first)
			{
				result.start();
			}
			return result;
		}

		public partial class CreateResult
		{
			/// <summary> 
			/// Completes once, with the product or the error. A product that is to be initialized
			/// first gets its host (when there is one) and is initialized; the result completes
			/// when that is done.
			/// </summary>
			public virtual void complete(Product product, System.String error)
			{
				if (isComplete() || this.result != null)
				{
					return;
				}
				this.product = product;
				this.error = error;
				if (product != null && initialize)
				{
					if (host != null)
					{
						this.result = product.setHost(host);
						this.result.notify(new ProductListener(this));
					}
					else
					{
						this.result = product.initialize();
						this.result.notify(new CompletionListener(this));
					}
				}
				else
				{
					complete();
				}
			}

			public partial class ProductListener
			{
				/// <summary> 
				/// The host is set: the product is initialized next.
				/// </summary>
				public virtual void complete(AsyncResult result)
				{
					owner.result = owner.product.initialize();
					owner.result.notify(new CompletionListener(owner));
				}
			}
		}
	}
}
