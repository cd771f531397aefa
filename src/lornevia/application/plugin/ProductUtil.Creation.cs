using System;
using java.lang;
using lornevia.application.core.exceptions;
using lornevia.data.model;

namespace lornevia.application.plugin
{
	public partial class ProductUtil
	{
		/// <summary>
		/// Loads the assembly that the specifier under tag names and makes an instance of its
		/// class with the given constructor arguments.
		/// </summary>
		public static object createInstance(DataSet productInfo, int tag, object[] args)
		{
			ProductUtil.loadAssembly(productInfo, tag);
			string className = ProductUtil.getClass(productInfo.getStringAt(tag, 0, "").Trim());
			if (className == null || className.Length == 0)
			{
				throw new AppIllegalArgumentException("createInstance() found no class in the product information.");
			}
			Type type = Class.ToType(Class.forName(className));
			object instance = Activator.CreateInstance(type, args);
			return instance;
		}

		/// <summary>
		/// Makes the control of the class (or, for a class without a parameterless constructor,
		/// of its (object parent) constructor) and, with a parent, adds it there to fill it.
		/// </summary>
		public static object createControl(object parent, string className)
		{
			if (className == null || className.Trim().Equals(""))
			{
				throw new AppIllegalArgumentException("createControl() received empty class name.");
			}

			Type type = Class.ToType(Class.forName(className.Trim()));
			object control = (type.GetConstructor(Type.EmptyTypes) != null) ? Activator.CreateInstance(type) : Activator.CreateInstance(type, new object[] { parent });
			if (parent != null)
			{
				ProductUtil.addControl(parent, control);
			}

			return control;
		} //createControl
	}
}
