/*
 * Defines the contract for a tag browser, which is both an Actor and a Portal, and groups its
 * constants: the two port names, the model attribute tags, and the allowed sorting values. Every
 * model tag is looked up by name in an infoset loaded from TagBrowserInfoset.xml. The model
 * template is loaded once and handed out as a copy.
 */
using System;
using java.lang;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.ui.tagbrowser
{
	public interface TagBrowser : Actor, Portal
	{
		public sealed class Ports
		{
			public const String MODEL = "#ModelPort";
			public const String SOURCE = "#SourcePort";
		}

		public sealed class Model
		{
			public static readonly int grouping = Infoset.getTag("grouping");
			public static readonly int sorting = Infoset.getTag("sorting");
			public static readonly int fontFamily = Infoset.getTag("fontFamily");
			public static readonly int fontSize = Infoset.getTag("fontSize");
			/// <summary>
			/// A one-element array serves both as the holder of the cached template and as the lock
			/// object guarding its lazy creation.
			/// </summary>
			private static readonly DataSet[] _template = new DataSet[1];
			public static readonly int collapseSubGroups = Infoset.getTag("collapseSubGroups");
			public static readonly int filter = Infoset.getTag("filter");

			public sealed class Sorting
			{
				public const String NONE = "NONE";
				public const String NAME = "NAME";
				public const String TAG = "TAG";
				public const String VALUE = "VALUE";
			}

			public static DataSet template()
			{
				lock (_template)
				{
					if (_template[0] == null)
					{
						_template[0] = LocaleResourceManager.getTemplate(Infoset.klass(),"TagBrowser.template","TagBrowser.graft","tagbrowser.xml");
					}
				}
				// A copy is returned so callers can change their model without altering the cached
				// template.
				return (DataSet)_template[0].copy();
			}
		}

		public sealed class Infoset
		{
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "TagBrowserInfoset.xml");

			public static String prefix()
			{
				return "tagbrowser";
			}

			public static Class klass()
			{
				return Class.FromType(typeof(Infoset));
			}

			/// <summary>
			/// Maps an attribute name from the loaded infoset to its integer tag; the Model fields
			/// above are initialised through this.
			/// </summary>
			public static int getTag(String name)
			{
				return instance.getAttributeDefinition(name).getTag();
			}
		}
	}
}
