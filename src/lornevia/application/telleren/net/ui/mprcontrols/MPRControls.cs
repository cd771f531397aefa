using System;

namespace lornevia.application.telleren.net.ui.mprcontrols
{


	/// <summary> MPRControls provides a User Interface element for managing Multi Planar
	/// Reformatting (MPR) related functionality and then encapsulates all of the
	/// appropriate Java interface fundamentals. 
	/// ************************************************************************** </summary>
	[com.ms.vjsharp.cor.JavaInterface]
	[com.ms.vjsharp.cor.JavaInterfaces("3;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Viewable;")]
	public interface MPRControls : lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Viewable
	{
		/// <summary> Interface Member:  Defines a "port" for this "actor" to receive
		/// a model that has implemented an associated interface.
		/// </summary>
		/// <seealso cref="common.Actor">
		/// </seealso>
		/// <seealso cref="common.Portal">
		/// </seealso>
		/// <seealso cref="common.Viewable">
		/// </seealso>
		/// <summary> Java equivalent: #ModelPort
		/// </summary>
		public const System.String MODEL = "#ModelPort";
		
		/// <summary> Interface Member:  Defines a "port" for this "actor" to receive
		/// a viewable component that can be displayed within some other associated
		/// interface.
		/// </summary>
		/// <seealso cref="common.Actor">
		/// </seealso>
		/// <seealso cref="common.Portal">
		/// </seealso>
		/// <seealso cref="common.Viewable">
		/// </seealso>
		/// <summary> Java equivalent: #InputPort
		/// </summary>
		public const System.String INPUT = "#InputPort";
		
		/// <summary> Interface Member:  Provides the name of the preference where MPR
		/// information will be saved for future recall.
		/// </summary>
		/// <summary> Java equivalent: MPR properties
		/// </summary>
		public const System.String MPR_PREFERENCE = "MPR properties";

		/// <summary> The resources of the user readable labels below. </summary>
		public const System.String RESOURCES = "lornevia.application.telleren.net.ui.mprcontrols.resources.MPRControlsRes";
		
		
		/// <summary> Interface Member:  Provides access to the Locale Resource Manager
		/// for handling ALL user visible/readable text.
		/// </summary>
		/// <seealso cref="common.util.LocaleResourceManager">
		/// </seealso>
		public static readonly lornevia.util.LocaleResourceManager lrm = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
		
		/// <summary> Interface Member:  Provides access to the user readable label
		/// for the projection upon which all intensities along the parallel rays are
		/// integrated, then averaged. (e.g., Average Intensity Projection)
		/// </summary>
		public static readonly System.String averageText = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), RESOURCES, "AverageText");

		
		/// <summary> Interface Member:  Provides access to the user readable label
		/// for the projection along which the minimum intensity along the parallel
		/// rays is taken and projected onto the 2D display plane. 
		/// <p>
		/// (e.g., Minimum Intensity Projection)
		/// </summary>
		public static readonly System.String minIntensProjText = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), RESOURCES, "MinIntensProjText");

		
		/// <summary> Interface Member:  Provides access to the user readable label
		/// for the projection along which the maximum intensity along the parallel
		/// rays is taken and projected onto the 2D display plane. 
		/// <p>
		/// (e.g., Maximum Intensity Projection)
		/// </summary>
		public static readonly System.String maxIntensProjText = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), RESOURCES, "MaxIntensProjText");

		
		/// <summary> Interface Member:  Provides access to the user readable label
		/// for the method of pixel intensity interpolation within the 3D DICOM volume.
		/// (e.g., Nearest Neighbor)
		/// </summary>
		public static readonly System.String nearNeighbourText = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), RESOURCES, "NearNeighbourText");

		
		/// <summary> Interface Member:  Provides access to the user readable label
		/// for the method of pixel intensity interpolation within the 3D DICOM volume.
		/// (e.g., Trilinear Volume Interpolation)
		/// </summary>
		public static readonly System.String linearText = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), RESOURCES, "LinearText");

		
		/// <summary> Interface Member:  Provides access to the user readable label
		/// for the method of pixel intensity interpolation within the 3D DICOM volume.
		/// (e.g., Tricubic Volume Interpolation)
		/// </summary>
		public static readonly System.String linearCubicText = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), RESOURCES, "LinearCubicText");

		
		/// <summary> Interface Member:  Provides access to the user readable label
		/// for the method of pixel intensity interpolation within the 3D DICOM volume.
		/// (e.g., Nearest Neighbor Slice Plane Interpolation and Bilinear Slice
		/// Plane Interpolation)
		/// </summary>
		public static readonly System.String linearNearNeighbourText = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), RESOURCES, "LinearNearNeighbourText");

		
		
		
		/// <summary> Interface Member:  Defines a set of Multi Planar Reformatting (MPR)
		/// rendering modes that pertain to the 3D visualization methodology. (NOTE:
		/// The gram relevance of this array is completely tied to the user interface
		/// list-control item/index values.)
		/// </summary>
		/// <seealso cref="ui.mprcontrols.MPRControls">
		/// </seealso>
		/// <seealso cref="ui.mpr.MPRRenderOptions">
		/// </seealso>
		/// <seealso cref="ui.mprcontrols.QuadrantMPRconfigUI">
		/// </seealso>
		public static readonly System.String[] MPR_RENDER_MODE = {"AVERAGE", "MINIP", "MAXIP"};
		
		
		/// <summary> Interface Member:  Defines a set of user readable labels that
		/// correspond directly to the MPR_RENDER_MODE array. (NOTE: The gram relevance
		/// of this array is completely tied to the user interface list-control item/index
		/// values.)
		/// </summary>
		/// <seealso cref="ui.mprcontrols.MPRControls">
		/// </seealso>
		/// <seealso cref="ui.mpr.MPRRenderOptions">
		/// </seealso>
		/// <seealso cref="ui.mprcontrols.QuadrantMPRconfigUI">
		/// </seealso>
		public static readonly System.String[] MPR_RENDER_MODE_UI = {averageText, minIntensProjText, maxIntensProjText};
		
		
		/// <summary> Interface Member:  Defines a set of pixel intensity interpolation
		/// modes that pertain to the 3D visualization methodology. (NOTE: The gram
		/// relevance of this array is completely tied to the user interface list-control
		/// item/index values.)
		/// </summary>
		/// <seealso cref="ui.mprcontrols.MPRControls">
		/// </seealso>
		/// <seealso cref="ui.mpr.MPRRenderOptions">
		/// </seealso>
		/// <seealso cref="ui.mprcontrols.QuadrantMPRconfigUI">
		/// </seealso>
		public static readonly System.String[] MPR_RENDER_INTERP = {"NN", "LINEAR", "LINEAR_CUBIC", "NN_LINEAR"};
		
		
		/// <summary> Interface Member:  Defines a set of user readable labels that
		/// correspond directly to the MPR_RENDER_INTERP array. (NOTE: The gram relevance
		/// of this array is completely tied to the user interface list-control item/index
		/// values.)
		/// </summary>
		/// <seealso cref="ui.mprcontrols.MPRControls">
		/// </seealso>
		/// <seealso cref="ui.mpr.MPRRenderOptions">
		/// </seealso>
		/// <seealso cref="ui.mprcontrols.QuadrantMPRconfigUI">
		/// </seealso>
		public static readonly System.String[] MPR_RENDER_INTERP_UI = {nearNeighbourText, linearText, linearCubicText, linearNearNeighbourText};
	}
}
