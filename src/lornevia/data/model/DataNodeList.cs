/*
 * An abstract java.util.List of data nodes that also offers .NET views: a Count property, a typed
 * indexer, foreach enumeration through a wrapper over iterator(), and INotifyPropertyChanged.
 * Subclasses supply every list operation, and the .NET members only delegate to size, get, set and
 * iterator. Property-change events fire only when raisePropertyChangedEvent is called.
 */
namespace lornevia.data.model
{
   public abstract class DataNodeList : java.util.List, System.Collections.IEnumerable, System.ComponentModel.INotifyPropertyChanged
   {
      /// <summary>
      /// A null PropertyName signals, by .NET convention, that all properties changed; this one
      /// instance is reused for every raise.
      /// </summary>
      private static readonly System.ComponentModel.PropertyChangedEventArgs nullArgs = new System.ComponentModel.PropertyChangedEventArgs(null);
      private event System.ComponentModel.PropertyChangedEventHandler _event;

      public DataNodeList()
      {
      }

      public abstract bool add(object element);
      public abstract void add(int index, object element);
      public abstract bool addAll(java.util.Collection collection);
      public abstract bool addAll(int index, java.util.Collection collection);
      public abstract void clear();
      public abstract bool contains(object element);
      public abstract bool containsAll(java.util.Collection collection);
      public abstract object get(int index);
      public abstract int indexOf(object element);
      public abstract bool isEmpty();
      public abstract java.util.Iterator iterator();
      public abstract int lastIndexOf(object element);
      public abstract java.util.ListIterator listIterator();
      public abstract java.util.ListIterator listIterator(int index);
      public abstract bool remove(object element);
      public abstract object remove(int index);
      public abstract bool removeAll(java.util.Collection collection);
      public abstract bool retainAll(java.util.Collection collection);
      public abstract object set(int index, object element);
      public abstract int size();
      public abstract java.util.List subList(int fromIndex, int toIndex);
      public abstract object[] toArray();
      public abstract object[] toArray(object[] array);

      public void raisePropertyChangedEvent()
      {
         // With no subscribers the event field is null, so the check avoids invoking a null
         // delegate.
         if (this._event != null)
         {
             this._event(this, nullArgs);
         }
      }
      public int Count
      {
         get 
          { 
                return size();
          }
      }

      /// <summary>
      /// Other .NET languages see this indexer as a property named at instead of Item.
      /// </summary>
      [System.Runtime.CompilerServices.IndexerName("at")]
      public DataNode this[int index]
        {
         get 
         {
             // The cast throws InvalidCastException if the subclass's get returns an element that
             // is not a DataNode.
             return (DataNode)get(index);
         }
         set
         {
             set(index, value);
         }
      }

      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
     {
         add 
         { 
             this._event += value; 
         }
         remove 
         {
             this._event -= value;
         }
      }

      public System.Collections.IEnumerator GetEnumerator()
      {
         return new lornevia.util.Enumerator(iterator());
      }
   }

}
