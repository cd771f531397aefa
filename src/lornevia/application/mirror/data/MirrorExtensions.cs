/*
 * Declares four fixed integer tags, plus string values grouped under the graphic annotation
 * description, and registers each tag through Define.define in the static constructor. Const reads
 * are compiled into their callers, so using these tags alone does not trigger that registration.
 */
using System;
using lornevia.data.model;
namespace lornevia.application.mirror.data
{
	public class MirrorExtensions
	{
		/// <summary>
		/// Private, so the class is never instantiated and only serves its static members.
		/// </summary>
		private MirrorExtensions()
		{
		}
		
		/// <summary>
		/// String constants grouped under the same name as the graphicAnnotationDescription tag;
		/// the code here does not tie them to it.
		/// </summary>
		public sealed class GraphicAnnotationDescription
		{
			public const System.String CONTOUR = "contour";
			public const System.String ANNOTATION = "annotation";
			public const System.String LESION = "lesion";
			public const System.String CROSSHAIR = "crosshair";
			public const System.String NON_TARGET = "nontarget";
			public const System.String HOTSPOT = "hotspot";
			public const System.String DIAMETER = "diameter";
		}
        /// <java-name>
        /// graphicAnnotationDescription
        /// </java-name>

        public const int graphicAnnotationDescription = 0x65091800;

        /// <java-name>
        /// includeROI
        /// </java-name>
        public const int includeROI = 0x65091804;

        /// <java-name>
        /// thresholdLevel
        /// </java-name>
        public const int thresholdLevel = 0x65091805;

        /// <java-name>
        /// overlayVisible
        /// </java-name>
        public const int overlayVisible = 0x65091806;

        /// <summary>
        /// C# runs this once, before any static method of the class executes; calling the empty
        /// init is therefore what guarantees these four definitions exist.
        /// </summary>
        static MirrorExtensions()
        {
            lornevia.data.model.Define.define(lornevia.application.mirror.data.MirrorExtensions.graphicAnnotationDescription, 3, 17);
            lornevia.data.model.Define.define(lornevia.application.mirror.data.MirrorExtensions.includeROI, 3, 2);
            lornevia.data.model.Define.define(lornevia.application.mirror.data.MirrorExtensions.thresholdLevel, 3, 5);
            lornevia.data.model.Define.define(lornevia.application.mirror.data.MirrorExtensions.overlayVisible, 3, 2);
        }

        /// <java-name>
        /// init
        /// </java-name>
        public static void  init()
        {
        }
	}
}
