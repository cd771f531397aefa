namespace lornevia.application.data
{
	using System;
	using lornevia.application.core.interfaces;
	using lornevia.application.core.utilities;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.core;
	using lornevia.application.data.utilities;

	/**
	 * A <code>DataDistributor</code> distributes a <code>DataSource</code> to other <code>DataSource</code>s based on 
	 * attributes in the source. For example, a stream of <code>DicomImage</code> s can be distributed based on
	 * patient demographics resulting in a collection of <code>DataSource</code>s which each contain the images of
	 * a specific patient.
	 * <p>
	 * The distribution scheme is specified by a <code>DataSet</code> configuration model. That model is specified
	 * by the <code>DataSentry</code> on port "#ModelPort". Distribution thus becomes a data-driven process.
	 * <p>
	 * The model consists of a sequence of output definitions. Each output definition names an output pin,
	 * the input pins it draws from and the grouping criteria of its candidates. The result is a number
	 * of output <code>DataScope</code>s on port "#OutputPort", one per output pin. As the input
	 * <code>DataSource</code> changes, the output <code>DataSource</code>s are updated automatically by match.
	 * <p>
	 * Each output <code>DataScope</code> has a <code>DataViewlet</code> on "#DataSourcePort" which holds the
	 * nodes of the inputs of its output definition, and a <code>DataDistributorMatcher</code> on "#MatcherPort"
	 * which selects the nodes of the current candidate. See <code>DataScope</code>.
	 * @see DataViewlet
	 * @see lornevia.data.model.DataSentry
	 */
	public partial class DataDistributor : PortalImpl, Actor
	{
		/**
		 * Distributor for candidate selection criteria matching.
		 * <p>
		 * The matcher has the aspect <code>criteria</code>, which holds the DataSet of the
		 * attribute values to select nodes on. Also holds a number of methods for manipulating
		 * the attribute values.
		 */
		public class DataDistributorMatcher : lornevia.data.DataScope.Matcher
		{
			public DataSet criteria;

			/**
			 * Constructs a <code>DataDistributorMatcher</code> without criteria.
			 */
			public DataDistributorMatcher()
				: this(null)
			{
			}

			/**
			 * Constructs a <code>DataDistributorMatcher</code> with the specified
			 * <code>criteria</code> attributes.
			 */
			public DataDistributorMatcher(DataSet criteria)
			{
				setCriteria(criteria);
			}

			/**
			 * Specifies attribute values to select candidates on.
			 */
			public virtual void setCriteria(DataSet criteria)
			{
				this.criteria = criteria;
			}

			/**
			 * Inquires which attribute values candidates are selected on.
			 */
			public virtual DataSet getCriteria()
			{
				return criteria;
			}

			/**
			 * Identifies if a <code>DataNode</code> matches the criteria.
			 */
			public virtual bool isMatch(DataNode node)
			{
				// No criteria means nothing matches, so an output without a current candidate
				// selects no nodes.
				if (criteria == null)
				{
					return false;
				}

				java.util.Iterator it = criteria.iterator();
				while (it.hasNext())
				{
					DataAttribute a = (DataAttribute) it.next();
					// A criterion with a database null value (an attribute its group's images lack)
					// matches only a node without a value for it.
					if (a.isDBNull())
					{
						DataAttribute none = DataModelUtil.getAttributeFromImage(node, a.tag());
						if (none != null && !none.isDBNull())
						{
							return false;
						}
						continue;
					}
					// Every criterion must be present on the node with an equal value; a node
					// missing any grouping attribute is rejected.
					DataAttribute n = DataModelUtil.getAttributeFromImage(node, a.tag());
					if (n == null || !n.Equals(a))
					{
						return false;
					}
				}
				return true;
			}
		}

		/**
		 *  Port names.
		 */
		public sealed class Ports
		{
			/**
			 * Model input port.
			 */
			public const String MODEL = "#ModelPort";

			/**
			 * Input data port.
			 */
			public const String INPUT = "#InputPort";

			/**
			 * Output data ports.
			 */
			public const String OUTPUT = "#OutputPort";
		}

		/**
		 * Notification of modification of the <code>DataDistributor</code>. Only useful direct users of the
		 * <code>DataDistributor</code> as foundation. GUIs should use scope ports and <code>ToolBox</code> notification.
		 */
		public interface Listener
		{
			/**
			 * Model candidates has changed.
			 */
			void candidatesChanged(DataSet outputModel);
		}

		/**
		 * References to <code>DataDistributor</code> model management attributes.
		 */
		public sealed partial class Model
		{
			private static DataSet s_model;

			/**
			 * Output definitions sequence.
			 */
			public static readonly int output = getTag("output");

			private static int getTag(String name)
			{
				return Infoset.instance.getAttributeDefinition(name).getTag();
			}

			/**
			 * Subitem references.
			 */
			public sealed class Output
			{
				/**
				 * Attribute name.
				 */
				public static readonly String Name = Infoset.prefix + ":Output";

				/**
				 * Input pin names.
				 */
				public static readonly int inputPin = getTag("inputPin");

				/**
				 * Output pin name.
				 */
				public static readonly int outputPin = getTag("outputPin");

				/**
				 * Grouping criteria of candidates.
				 */
				public static readonly int grouping = getTag("grouping");

				/**
				 * Output aspects.
				 */
				public sealed class Aspects
				{
					/**
					 * Candidate output model aspect.
					 */
					public const int candidates = 0;
				}
			}

			/**
			 * Subitem references.
			 */
			public sealed class Grouping
			{
				/**
				 * Attribute name.
				 */
				public static readonly String Name = Infoset.prefix + ":Grouping";

				/**
				 * Grouping criteria item.
				 */
				public static readonly int groupingNames = getTag("groupingNames");
			}
		}

		/**
		 * References to <code>DataDistributor</code> infoset attributes.
		 */
		public sealed class Infoset
		{
			/**
			 * Infoset resource file name.
			 */
			private const String infosetFile = "DataDistributorInfoset.xml";

			/**
			 * Infoset name prefix.
			 */
			public const String prefix = "datadistributor";


			/**
			 * Infoset.
			 */
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(DataDistributor)), prefix, infosetFile);

			/**
			 * Ensures instance is initialized.
			 */
			public static void init()
			{
			}
		}

		private static Port.Definition[] portDefinitions = new Port.Definition[] {
			new Port.Definition(Ports.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
			new Port.Definition(Ports.INPUT, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSource)) }),
			new Port.Definition(Ports.OUTPUT, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataScope)) }) };

		/**
		 * Port listener for model connect/disconnect.
		 */
		private Portal.Listener modelPortSink;

		/**
		 * Port listener for input connect/disconnect.
		 */
		private Portal.Listener inputPortSink;

		/**
		 * Listen for data changes on input.
		 */
		private readonly DataSource.ChangeListener inputSink;

		/**
		 * Use DataSentry as qualified dataset bridge.
		 */
		private readonly DataSentry model;

		/**
		 * Single state change listener for all distributions.
		 */
		private readonly StateChangeListener modelSink;

		/**
		 * Logger instance.
		 */
		private readonly Logger logger;

		private Context context;

		/**
		 * Recursion control.
		 */
		private bool reconciling;
		private bool reconcilePending;

		/**
		 * Utility. Creates candidate criteria dataset by extracting attribute values from specified
		 * image according to the output grouping ruleset.
		 */
		public static DataSet createCriteria(DataNode image, DataSet attributes)
		{
			DataSet criteria = ContextBroker.infospace().createDataSet(Config.Element);
			java.util.ArrayList searched = new java.util.ArrayList();

			// copy all grouping attribute values to new dataset.
			java.util.Iterator it = attributes.iterator();
			while (it.hasNext())
			{
				DataAttribute grouping = (DataAttribute) it.next();
				// A grouping-names attribute lists attribute names to group on; each is resolved
				// to its tag, and unknown names are silently skipped. Any other attribute groups
				// on its own tag.
				if (grouping.tag() == Model.Grouping.groupingNames)
				{
					for (int i = 0; i < grouping.size(); i++)
					{
						AttributeDefinition aD = ContextBroker.infospace().getAttributeDefinition((String) grouping.getAt(i));
						if (aD != null)
						{
							searched.add(new java.lang.Integer(aD.getTag()));
						}
					}
				}
				else
				{
					searched.add(new java.lang.Integer(grouping.tag()));
				}
			}

			for (int i = 0; i < searched.size(); i++)
			{
				// Attributes absent from the image are set empty, so two images both missing the
				// same attribute fall into the same group, which takes no image that has it.
				DataAttribute argument = DataModelUtil.getAttributeFromImage(image, ((java.lang.Integer) searched.get(i)).intValue());
				if (argument != null)
				{
					criteria.set(argument);
				}
				else
				{
					criteria.set(ContextBroker.infospace().createDataAttribute(((java.lang.Integer) searched.get(i)).intValue()));
				}
			}

			return criteria;
		}

		/**
		 * Utility. Compares two candidate criteria datasets. They are considered not equal if they
		 * do not have the same attribute values.
		 */
		public static bool criteriaEqual(DataSet criteria1, DataSet criteria2)
		{
			// Equal size plus every tag of the first present with an equal value in the second
			// implies both hold the same tag set, given tags are unique within a dataset.
			if (criteria1.size() != criteria2.size())
			{
				return false;
			}

			java.util.Iterator it = criteria1.iterator();
			while (it.hasNext())
			{
				DataAttribute value1 = (DataAttribute) it.next();

				if (!criteria2.contains(value1.tag()))
				{
					return false;
				}
				DataAttribute value2 = criteria2.get(value1.tag());
				if (!value1.Equals(value2))
				{
					return false;
				}
			}
			return true;
		}

		public DataDistributor()
			: base(portDefinitions) 
		{
			modelPortSink = new ModelPortSink(this);
			inputPortSink = new InputPortSink(this);
			inputSink = new InputSink(this);
			model = new DataDomainSentry(new CandidateQualifier(this));
			modelSink = new ModelChangeListener(this);
			logger = Log.getLogger(this);

			logger.info("DataDistributor instantiation started.");

			// Observe when model and input are connected and disconnected.
			port(Ports.MODEL).addListener(modelPortSink);
			port(Ports.INPUT).addListener(inputPortSink);

			// Context
			context = (Context) ContextBroker.bindToObject("#ImagingContext");

			// Initiate declarations.
			reconciling = false;
			reconcilePending = false;

			// Observe state changes in output model.
			model.addListener(modelSink);

			Infoset.init();

			logger.info("DataDistributor instantiation completed.");
		}

		/**
		 * Disconnects output pins that are no longer defined in the model.
		 */
		private void trimOutputs()
		{
			Port o = port(Ports.OUTPUT);
			// Pins are copied first because disconnecting while iterating the port's own
			// collection would modify it mid-iteration.
			java.util.List outputs = new java.util.ArrayList(o.pins());
			java.util.Iterator it = outputs.iterator();
			while (it.hasNext())
			{
				Pin pin = (Pin) it.next();
				if (getOutputModelForPin(pin) == null)
				{
					o.disconnect(pin.name());
				}
			}
		}

		/**
		 * Creates output sources when new pins are introduced in the model.
		 */
		private void createOutputs()
		{
			Port o = port(Ports.OUTPUT);
			java.util.Iterator it = getOutputModels().iterator();
			while (it.hasNext())
			{
				DataSet outputModel = (DataSet) it.next();
				String pin = outputModel.getStringAt(Model.Output.outputPin, 0, "");
				if (!String.Equals(pin, "") && !o.contains(pin))
				{
					// create a candidate aspect for this output model
					outputModel.setAspect(context, 0, new OutputAspect(this, outputModel));

					// create a connecter scope
					DataScope scope = new DataScope();
					// Each output scope gets an empty viewlet and an empty matcher; updateOutputs
					// fills the viewlet and sets the criteria.
					scope.port(DataScope.SOURCE).connect("DataDistributor", new DataViewlet());
					scope.port(DataScope.MATCHER).connect("DataDistributor", new DataDistributorMatcher());
					o.connect(pin, scope);
				}
			}
		}

		/**
		 * Updates output sources when model or input is updated.
		 */
		private void updateOutputs()
		{
			Port o = port(Ports.OUTPUT);
			Port i = port(Ports.INPUT);
			java.util.Iterator it = getOutputModels().iterator();
			while (it.hasNext())
			{
				DataSet outputModel = (DataSet) it.next();
				String pin = outputModel.getStringAt(Model.Output.outputPin, 0, "");
				// Assumes createOutputs already connected a scope for this pin; an output
				// definition with an empty pin name was skipped there, so it has no pin here.
				if (String.Equals(pin, ""))
				{
					continue;
				}
				DataScope scope = (DataScope) o.pin(pin).wire();
				DataViewlet viewlet = (DataViewlet) scope.port(DataScope.SOURCE).pin(0).wire();
				String[] inputs = (String[]) outputModel.get(Model.Output.inputPin).toArray();

				// Build valid input node list on viewlet.
				java.util.List valid = new java.util.ArrayList();
				java.util.List invalid = new java.util.ArrayList();
				viewlet.beginUpdate();
				java.util.Iterator its = i.pins().iterator();
				while (its.hasNext())
				{
					Pin input = (Pin) its.next();
					// An output definition that names no input pins draws from every connected
					// input.
					bool match = inputs.Length == 0 ? true : false;
					for (int j = 0; j < inputs.Length; j++)
					{
						if (String.Equals(inputs[j], input.name()))
						{
							match = true;
							break;
						}
					}
					if (match)
					{
						java.util.Iterator itp = ((DataSource) input.wire()).content().iterator();
						while (itp.hasNext())
						{
							DataNode node = (DataNode) itp.next();
							valid.add(node);
							// Nodes already present stay in the viewlet, so only additions and
							// removals reach its listeners within the begin/end update bracket.
							if (!viewlet.contains(node))
							{
								viewlet.put(node, null);
							}
						}
					}
				}
				// A second pass finds nodes no longer supplied by any selected input; they are
				// collected first and removed together so the viewlet is not modified while its
				// content is being iterated.
				java.util.Iterator itv = viewlet.content().iterator();
				while (itv.hasNext())
				{
					DataNode node = (DataNode) itv.next();
					if (!valid.contains(node))
					{
						invalid.add(node);
					}
				}
				viewlet.remove(invalid);
				viewlet.endUpdate();

				// update candidates, and determine if candidate criteria has changed.
				OutputAspect output = (OutputAspect) outputModel.getAspect(context, 0);
				// The returned candidate is the last group first seen in the viewlet content
				// order, or null when there is no grouping or no content.
				DataScope candidate = output.updateCandidates(viewlet, outputModel);

				// grouping may have changed.
				DataDistributorMatcher scopeMatcher = (DataDistributorMatcher) scope.port(DataScope.MATCHER).pin(0).wire();
				// The output scope's matcher mirrors the current candidate's criteria; reconfigure
				// is called only when the criteria actually change, and null criteria make the
				// matcher reject every node.
				if (candidate != null)
				{
					DataDistributorMatcher candidateMatcher = (DataDistributorMatcher) candidate.port(DataScope.MATCHER).pin(0).wire();
					if (candidateMatcher.getCriteria() != null)
					{
						// Compared by attribute values, not by reference, because each candidate
						// holds its own criteria dataset.
						if (scopeMatcher.getCriteria() == null || !criteriaEqual(scopeMatcher.getCriteria(), candidateMatcher.getCriteria()))
						{
							scopeMatcher.setCriteria(candidateMatcher.getCriteria());
							scope.reconfigure();
						}
					}
					else
					{
						if (scopeMatcher.getCriteria() != null)
						{
							scopeMatcher.setCriteria(null);
							scope.reconfigure();
						}
					}
				}
				else
				{
					if (scopeMatcher.getCriteria() != null)
					{
						scopeMatcher.setCriteria(null);
						scope.reconfigure();
					}
				}
			}
		}

		/**
		 * Get all output data tree models
		 *
		 * @return List the set of output models
		 */
		private java.util.List getOutputModels()
		{
			java.util.List list = new java.util.ArrayList();
			if (getModel() != null && getModel().contains(Model.output))
			{
				SequenceAttribute a = (SequenceAttribute) getModel().get(Model.output);
				if (a != null)
				{
					java.util.Iterator it = a.iterator();
					while (it.hasNext())
					{
						DataSet d = (DataSet) it.next();
						list.add(d);
					}
				}
			}
			return list;
		}

		/**
		 * Resolve output data model for pin
		 */
		private DataSet getOutputModelForPin(Pin pin)
		{
			DataSet model = null;
			java.util.Iterator it = getOutputModels().iterator();
			// The first output definition with the pin's name wins if names repeat.
			while (it.hasNext() && model == null)
			{
				DataSet d = (DataSet) it.next();
				if (String.Equals(pin.name(), d.getStringAt(Model.Output.outputPin, 0, "")))
				{
					model = d;
				}
			}
			return model;
		}

		/**
		 * Get configuration model
		 */
		public virtual DataSet getModel()
		{
			Port p = port(Ports.MODEL);
			// Only the first pin on the model port is taken as the configuration.
			DataSet dataSet = p.count() <= 0 ? null : (DataSet) p.pin(0).wire();
			return dataSet;
		}

		/**
		 * Set configuration model
		 */
		public virtual void setModel(DataSet model)
		{
			DataSet originalModel = getModel();
			// Reconnecting the same model is skipped so port listeners do not fire and reconcile
			// runs no extra pass.
			if (originalModel == model)
			{
				return;
			}
			if (originalModel != null)
			{
				port(Ports.MODEL).disconnect(originalModel);
			}
			if (model != null)
			{
				port(Ports.MODEL).connect(model);
			}
		}

		/**
		 * Single shared <code>DataSentry</code> listener for output models.
		 */
		public class ModelChangeListener : StateChangeListener
		{
			private DataDistributor outer;

			/**
			 * Model structure has changed.
			 */
			public virtual void occurred(Object source, StateChangeEvent e)
			{
				// Any attribute change in the event triggers one reconcile; the loop stops at the
				// first to avoid repeated passes for one event.
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						outer.reconcile();
						break;
					}
				}
			}

			public ModelChangeListener(DataDistributor outer)
			{
				this.outer = outer;
			}
		}

		/**
		 * Output data source allocator
		 */
		public class OutputAspect
		{
			/**
			 * Candidate output dataset
			 */
			private DataSet outputModel;

			/**
			 * Candidate datasets
			 */
			private java.util.List candidates;

			/**
			 * Modification listeners
			 */
			private java.util.List listeners;

			private DataDistributor outer;

			/**
			 * Constructor
			 */
			public OutputAspect(DataDistributor outer, DataSet outputModel)
			{
				this.outer = outer;
				this.outputModel = outputModel;
				candidates = new java.util.ArrayList();
				listeners = new java.util.ArrayList();
			}

			/**
			 * Observe allocator modifications
			 */
			public virtual void addListener(Listener listener)
			{
				if (listener != null && !listeners.contains(listener))
				{
					listeners.add(listener);
				}
			}

			/**
			 * Ignore allocator modifications
			 */
			public virtual void removeListener(Listener listener)
			{
				if (listener != null && listeners.contains(listener))
				{
					listeners.remove(listener);
				}
			}

			/**
			 * Update list of candidates according to current output model and input model, and return the
			 * current candidate.
			 */
			public virtual DataScope updateCandidates(DataSource source, DataSet outputModel)
			{
				DataScope current = null;
				bool modified = false;
				// Without grouping criteria, all existing candidates are torn down and no
				// candidate is current.
				if (outputModel.contains(Model.Output.grouping))
				{
					DataSet candidateCriteria = outputModel.getDataSetAt(Model.Output.grouping, 0);
					java.util.List foot = new java.util.ArrayList();
					java.util.Iterator it = source.content().iterator();
					while (it.hasNext())
					{
						DataNode image = (DataNode) it.next();
						DataSet criteria = createCriteria(image, candidateCriteria);
						// Images with equal criteria values share one candidate scope, which
						// selects its images through its matcher on the shared source.
						DataScope candidate = getCandidateFromCriteria(candidates, criteria);
						if (candidate == null)
						{
							candidate = createCandidate(source, criteria);
							candidates.add(candidate);
							modified = true;
						}
						// The foot list records candidates still backed by at least one image; any
						// candidate not seen in this pass is destroyed below.
						if (!foot.contains(candidate))
						{
							foot.add(candidate);
							current = candidate;
						}
					}
					// Removal iterates over a copy because candidates is modified inside the loop.
					java.util.List remains = new java.util.ArrayList(candidates);
					java.util.Iterator its = remains.iterator();
					while (its.hasNext())
					{
						DataScope candidate = (DataScope) its.next();
						if (!foot.contains(candidate))
						{
							candidates.remove(candidate);
							destroyCandidate(candidate);
							modified = true;
						}
					}
				}
				else
				{
					if (candidates.size() > 0)
					{
						java.util.Iterator it = candidates.iterator();
						while (it.hasNext())
						{
							DataScope candidate = (DataScope) it.next();
							destroyCandidate(candidate);
						}
						modified = true;
					}
					candidates.clear();
				}
				// Listeners hear only of added or removed candidates, not of content changes
				// inside an existing group.
				if (modified)
				{
					raiseEvent();
				}
				return current;
			}

			/**
			 * Get current candidates (<code>List&lt;DataScope&gt;</code>)
			 */
			public virtual java.util.List getCandidates()
			{
				// Callers get a read-only view; the list still reflects later updates.
				return java.util.Collections.unmodifiableList(candidates);
			}

			/**
			 * Get candidate with specified selection criteria
			 */
			private DataScope getCandidateFromCriteria(java.util.List candidates, DataSet criteria)
			{
				java.util.Iterator it = candidates.iterator();
				while (it.hasNext())
				{
					DataScope candidate1 = (DataScope) it.next();
					DataSet criteria1 = ((DataDistributorMatcher) candidate1.port(DataScope.MATCHER).pin(0).wire()).getCriteria();
					if (DataDistributor.criteriaEqual(criteria, criteria1))
					{
						return candidate1;
					}
				}
				return null;
			}

			/**
			 * Create candidate distribution.
			 */
			private DataScope createCandidate(DataSource source, DataSet criteria)
			{
				DataScope candidate = new DataScope();
				DataDistributorMatcher matcher = new DataDistributorMatcher(criteria);
				candidate.port(DataScope.MATCHER).connect("DataDistributor", matcher);
				candidate.port(DataScope.SOURCE).connect("DataDistributor", source);
				return candidate;
			}

			/**
			 * Destroy candidate
			 */
			private void destroyCandidate(DataScope candidate)
			{
				candidate.port(DataScope.MATCHER).clear();
				candidate.port(DataScope.SOURCE).clear();
			}

			/**
			 * Inform listeners that distribution has been mutated.
			 */
			private void raiseEvent()
			{
				java.util.Iterator it = listeners.iterator();
				while (it.hasNext())
				{
					Listener listener = (Listener) it.next();
					listener.candidatesChanged(outputModel);
				}
			}
		}

		/**
		 * Model port sink
		 */
		public class ModelPortSink : Portal.Listener
		{
			private DataDistributor outer;

			public virtual void connected(Pin pin)
			{
				outer.logger.info("Model set.");
				DataSet m = (DataSet) pin.wire();
				if (m != null)
				{
					// The model is completed from the template before use so the output definition
					// attributes exist.
					m.complete(Model.template());
					outer.model.setDataSet(m);
					outer.reconcile();
				}
			}

			public virtual void disconnected(Pin pin)
			{
				outer.logger.info("Model unset.");
				outer.model.setDataSet(null);
				outer.reconcile();
			}

			public ModelPortSink(DataDistributor outer)
			{
				this.outer = outer;
			}
		}

		/**
		 * Input port sink
		 */
		public class InputPortSink : Portal.Listener
		{
			private DataDistributor outer;

			public virtual void connected(Pin pin)
			{
				outer.logger.info("Input set.");
				DataSource data = (DataSource) pin.wire();
				// The input listener is added on connect and removed on disconnect so a detached
				// source no longer triggers reconciles.
				data.addListener(outer.inputSink);
				outer.reconcile();
			}

			public virtual void disconnected(Pin pin)
			{
				outer.logger.info("Input unset.");
				DataSource data = (DataSource) pin.wire();
				data.removeListener(outer.inputSink);
				outer.reconcile();
			}

			public InputPortSink(DataDistributor outer)
			{
				this.outer = outer;
			}
		}

		/**
		 * Input sink
		 */
		public class InputSink : DataSource.ChangeListener
		{
			private DataDistributor outer;

			/**
			 * NodeSet or its nodes have changed.
			 */
			public virtual void occurred(DataSource source, DataSource.ChangeEvent e)
			{
				outer.reconcile();
			}

			public InputSink(DataDistributor outer)
			{
				this.outer = outer;
			}
		}

		/**
		 * Sentry qualifier
		 */
		public class CandidateQualifier : DataDomainSentry.Qualifier
		{
			private DataDistributor outer;

			/**
			 * Allow output to push modifications to structure
			 */
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}

			public CandidateQualifier(DataDistributor outer)
			{
				this.outer = outer;
			}
		}

		/**
		 * Reconcile models.
		 */
		private void reconcile()
		{
			// Re-entrant calls (listeners fired while outputs are being rebuilt) only set a flag;
			// the outer loop repeats the whole pass until no further change was requested, so
			// nested notifications never recurse into createOutputs/updateOutputs.
			if (reconciling)
			{
				reconcilePending = true;
				return;
			}
			reconciling = true;
			try
			{
			do
			{
				// Cleared before the pass so that any change signalled during this pass triggers
				// one more iteration rather than being lost.
				reconcilePending = false;
				// Nothing is built while no output pin is connected and the model defines no
				// outputs.
				if (port(Ports.OUTPUT).count() > 0 || getOutputModels().size() > 0)
				{
					// Order matters: outputs must exist before updateOutputs looks up each pin's
					// wire, and trimming runs last so pins dropped from the model are disconnected
					// after the surviving ones are refreshed.
					createOutputs();
					updateOutputs();
					trimOutputs();
				}
			}
			while (reconcilePending);
			}
			finally
			{
				reconciling = false;
			}
		}
	}
}
