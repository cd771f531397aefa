using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using com.ms.vjsharp;
using java;
using java.lang;
using java.util;
using lornevia.application.data;
using lornevia.application.interop;
using lornevia.core;
using lornevia.data;
using lornevia.data.dbs;
using lornevia.data.dicom;
using lornevia.data.model;


namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Displays content from a database using XSL transformation.
	/// This component provides the UI for the Browsing application. To use the component, writers must provide two stylesheet documents.
	/// The listConfigFileStrm (deprecated) and xmlListConfig stylesheets are used to control the presentation and behaviour of the database content as displayed in the UI.
	/// The dbNavStrm and defaultHistory stylesheets are used to generate navigator logic for View functionality. Using these two stylesheets users can define what information
	/// will be displayed for a given level of navigation as they select/open View areas (e.g. After a search, information about patients (first level of navigation) might include age, sex, medical history). The authoritative reference for these two stylesheet formats is the lornevia.data.dbs public api.
	/// 
	/// </summary>
	public partial class CStudyListForm : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Resolver handed to the database navigator; it keeps a reference to the owning form but
		/// delegates every resolve to the shared CdmContext resolver.
		/// </summary>
		[Serializable]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute()]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/dbs/DbsNavigator+Resolver;")]
		public class CdmResolver : lornevia.data.dbs.DbsNavigator.Resolver
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
			private lornevia.application.ui.studylistbrowser.CStudyListForm muthis;

			/// <summary>
			/// Resolution goes through the process-wide CdmContext singleton, so all forms share
			/// one resolver regardless of which owner built this instance.
			/// </summary>
			public virtual void resolve(lornevia.data.DataCluster cluster, lornevia.data.model.DataNode node)
			{
				lornevia.application.data.CdmContext.getInstance().getResolver().resolve(cluster,node);
			}

			public CdmResolver(lornevia.application.ui.studylistbrowser.CStudyListForm owner)
				: 
				base()
			{
				this.muthis = owner;
				// A null owner is rejected here: calling getClass on null throws, so construction
				// fails rather than leaving a resolver without an owner.
				if (null == owner)
				{
					global::com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
				}
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public new virtual System.Object MemberwiseClone()
			{
				global::com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				// Produces the Java-style Object string rather than the CLR type name.
				return global::com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Used to marshal data-source panel text updates onto the UI thread.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(50)]
		[com.ms.vjsharp.cor.InnerAttribute()]
		private delegate void SetDataSourcePanelText(String text);
	}
}
