using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;

namespace lornevia.application.mirror.imaging.utilities
{
	public class ResourceHandler
	{
		private static lornevia.application.core.interfaces.Logger logger;
		
		public ResourceHandler()
		{
		}
        
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone((object) this);
			// The result of ObjectImpl.clone is discarded; the copy returned comes from the base
			// memberwise clone.
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override string ToString()
		{
			// Text comes from the J# runtime's Java-style toString.
			return ObjectImpl.jloToString((object) this);
		}
		static ResourceHandler()
		{
			logger = lornevia.application.core.utilities.Log.getLogger("lornevia.application.mirror.imaging.utilities.ResourceHandler");
		}
		
		/// <summary>
		/// The bundle is keyed to this class's Java Class object.
		/// </summary>
		private static readonly lornevia.util.ResourceBundler rb = new lornevia.util.ResourceManager(java.lang.Class.FromType(typeof(lornevia.application.mirror.imaging.utilities.ResourceHandler)).getName());
	}
}
