using System;

namespace lornevia.application.data
{
	
	/// <summary>
	/// Holds names and tags for the application data model. The class cannot be instantiated.
	/// </summary>
	public sealed class DataDictionary
	{
		
		#region Fields
		
		public static readonly string Root = "blueprint:Root";
		public static readonly string Data = "blueprint:Data";
		public static readonly string Element = "blueprint:Element";
		public static readonly string Actors = "blueprint:Actors";
		public static readonly string Object = "blueprint:Object";
		public static readonly string Control = "blueprint:Control";
		public static readonly string Service = "blueprint:Service";
		public static readonly string Viewer = "blueprint:Viewer";
		public static readonly string Interactor = "blueprint:Interactor";
		public static readonly string ColourScheme = "blueprint:ColourScheme";
		public static readonly string Toolkit = "blueprint:Toolkit";
		public static readonly string Alias = "blueprint:Alias";
		
		#endregion
		
		#region Methods
		
		private DataDictionary()
		{
		}
		
		#endregion
		
		#region DataDictionary.Attribute Class
		
		/// <summary>
		/// Integer tags for viewer, loading, optimisation, styling, SUV, imaging and undo/redo
		/// settings. They are read through DataSetUtil helpers such as getBoolean(ds, tag, def).
		/// </summary>
		public sealed class Attributes
		{
			
			
			/// <summary> Attribute for holding the percent size</summary>
			public static readonly int percentSize = Infoset.tag("percentSize");
			
			/// <summary> Attribute for holding load chunky</summary>
			public static readonly int loadChunky = Infoset.tag("loadChunky");
			
			/// <summary> Attribute for holding memoryBudget</summary>
			public static readonly int memoryBudget = Infoset.tag("memoryBudget");
			
			/// <summary> Attribute for holding loadProgress</summary>
			public static readonly int loadProgress = Infoset.tag("loadProgress");
			
			/// <summary> Attribute for holding loadChunkPolicy</summary>
			public static readonly int loadChunkPolicy = Infoset.tag("loadChunkPolicy");
			
			/// <summary> Attribute for holding loadChunkInitial</summary>
			public static readonly int loadChunkInitial = Infoset.tag("loadChunkInitial");
			
			/// <summary> Attribute for holding loadChunk</summary>
			public static readonly int loadChunk = Infoset.tag("loadChunk");
			
			/// <summary> Attribute for holding loadDelayInitial</summary>
			public static readonly int loadDelayInitial = Infoset.tag("loadDelayInitial");
			
			/// <summary> Attribute for holding loadDelay</summary>
			public static readonly int loadDelay = Infoset.tag("loadDelay");
			
			/// <summary> Attribute for holding loadThreshold</summary>
			public static readonly int loadThreshold = Infoset.tag("loadThreshold");
			
			
			/// <summary> Attribute for holding optimizeReformat
			/// ***** Optimizations  *****
			/// </summary>
			public static readonly int optimizeReformat = Infoset.tag("optimizeReformat");
			
			/// <summary> Attribute for holding optimizeVolume</summary>
			public static readonly int optimizeVolume = Infoset.tag("optimizeVolume");
			
			/// <summary> Attribute for holding optimize2D</summary>
			public static readonly int optimize2D = Infoset.tag("optimize2D");
			
			/// <summary> Attribute for holding optimize3D</summary>
			public static readonly int optimize3D = Infoset.tag("optimize3D");
			
			/// <summary> Attribute for holding optimizeSliceStack</summary>
			public static readonly int optimizeSliceStack = Infoset.tag("optimizeSliceStack");
			
			/// <summary> Attribute for holding minMatrixForInteractivity</summary>
			public static readonly int minMatrixForInteractivity = Infoset.tag("minMatrixForInteractivity");
			
			
			/// <summary> Attribute for holding colourScheme
			/// ***** Beginning of Styling Attributes *****
			/// </summary>
			public static readonly int colourScheme = Infoset.tag("colourScheme");
			
			
			/// <summary> Attribute for holding enabled</summary>
			public static readonly int enabled = Infoset.tag("enabled");
			public static readonly int visible = Infoset.tag("visible");
			public static readonly int fixedLayout = Infoset.tag("fixedLayout");
			
			public static readonly int toolkit = Infoset.tag("toolkit");
			public static readonly int alias = Infoset.tag("alias");
			
			/// <summary> Attribute for holding klass</summary>
			public static readonly int klass = Infoset.tag("klass");
			
			/// <summary> Attribute for holding name</summary>
			public static readonly int name = Infoset.tag("name");
			
			/// <summary> Attribute for holding xpath</summary>
			public static readonly int xpath = Infoset.tag("xpath");
			
			/// <summary> Attribute for holding pageStacker</summary>
			public static readonly int pageStacker = Infoset.tag("pageStacker");
			
			
			/// <summary> Attribute for holding patWeightSUV
			/// ***** Attributes for SUV figures ***** 
			/// </summary>
			public static readonly int patWeightSUV = Infoset.tag("patWeightSUV");
			
			/// <summary> Attribute for holding patHeightSUV </summary>
			public static readonly int patHeightSUV = Infoset.tag("patHeightSUV");
			
			/// <summary> Attribute for holding patSexSUV </summary>
			public static readonly int patSexSUV = Infoset.tag("patSexSUV");
			
			/// <summary> Attribute for holding radionuclideDoseSUV </summary>
			public static readonly int radionuclideDoseSUV = Infoset.tag("radionuclideDoseSUV");
			
			/// <summary> Attribute for holding SUVtype </summary>
			public static readonly int SUVtype = Infoset.tag("SUVtype");
			
			
			/// <summary> Attribute for holding viewerPresentationSequence settings</summary>
			public static readonly int viewerPresentationSequence = Infoset.tag("viewerPresentationSequence");
			
			
			/// <summary> Attribute for holding graphicLabelCache</summary>
			public static readonly int graphicLabelCache = Infoset.tag("graphicLabelCache");
			
			///<summary> Attribute for holding pixelSquarenessTolerance
			/// ***** Imaging Specific *****
			/// </summary>
			public static readonly int pixelSquarenessTolerance = Infoset.tag("pixelSquarenessTolerance");
			
			/// <summary> Attribute for holding imageType </summary>
			public static readonly int imageType = Infoset.tag("imageType");
			
			/// <summary> Attribute for holding comparatorClass</summary>
			public static readonly int comparatorClass = Infoset.tag("comparatorClass");
			
			/// <summary> Attribute for holding cache states
			/// ***** Undo Redo Change States  *****
			/// </summary>
			public static readonly int cacheStates = Infoset.tag("cacheStates");
			
			/// <summary> Attribute for holding source states</summary>
			public static readonly int useSourceStates = Infoset.tag("useSourceStates");
			
			/// <summary> Attribute for holding non valid input reset value</summary>
			public static readonly int nonValidInputReset = Infoset.tag("nonValidInputReset");
			
			/// <summary> Attribute for holding data sources only Present States</summary>
			public static readonly int dataSourcesOnly = Infoset.tag("dataSourcesOnly");
			
			
			#region Constructor(s)
			
			public Attributes()
			{
			}
			
			#endregion
		}
		
		/// <summary>
		/// Resolves attribute names from the "blueprint" infoset into integer tags.
		/// </summary>
		public sealed class Infoset
		{
			#region Methods
			
			private static lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix());
			
			public Infoset()
			{
			}
			
			/// <summary> Returns the prefix for the LorneVia infoset referenced by the aspect xml tag.
			/// 
			/// </summary>
			/// <returns>  returns the prefix for the LorneVia infoset referenced by the aspect xml tag
			/// </returns>
			public static System.String prefix()
			{
				return "blueprint";
			}
			
			/// <summary> This method returns an LorneVia integer tag reference of an associated Attribute name as within
			/// a private infoset.
			/// 
			/// </summary>
			/// <param name="name">the name of the tag to return the integer value of.
			/// </param>
			/// <returns>  This method returns an integer value of the LorneVia private infoset tag named name.
			/// </returns>
			public static System.Int32 tag(System.String name)
			{
				// Throws if no attribute definition exists for the name, because getTag() is
				// called on the result.
				return instance.getAttributeDefinition(name).getTag();
			}
			#endregion
		}
		#endregion
	}
}
