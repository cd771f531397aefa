/*
 * Ensures that a data set carries every attribute of a named module whose mandatoriness is
 * Mandatoriness._2, creating absent ones and clearing the DB-null flag on each; a null data set is
 * ignored.
 */
namespace lornevia.data.dicom
{
	using DataAttribute = lornevia.data.model.DataAttribute;
	using AttributeDefinition = lornevia.data.model.AttributeDefinition;
	using DataNode = lornevia.data.model.DataNode;
	using DataSet = lornevia.data.model.DataSet;
	using ModuleAttributeDefinition = lornevia.data.model.ModuleAttributeDefinition;
	using ModuleDefinition = lornevia.data.model.ModuleDefinition;
	using JavaFlags = com.ms.vjsharp.cor.JavaFlagsAttribute;
	using ObjectImpl = com.ms.vjsharp.lang.ObjectImpl;
	using Iterator = java.util.Iterator;

	[JavaFlags(32)]
	public class ModuleUtility
	{
		private ModuleUtility()
		{
		}

		[JavaFlags(8)]
		public static void completeType2Tags(DataSet ds, string module)
		{
			if (ds == null)
			{
				return;
			}
			// The module is looked up by name in the data set's own infoset, so its definitions
			// are the ones used.
			ModuleDefinition def = ds.infoset().getModuleDefinition(module);
			Iterator it = def.iterator();
			while (it.hasNext())
			{
				ModuleAttributeDefinition mad = (ModuleAttributeDefinition)it.next();
				if (Mandatoriness._2 == mad.getMandatoriness())
				{
					DataAttribute attr = null;
					AttributeDefinition ad = mad.getAttributeDefinition();
					int tag = ad.getTag();
					// A missing attribute is created from its definition with the definition's own
					// type code; an existing one is reused and its value kept.
					if (!ds.contains(tag))
					{
						attr = ds.infoset().createDataAttribute(ad, ad.getTypeCode());
						ds.set(attr);
					}
					else
					{
						attr = ds.get(tag);
					}
					if (attr.isDBNull())
					{
						attr.setDBNull(false);
					}
				}
			}
		}
	}
}
