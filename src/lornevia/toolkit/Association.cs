/*
 * Keeps a string-keyed map of objects and hands out a rolling integer counter. The three-argument
 * get builds an entry through a Factory only when the key is absent, so later calls with the same
 * key return the same object. AssociationFactoryDeputy turns a handler delegate into such a
 * Factory.
 */
using System;
using System.Collections;
using System.Text;

namespace lornevia.toolkit
{
	public class Association
	{
		private Hashtable store = new Hashtable(7);

		#region ctor/Dtor
		#endregion


		#region Properties
		#endregion

		#region Methods
        public virtual object put(string key, object element)
        {
            // Hashtable yields null for a missing key, so put and remove return null when there
            // was no earlier entry.
            object previous = store[key];
            store[key] = element;
            return previous;
        }

        public virtual object get(string key)
        { return store[key]; }
		
        public virtual object remove(string key)
        {
            object previous = store[key];
            store.Remove(key);
            return previous;
        }

        public virtual bool containsKey(string key)
        { return store.ContainsKey(key); }

        /// <summary>
        /// Joins the base text and the decimal id; for example, createKey("win", 7) returns "win7".
        /// </summary>
        public virtual string createKey(string _base, int id)
        { return new StringBuilder(_base).Append(Convert.ToString(id)).ToString(); }


        int[] _id = { 1 };
        public virtual int getNextId()
        {
            lock(_id)
            {
                // When the counter reaches int.MaxValue it restarts at 1 before being returned, so
                // int.MaxValue itself is never handed out and ids stay positive.
                if(_id[0] == int.MaxValue)
                    _id[0] = 1;

                return _id[0]++;
            }
        }

        public virtual object get(string key, Factory ctor, object arg)
        {
            if(!store.ContainsKey(key))
                store[key] = ctor.newInstance(key, arg);
            
            return store[key];
        }
		#endregion

		#region Interfaces
		public interface Factory 
		{ Object newInstance(string key, object arg); }
		#endregion
	}
	
public class AssociationFactoryDeputy : lornevia.util.AbstractEventDeputy, Association.Factory
{
	public AssociationFactoryDeputy(AssociationFactoryHandler handler) : base(handler)
	{}

	public virtual Object newInstance(string key, object arg)
	{ return ((AssociationFactoryHandler)handler)(key, arg); }
}
}
