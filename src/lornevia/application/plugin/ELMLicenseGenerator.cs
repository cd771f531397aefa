/*
 * Builds ELMLicense instances in three ways: by parsing an XML string, by filling one from an
 * argument array, or by first reading a license key from a file and storing it in that array. The
 * parse and set helpers come from LicenseGenerator, and all file and host-code work goes through
 * the LicenseElm singleton. A lazily created LocaleResourceManager, kept in a one-element array,
 * serves string resources.
 */
using System;
using System.ComponentModel;

using lornevia.data;
using lornevia.core;
using lornevia.application;
using lornevia.application.services;
using lornevia.application.plugin;
using lornevia.util;
using com.ms.vjsharp.lang;

namespace lornevia.application.plugin
{
	/// <include file='xmldoc.uex' path='docs/doc[@for="ELMLicenseGenerator"]/*'/>
	public sealed class ELMLicenseGenerator : LicenseGenerator
	{
		/// <include file='xmldoc.uex' path='docs/doc[@for="ELMLicenseGenerator.ELMLicenseGenerator"]/*'/>
		public ELMLicenseGenerator()
			: base()
		{
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="ELMLicenseGenerator.generate"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		public sealed override License generate(System.String xmlLicense)
		{
			ELMLicense license = new ELMLicense();
			// The new license is filled by the inherited parse, and whatever parse returns is
			// passed back.
			License retLicense = parse(xmlLicense, license);

			return retLicense;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="ELMLicenseGenerator.generate1"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		public sealed override License generate(System.String[] args)
		{
			ELMLicense z = null;
			z = new ELMLicense();
			set(args, z);
			return z;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="ELMLicenseGenerator.generate2"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		public sealed override License generate(System.String[] args, System.String path)
		{
			ELMLicense z = null;
			// Overwrites element 10 of the caller's array with the key found for the feature in
			// args[3], so the array needs at least 11 elements. An empty string is stored when no
			// license file is found.
			args[10] = generateKey(args[3], path);
			z = new ELMLicense();
			set(args, z);
			return z;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="ELMLicenseGenerator.generateInvalid"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		public sealed override License generateInvalid(System.String[] args)
		{
			ELMLicense z = null;
			z = new ELMLicense();
			// Only the license ID is set; every other field keeps its constructor default.
			z.setLicenseID("ELM.invalid");
			return z;
		}

		/// <include file='xmldoc.uex' path='docs/doc[@for="ELMLicenseGenerator.generateServerCode"]/*'/>
		[com.ms.vjsharp.cor.JavaFlags(0x11)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		public sealed override System.String generateServerCode(System.String hostname)
		{
			System.String z = null;
			z = LicenseElm.instance().getHostCode(512, hostname);
			return z;
		}

		private System.String generateKey(System.String feature, System.String path)
		{
			System.String key = "";
			// 32 is the code of a space, so only the first word of the feature is used; for
			// example, "Designer 3.1" becomes "Designer" and the file is path\Designer.
			int pos = StringImpl.indexOf(feature, 32);
			System.String fname = StringImpl.trim(pos >= 0 ? StringImpl.substring(feature, 0, pos) : feature);
			System.String f = new System.Text.StringBuilder().Append(path).Append("\\").Append(fname).ToString();
			int handle = LicenseElm.instance().getLicenseFromFile(f);
			// A handle of -1 means no license was loaded, and the key stays empty. Otherwise the
			// key is read before the handle is released, because releasing it first would leave
			// nothing to read from.
			if (handle != -1)
			{
				key = LicenseElm.instance().getLicenseKey(handle);
				LicenseElm.instance().releaseLicenseHandle(handle);
			}
			return key;
		}

		private static System.String getStringResource(System.String key)
		{
			// Double-checked lazy creation: the inner check inside the lock makes sure only one
			// manager is created when several threads arrive together. The array serves as both
			// the holder and the lock object.
			if (lrm[0] == null)
			{
				lock (lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = new lornevia.util.LocaleResourceManager();
					}
				}
			}
			return lrm[0].getStringResource(java.lang.Class.FromType(typeof(ELMLicenseGenerator)), "lornevia.application.plugin.PluginResource", key);
		}

		private static System.String[] EMPTY_STRING_ARRAY = new System.String[0];
		private static lornevia.util.LocaleResourceManager[] lrm = {
																	   null
																};
	}
}
