using System.IO;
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
    /// A product built on the plug-in base (part 024, issue 9 job 4), in the catalog that the c4 tests set up. The c4
    /// product factory refuses it (no product certificate, no C4 CA); the tests start just behind that check, with the
    /// product made and initialized as the factory does for a product it accepts.
    /// </summary>
    public class ProductBaseTests
    {
        static ProductBaseTests()
        {
            // The c4 set-up (catalog folders, toolkit thread, master hub) is the c4 tests'.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(C4Tests).TypeHandle);
            File.WriteAllText(Path.Combine(ProductCatalog.getUserCatalogLocation(), PlugInProduct.Identifier + ".xml"),
                "<?xml version=\"1.0\"?><Product><Information><productIdentifier>" + PlugInProduct.Identifier + "</productIdentifier>" +
                "<productName>Plug-in</productName><productVersion>1.0</productVersion><productLocation>" + MonoProcess.Out +
                "</productLocation><productClass>ClassName=" + typeof(PlugInProduct).FullName + ", Assembly=" +
                Path.GetFileName(typeof(PlugInProduct).Assembly.Location) + ", Path=" + MonoProcess.Out + "</productClass></Information></Product>");
        }

        private static System.Windows.Forms.Form Splash()
        {
            return System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<lornevia.application.ui.splashscreen.SplashScreenImpl>(System.Windows.Forms.Application.OpenForms));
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

            PlugInProduct product = Ui.Call(() => new PlugInProduct());
            // A full UI product shows the splash screen until its main window is shown.
            Ui.Call(() => product.addDecoration("fullUI"));
            AsyncResult initialized = Ui.Call(() => product.initialize());
            Assert.True(Ui.Until(() => initialized.isComplete()), "initialization did not complete");

            DataSet model = Ui.Call(() => product.getModel());
            Assert.NotNull(model);
            DataSet information = model.getDataSetAt(ProductModel.information, 0, null);
            Assert.Equal(PlugInProduct.Identifier, information.getStringAt(ProductModel.Information.productIdentifier, 0, ""));
            Assert.Same(product, ContextBroker.bindToObject("@Application.Application"));
            Assert.True(ContextBroker.isBound("@Application.SplashScreen"));
            Assert.True(ContextBroker.isBound("@Application.ShutdownManager"));
            Assert.True(ContextBroker.isBound("@Application.PageMaker"));
            System.Windows.Forms.Form mainWindow = Assert.IsAssignableFrom<System.Windows.Forms.Form>(ContextBroker.bindToObject("@Application.MainWindow"));
            Assert.True(Ui.Until(() => Splash() != null), "no splash screen");
            Ui.Call(() => mainWindow.Show());
            Assert.True(Ui.Until(() => Splash() == null), "the splash screen stayed");
            Ui.Call(() => mainWindow.Close());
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
