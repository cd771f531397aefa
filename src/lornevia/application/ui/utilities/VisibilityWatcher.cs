/*
 * Tracks whether a control and every ancestor above it are visible, and tells listeners when that
 * combined state flips. It subscribes to VisibleChanged on the control and on each parent up the
 * chain, and records each subscription so it can be removed later. An AncestorWatcher listener
 * rebuilds those subscriptions when the chain changes and then re-evaluates. Listeners hear only
 * transitions, and each is given the new value.
 */
using java.util;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace lornevia.application.ui.utilities
{
    public class VisibilityWatcher
    {
        /// <summary>
        /// Turns AncestorWatcher notifications into a full update, which re-subscribes and then
        /// recomputes visibility.
        /// </summary>
        public class AncestorChangeHandler : AncestorWatcher.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            private VisibilityWatcher watcher;

            public AncestorChangeHandler(VisibilityWatcher watcher)
            {
                this.watcher = watcher;
            }

            public virtual void changed()
            {
                watcher.update();
            }
        }

        public AncestorWatcher.Listener ancestorWatcherListener;
        
        private Control control;
        private List listeners;
        private Map visibilityHandlers;
        private AncestorWatcher ancestorWatcher;
        private bool visible;

        /// <summary>
        /// visible starts false and no listeners exist yet, so the update here records the real
        /// state silently.
        /// </summary>
        public VisibilityWatcher(Control control)
        {
            ancestorWatcherListener = new VisibilityWatcher.AncestorChangeHandler(this);
            this.control = control;
            listeners = new ArrayList();
            visibilityHandlers = new HashMap();
            ancestorWatcher = new AncestorWatcher(control);
            visible = false;
            ancestorWatcher.addListener(ancestorWatcherListener);
            update();
        }

        public virtual bool isVisible()
        {
            return visible;
        }

        public virtual void addListener(VisibilityWatcher.Listener listener)
        {
            if (!listeners.contains(listener))
            {
                listeners.add(listener);
            }
        }

        public virtual void removeListener(VisibilityWatcher.Listener listener)
        {
            if (listeners.contains(listener))
            {
                listeners.remove(listener);
            }
        }

        private void update()
        {
            updateVisibilityHandlers();
            updateVisibility();
        }

        /// <summary>
        /// Old subscriptions are dropped first, so a control that has left the chain no longer
        /// triggers updates and no control is subscribed twice.
        /// </summary>
        private void updateVisibilityHandlers()
        {
            clearVisibilityHandlers();
            for (Control control = this.control; control != null; control = control.Parent)
            {
                System.EventHandler value = visibleChanged;
                control.VisibleChanged += value;
                // The handler is kept by control so clearVisibilityHandlers can unsubscribe
                // exactly what was added.
                visibilityHandlers.put(control, value);
            }
        }

        private void clearVisibilityHandlers()
        {
            Iterator iterator = visibilityHandlers.entrySet().iterator();
            while (iterator.hasNext())
            {
                Object local = iterator.next();
                Map.Entry entry = (Map.Entry)local;
                ((Control)entry.getKey()).VisibleChanged -= (EventHandler)entry.getValue();
            }
            visibilityHandlers.clear();
        }

        /// <summary>
        /// Walks upward and stops at the first hidden control, so a visible control inside a hidden
        /// panel gives false. Listeners are called only when the result differs from the stored
        /// value.
        /// </summary>
        private void updateVisibility()
        {
            bool shown = true;
            for (Control control = this.control; shown && control != null; control = control.Parent)
            {
                if (!control.Visible)
                {
                    shown = false;
                }
            }
            if (shown != visible)
            {
                visible = shown;
                Iterator iterator = listeners.iterator();
                while (iterator.hasNext())
                {
                    Object local = iterator.next();
                    VisibilityWatcher.Listener listener = (VisibilityWatcher.Listener)local;
                    listener.visible(visible);
                }
            }
        }

        /// <summary>
        /// A visibility change anywhere in the chain recomputes the state but leaves the
        /// subscriptions as they are.
        /// </summary>
        private void visibleChanged(Object source, System.EventArgs e)
        {
            updateVisibility();
        }

        public interface Listener
        {
            void visible(bool visible);
        }
    }
}
