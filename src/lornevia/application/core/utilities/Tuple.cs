/*
 * A mutable pair of object references. The constructor goes through the virtual setters, so a
 * subclass that overrides them also sees the initial values. The fields are public, though, and
 * writing them directly bypasses the setters.
 */
using System;
namespace lornevia.application.core.utilities
{
    
    public class Tuple
    {
        public object first = null;
        public object second = null;
        
        public Tuple(object first, object second)
        {
            setFirst(first);
            setSecond(second);
        }
        
        public virtual void setFirst(object first)
        {
            this.first = first;
        }
        
        public virtual void setSecond(object second)
        {
            this.second = second;
        }
        
        public virtual object getFirst()
        {
            return first;
        }
        
        public virtual object getSecond()
        {
            return this.second;
        }

        public new virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
