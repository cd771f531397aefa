namespace lornevia.application.imaging.utilities
{
	/// <summary>
	/// Where the image context menu finds its configured extra items: the config elements of the
	/// "#ContextMenuExtensions" property of the interaction scheme model.
	/// </summary>
	public sealed class ContextMenuExtensions
	{
		public const int EXTENSIONS = lornevia.data.Config.element;
		public const string PATH = "#ContextMenuExtensions";
	}

	/// <summary>
	/// One configured context menu item: its label (config:label) and the class names of its click
	/// handlers (the values of its "#ClickEventHandler" property).
	/// </summary>
	public sealed class ContextMenuExtension
	{
		public const int LABELID = lornevia.data.Config.label;
		public const int CLICKEVENTHANDLERS = lornevia.data.Config.value;
		public const string CLICKEVENTHANDLER = "#ClickEventHandler";
	}
}
