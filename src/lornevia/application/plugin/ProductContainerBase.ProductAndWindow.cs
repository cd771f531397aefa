using java.lang;
using com.ms.vjsharp.cor;
using lornevia.application.core.interfaces;
using lornevia.core;

namespace lornevia.application.plugin
{
    public abstract partial class ProductContainerBase
    {
        /// <summary>
        /// Makes the product of the container's class: with the main window as its parent when
        /// the window was made first, else on its own.
        /// </summary>
        [JavaFlags(4)]
        public virtual lornevia.c4.Product createProduct()
        {
            System.Type type = Class.ToType(this.klass);
            object product = (this.window != null) ? System.Activator.CreateInstance(type, new object[] { this.window.window() }) : System.Activator.CreateInstance(type);
            return (lornevia.c4.Product) product;
        }

        /// <summary>
        /// Makes the main window, a page titled with the product's name, and makes it the
        /// application's main window.
        /// </summary>
        [JavaFlags(4)]
        public virtual MainWindow createWindow()
        {
            lornevia.application.ui.utilities.PageMaker pageMaker = ContextBroker.isBound("@Application.PageMaker") ? (lornevia.application.ui.utilities.PageMaker) ContextBroker.bindToObject("@Application.PageMaker") : new lornevia.application.ui.utilities.PageMakerCLR();
            MainWindow mainWindow = (MainWindow) pageMaker.createPage(this.title);
            ContextBroker.supersede("@Application.MainWindow", mainWindow);
            return mainWindow;
        }

        /// <summary>
        /// Initializes the product and registers it with the hub; with run, the main window is
        /// then run until it closes and the product is uninitialized.
        /// </summary>
        [JavaFlags(4)]
        public virtual void updateProduct(bool run)
        {
            int interval = Integer.parseInt(java.lang.System.getProperty("c4.resultInterval", "250"));
            lornevia.c4.AsyncResult result = this.product.initialize();
            while (!result.isComplete())
            {
                this.postmaster.wait(interval, false);
            }
            this.postmaster.post(new HubRegistrar(this));
            if (run)
            {
                this.window.run();
                this.uninitializeProduct();
            }
        }
    }
}
