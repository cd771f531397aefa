/*
 * Base for 3D aspects bound to a data set. It records the hosts of child aspects in a list and
 * tears itself down at most once through dispose. unbind goes ahead only when no parents remain:
 * it detaches each child from this aspect, lets the child unbind in turn, then disposes this
 * aspect. Subclasses supply series() and may extend dispose.
 */
namespace lornevia.imaging.volume
{

using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using lornevia.data.model;
using lornevia.core;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

[JavaFlags(1056)]
public abstract class ImagingAspect3D : ImagingAspect
{
    [JavaFlags(1024)]
    public abstract Series series();

    /// <summary>
    /// Guards dispose, so removal from the host happens at most once however often dispose is
    /// called.
    /// </summary>
    private bool disposed;

    [JavaFlags(4)]
    public ImagingAspect3D(DataSet host, ContextAspectFactory factory)
    : base(host, factory)
    {
        disposed = false;
        children = new java.util.ArrayList();
    }

    [JavaFlags(4)]
    public virtual void dispose()
    {
        if (!disposed)
        {
            disposed = true;
            ImagingAspect.remove(host(), this);
        }
    }

    [JavaFlags(4)]
    public virtual void updateChildren()
    {
    }

    [JavaFlags(4)]
    public override void childAdded(ImagingAspect child)
    {
        // The list holds the child's host rather than the child aspect, and the contains check
        // keeps each host in it only once.
        if (!children.contains((object)child.host()))
        {
            children.add((object)child.host());
        }
    }

    [JavaFlags(4)]
    public override void childRemoved(ImagingAspect child)
    {
        if (children.contains((object)child.host()))
        {
            children.remove((object)child.host());
        }
    }

    public override void unbind()
    {

        // While any parent still holds this aspect it stays bound; the teardown below runs only
        // for an aspect with no parents.
        if (getParents().Length > 0)
            return;

        ImagingAspect[] children = getChildren();
        for (int i = 0; i < children.Length; ++i)
        {
            // Removing this parent before the child's unbind lets the child's own parent check
            // pass when this was its only parent.
            children[i].removeParent(this);
            children[i].unbind();
        }
        dispose();
    }

    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [JavaFlags(4227077)]
    public new virtual object MemberwiseClone()
    {
        ObjectImpl.clone((object)this);
        return base.MemberwiseClone();
    }
}
}
