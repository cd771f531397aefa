namespace lornevia.imaging.activator
{
    /// <summary> Propagates selected attributes in the data presentation of one <see cref="lornevia.imaging.viewer.Viewer">v</see>
    /// to the corresponding data presentations of all other <tt>Viewer</tt>s that possess the same
    /// <see cref="lornevia.core.Portal.Pin">pin</see> as <tt>v</tt>.
    /// A <tt>PresentationScope</tt> activator monitors the model to which it is bound.  When the
    /// model has attributes named <code> Include </code> and/or <code> Exclude </code>, only the
    /// attributes in the <em>Scope</em> of the model (i.e., <code> Include </code>/<code>
    /// Exclude </code> taken together) are propagated.  If the model does not have such an
    /// attribute, or has empty value(s), all of the other attributes of the model are propagated,
    /// subject to the propagation restrictions in <see cref="lornevia.imaging.viewer.Viewer">Viewer</see>.
    /// A attribute is propagated by overwriting it (in the sense of <see cref="lornevia.data.model.DataSet.set(lornevia.data.model.DataAttribute)">DataSet.set(DataAttribute)</see>) to
    /// each data presentation that is bound to a pin in the model.  If that data presentation did
    /// not previously have that attribute at all, that attribute is added.</summary>
    /// <seealso cref="lornevia.imaging.viewer.Viewer"/>
    public partial class PresentationScope : Activator
    {
        public sealed class Model
        {
            /// <summary> A value attribute holding one or more pin names, or the single capital letter "A"
            /// (denoting all pin names).  When scope is not specified, limits the propagation to
            /// viewers that are bound to the specified pins.  The specified pins should be the
            /// union of the pins in the Include and Exclude attributes.
            /// </summary>
            /// <seealso cref="lornevia.core.Portal.Pin.name()"/>
            public const int pins = 1695096849;

            /// <summary> A value attribute holding the reference attribute(s) [to images] whose propagation
            /// is desired. Ignored if Include attribute is specified. If neither the Include nor
            /// the Exclude attribute are specified, <em>all</em> other attributes of this model are
            /// propagated (subject to any limitations imposed by Pins). </summary>
            public const int include = 1695096850;

            /// <summary> A value attribute holding the reference attribute(s) that are not to be propagated. </summary>
            public const int exclude = 1695096851;

            /// <summary> A value attribute whose value is <code>"Adaptive"</code>,
            /// <code>"Adhesive"</code>, or <code>"Aggressive"</code> denoting the associated
            /// propagation behavior.
            /// </summary>
            /// <deprecated>as of 5.0. Propagation policy is <code>"Adaptive"</code>.
            /// </deprecated>
            [System.Obsolete()]
            public const int policy = 1695096852;

            /// <summary> A value attribute telling whether the listed attributes are to be cleared.
            /// The value is either 'Y' (for "yes") or 'N' (for "no"). The default is 'Y'.
            /// </summary>
            public static readonly int clear = Activator.Infoset.tag("clear");

            /// <summary> Returns an instance of a <tt>DataSet</tt> which defines a template model
            /// for the <tt>PresentationScope</tt> mechanism.
            /// </summary>
            /// <returns> the template model.
            /// </returns>
            public static lornevia.data.model.DataSet template()
            {
                // A copy is returned so callers cannot alter the shared template.
                return (lornevia.data.model.DataSet)_template.copy();
            }

            public Model()
            {
            }
        }

        [System.Obsolete()]
        public sealed class Policy : lornevia.util.IntEnum
        {
            [System.Obsolete()]
            public static readonly lornevia.imaging.activator.PresentationScope.Policy Adaptive = new Policy("Adaptive", 0);
            [System.Obsolete()]
            public static readonly lornevia.imaging.activator.PresentationScope.Policy Adhesive = new Policy("Adhesive", 1);
            [System.Obsolete()]
            public static readonly lornevia.imaging.activator.PresentationScope.Policy Aggressive = new Policy("Aggressive", 2);
            private Policy(string name, int value) : base(name, value)
            {
            }
            [System.Obsolete()]
            public static lornevia.imaging.activator.PresentationScope.Policy parse(string format)
            {
                lornevia.imaging.activator.PresentationScope.Policy policy;
                // Matching is ordinal and ignores case. An unrecognized string yields null rather
                // than throwing.
                if (string.Compare(Adaptive.ToString(), format, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    policy = Adaptive;
                }
                else if (string.Compare(Adhesive.ToString(), format, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    policy = Adhesive;
                }
                else if (string.Compare(Aggressive.ToString(), format, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    policy = Aggressive;
                }
                else
                {
                    policy = null;
                }
                return policy;
            }
        }
        public PresentationScope()
        {
            updateAbsorber = new UpdateAbsorber(this);
            dataPortListener = new PortListener(this);
            dataViewListener = new ViewListener(this);
        }
        
        #pragma warning disable 108,114
        private static lornevia.data.model.DataSet _template = null;

        private java.util.Set included = new java.util.HashSet();
        private java.util.Set excluded = new java.util.HashSet();

    	/// <summary> List of shared attributes as of most recent reconcile. </summary>
        private System.Collections.IList sharedAspects = new System.Collections.ArrayList();

        /// <summary> List of shared attributes as of previous reconcile. </summary>
        private System.Collections.IList prevSharedAspects = new System.Collections.ArrayList();

        /// <summary> Tag values for attributes that always belong to the shared scope. </summary>
        private static readonly System.String SHARED_TAGS = "1077247062,1074669616,1695096850,1695096851,1695096852,1695096849,1074221060,1074679852,1074153488,1074679850,1074678846,1074679854,1074684970,1074675756";
        private static readonly System.String DEFAULT_TAGS = "1077247062,1074669616,1695096850,1695096851,1695096852,1695096849,1074221060,1074679852,1074153488";
        
		/// <summary> The list of tags of attributes that always belong to the shared scope. </summary>
        private static readonly int[] _otherTags;


        static PresentationScope()
        {
            {
                // Tokens are split on commas or spaces. A malformed number would throw here and
                // fail type initialization.
                java.util.StringTokenizer stk = new java.util.StringTokenizer(SHARED_TAGS, ", ");
                _otherTags = new int[stk.countTokens()];
                int i = 0;
                while (stk.hasMoreTokens())
                {
                    _otherTags[i++] = System.Int32.Parse(stk.nextToken());
                }
            }
        }
        
        /// <summary> When a portal gains or loses a <tt>DataView</tt> across one of its input pins,
        /// this mechanism is triggered.
        /// </summary>
        /// <seealso cref="lornevia.data.DataView"/>
        /// <seealso cref="lornevia.core.Portal"/>
        public lornevia.core.Portal.Listener dataPortListener;

        /// <summary> When a the view of a data view changes, propagate attributes.
        /// </summary>
        private lornevia.data.DataSource.ChangeListener dataViewListener;
        
        public override lornevia.data.model.DataSet template()
        {
            return _template;
        }

        /// <summary> Invoked when a dataset aspect changes either be having new aspect or a clear or update.
        /// Override.</summary>
        public override bool onModelChange(System.Object source, lornevia.data.model.AspectStateChange asc)
        {
            return false;
        }

        public override bool onModelSet()
        {
            return false;
        }

        public override bool onModelChange(object source, lornevia.data.model.AttributeStateChange asc)
        {
            bool retValue;

            int tag = asc.tag();
            switch (tag)
            {
                // The Include set is rebuilt from the attribute each time. If the attribute was
                // removed, break leaves the set empty and falls through to the belongs check. When
                // it is present, true is returned without postponing an update. The Exclude case
                // just below follows the same rule.
                case 1695096850  :  included.clear(); lornevia.data.model.StringAttribute incAttr = (lornevia.data.model.StringAttribute) getModel().get(1695096850); if (incAttr == null) break; for (int i = 0; i < incAttr.size(); i++) included.add(new lornevia.data.SopReference(incAttr.get(i))); return true;

                case 1695096851  :  excluded.clear(); lornevia.data.model.StringAttribute excAttr = (lornevia.data.model.StringAttribute) getModel().get(1695096851); if (excAttr == null) break; for (int i = 0; i < excAttr.size(); i++) excluded.add(new lornevia.data.SopReference(excAttr.get(i))); return true;
            }

            // Any other change to an attribute in the shared scope posts one deferred update
            // instead of propagating at once.
            bool refreshShared = belongs(asc.definition());
            if (refreshShared)
            {
                updateAbsorber.postpone();
            }

            retValue = refreshShared;
            return retValue;
        }

        public override void reconfigure(lornevia.imaging.viewer.Viewer viewer)
        {
            // Removing before adding keeps the listener registered once, even when reconfigure is
            // called repeatedly.
            viewer.port("#DataPort").removeListener(dataPortListener);
            viewer.port("#DataPort").addListener(dataPortListener);
            // While a deferred update is pending, propagation is skipped here.
            if (!updateAbsorber.updatePending) propagate(viewer, true);
        }

        public override void reset(lornevia.imaging.viewer.Viewer viewer)
        {
            // if triggered by Viewer.deactivate() then return
            if (activationReset)
            {
                return;
            }
            
            // The port listener stays attached if the viewer is still among the portals. Either
            // way its presentations are unshared before the scope is cleared.
            if (!portals().contains(viewer)) viewer.port("#DataPort").removeListener(dataPortListener);
            propagate(viewer, false);
            clear();
        }

        /// <summary>Updates associations, and propagates to known <see cref="lornevia.imaging.viewer.Viewer">Viewer</see>s. </summary>
        public override void update()
        {
            reconcile();
            propagate(true);
        }

        private void clear()
        {
            lornevia.data.model.DataSet model = getModel();
            // Clearing runs only when the key list is non-empty and the clear flag starts with
            // "Y". The flag defaults to "Y" when absent.
            if (model != null && model.sizeOf(1074221060, 0) > 0 && model.getStringAt(PresentationScope.Model.clear, 0, "Y").StartsWith("Y"))
            {
                lornevia.data.model.Infospace inf = model.infospace();
                lornevia.data.model.StringAttribute clearList = (lornevia.data.model.StringAttribute) model.get(1074221060);
                // The removals are batched so listeners on the model are told once.
                model.beginUpdate();
                for (int i = 0; i < clearList.size(); i++)
                {
                    lornevia.data.model.AttributeDefinition attrDef = inf.getAttributeDefinition(clearList.get(i));
                    if (attrDef != null)
                    {
                        model.remove(attrDef.getTag());
                    }
                }
                model.endUpdate();
                // After removal, the remaining shared attributes are detached from every viewer.
                propagate(false);
            }
            // Emptying both lists makes the next propagate reseed from the first view it meets.
            sharedAspects.Clear();
            prevSharedAspects.Clear();
        }

        public override Inset newInset(lornevia.imaging.viewer.Viewer.Activation activation)
        {
            return null;
        }

        public override void updateVisible(lornevia.imaging.viewer.Viewer viewer)
        {
        }

        private void reconcile(lornevia.data.DataView dv)
        {
            lornevia.data.model.DataSet model = getModel();
            if (model == null)
            {
                return;
            }
            // The attribute with tag 1074221060 lists attribute keys. For each one, the value in
            // the first image's presentation is copied into the model, but only when the model
            // lacks it, so values already in the model win. Unknown keys and attributes absent
            // from the presentation are skipped.
            int numKeys = model.sizeOf(1074221060, 0);
            if (numKeys > 0 && dv.content().size() > 0)
            {
                lornevia.data.model.DataSet dataSource = dv.presentation((lornevia.data.model.DataNode) dv.content().iterator().next());
                for (int i = 0; i < numKeys; i++)
                {
                    System.String key = model.getStringAt(1074221060, i);
                    lornevia.data.model.AttributeDefinition attrDef = lornevia.core.ContextBroker.infospace().getAttributeDefinition(key);
                    if (attrDef == null)
                    {
                        continue;
                    }

                    lornevia.data.model.DataAttribute listedAttr = dataSource.get(attrDef.getTag());
                    if (listedAttr == null)
                    {
                        continue;
                    }

                    lornevia.data.model.DataAttribute srcAttr = model.get(attrDef.getTag());
                    if (srcAttr == null)
                    {
                        model.set(listedAttr);
                    }
                }
            }
            // The shared list is rebuilt after seeding, so the seeded attributes are included.
            reconcile();
        }

        private void reconcile()
        {
            // The old list is kept so that propagate can detach attributes that dropped out of
            // scope. This swap happens before the null check, so with no model the shared list
            // ends up empty and the previous list keeps the old entries.
            prevSharedAspects = sharedAspects;
            sharedAspects = new System.Collections.ArrayList();
            lornevia.data.model.DataSet model = getModel();
            if (model == null)
            {
                return;
            }

            for (int i = 0; i < model.size(); i++)
            {
                lornevia.data.model.DataAttribute aspect = model.getAt(i);
                if (aspect != null && belongs(aspect.definition()))
                {
                    sharedAspects.Add(aspect);
                }
            }
        }

        private bool isQualified(lornevia.data.model.DataNode image)
        {
            bool retValue;
            // With neither list filled, every image qualifies. A non-empty Include list takes
            // precedence and Exclude is then ignored. Otherwise an image qualifies unless it is
            // excluded.
            if (included.size() == 0 && excluded.size() == 0)
            {
                retValue = true;
            }
            else
            {
                lornevia.data.SopReference imageRef = new lornevia.data.SopReference(image);
                if (included.size() > 0)
                {
                    retValue = included.contains(imageRef);
                }
                else
                {
                    retValue = excluded.contains(imageRef) ^ true;
                }
            }
            return retValue;
        }
        
        /// <summary> Returns true if the attribute is of type code 512 or its tag is in the shared tag list.
        /// </summary>
        /// <seealso cref="lornevia.data.model.GroupDefinition"/>
        /// <seealso cref="lornevia.data.model.CategoryDefinition"/>
        public virtual bool belongs(lornevia.data.model.AttributeDefinition attr)
        {
            // Any attribute with type code 512 is shared whatever its tag. Other attributes are
            // shared only when their tag is in the fixed list.
            if ( attr.getTypeCode() == 512 )
            {
                return true;
            }

            int attTag = attr.getTag();
            for (int i = 0; i < _otherTags.Length; i++)
            {
                if (_otherTags[i] == attTag)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual void  propagate()
        {
            propagate(false);
        }

        /// <summary>Propagates shared attributes to <see cref="lornevia.imaging.viewer.Viewer">Viewer</see>s through <see cref="lornevia.core.Portal.Pin">Pin</see>s. </summary>
        /// <param name="share">false causes models to be updated with copies of all non-annotations
        /// in order to remove stale values.
        /// </param>
        private void  propagate(bool share)
        {
            java.util.Iterator e = portals().iterator();
            while (e.hasNext())
            {
                lornevia.imaging.viewer.Viewer v = (lornevia.imaging.viewer.Viewer) e.next();
                propagate(v, share);
            }
        }
        
        private void propagate(lornevia.imaging.viewer.Viewer viewer, bool share)
        {
            if (getModel() == null)
            {
                return;
            }
            java.util.Set names = pins();
            java.util.Iterator e = viewer.port("#DataPort").pins().iterator();
            while (e.hasNext())
            {
                lornevia.core.Pin p = (lornevia.core.Pin) e.next();
                lornevia.data.DataView dv = (lornevia.data.DataView) p.wire();
                if (dv == null)
                {
                    continue;
                }
                // When pin names are set, pins outside the set are unshared even during a share
                // pass. An empty set means every pin shares.
                if (share && !names.isEmpty() && !names.contains(p.name()))
                {
                    propagate(dv, new int[dv.rank()], 0, false);
                }
                else
                {
                    propagate(dv, new int[dv.rank()], 0, share);
                }
            }
            
        }

        /// <summary>
        /// Walks every cell of a view of any rank by recursion. p holds the current index in each
        /// dimension and dim is the depth being walked. For a rank 2 view with lengths 3 and 4,
        /// twelve leaf points are visited, from p = [0,0] to [2,3]. The listener is added when
        /// sharing and removed otherwise, so a view listens for changes only while it shares.
        /// </summary>
        private void propagate(lornevia.data.DataView view, int[] p, int dim, bool share)
        {
            if (share && !view.hasListener(dataViewListener))
            {
                view.addListener(dataViewListener);
            }
            else if (!share && view.hasListener(dataViewListener))
            {
                view.removeListener(dataViewListener);
            }

            // An empty shared list means nothing has been reconciled since the last clear. The
            // model is first seeded from this view, so the first viewer's values become the shared
            // ones.
            if (sharedAspects.Count == 0)
            {
                reconcile(view);
            }

            for (int i = 0; i < view.length(dim); ++i)
            {
                p[dim] = i;
                if ( dim + 1 == view.rank() ) // last dimension
                {
                    lornevia.data.DataPoint point = new lornevia.data.DataPoint(p);
                    lornevia.data.model.DataSet dataSource = view.presentation(point);
                    // no presentation at this point, skip it.
                    if (dataSource == null)
                    {
                        continue;
                    }

                    // Auto update mode disabled so receivers are informed only once.
                    dataSource.beginUpdate();
                    // Every presentation is bracketed by beginUpdate and endUpdate, so even when
                    // several attributes change, receivers are told once.
                    if (share)
                    {
                        lornevia.data.model.DataAttribute attr = null;
                        for (int n = 0; n < sharedAspects.Count; n++)
                        {
                            attr = (lornevia.data.model.DataAttribute) sharedAspects[n];
                            if (attr == null)
                            {
                                continue;
                            }
                            
                            // A qualified image receives the model's own attribute object, so
                            // later changes to it are seen through every linked presentation. It
                            // is set only when not already contained.
                            if (this.isQualified(view.image(point)))
                            {
                                if (!dataSource.contains(attr))
                                {
                                    dataSource.set(attr);
                                }
                            }
                            else if (dataSource.contains(attr))
                            {
                                // An image that fails the Include/Exclude test but still holds the
                                // shared attribute gets an independent copy. It keeps its current
                                // value but stops following the model.
                                dataSource.set((lornevia.data.model.DataAttribute) attr.copy());
                            }
                        }
                        // Attributes that were shared at the previous reconcile but no longer are
                        // get the same treatment. They are replaced by copies, so dropping an
                        // attribute from the scope detaches it everywhere.
                        for (int n = 0; n < prevSharedAspects.Count; n++)
                        {
                            attr = (lornevia.data.model.DataAttribute) prevSharedAspects[n];
                            if (attr == null || sharedAspects.Contains(attr) || !dataSource.contains(attr))
                            {
                                continue;
                            }
                            dataSource.set((lornevia.data.model.DataAttribute) attr.copy());
                        }
                    }
                    else
                    {
                        // When not sharing, every shared attribute a presentation holds is swapped
                        // for a copy. The values stay, but the link to the model is cut.
                        lornevia.data.model.DataAttribute attr = null;
                        for (int n = 0; n < sharedAspects.Count; n++)
                        {
                            attr = (lornevia.data.model.DataAttribute) sharedAspects[n];
                            if (attr == null)
                            {
                                continue;
                            }
                            if (dataSource.contains(attr))
                            {
                                dataSource.set((lornevia.data.model.DataAttribute) attr.copy());
                            }
                        }
                    }
                    dataSource.endUpdate();
                }
                else
                {
                    propagate(view, p, dim + 1, share);
                }
            }
        }

        /// <summary> The task that lazily processes presentation updates that arrive (or are made) while
        /// the portal's state is constantly changing because it is being reconfigured.  The latest
        /// posted update supersedes the ones that preceded on the event queue. These become moot.
        /// If one or more of them have been submitted, the latest one shall prevail.
        /// </summary>
        private class UpdateAbsorber : java.lang.Runnable
        {
			private bool busy = false;
			
            internal bool updatePending = false;

            private PresentationScope owner;

            public UpdateAbsorber(PresentationScope owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The busy flag keeps at most one absorber posted to the postmaster. Later calls only
            /// mark an update pending, so the posted run covers them all.
            /// </summary>
            public virtual void postpone()
            {
                this.updatePending = true;
                // if unbusy submit yourself to post-processing queue
                if (this.busy)
                    return;
                this.busy = true;
                ((lornevia.util.Postable) lornevia.core.ContextBroker.bindToObject("#Postmaster")).post(this);
            }

            /// <summary>
            /// Resetting both flags lets the next postpone post again and lets reconfigure resume
            /// propagating.
            /// </summary>
            public void  run()
            {
                this.busy = false;
                this.updatePending = false;
            }
        }

        public class PortListener : lornevia.core.Portal.Listener
        {
            public virtual void  connected(lornevia.core.Pin pin)
            {
                if (owner.getModel() == null)
                {
                    return;
                }
                java.util.Set names = owner.pins();
                // Only pins named in the scope, or every pin when none are named, start sharing on
                // connect.
                if (names.isEmpty() || names.contains(pin.name()))
                {
                    if (pin.wire() is lornevia.data.DataView)
                    {
                        lornevia.data.DataView dv = (lornevia.data.DataView) pin.wire();
                        owner.propagate(dv, new int[dv.rank()], 0, true);
                    }
                }
            }
            
            public virtual void  disconnected(lornevia.core.Pin pin)
            {
                if (owner.getModel() == null)
                {
                    return;
                }
                java.util.Set names = owner.pins();
                if (names.isEmpty() || names.contains(pin.name()))
                {
                    if (pin.wire() is lornevia.data.DataView)
                    {
                        lornevia.data.DataView dv = (lornevia.data.DataView) pin.wire();
                        // A disconnected view is unshared first and the scope is then cleared, so
                        // the listed attributes are withdrawn from the remaining viewers.
                        owner.propagate(dv, new int[dv.rank()], 0, false);
                        owner.clear();
                    }
                }
            }

            public PortListener(PresentationScope enclosingInstance)
            {
                InitBlock(enclosingInstance);
            }
            
            private void  InitBlock(PresentationScope enclosingInstance)
            {
                this.owner = enclosingInstance;
            }
            private PresentationScope owner;
        }

        public class ViewListener : lornevia.data.DataSource.ChangeListener
        {
            public virtual void occurred(lornevia.data.DataSource sender, lornevia.data.DataSource.ChangeEvent @event)
            {
                lornevia.data.DataView dv = (lornevia.data.DataView) sender;
                // With no images, the settings are cleared before the view is shared again.
                // Sharing still follows, so the view keeps its listener.
                if (dv.content().size() == 0)
                {
                    // viewer is introduced or Set-All-Viewers operation encountered with no images. Clear any settings.
                    owner.clear();
                }
                owner.propagate(dv, new int[dv.rank()], 0, true);
            }

            public ViewListener(PresentationScope enclosingInstance)
            {
                InitBlock(enclosingInstance);
            }
            
            private void  InitBlock(PresentationScope enclosingInstance)
            {
                this.owner = enclosingInstance;
            }
            private PresentationScope owner;
        }
        #pragma warning restore 108,114
    }
}
