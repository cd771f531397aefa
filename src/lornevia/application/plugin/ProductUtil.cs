/*
 * Static helpers for assembling products: loading a product's assembly from a location and
 * specifier held in a DataSet, splitting such specifiers into path, assembly and class parts,
 * docking Windows Forms controls into a parent, attaching a child actor to a named entry in its
 * parent's model, and reading or setting process-wide properties. getClass, getAssembly and
 * getPath each split a specifier with StringUtil.split on "/" and "\", and loadAssembly joins
 * their results into a file path. Properties are set on java.lang.System, while getSystemProperty
 * checks the application settings first.
 */
using System;
using System.Reflection;
using java.lang;
using java.io;
using java.util;
using lornevia.util;
using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.core;
using lornevia.data.model;

namespace lornevia.application.plugin
{
	/// <summary>
	/// Utility methods for use in building products.
	/// 
	/// 
	/// </summary>
	public partial class ProductUtil
	{
		public static void loadAssembly(DataSet productInfo, int tag)
		{
			if (productInfo == null)
			{
				throw new AppIllegalArgumentException("loadAssembly() received null productInfo");
			}

			// The product location defaults to "." when the DataSet has no value, and the
			// specifier defaults to an empty string.
			string productLocation = productInfo.getStringAt(Product.Model.Information.productLocation, 0, ".").Trim();
			string assemblySpecifier = productInfo.getStringAt(tag, 0, "").Trim();
			string relPath = AppDomain.CurrentDomain.RelativeSearchPath;
			// The location is appended to the private search path only when it does not already
			// appear in it, so repeated loads do not keep adding it.
			if (relPath == null || relPath.IndexOf(productLocation, StringComparison.Ordinal) < 0)
			{
				AppDomain.CurrentDomain.AppendPrivatePath(productLocation);
			}

			string name = ProductUtil.getAssembly(assemblySpecifier);
			string path = ProductUtil.getPath(assemblySpecifier);
			try
			{
				// An explicit path from the specifier takes precedence over the product location;
				// with neither a path nor an assembly name, nothing is loaded.
				if (path != null)
				{
					Assembly.LoadFrom(path + System.IO.Path.DirectorySeparatorChar + name);
				}
				else
				{
					if (name != null)
					{
						if (productLocation != null)
						{
							Assembly.LoadFrom(productLocation + System.IO.Path.DirectorySeparatorChar + name);
						}
						else
						{
							Assembly.LoadFrom(name);
						}

					}

				}

			}
			catch (System.Exception thr)
			{
				// Load failures are logged and swallowed, so callers get no exception and must not
				// assume the assembly is present.
				lornevia.application.core.utilities.Log.getLogger(Class.FromType(typeof(ProductUtil)).getName()).error("Could not load assembly [" + (productLocation != null ? productLocation : "") + ", " + (path != null ? path : "") + ", " + (name != null ? name : "") + ", " + thr + "]");
			}

		} //loadAssembly


		/// <summary>
		/// Get the class for a class alias.
		/// 
		/// </summary>
		/// <param name="aliasName">
		///    the alias name 
		/// </param>
		/// <param name="defaultClass">
		///    the default class 
		/// </param>
		/// <returns>
		///    the specified class name, or the default 
		/// </returns>
		public static string getClass(string aliasName, string defaultClass)
		{
			lornevia.application.core.utilities.Aliases aliases = lornevia.application.core.utilities.Aliases.getInstance();
			string useClass;
			if (aliases != null)
			{
				// Aliases.getClass is given defaultClass and decides the result itself; the
				// default is used directly only when no Aliases instance exists.
				useClass = aliases.getClass(aliasName, defaultClass);
			}
			else
			{
				useClass = defaultClass;
			}

			return useClass;
		} //getClass


		/// <summary>
		/// Gets the class name from a specifier. A typical specifier is the URL to a product class file referenced from the
		/// product descriptor file.
		/// 
		/// </summary>
		/// <param name="specifier">
		///    the specifier 
		/// </param>
		/// <returns>
		///    the class name 
		/// </returns>
		public static string getClass(string specifier)
		{
			// The class is the last segment; if the split yields [lib, sub, Foo.dll, Foo.Bar], the
			// result is "Foo.Bar".
			string[] vals = lornevia.application.core.utilities.StringUtil.split(specifier, "/\\");
			string val;
			if (vals.Length > 0)
			{
				val = vals[vals.Length-1];
			}
			else
			{
				val = null;
			}

			return val;
		} //getClass


		/// <summary>
		/// Gets the assembly name from a specifier. A typical specifier is the URL to a product class file referenced from the
		/// product descriptor file.
		/// 
		/// </summary>
		/// <param name="specifier">
		///    the specifier 
		/// </param>
		/// <returns>
		///    the assembly name 
		/// </returns>
		public static string getAssembly(string specifier)
		{
			string[] vals = lornevia.application.core.utilities.StringUtil.split(specifier, "/\\");
			string val;
			// Needs at least two segments; for [lib, sub, Foo.dll, Foo.Bar] the result is
			// "Foo.dll", for a single segment null.
			if (vals.Length > 1)
			{
				val = vals[vals.Length-2];
			}
			else
			{
				val = null;
			}

			return val;
		} //getAssembly


		/// <summary>
		/// Gets the class path from a specifier. A typical specifier is the URL to a product class file referenced from the
		/// product descriptor file.
		/// 
		/// </summary>
		/// <param name="specifier">
		///    the specifier 
		/// </param>
		/// <returns>
		///    the class path 
		/// </returns>
		public static string getPath(string specifier)
		{
			string[] vals = lornevia.application.core.utilities.StringUtil.split(specifier, "/\\");
			string val;
			// Needs at least three segments and joins all but the last two with File.separator;
			// [lib, sub, Foo.dll, Foo.Bar] gives "lib" + separator + "sub", and [a, Foo.dll,
			// Foo.Bar] gives "a".
			if (vals.Length > 2)
			{
				val = vals[0];
				for (int i = 1; i < vals.Length-2; i++)
				{
					val += "" + File.separator;
					val += vals[i];
				}

			}
			else
			{
				val = null;
			}

			return val;
		} //getPath


		private static object createInstance(DataSet productInfo, int tag)
		{
			object instance = ProductUtil.createInstance(productInfo, tag, new object[0]);
			return instance;
		} //createInstance


		public static object createControl(DataSet pluginInfo)
		{
			object control = ProductUtil.createControl(null, pluginInfo);
			return control;
		} //createControl


		public static object createControl(object parent, DataSet pluginInfo)
		{
			if (pluginInfo == null)
			{
				throw new AppIllegalArgumentException("createControl() received null pluginInfo");
			}

			string className = pluginInfo.getStringAt(Product.Model.Information.productClass, 0, "");
			// The DataSet's productClass value is reduced to its last segment before the control
			// is created by name.
			className = ProductUtil.getClass(className);
			object control = createControl(parent, className);
			return control;
		} //createControl


		public static object createControl(string className)
		{
			object control = createControl(null, className);
			return control;
		} //createControl


		public static void addControl(object parent, object child)
		{
			checkControls("addControl()", parent, child);
			System.Windows.Forms.Control pcontrol = (System.Windows.Forms.Control)parent;
			System.Windows.Forms.Control ccontrol = (System.Windows.Forms.Control)child;
			// Adding is skipped when the child is already present, so repeated calls leave a
			// single copy; the child is docked to fill the parent, and layout is suspended while
			// it is added.
			if (!pcontrol.Controls.Contains(ccontrol))
			{
				pcontrol.SuspendLayout();
				ccontrol.Dock = System.Windows.Forms.DockStyle.Fill;
				pcontrol.Controls.Add(ccontrol);
				pcontrol.ResumeLayout();
			}

		} //addControl


		public static void removeControl(object parent, object child)
		{
			checkControls("removeControl()", parent, child);
			System.Windows.Forms.Control pcontrol = (System.Windows.Forms.Control)parent;
			System.Windows.Forms.Control ccontrol = (System.Windows.Forms.Control)child;
			// Removing a child that is not present does nothing.
			if (pcontrol.Controls.Contains(ccontrol))
			{
				pcontrol.SuspendLayout();
				pcontrol.Controls.Remove(ccontrol);
				pcontrol.ResumeLayout();
			}

		} //removeControl


		/// <summary>
		/// Throws AppIllegalArgumentException for a null or non-Control parent or child, checked in
		/// that order, with the caller's name in the message.
		/// </summary>
		private static void checkControls(string method, object parent, object child)
		{
			if (parent == null)
			{
				throw new AppIllegalArgumentException(method + " received null parent.");
			}

			if (child == null)
			{
				throw new AppIllegalArgumentException(method + " received null child.");
			}

			if (!(parent is System.Windows.Forms.Control))
			{
				throw new AppIllegalArgumentException(method + " received a non-control parent.");
			}

			if (!(child is System.Windows.Forms.Control))
			{
				throw new AppIllegalArgumentException(method + " received a non-control child.");
			}

		} //checkControls


		public static void setChildModel(object parent, object child, string name)
		{
			if (!(parent is Actor))
			{
				throw new AppIllegalArgumentException("setChildModel() received a non-actor parent.");
			}

			if (!(child is Actor))
			{
				throw new AppIllegalArgumentException("setChildModel() received a non-actor child.");
			}

			if (((Actor)parent).getModel() == null)
			{
				throw new AppIllegalStateException("setModel() received a parent with no model.");
			}

			if (name == null || name.Trim().Equals(""))
			{
				throw new AppIllegalArgumentException("setChildModel() received empty name.");
			}

			Actor actor_parent = (Actor)parent;
			Actor actor_child = (Actor)child;
			// The child's model is searched under the parent's model by product:childName first
			// and then by config:name, both through descendant-or-self.
			string xpath1 = "descendant-or-self::*[product:childName='" + name + "']";
			string xpath2 = "descendant-or-self::*[config:name='" + name + "']";
			DataSet model = lornevia.application.data.utilities.DataSetUtil.selectSingle(actor_parent.getModel(), xpath1);
			if (model == null)
			{
				model = lornevia.application.data.utilities.DataSetUtil.selectSingle(actor_parent.getModel(), xpath2);
			}

			// With no match, a new child DataSet named by childName is created and added to the
			// parent's model under Product.Model.child.
			if (model == null)
			{
				model = lornevia.core.ContextBroker.infospace().createDataSet(Product.Model.Child.Name);
				model.setAt(Product.Model.Child.childName, 0, name);
				actor_parent.getModel().add(Product.Model.child, model);
			}

			// A model without a config name is given one copied from its childName, so later
			// lookups by config:name also find it.
			if (!model.contains(lornevia.data.Config.name))
			{
				model.setAt(lornevia.data.Config.name, 0, (string)model.getStringAt(Product.Model.Child.childName, 0, ""));
			}

			actor_child.setModel(model);
		} //setChildModel


		public static void setSystemProperty(string name, string value)
		{
			// The whole property set is fetched, updated and written back through setProperties.
			java.util.Properties properties = java.lang.System.getProperties();
			properties.setProperty(name, value);
			java.lang.System.setProperties(properties);
		} //setSystemProperty


		public static string getSystemProperty(string name)
		{
			// Application settings override Java system properties; the Java value is read only
			// when the setting is absent.
			string value = System.Configuration.ConfigurationSettings.AppSettings[name];
			if (value == null)
			{
				value = java.lang.System.getProperty(name);
			}

			return value;
		} //getSystemProperty


		public static void parseCmdLineProperties()
		{
			string[] cmdLineArgs = System.Environment.GetCommandLineArgs();
			// The new set uses the current system properties as defaults, so existing values stay
			// visible unless overridden.
			java.util.Properties properties = new java.util.Properties(java.lang.System.getProperties());
			char[] kvSplitChararray = { '=' };
			for (int i = 0; i < cmdLineArgs.Length; i++)
			{
				if (cmdLineArgs[i].StartsWith("-D", StringComparison.Ordinal))
				{
					string[] kv = cmdLineArgs[i].Split(kvSplitChararray);
					// Only arguments with exactly one "=" are used: "-Dfoo=bar" sets foo to "bar",
					// while "-Da=b=c" is skipped.
					if (kv != null && kv.Length == 2)
					{
						string key = kv[0].Substring(2).Trim();
						string val = kv[1].Trim();
						properties.setProperty(key, val);
					}

				}

			}

			java.lang.System.setProperties(properties);
		} //parseCmdLineProperties


		public static string path(Class klass, string key)
		{
			if ((klass.isArray()))
			{
				throw new IllegalArgumentException();
			}

			// For class "a.b.C" and key "res.txt" the package prefix "a.b." becomes "a/b/", giving
			// "a/b/res.txt"; array classes are rejected above.
			string path = klass.getName();
			int i = path.LastIndexOf('.');
			if (i >= 0)
			{
				path = path.Substring(0, i + 1);
			}

			path = path.Replace('.', '/');
			path += key;
			return path;
		} //path
	} //ProductUtil
} //lornevia.application.plugin
