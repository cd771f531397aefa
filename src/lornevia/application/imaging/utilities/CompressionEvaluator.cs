/*
 * Builds a display label describing how an image was compressed, for use as a Demographic
 * evaluator in the viewer. format takes the first data set found among its argument resolvers. It
 * then tries several label sources in an order set by the UseDerivationDescription preference: the
 * transfer syntax, tag 2629904, the derivation description (tag 532753), and image comments that
 * mention "compress". It appends a ratio suffix taken from tag 2629906 or from a colon pattern in
 * the derivation description. Transfer syntax names are cached in one shared TransferSyntaxNames
 * table. For deferred payloads, Deferral fetches the data asynchronously and writes the discovered
 * syntax back, so a later format call can find it.
 */
using System;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.cor;

namespace lornevia.application.imaging.utilities
{
	[JavaInterfaces("1;lornevia/imaging/activator/Demographic+Evaluator;")]
	public class CompressionEvaluator : lornevia.imaging.activator.Demographic.Evaluator
	{
		/// <summary>
		/// Cached preference value; null means getUseDerivationDescription has not read it yet,
		/// after which it is never reset.
		/// </summary>
		private static java.lang.Boolean useDerivationDescription = null;
		/// <summary>
		/// One-element holder for the bound resource manager; the array itself also serves as the
		/// lock in getLrmInstance.
		/// </summary>
		private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
		private static java.lang.Class klass = null;
		private static System.String fileBase = null;
		/// <summary>
		/// Shared across all instances; lookup is synchronized on this single object, so cache
		/// growth from any thread is serialized.
		/// </summary>
		private static readonly CompressionEvaluator.TransferSyntaxNames transferSyntaxNames = new CompressionEvaluator.TransferSyntaxNames();
		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			// Double-checked lazy binding: the outer test skips locking once bound, and the inner
			// test stops two threads that both saw null from binding twice.
			if (lrm[0] == null)
				lock(lrm)
				if (lrm[0] == null)
					lrm[0] = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
			return lrm[0];
		}
		private static System.String getStringResource(System.String key)
		{
			System.String resource = getLrmInstance().getStringResource(klass, fileBase, key);
			return resource;
		}
		/// <summary>
		/// Returns "" when args is empty, when no resolver yields a data set, or when no source
		/// gives a label. Otherwise returns label plus ratio suffix; for example, a transfer-syntax
		/// name with no ratio data becomes name + " (Ratio = Unknown)" with both words localized.
		/// </summary>
		public virtual System.String format(lornevia.data.model.DataSet line, lornevia.data.ArgumentResolver[] args, 
			lornevia.imaging.viewer.Viewer.Activation activation)
		{
			System.String label = "";
			if (args.Length >= 1)
			{
				lornevia.data.model.DataSet image = null;
				System.String compressionRatioStr = "";
				int n;
				// The loop body is empty: the increment clause assigns image from args[n] and then
				// advances n, so the loop stops right after the first resolver that returns a
				// non-null data set.
				for (n = 0; n < args.Length && image == null; image = args[n].getDataSet(), n++)
					;
				if (image == null)
				{
					System.String from = label;
					return from;
				}
				// Only tsda[0] is used below, as the last fallback source of the transfer syntax
				// in getLabelFromTransferSyntax.
				int[] lossyImageCompressionTags = new int[5];
				lossyImageCompressionTags[0] = 131088;
				lossyImageCompressionTags[1] = 2629904;
				lossyImageCompressionTags[2] = 2629906;
				lossyImageCompressionTags[3] = 532753;
				lossyImageCompressionTags[4] = 2113536;
				lornevia.data.model.DataAttribute[] tsda = lornevia.application.data.utilities.DataModelUtil.getAttributeFromImageOrP10((
					lornevia.data.model.DataNode)image, lossyImageCompressionTags);
				// With the preference off, the transfer syntax is tried first; with it on, the
				// transfer syntax is tried only after the lossy flag and derivation description
				// have both given nothing.
				if (!CompressionEvaluator.getUseDerivationDescription())
					label = this.getLabelFromTransferSyntax(image, line, tsda[0]);
				compressionRatioStr = this.getCompressionRatio(image);
				// At this point only the transfer-syntax path can have set label, so only that
				// source gets the "Unknown" ratio placeholder.
				if (label.Length > 0 && compressionRatioStr.Length == 0)
					compressionRatioStr = " (" + CompressionEvaluator.getStringResource("Ratio") + " = " + CompressionEvaluator.getStringResource
						("Unknown") + ")";
				if (label.Length == 0)
					label = this.getLabelFromLossyImageCompression(image);
				if (CompressionEvaluator.getUseDerivationDescription())
				{
					if (label.Length == 0)
					{
						label = this.getLabelFromDerivationDescription(image);
						// A colon means the description already contains a ratio, the same text
						// getCompressionRatio parses, so the separate suffix would repeat it.
						if (label.IndexOf(':') >= 0)
							compressionRatioStr = "";
					}
					if (label.Length == 0)
						label = this.getLabelFromTransferSyntax(image, line, tsda[0]);
				}
				if (label.Length == 0)
				{
					label = this.getLabelFromImageComments(image);
					if (label.IndexOf(':') >= 0)
						compressionRatioStr = "";
				}
				// The suffix is never returned alone; without a label the result stays "".
				if (label.Length > 0)
					label = label + compressionRatioStr;
			}
			System.String from2 = label;
			return from2;
		}
		/// <summary>
		/// Reads the boolean preference "UseDerivationDescription" (default false) on the first
		/// call and caches it as a java.lang.Boolean.
		/// </summary>
		private static System.Boolean getUseDerivationDescription()
		{
			if (useDerivationDescription == null)
				useDerivationDescription = !lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(CompressionEvaluator)), 
					"UseDerivationDescription", false)?java.lang.Boolean.FALSE:java.lang.Boolean.TRUE;
			System.Boolean boolVal = useDerivationDescription.booleanValue();
			return boolVal;
		}
		/// <summary>
		/// Finds the syntax in this order: element 131088 on the image. If that has no known name
		/// and a payload exists, the deferred or encoded payload's syntax is used. If the name is
		/// still unknown, the first value of tsda is used. Each lookup also caches the queried UID.
		/// </summary>
		private System.String getLabelFromTransferSyntax(lornevia.data.model.DataSet image, lornevia.data.model.DataSet
			 line, lornevia.data.model.DataAttribute tsda)
		{
			System.String label = "";
			lornevia.data.model.Bulk payload = this.getBulk(image);
			System.String transferSyntax = image.getStringAt(131088, 0, null);
			if (transferSyntaxNames.lookup(transferSyntax).Length == 0 && payload != null)
			{
				if (payload is lornevia.data.DeferredBulk)
					transferSyntax = CompressionEvaluator.Deferral.getTransferSyntax(image, (lornevia.data.DeferredBulk)
						payload, line);
				else if (payload is lornevia.data.EncodedBulk)
					transferSyntax = ((lornevia.data.EncodedBulk)payload).getTransferSyntax();
			}
			if (transferSyntaxNames.lookup(transferSyntax).Length == 0 && tsda != null)
				transferSyntax = (String)tsda.getAt(0);
			if (transferSyntax != null && transferSyntax.Length > 0)
			{
				// For ".4.91" the label is the derivation description text, which may be "". For
				// ".4.90" whose ProgressiveBulk is not yet complete, the ".4.91" name is shown.
				// Any other UID shows its own looked-up name.
				if ("1.2.840.10008.1.2.4.91".Equals(transferSyntax))
					label = this.getLabelFromDerivationDescription(image);
				else if ("1.2.840.10008.1.2.4.90".Equals(transferSyntax) && payload is lornevia.data.ProgressiveBulk
					 && !this.isProgressiveBulkComplete((lornevia.data.ProgressiveBulk)payload))
					label = transferSyntaxNames.lookup("1.2.840.10008.1.2.4.91");
				else
					label = transferSyntaxNames.lookup(transferSyntax);
			}
			System.String from = label;
			return from;
		}
		/// <summary>
		/// Returns the localized "Compressed" only when the first value of tag 2629904 equals "01",
		/// ignoring case; any other value, or no tag, yields "".
		/// </summary>
		private System.String getLabelFromLossyImageCompression(lornevia.data.model.DataSet image)
		{
			System.String lossyImageCompression;
			System.String from = (lossyImageCompression = "");
			if (image.contains(2629904))
			{
				lossyImageCompression = image.getStringAt(2629904, 0, null);
				if (lossyImageCompression != null && lossyImageCompression.Length > 0 && String.Equals(lossyImageCompression, 
					"01", StringComparison.OrdinalIgnoreCase))
					from = CompressionEvaluator.getStringResource("Compressed");
			}
			return from;
		}
		/// <summary>
		/// Looks for the payload at tag 2145386512 on the image; if none, at tag 536940669 on the
		/// first child data set. Returns null when neither has one.
		/// </summary>
		private lornevia.data.model.Bulk getBulk(lornevia.data.model.DataSet image)
		{
			lornevia.data.model.Bulk payload = image.getBulkAt(2145386512, 0, (lornevia.data.model.Bulk)null);
			if (object.ReferenceEquals(payload, null) && ((lornevia.data.model.DataNode)image).children().size() > 0)
			{
				payload = ((lornevia.data.model.DataSet)((lornevia.data.model.DataNode)image).children().@get(0)).getBulkAt(536940669, 0, (lornevia.data.model.Bulk)null);
			}
			return payload;
		}
		/// <summary>
		/// Integer percentage against a preference threshold (default 99). For example, position
		/// 990 of length 1000 gives 99 and counts as complete, while 989 gives 98 and does not.
		/// Zero length is always incomplete.
		/// </summary>
		private System.Boolean isProgressiveBulkComplete(lornevia.data.ProgressiveBulk bulk)
		{
			System.Int32 completeAmount = lornevia.util.Preference.getInt(klass, "ProgressiveBulkCompleteAmount", 99);
			return bulk.length() != 0 && bulk.position() * 100 / bulk.length() >= completeAmount;
		}
		/// <summary>
		/// Returns the first value of tag 532753, or "" when the tag is absent or its value is null
		/// or empty.
		/// </summary>
		private System.String getLabelFromDerivationDescription(lornevia.data.model.DataSet image)
		{
			System.String label;
			System.String from = (label = "");
			if (image.contains(532753))
			{
				label = image.getStringAt(532753, 0, null);
				if (label != null && label.Length > 0)
				{
					from = label;
				}
			}
			return from;
		}
		/// <summary>
		/// Returns the first value of tag 2113536 only when its lower-cased text contains
		/// "compress"; otherwise returns "".
		/// </summary>
		private System.String getLabelFromImageComments(lornevia.data.model.DataSet image)
		{
			System.String imageComments;
			System.String from = (imageComments = "");
			if (imageComments.Equals("") && image.contains(2113536))
			{
				imageComments = image.getStringAt(2113536, 0, null);
				if (imageComments != null && imageComments.Length > 0 && 
					imageComments.ToLower().IndexOf("compress") >= 0)
					from = imageComments;
			}
			return from;
		}
		/// <summary>
		/// Builds the suffix in the form " (Ratio = x:1)" with "Ratio" localized. For example, a
		/// single factor 10.0 gives " (Ratio = 10.0:1)". Returns "" when no source yields a ratio.
		/// </summary>
		private System.String getCompressionRatio(lornevia.data.model.DataSet image)
		{
			System.String ratio = "";
			System.String srcRatio = " (" + CompressionEvaluator.getStringResource("Ratio") + " = ";
			if (image.contains(2629906))
			{
				double[] factors = (double[])image.@get(2629906).toArray();
				if (factors != null && factors.Length > 0)
				{
					ratio = srcRatio;
					if (factors.Length > 1)
					{
						int i;
						for (i = 0; i < factors.Length; i++)
							ratio = ratio + java.lang.Double.toString(factors[i]) + ":1) ";
					}
					else
						ratio = ratio + java.lang.Double.toString(factors[0]) + ":1)";
				}
			}
			// Falls back to the derivation description only when tag 2629906 gave nothing, and
			// only if the description contains a colon somewhere.
			if (ratio.Equals("") && image.contains(532753))
			{
				System.String derivationDesc = image.getStringAt(532753, 0, null);
				if (derivationDesc != null && derivationDesc.Length > 0 && derivationDesc.IndexOf(':') >= 0)
				{
					System.String[] desc = this.splitString(derivationDesc, ' ');
					int i;
					for (i = 0; i < desc.Length; i++)
					{
						if (desc[i].IndexOf(':') >= 0)
						{
							// Handles four token shapes. For example, "10 : 1" joins its
							// neighbours into "10:1"; "10:1" is kept whole; "10:" is joined with
							// the next token; ":1" is joined with the previous token.
							if (desc[i].Length == 1)
							{
								if (i - 1 >= 0 && i + 1 < desc.Length)
									ratio = srcRatio + desc[i - 1] + ":" + desc[i + 1] + ")";
							}
							else if (desc[i].IndexOf(':') > 0 && desc[i].IndexOf(':') < desc[i].Length - 1)
								ratio = srcRatio + desc[i] + ")";
							else if (desc[i].IndexOf(':') == desc[i].Length - 1)
							{
								if (i + 1 < desc.Length)
									ratio = srcRatio + desc[i] + desc[i + 1] + ")";
							}
							else if (desc[i].IndexOf(':') == 0 && i - 1 >= 0)
								ratio = srcRatio + desc[i - 1] + desc[i] + ")";
							// Stops at the first token with a colon, even when its neighbours are
							// missing and ratio stays "".
							break;
						}
					}
				}
			}
			System.String from = ratio;
			return from;
		}
		/// <summary>
		/// Trims the input, splits it on the separator and drops empty pieces. For example, "10 :
		/// 1" yields ["10", ":", "1"]. start moves onto the separator, and the next piece's Trim
		/// removes it. After an empty piece, start is not moved, so runs of spaces merge into the
		/// following piece. This relies on the separator being whitespace, as at its one call.
		/// </summary>
		private System.String[] splitString(System.String sourceStr, System.Char separator)
		{
			System.Collections.ArrayList subStrs = new System.Collections.ArrayList();
			sourceStr = sourceStr.Trim();
			int start = 0;
			int n;
			for (n = 0; n < sourceStr.Length; n++)
			{
				if (sourceStr[n] == separator || n == sourceStr.Length - 1)
				{
					// Moves the end past the last character so Substring includes it; this also
					// ends the loop.
					if (n == sourceStr.Length - 1)
						n = sourceStr.Length;
					System.String aStr = sourceStr.Substring(start, (n) - (start));
					if (aStr.Trim().Length > 0)
					{
						subStrs.Add(aStr.Trim());
						start = n;
					}
				}
			}
			System.String[] from = (System.String[])subStrs.ToArray(typeof(System.String));
			return from;
		}
		
		public CompressionEvaluator() 
		{
		}
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public new virtual System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		[JavaFlags(4227073)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}

		[JavaFlags(42)]// private static
		private class TransferSyntaxNames
		{
			/// <summary>
			/// Flat pairs, [uid0, name0, uid1, name1, ...]; each new pair is prepended at index 0.
			/// </summary>
			private System.String[] names;
			[JavaFlags(2)]// public
			public TransferSyntaxNames()
			{
				this.names = new System.String[0];
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			public virtual System.String lookup(System.String ts)
			{
				if (ts == null)
					return "";
				int i;
				// The i++ inside the test, together with the loop's own i++, steps two slots per
				// pass. Only even (UID) slots are compared, and the next slot, the name, is
				// returned.
				for (i = 0; i < names.Length; i++)
					if (ts.Equals(names[i++]))
						return names[i];
				// On a miss, the array grows by two and the old pairs are copied after the new
				// one. The name comes from a preference keyed by the UID, defaulting to nameOf.
				// Unknown UIDs are cached as well, so each distinct string reads the preference
				// once.
				System.String[] n = new System.String[names.Length + 2];
				java.lang.System.arraycopy(names, 0, n, 2, names.Length);
				n[0] = ts;
				n[1] = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(lornevia.data.dicom.StandardTransferSyntaxUID)), 
					ts, nameOf(ts));
				names = n;
				return names[1];
			}
			/// <summary>
			/// Maps a fixed set of UIDs to localized resource strings; any other UID yields "".
			/// </summary>
			private static System.String nameOf(System.String ts)
			{
				System.String tmp;
				if (ts.Equals("1.2.840.10008.1.2.4.50"))
					tmp = CompressionEvaluator.getStringResource("Jpeg50Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.51"))
						tmp = CompressionEvaluator.getStringResource("Jpeg51Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.52"))
						tmp = CompressionEvaluator.getStringResource("Jpeg52Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.53"))
						tmp = CompressionEvaluator.getStringResource("Jpeg53Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.54"))
						tmp = CompressionEvaluator.getStringResource("Jpeg54Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.55"))
						tmp = CompressionEvaluator.getStringResource("Jpeg55Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.56"))
						tmp = CompressionEvaluator.getStringResource("Jpeg56Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.57"))
						tmp = CompressionEvaluator.getStringResource("Jpeg57Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.58"))
						tmp = CompressionEvaluator.getStringResource("Jpeg58Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.59"))
						tmp = CompressionEvaluator.getStringResource("Jpeg59Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.60"))
						tmp = CompressionEvaluator.getStringResource("Jpeg60Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.61"))
						tmp = CompressionEvaluator.getStringResource("Jpeg61Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.62"))
						tmp = CompressionEvaluator.getStringResource("Jpeg62Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.63"))
						tmp = CompressionEvaluator.getStringResource("Jpeg63Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.64"))
						tmp = CompressionEvaluator.getStringResource("Jpeg64Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.65"))
						tmp = CompressionEvaluator.getStringResource("Jpeg65Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.66"))
						tmp = CompressionEvaluator.getStringResource("Jpeg66Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.70"))
						tmp = CompressionEvaluator.getStringResource("Jpeg70Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.80"))
						tmp = CompressionEvaluator.getStringResource("Jpeg80Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.81"))
						tmp = CompressionEvaluator.getStringResource("Jpeg81Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.90"))
						tmp = CompressionEvaluator.getStringResource("Jpeg90Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.4.91"))
						tmp = CompressionEvaluator.getStringResource("Jpeg91Compression");
				else
					if (ts.Equals("1.2.840.10008.1.2.5"))
						tmp = CompressionEvaluator.getStringResource("RLECompression");
				else
					tmp = "";
				return tmp;
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public new virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		// Asynchronously determines the transfer syntax of deferred bulk data and
		// records it on the anchoring data set and on the image.
		[JavaFlags(58)]// private final
		[JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
		private sealed class Deferral : lornevia.util.AsyncResult.Listener
		{
			/// <summary>
			/// Its one instance, context, is the key under which the deferred transfer syntax is
			/// stored as an aspect on the anchor node.
			/// </summary>
			[JavaInterfaces("1;lornevia/data/model/Context;")]
			[JavaFlags(32)]// /* synthetic */
			[InnerAttribute]
			public class TransferSyntaxContext : lornevia.data.model.Context
			{
				public TransferSyntaxContext()
				{
				}
				[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[JavaFlags(4227077)]
				public new virtual System.Object MemberwiseClone()
				{
					com.ms.vjsharp.lang.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[JavaFlags(4227073)]
				public override System.String ToString()
				{
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				}
			}
			private static readonly lornevia.data.model.Context context = new CompressionEvaluator
				.Deferral.TransferSyntaxContext();
			private static readonly lornevia.data.model.DataSetDefinition klass = lornevia.core.ContextBroker.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Composite);
			private lornevia.data.model.DataSet dataNode;
			private lornevia.data.model.DataSet image;
			/// <summary>
			/// Walks up through parents until it reaches a node whose definition derives from
			/// Dicom.Composite, or the node named Dicom.Root, and returns that node.
			/// </summary>
			private static lornevia.data.model.DataNode anchor(lornevia.data.model.DataNode node)
			{
				while (!node.name().Equals(lornevia.data.dicom.Dicom.Root))
				{
					if (node.definition().isDerivedFrom(klass))
						break;
					else
						node = node.getParent();
				}
				return node;
			}
			private Deferral(lornevia.data.model.DataSet dataNode, lornevia.data.model.DataSet image)
			{
				this.dataNode = dataNode;
				this.image = image;
			}
			/// <summary>
			/// Runs when the payload is provided; ar.state() is cast to EncodedBulk. First it
			/// stores the syntax on the anchor under context, unless the same value is already
			/// there. Then, if the image's element 131088 differs, it writes the syntax to every
			/// child of the image, or to the image itself when it has no children.
			/// </summary>
			public void completed(lornevia.util.AsyncResult ar)
			{
				lornevia.data.EncodedBulk bulk = (lornevia.data.EncodedBulk)ar.state();
				if (!(dataNode.contains(context, 131088) && bulk.getTransferSyntax().Equals(dataNode.getAspect(context, 131088))))
				{
					dataNode.setAspect(context, 131088, bulk.getTransferSyntax());
					dataNode = null;
				}
				if (!(image.contains(131088) && image.getStringAt(131088, 0, "").Equals(bulk.getTransferSyntax())))
				{
					if (((lornevia.data.model.DataNode)image).children().size() > 0)
					{
						java.util.Iterator iterator = ((lornevia.data.model.DataNode)image).children().iterator();
						while (iterator.hasNext())
						{
							lornevia.data.model.DataSet childDataNode = (lornevia.data.model.DataSet)iterator.next();
							childDataNode.setAt(131088, 0, bulk.getTransferSyntax());
						}
					}
					else
						image.setAt(131088, 0, bulk.getTransferSyntax());
				}
			}
			/// <summary>
			/// Starts a fetch only when the anchor has no stored syntax and the image carries no
			/// marker under line at tag 2629906. Returns whatever the anchor holds under context,
			/// which may still be unset on the call that starts the fetch.
			/// </summary>
			public static System.String getTransferSyntax(lornevia.data.model.DataSet image, lornevia.data.DeferredBulk bulk, 
				lornevia.data.model.DataSet line)
			{
				lornevia.data.model.DataNode anchorNode = anchor((lornevia.data.model.DataNode)image);
				if (anchorNode != null && !anchorNode.contains(context, 131088) && !
					image.contains(line, 2629906))
				{
					CompressionEvaluator.Deferral deferralTS = new CompressionEvaluator.Deferral(anchorNode, image);
					// This marker is recorded before the data is requested, so later calls with
					// the same line skip starting a second fetch.
					image.setAspect(line, 2629906, deferralTS);
					lornevia.util.AsyncResult ar = bulk.provide();
					ar.notify(deferralTS);
				}
				System.String from = (anchorNode != null)?(String)anchorNode.getAspect(context, 131088):"";
				return from;
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public new System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
