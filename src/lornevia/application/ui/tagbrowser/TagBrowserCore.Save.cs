using System;
using java.util;

namespace lornevia.application.ui.tagbrowser
{
    public partial class TagBrowserCore
    {
	/// <summary>
	/// Writes the entries on show, one a line: tag, name and value separated by tabs (a group
	/// header gives its name alone), in UTF-8. False when the stream fails.
	/// </summary>
	public virtual bool saveToStream(java.io.OutputStream os)
	{
		System.Text.StringBuilder text = new System.Text.StringBuilder();
		Iterator iterator = getEntries().iterator();
		while (iterator.hasNext())
		{
			Entry entry = (Entry) iterator.next();
			if (entry.tag.Length == 0)
				text.Append(entry.name).Append("\r\n");
			else
				text.Append(entry.tag).Append('\t').Append(entry.name).Append('\t').Append(entry.value).Append("\r\n");
		}
		try
		{
			os.write((sbyte[]) (Array) System.Text.Encoding.UTF8.GetBytes(text.ToString()));
			os.flush();
			return true;
		}
		catch (java.io.IOException)
		{
			return false;
		}
	}
    }
}
