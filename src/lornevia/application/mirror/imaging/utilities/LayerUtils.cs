using System;
using lornevia.data.xml;
using lornevia.data.dicom;
using lornevia.data.model;
namespace lornevia.application.mirror.imaging.utilities
{
	/// <summary> Utilities for composing and decomposing layer ids of the form layername@userinfo.
	/// 
	/// </summary>
	public class LayerUtils
	{
		public static LayerUtils getInstance()
		{
			if (instance == null)
				instance = new LayerUtils();
			return instance;
		}
		public LayerUtils()
		{
		}
		
		/// <summary> override these functions to provide extra processing if the layer label
		/// is not simply the layer name.
		/// 
		/// </summary>
		public static System.String getLayerName(System.String layerId)
		{
			
			//it helps to decompsoe the layer info in the form layername@userinfo
			int index = layerId.IndexOf("@");
			// An index of 0 (a leading "@") gives an empty layer name, so "@bob" yields an
			// empty layer name; an id with no "@" is the layer name itself.
			if (index >= 0)
				return layerId.Substring(0, index - (0));
			else
				return layerId;
		}
		
		public static System.String getUserInfo(System.String layerId)
		{
			
			//it helps to decompsoe the layer info in the form layername@userinfo
			int index = layerId.IndexOf("@");
			// Returns empty when there is no "@" or when it is the last character, so "scan@"
			// gives "".
			if ((index < 0) || (index == layerId.Length - 1))
				return "";
			else
				return layerId.Substring(index + 1);
		}
		
		/// <summary> override these functions to provide extra processing if the layer label
		/// is not simply the layer name.
		/// 
		/// </summary>
		public static System.String getLayerId(System.String layerName, System.String userName)
		{
			// A null or empty user name yields the bare layer name, so getUserInfo on the result
			// returns "".
			if (userName != null && !userName.Equals(""))
				return layerName + "@" + userName;
			else
				return layerName;
		}
		
		private static LayerUtils instance = null;
	}
}
