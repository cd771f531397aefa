/*
 * Declares the contract for a registration component that is at once an actor, an attachable, a
 * portal and a viewable, and that also takes registration listeners. Mode groups the three mode
 * strings. Model groups int attribute tags, a template() that hands out copies of a private shared
 * DataSet, a Rule type with the tags for one rule entry, and an Infoset whose tag() turns an
 * attribute name into its tag. The string constants at the end are the port names.
 */
using System;
using com.ms.vjsharp;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.application.ui;
using lornevia.application.ui.registration;
using lornevia.application.ui.registration.events;
using lornevia.data.model;
namespace lornevia.application.ui.registration
{
    /// <summary>
    /// The leading 4 matches the four interface paths listed, which are the same four base
    /// interfaces this interface extends.
    /// </summary>
    [JavaInterfaces("4;lornevia/core/Actor;lornevia/core/Attachable;lornevia/core/Portal;lornevia/core/Viewable;"), JavaInterface()]
    public interface Registration : Actor, Attachable, Portal, Viewable
    {
        void addListener(RegistrationListener listener);

        void removeListener(RegistrationListener listener);

        [JavaFlags(57)]
        public sealed class Mode
        {
            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public sealed override String ToString()
            {
                return ObjectImpl.jloToString(this);
            }

            public const String MANUAL = "manual";

            public const String P2P = "point-to-point";

            public const String AUTO = "auto";
        }

        [JavaFlags(57)]
        public sealed class Model
        {
            /// <summary>
            /// Returns a fresh copy of the registration template, so callers cannot change the
            /// shared one.
            /// </summary>
            [JavaFlags(25)]
            public static DataSet template()
            {
                // mr is private to Model, so callers only ever receive the copy; the cast assumes
                // copy returns a DataSet and throws InvalidCastException otherwise.
                return (DataSet)mr.copy();
            }

            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public sealed override String ToString()
            {
                return ObjectImpl.jloToString(this);
            }

            public const String Name = "registration:Model";

            /// <summary>
            /// These are attribute tags of the registration model, the same int kind that
            /// Infoset.tag returns for an attribute name.
            /// </summary>
            public static readonly int active;

            public static readonly int mode;

            public static readonly int showstartbutton;

            public static readonly int showmanualcheckbox;

            public static readonly int registrationtext;

            public static readonly int rule;

            private static readonly DataSet mr;

			/// <summary>
			/// Tags for a rule entry that pairs a reference modality with the modalities to align
			/// to it.
			/// </summary>
			[JavaFlags(57)]
			public sealed class Rule
			{
				[JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public object MemberwiseClone()
				{
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				[JavaFlags(4227073)]
				public sealed override String ToString()
				{
					return ObjectImpl.jloToString(this);
				}

				public const String Name = "registration:Rule";

				/// <summary>
				/// A rule entry uses these two tags: one for the reference modality and one for the
				/// modalities aligned to it.
				/// </summary>
				public static readonly int refmodality;

				public static readonly int alignmodalities;
			}

			[JavaFlags(57)]
			public sealed class Infoset
			{
				[JavaFlags(8)]
				public static java.lang.Class klass()
				{
					// Wraps the CLR type of Infoset so callers that expect a java.lang.Class can
					// receive one.
					return java.lang.Class.FromType(typeof(Registration.Model.Infoset));
				}

				[JavaFlags(8)]
				public static void init()
				{
				}

				/// <summary>
				/// Looks up the numeric tag of an attribute by its name within the registration
				/// infoset.
				/// </summary>
				public static int tag(String name)
				{
					// The two calls are chained with no check between them, so what happens for an
					// unknown name depends entirely on getAttributeDefinition.
					return Registration.Model.Infoset.instance.getAttributeDefinition(name).getTag();
				}

				[JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public object MemberwiseClone()
				{
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				[JavaFlags(4227073)]
				public sealed override String ToString()
				{
					return ObjectImpl.jloToString(this);
				}

				/// <summary>
				/// The prefix matches the part before the colon in both Model.Name and Rule.Name.
				/// </summary>
				public const String prefix = "registration";

				public static readonly lornevia.data.model.Infoset instance;
			}
		}

        /// <summary>
        /// The value matches ProgressBar.MODEL, so both components expose their model under the
        /// same port name.
        /// </summary>
        public const String MODEL = "#ModelPort";

        /// <summary>
        /// Like MODEL, these names begin with # and serve as the port names of a registration
        /// component.
        /// </summary>
        public const String DATA = "#DataPort";

        public const String REGISTRATION = "#RegistrationPort";

        public const String ARBITRATOR = "#Arbitrator";

        public static readonly String REG_PAIR_NAME_PREFIX;
    }
}
