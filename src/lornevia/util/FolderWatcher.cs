/*
 * Keeps a record of which files exist under a folder, and optionally its subfolders, and tells
 * registered listeners when files are added or removed. The constructor opens a native handle and
 * does a first scan. After that, each call to watch waits on that handle for up to the timeout,
 * and when the wait returns true it rescans and compares the listing with the remembered set.
 * Listeners are chained into an immutable Multicaster tree, so adding or removing one replaces a
 * single field. Scans, iterate and listener changes all lock the watched folder object, and
 * dispose releases the handle so that later watch calls return false at once.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;
using java.util;
using lornevia.data.model;

namespace lornevia.util
{
    public class FolderWatcher
    {
        /// <summary>
        /// Marks a handle that is missing or already released. The code compares handle against the
        /// literal -1L, so that literal and this constant must stay equal.
        /// </summary>
        private const long INVALID_HANDLE = -1;
        private File watchedFolder;
        private bool isRecursive;
        private long handle;
        /// <summary>
        /// Holds the files found by the last scan. Java File equality compares paths, so each path
        /// is stored once no matter how many scans find it.
        /// </summary>
        private HashSet fileset;
        /// <summary>
        /// Is null with no listeners, the listener itself with one, and a Multicaster tree with two
        /// or more.
        /// </summary>
        private FolderWatcher.Listener multicaster;

        /// <summary>
        /// Returns the native handle for the directory, or -1, which the constructor treats as
        /// failure.
        /// </summary>
        [DllImport("ixtevio.dll", EntryPoint = "FolderWatcher_nicreate", CharSet = CharSet.Unicode)]
        [JavaFlags(266)]
        private static extern long nicreate(string dir, bool recursive);

        /// <summary>
        /// A true result makes watch rescan the folder. msec is the timeout passed to watch,
        /// unchanged.
        /// </summary>
        [DllImport("ixtevio.dll", EntryPoint = "FolderWatcher_niwait")]
        [JavaFlags(266)]
        private static extern bool niwait(long handle, int msec);

        [DllImport("ixtevio.dll", EntryPoint = "FolderWatcher_nidispose")]
        [JavaFlags(266)]
        private static extern void nidispose(long handle);

        /// <summary>
        /// Throws IllegalArgumentException when the folder is not an existing directory or the
        /// native handle can't be created. The first scan runs before any listener can be
        /// registered, so the files it finds go into the set without raising events; iterate
        /// replays them later.
        /// </summary>
        public FolderWatcher(File folder, bool recursive)
        {
            this.fileset = new HashSet();
            this.watchedFolder = folder;
            this.isRecursive = recursive;
            if (folder.isDirectory() && folder.exists())
            {
                this.handle = FolderWatcher.nicreate(folder.getAbsolutePath(), recursive);
                if (this.handle != -1L)
                {
                    this.traverse();
                    return;
                }
            }
            throw new java.lang.IllegalArgumentException();
        }

        public virtual File folder()
        {
            return this.watchedFolder;
        }

        public virtual bool recursive()
        {
            return this.isRecursive;
        }

        /// <summary>
        /// Synchronized on this instance. A second call finds -1 and returns early, so the handle
        /// is released only once.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void dispose()
        {
            if (this.handle == -1L)
                return;
            FolderWatcher.nidispose(this.handle);
            this.handle = -1L;
        }

        /// <summary>
        /// Returns false after dispose, or when the native wait returns false. For example,
        /// watch(1000) with nothing reported returns false. A true result means a rescan ran and
        /// its events have already reached the listeners on the calling thread.
        /// </summary>
        public virtual bool watch(int timeout)
        {
            if (this.handle == -1L || !FolderWatcher.niwait(this.handle, timeout))
                return false;
            this.traverse();
            return true;
        }

        /// <summary>
        /// Reports every known file as Reset to the given listener only, not to registered ones.
        /// This lets a newly added listener catch up on files found before it was added. It holds
        /// the scan lock, so the set cannot change while it is being walked.
        /// </summary>
        public virtual void iterate(FolderWatcher.Listener listener)
        {
            lock (this.watchedFolder)
            {
                Iterator iterator = this.fileset.iterator();
                while (iterator.hasNext())
                    listener.occurred((object) this, StateTransition.Reset, (File) iterator.next());
            }
        }

        /// <summary>
        /// Scans for additions first and then drops files that no longer exist, so a single pass
        /// reports both kinds of change.
        /// </summary>
        private void traverse()
        {
            lock (this.watchedFolder)
            {
                this.traverse(this.watchedFolder);
                Iterator iterator = this.fileset.iterator();
                while (iterator.hasNext())
                {
                    File file = (File) iterator.next();
                    // Deleting a folder in recursive mode raises Removed for the folder and for
                    // every remembered file under it. iterator.remove is used because removing
                    // straight from the set while iterating would throw
                    // ConcurrentModificationException.
                    if (!file.exists())
                    {
                        this.raise(StateTransition.Removed, file);
                        iterator.remove();
                    }
                }
            }
        }

        /// <summary>
        /// File.list returns null when the path is not a directory or can't be read, and then that
        /// branch is skipped quietly.
        /// </summary>
        private void traverse(File folder)
        {
            string[] names = folder.list();
            if (names == null)
                return;
            for (int index = 0; index < names.Length; ++index)
            {
                File file = new File(folder, names[index]);
                // Only paths not seen before raise Added. A file that changes but keeps its path
                // raises nothing.
                if (!this.fileset.contains((object) file))
                {
                    this.raise(StateTransition.Added, file);
                    this.fileset.add((object) file);
                }
                // Known subfolders are entered again on every scan, which is how new files deep in
                // the tree are found. In non-recursive mode the contents of subfolders are never
                // recorded.
                if (this.isRecursive && file.isDirectory())
                    this.traverse(file);
            }
        }

        /// <summary>
        /// A listener added here receives only changes found afterwards. Call iterate to hand it
        /// the files already known.
        /// </summary>
        public virtual void addListener(FolderWatcher.Listener listener)
        {
            lock (this.watchedFolder)
            {
                this.multicaster = FolderWatcher.Multicaster.add(this.multicaster, listener);
            }
        }

        public virtual void removeListener(FolderWatcher.Listener listener)
        {
            lock (this.watchedFolder)
            {
                this.multicaster = FolderWatcher.Multicaster.remove(this.multicaster, listener);
            }
        }

        /// <summary>
        /// Always called while the scan holds the folder lock, so listeners run on the scanning
        /// thread inside that lock.
        /// </summary>
        private void raise(StateTransition transition, File file)
        {
            if (this.multicaster == null)
                return;
            this.multicaster.occurred((object) this, transition, file);
        }

        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone((object) this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override string ToString()
        {
            return ObjectImpl.jloToString((object) this);
        }

        /// <summary>
        /// An immutable node that joins two listeners, so any number of listeners forms a binary
        /// tree whose nodes are never changed after they are built.
        /// </summary>
        [JavaFlags(58)]
        [JavaInterfaces("1;lornevia/util/FolderWatcher+Listener;")]
        private sealed class Multicaster : FolderWatcher.Listener
        {
            private readonly EventListener first;
            private readonly EventListener second;

            /// <summary>
            /// Visits first and then second, depth first, so listeners are called in the order they
            /// were added.
            /// </summary>
            public void occurred(object sender, StateTransition transition, File file)
            {
                if (this.first != null)
                    ((FolderWatcher.Listener) this.first).occurred(sender, transition, file);
                if (this.second == null)
                    return;
                ((FolderWatcher.Listener) this.second).occurred(sender, transition, file);
            }

            /// <summary>
            /// Example: add(null, A) gives A, add(A, B) gives Multicaster(A, B), and adding C to
            /// that gives Multicaster(Multicaster(A, B), C).
            /// </summary>
            public static FolderWatcher.Listener add(FolderWatcher.Listener first, FolderWatcher.Listener second)
            {
                return (FolderWatcher.Listener) FolderWatcher.Multicaster.addInternal(first, second);
            }

            public static FolderWatcher.Listener remove(FolderWatcher.Listener l, FolderWatcher.Listener oldl)
            {
                return (FolderWatcher.Listener) FolderWatcher.Multicaster.removeInternal(l, oldl);
            }

            private Multicaster(EventListener first, EventListener second)
            {
                this.first = first;
                this.second = second;
            }

            /// <summary>
            /// Example: removing A from Multicaster(Multicaster(A, B), C) matches neither child
            /// directly. Recursing gives B and C, so the result is rebuilt as Multicaster(B, C). If
            /// nothing changed, this same node is returned and no new node is built.
            /// </summary>
            [JavaFlags(4)]
            public EventListener remove(EventListener oldl)
            {
                if (oldl == this.first)
                    return this.second;
                if (oldl == this.second)
                    return this.first;
                EventListener newFirst = FolderWatcher.Multicaster.removeInternal(this.first, oldl);
                EventListener newSecond = FolderWatcher.Multicaster.removeInternal(this.second, oldl);
                return newFirst == this.first && newSecond == this.second ? (EventListener) this : FolderWatcher.Multicaster.addInternal(newFirst, newSecond);
            }

            /// <summary>
            /// A null side collapses away, so a node is built only when both sides are present.
            /// </summary>
            [JavaFlags(12)]
            public static EventListener addInternal(EventListener first, EventListener second)
            {
                if (first == null)
                    return second;
                return second == null ? first : (EventListener) new FolderWatcher.Multicaster(first, second);
            }

            /// <summary>
            /// Compares by reference, so only that exact instance is removed. If the same listener
            /// was added twice, one removal takes out one occurrence. A plain listener that doesn't
            /// match comes back unchanged.
            /// </summary>
            [JavaFlags(12)]
            public static EventListener removeInternal(EventListener l, EventListener oldl)
            {
                if (l == oldl || l == null)
                    return null;
                return l is FolderWatcher.Multicaster ? ((FolderWatcher.Multicaster) l).remove(oldl) : l;
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public object MemberwiseClone()
            {
                ObjectImpl.clone((object) this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString((object) this);
            }
        }

        /// <summary>
        /// Callback for folder changes. sender is the FolderWatcher that raised the event.
        /// </summary>
        [JavaFlags(1545)]
        [JavaInterfaces("1;java/util/EventListener;")]
        [JavaInterface]
        public interface Listener : EventListener
        {
            void occurred(object sender, StateTransition transition, File file);
        }
    }
}
