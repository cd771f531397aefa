namespace lornevia.imaging.viewer
{
	using System;
	using java.util;
	using lornevia.core;
	using lornevia.data.dicom;
	using lornevia.data.model;
	using lornevia.xml.xpath;

	public partial class CrossReference
	{
		private partial class TemplateMap
		{
			private partial class TemplateExpression
			{
				/// <summary>
				/// An expression of the form [attr='value'] tests one image attribute; any other
				/// non-empty text is kept as an XPath query.
				/// </summary>
				public TemplateExpression(TemplateMap owner, String xpath)
				{
					this.owner = owner;
					this.xpath = xpath;
					this.attr = "";
					this.value = "";
					if (!parse(xpath))
					{
						this.attr = "";
						this.xpathExp = XPathEngine.compile(ContextBroker.infospace().nullDataSet, xpath);
					}
				}
			}
		}

		public partial class XRefActivation
		{
			/// <summary>The activation set of the viewer this activation belongs to.</summary>
			internal readonly Activator activator;

			/// <summary>
			/// The inset's graphic annotation gets a copy of each matched template: graphics as
			/// graphic objects, texts as text objects.
			/// </summary>
			private void setupInset(DataSet inset, List matches, DataSet image)
			{
				DataSet graphicAnnotation = inset.getDataSetAt(0x00700001, 0);
				for (int i = 0; i < matches.size(); i++)
				{
					DataSet template = (DataSet) ((DataSet) matches.get(i)).copy();
					graphicAnnotation.add(Dicom.Text.Equals(template.name()) ? 0x00700008 : 0x00700009, template);
				}
			}
		}
	}
}
