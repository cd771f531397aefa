/*
 * Maps keys to values and keeps the entries in a circular doubly linked list, ordered from least
 * to most recently touched. The HashMap finds the entry for a key, and the list gives the order.
 * Each get and put moves its entry to the tail, so the entry right after the sentinel is the
 * stalest. Iteration walks the list from stalest to freshest and removes entries through the map.
 */
using System;
namespace lornevia.net.util {

public class LruMap {

   private readonly LruMap.List list;

   private readonly java.util.Map hash;

   public LruMap() {
      list = new LruMap.List();
      hash = new java.util.HashMap();
   }

   public virtual int size() {
      return hash.size();
   }

   public virtual bool isEmpty() {
      return hash.isEmpty();
   }

   public virtual bool containsKey(Object key) {
      return hash.containsKey(key);
   }

   public virtual Object get(Object key) {
      Entry entry = (Entry)hash.get(key);
      if ( entry == null )
         return null;

      // A hit counts as a use, so the entry moves to the tail and becomes the freshest.
      list.append(entry);
      return entry.referent;
   }

   public virtual Object put(Object key, Object value) {
      // Null keys and values are refused, so a null from get or remove can only mean the key is
      // absent.
      if ( key == null || value == null )
         throw new java.lang.IllegalArgumentException();

      Entry entry = (Entry)hash.get(key);
      Object old;
      if ( entry != null ) {
         old = entry.referent;
      } else {
         old = null;
         entry = new Entry(key);
         hash.put(key, entry);
      }

      entry.referent = value;
      list.append(entry);
      return old;
   }

   public virtual Object remove(Object key) {
      Entry entry = (Entry)hash.get(key);
      if ( entry == null )
         return null;

      hash.remove(key);
      entry.remove();
      return entry.referent;
   }

   public virtual Object stalest() {
      // The list is its own sentinel, so a successor equal to itself means the map is empty.
      if ( list.succ == list )
         return null;
      return ((Entry)list.succ).referent;
   }

   public virtual Object stalestKey() {
      if ( list.succ == list )
         return null;
      return ((Entry)list.succ).key;
   }

   public virtual java.util.Iterator iterator() {
      return new EntryIterator(this, list);
   }

   private class Link {
      public Link succ;
      public Link pred;
   }

   private class List : Link {

      public List() {
         succ = pred = this;
      }

      public void append(Entry link) {
         if ( link == null )
            return;

         // Unlinking first lets append move an entry that is already in the list. A new entry has
         // null links, and remove leaves it as it is.
         link.remove();
         link.pred = pred;
         pred.succ = link;
         link.succ = this;
         pred = link;
      }
   }

   private class Entry : Link {

      public Object key;
      public Object referent;

      public Entry(Object key) {
         this.key = key;
      }

      public virtual Entry remove() {
         // A null successor marks an entry that is in no list, so removing it twice does nothing.
         if ( succ != null ) {
            pred.succ = succ;
            succ.pred = pred;
            succ = pred = null;
         }
         return this;
      }
   }

   private class EntryIterator : java.util.Iterator {

      private Entry entry;
      private Link link;
      private readonly LruMap owner;

      public EntryIterator(LruMap owner, Link link) {
         this.owner = owner;
         this.link = link;
      }

      public virtual bool hasNext() {
         return link.succ is Entry;
      }

      public virtual Object next() {
         if ( !(link.succ is Entry) )
            throw new java.util.NoSuchElementException();

         link = link.succ;
         entry = (Entry)link;
         return entry.referent;
      }

      public virtual void remove() {
         if ( entry == null )
            throw new java.lang.IllegalStateException();

         // Stepping back to the predecessor before the entry is unlinked lets the next call to
         // next continue from the entry that followed the removed one.
         link = link.pred;
         owner.remove(entry.key);
         entry = null;
      }
   }
}

}
