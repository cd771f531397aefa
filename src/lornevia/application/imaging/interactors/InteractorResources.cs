/*
 * Registers the imaging image resources with the resource bundler bound under "#ResourceManager",
 * at most once per process, using a static flag.
 */
using lornevia.core;
using lornevia.util;
using com.ms.vjsharp.cor;
using System;
using System.Reflection;

namespace lornevia.application.imaging.interactors
{
	public class InteractorResources
	{
        private static bool resourcesRegistered;

	    [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
	    public new virtual Object MemberwiseClone()
	    {
		com.ms.vjsharp.lang.ObjectImpl.clone(this);
		return base.MemberwiseClone();
	    }

	    [JavaFlags(4227073)]
	    public override String ToString()
	    {
		return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}

        public static void  register()
        {
            if (!resourcesRegistered)
            {
                ResourceBundler resourceBundler = (ResourceBundler)ContextBroker.bindToObject("#ResourceManager");
                if (resourceBundler != null)
                {
                    // GetCallingAssembly gives the assembly of the method that called register, so
                    // resources are looked up there rather than in this class's own assembly.
                    resourceBundler.registerResources("lornevia.application.imaging.images", System.Reflection.Assembly.GetCallingAssembly());
                }
                
                // The flag is set even when no bundler was bound, so a later call does not retry
                // the lookup.
                resourcesRegistered = true;
            }
        }

    }
}
