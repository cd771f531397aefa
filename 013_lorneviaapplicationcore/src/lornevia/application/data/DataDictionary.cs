using System;

namespace lornevia.application.data
{
	
	/// <summary>
	/// Holds names and tags for the application data model. The class cannot be instantiated.
	/// </summary>
	public sealed class DataDictionary
	{
		
		#region Fields
		
		public static readonly string Root;
		public static readonly string Data;
		public static readonly string Element;
		public static readonly string Actors;
		public static readonly string Object;
		public static readonly string Control;
		public static readonly string Service;
		public static readonly string Viewer;
		public static readonly string Interactor;
		public static readonly string ColourScheme;
		public static readonly string Toolkit;
		public static readonly string Alias;
		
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
			public static readonly int percentSize;
			
			/// <summary> Attribute for holding load chunky</summary>
			public static readonly int loadChunky;
			
			/// <summary> Attribute for holding memoryBudget</summary>
			public static readonly int memoryBudget;
			
			/// <summary> Attribute for holding loadProgress</summary>
			public static readonly int loadProgress;
			
			/// <summary> Attribute for holding loadChunkPolicy</summary>
			public static readonly int loadChunkPolicy;
			
			/// <summary> Attribute for holding loadChunkInitial</summary>
			public static readonly int loadChunkInitial;
			
			/// <summary> Attribute for holding loadChunk</summary>
			public static readonly int loadChunk;
			
			/// <summary> Attribute for holding loadDelayInitial</summary>
			public static readonly int loadDelayInitial;
			
			/// <summary> Attribute for holding loadDelay</summary>
			public static readonly int loadDelay;
			
			/// <summary> Attribute for holding loadThreshold</summary>
			public static readonly int loadThreshold;
			
			
			/// <summary> Attribute for holding optimizeReformat
			/// ***** Optimizations  *****
			/// </summary>
			public static readonly int optimizeReformat;
			
			/// <summary> Attribute for holding optimizeVolume</summary>
			public static readonly int optimizeVolume;
			
			/// <summary> Attribute for holding optimize2D</summary>
			public static readonly int optimize2D;
			
			/// <summary> Attribute for holding optimize3D</summary>
			public static readonly int optimize3D;
			
			/// <summary> Attribute for holding optimizeSliceStack</summary>
			public static readonly int optimizeSliceStack;
			
			/// <summary> Attribute for holding minMatrixForInteractivity</summary>
			public static readonly int minMatrixForInteractivity;
			
			
			/// <summary> Attribute for holding colourScheme
			/// ***** Beginning of Styling Attributes *****
			/// </summary>
			public static readonly int colourScheme;
			
			
			/// <summary> Attribute for holding enabled</summary>
			public static readonly int enabled;
			public static readonly int visible;
			public static readonly int fixedLayout;
			
			public static readonly int toolkit;
			public static readonly int alias;
			
			/// <summary> Attribute for holding klass</summary>
			public static readonly int klass;
			
			/// <summary> Attribute for holding name</summary>
			public static readonly int name;
			
			/// <summary> Attribute for holding xpath</summary>
			public static readonly int xpath;
			
			/// <summary> Attribute for holding pageStacker</summary>
			public static readonly int pageStacker;
			
			
			/// <summary> Attribute for holding patWeightSUV
			/// ***** Attributes for SUV figures ***** 
			/// </summary>
			public static readonly int patWeightSUV;
			
			/// <summary> Attribute for holding patHeightSUV </summary>
			public static readonly int patHeightSUV;
			
			/// <summary> Attribute for holding patSexSUV </summary>
			public static readonly int patSexSUV;
			
			/// <summary> Attribute for holding radionuclideDoseSUV </summary>
			public static readonly int radionuclideDoseSUV;
			
			/// <summary> Attribute for holding SUVtype </summary>
			public static readonly int SUVtype;
			
			
			/// <summary> Attribute for holding viewerPresentationSequence settings</summary>
			public static readonly int viewerPresentationSequence;
			
			
			/// <summary> Attribute for holding graphicLabelCache</summary>
			public static readonly int graphicLabelCache;
			
			///<summary> Attribute for holding pixelSquarenessTolerance
			/// ***** Imaging Specific *****
			/// </summary>
			public static readonly int pixelSquarenessTolerance;
			
			/// <summary> Attribute for holding imageType </summary>
			public static readonly int imageType;
			
			/// <summary> Attribute for holding comparatorClass</summary>
			public static readonly int comparatorClass;
			
			/// <summary> Attribute for holding cache states
			/// ***** Undo Redo Change States  *****
			/// </summary>
			public static readonly int cacheStates;
			
			/// <summary> Attribute for holding source states</summary>
			public static readonly int useSourceStates;
			
			/// <summary> Attribute for holding non valid input reset value</summary>
			public static readonly int nonValidInputReset;
			
			/// <summary> Attribute for holding data sources only Present States</summary>
			public static readonly int dataSourcesOnly;
			
			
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
			
			private static lornevia.data.model.Infoset instance;
			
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
