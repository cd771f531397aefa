using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.data.utilities
{
	public partial class AutoWL
	{
		/// <summary>
		/// The per-series policy: the window one image settles on is copied to the states of its
		/// own series only.
		/// </summary>
		public const System.String DEFAULT_AUTOWL_POLICY = "series";
		/// <summary>
		/// Suffix of a policy that applies the window presets saved for the modality first.
		/// </summary>
		public const System.String WINDOW_PRESET_POLICY_MODIFIER = "_preset";
		/// <summary>
		/// Share of the histogram trimmed at each end when no modality entry sets one.
		/// </summary>
		public const double DEFAULT_AUTOWL_MARGIN = 0.01;
		/// <summary>
		/// Prefix of the user preferences naming the window preset of a modality
		/// ("WindowPreset@CT"); the preset's values are kept under that key, "@" and the preset
		/// name, as "center\width".
		/// </summary>
		public const System.String WINDOW_PRESET = "WindowPreset@";
		/// <summary>
		/// The preset name that asks for the window computed from the histogram.
		/// </summary>
		public const System.String AUTOWINDOW_PRESET = "Auto";
		/// <summary>
		/// Slice positions closer than this (mm) sort as equal.
		/// </summary>
		public const double EPSILON = 0.0001;

		private static DataSet root;
		private static readonly LocaleResourceManager[] lrm = new LocaleResourceManager[]{null};
		private readonly lornevia.application.core.interfaces.Logger logger;
		private readonly java.util.Comparator positionComparator = new AutoWL.ImagePositionComparator();

		/// <summary>
		/// Returns {center, width} of the preset saved for the modality, or null when none is
		/// saved, the auto preset is, or its values cannot be read.
		/// </summary>
		private double[] getSavedWindowPresetValuesFromUserPref(System.String modality)
		{
			System.String wp = this.getSavedWindowPresetFromUserPref(modality);
			if (wp == null || wp.Equals(AutoWL.AUTOWINDOW_PRESET))
			{
				return null;
			}
			System.String values = Preference.getString(java.lang.Class.FromType(typeof(Root)), AutoWL.WINDOW_PRESET + modality + "@" + wp, null);
			if (values == null)
			{
				return null;
			}
			System.String[] cw = values.Split('\\');
			try
			{
				return new double[]{java.lang.Double.parseDouble(cw[0].Trim()), java.lang.Double.parseDouble(cw[1].Trim())};
			}
			catch (System.Exception)
			{
				this.logger.warning("Invalid window preset values (" + values + ") for " + modality + ".");
				return null;
			}
		}
	}
}
