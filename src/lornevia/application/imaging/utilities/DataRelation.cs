using System;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data.utilities;
namespace lornevia.application.imaging.utilities
{
    ///<summary>
    /// A component that represents a datarelation.
    ///</summary>
    public partial class DataRelation : PortalImpl, Actor
    {
        /// <summary>
        /// The ID of the model portal.
        /// </summary>
        public const string MODEL = "#ModelPort";
        /// <summary>
        /// The ID of the data portal.
        /// </summary>
        public const string DATA = "#DataPort";
        /// <summary>
        /// Namespace prefix for "DataRelation" infoset.
        /// <para>
        /// This infoset represents a relation to be defined between datasets.
        /// </para> 
        /// </summary>
        public sealed class Infoset
        {
            /// <summary>
            /// The "DataRelation" infoset prefix.
            /// </summary>
            public const string prefix = "datarelation";

            public static void init()
            {
            }
        }
        /// <summary>
        /// Model class for "datarelation:Relation" dataset.
        /// <para>
        ///  Contains information about the relation to be applied between
        /// datasets.
        /// </para>
        /// <para>
        ///  The 'name' is a string identifier for the relation.
        /// </para>
        /// <para>
        ///  The 'type' is a string identifier for the type of the relation.
        /// </para>
        /// <para>
        ///  The 'xpath' is a sequence of xpaths to the requested attributes.
        /// </para>
        /// <para>
        ///  The 'enabled' flag indicates whether this relation is active (if
        /// the flag is false, the relation will be ignored).
        /// </para>
        /// <para>
        ///  The 'operation' specifies the operation used to maintain the
        /// relation.
        /// </para>
        /// <para>
        ///  The 'reference' is an optional entry that specifies a dataset
        /// reference against which all other data in the hierarchy are positioned.
        /// </para>
        /// <para>
        ///  The 'activation' is a sequence of validf activation object for this
        /// relation.
        /// </para> 
        /// </summary>
        public sealed class Model
        {
            /// <summary>
            /// Dataset ID for "Relation" model.
            /// </summary>
            public const int relation = 0x65091151;
            /// <summary>
            /// The model for the "Relation" dataset.
            /// <para>
            ///  Contains information about the relation to be applied between
            /// datasets.
            /// </para>
            /// <para>
            ///  The 'name' is a string identifier for the relation.
            /// </para>
            /// <para>
            ///  The 'type' is a string identifier for the type of the relation.
            /// </para>
            /// <para>
            ///  The 'xpath' is a sequence of xpaths to the requested attributes.
            /// </para>
            /// <para>
            ///  The 'enabled' flag indicates whether this relation is active (if
            /// the flag is false, the relation will be ignored).
            /// </para>
            /// <para>
            ///  The 'operation' specifies the operation used to maintain the
            /// relation.
            /// </para>
            /// <para>
            ///  The 'reference' is an optional entry that specifies a dataset
            /// reference against which all other data in the hierarchy are positioned.
            /// </para>
            /// <para>
            ///  The 'activation' is a sequence of validf activation object for this
            /// relation.
            /// </para>
            ///</summary>
            public sealed class Relation
            {
                /// <summary>
                /// Dataset name for "Relation" model.
                /// </summary>
                public const string Name = "datarelation:Relation";
                /// <summary>
                /// Dataset ID for "name" model.
                /// </summary>
                public const int name = 0x65091152;
                /// <summary>
                /// Dataset ID for "type" model.
                /// </summary>
                public const int type = 0x65091153;
                /// <summary>
                /// Dataset ID for "xpath" model.
                /// </summary>
                public const int xpath = 0x65091154;
                /// <summary>
                /// Dataset ID for "enabled" model.
                /// </summary>
                public const int enabled = 0x65091155;
                /// <summary>
                /// Dataset ID for "operation" model.
                /// </summary>
                public const int operation = 0x65091156;
                /// <summary>
                /// Dataset ID for "reference" model.
                /// </summary>
                public const int reference = 0x65091157;
                /// <summary>
                /// Dataset ID for "activation" model.
                /// </summary>
                public const int activation = 0x65091158;
                /// <summary>
                /// Contants for "Operations" type for the "operation" Attribute in
                /// the "DataRelation" Component. 
                /// </summary>
                public sealed class Operations
                {
                    /// <summary>
                    /// "Copy" Attribute value domain term.
                    /// </summary>
                    public const string Copy = "COPY";
                    /// <summary>
                    /// "Translate" Attribute value domain term.
                    /// </summary>
                    public const string Translate = "TRANSLATE";
                    /// <summary>
                    /// "Rotation" Attribute value domain term.
                    /// </summary>
                    public const string Rotation = "ROTATION";
                    /// <summary>
                    /// "DisplayedArea" Attribute value domain term.
                    /// </summary>
                    public const string DisplayedArea = "DISPLAYEDAREA";
                }
                /// <summary>
                /// Contants for "Types" type for the "type" Attribute in the
                /// "DataRelation" Component. 
                /// </summary>
                public sealed class Types
                {
                    /// <summary>
                    /// "Default" Attribute value domain term.
                    /// </summary>
                    public const string Default = "DEFAULT";
                    /// <summary>
                    /// "Presentation" Attribute value domain term.
                    /// </summary>
                    public const string Presentation = "PRESENTATION";
                }
                /// <summary>
                /// Model class for "datarelation:Activation" dataset.
                /// <para>
                ///  Contains information about the activation of a DataRelation.
                /// </para>
                /// <para>
                ///  The 'name' is a unique identifier of the activation among the set
                /// of activations.
                /// </para>
                /// <para>
                ///  The 'enabled' flag specifies whether this activation is active,
                ///  the 'pin' attribute allows to explicitly specify the DataSources
                /// involved in an activation.
                /// </para>
                /// <para>
                ///  The 'point' attribute contains a number of integer indices into
                /// the collection of images of the DataSources involved in the
                ///  activation. If the list is left empty, all images are used.
                /// </para> 
                /// </summary>
                public sealed class Activation
                {
                    /// <summary>
                    /// Dataset name for "Activation" model.
                    /// </summary>
                    public const string Name = "datarelation:Activation";
                    /// <summary>
                    /// Dataset ID for "name" model.
                    /// </summary>
                    public const int name = 0x65091152;
                    /// <summary>
                    /// Dataset ID for "enabled" model.
                    /// </summary>
                    public const int enabled = 0x65091155;
                    /// <summary>
                    /// Dataset ID for "pin" model.
                    /// </summary>
                    public const int pin = 0x65091159;
                    /// <summary>
                    /// Dataset ID for "point" model.
                    /// </summary>
                    public const int point = 0x6509115A;
                    /// <summary>
                    /// Dataset ID for "factor" model.
                    /// </summary>
                    public const int factor = 0x6509115B;
                }
            }
        }
        /// <summary>
        /// Port pin listener responsible for model portal connect/disconnect events.
        /// </summary>
        private Portal.Listener   modelPortSink;
        /// <summary>
        /// The model relation.
        /// </summary>
        private readonly DataSentry model;
        /// <summary>
        /// State change listener for the model.
        /// </summary>
        private readonly StateChangeListener modelSink;
        /// <summary>
        /// Port pin listener responsible for data portal connect/disconnect events.
        /// </summary>
        private Portal.Listener   dataPortSink;

        /// <summary>
        /// Connects a particular wire. This includes creating any Operands that
        /// originate from that wire, and connecting any events from it (if it is
        /// a data view, for instance, there may be a need to recompute any
        /// dependent data).
        /// </summary>
        public virtual void  wireConnected(Object wire)
        {
            Pin pin = null;
            java.util.Iterator e = port(DATA).pins().iterator();
            while (e.hasNext())
            {
                Pin candidate = (Pin) e.next();
                if (candidate.wire() == wire)
                {
                    pin = candidate;
                    break;
                }
            }
            // A wire that is not on the data port is rejected, because no pin name is then
            // available to filter activations by.
            if (pin == null)
            {
                throw new AppIllegalArgumentException("Specified wire could not be found in connected().");
            }
            // Every activation in the model is tried, but the pin filter limits the matches to
            // datasets reached through the pin of this wire.
            DataSet[] activations = getActivations(null);
            for (int index = 0; index < activations.Length; index++)
            {
                System.Collections.IDictionary d = getDataSets(activations[index], pin.name());
                // We only want to do Presentation State re-sync, and copying of
                // starting location once. After that its in the DataView.
                bool first = getReferenceOperand(getRelation(activations[index])) == null;
                System.Collections.IDictionaryEnumerator enumerator = d.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    initializeOperand(activations[index], (DataSet) enumerator.Entry.Key, (DataView) enumerator.Entry.Value, first);
                    first = false;
                }
            }
            // Only DataViews are watched for content changes. Such a change is handled by
            // disconnecting and reconnecting the view, so its operands are rebuilt.
            if (wire is DataView)
            {
                ((DataSource) wire).addListener(dataViewSink);
            }
        }

        /// <summary>
        /// Disconnects operands based on the specified wire.
        /// </summary>
        public virtual void  wireDisconnected(Object wire)
        {
            clearOperandsForConnection(wire);
            if (wire is DataView)
            {
                ((DataSource) wire).removeListener(dataViewSink);
            }
        }

        /// <summary>
        /// Retrieves an array of the valid relations in the model.
        /// </summary>
        private DataSet[] getRelations()
        {
            DataSet[] relations = new DataSet[0];
            if (getModel() != null)
            {
                SequenceAttribute attributesrelation = (SequenceAttribute) getModel().get(Model.relation);
                if (attributesrelation != null && attributesrelation.size() > 0)
                {
                    relations = new DataSet[attributesrelation.size()];
                    for (int i = 0; i < attributesrelation.size(); i++)
                    {
                        relations[i] = attributesrelation.get(i);
                    }
                }
            }
            return relations;
        }


        /// <summary>
        /// Retrieves an array the valid activations under the specified relation.
        /// </summary>
        private DataSet[] getActivations(DataSet relation)
        {
            DataSet[] relations;
            if (relation == null)
            {
                relations = getRelations();
            }
            else
            {
                relations = new DataSet[]{relation};
            }
            System.Collections.ArrayList activations = new System.Collections.ArrayList();
            for (int i = 0; i < relations.Length; i++)
            {
                SequenceAttribute sa = (SequenceAttribute) relations[i].get(Model.Relation.activation);
                if (sa != null)
                {
                    for (int j = 0; j < sa.size(); j++)
                    {
                        activations.Add(sa.get(j));
                    }
                }
            }
            return (DataSet[]) activations.ToArray(typeof(DataSet));
        }


        /// <summary>
        /// Retrieves the activation in the scope of the specified relation (or
        /// in the entire model, if the relation is null) with the specified
        /// name.
        /// </summary>
        private DataSet getActivation(String name, DataSet relation)
        {
            DataSet[] activations = getActivations(relation);
            for (int i = 0; i < activations.Length; i++)
            {
                if (activations[i].getStringAt(Model.Relation.name, 0, "").Equals(name))
                {
                    return activations[i];
                }
            }
            return null;
        }


        /// <summary>
        /// Retrieves the known Operands for the specified relation object.
        /// </summary>
        private Operand[] getOperands(DataSet dataset)
        {
            java.util.List operands = new java.util.ArrayList();
            if (relationToOperands.containsKey(dataset))
            {
                operands = (java.util.List) relationToOperands.get(dataset);
            }
            else if (dataset != null)
            {
                // For an activation that is not itself a key, the operands of its owning relation
                // are filtered by activation. A null or unknown dataset gives an empty array.
                Operand[] ops3 = getOperands(getRelation(dataset));
                for (int i = 0; i < ops3.Length; i++)
                {
                    if (ops3[i].getActivation() == dataset)
                    {
                        operands.add(ops3[i]);
                    }
                }
            }
            return (Operand[]) operands.toArray(new Operand[0]);
        }


        /// <summary>
        /// Updates the list of Operands to reflect changes in the list of
        /// relations in the model.
        /// </summary>
        private void  updateRelations()
        {
            DataSet[] rels = getRelations();
            // The key set is copied before relationToOperands is changed in the loop, and it also
            // records which relations already existed before new ones are initialized.
            java.util.Set keys = new java.util.HashSet(relationToOperands.keySet());
            java.util.Iterator enumerator = keys.iterator();
            while (enumerator.hasNext())
            {
                DataSet current = (DataSet) enumerator.next();
                bool found = false;
                for (int i = 0; i < rels.Length; i++)
                {
                    if (current == rels[i])
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    clearOperandsForRelation(current);
                    relationToOperands.remove(current);
                }
            }
            for (int i = 0; i < rels.Length; i++)
            {
                DataSet current = rels[i];
                // Only relations that were not known before are initialized. Existing relations
                // keep their operands.
                if (!keys.contains(current))
                {
                    initializeRelation(current);
                }
            }
        }


        /// <summary>
        /// Updates the list of Operands to reflect changes in the list of
        /// activations in the model.
        /// </summary>
        private void  updateActivations(DataSet relation)
        {
            DataSet[] activations = getActivations(relation);
            DataSet defaultActivation = getActivation(DEFAULT_ACTIVATION_NAME, relation);
            // The generated default activation exists only while there are no explicit
            // activations. Once another activation is present, the default and its operands are
            // removed.
            bool removeDefault = (defaultActivation != null && activations.Length > 1);
            java.util.List ops = (java.util.List) relationToOperands.get(relation);
            // The loop iterates over a copy so that ops can be changed during it.
            java.util.List ops2 = new java.util.ArrayList(ops);
            java.util.Iterator enumerator = ops2.iterator();
            while (enumerator.hasNext())
            {
                Operand o = (Operand) enumerator.next();
                DataSet ds = o.getActivation();
                bool found = false;
                for (int i = 0; i < activations.Length; i++)
                {
                    if (ds == activations[i])
                    {
                        found = true;
                        break;
                    }
                }
                if (!found || (removeDefault && ds == defaultActivation))
                {
                    o.release();
                    ops.remove(o);
                }
            }
            if (removeDefault)
            {
                relation.remove(Model.Relation.activation, defaultActivation);
            }
            for (int i = 0; i < activations.Length; i++)
            {
                DataSet ds = activations[i];
                bool found = false;
                java.util.Iterator operands_enumerator = ops.iterator();
                while (operands_enumerator.hasNext())
                {
                    Operand o = (Operand) operands_enumerator.next();
                    if (ds == o.getActivation())
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // The default activation is not re-initialized in the same pass in which it is
                    // being removed.
                    if (!removeDefault || ds != defaultActivation)
                    {
                        initializeActivation(ds);
                    }
                }
            }
        }


        /// <summary>
        /// Updates a particular Operand based on the "enabled" flag on the
        /// Operand.
        /// </summary>
        private void  updateEnabled(DataSet dataset)
        {
            Operand[] operands = getOperands(dataset);
            for (int i = 0; i < operands.Length; i++)
            {
                applyToSingle(operands[i]);
            }
        }

        /// <summary>
        /// Completely re-initializes all known state ont the basis of the
        /// information currently in the model.
        /// </summary>
        private void  initializeAllRelations()
        {
            logger.debug("initializeAll() called.");
            DataSet[] relations = getRelations();
            // Operands from a previous model are cleared first, also when the model is empty.
            clearOperands();
            if (relations.Length == 0)
            {
                logger.debug("initializeAll() has no relations to initialize.");
                return ;
            }
            logger.debug(relations.Length + " relations to initialize.");
            for (int i = 0; i < relations.Length; i++)
            {
                logger.debug("Initializing relation " + i);
                initializeRelation(relations[i]);
            }
        }

        /// <summary>
        /// Initializes all known Operand based on the state of the specified
        /// relation.
        /// </summary>
        private void  initializeRelation(DataSet relation)
        {
            if (relation == null)
            {
                logger.warning("initializeRelation() called with null relation.");
                return ;
            }
            clearOperandsForRelation(relation);
            String relationName = relation.getStringAt(Model.Relation.name, 0, "");
            // A relation without a name gets no entry in relationToOperands, so later lookups for
            // its activations find no operand list.
            if (relationName.Equals(""))
            {
                logger.warning("Relation has no name, ignoring.");
                return ;
            }
            logger.debug("Initializing relation " + relationName + ".");
            // The entry must exist before initializeAllActivations runs, because initializeOperand
            // skips a relation that has none.
            relationToOperands.put(relation, new java.util.ArrayList());
            initializeAllActivations(relation);
        }

        /// <summary>
        /// Initializes all known Operand in the scope of the specified
        /// relation.
        /// </summary>
        private void  initializeAllActivations(DataSet relation)
        {
            if (relation == null)
            {
                logger.warning("initializeAllActivations() called with null relation.");
                return ;
            }
            clearOperandsForRelation(relation);
            DataSet[] activations = getActivations(relation);
            // With no explicit activation, a default one named DEFAULT_ACTIVATION_NAME is added to
            // the model. It has no pin and no points, so it matches every connected image.
            if (activations.Length == 0)
            {
                logger.debug("No activations specified, using all connected data.");
                DataSet activation = ContextBroker.infospace().createDataSet("datarelation:Activation");
                activation.setAt(Model.Relation.name, 0, DEFAULT_ACTIVATION_NAME);
                relation.add(Model.Relation.activation, activation);
                initializeActivation(activation);
                return ;
            }
            logger.debug(activations.Length + " activations to initialize.");
            for (int i = 0; i < activations.Length; i++)
            {
                logger.debug("Initializing activation " + i);
                initializeActivation(activations[i]);
            }
        }

        /// <summary>
        /// Initializes all Operand for a specified Activation information set.
        /// </summary>
        private void  initializeActivation(DataSet activation)
        {
            if (activation == null)
            {
                logger.warning("initializeActivation() called with null activation.");
                return ;
            }
            clearOperandsForActivation(activation);
            System.Collections.IDictionary datasets = getDataSets(activation, null);
            if (datasets.Count == 0)
            {
                logger.debug("no datasets for activation.");
                return ;
            }
            logger.debug("Found [" + datasets.Count + "] matching datasets for activation.");
            // We only want to do Presentation State re-sync, and copying of
            // starting location once. After that its in the DataView.
            bool first = true;
            System.Collections.IDictionaryEnumerator enumerator = datasets.GetEnumerator();
            while (enumerator.MoveNext())
            {
                initializeOperand(activation, (DataSet) enumerator.Entry.Key, (DataView) enumerator.Entry.Value, first);
                first = false;
            }
        }

        /// <summary>
        /// Initializes and applies a single Operand based on the specified
        /// parameters.
        /// </summary>
        private void  initializeOperand(DataSet activation, DataSet dataset, DataView dataview, bool first)
        {
            DataSet relation = getRelation(activation);
            if (relation == null)
            {
                logger.warning("initializeOperand() could not find relation for activation.");
                return ;
            }
            if (!relationToOperands.containsKey(relation))
            {
                logger.warning("initializeOperand() found no operand list for relation.");
                return ;
            }
            String key = relation.getStringAt(Model.Relation.operation, 0, "");
            if (key.Equals(""))
            {
                logger.warning("initializeOperand() could not retrieve operation for relation.");
                return ;
            }
            DataOperation operation = getDataOperation(key);
            if (operation == null)
            {
                logger.warning("initializeOperand() encountered invalid operation [" + key + "] for relation.");
                return ;
            }
            // Each xpath has to select exactly one attribute. If it does not, the dataset gets
            // no operand, since the operations read every slot of attributes.
            String[] xpaths = (String[]) relation.get(Model.Relation.xpath).toArray();
            if (xpaths == null || xpaths.Length == 0)
            {
                logger.warning("initializeOperand() found no xpaths specified for relation.");
                return ;
            }
            logger.debug("[" + xpaths.Length + "] XPaths in relation.");
            DataAttribute[] attributes = new DataAttribute[xpaths.Length];
            for (int i = 0; i < xpaths.Length; i++)
            {
                String xpath = xpaths[i];
                DataEntity[] nodes = dataset.select(xpath);
                if (nodes != null)
                {
                    if (nodes.Length != 1)
                    {
                        logger.warning("The xpath [" + xpath + "] returned [" + nodes.Length + "] attributes, ignoring.");
                    }
                    else if (!(nodes[0] is DataAttribute))
                    {
                        logger.warning("The xpath [" + xpath + "] did not return an attribute.");
                    }
                    else
                    {
                        attributes[i] = (DataAttribute) nodes[0];
                    }
                }
                if (attributes[i] == null)
                {
                    return ;
                }
            }
            // Only the first dataset of a reference activation becomes the reference operand. This
            // keeps a relation to a single reference even when that activation matches several
            // images.
            Operand operand = new Operand(this, dataset, dataview, activation, isReference(activation) && first, attributes, operation);
            ((java.util.List) relationToOperands.get(relation)).add(operand);
            // A reference pushes its values to all operands, and any other operand pulls its
            // values from the current source.
            if (operand.isReference())
            {
                applyToAll(operand);
            }
            else
            {
                applyToSingle(operand);
            }
        }

        /// <summary>
        /// Retrieves the relation that holds the specified activation.
        /// </summary>
        private DataSet getRelation(DataSet activation)
        {
            if (getModel() != null && activation != null)
            {
                SequenceAttribute sa = (SequenceAttribute) getModel().get(Model.relation);
                if (sa != null)
                {
                    for (int i = 0; i < sa.size(); i++)
                    {
                        DataSet relation = sa.get(i);
                        SequenceAttribute acts = (SequenceAttribute) relation.get(Model.Relation.activation);
                        if (acts != null)
                        {
                            for (int j = 0; j < acts.size(); j++)
                            {
                                // Activations are compared by reference, not by name.
                                DataSet act = acts.get(j);
                                if (act == activation)
                                {
                                    return relation;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Retrieves true if the specified activation is a reference activation,
        /// false otherwise.
        /// </summary>
        private bool isReference(DataSet activation)
        {
            if (activation != null)
            {
                DataSet relation = getRelation(activation);
                if (relation != null)
                {
                    System.String refName = relation.getStringAt(Model.Relation.reference, 0, "");
                    System.String actName = activation.getStringAt(Model.Relation.name, 0, "");
                    // An empty reference name never matches, so an activation without a name
                    // cannot be the reference.
                    if (!refName.Equals("") && refName.Equals(actName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Finds the DataSets (and DataViews, if relevant) for the specified
        /// activation. If a pin filter is specified, only that Pin will be
        /// inspected. 
        /// </summary>
        private System.Collections.IDictionary getDataSets(DataSet activation, String pinFilter)
        {
            System.Collections.IDictionary list = new System.Collections.Hashtable();
            if (activation == null)
            {
                logger.warning("getDataSets() called with null activation.");
                return list;
            }
            DataSet relation = getRelation(activation);
            if (relation == null)
            {
                logger.warning("getDataSets() could not find relation for activation.");
                return list;
            }
            // A pin on the activation limits it to that pin. If the caller's pinFilter names a
            // different pin, there is no match at all.
            String filter = activation.getStringAt(Model.Relation.Activation.pin, 0, "");
            int[] points = new int[]{};
            if (activation.contains(Model.Relation.Activation.point))
            {
                DataAttribute da = activation.get(Model.Relation.Activation.point);
                points = (int[]) da.toArray(new int[]{});
            }
            // Resolve our data providers
            System.Object[] objects = null;
            if (filter.Equals(""))
            {
                System.Collections.ArrayList l = new System.Collections.ArrayList();
                for (int i = 0; i < port(DATA).count(); i++)
                {
                    if (pinFilter == null || pinFilter.Equals("") || pinFilter.Equals(port(DATA).pin(i).name()))
                    {
                        l.Add(port(DATA).pin(i).wire());
                    }
                }
                objects = l.ToArray();
            }
            else if (pinFilter != null && !pinFilter.Equals("") && !pinFilter.Equals(filter))
            {
                objects = new System.Object[]{};
            }
            else if (port(DATA).contains(filter))
            {
                objects = new System.Object[]{port(DATA).pin(filter).wire()};
            }
            else
            {
                objects = new System.Object[]{};
            }
            // A relation of type DEFAULT links image nodes and PRESENTATION links presentation
            // nodes. Plain DataSets do not fit PRESENTATION and are skipped.
            String type = relation.getStringAt(Model.Relation.type, 0, "DEFAULT");
            for (int i = 0; i < objects.Length; i++)
            {
                System.Object wire = objects[i];
                if (wire is DataSet)
                {
                    if (type.Equals("PRESENTATION"))
                    {
                        logger.warning("DataSet found in relation specified as using Presentation State, ignoring.");
                        continue;
                    }
                    if (points.Length > 0)
                    {
                        logger.warning("Point specified when dataset found for relation, ignoring.");
                    }
                    // A DataSet wire is its own operand with no view, and any points are ignored
                    // for it.
                    list[wire] = null;
                    continue;
                }
                if (wire is DataView)
                {
                    DataView view = (DataView) wire;
                    // Only views with at least one dimension are used. Without points, every index
                    // along dimension 0 is taken.
                    if (view.rank() > 0)
                    {
                        if (points.Length == 0)
                        {
                            for (int j = 0; j < view.length(0); j++)
                            {
                                DataNode node = null;
                                if (type.Equals("PRESENTATION"))
                                {
                                    node = view.presentation(new DataPoint(j));
                                }
                                else
                                {
                                    // DEFAULT
                                    node = view.image(new DataPoint(j));
                                }
                                if (node != null)
                                {
                                    list[node] = view;
                                }
                            }
                            continue;
                        }
                        for (int j = 0; j < points.Length; j++)
                        {
                            // A point at or beyond the view length is skipped. Negative points are
                            // not filtered out here.
                            if (view.length(0) > points[j])
                            {
                                DataNode node = null;
                                if (type.Equals("PRESENTATION"))
                                {
                                    node = view.presentation(new DataPoint(points[j]));
                                }
                                else
                                {
                                    // DEFAULT
                                    node = view.image(new DataPoint(points[j]));
                                }
                                if (node != null)
                                {
                                    list[node] = view;
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Clears all known Operands.
        /// </summary>
        private void  clearOperands()
        {
            java.util.Iterator operands_enumerator = relationToOperands.values().iterator();
            while (operands_enumerator.hasNext())
            {
                java.util.List ops = (java.util.List) operands_enumerator.next();
                releaseOperands(ops);
                ops.clear();
            }
            relationToOperands.clear();
        }

        /// <summary>
        /// Detaches the attribute listeners of the specified Operands.
        /// </summary>
        private void  releaseOperands(java.util.List ops)
        {
            java.util.Iterator e = ops.iterator();
            while (e.hasNext())
            {
                ((Operand) e.next()).release();
            }
        }

        /// <summary>
        /// Clears all known Operands for the specified relation.
        /// </summary>
        private void  clearOperandsForRelation(DataSet relation)
        {
            if (relationToOperands.containsKey(relation))
            {
                java.util.List v = (java.util.List) relationToOperands.get(relation);
                releaseOperands(v);
                v.clear();
            }
        }

        /// <summary>
        /// Clears all known Operands for the specified activation.
        /// </summary>
        private void  clearOperandsForActivation(DataSet activation)
        {
            // This assumes the activation belongs to a relation that has an operand list. If not,
            // v is null.
            java.util.List v = (java.util.List) relationToOperands.get(getRelation(activation));
            java.util.Iterator e = new java.util.ArrayList(v).iterator();
            while (e.hasNext())
            {
                Operand o = (Operand) e.next();
                if (o.getActivation() == activation)
                {
                    o.release();
                    v.remove(o);
                }
            }
        }

        /// <summary>
        /// Clears all known Operands that were connected by (based on) the
        /// specified wire.
        /// </summary>
        private void  clearOperandsForConnection(Object wire)
        {
            java.util.Iterator e = relationToOperands.values().iterator();
            while (e.hasNext())
            {
                java.util.List v = (java.util.List) e.next();
                // A copy of each list is iterated so that removals do not disturb the iteration.
                java.util.Iterator e2 = new java.util.ArrayList(v).iterator();
                while (e2.hasNext())
                {
                    Operand o = (Operand) e2.next();
                    if (o.getDataSet() == wire || o.getDataView() == wire)
                    {
                        o.release();
                        v.remove(o);
                    }
                }
            }
        }

        private void  applyToAll(Operand operand)
        {
            if (operand == null)
            {
                logger.warning("applyToAll() called with null operand.");
                return ;
            }
            DataSet relation = getRelation(operand.getActivation());
            if (relation == null)
            {
                logger.warning("applyToAll() could not find relation for operand.");
                return ;
            }
            java.util.List operands = (java.util.List) relationToOperands.get(relation);
            Operand reference = getReferenceOperand(relation);
            // When the relation names a reference and the changed operand is not the reference,
            // the changed values are first pushed into the reference, and from there out to every
            // other operand.
            if (relationUsesReference(relation) && reference != null && ((System.Object) reference != (System.Object) operand))
            {
                reference.apply(operand);
            }
            // Without a reference, the changed operand itself acts as the source for the rest of
            // the relation.
            if (!relationUsesReference(relation) || reference == null)
            {
                reference = operand;
            }
            java.util.Iterator enumerator = operands.iterator();
            while (enumerator.hasNext())
            {
                Operand candidate = (Operand) enumerator.next();
                // The changed operand and the source are skipped, so neither is overwritten by
                // values that were just derived from it.
                if (((System.Object) candidate != (System.Object) operand) && ((System.Object) candidate != (System.Object) reference))
                {
                    candidate.apply(reference);
                }
            }
        }


        private void  applyToActivation(DataSet activation)
        {
            java.util.List operands = (java.util.List) relationToOperands.get(getRelation(activation));
            java.util.Iterator e = operands.iterator();
            while (e.hasNext())
            {
                Operand candidate = (Operand) e.next();
                if (candidate.getActivation() == activation)
                {
                    applyToSingle(candidate);
                }
            }
        }

        private void  applyToSingle(Operand operand)
        {
            if (operand == null)
            {
                logger.warning("applyToSingle() called with null operand.");
                return ;
            }
            DataSet relation = getRelation(operand.getActivation());
            if (relation == null)
            {
                logger.warning("applyToSingle() could not find relation for operand.");
                return ;
            }
            // Without a reference, the first operand in the relation's list is the source. This
            // depends on insertion order, so the first operand initialized for an activation
            // decides the starting values.
            Operand origin = null;
            if (relationUsesReference(relation))
            {
                origin = getReferenceOperand(relation);
            }
            else
            {
                java.util.List operands = (java.util.List) relationToOperands.get(relation);
                if (operands.size() > 0)
                {
                    origin = (Operand) operands.get(0);
                }
            }
            if (origin == null)
            {
                logger.warning("applyToSingle() could not find source operand.");
                return ;
            }
            // An operand never applies to itself. If it is the only operand or the reference,
            // nothing happens.
            if ((System.Object) origin == (System.Object) operand)
            {
                logger.debug("applyToSingle() has not other operand to use.");
                return ;
            }
            operand.apply(origin);
        }

        private bool relationUsesReference(DataSet relation)
        {
            if (relation != null && !relation.getStringAt(Model.Relation.reference, 0, "").Equals(""))
            {
                return true;
            }
            return false;
        }

        private Operand getReferenceOperand(DataSet relation)
        {
            if (relation != null)
            {
                java.util.List operands = (java.util.List) relationToOperands.get(relation);
                if (operands != null)
                {
                    java.util.Iterator e = operands.iterator();
                    while (e.hasNext())
                    {
                        Operand o = (Operand) e.next();
                        if (o.isReference())
                        {
                            return o;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Retrieve the connected model.
        /// </summary>
        public virtual DataSet getModel()
        {
            Port p = port(MODEL);
            // Only the first pin of the model port counts as the model.
            DataSet ds = p.count() <= 0 ? null : (DataSet) p.pin(0).wire();
            return ds;
        }


        /// <summary>
        /// Connect to the specified model.
        /// </summary>
        public virtual void  setModel(DataSet model)
        {

            DataSet ds = getModel();
            // The same model is not reconnected, so its listeners do not fire again.
            if (ds == model)
            {
                return ;
            }
            if (ds != null)
            {
                port(MODEL).disconnect(ds);
            }
            if (model != null)
            {
                port(MODEL).connect(model);
            }
        }

        /// <summary>
        /// Component data structure representing a data operation.
        /// </summary>
        public interface DataOperation
        {
            void  calculate(bool isReference, DataAttribute[] srcAttributes, DataAttribute[] dstAttributes, double[] factors);
        }
        /// <summary>
        /// Component data structure representing a operand.
        /// </summary>
        private class Operand
        {
            /// <summary>
            /// The DataSet this operand comes from.
            /// </summary>
            private DataSet dataset;
            /// <summary>
            /// The DataView this operand comes from (may be null)
            /// </summary>
            private DataView dataview;
            /// <summary>
            /// The relation this operand is a part of.
            /// </summary>
            private DataSet relation;
            /// <summary>
            /// The activation this operand is a part of.
            /// </summary>
            private DataSet activation;
            /// <summary>
            /// Does this operand provide reference information to others in the
            /// activation.
            /// </summary>
            private bool reference;
            /// <summary>
            /// The attributes this operand affects.
            /// </summary>
            private DataAttribute[] attributes;
            /// <summary>
            /// The operation to be carried out to keep this operand aligned with
            /// its reference.
            /// </summary>
            private DataOperation operation;


            /// <summary>
            /// Indicates whether we are currently watching our attributes.
            /// </summary>
            private bool watching;
            private DataAttribute.ChangeListener attributeChanged;
            private DataRelation owner;


            private void  operandChanged()
            {
                owner.applyToAll(this);
            }


            public Operand(DataRelation owner, DataSet dataset, DataView dataview, DataSet activation, bool reference, DataAttribute[] attributes, DataOperation operation)
            {
                this.owner = owner;
                attributeChanged = new AttributeChangeListener(this);
                this.dataset = dataset;
                this.dataview = dataview;
                this.relation = owner.getRelation(activation);
                this.activation = activation;
                this.reference = reference;
                this.attributes = attributes;
                this.operation = operation;
                this.watching = false;
                watchAttributes();
            }


            /// <summary>
            /// Retrieves the DataSet this operand refers to.
            /// </summary>
            public virtual DataSet getDataSet()
            {
                return dataset;
            }


            /// <summary>
            /// Retrieves the DataView this operand refers to.
            /// </summary>
            public virtual DataView getDataView()
            {
                return dataview;
            }


            /// <summary>
            /// Retrieves the activation this operand is part of.
            /// </summary>
            public virtual DataSet getActivation()
            {
                return activation;
            }


            /// <summary>
            /// Retrieves true if this operand provides reference information, false
            /// otherwise.
            /// </summary>
            public virtual bool isReference()
            {
                return reference;
            }


            /// <summary>
            /// Retrieves the data attributes this operand refers to.
            /// </summary>
            public virtual DataAttribute[] getAttributes()
            {
                return attributes;
            }


            /// <summary>
            /// Retrieves the operation used to maintain commonality with a
            /// reference.
            /// </summary>
            public virtual DataOperation getOperation()
            {
                return operation;
            }


            /// <summary>
            /// Applies this operand to the specified operand.
            /// </summary>
            public virtual void  apply(Operand operand)
            {
                if (!ready())
                {
                    return ;
                }
                // Listeners are detached while the operation writes into this operand's
                // attributes, so the writes do not raise attributeChanged and call applyToAll
                // again, which would set off another round of propagation.
                unwatchAttributes();
                DataSet act = (isReference()?operand.getActivation():getActivation());
                double[] factors = new double[]{};
                if (act.contains(Model.Relation.Activation.factor))
                {
                    DataAttribute da = act.get(Model.Relation.Activation.factor);
                    factors = (double[]) da.toArray(new double[]{});
                }
                // For a reference operand the factors come from the other operand's activation,
                // otherwise from this operand's own activation, so offsets always belong to the
                // non-reference side of the pair.
                operation.calculate(isReference(), operand.getAttributes(), attributes, factors);
                watchAttributes();
            }


            private void  watchAttributes()
            {
                if (watching)
                {
                    return ;
                }
                if (attributes != null)
                {
                    for (int i = 0; i < attributes.Length; i++)
                    {
                        attributes[i].addListener(attributeChanged);
                    }
                }
                watching = true;
            }


            private void  unwatchAttributes()
            {
                if (!watching)
                {
                    return ;
                }
                if (attributes != null)
                {
                    for (int i = 0; i < attributes.Length; i++)
                    {
                        attributes[i].removeListener(attributeChanged);
                    }
                }
                watching = false;
            }


            /// <summary>
            /// Stops watching the attributes of this operand.
            /// </summary>
            internal void  release()
            {
                unwatchAttributes();
            }


            private bool ready()
            {
                if (!enabled())
                {
                    return false;
                }
                if (activation == null)
                {
                    return false;
                }
                if (attributes == null || attributes.Length == 0)
                {
                    return false;
                }
                if (operation == null)
                {
                    return false;
                }
                return true;
            }

            private bool enabled()
            {
                // A missing enabled flag counts as "true", and the comparison ignores case. Both
                // the activation and its relation have to be enabled.
                if (activation != null && activation.getStringAt(Model.Relation.Activation.enabled, 0, "true").Equals("true", StringComparison.OrdinalIgnoreCase) && relation != null && relation.getStringAt(Model.Relation.enabled, 0, "true").Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                return false;
            }

            public class AttributeChangeListener : DataAttribute.ChangeListener
            {
                private DataRelation.Operand operand;
                public virtual void  occurred(DataAttribute sender)
                {
                    operand.operandChanged();
                }
                public AttributeChangeListener(DataRelation.Operand operand)
                {
                    this.operand = operand;
                }
            }
        }
        /// <summary>
        /// Base class for the built-in operations.
        /// </summary>
        private abstract class OperationBuiltin : DataOperation
        {
            public abstract void  calculate(bool isReference, DataAttribute[] srcAttributes, DataAttribute[] dstAttributes, double[] factors);
            /// <summary>
            /// Counts every value across all attributes, for example two attributes of sizes 2 and
            /// 3 give 5. A null entry in the array throws here.
            /// </summary>
            public static int getCount(DataAttribute[] attributes)
            {
                int count = 0;
                for (int i = 0; i < attributes.Length; i++)
                {
                    count += attributes[i].size();
                }
                return count;
            }
            public OperationBuiltin()
            {
            }
        }
        /// <summary>
        /// Operation to copy values from one attribute to another.
        /// </summary>
        private class OperationCopy : OperationBuiltin
        {
            /// <summary>
            /// The logger to which we report information.
            /// </summary>
            private Logger logger;


            public OperationCopy()
            {
                logger = Log.getLogger(this);
            }


            public override void  calculate(bool isReference, DataAttribute[] srcAttributes, DataAttribute[] dstAttributes, double[] factors)
            {
                if (srcAttributes == null)
                {
                    logger.warning("OperationCopy called with null srcAttributes.");
                    return ;
                }
                if (dstAttributes == null)
                {
                    logger.warning("OperationCopy called with null dstAttributes.");
                    return ;
                }
                // Source and target are paired position by position, so differing lengths would
                // mismatch the attributes. In that case nothing is copied.
                if (srcAttributes.Length != dstAttributes.Length)
                {
                    logger.warning("OperationCopy received attribute lists of different lengths.");
                    return ;
                }
                for (int i = 0; i < srcAttributes.Length; i++)
                {
                    dstAttributes[i].set(srcAttributes[i].getInnerArray());
                }
            }
        }
        /// <summary>
        /// Operation to translate the origin of the displayed image.
        /// </summary>
        private class OperationTranslate : OperationBuiltin
        {
            /// <summary>
            /// The logger to which we report information.
            /// </summary>
            private Logger logger;


            public OperationTranslate()
            {
                logger = Log.getLogger(this);
            }


            public override void  calculate(bool isReference, DataAttribute[] srcAttributes, DataAttribute[] dstAttributes, double[] factors)
            {
                if (srcAttributes == null)
                {
                    logger.warning("OperationTranslate called with null srcAttributes.");
                    return ;
                }
                if (dstAttributes == null)
                {
                    logger.warning("OperationTranslate called with null dstAttributes.");
                    return ;
                }
                if (srcAttributes.Length != dstAttributes.Length)
                {
                    logger.warning("OperationTranslate received attribute lists of different lengths.");
                    return ;
                }
                int srcCount = getCount(srcAttributes);
                int dstCount = getCount(dstAttributes);
                if (srcCount != dstCount)
                {
                    logger.warning("OperationTranslate received attributes with different value counts.");
                    return ;
                }
                // An empty factor list means a plain copy of the numbers. Otherwise there must be
                // exactly one factor per value, counted across all attributes, or nothing is
                // written.
                if (factors.Length > 0 && factors.Length != srcCount)
                {
                    logger.warning("OperationTranslate received invalid number of factors.");
                    return ;
                }
                int offset = 0;
                for (int i = 0; i < srcAttributes.Length; i++)
                {
                    double[] src = getValues(srcAttributes[i]);
                    if (factors.Length > 0)
                    {
                        // The factors are read at a running offset, so each attribute uses the
                        // factors that belong to its own values.
                        for (int j = 0; j < src.Length; j++)
                        {
                            if (isReference)
                            {
                                // A reference source has its offset subtracted and a non-reference
                                // source has it added. For example, with factor 5, a reference
                                // value of 100 becomes 95, and a linked value of 95 becomes 100
                                // again.
                                src[j] -= factors[offset + j];
                            }
                            else
                            {
                                src[j] += factors[offset + j];
                            }
                        }
                    }
                    offset += src.Length;
                    setValues(dstAttributes[i], src);
                }
            }

            private double[] getValues(DataAttribute attribute)
            {
                double[] values = new double[attribute.size()];
                for (int i = 0; i < values.Length; i++)
                {
                    // The source type is looked up per value, although it depends only on the
                    // attribute. Any value of an unlisted type stays 0.0 and is still written.
                    int type = Attributes.getAttributeType(attribute.definition());
                    switch (type)
                    {

                        case 2: 
                            values[i] = ((java.lang.Integer) attribute.getAt(i)).doubleValue();
                            break;
                        case 3: 
                            values[i] = ((java.lang.Double) attribute.getAt(i)).doubleValue();
                            break;
                        case 1: 
                            values[i] = java.lang.Double.parseDouble((System.String) attribute.getAt(i));
                            break;
                        default: 
                            logger.warning("Invalid attribute type when for translation.");
                            break;
                    
                    }
                }
                return values;
            }

            private void  setValues(DataAttribute attribute, double[] values)
            {
                // The flag bit 0x10000000 is masked off so that the remaining type code alone
                // picks the target representation. Integer targets are converted through
                // doubleToInt and string targets through Double.toString.
                switch (attribute.definition().getTypeCode() & ~0x10000000)
                {

                    case 2:
                    case 4:
                    case 8:
                    case 16:
                        int[] v = new int[values.Length];
                        for (int i = 0; i < values.Length; i++)
                        {
                            v[i] = com.ms.vjsharp.util.Utilities.doubleToInt(values[i]);
                        }
                        attribute.set(v);
                        break;
                    case 64:
                    case 128:
                        attribute.set(values);
                        break;
                    case 256:
                        String[] s = new String[values.Length];
                        for (int i = 0; i < values.Length; i++)
                        {
                            s[i] = java.lang.Double.toString(values[i]);
                        }
                        attribute.set(s);
                        break;
                    default: 
                        logger.warning("Invalid attribute type when for translation.");
                        break;
                
                }
            }

        }

        public class ModelPortListener : Portal.Listener
        {
            private DataRelation owner;
            public virtual void  connected(Pin pin)
            {
                this.owner.logger.info("Model set.");
                DataSet d = (DataSet) pin.wire();
                if (d == null)
                    return ;
                this.owner.model.setDataSet(d);
                this.owner.initializeAllRelations();
            }

            public virtual void  disconnected(Pin pin)
            {
                this.owner.logger.info("Model unset.");
                // Relations are re-initialized while the old model is still set. With no pin left,
                // getModel returns null and initializeAllRelations only clears the operands.
                this.owner.initializeAllRelations();
                this.owner.model.setDataSet((DataSet) null);
            }
            public ModelPortListener(DataRelation owner)
            {
                this.owner = owner;
            }
        }

        public class PassAllQualifier : DataDomainSentry.Qualifier
        {
            private DataRelation owner;
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
            public PassAllQualifier(DataRelation owner)
            {
                this.owner = owner;
            }
        }

        public class DataPortListener : Portal.Listener
        {
            private DataRelation owner;
            public virtual void  connected(Pin pin)
            {
                bool isDataSet = (pin.wire() is DataSet);
                bool isDataView = (pin.wire() is DataView);
                // Only DataSets and DataViews can be handled. Any other object is rejected with an
                // exception.
                if (!(isDataSet || isDataView))
                {
                    string str = "Invalid class instance [" + ((System.Object) pin.wire()).GetType().FullName + "] attached to data port.";
                    this.owner.logger.error(str);
                    throw new AppIllegalArgumentException(str);
                }
                this.owner.logger.info((isDataSet?"DataSet":"DataView") + " connected to [" + pin.name() + "].");
                this.owner.wireConnected(pin.wire());
            }

            public virtual void  disconnected(Pin pin)
            {
                bool isDataSet = (pin.wire() is DataSet);
                this.owner.logger.info((isDataSet?"DataSet":"DataView") + " disconnected from [" + pin.name() + "].");
                this.owner.wireDisconnected(pin.wire());
            }
            public DataPortListener(DataRelation owner)
            {
                this.owner = owner;
            }
        }

        public class ModelChangeListener : StateChangeListener
        {
            private DataRelation owner;
            public virtual void  occurred(System.Object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        AttributeStateChange asc = (AttributeStateChange) e.get(i);
                        switch (asc.tag())
                        {

                            case Model.Relation.name: 
                                // Name, operation, reference, pin and point are fixed once
                                // operands are built. A change to any of them throws instead of
                                // rebuilding.
                                throw new AppIllegalStateException("Name change not supported.");

                            case Model.Relation.operation: 
                                throw new AppIllegalStateException("Operation change not supported.");

                            case Model.Relation.reference: 
                                throw new AppIllegalStateException("Reference change not supported.");

                            case Model.Relation.Activation.factor: 
                                // The factors are read on every apply, so reapplying the
                                // activation is enough to bring in new offsets.
                                owner.applyToActivation((DataSet) e.getSource());
                                break;


                            case Model.Relation.activation: 
                                owner.updateActivations((DataSet) e.getSource());
                                break;


                            case Model.Relation.Activation.pin: 
                                throw new AppIllegalStateException("Pin change not supported.");

                            case Model.Relation.Activation.point: 
                                throw new AppIllegalStateException("Point change not supported.");

                            case Model.Relation.enabled: 
                                owner.updateEnabled((DataSet) e.getSource());
                                break;


                            case Model.relation: 
                                owner.updateRelations();
                                break;


                        }
                    }
                }
            }
            public ModelChangeListener(DataRelation owner)
            {
                this.owner = owner;
            }
        }
        public class DataViewChangeListener : DataSource.ChangeListener
        {
            private DataRelation owner;
            public virtual void  occurred(DataSource dataSource, DataSource.ChangeEvent @event)
            {
                DataView view = (DataView) dataSource;
                this.owner.wireDisconnected(view);
                this.owner.wireConnected(view);
            }
            public DataViewChangeListener(DataRelation owner)
            {
                this.owner = owner;
            }
        }
        private Logger logger;
        private java.util.Map operations;
        private java.util.Map relationToOperands;

        /// <summary>
        /// The data port takes data sets and data views; the built-in operations are known by
        /// their relation names.
        /// </summary>
        public DataRelation() : base(new Port.Definition[] {
            new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
            new Port.Definition(DATA, false, Port.Definition.Unlimited, Port.Definition.Anything) })
        {
            logger = Log.getLogger(this);
            operations = new java.util.HashMap();
            operations.put(Model.Relation.Operations.Copy, operationCopy);
            operations.put(Model.Relation.Operations.Translate, operationTranslate);
            relationToOperands = new java.util.HashMap();
            model = new DataDomainSentry(new PassAllQualifier(this));
            modelSink = new ModelChangeListener(this);
            model.addListener(modelSink);
            dataViewSink = new DataViewChangeListener(this);
            modelPortSink = new ModelPortListener(this);
            dataPortSink = new DataPortListener(this);
            port(MODEL).addListener(modelPortSink);
            port(DATA).addListener(dataPortSink);
        }

        private DataOperation getDataOperation(String key)
        {
            return (DataOperation) operations.get(key);
        }
        /// <summary>
        /// The default activation name.
        /// </summary>
        private const string DEFAULT_ACTIVATION_NAME = "_default_";
        /// <summary>
        /// Operation to copy values from one attribute to another.
        /// </summary>
        private static readonly DataOperation operationCopy = new OperationCopy();
        /// <summary>
        /// Operation to translate the origin of the displayed image.
        /// </summary>
        private static readonly DataOperation operationTranslate = new OperationTranslate();
        /// <summary>
        /// State change listener for the data.
        /// </summary>
        private DataSource.ChangeListener dataViewSink;
    }
}
