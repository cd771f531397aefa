// Java type: lornevia.application.ui.splashscreen.SplashScreenCore

using lornevia.application.ui.splashscreen;

namespace lornevia.application.ui.splashscreen
{
    /// <summary>
    /// Implements SplashScreen around one model port. When a DataSet is wired or unwired,
    /// ModelPortListener installs it in or removes it from a DataDomainSentry. Changes reported by
    /// the sentry reach ModelStateListener. Both paths end in reconfigure, which creates, updates,
    /// opens or closes a SplashScreenImpl according to the visible attribute. The window is opened
    /// on its own thread.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/ui/splashscreen/SplashScreen;")]
    public class SplashScreenCore
        : SplashScreen
    {
        /// <summary>
        /// Reacts to wiring on the model port on behalf of its owning core.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class ModelPortListener
            : lornevia.core.Portal.Listener
        {
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private SplashScreenCore owner;

            public virtual void connected(lornevia.core.Pin pin)
            {
                // The pin's wire is the connected object. A null wire leaves the model and the
                // window unchanged.
                lornevia.data.model.DataSet dataSet = (lornevia.data.model.DataSet)pin.wire();
                if (dataSet == null)
                {
                	return;
                }

                // The set is completed from the template before the sentry receives it, so it
                // already holds the template's attributes when reconfigure reads it.
                dataSet.complete(SplashScreen.Model.template());
                owner.model.setDataSet(dataSet);
                // Applies the current visible value right away instead of waiting for the first
                // state change.
                owner.reconfigure();
            }

            public virtual void disconnected(lornevia.core.Pin pin)
            {
                // Detaching the set from the sentry stops its changes from reaching modelSink.
                // reconfigure then closes the window when getModel finds no wired set.
                owner.model.setDataSet(null);
                owner.reconfigure();
            }

            public ModelPortListener(SplashScreenCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
            	return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
                string @string = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                
                return @string;
            }
        }

        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class ModelQualifier
            : lornevia.data.model.DataDomainSentry.Qualifier
        {
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private SplashScreenCore owner;

            /// <summary>
            /// Accepts every candidate whatever its parent, so the sentry rejects no data set on
            /// this ground.
            /// </summary>
            public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
            {
            	return true;
            }

            public ModelQualifier(SplashScreenCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
            	return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
                string @string = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                
                return @string;
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class ModelStateListener
            : lornevia.data.model.StateChangeListener
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private SplashScreenCore owner;

            /// <summary>
            /// Every event re-runs reconfigure, whatever its source or kind. A single attribute
            /// edit therefore reapplies all window properties.
            /// </summary>
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e)
            {
                owner.reconfigure();
            }

            public ModelStateListener(SplashScreenCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
            	return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
                string @string = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                
                return @string;
            }
        }

        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class SplashScreenThread
            : java.lang.Thread
        {
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private SplashScreenCore owner;

            public override void run()
            {
                // A window that closeSplashScreen dropped before this thread began is not opened.
                if (owner.splashScreen == this.splashScreen)
                {
                    this.splashScreen.open();
                }
            }

            /// <summary>
            /// Captured in the constructor, so later changes to owner.splashScreen do not change
            /// which window this thread opens.
            /// </summary>
            private readonly SplashScreenImpl splashScreen;

            public SplashScreenThread(SplashScreenCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
                // Takes the owner's current window. run compares it with the owner's field to
                // notice a window that was dropped in the meantime.
                this.splashScreen = owner.splashScreen;
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public override object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
            	return base.MemberwiseClone();
            }
        }

        private lornevia.core.PortalImpl portal;

        private lornevia.core.Portal.Listener modelPortSink;

        /// <summary>
        /// Sentry for the currently wired DataSet. Its changes reach modelSink.
        /// </summary>
        private readonly lornevia.data.model.DataSentry model;

        private readonly lornevia.data.model.StateChangeListener modelSink;

        /// <summary>
        /// splashScreen and thread are managed as a pair. thread is non-null once an open has been
        /// started for splashScreen, and reconfigure and closeSplashScreen reset both to null
        /// together.
        /// </summary>
        private SplashScreenImpl splashScreen;

        private java.lang.Thread thread;

        public SplashScreenCore()
        {
            // The model port accepts only DataSet wires.
            java.lang.Class[] wireTypes = new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.model.DataSet)) };
            lornevia.core.Port.Definition[] definitions = new lornevia.core.Port.Definition[]
            {
                new lornevia.core.Port.Definition("#ModelPort", true, 1, wireTypes)
            };

            this.portal = new lornevia.core.PortalImpl(this, definitions);
            this.modelPortSink = new SplashScreenCore.ModelPortListener(this);
            this.model = new lornevia.data.model.DataDomainSentry(new SplashScreenCore.ModelQualifier(this));
            this.modelSink = new SplashScreenCore.ModelStateListener(this);
            this.thread = null;
            this.splashScreen = null;
            // The listeners are registered only after both sinks exist, so a wire or change
            // arriving later finds them ready.
            this.portal.port("#ModelPort").addListener(this.modelPortSink);
            this.model.addListener(this.modelSink);
            SplashScreen.Infoset.init();
        }

        private void reconfigure()
        {
            // Once the opening thread has finished, both references are dropped. The next nonzero
            // visible value then builds a fresh window and thread.
            if (this.thread != null && !this.thread.isAlive())
            {
                this.thread = null;
                this.splashScreen = null;
            }
            if (this.getModel() != null)
            {
                // For example, visible = 1 leads to create, update and open, while visible = 0 or
                // no model leads to close. create comes first because updateSplashScreen returns
                // early without a window. update comes before open so that the thread opens a
                // window that is already configured.
                int num = this.getModel().getIntAt(SplashScreen.Model.visible, 0, 0);
                if (num != 0)
                {
                    this.createSplashScreen();
                    this.updateSplashScreen();
                    this.openSplashScreen();
                    return;
                }
                this.closeSplashScreen();
                return;
            }
            else
            {
                this.closeSplashScreen();
            }
        }

        private void createSplashScreen()
        {
            if (this.splashScreen == null)
            {
                this.splashScreen = new SplashScreenImpl();
            }
        }

        private void openSplashScreen()
        {
            // A new thread starts only when none is held. Repeated reconfigure calls during an
            // open therefore only update properties.
            if (this.splashScreen != null && this.thread == null)
            {
                this.thread = new SplashScreenCore.SplashScreenThread(this);
                this.thread.start();
            }
        }

        private void updateSplashScreen()
        {
            if (this.getModel() == null || this.splashScreen == null)
            {
                return;
            }
            // Stays empty when the model has no messageLocation attribute.
            int[] messageLocation = new int[0];
            lornevia.data.model.DataAttribute dataAttribute = this.getModel().get(SplashScreen.Model.messageLocation);
            if (dataAttribute != null)
            {
                messageLocation = (int[])dataAttribute.toArray(new int[0]);
            }
            this.splashScreen.setImage(this.getModel().getStringAt(SplashScreen.Model.image, 0, ""));
            this.splashScreen.setMessageLocation(messageLocation);
            this.splashScreen.setMessage(this.getModel().getStringAt(SplashScreen.Model.message, 0, ""));
            this.splashScreen.setInitialOpacity(this.getModel().getDoubleAt(SplashScreen.Model.opacity, 0, 1.0));
            this.splashScreen.setOpacityIncrement(this.getModel().getDoubleAt(SplashScreen.Model.opacityIncrement, 0, 1.0));
            this.splashScreen.setOpacityDecrement(this.getModel().getDoubleAt(SplashScreen.Model.opacityDecrement, 0, -1.0));
            this.splashScreen.setUpdateInterval(this.getModel().getIntAt(SplashScreen.Model.updateInterval, 0, 50));
            this.splashScreen.setProgress(this.getModel().getIntAt(SplashScreen.Model.progressPercent, 0, 0));
        }

        private void closeSplashScreen()
        {
            // close() is called only on a window whose opening thread was started. A window that
            // was created but never opened is simply dropped.
            if (this.thread != null && this.splashScreen != null)
            {
                this.splashScreen.close();
            }
            this.thread = null;
            this.splashScreen = null;
        }

        public virtual void open()
        {
            if (this.getModel() == null)
            {
                // Without a wired model, one is created from the infospace and connected through
                // setModel, which wires it to the port.
                this.setModel(lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Element));
            }
            // Only the visible flag is written. The window itself is opened by reconfigure, not
            // here.
            this.getModel().setAt(SplashScreen.Model.visible, 0, 1);
        }

        public virtual void close()
        {
            // Does nothing when no model is wired.
            if (this.getModel() != null)
            {
                this.getModel().setAt(SplashScreen.Model.visible, 0, 0);
            }
        }

        public virtual void close(object watch)
        {
            // Passes watch straight to the current window. It bypasses the model and leaves
            // visible and thread unchanged, and does nothing without a window.
            if (this.splashScreen != null)
            {
                this.splashScreen.close(watch);
            }
        }

        /// <summary>
        /// The Portal members from here to removeListener delegate unchanged to the internal
        /// PortalImpl.
        /// </summary>
        public virtual java.util.Iterator ports()
        {
        	return this.portal.ports();
        }

        public virtual lornevia.core.Port port(string name)
        {
        	return this.portal.port(name);
        }

        public virtual void addPort(lornevia.core.Port.Definition defn)
        {
            this.portal.addPort(defn);
        }

        public virtual bool containsPort(string role)
        {
        	return this.portal.containsPort(role);
        }

        public virtual void clear()
        {
            this.portal.clear();
        }

        public virtual void addListener(lornevia.core.Portal.Listener listener)
        {
            this.portal.addListener(listener);
        }

        public virtual void removeListener(lornevia.core.Portal.Listener listener)
        {
            this.portal.removeListener(listener);
        }

        public virtual lornevia.data.model.DataSet getModel()
        {
        	// Reads the port on every call rather than caching. The model is the wire of the first
        	// pin, or null when the port has no pins.
        	lornevia.core.Port port = this.port(SplashScreen.MODEL);
        	lornevia.data.model.DataSet result;
        	if (port.count() > 0)
        	{
        		result = (lornevia.data.model.DataSet)port.pin(0).wire();
        	}
        	else
        	{
        		result = null;
        	}
            
            return result;
        }

        public virtual void setModel(lornevia.data.model.DataSet model)
        {
        	lornevia.data.model.DataSet model2 = this.getModel();
            // Setting the instance already wired is a no-op and causes no disconnect or reconnect.
            if (model2 == model)
            {
                return;
            }
            if (model2 != null)
            {
                // The old set is disconnected before the new one is connected. Passing null only
                // disconnects.
                this.port(SplashScreen.MODEL).disconnect(model2);
            }
            if (model != null)
            {
                this.port(SplashScreen.MODEL).connect(model);
            }
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
        	return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString()
        {
            string @string = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            
            return @string;
        }
    }
}
