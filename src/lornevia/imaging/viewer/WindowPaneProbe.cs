/*
 * Runs a geometry probe and a text probe at one point of a screen window and gathers the data sets
 * that the hit graphics map to. The constructor starts both queries, and one ProbeListener handles
 * both replies. Each reply adds matches, and the second reply marks the result complete. result()
 * then maps the matches through an optional scope data set, drops nulls and duplicates, and clears
 * the stored state.
 */
using System;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.util;
using Point = java.awt.Point;

namespace lornevia.imaging.viewer
{
    public class WindowPaneProbe : AbstractAsyncResult
    {
        private static readonly DataSet[] noHits
                = new DataSet[] {};

        /// <summary>
        /// Raw matches from both replies, in arrival order; it may hold duplicates, which result()
        /// removes.
        /// </summary>
        private ArrayList matches = new ArrayList();
        private DataSet scope;
        
        AsyncResult geom;
        AsyncResult text;
        Proxy proxy;
        /// <summary>
        /// Counts finished queries; completion is signalled when it reaches 2, one for each of the
        /// two queries.
        /// </summary>
        private int completions;
        
        public override Object identity()
        {
            return proxy;
        }
        
        /// <summary>
        /// Delegates to result(), so it throws before completion and returns an empty array after a
        /// first read.
        /// </summary>
        public override Object state()
        {
            return result();
        }

        public WindowPaneProbe(Proxy proxy, DataSet scope,
                               Point p, Viewer.Cell.ProbePolicy policy, int tolerance)
        {
            this.listener = new ProbeListener(this);
            this.seeker = new MatchSeeker(this);
            // listener and seeker are set before this check, but no query starts when the proxy
            // type is rejected.
            if(!(proxy is ScreenWindow) && !(proxy is VirtualWindow))
                throw new java.lang.IllegalArgumentException("WindowPaneProbe: "
                                            + proxy.GetType() + ".");
            this.proxy = proxy;
            this.scope = scope;
            AsyncResult.Listener audit
                = listener;
            ScreenWindow window = target();
            // Both queries use the same point, translated policy and tolerance; the tolerance is
            // widened to float.
            geom = window.queryGeometryProbe(
                        p.x, p.y, translate(policy), (float) tolerance, null);
            geom.notify(audit);
            text = window.queryTextProbe(
                        p.x, p.y, translate(policy), (float) tolerance, null);
            text.notify(audit);
        }
        
        /// <summary>
        /// One-shot: the matches and scope are cleared after a successful read, so a second call
        /// returns the shared empty array.
        /// </summary>
        public virtual DataSet[] result() {
            if(!isCompleted())
                throw new java.lang.IllegalStateException(
                          "incomplete result");

            if(this.matches.size() == 0) {
                return noHits;
            } else {
                ArrayList noDuplicates
                    = new ArrayList(matches.size());
                for(int b = 0; b < matches.size(); b++) {
                    DataSet match = (DataSet) matches.get(b);
                    // A match is mapped only when a scope is set and the match is not the scope
                    // itself; a null from the traversal drops the match.
                    if(scope != null && match != null && scope != match) {
                        match = (DataSet) scope.traverse(
                                              seeker, match, null);
                    }
                    if(match == null)
                        continue;
                    // Duplicates are found with the list's contains, so the first occurrence keeps
                    // its place.
                    if(noDuplicates.contains(match))
                        continue;
                    noDuplicates.add(match);
                }
                scope = null;
                matches.clear();
                return (DataSet[]) noDuplicates.toArray(noHits);
            }
        }

        private ScreenWindow target()
        {
            if(this.proxy is VirtualWindow) {
                return ((VirtualWindow) proxy).probeProxy();
            } else {
                return (ScreenWindow) proxy;
            }
        }

        /// <summary>
        /// Maps each of the five viewer policies to the screen policy of the same name; any other
        /// value throws ClassCastException carrying the policy's text.
        /// </summary>
        private ScreenWindow.ProbePolicy translate(Viewer.Cell.ProbePolicy policy)
        {
            if(policy == Viewer.Cell.ProbePolicy.Nearest) {
                return ScreenWindow.ProbePolicy.Nearest;
            } else if(policy == Viewer.Cell.ProbePolicy.Innermost) {
                return ScreenWindow.ProbePolicy.Innermost;
            } else if(policy == Viewer.Cell.ProbePolicy.Inside) {
                return ScreenWindow.ProbePolicy.Inside;
            } else if(policy == Viewer.Cell.ProbePolicy.Tolerant) {
                return ScreenWindow.ProbePolicy.Tolerant;
            } else if(policy == Viewer.Cell.ProbePolicy.Within) {
                return ScreenWindow.ProbePolicy.Within;
            } else {
                throw new java.lang.ClassCastException(policy.ToString());
            }
        }

        private readonly AsyncResult.Listener listener;

        public class ProbeListener : AsyncResult.Listener {

            private WindowPaneProbe owner;

            public virtual void completed(AsyncResult result) {
                // For each hit proxy, its association's probeable list is read, and each probeable
                // is asked to match the hit id; proxies without an association or list are
                // skipped.
                ScreenWindow.ProbeReply reply
                    = (ScreenWindow.ProbeReply) result.state();
                for(int b = 0; b < reply.getCount(); b++) {
                    Association binding
                        = reply.getProxy(b).getAssociation();
                    if(binding == null)
                        continue;
                    List list = (List)
                        binding.get("..oereserved.probeable.key");
                    if(list == null)
                        continue;
                    // A reply whose match type is 121 is looked up as Dicom.Graphic, and every
                    // other value as Dicom.Text.
                    String type = (reply.getMatchType() == 121)
                                  ? Dicom.Graphic : Dicom.Text;
                    int marker = reply.getId(b);
                    for(int c = 0; c < list.size(); c++) {
                        Probeable probeable
                            = (Probeable) list.get(c);
                        DataSet sel
                            = probeable.match(type, marker);
                        if(sel != null)
                            owner.matches.add(sel);
                    }
                }
                // Whichever reply comes second completes the probe; both replies use this same
                // method.
                if(++owner.completions == 2)
                    owner.complete();
            }

            public ProbeListener(WindowPaneProbe a) {
                this.owner = a;
            }
        }

        private readonly DataEntity.TraverseHandler seeker;

        public class MatchSeeker : DataEntity.TraverseHandler {

            private WindowPaneProbe owner;

            public virtual Object handle (DataEntity entity,
                                          Object relay,
                                          List path) {
                // Returns the relay only when traversal reaches that exact entity, by reference;
                // every other entity yields null.
                return ((Object) entity != relay) ? null : relay;
            }

            public MatchSeeker(WindowPaneProbe a)
            {
                this.owner = a;
            }
        }
    }
}
