/*
 * Converts user-entered text into typed attribute values. setValueString decides how the text is
 * split into separate values, and setValue checks the value count and kind, parses each string
 * into the attribute's primitive type, and stores the array. It wraps the store in the parent
 * DataSet's beginUpdate and endUpdate calls.
 */
using System;
using com.ms.vjsharp.cor;
using lornevia.data.dicom;
using lornevia.data.model;

namespace lornevia.util
{
	
	/// <title>ValueUtility</title>
	/// <description>This class offers methods to modify qualities of objects</description>
	public class ValueUtility
	{
		/// <summary>
		/// The array is sized from the token count first and then filled in token order.
		/// </summary>
		public static String[] split(String source, String delim)
		{
			String[] array = null;
			Tokenizer tokenizer = new Tokenizer(source, delim, false);
			int tokenCount = tokenizer.countTokens();
			if (tokenCount < 0)
			{
				throw new java.lang.NegativeArraySizeException();
			}
			array = new String[tokenCount];
			for (int i = 0;tokenizer.hasMoreTokens();i++)
			{
				array[i] = tokenizer.nextToken();
			}
			return array;
		}
		
		/// <summary>
		/// Checks the value count against the definition's minOccurs and maxOccurs, and rejects
		/// bulk attributes, before anything changes. A value that fails to parse throws after
		/// beginUpdate, and endUpdate is still called.
		/// </summary>
		public static void  setValue(DataEntity reference, String[] value)
		{
			DataAttribute attribute = (DataAttribute) reference;
			AttributeDefinition definition = (AttributeDefinition) reference.entityDefinition();
			if (value.Length < definition.getMinOccurs())
			{
				throw new java.lang.IllegalArgumentException("Attempt to change size to less than minimum " + definition.getMinOccurs());
			}
			if (value.Length > definition.getMaxOccurs())
			{
				throw new java.lang.IllegalArgumentException("Attempt to change size to greater than maximum " + definition.getMaxOccurs());
			}
			if (attribute is BulkAttribute)
			{
				throw new java.lang.IllegalArgumentException("Attempt to change bulk attribute! ");
			}
			// Batching the change through the parent DataSet groups the store under one update;
			// attributes with no parent are set directly.
			DataNavigator navigator = reference.navigator();
			DataSet parent = null;
			if (navigator.moveToParent() && navigator.dataEntity() != null)
			{
				parent = (DataSet) navigator.dataEntity();
				parent.beginUpdate();
			}
			try
			{
			// The attribute's runtime type decides the parse. An unparseable string throws a Java
			// NumberFormatException.
			if (attribute is IntAttribute)
			{
				int num = value.Length;
				int[] array = new int[num];
				for (int i = 0;i < value.Length;i++)
				{
					array[i] = java.lang.Integer.valueOf(value[i]).intValue();
				}
				attribute.set(array);
			}
			else if (attribute is ShortAttribute)
			{
				int num2 = value.Length;
				short[] array2 = new short[num2];
				for (int j = 0;j < value.Length;j++)
				{
					// The string is parsed as an int and then narrowed, so "70000" is stored as
					// 4464 rather than rejected.
					array2[j] = java.lang.Integer.valueOf(value[j]).shortValue();
				}
				attribute.set(array2);
			}
			else if (attribute is DoubleAttribute)
			{
				int num3 = value.Length;
				double[] array3 = new double[num3];
				for (int k = 0;k < value.Length;k++)
				{
					array3[k] = java.lang.Double.valueOf(value[k]).doubleValue();
				}
				attribute.set(array3);
			}
			else if (attribute is FloatAttribute)
			{
				int num4 = value.Length;
				float[] array4 = new float[num4];
				for (int l = 0;l < value.Length;l++)
				{
					array4[l] = java.lang.Float.valueOf(value[l]).floatValue();
				}
				attribute.set(array4);
			}
			else if (attribute is ByteAttribute)
			{
				int num5 = value.Length;
				sbyte[] array5 = new sbyte[num5];
                for (int m = 0; m < value.Length; m++)
                {
                    // Byte parsing rejects values outside -128 to 127 instead of wrapping them.
                    array5[m] = java.lang.Byte.valueOf(value[m]).byteValue();
                }
				attribute.set(array5);
			}
			else
			{
				// Attributes of any other kind receive the strings unchanged.
				attribute.set(value);
			}
			}
			finally
			{
			if (parent != (DataSet) null)
			{
				parent.endUpdate();
			}
			}
		}
		
		/// <summary>
		/// Returns false for non-attributes. Otherwise it stores the values and returns true,
		/// letting any setValue exception propagate.
		/// </summary>
		public static bool setValueString(DataEntity entity, String val)
		{
			bool result;
			if (!(entity is DataAttribute))
			{
				result = false;
			}
			else
			{
				String text = val;
				bool doNotSplit = false;
				// Text wrapped in double quotes is stored as one value with the quotes removed. A
				// bare "" (length 2) is not unwrapped.
				if (text.Length > 2 && text.StartsWith("\"") && text.EndsWith("\""))
				{
					doNotSplit = true;
					text = text.Substring(1, (text.Length) - (2));
				}
				String[] value
					= new String[1];
				value[0] = text;
				DataAttribute attribute = (DataAttribute) entity;
				if (attribute is StringAttribute)
				{
					StringAttribute sa = (StringAttribute) attribute;
					ValueRepresentation vr = sa.valueRepresentation();
					// String values are split at backslashes, so "A\B" becomes two values, except
					// for ST, LT and UT, which keep backslashes as text.
					if (!doNotSplit && !vr.Equals(ValueRepresentation.ST) && !vr.Equals(ValueRepresentation.LT) && !vr.Equals(ValueRepresentation.UT))
					{
						value = split(val, "\\");
					}
				}
				else if (!doNotSplit)
				{
					// Non-string attributes split at spaces, so "1 2 3" gives three values.
					value = split(val, " ");
				}
				setValue(entity, value);
				result = true;
			}
			return result;
		}
		
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		virtual public Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
