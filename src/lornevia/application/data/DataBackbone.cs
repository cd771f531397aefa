/*
 * Declares a data holder that exposes a source, a cluster and a model node, and can be cleared or
 * loaded from string items, source navigators, CDM text or C4 XML text. Registered listeners
 * receive clusterChanged callbacks. Each load method declares AppIOException.
 */
using System;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using System.Runtime.CompilerServices;

namespace lornevia.application.data
{
	[com.ms.vjsharp.cor.JavaInterface] public interface DataBackbone
	{
		void  addListener(DataBackbone.Listener listener);
		void  removeListener(DataBackbone.Listener listener);
		DataSource getSource();
		DataCluster getCluster();
		DataNode getModel();
		void  clearData();
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;lornevia/application/core/exceptions/AppIOException;")]
		void  loadData(System.String[] items);
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;lornevia/application/core/exceptions/AppIOException;")]
		void  loadData(DataSourceNavigator[] navigators);
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;lornevia/application/core/exceptions/AppIOException;")]
		void  loadCDMData(System.String cdm);
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;lornevia/application/core/exceptions/AppIOException;")]
		void  loadC4XmlData(System.String c4Xml);
		/// <summary>
		/// The callback carries no arguments, so a listener that needs the new cluster reads it
		/// through getCluster.
		/// </summary>
		[com.ms.vjsharp.cor.JavaInterface][com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;"), com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface Listener : java.util.EventListener
		{
			void  clusterChanged();
		}

	}
}
