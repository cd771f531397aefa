/*
 * Declares the contract for the hot spot review view, combining actor, portal, viewable and view
 * UI roles. It also names the ports that the view uses as string constants, collected in a nested
 * class.
 */
using java.lang;
using java.security;
using lornevia.application.ui.hotspot.events;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;
using System;
using System.Windows.Forms;
using lornevia.application.core.interfaces;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
namespace lornevia.application.ui.hotspot
{
	public interface HotSpotReview: lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Viewable, lornevia.application.core.interfaces.ViewUI
	{
		#region Ports
		/// <summary>
		/// Each port name is a constant string beginning with "#"; the class holds no state.
		/// </summary>
		public sealed class Ports
		{
			public const String MODEL="#ModelPort";
			public const String VIEWER="#ViewerPort";
			public const String REGISTRATION="#RegistrationPort";
			public const String DATA="#DataPort";
			public const String HOTSPOT="#HotSpotPort";
			public const String RENDERER3D="#Renderer3DPort";
			public Ports()
			{
			}
		}
		#endregion
	}
}
