/*
 * Combines Portal.Listener instances into an immutable binary tree so that one reference can stand
 * for many listeners. add returns the single non-null argument or a new node holding both, and
 * remove rebuilds only the path that held the removed listener. connected and disconnected walk
 * the tree depth first, notifying a before b, so listeners hear events in the order they were
 * added.
 */
using System;

namespace lornevia.core
{
	/// <summary> A convolution for adapting multiple Portal+Listener into a single instance.
	/// 
	/// </summary>

    [com.ms.vjsharp.cor.JavaFlags(32)]
    [com.ms.vjsharp.cor.JavaInterfaces("2;java/util/EventListener;lornevia/core/Portal+Listener;")]
    public class Multicaster : java.util.EventListener, Portal.Listener
    {
	    /// <summary> Additivity for Portal+Listener instances.  
	    /// 
	    /// </summary>
	    
	    public static Portal.Listener add(Portal.Listener a, Portal.Listener b)
	    {
	        // Adding to null returns the other listener unchanged, so a single listener needs no
	        // node; adding x, then y, then z gives node(node(x, y), z).
	        return (Portal.Listener) addInternal(a, b);
	    }
	    /// <summary> Subtractivity for Portal+Listener instances. 
	    /// 
	    /// </summary>
	    
	    public static Portal.Listener remove(Portal.Listener l, Portal.Listener oldl)
	    {
	        return (Portal.Listener) removeInternal(l, oldl);
	    }
	    /// <summary> Forward to each instance. 
	    /// 
	    /// </summary>
	    
	    public virtual void  connected(Pin connection)
	    {
	        // Either side may itself be a Multicaster, so the call recurses through the tree.
	        if ((System.Object) a != null)
	            ((Portal.Listener) a).connected(connection);
	        if ((System.Object) b != null)
	            ((Portal.Listener) b).connected(connection);
	    }
	    /// <summary> Forward to each instance. 
	    /// 
	    /// </summary>
	    
	    public virtual void  disconnected(Pin connection)
	    {
	        if ((System.Object) a != null)
	            ((Portal.Listener) a).disconnected(connection);
	        if ((System.Object) b != null)
	            ((Portal.Listener) b).disconnected(connection);
	    }
	    /// <summary> Protected constructor a Multicaster with a given pair of Portal+Listener.
	    /// 
	    /// </summary>
	    
	    [com.ms.vjsharp.cor.JavaFlags(4)]
	    public Multicaster(java.util.EventListener a, java.util.EventListener b):base()
	    {
	        this.a = a;
	        this.b = b;
	    }
	    [com.ms.vjsharp.cor.JavaFlags(12)]
	    public static java.util.EventListener addInternal(java.util.EventListener a, java.util.EventListener b)
	    {
	        java.util.EventListener result;
	        if ((System.Object) a == null)
	            result = b;
	        else if ((System.Object) b == null)
	            result = a;
	        else
	            result = new Multicaster(a, b);
	        return result;
	    }
	    [com.ms.vjsharp.cor.JavaFlags(12)]
	    public static java.util.EventListener removeInternal(java.util.EventListener l, java.util.EventListener oldl)
	    {
	        java.util.EventListener result;
	        // Removing from the listener itself or from null yields null; a plain listener that
	        // differs from oldl is returned as it is.
	        if ((System.Object) l == (System.Object) oldl || (System.Object) l == null)
	            result = null;
	        else if ((System.Object) l is Multicaster)
	            result = ((Multicaster) l).remove(oldl);
	        else
	            result = l; // it's not a Multicaster
	        return result;
	    }
	    
	    /// <summary>
	    /// Does nothing; events arriving here are not forwarded to a or b.
	    /// </summary>
	    public virtual void  occurred(System.Object e)
	    {
	    }
	    /// <summary> Remove every combination of A&amp;B when OLDL is specified. 
	    /// 
	    /// </summary>
	    
	    [com.ms.vjsharp.cor.JavaFlags(4)]
	    public virtual java.util.EventListener remove(java.util.EventListener oldl)
	    {
	        java.util.EventListener result;
	        // Only the first match at this node is dropped: removing x from node(x, x) returns x,
	        // so a listener added twice must be removed twice. Otherwise both sides are searched:
	        // removing y from node(node(x, y), z) gives restA x and restB z, and the result is
	        // node(x, z).
	        if ((System.Object) oldl == (System.Object) a)
	            result = b;
	        else if ((System.Object) oldl == (System.Object) b)
	            result = a;
	        else
	        {
	            java.util.EventListener restA = removeInternal(a, oldl);
	            java.util.EventListener restB = removeInternal(b, oldl);
	            // Returning this when neither side changed lets callers tell by identity that oldl
	            // was not present.
	            if ((System.Object) restA == (System.Object) a && (System.Object) restB == (System.Object) b)
	                result = this;
	            else
	                result = addInternal(restA, restB);
	        }
	        return result;
	    }

    	/// <summary>
    	/// Both sides are readonly, so a tree is never changed in place; add and remove build new
    	/// nodes instead.
    	/// </summary>
    	[com.ms.vjsharp.cor.JavaFlags(20)]
        public readonly java.util.EventListener a;
        [com.ms.vjsharp.cor.JavaFlags(20)]
        public readonly java.util.EventListener b;
public virtual System.Object MemberwiseClone()
    {
        com.ms.vjsharp.lang.ObjectImpl.clone(this);
        return base.MemberwiseClone();
    }
public override System.String ToString()
    {
        return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
    }
    } // class Multicaster
}
