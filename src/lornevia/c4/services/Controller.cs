/*
 * Describes remote control of a window, where every getter, setter and action returns an
 * AsyncResult rather than a value. The nested sealed classes hold the string constants used for
 * the status, decorations and state properties. Listener has one callback per kind of change,
 * registered through addListener and removed through removeListener. These callbacks also return
 * AsyncResult, so notifications follow the same asynchronous style as the calls.
 */
namespace lornevia.c4.services {
    using System;
    
    
    [com.ms.vjsharp.cor.JavaInterface()]
    public interface Controller {
        
        /// <summary>
        /// Each setter here has a matching getter and, where a change can happen, a Listener
        /// callback such as ownerChanged.
        /// </summary>
        AsyncResult setOwner(String owner);
        
        AsyncResult getOwner();
        
        /// <summary>
        /// Only a getter is offered for the window, so this interface cannot change it; changes
        /// arrive through windowChanged.
        /// </summary>
        AsyncResult getWindow();
        
        AsyncResult setUseable(bool useable);
        
        AsyncResult getUseable();
        
        /// <summary>
        /// Status and progress are read-only here and are reported through statusChanged and
        /// progressChanged.
        /// </summary>
        AsyncResult getStatus();
        
        AsyncResult getProgress();
        
        /// <summary>
        /// Takes a whole array of Decorations constants and replaces the current set.
        /// </summary>
        AsyncResult setDecorations(String[] decorations);
        
        AsyncResult getDecorations();
        
        /// <summary>
        /// These three act on a single Decorations constant, such as Decorations.Title, instead of
        /// the whole array.
        /// </summary>
        AsyncResult hasDecoration(String decoration);
        
        AsyncResult addDecoration(String decoration);
        
        AsyncResult removeDecoration(String decoration);
        
        /// <summary>
        /// Expects one of the State constants: normal, minimized or maximized.
        /// </summary>
        AsyncResult setState(String state);
        
        AsyncResult getState();
        
        AsyncResult setShown(bool shown);
        
        AsyncResult getShown();
        
        /// <summary>
        /// The position is passed as an int array, and positionChanged reports it in the same form.
        /// </summary>
        AsyncResult setPosition(int[] position);
        
        AsyncResult getPosition();
        
        /// <summary>
        /// Each of these actions has its own callback, broughtToFront or sentToBack, which carries
        /// no value.
        /// </summary>
        AsyncResult bringToFront();
        
        AsyncResult sendToBack();
        
        /// <summary>
        /// Properties are name/value strings; getPropertyChoices returns the allowed values for the
        /// named property.
        /// </summary>
        AsyncResult getProperties();
        
        AsyncResult setProperty(String name, String value);
        
        AsyncResult getProperty(String name);
        
        AsyncResult getPropertyChoices(String name);
        
        /// <summary>
        /// Registers a Listener that gets change callbacks from this controller until
        /// removeListener is called with the same object.
        /// </summary>
        AsyncResult addListener(Controller.Listener listener);
        
        AsyncResult removeListener(Controller.Listener listener);
        
        /// <summary>* Defines the possible values that the <code>status</code> property
        /// can have.</summary>
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Status {
            
            /// <summary>***** STATUS CONSTANTS *****</summary>
            public const String Ready = "";
            
            /// <summary>
            /// Compared as a plain string against the value getStatus returns or statusChanged
            /// reports.
            /// </summary>
            public const String Dead = "dead";
            
            public Status() {
            }
        }
        
        /// <summary>* Defines the possible elements that may be included within the
        /// <code>decorations</code> property.</summary>
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Decorations {
            
            /// <summary>***** DECORATION CONSTANTS *****</summary>
            public const String Title = "title";
            
            public const String Border = "border";
            
            public const String Sizeable = "sizeable";
            
            public const String ControlBox = "controlBox";
            
            public const String MaximizeBox = "maximizeBox";
            
            public const String MinimizeBox = "minimizeBox";
            
            public const String CloseBox = "closeBox";
            
            public const String FullUI = "fullUI";
            
            public static readonly String[] None;
            
            public static readonly String[] All;
            
            public Decorations() {
            }
        }
        
        /// <summary>* Defines the possible values that the <code>state</code> property can
        /// have.</summary>
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class State {
            
            /// <summary>***** STATE CONSTANTS *****</summary>
            public const String Normal = "normal";
            
            public const String Minimized = "minimized";
            
            public const String Maximized = "maximized";
            
            public State() {
            }
        }
        
        /// <summary>* Implementations of this interface may be registered following a
        /// request to <code>addListener()</code>. Most methods apply to a specific state
        /// change within the <code>Controller</code>.</summary>
        [com.ms.vjsharp.cor.JavaInterface()]
        [com.ms.vjsharp.cor.JavaFlags(1545)]
        public interface Listener {
            
            /// <summary>* Indicates that the owner has changed.</summary>
            AsyncResult ownerChanged(Controller controller, String owner);
            
            /// <summary>
            /// Each callback receives the controller that changed, so one listener can serve
            /// several controllers.
            /// </summary>
            AsyncResult windowChanged(Controller controller, String window);
            
            AsyncResult useableChanged(Controller controller, bool useable);
            
            AsyncResult statusChanged(Controller controller, String status);
            
            AsyncResult progressChanged(Controller controller, int[] progress);
            
            AsyncResult decorationsChanged(Controller controller, String[] decorations);
            
            AsyncResult stateChanged(Controller controller, String state);
            
            AsyncResult shownChanged(Controller controller, bool shown);
            
            AsyncResult positionChanged(Controller controller, int[] position);
            
            AsyncResult broughtToFront(Controller controller);
            
            AsyncResult sentToBack(Controller controller);
            
            /// <summary>
            /// Carries both the property name and its new value, because several properties share
            /// this one callback.
            /// </summary>
            AsyncResult propertyChanged(Controller controller, String name, String value);
        }
    }
}
