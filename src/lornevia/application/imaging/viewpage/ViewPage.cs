/*
 * Declares the view page contract, which combines portal, actor and viewable, along with the role
 * names of its ports and the integer tags of its model attributes. Each tag is resolved once,
 * during static initialization, by looking up an attribute name in the infoset that Infoset loads
 * from ViewPageInfoset.xml. Model then creates a template data set under its qualified name and
 * hands out copies of it.
 */
using System;
using java.lang;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;


namespace lornevia.application.imaging.viewpage
{
	
	public interface ViewPage : Portal, Actor, Viewable
	{
		sealed class Ports
		{
			public const System.String MODEL = "#ModelPort";
			public const System.String DATA = "#DataPort";
			public const System.String VIEWER = "#ViewerPort";
			public const System.String OBJECTS = "#ObjectsPort";
			public const System.String VIEWABLES = "#ViewablesPort";
		}
		
		sealed class Model
		{
			/// <summary>
			/// This is the infoset prefix joined with the local name, giving "viewpage:ViewPage".
			/// </summary>
			public static readonly System.String Name = Infoset.prefix + ":ViewPage";
			public static readonly int directory = Infoset.tag("directory");
			public static readonly int protocols = Infoset.tag("protocols");
			public static readonly int protocol = Infoset.tag("protocol");
			public static readonly int composite = Infoset.tag("composite");
			public static readonly int lazy = Infoset.tag("lazy");
			public static readonly int delay = Infoset.tag("delay");
			public static readonly int yield = Infoset.tag("yield");
			public static readonly int complete = Infoset.tag("complete");
			public static readonly int index = Infoset.tag("index");
			
			public static readonly int enableContextDataViews = Infoset.tag("enableContextDataViews");
			
			
			/// <summary>
			/// Created once per process and never handed out directly; callers only receive copies
			/// from template().
			/// </summary>
			private static readonly DataSet templateDataSet = lornevia.core.ContextBroker.infospace().createDataSet(Name);
			
			[com.ms.vjsharp.cor.JavaFlags(0x0019)]
			public static DataSet template()
			{
				// Returns a copy, so callers can change their template without altering the shared
				// model held in templateDataSet.
				return (DataSet) templateDataSet.copy();
			}
		}
		
		sealed class Infoset
		{
			[com.ms.vjsharp.cor.JavaFlags(0x0008)]
			public static java.lang.Class klass()
			{
                return java.lang.Class.FromType(typeof(ViewPage.Infoset));
			}
			
			[com.ms.vjsharp.cor.JavaFlags(0x0008)]
			public static void init()
			{
			}
			
			public const System.String prefix = "viewpage";
			
			/// <summary>
			/// Model's tags and template depend on this instance, so it must be loaded before any
			/// Model field initializes; tag() reaches it through this field.
			/// </summary>
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix, "ViewPageInfoset.xml");
			
			public static int tag(System.String name)
			{
				return instance.getAttributeDefinition(name).getTag();
			}
		}
	}
}
