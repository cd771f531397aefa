using System.IO;
using System.Runtime.CompilerServices;
using lornevia.application.plugin;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.core;
using lornevia.data.model;
using Xunit;
using ProductModel = lornevia.application.core.interfaces.Product.Model;

namespace Lornevia.Tests
{
    /// <summary>
    /// A product built on the plug-in base (part 024), in the catalog that the c4 tests set up. The c4
    /// product factory refuses it (no product certificate, no C4 CA); the tests start just behind that check, with the
    /// product made and initialized as the factory does for a product it accepts.
    /// </summary>
    public class ProductBaseTests
    {
        static ProductBaseTests()
        {
            // The c4 set-up (catalog folders, toolkit thread, master hub) is the c4 tests'.
            RuntimeHelpers.RunClassConstructor(typeof(C4Tests).TypeHandle);
            // The imaging server (the stand-in, started by the toolkit's connection) on a free port, as for the mirror.
            if (java.lang.System.getProperty("lornevia/imaging/ImagingContext.imaging") == null)
                java.lang.System.setProperty("lornevia/imaging/ImagingContext.imaging", "localhost:" + Dcmtk.FreePort());
            File.WriteAllText(Path.Combine(ProductCatalog.getUserCatalogLocation(), PlugInProduct.Identifier + ".xml"),
                "<?xml version=\"1.0\"?><Product><Information><productIdentifier>" + PlugInProduct.Identifier + "</productIdentifier>" +
                "<productName>Plug-in</productName><productVersion>1.0</productVersion><productLocation>" + MonoProcess.Out +
                "</productLocation><productClass>ClassName=" + typeof(PlugInProduct).FullName + ", Assembly=" +
                Path.GetFileName(typeof(PlugInProduct).Assembly.Location) + ", Path=" + MonoProcess.Out + "</productClass></Information></Product>");
        }

        [Fact]
        public void RefusedProductStartedBehindTheCheckBuildsItsModelAndBackbone()
        {
            // Made in this process (the internal policy): the protected policy's domain has no configuration file,
            // so nothing there binds the program's infospace.
            AsyncResult created = ProductFactory.getInstance().createProduct(PlugInProduct.Identifier, null, ProductFactoryBase.CreatePolicy.Internal);
            Assert.True(Ui.Until(() => created.isComplete()), "creation did not complete");
            Assert.Null(created.getState());
            string refusal = ((ProductFactoryBase.CreateResult)created).getError();
            Assert.True(refusal.Contains("C4 Certificate is missing"), refusal);

            PlugInProduct product = StartedProduct.Product;
            DataSet model = Ui.Call(() => product.getModel());
            Assert.NotNull(model);
            DataSet information = model.getDataSetAt(ProductModel.information, 0, null);
            Assert.Equal(PlugInProduct.Identifier, information.getStringAt(ProductModel.Information.productIdentifier, 0, ""));
            Assert.Same(product, ContextBroker.bindToObject("@Application.Application"));
            Assert.Same(Ui.Call(() => product.getDataContext()), ContextBroker.bindToObject("@Application.DataBackbone"));
            Assert.True(ContextBroker.isBound("@Application.ShutdownManager"));
            Assert.True(ContextBroker.isBound("@Application.PageMaker"));
            Assert.Same(StartedProduct.MainWindow, ContextBroker.bindToObject("@Application.MainWindow"));
            // A full UI product shows the splash screen until its main window is shown.
            Assert.True(StartedProduct.SplashShown, "no splash screen");
            Assert.True(StartedProduct.SplashClosed, "the splash screen stayed");
        }

        [Fact]
        public void DescriptionIsTheProductDescriptionAsHost()
        {
            PlugInProduct product = StartedProduct.Product;
            string description = Ui.Call(() => Result.resolveAsString(product.getProductDescription()));
            Assert.Equal(description + " Host", Ui.Call(() => Result.resolveAsString(product.getDescription())));
        }
    }

    /// <summary>
    /// The plug-in product of the tests, made and initialized as the c4 product factory does for a product it
    /// accepts (just behind ProductValidator, which refuses it), once per process: a full UI product, whose main
    /// window is shown once its backbone has made it.
    /// </summary>
    internal static class StartedProduct
    {
        public static readonly PlugInProduct Product;
        public static readonly System.Windows.Forms.Form MainWindow;
        public static readonly bool SplashShown, SplashClosed;

        static StartedProduct()
        {
            RuntimeHelpers.RunClassConstructor(typeof(ProductBaseTests).TypeHandle);
            // Locals only on the UI thread: this class is being initialized on the test thread.
            PlugInProduct product = Ui.Call(() => new PlugInProduct());
            Ui.Call(() => product.addDecoration("fullUI"));
            AsyncResult initialized = Ui.Call(() => product.initialize());
            Assert.True(Ui.Until(() => initialized.isComplete()), "initialization did not complete");
            System.Windows.Forms.Form mainWindow = (System.Windows.Forms.Form)ContextBroker.bindToObject("@Application.MainWindow");
            System.Func<bool> splash = () => System.Linq.Enumerable.Any(System.Linq.Enumerable.OfType<lornevia.application.ui.splashscreen.SplashScreenImpl>(System.Windows.Forms.Application.OpenForms));
            SplashShown = Ui.Until(splash);
            Ui.Call(() => mainWindow.Show());
            SplashClosed = Ui.Until(() => !splash());
            Product = product;
            MainWindow = mainWindow;
        }
    }

    /// <summary>A product on the plug-in base, named by its catalog entry.</summary>
    public class PlugInProduct : ProductBase
    {
        public const string Identifier = "plugin-test-product";

        public PlugInProduct() : base(null) { }

        public PlugInProduct(object parent) : base(parent) { }

        public override AsyncResult getProductIdentifier()
        {
            return new CompletedResult(this, Identifier);
        }
    }
}
