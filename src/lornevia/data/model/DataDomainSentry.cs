using java.util;

namespace lornevia.data.model
{
    //no-idl

    /**
     * A DataSentry which observes a specific set of sequences within 
     * a given DataSet (parent). The set can be determined by either
     * explicitly adding sequences to the domain, or by setting up 
     * this sentry with a Qualifier. This will compute the domain
     * automatically. A qualifier will be most useful in cases where
     * the function of a data set is well defined by some primitive
     * attribute... say, the id. A parent DataSet would be set with
     * some specific sequence from a given attribute.
     * E.g.
     * <br>
     * Person sentry =
     * <br>
     * sentry.setDataSet(person); // where person is the cardholder
     * <br><br>
     * Consider the cardholder person id="520393121", and say that
     * all sequences within its "account" sequence are statements...<br>
     * With "statement/@corId" as the qualifier, all statements where 
     * @corId=520393121 would be in the domain.
     * <br><br>
     * Upon engage, the sentry should recursively listen to
     * all sequences within the domain. 
     *
     * @see <code>DataSentry</code>
     * 
     * @since ordb 2.0, schema 1.0
     */
    public class DataDomainSentry : DataSentry
    {
        /**
         * <p>The qualifier interface is to be implemented by classes that can
         * asses wether a particular data set is part of the domain to be observed
         * by this sentry. Usually this will depend on some identifying property
         * which should be subjected to the qualifier along with the parent (context)
         * of the given set. The context is necessary in such cases because
         * a particular data set may have a different meaning depending on in 
         * which context it is present. A classic example would be a <policy> in 
         * a <account>..<account> of a person, or retention... The
         * notion of whos policy it is... is determined by the context..
         * </p>
         * Similarly in a domain data set where we will be qualifying statements
         * in a person parent which may contain staments taken up from other
         * accounts of other persons.
         *
         * @since 2.0
         */
        public interface Qualifier
        {
            bool belongs(DataSet dataset, DataSet parent);
        }



        private Qualifier qualifier;



        public DataDomainSentry(Qualifier qualifier) : base(null)
        {
            this.qualifier = qualifier;
        }



        public DataDomainSentry(DataSet subject, Qualifier qualifier) : base(null)
        {
            this.qualifier = qualifier;
            setDataSet(subject);
        }


        public override void engage()
        {
            engage(subject);
        }




        /// <summary>
        /// Walks the subject and every nested set the qualifier admits, registering this sentry as
        /// a listener on each. A rejected set is not entered, so nothing beneath it is observed
        /// even if it would qualify.
        /// </summary>
        private void engage(DataSet set)
        {
            if (set == null)
            {
                return;
            }

            // The listener is added before the children are visited, so a set is watched even when
            // it has no qualifying children.
            set.addListener(this);

            Iterator iter = set.iterator();
            while (iter.hasNext())
            {
                DataAttribute dxa = (DataAttribute)iter.next();
                if ((dxa is SequenceAttribute) == false)
                {
                    continue;
                }

                for (int i = 0; i < dxa.size(); i++)
                {
                    DataSet ds = (DataSet)(dxa.getAt(i));
                    if (ds != null && belongs(ds, set))
                    {
                        engage(ds);
                    }
                }
            }

        }


        /*---- sentry impl ---------------------------------------------*/


        public override void disengage()
        {
            disengage(subject);
        }


        /// <summary>
        /// Mirrors engage step by step. It relies on belongs() still answering as it did at engage
        /// time; a set the qualifier now rejects keeps this sentry as a listener.
        /// </summary>
        private void disengage(DataSet set)
        {
            if (set == null)
            {
                return;
            }

            set.removeListener(this);

            Iterator iter = set.iterator();
            while (iter.hasNext())
            {
                DataAttribute dxa = (DataAttribute)iter.next();
                if ((dxa is SequenceAttribute) == false)
                {
                    continue;
                }

                for (int i = 0; i < dxa.size(); i++)
                {
                    DataSet ds = (DataSet)(dxa.getAt(i));
                    if (ds != null && belongs(ds, set))
                    {
                        disengage(ds);
                    }
                }
            }
        }



        /// <summary>
        /// Called when a set is added under an observed parent. Only sets the qualifier admits in
        /// that parent are engaged, along with their qualifying subtree.
        /// </summary>
        public virtual void added(DataSet set, DataSet parent)
        {
            if (set != null && belongs(set, parent))
            {
                engage(set);
            }

        }



        /// <summary>
        /// A set the qualifier no longer admits is not disengaged here, so its listeners stay in
        /// place.
        /// </summary>
        public virtual void removed(DataSet set, DataSet parent)
        {
            if (set != null && belongs(set, parent))
            {
                disengage(set);
            }
        }



        /*---- domain sentry impl ---------------------------------------*/


        public virtual bool belongs(DataSet dataset, DataSet parent)
        {
            // With no qualifier nothing belongs, so only the subject itself is ever observed.
            return (qualifier != null && qualifier.belongs(dataset, parent) == true);
        }



        /// <summary>
        /// Before engage, or after disengage, the domain is empty rather than computed from the
        /// subject.
        /// </summary>
        public virtual DataSet[] domain()
        {
            if (!isEngaged())
            {
                return new DataSet[0];
            }

            List list = domain(subject, new ArrayList());
            return (DataSet[])(list.toArray(new DataSet[list.size()]));
        }



        /// <summary>
        /// Children are collected before their parent, so the subject is always the last element of
        /// the result.
        /// </summary>
        private List domain(DataSet set, List list)
        {
            if (set != null)
            {

                Iterator iter = set.iterator();
                while (iter.hasNext())
                {
                    DataAttribute dxa = (DataAttribute)iter.next();

                    if ((dxa is SequenceAttribute) == false)
                    {
                        continue;
                    }

                    for (int i = 0; i < dxa.size(); i++)
                    {
                        DataSet ds = (DataSet)(dxa.getAt(i));

                        if (ds == null || !belongs(ds, set))
                        {
                            continue;
                        }

                        domain(ds, list);
                    }
                }

                // Post-order add. For a subject with two qualifying statements the result is
                // [statement1, statement2, subject].
                list.add(set);
            }

            return list;
        }



        public virtual void relay(DataSet origin, StateChangeEvent @event)
        {

            if (!isEngaged())
            {
                return;
            }

            // Events from sets outside the qualified tree are dropped, even when this sentry still
            // listens to them.
            if (contains(origin, subject))
            {
                occurred(origin, @event);
            }
        }



        /// <summary>
        /// Depth-first search for set within ctx, following only sets the qualifier admits in each
        /// parent. Identity comparison is used, not equality.
        /// </summary>
        private bool contains(DataSet set, DataSet ctx)
        {
            if (set == null)
            {
                return false;
            }
            if (set == ctx)
            {
                return true;
            }

            // ctx is dereferenced here, so a null ctx with a non-null set fails at this point.
            Iterator iter = ctx.iterator();
            while (iter.hasNext())
            {
                DataAttribute dxa = (DataAttribute)iter.next();

                if ((dxa is SequenceAttribute) == false)
                {
                    continue;
                }

                for (int i = 0; i < dxa.size(); i++)
                {
                    DataSet ds = (DataSet)(dxa.getAt(i));

                    if (ds == null || !belongs(ds, ctx))
                    {
                        continue;
                    }

                    if (contains(set, ds))
                    {
                        return true;
                    }
                }
            }

            return false;
        }




        public override void relay(StateChange[] changes)
        {

            if (!isEngaged())
            {
                return;
            }

            // The changes are reported against the subject, whichever nested set produced them.
            occurred(subject, new StateChangeEvent(subject, false, changes));
        }



        public override void relay(Context context)
        {

            if (!isEngaged())
            {
                return;
            }

            // Each set is relayed in domain() order, so nested sets come first and the subject
            // comes last.
            DataSet[] doms = domain();
            for (int i = 0; i < doms.Length; i++)
            {
                relay(doms[i], context);
            }
        }

    }
}
