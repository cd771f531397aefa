using System;
using lornevia.data.model;

namespace lornevia.application.core.interfaces
{
	/// <summary> Title: SuvManager 
	/// Description: Allows for a pure framework to provide a standard way to allow 
	/// for suv logic 
	/// </summary>
	public interface SuvManager
	{
		/// <summary>
		/// Context broker monikers of the sources whose PET images get SUV data: the application's
		/// data backbone; other sources (none at first) are added one by one.
		/// </summary>
		public static readonly System.String[] defaultDataSourceDescriptors = new System.String[]{"@Application.DataBackbone"};
		public static readonly System.String[] otherDataSourceDescriptors = new System.String[0];
		
		/// <summary>
		/// Returns the scale factor that turns the image's pixel values into SUV for the current
		/// SUV type.
		/// </summary>
		double getSuvScaleValue(DataSet image);
		
		System.String getSuvType();

        void setSuvType(string newType);
		
		/// <summary>
		/// Asks the UI for the SUV inputs for a series, for example patient weight, height, sex and
		/// dose.
		/// </summary>
		void  requestSuvInfo(SuvUI ui, System.String seriesUid, DataNode currentImage);
		
		void  addListener(Listener listener);
		void  removeListener(Listener listener);
		
		/// <summary>
		/// The persistence list decides where SUV inputs are stored and loaded from.
		/// </summary>
		void  addPersistence(Persistence persistence);
		void  removePersistence(Persistence persistence);
		void  setPersistenceList(java.util.List persistenceList);
		java.util.List getPersistenceList();
		
		public interface Listener:java.util.EventListener
		{
			void  occurred(SuvChangeEvent e);
		}
	}
}
