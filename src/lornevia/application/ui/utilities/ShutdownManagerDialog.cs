/*
 * Tracks the shutdown blockers and listeners, and is also the dialog that explains why shutdown is
 * blocked. Listeners hear statusChanged only when the blocker set goes from empty to one member or
 * from one member to empty. Each listener receives the current canShutdown(false) result.
 * canShutdown reports whether no blockers are registered. When asked to notify and blockers
 * remain, it fills the list box with each blocker's reasons tagged with its name, then shows
 * itself modally.
 */
using java.util;
using lornevia.application.core.interfaces;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace lornevia.application.ui.utilities
{
    public class ShutdownManagerDialog : Form, ShutdownManager
    {
        public ShutdownManagerDialog()
        {
            InitializeComponent();
            listeners = new ArrayList();
            blockers = new ArrayList();
        }

        public virtual void addListener(ShutdownManager.Listener listener)
        {
            if (!listeners.contains(listener))
            {
                listeners.add(listener);
            }
        }

        public virtual void removeListener(ShutdownManager.Listener listener)
        {
            if (listeners.contains(listener))
            {
                listeners.remove(listener);
            }
        }

        /// <summary>
        /// Duplicates are ignored. Only the first blocker changes the status, so adding a second
        /// blocker notifies no one.
        /// </summary>
        public virtual void addBlocker(ShutdownManager.Blocker blocker)
        {
            if (!blockers.contains(blocker))
            {
                blockers.add(blocker);
                if (blockers.size() == 1)
                {
                    fireStatusChanged();
                }
            }
        }

        /// <summary>
        /// Listeners are notified only when the last blocker is removed.
        /// </summary>
        public virtual void removeBlocker(ShutdownManager.Blocker blocker)
        {
            if (blockers.contains(blocker))
            {
                blockers.remove(blocker);
                if (blockers.size() == 0)
                {
                    fireStatusChanged();
                }
            }
        }

        /// <summary>
        /// The zero-length typed array makes toArray return a Blocker[], so the cast succeeds. When
        /// there are no blockers, that shared empty array itself comes back.
        /// </summary>
        public virtual ShutdownManager.Blocker[] getBlockers()
        {
            Object[] name = blockers.toArray(EMPTY_BLOCKER_ARRAY);
            return (ShutdownManager.Blocker[])name;
        }

        /// <summary>
        /// For example, a blocker named X with reasons A and B adds "A (X)" and "B (X)". A blocker
        /// that returns null reasons adds nothing. The result is fixed before the dialog blocks
        /// until its OK button closes it.
        /// </summary>
        public virtual bool canShutdown(bool notify)
        {
            bool unblocked = blockers.size() == 0;
            if (!unblocked && notify)
            {
                listBox1.Items.Clear();
                Iterator iterator = blockers.iterator();
                while (iterator.hasNext())
                {
                    ShutdownManager.Blocker blocker = (ShutdownManager.Blocker)iterator.next();
                    String[] reasons = blocker.getReasons();
                    if (reasons == null)
                    {
                        continue;
                    }
                    String name = blocker.getName();
                    for (int i = 0; i < reasons.Length; i++)
                    {
                        listBox1.Items.Add(new java.lang.StringBuffer().append(reasons[i]).append(" (").append(name).append(")").ToString());
                    }
                }
                this.ShowDialog();
            }
            return unblocked;
        }

        /// <summary>
        /// Null entries are skipped. The status is passed without notify, so firing never opens the
        /// dialog.
        /// </summary>
        private void fireStatusChanged()
        {
            Iterator iterator = listeners.iterator();
            while (true)
            {
                if (!iterator.hasNext())
                {
                    break;
                }
                Object local = iterator.next();
                ShutdownManager.Listener listener = (ShutdownManager.Listener)local;
                if (listener == null)
                {
                    continue;
                }
                bool shutdown = canShutdown(false);
                listener.statusChanged(shutdown);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IContainer container = components;
                if (container != null)
                {
                    container.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ShutdownManagerDialog));
            label1 = new System.Windows.Forms.Label();
            listBox1 = new System.Windows.Forms.ListBox();
            button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            label1.AccessibleDescription = null;
            label1.AccessibleName = null;
            resources.ApplyResources(label1, "label1");
            label1.Font = null;
            label1.Name = "label1";
            listBox1.AccessibleDescription = null;
            listBox1.AccessibleName = null;
            resources.ApplyResources(listBox1, "listBox1");
            listBox1.BackgroundImage = null;
            listBox1.Font = null;
            listBox1.FormattingEnabled = true;
            listBox1.Name = "listBox1";
            button1.AccessibleDescription = null;
            button1.AccessibleName = null;
            resources.ApplyResources(button1, "button1");
            button1.BackgroundImage = null;
            button1.DialogResult = DialogResult.OK;
            button1.Font = null;
            button1.Name = "button1";
            button1.UseVisualStyleBackColor = true;
            AcceptButton = button1;
            AccessibleDescription = null;
            AccessibleName = null;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImage = null;
            ControlBox = false;
            Controls.Add(button1);
            Controls.Add(listBox1);
            Controls.Add(label1);
            Font = null;
            Icon = null;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ShutdownManagerDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button button1;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Serves only as the type argument for toArray in getBlockers.
        /// </summary>
        private static ShutdownManager.Blocker[] EMPTY_BLOCKER_ARRAY = new ShutdownManager.Blocker[0];
        private ArrayList listeners;
        private ArrayList blockers;
    }
}
