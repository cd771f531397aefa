/*
 * Declares the manual registration event types and the ManualRegistration interface. Events derive
 * from an abstract base that passes the ManualRegistration instance to EventObject as the event
 * source, and the status-changed event adds no data of its own. The interface joins Actor, Portal
 * and Viewable, names two ports, adds listener registration, and nests a Model holder with a
 * template factory and an Infoset tag lookup.
 */
namespace lornevia.application.ui.manualregistration.events
{
    using java.util;

    using com.ms.vjsharp.cor;

    using lornevia.application.ui.manualregistration;

    public abstract class ManualRegistrationEvent : EventObject
    {
        /// <summary>
        /// The registration becomes the EventObject source that listeners can read back.
        /// </summary>
        public ManualRegistrationEvent(ManualRegistration manualRegistration) : base(manualRegistration)
        {
        }

        [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public override object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}

namespace lornevia.application.ui.manualregistration.events
{
    public class ManualRegistrationStatusChangedEvent : ManualRegistrationEvent
    {
        /// <summary>
        /// Only the source is carried, so a listener reads the new status from the registration
        /// itself.
        /// </summary>
        public ManualRegistrationStatusChangedEvent(ManualRegistration manualRegistration) :
            base(manualRegistration)
        {
        }
    }
}

namespace lornevia.application.ui.manualregistration
{
    using java.util;
    using com.ms.vjsharp.cor;
    using lornevia.application.ui.manualregistration.events;
    using lornevia.core;
    using lornevia.data.model;

    [JavaInterface, JavaInterfaces("3;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Viewable;")]
    public interface ManualRegistration : Actor, Portal, Viewable
    {
        /// <summary>
        /// Names for the two ports, a registration port and a model port.
        /// </summary>
        public const string REGISTRATION = "#RegistrationPort";
        public const string MODEL = "#ModelPort";

        void addListener(ManualRegistrationListener listener);

        void removeListener(ManualRegistrationListener listener);

        [JavaFlags(57)]
        public sealed class Model
        {
            [JavaFlags(25)]
            public static DataSet template()
            {
                // Each call returns the result of copy() on the static mc DataSet rather than mc
                // itself.
                return (DataSet) mc.copy();
            }

            public Model()
            {
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            public static readonly int active;

            private static readonly DataSet mc;

            [JavaFlags(57)]
            public sealed class Infoset
            {
                [JavaFlags(8)]
                public static java.lang.Class klass()
                {
                    return java.lang.Class.FromType(typeof(Infoset));
                }

                [JavaFlags(8)]
                public static void init()
                {
                }

                public static int tag(string name)
                {
                    // Looks the name up in the static Infoset instance and returns the tag of its
                    // attribute definition.
                    return instance.getAttributeDefinition(name).getTag();
                }

                public Infoset()
                {
                }

                [JavaFlags(4227073)]
                public override string ToString()
                {
                    return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                }

                [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public object MemberwiseClone()
                {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }

                public static readonly lornevia.data.model.Infoset instance;
                public const string prefix = "manualregistration";
            }
        }
    }
}
