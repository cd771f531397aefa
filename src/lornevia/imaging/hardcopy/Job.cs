namespace lornevia.imaging.hardcopy
{
	using com.ms.vjsharp.lang;

	using lornevia.core;
	
	
	public class Job
	{
		public sealed class Infoset
		{
			private static lornevia.data.model.Infoset instance = ContextBroker.infospace().getInfosetByPrefix(prefix());

			public static string prefix()
			{
				return "job";
			}
			
			/// <summary>
			/// Config.init runs before the class object is returned, so later lookups find the
			/// configuration loaded.
			/// </summary>
			public static java.lang.Class klass()
			{
				lornevia.data.Config.init();
				return java.lang.Class.FromType(typeof(Job.Infoset));
			}
			
			/// <summary>
			/// Throws if instance is null or the name has no definition.
			/// </summary>
			public static int tag(string name)
			{
				return instance.getAttributeDefinition(name).getTag();
			}
			
			public static void init()
			{
				klass();
			}
			
			public Infoset()
			{
				{
				}
			}
		}

		public sealed class Model
		{
			public sealed class Property
			{
				public sealed class JobOptions
				{
					public JobOptions()
					{
						{
						}
					}
					public const string custodian = "custodian";
					
					public const string target = "target";
					public const string sharedFiles = "sharedFiles";
					public const string friendlyName = "friendlyName";
				}
				
				public sealed class SheetOptions
				{
					public SheetOptions()
					{
						{
						}
					}
				}
				
				public Property()
				{
					{
					}
				}
			}
			
			/// <summary>Extended set of job options presented to destination in balance with the actual target. </summary>
			public static readonly string JobOptions = "job:JobOptions";
			
			/// <summary>Parameters exposed to destination for the purpose of restyling images and layout. </summary>
			public static readonly string SheetOptions = "job:SheetOptions";
			
			/// <summary>Job specific value to identify it. </summary>
			public static readonly string JobCookie = "job:JobCookie";
			
			/// <summary>Sheet specific value to identify it. </summary>
			public static readonly string SheetCookie = "job:SheetCookie";


			/// <summary> Job states understood by the Job. It does not dictate how
			/// transitions are handled - Job implementor must decide that. Status
			/// text values ought not to be modified externally.
			/// </summary>
			public static readonly string Status = "job:Status";

			public static readonly string Priority = "job:Priority";

			public static readonly int jobOptions = Infoset.tag("jobOptions");
			
			public static readonly int sheetOptions = Infoset.tag("sheetOptions");
			
			public static readonly int jobCookie = Infoset.tag("jobCookie");
			
			public static readonly int sheetCookie = Infoset.tag("sheetCookie");
			
			public static readonly int status = Infoset.tag("status");
			
			public static readonly int priority = Infoset.tag("priority");
		}

		/// <summary>
		/// A sheet is bound to a job protocol by the context factory and reports completion back
		/// through the pump's finish.
		/// </summary>
		public interface Sheet : ContextAspect
		{
			/// <summary> Submits the sheet.
			/// </summary>
			/// <param name="queuePump">pump that submitted the sheet and is told when it is finished
			/// </param>
			/// <param name="softcopy">moniker of the imaging context
			/// </param>
			void submit(QueuePump queuePump, string softcopy);
			
			/// <summary> should release any sensitive resources - mainly images in minor workspace if they
			/// need to be held while the sheet is on the queue.
			/// </summary>
			void dispose();
		}
		
		
		public Job()
		{
			{
			}
		}
	}
}
