/*
 * Feeds shortcut details to the base ShortcutInstaller through its overridable getters: the target
 * executable, the description and the command-line arguments, each a fixed string. The single
 * shared instance is returned by getInstance.
 */
using System;
using System.Windows.Forms;

using lornevia.application.plugin;
using lornevia.application.plugin.installer;

using lornevia.c4;
using com.ms.vjsharp.lang;

namespace lornevia.application.telleren {
/// <summary>
/// Installer class for creating i-response shortcuts.
/// </summary>
public class IResponseShortcutInstaller : ShortcutInstaller
{
	private static IResponseShortcutInstaller instance = new IResponseShortcutInstaller();

	public IResponseShortcutInstaller() :
		base()
	{
	}

	public static IResponseShortcutInstaller getInstance()
	{
		return instance;
	}

	public override String getCustomizedTargetName()
	{
		return "i-response_cs.exe";
	}

	public override String getCustomizedDescription()
	{
		return "I-Response Client";
	}

	public override String getCustomizedArguments()
	{
		// The second -D setting is wrapped in escaped quotes because its key contains spaces, and
		// without them it would split into several arguments.
		return "-Dhttp.endpoint.port=8889 -D\"lornevia/application/ui/utilities/StateMaximized_Talvetro I-Response = true\"";
	}

	private String getCustomer()
	{
		return "";
	}
}
}
