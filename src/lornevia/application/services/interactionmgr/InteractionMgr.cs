/*
 * Loads interaction models and hands out Interaction objects built from them through a per-call
 * InteractionFactory. One global instance is created at type load with no config file list, and
 * the constructor first calls Infoset.init and takes a logger. A factory caches interactions by
 * name and interactors by class name, so interactions sharing a class share one interactor. It
 * also records on that interactor's model which start event belongs to which interaction. Model
 * files come from the list given to the constructor or, when that is null or empty, from a
 * space-separated preference with a built-in default.
 */
using System;
using System.Threading;



using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;

using lornevia.data.model;

using lornevia.util;

using lornevia.imaging.viewer;

namespace lornevia.application.services.interactionmgr
{	
	public partial class InteractionMgr : Service {
		private const System.String CONFIG_FILE_PREFERENCE = "InteractionModelFile";
		private const System.String CONFIG_FILE_DEFAULT = "urn:lornevia.application.services.interactionmgr.InteractionMgr/resources/lornevia.application.interactionmodel.xml";
		private lornevia.application.core.interfaces.Logger logger;
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		private System.String[] configFileList;
		private java.util.HashMap interactionToDsMap;
		private java.util.HashMap interactorConfigMap;
		/// <summary>
		/// Aspect key under which a factory stores, on each interactor's model, the map from start
		/// event to interaction name.
		/// </summary>
		public const int INTERACTION_NAME = 2468;
		private static readonly InteractionMgr globalInstance = new InteractionMgr();
		private InteractionMgr() : this((System.String[]) null) {
		}
		public InteractionMgr(System.String[] configFileList) {
			this.configFileList = null;
			interactionToDsMap = null;
			interactorConfigMap = null;
			InteractionMgr.Infoset.init();
			this.logger = Log.getLogger(this);
			this.configFileList = configFileList;
		}
		
		private static LocaleResourceManager getLrmInstance() {
			// Lazy lookup with a second null test inside the lock on the lrm array, so concurrent
			// first callers bind the locale resource manager only once.
			if (lrm[0] == null) {
				System.Object lockObject = lrm;
				System.Threading.Monitor.Enter(lockObject);
				try {
					if (lrm[0] == null) {
						lrm[0] = (LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
				finally {
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			return lrm[0];
		}
		
		public static InteractionMgr getGlobalInstance() {
			return globalInstance;
		}
		
		public virtual InteractionMgr.InteractionFactory getInteractionFactory() {
			return new InteractionMgr.InteractionFactory(this);
		}
		
		public virtual void  start() {
		}
		
		
		public virtual void  stop() {
		}
		
		private void  createModel() {
			System.String preference = Preference.getString(java.lang.Class.FromType(this.GetType()), InteractionMgr.CONFIG_FILE_PREFERENCE, InteractionMgr.CONFIG_FILE_DEFAULT);
			System.String space = " ";
			int indexOfSpace = preference.IndexOf(space);
			// Each text before a space is one model file: "a.xml b.xml" loads "a.xml" in the loop,
			// then "b.xml" after it. The test is > 0, so a space at index 0 ends the splitting and
			// the rest, leading space included, is loaded as one name. A preference with no space
			// is loaded whole.
			while (indexOfSpace > 0){
				createModel(preference.Substring(0,(indexOfSpace) - (0)));
				preference = preference.Substring(indexOfSpace + 1);
				indexOfSpace = preference.IndexOf(space);
			}
			createModel(preference);
		}
		
		private void  createModel(System.String[] configFileList) {
			if (configFileList == default(System.String[]) || configFileList.Length == 0) {
				createModel();
			}
			else {
				for (int count = 0; count < configFileList.Length; count++) {
					createModel(configFileList[count]);
				}
			}
		}
		
		private System.String getStartEvent(DataSet interactionDs) {
			System.String startEvent = null;
			if (interactionDs.contains(InteractionMgr.InteractionAttribute.enable)) {
				SequenceAttribute enableAttribute = (SequenceAttribute) interactionDs.get(InteractionMgr.InteractionAttribute.enable);
				for (int count = 0; count < enableAttribute.size(); count++) {
					DataSet enableDs = enableAttribute.get(count);
					System.String enableXpath = enableDs.getStringAt(InteractionMgr.InteractionAttribute.xpath,0);
					// The first enable entry whose xpath contains config:name='#start' supplies
					// the start event from its value. With no enable attribute or no such entry
					// the result is null.
					if (enableXpath.IndexOf("config:name='#start'") >= 0) {
						startEvent = enableDs.getStringAt(InteractionMgr.InteractionAttribute.value,0);
						break;
					}
				}
			}
			return startEvent;
		}
		
		public sealed class Infoset {
			
			public const System.String prefix = "interaction";
			/// <summary>
			/// Resolved once, when the Infoset type is initialized, by looking up the "interaction"
			/// prefix in the context broker's infospace.
			/// </summary>
			public static readonly lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix);
			public static int tag(System.String name) {
				int tag = instance.getAttributeDefinition(name).getTag();
				return tag;
			}
			
			public static void init() {
			}
		}

		public sealed class InteractionAttribute {
			
			/// <summary>
			/// Each tag is read from the interaction infoset's attribute definitions when this type
			/// is initialized. These tags key every model lookup in this file and in Interaction.
			/// </summary>
			public static readonly int interaction = Infoset.tag("interaction");
			public static readonly int interactor = Infoset.tag("interactor");
			public static readonly int enable = Infoset.tag("enable");
			public static readonly int name = Infoset.tag("name");
			public static readonly int klass = Infoset.tag("klass");
			public static readonly int xpath = Infoset.tag("xpath");
			public static readonly int value = Infoset.tag("value");
			public static readonly int disable = Infoset.tag("disable");
		}
		
		public class InteractionFactory : lornevia.data.model.Context {
			private java.util.HashMap interactionsMap;
			private java.util.HashMap interactors;
			private InteractionMgr manager;
			public InteractionFactory(InteractionMgr manager) {
				// The manager is stored before the null check, but a null manager still makes
				// construction throw.
				this.manager = manager;
				if (manager == null) {
					throw new java.lang.NullPointerException();
				}
				interactionsMap = new java.util.HashMap();
				interactors = new java.util.HashMap();
			}

			/// <summary>
			/// The named interaction, made the first time it is asked for; null for a name that no
			/// model lists. Interactions of one class share one interactor, configured from the
			/// model, whose bindings (aspect INTERACTION_NAME in this context) map each
			/// interaction's start event to its name.
			/// </summary>
			public virtual Interaction getInteraction(System.String name) {
				Interaction interaction = (Interaction) interactionsMap.get(name);
				if (interaction != null) {
					return interaction;
				}
				DataSet interactionDs = manager.getInteractionModel(name);
				if (interactionDs == null) {
					return null;
				}
				System.String klass = interactionDs.getStringAt(InteractionMgr.InteractionAttribute.klass, 0);
				KernelInteractor interactor = (KernelInteractor) interactors.get(klass);
				if (interactor == null) {
					// The interactor is created from the class name only on the first request for
					// that class in this factory, then reused for later interactions of the class.
					interactor = (KernelInteractor) lornevia.util.Platform.getClass(klass).newInstance();
					DataSet config = manager.getInteractorConfig(klass);
					if (config != null) {
						// The interactor receives config.copy(), not the manager's config object
						// itself. With no config the interactor's model is left as it is, and the
						// bindings below are skipped if that model is null.
						interactor.setModel((DataSet) config.copy());
					}
					interactors.put(klass, interactor);
				}
				System.String start = manager.getStartEvent(interactionDs);
				if (start != null && interactor.getModel() != null) {
					DataSet.ContextAspects aspects = interactor.getModel().aspects(this);
					java.util.HashMap bindings = (java.util.HashMap) aspects.get(INTERACTION_NAME);
					if (bindings == null) {
						bindings = new java.util.HashMap();
					}
					// Bindings accumulate per interactor model: two interactions of one class with
					// start events "s1" and "s2" give {s1: first name, s2: second name}. A
					// repeated start event is overwritten by the later name.
					bindings.put(start, name);
					aspects.set(INTERACTION_NAME, bindings);
				}
				// Each Interaction is made once per name per factory. Separate factories from
				// getInteractionFactory keep separate caches and separate interactors.
				interaction = new Interaction(interactor, interactionDs);
				interactionsMap.put(name, interaction);
				return interaction;
			}
		}
	}
}
