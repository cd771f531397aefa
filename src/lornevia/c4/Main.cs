/*
 * Starts the program in one of two modes chosen by the number of arguments. With zero or one
 * argument it runs a Windows Forms message loop around the shared hub; with more it passes the
 * arguments to runProduct. In hub mode the single argument decides whether the loop may end by
 * itself. HubContext registers as a hub listener and exits its thread once a conversation ends and
 * none remain. An immortal hub never registers that listener, so nothing in this file ends its
 * loop.
 */
namespace lornevia.c4 {
    using System;
    using System.Windows.Forms;
    using com.ms.vjsharp.util;
    
    
    public partial class Main {
        
        public Main() {
        }
        
        /// <summary>* The main entry point for the application</summary>
        [STAThread]
        public static void main(String[] args) {
            // Runs the ObjectImpl class constructor up front, so its static setup has finished
            // before any other code here runs.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(com.ms.vjsharp.lang.ObjectImpl).TypeHandle);
            // Allows up to 100 concurrent connections per endpoint and closes pooled connections
            // after 1000 ms idle; this applies to every request the process makes afterwards.
            System.Net.ServicePointManager.DefaultConnectionLimit = 100;
            System.Net.ServicePointManager.MaxServicePointIdleTime = 1000;
            // Zero or one argument selects hub mode, so running with no arguments or with "yes"
            // both start the hub; two or more arguments go to runProduct.
            if (((args.Length == 0) 
                        || (args.Length == 1))) {
                runHub(args);
            }
            else {
                runProduct(args);
            }
            // Runs after either mode returns, which for the hub means after its message loop has
            // ended; an exception thrown out of either mode skips it.
            Utilities.cleanupAfterMainReturns();
        }
        
        private static void  runHub(String[] args) {
            bool immortal = false;
            if ((args.Length > 0)) {
                // The test ignores case, so "TRUE", "t", "Yes", "y" and "1" all set immortal;
                // "false", "2" or any other text leaves it false.
                if ((((((com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(args[0], "true") 
                                || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(args[0], "t")) 
                                || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(args[0], "yes")) 
                                || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(args[0], "y")) 
                                || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(args[0], "1")))) {
                    immortal = true;
                }
            }
            // Called before getInstance, so the master flag is already set when the instance is
            // obtained.
            lornevia.c4.utilities.Hub.setIsMaster(true);
            lornevia.c4.utilities.Hub hub = lornevia.c4.utilities.Hub.getInstance();
            // If there is no hub or it is inactive, no message loop starts and main goes straight
            // to cleanup.
            if (((hub != null) 
                        && hub.isActive())) {
                // Note that your HubContext must implement the c4Hub.Listener interface
                // and register itself via: hub.addListener(this);
                System.Windows.Forms.Application.Run(new Main.HubContext(hub, immortal));
            }
        }
        
        private class HubContext : ApplicationContext , lornevia.c4.utilities.Hub.Listener {
            
            private readonly lornevia.c4.utilities.Hub hub;
            
            public HubContext(lornevia.c4.utilities.Hub hub, bool immortal) : 
                    base() {
                this.hub = hub;
                // When immortal is true no listener is added, so conversationEnded is never called
                // on this context and it never exits its thread.
                if (((this.hub != null) 
                            && (immortal == false))) {
                    this.hub.addListener(this);
                }
            }
            
            public virtual void  entityRegistered(lornevia.c4.utilities.Hub hub, String guid) {
            }
            
            public virtual void  entityUnregistered(lornevia.c4.utilities.Hub hub, String guid) {
            }
            
            public virtual void  conversationStarted(lornevia.c4.utilities.Hub hub, String name) {
            }
            
            public virtual void  conversationEnded(lornevia.c4.utilities.Hub hub, String name) {
                // The thread exits only when the last conversation ends: with two open and one
                // ending, Length is 1 and the loop keeps running.
                if ((this.hub.getConversations().Length == 0)) {
                    // remove us, since it is easier to not have us requested
                    this.hub.removeListener(this);
                    // terminate the app, and us, by exiting the CURRENT thread
                    this.ExitThread();
                }
            }
        }
    }
}
