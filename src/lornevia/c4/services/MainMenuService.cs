namespace lornevia.c4.services
{

	using System;

	/// <summary>	API for altering the main menu. </summary>
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/c4/Service;")]
	public interface MainMenuService:
		Service {

		/// <summary>	Name of the service. </summary>
		public const string SERVICE_NAME
			
			 = "MainMenuService";
		

		/// <summary>
		/// Adds a menu item at the end of the main menu.
		/// </summary>
		/// <param name="item">text for the menu</param>
		AsyncResult addItem(String item
			
		);

		/// <summary>
		/// Removes a menu item from the main menu.
		/// </summary>
		AsyncResult removeItem(String item
			
		);

		/// <summary>
		/// Gets a list of menu items under a certain menu item.  If a null string is passed as parent,
		/// return the root menu items.
		/// </summary>
		/// <param name="parent">parent item or null for root items</param>
		AsyncResult getItems(String parent
			
		);

		/// <summary>
		/// Sets a property of a menu item.  Useful properties are:
		/// <code>checked, visible, enabled, text</code>
		/// </summary>
		/// <param name="item">menu item to operate ion</param>
		/// <param name="property">name of the property</param>
		/// <param name="value">text of the property</param>
		AsyncResult setItemProperty(String item, String property, String value
			
		);

		/// <summary>
		/// Returns the value of a menu item property.
		/// </summary>
		/// <returns>the value of the requested property</returns>
		AsyncResult getItemProperty(String item, String property
			
		);

		/// <summary>
		/// Adds an implementation of the Listener interface to receive events when
		/// menus are selected.
		/// </summary>
		/// <param name="listener">Implementation of the Listener interface</param>
		AsyncResult addListener(MainMenuService.Listener listener
			
		);

		/// <summary>
		/// Command to remove the specified listener from the list of Listeners for this
		/// object.
		/// </summary>
		/// <param name="listener">The implementation of the Listener interface to remove</param>
		AsyncResult removeListener(MainMenuService.Listener listener
			
		);

		/// <summary>	A property enum constants. </summary>
		public sealed class Property {
			
			/// <summary>	Check-mark. </summary>
			public const string Checked
				
				 = "checked";
			
			/// <summary>	Menu is useable. </summary>
			public const string Enabled
				 = "useable";
			
			/// <summary>
			/// Index is a property name with no style meaning; it is passed as the property
			/// argument of setItemProperty and getItemProperty like the others.
			/// </summary>
			public const string Index
				 = "index";
			
			/// <summary>	Menu style (normal, check, radio separator). </summary>
			public const string Style
				 = "style";
			
			/// <summary>	No special style. </summary>
			public const string Normal
				 = "normal";
			
			/// <summary>	Check items style. </summary>
			public const string Check
				 = "check";
			
			/// <summary>	Radio style. </summary>
			public const string Radio
				 = "radio";
			
			/// <summary>	Separator style. </summary>
			public const string Separator
				 = "separator";
			
			/// <summary>	Menu shortcut keys. </summary>
			public const string Shortcut
				 = "shortcut";
			
			/// <summary>
			/// ShowShortcut is a separate property name from Shortcut, so the shortcut value and
			/// whether it is shown are set through two calls.
			/// </summary>
			public const string ShowShortcut
				 = "showshortcut";
			
			/// <summary>	Menu item text. </summary>
			public const string Text
				 = "text";
			
			/// <summary>	Menu visibility. </summary>
			public const string Visible
				 = "visible";

			/// <summary>	Radio button chosen. </summary>
			//boolean
			public const string Chosen
				 = "chosen";

			/// <summary>	Initializes a new instance of the Property class. </summary>
			public Property() {
			}
		}

		/// <summary>	Receives menu selection events. </summary>
		[com.ms.vjsharp.cor.JavaInterface]
		public interface Listener {

			/// <summary>	Item selected. </summary>
			///
			/// <param name="menuService">	Service for managing menus. </param>
			/// <param name="item">			The item. </param>
			AsyncResult itemSelected(MainMenuService menuService, String item
				
			);
		}
	}
}
