/*
 * Declares a component contract that is also an actor, portal and viewable, naming its four ports
 * and the preferences for ADC scale factor, threshold, high and low b-values and threshold policy,
 * with their defaults. Model holds the threshold-policy names, maps them to integer codes, and
 * hands out copies of a data-set template read through Preference. Infoset loads attribute
 * definitions from an XML file under the "diffusioncontrols" prefix. Model's thresholdPolicy tag
 * is looked up in that infoset, so the first use of Model also loads Infoset.
 */
namespace lornevia.application.mirror.ui.diffusioncontrols
{
    [com.ms.vjsharp.cor.JavaInterface]
    [com.ms.vjsharp.cor.JavaInterfaces("3;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Viewable;")]
    public interface DiffusionControls : lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Viewable
	{
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Model
		{
			/// <summary>
			/// Set once when Model is first initialized, by looking up the "thresholdPolicy"
			/// attribute in the loaded infoset.
			/// </summary>
			public static readonly int thresholdPolicy = DiffusionControls.Infoset.tag("thresholdPolicy");
			
			/// <summary>
			/// These policy names are matched without regard to case by thrsPlcy_Str2Int.
			/// </summary>
			public const string thrsPlcy_AbsLowMinusHigh_Str = "AbsLowMinusHigh";
			
			public const string thrsPlcy_HighPixOnly_Str = "HighPixOnly";
			
			public const string thrsPlcy_LowPixOnly_Str = "LowPixOnly";
			
			public const string thrsPlcy_LowMinusHigh_Str = "LowMinusHigh";
			
			[com.ms.vjsharp.cor.JavaFlags(25)]
			public static lornevia.data.model.DataSet template()
			{
				// The template is loaded once under a lock on the holder array. Each caller gets
				// its own copy, so changes to one copy never reach the shared template.
				lock (_template)
				{
					if (_template[0] == null)
					{
						_template[0] = lornevia.util.Preference.getTemplate(DiffusionControls.Infoset.klass(), "DiffusionControls.template", "DiffusionControls.graft", "diffusioncontrols.xml");
					}
				}
				lornevia.data.model.DataSet t = (lornevia.data.model.DataSet) _template[0].copy();
				return t;
			}
			
			/// <summary>
			/// Maps a policy name to its code: HighPixOnly gives 0, LowPixOnly 1, LowMinusHigh 2
			/// and AbsLowMinusHigh 3. Any other string also gives 3, so "lowpixonly" yields 1 while
			/// "Bogus" yields the same 3 as the default policy.
			/// </summary>
			public static int thrsPlcy_Str2Int(string policy)
			{
				int rv;
				// This literal has the same text as thrsPlcy_AbsLowMinusHigh_Str, and this branch
				// gives the same result as the final else.
				if (com.ms.vjsharp.lang.StringImpl.compareToIgnoreCase(policy, "AbsLowMinusHigh") == 0)
				{
					rv = 3;
				}
				else if (com.ms.vjsharp.lang.StringImpl.compareToIgnoreCase(policy, thrsPlcy_HighPixOnly_Str) == 0)
				{
					rv = 0;
				}
				else if (com.ms.vjsharp.lang.StringImpl.compareToIgnoreCase(policy, thrsPlcy_LowPixOnly_Str) == 0)
				{
					rv = 1;
				}
				else if (com.ms.vjsharp.lang.StringImpl.compareToIgnoreCase(policy, thrsPlcy_LowMinusHigh_Str) == 0)
				{
					rv = 2;
				}
				else
				{
					rv = 3;
				}
				return rv;
			}
			
			/// <summary>
			/// A one-slot array lets the field stay readonly and serve as the lock object while its
			/// slot is still filled lazily.
			/// </summary>
			private static readonly lornevia.data.model.DataSet[] _template = new lornevia.data.model.DataSet[]{null};
			public Model()
			{
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public new object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Infoset
		{
			/// <summary>
			/// Built during static initialization from klass() and prefix(), so every tag lookup
			/// reads this one instance.
			/// </summary>
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "DiffusionControlsInfoset.xml");
			
			[com.ms.vjsharp.cor.JavaFlags(25)]
			public static string prefix()
			{
				string pre = "diffusioncontrols";
				return pre;
			}
			
			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(DiffusionControls.Infoset));
			}
			
			/// <summary>
			/// Throws if name has no attribute definition in instance, because getTag is called on
			/// the result directly.
			/// </summary>
			public static int tag(string name)
			{
				return instance.getAttributeDefinition(name).getTag();
			}
			public Infoset()
			{
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public new object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		public const string MODEL = "#ModelPort";
		
		public const string OUTPUT = "#OutputPort";
		
		public const string DATAVIEW1 = "#DataView1Port";
		
		public const string DATAVIEW2 = "#DataView2Port";
		
		/// <summary>
		/// Each preference key is paired with the default declared just below it.
		/// </summary>
		public const string ADCSCALEFACTOR_PREFERENCE = "ADCScaleFactor";
		
		public const int ADCSCALEFACTOR_DEFAULT = 100000;
		
		public const string ADCTHRESHOLD_PREFERENCE = "ADCThreshold";
		
		public const int ADCTHRESHOLD_DEFAULT = 10;
		
		public const string HIGHBVALUE_PREFERENCE = "HighBValue";
		
		public const int HIGHBVALUE_DEFAULT = 1000;

		public const string LOWBVALUE_PREFERENCE = "LowBValue";

		public const int LOWBVALUE_DEFAULT = 0;
		
		public const string ADCTHRESHOLDPOLICY_PREFERENCE = "ADCThresholdPolicy";
		
		/// <summary>
		/// thrsPlcy_Str2Int turns this default into code 3.
		/// </summary>
		public const string ADCTHRESHOLDPOLICY_DEFAULT = "AbsLowMinusHigh";
	}
}
