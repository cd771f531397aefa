using System;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.application.core.interfaces
{
	/// <summary>
	/// Saves, loads and deletes settings DataSets under a primary-key identifier and an instance
	/// identifier. Callers should check isSaveSupported and isLoadSupported first.
	/// </summary>
	public interface Persistence
	{
		///<summary> This method returns whether saving is supported for this object.
		/// 
		/// 
		/// </summary>
		/// <returns> true if supported, otherwise false.
		/// </returns>
		bool isSaveSupported();
		/// <summary> This method returns whether loading is supported for this object.
		/// 
		/// 
		/// 
		/// </summary>
		/// <returns> true if supported, otherwise false.
		/// </returns>
		bool isLoadSupported();
		/// <summary> This method saves the DataSet against the PrimaryKeys with this filter.
		/// 
		/// </summary>
		/// <param name="identifier">identifier of table name/schema pair from epserv Primary Key tag
		/// </param>
		/// <param name="dicom">the instance identifier for whom's data these keys apply
		/// </param>
		/// <param name="dataSet">the dataset to save
		/// 
		/// 
		/// </param>
		/// <returns> true if successful in save call, otherwise false.
		/// </returns>
		bool save(System.String[] identifier, System.String dicom, DataSet dataSet);
		/// <summary> This method loads the Options DataSet against the PrimaryKeys.
		/// 
		/// </summary>
		/// <param name="identifier">identifier of table name/schema pair from epserv Primary Key tag
		/// </param>
		/// <param name="dicom">the instance identifier for whom's data these keys apply
		/// 
		/// 
		/// </param>
		/// <returns> the Options DataSet referenced with the PrimaryKey.
		/// </returns>
		DataSet load(System.String[] identifier, System.String dicom);
		
		/// <summary> This method deletes the DataSet against the PrimaryKeys with this filter.
		/// 
		/// </summary>
		/// <param name="identifier">identifier of table name/schema pair from epserv Primary Key tag
		/// </param>
		/// <param name="dicom">the instance identifier for whom's data these keys apply
		/// </param>
		/// <returns> true if it was successful, otherwise false.
		/// </returns>
		bool delete(System.String[] identifier, System.String dicom);

        /// <summary> This method deletes the DataSet for this instance identifier.
        /// 
        /// </summary>
        /// <param name="dicom">the instance identifier for whom's data applies
        /// </param>
        /// <returns> true if it was successful, otherwise false.
        /// </returns>
        bool delete(System.String dicom);

    }
}
