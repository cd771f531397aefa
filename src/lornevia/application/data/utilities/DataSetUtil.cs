/*
 * Static helpers for DataSet: loading a model from a resource path, picking the first DataSet a
 * select returns, reading a tag as a boolean whatever its stored type, and classifying an
 * attribute by its definition's type code. The type checks mask off bit 0x10000000, which isArray
 * treats as the array flag, and switch on the rest; getBoolean(ds, tag, def) uses them to choose a
 * reader.
 */
using System;

using lornevia.application.core.exceptions;

using lornevia.data.model;

using lornevia.util;

using lornevia.application.core.utilities;

namespace lornevia.application.data.utilities
{
	public sealed class DataSetUtil
	{

		public static DataSet readModel(System.String path)
		{
			return (DataSet) Preference.getDataEntity((java.lang.Class) null, null, ResourceHandler.asResource(path));
		}
		
		public static DataSet readModel(System.String path, java.util.Map resourceMap)
		{
			return (DataSet) Preference.getDataEntity(null, null, ResourceHandler.asResource(path), resourceMap);
		}
		
		public static DataSet selectSingle(DataSet dataset, System.String xpath)
		{
			DataSet subset = null;
			
			if (dataset == null || xpath == null)
			{
				throw new AppIllegalArgumentException("selectSingle received null argument(s).");
			}
			
			// Returns null when the select yields nothing or when the first entity is not a
			// DataSet; later entities are never examined.
			DataEntity[] entities = dataset.select(xpath);
			if (entities.Length > 0 && entities[0] is DataSet)
			{
				subset = (DataSet) entities[0];
			}
			
			return subset;
		}
		
		public static bool getBoolean(DataSet ds, int tag, bool def)
		{
			bool val = def;

			// A null set, an absent tag, an array attribute or a type that is neither numeric nor
			// string all leave def as the result.
			if (ds != null && ds.contains(tag))
			{
				DataAttribute da = ds.get(tag);
				// ignore arrays, etc
				if (!isArray(da))
				{
					if (isFloat(da))
					{
						double dv = ds.getDoubleAt(tag, 0, (def == false)?0:1);
						val = (dv == 0)?false:true;
					}
					else if (isInteger(da))
					{
						val = (ds.getIntAt(tag, 0, (def == false)?0:1) == 0)?false:true;
					}
					else if (isString(da))
					{
						System.String s = ds.getStringAt(tag, 0, (def == false)?"false":"true");
						// Only "false", "no" or "off", in any case, give false; other text such as
						// "0" or "yes" gives true, unlike getBoolean(String), which also treats
						// "0" as false.
						val = (System.String.Equals(s, "false", System.StringComparison.OrdinalIgnoreCase) || System.String.Equals(s, "no", System.StringComparison.OrdinalIgnoreCase) || System.String.Equals(s, "off", System.StringComparison.OrdinalIgnoreCase))?false:true;
					}
				}
			}
			
			return val;
		}
		
		public static bool getBoolean(double d)
		{
			return new java.lang.Double(d).doubleValue() != 0.0;
		}
		
		public static bool getBoolean(System.String s)
		{
			return !(System.String.Equals(s, "false", System.StringComparison.OrdinalIgnoreCase) || System.String.Equals(s, "no", System.StringComparison.OrdinalIgnoreCase) || System.String.Equals(s, "off", System.StringComparison.OrdinalIgnoreCase) || System.String.Equals(s, "0", System.StringComparison.OrdinalIgnoreCase));
		}
		
		public static bool getBoolean(int i)
		{
			return new java.lang.Integer(i).intValue() != 0;
		}
		
		public static bool isArray(DataAttribute da)
		{
			// Example: type code 0x10000040 has the flag bit, so it counts as an array; isFloat
			// masks the bit off, sees 64 and returns true.
			return (da.definition().getTypeCode() & 0x10000000) == 0x10000000;
		}
		
		public static bool isNumeric(DataAttribute da)
		{
			return isFloat(da) || isInteger(da);
		}
		
		public static bool isFloat(DataAttribute da)
		{
			switch ((da.definition().getTypeCode() & ~0x10000000))
			{
				     
				case 64:  case 128: 
					return true;
				}
			return false;
		}
		
		public static bool isInteger(DataAttribute da)
		{
			switch ((da.definition().getTypeCode() & ~0x10000000))
			{
				     
				case 2:  case 8: 
					return true;
				 
				case 4:  case 16: 
					return true;
				}
			return false;
		}
		
		public static bool isString(DataAttribute da)
		{
			switch ((da.definition().getTypeCode() & ~0x10000000))
			{
				     
				case 256: 
					return true;
				}
			return false;
		}
		
		public static int getAspectTag(System.String id)
		{
			// Takes the string's hash and clears the sign bit, so the tag is never negative;
			// different ids can still share a tag.
			return com.ms.vjsharp.lang.StringImpl.hashCode(id) & 0x7FFFFFFF;
		}
	}
}
