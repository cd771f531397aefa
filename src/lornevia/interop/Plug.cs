/*
 * Declares the Plug contract as a combination of Portal and Actor and groups its data model beside
 * it. Model resolves attribute tags from the "plug" infoset when the class is first initialized,
 * and Control holds the data set definition for controls. Button, RadioButton and CheckBox each
 * replace that definition with their own. WindowHandle maps a name to a long handle.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.interop {
	[JavaInterfaces("2;lornevia/core/Portal;lornevia/core/Actor;")]
	[JavaInterface]
	public interface Plug : Portal, Actor {
		[JavaFlags(41)]
		public class Model {
			public const string prefix = "plug";
			/// <summary>
			/// This must stay above the tag fields: C# runs static initializers in textual order,
			/// and tag reads this field.
			/// </summary>
			public static readonly Infoset infoset = ContextBroker.infospace().getInfosetByPrefix(prefix);
			public const int description = 1074221073;
			public const int port = 1074221065;
			public static readonly int capacity = tag("capacity");
			public static readonly int actor = tag("actor");
			public static readonly int control = tag("control");

			/// <summary>
			/// The tag of a name in the plug infoset.
			/// </summary>
			private static int tag(string name) {
				// Only static initializers call this, so a failed lookup shows up when Model or
				// Control is first initialized rather than at a later call.
				return infoset.getAttributeDefinition(name).getTag();
			}

			public Model() {
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone() {
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString() {
				return ObjectImpl.jloToString(this);
			}


			[JavaFlags(41)]
			public class Control {
				public static readonly DataSetDefinition def = infoset.getDataSetDefinition("Control");
				public const int name = 1074221056;
				public const int index = 1074221057;
				public const int description = 1074221073;
				/// <summary>
				/// These tag calls read Model.infoset, so Model's static initialization finishes
				/// before these fields are set.
				/// </summary>
				public static readonly int group = tag("group");
				public static readonly int icon = tag("icon");
				public static readonly int @checked = tag("checked");
				public static readonly int enabled = tag("enabled");

				public Control() {
				}

				[JavaFlags(4227077)]
				[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public virtual object MemberwiseClone() {
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				[JavaFlags(4227073)]
				public override string ToString() {
					return ObjectImpl.jloToString(this);
				}
				

				[JavaFlags(41)]
				public class Button : Control {
					/// <summary>
					/// The new keyword hides Control.def, so Button.def and Control.def are
					/// separate definitions, and the value you get depends on the type named in the
					/// access.
					/// </summary>
					public static new readonly DataSetDefinition def = infoset.getDataSetDefinition("Button");

					public Button() {
					}
				}


				[JavaFlags(41)]
				public class RadioButton : Button {
					public static new readonly DataSetDefinition def = infoset.getDataSetDefinition("RadioButton");

					public RadioButton() {
					}
				}


				[JavaFlags(41)]
				public class CheckBox : Button {
					public static new readonly DataSetDefinition def = infoset.getDataSetDefinition("CheckBox");

					public CheckBox() {
					}
				}
			}
		}


		[JavaInterface]
		[JavaFlags(1545)]
		public interface WindowHandle {
			long handle(string name);
		}
	}
}
