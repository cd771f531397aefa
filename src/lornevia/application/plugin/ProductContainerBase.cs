using java.lang;
using com.ms.vjsharp.cor;
using lornevia.application.core.interfaces;
using lornevia.c4;
using lornevia.c4.services;
using lornevia.core;
using lornevia.application.core.utilities;

namespace lornevia.application.plugin
{
    /// <summary>
    /// A shim to help developers construct products. This class simplifies the process of assembling the objects that
    /// constitute a product and its main window. To use it, extend it, passing in the Class instance and a product name
    /// to a constructor. Override the okToRun() method to fail if the product can't be run.
    /// 
    /// </summary>
    public abstract partial class ProductContainerBase
    {
        /// <summary>
        /// Constructor for a <code>ProductContainerBase</code> instance.
        /// </summary>
        /// <exception cref="Exception">
        /// If anything goes wrong.
        /// </exception>
        /// <param name="klass">
        /// The class instance that launched this product, usually obtained with the '.class' shorthand.
        /// </param>
        /// <param name="name">
        /// The name of this product.
        /// </param>
        public ProductContainerBase(Class klass, string name):
            this(klass, name, false)
        {
            
        } //ProductContainerBase

        /// <summary>
        /// Constructor for a <code>ProductContainerBase</code> instance.
        /// </summary>
        /// <exception cref="Exception">
        /// If anything goes wrong.
        /// </exception>
        /// <param name="klass">
        /// The class instance that launched this product, usually obtained with the '.class' shorthand.
        /// </param>
        /// <param name="name">
        /// The name of this product.
        /// </param>
        /// <param name="oldway">
        /// A boolean controlling the order of construction.
        /// </param>
        [JavaFlags(4)]
        public ProductContainerBase(Class klass, string name, bool oldway)
        {
            // Resource lookups use this base name with ProductContainerBase as the class, so
            // subclasses share the plugin resource file.
            fileBase = "lornevia.application.plugin.PluginResource";
            this.klass = klass;
            this.title = name;
            // In the default order the product exists before the window, so its controller can be
            // told which window owns it; the old order builds the window first and never sets the
            // owner.
            if (!oldway)
            {
                this.product = this.createProduct();
                this.window = this.createWindow();
                Controller controller = (Controller) lornevia.c4.utilities.Result.resolve(product.getController());
                controller.setOwner(lornevia.c4.utilities.WindowingUtil.windowToString(window));
            }
            else
            {
                this.window = this.createWindow();
                this.product = this.createProduct();
            }

            // The postmaster is bound last, so createProduct and createWindow must not use it
            // during construction.
            this.postmaster = (lornevia.toolkit.Postmaster)ContextBroker.bindToObject("#Postmaster");
        } //ProductContainerBase

        private string fileBase = null;

        /// <summary>
        /// A one-element array that serves both as the lazy holder and as the lock object; the
        /// array reference itself never changes.
        /// </summary>
        private static lornevia.util.LocaleResourceManager[] lrm = {null};

        [JavaFlags(28)]
        public static readonly Class[] EMPTY_CLASS_ARRAY = {};

        [JavaFlags(28)]
        public static readonly object[] EMPTY_OBJECT_ARRAY = {};

        [JavaFlags(20)]
        public readonly Class klass = null;

        [JavaFlags(20)]
        public readonly string title = null;

        [JavaFlags(20)]
        public readonly lornevia.c4.Product product = null;

        [JavaFlags(20)]
        public readonly MainWindow window = null;

        [JavaFlags(20)]
        public readonly lornevia.toolkit.Postmaster postmaster = null;


        /// <summary>
        /// Double-checked lazy binding: the unlocked test skips the lock once the manager is bound,
        /// and the second test inside the lock keeps two threads from binding it twice.
        /// </summary>
        private static  lornevia.util.LocaleResourceManager getLrmInstance()
        {
            object jvmsync = lrm;
            if (lrm[0] == null)
            {
                lock(jvmsync)
                {
                    if (lrm[0] == null)
                    {
                        lrm[0] = (lornevia.util.LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                    }
                }

            }

            return lrm[0];
        } //getLrmInstance


        private string getStringResource(string key)
        {
            string val = getLrmInstance().getStringResource(Class.FromType(typeof(ProductContainerBase)), fileBase, key);
            return val;
        } //getStringResource


        [JavaFlags(4)]
        public virtual bool okToRun()
        {
            const bool YES = true;
            bool ok = YES;
            // QuickExit values of true, yes or y, in any case, refuse the run without a message;
            // any other value, or none, lets the preference check decide.
            string quickMode = lornevia.util.Platform.getSystemProperty("lornevia/application/QuickExit");
            if (quickMode != null)
            {
                if (quickMode.Equals("true", System.StringComparison.OrdinalIgnoreCase) || quickMode.Equals("yes", System.StringComparison.OrdinalIgnoreCase) || quickMode.Equals("y", System.StringComparison.OrdinalIgnoreCase))
                {
                    ok = false;
                }
            }

            if (ok)
            {
                // The exclusion preference defaults to false, so the product runs unless it is
                // set; only this path tells the user why.
                ok = !lornevia.util.Preference.getBoolean(Class.FromType(typeof(Root)), "Install_EXCLUDE_CONTAINER", false);
                if (!ok)
                {
                    lornevia.application.core.utilities.SimpleForm.message(this.getStringResource("CannotBeExecutedInPluginMode"));
                }
            }

            return ok;
        } //okToRun


        /// <summary>
        /// Updates the product.
        /// 
        /// 
        /// </summary>
        /// <exception cref="Exception">
        /// If anything goes wrong.
        ///                    
        /// </exception>
        [JavaFlags(4)]
        public virtual void updateProduct()
        {
            this.updateProduct(true);
        } //updateProduct


        /// <summary>
        /// Uninitializes the embedded product, if it exists, and waits until that has completed.
        /// 
        /// </summary>
        private void uninitializeProduct()
        {
            if ((this.product == null))
            {
                return ;
            }

            // Poll interval in milliseconds, 250 unless c4.resultInterval is set; a value that is
            // not a number throws here, before uninitialize is called.
            int results = Integer.parseInt(java.lang.System.getProperty("c4.resultInterval", "250"));
            AsyncResult result = product.uninitialize();
            // Waits with no limit, so an uninitialize that never completes blocks this caller
            // forever.
            while (!result.isComplete())
            {
                this.postmaster.wait(results, false);
            }
        } //uninitializeProduct

        [JavaFlags(32)]
        [InnerAttribute]
        [JavaInterfaces("1;java/lang/Runnable;")]
        public class HubRegistrar : Runnable
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private ProductContainerBase container = null;


            /// <summary>
            /// The field is stored before the null test, but a null container still throws, as an
            /// inner instance needs an outer one.
            /// </summary>
            public HubRegistrar(ProductContainerBase container)
            {
                this.container = container;
                if (container == null)
                {
                    throw new System.NullReferenceException();
                }
            } //HubRegistrar


            /// <summary>
            /// Looks up the product identifier and registers the product with the hub under it;
            /// each resolve waits for its asynchronous result.
            /// </summary>
            public virtual void run()
            {
                Information information = (Information) lornevia.c4.utilities.Result.resolve(container.product.getInformation());
                string identifier = lornevia.c4.utilities.Result.resolveAsString(information.getProductIdentifier());
                lornevia.c4.utilities.Hub.getInstance().register(container.product, identifier);
            } //run
        } //HubRegistrar
    } //lornevia.application.plugin.ProductContainerBase
} //lornevia.application.plugin
