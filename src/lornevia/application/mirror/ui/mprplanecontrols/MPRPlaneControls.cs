/*
 * Declares an interface that joins Actor and Portal, with port name constants for model, viewer
 * and input, and a nested Model class whose template returns null.
 */
using System;
using com.ms.vjsharp.cor;
using lornevia.core;
using lornevia.data.model;

namespace lornevia.application.mirror.ui.mprplanecontrols
{
	[JavaInterfaces("2;lornevia/core/Actor;lornevia/core/Portal;")]
	[JavaInterface()]
	public interface MPRPlaneControls: Actor, Portal
	{
		const System.String MODEL = "#ModelPort";
		const System.String VIEWER = "#ViewerPort";
		const System.String INPUT = "#InputPort";
		
		[JavaFlags(57)]
		public sealed class Model
		{
			[JavaFlags(25)]
			public static DataSet template()
			{
				return null;
			}
		}
	}
}
