/*
 * Recognizes PET images and splits them into attenuated and unattenuated ones. isPET requires an
 * exact class UID and a series value of "PT". isPETAttenuated checks a series string against one
 * optional configured regular expression and then, unless told to ignore it, a multi-valued
 * attribute against a configured word. Subclasses combine isMatch with one of the two tests.
 */
using System;

using lornevia.data;
using lornevia.data.model;
using lornevia.application.core.utilities;
using lornevia.application.core.exceptions;
using lornevia.application.data.utilities;
using lornevia.util;

using java.lang;

namespace lornevia.application.data.matchers {

	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/DataScope+Matcher;")]
	public class DataMatcherPET : lornevia.data.DataScope.Matcher {

		private RegularExpression attnrx;
		private RegularExpression unattnrx;
		private string correctedImageExpression;
		private bool ignoreCI;

		public DataMatcherPET() {
			string attnExpr = Preference.getString(Class.FromType(this.GetType()), "PETAttenuatedExpression", "");
			string unattnExpr = Preference.getString(Class.FromType(this.GetType()), "PETUnattenuatedExpression", "");

			// A blank or whitespace-only preference means no expression, and that field stays
			// null.
			attnrx = (!attnExpr.Trim().Equals("")) ? new RegularExpression(attnExpr) : null;
			unattnrx = (!unattnExpr.Trim().Equals("")) ? new RegularExpression(unattnExpr) : null;

			ignoreCI = Preference.getBoolean(Class.FromType(this.GetType()), "IgnoreCorrectedImageAttribute", false);

			correctedImageExpression = Preference.getString(Class.FromType(this.GetType()), "CorrectedImageExpression", "ATTN");

			// The two expressions are mutually exclusive: setting both makes construction throw.
			if( attnrx != null && unattnrx != null) {
				throw new AppIllegalStateException("Cannot specify both PETAttenuatedExpression and PETUnattenuatedExpression.");
			}

			// Ignoring the attribute is allowed only when one expression is set; otherwise nothing
			// could ever mark an image as attenuated.
			if( ignoreCI && attnrx == null && unattnrx == null ) {
				throw new AppIllegalStateException("Cannot specify IgnoreCorrectedImageAttribute without specifying an expression.");
			}
		}

		public virtual bool isMatch(DataNode node) {
			return isPET(node);
		}

		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public virtual bool isPET(DataNode node) {
			DataNode image = DataModelUtil.getImageFromImage(node);
			if( image != null ) {
				if( image.contains(524310) ) {
					string classUID = image.getStringAt(524310, 0, null);
					if( classUID != null && classUID.Equals("1.2.840.10008.5.1.4.1.1.128") ) {
						DataNode series = DataModelUtil.getSeriesFromImage(node);
						if( string.Equals(series.getStringAt(524384, 0, ""), "PT", StringComparison.OrdinalIgnoreCase) ) {
							return true;
						}
					}
				}
			}
			return false;
		}

		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public virtual bool isPETAttenuated(DataNode node) {
			bool result = false;
			DataNode series = DataModelUtil.getSeriesFromImage(node);
			if( series != null ) {
				// An empty or blank string skips both expression tests.
				string recon = series.getStringAt(528446, 0, "");
				if( !recon.Trim().Equals("") ) {
					if( attnrx != null && attnrx.match(recon) ) {
						result = true;
					}
					// With the unattenuated expression, the logic is inverted: a string that does
					// not match it counts as attenuated.
					if( unattnrx != null && !unattnrx.match(recon) ) {
						result = true;
					}
				}
				// The attribute is the fallback: any value equal to correctedImageExpression
				// (default "ATTN", ignoring case) marks the image as attenuated.
				if( !result && !ignoreCI ) {
					DataAttribute CI = series.get(2621521);
					if( CI != null ) {
						for( int value = 0; value < CI.size(); value++ ) {
							if( string.Equals(series.getStringAt(2621521, value, ""), correctedImageExpression, StringComparison.OrdinalIgnoreCase) ) {
								result = true;
								break;
							}
						}
					}
				}
			}
			return result;
		}

		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public virtual bool isPETUnattenuated(DataNode node) {
			// This is the exact negation, so a node with no series, which is never attenuated,
			// always counts as unattenuated.
			return this.isPETAttenuated(node) ^ true;
		}
	}
}
