/*
 * Registers the regular files of a folder, resolved to an absolute path through Locator, with a
 * static ResourceBundler by passing each file's name with an open input stream. The streams are
 * closed afterwards whether or not registration succeeds, and a logger reports folders that yield
 * no files.
 */
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;

namespace lornevia.application.mirror.imaging.utilities
{
	public class ResourceHandler
	{
		/// <summary>
		/// Set once in the static constructor and used only for the empty-folder warning.
		/// </summary>
		private static lornevia.application.core.interfaces.Logger logger;
		
		public ResourceHandler()
		{
		}
        
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}
		static ResourceHandler()
		{
			logger = lornevia.application.core.utilities.Log.getLogger("lornevia.application.mirror.imaging.utilities.ResourceHandler");
		}
		
		/// <summary>
		/// Registers the image files of the given folder (relative to the application's path), each
		/// under its file name, so graphics that name an image (e.g. "marker.png") find it; files
		/// that hold no image are skipped.
		/// </summary>
		public static void registerResources(System.String folder)
		{
			java.io.File[] files = new java.io.File(lornevia.application.core.utilities.Locator.getAbsolutePath(folder)).listFiles();
			java.util.List names = new java.util.ArrayList();
			java.util.List streams = new java.util.ArrayList();
			// listFiles gives null for a missing or unreadable folder, so the loop is skipped and
			// the warning path follows.
			for (int i = 0; files != null && i < files.Length; i++)
			{
				if (files[i].isFile())
				{
					// Names and streams grow in step, so index i in both lists refers to the same
					// file; directories add nothing.
					names.add(files[i].getName());
					streams.add(new java.io.FileInputStream(files[i]));
				}
			}
			if (names.size() == 0)
			{
				logger.warning("No resources in " + folder + ".");
				return ;
			}
			try
			{
				rb.registerResources((System.String[]) names.toArray(new System.String[names.size()]), (java.io.InputStream[]) streams.toArray(new java.io.InputStream[streams.size()]));
			}
			finally
			{
				// Runs even if registration throws, so every opened stream is closed.
				for (int i = 0; i < streams.size(); i++)
				{
					((java.io.InputStream) streams.get(i)).close();
				}
			}
		}
		
		private static readonly lornevia.util.ResourceBundler rb = new lornevia.util.ResourceManager(java.lang.Class.FromType(typeof(lornevia.application.mirror.imaging.utilities.ResourceHandler)).getName());
	}
}
