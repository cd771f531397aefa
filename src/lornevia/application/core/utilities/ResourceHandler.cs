namespace lornevia.application.core.utilities
{
	using System;
	using java.lang;
	using System = global::System;
	using lornevia.util;
	using lornevia.application.core.interfaces;
	
	public class ResourceHandler
	{
		private static readonly lornevia.application.core.interfaces.Logger logger;
		private static readonly ResourceBundler bundler;
		
		public ResourceHandler()
		{
		}
		
		/// <summary>
		/// The check ignores case, so "FILE:" and "Http:" count. Only urn:, file: and http: are
		/// treated as resource names.
		/// </summary>
		public static bool isResource(System.String resourceName)
		{
			bool valid;
			// A null name throws here.
			if (resourceName.ToLower().StartsWith("urn:"))
				valid = true;
			else if (resourceName.ToLower().StartsWith("file:"))
				valid = true;
			else if (resourceName.ToLower().StartsWith("http:"))
				valid = true;
			else
				valid = false;
			return valid;
		}
		
		public static System.String asResource(System.String resourceName)
		{
			System.String newResourceName;
			if (!isResource(resourceName))
				newResourceName = "file://" + resourceName;
			else
				newResourceName = resourceName;
			return newResourceName;
		}

        /// <summary>
        /// Hides object.MemberwiseClone; the value ObjectImpl.clone returns is discarded, and the
        /// shallow copy comes from base.MemberwiseClone.
        /// </summary>
        public new virtual System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
