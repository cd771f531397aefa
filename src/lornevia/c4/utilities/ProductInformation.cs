using System;
using System.IO;
using System.Collections;
using lornevia.c4;
using lornevia.c4.utilities;

namespace lornevia.c4.utilities
{
	/// <summary>
	/// Defines the product.xml attributes and provides methods to aid in retrieving product information.
	/// </summary>
	public partial class ProductInformation : Information
	{
		/// <summary>
		/// Each value is both the attribute name read from the catalog and the key into the
		/// information table, so changing one changes what is looked up.
		/// </summary>
		public const System.String CompanyName = "companyName";
		public const System.String CompanyURL = "companyURL";
		public const System.String CompanyPhone = "companyPhone";
		public const System.String ProductFamily = "productFamily";
		public const System.String ProductIdentifier = "productIdentifier";			//The identifier of the current product.
		public const System.String ProductName = "productName";
		public const System.String ProductDescription = "productDescription";
		public const System.String ProductVersion = "productVersion";
		public const System.String ProductLocation = "productLocation";
		public const System.String ProductClass = "productClass";
		public const System.String ProductIcon = "productIcon";
		public const System.String ProductContainer = "productContainer";
		public const System.String ProductArguments = "productArguments";
		public const System.String ProductRemote = "productRemote";
		public const System.String PlatformVersions = "platformVersions";

		/// <summary>Defines an array containing the ProductInformation.*, above, with each constant's string value.</summary>
		public static readonly System.String[] informationAttributes;
		private static readonly Logger logger;

		// private member attributes

		private System.Collections.Hashtable information;
		
		/// <summary>
		/// Keys passed to getProductClassAttribute when productClass is in key=value form. The
		/// casing must match the keys in the productClass value exactly, including the lower-case
		/// processorArchitecture.
		/// </summary>
		private sealed class ProductClassAttributes
		{
			public const System.String PATH = "Path";
			public const System.String ASSEMBLY = "Assembly";
			public const System.String CLASSNAME = "ClassName";
			public const System.String VERSION = "Version";
			public const System.String CULTURE = "Culture";
			public const System.String TOKEN = "PublicKeyToken";
			public const System.String ARCHITECTURE = "processorArchitecture";
		}
		
		/// <summary>
		/// Builds the list of attribute names handed to ProductInformationReader.read. A constant
		/// left out of this array is not asked for, so its getters return null or an empty string.
		/// </summary>
		static ProductInformation()
		{
			//Define the array of product information attribute string names.
			informationAttributes = new System.String[]{CompanyName, CompanyURL, CompanyPhone, ProductFamily, ProductIdentifier
																																		, ProductName, ProductDescription, ProductVersion, ProductLocation
																																		, ProductClass, ProductIcon, ProductContainer, ProductArguments
																																		, ProductRemote, PlatformVersions };
			logger = new Logger(typeof(ProductInformation).FullName);
		}
		
		/// <summary>
		/// Initializes a new instance of the ProductInformation class with the specified
		/// definition of product catalog as input stream.
		/// </summary>
		/// <param name="catalogStream">Specifies a product catalog containing product information.</param>
		public ProductInformation(java.io.InputStream catalogStream)
		{
			initialize(catalogStream);
		}
		
		private void  initialize(java.io.InputStream stream)
		{
			// read xml and put information to the dictionary
			java.util.Map informationTemp = ProductInformationReader.read(stream, informationAttributes);
			// Sized to the reader's map, because each entry read becomes exactly one table entry.
			information = new Hashtable(informationTemp.size());

            // Only the keys the reader returned are stored. An attribute absent from the catalog
            // has no key at all rather than a null value, which is what ContainsKey in the static
            // getters relies on.
            java.util.Iterator iter = informationTemp.entrySet().iterator();//searches through the map... one value and key at a time
            while (iter.hasNext())
			{ 
                java.util.Map.Entry e = (java.util.Map.Entry)iter.next();//sets current entry to be the information in productinformation in the right form to be entered in the next part.
                // Each raw value is wrapped in a CompletedResult owned by this instance. The
                // getters later read it back through getState and cast it to a string.
                information[e.getKey()]=new CompletedResult(this, e.getValue());//adds information with correct key to the completed result list.
            }
		}
		
		/// <summary>Returns the ClassName property of the ProductInformation object.</summary>
		public virtual System.String getClassName()
		{
			System.String className = null;
			// Requires a productClass entry. Without one, the Hashtable indexer yields null and
			// getState throws a NullReferenceException. The same holds in every assembly getter
			// below.
			System.String productClassValue = (System.String)((CompletedResult)information[ProductClass]).getState();

			// try parsing the productClass value
			if (productClassValue.IndexOf("=") != - 1)
			{
				className = getProductClassAttribute(ProductClassAttributes.CLASSNAME);
			}
			else
			{
				// In path form, a value that splits into parts a, b, c, d gives the class name d.
				System.String[] stringParts = StringUtil.split(productClassValue, @"/\");
				// An empty split leaves className null.
				if (stringParts.Length > 0)
				{
					className = stringParts[stringParts.Length - 1];
				}
			}
			return className;
		}
		
		/// <summary>Returns the assembly culture of the ProductInformation object.</summary>
		public virtual System.String getAssemblyCulture()
		{
			System.String assemblyCulture = null;
			System.String productClassValue = (System.String)((CompletedResult)information[ProductClass]).getState();
			// Culture exists only in key=value form. A path-form productClass always gives null
			// here, and the same is true for version, token and architecture below.
			if (productClassValue.IndexOf("=") != - 1)
			{
				assemblyCulture = getProductClassAttribute(ProductClassAttributes.CULTURE);
			}
			return assemblyCulture;
		}
		
		/// <summary>Returns the assembly version of the ProductInformation object.</summary>
		public virtual System.String getAssemblyVersion()
		{
			System.String assemblyVersion = null;
            System.String productClassValue = (System.String)((CompletedResult)information[ProductClass]).getState();
            if (productClassValue.IndexOf("=") != - 1)
			{
				assemblyVersion = getProductClassAttribute(ProductClassAttributes.VERSION);
			}
			return assemblyVersion;
		}
		
		/// <summary>Returns the assembly token of the ProductInformation object.</summary>
		public virtual System.String getAssemblyPublicKeyToken()
		{
			System.String assemblyPublicKeyToken = null;
			System.String productClassValue = (System.String)((CompletedResult)information[ProductClass]).getState();
			if (productClassValue.IndexOf("=") != - 1)
			{
				assemblyPublicKeyToken = getProductClassAttribute(ProductClassAttributes.TOKEN);
			}
			return assemblyPublicKeyToken;
		}
		
		/// <summary>Returns the assembly architecture of the ProductInformation object.</summary>
		public virtual System.String getAssemblyProcessorArchitecture()
		{
			System.String assemblyProcessorArchitecture = null;
			System.String productClassValue = (System.String)((CompletedResult)information[ProductClass]).getState();
			if (productClassValue.IndexOf("=") != - 1)
			{
				assemblyProcessorArchitecture = getProductClassAttribute(ProductClassAttributes.ARCHITECTURE);
			}
			return assemblyProcessorArchitecture;
		}
		
		/// <summary>Returns the assembly name of the ProductInformation object.
		/// </summary>
		public virtual System.String getAssemblyName()
		{
			System.String assemblyName = null;
			System.String productClassValue = (System.String)((CompletedResult)information[ProductClass]).getState();

			// try parsing the productClass value
			if (productClassValue.IndexOf("=") != - 1)
			{
				assemblyName = getProductClassAttribute(ProductClassAttributes.ASSEMBLY);
			}
			else
			{
				// In path form the assembly name is the second-to-last part, so parts a, b, c, d
				// give c.
				System.String[] stringParts = StringUtil.split(productClassValue, @"/\"); //2nd parameter to split is delimiter
				// Needs at least two parts. A single part such as a bare class name gives null.
				if (stringParts.Length > 1)
				{
					assemblyName = stringParts[stringParts.Length - 2];
				}
			}
			return assemblyName;
		}
		
		/// <summary>Returns the assembly location of the ProductInformation object.</summary>
		public virtual System.String getAssemblyLocation()
		{
			System.String assemblyUnescapedPath = null;
			System.String productClassValue = (System.String) ((CompletedResult)information[ProductClass]).getState();

			// try parsing the productClass value
			if (productClassValue.IndexOf("=") != - 1)
			{
				// In key=value form the path comes directly from the Path key, without any
				// rejoining.
				assemblyUnescapedPath = getProductClassAttribute(ProductClassAttributes.PATH);
			}
			else
			{
				// In path form the location is every part except the last two, which are the
				// assembly and the class.
				System.String[] stringParts = StringUtil.split(productClassValue, @"/\");
                //gets the string that points to the file and splits it into each directory.
				if (stringParts.Length > 2)
				{
					// build the assembly path
					System.String assemblyPath = stringParts[0];
					
					// The upper bound of Length - 2 leaves out the assembly and class parts. Index
					// 0 is already the seed value.
					for (int i = 1; i < stringParts.Length - 2; i++)
					{
						// Rejoins the parts with the platform separator, so the result may use a
						// different separator than the catalog value did.
						assemblyPath += Path.DirectorySeparatorChar; //adds the directory separator
						assemblyPath += stringParts[i]; //appends the next directory in the path
					}

					assemblyUnescapedPath = assemblyPath;
                    //assemblyUnescapedPath is the path to the directory in string format.
				}
			}
			
			System.String assemblyLocation = assemblyUnescapedPath;
            return assemblyLocation; //the product class path minus its last two parts.

		}
		
		/// <summary>Returns the companyName field of the ProductInformation object.</summary>
		public virtual AsyncResult getCompanyName()
		{
			// These instance getters return null when the catalog lacked the attribute, because
			// the Hashtable indexer returns null for a missing key. They do not return an empty
			// string as the static getters do.
			return (AsyncResult)information[CompanyName];
		}
		
		/// <summary>Returns the companyURL field of the ProductInformation object.</summary>
		public virtual AsyncResult getCompanyURL()
		{
			return (AsyncResult)information[CompanyURL];
		}
		
		/// <summary>Returns the companyPhone field of the ProductInformation object.</summary>
		public virtual AsyncResult getCompanyPhone()
		{
			return (AsyncResult)information[CompanyPhone];
		}
		
		/// <summary>Returns the productFamily field of the ProductInformation object.</summary>
		public virtual AsyncResult getProductFamily()
		{
			return (AsyncResult)information[ProductFamily];
		}
		
		/// <summary>Returns the productIdentifier field of the ProductInformation object.</summary>
		public virtual AsyncResult getProductIdentifier()
		{
			return (AsyncResult)information[ProductIdentifier];
		}
		
		/// <summary>Returns the productName field of the ProductInformation object.</summary>
		public virtual AsyncResult getProductName()
		{
			return (AsyncResult)information[ProductName];
		}
		
		/// <summary>Returns the productDescription field of the ProductInformation object.</summary>
		public virtual AsyncResult getProductDescription()
		{
			return (AsyncResult)information[ProductDescription];
		}
		
		/// <summary>Returns the productVersion field of the ProductInformation object.</summary>
		public virtual AsyncResult getProductVersion()
		{
			return (AsyncResult)information[ProductVersion];
		}
		
		/// <summary>Returns the productLocation field of the ProductInformation object.</summary>
		public virtual AsyncResult getProductLocation()
		{
			return (AsyncResult)information[ProductLocation];
        }
		
		/// <summary>Returns the productClass field of the ProductInformation object.</summary>
		public virtual AsyncResult getProductClass()
		{
			return (AsyncResult)information[ProductClass];
		}
		
		/// <summary>Returns the productIcon field of the ProductInformation object.</summary>
		public virtual AsyncResult getProductIcon()
		{
			return (AsyncResult)information[ProductIcon];
		}
		
		/// <summary>Returns the productContainer field of the ProductInformation object.</summary>
		public virtual AsyncResult getProductContainer()
		{
			return (AsyncResult)information[ProductContainer];
		}
		
		/// <summary>Returns the productArguments field of the ProductInformation object.</summary>
		public virtual AsyncResult getProductArguments()
		{
			return (AsyncResult)information[ProductArguments];
		}
		
		/// <summary>Returns the productRemote field of the ProductInformation object.</summary>
		public virtual AsyncResult getProductRemote()
		{
			return (AsyncResult)information[ProductRemote];
		}
		
		/// <summary>Returns the platformVersions field of the ProductInformation object.</summary>
		public virtual AsyncResult getPlatformVersions()
		{
			return (AsyncResult) information[PlatformVersions];
		}
		
		/// <summary>Returns the companyName value of the product with the given identifier.</summary>
		public static System.String getCompanyName(System.String productIdentifier)
		{
			// The static getters look the product up by identifier. If getInformation returns an
			// object that is not a ProductInformation, the cast throws InvalidCastException. If it
			// returns null, the overload below gives an empty string.
			return getCompanyName((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the companyURL value of the product with the given identifier.</summary>
		public static System.String getCompanyURL(System.String productIdentifier)
		{
			return getCompanyURL((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the companyPhone value of the product with the given identifier.</summary>
		public static System.String getCompanyPhone(System.String productIdentifier)
		{
			return getCompanyPhone((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the productFamily value of the product with the given identifier.</summary>
		public static System.String getProductFamily(System.String productIdentifier)
		{
			return getProductFamily((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the productIdentifier value of the product with the given identifier.</summary>
		public static System.String getProductIdentifier(System.String productIdentifier)
		{
			return getProductIdentifier((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the productName value of the product with the given identifier.</summary>
		public static System.String getProductName(System.String productIdentifier)
		{
			return getProductName((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the productDescription value of the product with the given identifier.</summary>
		public static System.String getProductDescription(System.String productIdentifier)
		{
			return getProductDescription((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the productVersion value of the product with the given identifier.</summary>
		public static System.String getProductVersion(System.String productIdentifier)
		{
			return getProductVersion((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the productLocation value of the product with the given identifier.</summary>
		public static System.String getProductLocation(System.String productIdentifier)
		{
			return getProductLocation((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the productClass value of the product with the given identifier.</summary>
		public static System.String getProductClass(System.String productIdentifier)
		{
			return getProductClass((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the productIcon value of the product with the given identifier.</summary>
		public static System.String getProductIcon(System.String productIdentifier)
		{
			return getProductIcon((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the productContainer value of the product with the given identifier.</summary>
		public static System.String getProductContainer(System.String productIdentifier)
		{
			return getProductContainer((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the productArguments value of the product with the given identifier.</summary>
		public static System.String getProductArguments(System.String productIdentifier)
		{
			return getProductArguments((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the productRemote value of the product with the given identifier.</summary>
		public static System.String getProductRemote(System.String productIdentifier)
		{
			return getProductRemote((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the platformVersions value of the product with the given identifier.</summary>
		public static System.String getPlatformVersions(System.String productIdentifier)
		{
			return getPlatformVersions((ProductInformation)getInformation(productIdentifier));
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getCompanyName(ProductInformation productInformation)
		{
			// Returns an empty string both when the instance is null and when the attribute was
			// not in the catalog, so callers cannot tell the two cases apart.
			System.String companyName;
			if (productInformation != null && productInformation.information.ContainsKey(CompanyName))
			{
				// The stored state is cast to a string. A non-string value from the reader would
				// throw InvalidCastException here and in the matching getters below.
				companyName = (System.String) ((CompletedResult) productInformation.information[CompanyName]).getState();
			}
			else
			{
				companyName = "";
			}
			return companyName;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getCompanyURL(ProductInformation productInformation)
		{
			System.String companyURL;
			if (productInformation != null && productInformation.information.ContainsKey(CompanyURL))
			{
				companyURL = (System.String) ((CompletedResult) productInformation.information[CompanyURL]).getState();
			}
			else
			{
				companyURL = "";
			}
			return companyURL;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getCompanyPhone(ProductInformation productInformation)
		{
			System.String companyPhone;
			if (productInformation != null && productInformation.information.ContainsKey(CompanyPhone))
			{
				companyPhone = (System.String) ((CompletedResult) productInformation.information[CompanyPhone]).getState();
			}
			else
			{
				companyPhone = "";
			}
			return companyPhone;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getProductFamily(ProductInformation productInformation)
		{
			System.String productFamily;
			if (productInformation != null && productInformation.information.ContainsKey(ProductFamily))
			{
				productFamily = (System.String) ((CompletedResult) productInformation.information[ProductFamily]).getState();
			}
			else
			{
				productFamily = "";
			}
			return productFamily;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getProductIdentifier(ProductInformation productInformation)
		{
			System.String productIdentifier;
			if (productInformation != null && productInformation.information.ContainsKey(ProductIdentifier))
			{
				productIdentifier = (System.String) ((CompletedResult) productInformation.information[ProductIdentifier]).getState();
			}
			else
			{
				productIdentifier = "";
			}
			return productIdentifier;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getProductName(ProductInformation productInformation)
		{
			System.String productName;
			if (productInformation != null && productInformation.information.ContainsKey(ProductName))
			{
				productName = (System.String) ((CompletedResult) productInformation.information[ProductName]).getState();
			}
			else
			{
				productName = "";
			}
			return productName;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getProductDescription(ProductInformation productInformation)
		{
			System.String productDescription;
			if (productInformation != null && productInformation.information.ContainsKey(ProductDescription))
			{
                productDescription = (System.String)((CompletedResult)productInformation.information[ProductDescription]).getState();
			}
			else
			{
				productDescription = "";
			}
			return productDescription;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getProductVersion(ProductInformation productInformation)
		{
			System.String productVersion;
			if (productInformation != null && productInformation.information.ContainsKey(ProductVersion))
			{
				productVersion = (System.String) ((CompletedResult) productInformation.information[ProductVersion]).getState();
			}
			else
			{
				productVersion = "";
			}
			return productVersion;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getProductLocation(ProductInformation productInformation)
		{
			System.String productLocation;
            if (productInformation != null && productInformation.information.ContainsKey(ProductLocation))
			{
				productLocation = (System.String) ((CompletedResult) productInformation.information[ProductLocation]).getState();
			}
			else
			{
				productLocation = "";
			}
			return productLocation;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getProductClass(ProductInformation productInformation)
		{
			System.String productClass;
			if (productInformation != null && productInformation.information.ContainsKey(ProductClass))
			{
				// Returns the raw productClass value in whichever form it has, key=value or path.
				// The assembly getters above are what split it.
				productClass = (System.String) ((CompletedResult) productInformation.information[ProductClass]).getState();
			}
			else
			{
				productClass = "";
			}
			return productClass;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getProductIcon(ProductInformation productInformation)
		{
			System.String productIcon;
			if (productInformation != null && productInformation.information.ContainsKey(ProductIcon))
			{
				productIcon = (System.String) ((CompletedResult) productInformation.information[ProductIcon]).getState();
			}
			else
			{
				productIcon = "";
			}
			return productIcon;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getProductContainer(ProductInformation productInformation)
		{
			System.String productContainer;
			if (productInformation != null && productInformation.information.ContainsKey(ProductContainer))
			{
				productContainer = (System.String) ((CompletedResult) productInformation.information[ProductContainer]).getState();
			}
			else
			{
				productContainer = "";
			}
			return productContainer;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getProductArguments(ProductInformation productInformation)
		{
			System.String productArguments;
			if (productInformation != null && productInformation.information.ContainsKey(ProductArguments))
			{
				productArguments = (System.String) ((CompletedResult) productInformation.information[ProductArguments]).getState();
			}
			else
			{
				productArguments = "";
			}
			return productArguments;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getProductRemote(ProductInformation productInformation)
		{
			System.String productRemote;
			if (productInformation != null && productInformation.information.ContainsKey(ProductRemote))
			{
				productRemote = (System.String) ((CompletedResult) productInformation.information[ProductRemote]).getState();
			}
			else
			{
				productRemote = "";
			}
			return productRemote;
		}
		
		/// <summary>Returns the value from the given information set, or an empty string if it is missing.</summary>
		public static System.String getPlatformVersions(ProductInformation productInformation)
		{
			System.String platformVersions;
			if (productInformation != null && productInformation.information.ContainsKey(PlatformVersions))
			{
				// Like the other static getters, this never returns null for a missing attribute.
				platformVersions = (System.String) ((CompletedResult) productInformation.information[PlatformVersions]).getState();
			}
			else
			{
				platformVersions = "";
			}
			return platformVersions;
		}

	}
}
