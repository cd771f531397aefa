/*
 * Creates products in one of three ways and tracks those that run outside the caller. The internal
 * mode loads an assembly in this process, builds the product object, and hands it to a validator
 * whose result goes to a registering listener. The protected mode runs the product in its own
 * AppDomain on a background thread. The external mode starts a separate process, either a JVM or
 * this program's own executable. Protected and external products are kept in a map keyed by guid,
 * which later unregister and priority calls look up. Every mode reports a failure or an exit
 * through productEnded with the guid.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Security.Policy;
using System.Reflection;
using System.Resources;
using System.Threading;
using lornevia.c4;

namespace lornevia.c4.utilities {
    public partial class ProductFactory : ProductFactoryBase {
        private static readonly object[] EMPTY_OBJECT_LIST;
        /// <summary>
        /// Single shared factory, created lazily by getInstance.
        /// </summary>
        private static ProductFactory instance;

        /// <summary>
        /// Maps guid to the Protected or External record, so unregister and priority calls can find
        /// the product's thread or process.
        /// </summary>
        private java.util.Map nonInternals;
        private ProductFactory() {
            this.nonInternals = new java.util.HashMap();
        }

		/// <summary>
		/// Failures are not thrown to the caller; any exception, including a failed load or a
		/// failed cast to Product, is reported through productEnded with the exception text.
		/// </summary>
		public override void createProductInternal(string identifier, string location,
												string assemblyName, string className,
												object parent, string guid, string arguments) {
			Product product;
			System.Reflection.Assembly assembly;
			object created;
			object[] constructorArguments;
			BindingFlags bindingFlags;
			ProductValidator validator;
			try
			{
				assembly = this.loadAssembly(location, assemblyName);
				created = null;
				// Without a parent, the public parameterless constructor is used; otherwise a
				// public instance constructor taking the parent as its single argument must exist.
				if (parent == null)
				{
					created = (object) assembly.CreateInstance(className);
				}
				else
				{
					constructorArguments = new object[] { parent };
					bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance;
					created = (object) assembly.CreateInstance(className, false, bindingFlags, (Binder) null, constructorArguments, (System.Globalization.CultureInfo) null, (object[]) null);
				}
				product = (Product) created;
				validator = new ProductValidator(product);
				// Registration happens only once the asynchronous validation result notifies the
				// listener, not when this method returns.
				validator.isValid().notify(new RegisteringValidatorListener(this, validator, product, identifier, guid));
			}
			catch (Exception exception)
			{
				this.productEnded(guid, exception.ToString());
			}
		}

		public override void createProductProtected(string identifier, string location,
												string assemblyName, string className,
												object parent, string guid, string arguments) {
			// Checked before anything is created, so a Java product leaves no entry in the map.
			if (VirtualMachine.isJava(assemblyName, location)) {
				throw new java.lang.UnsupportedOperationException("Java C4 Products can't be created in Protected mode. Use External instead.");
			}
			Protected protectedProduct = new Protected(this, guid, identifier, location, ((System.IntPtr) WindowingUtil.objectToWindow(parent)).ToInt32());

			// The Protected constructor has already started its thread before the record is
			// stored.
			this.nonInternals.put(guid, protectedProduct);
		}

		public override void createProductExternal(string identifier, string location,
												 string assemblyName, string className,
												 object parent, string guid, string arguments) {
			External externalProduct = new External(this, guid, identifier, location, ((System.IntPtr) WindowingUtil.objectToWindow(parent)).ToInt32(), assemblyName, arguments);

			this.nonInternals.put(guid, externalProduct);
		}

		/// <summary>
		/// External products have their process stopped when unregistered; a Protected record is
		/// only dropped from the map, since its kill does nothing.
		/// </summary>
		public override void entityUnregistered(string guid) {
			if (this.nonInternals.containsKey(guid)) {
				NonInternal nonInternal = (NonInternal) this.nonInternals.remove(guid);
				
				if (nonInternal is External) {
					((External) nonInternal).kill();
				}
			}
			base.entityUnregistered(guid);
		}
		
		/// <summary>
		/// Guids not in the map, such as internal products, are ignored.
		/// </summary>
		public override void suggestPriority(string guid, int priority) {
			if (this.nonInternals.containsKey(guid)) {
				NonInternal nonInternal = (NonInternal) this.nonInternals.get(guid);
				nonInternal.setPriority(priority);
			}
		}

		/// <summary>
		/// Resolves an assembly file and loads it; any failure becomes an IllegalStateException
		/// carrying only the location and name.
		/// </summary>
		private Assembly loadAssembly(string location, string assemblyName) {	
			System.Reflection.Assembly assembly = (System.Reflection.Assembly) null;
			string path = (string) null;
			try
			{
				// A non-blank location is added to the private probing path, unless the search
				// path already contains it, so the assembly's dependencies can be found there.
				if ((location != null) &&  !(""==location.Trim())) {
					string searchPath = AppDomain.CurrentDomain.RelativeSearchPath;

					if ((searchPath == null) || (searchPath.IndexOf(location) < 0)) {
						AppDomain.CurrentDomain.AppendPrivatePath(location);
					}
					path = location + "/" + assemblyName;
				} else {
					path = assemblyName;
				}
				// For a name without .dll or .exe, the .dll file is preferred over the .exe.
				// Example: location "C:\p" and name "Foo" try "C:\p/Foo.dll", then "C:\p/Foo.exe",
				// and otherwise keep "C:\p/Foo", which then fails the existence check.
				if (! ((string) assemblyName.ToLower()).EndsWith(".dll") && ! ((string) assemblyName.ToLower()).EndsWith(".exe")) {
					if (File.Exists(path + ".dll")) {
						path = path + ".dll";
					} else if (File.Exists(path + ".exe")) {
						path = path + ".exe";
					}
				}
				if (File.Exists(path)) {
					assembly = Assembly.LoadFrom(path);
				} else {
					throw new System.Exception("File (" + path + ") does not exist.");
				}
			}
			catch (System.Exception)
			{
				throw new java.lang.IllegalStateException( "Could not load assembly (" + location + ", " + assemblyName + ").");
			}
			return assembly;
		}

        public static ProductFactory getInstance() {
            if (instance == null) {
                instance = new ProductFactory();
            }
            return instance;
        }

        /// <summary>
        /// Common data for products run outside the caller; the parent is held as a window handle
        /// converted to int.
        /// </summary>
        private abstract class NonInternal {
			public string guid;
			public string productIdentifier;
			public string productLocation;
			public int productParent;
			private ProductFactory factory;

			public abstract void setPriority(int priority);
			public abstract void kill();

			public NonInternal(ProductFactory factory, string guid, string productIdentifier, string productLocation, int productParent) {
				this.factory = factory;
				this.guid = guid;
				this.productIdentifier = productIdentifier;
				this.productLocation = productLocation;
				this.productParent = productParent;
				// Ensures a trailing backslash, so file names can be appended directly; a null
				// location would throw here.
				if (!(((string) this.productLocation).EndsWith("\\"))) {
					this.productLocation = this.productLocation + "\\";
				}
			}
        }

        /// <summary>
        /// Runs the product inside a separate AppDomain on its own background STA thread, which
        /// starts as soon as the object is constructed.
        /// </summary>
        private class Protected : NonInternal {
			private Thread thread;
			private ProductFactory factory;
			public Protected(ProductFactory factory, string guid, string productIdentifier, string productLocation, int productParent) : base(factory, guid, productIdentifier, productLocation, productParent) {
				this.factory = factory;
				this.thread = new Thread(new ThreadStart(this.start));
				this.thread.ApartmentState = ApartmentState.STA;
				this.thread.IsBackground = true;
				this.thread.Start();
			}

			/// <summary>
			/// Values 0 to 4 map from Lowest to Highest; other values leave the priority unchanged.
			/// Exceptions are swallowed, for example when the thread has already stopped.
			/// </summary>
			public override void setPriority(int priority) {
				if (this.thread != null) {
					try {
						switch (priority) {
							case 0:
								this.thread.Priority = ThreadPriority.Lowest;
								break;
							case 1:
								this.thread.Priority = ThreadPriority.BelowNormal;
								break;
							case 2:
								this.thread.Priority = ThreadPriority.Normal;
								break;
							case 3:
								this.thread.Priority = ThreadPriority.AboveNormal;
								break;
							case 4:
								this.thread.Priority = ThreadPriority.Highest;
								break;
						}
					}
					catch (System.Exception)
					{
					}
				}
			}
			
			public override void kill() {
			}

			/// <summary>
			/// Thread body: the product runs during CreateInstance, and the end is reported once
			/// that call returns or throws.
			/// </summary>
			private void start() {
				AppDomain productDomain = (AppDomain) null;
				try {
					Evidence evidence = AppDomain.CurrentDomain.Evidence;
					AppDomainSetup setup = new AppDomainSetup();
					setup.ApplicationBase = this.productLocation;
					setup.ApplicationName = this.productIdentifier;
					productDomain = AppDomain.CreateDomain(this.productIdentifier, evidence, setup);
					// These values give the code created in the new domain the guid, identifier
					// and parent handle, since it runs apart from this factory.
					productDomain.SetData("ExternalProduct_guid", (object) this.guid);
					productDomain.SetData("ExternalProduct_productIdentifier", (object) this.productIdentifier);
					productDomain.SetData("ExternalProduct_productParent", (object) new java.lang.Integer(this.productParent));
					AssemblyName executingAssemblyName = Assembly.GetExecutingAssembly().GetName();
					string fullName = executingAssemblyName.FullName;
					string productAssemblyPath = this.productLocation + Path.GetFileName(executingAssemblyName.CodeBase);
					FileVersionInfo oldAssemblyVersionInfo = FileVersionInfo.GetVersionInfo(productAssemblyPath);
					string manifestAssemblyVersion = executingAssemblyName.Version.ToString();
					string productAssemblyVersion = oldAssemblyVersionInfo.FileVersion;
					fullName = fullName.Replace("Version=" + manifestAssemblyVersion, "Version=" + productAssemblyVersion);
					productDomain.CreateInstance(fullName, java.lang.Class.FromType(typeof(ExternalProduct)).getName());
					// A creation error takes precedence over a run error; with neither, an empty
					// string is reported.
					string error = (string) productDomain.GetData("ExternalProduct_createError");
					if (error == null) {
						error = (string) productDomain.GetData("ExternalProduct_runError");
						if (error == null) {
							error = "";
						}
					}
					this.factory.productEnded(this.guid, error);
				}
				catch (System.Exception exception) {
					this.factory.productEnded(this.guid, exception.ToString());
				}
				finally {
					// Clearing the thread makes later setPriority calls do nothing; unload errors
					// are ignored so the reported result stands.
					this.thread = (Thread) null;
					if (productDomain != null) {
						try {
							AppDomain.Unload(productDomain);
						}
						catch (System.Exception) {
						}
					}
				}
			}
        }

        /// <summary>
        /// Runs the product as a separate process, started from the constructor; the listener
        /// reports when the process ends.
        /// </summary>
        private class External : NonInternal {
			private Process process;
			private string container;
			private string arguments;
			private Process.Listener listener;
			private ProductFactory factory;
			
			public External(ProductFactory factory, string guid, string productIdentifier, string productLocation, int productParent, string container, string arguments) : base(factory, guid, productIdentifier, productLocation, productParent) {
				this.factory = factory;
				this.listener = new ProcessEndedListener(this);
				this.container = container;
				this.arguments = arguments;
				this.start();
			}

			
			public override void setPriority(int priority) {
				if (this.process != null) {
					this.process.suggestPriority(priority);
				}
			}
			
			public override void kill() {
				if (this.process != null) {
					this.process.stop();
				}
			}

			private void startJava() {
				try {
					string jvm = VirtualMachine.findJVM();
					string workingDirectory = this.productLocation;
					string productArguments = this.guid + " " + this.productIdentifier + " " + com.ms.vjsharp.lang.StringImpl.valueOf(this.productParent);
					// Example: arguments "-cp lib" with guid "g", identifier "p" and parent 42
					// give "-cp lib lornevia.c4.Main g p 42".
					string commandLine = this.arguments + " lornevia.c4.Main " + productArguments;
					this.process = new Process(workingDirectory, jvm, commandLine, false, true, this.listener, false);
				}
				catch (System.Exception exception)
				{
					this.factory.productEnded(this.guid, exception.ToString());
				}
			}
			
			private void startCLR() {
				try {
					AssemblyName executingAssemblyName = Assembly.GetExecutingAssembly().GetName();
					string workingDirectory = this.productLocation;
					// Starts this program's own executable, found by file name in the product
					// folder, passing guid, identifier and parent as arguments.
					string executable = Path.GetFileName(executingAssemblyName.CodeBase);
					string productArguments = this.guid + " " + this.productIdentifier + " " + com.ms.vjsharp.lang.StringImpl.valueOf(this.productParent);
					this.process = new Process(workingDirectory, executable, productArguments, false, true, this.listener);
				}
				catch (System.Exception exception)
				{
					this.factory.productEnded(this.guid, exception.ToString());
				}
			}

			private void start()
			{
				if (VirtualMachine.isJava(container, productLocation)) {
					this.startJava();
				} else {
					this.startCLR();
				}
			}
			
			/// <summary>
			/// The default message is replaced by the first line of a temp file named after the
			/// guid, if one exists, and the file is then deleted. If reading fails, the message
			/// read so far is reported.
			/// </summary>
			private void processEnded() {
				this.process = null;
				string message = "Process exited.";
				string errorFile = Path.GetTempPath() + "\\c4-" + this.guid;
				if (File.Exists(errorFile))
				{
					try
					{
						FileStream fileStream = new FileStream(errorFile, FileMode.Open);
						StreamReader reader = new StreamReader(fileStream);
						message = reader.ReadLine();
						reader.Close();
						fileStream.Close();
						File.Delete(errorFile);
					}
					catch (System.Exception)
					{
					}
				}
				this.factory.productEnded(this.guid, message);
			}

			/// <summary>
			/// Forwards the process end notification to the owning External record.
			/// </summary>
			public class ProcessEndedListener : Process.Listener {
				private ProductFactory.External external;
				public virtual void processEnded(Process process) {
					this.external.processEnded();
				}
				public ProcessEndedListener(ProductFactory.External external) {
					this.external = external;
				}
			}
        }

		/// <summary>
		/// Base for validation listeners, carrying the product and the values needed to register it
		/// once validation completes.
		/// </summary>
		private abstract class ValidatorListener : AsyncResult.Listener {
			public Product product;
			public ProductValidator validator;
			public string identifier;
			public string guid;
			private ProductFactory factory;
			public abstract void complete(AsyncResult result);
			public ValidatorListener(ProductFactory factory, ProductValidator validator, Product product, string identifier, string guid) {
				this.factory = factory;
				this.product = product;
				this.validator = validator;
				this.identifier = identifier;
				this.guid = guid;
			}
		}
    }
}
