/*
 * Acts as a Product and Information for a product reached through the hub. init looks for a hub
 * entity named i-response_private; if none is registered yet, it starts an executable and waits,
 * and a HubListener calls checkForPrivateProduct whenever entities come or go. Once the entity is
 * found, setProduct opens a session on it and stores it in m_product, and most Product calls are
 * forwarded there. Calls to initialize, getController and setHost that arrive before the session
 * are parked in SimpleResult fields or m_host, then completed or replayed by setProduct. The
 * C4_Products controller property holds product identifiers, each followed by a semicolon, which
 * initialize, setProduct and uninitialize append or remove.
 */
using System;
using System.Collections.Generic;
using lornevia.c4;
using lornevia.c4.utilities;
using Controller = lornevia.c4.services.Controller;

namespace lornevia.application.mirror
{
public abstract partial class MirrorBridge : Product, Information
{
    /// <summary>
    /// Session opened on the hub entity. It is null until init finds the entity or setProduct runs,
    /// and every plain forwarding method dereferences it, so those methods must not be called
    /// before then.
    /// </summary>
    public Product m_product;

    /// <summary>
    /// getInformation(key) reads values from here after calling initializeInformation; a key absent
    /// from it makes the Dictionary indexer throw KeyNotFoundException.
    /// </summary>
    public Dictionary<String, String> m_information;

    /// <summary>
    /// Cache of CompletedResult objects per information key, so repeated requests return the same
    /// result. It is created holding only the productIdentifier entry when init or setProduct opens
    /// a session, and stays null before that.
    /// </summary>
    public Dictionary<String, AsyncResult> m_results;

    /// <summary>
    /// Returned by getInformation(); while it is null, initializeInformation runs first.
    /// </summary>
    public Information m_productInfo;

    public HubListener m_hubListener;

    /// <summary>
    /// Pending result handed out by initialize() while no session exists; setProduct completes it
    /// with true. Only the latest such result is kept, since each early call replaces the field.
    /// </summary>
    public SimpleResult m_simpleResultInitialize;

    /// <summary>
    /// Pending result handed out by getController() before a session exists; setProduct completes
    /// it with the session's resolved Controller.
    /// </summary>
    public SimpleResult m_simpleResultController;

    /// <summary>
    /// Host passed to setHost before a session exists; setProduct hands it on to the session.
    /// </summary>
    public Host m_host;

    /// <summary>
    /// Identifier used when opening the session, and the text added to or removed from C4_Products;
    /// starts empty.
    /// </summary>
    public String m_productIdentifier;

    public String m_defaultWorkflow;

    /// <summary>
    /// Terminator written after each identifier in C4_Products, and part of the text that
    /// uninitialize searches for and removes.
    /// </summary>
    private static String m_productDelimeter = ";";

    /// <summary>
    /// Both constructors leave m_product, m_results and m_hubListener at their defaults; init must
    /// be called to create the listener and to find or launch the private product.
    /// </summary>
    public MirrorBridge()
    {
        this.m_information = null;
        this.m_productInfo = null;
        this.m_simpleResultInitialize = null;
        this.m_simpleResultController = null;
        this.m_host = null;
        this.m_productIdentifier = "";
        this.m_defaultWorkflow = "Lesion Analysis";
    }

    /// <summary>
    /// Produces the same starting state as the parameterless constructor; parent is not stored.
    /// </summary>
    public MirrorBridge(Object parent)
    {
        this.m_information = null;
        this.m_productInfo = null;
        this.m_simpleResultInitialize = null;
        this.m_simpleResultController = null;
        this.m_host = null;
        this.m_productIdentifier = "";
        this.m_defaultWorkflow = "Lesion Analysis";
    }

    public abstract AsyncResult validate(String unused);

    /// <summary>
    /// Clears m_product, creates the hub listener, lets the toolkit yield, then scans the hub's
    /// registered entities once.
    /// </summary>
    public virtual void init(Object parent)
    {
        this.m_product = null;
        this.m_hubListener = new HubListener(this, this);
        Hub hub = Hub.getInstance();
        Toolkit.getInstance().yield();
        String[] entities = hub.getEntities();
        Product privateProduct = null;
        int i;
        for (i = 0; i < entities.Length; ++i)
        {
            String name = hub.getName(entities[i]);
            // Names are compared ignoring case, and an entity whose lookup returns null is
            // skipped; the first match ends the scan.
            if (String.Equals(
                    name,
                    "i-response_private", StringComparison.OrdinalIgnoreCase) &&
                hub.getEntity(
                    entities[i]) != null)
            {
                privateProduct = 
                    ((Product)(hub.getEntity(
                        entities[i])));
                break;
            }
        }

        // With no match yet, the listener is registered before the process starts, so an entity
        // registered by that process triggers checkForPrivateProduct.
        if (privateProduct == null)
        {
            hub.addListener(
                m_hubListener);
            String executable = "i-response.exe";
            String arguments = null;
            String instanceName = "private";
            bool waitForExit = false;
            bool hidden = true;
            Process.Listener processListener = null;
            // Launches i-response.exe from the current working directory as a hidden instance
            // named private, without waiting for it to exit and with no process listener; the
            // Process object is not kept.
            new Process(
                System.IO.Directory.GetCurrentDirectory(), executable, arguments, instanceName, 
                waitForExit, hidden, processListener);
        }
        else
        {
            // Result.resolve turns the asynchronous openSession result into the Session; a new
            // Guid is generated for each session.
            Session session = 
                ((Session)(Result.resolve(
                    ((Session)privateProduct).openSession(
                        this.m_productIdentifier, lornevia.c4.utilities.Guid.generate()))));
            // The session serves as the Product, and its controller's DefaultWorkflow property is
            // set to m_defaultWorkflow.
            this.m_product = 
                (Product)session;
            ((Controller)(Result.resolve(
                this.m_product.getController()))).setProperty(
                "DefaultWorkflow", this.m_defaultWorkflow);
            // Rebuilding the cache drops information cached from any earlier session;
            // productIdentifier is seeded from m_productIdentifier rather than read from
            // m_information.
            this.m_results = new Dictionary<String, AsyncResult>();
            this.m_results.Add("productIdentifier", 
                             new CompletedResult(this, this.m_productIdentifier));
        }
    }

    public virtual AsyncResult addListener(Product.Listener listener)
    {
        return this.m_product.addListener(listener);
    }

    /// <summary>
    /// Before a session exists, returns a SimpleResult that setProduct later completes with the
    /// controller.
    /// </summary>
    public virtual AsyncResult getController()
    {
        AsyncResult result;
        if (this.m_product == null)
        {
            this.m_simpleResultController = 
                new SimpleResult(this);
            result = 
                this.m_simpleResultController;
        }
        else
        {
            result = this.m_product.getController();
        }

        return result;
    }

    public virtual AsyncResult getHost()
    {
        return this.m_product.getHost();
    }

    /// <summary>
    /// The Information object is built lazily on the first call and wrapped in a new
    /// CompletedResult on every call.
    /// </summary>
    public virtual AsyncResult getInformation()
    {
        if (this.m_productInfo == null)
        {
            this.initializeInformation();
        }

        AsyncResult result = 
            new CompletedResult(this, this.m_productInfo);
        return result;
    }

    public virtual AsyncResult getProduct(String productIdentifier)
    {
        return this.m_product.getProduct(productIdentifier);
    }

    public virtual AsyncResult getProducts()
    {
        return this.m_product.getProducts();
    }

    public virtual AsyncResult getRatedData(String id)
    {
        return this.m_product.getRatedData(id);
    }

    public virtual AsyncResult getRatedDataIdentifiers()
    {
        return this.m_product.getRatedDataIdentifiers();
    }

    public virtual AsyncResult getRating(String type)
    {
        return this.m_product.getRating(type);
    }

    public virtual AsyncResult getUsedData(String id)
    {
        return this.m_product.getUsedData(id);
    }

    public virtual AsyncResult useData(String id, String data)
    {
        return this.m_product.useData(id, data);
    }

    public virtual AsyncResult getUsedDataIdentifiers()
    {
        return this.m_product.getUsedDataIdentifiers();
    }

    /// <summary>
    /// Registers m_productIdentifier in C4_Products before initializing the session; with
    /// C4_Products "A;" and identifier "B" the property becomes "A; B;". Without a session the call
    /// is deferred through m_simpleResultInitialize.
    /// </summary>
    public virtual AsyncResult initialize()
    {
        AsyncResult result;
        if (this.m_product == null)
        {
            this.m_simpleResultInitialize = 
                new SimpleResult(this);
            result = 
                this.m_simpleResultInitialize;
        }
        else
        {
            String products =
                Result.resolveAsString(
                    ((Controller)(Result.resolve(
                        this.m_product.getController()))).getProperty(
                        "C4_Products"));
            ((Controller)(Result.resolve(
                this.m_product.getController()))).setProperty(
                "C4_Products", products + 
                    " " + this.m_productIdentifier + 
                    MirrorBridge.m_productDelimeter);
            result = 
                this.m_product.initialize();
        }

        return result;
    }

    public virtual AsyncResult rateData(String id, String data)
    {
        return this.m_product.rateData(id, data);
    }

    public virtual AsyncResult removeListener(Product.Listener listener)
    {
        AsyncResult result = 
            this.m_product.removeListener(listener);
        return result;
    }

    /// <summary>
    /// Before a session exists, the host is only stored and an already completed result is
    /// returned; setProduct applies the host later.
    /// </summary>
    public virtual AsyncResult setHost(Host host)
    {
        AsyncResult result;
        if (this.m_product == null)
        {
            this.m_host = host;
            result = new CompletedResult();
        }
        else
        {
            result = this.m_product.setHost(host);
        }

        return result;
    }

    /// <summary>
    /// Replaces each occurrence of identifier plus delimiter in C4_Products with a space, then
    /// uninitializes the session; for example "A; B;" with identifier "B" becomes "A;  ". A session
    /// must exist.
    /// </summary>
    public virtual AsyncResult uninitialize()
    {
        String products = 
            Result.resolveAsString(
                ((Controller)(Result.resolve(
                    this.m_product.getController()))).getProperty(
                    "C4_Products"));
        if (products.Contains(
                this.m_productIdentifier +
                MirrorBridge.m_productDelimeter))
        {
            products = products.Replace(
                    this.m_productIdentifier + 
                        MirrorBridge.m_productDelimeter, " ");
            ((Controller)(Result.resolve(
                this.m_product.getController()))).setProperty(
                "C4_Products", products);
        }

        return this.m_product.uninitialize();
    }

    /// <summary>
    /// This getter and those below each read one named key through getInformation(key).
    /// </summary>
    public virtual AsyncResult getCompanyName()
    {
        return this.getInformation("companyName");
    }

    public virtual AsyncResult getCompanyPhone()
    {
        return this.getInformation("companyPhone");
    }

    public virtual AsyncResult getCompanyURL()
    {
        return this.getInformation("companyURL");
    }

    public virtual AsyncResult getPlatformVersions()
    {
        return this.getInformation("platformVersions");
    }

    public virtual AsyncResult getProductArguments()
    {
        AsyncResult result = 
            this.getInformation("productArguments");
        return result;
    }

    public virtual AsyncResult getProductClass()
    {
        return this.getInformation("productClass");
    }

    public virtual AsyncResult getProductContainer()
    {
        AsyncResult result = 
            this.getInformation("productContainer");
        return result;
    }

    public virtual AsyncResult getProductDescription()
    {
        AsyncResult result = 
            this.getInformation("productDescription");
        return result;
    }

    public virtual AsyncResult getProductFamily()
    {
        return this.getInformation("productFamily");
    }

    public virtual AsyncResult getProductIcon()
    {
        return this.getInformation("productIcon");
    }

    public virtual AsyncResult getProductIdentifier()
    {
        AsyncResult result = 
            this.getInformation("productIdentifier");
        return result;
    }

    public virtual AsyncResult getProductLocation()
    {
        AsyncResult result = 
            this.getInformation("productLocation");
        return result;
    }

    public virtual AsyncResult getProductName()
    {
        return this.getInformation("productName");
    }

    public virtual AsyncResult getProductRemote()
    {
        return this.getInformation("productRemote");
    }

    public virtual AsyncResult getProductVersion()
    {
        return this.getInformation("productVersion");
    }

    /// <summary>
    /// Runs initializeInformation on every call, then creates and caches a CompletedResult for the
    /// key on its first request; later calls return the cached object even if m_information has
    /// changed. m_results must exist, so a session must have been opened first.
    /// </summary>
    public virtual AsyncResult getInformation(String key)
    {
        this.initializeInformation();
        if (!this.m_results.ContainsKey(key))
        {
            this.m_results.Add(key, 
                               new CompletedResult(this, this.m_information[key]));
        }

        return this.m_results[key];
    }

    /// <summary>
    /// Opens a session on the given product and rebuilds the result cache, then settles calls that
    /// arrived earlier. A pending initialize initializes the session, completes with true and
    /// appends the identifier directly after the existing C4_Products text ("A;" becomes "A;B;"). A
    /// pending getController receives the resolved controller, and a stored host is set.
    /// DefaultWorkflow is set last.
    /// </summary>
    public virtual void setProduct(Product product)
    {
        Session session = 
            ((Session)(Result.resolve(
                ((Session)product).openSession(
                    this.m_productIdentifier, lornevia.c4.utilities.Guid.generate()))));
        this.m_product = 
            (Product)session;
        this.m_results = new Dictionary<String, AsyncResult>();
        this.m_results.Add("productIdentifier", 
                         new CompletedResult(this, this.m_productIdentifier));
        if (this.m_simpleResultInitialize != null)
        {
            // The session's initialize result is not waited for before the pending result is
            // completed.
            this.m_product.initialize();
            this.m_simpleResultInitialize.complete(true);
            String products =
                Result.resolveAsString(
                    ((Controller)(Result.resolve(
                        this.m_product.getController()))).getProperty(
                        "C4_Products"));
            ((Controller)(Result.resolve(
                this.m_product.getController()))).setProperty(
                "C4_Products", products + this.m_productIdentifier + 
                    MirrorBridge.m_productDelimeter);
        }

        if (this.m_simpleResultController != null)
        {
            this.m_simpleResultController.complete((Controller)
                                                   Result.resolve(
                                                       this.m_product.getController()));
        }

        if (this.m_host != null && this.m_product != null)
        {
            this.m_product.setHost(this.m_host);
        }

        ((Controller)(Result.resolve(
            this.m_product.getController()))).setProperty(
            "DefaultWorkflow", this.m_defaultWorkflow);
    }

    /// <summary>
    /// Rescans the hub on every entity registration or unregistration. Each entity named
    /// i-response_private (ignoring case) with a non-null entity is passed to setProduct, and the
    /// hub listener is removed so later hub events stop calling back.
    /// </summary>
    public virtual void checkForPrivateProduct()
    {
        Hub hub = Hub.getInstance();
        String[] entities = hub.getEntities();
        for (int i = 0; i < entities.Length; ++i)
        {
            String name = hub.getName(entities[i]);
            if (String.Equals(
                    name,
                    "i-response_private", StringComparison.OrdinalIgnoreCase) &&
                hub.getEntity(
                    entities[i]) != null)
            {
                this.setProduct(
                    ((Product)(hub.getEntity(
                        entities[i]))));
                hub.removeListener(
                    this.m_hubListener);
            }
        }
    }

    /// <summary>
    /// Hub.Listener that reacts only to entity registration changes, rescanning the hub through the
    /// MirrorBridge passed as outer; conversation events are ignored.
    /// </summary>
    public class HubListener : Hub.Listener
    {
        private MirrorBridge outer;

        public HubListener(MirrorBridge enclosing, MirrorBridge outer)
        {
            this.outer = outer;
        }

        public virtual void conversationEnded(Hub hub, String name)
        {
        }

        public virtual void conversationStarted(Hub hub, String name)
        {
        }

        public virtual void entityRegistered(Hub hub, String guid)
        {
            this.outer.checkForPrivateProduct();
        }

        public virtual void entityUnregistered(Hub hub, String guid)
        {
            this.outer.checkForPrivateProduct();
        }
    }
}
}
