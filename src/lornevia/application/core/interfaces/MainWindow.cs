/*
 * Declares a main window that runs, closes, takes a title and exposes an object.
 */
using System;

namespace lornevia.application.core.interfaces
{
	public interface MainWindow
	{
		
		void run();
		void close();
		void setTitle(System.String title);

		object window();
	}
}
