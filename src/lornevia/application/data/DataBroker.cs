/*
 * Declares a registry of named data entities (models) and named data objects, with filters and
 * change listeners. Data can be added by name and loaded or unloaded later, and the three-argument
 * addData takes a flag saying whether to load at once. Stored data can be read back as an object,
 * a cluster, CDM text or C4 XML text, either by name or through the no-argument forms. The add and
 * load methods declare AppIOException.
 */
using System;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.application.data
{
	[com.ms.vjsharp.cor.JavaInterface] public interface DataBroker
	{
		void  addListener(DataBroker.Listener listener);
		void  removeListener(DataBroker.Listener listener);
		void  addModel(System.String name, DataEntity model);
		DataEntity removeModel(System.String name);
		java.util.Set getModelNames();
		DataEntity getModel(System.String name);
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;lornevia/application/core/exceptions/AppIOException;")]
		void  addData(System.String name, System.Object data);
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;lornevia/application/core/exceptions/AppIOException;")]
		void  addData(System.String name, System.Object data, bool load);
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;lornevia/application/core/exceptions/AppIOException;")]
		void  loadData(System.String name);
		void  unloadData(System.String name);
		System.Object removeData(System.String name);
		void  addFilter(DataFilter filter);
		void  removeFilter(DataFilter filter);
		java.util.Set getDataNames();
		System.Object getData(System.String name);
		lornevia.data.DataCluster getDataCluster(System.String name);
		/// <summary>
		/// Marked obsolete; an overload that takes a data name sits just above.
		/// </summary>
		[System.Obsolete()]
		lornevia.data.DataCluster getDataCluster();
		System.String getDataCdm(System.String name);
		System.String getDataCdm();
		System.String getDataC4Xml(System.String name);
		System.String getDataC4Xml();
		/// <summary>
		/// Each callback receives the name together with the entity or data object that was added
		/// or removed.
		/// </summary>
		[com.ms.vjsharp.cor.JavaInterface][com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;"), com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface Listener : java.util.EventListener
		{
			void  modelAdded(System.String name, DataEntity entity);
			void  modelRemoved(System.String name, DataEntity entity);
			void  dataAdded(System.String name, Object data);
			void  dataRemoved(System.String name, Object data);
		}

	}
}
