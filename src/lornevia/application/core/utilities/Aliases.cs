/*
 * Keeps a map from alias names to class-name strings, shared through a lazily created instance.
 * Aliases come from DataSet templates: an object leads to its class, the class to a template
 * loaded by Preference.getTemplate, and the template to the toolkit walk in addClasses(DataSet).
 * Lookups return the mapped class, or the caller's default when the alias is absent. Removing an
 * alias also clears its binding in the ContextBroker.
 */
using System;

using lornevia.application;
using lornevia.application.core;
using lornevia.core;
using lornevia.application.data;
using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.util;
using lornevia.data.model;
using lornevia.data;

namespace lornevia.application.core.utilities
{
	public partial class Aliases
	{
		private const System.String DEFAULT_ALIAS_FILE = "lornevia.application.aliases.xml";
		/// <summary>
		/// Created on the first getInstance call. The public DataSet constructor builds a separate
		/// object that is never stored here.
		/// </summary>
		private static Aliases instance = null;
		private lornevia.application.core.interfaces.Logger logger;
		private java.util.Map classAliases;

		public static Aliases getInstance()
		{
			if (instance == null)
			{
				instance = new Aliases();
			}
			return (instance);
		}

		public Aliases(lornevia.data.model.DataSet ds)
		{
			// Must run first, so that the logger and the map exist before any aliases are added.
			initializeAliases();
			addClasses(ds);
		}

		private Aliases():base()
		{
			initializeAliases();
		}

		public virtual void  addClasses(System.Object product)
		{
			addClasses(com.ms.vjsharp.lang.ObjectImpl.getClass(product));
		}

		public virtual void  addClasses(java.lang.Class klass)
		{
			int[] arg = new int[]{1074221056, lornevia.application.data.DataDictionary.Attributes.name};
			lornevia.data.model.DataSet ds = lornevia.util.Preference.getTemplate(klass, "aliases.model", "aliases.graft", arg, "aliases.xml");
			addClasses(ds);
		}

		public virtual void  addClasses(lornevia.data.model.DataSet ds)
		{
			// If the DataSet is null or has no toolkit attribute, nothing is added.
			if (ds != null && ds.contains(lornevia.application.data.DataDictionary.Attributes.toolkit))
			{
				// Only the toolkit entry whose name equals this bound value contributes. Example:
				// if "#Window.Toolkit" is bound to "X", the entries named "X" are read and all
				// others are ignored.
				System.String window = (System.String) lornevia.core.ContextBroker.bindToObject("#Window.Toolkit");
				lornevia.data.model.SequenceAttribute aliases = (lornevia.data.model.SequenceAttribute) ds.get(lornevia.application.data.DataDictionary.Attributes.toolkit);

                for (int i = 0; i < aliases.size(); i++)
				{
     				DataSet aliasDataSet = aliases.get(i);
					if (aliasDataSet.getStringAt(lornevia.application.data.DataDictionary.Attributes.name, 0, "").Equals(window))
					{
						if (aliasDataSet.contains(lornevia.application.data.DataDictionary.Attributes.alias))
						{
							SequenceAttribute s = (SequenceAttribute) aliasDataSet.get(lornevia.application.data.DataDictionary.Attributes.alias);
	
							int j = 0;
							while (j < s.size())
							{
								DataSet pair = s.get(j);
								
								System.String className = pair.getStringAt(lornevia.application.data.DataDictionary.Attributes.name, 0, "");
								System.String subClassName = pair.getStringAt(lornevia.application.data.DataDictionary.Attributes.klass, 0, "");
								// Pairs with a blank alias name or a blank class name are skipped.
								// Each remaining pair goes to addClass.
								if (!className.Trim().Equals("") && !subClassName.Trim().Equals(""))
								{
									addClass(className, subClassName);
								}
								
								j++;
							}	
						}
					}
				}
			}
		}

		/// <summary>
		/// A known alias is removed from both the ContextBroker binding and the map. An unknown
		/// alias only produces a warning.
		/// </summary>
		public virtual void  removeClass(System.String aliasName)
		{
			if (classAliases.containsKey(aliasName))
			{
				lornevia.core.ContextBroker.supersede(aliasName, null);
				classAliases.remove(aliasName);
			}
			else
			{
				logger.warning("Class alias [" + aliasName + "] doesn't exist, cannot remove.");
			}
		}

		public virtual System.String getClass(System.String aliasName)
		{
			return getClass(aliasName, null);
		}

		/// <summary>
		/// The default is returned only when the key is absent. An alias that maps to null still
		/// returns null.
		/// </summary>
		public virtual System.String getClass(System.String aliasName, System.String defaultClass)
		{
			System.String foundClass = defaultClass;
			if (classAliases.containsKey(aliasName))
			{
				foundClass = (System.String) classAliases.get(aliasName);
			}
            return foundClass;
		}

		private void initializeAliases()
		{
			logger = Log.getLogger(this);
			logger.info("Aliases instantiation started.");

			classAliases = new java.util.HashMap();
									
			logger.info("Aliases instantiation ended.");
		}
	}
}
