using Context = lornevia.c4.Context;

namespace lornevia.application.plugin
{
	public sealed partial class ProductLicense
	{
		/// <summary>
		/// Whether every feature the product requires (License.RequiredFeatures, ';'-separated, or
		/// else its License.Feature) is available from the licence provider.
		/// </summary>
		private bool licensed()
		{
			Context context = (Context) lornevia.c4.utilities.Result.resolve(serviceBase.getContext());
			string features = lornevia.c4.utilities.Result.resolveAsString(context.get("License.RequiredFeatures"));
			if (features == null || features.Trim().Length == 0)
			{
				features = lornevia.c4.utilities.Result.resolveAsString(context.get("License.Feature"));
			}
			java.util.StringTokenizer tokenizer = new java.util.StringTokenizer(features == null ? "" : features, ";");
			while (tokenizer.hasMoreTokens())
			{
				if (!check_feature(tokenizer.nextToken().Trim()))
				{
					return false;
				}
			}
			return true;
		}
	}
}
