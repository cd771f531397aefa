/*
 * Identifies a connection point on a Port by an optional name and carries a wire object that
 * rewire can swap, while the port and name stay fixed for the pin's life; the capitalised
 * properties simply forward to the lower-case accessors.
 */
using System;

namespace lornevia.core
{
	
	/// <summary> A locator type for ports.  
	/// 
	/// </summary>
    [com.ms.vjsharp.cor.JavaFlags(0)]
    public class Pin
    {
	    [com.ms.vjsharp.cor.JavaFlags(17)]
	    public Port port()
	    {
	        return _port;
	    }
	    [com.ms.vjsharp.cor.JavaFlags(17)]
	    public System.String name()
	    {
	        return _name;
	    }
	    [com.ms.vjsharp.cor.JavaFlags(17)]
	    public System.Object wire()
	    {
	        return _wire;
	    }
	    public Port Port
	    {
	        [com.ms.vjsharp.cor.JavaFlags(20)]
	        get
	        {
	            return port();
	        }
	    }
	    public System.String Name
	    {
	        [com.ms.vjsharp.cor.JavaFlags(20)]
	        get
	        {
	            return name();
	        }
	    }
	    public System.Object Wire
	    {
	        [com.ms.vjsharp.cor.JavaFlags(20)]
	        get
	        {
	            return wire();
	        }
	    }
	    [com.ms.vjsharp.cor.JavaFlags(16)]
	    public void  rewire(System.Object wire)
	    {
	        // The only mutable state; readers going through wire() or Wire see the new value, with
	        // no synchronization here.
	        _wire = wire;
	    }
	    public override System.String ToString()
	    {
	        // An unnamed, unwired pin prints as "Pin @ Port[role]: <anon> null"; the port must be
	        // non-null because _port.role() is called unconditionally.
	        return new System.Text.StringBuilder("Pin @ Port[").Append(_port.role()).Append("]: <").Append(_name != null?_name:"anon").Append("> ").Append(_wire != null?_wire.ToString():"null").ToString();
	    }
        public virtual System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public Pin(Port port, System.String name, System.Object wire)
        {
            _port = port;
            _wire = wire;
            _name = name;
        }
        private System.Object _wire;
        private readonly System.String _name;
        private readonly Port _port;
    } // class Pin
}
