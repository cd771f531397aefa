/*
 * Implements a license service that answers feature, license and registration requests at once,
 * wrapping each answer in an already-completed AsyncResult. Context, host and name calls are
 * forwarded to an inner ServiceBase. License settings such as the type, local directory, user id
 * and host id are read from the Context that ServiceBase holds, so a Context must be set before
 * the feature and license methods are used. Feature checks and license lookups go through a
 * Provider bound by name in the constructor, and license documents are built by LicenseFactory and
 * returned as XML strings.
 */
using System;
using java.lang;
using java.io;
using java.net;
using java.util;
using com.ms.vjsharp.cor;
using lornevia.xml;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.c4.services;
using lornevia.util;
using lornevia.core;
using lornevia.toolkit;
using lornevia.toolkit.licensing;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using AsyncResult = lornevia.c4.AsyncResult;
using Context = lornevia.c4.Context;
using Host = lornevia.c4.Host;

namespace lornevia.application.plugin
{
	
	public sealed partial class ProductLicense : LicenseService
	{
		/// <summary>
		/// Builds serviceBase with this instance, so every context, host and name call is served by
		/// that inner object; the logger is created before the provider is bound so the two log
		/// lines surround the binding.
		/// </summary>
		public ProductLicense() : base() 
		{
			klass = Class.FromType(typeof(ProductLicense));
			fileBase = "lornevia.application.plugin.PluginResource";
			// Shared completed result with a null value; releaseLicense hands out this same
			// instance on every call.
			voidResult = new CompletedResult(this, null);
			serviceBase = new LicenseServiceBase(this);
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			logger.info("ProductLicense instantiation started.");
			admin = (Provider) ContextBroker.bindToObject("#LicenseProvider");
			logger.info("ProductLicense instantiation completed.");
			// Left false so the first registerLicense call does its work even without force.
			registerCalled = false;
		}

		private lornevia.c4.AsyncResult voidResult = null;

		private lornevia.application.core.interfaces.Logger logger = null;

		private lornevia.toolkit.licensing.Provider admin = null;

		private ServiceBase serviceBase = null;

		private bool registerCalled = false;

		private Class klass = null;

		private string fileBase = null;

		/// <summary>
		/// The single-slot array is both the lazily filled holder shared by all instances and the
		/// object locked while filling it.
		/// </summary>
		private static lornevia.util.LocaleResourceManager[] lrm = {null};


		/// <summary>
		/// Double-checked fill: the outer test skips the lock once the manager is bound, and the
		/// inner test stops a second bind when two threads both saw an empty slot.
		/// </summary>
		private static  LocaleResourceManager getLrmInstance()
		{
			object jvmsync = lrm;
			if (lrm[0] == null)
			{
				lock(jvmsync)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}

			}

			return lrm[0];
		} //getLrmInstance


		private string getStringResource(string key)
		{
			// Resources are looked up for klass under fileBase, both set in the constructor.
			string val = getLrmInstance().getStringResource(klass, fileBase, key);
			return val;
		} //getStringResource


		public AsyncResult getContext()
		{
			AsyncResult result = serviceBase.getContext();
			return result;
		} //getContext


		public AsyncResult setContext(Context context_in)
		{
			AsyncResult result = serviceBase.setContext(context_in);
			return result;
		} //setContext


		public AsyncResult getHost()
		{
			AsyncResult result = serviceBase.getHost();
			return result;
		} //getHost


		public AsyncResult setHost(Host host)
		{
			AsyncResult result = serviceBase.setHost(host);
			return result;
		} //setHost


		public AsyncResult getName()
		{
			AsyncResult result = serviceBase.getName();
			return result;
		} //getName


		/// <summary>
		/// Returns an asynchronous result for a boolean value, which is true if the feature is found and has
		/// remaining licenses. A successful result means that the feature is licensed but not necessarily allowed
		/// to run.
		/// 
		/// </summary>
		/// <exception cref="Exception">
		/// If something goes wrong.
		///                    
		/// </exception>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public AsyncResult hasFeature(string feature)
		{
			ProductLicense thisObject = this;
			// The check runs synchronously, so any exception it throws reaches the caller directly
			// instead of being carried inside the returned result.
			bool result = thisObject.check_feature(feature);
			AsyncResult _result_0 = new CompletedResult(this, result);
			return _result_0;
		} //hasFeature


		[JavaThrownExceptions("1;java/lang/Exception;")]
		public AsyncResult hasLicense(string feature)
		{
			// Gives the same answer as hasFeature for the same string.
			AsyncResult result = hasFeature(feature);
			return result;
		} //hasLicense


		/// <summary>
		/// Returns an asynchronous result for an XML document representing a license, whose type is taken from the
		/// user data, the Context, or defaults to ELM.
		/// 
		/// </summary>
		/// <exception cref="Exception">
		/// If something goes wrong.
		///                    
		/// </exception>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public AsyncResult requestLicense(string feature, string xmlUserData)
		{
			ProductLicense thisObject = this;
			// parse returns [type attribute, server_code text]; only the first slot is used by
			// checkout_license.
			string[] userData = thisObject.parse(xmlUserData);
			AsyncResult _result_0 = new CompletedResult(this, thisObject.checkout_license(feature, userData));
			return _result_0;
		} //requestLicense


		/// <summary>
		/// Returns an asynchronous result that is used as a void response; releasing a license has no effect.
		/// 
		/// </summary>
		/// <exception cref="Exception">
		/// If something goes wrong.
		///                    
		/// </exception>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public AsyncResult releaseLicense(string strLicense)
		{
			AsyncResult result = voidResult;
			return result;
		} //releaseLicense


		[JavaThrownExceptions("1;java/lang/Exception;")]
		public AsyncResult renewLicense(string strLicense)
		{
			// Rebuilds the license from the given string using the Context's License.Type and
			// returns it as XML.
			Context context = (Context) lornevia.c4.utilities.Result.resolve(serviceBase.getContext());
			string type = lornevia.c4.utilities.Result.resolveAsString(context.get("License.Type"));
			License license = LicenseFactory.instance().createLicense(strLicense, type);
			AsyncResult _result_0 = new CompletedResult(this, license.ToXMLString());
			return _result_0;
		} //renewLicense


		[JavaThrownExceptions("1;java/lang/Exception;")]
		private bool check_feature(string feature)
		{
			// Expects "<word> <major>.<minor>"; for "include 3.2", include_or_exclude is
			// "include", major 3 and minor 2, which go to admin.isAvailable. An empty string
			// returns true before the provider is consulted.
			int i_space = feature.IndexOf(' ');
			string include_or_exclude;
			string named_feature;
			if (feature.Equals(""))
			{
				return true;
			}

			include_or_exclude = feature.Substring(0, i_space).Trim();
			named_feature = feature.Substring(i_space+1).Trim();
			int i_dot = named_feature.IndexOf('.');
			string major = named_feature.Substring(0, i_dot);
			string minor = named_feature.Substring(i_dot+1);
			Context context = (Context) lornevia.c4.utilities.Result.resolve(serviceBase.getContext());
			// The directory is set before every query, so each check uses the Context's current
			// License.LocalLocation on the shared provider.
			admin.setDirectory(lornevia.c4.utilities.Result.resolveAsString(context.get("License.LocalLocation")));
			return admin.isAvailable(include_or_exclude, Integer.parseInt(major), Integer.parseInt(minor));
		} //check_feature


		[JavaThrownExceptions("1;java/lang/Exception;")]
		private string checkout_license(string feature, string[] userData)
		{
			License license = null;
			// Slots 0 to 2 and 4 to 10 are always filled below, slot 3 only when the provider has
			// the feature; the remaining slots stay null.
			string[] data = new string[16];
			Context context = (Context) lornevia.c4.utilities.Result.resolve(serviceBase.getContext());
			string type = lornevia.c4.utilities.Result.resolveAsString(context.get("License.Type"));
			// Type precedence: a non-empty type attribute from the user data wins, then a
			// non-empty License.Type from the Context, otherwise "ELM".
			if (userData[0] != null && !userData[0].Equals(""))
			{
				data[0] = userData[0];
			}
			else
			{
				if (type != null && !type.Equals(""))
				{
					data[0] = type;
				}
				else
				{
					data[0] = "ELM";
				}
			}

			data[1] = "ProductLicense.Local";
			// For type "ELM" and feature "X" this gives "ELM.X".
			data[2] = data[0] + "." + feature;
			data[4] = lornevia.c4.utilities.Result.resolveAsString(context.get("License.UserId"));
			data[5] = lornevia.c4.utilities.Result.resolveAsString(context.get("License.HostId"));
			Date currentTime = new Date();
			// Slots 6 and 7 both get the same current time as GMT text.
			data[6] = currentTime.toGMTString();
			data[7] = currentTime.toGMTString();
			data[8] = "-1.0";
			data[9] = "";
			data[10] = "";
			// An empty feature, or one the provider returns no license for, yields an invalid
			// license document instead of an exception.
			if (feature != null && !feature.Equals(""))
			{
				string directory = lornevia.c4.utilities.Result.resolveAsString(context.get("License.LocalLocation"));
				admin.setDirectory(directory);
				if (admin.getLicense(feature) != null)
				{
					data[3] = feature;
					string location = lornevia.c4.utilities.Result.resolveAsString(context.get("License.LocalLocation"));
					// A valid license is built from the data array and the Context's local license
					// location.
					license = LicenseFactory.instance().createLicense(data, location);
				}
				else
				{
					license = LicenseFactory.instance().createInvalidLicense(data);
				}
			}
			else
			{
				license = LicenseFactory.instance().createInvalidLicense(data);
			}

			string license_document = license.ToXMLString();
			return license_document;
		} //checkout_license


		public void registerLicense(bool force)
		{
			ProductLicense thisObject = this;
			// Work runs only on the first call unless force is set; the flag is raised first, so
			// later calls without force do nothing.
			if (!registerCalled || force)
			{
				registerCalled = true;
				Context context = (Context) lornevia.c4.utilities.Result.resolve(serviceBase.getContext());
				string productName = lornevia.c4.utilities.Result.resolveAsString(context.get("License.ProductName"));
				// licensed() is checked before and after registration; the success message is
				// shown only when the second check passes, and nothing is shown if registering
				// leaves the product unlicensed.
				if (licensed())
				{
					SimpleForm.message(productName + " " + thisObject.getStringResource("ProductAlreadyLicensed"));
				}
				else
				{
					LicenseFactory.instance().registerLicense(context);
					if (licensed())
					{
						SimpleForm.message(productName + " " + thisObject.getStringResource("ProductSuccessfullyLicensed"), thisObject.getStringResource("LicenseTitle"));
					}

				}

			}

		} //registerLicense


		[JavaThrownExceptions("1;java/lang/Exception;")]
		private string[] parse(string xmlUserData)
		{
			// Two slots, left null when absent; for "<data
			// type='T'><server_code><![CDATA[abc]]></server_code></data>" the result is ["T",
			// "abc"].
			string[] data = new string[2];
			lornevia.xml.XmlReader reader = new lornevia.xml.XmlReader(new StringReader(xmlUserData));
			while ((reader.read()))
			{
				if (reader.nodeType() == XmlNodeType.Element)
				{
					string tag = reader.name();
					if (string.CompareOrdinal(tag, "data") == 0)
					{
						if (reader.moveToAttribute("type"))
						{
							data[0] = reader.value();
						}

					}
					else
					{
						if (string.CompareOrdinal(tag, "server_code") == 0)
						{
							// Consumes nodes up to the first CDATA section; if none follows, the
							// reader is exhausted and the outer loop also ends.
							while ((reader.read()))
							{
								if (reader.nodeType() == XmlNodeType.CDATA)
								{
									data[1] = reader.value();
									break;
								}

							}

						}

					}

				}
				else
				{
					// Reading stops at the end of the first data element, so later content is
					// ignored.
					if (reader.nodeType() == XmlNodeType.EndElement)
					{
						string tag = reader.name();
						if (string.CompareOrdinal(tag, "data") == 0)
						{
							break;
						}

					}

				}

			}

			return data;
		} //parse

		[InnerAttribute]
		[JavaFlags(32)]
		public class LicenseServiceBase : ServiceBase
		{
			/// <summary>
			/// Created once in the constructor holding "LicenseService", and returned by getName on
			/// every call.
			/// </summary>
			[JavaFlags(0)]
			public AsyncResult result = null;

            public override AsyncResult getName()
			{
				AsyncResult _result_1 = result;
				return _result_1;
			} //getName

            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ProductLicense license = null;

			public LicenseServiceBase(ProductLicense license)
			{
				this.license = license;
				// The field is assigned before the null test; a null owner throws
				// NullReferenceException.
				if (license == null)
				{
					throw new NullReferenceException();
				}

				result = new CompletedResult(this, "LicenseService");
			} //LicenseServiceBase

		} //LicenseServiceBase
	} //ProductLicense
} //lornevia.application.plugin
